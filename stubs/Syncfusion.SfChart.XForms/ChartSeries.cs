// Stand-in for Syncfusion's chart series: the data source, binding paths, colour and tooltip the app sets, and the points they give.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    public class ChartSeriesCollection : ObservableCollection<ChartSeries>
    {
    }

    public abstract class ChartSeries : BindableObject
    {
        /// <summary>
        /// ItemsSource, XBindingPath and the other members here are plain properties in this stub,
        /// so a XAML binding cannot target them, unlike Syncfusion, where they are bindable
        /// properties.
        /// </summary>
        public object ItemsSource { get; set; }

        public string XBindingPath { get; set; }

        public Color Color { get; set; } = Color.Default;

        public bool EnableTooltip { get; set; }

        public DataTemplate TooltipTemplate { get; set; }
    }

    public abstract class CartesianSeries : ChartSeries
    {
    }

    public abstract class XyDataSeries : CartesianSeries
    {
        public string YBindingPath { get; set; }

        /// <summary>
        /// The points the series shows: X and Y read from each item of ItemsSource by the binding paths (null items are skipped).
        /// </summary>
        public IList<ChartDataPoint> GetDataPoints()
        {
            var points = new List<ChartDataPoint>();
            if (!(ItemsSource is IEnumerable items))
            {
                return points;
            }
            foreach (var item in items)
            {
                if (item == null)
                {
                    continue;
                }
                var x = Read(item, XBindingPath);
                var y = Read(item, YBindingPath);
                points.Add(new ChartDataPoint(x, y == null ? 0 : System.Convert.ToDouble(y, System.Globalization.CultureInfo.InvariantCulture)));
            }
            return points;
        }

        static object Read(object item, string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            var property = item.GetType().GetProperty(path);
            return property?.GetValue(item);
        }
    }

    public class ColumnSeries : XyDataSeries
    {
    }

    public abstract class StackingSeriesBase : XyDataSeries
    {
    }

    public class StackingColumnSeries : StackingSeriesBase
    {
    }

    public class StackingLineSeries : StackingSeriesBase
    {
    }

    public class ChartDataPoint
    {
        public ChartDataPoint(object xValue, double yValue)
        {
            XValue = xValue;
            YValue = yValue;
        }

        public object XValue { get; set; }

        public double YValue { get; set; }
    }
}
