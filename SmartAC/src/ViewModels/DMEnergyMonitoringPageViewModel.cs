/*
 * Loads and charts energy use for the AC group selected on the energy monitoring page, skipping
 * the request when nothing relevant has changed since the last load. It builds time and request
 * parameters through EnergyServiceManager and compares them with the cached request by device IDs,
 * energy type and time window. It then fetches data through EnergyDataFactory, caches the result
 * and draws the chart. Cache fields and IsBusy are shared with the base
 * EnergyMonitoringPageViewModel, and a failed load can call the method again with a forced update.
 */
using SmartAC.DemoMode;
using SmartAC.Helper;
using SmartAC.Models.ACServices;
using SmartAC.Models.EnergyModels;
using SmartAC.Resx;
using SmartAC.Services.EnergyServices;
using Acr.UserDialogs;
using Nito.Mvvm;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using Syncfusion.SfCalendar.XForms;
using SYNCFUSIONCHART = Syncfusion.SfChart.XForms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SmartAC.common;

namespace SmartAC.ViewModels
{
    public class DMEnergyMonitoringPageViewModel : EnergyMonitoringPageViewModel
    {
        public DMEnergyMonitoringPageViewModel(INavigationService navigationService) : base(navigationService)
        {
        }

        protected override async Task GetAndDisplayEnergyData(bool isForceUpdate = false)
        {
            try
            {
                // Without a selected group there is nothing to request, and IsBusy is left as it
                // was.
                if (SelectedACItemListView == null)
                {
                    return;
                }
                
                IsBusy = true;

                // The energy type is "Energy" joined with the selected tab's text.
                string energyType = "Energy" + SelectedTab;
                
                List<HomeAcBindableGroup> acList = EnergyServiceManager.Instance.GetACsFromSelectedGroup(SelectedACItemListView, AcEnergyGroupList);
                // The shared time zone name is overwritten before the time parameters are created.
                Constants.timeZoneName = "SE Asia Standard Time";

                ACEnergyTimeParams acEnergyTimeEnergyParams = await EnergyServiceManager.Instance.CreateACEnergyTimeParams(SelectedTab, SelectedDate, SelectedWeekRange);
                GroupACEnergyConsumptionParams reqParams = EnergyServiceManager.Instance.CreateGroupACEnergyConsumptionParams(SelectedACItemListView.GroupName, 
                    energyType, acList, acEnergyTimeEnergyParams);

                // Parameter to get Estia
                reqParams.IsEstia = SelectedACTypeTab == ACTypeTabEnum.ESTIA;

                if (acList.Count > 0)
                {
                    if (cacheGroupACEnergyConsumptionParams != null && !isForceUpdate)
                    {
                        // Header rows are left out, and the IDs are compared with Except in both
                        // directions, so order and duplicates do not matter. A cached {A, B}
                        // against a new {B, A} leaves both differences empty, and the check moves
                        // on to the type and time window.
                        var cachedIds = cacheGroupACEnergyConsumptionParams
                            .AcList.Where(x => !x.IsGroupHeader).Select(x => x.DeviceUniqueId);
                        var newIds = reqParams
                            .AcList.Where(x => !x.IsGroupHeader).Select(x => x.DeviceUniqueId);
                        var cachedIdsOnly = cachedIds.Except(newIds).ToList();
                        var newIdsOnly = newIds.Except(cachedIds).ToList();

                        if (!cachedIdsOnly.Any() && !newIdsOnly.Any())
                        {
                            if (cacheGroupACEnergyConsumptionParams?.Type == reqParams?.Type)
                            {
                                if (cacheGroupACEnergyConsumptionParams?.TimeParams?.FromUtcTime == reqParams?.TimeParams?.FromUtcTime)
                                {
                                    if (cacheGroupACEnergyConsumptionParams?.TimeParams?.ToUtcTime == reqParams?.TimeParams?.ToUtcTime)
                                    {
                                        // The same devices, type, start and end with no forced
                                        // update means the chart on screen is current, so no
                                        // request is made.
                                        IsBusy = false;
                                        return;
                                    }
                                }
                            }
                        }
                    }

                    ClearChartDisplay();
                    // The request is cached before the fetch, so after a failure a later call with
                    // the same parameters is skipped unless isForceUpdate is set, as the retry
                    // does.
                    cacheGroupACEnergyConsumptionParams = reqParams;

                    GroupACEnergyConsumption groupACEnergyConsumptionResult;
                    if (clearEnergyDateTime != null)
                    {
                        // A clear done less than 60 seconds ago passes the cleared device list
                        // with the request. For example, 45 seconds since the clear sends the
                        // list, and 90 seconds sends null.
                        TimeSpan diff = DateTime.Now.Subtract(clearEnergyDateTime.Value);
                        if (diff.TotalSeconds < 60)
                        {
                            groupACEnergyConsumptionResult = await EnergyDataFactory.Instance.GetGroupACEnergyConsumption(reqParams, cacheClearACDeviceUniqueIdList);
                        }
                        else
                        {
                            groupACEnergyConsumptionResult = await EnergyDataFactory.Instance.GetGroupACEnergyConsumption(reqParams, null);
                        }
                    }
                    else
                    {
                        groupACEnergyConsumptionResult = await EnergyDataFactory.Instance.GetGroupACEnergyConsumption(reqParams, null);
                    }

                    // The cached result is cleared first, so a failed call leaves no previous data
                    // behind.
                    cacheGroupEnergyConsumption = null;
                    if (groupACEnergyConsumptionResult.IsSuccess)
                    {
                        //Cache the response
                        cacheGroupEnergyConsumption = groupACEnergyConsumptionResult.GroupEnergyConsumption;
                        UpdateACEnergyChartUI(groupACEnergyConsumptionResult.GroupEnergyConsumption);
                    }
                    else
                    {
                        // A cancelled request ends with no dialog. Any other failure offers Retry,
                        // which calls the method again with isForceUpdate true so the cache check
                        // is bypassed.
                        if (!groupACEnergyConsumptionResult.IsSuccess && groupACEnergyConsumptionResult.StatusCode != "OperationCanceledException")
                        {
                            IsBusy = false;
                            var result = await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig()
                            {
                                Title = AppResources.Alert,
                                Message = AppResources.FailToGetEnergyData,
                                OkText = AppResources.RetryCaps,
                                CancelText = AppResources.CancelCaps
                            });
                            if (result)
                            {
                                await GetAndDisplayEnergyData(true);
                            }
                        }
                    }
                }
                else
                {
                    // Runs when the selected group yields no supported ACs. The request is still
                    // cached, so the same selection does not show the alert again unless the
                    // update is forced.
                    await UserDialogs.Instance.AlertAsync(AppResources.EnergyAcModelNotSupport);
                    cacheGroupACEnergyConsumptionParams = reqParams;
                    cacheGroupEnergyConsumption = null;

                    ClearChartDisplay();
                }
            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
            }
            finally
            {
                // Always clears the busy state, including after early returns inside the try block
                // and after errors.
                IsBusy = false;
            }
        }
    }
}
