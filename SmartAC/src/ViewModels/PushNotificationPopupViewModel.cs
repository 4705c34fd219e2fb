/*
 * Fills a push-notification dialog from navigation parameters and handles its buttons. Initialize
 * reads the first item of a list under either "PushMaintenance" or "PushInformation". It sets the
 * subject, body, optional link and button label, and records the notification type. The main
 * button then ends the process for maintenance notices or goes back for information notices. The
 * checkbox stores the shown notification's id in the application properties.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using SmartAC.Helper;
using SmartAC.Models.PushServices;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Essentials;
using System;
using System.Windows.Input;

namespace SmartAC.ViewModels
{
    public class PushNotificationPopupViewModel : BindableBase, IInitialize
    {
        /// <summary>
        /// Id of the notification being shown, written to application properties when the checkbox
        /// is ticked.
        /// </summary>
        private string _pushId;
        /// <summary>
        /// Set only by Initialize, to "maintenance" or "information". The main button branches on
        /// it.
        /// </summary>
        private string _pushType;
        private string _linkUrl;

        private INavigationService _navigationService { get; }
        private string _buttonText = "OK";

        private bool _isDialogReady;
        private bool _isCheckboxChecked;
        private string _subject;
        private string _body;
        private bool _checkboxVisibility;
        private bool _urlVisibility;

        public PushNotificationPopupViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;
            NavigateBtnCommand = new DelegateCommand(OnNavigateBtnCommandExecuted);
        }

        public string LinkURL
        {
            get { return _linkUrl; }
            set { SetProperty(ref _linkUrl, value); }
        }

        /// <summary>
        /// Returns false for any string the Uri constructor rejects, such as a relative or
        /// malformed address, instead of throwing.
        /// </summary>
        private bool IsValidUri(string uri)
        {
            try
            {
                Uri newUri = new Uri(uri);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool IsDialogReady
        {
            get { return _isDialogReady; }
            set { SetProperty(ref _isDialogReady, value); }
        }

        public string ButtonText
        {
            get { return _buttonText; }
            set { SetProperty(ref _buttonText, value); }
        }

        public bool IsCheckboxChecked
        {
            get
            {
                return _isCheckboxChecked;
            }
            set
            {
                // Any earlier value is removed first, so the Add below cannot hit a duplicate key.
                // Unticking leaves the key absent.
                if (Application.Current.Properties.ContainsKey("PushNotificationCheckbox"))
                {
                    Application.Current.Properties.Remove("PushNotificationCheckbox");
                }
                if (value)
                {
                    // Stores the id of the notification currently shown, so only the latest ticked
                    // notification is remembered.
                    Application.Current.Properties.Add("PushNotificationCheckbox", _pushId);
                }
                SetProperty(ref _isCheckboxChecked, value);
            }
        }

        /// <summary>
        /// Expression-bodied, so each read of the property creates a new Command instance.
        /// </summary>
        public ICommand TapUrlCommand => new Command<string>(async (url) =>
        {
            try
            {
                if (!string.IsNullOrEmpty(url))
                {
                    if (!url.Trim().StartsWith("http", StringComparison.OrdinalIgnoreCase))
                    {
                        url = $"http://{url}";
                    }
                    // The system browser opens only when the result parses as a URI. Any exception
                    // from opening it is caught and dropped.
                    if (IsValidUri(url))
                    {
                        await Browser.OpenAsync(new Uri(url), BrowserLaunchMode.SystemPreferred);
                    }
                }
            }
            catch (Exception ex)
            {
                
            }
        });
        public string Subject
        {
            get { return _subject; }
            set { SetProperty(ref _subject, value); }
        }

        public string Body
        {
            get { return _body; }
            set { SetProperty(ref _body, value); }
        }

        public bool CheckboxVisibility
        {
            get { return _checkboxVisibility; }
            set { SetProperty(ref _checkboxVisibility, value); }
        }

        public bool UrlVisibility
        {
            get { return _urlVisibility; }
            set { SetProperty(ref _urlVisibility, value); }
        }

        public DelegateCommand NavigateBtnCommand { get; }

        private async void OnNavigateBtnCommandExecuted()
        {
            // Maintenance notices end the app through the platform. Every other type returns to
            // the previous page.
            if (_pushType.Equals("maintenance"))
            {
                DependencyService.Get<IHandleBackButton>().CloseApp();
            }
            else // information or false or anything else stays here
            {
                await _navigationService?.GoBackAsync();
            }
        }

        public void Initialize(INavigationParameters parameters)
        {
            if (parameters.ContainsKey("PushMaintenance"))
            {
                // Only the first item of the list is shown. An empty list leaves the fields unset
                // and IsDialogReady false.
                List<PushItemModel> pushParameters = (List<PushItemModel>)parameters["PushMaintenance"];
                if (pushParameters.Count > 0)
                {
                    _pushId = pushParameters[0]._id;
                    _pushType = "maintenance";
                    Subject = pushParameters[0].subject;
                    Body = pushParameters[0].body;
                    LinkURL = pushParameters[0].url;
                    UrlVisibility = !string.IsNullOrEmpty(LinkURL);
                    // Maintenance notices hide the checkbox and information notices show it, so
                    // only information notices can be stored under PushNotificationCheckbox.
                    CheckboxVisibility = false;
                    IsDialogReady = true;
                    ButtonText = "Exit App";
                }
            }
            else if (parameters.ContainsKey("PushInformation"))
            {
                List<PushItemModel> pushParameters1 = (List<PushItemModel>)parameters["PushInformation"];
                if (pushParameters1.Count > 0)
                {
                    _pushId = pushParameters1[0]._id;
                    _pushType = "information";
                    Subject = pushParameters1[0].subject;
                    Body = pushParameters1[0].body;
                    LinkURL = pushParameters1[0].url;
                    UrlVisibility = !string.IsNullOrEmpty(LinkURL);
                    CheckboxVisibility = true;
                    IsDialogReady = true;
                    ButtonText = "Continue";
                }
            }
            else
            {
                // With neither key present, the popup closes itself straight away.
                _navigationService?.GoBackAsync();
            }
        }
    }
}
