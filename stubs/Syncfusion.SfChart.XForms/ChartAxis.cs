// Stand-in for Syncfusion's chart axes: the axis kinds and the axis title the XAML sets.
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    public abstract class ChartAxis : BindableObject
    {
        public ChartAxisTitle Title { get; set; }
    }

    public class CategoryAxis : ChartAxis
    {
    }

    public abstract class RangeAxisBase : ChartAxis
    {
    }

    public class NumericalAxis : RangeAxisBase
    {
    }

    public class ChartAxisTitle : BindableObject
    {
        public string Text { get; set; }
    }
}
