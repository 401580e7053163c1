/*
 * Lists page transition styles and declares building a Forms page bound to a page model.
 */
using Xamarin.Forms;

namespace ZenvaNo.SaveTheDate
{
    public enum PageTransition
    {
        None,
        Dissolve,
        SlideFromLeft,
        SlideFromRight
    }

    public interface IPageFactory
    {
        Page CreateBoundPage<TPageModel>();
    }
}
