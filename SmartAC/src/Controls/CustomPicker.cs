using Xamarin.Forms;

namespace SmartAC.Controls
{
    /// <summary>
    /// The registration pages' country picker; its look comes from the platform renderer.
    /// </summary>
    public class CustomPicker : Picker
    {
    }
}
