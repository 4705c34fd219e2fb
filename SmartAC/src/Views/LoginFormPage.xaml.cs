/*
 * A page type whose constructor builds its content from markup.
 */
namespace SmartAC.Views
{
    public partial class LoginFormPage : global::Xamarin.Forms.ContentPage
    {
        public LoginFormPage()
        {
            // The markup declares no child views, so the page stays blank.
            InitializeComponent();
        }
    }
}
