using Xamarin.Forms;

namespace SmartAC.Helper.CustomView
{
    /// <summary>
    /// Frame used by the operation-settings page; draws as a plain Frame.
    /// </summary>
    public class CustomFrame : Frame
    {
    }
}
