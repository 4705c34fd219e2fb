/*
 * Bindable view model with no state, commands or behavior of its own.
 */
using Prism.Mvvm;
using Xamarin.Essentials;

namespace SmartAC.ViewModels
{
    public class SubmitInformationPopupPageViewModel : BindableBase
    {        

        public SubmitInformationPopupPageViewModel()
        {
            
        }
    }
}
