// Stand-in for Xamarin.Essentials DeviceDisplay: a 1080x1920 phone screen at density 3.
namespace Xamarin.Essentials
{
    public static class DeviceDisplay
    {
        /// <summary>
        /// Fixed values in this stub; Xamarin.Essentials reads the device's main display.
        /// </summary>
        public static DisplayInfo MainDisplayInfo => new DisplayInfo(1080, 1920, 3);
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density)
        {
            Width = width;
            Height = height;
            Density = density;
        }

        public double Width { get; }

        public double Height { get; }

        public double Density { get; }
    }
}
