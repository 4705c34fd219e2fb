/*
 * Shows an air-conditioner control page whose centre is a scrolling list of whole-degree
 * temperatures, and turns a tap on a row into a "getTemperature" message for one, a group or all
 * units. The constructor sizes the layout from the screen and the measured heights of the fixed
 * panels, then fills the list with a default range. OnAppearing subscribes to view-model messages
 * that rebuild the list for a new range, pick and enlarge the reported temperature, and scroll it
 * to the centre. The list callbacks share the temperature collection and the TempEightC field, and
 * each does its UI work through Device.BeginInvokeOnMainThread.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;
using SmartAC.common;
using SmartAC.Helper;
using SmartAC.Models;
using SmartAC.Models.ACServices;
using SmartAC.Models.MQTTServices;
using SmartAC.Models.MQTTServices.MqttACCommandModel;
using SmartAC.Resx;
using SmartAC.Services;
using SmartAC.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAC.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ACOperationSettingsPage : ContentPage
    {
        ObservableCollection<Grouping<string, RadioOption>> RadioOptionsList = new ObservableCollection<Grouping<string, RadioOption>>();
        ObservableCollection<SettingsModel> _temperature = new ObservableCollection<SettingsModel>();
        /// <summary>
        /// Bound list source; the setter raises a change so bindings see a replaced collection,
        /// while the callbacks below mostly clear and refill the same instance instead.
        /// </summary>
        public ObservableCollection<SettingsModel> temperature {
            get => _temperature;
            set
            {
                _temperature = value;
                OnPropertyChanged(nameof(temperature));
            }
        }
        private SettingsModel Temp;
        /// <summary>
        /// Row currently shown as selected by either message callback; it is replaced whenever a
        /// callback finds a matching row, and becomes null when none matches.
        /// </summary>
        private SettingsModel TempEightC;
        /// <summary>
        /// Height left for the temperature list after the fixed panels, computed once in the
        /// constructor and reused for the list height and row height.
        /// </summary>
        public double calculatedlistviewheight = 0;
        public double calculatedlistviewWidth = 0;
        /// <summary>
        /// Static, so the value is shared by every instance of the page; only phone and tablet
        /// idioms set it, so any other idiom keeps the earlier value, or 0 on first use.
        /// </summary>
        public static double fontsize;
        public MQTTCommandJsonModel mQTTCommandJsonModel;
        /// <summary>
        /// Extra pixels added to the font size to give the smallest row height that still fits the
        /// text.
        /// </summary>
        const int MARGIN_LISTVIEW_TEXT = 50;
        double _indoorOutdoorTempLayoutHeight;
        /// <summary>
        /// Expects the BindingContext to be an ACOperationSettingsPageViewModel once
        /// InitializeComponent has run; a null context makes the final assignment throw, and
        /// nothing here catches it.
        /// </summary>
        public ACOperationSettingsPage()
        {
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, true);
            NavigationPage.SetBackButtonTitle(this, "");
            listView.HeightRequest = 0;
            // Android phones get a negative padding, which pulls the power grid outward by 10; iOS
            // phones get none and every other case gets 5.
            if (Device.RuntimePlatform.Equals("Android") && Device.Idiom == TargetIdiom.Phone)
            {
                PowerGrid.Padding = new Thickness(-10);
            }
            else if(Device.RuntimePlatform.Equals("iOS") && Device.Idiom == TargetIdiom.Phone)
            {
                PowerGrid.Padding = new Thickness(0);
            }
            else
            {
                PowerGrid.Padding = new Thickness(5);
            }
            // Unselected row font scales with screen height: on a phone 800 high this is about
            // 47.1, on a tablet 800 high it is 64.
            if (Device.Idiom == TargetIdiom.Phone)
            {
                ModeLabel.Margin = 0.5;
                fontsize = App.ScreenHeight / 17;
            }
            else if (Device.Idiom == TargetIdiom.Tablet)
            {
                ModeLabel.Margin = 15;
                fontsize = App.ScreenHeight / 12.5;
            }
             
            if(Device.Idiom == TargetIdiom.Phone && Device.RuntimePlatform.Equals("iOS")) //6.7 and 7.9
            {
                TimerButton.Margin = new Thickness(20, 10, 0, 10);
            }
            else if(Device.Idiom == TargetIdiom.Tablet && Device.RuntimePlatform.Equals("iOS")) //10.5 , 12.9 and 11
            {
                TimerButton.Margin = new Thickness(60, 10, 0, 10);
            }   
            else if(Device.Idiom == TargetIdiom.Phone && Device.RuntimePlatform.Equals("Android"))
            {
                TimerButton.Margin = new Thickness(18, 10, 0, 10);
            }
            else if(Device.Idiom == TargetIdiom.Tablet && Device.RuntimePlatform.Equals("Android"))
            {
                // Android tablets whose reported screen height is exactly 961 get a narrower left
                // margin of 40 instead of 60.
                if (App.ScreenHeight == 961)
                {
                    TimerButton.Margin = new Thickness(40, 10, 0, 10);
                }
                else
                {
                    TimerButton.Margin = new Thickness(60, 10, 0, 10);
                }
                
            }
            var widthConstraint = 0.0;
            var heightConstraint = 0.0;
            var widthConstraint1 = 0.0;
            var heightConstraint1 = 0.0;
            var widthConstraint2 = 0.0;
            var heightConstraint2 = 0.0;
            var widthConstraint3 = 0.0;
            var heightConstraint3 = 0.0;
            // Each panel is measured with zero width and height constraints, and only the Minimum
            // height of each result is used below.
            var sizeRequest1 = Powerbuttonlayout.Measure(widthConstraint, heightConstraint);
            var sizeRequest2 = AcConfigurationLayout.Measure(widthConstraint1, heightConstraint1);
            var SizeRequest3 = InandOutTempLayout.Measure(widthConstraint2, heightConstraint2);
            var SizeRequest4 = sliderlayout.Measure(widthConstraint3, heightConstraint3);
            double totalheightofScreen = sizeRequest1.Minimum.Height + sizeRequest2.Minimum.Height + SizeRequest3.Minimum.Height + SizeRequest4.Minimum.Height;
            // List height is whatever the four panels leave; for example a screen 800 high with
            // panel minimums summing to 500 gives 300.
            calculatedlistviewheight = App.ScreenHeight - totalheightofScreen;
            // List width is four fifths of the screen width, e.g. 400 gives 80 then 320.
            calculatedlistviewWidth = App.ScreenWidth / 5;
            calculatedlistviewWidth = calculatedlistviewWidth * 4;
            AcConfigurationLayout.IsVisible = true;
            MenuButtonclose.IsVisible = false;
            MenuButtonopen.IsVisible = true;
            AC_LayoutTwo.IsVisible = false;
            InandOutTempLayout.IsVisible = true;
            // Keeps the measured minimum height of the indoor/outdoor panel for later use by the
            // page.
            _indoorOutdoorTempLayoutHeight = SizeRequest3.Minimum.Height;
            // Must run after calculatedlistviewheight and the width are set, because it copies
            // them onto the list.
            OnItemSelected();
            MenuButtonclose.IsVisible = false;
            // Hands the page's navigation to the view model so it can push or pop pages itself.
            var viewmodel = (ACOperationSettingsPageViewModel)this.BindingContext;
            viewmodel.Navigation = this.Navigation;
        }
        /// <summary>
        /// Builds the default list, 30 down to 17 (fourteen rows), sizes the list and wires its
        /// handlers; it is called only from the constructor, so the handlers are attached once.
        /// </summary>
        public void OnItemSelected()
        {
            try
            {
                temperature = new ObservableCollection<SettingsModel>();
                // Counts down so the highest temperature is the first row; only the last row, 17,
                // hides its separator.
                for (int i = 30; i >= 17; i = i - 1)
                {
                    if (i != 17)
                        temperature.Add(new SettingsModel { Temperature = i, Subheading = AppResources.C, SelectedItemColor = Color.FromHex("#7FFFFFFF"), SelectedItemFontSize = fontsize, IsDegreeVisible = false ,isSepratorVisible = true });
                    else
                        temperature.Add(new SettingsModel { Temperature = i, Subheading = AppResources.C, SelectedItemColor = Color.FromHex("#7FFFFFFF"), SelectedItemFontSize = fontsize, IsDegreeVisible = false, isSepratorVisible = false });
                }
                listView.ItemsSource = temperature;
                listView.HeightRequest = calculatedlistviewheight;
                // Every branch divides the list height by three, so about three rows fit; on any
                // platform other than Android or iOS the row height is left unchanged.
                if (Device.RuntimePlatform.Equals("Android") && Device.Idiom == TargetIdiom.Tablet)
                {
                    listView.RowHeight = Convert.ToInt32(calculatedlistviewheight / 3);
                }
                else if(Device.RuntimePlatform.Equals("Android") && Device.Idiom == TargetIdiom.Phone)
                {
                    listView.RowHeight = Convert.ToInt32(calculatedlistviewheight / 3);
                }
                else if(Device.RuntimePlatform.Equals("iOS"))
                {
                    listView.RowHeight = Convert.ToInt32(calculatedlistviewheight / 3);
                }
                // Floor on row height: with fontsize 47.06 this is (int)97.06 = 97, so a 300-high
                // list keeps its 100-pixel rows, while a 240-high list's 80-pixel rows are raised
                // to 97.
                var minRowHeight = (int)(fontsize + MARGIN_LISTVIEW_TEXT);
                if (listView.RowHeight < minRowHeight)
                {
                    listView.RowHeight = minRowHeight;
                }
                listView.WidthRequest = Convert.ToInt32(calculatedlistviewWidth);
                listView.ItemTapped += ListView_ItemTapped;
                listView.ItemSelected += ListView_ItemSelected;
                listView.Focused += ListView_Focused;
                listView.SeparatorVisibility = SeparatorVisibility.None;
                listView.SeparatorColor = Color.Transparent;
                listView.HasUnevenRows = false;

            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }
        /// <summary>
        /// Sends the tapped temperature to "getTemperature" subscribers; the page's own list is not
        /// changed here, and the highlight only moves when a message callback reports a value back.
        /// </summary>
        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                var dataContext = (ACOperationSettingsPageViewModel)this.BindingContext;
                // Target choice is ordered: applySettingToAll wins over applySettingToGroup, and
                // with neither set the list holds only Constants.ACtargetID; a tapped item that is
                // not a SettingsModel makes the "as" cast null and the thrown exception is handled
                // below.
                if (dataContext.applySettingToAll)
                    MessagingCenter.Send<object, TemperatureNotification>(new object(), "getTemperature", new TemperatureNotification { Temperature = (e.Item as SettingsModel).Temperature, AcIdList = dataContext.AllAcIds });
                else if (dataContext.applySettingToGroup)
                    MessagingCenter.Send<object, TemperatureNotification>(new object(), "getTemperature", new TemperatureNotification { Temperature = (e.Item as SettingsModel).Temperature, AcIdList = dataContext.acidTobeSelected });
                else
                    MessagingCenter.Send<object, TemperatureNotification>(new object(), "getTemperature", new TemperatureNotification { Temperature = (e.Item as SettingsModel).Temperature, AcIdList = new List<string>(new string[] { Constants.ACtargetID }) });
            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }
        /// <summary>
        /// Resets the list background on each selection change so the platform's selection colour
        /// does not stay behind; the row highlight comes from each item's own colour and font size.
        /// </summary>
        void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            listView.BackgroundColor = Color.Transparent;
        }

        void ListView_Focused(object sender, FocusEventArgs e)
        {

        }
        /// <summary>
        /// Checks connectivity and subscribes to the view model's messages each time the page
        /// appears; the subscriptions use this page as the subscriber and only accept
        /// ACOperationSettingsPageViewModel senders.
        /// </summary>
        protected override void OnAppearing()
        {
            try
            {
            base.OnAppearing();
            // Only an alert is shown when offline; the subscriptions below still run.
            if (!Utility.IsNetworkAvilable())
            {
                Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
            }
            
             MessagingCenter.Subscribe<ACOperationSettingsPageViewModel>(this, "FanModeDataSource", FanModeDataSourceCallback);
             MessagingCenter.Subscribe<ACOperationSettingsPageViewModel, OperationSettingsLookUpModel>(this, "TemperatureSet", OnTemperatureSetCallback);
             MessagingCenter.Subscribe<ACOperationSettingsPageViewModel, String>(this, "MessageReceivedFullHeatRange", OnMessageRecievedFullHeatRangeCallback);
             MessagingCenter.Subscribe<ACOperationSettingsPageViewModel, String>(this, "MessageReceived8C", OnMessageRecieved8CCallback);
             MessagingCenter.Subscribe<ACOperationSettingsPageViewModel, String>(this, "MessageReceived", OnMessageRecievedCallback);
             MessagingCenter.Subscribe<ACOperationSettingsPageViewModel>(this, "SwingCommandClicked", OnSwingCommandClickedCallback);
            }
            catch (Exception ex )
            {
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }
        /// <summary>
        /// Runs the same handler as a tap on the slider menu control, passing the message sender
        /// and a null event argument.
        /// </summary>
        private void OnSwingCommandClickedCallback(object obj)
        {
            OpenSliderMenu1(obj, null);
        }
        /// <summary>
        /// Hides the temperature list when the fan-mode data arrives; the three temperature message
        /// callbacks set it visible again.
        /// </summary>
        private void FanModeDataSourceCallback(ACOperationSettingsPageViewModel sender)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    if (temperature != null)
                    {
                        listView.IsVisible = false;
                        listView.SeparatorVisibility = SeparatorVisibility.None;
                    }
                }
                catch (Exception ex)
                {
                    Utility.HandleExceptionWithoutAlert(ex);
                }
            });
        }

        /// <summary>
        /// Rebuilds the list for a range sent by the view model, highest first, without choosing a
        /// selected row; e.g. max 30 and min 16 gives fifteen rows, and a min above the max leaves
        /// the list empty.
        /// </summary>
        private void OnTemperatureSetCallback(ACOperationSettingsPageViewModel sender, OperationSettingsLookUpModel args)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    if (args != null)
                    {
                        if (temperature != null)
                        {
                            int maxVal = args._maxTemp;
                            int minVal = args._minTemp;
                            // Clearing and refilling the existing collection keeps the same
                            // instance bound to the list, so no new ItemsSource is needed.
                            temperature.Clear();
                            for (int i = maxVal; i >= minVal; i = i - 1)
                            {
                                if (i != minVal)
                                    temperature.Add(new SettingsModel { Temperature = i, Subheading = AppResources.C, SelectedItemColor = Color.FromHex("#7FFFFFFF"), SelectedItemFontSize = fontsize, IsDegreeVisible = false ,isSepratorVisible = true });
                                else
                                    temperature.Add(new SettingsModel { Temperature = i, Subheading = AppResources.C, SelectedItemColor = Color.FromHex("#7FFFFFFF"), SelectedItemFontSize = fontsize, IsDegreeVisible = false, isSepratorVisible = false });
                            }

                        }
                    }
                }
                catch (Exception ex)
                {
                    Utility.HandleExceptionWithoutAlert(ex);
                }
            });
        }

        /// <summary>
        /// Handles a reported temperature in the full 5 to 30 range: rebuilds the list as 30 down
        /// to 5 (26 rows), then enlarges the matching row and scrolls it to the centre.
        /// </summary>
        private void OnMessageRecievedFullHeatRangeCallback(ACOperationSettingsPageViewModel sender, String args)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    // Shown before parsing, so an empty, out-of-range or unparsable value still
                    // leaves the list visible with its earlier rows.
                    listView.IsVisible = true;
                    // A null argument throws on Trim and a non-numeric one throws in int.Parse;
                    // both reach the catch below and leave the list unchanged.
                    if (args.Trim().ToString() != string.Empty)
                    {
                        int _Value = int.Parse(args);
                        // Values outside 5 to 30 are ignored, so the list and the current
                        // selection stay as they were.
                        if (_Value >= 5 && _Value <= 30)
                        {
                            if (temperature != null)
                            {
                                temperature.Clear();
                            }
                            if (temperature != null)
                            {
                                for (int i = 30; i >= 5; i = i - 1)
                                {
                                    if (i != 5)
                                        temperature.Add(new SettingsModel { Temperature = i, Subheading = AppResources.C, SelectedItemColor = Color.FromHex("#7FFFFFFF"), SelectedItemFontSize = fontsize, IsDegreeVisible = false, isSepratorVisible = true });
                                    else
                                        temperature.Add(new SettingsModel { Temperature = i, Subheading = AppResources.C, SelectedItemColor = Color.FromHex("#7FFFFFFF"), SelectedItemFontSize = fontsize, IsDegreeVisible = false, isSepratorVisible = false });

                                }
                            }
                            if (_Value != 0)
                            {
                                if (temperature != null)
                                {
                                    // Because the list was just rebuilt, the previous TempEightC
                                    // row is no longer in it; this finds the new row object for
                                    // the reported value, e.g. "22" selects the ninth row.
                                    TempEightC = temperature.Where(x => x.Temperature == Convert.ToInt64(_Value)).FirstOrDefault();
                                }
                                if (TempEightC != null)
                                {
                                    // Keeps the separator hidden when the lowest row is the
                                    // selected one, matching how the list was built.
                                    if (TempEightC.Temperature == 5)
                                    {
                                        TempEightC.isSepratorVisible = false;
                                    }

                                    // Platforms differ only in the phone font for the selected
                                    // row: iOS phones divide screen height by 10.5, others by 12,
                                    // and tablets on either platform by 7.5.
                                    if (Device.RuntimePlatform.Equals("iOS"))
                                    {
                                        // Queued as a separate main-thread action, so the
                                        // selection and scroll run after this callback has
                                        // returned.
                                        Device.BeginInvokeOnMainThread(() =>
                                       {
                                           TempEightC.Subheading = AppResources.C;
                                           listView.SelectedItem = TempEightC;
                                           TempEightC.SelectedItemColor = Color.White;
                                           if (Device.Idiom == TargetIdiom.Phone)
                                           {
                                               // On an 800-high phone the selected row's font
                                               // becomes about 76.2, against about 47.1 for
                                               // unselected rows.
                                               TempEightC.SelectedItemFontSize = App.ScreenHeight / 10.5;
                                           }
                                           else if (Device.Idiom == TargetIdiom.Tablet)
                                           {
                                               TempEightC.SelectedItemFontSize = App.ScreenHeight / 7.5;
                                           }
                                           TempEightC.IsDegreeVisible = true;
                                           // Centring the chosen row makes it sit between the
                                           // neighbouring rows in the roughly three-row viewport.
                                           listView.ScrollTo(TempEightC, position: ScrollToPosition.Center, animated: true);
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
                                               TempEightC.SelectedItemFontSize = App.ScreenHeight / 12;
                                           }
                                           else if (Device.Idiom == TargetIdiom.Tablet)
                                           {
                                               TempEightC.SelectedItemFontSize = App.ScreenHeight / 7.5;
                                           }
                                           TempEightC.IsDegreeVisible = true;
                                           listView.ScrollTo(TempEightC, position: ScrollToPosition.Center, animated: true);
                                       });
                                    }
                                    
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Utility.HandleExceptionWithoutAlert(ex);
                }
            });
        }

        /// <summary>
        /// Handles a reported temperature in the 5 to 13 range: rebuilds the list as 13 down to 5
        /// (nine rows) and highlights and centres the matching row, as in the full-range callback.
        /// </summary>
        private void OnMessageRecieved8CCallback(ACOperationSettingsPageViewModel sender, String args)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    listView.IsVisible = true;
                    // A null, empty or non-numeric argument ends up as for the full-range
                    // callback: the list becomes visible and keeps its earlier rows.
                    if (args.Trim().ToString() != string.Empty)
                    {
                        int _Value = int.Parse(args);
                        // Values above 13 are reduced by 16 before the range check, so "24"
                        // becomes 8 and is selected, while "14" becomes -2 and is ignored.
                        if (_Value > 13)
                        {
                            _Value = _Value - 16;
                        }
                        // Only values 5 to 13 after the reduction change the list; anything else
                        // leaves the earlier rows and selection in place.
                        if (_Value >= 5 && _Value <= 13)
                        {
                            if (temperature != null)
                            {
                                temperature.Clear();
                            }
                            if (temperature != null)
                            {
                                // Nine rows, 13 first, with the separator hidden only under the
                                // last row, 5.
                                for (int i = 13; i >= 5; i = i - 1)
                                {
                                    if (i != 5)
                                        temperature.Add(new SettingsModel { Temperature = i, Subheading = AppResources.C, SelectedItemColor = Color.FromHex("#7FFFFFFF"), SelectedItemFontSize = fontsize, IsDegreeVisible = false, isSepratorVisible = true });
                                    else
                                        temperature.Add(new SettingsModel { Temperature = i, Subheading = AppResources.C, SelectedItemColor = Color.FromHex("#7FFFFFFF"), SelectedItemFontSize = fontsize, IsDegreeVisible = false, isSepratorVisible = false });

                                }
                            }
                            if (_Value != 0)
                            {
                                if (temperature != null)
                                {
                                    // Finds the freshly built row for the reduced value, e.g. 8 is
                                    // the sixth row from the top.
                                    TempEightC = temperature.Where(x => x.Temperature == Convert.ToInt64(_Value)).FirstOrDefault();
                                }
                                if (TempEightC != null)
                                {

                                    if (TempEightC.Temperature == 5)
                                    {
                                        TempEightC.isSepratorVisible = false;
                                    }

                                    if (Device.RuntimePlatform.Equals("iOS"))
                                    {
                                        // Queued as a separate main-thread action, so selecting,
                                        // resizing and scrolling happen after this callback
                                        // returns.
                                        Device.BeginInvokeOnMainThread(() =>
                                       {
                                           TempEightC.Subheading = AppResources.C;
                                           if (TempEightC.Temperature > 13)
                                           {
                                               TempEightC.Temperature = TempEightC.Temperature - 16;
                                           }
                                           listView.SelectedItem = TempEightC;
                                           TempEightC.SelectedItemColor = Color.White;
                                           if (Device.Idiom == TargetIdiom.Phone)
                                           {
                                               // Selected-row fonts match the full-range callback:
                                               // screen height over 10.5 on iOS phones, over 12 on
                                               // other phones and over 7.5 on tablets.
                                               TempEightC.SelectedItemFontSize = App.ScreenHeight / 10.5;
                                           }
                                           else if (Device.Idiom == TargetIdiom.Tablet)
                                           {
                                               TempEightC.SelectedItemFontSize = App.ScreenHeight / 7.5;
                                           }
                                           TempEightC.IsDegreeVisible = true;
                                           listView.ScrollTo(TempEightC, position: ScrollToPosition.Center, animated: true);
                                       });
                                    }
                                    else
                                    {
                                        // Same steps as the iOS branch apart from the phone font
                                        // divisor of 12, so changes to the selection look should
                                        // be made in both branches.
                                        Device.BeginInvokeOnMainThread(() =>
                                       {
                                           TempEightC.Subheading = AppResources.C;
                                           if (TempEightC.Temperature > 13)
                                           {
                                               TempEightC.Temperature = TempEightC.Temperature - 16;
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
                                           listView.ScrollTo(TempEightC, position: ScrollToPosition.Center, animated: true);
                                       });
                                    }

                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Utility.HandleExceptionWithoutAlert(ex);
                }
            });
        }
    }
}
