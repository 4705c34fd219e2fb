using Xamarin.Forms;

namespace SmartAC.Models
{
    /// <summary>
    /// A floor of the sample room list: its name and the power and list icons shown with it.
    /// </summary>
    public class AcConfigurationModel
    {
        public string Name { get; set; }

        public ImageSource AcPowerImage { get; set; }

        public ImageSource ListImage { get; set; }
    }
}
