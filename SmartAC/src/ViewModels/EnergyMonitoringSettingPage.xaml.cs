/*
 * Drives an energy-monitoring screen that holds a selected period (a tab plus a date), a selected
 * group or AC, and a chart of per-AC energy series with legends and a total. Tab changes, day
 * stepping, AC selection and navigation results all lead to UpdateEnergyMonitoringPage, which
 * refreshes the date label and then starts GetAndDisplayEnergyData. That method builds a request
 * through EnergyServiceManager and skips it when it matches the cached previous request. Otherwise
 * it clears the chart, fetches, and passes the result to UpdateACEnergyChartUI. The AC list,
 * display type and date or week choices are read in OnNavigatedTo, using parameter names that
 * match the ones sent to the picker pages.
 */
using System;
using Xamarin.Forms;
using SmartAC.ViewModels;
using SmartAC.Helper;
using System.Linq;
using Xamarin.Forms.Internals;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Input;
using Prism.Navigation;
using System.Threading.Tasks;
using System.Globalization;
using Prism.Mvvm;
using Prism.Commands;
using SmartAC.Resx;
using SmartAC.Models.EnergyModels;
using SmartAC.Models.ACServices;
using SmartAC.Models.EstiaModels;
using SmartAC.Services.EnergyServices;
using SmartAC.Views;
using Syncfusion.SfChart.XForms;

namespace SmartAC.ViewModels
{

    /// <summary>
    /// Energy monitoring page view model for binding
    /// </summary>
    public class EnergyMonitoringPageViewModel : BindableBase, INavigationAware
    {
        #region fields
        private Prism.Navigation.INavigationService _navigationServices;
        private IList _ribbonOptions;
        private bool _isBusy;
        private ICommand _optionSelectionChangedCommand;
        private ObservableCollection<EnergyLegendModel> _energyLegends;
        private string _title = AppResources.EnergyMonitoring;
        // Up/Down time value
        protected ObservableCollection<object> SelectedDate;
        // time string to show
        private string _selectedDateDisplay;
        // Total energy consumption(kWh)
        private double? _totalEnergyConsumption;
        /// <summary>
        /// Bound to the chart; it is cleared and refilled in place rather than replaced, so the
        /// same collection object stays bound.
        /// </summary>
        private ChartSeriesCollection _chartSeriesCollection = new ChartSeriesCollection();
        private bool _isAcpopupLayoutVisible;
        private string _dropDownIcon = "drop_down";
        /// <summary>
        /// Holds two sections built in OnNavigatedTo: "Group" entries first, then "AC" or "ESTIA"
        /// entries.
        /// </summary>
        private ObservableCollection<EnergyAcBindableGroup> _acEnergyGroupList = new ObservableCollection<EnergyAcBindableGroup>();

        private HomeAcBindableGroup _selectedACItemListView;

        /// <summary>
        /// Drives how UpOrDownSelectedDate steps, how UpdateSelectedDateDisplay formats, and the
        /// request type string, e.g. "EnergyDay" for the Day tab.
        /// </summary>
        protected EnergyTabEnum SelectedTab;

        /// <summary>
        /// Computed in UpdateSelectedDateDisplay for the Week tab, or taken from navigation
        /// parameters; it is the value CalendarCommand sends to the week picker.
        /// </summary>
        protected Syncfusion.SfCalendar.XForms.SelectionRange SelectedWeekRange;

        /// <summary>
        /// Last successful fetch result; reset to null before every fetch and set only on success,
        /// so a failed fetch never counts as a cache hit.
        /// </summary>
        protected GroupEnergyConsumptionType cacheGroupEnergyConsumption;

        // Cache data for if reqParam is the same
        protected GroupACEnergyConsumptionParams cacheGroupACEnergyConsumptionParams;

        /// <summary>
        /// Static, so shared by every instance of this view model; this file only reads these two
        /// values, in GetAndDisplayEnergyData.
        /// </summary>
        public static DateTime? clearEnergyDateTime;
        public static List<string> cacheClearACDeviceUniqueIdList;

        /// <summary>
        /// Length in seconds of the window after clearEnergyDateTime during which
        /// cacheClearACDeviceUniqueIdList is passed with each fetch.
        /// </summary>
        protected const int CLEAR_ENERGY_NO_OPS_SECONDS = 60;

        /// <summary>
        /// Chart style chosen in OnNavigatedTo from application properties; when no stored value
        /// exists it keeps its default enum value.
        /// </summary>
        protected EnergyDisplayTypeEnum energyDisplayType;

