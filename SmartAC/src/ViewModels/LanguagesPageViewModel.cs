/*
 * Presents a fixed list of twenty languages and, once the user confirms a choice, switches the
 * app's culture and reloads the home screen. The constructor fills LanguageList with pairs of an
 * internal language key and a localized display name, and wires ItemTappedCommand to the tap
 * handler. The view must set SelectedLanguage before the command runs, because the handler reads
 * it for both the dialog text and the culture lookup. On confirmation the handler updates shared
 * static state in Constants, App and AppResources, saves the culture only outside demo mode, and
 * opens either the demo or the normal home stack.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;
using Prism.Commands;
using Prism.Navigation;
using Prism.Mvvm;
using SmartAC.common;
using SmartAC.Helper;
using SmartAC.Interfaces.UserServices;
using SmartAC.Resx;
using Acr.UserDialogs;

namespace SmartAC.ViewModels
{
    public class LanguagesPageViewModel : BindableBase
    {
        /// <summary>
        /// Injected by the constructor and used only to reset the navigation stack after a language
        /// change.
        /// </summary>
        INavigationService navigationServices;

        private List<LanguageSettingModel> _languageList;

        private LanguageSettingModel _selectedLanguage;

        public ICommand LanguageSelectionCommand { get; set; }

        public List<LanguageSettingModel> LanguageList
        {
            get { return _languageList; }
            set { _languageList = value; RaisePropertyChanged("LanguageList"); }
        }

        public LanguageSettingModel SelectedLanguage
        {
            get { return _selectedLanguage; }
            set { _selectedLanguage = value; RaisePropertyChanged("SelectedLanguage"); }
        }

        public DelegateCommand ItemTappedCommand { get; set; }

        public LanguagesPageViewModel(INavigationService navigationService)
        {
            navigationServices = navigationService;
            // The Language key, not the display name, is stored in
            // Constants.LanguageSelectionStatus and passed to Utility.GetLanguageCultureInfo.
            // Display names are read from AppResources when the page model is built, so they are
            // in the culture that was active at that moment.
            LanguageList = new List<LanguageSettingModel>(new List<LanguageSettingModel>()
            {
                new LanguageSettingModel(){Language = "English" , DisplayName = AppResources.English},
                new LanguageSettingModel(){Language = "Chinese" , DisplayName = AppResources.Chinese},
                new LanguageSettingModel(){Language = "Chinese_Traditional" , DisplayName = AppResources.TraditionalChinese},
                new LanguageSettingModel(){Language = "Croatian" , DisplayName = AppResources.Croatian},
                new LanguageSettingModel(){Language = "Czech" , DisplayName = AppResources.Czech},
                new LanguageSettingModel(){Language = "Danish" , DisplayName = AppResources.Danish},
                new LanguageSettingModel(){Language = "Deutsch" , DisplayName = AppResources.Deutsch},
                new LanguageSettingModel(){Language = "Dutch" , DisplayName = AppResources.Netherlands},
                new LanguageSettingModel(){Language = "Finnish" , DisplayName = AppResources.Finnish},
                new LanguageSettingModel(){Language = "French" , DisplayName = AppResources.French},
                new LanguageSettingModel(){Language = "Greek" , DisplayName = AppResources.Greek},
                new LanguageSettingModel(){Language = "Hungarian" , DisplayName = AppResources.Hungarian},
                new LanguageSettingModel(){Language = "Italian" , DisplayName = AppResources.Italian},
                new LanguageSettingModel(){Language = "Korean" , DisplayName = AppResources.Korean},
                new LanguageSettingModel(){Language = "Norwegian" , DisplayName = AppResources.Norwegian},
                new LanguageSettingModel(){Language = "Polish" , DisplayName = AppResources.Polish},
                new LanguageSettingModel(){Language = "Portuguese" , DisplayName = AppResources.Portuguese},
                new LanguageSettingModel(){Language = "Spanish" , DisplayName = AppResources.Spanish},
                new LanguageSettingModel(){Language = "Swedish" , DisplayName = AppResources.Swedish},
                new LanguageSettingModel(){Language = "Thai" , DisplayName = AppResources.Thai},
            });
            // The command takes no parameter, so the tapped item must already be in
            // SelectedLanguage when it fires.
            ItemTappedCommand = new DelegateCommand(OnItemTappedAsync);
        }

        /// <summary>
        /// Because this is async void, no caller can observe its exceptions, so the handler catches
        /// them all itself.
        /// </summary>
        private async void OnItemTappedAsync()
        {
            try
            {
                // Picking French, for example, gives the switch prefix, then the French display
                // name between two quote strings, then a line break and the all-users warning.
                string lCustomMessage = AppResources.swithto + AppResources.openQuotes + SelectedLanguage.DisplayName + AppResources.openQuotes + "\n" + AppResources.affectallusers;
                // Swaps the literal line feed for the platform's newline sequence before the text
                // goes to the dialog.
                lCustomMessage = lCustomMessage.Replace("\n", Environment.NewLine);
                // This returns true only when the Ok button is pressed; Cancel leaves every
                // setting unchanged.
                bool result = await UserDialogs.Instance.ConfirmAsync(lCustomMessage, AppResources.Changelanguage, AppResources.Ok, AppResources.Cancel);
                if (result)
                {
                    SmartAC.common.Constants.LanguageSelectionStatus = SelectedLanguage.Language;
                    // The platform localization service changes first, and then the same culture
                    // code is looked up again for App.CultureCode.
                    DependencyService.Get<ILocalizationService>().ChangeLocale(Utility.GetLanguageCultureInfo(SelectedLanguage.Language).CultureCode);
                    App.CultureCode = Utility.GetLanguageCultureInfo(SelectedLanguage.Language).CultureCode;
                    // After this assignment, resource lookups return the new language, so the two
                    // Home strings below must be read after it to pick up the translated text.
                    AppResources.Culture = new System.Globalization.CultureInfo(App.CultureCode);
                    Constants.homestring = AppResources.Home;
                    Constants.Demohomestring = AppResources.HomeDemo;
                    // In demo mode the culture code is not written to Preferences.
                    if (!Constants.IsDemoMode)
                        Preferences.SetLanguageCultureCode(App.CultureCode);

                    if (Constants.IsDemoMode)
                    {
                        // The flag is set before navigating so that it is already in place when
                        // the demo home stack is built.
                        Constants.LangFromDemoMode = true;
                        // The leading slash makes Prism replace the whole stack: a menu page, a
                        // modally shown navigation page, and the demo home page inside it.
                        await navigationServices.NavigateAsync("/DMMenuPage/NavigationPage?useModalNavigation=true/DMHomePage");
                    }
                    else
                    {
                        await navigationServices.NavigateAsync("/MenuPage/NavigationPage?useModalNavigation=true/HomePage");
                    }
                }
                return;
            }
            catch (Exception ex)
            {
                // Any failure is handled without an alert, including a NullReferenceException
                // thrown while building the message when nothing is selected.
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }
    }
}
