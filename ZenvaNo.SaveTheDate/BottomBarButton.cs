/*
 * Implements a tappable bottom-bar button whose image, label and selection background come from
 * InitializeComponent. Its CLR properties read and write those elements directly instead of
 * keeping their own values. Selection is shown by making BackgroundImage visible. Taps go through
 * one TapGestureRecognizer that carries Command and CommandParameter. IsSelectedProperty and
 * CommandProperty let bindings reach these properties: their change callbacks copy each new value
 * into the matching CLR property.
 */
using System.Windows.Input;
using Xamarin.Forms;
namespace ZenvaNo.SaveTheDate
{
    public partial class BottomBarButton
    {
        /// <summary>
        /// A bound value flows through the callback into BackgroundImage visibility; IsSelected
        /// keeps no separate field.
        /// </summary>
        public static readonly BindableProperty IsSelectedProperty = BindableProperty.Create<BottomBarButton, bool>(b =>
            b.IsSelected, false, BindingMode.TwoWay, propertyChanged: (b, oldValue, newValue) =>
            {
                ((BottomBarButton)b).IsSelected = newValue;
            });
        public bool IsSelected
        {
            get
            {
                return BackgroundImage.IsVisible;
            }
            set
            {
                BackgroundImage.IsVisible = value;
            }
        }
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create<BottomBarButton, ICommand> (b => b.Command, default(ICommand), BindingMode.TwoWay, propertyChanged: (b, oldValue, newValue) =>
            {
                ((BottomBarButton)b).Command = newValue;
            });
        /// <summary>
        /// Attached to the whole control in the constructor, so a tap anywhere on it executes
        /// Command with CommandParameter.
        /// </summary>
        private TapGestureRecognizer _tapGestureRecognizer = new TapGestureRecognizer();
		public BottomBarButton()
		{
			this.InitializeComponent();
            // Starts unselected, matching the default false of IsSelectedProperty.
            this.BackgroundImage.IsVisible = false;
			this.GestureRecognizers.Add(_tapGestureRecognizer);
        }
        public ImageSource Image
        {
            get
            {
                return this.ButtonImage.Source;
            }
            set
            {
                this.ButtonImage.Source = value;
            }
        }
        public string Text
        {
            get
            {
                return this.ButtonLabel.Text;
            }
            set
            {
                this.ButtonLabel.Text = value;
            }
        }
        public ImageSource SelectedBackground
        {
            get
            {
                return this.BackgroundImage.Source;
            }
            set
            {
                this.BackgroundImage.Source = value;
            }
        }
        public object CommandParameter
        {
            get
            {
                return _tapGestureRecognizer.CommandParameter;
            }
            set
            {
                _tapGestureRecognizer.CommandParameter = value;
            }
        }
        public ICommand Command
        {
            get
            {
                return _tapGestureRecognizer.Command;
            }
            set
            {
                _tapGestureRecognizer.Command = value;
            }
        }
        /// <summary>
        /// Gets and sets the AbsoluteLayout bounds attached to ButtonLabel, which position the
        /// label inside its absolute layout.
        /// </summary>
        public Rectangle MyLayoutBounds
        {
            get
            {
                return AbsoluteLayout.GetLayoutBounds(this.ButtonLabel);
            }
            set
            {
                AbsoluteLayout.SetLayoutBounds(this.ButtonLabel, value);
            }
        }
	}
}
