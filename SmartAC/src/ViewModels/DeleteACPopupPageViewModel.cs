/*
 * View model for the delete-AC popup. It only stores the injected navigation service and exposes
 * no commands or properties.
 */
using Prism.Mvvm;
using Prism.Navigation;

namespace SmartAC.ViewModels
{
    public class DeleteACPopupPageViewModel : BindableBase
    {
        INavigationService _navigationService;

        public DeleteACPopupPageViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;
        }
    }
}
