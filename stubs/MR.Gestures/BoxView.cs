// Stand-in for MR.Gestures: a BoxView that raises gesture events the device sends.
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace MR.Gestures
{
	/// <summary>A box that reports taps, presses and drags; the device raises them through the Raise methods.</summary>
	public class BoxView : Xamarin.Forms.BoxView
	{
		public static readonly BindableProperty DownCommandProperty = BindableProperty.Create(nameof(DownCommand), typeof(ICommand), typeof(BoxView));
		public static readonly BindableProperty DownCommandParameterProperty = BindableProperty.Create(nameof(DownCommandParameter), typeof(object), typeof(BoxView));
		public static readonly BindableProperty UpCommandProperty = BindableProperty.Create(nameof(UpCommand), typeof(ICommand), typeof(BoxView));
		public static readonly BindableProperty UpCommandParameterProperty = BindableProperty.Create(nameof(UpCommandParameter), typeof(object), typeof(BoxView));

		public event EventHandler<TapEventArgs> Tapped;
		public event EventHandler<PanEventArgs> Panning;
		public event EventHandler<PanEventArgs> Panned;
		public event EventHandler<DownUpEventArgs> Down;
		public event EventHandler<DownUpEventArgs> Up;

		public ICommand DownCommand { get => (ICommand)GetValue(DownCommandProperty); set => SetValue(DownCommandProperty, value); }
		public object DownCommandParameter { get => GetValue(DownCommandParameterProperty); set => SetValue(DownCommandParameterProperty, value); }
		public ICommand UpCommand { get => (ICommand)GetValue(UpCommandProperty); set => SetValue(UpCommandProperty, value); }
		public object UpCommandParameter { get => GetValue(UpCommandParameterProperty); set => SetValue(UpCommandParameterProperty, value); }

		/// <summary>A tap: as under a finger, Down and Up come before Tapped.</summary>
		public void RaiseTapped()
		{
			RaiseDown();
			RaiseUp();
			Tapped?.Invoke(this, new TapEventArgs());
		}

		public void RaiseDown()
		{
			Down?.Invoke(this, new DownUpEventArgs());
			DownCommand?.Execute(DownCommandParameter);
		}

		public void RaiseUp()
		{
			Up?.Invoke(this, new DownUpEventArgs());
			UpCommand?.Execute(UpCommandParameter);
		}

		/// <summary>A drag of dy: Down, Panning in four steps up to dy, Panned, Up.</summary>
		public void RaisePan(double dy)
		{
			const int steps = 4;
			RaiseDown();
			for (var i = 1; i <= steps; i++)
				Panning?.Invoke(this, new PanEventArgs(new Point(0, dy * i / steps)));
			Panned?.Invoke(this, new PanEventArgs(new Point(0, dy)));
			RaiseUp();
		}
	}

	public class TapEventArgs : EventArgs
	{
	}

	public class DownUpEventArgs : EventArgs
	{
	}

	public class PanEventArgs : EventArgs
	{
		public PanEventArgs(Point totalDistance)
		{
			TotalDistance = totalDistance;
		}

		/// <summary>Distance moved since the drag began.</summary>
		public Point TotalDistance { get; }
	}
}

namespace MR.Gestures.Android
{
	/// <summary>The library's settings on Android; the stand-in only keeps the key.</summary>
	public static class Settings
	{
		public static string LicenseKey { get; set; }
	}
}
