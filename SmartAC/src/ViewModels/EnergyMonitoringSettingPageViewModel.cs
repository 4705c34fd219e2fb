/*
 * Drives an energy-settings list page with four entries: cost calculator, chart display type, data
 * export and data clearing. OnNavigatedTo stores the group energy parameters passed in, rebuilds
 * the list from values held in App.Current.Properties and subscribes to the clear-command status
 * message, while OnNavigatedFrom unsubscribes and hands _isClearEnergy on. A tap is dispatched by
 * entry type. Export first shows a popup with a text summary, and the export request runs only
 * when navigation arrives with an email string under the "EnergyExportPopupPage" key. Clearing
 * asks for confirmation and sends an MQTT command, and a Success status then records the clear
 * time and device ids in static fields of EnergyMonitoringPageViewModel.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using SmartAC.common;
using SmartAC.Helper;
using SmartAC.Models.ACServices;
using SmartAC.Models.EnergyModels;
using SmartAC.Models.MQTTServices;
using SmartAC.Resx;
using SmartAC.Services.EnergyServices;
using SmartAC.Services.MQTTServices;
using Xamarin.Forms;

namespace SmartAC.ViewModels
{
    public class EnergyMonitoringSettingPageViewModel : BindableBase, INavigationAware
    {
        private INavigationService _navigationServices;
        /// <summary>
        /// Set by OnNavigatedTo from "GroupACEnergyConsumptionParams" and kept across later
        /// navigations, because a null or missing value never overwrites it. Export, clear and the
        /// status handler all read its AcList, and every one of them skips entries whose
        /// IsGroupHeader is set.
        /// </summary>
        GroupACEnergyConsumptionParams groupACEnergyParams;

        private ObservableCollection<EnergySettingModel> _energySettingItems;
        public ObservableCollection<EnergySettingModel> EnergySettingItems
        {
            get => _energySettingItems;
            set
            {
                _energySettingItems = value;
                RaisePropertyChanged("EnergySettingItems");
            }
        }

        private EnergySettingModel _selectedEnergySettingItem;
        public EnergySettingModel SelectedEnergySettingItem
        {
            get => _selectedEnergySettingItem;
            set
            {
                _selectedEnergySettingItem = value;
                RaisePropertyChanged("SelectedEnergySettingItem");
            }
        }

        /// <summary>
        /// Becomes true once a clear command is about to be sent, whatever its outcome, and nothing
        /// here resets it; OnNavigatedFrom passes it out as "IsClearEnergy".
        /// </summary>
        private bool _isClearEnergy;

        public ICommand ItemTappedCommand { get; set; }

        public EnergyMonitoringSettingPageViewModel(INavigationService navigationService)
        {
            _navigationServices = navigationService;
            ItemTappedCommand = new DelegateCommand(OnItemTapped);
        }

        /// <summary>
        /// Branches on the Type of the tapped entry, so SelectedEnergySettingItem must already be
        /// set by the binding; a type matching none of the four branches does nothing. Export and
        /// clear are blocked in demo mode. Both show a "nothing to export" or "nothing to clear"
        /// alert, worded for ESTIA when IsEstia is set, if there are no parameters or no non-header
        /// units.
        /// </summary>
        private async void OnItemTapped()
        {
            if (SelectedEnergySettingItem.Type == EnergySettingEnum.ENERGY_COST_CALC_TYPE)
            {
                await _navigationServices.NavigateAsync("EnergyCostCalculatorPopup");
            }
            else if (SelectedEnergySettingItem.Type == EnergySettingEnum.ENERGY_EXPORT_TYPE)
            {
                if (Constants.IsDemoMode)
                {
                    BasePageModel.ShowAlert(AppResources.DemoAlertError);
                    return;
                }
                if(groupACEnergyParams != null)
                {
                    var acNameList = groupACEnergyParams.AcList?.Where(x => x.IsGroupHeader == false).Select(x => x.GroupOrAcName).ToList();

                    if (acNameList == null || acNameList.Count == 0)
                    {
                        await UserDialogs.Instance.AlertAsync(groupACEnergyParams.IsEstia ? AppResources.EnergyNoEstiaToExport : AppResources.EnergyNoAcToExport);
                        return;
                    }

                    //Parse UTC times and create text message
                    DateTime from;
                    // If parsing fails, from keeps default(DateTime), so the message shows
                    // 0001/01/01 00:00:00.
                    DateTime.TryParse(groupACEnergyParams.TimeParams.FromUtcTime, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out from);
                    // Labels the value's Kind as Utc without shifting its clock value.
                    from = DateTime.SpecifyKind(from, DateTimeKind.Utc);

                    DateTime to;
                    DateTime.TryParse(groupACEnergyParams.TimeParams.ToUtcTime, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out to);
                    to = DateTime.SpecifyKind(to, DateTimeKind.Utc);
                    // Replace removes every "Energy" substring from Type, so a Type of
                    // "MonthlyEnergy" prints as "Type: Monthly". Each unit then gets its own line,
                    // prefixed "ESTIA: " or "AC: ".
                    string textMessage = "Type: " + groupACEnergyParams.Type.Replace("Energy", "") + "\n" + "From: " + from.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture) + "\n" + "To: " + to.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture) + "\n" + string.Join("\n", acNameList.Select(x => groupACEnergyParams.IsEstia ? "ESTIA: " + x : "AC: " + x));

                    NavigationParameters nav = new NavigationParameters();
                    nav.Add("EnergyExportMessage", textMessage);
                    // Only shows the summary; the export itself starts in OnNavigatedTo when
                    // navigation arrives with an email under "EnergyExportPopupPage".
                    await _navigationServices.NavigateAsync("EnergyExportPopupPage", nav);
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(groupACEnergyParams?.IsEstia == true ? AppResources.EnergyNoEstiaToExport : AppResources.EnergyNoAcToExport);
                }
            }
            else if (SelectedEnergySettingItem.Type == EnergySettingEnum.ENERGY_CLEAR_DATA_TYPE)
            {
                if (Constants.IsDemoMode)
                {
                    BasePageModel.ShowAlert(AppResources.DemoAlertError);
                    return;
                }
                // A missing parameter object and a null AcList both fall to the else alert below,
                // while an AcList holding only group headers gets the empty-list alert.
                if (groupACEnergyParams?.AcList != null)
                {
                    var acNameList = groupACEnergyParams.AcList.Where(x => x.IsGroupHeader == false).Select(x => x.GroupOrAcName).ToList();

                    if (acNameList.Count == 0)
                    {
                        await UserDialogs.Instance.AlertAsync(groupACEnergyParams.IsEstia ? AppResources.EnergyNoEstiaToClear : AppResources.EnergyNoAcToClear);
                        return;
                    }

                    string clearText = groupACEnergyParams.IsEstia ? AppResources.EnergyEstiaClearConfirm : AppResources.EnergyClearConfirm;
                    // Example: for two non-header units named Living and Bedroom, the message is
                    // the confirm text followed by "AC: Living" and "AC: Bedroom" on separate
                    // lines.
                    string acListTextMessage = clearText + "\n" + string.Join("\n", acNameList.Select(x => groupACEnergyParams.IsEstia ? "ESTIA: " + x : "AC: " + x));

                    if (await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig
                    {
                        Title = AppResources.warrningText,
                        Message = acListTextMessage,
                        OkText = AppResources.ConfirmCaps,
                        CancelText = AppResources.CancelCaps
                    }))
                    {
                        // Runs only after the user picks the confirm button; the command's result
                        // reaches OnMQTTSendCommand through MessagingCenter rather than through
                        // this call.
                        EnergyClearCommand();
                    }
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(groupACEnergyParams?.IsEstia == true ? AppResources.EnergyNoEstiaToClear : AppResources.EnergyNoAcToClear);
                }
            }
            else if(SelectedEnergySettingItem.Type == EnergySettingEnum.ENERGY_DISPLAY_TYPE)
            {
                await _navigationServices.NavigateAsync("EnergyDisplayTypePage");
            }
        }

        /// <summary>
        /// Needs the network, then builds the request from the stored user name, a brand Guid,
        /// groupACEnergyParams and the email. The response maps to one of three alerts: success,
        /// the no-units message for an "ACListIsEmpty" status, or a generic failure for any other
        /// status. Exceptions are logged without an alert and shown as a three-second toast.
        /// </summary>
        private async Task EnergyExportCommand(string exportToEmail)
        {
            try
            {
                if (!Utility.IsNetworkAvilable())
                {
                    Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                    return;
                }
                
                // Disposing the loading indicator hides it when the block ends, including when the
                // service call throws.
                using (var _ = UserDialogs.Instance.Loading(AppResources.LoadingDots))
                {
                    var userName = Constants.userName;
                    // Defaults to Solvimex. Any brand name other than SOLVIMEX selects Carrier.
                    Guid appBrandId = Constants.Solvimex;
                    if (App.AppBrandName == Constants.AppBranding.SOLVIMEX.ToString())
                    {
                        appBrandId = Constants.Solvimex;
                    }
                    else
                    {
                        appBrandId = Constants.Carrier;
                    }
                    var energyExportResponse = await EnergyServiceManager.Instance.ExportACEnergyData(userName, appBrandId, groupACEnergyParams, exportToEmail);

                    if (energyExportResponse.IsSuccess)
                    {
                        await UserDialogs.Instance.AlertAsync(AppResources.EnergyExportSuccess);
                    }
                    else
                    {
                        if (!energyExportResponse.IsSuccess && energyExportResponse.StatusCode == "ACListIsEmpty")
                        {
                            await UserDialogs.Instance.AlertAsync(groupACEnergyParams.IsEstia ? AppResources.EnergyNoEstiaToExport : AppResources.EnergyNoAcToExport);
                        }
                        else
                        {
                            await UserDialogs.Instance.AlertAsync(AppResources.FailToGetEnergyData);
                        }
                    }
                }

            }
            catch (Exception exp)
            {
                Utility.HandleExceptionWithoutAlert(exp);
                UserDialogs.Instance.Toast(groupACEnergyParams.IsEstia ? AppResources.EnergyEstiaExportFailed : AppResources.EnergyExportFailed, TimeSpan.FromSeconds(3));
            }
        }

        /// <summary>
        /// Collects the DeviceUniqueId of every non-header unit and publishes a clear command for
        /// them over MQTT. Finishing the send here does not mean the clear succeeded; that status
        /// arrives later in OnMQTTSendCommand.
        /// </summary>
        private async Task EnergyClearCommand()
        {
            try
            {
                if (!Utility.IsNetworkAvilable())
                {
                    Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                    return;
                }

                var acDeviceUniqueIds = groupACEnergyParams.AcList.Where(x => x.IsGroupHeader == false).Select(x => x.DeviceUniqueId).ToList();
                
                using (var _ = UserDialogs.Instance.Loading(AppResources.LoadingDots))
                {
                    // Set before sending, so the flag is already true even if building or sending
                    // the command throws.
                    _isClearEnergy = true;
                    var clearEnergyCommandModel = MQTTServicesManager.Instance.GetClearEnergyCommnadData(acDeviceUniqueIds);
                    await MQTTServicesManager.Instance.SendClearEnergyCommand(clearEnergyCommandModel);
                }

            }
            catch (Exception exp)
            {
                Utility.HandleExceptionWithoutAlert(exp);
                UserDialogs.Instance.Toast(AppResources.EnergyClearFailed, TimeSpan.FromSeconds(3));
            }
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Pairs with the Subscribe at the end of OnNavigatedTo, so the status handler is
            // active only while this page is shown.
            MessagingCenter.Unsubscribe<MQTTServices, MQTTSendCommandStatusModel>(this, "MQTTSendClearEnergyCommandStatus");
            // Prism hands these parameters to the destination page's OnNavigatedTo, which can read
            // "IsClearEnergy".
            parameters.Add("IsClearEnergy", _isClearEnergy);
        }

        /// <summary>
        /// Runs on first arrival and on each return. The list is rebuilt every time so its
        /// subtitles pick up any change to the stored cost and display-type values.
        /// </summary>
        public void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters != null)
            {
                if (parameters.ContainsKey("GroupACEnergyConsumptionParams"))
                {
                    var groupEnergy = parameters["GroupACEnergyConsumptionParams"] as GroupACEnergyConsumptionParams;

                    if(groupEnergy != null)
                    {
                        groupACEnergyParams = groupEnergy;
                    }
                }
                if (parameters.ContainsKey("EnergyExportPopupPage"))
                {
                    var exportToEmail = parameters["EnergyExportPopupPage"] as string;
                    if (!string.IsNullOrEmpty(exportToEmail))
                    {
                        // Started without awaiting, so the list rebuild and subscription below go
                        // ahead while the export runs.
                        EnergyExportCommand(exportToEmail);
                    }
                }
            }

            //Update Energy Setting List
            EnergySettingItems = CreateEnergySettingModel();

            //Listen clear energy command result
            MessagingCenter.Subscribe<MQTTServices, MQTTSendCommandStatusModel>(this, "MQTTSendClearEnergyCommandStatus", OnMQTTSendCommand);
        }

        /// <summary>
        /// Acts only on a Success status and records the time as local DateTime.Now. The id list is
        /// taken again from the current parameters, so it matches the ids EnergyClearCommand sent
        /// only while groupACEnergyParams is unchanged.
        /// </summary>
        void OnMQTTSendCommand(MQTTServices arg1, MQTTSendCommandStatusModel commandStatus)
        {
            if (commandStatus.sendCommandStatus.Equals(MqttSendCommandStatus.Success))
            {
                //Save to cache clear energy date time
                EnergyMonitoringPageViewModel.clearEnergyDateTime = DateTime.Now;
                
                if (groupACEnergyParams != null)
                {
                    EnergyMonitoringPageViewModel.cacheClearACDeviceUniqueIdList = groupACEnergyParams.AcList.Where(x => x.IsGroupHeader == false).Select(x => x.DeviceUniqueId).ToList();
                }
            }
        }

        /// <summary>
        /// Reads the cost factor and currency unit stored in App properties. A missing factor shows
        /// "-" and a missing unit falls back to EUR, so factor "0.25" with unit "USD" yields "0.25
        /// USD/kWh" and nothing stored yields "- EUR/kWh".
        /// </summary>
        private string CreateCostFactorAndUnitString()
        {
            App.Current.Properties.TryGetValue("EnergyCostFactor", out object costFactorObj);
            string costFacotor = (string)costFactorObj;
            if (string.IsNullOrEmpty(costFacotor))
            {
                costFacotor = "-";
            }
            
            App.Current.Properties.TryGetValue("EnergyCostUnit", out object costUnitObj);
            string costUnit = (string)costUnitObj;
            if (!string.IsNullOrEmpty(costUnit))
            {
                costUnit = " " + costUnit + "/kWh";
            }
            else
            {
                costUnit = " EUR/kWh";
            }

            return costFacotor + costUnit;
        }

        /// <summary>
        /// Returns the stored display type; on first use it writes STACK into App properties so
        /// later reads find it there.
        /// </summary>
        private string CreateEnergyDisplayTypeString()
        {
            App.Current.Properties.TryGetValue("EnergyDisplayType", out object displayTypeObj);
            if (displayTypeObj != null)
            {
                return (string)displayTypeObj;
            }
            else
            {
                App.Current.Properties.Add("EnergyDisplayType", EnergyDisplayTypeEnum.STACK.ToString());
                return EnergyDisplayTypeEnum.STACK.ToString();
            }
        }

        /// <summary>
        /// The order here sets the on-screen order, and only the cost and display entries carry a
        /// subtitle.
        /// </summary>
        private ObservableCollection<EnergySettingModel> CreateEnergySettingModel()
        {
            return new ObservableCollection<EnergySettingModel>()
            {
                new EnergySettingModel{ Icon = "calc_24", Title = AppResources.EnergyCostCalculatorMenu, Type = EnergySettingEnum.ENERGY_COST_CALC_TYPE, SubTitle = CreateCostFactorAndUnitString() },
                new EnergySettingModel{ Icon = "graph_24", Title = AppResources.EnergyDisplayMenu, Type = EnergySettingEnum.ENERGY_DISPLAY_TYPE, SubTitle = CreateEnergyDisplayTypeString() },
                new EnergySettingModel{ Icon = "ex_date_24", Title = AppResources.EnergyExportMenu, Type = EnergySettingEnum.ENERGY_EXPORT_TYPE },
                new EnergySettingModel{ Icon = "graph_clear_24", Title = AppResources.EnergyClearMenu, Type = EnergySettingEnum.ENERGY_CLEAR_DATA_TYPE }
            };
        }
    }
}
