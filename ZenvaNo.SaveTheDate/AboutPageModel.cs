/*
 * Builds the About screen's HTML web source once, at construction, from the Windows-only text
 * resource on Windows or the general one elsewhere, and exposes it read-only under the title
 * "About".
 */
using Xamarin.Forms;

namespace ZenvaNo.SaveTheDate
{
	public class AboutPageModel : PastichePageModel
	{
		readonly Xamarin.Forms.HtmlWebViewSource _aboutInfo;

		public AboutPageModel () :
			base ()
		{
			if (Device.OS == TargetPlatform.Windows)
			{
				_aboutInfo = Util.ConvertToHtml (Util.GetTextResource ("WP_AboutInfo"));
			}
			else
			{
				_aboutInfo = Util.ConvertToHtml (Util.GetTextResource ("AboutInfo"));
			}
			RaisePropertyChanged (nameof (AboutInfo));
		}

		public override string Title
		{
			get { return "About"; }
		}

		public HtmlWebViewSource AboutInfo
		{
			get { return _aboutInfo; }
		}
	}
}
