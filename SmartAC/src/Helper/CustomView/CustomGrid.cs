using Xamarin.Forms;

namespace SmartAC.Helper.CustomView
{
    /// <summary>
    /// Grid used by the operation-settings page; lays out as a plain Grid.
    /// </summary>
    public class CustomGrid : Grid
    {
    }
}
