/*
 * Holds five function states as EstiaFunctionStatusEnum values for data binding through Prism's
 * BindableBase. Each setter stores the value and then raises PropertyChanged with the property's
 * name as a literal string. There is no equality check, so every assignment notifies bound views
 * even when the value has not changed.
 */
using Prism.Mvvm;

namespace SmartAC.Models.EstiaModels
{
    public class EstiaFunctionMenuStatus:BindableBase
    {
        /// <summary>
        /// Each backing field holds the enum's default value until its setter first runs.
        /// </summary>
        private EstiaFunctionStatusEnum _nightSetBackStatus;
        /// <summary>
        /// 夜间降温是否开启
        /// </summary>
        public EstiaFunctionStatusEnum NightSetBackStatus
        {
            get { return _nightSetBackStatus; }
            // The literal has to match the property name exactly. If the property is renamed and
            // the string is not, bindings stop receiving updates.
            set { _nightSetBackStatus = value; RaisePropertyChanged("NightSetBackStatus"); }
        }

        private EstiaFunctionStatusEnum _silentStatus;
        /// <summary>
        /// 静音模式是否开启
        /// </summary>
        public EstiaFunctionStatusEnum SilentStatus
        {
            get { return _silentStatus; }
            set { _silentStatus = value; RaisePropertyChanged("SilentStatus"); }
        }

        private EstiaFunctionStatusEnum _hotWaterBoosterStatus;
        /// <summary>
        ///  热水升温功能状态
        /// </summary>
        public EstiaFunctionStatusEnum HotWaterBoosterStatus
        {
            get { return _hotWaterBoosterStatus; }
            set { _hotWaterBoosterStatus = value; RaisePropertyChanged("HotWaterBoosterStatus"); }
        }

        private EstiaFunctionStatusEnum _antiBacteriaStatus;
        /// <summary>
        ///     热水抗菌功能状态
        /// </summary>
        public EstiaFunctionStatusEnum AntiBacteriaStatus
        {
            get { return _antiBacteriaStatus; }
            set { _antiBacteriaStatus = value; RaisePropertyChanged("AntiBacteriaStatus"); }
        }

        private EstiaFunctionStatusEnum _frostProtectStatus;
        /// <summary>
        ///  防冻模式状态
        /// </summary>
        public EstiaFunctionStatusEnum FrostProtectStatus
        {
            get { return _frostProtectStatus; }
            // Like the other setters, this assigns before raising the event, so handlers read the
            // new value.
            set { _frostProtectStatus = value; RaisePropertyChanged("FrostProtectStatus"); }
        }

    }
}
