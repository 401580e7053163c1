/*
 * Replaces the renderer for every Forms Label so that a non-empty FontFamily is loaded as a
 * typeface from the app's assets, which means FontFamily must be an asset path.
 */
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using ZenvaNo.SaveTheDate;
using ZenvaNo.SaveTheDate.Droid;

[assembly: ExportRenderer(typeof(Label), typeof(CustomFontLabelRenderer))]

namespace ZenvaNo.SaveTheDate.Droid
{
    public class CustomFontLabelRenderer : LabelRenderer
    {

        #region Methods
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            // Labels without a FontFamily keep the platform default typeface.
            if (!string.IsNullOrEmpty(e.NewElement?.FontFamily))
            {
                var typeface = Android.Graphics.Typeface.CreateFromAsset(Forms.Context.Assets, e.NewElement.FontFamily);

                Control.Typeface = typeface;
            }
        }
        #endregion

    }
}
