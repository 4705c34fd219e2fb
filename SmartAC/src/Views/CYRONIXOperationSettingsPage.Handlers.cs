/*
 * Reacts to temperature messages from the view model and switches the page between two slider-menu
 * layouts. When a message arrives, the callback rebuilds the shared `temperature` collection as a
 * descending 30-to-17 list. It then picks the row matching the received value, brightens and
 * enlarges it, and scrolls it to the centre. The open and close handlers swap which layouts are
 * visible, resize `listView` from `calculatedlistviewheight`, and re-centre the current selection
 * on a later main-thread pass. On disappearing, the page unsubscribes from its MessagingCenter
 * messages.
 */
using Prism.Navigation;
using System;
using System.Linq;
using Xamarin.Forms;
using SmartAC.Models;
using SmartAC.Resx;
using SmartAC.ViewModels;
using Device = Xamarin.Forms.Device;
using SmartAC.Helper;

namespace SmartAC.Views
{
    public partial class CYRONIXOperationSettingsPage : ContentPage
    {
        /// <summary>
        /// Acts only when the string parses to a value from 17 to 30 inclusive. A blank or
        /// whitespace string skips all work. A non-numeric string makes Int32.Parse throw, and a
        /// null string throws at Trim; both end in the catch block.
        /// </summary>
        void OnMessageRecievedCallback(ACOperationSettingsPageViewModel sender , string args)
        {
            // Queues the work on the UI thread, so list and selection changes happen there
            // whichever thread published the message.
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    // The list is shown before the value is checked, so out-of-range or blank
                    // messages still make it visible.
                    listView.IsVisible = true;
                    if (args.Trim().ToString() != string.Empty)
                    {
                        int temp1 = Int32.Parse(args.ToString());

                        // For example, "25" passes, while "16" or "31" leave the existing rows and
                        // selection untouched.
                        if (temp1 >= 17 && temp1 <= 30)
                        {
                            // Clearing first discards any earlier highlight, so each message
                            // starts from a fresh list.
                            if (temperature != null)
                            {
                                temperature.Clear();
                            }
                            if (temperature != null)
                            {
                                // Builds 14 rows in descending order, so 30 is at the top and 17
                                // at the bottom.
                                for (int i = 30; i >= 17; i--)
                                {
                                    // The bottom row, 17, is the only one created without a
                                    // separator.
                                    if (i == 17)
                                    {

                                        // Every row starts dimmed: semi-transparent white, the
                                        // default `fontsize`, and the degree sign hidden.
                                        temperature.Add(new SettingsModel()
                                        {
                                            Temperature = i,
                                            Subheading = AppResources.C,
                                            SelectedItemColor = Color.FromHex("#7FFFFFFF"),
                                            SelectedItemFontSize = fontsize,
                                            IsDegreeVisible = false,
                                            isSepratorVisible = false


                                        });
                                    }
                                    else
                                    {
                                        temperature.Add(new SettingsModel()
                                        {
                                            Temperature = i,
                                            Subheading = AppResources.C,
                                            SelectedItemColor = Color.FromHex("#7FFFFFFF"),
                                            SelectedItemFontSize = fontsize,
                                            IsDegreeVisible = false,
                                            isSepratorVisible = true
                                        });


                                    }
                                  
                                }
                            
                                
                            }
                            if (args != "0")
                            {
                                if (temperature != null)
                                {
                                    // Matches on the numeric value, so "22" selects the row whose
                                    // Temperature is 22; FirstOrDefault gives null if no row
                                    // matches.
                                    Temp = temperature.Where(x => x.Temperature == Convert.ToInt64(args)).FirstOrDefault();

                                }

                                if (Temp != null)
                                {
                                   
                                    if (Temp.Temperature == 17)
                                    {
                                        Temp.isSepratorVisible = false;
                                    }
                                    // Both branches do the same thing except for the tablet font
                                    // divisor.
                                    if (Device.RuntimePlatform.Equals("iOS"))
                                    {
                                        // Posted as a separate main-thread callback, so the
                                        // highlight runs only after the current callback has
                                        // finished rebuilding the list.
                                        Device.BeginInvokeOnMainThread(() =>
                                        {

                                            Temp.Subheading = AppResources.C;
                                            listView.SelectedItem = Temp;
                                            Temp.SelectedItemColor = Color.White;
                                            if (Device.Idiom == TargetIdiom.Tablet)
                                            {
                                                // On an iOS tablet with a ScreenHeight of 1024, this
                                                // gives 1024 / 10.5 ≈ 97.5; on phones on either
                                                // platform, 800 / 7.5 ≈ 106.7.
                                                Temp.SelectedItemFontSize = App.ScreenHeight / 10.5;
                                            }
                                            else if (Device.Idiom == TargetIdiom.Phone)
                                            {
                                                Temp.SelectedItemFontSize = App.ScreenHeight / 7.5; 
                                            }

                                            Temp.IsDegreeVisible = true;
                                            // Scrolls with animation so the selected row lands in
                                            // the centre of the list.
                                            listView.ScrollTo(Temp, ScrollToPosition.Center, true);
                                           
                                        });
                                    }
                                    else
                                    {
                                        Device.BeginInvokeOnMainThread(() =>
                                        {

                                            Temp.Subheading = AppResources.C;
                                            listView.SelectedItem = Temp;
                                            Temp.SelectedItemColor = Color.White;
                                            if (Device.Idiom == TargetIdiom.Tablet)
                                            {
                                                // On a tablet that is not iOS, the larger divisor
                                                // gives a smaller font: 1024 / 12 ≈ 85.3.
                                                Temp.SelectedItemFontSize = App.ScreenHeight / 12;
                                            }
                                            else if (Device.Idiom == TargetIdiom.Phone)
                                            {
                                                Temp.SelectedItemFontSize = App.ScreenHeight / 7.5;
                                            }

                                            Temp.IsDegreeVisible = true;
                                            listView.ScrollTo(Temp, ScrollToPosition.Center, true);
                                            

                                        });
                                    }

                                }
                            }
                           
                        }
                    }
                  }
                catch (Exception ex)
                {
                    // Errors from parsing or UI updates are passed to this helper instead of being
                    // thrown past the main-thread callback.
                    Utility.HandleExceptionWithoutAlert(ex);
                }
                
            });
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Each Unsubscribe must use the same sender type, argument type and message name as
            // its Subscribe call; otherwise that subscription stays registered.
            MessagingCenter.Unsubscribe<ACOperationSettingsPageViewModel>(this, "FanModeDataSource");
            MessagingCenter.Unsubscribe<ACOperationSettingsPageViewModel, string>(this, "MessageReceived");
            MessagingCenter.Unsubscribe<ACOperationSettingsPageViewModel, string>(this, "MessageReceived8C");
            MessagingCenter.Unsubscribe<ACOperationSettingsPageViewModel, string>(this, "MessageReceivedFullHeatRange");
            MessagingCenter.Unsubscribe<CYRONIXOperationSettingsPageViewModel, Models.ACServices.OperationSettingsLookUpModel>(this, "TemperatureSet");
            MessagingCenter.Unsubscribe<ACOperationSettingsPageViewModel>(this, "SwingCommandClicked");
        }

        /// <summary>
        /// Restores the full list height, shows the indoor and outdoor temperature layout, and
        /// hides AC_LayoutTwo, which is the reverse of CloseSliderMenu1.
        /// </summary>
        private void OpenSliderMenu1(object sender, EventArgs e)
        {
            listView.HeightRequest = calculatedlistviewheight;
            MenuButtonclose.IsVisible = false;
            MenuButtonopen.IsVisible = true;
            AC_LayoutTwo.IsVisible = false;
            InandOutTempLayout.IsVisible = true;


            // Queued so it runs after this handler returns; it re-centres the current selection
            // without animation, if a row is selected.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (listView?.SelectedItem != null)
                {
                    listView.ScrollTo(listView.SelectedItem, ScrollToPosition.Center, false);
                }
            });

           
        }

        private void CloseSliderMenu1(object sender, EventArgs e)
        {
            
            // Expects BindingContext to be a CYRONIXOperationSettingsPageViewModel; any other type
            // throws an invalid cast, and a null context fails at the next line.
            var vm = ((CYRONIXOperationSettingsPageViewModel)BindingContext);

            // Any open swing configuration is hidden before the slider layout takes its place.
            if (vm.SwingConfigViewModel.IsSwingConfigVisible)
            {
                vm.SwingConfigViewModel.IsSwingConfigVisible = false;
            }
            // Measuring with zero constraints gives the slider layout's minimum size, and its
            // height is what the list gives up.
            var sizeOfSlider = this.sliderlayout.Measure(0.00, 0.00, MeasureFlags.None);
            int listviewpadding = 10;
            // For example, 600 − 80 for the temperature layout − 120 for the slider − 10 for
            // padding leaves a list height of 390.
            listView.HeightRequest = calculatedlistviewheight - _indoorOutdoorTempLayoutHeight
                - sizeOfSlider.Minimum.Height - listviewpadding;

            MenuButtonclose.IsVisible = true;
            MenuButtonopen.IsVisible = false;
            AC_LayoutTwo.IsVisible = true;
            InandOutTempLayout.IsVisible = false;


            // Same deferred re-centring as in OpenSliderMenu1, so the selected row stays in view
            // after the list shrinks.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (listView?.SelectedItem != null)
                {
                    listView.ScrollTo(listView.SelectedItem, ScrollToPosition.Center, false);
                }
            });
        }

     }
}
