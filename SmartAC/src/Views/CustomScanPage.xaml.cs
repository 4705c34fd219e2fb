/*
 * Hosts a barcode scanner page that stops scanning as soon as a barcode is reported, and enlarges
 * its zoom slider and switch on platforms other than iOS. While the page is visible, it listens
 * for two MessagingCenter messages. Each message removes one page of a given type from the
 * navigation stack. Both subscriptions are made in OnAppearing and dropped in OnDisappearing.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SmartAC.CustomControls;

namespace SmartAC.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomScanPage : ContentPage
    {
        /// <summary>
        /// Set from the event sender when a barcode arrives and used only inside that handler.
        /// </summary>
        BarcodeScanner barcodeScanner;
        public CustomScanPage()
        {
            InitializeComponent();

            // Gives the back button an empty title on any page pushed above this one.
            NavigationPage.SetBackButtonTitle(this, "");
            // Off iOS, the slider is stretched vertically by three and the switch is doubled in
            // both directions.
            if (!(Device.RuntimePlatform.Equals("iOS")))
            {
                ZoomSlider.ScaleY = 3;
                SliderSwitch.ScaleX = 2;
                SliderSwitch.ScaleY = 2;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Paired with the Unsubscribe calls in OnDisappearing, so each appearance registers a
            // fresh handler.
            MessagingCenter.Subscribe<object>(this, "ReleaseCameraPage", obj =>
            {
                Page numericScanPageInstance = null;
                // Keeps the last page in stack order whose runtime type name matches, so at most
                // one page is removed per message; the match can be this page itself.
                foreach (var page in Navigation.NavigationStack)
                {
                    if (page?.GetType()?.Name == "CustomScanPage")
                    {
                        numericScanPageInstance = page;
                    }
                }

                if (numericScanPageInstance != null)
                {
                    Navigation.RemovePage(numericScanPageInstance);
                }
            });

            MessagingCenter.Subscribe<object>(this, "IsThereScanResultPageAlready", obj =>
            {
                Page scanResultPageInstance = null;
                foreach (var page in Navigation.NavigationStack)
                {
                    if (page?.GetType()?.Name == "ScanResultPage")
                    {
                        scanResultPageInstance = page;
                    }
                }

                if (scanResultPageInstance != null)
                {
                    Navigation.RemovePage(scanResultPageInstance);
                }

            });
        }

        /// <summary>
        /// Stops the scanner after the first reported barcode; the barcode string itself is not
        /// used here.
        /// </summary>
        void BarcodeScan_BarcodeChanged(object sender, string e)
        {
            barcodeScanner = sender as BarcodeScanner;
            barcodeScanner.StopScan();
        }

        protected override void OnDisappearing()
        {
            MessagingCenter.Unsubscribe<object>(this, "ReleaseCameraPage");
            MessagingCenter.Unsubscribe<object>(this, "IsThereScanResultPageAlready");
        }
    }
}
