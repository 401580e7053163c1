/*
 * Renders the app's ImageButton as a native Android button whose background is a pressed/normal
 * state list built from drawable resources, and sizes the button to the normal image.
 * OnElementChanged applies the font, routes clicks to the element's Command, and sets the images
 * and text alignment. Later changes to the background image, enabled state or alignment reapply
 * only the affected part. AlignmentHelper maps Forms text alignment to Android gravity flags.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ZenvaNo.SaveTheDate.Droid;
using System.IO;
using Android.Graphics.Drawables;

[assembly: ExportRenderer(typeof(ZenvaNo.SaveTheDate.ImageButton), typeof(ImageButtonRenderer))]

namespace ZenvaNo.SaveTheDate.Droid
{
    public class ImageButtonRenderer : ButtonRenderer
    {
        #region Fields

        /// <summary>
        /// Set in SetImages from the normal drawable; it stays zero until an image is loaded.
        /// </summary>
        Size _intrinsicSize;

        #endregion

        #region Properties

        /// <summary>
        /// Shadows the base Element, which is typed as Button, so the image properties can be read.
        /// </summary>
        public new ImageButton Element => (ImageButton)base.Element;

        #endregion

        #region Methods

        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);

            if (!string.IsNullOrEmpty(e.NewElement?.FontFamily))
            {
                var typeface = Android.Graphics.Typeface.CreateFromAsset(Forms.Context.Assets, e.NewElement.FontFamily);

                Control.Typeface = typeface;
            }

            // The click handler is added only on the first attach, so a reused renderer does not
            // get a second handler and run the command twice.
            if (e.OldElement == null)
            {
                Control.Click += OnClick;
            }

            if (e.NewElement != null)
            {
                SetImages();
                SetTextAlignment();
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == ImageButton.BackgroundImageProperty.PropertyName)
                SetImages();

            if (e.PropertyName == VisualElement.IsEnabledProperty.PropertyName)
                Control.Enabled = Element.IsEnabled;
            
            if (e.PropertyName == ImageButton.HorizontalTextAlignmentProperty.PropertyName)
                SetTextAlignment();
        }

        void SetTextAlignment()
        {
            // Keeps the text casing as given instead of the Android button's default upper case.
            Control.SetAllCaps(false);
            Control.Gravity = Element.HorizontalTextAlignment.ToHorizontalGravityFlags();
        }

        void SetImages()
        {
            // Cleared first, so a null FileName leaves the button with no background at all.
            Control.SetBackground(null);

            var image = Element;

            if (image.FileName == null)
                return;

            {
                var states = new Android.Graphics.Drawables.StateListDrawable();

                // Drawables are looked up by resource name without an extension: "next.png"
                // becomes "next".
                var imagebase = Path.GetFileNameWithoutExtension(image.FileName);
                var imagepressed = Path.GetFileNameWithoutExtension(image.FileNamePressed);
                var drawable = global::Xamarin.Forms.Platform.Android.ResourceManager.GetDrawable(Resources,imagebase);

                // The pressed entry must come before the empty state set, because a state list
                // uses the first entry that matches and an empty set matches every state.
                states.AddState(new[] { Android.Resource.Attribute.StatePressed }, global::Xamarin.Forms.Platform.Android.ResourceManager.GetDrawable(Resources, imagepressed));
                states.AddState(new int[] { }, drawable);
                Control.SetBackground(states);

                _intrinsicSize = new Size(drawable.IntrinsicWidth, drawable.IntrinsicHeight);
            }
        }

        void OnClick(object sender, EventArgs e)
        {
            // The command runs without checking CanExecute.
            if (Element.Command != null)
            {
                Element.Command.Execute(Element.CommandParameter);
            }
        }

        /// <summary>
        /// The constraints are ignored; the button always asks for the image's intrinsic size,
        /// which is 0×0 when no image is set.
        /// </summary>
        public override SizeRequest GetDesiredSize(int widthConstraint, int heightConstraint)
        {
            return new SizeRequest(_intrinsicSize);
        }

        #endregion

    }

    public static class AlignmentHelper
    {
        #region Methods

        /// <summary>
        /// Center centres the text on both axes, End aligns it right, and Start or any other value
        /// aligns it left; the last two are also centred vertically.
        /// </summary>
        public static Android.Views.GravityFlags ToHorizontalGravityFlags(this TextAlignment alignment)
        {
            switch (alignment)
            {
                case TextAlignment.Center:
                    return Android.Views.GravityFlags.Center;
                case TextAlignment.End:
                    return Android.Views.GravityFlags.Right | Android.Views.GravityFlags.CenterVertical;
                default:
                    return Android.Views.GravityFlags.Left | Android.Views.GravityFlags.CenterVertical;
            }
        }

        #endregion
    }
}
