/*
 * Empty bindable view model with no state or behaviour of its own.
 */
namespace SmartAC.ViewModels.Estia
{
    public class EstiaZoneContainerViewModel : Prism.Mvvm.BindableBase
    {
        public EstiaZoneContainerViewModel()
        {
        }
    }
}
