/*
 * Collects a username in a popup and publishes it through MessagingCenter as "AddUsername" for any
 * subscriber. The add button sends the name and closes the popup only when the text is non-null,
 * at least six characters long, and limited to letters, digits and underscores. Each time the
 * popup appears, it warns if the device is offline.
 */
using System;
using SmartAC.Resx;
using SmartAC.ViewModels;
using SmartAC.Helper;
using System.Text.RegularExpressions;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SmartAC.Views;
using Rg.Plugins.Popup.Pages;

namespace SmartAC.Views
        {
  [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserNamePopupPage : PopupPage
    {
        public UserNamePopupPage()
        {
            try {

        InitializeComponent();
        Title = AppResources.EmailRegistration;
        // Only the cancel and add buttons close the popup.
        CloseWhenBackgroundIsClicked = false;
        btncancel.Clicked += (a, b) => {
          Navigation.PopPopupAsync();
        };
        btnAdd.Clicked+=(a,b) =>{
          if(txt_Username.Text!=null)
          {bool asAlphaNumeric=isAlphaNumeric(txt_Username.Text);
            // This pattern is unanchored, so any six consecutive characters satisfy it; together
            // with the anchored pattern in isAlphaNumeric, the whole name must be six or more word
            // characters, so "user_01" passes and "abc12" fails on length.
            Regex r = new Regex(@".{6,}");
            bool regEAlphaNumeric=r.IsMatch(txt_Username.Text);
            if(!regEAlphaNumeric)
            {
              BasePageModel.ShowAlert(AppResources.UsernameErrorLength);
            }
            if(regEAlphaNumeric)
            {if(asAlphaNumeric)
              {MessagingCenter.Send(this, "AddUsername",
                  txt_Username.Text.ToString());
                Navigation.PopPopupAsync();}
                else
                {
                  BasePageModel.ShowAlert(AppResources.Pleaseenteralphanumericusernamewithoutspaces);
                }}}else
                {
                  Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.UserNamecannotbeempty);
                }
        };
        
  }catch (Exception ex)
  {
      // Errors while building the popup are recorded without an alert.
      Utility.HandleExceptionWithoutAlert(ex);
  }
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            
            var networkStatus = Helper.Utility.IsNetworkAvilable();
            if (!networkStatus)
            {
                Helper.Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
            }
        }
        public static bool isAlphaNumeric(string strToCheck)
            {
                Regex objAlphaNumericPattern = new Regex("^[a-zA-Z0-9_]*$");
                return objAlphaNumericPattern.IsMatch(strToCheck);
            }
    }

}
