/*
 * Builds a child-lock settings page with a label and a switch, a silver divider row, and a message
 * label. The switch's toggled state binds to SwitchOnOff, and its Toggled event is routed to
 * SwitchToggelCommand on the binding context. The constructor builds the view tree, applies the
 * culture and overwrites both label texts from resources. Each time the page appears, it reapplies
 * the culture and shows an alert when no network is available.
 */
namespace SmartAC.Views {
    using System;
    using System.Reflection;
    using System.Collections.Generic;
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;
    
    
    [global::Xamarin.Forms.Xaml.XamlFilePathAttribute("Views/ChildLockPage.xaml")]
    public class ChildLockPage : global::Xamarin.Forms.ContentPage {
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.Label _Enablelock;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.Label _ChildLockMessage;
        
        public ChildLockPage() {
            // Must run before the text assignments below, because it is what assigns _Enablelock
            // and _ChildLockMessage.
            this.InitializeComponent();
            Xamarin.Forms.NavigationPage.SetHasBackButton(this, true);
            DependencyService.Get<SmartAC.Interfaces.UserServices.ILocalizationService>().ChangeLocale(App.CultureCode);
            NavigationPage.SetBackButtonTitle(this, "");
            Title = SmartAC.Resx.AppResources.Childlock;
            _Enablelock.Text = Resx.AppResources.Enablelock;
            _ChildLockMessage.Text = Resx.AppResources.ChildLockMessage;
        }
        
