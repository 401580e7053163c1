// Stand-in for Xamarin.Forms.Platform.Android's Platform: shows the app's page on the phone stand-in
// as Android does. It lays pages out at the screen size, enables every element for the platform,
// makes the renderers that [assembly: ExportRenderer] names, keeps the modal stack, sends
// Appearing/Disappearing, and turns DisplayAlert into a request the device answers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using StandIn;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
	public partial class Platform : INavigation
	{
		/// <summary>Screen density: 1080x1920 px are 360x640 dp.</summary>
		public const double Density = 3;
		public static readonly Rectangle Screen = new Rectangle(0, 0, 360, 640);

		static Dictionary<Type, Type> _rendererTypes;
		static readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> _renderers = new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();

		readonly List<Page> _modals = new List<Page>();
		Page _root;

		internal Platform(Application application)
		{
			application.NavigationProxy.Inner = this;
			MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) => { if (Shows(page)) ShowAlert(args); });
		}

		/// <summary>The page on screen: the top modal page, else the root page.</summary>
		public Page Page => _modals.Count > 0 ? _modals[_modals.Count - 1] : _root;

		public static IVisualElementRenderer GetRenderer(VisualElement element) =>
			element != null && _renderers.TryGetValue(element, out var renderer) ? renderer : null;

		internal void Dispose() => MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);

		/// <summary>Shows a new root page; modal pages go.</summary>
		internal void SetPage(Page page)
		{
			if (page == _root) return;
			var old = Page;
			_modals.Clear();
			if (_root != null) _root.DescendantAdded -= OnDescendantAdded;
			old?.SendDisappearing();
			_root = page;
			Show(page);
		}

		void Show(Page page)
		{
			page.DescendantAdded += OnDescendantAdded;
			Prepare(page);
			foreach (var element in page.Descendants().ToList()) Prepare(element);
			// As on a phone, the page is laid out (and appears) after the current work.
			Phone.Ui.Post(() =>
			{
				if (Page != page) return;
				page.SendAppearing();
				page.Layout(Screen);
			});
		}

		void OnDescendantAdded(object sender, ElementEventArgs e) => Prepare(e.Element);

		/// <summary>Enables an element for the platform and makes its renderer, if one is exported for its type.</summary>
		void Prepare(Element element)
		{
			if (!(element is VisualElement visual) || visual.IsPlatformEnabled) return;
			visual.IsPlatformEnabled = true;
			var type = RendererType(visual.GetType());
			if (type == null) return;
			var renderer = (IVisualElementRenderer)Activator.CreateInstance(type);
			_renderers.Add(visual, renderer);
			renderer.SetElement(visual);
			Forms.OnViewInitialized(visual, renderer.View);
		}

		static Type RendererType(Type elementType)
		{
			if (_rendererTypes == null)
			{
				_rendererTypes = new Dictionary<Type, Type>();
				foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
					foreach (ExportRendererAttribute export in assembly.GetCustomAttributes(typeof(ExportRendererAttribute), false))
						_rendererTypes[export.ElementType] = export.RendererType;
			}
			for (var type = elementType; type != null; type = type.BaseType)
				if (_rendererTypes.TryGetValue(type, out var renderer)) return renderer;
			return null;
		}

		/// <summary>True when the page is this activity's page, a modal page or inside one (another activity of the app may show its own).</summary>
		bool Shows(Page page)
		{
			while (page.Parent is Page parent) page = parent;
			return page == _root || _modals.Contains(page);
		}

		void ShowAlert(AlertArguments args)
		{
			var buttons = args.Accept == null ? "ok: " + args.Cancel : "ok: " + args.Accept + ", cancel: " + args.Cancel;
			Phone.Ask(new Request
			{
				Kind = "alert",
				Text = string.Join(" / ", new[] { args.Title, args.Message }.Where(t => !string.IsNullOrEmpty(t))) + " (" + buttons + ")",
				OnAnswer = answer => args.SetResult(answer == "ok" && args.Accept != null),
			});
		}

		/// <summary>The phone's back button: the page on screen may handle it, else a modal page closes; false lets the activity go.</summary>
		internal bool SendBackButtonPressed()
		{
			if (Page == null) return false;
			if (Page.SendBackButtonPressed()) return true;
			if (_modals.Count == 0) return false;
			PopModalAsync(false);
			return true;
		}

		public IReadOnlyList<Page> ModalStack => _modals.ToList();
		public IReadOnlyList<Page> NavigationStack => new List<Page>();

		public Task PushModalAsync(Page modal) => PushModalAsync(modal, true);

		public Task PushModalAsync(Page modal, bool animated)
		{
			Page?.SendDisappearing();
			_modals.Add(modal);
			Show(modal);
			return Task.CompletedTask;
		}

		public Task<Page> PopModalAsync() => PopModalAsync(true);

		public Task<Page> PopModalAsync(bool animated)
		{
			var modal = _modals[_modals.Count - 1];
			_modals.RemoveAt(_modals.Count - 1);
			modal.DescendantAdded -= OnDescendantAdded;
			modal.SendDisappearing();
			Page?.SendAppearing();
			return Task.FromResult(modal);
		}

		const string NotGlobal = "PushAsync is not supported globally on Android, please use a NavigationPage.";
		public void InsertPageBefore(Page page, Page before) => throw new InvalidOperationException(NotGlobal);
		public Task<Page> PopAsync() => throw new InvalidOperationException(NotGlobal);
		public Task<Page> PopAsync(bool animated) => throw new InvalidOperationException(NotGlobal);
		public Task PopToRootAsync() => throw new InvalidOperationException(NotGlobal);
		public Task PopToRootAsync(bool animated) => throw new InvalidOperationException(NotGlobal);
		public Task PushAsync(Page root) => throw new InvalidOperationException(NotGlobal);
		public Task PushAsync(Page root, bool animated) => throw new InvalidOperationException(NotGlobal);
		public void RemovePage(Page page) => throw new InvalidOperationException(NotGlobal);

		internal static double FromPixels(int pixels) => pixels == int.MaxValue ? double.PositiveInfinity : pixels / Density;
		static int ToPixels(double dp) => double.IsInfinity(dp) ? int.MaxValue : (int)(dp * Density);

		/// <summary>Size of an element's native view in dp: its renderer's wish, else a rough measure.</summary>
		public static SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
		{
			var renderer = GetRenderer(view);
			if (renderer == null) return Measure(view, widthConstraint, heightConstraint);
			var size = renderer.GetDesiredSize(ToPixels(widthConstraint), ToPixels(heightConstraint)).Request;
			return new SizeRequest(new Size(size.Width / Density, size.Height / Density));
		}

		/// <summary>Rough native size in dp: text by its length and font size, images by their pixels, web views by their page.</summary>
		internal static SizeRequest Measure(VisualElement view, double widthConstraint, double heightConstraint)
		{
			string text;
			double fontSize, padding = 0;
			switch (view)
			{
				case Label label: text = label.Text ?? label.FormattedText?.ToString(); fontSize = label.FontSize; break;
				case Button button: text = button.Text; fontSize = button.FontSize; padding = 16; break;
				case Entry entry: text = entry.Text ?? entry.Placeholder; fontSize = entry.FontSize; padding = 16; break;
				case Editor editor: text = editor.Text ?? editor.Placeholder; fontSize = editor.FontSize; padding = 16; break;
				case Image image: return new SizeRequest(ImageSize(image.Source));
				case WebView web:
					var height = (GetRenderer(web)?.View as global::Android.Webkit.WebView)?.ContentHeight ?? 0;
					return new SizeRequest(new Size(double.IsInfinity(widthConstraint) ? Screen.Width : widthConstraint, height / Density));
				default: return new SizeRequest(new Size(40, 40));
			}
			var width = (text?.Length ?? 0) * fontSize * 0.5 + padding;
			var lines = double.IsInfinity(widthConstraint) || width <= widthConstraint ? 1 : Math.Ceiling(width / widthConstraint);
			return new SizeRequest(new Size(Math.Min(width, widthConstraint), lines * fontSize * 1.3 + padding));
		}

		/// <summary>A drawable's size from its PNG header, in dp; nothing when it is missing.</summary>
		static Size ImageSize(ImageSource source)
		{
			var path = Path.Combine(AppContext.BaseDirectory, "Resources", "drawable", (source as FileImageSource)?.File ?? "");
			if (!File.Exists(path)) return Size.Zero;
			var header = new byte[24];
			using (var file = File.OpenRead(path)) file.Read(header, 0, 24);
			int Int(int at) => header[at] << 24 | header[at + 1] << 16 | header[at + 2] << 8 | header[at + 3];
			return new Size(Int(16) / Density, Int(20) / Density);
		}
	}
}
