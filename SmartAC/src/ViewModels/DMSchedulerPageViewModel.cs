/*
 * Demo-mode scheduler screen. It loads schedule data from the local SchedulerDataFactory rather
 * than from a service. When a schedule is saved, it writes the four program strings into the
 * DayProgram of each chosen day, either for whole groups and their units or for one unit. It then
 * sends the updated schedules through MQTTServicesManager. Both save paths run in the same order:
 * edit the in-memory settings, check Constants.IsSchedulerNeedToSave, check the network, then
 * send. So when saving is off or the device is offline, the edits stay in memory but are never
 * sent.
 */
using Acr.UserDialogs;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using SmartAC.Helper;
using SmartAC.Resx;
using SmartAC.Models.SchedulerModels;
using SmartAC.common;
using SmartAC.Services.SchedulerServices;
using System;
using System.Collections.Generic;
using System.Linq;
using SmartAC.Services.MQTTServices;
using System.Threading.Tasks;
using SmartAC.Models;
using SmartAC.Models.ACServices;
using SmartAC.DemoMode;
using Xamarin.Forms;

namespace SmartAC.ViewModels
{
    public class DMSchedulerPageViewModel : SchedulerPageViewModel
    {
        /// <summary>
        /// Passes every dependency to the base scheduler view model and binds OpenHomePage to
        /// navigate to the demo home page.
        /// </summary>
        public DMSchedulerPageViewModel(INavigationService navigationService,
            DrawControls draw,
            ISchedulerService schedulerService,
            ProgramsParser parser,
            ReverseParseProgramData reverseParser) : base(navigationService, draw, schedulerService, parser, reverseParser)
        {
            OpenHomePage = new DelegateCommand(GoToHomePage);
        }
        private void GoToHomePage()
        {
            _navigationServices.NavigateAsync("DMHomePage");
        }

