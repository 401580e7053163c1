/*
 * Runs a sound-track player screen. It loads songs from the platform player, plays, pauses,
 * resumes and skips them, and runs a countdown that stops playback when it ends. Input comes from
 * the OnDown/OnUp, TogglePlaylist and CancelCommand commands, and from MessagingCenter messages
 * sent by LullabiesPage for the pull-down timer bar and for playlist picks. IsPlaying, IsPaused
 * and duration are the shared state that Play, Previous, Next and the message handlers read and
 * change. The settable properties raise no change events themselves, so each step calls
 * RaisePropertyChanged after updating values.
 */
using Xamarin.Forms;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Collections.Generic;

namespace ZenvaNo.SaveTheDate
{
    public class LullabiesPageModel : PastichePageModel
    {
        /// <summary>
        /// CancelCommand clears this while its navigation runs and sets it again afterwards. It is
        /// an auto-property, so the command raises the change itself.
        /// </summary>
        public bool IsCancelButtonEnabled { get; set; } = true;

       
        private const int MAX_PLAYTIME = 1000 * 60 * 30; //30 minutes
        /// <summary>
        /// Durations are in milliseconds: 1000 * 60 * 5 = 300000 for the five-minute default.
        /// </summary>
        private const int DEFAULT_PLAYTIME = 1000 * 60 * 5; //5 minutes

        /// <summary>
        /// Starts on the first background, which matches ResourceRefs[0] and so the first song in
        /// SongList.
        /// </summary>
        private ImageSource _pageBackgroundImage = "lullaby_bg_1.png";

        /// <summary>
        /// True while the user drags the pull-down bar, so that UpdateData ticks don't overwrite
        /// the minutes being previewed in TopBarData. It is cleared once the drag finishes.
        /// </summary>
        private bool PullBarInAction = false;
        /// <summary>
        /// CountdownFinished and UpdateData are passed to the timer's InitTimer. ChangeSong is
        /// passed to the player's PlaySong.
        /// </summary>
        EventHandler CountdownFinished;
        EventHandler UpdateData;
        EventHandler ChangeSong;
        /// <summary>
        /// Fetched as the global instance, so every StopTimer, InitTimer and StartTimer call in
        /// this class works on one shared timer.
        /// </summary>
        private ISuperTimer CountdownTimer;

        private string _topBarData;
        private ImageSource _topBarClock;

        /// <summary>
        /// LoadImages fills this in a fixed order: indices 0-5 are page backgrounds, 6 is the clock
        /// icon, and 7 and 8 are the up and down arrows. Code elsewhere reads these by index, so
        /// the order must stay.
        /// </summary>
        List<object> ResourceRefs = new List<object>();
        List<string> SongList = new List<string>();

        /// <summary>
        /// At most one of these two is true. Playing and paused are the two active states, and both
        /// false means stopped.
        /// </summary>
        private bool IsPlaying = false;
        private bool IsPaused = false;

        /// <summary>
        /// On iOS these stay at 1.0. Elsewhere each starts at 0.0, OnDown sets it to 0.2 while the
        /// button is pressed, and Previous, Play or Next set it back to 0.0 on release.
        /// </summary>
        double _lullabiesBackOpacity = Device.OS == TargetPlatform.iOS ? 1.0 : 0.0;
        double _lullabiesPlayOpacity = Device.OS == TargetPlatform.iOS ? 1.0 : 0.0;
        double _lullabiesNextOpacity = Device.OS == TargetPlatform.iOS ? 1.0 : 0.0;

        private bool _playlistVisible = false;

        /// <summary>
        /// Countdown length in milliseconds for the next InitTimer. After a pause it holds the
        /// remaining time so that a resume continues the countdown. After a drag of the pull-down
        /// bar it holds the chosen length.
        /// </summary>
        private int duration;

