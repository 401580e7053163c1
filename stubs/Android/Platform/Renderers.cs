// Stand-in for Xamarin.Forms.Platform.Android's renderers: the base classes the app's renderers
// derive from, with the native view each keeps as its Control, and ExportRendererAttribute.
using System;
using System.ComponentModel;
using AView = Android.Views.View;

namespace Xamarin.Forms
{
	/// <summary>Names the renderer the platform makes for an element type.</summary>
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed class ExportRendererAttribute : HandlerAttribute
	{
		public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
		{
			ElementType = handler;
			RendererType = target;
		}

		public Type ElementType { get; }
		public Type RendererType { get; }
	}
}

namespace Xamarin.Forms.Platform.Android
{
	public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
	{
		public ElementChangedEventArgs(TElement oldElement, TElement newElement)
		{
			OldElement = oldElement;
			NewElement = newElement;
		}

		public TElement OldElement { get; }
		public TElement NewElement { get; }
	}

	public interface IVisualElementRenderer
	{
		VisualElement Element { get; }

		/// <summary>The native view that shows the element.</summary>
		AView View { get; }

		void SetElement(VisualElement element);

		/// <summary>Size wanted in pixels for constraints in pixels.</summary>
		SizeRequest GetDesiredSize(int widthConstraint, int heightConstraint);
	}

	/// <summary>A renderer is itself a native view, so Context and Resources are the activity's.</summary>
	public abstract class VisualElementRenderer<TElement> : AView, IVisualElementRenderer where TElement : VisualElement
	{
		public TElement Element { get; private set; }

		VisualElement IVisualElementRenderer.Element => Element;

		public virtual AView View => this;

		public event EventHandler<ElementChangedEventArgs<TElement>> ElementChanged;

		void IVisualElementRenderer.SetElement(VisualElement element) => SetElement((TElement)element);

		public void SetElement(TElement element)
		{
			var old = Element;
			if (old != null) old.PropertyChanged -= OnElementPropertyChanged;
			Element = element;
			if (element != null) element.PropertyChanged += OnElementPropertyChanged;
			OnElementChanged(new ElementChangedEventArgs<TElement>(old, element));
		}

		protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) => ElementChanged?.Invoke(this, e);

		protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }

		public virtual SizeRequest GetDesiredSize(int widthConstraint, int heightConstraint)
		{
			// Here the size comes from measuring the Forms element, scaled by Density (at density
			// 2, 100 units give 200 pixels); the Xamarin.Forms renderer measures the native view
			// instead.
			var size = Platform.Measure(Element, Platform.FromPixels(widthConstraint), Platform.FromPixels(heightConstraint)).Request;
			return new SizeRequest(new Size(size.Width * Platform.Density, size.Height * Platform.Density));
		}
	}

	public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
	{
		public TNativeView Control { get; private set; }

		/// <summary>
		/// View is the Control itself once one is set; in Xamarin.Forms the Control is added as a
		/// child of the renderer, which stays the View.
		/// </summary>
		public override AView View => (AView)Control ?? this;

		protected void SetNativeControl(TNativeView control)
		{
			Control = control;
			control.Enabled = Element?.IsEnabled ?? true;
		}

		protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged(sender, e);
			if (e.PropertyName == VisualElement.IsEnabledProperty.PropertyName && Control != null) Control.Enabled = Element.IsEnabled;
		}
	}

	public class PageRenderer : VisualElementRenderer<Page>
	{
	}

	public class LabelRenderer : ViewRenderer<Label, global::Android.Widget.TextView>
	{
		protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
		{
			base.OnElementChanged(e);
			// Only Text reaches the TextView; the Xamarin.Forms renderer also applies colour, font
			// and alignment.
			if (Control == null) SetNativeControl(new global::Android.Widget.TextView(Context));
			Control.Text = e.NewElement?.Text;
		}

		protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged(sender, e);
			if (e.PropertyName == Label.TextProperty.PropertyName) Control.Text = Element.Text;
		}
	}

	/// <summary>The native button's click listener sends the Forms button's click; a Click handler replaces it.</summary>
	public class ButtonRenderer : ViewRenderer<Button, global::Android.Widget.Button>
	{
		protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
		{
			base.OnElementChanged(e);
			if (Control == null)
			{
				SetNativeControl(new global::Android.Widget.Button(Context));
				// A click sends only Clicked; the Xamarin.Forms renderer also sends Pressed and
				// Released from touches.
				Control.ClickListener = () => ((IButtonController)Element)?.SendClicked();
			}
			Control.Text = e.NewElement?.Text;
		}

		protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged(sender, e);
			if (e.PropertyName == Button.TextProperty.PropertyName) Control.Text = Element.Text;
		}
	}

	/// <summary>Loads the element's source into the native web view (again when the source changes).</summary>
	public class WebViewRenderer : ViewRenderer<WebView, global::Android.Webkit.WebView>
	{
		protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
		{
			base.OnElementChanged(e);
			if (Control == null) SetNativeControl(new global::Android.Webkit.WebView(Context));
			Load();
		}

		protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged(sender, e);
			if (e.PropertyName == WebView.SourceProperty.PropertyName) Load();
		}

		/// <summary>
		/// No Navigating or Navigated events are raised here, unlike Xamarin.Forms.
		/// </summary>
		void Load()
		{
			if (Element?.Source is HtmlWebViewSource html)
				Control.LoadDataWithBaseURL(html.BaseUrl, html.Html, "text/html", "UTF-8", null);
			else if (Element?.Source is UrlWebViewSource url)
				Control.LoadUrl(url.Url);
		}
	}
}
