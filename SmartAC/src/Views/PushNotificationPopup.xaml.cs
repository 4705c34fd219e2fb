using Rg.Plugins.Popup.Pages;

namespace SmartAC.Views
{
    /// <summary>
    /// Push notice: a maintenance notice (exit) or an information notice (continue).
    /// </summary>
    public partial class PushNotificationPopup : PopupPage
    {
        public PushNotificationPopup()
        {
            InitializeComponent();
        }

        protected override bool OnBackgroundClicked()
        {
            return false;
        }
    }
}
