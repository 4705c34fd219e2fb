// Stand-in for SkiaSharp.Views.Forms' SKCanvasView: paints on an in-memory SkiaSharp surface the size of the view.
using System;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public class SKCanvasView : View
    {
        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        /// <summary>
        /// Paints the view again: a surface of the view's size (or its size request before layout) is
        /// handed to PaintSurface. A view without a size is not painted.
        /// </summary>
        public void InvalidateSurface()
        {
            int width = (int)Math.Ceiling(Width > 0 ? Width : WidthRequest);
            int height = (int)Math.Ceiling(Height > 0 ? Height : HeightRequest);
            if (width <= 0 || height <= 0 || PaintSurface == null)
            {
                return;
            }
            var info = new SKImageInfo(width, height, SKImageInfo.PlatformColorType, SKAlphaType.Premul);
            using (var surface = SKSurface.Create(info))
            {
                PaintSurface?.Invoke(this, new SKPaintSurfaceEventArgs(surface, info));
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            InvalidateSurface();
        }
    }
}
