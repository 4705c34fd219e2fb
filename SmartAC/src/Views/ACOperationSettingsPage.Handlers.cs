/*
 * Drives the temperature list and the slider menu of the AC operation settings page. A message
 * callback from the view model rebuilds the page's shared temperature collection from 30 down to
 * 17 and highlights the row matching the received value. The open and close handlers swap two
 * layouts, resize the list from calculatedlistviewheight and re-center the selected row.
 * OnDisappearing removes the page's MessagingCenter subscriptions for the view model's messages,
 * so these callbacks stop once the page is hidden.
 */
using SmartAC.Helper;
using SmartAC.Helper.CustomView;
using SmartAC.Models;
using SmartAC.Models.ACServices;
using SmartAC.Resx;
using SmartAC.ViewModels;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAC.Views
{
    public partial class ACOperationSettingsPage : ContentPage
    {
        /// <summary>
        /// Handling messages when page is on show
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnMessageRecievedCallback(ACOperationSettingsPageViewModel sender, string args)

        {
            // The message can arrive off the UI thread, so every list and model change is posted
            // to the main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    // The list is shown even when the message is empty or out of range and nothing
                    // else changes.
                    this.listView.IsVisible = true;
                    // Whitespace-only messages are skipped; a null message throws in Trim and ends
                    // in the catch below.
                    if (args.Trim().ToString() != string.Empty)
                    {
                        // Non-numeric text makes int.Parse throw, which is caught and logged
                        // without an alert.
                        int val = int.Parse(args.ToString());
                        //this listview will always have model string integer result
                        if (val >= 17 && val <= 30)
                        {
                            if (temperature != null)
                            {
                                // Clearing before refilling keeps each message from appending a
                                // second set of rows.
                                temperature.Clear();
                                temperature.Count().Equals(0);
                            }

                            if (temperature != null)
                            {
                                // Builds 14 rows in descending order, 30 first and 17 last, all
                                // with the same dimmed color and base font size.
                                for (int i = 30; i >= 17; i--)
                                {
                                    // Only the final row, 17, hides its separator because nothing
                                    // follows it.
                                    if (i != 17)
                                    {
                                        //startup settings listview create
                                        temperature.Add(new SettingsModel { Temperature = i, Subheading = AppResources.C, SelectedItemColor = Color.FromHex("#7FFFFFFF"), SelectedItemFontSize = fontsize, IsDegreeVisible = false, isSepratorVisible = true });
                                    }
                                    else
                                    {
                                        //startup settings listview create
                                        temperature.Add(new SettingsModel { Temperature = i, Subheading = AppResources.C, SelectedItemColor = Color.FromHex("#7FFFFFFF"), SelectedItemFontSize = fontsize, IsDegreeVisible = false, isSepratorVisible = false });
                                    }
                                }
                            }

                            if (args != "0")
                            {
                                if (temperature != null)
                                {
                                    // Matches the parsed value against the rows, e.g. "24" finds
                                    // the row with Temperature 24; FirstOrDefault gives null if no
                                    // row matches.
                                    Temp = temperature.Where(x => x.Temperature == Convert.ToInt64(args)).FirstOrDefault();
                                }
                                if (Temp != null)
                                {
                                    if (Temp.Temperature == 17)
                                    {
                                        Temp.isSepratorVisible = false;
                                    }
                                    // The two branches differ only in the phone font divisor: with
                                    // ScreenHeight 800 an iOS phone gets 800 / 10.5 ≈ 76.2 and
                                    // other phones 800 / 12.0 ≈ 66.7, while tablets get 800 / 7.5
                                    // ≈ 106.7 on both.
                                    if (Device.RuntimePlatform.Equals(Device.iOS))
                                    {
                                        // The highlight is posted as a separate main-thread
                                        // action, so an exception inside it is outside the
                                        // surrounding try and is not handled by its catch.
                                        Device.BeginInvokeOnMainThread(() =>
                                        {
                                            Temp.Subheading = AppResources.C;
                                            // Selecting the row and giving it white text, a larger
                                            // font and a visible degree sign marks it against the
                                            // dimmed rows built above.
                                            listView.SelectedItem = Temp;
                                            Temp.SelectedItemColor = Color.White;
                                            if (Device.Idiom == TargetIdiom.Phone)
                                            {
                                                Temp.SelectedItemFontSize = (App.ScreenHeight / 10.5);
                                            }
                                            else if(Device.Idiom == TargetIdiom.Tablet)
                                            {
                                                Temp.SelectedItemFontSize = (App.ScreenHeight / 7.5);
                                            }
                                            Temp.IsDegreeVisible = true;
                                            // Animated scroll keeps the chosen temperature in the
                                            // middle of the list.
                                            this.listView.ScrollTo(Temp, ScrollToPosition.Center, true);
                                        });
                                    }
                                    else
                                    {
                                        Device.BeginInvokeOnMainThread(() =>
                                        {
                                            Temp.Subheading = AppResources.C;
                                            listView.SelectedItem = Temp;
                                            Temp.SelectedItemColor = Color.White;
                                            if (Device.Idiom == TargetIdiom.Phone)
                                            {
                                                Temp.SelectedItemFontSize = (App.ScreenHeight / 12.0);
                                            }
                                            else if(Device.Idiom == TargetIdiom.Tablet)
                                            {
                                                Temp.SelectedItemFontSize = (App.ScreenHeight / 7.5);
                                            }
                                            Temp.IsDegreeVisible = true;
                                            this.listView.ScrollTo(Temp, ScrollToPosition.Center, true);
                                        });
                                    }

                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged silently; the list keeps whatever rows were added before
                    // the failure.
                    Utility.HandleExceptionWithoutAlert(ex);
                }
            });
        }

        /// <summary>
        /// unsubscribe messaging recieved
        /// </summary>
        protected override void OnDisappearing()
        {
            // Each Unsubscribe must use the same message name and generic arguments as its
            // subscription, or that subscription stays active.
            base.OnDisappearing();
            // unsubscribe all message center where added on AcOperationPage Xaml
            MessagingCenter.Unsubscribe<ACOperationSettingsPageViewModel>(this, "FanModeDataSource");
            MessagingCenter.Unsubscribe<ACOperationSettingsPageViewModel, string>(this, "MessageReceived");
            MessagingCenter.Unsubscribe<ACOperationSettingsPageViewModel, string>(this, "MessageReceived8C");
            MessagingCenter.Unsubscribe<ACOperationSettingsPageViewModel, string>(this, "MessageReceivedFullHeatRange");
            MessagingCenter.Unsubscribe<ACOperationSettingsPageViewModel, OperationSettingsLookUpModel>(this, "TemperatureSet");
            MessagingCenter.Unsubscribe<ACOperationSettingsPageViewModel>(this, "SwingCommandClicked");
        }

        /// <summary>
        /// Open The Slider Menu
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OpenSliderMenu1(object sender, EventArgs e)
        {
            // Opening the menu gives the list its full calculated height, since the bottom layout
            // is hidden.
            listView.HeightRequest = calculatedlistviewheight;
            MenuButtonclose.IsVisible = false;
            MenuButtonopen.IsVisible = true;
            AC_LayoutTwo.IsVisible = false;
            InandOutTempLayout.IsVisible = true;
            // The scroll is posted to run after the size and visibility changes above, so the
            // selected row is centered in the resized list.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (listView?.SelectedItem != null)
                {
                    this.listView.ScrollTo(this.listView.SelectedItem, ScrollToPosition.Center, false);
                }
            });

        }
        /// <summary>
        /// Close the Slider Menu
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseSliderMenu1(object sender, EventArgs e)
        {
            // The cast requires the binding context to be this view model; any other type throws
            // InvalidCastException.
            ACOperationSettingsPageViewModel viewModel = (ACOperationSettingsPageViewModel)BindingContext;
            // Closing the menu also hides the swing configuration panel if it is open.
            if (viewModel.SwingConfigViewModel.IsSwingConfigVisible)
            {
                viewModel.SwingConfigViewModel.IsSwingConfigVisible = false;
            }

            // Measuring with zero constraints yields the slider layout's minimum size.
            var sizex = sliderlayout.Measure(0, 0, MeasureFlags.None);
            int padding = 10;
            // Shrinks the list to leave room for the layouts below, e.g. 600 - 80 - 120 - 10 =
            // 390.
            listView.HeightRequest = calculatedlistviewheight - _indoorOutdoorTempLayoutHeight - sizex.Minimum.Height - padding;
            MenuButtonclose.IsVisible = true;
            MenuButtonopen.IsVisible = false;
            // Visibility here is the reverse of OpenSliderMenu1, so the two handlers toggle
            // between the same pair of layouts.
            AC_LayoutTwo.IsVisible = true;
            InandOutTempLayout.IsVisible = false;
            Device.BeginInvokeOnMainThread(() =>
            {
                if (listView?.SelectedItem != null)
                {
                    this.listView.ScrollTo(this.listView.SelectedItem, ScrollToPosition.Center, false);
                }
            });
        }
    }
}
