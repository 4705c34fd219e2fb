/*
 * Builds a heat map for the top canvas on every paint. TestPattern walks each pixel of a byte grid
 * and picks one cell of a fixed 8 by 30 table of temperatures. CalPercentage turns that reading
 * into a 0 to 1 fraction, and GradientPick, ColorInterp and LinearInterp turn the fraction into a
 * colour. ArrayToImage packs the grid into 32-bit pixels inside a bitmap, which the paint handler
 * draws at the top-left. No state is kept between paints, so the whole image is rebuilt each time,
 * and the lower canvas is only cleared.
 */
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Prism.Mvvm;
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Color = System.Drawing.Color;

namespace SmartAC.Views
{
    public partial class TestPage : ContentPage
    {
        public TestPage()
        {
            InitializeComponent();
        }


        public int LinearInterp(int start, int end, double percentage)
        {
            // Moves the given fraction of the way from start to end; for 76 to 252 at 0.5 this
            // gives 76 + Math.Round(88) = 164. By default, Math.Round rounds exact halves to the
            // even integer.
            return start + (int)Math.Round(percentage * (end - start));
        }

        public Color ColorInterp(Color start, Color end, double percentage)
        {
            int red = LinearInterp(start.A, end.A, percentage);
            int green = LinearInterp(start.R, end.R, percentage);
            int blue = LinearInterp(start.G, end.G, percentage);
            int alpha = LinearInterp(start.B, end.B, percentage);
            return Color.FromArgb(red, green, blue, alpha);
        }

        public double CalPercentage(double value)
        {
            double max = 40.4;
            double min = 24.7;

            // Readings are scaled against fixed bounds equal to the table's lowest and highest
            // values, so 24.7 maps to 0 and 40.4 to 1; 26.2 gives 1.5 / 15.7, about 0.096.
            double percentage = (value - min) / (max - min);

            // Clamping pins readings outside the bounds to the end colours instead of
            // extrapolating past them.
            if (percentage < 0)
            {
                percentage = 0;
            }

            if (percentage > 1)
            {
                percentage = 1;
            }

            return percentage;
        }

        public Color GradientPick(double percentage, Color Start, Color Center, Color End)
        {
            // Each half of the 0 to 1 range is stretched back to 0 to 1 for its own pair of
            // colours: 0.096 becomes 0.19 of the way from Start to Center, and 0.75 becomes 0.5 of
            // the way from Center to End.
            if (percentage < 0.5)
            {
                return ColorInterp(Start, Center, percentage/0.5);
            }
            else if (percentage == 0.5)
            {
                return Center;
            }
            else
            {
                return ColorInterp(Center, End, (percentage-0.5) / 0.5);
            }
        }

