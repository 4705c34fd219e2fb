/*
 * Shows and edits the operating settings of one heat-pump item for a schedule entry, and hands the
 * result back as a program setting. OnNavigatedTo takes the selected item and the incoming
 * program. Mode button clicks change the item's state, copy zone 1 onto zone 2 and rebuild the
 * zones, temperature list, mode buttons and background. OnNavigatedFrom writes the item's
 * hex-string state into the program and returns both the item and the program to the caller.
 */
using Prism.Commands;
using Prism.Navigation;
using SmartAC.common;
using SmartAC.Helper;
using SmartAC.Models.EstiaModels;
using SmartAC.Models.SchedulerModels;
using SmartAC.Services.EstiaServices;
using SmartAC.ViewModels.Estia;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

namespace SmartAC.ViewModels
{
    public class ScheduleEstiaOperationSettingsPageViewModel : EstiaOperationSettingsPageViewModel, INavigationAware
    {
        /// <summary>
        /// Comes from the "SelectedProgram" parameter. The conversion only overwrites the fields
        /// whose conditions hold, so all other fields keep their incoming values.
        /// </summary>
        private ParsedEstiaProgramSetting ProgramSetting;

        private bool _isModeActionButtonVisible = true;
        /// <summary>
        /// Bound to the mode action button. UpdateOperationSettingUI hides it whenever zone 2 is
        /// the active zone, because zone 2 only follows zone 1 here.
        /// </summary>
        public bool IsModeActionButtonVisible
        {
            get { return _isModeActionButtonVisible; }
            set { _isModeActionButtonVisible = value; RaisePropertyChanged("IsModeActionButtonVisible"); }
        }

        public ScheduleEstiaOperationSettingsPageViewModel(INavigationService navigationService) : base(navigationService)
        {
            OnModeButtonClicked = new DelegateCommand<object>(OnModeButtonClickedAction);
        }


        private void OnModeButtonClickedAction(object obj)
        {
            // Any command parameter that is not an EstiaModeButton is ignored.
            if (obj is EstiaModeButton mode)
            {
                EstiaServiceManager.Instance.UpdateEstiaActiveZoneMode(EstiaOperationItem, mode,false);

                // A schedule stores a single combined zone 1/2 mode and on/off, so zone 2 copies
                // zone 1's mode and on/off. It also takes zone 1's set temperature, passed through
                // the min/max bounding.
                if(EstiaOperationItem.ZoneType ==Constants.ESTIA_ZONE.ZONE_1 && EstiaOperationItem.IsZone2Valid)
                {                  
                    EstiaOperationItem.EstiaState.Zone2_Mode= EstiaOperationItem.EstiaState.Zone1_Mode;
                    EstiaOperationItem.EstiaState.Zone2_OnOff= EstiaOperationItem.EstiaState.Zone1_OnOff;

                    EstiaOperationItem.ValidateMinMaxAndBoundSetZoneSetTemp (Constants.ESTIA_ZONE.ZONE_2, EstiaOperationItem.EstiaState.Zone1_SetTemp);
                }
                // The hex string is rebuilt only after the zone 2 copy, so it includes both zones
                // before the display is refreshed.
                EstiaOperationItem.UpdateACStateHexString();      
                     
                UpdateOperationSettingUI();
            }
        }

