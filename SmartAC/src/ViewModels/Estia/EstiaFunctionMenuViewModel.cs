/*
 * Turns taps on five function-menu commands into flips of single bits in the device's hex-coded
 * Merit_LowByte, then sends the result. Each action first checks its status in FunctionMenuStatus.
 * It then snapshots the current state into the parent's CacheEstiaAttributes, parses the stored
 * byte, and toggles its own bit together with its status. Next it writes the new byte back into
 * the parent's EstiaOperationItem and adds the zone auto bit to the outgoing copy only. It sends
 * that copy through EstiaMQTTManager when sending is enabled, and finally asks the owning page to
 * redraw. The parent view model is shared state that every action reads and changes.
 */
using System;
using Prism.Commands;
using Prism.Mvvm;
using SmartAC.common;
using SmartAC.Models.EstiaModels;
using SmartAC.Services.EstiaServices;

namespace SmartAC.ViewModels.Estia
{
    public class EstiaFunctionMenuViewModel : BindableBase
    {
        /// <summary>
        /// Starts as a new status object so the actions can read it before the page assigns one;
        /// the setter raises a change notification only when the whole object is replaced, not when
        /// an action changes one of its statuses.
        /// </summary>
        private EstiaFunctionMenuStatus _functionMenuStatus = new EstiaFunctionMenuStatus();
        /// <summary>
        /// Supplies the device item, the attribute cache and the group ids to every action; both
        /// constructors set it, and the actions use it without a null check.
        /// </summary>
        private EstiaOperationSettingsPageViewModel parentViewModel;
        /// <summary>
        /// Only the schedule constructor sets this; when it is non-null, the final UI refresh goes
        /// to the schedule page.
        /// </summary>
        private ScheduleEstiaOperationSettingsPageViewModel parentScheduleViewModel;
        /// <summary>
        /// When false, the actions still change the status, the stored byte and the UI, but they
        /// send no MQTT command; both constructors default it to true.
        /// </summary>
        private bool IsSendCommand = true;

        public EstiaFunctionMenuStatus FunctionMenuStatus
        {
            get => _functionMenuStatus;
            set
            {
                _functionMenuStatus = value;
                RaisePropertyChanged("FunctionMenuStatus");
            }
        }

        /// <summary>
        /// The five commands are created without a can-execute check, so they always run; each
        /// action filters out disabled functions itself.
        /// </summary>
        public System.Windows.Input.ICommand NightSetBackCommand { get; set; }

        public System.Windows.Input.ICommand SilentCommand { get; set; }

        public System.Windows.Input.ICommand HotWaterBoosterCommand { get; set; }

        public System.Windows.Input.ICommand AntiBacteriaCommand { get; set; }

        public System.Windows.Input.ICommand FrostProtectCommand { get; set; }

        /// <summary>
        /// Used by the operation-settings page; parentScheduleViewModel stays null here, so
        /// refreshes go to this parent.
        /// </summary>
        public EstiaFunctionMenuViewModel(EstiaOperationSettingsPageViewModel estiaOperationSettingsPageViewModel, bool isSendCommand = true)
        {
            NightSetBackCommand = new DelegateCommand(NightSetBackCommandAction);
            SilentCommand = new DelegateCommand(SilentCommandAction);
            HotWaterBoosterCommand = new DelegateCommand(HotWaterBoosterCommandAction);
            AntiBacteriaCommand = new DelegateCommand(AntiBacteriaCommandAction);
            FrostProtectCommand = new DelegateCommand(FrostProtectCommandAction);
            parentViewModel = estiaOperationSettingsPageViewModel;
            IsSendCommand = isSendCommand;
        }

        /// <summary>
        /// The schedule page is stored in both fields. As parentViewModel it supplies the device
        /// item and cache to the shared code, and as parentScheduleViewModel it receives the UI
        /// refresh.
        /// </summary>
        public EstiaFunctionMenuViewModel(ScheduleEstiaOperationSettingsPageViewModel scheduleViewModel, bool isSendCommand = true)
        {
            NightSetBackCommand = new DelegateCommand(NightSetBackCommandAction);
            SilentCommand = new DelegateCommand(SilentCommandAction);
            HotWaterBoosterCommand = new DelegateCommand(HotWaterBoosterCommandAction);
            AntiBacteriaCommand = new DelegateCommand(AntiBacteriaCommandAction);
            FrostProtectCommand = new DelegateCommand(FrostProtectCommandAction);
            parentViewModel = scheduleViewModel;
            parentScheduleViewModel = scheduleViewModel;
            IsSendCommand = isSendCommand;
        }