        /// <summary>
        /// repeatDays is indexed by the ordinal of RepeatScheduleDays; for example, if
        /// repeatDays[2] is true, the day named Enum.GetName(typeof(RepeatScheduleDays), 2) is
        /// updated. When repeatDays is null, only dayName is updated. All work runs synchronously,
        /// and a completed task is returned.
        /// </summary>
        protected override Task SaveAllAcorGroupProgramsDataAsync(List<AcGroupProgramSettings> groupList, string program1, string program2, string program3, string program4, string dayName, bool[] repeatDays)
        {
            try
            {
                // With no group list there is nothing to update or send, and the method returns
                // before any dialog handling.
                if (groupList == null)
                {
                    return Task.CompletedTask;
                }
                // Holds the status of the last unit processed.
                var schedulerStatus = string.Empty;
                foreach (var groupData in groupList)
                {
                    if (repeatDays != null)
                    {
                        for (int i = 0; i < repeatDays.Length; i++)
                        {
                            if (repeatDays[i])
                            {
                                // The group-level settings get the new programs first, and then
                                // the loop below gives each unit in the group the same values, so
                                // group and units hold matching day programs.
                                var group = Utility.RetrieveDayInformation(groupData?.ProgramSetting, Enum.GetName(typeof(RepeatScheduleDays), i));
                                group.P1 = program1; group.P2 = program2; group.P3 = program3; group.P4 = program4;
                            }
                        }
                    }
                    else
                    {
                        var group = Utility.RetrieveDayInformation(groupData?.ProgramSetting, dayName);
                        group.P1 = program1; group.P2 = program2; group.P3 = program3; group.P4 = program4;
                    }

                    foreach (var acData in groupData?.AcProgramSettingList)
                    {
                        if (repeatDays != null)
                        {
                            for (int i = 0; i < repeatDays.Length; i++)
                            {
                                if (repeatDays[i])
                                {
                                    var day = Utility.RetrieveDayInformation(acData?.ProgramSetting, Enum.GetName(typeof(RepeatScheduleDays), i));
                                    day.P1 = program1; day.P2 = program2; day.P3 = program3; day.P4 = program4;
                                }
                            }
                        }
                        else
                        {
                            var day = Utility.RetrieveDayInformation(acData?.ProgramSetting, dayName);
                            day.P1 = program1; day.P2 = program2; day.P3 = program3; day.P4 = program4;
                        }
                        // The status is computed after the unit's days are changed, so it reflects
                        // the new programs and is stored on that unit.
                        schedulerStatus = GetWeeklySchedulerStatus(acData.ProgramSetting);
                        acData.SchedulerStatus = schedulerStatus;
                    }
                }
                // When saving is switched off, the edits above stay in memory only and no MQTT
                // command is sent.
                if (!Constants.IsSchedulerNeedToSave)
                {
                    UserDialogs.Instance.HideLoading();
                  return  Task.CompletedTask;
                }
                // When offline, the alert is started without being awaited and the method returns
                // without sending anything.
                if (!SmartAC.Helper.Utility.IsNetworkAvilable())
                {
                    UserDialogs.Instance.HideLoading();
                    Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                  return  Task.CompletedTask;
                }
                // Each group's units receive that group's own schedule and status.
                foreach (var groupData in groupList)
                {
                    // One MQTT call is made per group: the ids of all its units, the group's own
                    // ProgramSetting, and a status derived from that setting.
                    var list = groupData.AcProgramSettingList.Select(q => q.AcUniqueId).ToList();
                    var programSettingData = groupData.ProgramSetting;
                    MQTTServicesManager.Instance.GetScheduleCommnadData(list, programSettingData, GetWeeklySchedulerStatus(programSettingData));
                }
                UserDialogs.Instance.HideLoading();
            }
            catch (Exception ex)
            {
                // The first token-expired error shows the message, sets App.IsTokenExpired and
                // opens the login page. Later token-expired errors are silent while the flag stays
                // set, and any other non-empty message is shown as an alert.
                UserDialogs.Instance.HideLoading();
                if (!string.IsNullOrEmpty(ex.Message))
                {
                    if (ex.Message.Contains(AppResources.TokenExpired) && !App.IsTokenExpired)
                    {
                        BasePageModel.ShowAlert(ex.Message);
                        App.IsTokenExpired = true;
                        ((App)App.Current).InitializeLoginPage();
                    }
                    else if (!ex.Message.Contains(AppResources.TokenExpired))
                    {
                        BasePageModel.ShowAlert(ex.Message);
                    }
                }
            }
            return Task.CompletedTask;
        }

        protected override void SendCommand(List<string> targetID, ACConfiguration acConfiguration, bool isGroupCommand)
        {
            
        }

