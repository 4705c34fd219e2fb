/*
 * Runs the home screen in demo mode: the constructor marks the app as demo and logged out, builds
 * one child list view model for air conditioners and one for Estia units, and wires the toolbar
 * commands. Every later action branches on SelectedACTypeTab and reads data from whichever child
 * list matches it. Refreshing shows that child's list, hides the other, then asks the child to
 * reload its items. Scheduling and energy monitoring go to DM-prefixed pages, passing the current
 * list as navigation parameters, or show an alert when the list holds nothing usable.
 */
using Prism.Commands;
using Prism.Navigation;
using SmartAC.common;
using SmartAC.Demo;
using SmartAC.Helper;
using SmartAC.Models.ACServices;
using SmartAC.Models.EstiaModels;
using SmartAC.Resx;
using SmartAC.Services.GroupServices;
using Syncfusion.SfChart.XForms;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using static SmartAC.common.Constants;

namespace SmartAC.ViewModels
{
    /// <summary>
    /// Subclass of the regular home page view model that swaps in demo-specific lists, pages and
    /// alerts.
    /// </summary>
    public class DMHomePageViewModel : HomePageViewModel
    {
        public DMHomePageViewModel(INavigationService navigationService, GroupServices groupServices) : base(navigationService, groupServices)
        {
            // Each child list gets this view model as its parent and starts on the same tab, so
            // both agree on which type is selected.
            ACListViewModel = new DMHomePageACListViewModel(_navigationService, groupServices, this);
            ACListViewModel.SetSelectedACTypeTab(SelectedACTypeTab);

            EstiaListViewModel = new DMHomePageEstiaListViewModel(_navigationService, this);
            EstiaListViewModel.SetSelectedACTypeTab(SelectedACTypeTab);

            EnergyMonitoringBtnCommand = new DelegateCommand(GoToEnergyMonitoringPage);
            ServicesBtnCommand = new DelegateCommand(GoToServicesPage);
            MessagesBtnCommand = new DelegateCommand(GoToMessagesPage);

            // These are global statics, so every other screen sees the app as a logged-out demo
            // until the menu's exit path sets IsDemoMode back to false.
            Constants.IsDemoMode = true;
            Constants.LoginStatus = false;
        }

        protected override void RegisterMobileDevice()
        {
            //dont do anything
        }

