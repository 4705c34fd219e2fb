/*
 * Lays out the scheduler slots page and reports time picker edits. The constructor sets star
 * widths for four timer columns and four checkbox columns, chosen by platform and device idiom,
 * then sets up the navigation back button. The focus handlers set a flag on the bound view model.
 * On unfocus they also broadcast a "sortTime" message carrying the picker's control name, which is
 * sent even when the view model flag cannot be set.
 */
using System;
using SmartAC.CustomControls;
using SmartAC.Helper;
using SmartAC.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAC.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SchedulerEstiaSlotsPage : ContentPage
    {
        public SchedulerEstiaSlotsPage()
        {
            InitializeComponent();

            // Android phones get 0.17 star timer columns beside 0.08 star checkbox columns. Star
            // values are relative, so each timer column takes about 0.17 / 0.08 ≈ 2.1 times a
            // checkbox column's share of the remaining width.
            if (Device.RuntimePlatform.Equals("Android") && Device.Idiom == TargetIdiom.Phone)
            {
                TimerGrid1Width.Width = new GridLength(0.17, GridUnitType.Star);
                TimerGrid2Width.Width = new GridLength(0.17, GridUnitType.Star);
                TimerGrid3Width.Width = new GridLength(0.17, GridUnitType.Star);
                TimerGrid4Width.Width = new GridLength(0.17, GridUnitType.Star);
                CheckBoxGridWidth();
            }
            else if (Device.RuntimePlatform.Equals("iOS") && Device.Idiom == TargetIdiom.Phone)
            {
                TimerGrid1Width.Width = new GridLength(0.18, GridUnitType.Star);
                TimerGrid2Width.Width = new GridLength(0.18, GridUnitType.Star);
                TimerGrid3Width.Width = new GridLength(0.18, GridUnitType.Star);
                TimerGrid4Width.Width = new GridLength(0.18, GridUnitType.Star);
                CheckBoxGridWidth();
            }
            else if (Device.RuntimePlatform.Equals("iOS") && Device.Idiom == TargetIdiom.Tablet)
            {
                // iPads use 0.071 star timer columns with the 0.06 tablet checkbox width, so a
                // timer column is only about 1.2 times a checkbox column.
                TimerGrid1Width.Width = new GridLength(0.071, GridUnitType.Star);
                TimerGrid2Width.Width = new GridLength(0.071, GridUnitType.Star);
                TimerGrid3Width.Width = new GridLength(0.071, GridUnitType.Star);
                TimerGrid4Width.Width = new GridLength(0.071, GridUnitType.Star);
                CheckBoxGridWidthTablet();
            }
            else
            {
                // The fallback covers every other combination, such as Android tablets or
                // non-mobile platforms, using 0.1 star timer columns with tablet checkbox widths.
                TimerGrid1Width.Width = new GridLength(0.1, GridUnitType.Star);
                TimerGrid2Width.Width = new GridLength(0.1, GridUnitType.Star);
                TimerGrid3Width.Width = new GridLength(0.1, GridUnitType.Star);
                TimerGrid4Width.Width = new GridLength(0.1, GridUnitType.Star);
                CheckBoxGridWidthTablet();
            }

            NavigationPage.SetHasBackButton(this, true);
            // Sets an empty title so the back button shows no text.
            NavigationPage.SetBackButtonTitle(this, "");
        }

        /// <summary>
        /// Phone checkbox widths, shared by both the Android and iOS phone branches.
        /// </summary>
        private void CheckBoxGridWidth()
        {
            CheckBoxGrid1Width.Width = new GridLength(0.08, GridUnitType.Star);
            CheckBoxGrid2Width.Width = new GridLength(0.08, GridUnitType.Star);
            CheckBoxGrid3Width.Width = new GridLength(0.08, GridUnitType.Star);
            CheckBoxGrid4Width.Width = new GridLength(0.08, GridUnitType.Star);
        }

        /// <summary>
        /// Tablet checkbox widths, used by the iPad branch and the fallback branch.
        /// </summary>
        private void CheckBoxGridWidthTablet()
        {
            CheckBoxGrid1Width.Width = new GridLength(0.06, GridUnitType.Star);
            CheckBoxGrid2Width.Width = new GridLength(0.06, GridUnitType.Star);
            CheckBoxGrid3Width.Width = new GridLength(0.06, GridUnitType.Star);
            CheckBoxGrid4Width.Width = new GridLength(0.06, GridUnitType.Star);
        }

        /// <summary>
        /// Opening a slot's time picker lets the view model listen for one "sortTime" message.
        /// </summary>
        void OnTimePickerFocused(object sender, FocusEventArgs e)
        {
            // The pattern match skips the flag when the BindingContext is null or of another type.
            if (BindingContext is SchedulerEstiaSlotsPageViewModel viewModel)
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
            if (BindingContext is SchedulerEstiaSlotsPageViewModel viewModel)
            {
                viewModel.TimePickerFocused = false;
            }
            // A sender that is not a CustomTimePicker yields a null name. Subscribers must
            // register for the Global sender type to receive this message.
            MessagingCenter.Send(new Global(), "sortTime", (sender as CustomTimePicker)?.ControlName);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }
    }
}
