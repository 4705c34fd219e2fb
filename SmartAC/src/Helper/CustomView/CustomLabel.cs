using Xamarin.Forms;

namespace SmartAC.Helper.CustomView
{
    /// <summary>
    /// Label used by the operation-settings page; shows as a plain Label.
    /// </summary>
    public class CustomLabel : Label
    {
    }
}
