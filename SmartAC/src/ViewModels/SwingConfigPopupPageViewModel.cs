/*
 * Shows the swing and louver options for one AC unit and hands the chosen value back through
 * SwingResultCallback. Initialize reads the model id, current swing value, device id and version
 * object from navigation parameters. It maps the swing value back to a SwingDir or LouverPos name
 * through Global.SwingValuesDictionary and hides option groups that stored per-device flags mark
 * as not supported. Tapping an option either records such a flag in Application.Current.Properties
 * and shows a toast, or stores the choice and runs OkBtnClicked at once. Each update method sets
 * the other field to Disabled, so after a tap only one of _louverPos and _swingDir is active.
 */
namespace SmartAC.ViewModels
{
    using Acr.UserDialogs;
    using Prism.Commands;
    using Prism.Common;
    using Prism.Mvvm;
    using Prism.Navigation;
    using SmartAC.Helper;
    using SmartAC.Interfaces.LoggingService;
    using SmartAC.Resx;
    using SmartAC.Services.ACServices;
    using System;
    using System.Linq;
    using System.Windows.Input;
    using Xamarin.Forms;

    public class SwingConfigPopupPageViewModel : BindableBase, IInitialize
    {
        #region Private Members
        private static ILogger logger = Services.LoggerServices.AppCenterLogger.Instance;
        private INavigationService _navigationService { get; }

        /// <summary>
        /// Set only in Initialize. lorsaviaVersion is dereferenced by Initialize and by both click
        /// handlers to build the per-device property keys.
        /// </summary>
        private string acModelId;
        private string acDeviceUniqueId;
        private LorsaviaVersion lorsaviaVersion;
        #endregion

        #region public members
        public DelegateCommand OkBtnClickedCommand { get; set; }
        public ICommand LouverClickedCommand { get; set; }


        public ICommand SwingClickedCommand { get; set; }
        public bool IsLouverFixedPosVisible
        {
            get
            {
                return _isLouverFixedPosVisible;
            }
            set
            {
                _isLouverFixedPosVisible = value;
                RaisePropertyChanged("IsLouverFixedPosVisible");
            }
        }
        public bool IsLRLouverVisible
        {
            get
            {
                return _isLRLouverVisible;
            }
            set
            {
                _isLRLouverVisible = value;
                RaisePropertyChanged("IsLRLouverVisible");
            }
        }

        public bool IsSwingConfigVisible
        {
            get
            {
                return _isSwingConfigVisible;
            }
            set
            {
                _isSwingConfigVisible = value;
                RaisePropertyChanged("IsSwingConfigVisible");
            }
        }

        /// <summary>
        /// Must be assigned before any option is tapped, because OkBtnClicked invokes it directly.
        /// </summary>
        public CallBackDelegate SwingResultCallback { get; set; }
        #endregion

        #region constructor

        public SwingConfigPopupPageViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;

            // Each command's parameter is an option name that is matched against the LouverPos or
            // SwingDir member names.
            LouverClickedCommand = new DelegateCommand<string>(LouverPosClicked);
            SwingClickedCommand = new DelegateCommand<string>(SwingDirClicked);
            OkBtnClickedCommand = new DelegateCommand(OkBtnClicked);
        }
       
        #endregion

        #region Private Methods  

        private void LouverPosClicked(string louverPos)
        {
            // The selection is accepted only when the model id is "3" and the version reports
            // fixed louver positions as supported. For example, model "3" with support goes to the
            // else branch, while model "2" always shows the toast.
            if ((acModelId == "3" && !lorsaviaVersion.IsLouverFixedPosSupported) || !(acModelId == "3"))
            {
                // Remove comes before Add because Add throws on an existing key. The key joins the
                // merit feature and the device id, so the flag is kept per device and Initialize
                // reads it to hide the fixed-position options.
                Application.Current.Properties.Remove("FixedLouverNG_" + lorsaviaVersion.ACMeritFeature + "_" + acDeviceUniqueId);
                Application.Current.Properties.Add("FixedLouverNG_" + lorsaviaVersion.ACMeritFeature + "_" + acDeviceUniqueId, true);
                UserDialogs.Instance.Toast(AppResources.ModelNotSupport_Error, TimeSpan.FromSeconds(3));
            }
            else
            {
                // There is no separate confirm step: the result is returned as soon as the option
                // is stored.
                UpdateLouverUIByValue(louverPos);
                OkBtnClicked();
            }
        }

        private void SwingDirClicked(string swingDir)
        {
            // Uses the same gate with IsLRLouverSupported, but "Unused" and "Vertical" still pass
            // on unsupported models. For example, model "2" with "Vertical" skips the inner block
            // and is applied.
            if ((acModelId == "3" && !lorsaviaVersion.IsLRLouverSupported) || !(acModelId == "3"))
            {
                if (swingDir != "Unused" && swingDir != "Vertical")
                {
                    Application.Current.Properties.Remove("LRLouverNG_" + lorsaviaVersion.ACMeritFeature + "_" + acDeviceUniqueId);
                    Application.Current.Properties.Add("LRLouverNG_" + lorsaviaVersion.ACMeritFeature + "_" + acDeviceUniqueId, true);
                    UserDialogs.Instance.Toast(AppResources.ModelNotSupport_Error, TimeSpan.FromSeconds(3));
                    return;
                }
            }
            
            UpdateSwingUIByValue(swingDir);
            OkBtnClicked();            
        }

