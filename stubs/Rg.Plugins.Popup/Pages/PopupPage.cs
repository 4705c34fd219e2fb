// Stand-in for Rg.Plugins.Popup's PopupPage: a ContentPage shown on the popup stack above the app's pages.
using System.Linq;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty =
            BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);

        public bool CloseWhenBackgroundIsClicked
        {
            get => (bool)GetValue(CloseWhenBackgroundIsClickedProperty);
            set => SetValue(CloseWhenBackgroundIsClickedProperty, value);
        }

        public IPopupAnimation Animation { get; set; } = new ScaleAnimation();

        protected virtual bool OnBackgroundClicked()
        {
            return CloseWhenBackgroundIsClicked;
        }

        // The phone stand-in calls this when the user taps outside the popup's content.
        public bool SendBackgroundClick()
        {
            if (!OnBackgroundClicked())
            {
                return false;
            }
            if (PopupNavigation.Instance.PopupStack.Contains(this))
            {
                PopupNavigation.Instance.RemovePageAsync(this);
            }
            return true;
        }
    }
}
