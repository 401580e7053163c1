/*
 * Xamarin.Forms content page whose constructor only loads its XAML-defined layout.
 */
using Xamarin.Forms;

namespace ZenvaNo.SaveTheDate
{
	public partial class SocialLoginPage : ContentPage
	{
		public SocialLoginPage ()
		{
			InitializeComponent ();
		}
	}
}
