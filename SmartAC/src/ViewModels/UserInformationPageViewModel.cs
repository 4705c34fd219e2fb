/*
 * Shows the signed-in user's country name and opens DeleteUserAccountPage on the delete command.
 * The name is loaded once, from the constructor.
 */
using System.Linq;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using SmartAC.common;
using SmartAC.Services.UserServices;

namespace SmartAC.ViewModels
{
    /// <summary>
    /// The signed-in user's country, found in the country list by the id stored at login, and the way
    /// to delete the account.
    /// </summary>
    public class UserInformationPageViewModel : BindableBase
    {
        INavigationService navigationServices;
        public DelegateCommand DeleteUserEventCommand { get; set; }

        private string countryName;
        public string CountryName
        {
            get { return countryName; }
            set { SetProperty(ref countryName, value); }
        }

        public UserInformationPageViewModel(INavigationService navigationService)
        {
            navigationServices = navigationService;
            DeleteUserEventCommand = new DelegateCommand(async () => await navigationServices.NavigateAsync("DeleteUserAccountPage"));
            LoadCountryName();
        }

        /// <summary>
        /// This is async void started from the constructor. CountryName is filled in later, and
        /// SetProperty notifies the view when it changes.
        /// </summary>
        async void LoadCountryName()
        {
            new UserServices().Initialize();
            var countries = await UserServices.GetCountryList();
            // A missing response, a missing ResObj or no matching id leaves CountryName null. Ids
            // are compared as text, so Id 91 matches a countryId of "91".
            CountryName = countries?.ResObj?.FirstOrDefault(country => country.Id.ToString() == Constants.countryId)?.Name;
        }
    }
}
