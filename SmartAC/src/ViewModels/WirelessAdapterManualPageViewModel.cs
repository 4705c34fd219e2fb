/*
 * Lists the languages of the wireless adapter manual and opens the PDF viewer for the one the user
 * taps. The fixed list is built in the constructor; each entry pairs a Language key with a
 * localized DisplayName. A tap stores the chosen Language and the manual's file name in static App
 * fields and then navigates to "PdfViewerPage", so the choice travels through those fields rather
 * than through navigation parameters. The navigation callbacks do nothing.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using SmartAC.Resx;
using SmartAC.Views;
using System.Collections.Generic;
using Xamarin.Forms;

namespace SmartAC.ViewModels
{
    public class WirelessAdapterManualPageViewModel : BindableBase, INavigationAware, INavigatedAware
    {
        private INavigationService _navigationServices;
        private List<WifiAdapterManual> _manualList;
        private WifiAdapterManual _selectedManual;
        public List<WifiAdapterManual> ManualList
        {
            get { return _manualList; }
            set
            {
                _manualList = value;
                RaisePropertyChanged("ManualList");
            }
        }
        public WifiAdapterManual SelectedManual
        {
            get { return _selectedManual; }
            set
            {
                _selectedManual = value;
                RaisePropertyChanged("SelectedManual");
            }
        }

        public DelegateCommand ItemTappedCommand { get; set; }
        public WirelessAdapterManualPageViewModel(INavigationService navigationService)
        {
            _navigationServices = navigationService;

            // 22 fixed entries. Language is the key handed on, and DisplayName is the localized
            // label; they need not match, e.g. "Dutch" is shown with AppResources.Netherlands.
            ManualList = new List<WifiAdapterManual>(new List<WifiAdapterManual>()
            {
                new WifiAdapterManual(){Language = "English", DisplayName= AppResources.English},
                new WifiAdapterManual(){Language = "Chinese", DisplayName= AppResources.Chinese},
                new WifiAdapterManual(){Language = "Croatian", DisplayName= AppResources.Croatian},
                new WifiAdapterManual(){Language = "Czech", DisplayName= AppResources.Czech},
                new WifiAdapterManual(){Language = "Danish", DisplayName= AppResources.Danish},
                new WifiAdapterManual(){Language = "Deutsch", DisplayName= AppResources.Deutsch},
                new WifiAdapterManual(){Language = "Finnish", DisplayName= AppResources.Finnish},
                new WifiAdapterManual(){Language = "French", DisplayName= AppResources.French},
                new WifiAdapterManual(){Language = "Greek", DisplayName= AppResources.Greek},
                new WifiAdapterManual(){Language = "Hungarian", DisplayName= AppResources.Hungarian},
                new WifiAdapterManual(){Language = "Italian", DisplayName= AppResources.Italian},
                new WifiAdapterManual(){Language = "Korean", DisplayName= AppResources.Korean},
                new WifiAdapterManual(){Language = "Dutch", DisplayName= AppResources.Netherlands},
                new WifiAdapterManual(){Language = "Norwegian", DisplayName= AppResources.Norwegian},
                new WifiAdapterManual(){Language = "Polish", DisplayName= AppResources.Polish},
                new WifiAdapterManual(){Language = "Slovakian", DisplayName= AppResources.Slovakian},
                new WifiAdapterManual(){Language = "Slovenian", DisplayName= AppResources.Slovenian},
                new WifiAdapterManual(){Language = "Spanish", DisplayName= AppResources.Spanish},
                new WifiAdapterManual(){Language = "Swedish", DisplayName= AppResources.Swedish},
                new WifiAdapterManual(){Language = "Thai", DisplayName= AppResources.Thai},
                new WifiAdapterManual(){Language = "Turkish", DisplayName= AppResources.Turkish},
                new WifiAdapterManual(){Language = "Vietnam", DisplayName= AppResources.Vietnam}
            });

            ItemTappedCommand = new DelegateCommand(OnItemTapped);
        }

        /// <summary>
        /// Requires SelectedManual to be non-null when the command runs. The App fields are written
        /// before navigating so they hold the chosen values when "PdfViewerPage" opens.
        /// NavigateAsync is not awaited.
        /// </summary>
        private void OnItemTapped()
        {
            App.wirelesslanguage = SelectedManual.Language;
            App.PDFFileName = AppResources.Wirelessadaptermanual;
            _navigationServices.NavigateAsync("PdfViewerPage");
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {

        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {

        }
    }
    /// <summary>
    /// Plain pair of a Language key and the text shown for it in the list.
    /// </summary>
    public class WifiAdapterManual
    {
        public string Language { get; set; }
        public string DisplayName { get; set; }
    }
}
