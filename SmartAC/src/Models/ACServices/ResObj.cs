/*
 * Holds a consumer's group of ACs for binding. ResObj carries the group identity, the time zone
 * and an observable list of ACList entries; each ACList carries one AC's identity, firmware fields
 * and display state. Setters on the bound members raise change notifications so views refresh,
 * while plain auto-properties raise none. ACStateData is the only setter with logic: it can switch
 * the power image, and it re-announces that image on every set. ACCount is a separate holder of
 * plain counts.
 */
using Prism.Mvvm;
using SmartAC.ViewModels;
using System.Collections.ObjectModel;

namespace SmartAC.Models.ACServices
{
   public class ResObj : BasePageModel
    {
        /// <summary>
        /// Starts as an empty list, so ACList stays non-null until a caller assigns null. Replacing
        /// the whole list raises ACList, while adding items raises only the collection's own
        /// events.
        /// </summary>
        private ObservableCollection<ACList> aCList = new ObservableCollection<ACList>();
        private string groupId;
        private string groupName;
        private string timeZone;

        /// <summary>
        /// ConsumerId and ConsumerMasterId raise no change notification, so bound views do not see
        /// later changes to them.
        /// </summary>
        public string ConsumerId { get; set; }
        public string ConsumerMasterId { get; set; }
        public string GroupId
        {
            get { return groupId; }
            set
            {
                groupId = value;
                RaisePropertyChanged();
            }
        }
        public string GroupName
        {
            get { return groupName; }
            set
            {
                groupName = value;
                RaisePropertyChanged();
            }
        }
        
        public string TimeZone
        {
            get
            {
                return timeZone;
            }
            set
            {
                timeZone = value;
                RaisePropertyChanged();
            }
        }

        public ObservableCollection<ACList> ACList
        {
            get
            {
                return aCList;
            }
            set
            {
                aCList = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Starts at on_40 until the setter assigns a new value.
        /// </summary>
        private string _powerOnOffImage = "on_40";
        public string PowerOnOffImage
        {
            get
            {
                return _powerOnOffImage;
            }
            set
            {
                _powerOnOffImage = value;
                RaisePropertyChanged();
            }
        }
    }

    public class ACList : BindableBase
    {
        string _aCStateData;
        string _modeImg;
        string _powerOnOffImage = "";
        string _mainACPowerbutton = "";
        string _setTemp = " ";
        string _indoorTemp = "";

        public string Id { get; set; }
        public string DeviceUniqueId { get; set; }
        public string Name { get; set; }
        public string ACModelId { get; set; }
        public string Description { get; set; }
        public string CreatedDate { get; set; }
        public string FirmwareUpgradeStatus { get; set; }
        public string URL { get; set; }
        public string File { get; set; }
        public string MeritFeature { get; set; }
        public string AdapterType { get; set; }
        public string FirmwareCode { get; set; }
        public string FirmwareVersion { get; set; }

        public string ACStateData
        {
            get
            {
                return _aCStateData;
            }
            set
            {
                _aCStateData = value;        
                // Only a value longer than two characters whose first two characters are 30
                // changes the image, and then only to on_40; any other value leaves the current
                // image. Example: 30A1 sets on_40, while 31A1 or 30 on its own leaves the image as
                // it was.
                if (!string.IsNullOrEmpty(_aCStateData))
                { 
                    if (_aCStateData?.Length > 2)
                    {
                        if (_aCStateData?.Substring(0, 2) == "30")
                        {
                            // Writes the field directly and skips the PowerOnOffImg setter, so the
                            // explicit notification below is what makes bindings re-read it.
                            _powerOnOffImage = "on_40";
                        }   
                    }
                }
                RaisePropertyChanged();
                // Raised by name on every set, even when the image did not change.
                RaisePropertyChanged("PowerOnOffImg");
            }
        }

        public System.Collections.Generic.List<CurrentACStateModel.ModeValues> ModeValues { get; set; }
        public string PowerOnOffImg
        {
            get
            {
                return _powerOnOffImage;
            }
            set
            {
                _powerOnOffImage = value;
                RaisePropertyChanged();
            }
        }

        public string MainACPowerbutton
        {
            get
            {
                return _mainACPowerbutton;
            }
            set
            {
                _mainACPowerbutton = value;
                RaisePropertyChanged();
            }
        }
        /// <summary>
        /// Nullable and raises no notification, unlike the display members.
        /// </summary>
        public int? On { get; set; }
        public string ModeImg
        {
            get
            {
                return _modeImg;
            }
            set
            {
                _modeImg = value;
                RaisePropertyChanged();
            }
        }
        public string SetTemp
        {
            get
            {
                return _setTemp;
            }
            set
            {
                _setTemp = value;
                RaisePropertyChanged();
            }
        }
        public string IndoorTemp
        {
            get
            {
                return _indoorTemp;
            }
            set
            {
                _indoorTemp = value;
                RaisePropertyChanged();
            }
        }
    }

    public class ACCount
    {
        public int TotalCount { get; set; }
        public int TotalAC { get; set; }
        public int TotalEstia { get; set; }
    }
}
