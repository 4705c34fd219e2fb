/*
 * Code-behind for a page that sizes a list from the screen size, toggles a slider menu and scrolls
 * the list on messages. The constructor measures three layouts at their minimum size and gives the
 * list the screen height left over, with rows one third of that height. The open and close menu
 * handlers switch which buttons and second layout are visible, resize the list to match and
 * re-centre the last item received through "ScrollTemp". Subscriptions to "ScrollTemp" and
 * "SwingCommandClicked" are added on appearing and removed on disappearing, when the page also
 * sends the selected program as "update".
 */
using Acr.UserDialogs;
using System;
using System.Windows.Input;
using Prism.Navigation;
using SmartAC.Controls;
using SmartAC.Models.SchedulerModels;
using SmartAC.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAC.Views
{
    public partial class OperationSettingsPage : ContentPage
    { 
        public static double fontsize;
        public double calculatedlistviewheight;
        public double calculatedlistviewWidth;
        /// <summary>
        /// Minimum height of sliderlayout from the constructor; subtracted from the list height
        /// while AC_LayoutTwo is shown.
        /// </summary>
        private double _sliderLayoutHeight;
        /// <summary>
        /// Last item received through "ScrollTemp"; stays null until the first message, so the menu
        /// handlers skip scrolling before then.
        /// </summary>
        OperationSettingsModel _temperature;
       
        public OperationSettingsPage()
        {
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, true);
            NavigationPage.SetBackButtonTitle(this, "");

            if (Device.RuntimePlatform.Equals("Android") && Device.Idiom.Equals(TargetIdiom.Phone))
            {
                PowerGrid.Padding =-10; 
            }
            else if (Device.RuntimePlatform.Equals("iOS") && Device.Idiom.Equals(TargetIdiom.Phone))
            {
                PowerGrid.Padding = 0;
            }
            else
            {
                PowerGrid.Padding = 5;
            }
           
            double widthReq = 0;
            double heightReq = 0;
            
            // Measuring with zero constraints; only the Minimum heights are used below.
            SizeRequest powerGrid = PowerGrid.Measure(widthReq, heightReq);

            SizeRequest AcConfigLayout;
            SizeRequest sliderlayoutsize;
            double widthReqAc = 0;
            double heightReqAc = 0;
            double widthReqSlider = 0;
            double heightReqSlider = 0;
              sliderlayoutsize = sliderlayout.Measure(widthReqSlider, heightReqSlider);
            AcConfigLayout = AcConfigurationLayout.Measure(widthReqAc, heightReqAc);
         

            // For example, screen height 800 with minimum heights 60, 100 and 140 gives 300, so
            // the list gets 500; a screen width of 400 gives a list width of 320 (four fifths).
            double temp = powerGrid.Minimum.Height + AcConfigLayout.Minimum.Height + sliderlayoutsize.Minimum.Height ;
            _sliderLayoutHeight = sliderlayoutsize.Minimum.Height;
            calculatedlistviewheight = App.ScreenHeight - temp;
            calculatedlistviewWidth = App.ScreenWidth / 5;
            calculatedlistviewWidth = calculatedlistviewWidth * 4;
           
            _lvTemp.HasUnevenRows = false;
            _lvTemp.HeightRequest = calculatedlistviewheight;
            tempscroll();

            if (Device.RuntimePlatform.Equals("Android") && Device.Idiom.Equals(TargetIdiom.Tablet))
            {
                // A third of the list height, so about three rows fit; 500 / 3 = 166.67 becomes
                // 167. Platforms matching no branch keep the default row height.
                _lvTemp.RowHeight = Convert.ToInt32(calculatedlistviewheight / 3);
            }
            else if (Device.RuntimePlatform.Equals("Android") && Device.Idiom.Equals(TargetIdiom.Phone))
            {
                _lvTemp.RowHeight = Convert.ToInt32(calculatedlistviewheight / 3);
            }
            else if (Device.RuntimePlatform.Equals("iOS"))
            {
                _lvTemp.RowHeight = Convert.ToInt32(calculatedlistviewheight / 3);
            }
            _lvTemp.WidthRequest = calculatedlistviewWidth;
            _lvTemp.HasUnevenRows = false;
            _lvTemp.ItemSelected += ListView_ItemSelected;
            // Starts in the same state that OpenSliderMenu1 sets: open button shown, second layout
            // hidden, list at full height.
            MenuButtonclose.IsVisible = false;
            MenuButtonopen.IsVisible = true;
            AC_LayoutTwo.IsVisible = false;
            if (Device.Idiom.Equals(TargetIdiom.Phone))
            {
                ModeLabel.Margin = 0.5;
            }
            else { ModeLabel.Margin = 15; }

        }
        private void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)

        {

            var item = _lvTemp.SelectedItem;

            _lvTemp.ScrollTo(item,ScrollToPosition.Center,true);
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Removed again in UnregisterMessages when the page disappears.
            MessagingCenter.Subscribe<OperationSettingsPageViewModel>(this, "SwingCommandClicked", OnSwingCommandClickedCallback);
            tempscroll();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Static flag on the scheduler slots view model, set before the update message is
            // sent.
            SchedulerSlotsPageViewModel._isNavigatingBack = true;
            // Sends the currently selected program under "update", with this page as the sender.
            MessagingCenter.Send(this, "update", OperationSettingsPageViewModel.SelectedProgram);
            UnregisterMessages();
        }

        private void OnSwingCommandClickedCallback(OperationSettingsPageViewModel obj)
        {
            // The view model is passed as the sender and the event args as null; OpenSliderMenu1
            // uses neither.
            OpenSliderMenu1(obj, null);
        }

        private void OpenSliderMenu1(object sender, EventArgs e)
        {
            // Restores the full list height that CloseSliderMenu1 reduced. The scroll is queued on
            // the main thread, so it runs after this handler returns.
            _lvTemp.HeightRequest = calculatedlistviewheight;
            MenuButtonclose.IsVisible = false;
            
            MenuButtonopen.IsVisible = true;
            AC_LayoutTwo.IsVisible = false;
            Device.BeginInvokeOnMainThread(() =>
            {
                if (_temperature != null) {
                    _lvTemp.ScrollTo(_temperature, ScrollToPosition.Center, false);
                }
            });
        }
        private void CloseSliderMenu1(object sender, EventArgs e)
        {
            var vm = (OperationSettingsPageViewModel)BindingContext;
            // Hides the swing configuration first, so it is never shown together with AC_LayoutTwo
            // from this handler.
            if (vm.SwingConfigViewModel.IsSwingConfigVisible)
            {
                vm.SwingConfigViewModel.IsSwingConfigVisible = false;
            }         
            // Shrinks the list by the slider layout height to make room for AC_LayoutTwo;
            // OpenSliderMenu1 undoes this.
            _lvTemp.HeightRequest = calculatedlistviewheight - _sliderLayoutHeight;
            MenuButtonclose.IsVisible = true;
           
            MenuButtonopen.IsVisible = false;
            AC_LayoutTwo.IsVisible = true;
            Device.BeginInvokeOnMainThread(() =>
            {
                if (_temperature != null) {
                    _lvTemp.ScrollTo(_temperature, ScrollToPosition.Center, false);
                }
            });
        }
       
        private void UnregisterMessages()
        {
            // Both subscriptions are removed; tempscroll adds "ScrollTemp" back when the page
            // appears again.
            MessagingCenter.Unsubscribe<object, OperationSettingsModel>(this, "ScrollTemp");
            MessagingCenter.Unsubscribe<OperationSettingsPageViewModel>(this, "SwingCommandClicked");
        }
        public void tempscroll()
        {
            // This subscription is made in the constructor and again in OnAppearing. Any earlier
            // one is removed first, so only one is active.
            MessagingCenter.Unsubscribe<object, OperationSettingsModel>(this, "ScrollTemp");
            // Accepts messages from a sender of any type, as long as the argument is an
            // OperationSettingsModel.
            MessagingCenter.Subscribe<object, OperationSettingsModel>(this, "ScrollTemp", (sender, arg) =>
            {
                // Kept so that later menu toggles can re-centre the same item without animation.
                _temperature = arg;
                _lvTemp.ScrollTo(_temperature, ScrollToPosition.Center, true);          
            });
        }
    }
}
