/*
 * Demo-mode version of the Estia scheduler view model, where schedule edits only change in-memory
 * program settings because both send overrides finish without sending anything. The two save
 * overrides write the four program slots into the chosen days, either for one AC or for every
 * group and its member ACs. They then compute a weekly status, build an MQTT schedule command and
 * pass it to the send override that does nothing. GetDataAsync loads the consumer's program
 * settings, links ACs to list items, stores the result and builds the day-wise list. All three
 * async methods handle errors the same way: the first token-expired message sends the user to the
 * login page, and any other message is shown as an alert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prism.Commands;
using Prism.Navigation;
using SmartAC.common;
using SmartAC.DemoMode;
using SmartAC.Demo;
using SmartAC.Helper;
using SmartAC.Models.EstiaModels;
using SmartAC.Models.SchedulerModels;
using SmartAC.Resx;
using SmartAC.Services.MQTTServices;
using SmartAC.Services.SchedulerServices;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Acr.UserDialogs;
using Xamarin.Forms;

namespace SmartAC.ViewModels
{
    public class DMSchedulerEstiaPageViewModel : SchedulerEstiaPageViewModel
    {
        #region Constructor
        /// <summary>
        /// Passes all services to the base class and only adds the home-icon command.
        /// </summary>
        public DMSchedulerEstiaPageViewModel(INavigationService navigationService, ISchedulerService schedulerService, EstiaReverseParseProgramData reverseParser) : base(navigationService, schedulerService, reverseParser)
        {
            OpenHomePage = new DelegateCommand(GoToHomePage);

        }
        #endregion
        #region Public Methods
        /// <summary>
        /// on tap of home icon go to home page
        /// </summary>
        private void GoToHomePage()
        {
            // The navigation task is not awaited, so this method returns before the pop to the
            // root page finishes.
            _navigationServices.GoBackToRootAsync();
        }


        /// <summary>
        /// in demo mode the scheduler command is not sent
        /// </summary>
        /// <param name="scheduleData"></param>
        /// <returns></returns>
        protected override Task SendEstiaSchedulerCommand(SaveScheduleCommand scheduleData)
        {
            // Returns an already completed task, so callers that await it carry on at once, as if
            // the command had been sent.
            return Task.CompletedTask;
        }

        protected override async Task  SendCommand(List<string> targetIDs, EstiaCmdPayload payload)
        {
             // The target IDs and payload are ignored, and nothing is published.
             await Task.CompletedTask;

        }


        /// <summary>
        /// Writes the four program slots into one named day, or into every day flagged in
        /// repeatDays, then optionally builds the schedule command and records the new weekly
        /// status on acData.
        /// </summary>
        protected override async Task SaveIndividualAcProgramsDataAsync(AcProgramSetting acData, string program1, string program2, string program3, string program4, string dayName, bool[] repeatDays)
        {
            try
            {
                // A non-null repeatDays means repeat mode, where index i selects the
                // RepeatScheduleDays member whose value is i, and dayName is ignored.
                if (repeatDays != null)
                {
                    // Remove Existing Applied Scheduler for Repeated days
                    foreach (var day in Enum.GetNames(typeof(RepeatScheduleDays)))
                    {
                        // Reflection reads the DayProgram property named after each enum member,
                        // so ProgramSetting must expose one for every member name; otherwise this
                        // throws, and the catch block below handles it.
                        DayProgram selectedDay = (DayProgram)acData?.ProgramSetting.GetType().GetProperty(day).GetValue(acData?.ProgramSetting);
                        // Days whose four slots exactly match the new programs are cleared first.
                        // For example, if Monday already holds this set and only Tuesday is now
                        // flagged, Monday is emptied and only Tuesday keeps it.
                        if (selectedDay.P1 == program1 && selectedDay.P2 == program2 && selectedDay.P3 == program3 && selectedDay.P4 == program4)
                        {
                            selectedDay.P1 = "";
                            selectedDay.P2 = "";
                            selectedDay.P3 = "";
                            selectedDay.P4 = "";
                        }

                    }
                    // For example, repeatDays {true, false, true} updates the days whose enum
                    // values are 0 and 2; a false entry leaves that day as it is after the
                    // clearing pass.
                    for (int i = 0; i < repeatDays.Length; i++)
                    {
                        if (repeatDays[i])
                        {

                            var dayInfo = Utility.RetrieveDayInformation(acData?.ProgramSetting, Enum.GetName(typeof(RepeatScheduleDays), i));
                            dayInfo.P1 = program1;
                            dayInfo.P2 = program2;
                            dayInfo.P3 = program3;
                            dayInfo.P4 = program4;

                        }
                    }
                }
                else
                {
                    // Single-day mode updates only the day named by dayName and clears no other
                    // day.
                    var dayInfo = Utility.RetrieveDayInformation(acData?.ProgramSetting, dayName);
                    dayInfo.P1 = program1;
                    dayInfo.P2 = program2;
                    dayInfo.P3 = program3;
                    dayInfo.P4 = program4;
                }
                // When this flag is off, the method stops after the in-memory edits and
                // SchedulerStatus keeps its old value.
                if (Constants.IsSchedulerNeedToSave)
                {

                    // When offline, loading is hidden before the alert, and the method returns
                    // before the status is updated.
                    if (!Utility.IsNetworkAvilable())
                    {
                        UserDialogs.Instance.HideLoading();
                        Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                        return;
                    }
                    // The status is computed from the settings just edited, so it reflects the new
                    // slots.
                    var scheduleStatus = GetWeeklySchedulerStatus(acData?.ProgramSetting);
                    var command = MQTTServicesManager.Instance.GetEstiaScheduleCommnadData(new List<string> { acData?.AcUniqueId }, acData?.ProgramSetting, scheduleStatus);
                    await SendEstiaSchedulerCommand(command);
                    // The status is assigned only after the send completes, so a send that throws
                    // leaves the old status in place.
                    acData.SchedulerStatus = scheduleStatus;
                }
                UserDialogs.Instance.HideLoading();
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();
                if (!string.IsNullOrEmpty(ex.Message))
                {
                    // Only the first token-expired message shows an alert, sets the app-wide flag
                    // and resets to the login page. Later ones are dropped silently, while any
                    // other message is shown as an alert.
                    if (ex.Message.Contains(AppResources.TokenExpired) && !App.IsTokenExpired)
                    {
                        BasePageModel.ShowAlert(ex.Message);
                        App.IsTokenExpired = true;
                        ((App)Application.Current).InitializeLoginPage();
                        return;
                    }
                    else if (!ex.Message.Contains(AppResources.TokenExpired))
                    {
                        BasePageModel.ShowAlert(ex.Message);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Applies the same slot edit to each group's own ProgramSetting and to every member AC's
        /// ProgramSetting. Unlike the single-AC path, it does not clear days that already held the
        /// same programs.
        /// </summary>
        protected async override Task SaveAllAcorGroupProgramsDataAsync(List<AcGroupProgramSettings> groupList, string program1, string program2, string program3, string program4, string dayName, bool[] repeatDays)
        {
            try
            {
                // A null list returns at once, with no loading call and no command.
                if (groupList == null) { return; }
                // This is overwritten for each AC, so it ends up holding the status of the last AC
                // processed. For example, groups A (ac1, ac2) and B (ac3) leave ac3's status here.
                var scheduleStatus = string.Empty;
                foreach (var item in groupList)
                {

                    if (repeatDays != null)
                    {
                        for (int i = 0; i < repeatDays.Length; i++)
                        {
                            if (repeatDays[i])
                            {
                                var dayInfo = Utility.RetrieveDayInformation(item?.ProgramSetting, Enum.GetName(typeof(RepeatScheduleDays), i));
                                dayInfo.P1 = program1;
                                dayInfo.P2 = program2;
                                dayInfo.P3 = program3;
                                dayInfo.P4 = program4;
                            }
                        }
                    }
                    else
                    {
                        var dayInfo = Utility.RetrieveDayInformation(item?.ProgramSetting, dayName);
                        dayInfo.P1 = program1;
                        dayInfo.P2 = program2;
                        dayInfo.P3 = program3;
                        dayInfo.P4 = program4;

                    }
                    // Each member AC receives exactly the slot values written to its group above.
                    foreach (var acItem in item?.AcProgramSettingList)
                    {
                        if (repeatDays != null)
                        {
                            for (int i = 0; i < repeatDays.Length; i++)
                            {
                                if (repeatDays[i])
                                {
                                    var dayInfo = Utility.RetrieveDayInformation(acItem?.ProgramSetting, Enum.GetName(typeof(RepeatScheduleDays), i));
                                    dayInfo.P1 = program1;
                                    dayInfo.P2 = program2;
                                    dayInfo.P3 = program3;
                                    dayInfo.P4 = program4;
                                }
                            }
                        }
                        else
                        {
                            var dayInfo = Utility.RetrieveDayInformation(acItem?.ProgramSetting, dayName);
                            dayInfo.P1 = program1;
                            dayInfo.P2 = program2;
                            dayInfo.P3 = program3;
                            dayInfo.P4 = program4;
                        }
                        // Each AC's own status is stored on it, even when no command is sent
                        // afterwards.
                        scheduleStatus = GetWeeklySchedulerStatus(acItem.ProgramSetting);
                        acItem.SchedulerStatus = scheduleStatus;
                    }
                }
                if (Constants.IsSchedulerNeedToSave)
                {
                    if (!Utility.IsNetworkAvilable())
                    {
                        UserDialogs.Instance.HideLoading();

                        Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                        return;
                    }
                    // The IDs of all ACs in all groups are flattened in group order. For example,
                    // groups holding 2 and 1 ACs give 3 target IDs.
                    var targetIDs = groupList.SelectMany(x => x.AcProgramSettingList.Select(q => q.AcUniqueId)).ToList();
                    // One command covers every target, but it carries only the first group's
                    // ProgramSetting and the status of the last AC processed.
                    var command = MQTTServicesManager.Instance.GetEstiaScheduleCommnadData(targetIDs, groupList.Select(x => x.ProgramSetting).FirstOrDefault(), scheduleStatus);
                    await SendEstiaSchedulerCommand(command);
                }
                UserDialogs.Instance.HideLoading();
            }
            catch (Exception ex)
            {
                // Uses the same token-expiry handling as the single-AC save.
                UserDialogs.Instance.HideLoading();
                if (!string.IsNullOrEmpty(ex.Message))
                {
                    if (ex.Message.Contains(AppResources.TokenExpired) && !App.IsTokenExpired)
                    {
                        BasePageModel.ShowAlert(ex.Message);
                        App.IsTokenExpired = true;
                        ((App)Application.Current).InitializeLoginPage();
                        return;
                    }
                    else if (!ex.Message.Contains(AppResources.TokenExpired))
                    {
                        BasePageModel.ShowAlert(ex.Message);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Loads the consumer's Estia program settings and, on success, stores them and builds the
        /// day-wise list for selectedDay.
        /// </summary>
        protected override async Task GetDataAsync(string selectedDay)
        {
            try
            {
                // When offline, the awaited alert returns before any loading indicator is shown.
                if (!HomeDataFactory.IsNetworkAvilable())
                {
                    await UserDialogs.Instance.AlertAsync(AppResources.DeviceisofflinePleasecheckinternetconnectivity, AppResources.Alert, AppResources.Ok);
                    return;
                }

                UserDialogs.Instance.ShowLoading(AppResources.LoadingDots);
                var scheduleDetailsFromServer = await SchedulerDataFactory.GetConsumerEstiaProgramSettingsAsync(Constants.consumerId);
                UserDialogs.Instance.HideLoading();

                // The response message is compared case-insensitively with the success code. A
                // null response or any other message shows the server's message, or a generic
                // error when that message is empty.
                if (scheduleDetailsFromServer == null || scheduleDetailsFromServer.ResponseMessage?.ToLower() != Constants.SUCCESS_STATUS_CODE.ToLower())
                {
                    BasePageModel.HideProgressbar();
                    if (string.IsNullOrEmpty(scheduleDetailsFromServer?.ResponseMessage))
                        await UserDialogs.Instance.AlertAsync(AppResources.SomethingWentWrong, AppResources.Alert, AppResources.Ok);
                    else
                        await UserDialogs.Instance.AlertAsync(scheduleDetailsFromServer.ResponseMessage, AppResources.Alert, AppResources.Ok);
                }
                else if (scheduleDetailsFromServer?.AcGroupProgramSettings == null || scheduleDetailsFromServer.AcGroupProgramSettings?.Count == 0)

                {
                    // A successful response with no groups only shows a warning, and
                    // ConsumerProgramSetting stays unchanged.
                    BasePageModel.HideProgressbar();
                    await UserDialogs.Instance.AlertAsync(AppResources.NoDataPresent, AppResources.warrningText, AppResources.Ok);
                }
                else
                {
                    if (this.EstiaListItems != null)
                    {
                        //This mapping is only for DEMO Data
                        if (scheduleDetailsFromServer.AcGroupProgramSettings != null && scheduleDetailsFromServer.AcGroupProgramSettings.Count > 0)
                        {
                            // Only ACs in the first group are linked, each to the list item that
                            // has the same DeviceUniqueId and is a group header.
                            foreach (var program in scheduleDetailsFromServer.AcGroupProgramSettings[0].AcProgramSettingList)
                            {
                                // If no matching header exists, EstiaItem is set to null.
                                var item = this.EstiaListItems.Where(e => e.DeviceUniqueId == program.AcUniqueId && e.IsGroupHeader).FirstOrDefault();
                                program.EstiaItem = item;
                            }
                        }
                    }
                    // Settings are stored before the grouped list is built, because that list is
                    // built from ConsumerProgramSetting.
                    this.ConsumerProgramSetting = scheduleDetailsFromServer;
                    BasePageModel.HideProgressbar();
                    IsAcGroupListNotEmpty = true;

                    // The grouped list is built from the groups just stored, for the day that was
                    // requested.
                    await GetDayWiseGropuedList(this.ConsumerProgramSetting?.AcGroupProgramSettings, selectedDay, false);
                }
                // This runs on every path that does not throw after the offline check, even though
                // loading was already hidden right after the fetch.
                UserDialogs.Instance.HideLoading();
            }
            catch (Exception ex)
            {
                // The progress bar is hidden on the main thread because the exception may come in
                // on a background continuation. The loading dialog shown earlier is hidden there
                // too.
                Device.BeginInvokeOnMainThread(() =>
                {
                    UserDialogs.Instance.HideLoading();
                    BasePageModel.HideProgressbar();
                });
                // Uses the same token-expiry rules as the save methods. Nothing follows the catch
                // block, so no early return is needed.
                if (!string.IsNullOrEmpty(ex.Message))
                {
                    if (ex.Message.Contains(AppResources.TokenExpired) && !App.IsTokenExpired)
                    {
                        BasePageModel.ShowAlert(ex.Message);
                        App.IsTokenExpired = true;
                        ((App)Application.Current).InitializeLoginPage();
                    }
                    else if (!ex.Message.Contains(AppResources.TokenExpired))
                    {
                        BasePageModel.ShowAlert(ex.Message);
                    }
                }
            }
        }

        #endregion


    }
}
