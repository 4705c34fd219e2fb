/*
 * Backs a popup with one switch that turns the confirmation popup setting on or off. The
 * constructor sets SwitchOnOff from the static Constants.Status_ConfirmationPopUp flag. The toggle
 * command copies the bound value back to that flag and stores it in the app's Properties under
 * "ConfirmationStatus". Leaving the page reapplies the locale from App.CultureCode.
 */
using System;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using SmartAC.common;

namespace SmartAC.ViewModels
{
	public class ConfirmationPopUpPageViewModel: BindableBase, INavigationAware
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
        /// The switch's starting position comes from the shared static flag, before any toggle
        /// runs.
        /// </summary>
        public ConfirmationPopUpPageViewModel(INavigationService navigationService)
        {
            navigationServices = navigationService;
            SwitchToggelCommand = new DelegateCommand(SwitchToggelCommandOnOff);
            if (Constants.Status_ConfirmationPopUp == true)
            {
                SwitchOnOff = true;
            }
            else
            {
                SwitchOnOff = false;
            }
        }

        #region Event

        /// <summary>
        /// Confirmation switch toggled.
        /// </summary>
        private async void SwitchToggelCommandOnOff()
        {
            // The flag is copied from SwitchOnOff, so the command must run after the bound value
            // has changed.
            if (SwitchOnOff == true)
            {
                Constants.Status_ConfirmationPopUp = true;
            }
            else
            {
                Constants.Status_ConfirmationPopUp = false;
            }

            // Removed first because Properties.Add throws when the key already exists.
            if (Xamarin.Forms.Application.Current.Properties.ContainsKey("ConfirmationStatus"))
            {
                Xamarin.Forms.Application.Current.Properties.Remove("ConfirmationStatus");
            }

            Xamarin.Forms.Application.Current.Properties.Add("ConfirmationStatus", Constants.Status_ConfirmationPopUp);
            // Saved so the setting is kept across restarts.
            await Xamarin.Forms.Application.Current.SavePropertiesAsync();
            
            // Called only after saving, so Properties already holds the new value when it runs.
            common.Preferences.ConfirmationPopUpStatus();
           
        }
        #endregion

        #region NavigationAware interface methods

        /// <summary>
        /// Each time the popup is left, the locale is set again from App.CultureCode through the
        /// ILocalizationService that DependencyService resolves.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            Xamarin.Forms.DependencyService.Get<Interfaces.UserServices.ILocalizationService>().ChangeLocale(App.CultureCode);
        }

        #endregion

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            
        }
    }
}
