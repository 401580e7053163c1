// Stand-in for Android.Media.MediaPlayer (Mono.Android): keeps the player's state and data source
// as a phone does, reports start, pause and stop as device events, and raises Completion when
// the device says the playing track ended (EndPlayingTrack).
using System;
using Java.Lang;
using StandIn;

namespace Android.Media
{
	public class MediaPlayer
	{
		enum State { Idle, Initialized, Prepared, Started, Paused, Stopped, PlaybackCompleted, End }

		static MediaPlayer _playing;

		State _state = State.Idle;
		string _source;

		public event EventHandler Completion;

		/// <summary>The device's "end": the playing track ends (on the UI thread); false when none plays.</summary>
		public static bool EndPlayingTrack()
		{
			var player = _playing;
			if (player == null)
				return false;
			_playing = null;
			Phone.Ui.Post(() =>
			{
				player._state = State.PlaybackCompleted;
				Phone.Event("media ended " + player._source);
				player.Completion?.Invoke(player, EventArgs.Empty);
			});
			return true;
		}

		void Expect(string call, params State[] states)
		{
			if (Array.IndexOf(states, _state) < 0)
				throw new IllegalStateException(call + " called in state " + _state);
		}

		void Leave()
		{
			if (_playing == this)
				_playing = null;
		}

		public void Reset()
		{
			Expect("reset", State.Idle, State.Initialized, State.Prepared, State.Started, State.Paused, State.Stopped, State.PlaybackCompleted);
			Leave();
			_state = State.Idle;
			_source = null;
		}

		public void SetDataSource(Java.IO.FileDescriptor fd, long offset, long length)
		{
			Expect("setDataSource", State.Idle);
			_source = System.IO.Path.GetFileName(fd.Path);
			_state = State.Initialized;
		}

		public void Prepare()
		{
			Expect("prepare", State.Initialized, State.Stopped);
			_state = State.Prepared;
		}

		public void Start()
		{
			Expect("start", State.Prepared, State.Started, State.Paused, State.PlaybackCompleted);
			if (_state != State.Started)
				Phone.Event("media start " + _source);
			_state = State.Started;
			_playing = this;
		}

		public void Pause()
		{
			Expect("pause", State.Started, State.Paused, State.PlaybackCompleted);
			if (_state == State.Started)
				Phone.Event("media pause " + _source);
			Leave();
			_state = _state == State.Started ? State.Paused : _state;
		}

		public void Stop()
		{
			Expect("stop", State.Prepared, State.Started, State.Paused, State.Stopped, State.PlaybackCompleted);
			if (_state != State.Stopped)
				Phone.Event("media stop " + _source);
			Leave();
			_state = State.Stopped;
		}

		/// <summary>After Release every call throws.</summary>
		public void Release()
		{
			Leave();
			_state = State.End;
		}
	}
}
