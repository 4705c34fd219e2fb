/*
 * Lists four legal documents by their localized titles and opens the tapped one in the PDF viewer
 * when the device is online. The title itself is passed to the viewer through the static
 * App.PDFFileName, so the view must set SelectedDoc before ItemTappedCommand runs.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using SmartAC.common;
using SmartAC.Helper;
using SmartAC.Resx;

namespace SmartAC.ViewModels
{
    public class LicenseAgreementPageViewModel : BindableBase
    {
        INavigationService _navigationServices;
        private ObservableCollection<string> _docList;
        private string _selectedDoc;

        public ObservableCollection<string> DocList
        {
            get { return _docList; }
            set { _docList = value;RaisePropertyChanged("DocList"); }
        }

        public string SelectedDoc
        {
            get { return _selectedDoc; }
            set { _selectedDoc = value; RaisePropertyChanged("SelectedDoc"); }
        }

        public ICommand ItemTappedCommand { get; set; }

        public LicenseAgreementPageViewModel(INavigationService navigationService)
        {
            _navigationServices = navigationService;
            // Copies the localized loading text into a shared static when the page model is built.
            App.LoadingDotsStr = AppResources.LoadingDots;
            DocList = new ObservableCollection<string>();
            DocList.Add(AppResources.EULA);
            DocList.Add(AppResources.PrivacyPolicy);
            DocList.Add(AppResources.SecurityPolicy);
            DocList.Add(AppResources.Copyright);
            ItemTappedCommand = new DelegateCommand(ExecuteOpenPdfCommand);
        }
        private void ExecuteOpenPdfCommand()
        {
            // When offline, the handler shows an alert and returns without touching
            // App.PDFFileName or navigating.
            if (!Utility.IsNetworkAvilable())
            {
                Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                return;
            }
            App.PDFFileName = SelectedDoc;
            // The navigation is not awaited; it pushes the viewer onto the current stack.
            _navigationServices.NavigateAsync("PdfViewerPage");
       }
    }
}
