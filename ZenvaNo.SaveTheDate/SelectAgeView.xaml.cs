/*
 * Xamarin.Forms content view that only loads its XAML layout when constructed.
 */
using Autofac;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenvaNo.SaveTheDate
{
	public partial class SelectAgeView : ContentView
	{
		public SelectAgeView()
		{
			// Builds the XAML layout; named elements stay null until this runs.
			InitializeComponent();
		}
	}
}
