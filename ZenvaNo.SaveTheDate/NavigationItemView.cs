/*
 * Builds the menu entry in code. The image, the label and the tap recognizer all bind back to this
 * view's own bindable properties, so setting them from XAML or a binding updates the inner
 * controls with no extra wiring.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace ZenvaNo.SaveTheDate
{
	/// <summary>
	/// One entry of the home page's pull-down menu: an icon over a caption. A tap runs Command with
	/// CommandParameter.
	/// </summary>
	public class NavigationItemView : ContentView
	{
		/// <summary>
		/// Each property defaults to null until set. The names given must stay those of the
		/// properties below, since the inner bindings look them up by name.
		/// </summary>
		public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(NavigationItemView));
		public static readonly BindableProperty ImageSourceProperty = BindableProperty.Create(nameof(ImageSource), typeof(ImageSource), typeof(NavigationItemView));
		public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(NavigationItemView));
		public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(NavigationItemView));

		public NavigationItemView()
		{
			var image = new Image { Aspect = Aspect.AspectFit, VerticalOptions = LayoutOptions.FillAndExpand };
			// With source this, the binding reads the view's own property rather than the
			// inherited BindingContext, so a page model set on the entry does not redirect it.
			image.SetBinding(Image.SourceProperty, new Binding(nameof(ImageSource), source: this));
			var label = new Label { TextColor = Color.White, FontSize = 10, FontFamily = Styles.NormalFont, HorizontalOptions = LayoutOptions.Center };
			label.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));
			// Spacing 0 keeps the caption against the icon, and the image's FillAndExpand gives it
			// the height the label leaves.
			Content = new StackLayout { Spacing = 0, Children = { image, label } };

			var tap = new TapGestureRecognizer();
			// While Command is null, a tap does nothing.
			tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(Command), source: this));
			tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(nameof(CommandParameter), source: this));
			GestureRecognizers.Add(tap);
		}

		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		public ImageSource ImageSource
		{
			get { return (ImageSource)GetValue(ImageSourceProperty); }
			set { SetValue(ImageSourceProperty, value); }
		}

		public ICommand Command
		{
			get { return (ICommand)GetValue(CommandProperty); }
			set { SetValue(CommandProperty, value); }
		}

		public object CommandParameter
		{
			get { return GetValue(CommandParameterProperty); }
			set { SetValue(CommandParameterProperty, value); }
		}
	}
}
