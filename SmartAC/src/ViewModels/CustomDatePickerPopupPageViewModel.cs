/*
 * Drives a popup date picker that hands its selection back to the page that opened it.
 * SelectedDate holds up to three parts. A static three-slot string cache survives across popup
 * instances. When the caller passes fewer than three parts, OK fills the missing trailing slots
 * from the cache, writes the result back to the cache and returns it as the SelectedDate
 * navigation parameter. Cancel goes back without parameters. Initialize seeds the cache from the
 * incoming selection only while any cache slot is still empty.
 */
using System;
using System.Collections.ObjectModel;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using SmartAC.Helper;

namespace SmartAC.ViewModels
{
    public class CustomDatePickerPopupPageViewModel : BindableBase, IInitialize
    {
       
        /// <summary>
        /// Shared by all instances. Slot i holds the string form of part i of the last confirmed
        /// selection.
        /// </summary>
        static string[] CacheSelectedDate= new string[3];
        /// <summary>
        /// Defaults to the Day mode name until the caller passes PickerType.
        /// </summary>
        string _pickerType = EnergyTabEnum.Day.ToString();
        ObservableCollection<object> _selectedDate;
        INavigationService _navigationService { get; }

        public ObservableCollection<object> SelectedDate
        {
            get
            {
                return _selectedDate;
            }
            set
            {
                _selectedDate = value;
                RaisePropertyChanged(nameof(SelectedDate));
            }
        }

        public string PickerType
        {
            get
            {
                return _pickerType;
            }
            set
            {
                if (_pickerType == value)
                    return;
                _pickerType = value;
                RaisePropertyChanged("PickerType");
            }
        }

        public DelegateCommand CancelBtnClickedCommand { get; set; }

        public DelegateCommand OkBtnClickedCommand { get; set; }

        public CustomDatePickerPopupPageViewModel(INavigationService navigationService)
        {
            this._navigationService = navigationService;
            CancelBtnClickedCommand = new DelegateCommand(CancelBtnClicked);
            OkBtnClickedCommand = new DelegateCommand(OkBtnClicked);
        }

        async void CancelBtnClicked()
        {
            await _navigationService?.GoBackAsync();
        }

        async void OkBtnClicked()
        {
            // The selection is completed from the cache before the cache is refreshed from it.
            // Example: with a cache of A, B, C and a selection of X alone, the result is X, B, C,
            // and the cache becomes X, B, C.
            FillSelectedDateFromCache();
            UpdateCacheSelectedDate();  
            var navigationParam = new NavigationParameters();
            navigationParam.Add("SelectedDate", SelectedDate);
            await _navigationService?.GoBackAsync(navigationParam);
        }

        void UpdateCacheSelectedDate()
        {
            if(CacheSelectedDate!=null && CacheSelectedDate.Length == 3)
            {
                // Slots beyond the selection's count keep their previous values.
                for( int SelectedDateIndex = 0; SelectedDateIndex < SelectedDate.Count; SelectedDateIndex++)
                {
                    // A null part is stored as null in its slot.
                    CacheSelectedDate[SelectedDateIndex] = SelectedDate[SelectedDateIndex]?.ToString();
                }
            }
            
        }
        void FillSelectedDateFromCache()
        {
            if(CacheSelectedDate != null && CacheSelectedDate.Length == 3)
            {
                ObservableCollection<object> selectedDate = new ObservableCollection<object>();
                for(int selectedDateIndex = 0; selectedDateIndex < SelectedDate.Count; selectedDateIndex++)
                {
                    selectedDate.Add(SelectedDate[selectedDateIndex]);
                }
                // Starts at the selection's count, so only trailing slots come from the cache and
                // parts passed in always take precedence.
                for(int cacheSelectedDateIndex = SelectedDate.Count; cacheSelectedDateIndex < CacheSelectedDate.Length; cacheSelectedDateIndex++)
                {
                    selectedDate.Add(CacheSelectedDate[cacheSelectedDateIndex]);
                }
                SelectedDate = selectedDate;
            }
        }

        void ApplyCacheToSelectedDate()
        {
            if (CacheSelectedDate != null && CacheSelectedDate.Length == 3)
            {
                ObservableCollection<object> selectedDate = new ObservableCollection<object>();
                for (int cacheSelectedDateIndex = 0; cacheSelectedDateIndex < CacheSelectedDate.Length; cacheSelectedDateIndex++)
                {
                    selectedDate.Add(CacheSelectedDate[cacheSelectedDateIndex]);
                }
                SelectedDate = selectedDate;
            }
        }

        public void Initialize(INavigationParameters parameters)
        {
            try
            {
                if (parameters != null)
                {
                    if (parameters.ContainsKey("SelectedDate"))
                    {
                        SelectedDate = parameters["SelectedDate"] as ObservableCollection<object>;
                        // Seeding runs only until all three slots hold text. After that the cache
                        // changes only when OK is pressed.
                        if(string.IsNullOrEmpty(CacheSelectedDate[0]) || string.IsNullOrEmpty(CacheSelectedDate[1]) || string.IsNullOrEmpty(CacheSelectedDate[2]))
                        {
                            UpdateCacheSelectedDate();
                        }
                    }
                    if (parameters.ContainsKey("PickerType"))
                    {
                        // A PickerType value that is not a string sets the property to null.
                        PickerType = parameters["PickerType"] as string;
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