        protected override void OnAppearing() {
            base.OnAppearing();
            DependencyService.Get<SmartAC.Interfaces.UserServices.ILocalizationService>().ChangeLocale(App.CultureCode);
            if (!SmartAC.Helper.Utility.IsNetworkAvilable())
            {
                SmartAC.Helper.Utility.ShowAlertMessageAysnc(SmartAC.Resx.AppResources.Alert, SmartAC.Resx.AppResources.DeviceisofflinePleasecheckinternetconnectivity);
            }
        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Uses __InitComponentRuntime when a resource loader or XAML file provider supplies
        /// content; otherwise builds the grid directly in code.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private void InitializeComponent() {
            if (global::Xamarin.Forms.Internals.ResourceLoader.CanProvideContentFor(new global::Xamarin.Forms.Internals.ResourceLoader.ResourceLoadingQuery {AssemblyName = typeof(ChildLockPage).GetTypeInfo().Assembly.GetName(), ResourcePath = "Views/ChildLockPage.xaml", Instance = this})) {
                this.__InitComponentRuntime();
                return;
            }
            if (global::Xamarin.Forms.Xaml.Internals.XamlLoader.XamlFileProvider != null && global::Xamarin.Forms.Xaml.Internals.XamlLoader.XamlFileProvider(this.GetType()) != null) {
                this.__InitComponentRuntime();
                return;
            }
            global::Xamarin.Forms.On __0;
            global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__0 = new global::Xamarin.Forms.On(), new global::System.Uri("Views/ChildLockPage.xaml;assembly=SmartAC", global::System.UriKind.RelativeOrAbsolute), 11, 22);
            global::Xamarin.Forms.On __1;
            global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__1 = new global::Xamarin.Forms.On(), new global::System.Uri("Views/ChildLockPage.xaml;assembly=SmartAC", global::System.UriKind.RelativeOrAbsolute), 12, 22);
            global::Xamarin.Forms.OnPlatform<global::Xamarin.Forms.Thickness> __2;
            global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__2 = new global::Xamarin.Forms.OnPlatform<global::Xamarin.Forms.Thickness>(), new global::System.Uri("Views/ChildLockPage.xaml;assembly=SmartAC", global::System.UriKind.RelativeOrAbsolute), 10, 18);
            global::Xamarin.Forms.RowDefinition __3;
            global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__3 = new global::Xamarin.Forms.RowDefinition(), new global::System.Uri("Views/ChildLockPage.xaml;assembly=SmartAC", global::System.UriKind.RelativeOrAbsolute), 16, 18);
            global::Xamarin.Forms.RowDefinition __4;
            global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__4 = new global::Xamarin.Forms.RowDefinition(), new global::System.Uri("Views/ChildLockPage.xaml;assembly=SmartAC", global::System.UriKind.RelativeOrAbsolute), 17, 18);
            global::Xamarin.Forms.RowDefinition __5;
            global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__5 = new global::Xamarin.Forms.RowDefinition(), new global::System.Uri("Views/ChildLockPage.xaml;assembly=SmartAC", global::System.UriKind.RelativeOrAbsolute), 18, 18);
            global::Xamarin.Forms.RowDefinition __6;
            global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__6 = new global::Xamarin.Forms.RowDefinition(), new global::System.Uri("Views/ChildLockPage.xaml;assembly=SmartAC", global::System.UriKind.RelativeOrAbsolute), 19, 18);
            global::SmartAC.Translate.TranslateExtension __7;
            global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__7 = new global::SmartAC.Translate.TranslateExtension(), new global::System.Uri("Views/ChildLockPage.xaml;assembly=SmartAC", global::System.UriKind.RelativeOrAbsolute), 21, 20);
            global::Xamarin.Forms.Label __8;
            global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__8 = new global::Xamarin.Forms.Label(), new global::System.Uri("Views/ChildLockPage.xaml;assembly=SmartAC", global::System.UriKind.RelativeOrAbsolute), 21, 14);
            global::Xamarin.Forms.Xaml.BindingExtension __9;
            global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__9 = new global::Xamarin.Forms.Xaml.BindingExtension(), new global::System.Uri("Views/ChildLockPage.xaml;assembly=SmartAC", global::System.UriKind.RelativeOrAbsolute), 25, 22);
            global::Xamarin.Forms.Xaml.BindingExtension __10;
            global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__10 = new global::Xamarin.Forms.Xaml.BindingExtension(), new global::System.Uri("Views/ChildLockPage.xaml;assembly=SmartAC", global::System.UriKind.RelativeOrAbsolute), 28, 67);
            global::Prism.Behaviors.EventToCommandBehavior __11;
            global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__11 = new global::Prism.Behaviors.EventToCommandBehavior(), new global::System.Uri("Views/ChildLockPage.xaml;assembly=SmartAC", global::System.UriKind.RelativeOrAbsolute), 28, 22);
            global::Xamarin.Forms.Switch __12;
            global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__12 = new global::Xamarin.Forms.Switch(), new global::System.Uri("Views/ChildLockPage.xaml;assembly=SmartAC", global::System.UriKind.RelativeOrAbsolute), 22, 14);
            global::Xamarin.Forms.Grid __13;
            global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__13 = new global::Xamarin.Forms.Grid(), new global::System.Uri("Views/ChildLockPage.xaml;assembly=SmartAC", global::System.UriKind.RelativeOrAbsolute), 32, 14);
            global::SmartAC.Translate.TranslateExtension __14;
            global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__14 = new global::SmartAC.Translate.TranslateExtension(), new global::System.Uri("Views/ChildLockPage.xaml;assembly=SmartAC", global::System.UriKind.RelativeOrAbsolute), 33, 20);
            global::Xamarin.Forms.Label __15;
            global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__15 = new global::Xamarin.Forms.Label(), new global::System.Uri("Views/ChildLockPage.xaml;assembly=SmartAC", global::System.UriKind.RelativeOrAbsolute), 33, 14);
            global::Xamarin.Forms.Grid __16;
            global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__16 = new global::Xamarin.Forms.Grid(), new global::System.Uri("Views/ChildLockPage.xaml;assembly=SmartAC", global::System.UriKind.RelativeOrAbsolute), 8, 10);
            global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(this, new global::System.Uri("Views/ChildLockPage.xaml;assembly=SmartAC", global::System.UriKind.RelativeOrAbsolute), 2, 2);
            global::Xamarin.Forms.Internals.INameScope __nameScope = global::Xamarin.Forms.Internals.NameScope.GetNameScope(this) ?? new global::Xamarin.Forms.Internals.NameScope();
            global::Xamarin.Forms.Internals.NameScope.SetNameScope(this, __nameScope);
            __nameScope.RegisterName ("_Enablelock", __8);
            if (__8.StyleId == null)
            {
                __8.StyleId = "_Enablelock";
            }
            __nameScope.RegisterName ("_ChildLockMessage", __15);
            if (__15.StyleId == null)
            {
                __15.StyleId = "_ChildLockMessage";
            }
            _Enablelock = __8;
            _ChildLockMessage = __15;

            global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider CreateServiceProvider(object target, global::Xamarin.Forms.BindableProperty property, int lineNumber, int linePosition)
            {
                var valueTargetProvider = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(new object[]{target, __16, this}, property, __nameScope);
                var serviceProvider = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
                serviceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget), valueTargetProvider);
                serviceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), valueTargetProvider);
                var namespaceResolver = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
                namespaceResolver.Add("", "http://xamarin.com/schemas/2014/forms");
                namespaceResolver.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
                namespaceResolver.Add("lEx", "clr-namespace:SmartAC.Translate;assembly=SmartAC");
                namespaceResolver.Add("b", "clr-namespace:Prism.Behaviors;assembly=Prism.Forms");
                serviceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver), new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(namespaceResolver, typeof(ChildLockPage).GetTypeInfo().Assembly));
                serviceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider(new global::Xamarin.Forms.Xaml.XmlLineInfo(lineNumber, linePosition)));
                return serviceProvider;
            }

            __16.SetValue(global::Xamarin.Forms.Grid.RowSpacingProperty, 0.0);
            __16.SetValue(global::Xamarin.Forms.Grid.ColumnSpacingProperty, 0.0);
            __0.Platform = new List<string>(1){"iOS"};
            __0.Value = "10,5,10,0";
            __2.Platforms.Add(__0);
            __1.Platform = new List<string>(1){"Android"};
            __1.Value = "10,5,10,0";
            __2.Platforms.Add(__1);
            __16.SetValue(global::Xamarin.Forms.View.MarginProperty, (global::Xamarin.Forms.Thickness)__2);
            __3.SetValue(global::Xamarin.Forms.RowDefinition.HeightProperty, new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString ("70"));
            __16.RowDefinitions.Add(__3);
            __4.SetValue(global::Xamarin.Forms.RowDefinition.HeightProperty, new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString ("2"));
            __16.RowDefinitions.Add(__4);
            __5.SetValue(global::Xamarin.Forms.RowDefinition.HeightProperty, new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString ("100"));
            __16.RowDefinitions.Add(__5);
            __6.SetValue(global::Xamarin.Forms.RowDefinition.HeightProperty, new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString ("Auto"));
            __16.RowDefinitions.Add(__6);
            __7.Text = "Enablelock";
            __8.Text = (string)((global::Xamarin.Forms.Xaml.IMarkupExtension)__7).ProvideValue(CreateServiceProvider(__8, global::Xamarin.Forms.Label.TextProperty, 21, 20));
            __8.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
            __8.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.StartAndExpand);
            __8.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.CenterAndExpand);
            __8.SetValue(global::Xamarin.Forms.Label.TextColorProperty, global::Xamarin.Forms.Color.Black);
            __8.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, ((global::Xamarin.Forms.IExtendedTypeConverter)new global::Xamarin.Forms.FontSizeConverter()).ConvertFromInvariantString("16", CreateServiceProvider(__8, global::Xamarin.Forms.Label.FontSizeProperty, 21, 176)));
            __16.Children.Add(__8);
            __12.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.End);
            __12.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
            __12.SetValue(global::Xamarin.Forms.Switch.OnColorProperty, Xamarin.Forms.Color.FromRgba(98,191,100,255));
            __9.Path = "SwitchOnOff";
            global::Xamarin.Forms.BindingBase __17 = (global::Xamarin.Forms.BindingBase)((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)__9).ProvideValue(null);
            __12.SetBinding(Xamarin.Forms.Switch.IsToggledProperty, __17);
            __12.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(0, 0, 10, 0));
            __11.SetValue(global::Prism.Behaviors.EventToCommandBehavior.EventNameProperty, "Toggled");
            __10.Path = "SwitchToggelCommand";
            global::Xamarin.Forms.BindingBase __18 = (global::Xamarin.Forms.BindingBase)((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)__10).ProvideValue(null);
            __11.SetBinding(global::Prism.Behaviors.EventToCommandBehavior.CommandProperty, __18);
            __12.Behaviors.Add(__11);
            __16.Children.Add(__12);
            __13.SetValue(global::Xamarin.Forms.Grid.RowProperty, 1);
            __13.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
            __13.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
            __13.SetValue(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, global::Xamarin.Forms.Color.Silver);
            __16.Children.Add(__13);
            __14.Text = "ChildLockMessage";
            __15.Text = (string)((global::Xamarin.Forms.Xaml.IMarkupExtension)__14).ProvideValue(CreateServiceProvider(__15, global::Xamarin.Forms.Label.TextProperty, 33, 20));
            __15.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, ((global::Xamarin.Forms.IExtendedTypeConverter)new global::Xamarin.Forms.FontSizeConverter()).ConvertFromInvariantString("13", CreateServiceProvider(__15, global::Xamarin.Forms.Label.FontSizeProperty, 33, 87)));
            __15.SetValue(global::Xamarin.Forms.Label.TextColorProperty, global::Xamarin.Forms.Color.Black);
            __15.SetValue(global::Xamarin.Forms.Grid.RowProperty, 2);
            __15.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
            __15.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
            __16.Children.Add(__15);
            this.SetValue(global::Xamarin.Forms.ContentPage.ContentProperty, __16);
        }
        
        /// <summary>
        /// On the runtime path, the two label fields are found by name after loading.
        /// </summary>
        private void __InitComponentRuntime() {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(ChildLockPage));
            _Enablelock = this.FindByName<global::Xamarin.Forms.Label>("_Enablelock");
            _ChildLockMessage = this.FindByName<global::Xamarin.Forms.Label>("_ChildLockMessage");
        }
    }
}
