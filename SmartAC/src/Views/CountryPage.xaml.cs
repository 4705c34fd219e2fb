using System.Collections.ObjectModel;
using SmartAC.Models;
using SmartAC.Translate;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace SmartAC.Views
{
	/// <summary>
	/// This page is used for show list of countires
	/// </summary>
	public partial class CountryPage : ContentPage
	{
		/// <summary>
		/// The lst of group identifier.
		/// </summary>
		ObservableCollection<string> lstofGroupId = new ObservableCollection<string>();
		public CountryPage()
		{
			InitializeComponent();
			NavigationPage.SetBackButtonTitle(this,"");
		}
	}
}
