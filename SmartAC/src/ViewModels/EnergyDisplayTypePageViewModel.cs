/*
 * Page that offers three energy chart display types. Tapping an item saves the chosen type's name
 * under EnergyDisplayType in Application.Current.Properties and navigates back, so other pages can
 * read the choice from app properties.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using SmartAC.Models.EnergyModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace SmartAC.ViewModels
{
    public class EnergyDisplayTypePageViewModel : BindableBase, INavigationAware
    {
        private INavigationService _navigationServices;
        private ObservableCollection<EnergyDisplayTypeModel> _energyDisplayTypeItems;
        public ObservableCollection<EnergyDisplayTypeModel> EnergyDisplayTypeItems
        {
            get
            {
                return _energyDisplayTypeItems;
            }
            set
            {
                _energyDisplayTypeItems = value;
                RaisePropertyChanged(nameof(EnergyDisplayTypeItems));
            }
        }

        /// <summary>
        /// Set by the list's selection binding. ItemTappedCommand takes no parameter, so
        /// OnItemTapped reads the tapped item from here.
        /// </summary>
        private EnergyDisplayTypeModel _selectedEnergyDisplayTypeItem;
        public EnergyDisplayTypeModel SelectedEnergyDisplayTypeItem
        {
            get
            {
                return _selectedEnergyDisplayTypeItem;
            }
            set
            {
                _selectedEnergyDisplayTypeItem = value;
                RaisePropertyChanged(nameof(SelectedEnergyDisplayTypeItem));
            }
        }

        public ICommand ItemTappedCommand { get; set; }

        public EnergyDisplayTypePageViewModel(INavigationService navigationService)
        {
            _navigationServices = navigationService;
            EnergyDisplayTypeItems = CreateEnergyDisplayTypeModel();
            ItemTappedCommand = new DelegateCommand(OnItemTapped);
        }

        private void OnItemTapped()
        {
            // The existing key is removed first because Properties.Add throws on a duplicate key.
            if (Application.Current.Properties.Keys.Contains("EnergyDisplayType"))
            {
                Application.Current.Properties.Remove("EnergyDisplayType");
            }
            // The enum's name is stored, for example "STACK" for EnergyDisplayTypeEnum.STACK.
            Application.Current.Properties.Add("EnergyDisplayType", SelectedEnergyDisplayTypeItem.Type.ToString());
            // Navigation back is started without being awaited.
            _navigationServices.GoBackAsync();
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {

        }
        public void OnNavigatedTo(INavigationParameters parameters)
        {

        }

        /// <summary>
        /// Builds a fixed list in display order Stack, Cluster, Line, each pairing an icon name and
        /// title with its enum value.
        /// </summary>
        private ObservableCollection<EnergyDisplayTypeModel> CreateEnergyDisplayTypeModel()
        {
            var _energyDisplayTypeItems = new ObservableCollection<EnergyDisplayTypeModel>()
            {
                new EnergyDisplayTypeModel() {
                    Icon = "stack",
                    Title = "Stack",
                    Type = EnergyDisplayTypeEnum.STACK
                },
                new EnergyDisplayTypeModel() {
                    Icon = "cluster",
                    Title = "Cluster",
                    Type = EnergyDisplayTypeEnum.CLUSTER
                },
                new EnergyDisplayTypeModel() {
                    Icon = "line",
                    Title = "Line",
                    Type = EnergyDisplayTypeEnum.LINE
                },
            };
            return _energyDisplayTypeItems;
        }
    }
}
