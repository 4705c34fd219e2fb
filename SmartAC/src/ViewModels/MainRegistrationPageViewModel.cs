/*
 * Drives the registration page: it builds a registration request from values held in static App
 * fields, sends it through UserServices and reacts to the result with popups, alerts or
 * navigation. The bound string properties start with placeholder texts and are overwritten with
 * the cleaned email and user name when registering. Results reach other screens through
 * MessagingCenter and static flags. Success and name-taken results set App.popupcondition and send
 * ShowCustomPopup, while other failures show an alert and reset navigation to the registration
 * form. The constructor subscribes to the popup's GoToUserNamePage message so that its button can
 * lead to the user name page.
 */
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using SmartAC.common;
using SmartAC.Helper;
using static SmartAC.Models.Userservices.UserRegistrationModel;
using SmartAC.Resx;
using SmartAC.Services.UserServices;
using SmartAC.Views;
using System;
using Xamarin.Forms;

namespace SmartAC.ViewModels
{
    public class MainRegistrationPageViewModel : BindableBase
    {
        INavigationService navigationServices;
        public DelegateCommand btn_RegisterClicked { get; set; } //registration command
       
        /// <summary>
        /// These initial values act as placeholder texts; only the email one is a literal rather
        /// than a localized resource.
        /// </summary>
        string emailaddress = "Enter Email Address";
        string username = AppResources.EnterUserName;
        string password = AppResources.EnterPassword;
        string countryName = AppResources.Pleaseselectcountry;
        string userDecision = AppResources.Idonotagree;
        UserRegistrationResponse userRegistrationresponse;
        bool selectCountry;

        public string EmailAddress
        {
            get
            {
                return emailaddress;
            }
            set
            {
                emailaddress = value;
                RaisePropertyChanged("EmailAddress");
            }
        }
        /// <summary>
        /// User Name
        /// </summary>
        public string UserName
        {
            get
            {
             
                    return username;
            }
            set
            {
                username = value;
                RaisePropertyChanged("UserName");
            }
        }
        /// <summary>
        /// Password
        /// </summary>
        public string Password
        {
            get
            {
               
                    return password;
            }
            set
            {
                password = value;
                RaisePropertyChanged("Password");
            }
        }

        public string CountryName
        {
            get
            {
           
                    return countryName;
            }
            set
            {
                countryName = value;
                RaisePropertyChanged("CountryName");
            }
        }

        public string UserDecision
        {
            get
            {
                
                    return userDecision;
            }
            set
            {

                userDecision = value;
                RaisePropertyChanged("UserDecision");
            }
        }

        public bool SelectCountry
        {
            get
            {
                return selectCountry;
            }
            set
            {
                selectCountry = value;
                RaisePropertyChanged("SelectCountry");
            }
        }

        //Constructor
        public MainRegistrationPageViewModel(INavigationService navigationService) 
        {
            navigationServices = navigationService;
           
            btn_RegisterClicked = new DelegateCommand(RegisterUser);
            // A user name already taken: the popup's button leads to the user name step.
            MessagingCenter.Unsubscribe<SubmitInformationPopupPage>(this, Constants.CustomPopUpText.GoToUserNamePage);
            MessagingCenter.Subscribe<SubmitInformationPopupPage>(this, Constants.CustomPopUpText.GoToUserNamePage, async (s) => await navigationServices.NavigateAsync("UserNamePage"));

        }
      
