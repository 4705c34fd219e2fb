/*
 * Describes one zone (DHW or zone 1/2) and its mode buttons for binding in a Prism view. Icon,
 * Temp and Mode notify on every set, while the other EstiaZoneModel members are plain. ZoneModes
 * reports only items added or removed, not a newly assigned collection. EstiaModeButton describes
 * one mode choice, with separate icons for the active, inactive and off states.
 * EstiaModeMenuStatus holds one status value each for compressor, electrical heat, pump and
 * boiler.
 */
using System.Collections.ObjectModel;

namespace SmartAC.Models.EstiaModels
{
    /// <summary>
    /// Used for DHW, ZONE1, ZONE2
    /// </summary>
    public class EstiaZoneModel : Prism.Mvvm.BindableBase
    {
        private string _icon = string.Empty;
        private string _temp = string.Empty;
        private string _mode = string.Empty;

        public common.Constants.ESTIA_ZONE Zone { get; set; }

        public string Title { get; set; }

        public string Icon 
        { 
            get => _icon;
            set
            {
                _icon = value;
                RaisePropertyChanged(nameof(Icon));
            }
        }

        public string Temp
        {
            get => _temp;
            set
            {
                _temp = value;
                RaisePropertyChanged(nameof(Temp));
            }
        }

        public string Mode 
        { 
            get => _mode;
            set
            {
                _mode = value;
                RaisePropertyChanged(nameof(Mode));
            }
        }

        public bool IsActive { get; set; }

        public bool IsProhibit { get; set; }

        public string SetTemp { get; set; }

        public ObservableCollection<EstiaModeButton> ZoneModes { get; set; }
    }

    public class EstiaModeButton
    {
        public string Title { get; set; }

        public string Icon { get; set; }

        public string IconWhenInactive { get; set; }

        public string IconWhenOff { get; set; }

        public bool IsActive { get; set; }

        public bool IsCurrentMode { get; set; }

        public common.Constants.ESTIA_ZONE_MODE Mode { get; set; }

        /// <summary>
        /// These setters are internal, so only code in the same assembly can set the two prohibit
        /// flags, and elsewhere they are read-only.
        /// </summary>
        public bool IsOnOffProhibit { get; internal set; }
        public bool IsModeProhibit { get; internal set; }
    }

    public class EstiaModeMenuStatus
    {
        public EstiaModeMenuStatusEnum Compressor { get; set; }
        public EstiaModeMenuStatusEnum ElectricalHeat { get; set; }
        public EstiaModeMenuStatusEnum Pump { get; set; }
        public EstiaModeMenuStatusEnum Boiler { get; set; }
    }
}
