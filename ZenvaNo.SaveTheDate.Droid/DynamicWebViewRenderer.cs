/*
 * Renders DynamicWebView with a transparent background and hands every link tap to the system
 * through Device.OpenUri. After each page load it keeps both the Forms element and the native view
 * hidden until the content reports a height or about one second passes. The Forms element is kept
 * in a static field so that the nested client can reach it, which means the client always acts on
 * the element attached most recently.
 */
using System;
using System.Threading.Tasks;
using Android.Graphics;
using Android.Views;
using Android.Webkit;
using ZenvaNo.SaveTheDate;
using ZenvaNo.SaveTheDate.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(DynamicWebView), typeof(DynamicWebViewRenderer))]
namespace ZenvaNo.SaveTheDate.Droid
{
    public class DynamicWebViewRenderer : WebViewRenderer
    {
        #region Fields

        /// <summary>
        /// Shared across all renderer instances and overwritten on every element change.
        /// </summary>
        static DynamicWebView _xwebView;
        Android.Webkit.WebView _webView;

        #endregion

        #region Methods

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            base.OnElementChanged(e);

            Control.SetBackgroundColor(Android.Graphics.Color.Transparent);

            _xwebView = e.NewElement as DynamicWebView;
            _webView = Control;

            if (e.OldElement == null)
            {
                _webView.LoadUrl(null);
                // The custom client is attached only on the first attach, so a renderer reused for
                // a new element keeps its existing client.
                _webView.SetWebViewClient(new ExtendedWebViewClient());
            }
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
        }

        #endregion

        #region Nested types

        class ExtendedWebViewClient : WebViewClient
        {
            public override async void OnPageFinished(Android.Webkit.WebView view, string url)
            {

                if (_xwebView != null)
                {
                    _xwebView.IsVisible = false;
                    view.Visibility = ViewStates.Gone;

                    // At most 10 checks of 100 ms each, so the view stays hidden for about one
                    // second at most, or less once ContentHeight is non-zero.
                    var attempt = 10;
                    while (view.ContentHeight == 0 && attempt-- > 0)
                        await Task.Delay(100);

                    System.Console.WriteLine("_xwebView.HeightRequest = " + _xwebView.HeightRequest);
                    System.Console.WriteLine("view.ContentHeight = " + view.ContentHeight);

                    view.Visibility = ViewStates.Visible;
                    _xwebView.IsVisible = true;
                }

                base.OnPageFinished(view, url);
            }

            /// <summary>
            /// Returning true stops the WebView from loading the link itself, so links open outside
            /// this view.
            /// </summary>
            public override bool ShouldOverrideUrlLoading(Android.Webkit.WebView view, string url)
            {
                Xamarin.Forms.Device.OpenUri(new Uri(url));

                return true;
            }
        }
        #endregion
    }
}
