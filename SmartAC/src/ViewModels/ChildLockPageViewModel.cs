/*
 * Backs the child lock settings page. The switch is initialised from Constants.checkStatus.
 * Toggling writes "On" or "Off" back to shared Constants fields and the static IsACchildLockOnOff,
 * and replaces the persisted "ChildLockStatus" application property. It then calls
 * Preferences.ChildLockPopUpStatus. The constructor and each navigation callback reapply
 * App.CultureCode through the ILocalizationService dependency.
 */
using System;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using SmartAC.common;
using SmartAC.Interfaces.UserServices;
using SmartAC.Resx;
using SmartAC.Views;
using Xamarin.Forms;

namespace SmartAC.ViewModels
{
    public class ChildLockPageViewModel : BindableBase, INavigationAware, IInitialize
    {
        INavigationService navigationServices;
        bool _switchOnOff;
        public DelegateCommand SwitchToggelCommand
        {
            get;
            set;
        }

        public bool SwitchOnOff
        {
            get => _switchOnOff;
            set
            {
                _switchOnOff = value;
                RaisePropertyChanged("SwitchOnOff");
            }
        }
        
        /// <summary>
        /// Shared across all instances. The constructor overwrites it with the current
        /// Constants.checkStatus, and each toggle sets it to "On" or "Off".
        /// </summary>
        public static string IsACchildLockOnOff = Constants.checkStatus;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:ChildLockPageViewModel"/> class.
        /// </summary>
        public ChildLockPageViewModel(INavigationService navigationService)
        {
            navigationServices = navigationService;

            DependencyService.Get<ILocalizationService>().ChangeLocale(App.CultureCode);
            SwitchToggelCommand = new DelegateCommand(SwitchToggelCommandOnOff);
            // Only the exact string "On" turns the switch on; any other value, including null,
            // shows it off.
            if (Constants.checkStatus == "On")
            {
                SwitchOnOff = true;
            }
            else
            {
                SwitchOnOff = false;
            }
            IsACchildLockOnOff = Constants.checkStatus;
           
        }

        /// <summary>
        /// Child lock switch toggled.
        /// </summary>
        private async void SwitchToggelCommandOnOff()
        {
            try
            {
                // Reads the bound switch value, so the binding must have updated SwitchOnOff
                // before the command runs; the command itself does not flip it.
                if (SwitchOnOff == false)
                {
                    IsACchildLockOnOff = "Off";
                    Constants.Status_ChildLockPopUp = false;
                }
                else
                {
                    IsACchildLockOnOff = "On";
                    Constants.Status_ChildLockPopUp = true;

                }
                Constants.checkStatusSwitch = IsACchildLockOnOff;
                Constants.checkStatus = IsACchildLockOnOff;
                // The key is removed first because Add on the properties dictionary throws if the
                // key already exists. This keeps exactly one entry holding the new bool.
                if (Application.Current.Properties.ContainsKey("ChildLockStatus"))
                {
                    Application.Current.Properties.Remove("ChildLockStatus");
                }
                Application.Current.Properties.Add("ChildLockStatus", Constants.Status_ChildLockPopUp);
                // Awaited so that saving completes before Preferences.ChildLockPopUpStatus is
                // called.
                await Application.Current.SavePropertiesAsync();
                common.Preferences.ChildLockPopUpStatus();
            }
            catch (Exception exp)
            {
                Helper.Utility.HandleExceptionWithoutAlert(exp);
            }
        }
        /// <summary>
        /// Uses exact string equality against Constants.userName, so any difference in case or
        /// surrounding spaces gives false.
        /// </summary>
        private bool AreCredentialsCorrect(string username)
        {
            return username == Constants.userName;
        }
         #region NavigationAware interface methods

        /// <summary>
        /// The locale is reapplied on leaving, on arrival and on initialisation, so it follows
        /// App.CultureCode whichever callback runs.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            DependencyService.Get<ILocalizationService>().ChangeLocale(App.CultureCode);
        }

        #endregion

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            DependencyService.Get<ILocalizationService>().ChangeLocale(App.CultureCode);
        }

        public void Initialize(INavigationParameters parameters)
        {
            DependencyService.Get<ILocalizationService>().ChangeLocale(App.CultureCode);
        }
    }
}
