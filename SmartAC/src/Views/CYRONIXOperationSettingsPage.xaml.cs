/*
 * Drives a temperature-setting page: a vertical list of Celsius values whose tapped row is
 * broadcast as a temperature command for one, a group, or all AC units. The constructor sizes the
 * layout, then calls OnItemSelected, which fills the temperature collection with 30 down to 17 and
 * binds it to listView; later message callbacks clear and refill that same collection instance.
 * OnAppearing subscribes to view-model messages. A range message reshapes the list, full-range and
 * 8C value messages rebuild a fixed range and highlight the matching row through the TempEightC
 * field, and a fan-mode message hides the list. Callbacks that touch the list run their work on
 * the main thread, and most handlers route exceptions to HandleExceptionWithoutAlert instead of
 * letting them escape.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SmartAC.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SmartAC.common;
using SmartAC.Helper;
using SmartAC.Resx;
using Xamarin.Forms.PlatformConfiguration;
using Microsoft.AppCenter.Analytics;
using Polly;
using SmartAC.Models;
using SmartAC.Models.MQTTServices;
using MqttACCommandModel = SmartAC.Models.MQTTServices.MqttACCommandModel;
using Acr.UserDialogs;
using SmartAC.Models.ACServices;

namespace SmartAC.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CYRONIXOperationSettingsPage : ContentPage
    {
        private ObservableCollection<Grouping<string, RadioOption>> RadioOptionsList = new ObservableCollection<Grouping<string, RadioOption>>();
        public ObservableCollection<SettingsModel> temperature { get => _temperature; set { _temperature = value; OnPropertyChanged("temperature"); } }
        private SettingsModel Temp;
        /// <summary>
        /// Holds the row highlighted by the most recent full-range or 8C value message; both
        /// callbacks overwrite it, and it is null until one of them finds a match.
        /// </summary>
        private SettingsModel TempEightC;
        /// <summary>
        /// Derived in the constructor as screen height minus the minimum heights of the four other
        /// layouts; OnItemSelected uses it for the list height and row height.
        /// </summary>
        public double calculatedlistviewheight = 0;
        /// <summary>
        /// Four fifths of the screen width, for example 400 becomes 80 times 4, which is 320.
        /// </summary>
        public double calculatedlistviewWidth = 0;
        /// <summary>
        /// Static, so the value set by the last constructed page is shared by every instance and by
        /// every list item built later.
        /// </summary>
        public static double fontsize;
        private ObservableCollection<SettingsModel> _temperature = new ObservableCollection<SettingsModel>();
        public MQTTCommandJsonModel mQTTCommandJsonModel;
        private double _indoorOutdoorTempLayoutHeight;
        /// <summary>
        /// Added to fontsize to give the smallest row height that still fits the text.
        /// </summary>
        private const int MARGIN_LISTVIEW_TEXT = 50;

        /// <summary>
        /// Sizes the page from the device form and screen size. It then builds the default 30..17
        /// list and passes this page's Navigation to the view model. That cast needs BindingContext
        /// already set to CYRONIXOperationSettingsPageViewModel by the time InitializeComponent
        /// returns.
        /// </summary>
        public CYRONIXOperationSettingsPage()
        {
            InitializeComponent();
            // Keeps the back button visible but with an empty title next to it.
            NavigationPage.SetHasBackButton(this, true);
            NavigationPage.SetBackButtonTitle(this, "");
            // Zero height until OnItemSelected applies the measured height, so the list takes no
            // room while the other layouts are measured below.
            this.listView.HeightRequest = 0;
            // Padding depends on platform and idiom: Android phones get -10, iOS phones 0, and
            // every other combination 5.
            if ((Device.RuntimePlatform.Equals(Device.Android)) && Device.Idiom == TargetIdiom.Phone)
            {
                this.PowerGrid.Padding = -10;
            }
            else if ((Device.RuntimePlatform.Equals(Device.iOS)) && Device.Idiom == TargetIdiom.Phone)
            {
                this.PowerGrid.Padding = 0;
            }
            else
            {
                this.PowerGrid.Padding = 5;
            }
            if (Device.Idiom == TargetIdiom.Phone)
            {
                ModeLabel.Margin = (0.5);
                // The base font size for unselected rows scales with screen height, for example
                // 680 / 17 = 40 on a phone. On any other idiom fontsize keeps its previous static
                // value.
                fontsize = App.ScreenHeight / 17;
            }
            else if (Device.Idiom == TargetIdiom.Tablet)
            {
                ModeLabel.Margin = (15);
                fontsize = App.ScreenHeight / 12.5;
            }
            if (Device.Idiom == TargetIdiom.Phone && (Device.RuntimePlatform.Equals(Device.iOS)))
            {
                TimerButton.Margin = new Thickness(20, 10, 0, 10);
            }
            else if (Device.Idiom == TargetIdiom.Tablet && (Device.RuntimePlatform.Equals(Device.iOS)))
            {
                TimerButton.Margin = new Thickness(60, 10, 0, 10);
            }
            else if (Device.Idiom == TargetIdiom.Phone && (Device.RuntimePlatform.Equals(Device.Android)))
            {
                TimerButton.Margin = new Thickness(18, 10, 0, 10);
            }
            else if (Device.Idiom == TargetIdiom.Tablet && (Device.RuntimePlatform.Equals(Device.Android)))
            {
                // Only an Android tablet reporting a screen height of exactly 961 gets the
                // narrower 40 margin; any other height gets 60.
                if (App.ScreenHeight == 961)
                {
                    TimerButton.Margin = new Thickness(40, 10, 0, 10);
                }
                else
                {
                    TimerButton.Margin = new Thickness(60, 10, 0, 10);
                }
            }

            double powerButtonLayoutWidth = 0;
            double powerButtonLayoutHeight = 0;
            double acConfigurationLayoutWidth = 0;
            double acConfigurationLayoutHeight = 0;
            double inandOutlayoutWidthrequest = 0;
            double inandOutlayoutHeightrequest = 0;
            double widthRequestsliderlayout = 0;
            double heightRequestsliderlayout = 0;
            // Each layout is measured with zero width and height constraints, and only the Minimum
            // height of each result is used below.
            SizeRequest size1 = Powerbuttonlayout.Measure(powerButtonLayoutWidth, powerButtonLayoutHeight);
            SizeRequest size2 = AcConfigurationLayout.Measure(acConfigurationLayoutWidth, acConfigurationLayoutHeight);
            SizeRequest size3 = InandOutTempLayout.Measure(inandOutlayoutWidthrequest, inandOutlayoutHeightrequest);
            SizeRequest size4 = sliderlayout.Measure(widthRequestsliderlayout, heightRequestsliderlayout);

            double totalheightusedbyotherUIelemnent = size1.Minimum.Height + size2.Minimum.Height + size3.Minimum.Height + size4.Minimum.Height;
            // Whatever height the other four layouts need at minimum is left for the list; for
            // example, a screen height of 700 minus 400 leaves 300.
            calculatedlistviewheight = App.ScreenHeight - (totalheightusedbyotherUIelemnent);
            calculatedlistviewWidth = App.ScreenWidth / 5;
            calculatedlistviewWidth = calculatedlistviewWidth * 4;
            // Initial state: the configuration layout and open-menu button are shown, while the
            // close-menu button and the second AC layout are hidden.
            AcConfigurationLayout.IsVisible = true;
            MenuButtonclose.IsVisible = false;
            MenuButtonopen.IsVisible = true;
            AC_LayoutTwo.IsVisible = false;
            InandOutTempLayout.IsVisible = true;
            _indoorOutdoorTempLayoutHeight = size3.Minimum.Height;
            // Must run after the sizes above are computed, because it copies
            // calculatedlistviewheight and calculatedlistviewWidth onto the list.
            OnItemSelected();
            MenuButtonclose.IsVisible = false;
            ((CYRONIXOperationSettingsPageViewModel)this.BindingContext).Navigation = this.Navigation;
        }

        /// <summary>
        /// Builds the default 30..17 list, binds it to listView, sizes the rows and attaches the
        /// list event handlers. Each call adds the handlers again, so calling it more than once
        /// would make a tap send more than one message.
        /// </summary>
        public void OnItemSelected()
        {
            try
            {
                // Replaces the collection; the callbacks below only Clear and Add on whatever
                // instance is bound here as ItemsSource.
                temperature = new ObservableCollection<SettingsModel>();
                // Counts down, so 30 is the first row; that gives 14 rows, and only the last row,
                // 17, has its separator hidden.
                for (int i = 30; i >= 17; i--)
                {
                    if (i != 17)
                    {
                        temperature.Add(new SettingsModel { Temperature = i, Subheading = AppResources.C, SelectedItemColor = Color.FromHex("#7FFFFFFF"), SelectedItemFontSize = fontsize, IsDegreeVisible = false, isSepratorVisible = true });
                    }
                    else
                    {
                        temperature.Add(new SettingsModel { Temperature = i, Subheading = AppResources.C, SelectedItemColor = Color.FromHex("#7FFFFFFF"), SelectedItemFontSize = fontsize, IsDegreeVisible = false, isSepratorVisible = false });
                    }
                }

                // Binding the collection instance means later Clear and Add calls update the list
                // in place without rebinding. If temperature is replaced by another collection,
                // the list keeps showing this one.
                listView.ItemsSource = temperature;
                this.listView.HeightRequest = calculatedlistviewheight;

                if ((Device.RuntimePlatform.Equals(Device.Android)) && Device.Idiom == TargetIdiom.Tablet)
                {
                    // On Android and iOS about three rows fit the list height, for example 300 / 3
                    // = 100. On any other platform RowHeight is left as is before the clamp below.
                    listView.RowHeight = Convert.ToInt32(calculatedlistviewheight / 3);
                }
                else if ((Device.RuntimePlatform.Equals(Device.Android)) && Device.Idiom == TargetIdiom.Phone)
                {
                    listView.RowHeight = Convert.ToInt32(calculatedlistviewheight / 3);
                }

                else if (Device.RuntimePlatform.Equals(Device.iOS))
                {

                    listView.RowHeight = Convert.ToInt32(calculatedlistviewheight / 3);
                }


                // Lower bound on row height; with fontsize 40 and the 50 margin, rows are at least
                // 90 high even if the height / 3 value is smaller.
                int heltoextend = (int)(fontsize + MARGIN_LISTVIEW_TEXT);

                if (listView.RowHeight < heltoextend)
                    listView.RowHeight = heltoextend;

                listView.WidthRequest = Convert.ToInt32(calculatedlistviewWidth);


                listView.ItemTapped += ListView_ItemTapped;
                listView.ItemSelected += ListView_ItemSelected;
                listView.Focused += ListView_Focused;
                listView.SeparatorVisibility = SeparatorVisibility.None;
                listView.SeparatorColor = Color.Transparent;
                // With uneven rows off, every row uses the single RowHeight computed above.
                listView.HasUnevenRows = false;

            }
            catch (Exception ex)
            {
                ex.HandleExceptionWithoutAlert();
            }
        }

        /// <summary>
        /// Sends the tapped temperature under "getTemperature" with a list of AC IDs picked by the
        /// view model's scope flags. Apply-to-all wins over apply-to-group, and with neither flag
        /// set only Constants.ACtargetID is targeted.
        /// </summary>
        void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                var cyronixOperationSettingsPageViewModel = (CYRONIXOperationSettingsPageViewModel)BindingContext;
                if (cyronixOperationSettingsPageViewModel.applySettingToAll)
                {
                    // The sender is a fresh object, so subscribers cannot filter this message by
                    // source. An item that is not a SettingsModel would throw here, and the catch
                    // block handles it.
                    MessagingCenter.Send<object, MqttACCommandModel.TemperatureNotification>(new object(), "getTemperature", new MqttACCommandModel.TemperatureNotification { Temperature = (e.Item as SettingsModel).Temperature, AcIdList = cyronixOperationSettingsPageViewModel.AllAcIds });
                }
                else if (cyronixOperationSettingsPageViewModel.applySettingToGroup)
                {
                    MessagingCenter.Send<object, MqttACCommandModel.TemperatureNotification>(new object(), "getTemperature", new MqttACCommandModel.TemperatureNotification { Temperature = (e.Item as SettingsModel).Temperature, AcIdList = cyronixOperationSettingsPageViewModel.acidTobeSelected });
                }
                else
                {
                    MessagingCenter.Send<object, MqttACCommandModel.TemperatureNotification>(new object(), "getTemperature", new MqttACCommandModel.TemperatureNotification { Temperature = (e.Item as SettingsModel).Temperature, AcIdList = new List<string> { Constants.ACtargetID } });
                }
            }

            catch (Exception ex)
            {
                ex.HandleExceptionWithoutAlert();
            }
        }

        void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clears the list background whenever the selection changes, including the
            // programmatic selection set by the value callbacks.
            listView.BackgroundColor = Color.Transparent;
        }

        void ListView_Focused(object sender, FocusEventArgs e)
        {
        }

        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                // An offline device only gets an alert; the subscriptions below are still made.
                if (!Utility.IsNetworkAvilable())
                {
                    Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                }

                // The view model sends under its base type (the base class sends most of these), so
                // the page listens under that type, to its own view model only.
                var vm = BindingContext as ACOperationSettingsPageViewModel;
                MessagingCenter.Subscribe<ACOperationSettingsPageViewModel>(this, "FanModeDataSource", FanModeDataSourceCallback, vm);
                // Unlike the others, this subscription is keyed on the derived view-model type and
                // has no source filter, so it receives TemperatureSet from any sender of that
                // type.
                MessagingCenter.Subscribe<CYRONIXOperationSettingsPageViewModel, OperationSettingsLookUpModel>(this, "TemperatureSet", OnTemperatureSetCallback);
                MessagingCenter.Subscribe<ACOperationSettingsPageViewModel, string>(this, "MessageReceivedFullHeatRange", OnMessageRecievedFullHeatRangeCallback, vm);
                MessagingCenter.Subscribe<ACOperationSettingsPageViewModel, string>(this, "MessageReceived8C", OnMessageRecieved8CCallback, vm);
                MessagingCenter.Subscribe<ACOperationSettingsPageViewModel, string>(this, "MessageReceived", OnMessageRecievedCallback, vm);
                MessagingCenter.Subscribe<ACOperationSettingsPageViewModel>(this, "SwingCommandClicked", OnSwingCommandClickedCallback, vm);
            }
            catch (Exception ex)
            {
                ex.HandleExceptionWithoutAlert();
            }
        }

        private void OnSwingCommandClickedCallback(object obj)
        {
            // Forwards a swing-command message to the slider menu handler with the sender and null
            // event args; it does not switch to the main thread itself.
            OpenSliderMenu1(obj, null);
        }

        private void FanModeDataSourceCallback(ACOperationSettingsPageViewModel sender)
        {
            // Messages may arrive off the UI thread, so all list changes here are queued to the
            // main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    // Hides the list while fan-mode data is shown. The value callbacks below set
                    // IsVisible back to true when a temperature message arrives.
                    if (temperature != null)
                    {
                        listView.IsVisible = false;
                        listView.SeparatorVisibility = SeparatorVisibility.None;
                    }
                }
                catch (Exception ex)
                {
                    ex.HandleExceptionWithoutAlert();
                }
            });

        }

        /// <summary>
        /// Rebuilds the list from a looked-up range without selecting any row. The list runs from
        /// args._maxTemp down to args._minTemp, so _maxTemp 30 and _minTemp 16 give 15 rows, with
        /// 16 having no separator.
        /// </summary>
        private void OnTemperatureSetCallback(CYRONIXOperationSettingsPageViewModel sender, OperationSettingsLookUpModel args)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    if (args != null && temperature != null)
                    {
                        var minTempC = args?._maxTemp;
                        var maxTempC = args?._minTemp;
                        if (temperature != null)
                        {
                            // Clearing the bound collection empties the list view immediately; if
                            // _maxTemp is lower than _minTemp the loop adds nothing and the list
                            // stays empty.
                            temperature.Clear();
                        }
                        for (int i = (int)minTempC; i >= maxTempC; i--)
                        {
                            if (i != maxTempC)
                            {
                                temperature.Add(new SettingsModel { Temperature = i, Subheading = AppResources.C, SelectedItemColor = Color.FromHex("#7FFFFFFF"), SelectedItemFontSize = fontsize, IsDegreeVisible = false, isSepratorVisible = true });
                            }
                            else
                            {
                                temperature.Add(new SettingsModel { Temperature = i, Subheading = AppResources.C, SelectedItemColor = Color.FromHex("#7FFFFFFF"), SelectedItemFontSize = fontsize, IsDegreeVisible = false, isSepratorVisible = false });
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ex.HandleExceptionWithoutAlert();
                }
            });

        }

        /// <summary>
        /// Handles a setpoint string for the full heat range. A value from 5 to 30 rebuilds the
        /// list as 30..5 (26 rows) and highlights the matching row; other values only make the list
        /// visible again.
        /// </summary>
        private void OnMessageRecievedFullHeatRangeCallback(ACOperationSettingsPageViewModel sender, string args)
        {

            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    listView.IsVisible = true;
                    // Null args throws on Trim, and text that int.Parse cannot read throws a
                    // FormatException; the catch block handles both, after the list has already
                    // been made visible.
                    if (args.Trim().ToString() != string.Empty)
                    {
                        int _Value = int.Parse(args);
                        if (_Value >= 5 && _Value <= 30)
                        {
                            if (temperature != null)
                            {
                                // Rebuilding discards the previously highlighted items, so only
                                // the row chosen below carries the highlight afterwards.
                                temperature.Clear();
                                temperature.Count().Equals(0);
                            }
                            if (temperature != null)
                            {
                                for (int i = 30; i >= 5; i--)
                                {
                                    if (i != 5)
                                    {
                                        temperature.Add(new SettingsModel { Temperature = i, Subheading = AppResources.C, SelectedItemColor = Color.FromHex("#7FFFFFFF"), SelectedItemFontSize = fontsize, IsDegreeVisible = false, isSepratorVisible = true });
                                    }
                                    else
                                    {
                                        temperature.Add(new SettingsModel { Temperature = i, Subheading = AppResources.C, SelectedItemColor = Color.FromHex("#7FFFFFFF"), SelectedItemFontSize = fontsize, IsDegreeVisible = false, isSepratorVisible = false });
                                    }
                                }
                            }
                            if (_Value != 0)
                            {
                                if (temperature != null)
                                {
                                    // Because _Value was range-checked and every value from 5 to
                                    // 30 was just added, this lookup finds a row. FirstOrDefault
                                    // would give null otherwise, and the block below would be
                                    // skipped.
                                    TempEightC = temperature.Where(x => x.Temperature == Convert.ToInt64(_Value)).FirstOrDefault();
                                }
                            }
                            if (TempEightC != null)
                            {
                                if (TempEightC.Temperature == 5)
                                {
                                    TempEightC.isSepratorVisible = false;
                                }
                                if (Device.RuntimePlatform.Equals(Device.iOS))
                                {
                                    // Queues the highlight for a later main-thread pass instead of
                                    // running it inline, after the rebuild has been queued to the
                                    // list.
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        TempEightC.Subheading = AppResources.C;
                                        // Selecting the row also raises ItemSelected, which clears
                                        // the list background.
                                        listView.SelectedItem = TempEightC;
                                        TempEightC.SelectedItemColor = Color.White;
                                        if (Device.Idiom == TargetIdiom.Phone)
                                        {
                                            // On an iOS phone the selected row is drawn larger
                                            // than the others, for example 700 / 10.5 ≈ 66.7
                                            // against the base 700 / 17 ≈ 41.2.
                                            TempEightC.SelectedItemFontSize = App.ScreenHeight / 10.5;
                                        }
                                        else if (Device.Idiom == TargetIdiom.Tablet)
                                        {
                                            TempEightC.SelectedItemFontSize = App.ScreenHeight / 7.5;
                                        }
                                        TempEightC.IsDegreeVisible = true;
                                        listView.ScrollTo(TempEightC, ScrollToPosition.Center, true);

                                    });
                                }
                                else
                                {
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        TempEightC.Subheading = AppResources.C;
                                        listView.SelectedItem = TempEightC;
                                        TempEightC.SelectedItemColor = Color.White;
                                        if (Device.Idiom == TargetIdiom.Phone)
                                        {
                                            // Android phones use a divisor of 12 instead of 10.5;
                                            // tablets use 7.5 on both platforms.
                                            TempEightC.SelectedItemFontSize = App.ScreenHeight / 12;
                                        }
                                        else if (Device.Idiom == TargetIdiom.Tablet)
                                        {
                                            TempEightC.SelectedItemFontSize = App.ScreenHeight / 7.5;
                                        }
                                        TempEightC.IsDegreeVisible = true;
                                        listView.ScrollTo(TempEightC, ScrollToPosition.Center, true);

                                    });
                                }


                            }
                        }

                    }
                }
                catch (Exception ex)
                {
                    ex.HandleExceptionWithoutAlert();
                }
            });

        }

        /// <summary>
        /// Handles a setpoint string for the 8C range, which is shown as 13 down to 5 (9 rows). A
        /// value above 13 is first lowered by 16, so 21 becomes 5 and 29 becomes 13.
        /// </summary>
        private void OnMessageRecieved8CCallback(ACOperationSettingsPageViewModel sender, string args)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    listView.IsVisible = true;
                    if (args.Trim().ToString() != string.Empty)
                    {
                        int _Value = int.Parse(args);
                        // After the shift, inputs 14 to 20 give -2 to 4 and inputs above 29 stay
                        // above 13; both fall outside 5..13 and leave the list unchanged apart
                        // from being made visible.
                        if (_Value > 13)
                        {
                            _Value = _Value - 16;
                        }
                        if (_Value >= 5 && _Value <= 13)
                        {
                            if (temperature != null)
                            {
                                temperature.Clear();
                            }
                            if (temperature != null)
                            {
                                // As in the full-range handler, the list is rebuilt from scratch,
                                // so earlier highlights are dropped and the lowest row, 5, has no
                                // separator.
                                for (int i = 13; i >= 5; i--)
                                {
                                    if (i != 5)
                                    {
                                        temperature.Add(new SettingsModel { Temperature = i, Subheading = AppResources.C, SelectedItemColor = Color.FromHex("#7FFFFFFF"), SelectedItemFontSize = fontsize, IsDegreeVisible = false, isSepratorVisible = true });
                                    }
                                    else
                                    {
                                        temperature.Add(new SettingsModel { Temperature = i, Subheading = AppResources.C, SelectedItemColor = Color.FromHex("#7FFFFFFF"), SelectedItemFontSize = fontsize, IsDegreeVisible = false, isSepratorVisible = false });
                                    }
                                }
                            }
                            if (_Value != 0)
                            {
                                if (temperature != null)
                                {
                                    // The lookup uses the shifted value, so an input of 24 selects
                                    // the row for 8.
                                    TempEightC = temperature.Where(x => x.Temperature == Convert.ToInt64(_Value)).FirstOrDefault();
                                }
                            }
                            if (TempEightC != null)
                            {
                                if (TempEightC.Temperature == 5)
                                {
                                    TempEightC.isSepratorVisible = false;
                                }
                                if (Device.RuntimePlatform.Equals(Device.iOS))
                                {
                                    // Highlights the matched row on a later main-thread pass: it
                                    // sets white text, a larger font, shows the degree mark,
                                    // selects the row and centers it.
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        TempEightC.Subheading = AppResources.C;
                                        if (TempEightC.Temperature > 13)
                                        {
                                            TempEightC.Temperature -= 16;
                                        }
                                        listView.SelectedItem = TempEightC;
                                        TempEightC.SelectedItemColor = Color.White;
                                        if (Device.Idiom == TargetIdiom.Phone)
                                        {
                                            // Uses the same font divisors as the full-range
                                            // handler: 10.5 for iOS phones, 12 for Android phones
                                            // and 7.5 for tablets.
                                            TempEightC.SelectedItemFontSize = App.ScreenHeight / 10.5;
                                        }
                                        else if (Device.Idiom == TargetIdiom.Tablet)
                                        {
                                            TempEightC.SelectedItemFontSize = App.ScreenHeight / 7.5;
                                        }

                                        TempEightC.IsDegreeVisible = true;
                                        listView.ScrollTo(TempEightC, ScrollToPosition.Center, true);


                                    });
                                }
                                else
                                {
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        TempEightC.Subheading = AppResources.C;
                                        if (TempEightC.Temperature > 13)
                                        {
                                            TempEightC.Temperature -= 16;
                                        }
                                        listView.SelectedItem = TempEightC;
                                        TempEightC.SelectedItemColor = Color.White;
                                        if (Device.Idiom == TargetIdiom.Phone)
                                        {
                                            TempEightC.SelectedItemFontSize = App.ScreenHeight / 12;
                                        }
                                        else if (Device.Idiom == TargetIdiom.Tablet)
                                        {
                                            TempEightC.SelectedItemFontSize = App.ScreenHeight / 7.5;
                                        }
                                        TempEightC.IsDegreeVisible = true;
                                        listView.ScrollTo(TempEightC, ScrollToPosition.Center, true);

                                    });
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ex.HandleExceptionWithoutAlert();
                }
            });
        }
    }
}