        public LullabiesPageModel()
        {
            duration = DEFAULT_PLAYTIME;
                
            LoadImages();

            // The player must return at least one song, because SongList[0] becomes the first
            // selection.
            SongList = DependencyService.Get<ISoundTrackPlayer>(DependencyFetchTarget.GlobalInstance).GetSongList();
            SongName = SongList[0];

            //Playlist items are LullabiesPlaylistItems instead of strings, so I can bind the data to the View.
            var newCollection = new ObservableCollection<LullabiesPlaylistItem>();
            foreach (var song in SongList)
            {
                newCollection.Add(new LullabiesPlaylistItem { Name = song });
            }
            // Playlist is get-only, so it can be assigned only here. Its items keep SongList's
            // order.
            Playlist = newCollection;
            RaisePropertyChanged(nameof(Playlist));

            RaisePropertyChanged(nameof(SongName));

            CountdownTimer = DependencyService.Get<ISuperTimer>(DependencyFetchTarget.GlobalInstance); //getting instance
            // When the countdown ends, this stops the song, drops its notification, returns to the
            // stopped state, resets duration to five minutes, and shows the clock icon again in
            // place of the time text.
            CountdownFinished += (s, e) => {
                 DependencyService.Get<ISoundTrackPlayer>(DependencyFetchTarget.GlobalInstance).StopSong();
                NotifyService.DeleteLullabyNotification(SongName);

                IsPlaying = false;
                IsPaused = false;
                CountdownTimer.StopTimer();
                duration = DEFAULT_PLAYTIME;

				TopBarData = null;
                TopBarClock = (ImageSource)ResourceRefs[6];
                RaisePropertyChanged(nameof(LullabiesPlayImage), nameof(TopBarClock), nameof(TopBarData));
            };
            UpdateData += (s, ev) => {
                //NOTE: Since the 0 is not allowed, it is added here instead of in the bindings.
				if (!PullBarInAction)
				{
	                // Example: a RemainingTime of 125000 gives 125 seconds, which is 2 minutes and
	                // 5 seconds, shown as "02:05". The "00" format adds the leading zeros.
	                double remainingSeconds = CountdownTimer.RemainingTime / 1000;
	                int minutes = (int)(remainingSeconds / 60);
	                int seconds = (int)(remainingSeconds % 60);
	                TopBarClock = null;
	                TopBarData = string.Format("{0}:{1}", minutes.ToString("00"), seconds.ToString("00"));
	                RaisePropertyChanged(nameof(TopBarData), nameof(TopBarClock));
				}
            };
            // Moves to the next song of the same kind as the current one and moves the
            // notification to it. NextSongLoop also switches the background.
            ChangeSong = (s, eve) =>
            {
                NotifyService.DeleteLullabyNotification(SongName);
				
                 // A current name containing "lullaby" keeps the search among lullabies. Any other
                 // name makes NextSongLoop look for a name containing "white noise".
                 bool isLullaby = SongName.Contains("lullaby");

                 SongName = NextSongLoop(isLullaby);

                NotifyService.CreateLullabyNotification(SongName);  
                RaisePropertyChanged(nameof(SongName), nameof(SongNameDisplay));
            };

            // While the bar is dragged, the page sends whole minutes. For example, 7 shows "07:00"
            // in place of the clock icon.
            MessagingCenter.Subscribe<LullabiesPage, int>(this, Messages.LullabiesPullDownEvent, (s, param) => {
                PullBarInAction = true;
                TopBarData = string.Format("{0}:00", param.ToString("00"));
                TopBarClock = null;
                RaisePropertyChanged(nameof(TopBarData), nameof(TopBarClock));
            });

            // On release, TopBarData holds the last previewed "MM:00" value. "00:00" stops
            // playback, and any other value becomes the new countdown.
            MessagingCenter.Subscribe<LullabiesPage>(this, Messages.LullabiesPullDownFinished, (_) => {
                if (TopBarData == "00:00") //If pullbar is all the way down: STOP
                {
                    TopBarData = null;
                    TopBarClock = (ImageSource)ResourceRefs[6];
                    DependencyService.Get<ISoundTrackPlayer>(DependencyFetchTarget.GlobalInstance).StopSong();
                    NotifyService.DeleteLullabyNotification(SongName);

                    CountdownTimer.StopTimer();
                    IsPlaying = false;
                    IsPaused = false;
                    RaisePropertyChanged(nameof(LullabiesPlayImage));
                }
                else
                {
                    //remove :00 ending and : at the beggining
                    string minutes = TopBarData.Remove(TopBarData.Length - 3, 3);
                    // For "12:00", Remove leaves "12" as the minutes and Substring(3) leaves "00"
                    // as the seconds. The code therefore expects exactly two minute digits.
                    string seconds = TopBarData.Substring(3, TopBarData.Length - 3);

                    CountdownTimer.StopTimer();
                    // For "12:00": (12 * 60 + 0) * 1000 = 720000 ms.
                    duration = ((int.Parse(minutes) * 60) + int.Parse(seconds)) * 1000; //from seconds to milliseconds
                    // While playing, only the timer restarts with the new length. Otherwise Play
                    // starts the song, or resumes it if paused. Either way the timer gets this
                    // duration, because Play's resume branch leaves duration as set here.
                    if (IsPlaying)
                    {
                        CountdownTimer.InitTimer(duration, CountdownFinished, UpdateData);
                        CountdownTimer.StartTimer();
                    }
                    else
                    {
                        Play(duration);
                    }
                }

                RaisePropertyChanged(nameof(TopBarData), nameof(TopBarClock));
                // Cleared last, so UpdateData ticks replace TopBarData only after the drag's
                // handling is done.
                PullBarInAction = false;
            });

            // This reminder appears each time this page model is constructed.
            Application.Current.MainPage.DisplayAlert("Sound Tracks", "Incoming calls could wake your child. Remember to place your phone's ring tone to silent!", "OK");
            // Handles a pick from the playlist. The old song's notification goes first, then the
            // new song takes effect in whichever state the player is in.
            MessagingCenter.Subscribe<LullabiesPage, String>(this, Messages.LullabiesSongSelected, (s, param) => {

				NotifyService.DeleteLullabyNotification(SongName);

                SongName = param;

                int index = SongList.IndexOf(SongName);
                // The background follows the song's position in SongList.
                SetBackgroundImage(index);

                // Flips visibility the same way TogglePlaylist does, and raises the arrow and
                // title changes with it.
                _playlistVisible = !_playlistVisible;
                RaisePropertyChanged(nameof(SongName), nameof(PlaylistVisible), nameof(ArrowImage), nameof(SongNameDisplay), nameof(SongNameDisplayFontSize));

                if (IsPlaying)
                {
                    // While playing, the player restarts on the new song and the countdown keeps
                    // running.
                    DependencyService.Get<ISoundTrackPlayer>(DependencyFetchTarget.GlobalInstance).StopSong();
                    DependencyService.Get<ISoundTrackPlayer>(DependencyFetchTarget.GlobalInstance).PlaySong(SongName, SongList, ChangeSong);

                    NotifyService.CreateLullabyNotification(SongName);
                }
                else if (IsPaused)
                {
                    // A paused song is not resumed. The new song starts from its beginning, while
                    // the timer restarts with the remaining time saved at the pause.
                    CountdownTimer.InitTimer(duration, CountdownFinished, UpdateData);
                    CountdownTimer.StartTimer();
                    DependencyService.Get<ISoundTrackPlayer>(DependencyFetchTarget.GlobalInstance).PlaySong(SongName, SongList, ChangeSong);

                    NotifyService.CreateLullabyNotification(SongName);

                    IsPaused = false;
                    // Paused implies not playing, so this flip sets IsPlaying to true.
                    IsPlaying = !IsPlaying;
                    RaisePropertyChanged(nameof(LullabiesPlayImage));

                }
                else
                {
                    // From the stopped state, playback starts fresh with the five-minute default.
                    Play(DEFAULT_PLAYTIME);
                }
            });
        }

