/*
 * Extends Button with bindable properties for a background image, an inset switch and horizontal
 * text alignment. Each is stored through GetValue/SetValue, so it can be bound. FileName and
 * FileNamePressed derive the normal and pressed image file names from BackgroundImage.
 */
using Xamarin.Forms;
using System.IO;
namespace ZenvaNo.SaveTheDate
{
    public class ImageButton: Button
    {
        public static readonly BindableProperty BackgroundImageProperty = 
            BindableProperty.Create("BackgroundImage", typeof(ImageSource), typeof(ImageButton),null,BindingMode.TwoWay);
        public static readonly BindableProperty DisableInsetProperty =
            BindableProperty.Create("DisableInset", typeof(bool), typeof(ImageButton), false, BindingMode.TwoWay);
        public ImageButton()
        {
        }
        public bool DisableInset
        {
            get
            {
                return (bool)GetValue(DisableInsetProperty);
            }
            set
            {
                SetValue(DisableInsetProperty, value);
            }
        }
        public ImageSource BackgroundImage
        {
            get
            {
                return (ImageSource)GetValue(BackgroundImageProperty);
            }
            set
            {
                SetValue(BackgroundImageProperty, value);
            }
        }
        /// <summary>
        /// Returns null when there is no background image; otherwise BackgroundImage must be a
        /// FileImageSource or the cast throws.
        /// </summary>
        public string FileName
        {
            get
            {
                if(BackgroundImage == null)
                {
                    return null;
                }
                return ((FileImageSource)BackgroundImage).File;
            }
        }
        public string FileNamePressed
        {
            get
            {
                if(BackgroundImage == null)
                {
                    return null;
                }
                // Drops any directory and extension and appends "_pressed.png", so
                // "icons/home.jpg" gives "home_pressed.png".
                return Path.GetFileNameWithoutExtension(FileName) + "_pressed.png";
            }
        }
		public static readonly BindableProperty HorizontalTextAlignmentProperty =
			BindableProperty.Create("HorizontalTextAlignment", typeof(TextAlignment), typeof(ImageButton), TextAlignment.Center, BindingMode.TwoWay);

		public TextAlignment HorizontalTextAlignment
		{
			get
			{
				return (TextAlignment)GetValue(HorizontalTextAlignmentProperty);
			}
			set
			{
				SetValue(HorizontalTextAlignmentProperty, value);
			}
		}
    }
}
