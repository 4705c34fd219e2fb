/*
 * Exposes, for each of four functions, a status property and a command property, plus one
 * background colour property, so a page can drive the strip through bindings. Setting a status
 * runs a static change callback that maps the enum to an opacity on the matching StackLayout: ON
 * gives 1, OFF gives 0.3, anything else gives 0. Frost protection also swaps its button image.
 * Setting a command hands it to the matching Button, so a tap runs it. Every callback writes to
 * named elements that InitializeComponent creates, and the colour callback parses a hex string
 * into the Frame's background.
 */
using SmartAC.Models.EstiaModels;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAC.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EstiaFunctionMenu : ContentView
    {
        #region Day Night
            /// <summary>
            /// The DISABLE default matches the XAML Opacity of 0, and Xamarin.Forms raises
            /// propertyChanged only when the value really changes, so the layout stays hidden until
            /// a status other than DISABLE is set.
            /// </summary>
            public static readonly BindableProperty NightSetBackStatusProperty =
                    BindableProperty.Create("NightSetBackStatus", typeof(EstiaFunctionStatusEnum), typeof(EstiaFunctionMenu),
                    EstiaFunctionStatusEnum.DISABLE, BindingMode.TwoWay, propertyChanged: NightSetBackStatusPropertyChanged);
            /// <summary>
            /// The CLR wrapper only forwards to GetValue/SetValue; bindings call SetValue directly
            /// and skip this setter, so any logic belongs in the change callback, not here.
            /// </summary>
            public EstiaFunctionStatusEnum NightSetBackStatus
            {
                get { return (EstiaFunctionStatusEnum)GetValue(NightSetBackStatusProperty); }
                set
                { 
                    SetValue(NightSetBackStatusProperty, value);
                }
            }
            /// <summary>
            /// Opacity is set on the whole StackLayout, so the icon and its label fade together;
            /// for example, a change from ON to OFF drops both from 1 to 0.3.
            /// </summary>
            private static void NightSetBackStatusPropertyChanged(BindableObject bindable, object oldValue,
                                                           object newValue)
            {
                var menu = bindable as EstiaFunctionMenu;
                // This type check guards the unboxing cast below; a value that is not the enum
                // leaves the opacity as it was.
                if (newValue is EstiaFunctionStatusEnum)
                {
                    var estiaFunctionStatusEnum = (EstiaFunctionStatusEnum)newValue;
                    // Any status besides ON and OFF, DISABLE included, falls through to opacity 0
                    // and hides the item.
                    if (estiaFunctionStatusEnum == EstiaFunctionStatusEnum.ON) menu.nightSetBackLayout.Opacity = 1;
                    else if (estiaFunctionStatusEnum == EstiaFunctionStatusEnum.OFF) menu.nightSetBackLayout.Opacity = 0.3;
                    else menu.nightSetBackLayout.Opacity = 0;
                }
            }

            /// <summary>
            /// OneWay is enough because the control only reads the command and never writes it back
            /// to the source.
            /// </summary>
            public static readonly BindableProperty NightSetBackClickedProperty =
                                BindableProperty.Create("NightSetBackClicked", typeof(ICommand),
                                typeof(EstiaFunctionMenu), defaultBindingMode: BindingMode.OneWay, propertyChanged: NightSetBackCommandUpdated);
            public ICommand NightSetBackClicked
            {
                get { return (ICommand)GetValue(NightSetBackClickedProperty); }
                set { SetValue(NightSetBackClickedProperty, value); }
            }
            /// <summary>
            /// Assigning the command to the Button makes a tap execute it, and the Button's enabled
            /// state then follows the command's CanExecute. A null new value is skipped, so the
            /// button keeps whatever command it had before.
            /// </summary>
            private static void NightSetBackCommandUpdated(BindableObject bindable, object oldValue, object newValue)
            {
                var menu = bindable as EstiaFunctionMenu;
                if (menu != null)
                {
                    var action = newValue as ICommand;
                    if (action != null)
                    {
                    (menu.nightSetBackButton as Button).Command = action;
                    }
                }
            }
        #endregion

        #region Hot Water Boosters
            /// <summary>
            /// This status uses the same scheme as night set-back, applied to hotWaterBoosterLayout
            /// in grid column 1.
            /// </summary>
            public static readonly BindableProperty HotWaterBoosterStatusProperty =
                    BindableProperty.Create("HotWaterBoosterStatus", typeof(EstiaFunctionStatusEnum), typeof(EstiaFunctionMenu),
                    EstiaFunctionStatusEnum.DISABLE, BindingMode.TwoWay, propertyChanged: HotWaterBoosterStatusPropertyChanged);
            public EstiaFunctionStatusEnum HotWaterBoosterStatus
            {
            get { return (EstiaFunctionStatusEnum)GetValue(HotWaterBoosterStatusProperty); }
            set 
            { 
                SetValue(HotWaterBoosterStatusProperty, value);
            }
        }
            /// <summary>
            /// For example, OFF sets hotWaterBoosterLayout to 0.3, and DISABLE or any other value
            /// sets it to 0.
            /// </summary>
            private static void HotWaterBoosterStatusPropertyChanged(BindableObject bindable, object oldValue,
                                                           object newValue)
            {
                var menu = bindable as EstiaFunctionMenu;
                if (newValue is EstiaFunctionStatusEnum)
                {
                    var estiaFunctionStatusEnum = (EstiaFunctionStatusEnum)newValue;
                    if (estiaFunctionStatusEnum == EstiaFunctionStatusEnum.ON) menu.hotWaterBoosterLayout.Opacity = 1;
                    else if (estiaFunctionStatusEnum == EstiaFunctionStatusEnum.OFF) menu.hotWaterBoosterLayout.Opacity = 0.3;
                    else menu.hotWaterBoosterLayout.Opacity = 0;
                }
            }

            public static readonly BindableProperty HotWaterBoosterClickedProperty =
                                BindableProperty.Create("HotWaterBoosterClicked", typeof(ICommand),
                                typeof(EstiaFunctionMenu), defaultBindingMode: BindingMode.OneWay, propertyChanged: HotWaterBoosterCommandUpdated);
            public ICommand HotWaterBoosterClicked
            {
                get { return (ICommand)GetValue(HotWaterBoosterClickedProperty); }
                set { SetValue(HotWaterBoosterClickedProperty, value); }
            }
            /// <summary>
            /// Forwards the booster command to hotWaterBoosterButton; a null value leaves the
            /// previous command in place.
            /// </summary>
            private static void HotWaterBoosterCommandUpdated(BindableObject bindable, object oldValue, object newValue)
            {
                var menu = bindable as EstiaFunctionMenu;
                if (menu != null)
                {
                    var action = newValue as ICommand;
                    if (action != null)
                    {
                    (menu.hotWaterBoosterButton as Button).Command = action;
                    }
                }
            }
        #endregion

            #region Anti-Bacteria
            /// <summary>
            /// This status drives antiBacteriaLayout in grid column 2 with the same ON, OFF and
            /// fallback opacities.
            /// </summary>
            public static readonly BindableProperty AntiBacteriaStatusProperty =
                    BindableProperty.Create("AntiBacteriaStatus", typeof(EstiaFunctionStatusEnum), typeof(EstiaFunctionMenu),
                    EstiaFunctionStatusEnum.DISABLE, BindingMode.TwoWay, propertyChanged: AntiBacteriaStatusPropertyChanged);
            public EstiaFunctionStatusEnum AntiBacteriaStatus
            {
                get { return (EstiaFunctionStatusEnum)GetValue(AntiBacteriaStatusProperty); }
                set 
                {
                SetValue(AntiBacteriaStatusProperty, value);
            }
        }
            /// <summary>
            /// ON gives 1, OFF gives 0.3, and every other status gives 0.
            /// </summary>
            private static void AntiBacteriaStatusPropertyChanged(BindableObject bindable, object oldValue,
                                                           object newValue)
            {
                var menu = bindable as EstiaFunctionMenu;
                if (newValue is EstiaFunctionStatusEnum)
                {
                    var estiaFunctionStatusEnum = (EstiaFunctionStatusEnum)newValue;
                    if (estiaFunctionStatusEnum == EstiaFunctionStatusEnum.ON) menu.antiBacteriaLayout.Opacity = 1;
                    else if (estiaFunctionStatusEnum == EstiaFunctionStatusEnum.OFF) menu.antiBacteriaLayout.Opacity = 0.3;
                    else menu.antiBacteriaLayout.Opacity = 0;
                }
            }

            public static readonly BindableProperty AntiBacteriaClickedProperty =
                                BindableProperty.Create("AntiBacteriaClicked", typeof(ICommand),
                                typeof(EstiaFunctionMenu), defaultBindingMode: BindingMode.OneWay, propertyChanged: AntiBacteriaCommandUpdated);
            public ICommand AntiBacteriaClicked
            {
                get { return (ICommand)GetValue(AntiBacteriaClickedProperty); }
                set { SetValue(AntiBacteriaClickedProperty, value); }
            }
            /// <summary>
            /// Forwards the anti-bacteria command to antiBacteriaButton only when the new value is
            /// an ICommand.
            /// </summary>
            private static void AntiBacteriaCommandUpdated(BindableObject bindable, object oldValue, object newValue)
            {
                var menu = bindable as EstiaFunctionMenu;
                if (menu != null)
                {
                    var action = newValue as ICommand;
                    if (action != null)
                    {
                    (menu.antiBacteriaButton as Button).Command = action;
                    }
                }
            }
        #endregion

            #region Frost Protect
            /// <summary>
            /// Frost protection is the only function that treats PROHIBIT as its own case; the
            /// other three hide on it.
            /// </summary>
            public static readonly BindableProperty FrostProtectStatusProperty =
                    BindableProperty.Create("FrostProtectStatus", typeof(EstiaFunctionStatusEnum), typeof(EstiaFunctionMenu),
                    EstiaFunctionStatusEnum.DISABLE, BindingMode.TwoWay, propertyChanged: FrostProtectStatusPropertyChanged);
            public EstiaFunctionStatusEnum FrostProtectStatus
            {
            get { return (EstiaFunctionStatusEnum)GetValue(FrostProtectStatusProperty); }
            set 
            { 
                SetValue(FrostProtectStatusProperty, value);
            }
        }
            /// <summary>
            /// Besides the opacity, this callback chooses the button image, and every branch sets
            /// ImageSource explicitly. Without that, a change from PROHIBIT to ON would keep
            /// showing the lock image.
            /// </summary>
            private static void FrostProtectStatusPropertyChanged(BindableObject bindable, object oldValue,
                                                           object newValue)
            {
                var menu = bindable as EstiaFunctionMenu;
                if (newValue is EstiaFunctionStatusEnum)
                {
                    var estiaFunctionStatusEnum = (EstiaFunctionStatusEnum)newValue;
                    if (estiaFunctionStatusEnum == EstiaFunctionStatusEnum.ON) 
                    {
                    menu.frostProtectButton.ImageSource = "frost";
                    menu.frostProtectLayout.Opacity = 1;
                }
                    else if (estiaFunctionStatusEnum == EstiaFunctionStatusEnum.OFF) 
                    {
                    menu.frostProtectButton.ImageSource = "frost";
                    menu.frostProtectLayout.Opacity = 0.3;
                }
                    else if (estiaFunctionStatusEnum == EstiaFunctionStatusEnum.PROHIBIT) 
                    {
                    // PROHIBIT shows the lock image at full opacity, so a prohibited function
                    // stays visible and marked rather than being hidden the way DISABLE is.
                    menu.frostProtectButton.ImageSource = "frost_lock";
                    menu.frostProtectLayout.Opacity = 1;
                }
                else {
                    // The fallback, DISABLE for example, restores the plain image before hiding,
                    // so the next ON or OFF starts from the right icon.
                    menu.frostProtectButton.ImageSource = "frost";
                    menu.frostProtectLayout.Opacity = 0;
                }
                }
            }

            public static readonly BindableProperty FrostProtectClickedProperty =
                                BindableProperty.Create("FrostProtectClicked", typeof(ICommand),
                                typeof(EstiaFunctionMenu), defaultBindingMode: BindingMode.OneWay, propertyChanged: FrostProtectCommandUpdated);
            public ICommand FrostProtectClicked
            {
                get { return (ICommand)GetValue(FrostProtectClickedProperty); }
                set { SetValue(FrostProtectClickedProperty, value); }
            }
            /// <summary>
            /// Forwards the frost command to frostProtectButton; the command stays bound while the
            /// status is PROHIBIT.
            /// </summary>
            private static void FrostProtectCommandUpdated(BindableObject bindable, object oldValue, object newValue)
            {
                var menu = bindable as EstiaFunctionMenu;
                if (menu != null)
                {
                    var action = newValue as ICommand;
                    if (action != null)
                    {
                    (menu.frostProtectButton as Button).Command = action;
                    }
                }
            }
        #endregion

        #region Background Color
        /// <summary>
        /// Holds the colour as a hex string and not a Color, so a binding can supply text; the
        /// callback converts it.
        /// </summary>
        public static readonly BindableProperty FrameBackgroundColorProperty =
        BindableProperty.Create("FrameBackgroundColor", typeof(string), typeof(EstiaFunctionMenu), "", BindingMode.TwoWay, propertyChanged: FrameBackgroundColorPropertyChanged);
        public string FrameBackgroundColor
        {
            get { return (string)GetValue(FrameBackgroundColorProperty); }
            set { SetValue(FrameBackgroundColorProperty, value); }
        }
        /// <summary>
        /// Converts the string with Color.FromHex and paints frameContainer, for example "#1E90FF"
        /// gives a blue background. A null value leaves the current colour, which starts as
        /// Transparent from the XAML.
        /// </summary>
        private static void FrameBackgroundColorPropertyChanged(BindableObject bindable, object oldValue,
                                                           object newValue)
        {
            var menu = bindable as EstiaFunctionMenu;
            if (newValue != null)
            {
                menu.frameContainer.BackgroundColor = Color.FromHex(newValue.ToString());
            }
        }
        #endregion

        public EstiaFunctionMenu()
        {
            // This creates the named fields such as nightSetBackLayout and frostProtectButton that
            // every change callback above writes to, so it must stay the first statement.
            InitializeComponent();
        }
    }
}