        /// <summary>
        /// Reads the demo consumer data inside a loading dialog. A response message that does not
        /// match SUCCESS_STATUS_CODE (ignoring case) leads to an error alert, and an empty group
        /// list to a warning. Otherwise the data is stored and the day-wise list for selectedDay is
        /// built.
        /// </summary>
        protected async override Task GetDataAsync(string selectedDay)
        {
            try
            {
                Constants.consumerId = "123";
                using (UserDialogs.Instance.Loading(AppResources.LoadingDots))
                {
                    var result = DemoMode.SchedulerDataFactory.CreateConsumerProgramData();
                    // The response message and the success code are both lower-cased, so the
                    // comparison ignores case.
                    if (result == null || result.ResponseMessage.ToLower() != Constants.SUCCESS_STATUS_CODE.ToLower())
                    {
                        await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(result.ResponseMessage, AppResources.Error, AppResources.Ok);
                    }
                    else if (result?.AcGroupProgramSettings == null || result?.AcGroupProgramSettings.Count == 0)
                    {
                        await UserDialogs.Instance.AlertAsync(AppResources.NoDataPresent, AppResources.warrningText, AppResources.Ok);
                    }
                    else
                    {
                        // The result becomes the base class's ConsumerProgramSetting, which the
                        // later save methods edit in place.
                        ConsumerProgramSetting = result;
                        IsAcGroupListNotEmpty = true;
                        await GetDayWiseGropuedList(ConsumerProgramSetting?.AcGroupProgramSettings, selectedDay, false);
                    }
                }
                UserDialogs.Instance.HideLoading();
            }
            catch (Exception ex)
            {
                // The progress bar is hidden through the main thread because this handler may run
                // after an await off the UI thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    BasePageModel.HideProgressbar();
                });
                if (!string.IsNullOrEmpty(ex.Message))
                {
                    BasePageModel.ShowAlert(ex.Message);
                }
            }
        }

        /// <summary>
        /// Saves one unit, using the same repeatDays and dayName rules as the group save. When
        /// repeatDays is given, days that already hold exactly the new programs are cleared first.
        /// </summary>
        protected override Task SaveIndividualAcProgramsDataAsync(AcProgramSetting acData, string program1, string program2, string program3, string program4, string dayName, bool[] repeatDays)
        {
            try
            {
                if (repeatDays != null)
                {
                    // Example: Monday and Tuesday hold P1 to P4 equal to the new values, and the
                    // user ticks only Wednesday. Monday and Tuesday are blanked to empty strings,
                    // then Wednesday is set, so the schedule ends up only on the ticked days.
                    var allDays = Enum.GetNames(typeof(RepeatScheduleDays));
                    foreach (var item in allDays)
                    {
                        // Reflection looks up a property on ProgramSetting named after each
                        // RepeatScheduleDays name and casts it to DayProgram, so each enum name
                        // must match a DayProgram property.
                        var day = (DayProgram)acData?.ProgramSetting.GetType().GetProperty(item).GetValue(acData?.ProgramSetting);
                        if (day.P1 == program1 && day.P2 == program2 && day.P3 == program3 && day.P4 == program4)
                        {
                            day.P1 = ""; day.P2 = ""; day.P3 = ""; day.P4 = "";
                        }
                    }

                    for (int i = 0; i < repeatDays.Length; i++)
                    {
                        if (repeatDays[i])
                        {
                            var day = Utility.RetrieveDayInformation(acData?.ProgramSetting, Enum.GetName(typeof(RepeatScheduleDays), i));
                            day.P1 = program1; day.P2 = program2; day.P3 = program3; day.P4 = program4;
                        }
                    }
                }
                else
                {
                    var day = Utility.RetrieveDayInformation(acData?.ProgramSetting, dayName);
                    day.P1 = program1; day.P2 = program2; day.P3 = program3; day.P4 = program4;
                }
                // The same gate as the group save applies: with saving off, the change is kept
                // only in memory.
                if (!Constants.IsSchedulerNeedToSave)
                {
                    UserDialogs.Instance.HideLoading();
                    return Task.CompletedTask;
                }
                if (!SmartAC.Helper.Utility.IsNetworkAvilable())
                {
                    UserDialogs.Instance.HideLoading();
                    Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                    return Task.CompletedTask;
                }
                // The status is computed from the edited settings, sent with the single unit's id,
                // and then stored on the unit.
                var schedulerStatus = GetWeeklySchedulerStatus(acData?.ProgramSetting);
                MQTTServicesManager.Instance.GetScheduleCommnadData(new List<string>() { acData?.AcUniqueId }, acData?.ProgramSetting, schedulerStatus);
                acData.SchedulerStatus = schedulerStatus;
                UserDialogs.Instance.HideLoading();

            }
            catch (Exception ex)
            {
                // Errors are handled as in the group save: token expiry triggers login once, and
                // other messages are alerted.
                UserDialogs.Instance.HideLoading();
                if (!string.IsNullOrEmpty(ex.Message))
                {
                    if (ex.Message.Contains(AppResources.TokenExpired) && !App.IsTokenExpired)
                    {
                        BasePageModel.ShowAlert(ex.Message);
                        App.IsTokenExpired = true;
                        ((App)App.Current).InitializeLoginPage();
                    }
                    else if (!ex.Message.Contains(AppResources.TokenExpired))
                    {
                        BasePageModel.ShowAlert(ex.Message);
                    }
                }
            }
            return Task.CompletedTask;
        }
    }
}
