/*
 * Turns a user's choice of unit or group and of day, week, month or year into energy requests, and
 * shapes the replies for charts. CreateACEnergyTimeParams turns the picker selection into a UTC
 * range using GetStartOfDay and GetEndOfDay. GetACsFromSelectedGroup picks the units and
 * CreateGroupACEnergyConsumptionParams bundles them with the range. GetGroupACEnergyConsumption
 * then fetches the data, converts it to rounded kWh, orders week days, gives each unit a legend
 * colour by position and totals it. All callers share one instance and its _policyCTS, so a new
 * group request cancels the previous one. Every service method treats a token-expiry message the
 * same way.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SmartAC.Helper;
using SmartAC.Models.ACServices;
using SmartAC.Models.EnergyModels;
using SmartAC.Services.ACServices;
using SmartAC.Views;
using SmartAC.ViewModels;
using SmartAC.common;
using SmartAC.Resx;
using Syncfusion.SfCalendar.XForms;
using Xamarin.Forms;

namespace SmartAC.Services.EnergyServices
{

    class EnergyServiceManager
    {
        /// <summary>
        /// ParseExact needs the strings built in GetStartOfDay and GetEndOfDay to match this
        /// pattern exactly, so the offset taken from TimezoneOffset.MSOffsetTime must be in a form
        /// that zzz accepts, such as +05:30.
        /// </summary>
        private readonly string dateFormat = "yyyy/MM/dd HH:mm:ss zzz";
        /// <summary>
        /// Created on the first read of Instance. Every caller then shares this object and
        /// therefore the single _policyCTS below.
        /// </summary>
        private static EnergyServiceManager instance;
        /// <summary>
        /// Holds the cancellation source of the group consumption request that is in flight. Each
        /// call replaces it and its finally block sets it back to null.
        /// </summary>
        private CancellationTokenSource _policyCTS;
        public static EnergyServiceManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new EnergyServiceManager();
                }
                return instance;
            }
        }
        /// <summary>
        /// Builds the text for local midnight with the zone's offset, parses it and returns the
        /// same instant in UTC with Kind Utc. For example, day 5 at offset +05:30 gives 18:30 UTC
        /// on day 4.
        /// </summary>
        public DateTime GetStartOfDay(DateTime dateTime, string timezoneName)
        {
            try
            {
                // If the name is unknown or the parse fails, the catch returns midnight with Kind
                // Unspecified and no offset applied.
                var timezoneOffset = TimezoneOffset.MSOffsetTime[timezoneName];
                var output2 = DateTimeOffset.ParseExact(String.Format("{0:D4}/{1:D2}/{2:D2} 00:00:00 {3}", dateTime.Year, dateTime.Month, dateTime.Day, timezoneOffset), dateFormat, CultureInfo.InvariantCulture);
                return output2.UtcDateTime;
            }
            catch (Exception ex)
            {
                // ConvertTimeToUtc in CreateACEnergyTimeParams later treats this Unspecified value
                // as device-local time, so the fallback range follows the phone's own zone.
                return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, 0, 0, 0, 0);
            }
        }

        /// <summary>
        /// Works like GetStartOfDay, but the pattern has no fraction field, so a successful result
        /// ends at 23:59:59.000. The fallback ends at 23:59:59.999.
        /// </summary>
        public DateTime GetEndOfDay(DateTime dateTime, string timezoneName)
        {
            try
            {
                var timezoneOffset = TimezoneOffset.MSOffsetTime[timezoneName];
                var output2 = DateTimeOffset.ParseExact(String.Format("{0:D4}/{1:D2}/{2:D2} 23:59:59 {3}", dateTime.Year, dateTime.Month, dateTime.Day, timezoneOffset), dateFormat, CultureInfo.InvariantCulture);
                return output2.UtcDateTime;
            }
            catch (Exception ex)
            {
                return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, 23, 59, 59, 999);
            }
        }
        /// <summary>
        /// Cancels only the request started by GetGroupACEnergyConsumption. Once that request
        /// finishes, its finally block has nulled the field, so this call does nothing.
        /// </summary>
        public void CancelRequestTask()
        {
            if (_policyCTS != null)
            {
                _policyCTS.Cancel();
            }
        }
        /// <summary>
        /// Returns IsSuccess false when there are no units, no timezone, a failed reply or an
        /// exception. On success, ACEnergyLists holds one entry per returned unit, followed by zero
        /// entries for cache-cleared units.
        /// </summary>
        public async Task<GroupACEnergyConsumption> GetGroupACEnergyConsumption(GroupACEnergyConsumptionParams reqParams, List<string> cacheClearACDeviceUniqueIdList = null)
        {
            // Cancels the earlier request before starting a new one, so a late reply for an old
            // selection is not awaited alongside the new one.
            if (_policyCTS != null)
            {
                _policyCTS.Cancel();
            }
            // The new source's token goes to the service call, so both CancelRequestTask and a
            // newer call can stop this request.
            _policyCTS = Utility.GetTimeoutTokenSource();
            var requestCTS = _policyCTS;
            GroupACEnergyConsumption response = new GroupACEnergyConsumption();
            try
            {
                ACDeviceServices energyService = new ACDeviceServices();
                response.GroupEnergyConsumption = new GroupEnergyConsumptionType();
                response.GroupEnergyConsumption.GroupName = reqParams.GroupName;
                response.GroupEnergyConsumption.ACEnergyLists = new List<ACEnergyConsumptionType>();
                var acNum = 0;

                List<string> acDeviceUniqueIdList = new List<string>();
                foreach (var item in reqParams.AcList)
                {
                    acDeviceUniqueIdList.Add(item.DeviceUniqueId);
                }
                // This check runs before the cache-clear filtering. An empty AcList or a missing
                // timezone fails the call even when some units would have been skipped.
                if (acDeviceUniqueIdList.Count <= 0 || string.IsNullOrEmpty(reqParams.TimeParams.Timezone))
                {
                    response.IsSuccess = false;
                    return response;
                }

                // Units in cacheClearACDeviceUniqueIdList are left out of the request. They are
                // added back after the loop with zero totals.
                if (cacheClearACDeviceUniqueIdList != null && cacheClearACDeviceUniqueIdList.Count > 0)
                {
                    acDeviceUniqueIdList = acDeviceUniqueIdList.Except(cacheClearACDeviceUniqueIdList).ToList();
                }

                // If every unit was removed, no service call is made. Each AcList item gets a zero
                // entry from GetGroupACEnergyConsumptionWithEmptyValue, and the call counts as a
                // success.
                if (!acDeviceUniqueIdList.Any())
                {
                    response.IsSuccess = true;
                    response.GroupEnergyConsumption = GetGroupACEnergyConsumptionWithEmptyValue(reqParams);
                    return response;
                }

                var apiResponse = await energyService.GetGroupACEnergyConsumption(acDeviceUniqueIdList, reqParams, _policyCTS);
                // apiResponse is dereferenced in the condition just before this, so the
                // null-conditional here only protects StatusCode when apiResponse is not null.
                if (!apiResponse.IsSuccess || apiResponse.GroupEnergyConsumption == null)
                {
                    response.IsSuccess = false;
                    response.StatusCode = apiResponse?.StatusCode;
                    return response;
                }
                foreach (ACEnergyConsumptionType acResponse in apiResponse.GroupEnergyConsumption)
                {
                    List<EnergyConsumptionType> energyConsumptionList = new List<EnergyConsumptionType>();
                    double totalConsumption = 0.0;
                    if (acResponse.EnergyConsumption != null)
                    {
                        foreach (EnergyConsumptionType energyConsumption in acResponse.EnergyConsumption)
                        {
                            //Change energy wH to kWh
                            var kwhValue = energyConsumption.Energy / 1000.0 * 100.0;
                            // Rounds to two decimals through hundredths. For example, 1234 Wh
                            // gives 123.4, which rounds to 123 and becomes 1.23 kWh. Math.Round
                            // rounds midpoints to even by default. The total adds up these rounded
                            // values, so it matches the sum of what is displayed.
                            kwhValue = Math.Round(kwhValue);
                            kwhValue = kwhValue / 100.0;

                            energyConsumptionList.Add(new EnergyConsumptionType { Time = energyConsumption.Time, Energy = kwhValue });
                            totalConsumption += kwhValue;
                        }
                        // Reorders week data Monday to Sunday by the Time label. Find returns null
                        // for a missing day, so the list always has seven slots, some possibly
                        // null. Labels outside the seven are dropped, and duplicates keep only the
                        // first match.
                        if (reqParams.Type == "EnergyWeek")
                        {
                            string[] strArray = new string[] { "Mon", "Tue", "Wed", "Thu", "Fri", "Sat", "Sun" };
                            List<EnergyConsumptionType> sortedList = new List<EnergyConsumptionType>();
                            foreach (var day in strArray)
                            {
                                sortedList.Add(energyConsumptionList.Find(i => i.Time == day));
                            }
                            energyConsumptionList = sortedList;
                        }

                    }
                    ACEnergyConsumptionType modifiedACResponse = new ACEnergyConsumptionType();
                    // Takes the display name from the first AcList item with the same device id.
                    string acName = reqParams.AcList.Where(ac => ac.DeviceUniqueId == acResponse.ACDeviceUniqueId).FirstOrDefault().GroupOrAcName;
                    modifiedACResponse.ACName = acName;
                    modifiedACResponse.ACDeviceUniqueId = acResponse.ACDeviceUniqueId;
                    modifiedACResponse.EnergyConsumption = energyConsumptionList;
                    // The colour comes from the unit's position in the service reply. acNum keeps
                    // counting into the cache-cleared entries below, so no two entries share an
                    // index.
                    modifiedACResponse.LegendColor = Color.FromHex(Utility.GetHexColorByIndex(acNum));
                    modifiedACResponse.TotalACEnergyConsumption = totalConsumption;
                    response.GroupEnergyConsumption.ACEnergyLists.Add(modifiedACResponse);
                    acNum++;
                }

                //Update the Total Group Energy Consumption
                double totalGroupConsumption = 0;
                // Adds up the per-unit totals, which are already rounded. For example, 1.23 and
                // 0.45 give 1.68.
                foreach (ACEnergyConsumptionType modifiedACResponse in response.GroupEnergyConsumption.ACEnergyLists)
                {
                    totalGroupConsumption = totalGroupConsumption + modifiedACResponse.TotalACEnergyConsumption;
                }
                response.GroupEnergyConsumption.TotalGroupEnergyConsumption = totalGroupConsumption;
                response.IsSuccess = true;
                //When it was empty cache data too.
                if (cacheClearACDeviceUniqueIdList != null && cacheClearACDeviceUniqueIdList.Count > 0)
                {
                    // acDeviceUniqueIdList no longer holds any cache-cleared id, so this Except
                    // yields every distinct cache-cleared id. Only ids present in AcList get an
                    // entry. That entry has a zero total and no EnergyConsumption list.
                    foreach (var emptyACId in cacheClearACDeviceUniqueIdList.Except(acDeviceUniqueIdList).ToList())
                    {
                        if (reqParams.AcList.Where(ac => ac.DeviceUniqueId == emptyACId).Any())
                        {
                            ACEnergyConsumptionType modifiedACResponse = new ACEnergyConsumptionType();
                            string acName = reqParams.AcList.Where(ac => ac.DeviceUniqueId == emptyACId).FirstOrDefault().GroupOrAcName;
                            modifiedACResponse.ACName = acName;
                            modifiedACResponse.ACDeviceUniqueId = emptyACId;
                            modifiedACResponse.LegendColor = Color.FromHex(Utility.GetHexColorByIndex(acNum));
                            modifiedACResponse.TotalACEnergyConsumption = 0;
                            response.GroupEnergyConsumption.ACEnergyLists.Add(modifiedACResponse);
                            acNum++;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Handles a token-expiry message only on its first occurrence: it alerts, sets
                // App.IsTokenExpired and opens the login page. Later expiry errors are silent, and
                // any other message goes to Utility.HandleException.
                response.IsSuccess = false;
                if (!string.IsNullOrEmpty(ex.Message))
                {
                    if ((ex.Message.Contains(AppResources.TokenExpired))
                      && App.IsTokenExpired == false)
                    {
                        BasePageModel.ShowAlert(ex.Message);
                        App.IsTokenExpired = true;
                        ((App)Xamarin.Forms.Application.Current).InitializeLoginPage();
                        return response;
                    }
                    else if (!ex.Message.Contains(AppResources.TokenExpired))
                    {

                        Utility.HandleException(ex);
                    }
                }
            }
            finally
            {
                // Runs after every return, including the early ones. The field is cleared only if
                // no newer call has replaced it, and this call's own source is released.
                if (_policyCTS == requestCTS)
                {
                    _policyCTS = null;
                }
                requestCTS.Dispose();
            }

            return response;
        }


        /// <summary>
        /// Unlike GetGroupACEnergyConsumption, this skips group-header rows before checking for an
        /// empty list. On success, the service's response object replaces the local one.
        /// </summary>
        public async Task<EnergyClearResponse> ClearACEnergyData(GroupACEnergyConsumptionParams reqParams)
        {
            EnergyClearResponse response = new EnergyClearResponse();
            try
            {
                List<string> acDeviceUniqueIdList = reqParams.AcList.Where(x => x.IsGroupHeader == false).Select(x => x.DeviceUniqueId).ToList();
                if (acDeviceUniqueIdList.Count <= 0 || string.IsNullOrEmpty(reqParams.TimeParams.Timezone))
                {
                    response.IsSuccess = false;
                    return response;
                }
                ACDeviceServices energyService = new ACDeviceServices();
                response = await energyService.ClearACEnergyData(acDeviceUniqueIdList, reqParams.Type, reqParams.TimeParams.FromUtcTime, reqParams.TimeParams.ToUtcTime, reqParams.TimeParams.Timezone);
            }
            catch (Exception ex)
            {
                response.IsSuccess = false;
                if (!string.IsNullOrEmpty(ex.Message))
                {
                    if ((ex.Message.Contains(AppResources.TokenExpired))
                    && App.IsTokenExpired == false)
                    {
                        BasePageModel.ShowAlert(ex.Message);
                        App.IsTokenExpired = true;
                        ((App)Xamarin.Forms.Application.Current).InitializeLoginPage();
                        return response;
                    }
                    else if (!ex.Message.Contains(AppResources.TokenExpired))
                    {
                        Utility.HandleException(ex);
                    }
                }
            }
            return response;
        }

        /// <summary>
        /// The id list is built the same way as in ClearACEnergyData. An empty list or missing
        /// timezone also sets StatusCode to ACListIsEmpty, which callers can test.
        /// </summary>
        public async Task<EnergyExportResponse> ExportACEnergyData(string userName, Guid brandId, GroupACEnergyConsumptionParams reqParams, string exportToEmail)
        {
            EnergyExportResponse response = new EnergyExportResponse();
            try
            {
                List<string> acDeviceUniqueIdList = reqParams.AcList.Where(x => x.IsGroupHeader == false).Select(x => x.DeviceUniqueId).ToList();
                if (acDeviceUniqueIdList.Count <= 0 || string.IsNullOrEmpty(reqParams.TimeParams.Timezone))
                {
                    response.IsSuccess = false;
                    // This is the only early failure in the class that sets a StatusCode.
                    response.StatusCode = "ACListIsEmpty";
                    return response;
                }
                ACDeviceServices energyService = new ACDeviceServices();
                response = await energyService.ExportACEnergyData(userName, brandId, acDeviceUniqueIdList, reqParams, exportToEmail);
            }
            catch (Exception ex)
            {
                response.IsSuccess = false;
                if (!string.IsNullOrEmpty(ex.Message))
                {
                    if ((ex.Message.Contains(AppResources.TokenExpired))
                      && App.IsTokenExpired == false)
                    {
                        BasePageModel.ShowAlert(ex.Message);
                        App.IsTokenExpired = true;
                        ((App)Xamarin.Forms.Application.Current).InitializeLoginPage();
                        return response;
                    }
                    else if (!ex.Message.Contains(AppResources.TokenExpired))
                    {
                        Utility.HandleException(ex);
                    }
                }
            }
            return response;
        }

        /// <summary>
        /// Reads candidate units only from acEnergyGroupList[1], so the collection must hold at
        /// least two groups. Every branch except the allEstias one and ACModelId "4" keeps only
        /// units whose LorsaviaVersion reports IsEnergySupported.
        /// </summary>
        public List<HomeAcBindableGroup> GetACsFromSelectedGroup(HomeAcBindableGroup selectedItemListView, ObservableCollection<EnergyAcBindableGroup> acEnergyGroupList)
        {
            List<HomeAcBindableGroup> result = new List<HomeAcBindableGroup>();
            if (selectedItemListView.IsGroupHeader == true && selectedItemListView.GroupName.Equals(AppResources.allACs))
            {

                foreach (HomeAcBindableGroup ac in acEnergyGroupList[1])
                {
                    LorsaviaVersion lorsaviaVersion = new LorsaviaVersion(ac.MeritFeature, ac.ACModelId);
                    if (lorsaviaVersion.IsEnergySupported == true)
                    {
                        result.Add(ac);
                    }
                }
            }
            else if (selectedItemListView.IsGroupHeader == true && selectedItemListView.GroupName.Equals(AppResources.allEstias))
            {
                foreach (HomeAcBindableGroup ac in acEnergyGroupList[1])
                {
                    result.Add(ac);
                }

            }
            else if (selectedItemListView.IsGroupHeader == true)
            {
                foreach (HomeAcBindableGroup ac in acEnergyGroupList[1].Where(ac => ac.GroupName == selectedItemListView.GroupName))
                {
                    LorsaviaVersion lorsaviaVersion = new LorsaviaVersion(ac.MeritFeature, ac.ACModelId);
                    if (lorsaviaVersion.IsEnergySupported == true)
                    {
                        result.Add(ac);
                    }
                }
            }
            else if (selectedItemListView.ACModelId.Equals("4"))
            {
                result.Add(selectedItemListView);
            }
            else
            {
                LorsaviaVersion lorsaviaVersion = new LorsaviaVersion(selectedItemListView.MeritFeature, selectedItemListView.ACModelId);
                if (lorsaviaVersion.IsEnergySupported == true)
                {
                    result.Add(selectedItemListView);
                }
            }
            return result;
        }


        /// <summary>
        /// Only copies the arguments into a request object. Type is compared with the string
        /// EnergyWeek in GetGroupACEnergyConsumption.
        /// </summary>
        public GroupACEnergyConsumptionParams CreateGroupACEnergyConsumptionParams(string groupName, string type, List<HomeAcBindableGroup> acList, ACEnergyTimeParams timeParams)
        {
            return new GroupACEnergyConsumptionParams
            {
                GroupName = groupName,
                AcList = acList,
                TimeParams = timeParams,
                Type = type
            };
        }

        /// <summary>
        /// Expects selectedDate as [year, month name, day]. The year tab reads only [0] and the
        /// month tab reads [0] and [1]. On an exception the returned object keeps unset fields, so
        /// a later call that sees an empty Timezone fails early.
        /// </summary>
        public async Task<ACEnergyTimeParams> CreateACEnergyTimeParams(EnergyTabEnum selectedTab, ObservableCollection<object> selectedDate, SelectionRange selectedWeekRange)
        {
            var timeParams = new ACEnergyTimeParams();
            try 
            {
                var timezone = Constants.timeZoneName; //getting timezone name from constant
                // The service value is stored in Constants.timeZoneName only when it is non-empty
                // and the constant is still empty. If it stays empty, the day functions fall back
                // to device-local time and Timezone stays empty.
                if (string.IsNullOrEmpty(timezone))
                {
                    //if the timezone value is null, call the webserive with consumer id
                    SolvimexACRequest request = new SolvimexACRequest();
                    request.consumerId = Constants.consumerId;
                   
                    var response = await ACServiceManager.Instance.GetConsumerACMapping(request);
                    if (response.IsSuccess && response.ResObj != null && response.ResObj.Count > 0)
                    {
                        //Get the timezone value from the service response
                        if (!string.IsNullOrEmpty(response.ResObj[0].TimeZone) && string.IsNullOrEmpty(Constants.timeZoneName))
                        {
                            Constants.timeZoneName = response.ResObj[0].TimeZone;
                        }
                        timezone = Constants.timeZoneName;
                    }
                }

                // Every branch below overwrites both values, so Now only serves as an initial
                // value.
                DateTime fromUtcTime = DateTime.Now;
                DateTime toUtcTime = DateTime.Now;
                if (selectedTab == EnergyTabEnum.Day)
                {
                    var tempYear = 0;
                    // A failed TryParse leaves 0, and new DateTime with year or day 0 throws
                    // ArgumentOutOfRangeException, which the catch sends to
                    // Utility.HandleException. The month enum's numeric value is used as the month
                    // number.
                    Int32.TryParse(selectedDate[0].ToString(), out tempYear);
                    var tempMonth = (int)Enum.Parse(typeof(EnergyMonthEnum), selectedDate[1].ToString());
                    var tempDay = 0;
                    Int32.TryParse(selectedDate[2].ToString(), out tempDay);
                    fromUtcTime = GetStartOfDay(new DateTime(tempYear, tempMonth, tempDay), timezone);
                    toUtcTime = GetEndOfDay(new DateTime(tempYear, tempMonth, tempDay), timezone);
                }
                else if (selectedTab == EnergyTabEnum.Week)
                {
                    if (selectedWeekRange == null)
                    {
                        // With no range chosen yet, the week is taken from
                        // CalendarPopupPage.GetTotalWeekDays for the current date.
                        selectedWeekRange = CalendarPopupPage.GetTotalWeekDays(DateTime.Now);
                    }
                    fromUtcTime = GetStartOfDay(selectedWeekRange.StartDate, timezone);
                    toUtcTime = GetEndOfDay(selectedWeekRange.EndDate, timezone);
                }
                else if (selectedTab == EnergyTabEnum.Month)
                {
                    var tempYear = 0;
                    Int32.TryParse(selectedDate[0].ToString(), out tempYear);
                    var tempMonth = (int)Enum.Parse(typeof(EnergyMonthEnum), selectedDate[1].ToString());
                    // Gives the last day of the month, for example 29 for month 2 of a leap year
                    // or 30 for month 4.
                    var totalDaysInMonth = DateTime.DaysInMonth(tempYear, tempMonth);
                    fromUtcTime = GetStartOfDay(new DateTime(tempYear, tempMonth, 1), timezone);
                    toUtcTime = GetEndOfDay(new DateTime(tempYear, tempMonth, totalDaysInMonth), timezone);
                }
                else
                {
                    var tempYear = 0;
                    Int32.TryParse(selectedDate[0].ToString(), out tempYear);
                    // December always has 31 days, so this range always ends on 31 December.
                    var totalDaysInYear = DateTime.DaysInMonth(tempYear, 12);
                    fromUtcTime = GetStartOfDay(new DateTime(tempYear, 1, 1), timezone);
                    toUtcTime = GetEndOfDay(new DateTime(tempYear, 12, totalDaysInYear), timezone);
                }

                // On success the values already have Kind Utc and pass through unchanged. Only the
                // Unspecified fallback values are shifted from device-local time. The o format
                // writes ISO 8601 with a Z suffix for Utc values.
                timeParams.FromUtcTime = TimeZoneInfo.ConvertTimeToUtc(fromUtcTime).ToString("o");
                timeParams.ToUtcTime = TimeZoneInfo.ConvertTimeToUtc(toUtcTime).ToString("o");
                timeParams.Timezone = timezone;
            }
            catch (Exception ex)
            {
                // Uses the same token-expiry handling as the other methods, but since there is no
                // IsSuccess flag, callers only see unset fields.
                if (!string.IsNullOrEmpty(ex.Message))
                {
                    if ((ex.Message.Contains(AppResources.TokenExpired))
                      && App.IsTokenExpired == false)
                    {
                        BasePageModel.ShowAlert(ex.Message);
                        App.IsTokenExpired = true;
                        ((App)Xamarin.Forms.Application.Current).InitializeLoginPage();
                        return timeParams;
                    }
                    else if (!ex.Message.Contains(AppResources.TokenExpired))
                    {

                        Utility.HandleException(ex);
                    }
                }
            }
            return timeParams;
        }

        /// <summary>
        /// Build group Ac energy consumption as empty aganist not available   
        /// </summary>
        public GroupEnergyConsumptionType GetGroupACEnergyConsumptionWithEmptyValue(GroupACEnergyConsumptionParams reqParams)
        {
            // Used when no unit was sent to the service. It makes one zero entry for every AcList
            // item, coloured by position from index 0 onward, with no device id and no
            // EnergyConsumption list.
            GroupEnergyConsumptionType groupEnergyConsumption = new GroupEnergyConsumptionType();
            groupEnergyConsumption.GroupName = reqParams.GroupName;
            groupEnergyConsumption.ACEnergyLists = new List<ACEnergyConsumptionType>();
            groupEnergyConsumption.TotalGroupEnergyConsumption = 0;
            var acNumber = 0;
            foreach (HomeAcBindableGroup acItem in reqParams.AcList)
            {
                ACEnergyConsumptionType embtyACConsumption = new ACEnergyConsumptionType();
                embtyACConsumption.ACName = acItem.GroupOrAcName;
                embtyACConsumption.LegendColor = Color.FromHex(Utility.GetHexColorByIndex(acNumber));
                embtyACConsumption.TotalACEnergyConsumption = 0;
                groupEnergyConsumption.ACEnergyLists.Add(embtyACConsumption);
                acNumber += 1;
            }
            return groupEnergyConsumption;
        }
    }

}
