/*
 * View model for the delete-group popup. It only stores the injected navigation service and
 * exposes no commands or properties.
 */
using Prism.Mvvm;
using Prism.Navigation;

namespace SmartAC.ViewModels
{
    public class DeleteGroupPopupPageViewModel : BindableBase
    {
        INavigationService _navigationService;

        public DeleteGroupPopupPageViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;
        }
    }
}
