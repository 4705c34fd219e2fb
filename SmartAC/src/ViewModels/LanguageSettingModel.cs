/*
 * Plain data holder that pairs a Language value with its DisplayName. Both properties are public
 * and settable.
 */
using Plugin.Badge.Abstractions;
using Prism.Mvvm;
using Prism.Navigation;
using Xamarin.Forms;

namespace SmartAC.ViewModels
{
    public class LanguageSettingModel
    {
        public string Language { get; set; }

        public string DisplayName { get; set; }

        public LanguageSettingModel()
        {
        }
    }
}
