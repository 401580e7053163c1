/*
 * Builds a bound Xamarin.Forms View, not a Page, for a page model type.
 */
using Xamarin.Forms;

namespace ZenvaNo.SaveTheDate
{
	public interface IPastichePageFactory
	{
		View CreateBoundPage<TPageModel>();
	}
}
