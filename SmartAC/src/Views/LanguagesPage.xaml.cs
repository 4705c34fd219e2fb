/*
 * Xamarin.Forms page code-behind that builds its compiled XAML, then sets a localized title.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Prism.Navigation;
using Prism.Services;
using SmartAC.Resx;

namespace SmartAC.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LanguagesPage : ContentPage
	{
		public LanguagesPage ()
		{
			InitializeComponent ();

			// The title is read once here, so it does not update after construction.
			this.Title = AppResources.Languages;
		}
	}
}
