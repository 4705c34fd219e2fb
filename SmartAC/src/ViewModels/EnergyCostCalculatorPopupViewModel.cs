/*
 * Popup for entering an energy cost: the user picks a currency and types a cost factor. OK checks
 * the factor and, if valid, stores both values in Application.Current.Properties under
 * EnergyCostUnit and EnergyCostFactor and closes the popup. Cancel closes it without storing
 * anything.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using SmartAC.Resx;
using Acr.UserDialogs;

namespace SmartAC.ViewModels
{
    public class EnergyCostCalculatorPopupViewModel : BindableBase, IInitialize
    {
        private INavigationService _navigationService { get; }
        public DelegateCommand CancelBtnClickedCommand { get; set; }
        public DelegateCommand OkBtnClickedCommand { get; set; }
        private string _selectedCurrency;
        public string SelectedCurrency
        {
            get
            {
                return _selectedCurrency;
            }
            set
            {
                _selectedCurrency = value;
                RaisePropertyChanged(nameof(SelectedCurrency));
            }
        }
        /// <summary>
        /// Raw text from the entry with no change notification; it is checked only when OK is
        /// pressed.
        /// </summary>
        public string EntryCostFactor { get; set; }
        public EnergyCostCalculatorPopupViewModel(INavigationService navigationService)
        {
            this._navigationService = navigationService;
            this.CancelBtnClickedCommand = new DelegateCommand(this.CancelBtnClicked);
            this.OkBtnClickedCommand = new DelegateCommand(this.OkBtnClicked);
        }
        private async void CancelBtnClicked()
        {
            await this._navigationService?.GoBackAsync();
        }

        private async void OkBtnClicked()
        {
            // Both checks must pass. TryParse with NumberStyles.Number accepts signs and thousands
            // separators, and the regex then limits input to digits with an optional fractional
            // part. For example, "0.15" passes, while "-2" and "1,000" parse but fail the regex. A
            // null entry fails TryParse first, so the regex never sees null.
            Regex regex = new Regex(@"^(\d+(\.\d+)?)$", RegexOptions.CultureInvariant);
            double result;
            if ((double.TryParse(this.EntryCostFactor, NumberStyles.Number, CultureInfo.InvariantCulture, out result) && regex.Match(this.EntryCostFactor).Success))
            {

                // Remove before Add, because Add throws if the key already exists. Remove on a
                // missing key simply does nothing.
                Application.Current.Properties.Remove("EnergyCostUnit");
                Application.Current.Properties.Add("EnergyCostUnit", this.SelectedCurrency);
                Application.Current.Properties.Remove("EnergyCostFactor");
                Application.Current.Properties.Add("EnergyCostFactor", result.ToString());
                await this._navigationService?.GoBackAsync();
            }
            else
            {
                 // On invalid input the popup stays open and only a three-second toast is shown.
                 UserDialogs.Instance.Toast("Please enter only positive numerical value", TimeSpan.FromSeconds(3.0));
            }
        }
        public void Initialize(INavigationParameters parameters)
        {
            try
            {
            }
            catch (Exception ex)
            {
                Helper.Utility.HandleExceptionWithoutAlert(ex);
            }
        }
    }
}
