// The device's screen: prints what the phone shows (the top page's visible elements in tree order,
// a number before each one that can be acted on, the pending request, posted notifications) and
// acts on element n the way a finger on the phone would.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace StandIn.Device
{
	class Screen
	{
		/// <summary>What can be acted on, numbered from 1 as last printed.</summary>
		readonly List<object> _targetElements = new List<object>();

		class Item
		{
			public VisualElement Element;
			public Rectangle Rect;
			public Point Probe;
			public int End;
			public bool Covers;
			public ScrollView Scroll;
		}

		public string Print()
		{
			_targetElements.Clear();
			var text = new StringBuilder();
			var top = Activities.Top;
			var page = (top as FormsApplicationActivity)?.Platform?.Page;
			if (top == null) text.Append("== (app closed)\n");
			else if (page == null) text.Append("== " + top.GetType().Name + "\n");
			else
			{
				text.Append("== " + page.GetType().Name + "\n");
				var items = new List<Item>();
				Collect(page, Point.Zero, null, items);
				for (var i = 0; i < items.Count; i++)
				{
					var item = items[i];
					if (!Platform.Screen.Contains(item.Probe) || items.Skip(item.End + 1).Any(c => c.Covers && c.Rect.Contains(item.Scroll != null && c.Scroll == item.Scroll ? item.Rect.Center : item.Probe)))
					{
						i = Acts(item.Element) ? item.End : i;
						continue;
					}
					var line = Describe(item.Element);
					if (line == null) continue;
					text.Append(line + "\n");
					i = Acts(item.Element) ? item.End : i;
				}
			}
			lock (Phone.Notifications)
				for (var i = 0; i < Phone.Notifications.Count; i++) text.Append("notification " + (i + 1) + ": " + Phone.Notifications[i].Text + "\n");
			var pending = Phone.Pending;
			if (pending != null) text.Append("-- " + pending.Kind + ": " + pending.Text + "\n");
			return text.ToString();
		}

		/// <summary>Visible elements in tree order with their place on screen; inside a scroll view the scroll view's place counts
		/// (what covers them inside the same scroll view covers them at their own place).</summary>
		static void Collect(VisualElement element, Point origin, Point? scrollProbe, List<Item> items, ScrollView scroller = null)
		{
			if (!element.IsVisible || element.Opacity <= 0) return;
			var rect = new Rectangle(origin.X + element.X + element.TranslationX, origin.Y + element.Y + element.TranslationY, element.Width, element.Height);
			var item = new Item { Element = element, Rect = rect, Probe = scrollProbe ?? rect.Center, Scroll = scroller };
			item.Covers = element.BackgroundColor.A >= 1 || (element is Image image && image.Aspect == Aspect.Fill && image.Source != null);
			items.Add(item);
			var probe = element is ScrollView ? item.Probe : scrollProbe;
			var inner = element is ScrollView scroll ? new Point(rect.X - scroll.ScrollX, rect.Y - scroll.ScrollY) : rect.Location;
			IEnumerable<Element> children = element is IPageContainer<Page> container ? new[] { container.CurrentPage } : ((IElementController)element).LogicalChildren;
			foreach (var child in children.OfType<VisualElement>())
				Collect(child, inner, probe, items, element as ScrollView ?? scroller);
			item.End = items.Count - 1;
		}

		/// <summary>True when the element is acted on as a whole (its inner elements are not listed).</summary>
		static bool Acts(VisualElement element) => Tappable(element) || element is Button || element is ListView || element is WebView;

		static bool Tappable(VisualElement element) => element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

		string Number(object element)
		{
			_targetElements.Add(element);
			return "[" + _targetElements.Count + "] ";
		}

		string Describe(VisualElement element)
		{
			var name = string.IsNullOrEmpty(element.StyleId) ? "" : " #" + element.StyleId;
			switch (element)
			{
				case MR.Gestures.BoxView _: return Number(element) + "gesture area" + name;
				case View view when Tappable(view): return Number(element) + "tap: " + Texts(view) + name;
				case Button button:
					var image = (button as ZenvaNo.SaveTheDate.ImageButton)?.FileName ?? (button.ImageSource as FileImageSource)?.File;
					var label = string.Join(" ", new[] { "button", button.Text, image == null ? null : "(" + image + ")" }.Where(t => !string.IsNullOrEmpty(t)));
					return (button.IsEnabled ? Number(element) : "") + label + name;
				case Label l: return string.IsNullOrEmpty(l.Text) ? null : "label " + l.Text;
				case Image i: return Image(i.Source) is string file ? "image " + file : null;
				case Xamarin.Forms.Entry entry: return Number(element) + "entry \"" + entry.Text + "\"" + (string.IsNullOrEmpty(entry.Placeholder) ? "" : " (" + entry.Placeholder + ")") + name;
				case Editor editor: return Number(element) + "editor \"" + editor.Text + "\"" + name;
				case Switch toggle: return Number(element) + "switch " + (toggle.IsToggled ? "on" : "off") + name;
				case DatePicker date: return Number(element) + "date " + date.Date.ToString("yyyy-MM-dd") + name;
				case TimePicker time: return "time " + time.Time.ToString(@"hh\:mm") + name;
				case Picker picker: return "picker " + picker.Title + ": " + picker.SelectedItem + name;
				case ActivityIndicator busy: return busy.IsRunning ? "busy" : null;
				case WebView web:
					var native = Platform.GetRenderer(web)?.View as global::Android.Webkit.WebView;
					var text = native?.Text ?? (web.Source as HtmlWebViewSource)?.Html ?? (web.Source as UrlWebViewSource)?.Url;
					return (native?.FirstLink != null ? Number(element) : "") + "web: " + text;
				case ListView list:
					var rows = new StringBuilder("list" + name);
					var cells = list.TemplatedItems;
					for (var r = 0; r < cells.Count; r++)
						rows.Append("\n" + Number(new Row { List = list, Index = r, Cell = cells[r] }) + "row: " + CellText(cells[r]));
					return rows.ToString();
				default: return null;
			}
		}

		class Row
		{
			public ListView List;
			public int Index;
			public Cell Cell;
		}

		static string Image(ImageSource source) => (source as FileImageSource)?.File ?? source?.GetType().Name;

		static string CellText(Cell cell)
		{
			switch (cell)
			{
				case TextCell text: return string.Join(" ", new[] { text.Text, text.Detail }.Where(t => !string.IsNullOrEmpty(t)));
				case ViewCell view: return view.View == null ? "" : Texts(view.View);
				default: return cell.GetType().Name;
			}
		}

		/// <summary>The texts and images of an element and its visible inner elements.</summary>
		static string Texts(Element element)
		{
			if (element is VisualElement visual && !visual.IsVisible) return "";
			var own = element is Label label ? label.Text : element is Image image ? Image(image.Source) : element is Button button ? button.Text : null;
			var all = new[] { own }.Concat(((IElementController)element).LogicalChildren.Select(Texts));
			return string.Join(" ", all.Where(t => !string.IsNullOrEmpty(t)));
		}

		object Target(int n)
		{
			if (n < 1 || n > _targetElements.Count) throw new ArgumentException("no element " + n + " on the screen");
			return _targetElements[n - 1];
		}

		public void Tap(int n)
		{
			switch (Target(n))
			{
				case MR.Gestures.BoxView box: box.RaiseTapped(); break;
				case View view when Tappable(view):
					foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList()) tap.SendTapped(view);
					break;
				case Button button:
					if (Platform.GetRenderer(button)?.View is global::Android.Views.View native) native.PerformClick();
					else ((IButtonController)button).SendClicked();
					break;
				case Switch toggle: toggle.IsToggled = !toggle.IsToggled; break;
				case WebView web:
					var page = (global::Android.Webkit.WebView)Platform.GetRenderer(web).View;
					page.TapLink(page.FirstLink);
					break;
				case Row row: row.List.NotifyRowTapped(row.Index, row.Cell); break;
				default: throw new ArgumentException("element " + n + " is not tapped; use type or date");
			}
		}

		public void Type(int n, string text)
		{
			switch (Target(n))
			{
				case Xamarin.Forms.Entry entry: entry.Text = text; break;
				case Editor editor: editor.Text = text; break;
				default: throw new ArgumentException("element " + n + " takes no text");
			}
		}

		/// <summary>As a tap on a phone, the picker's dialog opens (focus), the date is chosen, the dialog closes.</summary>
		public void Date(int n, DateTime date)
		{
			var picker = (DatePicker)Target(n);
			picker.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
			picker.Date = date;
			picker.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
		}

		public void Pan(int n, double dy) => ((MR.Gestures.BoxView)Target(n)).RaisePan(dy);
	}
}
