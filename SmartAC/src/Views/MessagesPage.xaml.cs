using Xamarin.Forms;

namespace SmartAC.Views
{
    /// <summary>
    /// Messages inbox: the tabs and the list of CMS messages.
    /// </summary>
    public partial class MessagesPage : ContentPage
    {
        public MessagesPage()
        {
            InitializeComponent();
        }
    }
}
