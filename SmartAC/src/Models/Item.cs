using Xamarin.Forms;

namespace SmartAC.Models
{
    /// <summary>
    /// A room of the sample room list, with the floor it is on.
    /// </summary>
    public class Item
    {
        public int ItemId { get; set; }

        public string ItemTitle { get; set; }

        public AcConfigurationModel Floor { get; set; }

        public ImageSource ItemImage { get; set; }
    }
}