        private void ConvertEstiaOperationItemToProgramSetting()
        {
            ProgramSetting.MeritFeature = "ff";

            // State values are hex strings, so "0A" parses to 10 before the cast to the enum. If
            // parsing fails, the program's existing value stays.
            if ( EstiaOperationItem.IsDHWValid &&
                int.TryParse(EstiaOperationItem.EstiaState.DHW_OnOff, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int dhw_OnOff))
            {
                ProgramSetting.DHWOnOff = (Constants.ESTIA_ZONE_STATUS)dhw_OnOff;
            }


            // The combined field reads only zone 1's strings. This is safe because mode clicks
            // keep zone 2 equal to zone 1.
            if ((EstiaOperationItem.IsZone1Valid|| EstiaOperationItem.IsZone2Valid) && 
                int.TryParse(EstiaOperationItem.EstiaState.Zone1_OnOff, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int zone_OnOff))
            {
                ProgramSetting.Zone1_2_OnOff = (Constants.ESTIA_ZONE_STATUS)zone_OnOff;
            }


            if ((EstiaOperationItem.IsZone1Valid || EstiaOperationItem.IsZone2Valid) &&
                int.TryParse(EstiaOperationItem.EstiaState.Zone1_Mode, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int zone_mode))
            {
                ProgramSetting.Zone1_2_Mode = (Constants.ESTIA_ZONE_MODE)zone_mode;
            }

            if (EstiaOperationItem.IsDHWValid)
            {
                ProgramSetting.DHWSetTemp = EstiaOperationItem.EstiaState.DHW_SetTemp;
            }
            // In room-temperature control, the one zone 1 set temperature goes to the cool or heat
            // room field according to the mode. The mode may carry the HOTWATER flag. Any other
            // mode writes neither field.
            if (EstiaOperationItem.IsRoomTemp())
            {
                if (EstiaOperationItem.IsZone1Valid || EstiaOperationItem.IsZone2Valid)
                {
                    if(ProgramSetting.Zone1_2_Mode == Constants.ESTIA_ZONE_MODE.COOLING
                        || ProgramSetting.Zone1_2_Mode == (Constants.ESTIA_ZONE_MODE.COOLING| Constants.ESTIA_ZONE_MODE.HOTWATER))
                    {
                        ProgramSetting.Zone1_2_CoolRoomTemp = EstiaOperationItem.EstiaState.Zone1_SetTemp;
                    }
                    else if(ProgramSetting.Zone1_2_Mode == Constants.ESTIA_ZONE_MODE.HEATING
                        || ProgramSetting.Zone1_2_Mode == (Constants.ESTIA_ZONE_MODE.HEATING | Constants.ESTIA_ZONE_MODE.HOTWATER))
                    {
                        ProgramSetting.Zone1_2_HeatRoomTemp = EstiaOperationItem.EstiaState.Zone1_SetTemp;
                    }
                }
            }
            else
            {
                // In water-temperature control, cooling writes one shared value, while heating
                // keeps separate temperatures for zone 1 and zone 2. The mode tested is
                // ProgramSetting's, which may be the incoming value if the parse above failed.
                if (ProgramSetting.Zone1_2_Mode == Constants.ESTIA_ZONE_MODE.COOLING
                        || ProgramSetting.Zone1_2_Mode == (Constants.ESTIA_ZONE_MODE.COOLING | Constants.ESTIA_ZONE_MODE.HOTWATER))
                {
                    if (EstiaOperationItem.IsZone1Valid || EstiaOperationItem.IsZone2Valid)
                    {
                        ProgramSetting.Zone1_2_CoolWaterTemp = EstiaOperationItem.EstiaState.Zone1_SetTemp;
                    }
                }
                else if (ProgramSetting.Zone1_2_Mode == Constants.ESTIA_ZONE_MODE.HEATING
                    || ProgramSetting.Zone1_2_Mode == (Constants.ESTIA_ZONE_MODE.HEATING | Constants.ESTIA_ZONE_MODE.HOTWATER))
                {
                    if (EstiaOperationItem.IsZone1Valid)
                    {
                        ProgramSetting.Zone1HeatWaterTemp = EstiaOperationItem.EstiaState.Zone1_SetTemp;
                    }
                    if (EstiaOperationItem.IsZone2Valid)
                    {
                        ProgramSetting.Zone2HeatWaterTemp = EstiaOperationItem.EstiaState.Zone2_SetTemp;
                    }
                }
            }
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            // The conversion must run before the parameters are added, so the returned program
            // holds the latest edits.
            ConvertEstiaOperationItemToProgramSetting();
            parameters.Add("ScheduleEstiaOperationSettings", EstiaOperationItem);
            parameters.Add("ScheduleProgramFromOperationSettings", ProgramSetting);
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {

            if (parameters.ContainsKey("SelectedEstiaItemListView"))
            {
                if (parameters["SelectedEstiaItemListView"] is EstiaListItemModel selectedEstia)
                {
                    Title = selectedEstia.GroupOrEstiaName;
                    EstiaOperationItem = selectedEstia;
                    // Rebuilds the display at once for the newly selected item.
                    UpdateOperationSettingUI();
                }
            }

            if (parameters.ContainsKey("SelectedProgram"))
            {
                // If the value is some other type, "as" sets ProgramSetting to null.
                ProgramSetting = parameters["SelectedProgram"] as ParsedEstiaProgramSetting;
            }
        }
        public override void UpdateOperationSettingUI()
        {
            try
            {                         
                // The zones are rebuilt from the current state on every refresh, and their icons
                // are cleared for this screen.
                ObservableCollection<EstiaZoneModel> zones = EstiaServiceManager.Instance.CreateEstiaZones(EstiaOperationItem, false);

                foreach (EstiaZoneModel zone in zones)
                {
                    zone.Icon = string.Empty;
                }
                EstiaZones = zones;

                // First throws if no zone is active. The catch below then ends the refresh,
                // leaving the later steps undone.
                var activeZone = (EstiaZones.Where(z => z.IsActive)).First();
                if(activeZone.Zone== Constants.ESTIA_ZONE.ZONE_2)
                {
                    IsModeActionButtonVisible = false;
                }
                else
                {
                    IsModeActionButtonVisible = true;
                }

                // Built for local edits only (no command is sent), with automatic switching disabled.
                EstiaTempListVM = new EstiaTempListViewModel(EstiaZones, EstiaOperationItem, this, isSendCommand: false)
                {
                    SwitchAutoStatus = EstiaSwitchAutoStatusEnum.DISABLE
                };

                // The mode buttons must be set first, because the background image and colour are
                // both derived from them.
                EstiaModeButtons = EstiaServiceManager.Instance.GetActiveZoneModelModes(EstiaZones);
                BackgroundImage = EstiaServiceManager.Instance.GetActiveModeBackgroundImage(EstiaModeButtons);
                BackgroundColor = EstiaServiceManager.Instance.GetActiveModeBackgroundColor(EstiaModeButtons);

                EstiaModeMenuVM.ModeMenuStatus = EstiaServiceManager.Instance.GetModeMenu(EstiaOperationItem);
                
            }
            catch (Exception e)
            {
                // Failures are handled without an alert, so the screen may stay partly updated.
                Utility.HandleExceptionWithoutAlert(e);
            }
        }
    }
}
