/*
 * Manages the AP mode guide popup. Two static helpers find every popup on the Rg.Plugins.Popup
 * stack whose runtime type is named ApModeGuidePage and remove each one with animation.
 * ShowApGuidePopup then navigates to a fresh ApModeGuidePage, so the new guide is not stacked on
 * top of an earlier copy. The instance's OK command goes back with "RetryAdapterPairing" set to
 * true for the previous page to act on.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using SmartAC.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAC.ViewModels
{
    public class ApModeGuidePageViewModel : BindableBase, INavigationAware
    {
        private INavigationService _navigationService { get; }
        public ICommand OkButtonCommand { get; set; }
       
        public ApModeGuidePageViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;
            OkButtonCommand = new DelegateCommand(OkButtonCommandClicked);
           
        }

        private void OkButtonCommandClicked()
        {
            NavigationParameters navigationParameters = new NavigationParameters();
            navigationParameters.Add("RetryAdapterPairing", true);
            // The back navigation is started but not awaited, so the handler returns before the
            // page has closed.
            _navigationService.GoBackAsync(navigationParameters);
        }

        /// <summary>
        /// Takes the caller's navigation service because, being static, it has no instance state to
        /// use.
        /// </summary>
        public static async void ShowApGuidePopup(INavigationService navigationService)
        {
            System.Collections.Generic.IReadOnlyList<Rg.Plugins.Popup.Pages.PopupPage> popupStack = PopupNavigation.Instance.PopupStack;
            
             Rg.Plugins.Popup.Pages.PopupPage _popupPage = null;
             var pageCount = 0;
             // Matches are copied into a list first, so the popup stack is not altered while it is
             // still being enumerated.
             var guidePages = new List<Rg.Plugins.Popup.Pages.PopupPage>();
             
            // Collects matches by type name only; the loop then removes each of those pages
            // wherever it sits on the stack.
            foreach(var element in popupStack)
            {
                if(element.GetType().Name == "ApModeGuidePage")
                {
                    _popupPage = element;
                    guidePages.Add(element);
                    pageCount++;
                }
            }
            if(_popupPage != null)
            {
                // Each removal is awaited before the next starts. For example, with two guide
                // popups on the stack, the second is removed only after the first one's animation
                // finishes.
                for(int i =0 ; i <pageCount ; i++)
                {
                    await PopupNavigation.Instance.RemovePageAsync(guidePages[i], true);
                }
            }
           // Navigation happens even when no guide popup was found, which covers opening the guide
           // for the first time.
           await navigationService.NavigateAsync("ApModeGuidePage");
        }

        /// <summary>
        /// Performs the same removal as ShowApGuidePopup without opening a new page; with no guide
        /// popup on the stack it does nothing.
        /// </summary>
        public static async void HideApGuidePopup()
        {
            System.Collections.Generic.IReadOnlyList<Rg.Plugins.Popup.Pages.PopupPage> popupStack = PopupNavigation.Instance.PopupStack;
            

            Rg.Plugins.Popup.Pages.PopupPage _popupPage = null;
            var pageCount = 0;
            var guidePages = new List<Rg.Plugins.Popup.Pages.PopupPage>();

            foreach (var element in popupStack)
            {
                if (element.GetType().Name == "ApModeGuidePage")
                {
                    _popupPage = element;
                    guidePages.Add(element);
                    pageCount++;
                }
            }
            if (_popupPage != null)
            {
                for (int i = 0; i < pageCount; i++)
                {
                    await PopupNavigation.Instance.RemovePageAsync(guidePages[i], true);
                }
            }
            
        }

        #region NavigationAware interface methods

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            
        }
        public void OnNavigatedTo(INavigationParameters parameters)
        {
            
        }

        #endregion

    }
}