        protected ACTypeTabEnum SelectedACTypeTab;
        #endregion
        #region properties
        /// <summary>
        /// Starts as the localized page title and is replaced by the selected group or AC name once
        /// one is chosen.
        /// </summary>
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
                RaisePropertyChanged(nameof(Title));
            }
        }
        public ChartSeriesCollection ChartSeriesCollection
        {
            get
            {
                return _chartSeriesCollection;
            }
            set
            {
                _chartSeriesCollection = value;
                RaisePropertyChanged(nameof(ChartSeriesCollection));
            }
        }


        /// <summary>
        /// Filled in the constructor with EnergyTabEnum names in declaration order, so a ribbon
        /// index maps to the enum value with that number.
        /// </summary>
        public IList RibbonOptions
        {
            get
            {
                return _ribbonOptions;
            }
            set
            {
                SetProperty(ref _ribbonOptions, value);
            }
        }

        /// <summary>
        /// Is busy indicator
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            // Skips the notification when the value is unchanged, so repeated false assignments in
            // GetAndDisplayEnergyData raise no extra events.
            set
            {
                if (_isBusy == value)
                    return;

                _isBusy = value;
                RaisePropertyChanged(nameof(IsBusy));
            }
        }

        public ICommand OptionSelectionChangedCommand
        {
            get
            {
                return _optionSelectionChangedCommand;
            }
            set
            {
                SetProperty(ref _optionSelectionChangedCommand, value);
            }
        }

        public ObservableCollection<EnergyLegendModel> EnergyLegends
        {
            get
            {
                return _energyLegends;
            }
            set
            {
                _energyLegends = value;
                RaisePropertyChanged(nameof(EnergyLegends));
            }
        }

        public string SelectedDateDisplay
        {
            get
            {
                return _selectedDateDisplay;
            }
            set
            {
                _selectedDateDisplay = value;
                RaisePropertyChanged(nameof(SelectedDateDisplay));
            }
        }

        public double? TotalEnergyConsumption
        {
            get
            {
                return _totalEnergyConsumption;
            }
            // Set to null by ClearChartDisplay and to the group total by UpdateACEnergyChartUI;
            // the equality guard avoids notifying on unchanged values.
            set
            {
                if (_totalEnergyConsumption == value)
                    return;

                _totalEnergyConsumption = value;
                RaisePropertyChanged(nameof(TotalEnergyConsumption));
            }
        }

        public string DropDownIcon
        {
            get { return _dropDownIcon; }
            set
            {
                _dropDownIcon = value;
                RaisePropertyChanged(nameof(DropDownIcon));
            }
        }
        public bool IsAcPopupLayoutVisible
        {
            get { return _isAcpopupLayoutVisible; }
            set
            {
                _isAcpopupLayoutVisible = value;
                RaisePropertyChanged(nameof(IsAcPopupLayoutVisible));
            }
        }

        /// <summary>
        /// Current group or AC entry; while it is null, GetAndDisplayEnergyData returns without
        /// fetching.
        /// </summary>
        public HomeAcBindableGroup SelectedACItemListView
        {
            set
            {
                _selectedACItemListView = value;
                RaisePropertyChanged(nameof(SelectedACItemListView));
            }
            get
            {
                return _selectedACItemListView;
            }
        }

        public ObservableCollection<EnergyAcBindableGroup> AcEnergyGroupList
        {
            set
            {
                _acEnergyGroupList = value;
                RaisePropertyChanged(nameof(AcEnergyGroupList));
            }
            get
            {
                return _acEnergyGroupList;
            }
        }

        public DelegateCommand EnergySettingCommand { get; set; }
        public DelegateCommand CalendarEventCommand { get; set; }
        public ICommand ACItemSelectedCommand { get; set; }
        public ICommand ChangeDayCommand { get; set; }

        public ICommand DropDownCommand { get; set; }
        #endregion


        /// <summary>
        /// Energy monitoring page view model constructor
        /// </summary>
        /// <param name="navigationService"></param>
        public EnergyMonitoringPageViewModel(INavigationService navigationService)
        {
            _navigationServices = navigationService;
            CalendarEventCommand = new DelegateCommand(CalendarCommand);
            EnergySettingCommand = new DelegateCommand(EnergySettingClicked);
            ChangeDayCommand = new DelegateCommand<string>(ChangeDayCommandClicked);
            DropDownCommand = new DelegateCommand(ShowAcList);
            ACItemSelectedCommand = new DelegateCommand(ACItemSelectedHandler);
            List<string> ribbonOptions = new List<string>();
            // Enum.GetValues returns values in numeric order, which is the order of the ribbon
            // options.
            foreach (EnergyTabEnum value in Enum.GetValues(typeof(EnergyTabEnum)))
            {
                ribbonOptions.Add(value.ToString());
            }
            RibbonOptions = ribbonOptions;
            // Must run before TabChangedCommand, because UpdateSelectedDateDisplay indexes into
            // SelectedDate.
            InitializeSelectedDate();
            // Selects tab 0 and refreshes the label. No AC is selected yet at construction, so the
            // fetch ends early, after its network check.
            TabChangedCommand(0);
            // Assigned after the initial call so the ribbon binding only reaches TabChangedCommand
            // for later user changes.
            OptionSelectionChangedCommand = new DelegateCommand<object>(TabChangedCommand);
        }

        /// <summary>
        /// Applies the entry chosen in the AC popup. It proceeds only if GetACsFromSelectedGroup
        /// resolves the entry to at least one AC; otherwise it shows the unsupported-model alert
        /// and keeps the previous selection's title and chart.
        /// </summary>
        private void ACItemSelectedHandler()
        {
            try
            {
                if (!Utility.IsNetworkAvilable())
                {
                    Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                    return;
                }

                // An entry resolving to zero ACs would produce only the unsupported-model branch
                // in GetAndDisplayEnergyData, so it is rejected here before the popup closes.
                if (EnergyServiceManager.Instance.GetACsFromSelectedGroup(SelectedACItemListView, AcEnergyGroupList).Count > 0)
                {
                    Title = SelectedACItemListView.GroupOrAcName;
                    common.Constants.ACtargetID = SelectedACItemListView.DeviceUniqueId;
                    DropDownIcon = "drop_down";
                    IsAcPopupLayoutVisible = false;
                    // Forced, so choosing the same entry again still reloads instead of hitting
                    // the request cache.
                    UpdateEnergyMonitoringPage(true);
                }
                else
                {
                    BasePageModel.ShowAlert(AppResources.EnergyAcModelNotSupport);
                }
            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }

        /// <summary>
        /// Toggles the AC popup. The icon name doubles as the open/closed state: "drop_down" means
        /// closed and "drop_up" means open. Any other icon value leaves both unchanged.
        /// </summary>
        private void ShowAcList()
        {
            try
            {
                if (DropDownIcon.Equals("drop_down"))
                {
                    DropDownIcon = "drop_up";
                    IsAcPopupLayoutVisible = true;
                }
                else if (DropDownIcon.Equals("drop_up"))
                {
                    DropDownIcon = "drop_down";
                    IsAcPopupLayoutVisible = false;
                }
            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }

        /// <summary>
        /// Builds the same three-string form used everywhere for SelectedDate from today's local
        /// date, e.g. the 5th day of March gives year, "Mar", "05".
        /// </summary>
        private void InitializeSelectedDate()
        {
            ObservableCollection<object> setDateParams = new ObservableCollection<object>();
            setDateParams.Add(DateTime.Now.Date.Year.ToString());
            // GetMonthName with the invariant culture gives the English month name; its first
            // three letters match the EnergyMonthEnum names parsed later.
            setDateParams.Add(CultureInfo.InvariantCulture.DateTimeFormat.GetMonthName(DateTime.Now.Date.Month).Substring(0, 3));
            setDateParams.Add(DateTime.Now.Date.Day.ToString("00"));
            SelectedDate = setDateParams;
        }

        /// <summary>
        /// Steps the period by the command parameter, which is the text "-1" or "1"; int.Parse
        /// throws on anything non-numeric and this method has no catch. The refresh is not forced,
        /// so the cache still applies.
        /// </summary>
        private void ChangeDayCommandClicked(string param)
        {
            int direction = int.Parse(param);   //-1 or 1
            UpOrDownSelectedDate(direction);
            UpdateEnergyMonitoringPage(false);
        }

        /// <summary>
        /// Moves SelectedDate one period forward or back according to SelectedTab: a year, a month,
        /// seven days, or one day. It does nothing unless SelectedDate holds exactly three parts.
        /// </summary>
        private void UpOrDownSelectedDate(int direction = 1)
        {
            if (SelectedDate.Count == 3)
            {
                int.TryParse(SelectedDate[0].ToString(), out int year);
                EnergyMonthEnum monthEnum = (EnergyMonthEnum)Enum.Parse(typeof(EnergyMonthEnum), SelectedDate[1].ToString());
                int.TryParse(SelectedDate[2].ToString(), out int day);

                int month = (int)monthEnum;
                DateTime selectedDate = new DateTime(year, month, day, 0, 0, 0, 0);
                if (SelectedTab == EnergyTabEnum.Year)
                {
                    selectedDate = selectedDate.AddYears(direction);
                }
                else if (SelectedTab == EnergyTabEnum.Month)
                {
                    // AddMonths clamps to the last valid day, e.g. the 31st of January plus one
                    // month gives the last day of February, so stepping back afterwards does not
                    // return to the 31st.
                    selectedDate = selectedDate.AddMonths(direction);
                }
                else if (SelectedTab == EnergyTabEnum.Week)
                {
                    // A week step keeps the same weekday; UpdateSelectedDateDisplay later expands
                    // it to the whole week through GetTotalWeekDays.
                    selectedDate = selectedDate.AddDays(7 * direction);
                }
                else if (SelectedTab == EnergyTabEnum.Day)
                {
                    selectedDate = selectedDate.AddDays(direction);
                }


                // Reset selecteddate
                ObservableCollection<object> setDateParams = new ObservableCollection<object>();
                setDateParams.Add(selectedDate.Year.ToString());
                setDateParams.Add(CultureInfo.InvariantCulture.DateTimeFormat.GetMonthName(selectedDate.Month).Substring(0, 3));
                setDateParams.Add(selectedDate.Day.ToString("00"));
                // A new collection is assigned rather than editing the old one in place, which
                // matters because the old collection may already have been handed to a picker
                // page.
                SelectedDate = setDateParams;
            }

        }

        /// <summary>
        /// Opens the settings page with the last request parameters. These are null if no fetch has
        /// been attempted yet.
        /// </summary>
        private void EnergySettingClicked()
        {
            NavigationParameters navParams = new NavigationParameters();
            navParams.Add("GroupACEnergyConsumptionParams", cacheGroupACEnergyConsumptionParams);
            _navigationServices.NavigateAsync("EnergyMonitoringSettingPage", navParams);
        }

        /// <summary>
        /// The Week tab opens a range calendar seeded with SelectedWeekRange. Every other tab opens
        /// a picker seeded with SelectedDate and the tab name as PickerType. OnNavigatedTo reads
        /// keys with the same names.
        /// </summary>
        private void CalendarCommand()
        {
            if (SelectedTab == EnergyTabEnum.Week)
            {
                NavigationParameters calendarPopupPageParams = new NavigationParameters();
                calendarPopupPageParams.Add("SelectedWeekRange", SelectedWeekRange);
                _navigationServices.NavigateAsync("CalendarPopupPage", calendarPopupPageParams);
            }
            else
            {
                NavigationParameters calendarPopupPageParams = new NavigationParameters();

                calendarPopupPageParams.Add("SelectedDate", SelectedDate);
                calendarPopupPageParams.Add("PickerType", SelectedTab.ToString());

                _navigationServices.NavigateAsync("CustomDatePickerPopupPage", calendarPopupPageParams);
            }
        }

        /// <summary>
        /// Formats SelectedDateDisplay for the current tab: "yyyy", "yyyy/MM" or "yyyy/MM/dd". In
        /// the Week branch it also recomputes SelectedWeekRange, which CalendarCommand and
        /// CreateACEnergyTimeParams then use.
        /// </summary>
        private void UpdateSelectedDateDisplay()
        {
            if (SelectedTab == EnergyTabEnum.Year)
            {
                string year = SelectedDate[0].ToString();
                SelectedDateDisplay = year;
            }
            else if (SelectedTab == EnergyTabEnum.Month)
            {
                string year = SelectedDate[0].ToString();
                int month = (int)Enum.Parse(typeof(EnergyMonthEnum), SelectedDate[1].ToString());
                SelectedDateDisplay = year + "/" + month.ToString("00");
            }
            else if (SelectedTab == EnergyTabEnum.Day)
            {
                string year = SelectedDate[0].ToString();
                int month = (int)Enum.Parse(typeof(EnergyMonthEnum), SelectedDate[1].ToString());
                string day = SelectedDate[2].ToString();
                // The day part is used as stored, already zero-padded to two digits.
                SelectedDateDisplay = year + "/" + month.ToString("00") + "/" + day;
            }
            else
            {
                int.TryParse(SelectedDate[0].ToString(), out int year);
                EnergyMonthEnum monthEnum = (EnergyMonthEnum)Enum.Parse(typeof(EnergyMonthEnum), SelectedDate[1].ToString());
                int.TryParse(SelectedDate[2].ToString(), out int day);
                int month = (int)monthEnum;
                DateTime selectedDate = new DateTime(year, month, day, 0, 0, 0, 0);
                // The full week containing the selected day comes from
                // CalendarPopupPage.GetTotalWeekDays; the weekday the week starts on is decided
                // there.
                SelectedWeekRange = CalendarPopupPage.GetTotalWeekDays(selectedDate);

                string endDateString = "";
                // The end date shows only the parts that differ from the start. A week crossing a
                // year shows "yyyy/MM/dd", one crossing a month shows "MM/dd", and otherwise only
                // "dd", e.g. a start on the 3rd and an end on the 9th of the same month gives
                // ".../03-09".
                if (SelectedWeekRange.StartDate.Year != SelectedWeekRange.EndDate.Year)
                {
                    endDateString = SelectedWeekRange.EndDate.Year + "/" + SelectedWeekRange.EndDate.Month.ToString("00") + "/" + SelectedWeekRange.EndDate.Day.ToString("00");
                }
                else if (SelectedWeekRange.StartDate.Month != SelectedWeekRange.EndDate.Month)
                {
                    endDateString = SelectedWeekRange.EndDate.Month.ToString("00") + "/" + SelectedWeekRange.EndDate.Day.ToString("00");
                }
                else
                {
                    endDateString = SelectedWeekRange.EndDate.Day.ToString("00");
                }
                SelectedDateDisplay = SelectedWeekRange.StartDate.Year + "/" + SelectedWeekRange.StartDate.Month.ToString("00") + "/" + SelectedWeekRange.StartDate.Day.ToString("00") + "-" + endDateString;
            }
        }

        /// <summary>
        /// Handling for refresh user interface for Energy Monitoring page
        /// </summary>
        /// <param name="isForceUpdate">Whether to reload even if the cached request is the same, default is false</param>
        /// <returns></returns>
        public void UpdateEnergyMonitoringPage(bool isForceUpdate = false)
        {
            //update selecteddate lable
            UpdateSelectedDateDisplay();

            // The returned task is not awaited, so this method returns once the fetch has started.
            // Errors are handled by that method's own catch.
            GetAndDisplayEnergyData(isForceUpdate);
        }

        /// <summary>
        /// Empties the series collection in place, drops the legends and nulls the total.
        /// UpdateACEnergyChartUI only appends, so every caller clears first.
        /// </summary>
        protected void ClearChartDisplay()
        {
            if (ChartSeriesCollection != null)
            {
                ChartSeriesCollection.Clear();
            }
            if (EnergyLegends != null)
            {
                EnergyLegends.Clear();
                EnergyLegends = null;
            }
            this.TotalEnergyConsumption = null;
        }

        /// <summary>
        /// Fetches energy data for the current tab, date and selection and draws it. The sequence
        /// is: network check, request build, cache comparison, clear, fetch, then draw or offer a
        /// retry. The retry calls this method again with isForceUpdate true. IsBusy is reset in the
        /// finally block on every exit path.
        /// </summary>
        protected virtual async Task GetAndDisplayEnergyData(bool isForceUpdate = false)
        {
            try
            {
                if (!Utility.IsNetworkAvilable())
                {
                    Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                    return;
                }

                if (SelectedACItemListView == null)
                {
                    return;
                }

                IsBusy = true;

                string energyType = "Energy" + SelectedTab.ToString();
                // Expands the selected group or AC into the list of ACs to query; an empty list
                // leads to the unsupported-model branch below.
                List<HomeAcBindableGroup> acList = EnergyServiceManager.Instance.GetACsFromSelectedGroup(SelectedACItemListView, AcEnergyGroupList);

                ACEnergyTimeParams timeParams = await EnergyServiceManager.Instance.
                    CreateACEnergyTimeParams(SelectedTab, SelectedDate, SelectedWeekRange);

                GroupACEnergyConsumptionParams reqParams = EnergyServiceManager.Instance.CreateGroupACEnergyConsumptionParams
                    (SelectedACItemListView.GroupName, energyType, acList, timeParams);

                if (SelectedACTypeTab == ACTypeTabEnum.ESTIA)
                {
                    reqParams.IsEstia = true;
                }
                else
                {
                    reqParams.IsEstia = false;
                }

                if (acList.Count > 0)
                {

                    // The cache is used only when a previous request exists, its result was
                    // successful, and no forced reload was asked for.
                    if (cacheGroupACEnergyConsumptionParams != null && cacheGroupEnergyConsumption != null && isForceUpdate == false)
                    {


                        IEnumerable<string> cacheParamIds = cacheGroupACEnergyConsumptionParams.AcList.Where(x => x.IsGroupHeader == false).Select(x => x.DeviceUniqueId);
                        IEnumerable<string> requestParamIds = reqParams.AcList.Where(x => x.IsGroupHeader == false).Select(x => x.DeviceUniqueId);

                        // Compares device ids as sets in both directions, so order and duplicates
                        // are ignored: cached {A,B} and requested {B,A} match, while cached {A,B}
                        // and requested {A} leave B in cacheLeft and force a fetch. Group header
                        // entries are excluded.
                        List<string> cacheLeft = cacheParamIds.Except(requestParamIds).ToList();
                        List<string> requestLeft = requestParamIds.Except(cacheParamIds).ToList();

                        bool isequal = !cacheLeft.Any() && !requestLeft.Any();

                        // Check both GroupACEnergyConsumptionParams's Acs and other params are the same or not
                        if (isequal == true && cacheGroupACEnergyConsumptionParams?.Type == reqParams?.Type &&
                            cacheGroupACEnergyConsumptionParams?.TimeParams?.FromUtcTime == reqParams?.TimeParams?.FromUtcTime
                            && cacheGroupACEnergyConsumptionParams?.TimeParams?.ToUtcTime == reqParams?.TimeParams?.ToUtcTime)
                        {
                            IsBusy = false;
                            return;
                        }

                    }


                    // The old chart is cleared and the request is cached before the fetch. If the
                    // fetch fails, no result is cached, so the same request is loaded again rather
                    // than counted as a cache hit. The retry path below also calls with true.
                    ClearChartDisplay();

                    // Stored before the request so the settings page and the next comparison see
                    // the latest parameters even while the fetch is in progress.
                    cacheGroupACEnergyConsumptionParams = reqParams;

                    GroupACEnergyConsumption resultTuple;
                    // Within the window after clearEnergyDateTime, the fetch also receives
                    // cacheClearACDeviceUniqueIdList. With the 60-second constant, a clear 45
                    // seconds ago passes the list, while one 75 seconds ago or no clear at all
                    // passes null.
                    if (clearEnergyDateTime.HasValue)
                    {
                        TimeSpan diffTimeSpan = DateTime.Now.Subtract(clearEnergyDateTime.Value);

                        if (diffTimeSpan.TotalSeconds < CLEAR_ENERGY_NO_OPS_SECONDS)
                        {//if less than clear energy, use cacheClearACDeviceUniqueIdList
                            resultTuple = await EnergyServiceManager.Instance.GetGroupACEnergyConsumption(reqParams, cacheClearACDeviceUniqueIdList);
                        }
                        else
                        {//else just use reqParams, not using cacheClearACDeviceUniqueIdList
                            resultTuple = await EnergyServiceManager.Instance.GetGroupACEnergyConsumption(reqParams, null);
                        }
                    }
                    else
                    {//no cacheClearACDeviceUniqueIdList
                        resultTuple = await EnergyServiceManager.Instance.GetGroupACEnergyConsumption(reqParams, null);
                    }


                    // Reset before checking the result so that a failure leaves no cached result;
                    // the next identical request then fetches again.
                    cacheGroupEnergyConsumption = null;
                    if (resultTuple.IsSuccess)
                    {
                        cacheGroupEnergyConsumption = resultTuple.GroupEnergyConsumption;
                        UpdateACEnergyChartUI(resultTuple.GroupEnergyConsumption);
                    }
                    else if (!resultTuple.IsSuccess)
                    {
                        // A result whose StatusCode is the text "OperationCanceledException" shows
                        // no dialog and leaves the cleared chart as it is.
                        if (resultTuple.StatusCode != "OperationCanceledException")
                        {
                            // The busy indicator is turned off before the dialog so it does not
                            // sit over the confirm prompt.
                            IsBusy = false;
                            bool ok = await Acr.UserDialogs.UserDialogs.Instance.ConfirmAsync(new Acr.UserDialogs.ConfirmConfig
                            {
                                Title = AppResources.Alert,
                                Message = AppResources.FailToGetEnergyData,
                                OkText = AppResources.RetryCaps,
                                CancelText = AppResources.CancelCaps
                            });
                            if (ok)
                            {
                                // Retrying forces the reload. The outer call's finally block runs
                                // after the retry completes.
                                await GetAndDisplayEnergyData(true);
                            }
                        }
                    }
                }
                else
                {
                    // With no ACs to query, no request is sent. The parameters are still cached
                    // with a null result, so the next call cannot treat them as a hit.
                    await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(AppResources.EnergyAcModelNotSupport);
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
                IsBusy = false;
            }
        }

        /// <summary>
        /// Appends one chart series per AC in groupEnergy.ACEnergyLists, of the kind set by
        /// energyDisplayType: stacked columns, stacked lines or clustered columns. It also builds
        /// one legend entry per AC, whatever the series kind, and then publishes the legends and
        /// the group total. It does not clear the chart first.
        /// </summary>
        protected void UpdateACEnergyChartUI(GroupEnergyConsumptionType groupEnergy)
        {
            ObservableCollection<EnergyLegendModel> energyLegends = new ObservableCollection<EnergyLegendModel>();
            // One tooltip template shared by all series, showing each data point's Time and Energy
            // properties, which match the series' X and Y binding paths.
            DataTemplate template = new DataTemplate(() =>
            {
                StackLayout mainLayout = new StackLayout() { Orientation = StackOrientation.Vertical };
                StackLayout timeLayout = new StackLayout() { Orientation = StackOrientation.Horizontal };
                Label timeTitle = new Label() { Text = "Time:" };
                Label timeLabel = new Label();
                timeLabel.SetBinding(Label.TextProperty, new Binding("Time"));
                timeLayout.Children.Add(timeTitle);
                timeLayout.Children.Add(timeLabel);
                StackLayout valueLayout = new StackLayout() { Orientation = StackOrientation.Horizontal };
                Label valueTitle = new Label() { Text = "Energy:" };
                Label valueLabel = new Label();
                valueLabel.SetBinding(Label.TextProperty, "Energy");
                valueLayout.Children.Add(valueTitle);
                valueLayout.Children.Add(valueLabel);
                mainLayout.Children.Add(timeLayout);
                mainLayout.Children.Add(valueLayout);
                return mainLayout;
            });

            foreach (ACEnergyConsumptionType acEnergyConsumption in groupEnergy.ACEnergyLists)
            {
                if (energyDisplayType == EnergyDisplayTypeEnum.STACK)
                {
                    StackingColumnSeries stackingColumnSeries = new StackingColumnSeries()
                    {
                        ItemsSource = acEnergyConsumption.EnergyConsumption,
                        XBindingPath = "Time",
                        YBindingPath = "Energy",
                        Color = acEnergyConsumption.LegendColor,
                        EnableTooltip = true,
                        TooltipTemplate = template,
                    };
                    ChartSeriesCollection.Add(stackingColumnSeries);
                }
                else if (energyDisplayType == EnergyDisplayTypeEnum.LINE)
                {
                    StackingLineSeries stackingLineSeries = new StackingLineSeries()
                    {
                        ItemsSource = acEnergyConsumption.EnergyConsumption,
                        XBindingPath = "Time",
                        YBindingPath = "Energy",
                        Color = acEnergyConsumption.LegendColor,
                        EnableTooltip = true,
                        TooltipTemplate = template,
                    };
                    ChartSeriesCollection.Add(stackingLineSeries);
                }
                else if (energyDisplayType == EnergyDisplayTypeEnum.CLUSTER)
                {
                    ColumnSeries cColumnSeries = new ColumnSeries()
                    {
                        ItemsSource = acEnergyConsumption.EnergyConsumption,
                        XBindingPath = "Time",
                        YBindingPath = "Energy",
                        Color = acEnergyConsumption.LegendColor,
                        EnableTooltip = true,
                        TooltipTemplate = template,
                    };
                    ChartSeriesCollection.Add(cColumnSeries);
                }

                // The legend color is the same value as the series color, so each legend entry
                // matches its series.
                energyLegends.Add(new EnergyLegendModel()
                {
                    LegendColor = acEnergyConsumption.LegendColor,
                    Label = acEnergyConsumption.ACName,
                    Value = acEnergyConsumption.TotalACEnergyConsumption
                });
            }
            EnergyLegends = energyLegends;
            TotalEnergyConsumption = groupEnergy.TotalGroupEnergyConsumption;
        }

        /// <summary>
        /// The ribbon passes the selected index, which is cast to int and then to EnergyTabEnum. A
        /// non-int parameter throws and is caught below. The refresh is not forced, so returning to
        /// an earlier tab with unchanged inputs can hit the cache.
        /// </summary>
        private void TabChangedCommand(object obj)
        {
            try
            {
                SelectedTab = (EnergyTabEnum)(int)obj;
                UpdateEnergyMonitoringPage(false);
            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }

        /// <summary>
        /// Asks the service to cancel its pending request when leaving the page.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            EnergyServiceManager.Instance.CancelRequestTask();
        }

        /// <summary>
        /// Applies navigation input in a fixed order: display type, AC type tab, AC or ESTIA list,
        /// week range, date, then the clear-energy flag. Each present key can start its own
        /// refresh, so one navigation may trigger several. Any exception, including a non-string
        /// stored display type, ends processing in the catch.
        /// </summary>
        public void OnNavigatedTo(INavigationParameters parameters)
        {
            try
            {
                object value1;
                Xamarin.Forms.Application.Current.Properties.TryGetValue("EnergyDisplayType", out value1);
                if (value1 != null)
                {
                    // A stored value that fails to parse falls back to STACK. A missing value
                    // leaves the current setting unchanged.
                    if (Enum.TryParse((string)value1, out EnergyDisplayTypeEnum energyDisplayType))
                    {
                        this.energyDisplayType = energyDisplayType;
                    }
                    else
                    {
                        this.energyDisplayType = EnergyDisplayTypeEnum.STACK;
                    }
                }

                if (parameters != null)
                {
                    if (parameters.ContainsKey("SelectedACTypeTab"))
                    {
                        // Read before the lists are handled, so refreshes started below already
                        // set IsEstia from this tab.
                        SelectedACTypeTab = (ACTypeTabEnum)parameters["SelectedACTypeTab"];

                    }

                    if (parameters.ContainsKey("AcGroupList"))
                    {
                        ObservableCollection<HomeAcBindableGroup> acList = parameters["AcGroupList"] as ObservableCollection<HomeAcBindableGroup>;

                        if (acList != null && acList.Count > 0)
                        {
                            AcEnergyGroupList.Clear();
                            // Group headers make up the "Group" section and the other entries the
                            // "AC" section. The first group header becomes the selection, so a
                            // list without headers throws on the [0][0] index and ends in the
                            // catch.
                            AcEnergyGroupList.Add(new EnergyAcBindableGroup("Group", acList.Where(x => x.IsGroupHeader == true)));
                            AcEnergyGroupList.Add(new EnergyAcBindableGroup("AC", acList.Where(x => x.IsGroupHeader == false)));
                            SelectedACItemListView = AcEnergyGroupList[0][0];
                            Title = SelectedACItemListView.GroupOrAcName;
                            UpdateEnergyMonitoringPage();
                        }
                    }

                    if (parameters.ContainsKey("EstiaListItems"))
                    {
                        ObservableCollection<EstiaListItemModel> estiaListItem = parameters["EstiaListItems"] as ObservableCollection<EstiaListItemModel>;

                        ObservableCollection<HomeAcBindableGroup> acList = new ObservableCollection<HomeAcBindableGroup>();
                        // Only ESTIA header items are kept. Those marked IsGroupAll become group
                        // headers in the "Group" section, and the rest become selectable entries
                        // in the "ESTIA" section.
                        foreach (EstiaListItemModel estiaItem in estiaListItem)
                        {
                            if (estiaItem.IsGroupHeader)
                            {
                                HomeAcBindableGroup tmpHomeAcBindableGroup = new HomeAcBindableGroup();
                                if (estiaItem.IsGroupAll)
                                {
                                    tmpHomeAcBindableGroup.IsGroupHeader = true;

                                }
                                else
                                {
                                    tmpHomeAcBindableGroup.IsGroupHeader = false;
                                }

                                tmpHomeAcBindableGroup.Id = estiaItem.Id;
                                tmpHomeAcBindableGroup.GroupName = estiaItem.GroupOrEstiaName;
                                tmpHomeAcBindableGroup.GroupOrAcName = estiaItem.GroupOrEstiaName;
                                tmpHomeAcBindableGroup.ACModelId = estiaItem.ACModelId;
                                tmpHomeAcBindableGroup.DeviceUniqueId = estiaItem.DeviceUniqueId;
                                acList.Add(tmpHomeAcBindableGroup);
                            }

                        }

                        if (acList != null && acList.Count > 0)
                        {
                            AcEnergyGroupList.Clear();
                            AcEnergyGroupList.Add(new EnergyAcBindableGroup("Group", acList.Where(x => x.IsGroupHeader == true)));
                            AcEnergyGroupList.Add(new EnergyAcBindableGroup("ESTIA", acList.Where(x => x.IsGroupHeader == false)));
                            SelectedACItemListView = AcEnergyGroupList[0][0];
                            Title = SelectedACItemListView.GroupOrAcName;
                            UpdateEnergyMonitoringPage();
                        }
                    }

                    if (parameters.ContainsKey("SelectedWeekRange"))
                    {
                        SelectedWeekRange = parameters["SelectedWeekRange"] as Syncfusion.SfCalendar.XForms.SelectionRange;
                        if (SelectedWeekRange != null)
                        {
                            ObservableCollection<object> selected = new ObservableCollection<object>();
                            selected.Add(SelectedWeekRange.StartDate.Year.ToString());
                            selected.Add(((EnergyMonthEnum)SelectedWeekRange.StartDate.Month).ToString());
                            selected.Add(SelectedWeekRange.StartDate.Day.ToString("00"));
                            SelectedDate = selected;
                        }
                        // Runs even when the range is null; the Week branch of
                        // UpdateSelectedDateDisplay then recomputes SelectedWeekRange from the
                        // existing SelectedDate.
                        UpdateEnergyMonitoringPage();
                    }

                    if (parameters.ContainsKey("SelectedDate"))
                    {
                        // A value that is not an ObservableCollection<object> makes SelectedDate
                        // null, and no refresh is started.
                        SelectedDate = parameters["SelectedDate"] as ObservableCollection<object>;
                        if (SelectedDate != null)
                        {
                            UpdateEnergyMonitoringPage();
                        }
                    }

                    if (parameters.ContainsKey("IsClearEnergy"))
                    {
                        // True forces a reload that skips the cache. False with a cached result
                        // redraws it without a request, so a display type read above takes effect.
                        if ((bool)parameters["IsClearEnergy"])
                        {
                            UpdateEnergyMonitoringPage(true);
                        }
                        else if (cacheGroupEnergyConsumption != null)
                        {
                            this.ClearChartDisplay();
                            UpdateACEnergyChartUI(cacheGroupEnergyConsumption);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }


    }
}