        /// <summary>
        /// Adds the images in the index order that SetBackgroundImage, ArrowImage and the clock
        /// lookups rely on.
        /// </summary>
        private void LoadImages()
        {
            ResourceRefs.Add(ImageSource.FromFile("lullaby_bg_1.png"));
            ResourceRefs.Add(ImageSource.FromFile("lullaby_bg_2.png"));
            ResourceRefs.Add(ImageSource.FromFile("lullaby_bg_3.png"));
            ResourceRefs.Add(ImageSource.FromFile("lullaby_bg_4.png"));
            ResourceRefs.Add(ImageSource.FromFile("lullaby_bg_5.png"));
            ResourceRefs.Add(ImageSource.FromFile("lullaby_bg_6.png"));
            ResourceRefs.Add(ImageSource.FromFile("lullabies_clock.png"));
            ResourceRefs.Add(ImageSource.FromFile("arrow_up.png"));
            ResourceRefs.Add(ImageSource.FromFile("arrow_down.png"));

            // The clock icon shows until a countdown time replaces it.
            TopBarClock = (ImageSource)ResourceRefs[6];
        }

        private void ReleaseResources()
        {

        }

        public double SongNameDisplayFontSize
        {
            get
            {
                if (Device.OS == TargetPlatform.Windows)
                {
                    return 26;
                }
                else
                {
                    return 22;
                }
            }
        }

