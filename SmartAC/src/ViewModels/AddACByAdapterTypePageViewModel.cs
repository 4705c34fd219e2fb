/*
 * Handles the page where the user picks an adapter type. Type A and the built-in type navigate to
 * their own pages. Types B and C load the fixed adapter credentials and start pairing through the
 * inherited NextCommandClicked. The inherited IsPairing flag is copied into IsTypeBPairing or
 * IsTypeCPairing for the chosen type, and all commands except cancel are blocked while either of
 * those flags is set or another navigation is running.
 */
using Prism.Commands;
using Prism.Navigation;
using SmartAC.common;
using SmartAC.Resx;
using System.ComponentModel;
using System.Windows.Input;

namespace SmartAC.ViewModels
{
    public class AddAcByAdapterTypePageViewModel : AdapterPairingBasedViewModel
    {
        INavigationService _navigationService;
        private bool _isTypeBPairing;
        private bool _isTypeCPairing;
        public ICommand TypeACommand { get; set; }
        public ICommand TypeBandCCommand { get; set; }
        public ICommand BuildInTypeCommand { get; set; }
        public ICommand CancelBackCommand { get; set; }

        public bool IsTypeBPairing
        {
            set
            {
                _isTypeBPairing = value;
                this.RaisePropertyChanged("IsTypeBPairing");
            }

            get
            {
                return _isTypeBPairing;
            }
        }

        public bool IsTypeCPairing
        {
            set
            {
                _isTypeCPairing = value;
                this.RaisePropertyChanged("IsTypeCPairing");
            }

            get
            {
                return _isTypeCPairing;
            }
        }

        string _adapterType = "";
        bool _canNavigate = true;

        /// <summary>
        /// The base constructor receives null for its parameters and navigation and false for its
        /// last argument.
        /// </summary>
        public AddAcByAdapterTypePageViewModel(INavigationService navigationService) : base(navigationService, null, null, false)
        {
            _navigationService = navigationService;
            TypeACommand = new DelegateCommand(TypeACommandClicked);
            TypeBandCCommand = new DelegateCommand<string>(TypeBandCCommandClicked);
            BuildInTypeCommand = new DelegateCommand(BuildInTypeCommandClicked);
            CancelBackCommand = new DelegateCommand(CancelCommandClicked);
            // Listening to its own PropertyChanged lets this view model react when the inherited
            // IsPairing property changes.
            PropertyChanged += this.OnPropertyChanged;
        }

        private void OnPropertyChanged(object sender,
  PropertyChangedEventArgs e)
        {
            // Only the type last chosen through TypeBandCCommand takes the IsPairing value, and
            // the other flag is cleared; any other stored type clears both flags.
            if (e.PropertyName == "IsPairing")
            {
                if (_adapterType == "type-b")
                {
                    IsTypeBPairing = IsPairing;
                    IsTypeCPairing = false;
                }
                else if (_adapterType == "type-c")
                {
                    IsTypeCPairing = IsPairing;
                    IsTypeBPairing = false;
                }
                else
                {
                    IsTypeBPairing = false;
                    IsTypeCPairing = false;
                }
            }
        }

        private async void
        TypeACommandClicked()
        {
            // _canNavigate blocks a second tap while the navigation is awaited.
            if (_canNavigate && !IsTypeBPairing && !IsTypeCPairing)
            {
                _canNavigate = false;

                await _navigationService.NavigateAsync("ChooseScanOptionPage");

                _canNavigate = true;
            }
        }
        private void
        TypeBandCCommandClicked(string type)
        {
            if (_canNavigate && !IsTypeBPairing && !IsTypeCPairing)
            {
                _canNavigate = false;
                _adapterType = type;

                // Types B and C use the fixed adapter credentials from Constants.
                AdapterSSID = Constants.ADAPTER_FIXED_SSID;
                AdapterPassword = Constants.ADAPTER_FIXED_PASSWORD;

                // The call is not awaited, so _canNavigate is reset right away; repeated taps are
                // then held off by the per-type pairing flags once IsPairing changes.
                NextCommandClicked();

                _canNavigate = true;
            }
        }
        private async
        void BuildInTypeCommandClicked()
        {
            if (_canNavigate && !IsTypeBPairing && !IsTypeCPairing)
            {
                _canNavigate = false;

                await _navigationService.NavigateAsync("AdapterBuiltinTypePairingPage");

                _canNavigate = true;
            }
        }
        private async
        void CancelCommandClicked()
        {
            // Goes back one page.
            await _navigationService.GoBackAsync();
        }
    }
}
