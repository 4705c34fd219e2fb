/*
 * Shows the repeat-day checkboxes for a schedule and blocks unchecking the day the schedule is
 * currently active on, restoring that day instead.
 */
using Acr.UserDialogs;
using SmartAC.Models.SchedulerModels;
using SmartAC.ViewModels;
using System.Collections.Generic;
using Xamarin.Forms;

namespace SmartAC.Views
{
    public partial class RepeatScheduleSettingPage : ContentPage
    {
        public RepeatScheduleSettingPage()
        {
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, true);
            NavigationPage.SetBackButtonTitle(this, "");
        }

        /// <summary>
        /// Runs on every checkbox change; the casts assume the sender is a CheckBox and the page is
        /// bound to a RepeatScheduleSettingPageViewModel.
        /// </summary>
        void OnCheckBoxCheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            CheckBox checkBoxControl = (CheckBox)sender;
            var viewModel = (RepeatScheduleSettingPageViewModel)BindingContext;
            RepeatScheduleModel repeatScheduleModel = checkBoxControl.BindingContext as RepeatScheduleModel;
            if (repeatScheduleModel != null)
            {
                // With no active day name, any change is allowed.
                if (viewModel.tempBindableGroupWithRepeatDays?.TempBindableGroup?.DayName != null)
                {
                    // Only an uncheck of the active day is blocked; checks always pass.
                    if (viewModel.tempBindableGroupWithRepeatDays.TempBindableGroup.DayName == repeatScheduleModel.Name && !repeatScheduleModel.Status)
                    {
                        UserDialogs.Instance.Alert("Cannot deselect active date");
                        // The list property gets a new List holding the same items, rather than
                        // only changing the items in place.
                        List<RepeatScheduleModel> repeatScheduleModels = new List<RepeatScheduleModel>();
                        foreach (var item in viewModel.RepeatScheduleList)
                        {
                            if (item.Name == viewModel.tempBindableGroupWithRepeatDays.TempBindableGroup.DayName)
                            {
                                // For example, if the active day is Mon and the user unchecks Mon,
                                // Mon's Status is set back to true.
                                item.Status = true;
                            }
                            repeatScheduleModels.Add(item);
                        }
                        viewModel.RepeatScheduleList = repeatScheduleModels;
                    }
                }
            }
        }
    }
}