        /// <summary>
        /// Returns the given hex byte with bit 0x01 set when the item's zone auto setting is valid
        /// and the current zone's auto is on. Otherwise, or when the text is not hex, it returns
        /// the input unchanged. Example: input "04" with ZONE_1 and zone 1 auto on gives 0x04 |
        /// 0x01 = 0x05, formatted "05".
        /// </summary>
        private string SetAutoOnOffToCommandPayload(string meritLowByte)
        {
            var result = meritLowByte;
            
            // Both the validity check and a successful hex parse must pass before any zone is
            // looked at.
            if (parentViewModel.EstiaOperationItem.IsZoneAutoValid() == true &&
                    int.TryParse(meritLowByte, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out var meritLowInt))
            {
                // Zone types other than ZONE_1 and ZONE_2 fall through the switch and leave the
                // byte as given.
                switch (parentViewModel.EstiaOperationItem.ZoneType)
                {
                    case Constants.ESTIA_ZONE.ZONE_1:
                        if (parentViewModel.EstiaOperationItem.IsZone1AutoOn() == true)
                        {
                            // OR only sets the bit, so a byte that already has 0x01 comes back
                            // with the same value, reformatted to at least two lower-case hex
                            // digits.
                            result = String.Format("{0:x2}", meritLowInt | 0x01);
                        }
                        break;
                    case Constants.ESTIA_ZONE.ZONE_2:
                        if (parentViewModel.EstiaOperationItem.IsZone2AutoOn() == true)
                        {
                            result = String.Format("{0:x2}", meritLowInt | 0x01);
                        }
                        break;
                }
            }

            return result;
        }

        //夜間セットバック
        private void NightSetBackCommandAction()
        {
            // Any exception in the action is caught and dropped, so steps that already ran, such
            // as a status toggle or a local byte update, stay as they are.
            try
            {
                // A disabled function ignores the tap entirely: no cache, no state change, no
                // command.
                if (FunctionMenuStatus.NightSetBackStatus == EstiaFunctionStatusEnum.DISABLE)
                {
                    return;
                }

                // Only Merit_LowByte is filled in below; every other field keeps what
                // CreateDefaultEstiaCmdPayload gave it.
                var estiaCmdPayload = EstiaMQTTManager.Instance.CreateDefaultEstiaCmdPayload();
                // The cache is taken before the bit changes, so it holds the state from before the
                // tap.
                parentViewModel.CacheEstiaAttributes = EstiaServiceManager.Instance.CreateCacheEstiaStateAttribute(parentViewModel.EstiaOperationItem.EstiaState);
                // The stored byte is parsed as hex text. If it does not parse, nothing is toggled,
                // sent or redrawn, but the cache taken above has already been replaced.
                if (int.TryParse(parentViewModel.EstiaOperationItem.EstiaState.Merit_LowByte, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out int val))
                {
                    // Any status other than ON counts as off and is switched to ON. Example: byte
                    // "0c" with status ON clears 0x08, giving 0x0C & ~0x08 = 0x04, "04". With
                    // status OFF, "04" becomes 0x04 | 0x08 = 0x0C, "0c".
                    if (FunctionMenuStatus.NightSetBackStatus == EstiaFunctionStatusEnum.ON)
                    {
                        FunctionMenuStatus.NightSetBackStatus = EstiaFunctionStatusEnum.OFF;
                        estiaCmdPayload.Merit_LowByte = String.Format("{0:x2}", val & ~0x08);
                    }
                    else
                    {
                        FunctionMenuStatus.NightSetBackStatus = EstiaFunctionStatusEnum.ON;
                        estiaCmdPayload.Merit_LowByte = String.Format("{0:x2}", val | 0x08);
                    }

                    // The local state gets the toggled byte before the auto bit is added, so any
                    // 0x01 added by SetAutoOnOffToCommandPayload goes into the command only, never
                    // into EstiaState. UpdateACStateHexString runs after the byte is stored, so it
                    // sees the new value.
                    parentViewModel.EstiaOperationItem.EstiaState.Merit_LowByte = estiaCmdPayload.Merit_LowByte;
                    parentViewModel.EstiaOperationItem.UpdateACStateHexString();

                    // Continuing the example with zone 1 auto on, the "04" kept locally is sent as
                    // "05".
                    estiaCmdPayload.Merit_LowByte = SetAutoOnOffToCommandPayload(estiaCmdPayload.Merit_LowByte);
                    if (IsSendCommand == true)
                    {
                        EstiaMQTTManager.Instance.SendCommand(parentViewModel.EstiaOperationItem.GroupDeviceUniqueIds, estiaCmdPayload);
                    }

                    // The refresh runs whether or not a command was sent; with a schedule parent,
                    // only the schedule page's method is called.
                    if (parentScheduleViewModel != null)
                    {
                        parentScheduleViewModel.UpdateOperationSettingUI();
                    }
                    else
                    {
                        parentViewModel.UpdateOperationSettingUI();
                    }
                }

            }
            catch (Exception)
            {
            }
        }

