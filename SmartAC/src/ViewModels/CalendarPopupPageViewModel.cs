/*
 * Drives a calendar popup for picking a range of days. Initialize receives the current range under
 * "SelectedWeekRange", stores it in SelectedDays for the calendar to bind, and asks the popup page
 * to show that range's month and year. OK returns the bound range to the previous page under the
 * same key. Cancel goes back without parameters, leaving the caller's earlier range in place.
 */
using System;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Syncfusion.SfCalendar.XForms;
using SmartAC.Views;

namespace SmartAC.ViewModels
{
    public class CalendarPopupPageViewModel : BindableBase , IInitialize
    {
        #region Property Declaration and Initialization
        SelectionRange selectedDays;
        /// <summary>
        /// Assigned from outside this class. When it is null, Initialize still stores the range but
        /// skips the header update.
        /// </summary>
        internal CalendarPopupPage PopupPage;
        private INavigationService _navigationService { get; }

        public SelectionRange SelectedDays
        {
            get => selectedDays;
            set
            {
                selectedDays = value;
                RaisePropertyChanged("SelectedDays");
            }
        }

        public DelegateCommand CancelBtnClickedCommand { get; set; }
        public DelegateCommand OkBtnClickedCommand { get; set; }

        #endregion

        #region Constructor
        public CalendarPopupPageViewModel(INavigationService navigationService)
        { 
            _navigationService = navigationService;
            CancelBtnClickedCommand = new DelegateCommand(CancelBtnClicked);
            OkBtnClickedCommand = new DelegateCommand(OkBtnClicked);
        }

               
        #endregion

        #region Private Methods

        private async void CancelBtnClicked()
        {
            await _navigationService?.GoBackAsync();
        }

        private async void OkBtnClicked()
        {
            var naviagtionParameter = new NavigationParameters();
            // Passes the range as the user left it, which is null if Initialize never received one
            // and nothing was selected.
            naviagtionParameter.Add("SelectedWeekRange", SelectedDays);
            await _navigationService?.GoBackAsync(naviagtionParameter);
        }

        #endregion

        #region IInitialize method

        public async void Initialize(INavigationParameters parameters)
        {
            try
            {
                if (parameters != null && parameters.ContainsKey("SelectedWeekRange"))
                {
                    // The as cast yields null for a value of any other type, which leaves
                    // SelectedDays null and skips the display update.
                    SelectedDays = parameters["SelectedWeekRange"] as SelectionRange;
                    if (SelectedDays != null && PopupPage != null)
                    {
                        // Waits 100 ms after SelectedDays has raised its change, then sets the
                        // header from the range's start date.
                        await Task.Delay(100);
                        PopupPage.UpdateYearAndMonthDisplayText(SelectedDays.StartDate);
                    }
                }
            }
            catch(Exception ex)
            {
                Helper.Utility.HandleExceptionWithoutAlert(ex);
            }
        } 

        #endregion
    }
}
