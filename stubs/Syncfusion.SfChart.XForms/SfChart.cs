// Stand-in for Syncfusion's SfChart: holds its series and axes; headless, it shows each series' points as a line of text.
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    public class SfChart : ContentView
    {
        public static readonly BindableProperty SeriesProperty =
            BindableProperty.Create(nameof(Series), typeof(ChartSeriesCollection), typeof(SfChart), null,
                propertyChanged: (bindable, oldValue, newValue) => ((SfChart)bindable).SeriesChanged((ChartSeriesCollection)oldValue, (ChartSeriesCollection)newValue),
                defaultValueCreator: bindable => new ChartSeriesCollection());

        public SfChart()
        {
            SeriesChanged(null, Series);
        }

        public ChartSeriesCollection Series
        {
            get => (ChartSeriesCollection)GetValue(SeriesProperty);
            set => SetValue(SeriesProperty, value);
        }

        public ChartAxis PrimaryAxis { get; set; }

        public ChartAxis SecondaryAxis { get; set; }

        public ChartBehaviorCollection ChartBehaviors { get; } = new ChartBehaviorCollection();

        void SeriesChanged(ChartSeriesCollection oldSeries, ChartSeriesCollection newSeries)
        {
            if (oldSeries != null)
            {
                oldSeries.CollectionChanged -= Series_CollectionChanged;
            }
            if (newSeries != null)
            {
                newSeries.CollectionChanged -= Series_CollectionChanged;
                newSeries.CollectionChanged += Series_CollectionChanged;
            }
            ShowSeries();
        }

        void Series_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ShowSeries();
        }

        /// <summary>
        /// One label per series: its number, its kind and the X=Y of its points.
        /// </summary>
        void ShowSeries()
        {
            var lines = new StackLayout { Spacing = 0 };
            var series = Series?.ToList();
            for (var i = 0; series != null && i < series.Count; i++)
            {
                var points = (series[i] as XyDataSeries)?.GetDataPoints().Select(p => p.XValue + "=" + p.YValue.ToString(CultureInfo.InvariantCulture));
                lines.Children.Add(new Label { Text = "series " + (i + 1) + " (" + series[i].GetType().Name + "): " + string.Join(", ", points ?? Enumerable.Empty<string>()) });
            }
            // This stub sets Content to text labels; Syncfusion's SfChart draws the series as a
            // chart. PrimaryAxis, SecondaryAxis and ChartBehaviors are only stored here, while
            // Syncfusion lays out axes and applies zoom and pan from them.
            Content = lines;
        }
    }
}
