/*
 * Loads the country list from the user service, sorts it by name and groups it by category for a
 * grouped list. The user then picks a country before moving on to the user-name page. A tap copies
 * the selected item's title and id into the static App.countryName and App.countryId. It enables
 * the Next button once the id is not -1 and moves the IsSelected mark within the tapped item's
 * group. Next navigates only when App.countryId is not -1. The constructor starts loading without
 * waiting for it and also clears App.CheckRegistrationPageCondition.
 */
using System;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using SmartAC.common;
using SmartAC.Models;
using SmartAC.Resx;
using System.Collections.ObjectModel;
using SmartAC.Services.UserServices;
using System.Collections.Generic;
using System.Linq;
using SmartAC.Models.Userservices;
using Acr.UserDialogs;
using SmartAC.Helper;

namespace SmartAC.ViewModels
{
    public class CountryPageViewModel : BindableBase
    {
        INavigationService navigationServices;
        string countryName = AppResources.Pleaseselectcountry;
        ObservableCollection<Grouping<string, CountryOptions>> _countryList = new ObservableCollection<Grouping<string, CountryOptions>>();
        /// <summary>
        /// Holds the grouped list built by LoadCountry, and the tap handler searches it to find
        /// which group's selection to reset. After loading, UserCountryResList points at this same
        /// collection.
        /// </summary>
        ObservableCollection<Grouping<string, CountryOptions>> countryOptionsList = new ObservableCollection<Grouping<string, CountryOptions>>();

        public DelegateCommand NextEventCommand { get; set; }
        public System.Windows.Input.ICommand countryItemTapped { get; set; }

        public ObservableCollection<Grouping<string, CountryOptions>> UserCountryResList
        {
            get
            {
                return _countryList;
            }
            set
            {
                _countryList = value;
                RaisePropertyChanged("UserCountryResList");
            }
        }

        /// <summary>
        /// Starts at Constants.Disabled. Only a tap on an item whose id is not -1 raises it to
        /// Constants.Enabled, and nothing here lowers it again.
        /// </summary>
        double _buttonOpacity = Constants.Disabled;
        public double ButtonOpacity
        {
            get
            {
                return _buttonOpacity;
            }
            set
            {
                _buttonOpacity = value;
                RaisePropertyChanged("ButtonOpacity");
            }
        }

        /// <summary>
        /// Bound to the list's selected item. This placeholder in category A is replaced once the
        /// user taps a row.
        /// </summary>
        CountryOptions _countySelectedItemListView = new CountryOptions(CountryCategory.CategoryA);
        public CountryOptions countySelectedItemListView
        {
            get
            {
                return _countySelectedItemListView;
            }
            set
            {
                _countySelectedItemListView = value;
                RaisePropertyChanged(nameof(countySelectedItemListView));
            }
        }

        public CountryPageViewModel(INavigationService navigationService)
        {
            navigationServices = navigationService;
            NextEventCommand = new DelegateCommand(GoToUserNamePage);
            countryItemTapped = new DelegateCommand(countrylistseleced);
            LoadCountry();
            App.CheckRegistrationPageCondition = false;
        }

        void countrylistseleced()
        {
            var selectedItem = countySelectedItemListView;

            if (selectedItem == null)
            {
                return;
            }
            else
            {
                App.countryName = selectedItem.Title;
                App.countryId = selectedItem.Id;
                // An id of -1 leaves the button opacity unchanged, and GoToUserNamePage checks the
                // same value.
                if (App.countryId != -1)
                {
                    ButtonOpacity = Constants.Enabled;
                }
                foreach (Grouping<string, CountryOptions> obj in countryOptionsList)
                {
                    // Only the group holding the tapped item has its previous selection cleared,
                    // so a mark in another group would stay set.
                    if (obj.Contains(selectedItem))
                    {
                        foreach (CountryOptions background in obj.Where(x => x.IsSelected == true))
                        {
                            background.IsSelected = false;
                        }
                        selectedItem.IsSelected = true;
                    }
                }
            }
        }

        async void LoadCountry()
        {
            try
            {
                UserDialogs.Instance.ShowLoading(AppResources.LoadingDots);
                UserServices initServices = new UserServices();
                initServices.Initialize();
                UserDialogs.Instance.HideLoading();


                UserDialogs.Instance.ShowLoading(AppResources.LoadingDots);
                var result = await UserServices.GetCountryList();
                UserDialogs.Instance.HideLoading();

                if (result != null)
                {
                    List<CountryOptions> CountryOptionsList = new List<CountryOptions>();
                    foreach (UserRegistrationModel.ResObj country in result.ResObj)
                    {
                        UserRegistrationModel.ResObj obj = new UserRegistrationModel.ResObj();
                        CountryOptionsList.Add(new CountryOptions(CountryCategory.CategoryA, country.Name, country.Id, false));
                    }
                    // Sorted before grouping because LINQ grouping keeps element order, so each
                    // group stays alphabetical by title.
                    CountryOptionsList = CountryOptionsList.OrderBy(x => x.Title).ToList();

                    // Every item is created with CategoryA, so this yields a single group keyed by
                    // that category's name.
                    var RadioButtonGrouping = from item in CountryOptionsList
                                              group item by item.Category into radioGroups
                                              select new Grouping<string, CountryOptions>(radioGroups.Key.ToString(), radioGroups);

                    countryOptionsList = new ObservableCollection<Grouping<string, CountryOptions>>(RadioButtonGrouping);


                    UserCountryResList = countryOptionsList;
                }
                else
                {
                    UserDialogs.Instance.HideLoading();
                    // A null result shows the no-country alert. A thrown exception is logged
                    // without an alert, and the finally block hides the progress bar in either
                    // case.
                    BasePageModel.ShowAlert(AppResources.NoCountryList);
                }
            }
            catch (Exception ex)
            {
                Helper.Utility.HandleExceptionWithoutAlert(ex);
            }
            finally
            {
                BasePageModel.HideProgressbar();
            }

        }

        void GoToUserNamePage()
        {
            // Guards against running the command before a country with a valid id has been chosen.
            if (App.countryId != -1)
                navigationServices.NavigateAsync("UserNamePage");
        }
    }
}
