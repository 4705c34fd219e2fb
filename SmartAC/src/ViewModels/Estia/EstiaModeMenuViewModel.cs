/*
 * Holds the mode menu's status object for binding and raises a change notification when that
 * object is replaced as a whole; it has no commands or other logic.
 */
using Prism.Mvvm;
using SmartAC.Models.EstiaModels;

namespace SmartAC.ViewModels.Estia
{
    public class EstiaModeMenuViewModel : BindableBase
    {
        private EstiaModeMenuStatus _modeMenuStatus = new EstiaModeMenuStatus();

        public EstiaModeMenuStatus ModeMenuStatus
        {
            get { return _modeMenuStatus; }
            set
            {
                _modeMenuStatus = value;
                RaisePropertyChanged("ModeMenuStatus");
            }
        }

        public EstiaModeMenuViewModel()
        {
        }
    }
}