        public byte[,,] TestPattern(int width, int height)
        {
            double[,] TempData = new double[8, 30] {
                {24.7, 24.9, 25, 25.1, 25.6, 25.6, 25.1, 25.5, 27, 26.6, 26.2, 26.2, 26.6, 26.8, 26.7, 26.5, 26.3, 26.8, 26.8, 26.2, 25.9, 25.8, 26, 26, 25.7, 25.7, 25.7, 25.6, 25.7, 25.5},
                {25.4, 25.5, 25.7, 25.6, 25.8, 26, 25.9, 26.1, 26.4, 26.5, 26.3, 26.2, 26.4, 26.4, 26.4, 26.4, 26.4, 26.7, 26.6, 26.2, 26.1, 25.9, 26, 26.2, 27.2, 26.5, 25.9, 25.8, 25.9, 25.8},
                {26, 26, 26, 26, 26.2, 26.3, 26.1, 26.1, 26.2, 26.2, 25.9, 26, 26.2, 26.3, 28, 28.1, 26.2, 26.3, 26.3, 26.2, 26.2, 26, 26, 26, 26.1, 26.1, 25.9, 25.8, 25.9, 25.8},
                {26.2, 26.2, 26.2, 26, 26.2, 26.2, 26, 26, 26.1, 26.2, 25.9, 26, 26.2, 26.5, 40.4, 39.4, 26.4, 26.2, 26.2, 26.1, 26.2, 26.1, 26.2, 26.2, 26.1, 26, 26, 25.9, 26, 25.9},
                {26.2, 26.2, 26.2, 26, 26.2, 26.2, 26, 26, 25.9, 26, 25.9, 26, 26.2, 26.2, 26.2, 26.3, 26.2, 26.2, 26.2, 26.1, 26.2, 26.1, 26.2, 26.2, 26.2, 26.1, 26.1, 26, 26.1, 26},
                {26.2, 26.2, 26.2, 26, 26.2, 26.3, 26, 26, 25.9, 26.2, 25.9, 26, 26.1, 26.2, 26.1, 26.2, 26.1, 26.3, 26.3, 26, 26, 25.9, 26.1, 26.1, 26.2, 26.1, 26.1, 26, 26.1, 26},
                {26, 26, 26, 25.8, 26.1, 26.1, 25.8, 25.8, 25.8, 26.1, 25.7, 25.9, 26, 26, 25.9, 25.9, 25.8, 26, 26.2, 25.9, 25.9, 25.8, 25.9, 25.9, 25.9, 25.9, 25.9, 25.8, 26, 25.9},
                {25.9, 25.9, 25.9, 25.7, 26.1, 26.1, 25.8, 25.8, 25.8, 26.1, 25.7, 25.8, 25.9, 25.9, 25.9, 25.9, 25.8, 26, 26.2, 25.9, 26, 25.9, 26, 26, 25.9, 25.9, 25.9, 25.7, 25.8, 25.7 }
            };
            // Indexed by row, then column, then one of three colour bytes.
            byte[,,] output = new byte[height, width, 3];
            // Each table cell covers a block of width/30 by height/8 pixels. A width below 30 or a
            // height below 8 makes a block size zero, and the divisions below then throw
            // DivideByZeroException.
            int sectionWidth = width/30;
            int sectionHeight = height/8;
            for (int i = 0; i < output.GetLength(0); i++)
            {
                for (int j = 0; j < output.GetLength(1); j++)
                {
                    int yvalue = i/sectionHeight;
                    // Pixels past the last full block wrap back to the first row or column. With
                    // width 1000, blocks are 33 wide, so columns 990 to 999 give 30, which becomes
                    // 0.
                    yvalue %= 8;
                    int xvalue = j/sectionWidth;
                    xvalue %= 30;
                    var dataValue = TempData[yvalue, xvalue];

                    var CalculatedPercentage = CalPercentage(dataValue);
                    // The three gradient stops are fully opaque and are created again for every
                    // pixel.
                    var Start = Color.FromArgb(255,76,174,234);
                    var Center = Color.FromArgb(255,252,235,146);
                    var End = Color.FromArgb(255, 235,51,35);
                    var val = GradientPick(CalculatedPercentage, Start, Center, End);
                    output[i, j, 0] = val.R;
                    output[i, j, 1] = val.G;
                    output[i, j, 2] = val.B;
                }
            }
            return output;
        }
        public static SKBitmap ArrayToImage(byte[,,] pixelArray)
        {
            int width = pixelArray.GetLength(1);
            int height = pixelArray.GetLength(0);
            // Holds one 32-bit value per pixel, stored row by row, so index row * width + col
            // follows the bitmap's row order.
            uint[] pixelArrayA = new uint[width * height];
            for (int row = 0; row < height; row++)
            {
                for (int col = 0; col < width; col++)
                {
                    // Alpha is always 255, so every pixel is opaque and premultiplication leaves
                    // the colours unchanged.
                    byte a = 255;
                    var b = pixelArray[row, col, 0];
                    var g = pixelArray[row, col, 1];
                    var r = pixelArray[row, col, 2];
                    uint pixel = ((uint)a << 24) | ((uint)r << 16) | ((uint)g << 8) | b;
                    pixelArrayA[row * width + col] = pixel;
                }
            }

            var bitmap = new SKBitmap();
            // Pinning stops the garbage collector from moving the array while SkiaSharp reads its
            // memory. The handle is freed only by the release delegate passed to InstallPixels.
            var handle = GCHandle.Alloc(pixelArrayA, GCHandleType.Pinned);
            var imageInfo = new SKImageInfo(width, height, SKColorType.Rgba8888, SKAlphaType.Premul);
            var pointer = handle.AddrOfPinnedObject();
            var rowBytes = imageInfo.RowBytes;
            bitmap.InstallPixels(imageInfo, pointer, rowBytes,
                delegate (IntPtr address, object context) { handle.Free(); });   //release of the pixels
            return bitmap;
        }
        void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            SKImageInfo info = args.Info;
            SKCanvas canvas = args.Surface.Canvas;
            
            canvas.Clear();
            // The pattern is sized from the main display in pixels, not from the canvas size in
            // info. It is drawn at the origin without scaling, so anything beyond the canvas is
            // cut off.
            var displayInfo = DeviceDisplay.MainDisplayInfo;
            using (SKBitmap sk = ArrayToImage(TestPattern((int)displayInfo.Width, (int)(displayInfo.Height) / 3)))
            {
                canvas.DrawBitmap(sk, 0, 0);
            }
        }

        [Obsolete]
        void OnCalCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            SKImageInfo info = args.Info;
            SKCanvas canvas = args.Surface.Canvas;
            // Nothing is drawn after clearing, so this canvas stays blank.
            canvas.Clear();
        }
    }
}
