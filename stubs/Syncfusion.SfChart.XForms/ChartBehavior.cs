// Stand-in for Syncfusion's chart behaviors: the zoom/pan behavior the XAML adds; headless, it does nothing.
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    public class ChartBehaviorCollection : ObservableCollection<ChartBehavior>
    {
    }

    public abstract class ChartBehavior : BindableObject
    {
    }

    public class ChartZoomPanBehavior : ChartBehavior
    {
    }
}
