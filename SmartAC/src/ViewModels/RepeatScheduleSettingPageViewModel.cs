/*
 * Edits which weekdays a schedule repeats on. OnNavigatedTo wraps the incoming TempBindableGroup,
 * builds one RepeatScheduleModel per RepeatScheduleDays name, and marks the days that
 * Utility.FindSimilarProgramSetting reports for the group's day. Taps toggle a day.
 * OnNavigatedFrom turns the list into a bool array indexed like the enum, stores it on the
 * wrapper, and hands it back through MessagingCenter and the navigation parameters.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using SmartAC.Helper;
using SmartAC.Models.SchedulerModels;
using System.Linq;
using Acr.UserDialogs;
using Xamarin.Forms;
using System.Windows.Input;
using SmartAC.common;
using SmartAC.Interfaces.LoggingService;
using SmartAC.Services.LoggerServices;

namespace SmartAC.ViewModels
{
    public class RepeatScheduleSettingPageViewModel : BindableBase, INavigationAware, INavigatedAware
    {
        private INavigationService _navigationService { get; }

        /// <summary>
        /// Set by OnNavigatedTo. The tap handler and OnNavigatedFrom both read it, so it must exist
        /// before either runs.
        /// </summary>
        public TempBindableGroupWithRepeatDays tempBindableGroupWithRepeatDays;

        RepeatScheduleModel _selectedRepeatScheduleItem;
        bool _repeatSwitchOnOff;

        public RepeatScheduleModel SelectedRepeatScheduleItem
        {
            get { return _selectedRepeatScheduleItem; }
            set
            {
                _selectedRepeatScheduleItem = value;
                RaisePropertyChanged("SelectedRepeatScheduleItem");
            }
        }

        private List<RepeatScheduleModel> _RepeatScheduleList = new List<RepeatScheduleModel>();
        public List<RepeatScheduleModel> RepeatScheduleList
        {
            get { return _RepeatScheduleList; }
            set
            {
                _RepeatScheduleList = value;
                RaisePropertyChanged("RepeatScheduleList");
            }
        }

        public bool RepeatSwitchOnOff
        {
            get { return _repeatSwitchOnOff; }
            set
            {
                // Notifies only on a real change, so setting the same value again raises nothing.
                if (value != _repeatSwitchOnOff)
                {
                    _repeatSwitchOnOff = value;
                    RaisePropertyChanged("RepeatSwitchOnOff");
                }
            }
        }

        public ICommand RepeatDayItemTappedCommand { get; set; }

        public RepeatScheduleSettingPageViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;
            RepeatDayItemTappedCommand = new DelegateCommand(OnRepeatDayItemTapped);
        }

        void OnRepeatDayItemTapped()
        {
            // The group's own day cannot be toggled, which keeps it in whatever state the initial
            // list gave it.
            if (tempBindableGroupWithRepeatDays.TempBindableGroup.DayName == SelectedRepeatScheduleItem.Name)
            {
                UserDialogs.Instance.Alert("Cannot deselect active date", null, null);
                return;
            }
            List<RepeatScheduleModel> statusUpdatingSelections = new List<RepeatScheduleModel>();

            foreach (var repeatActiveDay in RepeatScheduleList)
            {
                if (repeatActiveDay.Name == SelectedRepeatScheduleItem.Name)
                {
                    repeatActiveDay.Status = !repeatActiveDay.Status;
                }

                statusUpdatingSelections.Add(repeatActiveDay);
            }
            // Assigning through the setter raises the list change notification. Toggling Status on
            // the existing items alone does not go through it.
            RepeatScheduleList = statusUpdatingSelections;
        }

        void InitialPopupUiByDayName(string dayName)
        {
            List<RepeatScheduleModel> repeat = new List<RepeatScheduleModel>();

            // List order follows the enum's declared order, which OnNavigatedFrom relies on when
            // it copies Status by index.
            foreach (var day in Enum.GetNames(typeof(RepeatScheduleDays)))
            {
                repeat.Add(new RepeatScheduleModel { Name = day, Status = false });
            }

            List<string> similarDays = Utility.FindSimilarProgramSetting(tempBindableGroupWithRepeatDays.TempBindableGroup.DaysProgramSetting, dayName);

            // A single similar day starts the repeat switch off. Two or more, for example two days
            // sharing the same program setting, start it on.
            if (similarDays.Count == 1)
                RepeatSwitchOnOff = false;
            else
                RepeatSwitchOnOff = true;

            similarDays.ForEach(day =>
            {
                // First throws if a returned name matches no enum name, so
                // FindSimilarProgramSetting must return RepeatScheduleDays names.
                repeat.Where(r => r.Name == day).First().Status = true;
            });

            RepeatScheduleList = repeat;
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {


            // Programs whose CheckBoxIcon contains "uncheck" are removed from the group. The
            // matches are copied into a list first, so removing items does not disturb the
            // enumeration.
            foreach (var i in new List<ParsedProgramSetting>(tempBindableGroupWithRepeatDays.TempBindableGroup.AcProgramsList.Where(x => x.CheckBoxIcon.Contains("uncheck")).ToList()))
            {
                tempBindableGroupWithRepeatDays.TempBindableGroup.AcProgramsList.Remove(i);
            }

            // Marks the scheduler as needing a save whenever this page is left.
            Constants.IsSchedulerNeedToSave = true;

            // One slot per enum value, all false to start.
            var days = new bool[Enum.GetNames(typeof(RepeatScheduleDays)).Length];

            // With the switch on, every listed day's Status is copied by position. With it off,
            // only the group's own day is set, and only if its name parses as a RepeatScheduleDays
            // value; otherwise every slot stays false.
            if (RepeatSwitchOnOff)
            {
                for (var i = 0; i < RepeatScheduleList.Count; i++)
                {
                    days[i] = RepeatScheduleList[i].Status;
                }
            }
            else
            {
                if (Enum.TryParse(tempBindableGroupWithRepeatDays.TempBindableGroup.DayName, out RepeatScheduleDays day))
                    days[(int)day] = true;
            }

            tempBindableGroupWithRepeatDays.StatusRepeatDays = days;

            // Results go out two ways: a MessagingCenter "update" message and a
            // "RepeatScheduleSettingResult" entry in the parameters.
            MessagingCenter.Send(this, "update", tempBindableGroupWithRepeatDays);

            parameters.Add("RepeatScheduleSettingResult", tempBindableGroupWithRepeatDays);

        }

        /// <summary>
        /// Without the TempBindableGroupSettings key nothing is built, and
        /// tempBindableGroupWithRepeatDays stays null.
        /// </summary>
        public void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters != null)
            {
                if (parameters.ContainsKey("TempBindableGroupSettings"))
                {
                    var _tempBindableGroup = (parameters["TempBindableGroupSettings"] as TempBindableGroup);
                    this.tempBindableGroupWithRepeatDays = new TempBindableGroupWithRepeatDays();
                    this.tempBindableGroupWithRepeatDays.TempBindableGroup = _tempBindableGroup;
                    InitialPopupUiByDayName(tempBindableGroupWithRepeatDays.TempBindableGroup.DayName);
                }
            }

        }

        static ILogger logger = AppCenterLogger.Instance;
    }
}