        public override bool IsTopBarVisible
		{
			get { return false; }
        }

        public override bool IsBottomBarVisible
        {
            get { return false; }
        }

        public override string Title
        {
            get { return null; }
        }

        /// <summary>
        /// A new Command is built on each read. The button stays disabled until NavigateTo
        /// completes.
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                return new Command(async (_) =>
                {
                    IsCancelButtonEnabled = false;
                    RaisePropertyChanged(nameof(IsCancelButtonEnabled));
                    await NavigateTo<HomePageModel>();
                    IsCancelButtonEnabled = true;
                    RaisePropertyChanged(nameof(IsCancelButtonEnabled));
                });
            }
        }


        public ImageSource PageBackgroundImage
        {
            get
            {
                return _pageBackgroundImage;
            }
            set
            {
                _pageBackgroundImage = value;
            }


        }

        public string TopBarData
        {
            get
            {
                return _topBarData;
            }
            set
            {
                _topBarData = value;
            }
        }

        /// <summary>
        /// With the playlist hidden this returns index 7 (arrow_up). With it shown it returns index
        /// 8 (arrow_down).
        /// </summary>
        public ImageSource ArrowImage
        {
            get
            {
                if (!PlaylistVisible)
                {
                    return (ImageSource)ResourceRefs[7];
                }
                else
                {
                    return (ImageSource)ResourceRefs[8];
                }
            }
        }

        public ImageSource TopBarClock
        {
            get
            {
                return _topBarClock;
            }
            set
            {
                _topBarClock = value;
            }
        }


        public ObservableCollection<LullabiesPlaylistItem> Playlist
        {
            get;
        }

        public bool PlaylistVisible
        {
            get
            {
                return _playlistVisible;
            }
        }

        public ICommand TogglePlaylist {
			get
			{
				return new Command((_) =>
				{
					_playlistVisible = !_playlistVisible;
					RaisePropertyChanged(nameof(PlaylistVisible), nameof(ArrowImage),nameof(SongNameDisplay));
					MessagingCenter.Send<LullabiesPageModel, bool>(this, Messages.TogglePlaylistShow,_playlistVisible); //This is because listview is not in View and cannot respond.
				});
			}
        }

        public string SongName
        {
            get;
            set;
        }

		/// <summary>
		/// While the playlist is open, the title area shows a prompt in place of the song name.
		/// </summary>
		public string SongNameDisplay
		{
			get
			{
				if (!PlaylistVisible)
				{
					return SongName;
				}
				else
				{
					return "SELECT SOUND TRACK";
				}
			}
		}

        /// <summary>
        /// Steps forward with wrap-around. With 4 songs, index 3 goes to 0 and index 1 goes to 2.
        /// It also switches the background.
        /// </summary>
        private string NextSong()
        {
            int currentIndex = SongList.IndexOf(SongName);
            if (currentIndex + 1 == SongList.Count)
            {
                currentIndex = 0;
            } else
            {
                currentIndex += 1;
            }

            SetBackgroundImage(currentIndex);
            return SongList[currentIndex];
        }

        /// <summary>
        /// Steps forward with wrap-around, then keeps stepping until the name contains "lullaby",
        /// or "white noise" when isLullaby is false. Example: with songs 0 and 2 containing
        /// "lullaby" and song 1 not, starting at 0 it checks 1, then stops at 2.
        /// </summary>
        private string NextSongLoop(bool isLullaby)
        {
            int currentIndex = SongList.IndexOf(SongName);

            currentIndex += 1;
            if (currentIndex == SongList.Count)
            {
                currentIndex = 0;
            }

            if (isLullaby)
            {
                while (!SongList[currentIndex].Contains("lullaby"))
                {
                    currentIndex += 1;
                    if (currentIndex == SongList.Count)
                    {
                        currentIndex = 0;
                    }
                }
            }
            else
            {
                while (!SongList[currentIndex].Contains("white noise"))
                {
                    currentIndex += 1;
                    if (currentIndex == SongList.Count)
                    {
                        currentIndex = 0;
                    }
                }
            }

            SetBackgroundImage(currentIndex);
            return SongList[currentIndex];
        }

        private void SetBackgroundImage(int index)
        {
            // The SongList index is used directly as a ResourceRefs index, so song positions 0-5
            // map to lullaby_bg_1 through lullaby_bg_6.
            PageBackgroundImage = (ImageSource)ResourceRefs[index];
            RaisePropertyChanged(nameof(PageBackgroundImage));
        }

        /// <summary>
        /// Steps back with wrap-around. From index 0 it goes to SongList.Count - 1.
        /// </summary>
        private string PreviousSong()
        {
            int currentIndex = SongList.IndexOf(SongName);
            if (currentIndex - 1 < 0)
            {
                currentIndex = SongList.Count - 1;
            }
            else
            {
                currentIndex -= 1;
            }

            SetBackgroundImage(currentIndex);
            return SongList[currentIndex];
        }

        /// <summary>
        /// Non-iOS platforms get an Aqua color that pairs with the opacity values changed by OnDown
        /// and OnUp. iOS gets Transparent.
        /// </summary>
        public Color LullabiesOpacityColor
        {
            get
            {
                if (Device.OS != TargetPlatform.iOS)
                {
                    return Color.Aqua;
                }
                else
                {
                    return Color.Transparent;
                }
            }
        }

        public double LullabiesBackOpacity
        {
            get
            {
                return _lullabiesBackOpacity;
            }
            set
            {
                _lullabiesBackOpacity = value;
            }


        }
        public double LullabiesPlayOpacity
        {
            get
            {
                return _lullabiesPlayOpacity;
            }
            set
            {
                _lullabiesPlayOpacity = value;
            }


        }
        public double LullabiesNextOpacity
        {
            get
            {
                return _lullabiesNextOpacity;
            }
            set
            {
                _lullabiesNextOpacity = value;
            }


        }

        public ImageSource LullabiesPlayImage
        {
            get
            {
                // The string converts implicitly to a file ImageSource. It shows the pause icon
                // while playing and the play icon otherwise.
                string source = IsPlaying ? "lullabies_pause_light.png" : "lullabies_controls_play.png";
                return source;
            }
        }

        public ICommand OnUp
        {

            get
            {
                // Release handler: "Back", "Play" and "Next" run their actions. Any other value
                // changes nothing, but the three opacity changes are still raised.
                return new Command((param) => {
                    switch ((string)param)
                    {
                        case "Back":
                            Previous();
                            break;
                        case "Play":
                            Play(DEFAULT_PLAYTIME);
                            break;
                        case "Next":
                            Next();
                            break;
                    }
                    RaisePropertyChanged(nameof(LullabiesBackOpacity), nameof(LullabiesPlayOpacity), nameof(LullabiesNextOpacity));
                });
            }
        }

        private void Previous()
        {
            // Clearing IsPaused means a later Play starts the new song from scratch with the
            // default duration instead of resuming the old one.
            IsPaused = false;
            LullabiesBackOpacity = Device.OS == TargetPlatform.iOS ? 1.0 : 0.0;

            NotifyService.DeleteLullabyNotification(SongName);

            SongName = PreviousSong();
            RaisePropertyChanged(nameof(SongName), nameof(SongNameDisplay));

            // While playing, the player restarts on the new song and the countdown keeps running.
            if (IsPlaying)
            {
                DependencyService.Get<ISoundTrackPlayer>(DependencyFetchTarget.GlobalInstance).StopSong();
                DependencyService.Get<ISoundTrackPlayer>(DependencyFetchTarget.GlobalInstance).PlaySong(SongName, SongList, ChangeSong);

                NotifyService.CreateLullabyNotification(SongName);
            }
        }

        /// <summary>
        /// Toggles between playing and not playing. dura is used only when starting from the
        /// stopped state. A pause keeps the remaining time, and a resume reuses it.
        /// </summary>
        private void Play(int dura)
        {
            LullabiesPlayOpacity = Device.OS == TargetPlatform.iOS ? 1.0 : 0.0;

            if (IsPlaying)
            {
                IsPaused = true; //pausing
                CountdownTimer.StopTimer();
                // The timer's RemainingTime is kept as the duration for resume; the tick handler
                // shows the same value as the countdown.
                duration = CountdownTimer.RemainingTime;
                DependencyService.Get<ISoundTrackPlayer>(DependencyFetchTarget.GlobalInstance).PauseSong();
                NotifyService.DeleteLullabyNotification(SongName);
            }
            else
            {
                // Checking if we were paused to simply Resume or just start playing
                if (IsPaused)
                {
                    // Resuming
                    DependencyService.Get<ISoundTrackPlayer>(DependencyFetchTarget.GlobalInstance).ResumeSong();
                    IsPaused = false;
                }
                else
                {
                    // Starting playing from scratch
                    duration = dura;
                    DependencyService.Get<ISoundTrackPlayer>(DependencyFetchTarget.GlobalInstance).PlaySong(SongName, SongList, ChangeSong);
					Analytics.LogPlaySong (SongName.ToUpper ());
				}

				// Starting and resuming both run the timer from duration: the time saved at the
				// pause, or dura for a fresh start.
				CountdownTimer.InitTimer(duration, CountdownFinished, UpdateData); //in milliseconds
                CountdownTimer.StartTimer();

                NotifyService.CreateLullabyNotification(SongName);
            }


            // Each branch above flips the state, so this single toggle covers both pause and play.
            IsPlaying = !IsPlaying;
            
            RaisePropertyChanged(nameof(LullabiesPlayImage));
        }
        private void Next()
        {
            // As in Previous, leaving the paused state makes the next Play start the new song
            // fresh.
            IsPaused = false;

            LullabiesNextOpacity = Device.OS == TargetPlatform.iOS ? 1.0 : 0.0;

            NotifyService.DeleteLullabyNotification(SongName);

            SongName = NextSong();
            RaisePropertyChanged(nameof(SongName), nameof(SongNameDisplay));

            // While playing, the player restarts on the new song and the countdown keeps running.
            if (IsPlaying)
            {
                DependencyService.Get<ISoundTrackPlayer>(DependencyFetchTarget.GlobalInstance).StopSong();
                DependencyService.Get<ISoundTrackPlayer>(DependencyFetchTarget.GlobalInstance).PlaySong(SongName, SongList, ChangeSong);

                NotifyService.CreateLullabyNotification(SongName);
            }
        }

        public ICommand OnDown
        {

            get
            {
                // Press handler: on platforms other than iOS, it dims the pressed button's opacity
                // to 0.2 until OnUp resets it.
                return new Command((param) => {

                    switch ((string)param)
                    {
                        case "Back":
                            LullabiesBackOpacity = Device.OS == TargetPlatform.iOS ? 1.0 : 0.2;
                            break;
                        case "Play":
                            LullabiesPlayOpacity = Device.OS == TargetPlatform.iOS ? 1.0 : 0.2;
                            break;
                        case "Next":
                            LullabiesNextOpacity = Device.OS == TargetPlatform.iOS ? 1.0 : 0.2;
                            break;
                    }

                    RaisePropertyChanged(nameof(LullabiesBackOpacity), nameof(LullabiesPlayOpacity), nameof(LullabiesNextOpacity));
                });
            }
        }
    }
}
