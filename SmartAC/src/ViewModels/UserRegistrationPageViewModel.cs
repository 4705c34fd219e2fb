/*
 * Drives the user sign-up screen. Each input is a bindable property that starts out holding its
 * localized prompt text, and a field counts as filled once its value no longer equals that prompt.
 * The constructor starts loading the country list and wires the commands. The email, user name,
 * password and EULA commands send a MessagingCenter message so the view opens a page, then
 * subscribe for the value that page sends back; each returned value and each country pick reruns
 * EnableRegistration, which sets the register button flags. RegisterUser repeats the checks, sends
 * the request with the stored country id and, on success, navigates to the login page.
 */
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using SmartAC.common;
using SmartAC.Helper;
using static SmartAC.Models.Userservices.UserRegistrationModel;
using SmartAC.Resx;
using SmartAC.Services;
using SmartAC.Services.UserServices;
using SmartAC.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace SmartAC.ViewModels
{
    /// <summary>
    /// INavigationAware lets Prism pass an EULA decision in on arrival; IDisposable lets the owner
    /// drop the MessagingCenter subscriptions.
    /// </summary>
    public class UserRegistrationPageViewModel : BindableBase, INavigationAware, IDisposable
    {
        #region Fields and Properties
        INavigationService navigationServices;
        #region Private Members    
        /// <summary>
        /// Maps each country name to its id as LoadCountry fills it; names are the keys, so a
        /// repeated name cannot be added.
        /// </summary>
        Dictionary<string, int> CountryPicker = new Dictionary<string, int>();
        /// <summary>
        /// Built from CountryPicker and handed to the picker through CountryList; it is replaced as
        /// a whole, so the binding gets one change notification.
        /// </summary>
        private List<KeyValuePair<string, int>> countryList = new List<KeyValuePair<string, int>>();        
        /// <summary>
        /// Backs IsRegisterVisible and IsDisabled; both start true, and EnableRegistration then
        /// sets them as a pair (true/false or false/true).
        /// </summary>
        private bool isEnabled = true;
        private bool isDisabled = true;
        /// <summary>
        /// These start as their localized prompts. EnableRegistration and RegisterUser compare
        /// against the same prompts to tell an untouched field from a filled one, so changing a
        /// starting value without the checks would count that field as filled.
        /// </summary>
        private string emailaddress = AppResources.EnterEmailAddress;
        private string username = AppResources.EnterUserName;
        private string password = AppResources.EnterPassword;
        private string countryName = AppResources.Pleaseselectcountry;
        private string userDecision = AppResources.Idonotagree;
        private UserRegistrationResponse userRegistrationresponse;
        /// <summary>
        /// Set only by the CountrySelected setter; 0 means no country was picked, and RegisterUser
        /// then sends nothing.
        /// </summary>
        private int countryId = 0;
        private bool selectCountry = false;
        private KeyValuePair<string, int> selectedCountry;
        #endregion

        #region Command        
        public DelegateCommand BindCountrySelected { get; set; }
        public DelegateCommand BindEmailAddress { get; set; }
        public DelegateCommand OpenEULAPage { get; set; }
        public DelegateCommand BindUserName { get; set; }
        public DelegateCommand BindPassword { get; set; }
        public DelegateCommand btn_RegisterClicked { get; set; }
        #endregion

        #region Public Members       
        public bool IsRegisterVisible
        {
            set
            {
                isEnabled = value;
                this.RaisePropertyChanged("IsRegisterVisible");
            }
            get
            {
                return isEnabled;
            }
        }
        public bool IsDisabled
        {
            set
            {
                isDisabled = value;
                this.RaisePropertyChanged("IsDisabled");
            }
            get
            {
                return isDisabled;
            }
        }
        public List<KeyValuePair<string, int>> CountryList
        {
            get { return countryList; }
            set
            {
                countryList = value;
                this.RaisePropertyChanged("CountryList");
            }
        }
        public string EmailAddress
        {
            get { return emailaddress; }
            set
            {
                emailaddress = value;
                this.RaisePropertyChanged("EmailAddress");
            }
        }
        public string UserName
        {
            get { return username; }
            set
            {
                username = value;
                this.RaisePropertyChanged("UserName");
            }
        }
        public string Password
        {
            get { return password; }
            set
            {
                password = value;
                this.RaisePropertyChanged("Password");
            }
        }        
        public string CountryName
        {
            get { return countryName; }
            set
            {
                countryName = value;
                this.RaisePropertyChanged("CountryName");
            }
        }
        public string UserDecision
        {
            get { return userDecision; }
            set
            {
                userDecision = value;
                this.RaisePropertyChanged("UserDecision");
            }
        }
        public bool SelectCountry
        {
            get { return selectCountry; }
            set
            {
                selectCountry = value;
                this.RaisePropertyChanged("SelectCountry");
            }
        }
        
        #endregion     
        #endregion
        #region Constructor
        /// <summary>
        /// LoadCountry is async void, so the constructor does not wait for it; the list reaches the
        /// picker later through the CountryList notification.
        /// </summary>
        public UserRegistrationPageViewModel(INavigationService navigationService)
        {
            navigationServices = navigationService;
            LoadCountry();

            BindCountrySelected = new DelegateCommand(SelectedCountry);
            BindEmailAddress = new DelegateCommand(OpenEmailPopUP);
            BindPassword = new DelegateCommand(OpenPasswordPopUP);
            btn_RegisterClicked = new DelegateCommand(RegisterUser);
            BindUserName = new DelegateCommand(OpenUsernamePopup);
            OpenEULAPage = new DelegateCommand(GoToEULAPage);

            if (CountryName == null)
            {
                CountryName = AppResources.Pleaseselectcountry;
            }
        }
        #endregion
        #region Methods
        //Navigate to UsernamePopup Page
        private void OpenUsernamePopup()
        {
            // The view listens for this message to show the popup, and the subscription receives
            // the text the popup sends back. Blank or whitespace-only text is ignored, so the
            // prompt stays and the field still counts as empty.
            MessagingCenter.Send(this, "UsernamePopup");
            MessagingCenter.Subscribe<UserNamePopupPage, string>(this, "AddUsername", (sender, args) =>
            {
                if (args.Trim().ToString() != string.Empty)
                {
                    UserName = args;
                    EnableRegistration();
                }
            });
        }

        //Navigate to EMailpopup Page
        private void OpenEmailPopUP()
        {
            // Same exchange as the user name popup, for the email address.
            MessagingCenter.Send(this, "EmailPopUP");
            MessagingCenter.Subscribe<EmailPopUpPage, string>(this, "AddEmail", (sender, args) =>
            {
                if (args.Trim().ToString() != string.Empty)
                {
                    EmailAddress = args;
                    EnableRegistration();
                }
            });
        }

        //Navigate to Passwordpopup Page
        private void OpenPasswordPopUP()
        {
            MessagingCenter.Send(this, "PasswordPopUP");
            MessagingCenter.Subscribe<PasswordPopUpPage, string>(this, "AddPassword", (sender, args) =>
            {
                // Unlike the user name and email handlers, errors here are logged without an alert
                // and are not passed on.
                try
                {
                    if (args.Trim().ToString() != string.Empty)
                    {
                        Password = args;
                        EnableRegistration();
                    }
                }
                catch (Exception ex)
                {
                    Utility.HandleExceptionWithoutAlert(ex);
                }
            });
        }

        //Make User registration
        private async void RegisterUser()
        {
            try
            {
                // The country is judged by its display name; countryId is checked separately
                // further down.
                bool isvalidCountry = false;

                if (CountryName != null && CountryName != SmartAC.Resx.AppResources.Pleaseselectcountry)
                {
                    isvalidCountry = true;
                }

                if (isvalidCountry == true)
                {
                    // All four values must differ from their prompts. For UserDecision this means
                    // any text other than the "do not agree" resource, as returned by the EULA
                    // page.
                    if (EmailAddress != AppResources.EnterEmailAddress && Password != AppResources.EnterPassword && UserName != AppResources.EnterUserName && UserDecision != AppResources.Idonotagree)
                    {


                        // Initialize is called on a fresh instance before the static
                        // MakeUserRegister call below.
                        SmartAC.Services.UserServices.UserServices service = new SmartAC.Services.UserServices.UserServices();
                        service.Initialize();


                        // With countryId 0, the method ends here with no request and no alert.
                        if (countryId != 0)
                        {
                            // Trimmed values are written back through the properties, so the
                            // screen shows what is sent; the password is sent as entered.
                            EmailAddress = EmailAddress.Trim();
                            UserName = UserName.Trim();
                            BasePageModel.ShowProgressbar(AppResources.RegisteringUser);

                            UserRegistrationRequest userregisterRequest = new UserRegistrationRequest
                            {
                                EmailId = EmailAddress,
                                Password = Password,
                                UserName = UserName,
                                CountryId = countryId,
                                BrandId = Constants.Solvimex
                            };


                            // The network check runs after the progress bar is shown, so the
                            // offline branch hides it before returning.
                            if(!Utility.IsNetworkAvilable())
                            {
                                Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                                BasePageModel.HideProgressbar();
                                return;
                            }
                            else
                            {
                                userRegistrationresponse = await SmartAC.Services.UserServices.UserServices.MakeUserRegister(userregisterRequest);
                            }

                          

                            // If the call yields no response object, this access throws, and the
                            // catch below hides the progress bar and shows the exception message.
                            if (userRegistrationresponse.IsSuccess == true)
                            {
                                BasePageModel.HideProgressbar();

                                // Acr.UserDialogs confirm dialog; navigation happens only when the
                                // user taps OK.
                                var isOk = await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig
                                {
                                    Title = "Success",
                                    Message = AppResources.Registeredsuccessfully,
                                    OkText = AppResources.Ok,
                                });
                                if (isOk == true)
                                {
                                    // Cleared before navigating so code reading this flag sees
                                    // that registration has finished.
                                    App.CheckRegistrationPageCondition = false;
                                    await navigationServices.NavigateAsync("SolvimexLoginPage");
                                }
                            }
                            else
                            {
                                BasePageModel.HideProgressbar();
                                BasePageModel.ShowAlert(userRegistrationresponse.Message);
                            }
                        }
                    }
                    else
                    {
                        BasePageModel.ShowAlert(AppResources.Pleaseprovideallinputs);
                        isDisabled = true;
                    }
                }
                else
                {
                    BasePageModel.ShowAlert(AppResources.Pleaseprovideallinputs);
                    isDisabled = true;
                }

            }
            catch (Exception ex)
            {
                // Any failure in the steps above ends here: the progress bar is hidden and the
                // exception message is shown as an alert.
                BasePageModel.HideProgressbar();
                BasePageModel.ShowAlert(ex.Message);
            }
        }

        //Load the country List
        private async void LoadCountry()
        {
            try
            {
                // The progress bar is hidden through UserDialogs.Instance.HideLoading on the main
                // thread, in both the normal and the exception path.
                BasePageModel.ShowProgressbar(AppResources.LoadingData);
                SmartAC.Services.UserServices.UserServices service = new SmartAC.Services.UserServices.UserServices();
                service.Initialize();

                GetCountryListResponse countryresponse = await SmartAC.Services.UserServices.UserServices.GetCountryList();


                if (countryresponse != null)
                {
                    // Dictionary.Add throws ArgumentException on a repeated name; the catch then
                    // handles it, and CountryList keeps its previous contents.
                    foreach (var item in countryresponse.ResObj)
                    {
                        CountryPicker.Add(item.Name, item.Id);
                    }
                    // ToList turns the map into name/id pairs in the dictionary's enumeration
                    // order.
                    CountryList = CountryPicker.ToList();

                }
                else
                {
                    // The loading indicator is also hidden here, before the alert, in addition to
                    // the main-thread hide that follows.
                    UserDialogs.Instance.HideLoading();
                    BasePageModel.ShowAlert(AppResources.NoCountryList);
                }
                Device.BeginInvokeOnMainThread(() =>
                {
                    UserDialogs.Instance.HideLoading();
                });
            }
            catch (Exception ex)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    UserDialogs.Instance.HideLoading();
                });
                Utility.HandleException(ex);
            }
        }

        //Country Selection
        public KeyValuePair<string, int> CountrySelected
        {
            get { return selectedCountry; }
            set
            {
                selectedCountry = value;

                // A default KeyValuePair has a null Key. In that case the method returns before
                // storing an id, before rerunning EnableRegistration and before raising the change
                // notification.
                if (CountrySelected.Key == null)
                {
                    CountryName = "Select Country";
                    return;
                }

                CountryName = CountrySelected.Key;

                countryId = CountrySelected.Value;

                EnableRegistration();

                this.RaisePropertyChanged("CountrySelected");

                // Posted to the main thread after the notification, so the view can react to the
                // new selection.
                Device.BeginInvokeOnMainThread(() =>
                {
                    MessagingCenter.Send(this, "BindListViewPage");

                });
            }
        }

        /// <summary>
        /// Only asks the view to open the picker; the choice comes back through the CountrySelected
        /// binding.
        /// </summary>
        private void SelectedCountry()
        {
            MessagingCenter.Send(this, "BindCountryPicker");
        }


        //Algorithm to Check the Valid input for Registration
        public void EnableRegistration()
        {

            bool isValidEmail = false;
            bool isvalidCountry = false;

            if (CountryName != SmartAC.Resx.AppResources.Pleaseselectcountry && CountryName != null)
            {
                isvalidCountry = true;
            }

            if (EmailAddress != AppResources.EnterEmailAddress && EmailAddress != null)
            {
                isValidEmail = true;
            }

            if (isvalidCountry == true && isValidEmail == true && Password != AppResources.EnterPassword && UserName != AppResources.EnterUserName && UserDecision != AppResources.Idonotagree)
            {
                IsRegisterVisible = true;
                IsDisabled = false;
                common.Constants.Email = EmailAddress;
            }
            else
            {
                // Any prompt still in place, or the "do not agree" decision, keeps the register
                // action off.
                IsRegisterVisible = false;
                IsDisabled = true;
            }
        }

        //Open EULA Page to accept or decline
        private void GoToEULAPage()
        {
            // Removing the old handlers before subscribing keeps repeated visits to the EULA page
            // from registering a second callback for the same message.
            MessagingCenter.Send(this, "EULAPage");
            MessagingCenter.Unsubscribe<EULAPage, string>(this, "CancelStatus");
            MessagingCenter.Subscribe<EULAPage, string>(this, "CancelStatus", (sender, args) =>
            {
                // Both handlers store whatever text the page sends. Only a value different from
                // the "do not agree" resource lets EnableRegistration turn registration on.
                if (args != null && args.Trim().ToString() != string.Empty)
                {
                    UserDecision = args;
                    EnableRegistration();
                }
            });
            MessagingCenter.Unsubscribe<EULAPage, string>(this, "AgreeStatus");
            MessagingCenter.Subscribe<EULAPage, string>(this, "AgreeStatus", (sender, args) =>
            {
                try
                {
                    if (args != null && args.Trim().ToString() != string.Empty)
                    {
                        UserDecision = args;
                        EnableRegistration();
                    }
                }
                catch (Exception ex)
                {
                    // Errors in the agree handler are logged without an alert.
                    Utility.HandleExceptionWithoutAlert(ex);
                }
            });
        }
        #endregion
        #region INavigation Request
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            
        }

        /// <summary>
        /// The decision passed in is stored without calling EnableRegistration, so the button state
        /// changes only on the next input event.
        /// </summary>
        public void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters.ContainsKey("UserDecision"))
                UserDecision = parameters["UserDecision"].ToString();
        }
        #endregion
        #region Implementation for IDisposable
        /// <summary>
        /// Makes a second Dispose call a no-op.
        /// </summary>
        private bool disposedValue = false; // To detect redundant calls.

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// The disposing argument is not checked. The first call removes all five subscriptions:
        /// both EULA messages and the three popup values.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                MessagingCenter.Unsubscribe<EULAPage, string>(this, "CancelStatus");
                MessagingCenter.Unsubscribe<EULAPage, string>(this, "AgreeStatus");
                MessagingCenter.Unsubscribe<UserNamePopupPage, string>(this, "AddUsername");
                MessagingCenter.Unsubscribe<PasswordPopUpPage, string>(this, "AddPassword");
                MessagingCenter.Unsubscribe<EmailPopUpPage, string>(this, "AddEmail");
                disposedValue = true;
            }
        }

     
        #endregion
    }
}