        //静音
        private void SilentCommandAction()
        {
            try
            {
                // Same flow as the night setback action, but this one toggles bit 0x04 and reads
                // and writes SilentStatus.
                if (FunctionMenuStatus.SilentStatus == EstiaFunctionStatusEnum.DISABLE)
                {
                    return;
                }

                var estiaCmdPayload = EstiaMQTTManager.Instance.CreateDefaultEstiaCmdPayload();
                parentViewModel.CacheEstiaAttributes = EstiaServiceManager.Instance.CreateCacheEstiaStateAttribute(parentViewModel.EstiaOperationItem.EstiaState);
                if (int.TryParse(parentViewModel.EstiaOperationItem.EstiaState.Merit_LowByte, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out int val))
                {
                    if (FunctionMenuStatus.SilentStatus == EstiaFunctionStatusEnum.ON)
                    {
                        FunctionMenuStatus.SilentStatus = EstiaFunctionStatusEnum.OFF;
                        // Example: "0c" with silent ON gives 0x0C & ~0x04 = 0x08, "08".
                        estiaCmdPayload.Merit_LowByte = String.Format("{0:x2}", val & ~0x04);
                    }
                    else
                    {
                        FunctionMenuStatus.SilentStatus = EstiaFunctionStatusEnum.ON;
                        estiaCmdPayload.Merit_LowByte = String.Format("{0:x2}", val | 0x04);
                    }

                    parentViewModel.EstiaOperationItem.EstiaState.Merit_LowByte = estiaCmdPayload.Merit_LowByte;
                    parentViewModel.EstiaOperationItem.UpdateACStateHexString();

                    estiaCmdPayload.Merit_LowByte = SetAutoOnOffToCommandPayload(estiaCmdPayload.Merit_LowByte);
                    if (IsSendCommand == true)
                    {
                        EstiaMQTTManager.Instance.SendCommand(parentViewModel.EstiaOperationItem.GroupDeviceUniqueIds, estiaCmdPayload);
                    }

                    if (parentScheduleViewModel != null)
                    {
                        parentScheduleViewModel.UpdateOperationSettingUI();
                    }
                    else
                    {
                        parentViewModel.UpdateOperationSettingUI();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void HotWaterBoosterCommandAction()
        {
            try
            {
                // Same flow again, on bit 0x10 and HotWaterBoosterStatus.
                if (FunctionMenuStatus.HotWaterBoosterStatus == EstiaFunctionStatusEnum.DISABLE)
                {
                    return;
                }

                var estiaCmdPayload = EstiaMQTTManager.Instance.CreateDefaultEstiaCmdPayload();
                parentViewModel.CacheEstiaAttributes = EstiaServiceManager.Instance.CreateCacheEstiaStateAttribute(parentViewModel.EstiaOperationItem.EstiaState);
                if (int.TryParse(parentViewModel.EstiaOperationItem.EstiaState.Merit_LowByte, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out int val))
                {
                    if (FunctionMenuStatus.HotWaterBoosterStatus == EstiaFunctionStatusEnum.ON)
                    {
                        FunctionMenuStatus.HotWaterBoosterStatus = EstiaFunctionStatusEnum.OFF;
                        // Example: "1a" with the booster ON gives 0x1A & ~0x10 = 0x0A, and the x2
                        // format keeps the leading zero: "0a".
                        estiaCmdPayload.Merit_LowByte = String.Format("{0:x2}", val & ~0x10);
                    }
                    else
                    {
                        FunctionMenuStatus.HotWaterBoosterStatus = EstiaFunctionStatusEnum.ON;
                        estiaCmdPayload.Merit_LowByte = String.Format("{0:x2}", val | 0x10);
                    }

                    parentViewModel.EstiaOperationItem.EstiaState.Merit_LowByte = estiaCmdPayload.Merit_LowByte;
                    parentViewModel.EstiaOperationItem.UpdateACStateHexString();

                    estiaCmdPayload.Merit_LowByte = SetAutoOnOffToCommandPayload(estiaCmdPayload.Merit_LowByte);
                    if (IsSendCommand == true)
                    {
                        EstiaMQTTManager.Instance.SendCommand(parentViewModel.EstiaOperationItem.GroupDeviceUniqueIds, estiaCmdPayload);
                    }

                    if (parentScheduleViewModel != null)
                    {
                        parentScheduleViewModel.UpdateOperationSettingUI();
                    }
                    else
                    {
                        parentViewModel.UpdateOperationSettingUI();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void AntiBacteriaCommandAction()
        {
            try
            {
                // Same flow, on bit 0x20 and AntiBacteriaStatus.
                if (FunctionMenuStatus.AntiBacteriaStatus == EstiaFunctionStatusEnum.DISABLE)
                {
                    return;
                }

                var estiaCmdPayload = EstiaMQTTManager.Instance.CreateDefaultEstiaCmdPayload();
                parentViewModel.CacheEstiaAttributes = EstiaServiceManager.Instance.CreateCacheEstiaStateAttribute(parentViewModel.EstiaOperationItem.EstiaState);
                if (int.TryParse(parentViewModel.EstiaOperationItem.EstiaState.Merit_LowByte, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out int val))
                {
                    if (FunctionMenuStatus.AntiBacteriaStatus == EstiaFunctionStatusEnum.ON)
                    {
                        FunctionMenuStatus.AntiBacteriaStatus = EstiaFunctionStatusEnum.OFF;
                        estiaCmdPayload.Merit_LowByte = String.Format("{0:x2}", val & ~0x20);
                    }
                    else
                    {
                        FunctionMenuStatus.AntiBacteriaStatus = EstiaFunctionStatusEnum.ON;
                        // Example: "05" with the status OFF gives 0x05 | 0x20 = 0x25, "25".
                        estiaCmdPayload.Merit_LowByte = String.Format("{0:x2}", val | 0x20);
                    }

                    parentViewModel.EstiaOperationItem.EstiaState.Merit_LowByte = estiaCmdPayload.Merit_LowByte;
                    parentViewModel.EstiaOperationItem.UpdateACStateHexString();

                    estiaCmdPayload.Merit_LowByte = SetAutoOnOffToCommandPayload(estiaCmdPayload.Merit_LowByte);
                    if (IsSendCommand == true)
                    {
                        EstiaMQTTManager.Instance.SendCommand(parentViewModel.EstiaOperationItem.GroupDeviceUniqueIds, estiaCmdPayload);
                    }

                    if (parentScheduleViewModel != null)
                    {
                        parentScheduleViewModel.UpdateOperationSettingUI();
                    }
                    else
                    {
                        parentViewModel.UpdateOperationSettingUI();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void FrostProtectCommandAction()
        {
            try
            {
                // Same flow, on bit 0x02 and FrostProtectStatus, with a second status that also
                // blocks the tap.
                if (FunctionMenuStatus.FrostProtectStatus == EstiaFunctionStatusEnum.DISABLE)
                {
                    return;
                }

                // 凍結防止する(force_set)有効化時は操作させない
                if (FunctionMenuStatus.FrostProtectStatus == EstiaFunctionStatusEnum.PROHIBIT)
                {
                    // Only this action returns on PROHIBIT, so here both DISABLE and PROHIBIT
                    // leave the frost bit and status untouched.
                    return;
                }

                var estiaCmdPayload = EstiaMQTTManager.Instance.CreateDefaultEstiaCmdPayload();
                parentViewModel.CacheEstiaAttributes = EstiaServiceManager.Instance.CreateCacheEstiaStateAttribute(parentViewModel.EstiaOperationItem.EstiaState);
                if (int.TryParse(parentViewModel.EstiaOperationItem.EstiaState.Merit_LowByte, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out int val))
                {
                    if (FunctionMenuStatus.FrostProtectStatus == EstiaFunctionStatusEnum.ON)
                    {
                        FunctionMenuStatus.FrostProtectStatus = EstiaFunctionStatusEnum.OFF;
                        // Example: "03" with frost ON gives 0x03 & ~0x02 = 0x01, "01". The
                        // outgoing copy stays "01" whether or not zone auto is on, because that
                        // bit is already set.
                        estiaCmdPayload.Merit_LowByte = String.Format("{0:x2}", val & ~0x02);
                    }
                    else
                    {
                        FunctionMenuStatus.FrostProtectStatus = EstiaFunctionStatusEnum.ON;
                        estiaCmdPayload.Merit_LowByte = String.Format("{0:x2}", val | 0x02);
                    }

                    parentViewModel.EstiaOperationItem.EstiaState.Merit_LowByte = estiaCmdPayload.Merit_LowByte;
                    parentViewModel.EstiaOperationItem.UpdateACStateHexString();

                    estiaCmdPayload.Merit_LowByte = SetAutoOnOffToCommandPayload(estiaCmdPayload.Merit_LowByte);
                    if (IsSendCommand == true)
                    {
                        EstiaMQTTManager.Instance.SendCommand(parentViewModel.EstiaOperationItem.GroupDeviceUniqueIds, estiaCmdPayload);
                    }

                    if (parentScheduleViewModel != null)
                    {
                        parentScheduleViewModel.UpdateOperationSettingUI();
                    }
                    else
                    {
                        parentViewModel.UpdateOperationSettingUI();
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
