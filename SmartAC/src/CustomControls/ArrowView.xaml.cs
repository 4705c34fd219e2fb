/*
 * Draws a filled downward triangle across the whole canvas declared in the XAML as arrowView,
 * using the ArrowColor colour. Setting ArrowColor runs OnPropertyChanged, which invalidates the
 * canvas so that PaintSurface fires and OnCanvasViewPaintSurface repaints with the new colour.
 */
using Xamarin.Forms;
using SkiaSharp;
using SkiaSharp.Views.Forms;

namespace SmartAC.CustomControls
{
	public partial class ArrowView : ContentView
	{
        /// <summary>
        /// Defaults to transparent, so no arrow is visible until a colour is set.
        /// </summary>
        public static readonly BindableProperty ArrowColorProperty = BindableProperty.Create(propertyName: "ArrowColor",
                                                                                              returnType: typeof(Color),
                                                                                              declaringType: typeof(ArrowView),
                                                                                              defaultValue: Color.Transparent,
                                                                                              defaultBindingMode: BindingMode.TwoWay,
                                                                                              propertyChanged: OnPropertyChanged);
        public Color ArrowColor
        {
            get => (Color)GetValue(ArrowColorProperty);
            set => SetValue(ArrowColorProperty, value);
        }

        void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            SKImageInfo info = args.Info;
            SKCanvas canvas = args.Surface.Canvas;

            canvas.Clear();
            var paint = new SKPaint
            {
                Style = SKPaintStyle.Fill,
                Color = ArrowColor.ToSKColor(),
                StrokeWidth = 1,
            };
            var path = new SKPath();
            path.MoveTo(0, 0);
            // Points are in surface pixels: a 40 by 20 surface gives (0,0), (20,20), (40,0);
            // integer division floors an odd width, so a width of 41 puts the tip at x 20.
            path.LineTo(info.Width / 2, info.Height);
            path.LineTo(info.Width, 0);
            path.Close();
            canvas.DrawPath(path, paint);
            path.Dispose();
            paint.Dispose();
        }

        public ArrowView ()
        {
            InitializeComponent ();
        }

        static void OnPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is ArrowView view) {
                // The null-conditional skips the redraw while the canvas field is still
                // unassigned.
                view.arrowView?.InvalidateSurface();
            }
        }
	}
}
