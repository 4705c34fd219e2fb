/*
 * Loads the consumer's time zones from SettingsServices as soon as the view model is constructed
 * and preselects the entry flagged IsSelected. Choosing a zone checks the network, asks for
 * confirmation and saves the zone id for Constants.consumerMasterId. It then replaces four time
 * zone entries in Application.Current.Properties, stores them through
 * Preferences.StoreUserSettingDetails and goes back with the display name as "ZoneName". Both
 * async paths show a progress bar while working. On an exception they hide it and show the
 * message, and the first token-expired message also sends the app to the login page.
 */
using Acr.UserDialogs;
using Prism.Common;
using Prism.Mvvm;
using Prism.Navigation;
using SmartAC.common;
using SmartAC.Helper;
using static SmartAC.Models.TimeZoneServices;
using SmartAC.Models.Userservices;
using SmartAC.Resx;
using SmartAC.Services.UserServices;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace SmartAC.ViewModels
{
    public class TimeZonePageViewModel : BindableBase
    {
        #region Private Services
        private INavigationService _navigationService;
        #endregion

        #region Commands
        public ICommand GoToTimezonePage { get; set; }
        #endregion

        #region Public PRoperty

        private ObservableCollection<TimeZoneModel> _timeZoneList = new ObservableCollection<TimeZoneModel>();

        public ObservableCollection<TimeZoneModel> TimeZoneList
        {
            get { return _timeZoneList; }
            set { _timeZoneList = value;
                RaisePropertyChanged("TimeZoneList");
            }
        }

        private TimeZoneModel _selectedTimeZone;

        public TimeZoneModel SelectedTimeZone
        {
            get { return _selectedTimeZone; }
            set
            {
                _selectedTimeZone = value;
                RaisePropertyChanged("SelectedTimeZone");
            }
        }

        #endregion

        #region Constructor
        public TimeZonePageViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;
            // GetTimeZone is async void, so the constructor does not wait and the list fills in
            // later.
            GetTimeZone();
            // The Xamarin.Forms command receives the tapped TimeZoneModel. When offline, an alert
            // is shown and no confirmation is asked.
            GoToTimezonePage = new Command<TimeZoneModel>((param) =>
            {
                if (!Utility.IsNetworkAvilable())
                {
                    Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                }
                else
                {
                    OpenTimeZonePage(param);
                }
            });
        }
        #endregion

        #region Propert Methods
        private async void OpenTimeZonePage(TimeZoneModel param)
        {
            try
            {
                // The message is AlertMessagePart1, a space, the zone's display name, then
                // AlertMessage.
                var confirmResult = await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig
                {
                    Title = AppResources.ChangeTimezone,
                    Message = AppResources.AlertMessagePart1
                                            + " " + param.DisplayName +
                                           AppResources.AlertMessage, OkText = AppResources.Ok,
                                           CancelText = AppResources.Cancel
                });

                if (confirmResult)
                {
                    BasePageModel.ShowProgressbar(AppResources.TimeZoneSavingMessage);
                    UserSettingsModel.SaveConsumerSettingsRequest userSettingsModel = new UserSettingsModel.SaveConsumerSettingsRequest
                    {
                        ConsumerMasterId = Constants.consumerMasterId,
                        TimeZoneId = param.Id
                    };
                    var settingsServices = new SettingsServices();
                    var response = await settingsServices.SaveUserSettings(userSettingsModel);

                    // On a failed save nothing is stored and the page stays open. The hide call
                    // after this block closes the progress bar.
                    if (response.IsSuccess)
                    {
                        // Each key is removed before Add because Add throws on an existing key.
                        // Removing a key that is missing does nothing.
                        Application.Current.Properties.Remove("TimeZoneName");
                        Application.Current.Properties.Remove("TimeZoneID");
                        Application.Current.Properties.Remove("TimeZoneoffSet");
                        Application.Current.Properties.Remove("TimeZoneDisplayName");

                        Application.Current.Properties.Add("TimeZoneName", param.Name);
                        Application.Current.Properties.Add("TimeZoneDisplayName", param.DisplayName);
                        Application.Current.Properties.Add("TimeZoneID", param.Id);
                        Application.Current.Properties.Add("TimeZoneoffSet", param.Offset);
                        Preferences.StoreUserSettingDetails();
                        var navigationParameters = new NavigationParameters();
                        navigationParameters.Add("ZoneName", param.DisplayName);
                        await _navigationService.GoBackAsync(navigationParameters);
                        BasePageModel.HideProgressbar();
                    }
                }

                // This hide runs on every path that does not throw, including a cancelled dialog
                // and a failed save.
                Device.BeginInvokeOnMainThread(() => BasePageModel.HideProgressbar());
            }
            catch (Exception ex)
            {
                Device.BeginInvokeOnMainThread(() => BasePageModel.HideProgressbar());

                if (!string.IsNullOrEmpty(ex.Message))
                {
                    // Only the first token-expired error shows an alert, sets App.IsTokenExpired
                    // and reinitializes the login page. Later ones are silent while the flag stays
                    // set, and any other message is shown as an alert.
                    if (ex.Message.Contains(Resx.AppResources.TokenExpired) && !App.IsTokenExpired)
                    {
                        BasePageModel.ShowAlert(ex.Message);
                        App.IsTokenExpired = true;
                        ((App)App.Current).InitializeLoginPage();
                    }
                    else if (!ex.Message.Contains(Resx.AppResources.TokenExpired))
                    {
                        BasePageModel.ShowAlert(ex.Message);
                    }
                }
            }
        }

        public async void GetTimeZone()
        {
            try
            {
                BasePageModel.ShowProgressbar(AppResources.LoadingTimeZoneList);
                var settingsServices = new SettingsServices();
                settingsServices.Initialize();
                // If "ConsumerMasterID" is missing, the value is null and Convert.ToString turns
                // it into an empty string.
                Application.Current.Properties.TryGetValue("ConsumerMasterID", out object consumerMasterID);
                UserSettingsModel.GetConsumerSettingResponse timeZoneResponse = await settingsServices.GetConsumerSetting(Convert.ToString(consumerMasterID));
                if (timeZoneResponse.IsSuccess)
                {
                    if (timeZoneResponse.ResObj != null)
                    {
                        if (timeZoneResponse.ResObj.TimeZoneDetails != null)
                        {
                            // Items are appended to the existing collection rather than replacing
                            // it, and each Add notifies the bound view.
                            foreach (var item in timeZoneResponse.ResObj.TimeZoneDetails)
                            {
                                TimeZoneList.Add(item);
                            }
                            // Convert.ToBoolean accepts a bool or a "true"/"false" string and
                            // treats null as false. If no entry is selected, SelectedTimeZone
                            // becomes null.
                            SelectedTimeZone = TimeZoneList.Where(x => Convert.ToBoolean(x.IsSelected)).FirstOrDefault();
                        }
                    }
                }
                else
                {
                    BasePageModel.HideProgressbar();
                    // The service's message is shown in a confirm dialog. Only OK navigates to
                    // DateandTimePage; cancelling stays on this page.
                    var confirmResult = await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig { Message = timeZoneResponse.Message, OkText = Resx.AppResources.Ok });

                    if (confirmResult)
                    {
                        await _navigationService.NavigateAsync("DateandTimePage");
                    }
                }
                Device.BeginInvokeOnMainThread(() => BasePageModel.HideProgressbar());
            }
            catch (Exception ex)
            {
                Device.BeginInvokeOnMainThread(() => BasePageModel.HideProgressbar());
                if (!string.IsNullOrEmpty(ex.Message))
                {
                    if (ex.Message.Contains(Resx.AppResources.TokenExpired) && !App.IsTokenExpired)
                    {
                        BasePageModel.ShowAlert(ex.Message);
                        App.IsTokenExpired = true;
                        ((App)App.Current).InitializeLoginPage();
                    }
                    else if (!ex.Message.Contains(Resx.AppResources.TokenExpired))
                    {
                        BasePageModel.ShowAlert(ex.Message);
                    }
                }
            }
        }
        #endregion

    }
}
