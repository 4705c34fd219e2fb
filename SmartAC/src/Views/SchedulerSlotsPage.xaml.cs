/*
 * Lays out a page of four timer slots, sizing their columns by platform and device idiom, and
 * tells its view model when a slot's time picker opens or closes. When the page disappears after a
 * back navigation, OnDisappearing reads static flags and the shared TempBindableGroupSettings on
 * SchedulerSlotsPageViewModel to decide whether to pass the schedule on. CallShceduleDataUpdate
 * does the passing: it clears two of those flags, sets Constants.IsSchedulerNeedToSave and sends
 * an "update" message with the group and a per-day flag array built from the view model's
 * RepeatDays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SmartAC.common;
using SmartAC.CustomControls;
using SmartAC.Helper;
using SmartAC.Models.SchedulerModels;
using SmartAC.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAC.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SchedulerSlotsPage : ContentPage
    {

        public SchedulerSlotsPage()
        {
            InitializeComponent();

            // Timer grid width set based on Devices  
            if (Device.RuntimePlatform.Equals(Device.Android) && Device.Idiom == TargetIdiom.Phone)
            {
                TimerGrid1Width.Width = new GridLength(0.17, GridUnitType.Star);
                TimerGrid2Width.Width = new GridLength(0.17, GridUnitType.Star);
                TimerGrid3Width.Width = new GridLength(0.17, GridUnitType.Star);
                TimerGrid4Width.Width = new GridLength(0.17, GridUnitType.Star);
                // Phones use 0.08-star checkbox columns, while the tablet helper uses 0.06.
                CheckBoxGridWidth();
            }
            else if (Device.RuntimePlatform.Equals(Device.iOS) && Device.Idiom == TargetIdiom.Phone)
            {
                TimerGrid1Width.Width = new GridLength(0.18, GridUnitType.Star);
                TimerGrid2Width.Width = new GridLength(0.18, GridUnitType.Star);
                TimerGrid3Width.Width = new GridLength(0.18, GridUnitType.Star);
                TimerGrid4Width.Width = new GridLength(0.18, GridUnitType.Star);
                CheckBoxGridWidth();
            }
            else if (Device.RuntimePlatform.Equals(Device.iOS) && Device.Idiom == TargetIdiom.Tablet)
            {
                TimerGrid1Width.Width = new GridLength(0.071, GridUnitType.Star);
                TimerGrid2Width.Width = new GridLength(0.071, GridUnitType.Star);
                TimerGrid3Width.Width = new GridLength(0.071, GridUnitType.Star);
                TimerGrid4Width.Width = new GridLength(0.071, GridUnitType.Star);
                CheckBoxGridWidthTablet();
            }
            else
            {
                // This branch covers Android tablets and every other platform or idiom not matched
                // above.
                TimerGrid1Width.Width = new GridLength(0.1, GridUnitType.Star);
                TimerGrid2Width.Width = new GridLength(0.1, GridUnitType.Star);
                TimerGrid3Width.Width = new GridLength(0.1, GridUnitType.Star);
                TimerGrid4Width.Width = new GridLength(0.1, GridUnitType.Star);
                CheckBoxGridWidthTablet();
            }

            NavigationPage.SetHasBackButton(this, true);
            // An empty title leaves the back arrow without text beside it.
            NavigationPage.SetBackButtonTitle(this, "");
        }

        private void CheckBoxGridWidth()
        {
            CheckBoxGrid1Width.Width = new GridLength(0.08, GridUnitType.Star);
            CheckBoxGrid2Width.Width = new GridLength(0.08, GridUnitType.Star);
            CheckBoxGrid3Width.Width = new GridLength(0.08, GridUnitType.Star);
            CheckBoxGrid4Width.Width = new GridLength(0.08, GridUnitType.Star);
        }

        private void CheckBoxGridWidthTablet()
        {
            CheckBoxGrid1Width.Width = new GridLength(0.06, GridUnitType.Star);
            CheckBoxGrid2Width.Width = new GridLength(0.06, GridUnitType.Star);
            CheckBoxGrid3Width.Width = new GridLength(0.06, GridUnitType.Star);
            CheckBoxGrid4Width.Width = new GridLength(0.06, GridUnitType.Star);
        }
        void StackChanged(System.Object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Opening a slot's time picker lets the view model listen for one "sortTime" message.
        /// </summary>
        void OnTimePickerFocused(object sender, FocusEventArgs e)
        {
            if (BindingContext is SchedulerSlotsPageViewModel viewModel)
            {
                viewModel.TimePickerFocused = true;
            }
        }

        /// <summary>
        /// Closing it sends "sortTime" with the slot's name, so the view model checks the new time
        /// against the other slots and re-sorts them.
        /// </summary>
        void OnTimePickerUnfocused(object sender, FocusEventArgs e)
        {
            if (BindingContext is SchedulerSlotsPageViewModel viewModel)
            {
                viewModel.TimePickerFocused = false;
            }
            // The message is sent even when the binding context is not the view model; if the
            // sender is not a CustomTimePicker, the slot name sent is null.
            MessagingCenter.Send(new Global(), "sortTime", (sender as CustomTimePicker)?.ControlName);
        }
        void CheckBoxTapped(System.Object sender, System.EventArgs e)
        {
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Nothing is sent unless the user is navigating back. With no program changes, an
            // update goes out only if the AC had programs at first, and IsSchedulerNeedToSave is
            // true only for a group header.
            if (SchedulerSlotsPageViewModel._isNavigatingBack && !SchedulerSlotsPageViewModel._isAnyProgramsChanged)
            {
                if (SchedulerSlotsPageViewModel._IsAcHadProgramInitially && SchedulerSlotsPageViewModel.TempBindableGroupSettings.IsGroupHeader)
                {
                    CallShceduleDataUpdate(true);
                }
                else if (SchedulerSlotsPageViewModel._IsAcHadProgramInitially && !SchedulerSlotsPageViewModel.TempBindableGroupSettings.IsGroupHeader)
                {
                    CallShceduleDataUpdate(false);
                }
            }
            else if(SchedulerSlotsPageViewModel._isNavigatingBack && SchedulerSlotsPageViewModel._isAnyProgramsChanged)
            {
                TempBindableGroup temp = new TempBindableGroup();
                // Programs whose CheckBoxIcon contains "uncheck" are dropped from the shared list
                // before it is sent. ToList takes a snapshot, so removing items does not change
                // the sequence being looped over.
                var removeProgramList = SchedulerSlotsPageViewModel.TempBindableGroupSettings.AcProgramsList.Where(x => x.CheckBoxIcon.Contains("uncheck")).ToList();
                foreach (var program in removeProgramList)
                {
                    SchedulerSlotsPageViewModel.TempBindableGroupSettings.AcProgramsList.Remove(program);
                }
                // When every program was unchecked, the flags choose the save flag. Example: had
                // programs at first and not a group header gives true, while neither flag set
                // gives false. Having no programs at first but being a group header sends nothing.
                if (SchedulerSlotsPageViewModel.TempBindableGroupSettings.AcProgramsList.Count <= 0)
                {
                    if (SchedulerSlotsPageViewModel._IsAcHadProgramInitially && SchedulerSlotsPageViewModel.TempBindableGroupSettings.IsGroupHeader)
                    {
                        CallShceduleDataUpdate(true);
                    }
                    else if (!SchedulerSlotsPageViewModel._IsAcHadProgramInitially && !SchedulerSlotsPageViewModel.TempBindableGroupSettings.IsGroupHeader)
                    {
                        CallShceduleDataUpdate(false);
                    }
                    else if (SchedulerSlotsPageViewModel._IsAcHadProgramInitially && !SchedulerSlotsPageViewModel.TempBindableGroupSettings.IsGroupHeader)
                    {
                        CallShceduleDataUpdate(true);
                    }
                }
                else
                {
                    // At least one program is left, so the default argument true asks for the
                    // schedule to be saved.
                    CallShceduleDataUpdate();
                }
            }
        }

        private void CallShceduleDataUpdate(bool isSendDataToFCU = true)
        {
            // Clearing these static flags keeps a later disappearance from resending the same
            // schedule on the strength of old state.
            SchedulerSlotsPageViewModel._isAnyProgramsChanged = false;
            SchedulerSlotsPageViewModel._IsAcHadProgramInitially = false;
            Constants.IsSchedulerNeedToSave = isSendDataToFCU;
            TempBindableGroupWithRepeatDays tempBindableandRepeatDays = new TempBindableGroupWithRepeatDays();
            // This direct cast throws if the binding context is another type. If it is null, no
            // message is sent, but the flags and Constants.IsSchedulerNeedToSave have already been
            // changed.
            var bindingContext = (SchedulerSlotsPageViewModel)BindingContext;
            if (bindingContext != null)
            {
                tempBindableandRepeatDays.TempBindableGroup = SchedulerSlotsPageViewModel.TempBindableGroupSettings;
                foreach (var item in bindingContext.RepeatDays)
                {
                    RepeatScheduleDays repeatDay;
                    // Each day name is parsed to RepeatScheduleDays, and its integer value indexes
                    // StatusRepeatDays. A name that fails to parse leaves repeatDay at the enum's
                    // zero value.
                    Enum.TryParse(item, out repeatDay);
                    tempBindableandRepeatDays.StatusRepeatDays[(int)repeatDay] = true;
                }
                // Only subscribers registered for sender type SchedulerSlotsPage and the "update"
                // message receive this payload.
                MessagingCenter.Send<SchedulerSlotsPage, TempBindableGroupWithRepeatDays>(this, "update", tempBindableandRepeatDays);
            }
        }
    }
}
