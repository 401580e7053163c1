/*
 * Lays out and animates a pull-down bar on the home view, scaling a 360 by 640 design layout to
 * the actual screen. The constructor computes the bar's closed and open bounds once. Taps toggle
 * between them, pans drag the bar clamped between them, and the end of a pan snaps to whichever
 * state the drag distance selects. After each animated move, a control overlay is placed over the
 * bar's bottom 125 scaled units. Pressing and releasing swap the bar's image.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using MR.Gestures;

namespace ZenvaNo.SaveTheDate
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class HomePage : ContentView
	{
        /// <summary>
        /// Holds the state the bar last settled into or is animating towards.
        /// </summary>
        private bool _isOpen = false;
        private double widthScale;
        private double heightScale;
        private double pulldownStartY;
        private double pulldownMoveY;
        private readonly Rectangle _closedPullDownBounds;
        private readonly Rectangle _openPullDownBounds;

		public HomePage ()
		{
			InitializeComponent ();

			// Ratios of screen size to the 360 by 640 design size, so a 720 pixel wide screen
			// gives a widthScale of 2.
			this.widthScale = App.ScreenWidth / 360;
            this.heightScale = App.ScreenHeight / 640;
            this.pulldownStartY = Device.OnPlatform(-186, -206, -206) * this.heightScale - (54 * this.heightScale - 54); //The 54 is just close enough
            // The open position sits 160 scaled units below the closed one.
            this.pulldownMoveY = 160 * this.heightScale;

            _closedPullDownBounds = new Rectangle
            {
                X = App.ScreenWidth * .8075,
                Y = this.pulldownStartY,
                Width = 67 * this.widthScale,
                Height = 345 * this.heightScale
            };
            _openPullDownBounds = new Rectangle
            {
                X = App.ScreenWidth * .8075,
                Y = this.pulldownStartY + this.pulldownMoveY,
                Width = 67 * this.widthScale,
                Height = 345 * this.heightScale
            };

            // The overlay covers only the bar's bottom 125 scaled units. With heightScale 1 and a
            // bar Y of -206, that is from Y 14 to Y 139.
            var r = new Rectangle(_closedPullDownBounds.X, _closedPullDownBounds.Bottom - 125 * this.heightScale, _closedPullDownBounds.Width, 125 * this.heightScale);
            ControlOverlay.SetValue(AbsoluteLayout.LayoutBoundsProperty, r);

            foreach (var row in PullDownBar.RowDefinitions)
            {
                row.Height = 54 * this.heightScale;
            }

            PullDownBar.SetValue(AbsoluteLayout.LayoutBoundsProperty, _closedPullDownBounds);

            // On Android and Windows Phone the top bar background is raised 20 units.
            r = Device.OnPlatform(new Rectangle(0, 0, 1, -1), new Rectangle(0, -20, 1, -1), new Rectangle(0, -20, 1, -1));
            TopBarBackgroundImage.SetValue(AbsoluteLayout.LayoutBoundsProperty, r);

            r = Device.OnPlatform(new Rectangle(10, 30, -1, -1), new Rectangle(10, 10, -1, -1), new Rectangle(10, 10, -1, -1));
            LogoImage.SetValue(AbsoluteLayout.LayoutBoundsProperty, r);
		}

        private async Task MovePullDown(Rectangle pullDownRect)
        {
            // LayoutTo only animates the current layout. Storing the bounds in the layout property
            // keeps the next AbsoluteLayout pass from snapping the bar back.
            await PullDownBar.LayoutTo(pullDownRect, 500, Easing.SpringOut);
            PullDownBar.SetValue(AbsoluteLayout.LayoutBoundsProperty, pullDownRect);
            var r = new Rectangle(pullDownRect.X, pullDownRect.Bottom - 125 * this.heightScale, pullDownRect.Width, 125 * this.heightScale);
            ControlOverlay.SetValue(AbsoluteLayout.LayoutBoundsProperty, r);
        }

        private async void OnTapped(object sender, TapEventArgs e)
        {
            // The target is chosen from the old state, and the state is flipped before the
            // animation starts.
            Rectangle r = _isOpen ? _closedPullDownBounds : _openPullDownBounds;
            _isOpen = !_isOpen;
            await this.MovePullDown(r);
        }

        private void OnPanning(object sender, PanEventArgs e)
        {
            // Rectangle is a struct, so changing r leaves the stored bounds untouched.
            Rectangle r = _isOpen ? _openPullDownBounds : _closedPullDownBounds;

            // Clamps the drag between the two positions. With a closed Y of -186 and an open Y of
            // -26, a 300 unit downward drag from closed gives 114, which is clamped to -26.
            r.Y = r.Y + e.TotalDistance.Y;
            r.Y = Math.Max(r.Y, _closedPullDownBounds.Y);
            r.Y = Math.Min(r.Y, _openPullDownBounds.Y);

            PullDownBar.SetValue(AbsoluteLayout.LayoutBoundsProperty, r);
        }

        private async void OnPanned(object sender, PanEventArgs e)
        {
            bool shouldToggle = false;
            if (_isOpen)
            {
                // An open bar closes only when dragged up more than 30 units.
                shouldToggle = PullDownBar.Bounds.Bottom < _openPullDownBounds.Bottom - 30;
            }
            else
            {
                // A closed bar opens only when dragged down more than 30 units.
                shouldToggle = PullDownBar.Bounds.Bottom > _closedPullDownBounds.Bottom + 30;
            }

            if (shouldToggle)
            {
                _isOpen = !_isOpen;
            }

            // When the state is not toggled, the bar springs back to its current state's bounds.
            Rectangle r = _isOpen ? _openPullDownBounds : _closedPullDownBounds;                        
            await this.MovePullDown(r);
        }

        private void OnDown(object sender, DownUpEventArgs e)
        {
            // Shows pressed feedback, which OnUp restores.
            PullDownBarImage.Source = ImageSource.FromFile("home_pull_bg_pressed.png");
        }

        private void OnUp(object sender, DownUpEventArgs e)
        {
            PullDownBarImage.Source = ImageSource.FromFile("home_pull_bg.png");
        }
	}
}