        protected override async Task GoToSchedulerpage()
        {
            if (SelectedACTypeTab == ACTypeTabEnum.AIR_CONDITIONER)
            {
                var navigationParams = new NavigationParameters();
                navigationParams.Add("IsScheduleSet", ACListViewModel.AcGroupList?.ToList());
                await this._navigationService.NavigateAsync("DMSchedulerPage", navigationParams);
            }
            else
            {
                // Navigation happens only when the list holds more than one item; null, empty or
                // single-item lists show the alert instead.
                if (EstiaListViewModel.EstiaListItems != null && EstiaListViewModel.EstiaListItems.Count > 1)
                {
                    var navigationParams = new NavigationParameters();
                    navigationParams.Add("EstiaListItems", EstiaListViewModel.EstiaListItems);
                    await this._navigationService.NavigateAsync("DMSchedulerEstiaPage", navigationParams);
                }
                else
                {
                    Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.PleasetrytoaddatleastoneEstia);
                }
            }
        }
        private void GoToEnergyMonitoringPage()
        {
            // Connectivity is checked first, so when offline only the offline alert appears,
            // whatever the tab.
            if (HomeDataFactory.IsNetworkAvilable())
            {
                if(SelectedACTypeTab == ACTypeTabEnum.AIR_CONDITIONER)
                {
                    if (ACListViewModel.AcGroupList != null)
                    {
                        var navigationParams = new NavigationParameters();
                        navigationParams.Add("AcGroupList", ACListViewModel.AcGroupList);
                        navigationParams.Add("SelectedACTypeTab", SelectedACTypeTab);
                        // Group header rows are not units; a list made only of headers, for
                        // example two group titles with no members, shows the no-AC-under-group
                        // alert.
                        if (ACListViewModel.AcGroupList.Where(ac => !ac.IsGroupHeader).Any())
                        {
                            this._navigationService.NavigateAsync("DMEnergyMonitoringPage", navigationParams);
                        }
                        else
                        {
                            Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.NoAcUndergroup);
                        }
                    }
                    else
                    {
                        Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.PleasetrytoaddatleastoneAC);
                    }
                }
                else
                {
                    if (SelectedACTypeTab == ACTypeTabEnum.ESTIA)
                    {
                        if(EstiaListViewModel.EstiaListItems != null)
                        {
                            var navigationParams = new NavigationParameters();
                            navigationParams.Add("EstiaListItems", EstiaListViewModel.EstiaListItems);
                            navigationParams.Add("SelectedACTypeTab", SelectedACTypeTab);
                            // For Estia the test is the reverse: at least one header row that is
                            // not the all-units group must exist.
                            if (EstiaListViewModel.EstiaListItems.Where(ac => ac.IsGroupHeader && !ac.IsGroupAll).Any())
                            {
                                this._navigationService.NavigateAsync("DMEnergyMonitoringPage", navigationParams);
                            }
                            else
                            {
                                Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.PleasetrytoaddatleastoneEstia);
                            }
                        }
                        else
                        {
                            Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.PleasetrytoaddatleastoneEstia);
                        }
                    }
                }
            }
            else
            {
                Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
            }
        }

        private void GoToServicesPage()
        {
        }

        private void GoToMessagesPage()
        {
            BasePageModel.ShowAlert(AppResources.DemoAlertError);
        }

        public override Task RefreshACList()
        {
            // Runs on a thread-pool thread, so the visibility flags bound to the UI are changed
            // through the main thread. That change is queued, not waited on, so the refresh below
            // can begin before the lists swap.
            return Task.Run(async () =>
            {
                if (SelectedACTypeTab == ACTypeTabEnum.AIR_CONDITIONER)
                {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            ACListViewModel.IsListVisible = true;
                            EstiaListViewModel.IsListVisible = false;
                        });
                    
                    // Only the child matching the current tab reloads; the hidden list keeps its
                    // old items.
                    await ACListViewModel.RefreshACList();
                }
                else
                {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            ACListViewModel.IsListVisible = false;
                            EstiaListViewModel.IsListVisible = true;
                        });
                    
                    await EstiaListViewModel.RefreshACList();
                }
            });
        }

        /// <summary>
        /// The tab strip is 56 high only for the SOLVIMEX brand and 0 for any other, which hides
        /// it; both lists then get the tab again.
        /// </summary>
        private void ShowOrHideTabByDeviceTimezone()
        {
            if (App.AppBrandName == AppBranding.SOLVIMEX.ToString())
            {
                TabViewHeight = 56;
            }
            else
            {
                TabViewHeight = 0;
            }
            // Passes the current tab to both lists again, so they match the parent after each home
            // page refresh.
            ACListViewModel.SetSelectedACTypeTab(SelectedACTypeTab);
            EstiaListViewModel.SetSelectedACTypeTab(SelectedACTypeTab);
        }

        protected override void RefreshHomePage()
        {
            try
            {
                ShowOrHideTabByDeviceTimezone();
                RefreshACList();
            }
            catch (Exception ex)
            {
                if (!string.IsNullOrEmpty(ex.Message))
                {
                    // The IsTokenExpired flag makes only the first expired-token error send the
                    // user to the login page; later ones just show their message.
                    if (ex.Message.Contains(AppResources.TokenExpired) && !App.IsTokenExpired)
                    {
                        BasePageModel.ShowAlert(ex.Message);
                        App.IsTokenExpired = true;
                        ((App)App.Current).InitializeLoginPage();
                    }
                    else
                    {
                        BasePageModel.ShowAlert(ex.Message);
                    }

                }
            }
        }
    }
}
