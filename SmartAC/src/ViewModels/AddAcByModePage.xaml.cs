/*
 * Backs the screen where the user picks one of two setup paths for adding an air conditioner: one
 * command opens WifiRouterPage and the other opens HomeRouterWpsGuidePage. On arrival,
 * OnNavigatedTo reads an optional "WPS" flag and sets the text, layout and button color properties
 * the view binds to. It also stores an optional "IsBuiltInType" flag. Each command forwards that
 * stored flag to its next page, so the value received on arrival is the one the following page
 * gets.
 */
using System.Windows.Input;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using SmartAC.Resx;
using Xamarin.Forms;


namespace SmartAC.ViewModels
{

    /// <summary>
    /// Add Ac By mode
    /// </summary>
    public class AddAcByModePageViewModel : BindableBase, INavigationAware
    {
        #region Variables

        /// <summary>
        /// Set from the "WPS" navigation parameter; stays false when that key is absent.
        /// </summary>
        private bool _IsWpsEnabled;
        private bool _isBuiltInType;
        private INavigationService _navigationServices;
        /// <summary>
        /// These defaults match the values OnNavigatedTo restores when WPS is enabled, so a page
        /// opened without a "WPS" parameter shows the enabled layout.
        /// </summary>
        private string _WpsButtonColor = "#60AFF6";
        private string _WPSLayoutShape = "FillAndExpand";
        private string _InputSSIDLayoutShape = "FillAndExpand";
        private string _SelectConnectionMethod = AppResources.AddACbyWiFiRouter;

        #endregion

        #region Properties

        public bool IsWpsEnabled
        {
            get => _IsWpsEnabled;
            set
            {
                _IsWpsEnabled = value;
                RaisePropertyChanged("IsWpsEnabled");
            }
        }

        public bool IsBuiltInType
        {
            get => _isBuiltInType;
            set
            {
                _isBuiltInType = value;
                RaisePropertyChanged("IsBuiltInType");
            }
        }

        public string WpsButtonColor
        {
            get => _WpsButtonColor;
            set
            {
                _WpsButtonColor = value;
                RaisePropertyChanged("WpsButtonColor");
            }
        }

        public string WPSLayoutShape
        {
            get => _WPSLayoutShape;
            set
            {
                _WPSLayoutShape = value;
                RaisePropertyChanged("WPSLayoutShape");
            }
        }

        public string InputSSIDLayoutShape
        {
            get => _InputSSIDLayoutShape;
            set
            {
                _InputSSIDLayoutShape = value;
                RaisePropertyChanged("InputSSIDLayoutShape");
            }
        }

        public string SelectConnectionMethod
        {
            get => _SelectConnectionMethod;
            set
            {
                _SelectConnectionMethod = value;
                RaisePropertyChanged("SelectConnectionMethod");
            }
        }

        /// <summary>
        /// Both commands read IsBuiltInType when they execute, so they send whatever OnNavigatedTo
        /// last stored, or false if it never received the key.
        /// </summary>
        public ICommand WpsMode_Command { get; set; }
        public ICommand ApMode_Command { get; set; }

        #endregion

        #region constructor
        public AddAcByModePageViewModel(INavigationService navigationService)
        {
            _navigationServices = navigationService;
            WpsMode_Command = new DelegateCommand(WpsMode_Clicked);
            ApMode_Command = new DelegateCommand(ApMode_Clicked);
        }
        #endregion

        #region Event

        /// <summary>
        /// Passes the built-in flag on under the same key it arrived with, so the next page can
        /// read it the same way.
        /// </summary>
        private async void ApMode_Clicked()
        {
            var navigationParameters = new NavigationParameters();
            navigationParameters.Add("IsBuiltInType", IsBuiltInType);
            await _navigationServices.NavigateAsync("WifiRouterPage", navigationParameters);
        }

        private async void WpsMode_Clicked()
        {
            var navigationParameters = new NavigationParameters();
            navigationParameters.Add("IsBuiltInType", IsBuiltInType);
            await _navigationServices.NavigateAsync("HomeRouterWpsGuidePage", navigationParameters);
        }

        #endregion

        #region NavigationAware interface methods

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // Without this key none of the display properties change. The value must be a boxed
            // bool, or the cast throws InvalidCastException.
            if (parameters.ContainsKey("WPS"))
            {
                IsWpsEnabled = (bool)parameters["WPS"];
                if (IsWpsEnabled)
                {
                    SelectConnectionMethod = AppResources.AddACbyWiFiRouter;
                    WPSLayoutShape = "FillAndExpand";
                    InputSSIDLayoutShape = "FillAndExpand";
                    WpsButtonColor = "#60AFF6";
                }
                else
                {
                    // With WPS disabled, the SSID layout shrinks to "Start" and the button takes a
                    // different color. WPSLayoutShape keeps its current value.
                    SelectConnectionMethod = AppResources.ScanAdapterDatamatrix;
                    // The message carries a fresh object as sender, so a subscriber must listen
                    // for "InputSSIDFrameSize" with sender type object to receive it.
                    MessagingCenter.Send<object>(new object(), "InputSSIDFrameSize");
                    InputSSIDLayoutShape = "Start";
                    WpsButtonColor = "#D3D3D3";
                }
            }
            if (parameters.ContainsKey("IsBuiltInType"))
            {
                IsBuiltInType = (bool)parameters["IsBuiltInType"];
            }
        }

        #endregion
    }
}
