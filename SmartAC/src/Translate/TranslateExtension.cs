/*
 * XAML markup extension that turns its Text key into a localized string from the embedded
 * AppResources table. The culture is fixed once per instance in the constructor: it comes from
 * App.CultureCode when that is set, otherwise from the localization service's default. Each
 * ProvideValue call then looks the key up in that culture.
 */
using SmartAC.Interfaces.UserServices;
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAC.Translate
{
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        private readonly CultureInfo ci;
        const string ResourceId = "SmartAC.Resx.AppResources";

        public TranslateExtension()
        {
            if (string.IsNullOrEmpty(App.CultureCode))
            {
                ci = DependencyService.Get<ILocalizationService>().GetCurrentCultureInfo();
            }
            else
            {
                ci = DependencyService.Get<ILocalizationService>().GetCurrentCultureInfo(App.CultureCode);
            }
        }
        public string Text { get; set; }
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null) return "";
            var resmgr = new ResourceManager(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly);
            var translation = resmgr.GetString(Text, ci);
            // A key missing from the resources returns the key itself, so untranslated text still
            // shows instead of a blank.
            if (translation == null)
            {
                translation = Text;
            }
            return translation;
        }
    }
}