        #region RegisterUser
        /// <summary>
        /// Because this method is async void, its exceptions must be caught here. The try/catch
        /// covers every step, and the finally block hides the progress bar on every exit, including
        /// the early offline and null-response returns.
        /// </summary>
        private async void RegisterUser()
        {

          
            try
            {
               
                // A new service instance is created and initialized on each call, although the
                // registration itself goes through the static MakeUserRegister.
                UserServices userServices = new UserServices();
                userServices.Initialize();
                // Removing any white spaces entered in the text baoxes
                EmailAddress = BasePageModel.RemoveWhiteSpaces(App.emailAddress);
                UserName = BasePageModel.RemoveWhiteSpaces(App.regusername);
                //Show Loader
                BasePageModel.ShowProgressbar(AppResources.RegisteringUser);

                // Both branches below build the same request and differ only in BrandId.
                UserRegistrationRequest registrationRequest;
                // Only the SOLVIMEX brand gets the Solvimex brand id; every other brand name falls
                // through to Carrier.
                if (App.AppBrandName == Constants.AppBranding.SOLVIMEX.ToString())
                {
                    registrationRequest = new UserRegistrationRequest
                    {
                        EmailId = EmailAddress,
                        Password = App.regpassword,
                        UserName = UserName,
                        CountryId = App.countryId,
                        BrandId = Constants.Solvimex
                    };
                }
                else
                {
                    registrationRequest = new UserRegistrationRequest
                    {
                        EmailId = EmailAddress,
                        Password = App.regpassword,
                        UserName = UserName,
                        CountryId = App.countryId,
                        BrandId = Constants.Carrier,

                    };
                }

                // The network is checked after the loader is shown, so returning here leaves
                // hiding the loader to the finally block.
                if(!Utility.IsNetworkAvilable()){
                    Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                    return;
                }

                // The request is sent with the country and brand ids set above. A null response is
                // treated as a generic failure below.
                userRegistrationresponse = await UserServices.MakeUserRegister(registrationRequest);

                BasePageModel.HideProgressbar();
              
                if (userRegistrationresponse == null)
                {
                    //Show Error if any failure
                    BasePageModel.ShowAlert(AppResources.SomethingWentWrong);

                    return;
                }

                if (userRegistrationresponse.IsSuccess)
                {
                    // popupcondition is set before Send, and MessagingCenter calls subscribers
                    // synchronously, so any subscriber that reads it already sees the new value.
                    // CheckRegistrationPageCondition set to false marks the registration as
                    // finished.
                    App.popupcondition = Constants.CustomPopUpText.RegistationSuccessful;
                    MessagingCenter.Send<MainRegistrationPageViewModel>(this, Constants.CustomPopUpText.ShowCustomPopup);
                    App.CheckRegistrationPageCondition = false;
                }
                else
                {
                    // Status codes are compared after ToLower on both sides, so a code that
                    // differs from an APIErrorStatus constant only in letter case still matches. A
                    // null StatusCode goes to the generic failure alert further down.
                    if (userRegistrationresponse.StatusCode != null)
                    {
                        if (userRegistrationresponse.StatusCode.ToLower() == APIErrorStatus.APIError_MaxConsumersMappedToEmail.ToLower() || userRegistrationresponse.StatusCode.ToLower() == APIErrorStatus.APIError_MandatoryFieldsMissing.ToLower())
                        {
                            BasePageModel.HideProgressbar();
                            await UserDialogs.Instance.AlertAsync(userRegistrationresponse.Message, AppResources.RegistrationFailure, AppResources.NewRegistration);
                            // The leading slash makes Prism navigate absolutely, replacing the
                            // whole navigation stack with the login page and a fresh registration
                            // form.
                            await navigationServices.NavigateAsync("/NavigationPage/SolvimexLoginPage/RegistrationFormPage");
                        }
                        else if (userRegistrationresponse.StatusCode.ToLower() == APIErrorStatus.APIError_InvalidInput.ToLower())
                        {
                            BasePageModel.HideProgressbar();
                            await UserDialogs.Instance.AlertAsync(AppResources.InvalidInputs, AppResources.RegistrationFailure, AppResources.NewRegistration);
                            await navigationServices.NavigateAsync("/NavigationPage/SolvimexLoginPage/RegistrationFormPage");
                        }
                        else if (userRegistrationresponse.StatusCode.ToLower() == APIErrorStatus.APIError_UsernameEmailExists.ToLower() || userRegistrationresponse.StatusCode.ToLower() == APIErrorStatus.APIError_UsernameExists.ToLower())
                        {
                            BasePageModel.HideProgressbar();
                            // The server's message is kept in the static
                            // Constants.UserRegistrationresponse before the popup message is sent.
                            // Setting CheckRegistrationPageCondition to true records this outcome,
                            // and the popup's GoToUserNamePage message then reaches UserNamePage
                            // through the constructor's subscription.
                            Constants.UserRegistrationresponse = userRegistrationresponse.Message;
                            App.popupcondition = Constants.CustomPopUpText.UsernameAlreadyexists;
                            MessagingCenter.Send<MainRegistrationPageViewModel>(this, Constants.CustomPopUpText.ShowCustomPopup);
                            App.CheckRegistrationPageCondition = true;
                        }
                        else
                        {
                            // Any other status code gets the generic failure message and the same
                            // reset to the registration form.
                            BasePageModel.HideProgressbar();
                            await UserDialogs.Instance.AlertAsync(AppResources.RegistrationFailureMessage, AppResources.RegistrationFailure, AppResources.NewRegistration);
                            await navigationServices.NavigateAsync("/NavigationPage/SolvimexLoginPage/RegistrationFormPage");
                        }
                    }
                    else
                    {
                        BasePageModel.HideProgressbar();
                        await UserDialogs.Instance.AlertAsync(AppResources.RegistrationFailureMessage, AppResources.RegistrationFailure, AppResources.NewRegistration);
                        await navigationServices.NavigateAsync("/NavigationPage/SolvimexLoginPage/RegistrationFormPage");
                    }
                }
              

            }
            catch (Exception ex)
            {
                // The exception message is shown to the user as is; the loader is still hidden by
                // the finally block.
                BasePageModel.ShowAlert(ex.Message);

            }
            finally
            {
                // Hiding is posted to the UI thread, so it runs there whichever thread reaches the
                // finally block.
                Device.BeginInvokeOnMainThread(() =>
                {
                    BasePageModel.HideProgressbar();
                });
            }


        }
        #endregion
    }
}