        /// <summary>
        /// The louver position takes precedence when both are set. If both are Disabled, the
        /// callback gets empty parameters. Otherwise the enum name is looked up in
        /// Global.SwingValuesDictionary, and that indexer throws if the name has no entry.
        /// </summary>
        private void OkBtnClicked()
        {
            var swingPopupResult = new NavigationParameters();
            if (!(_louverPos.Equals(LouverPos.Disabled) && _swingDir.Equals(SwingDir.Disabled)))
            {
                if (!_louverPos.Equals(LouverPos.Disabled))
                {
                    swingPopupResult.Add("SwingConfigPopupPageResult", Global.SwingValuesDictionary[_louverPos.ToString()]);
                }
                else if (!_swingDir.Equals(SwingDir.Disabled))
                {
                    swingPopupResult.Add("SwingConfigPopupPageResult", Global.SwingValuesDictionary[_swingDir.ToString()]);
                }
            }
            // The popup is hidden before the callback runs, so the caller sees it closed.
            IsSwingConfigVisible = false;
            SwingResultCallback.Invoke(swingPopupResult);
        }

        private void UpdateLouverUIByValue(string louverPos)
        {
            // Enum.Parse runs only on an exact member-name match, so an unknown string leaves
            // _louverPos unchanged. _swingDir is still cleared.
            foreach (var allLouverPos in (LouverPos[])Enum.GetValues(typeof(LouverPos)))
            {
                if (Enum.GetName(typeof(LouverPos), allLouverPos) == louverPos)
                {
                    _louverPos = (LouverPos)Enum.Parse(typeof(LouverPos), louverPos);
                }
            }
            _swingDir = SwingDir.Disabled;
        }

        /// <summary>
        /// This mirrors UpdateLouverUIByValue: an unknown name leaves _swingDir as it was, and
        /// _louverPos is always cleared.
        /// </summary>
        private void UpdateSwingUIByValue(string swingDir)
        {
            foreach (var allSwingDir in (SwingDir[])Enum.GetValues(typeof(SwingDir)))
            {
                if (Enum.GetName(typeof(SwingDir), allSwingDir) == swingDir)
                {
                    _swingDir = (SwingDir)Enum.Parse(typeof(SwingDir), swingDir);
                }
            }
            _louverPos = LouverPos.Disabled;
        }
        #endregion

        #region Event
        public void Initialize(INavigationParameters parameters)
        {
            try
            {
                // Nothing is set up unless "ACModelId" is present. A missing "SwingValue" leaves
                // _airswing as "".
                if ((parameters != null) && (parameters.ContainsKey("ACModelId")))
                {
                    acModelId = parameters["ACModelId"] as string;
                    string _airswing = "";
                    if (parameters.ContainsKey("SwingValue"))
                    {
                        _airswing = parameters["SwingValue"] as string;
                    }

                    if (parameters.ContainsKey("LorsaviaVersion"))
                    {
                        lorsaviaVersion = parameters["LorsaviaVersion"] as LorsaviaVersion;
                    }

                    if (parameters.ContainsKey("ACDeviceUniqueId"))
                    {
                        acDeviceUniqueId = parameters["ACDeviceUniqueId"] as string;
                    }

                    // Reverse lookup: the key of the first entry whose value equals the stored
                    // swing value. With no match, FirstOrDefault gives a default pair whose Key is
                    // null, so neither loop below changes a field.
                    var selectedValue = Global.SwingValuesDictionary.FirstOrDefault(x => x.Value == _airswing);
                    var _swingHoriValue = selectedValue.Key;
                    foreach (var swindir in (SwingDir[])Enum.GetValues(typeof(SwingDir)))
                    {
                        if ((swindir.ToString() == _swingHoriValue))
                        {
                            _swingDir = swindir;
                        }
                    }
                    // The order matters here. This call clears _louverPos. UpdateLouverUIByValue
                    // clears _swingDir, so it runs only when the key matched a LouverPos.
                    UpdateSwingUIByValue(_swingDir.ToString());
                    foreach (var louverpos in (LouverPos[])Enum.GetValues(typeof(LouverPos)))
                    {
                        if ((louverpos.ToString() == _swingHoriValue))
                        {
                            _louverPos = louverpos;
                        }
                    }
                    if (!_louverPos.Equals(LouverPos.Disabled))
                    {
                        UpdateLouverUIByValue(_louverPos.ToString());
                    }

                    // The Prism.Common TryGetValue extension leaves the flag false when the key is
                    // missing. The visibility properties start true and are only ever switched off
                    // here.
                    Application.Current.Properties.TryGetValue<bool>("FixedLouverNG_" + lorsaviaVersion.ACMeritFeature + "_" + acDeviceUniqueId, out bool fixedLouverNG);
                    if (fixedLouverNG)
                    {
                        IsLouverFixedPosVisible = !fixedLouverNG;
                    }
                    Application.Current.Properties.TryGetValue<bool>("LRLouverNG_" + lorsaviaVersion.ACMeritFeature + "_" + acDeviceUniqueId, out bool lrLouverNG);
                    if (lrLouverNG)
                    {
                        IsLRLouverVisible = !lrLouverNG;
                    }                }
            }
            catch (Exception ex)
            {

                Helper.Utility.HandleExceptionWithoutAlert(ex);
            }
        }

        #endregion

        #region Class
        /// <summary>
        /// The signature of SwingResultCallback. It receives the result parameters built by
        /// OkBtnClicked.
        /// </summary>
        public delegate void CallBackDelegate(INavigationParameters status);

        /// <summary>
        /// Both start as Disabled, which OkBtnClicked treats as "no choice".
        /// </summary>
        private LouverPos _louverPos = LouverPos.Disabled;
        private SwingDir _swingDir = SwingDir.Disabled;

        /// <summary>
        /// Both option groups start visible until a stored flag turns them off.
        /// </summary>
        private bool _isLouverFixedPosVisible = true;
        private bool _isLRLouverVisible = true;
        private bool _isSwingConfigVisible;
        #endregion
    }
}
