/*
 * Fills a sensor list from navigation parameters. OnNavigatedTo sets the title, then either stores
 * the request list and starts GetSensorInformation, or binds a ready-made demo collection
 * directly. GetSensorInformation asks EstiaServiceManager for readings and sets
 * EstiaSystemTempItems and IsEmpty. A null result goes to ShowRetryAlert, which either runs
 * GetSensorInformation again or navigates back. The stored request list is the state shared
 * between the first fetch and every retry.
 */
using System;
using Prism.Mvvm;
using Prism.Commands;
using Prism.Navigation;
using SmartAC.common;
using SmartAC.Models.EstiaModels;
using SmartAC.Services.MQTTServices;
using System.Collections.Generic;
using SmartAC.Helper;
using Prism.AppModel;
using Xamarin.Forms;
using static SmartAC.Models.ACServices.CurrentACStateModel;
using SmartAC.Services.RESTServices;
using System.Collections.ObjectModel;
using Acr.UserDialogs;
using System.Timers;
using SmartAC.Resx;
using SmartAC.Services.EstiaServices;
using SmartAC.ViewModels.Estia;
using SmartAC.Views;

namespace SmartAC.ViewModels
{
    /// <summary>
    /// Lists sensor readings for the requested units, or shows readings passed in directly for the
    /// demo entry.
    /// </summary>
    public class EstiaSensorInformationPageViewModel : BindableBase, INavigationAware
    {
        string _title = "";
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                RaisePropertyChanged();
            }
        }
        private ObservableCollection<EstiaSensorInfoDisplayModel> _estiaSystemTempItems;

        public ObservableCollection<EstiaSensorInfoDisplayModel> EstiaSystemTempItems
        {
            get { return _estiaSystemTempItems; }
            set
            {
                _estiaSystemTempItems = value;
                RaisePropertyChanged();
            }
        }
        private INavigationService _navigationService;

        private bool _isEmpty;

        /// <summary>
        /// Cleared on either answer before acting, so a retry that fails again can open a new
        /// dialog.
        /// </summary>
        bool isRetryAlertVisible = false;
        public bool IsEmpty
        {
            get { return this._isEmpty; }
            set
            {
                _isEmpty = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Set only in OnNavigatedTo and reused by each retry, so a retry sends the same requests
        /// as the first fetch.
        /// </summary>
        List<EstiaSensorInformationRequest> EstiaSensorInformationRequest;

        public EstiaSensorInformationPageViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;
        }
        /// <summary>
        /// This class subscribes to nothing, so leaving the page has nothing to release.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters != null)
            {
                if (parameters.ContainsKey("Title"))
                {
                    // The as cast turns a non-string value into null, which then clears the title.
                    string title = parameters["Title"] as string;
                    Title = title;
                }

                // A real list triggers a fetch. The demo list is shown as it is, with no fetch and
                // no change to IsEmpty.
                if (parameters.ContainsKey("EstiaList"))
                {
                    // A value of another type becomes null through the as cast, and that null is
                    // still stored and used for the fetch.
                    List<EstiaSensorInformationRequest> eacIDsLst = parameters["EstiaList"] as List<EstiaSensorInformationRequest>;
                    EstiaSensorInformationRequest = eacIDsLst;
                    GetSensorInformation();
                }
                else if(parameters.ContainsKey("EstiaListDemo"))
                {
                    // A wrong type here gives null, which replaces any list already shown.
                    ObservableCollection <EstiaSensorInfoDisplayModel> eacIDsLst = parameters["EstiaListDemo"] as ObservableCollection<EstiaSensorInfoDisplayModel>;
                    EstiaSystemTempItems = eacIDsLst;
                }
            }
        }


        /// <summary>
        /// A null result means the fetch failed and offers a retry. An empty list is a valid result
        /// and sets IsEmpty. The loading dialog is closed when the using block ends.
        /// </summary>
        private async void GetSensorInformation()
        {
            using (UserDialogs.Instance.Loading(AppResources.LoadingDots))
            {
                ObservableCollection<EstiaSensorInfoDisplayModel> estiaInfoList = await EstiaServiceManager.Instance.GetSensorInformation(EstiaSensorInformationRequest);
                if (estiaInfoList != null)
                {
                    if(estiaInfoList.Count > 0)
                    {
                        IsEmpty = false;
                    }
                    else
                    {
                        IsEmpty = true;
                    }
                    // Assigning a new collection raises the change, so the bound list redraws with
                    // the new items.
                    EstiaSystemTempItems = estiaInfoList;
                }
                else
                {
                    ShowRetryAlert();
                }
            }
        }

        /// <summary>
        /// Retry refetches and Cancel goes back. The flag keeps a second dialog from opening while
        /// one is showing.
        /// </summary>
        private void ShowRetryAlert()
        {
            if (!isRetryAlertVisible)
            {
                isRetryAlertVisible = true;
                // The dialog is queued on the main thread and this method returns at once, so the
                // caller's using block closes the loading dialog before the user answers.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    var result = await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig
                    {
                        Title = AppResources.Alert,
                        Message = AppResources.FailToFetchEstiaSensorInfo,
                        OkText = AppResources.RetryCaps,
                        CancelText = AppResources.CancelCaps
                    });
                    if (result)
                    {
                        isRetryAlertVisible = false;
                        // Not awaited; the method shows its own loading dialog and may come back
                        // here if it fails again.
                        GetSensorInformation();
                    }
                    else
                    {
                        isRetryAlertVisible = false;
                        // Cancel leaves the page rather than showing an empty list.
                        await _navigationService.GoBackAsync();
                    }
                });
            }
        }
    }
}
