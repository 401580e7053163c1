using System;
using Flurry.Analytics.Portable;
using MR.Gestures;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenvaNo.SaveTheDate
{
	/// <summary>
	/// The sound tracks page: the song and its controls, the playlist and the pull-down sleep timer.
	/// </summary>
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class LullabiesPage : ContentView
	{
		/// <summary>
		/// Pulling the timer bar this far down gives the longest sleep timer, 30 minutes; 10 units a
		/// minute.
		/// </summary>
		private const double PullDownLength = 300;
		private const int PullDownMaxMinutes = 30;

		public LullabiesPage ()
		{
			InitializeComponent ();

			AnalyticsApi.LogPageView();
			Analytics.LogPageViewEvent(Analytics.PageViewEvents.SOUNDTRACK_PAGEVIEW);

			// The model cannot reach the list, so it says when to show or hide it.
			MessagingCenter.Subscribe<LullabiesPageModel, bool>(this, Messages.TogglePlaylistShow, (s, show) => PlaylistView.IsVisible = show);
		}

		private void OnSongTapped(object sender, ItemTappedEventArgs e)
		{
			// Choosing a song also closes the list.
			PlaylistView.IsVisible = false;
			MessagingCenter.Send<LullabiesPage, string>(this, Messages.LullabiesSongSelected, ((LullabiesPlaylistItem)e.Item).SongName);
		}

		/// <summary>
		/// Sends the whole minutes pulled so far: 0 at the top up to 30 at the bottom.
		/// </summary>
		private void OnPullDownPanning(object sender, PanEventArgs e)
		{
			var pulled = Math.Min(Math.Max(e.TotalDistance.Y, 0), PullDownLength);
			MessagingCenter.Send<LullabiesPage, int>(this, Messages.LullabiesPullDownEvent, (int)Math.Round(pulled / PullDownLength * PullDownMaxMinutes));
		}

		private void OnPullDownPanned(object sender, PanEventArgs e)
		{
			MessagingCenter.Send<LullabiesPage>(this, Messages.LullabiesPullDownFinished);
		}
	}
}
