/*
 * Shows a disclaimer page whose bindings read this page's own properties. It offers accept and
 * decline buttons, the decline one being the page's own cancel command. The constructor stores the
 * accept command, sets the binding context, loads the images and disclaimer text into a list,
 * casts them into fields and raises PropertyChanged for each. Each read of AcceptCommand nulls
 * those fields and empties the list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using Xamarin.Forms;
using System.Runtime.CompilerServices;

namespace ZenvaNo.SaveTheDate
{
	public partial class DisclaimerPage : ContentPage, INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Items are read back by index in LoadImages, so the order of the Add calls decides which
		/// field each value lands in.
		/// </summary>
		IList<object> ResourceRefs = new List<object> ();

		public DisclaimerPage (ICommand disclaimerAccept)
		{
			InitializeComponent ();
			AcceptCommand = disclaimerAccept;
			BindingContext = this;
			// Runs after BindingContext is set, so its PropertyChanged events reach bindings
			// already attached to this page.
			LoadImages ();

			// Device.OnPlatform takes iOS, Android and Windows Phone values in that order, so only
			// Android gets a bar shifted up by 20.
			TopBarBackground.SetValue(AbsoluteLayout.LayoutBoundsProperty, Device.OnPlatform(new Rectangle(0, 0, 1, 76), new Rectangle(0,-20,1,76), new Rectangle(0,0,1,76) ));
			TopBarGrid.SetValue (AbsoluteLayout.LayoutBoundsProperty, Device.OnPlatform(new Rectangle(0,0,1,70), new Rectangle(0,-20,1,70), new Rectangle(0,0,1,70)));
			UpgradeService.Upgrade ();
		}

		void  LoadImages () {

			ResourceRefs.Add (ImageSource.FromFile ("lightblue_stripes.png"));
			ResourceRefs.Add (ImageSource.FromFile ("topbar.png"));
			ResourceRefs.Add (ImageSource.FromFile ("accept.png"));
			ResourceRefs.Add (ImageSource.FromFile ("decline.png"));
			if (Device.OS == TargetPlatform.Windows) {
				// Windows reads the WP_Disclaimer resource; every other platform reads Disclaimer,
				// both converted to HTML.
				ResourceRefs.Add (Util.ConvertToHtml (Util.GetTextResource ("WP_Disclaimer")));
			} else {
				ResourceRefs.Add (Util.ConvertToHtml (Util.GetTextResource ("Disclaimer")));
			}
			_pageBackgroundImage = (ImageSource)ResourceRefs [0];
			_topBarImage = (ImageSource)ResourceRefs [1];
			// Index 3 (decline.png) becomes the left image and index 2 (accept.png) the right one.
			_topBarLeftImage = (ImageSource)ResourceRefs [3];
			_topBarRightImage = (ImageSource)ResourceRefs [2];
			_webViewSource = (HtmlWebViewSource)ResourceRefs [4];
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs ("PageBackgroundImage"));
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs ("TopBarImage"));
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs ("TopBarLeftImage"));
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs ("TopBarRightImage"));
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs ("TextSource"));
		}

		void ReleaseImages () {

			_pageBackgroundImage = null;
			_topBarImage = null;
			_topBarLeftImage = null;
			_topBarRightImage = null;
			_webViewSource = null;
			ResourceRefs.Clear ();
		}

		public ICommand AcceptCommand { 
			get { 
				ReleaseImages ();
				return _acceptCommand;
			} 
			private set { 
				_acceptCommand = value; 
			}
		}

		public ICommand CancelCommand { 
			get {
				// Builds a new command on every read; it only shows an alert and leaves the page
				// in place.
				return new Command(async (o) => {
					await Application.Current.MainPage.DisplayAlert("Not Eligible To Use App", "Sorry, you must agree to the disclaimer if you want to use this app", "OK");
				});
			}
		}
				
		private ICommand _acceptCommand;
		private ImageSource _pageBackgroundImage;
		public ImageSource PageBackgroundImage { get { return _pageBackgroundImage; } }
		private ImageSource _topBarImage;
		public ImageSource TopBarImage { get { return _topBarImage; } }
		private ImageSource _topBarRightImage;
		public ImageSource TopBarRightImage { get { return _topBarRightImage; } }
		private ImageSource _topBarLeftImage;
		public ImageSource TopBarLeftImage { get { return _topBarLeftImage; } }
		public TextAlignment ButtonTextAlignment {
			get {
				if(Device.OS == TargetPlatform.Windows)
					return TextAlignment.Center;
				else
					return TextAlignment.Start;
			}
		}
		private HtmlWebViewSource _webViewSource;
		public HtmlWebViewSource TextSource { get { return _webViewSource; } set { _webViewSource = value; } }
	}
}
