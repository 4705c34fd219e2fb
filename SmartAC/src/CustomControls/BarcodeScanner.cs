using System;
using Xamarin.Forms;

namespace SmartAC.CustomControls
{
    /// <summary>
    /// Camera view that reads the adapter's Data Matrix code; the platform (or the phone stand-in)
    /// hands each decoded text to ReceiveBarcode.
    /// </summary>
    public class BarcodeScanner : View
    {
        public static readonly BindableProperty IsScannerActiveProperty =
            BindableProperty.Create(nameof(IsScannerActive), typeof(bool), typeof(BarcodeScanner), false);

        public static readonly BindableProperty BarcodeProperty =
            BindableProperty.Create(nameof(Barcode), typeof(string), typeof(BarcodeScanner), null, BindingMode.OneWayToSource);

        public static readonly BindableProperty IsTorchSupportProperty =
            BindableProperty.Create(nameof(IsTorchSupport), typeof(bool), typeof(BarcodeScanner), false, BindingMode.OneWayToSource);

        public static readonly BindableProperty IsFlashOnProperty =
            BindableProperty.Create(nameof(IsFlashOn), typeof(bool), typeof(BarcodeScanner), false, BindingMode.TwoWay);

        public static readonly BindableProperty MaxZoomProperty =
            BindableProperty.Create(nameof(MaxZoom), typeof(double), typeof(BarcodeScanner), 1.0);

        public static readonly BindableProperty SlideToZoomProperty =
            BindableProperty.Create(nameof(SlideToZoom), typeof(double), typeof(BarcodeScanner), 0.0);

        /// <summary>
        /// Raised with the decoded text after Barcode is set.
        /// </summary>
        public event EventHandler<string> BarcodeChanged;

        /// <summary>
        /// Whether the camera is reading; StopScan clears it.
        /// </summary>
        public bool IsScannerActive
        {
            get => (bool)GetValue(IsScannerActiveProperty);
            set => SetValue(IsScannerActiveProperty, value);
        }

        /// <summary>
        /// The last decoded text.
        /// </summary>
        public string Barcode
        {
            get => (string)GetValue(BarcodeProperty);
            set => SetValue(BarcodeProperty, value);
        }

        /// <summary>
        /// Whether the camera has a torch; false until the platform reports one.
        /// </summary>
        public bool IsTorchSupport
        {
            get => (bool)GetValue(IsTorchSupportProperty);
            set => SetValue(IsTorchSupportProperty, value);
        }

        public bool IsFlashOn
        {
            get => (bool)GetValue(IsFlashOnProperty);
            set => SetValue(IsFlashOnProperty, value);
        }

        public double MaxZoom
        {
            get => (double)GetValue(MaxZoomProperty);
            set => SetValue(MaxZoomProperty, value);
        }

        public double SlideToZoom
        {
            get => (double)GetValue(SlideToZoomProperty);
            set => SetValue(SlideToZoomProperty, value);
        }

        /// <summary>
        /// Takes a text the camera decoded: sets Barcode and raises BarcodeChanged. Ignored once the
        /// scanner has stopped.
        /// </summary>
        public void ReceiveBarcode(string text)
        {
            if (!IsScannerActive)
            {
                return;
            }
            Barcode = text;
            BarcodeChanged?.Invoke(this, text);
        }

        /// <summary>
        /// Stops reading; later texts are ignored.
        /// </summary>
        public void StopScan()
        {
            IsScannerActive = false;
        }
    }
}
