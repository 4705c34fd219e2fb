/*
 * Builds the XAML page, pushes ApModeGuidePage when its button is clicked, and each time it
 * appears removes one earlier scan page from the navigation stack.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartAC.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddAcByModePage : ContentPage
    {
        public AddAcByModePage()
        {
           
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
             // Any sender posting "InputSSIDFrameSize" pins the SSID frame to the top; the frame
             // keeps that layout afterwards.
             MessagingCenter.Subscribe<object>(this, "InputSSIDFrameSize", (obj) =>
            {
                InputSSIDFrame.VerticalOptions = LayoutOptions.StartAndExpand;
               
            });
        }

        void Handle_Clicked(object sender, System.EventArgs e)
        {
            Navigation.PushAsync(new ApModeGuidePage());
            
        }

        protected override void OnAppearing()
        {
            try
            {
                Page RemovePage = null;
                foreach (Page item in Navigation.NavigationStack)
                {
                    // Matches by type name string; only the last match is kept, so with both pages
                    // stacked only the later one is removed.
                    if ((item as Page)?.GetType().Name == "ScanResultPage" || (item as Page)?.GetType().Name == "ScanPage")
                    {
                        RemovePage = item;
                    }
                }

                if (RemovePage != null)
                {
                    Navigation.RemovePage(RemovePage);
                }
            }
            catch (Exception e)
            {
                // Errors are logged silently so the page still shows.
                SmartAC.Helper.Utility.HandleExceptionWithoutAlert(e);
            }
        }
    }
}
