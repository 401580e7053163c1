// Stand-in: the phone itself (not an outside library). It holds what every stand-in shares: the
// storage and drive folders, the single UI thread, the device events printed after each command,
// and the one request (alert, picker, camera, browser) waiting for the device's answer.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace StandIn
{
	public static class Phone
	{
		/// <summary>The app's storage folder on the phone (also its personal folder).</summary>
		public static string DataDir { get; set; } = System.IO.Path.GetFullPath("device-data");

		/// <summary>The folder that stands for the user's cloud drive.</summary>
		public static string DriveDir { get; set; } = System.IO.Path.GetFullPath("drive-data");

		/// <summary>The phone's UI thread.</summary>
		public static UiLoop Ui { get; private set; } = new UiLoop();

		static readonly List<string> _events = new List<string>();

		/// <summary>Records a device event: notifications, alarms, media, calendar, calls, browser, analytics.</summary>
		public static void Event(string text)
		{
			lock (_events) _events.Add(text);
		}

		/// <summary>Returns the events since the last call and forgets them.</summary>
		public static List<string> TakeEvents()
		{
			lock (_events)
			{
				var list = new List<string>(_events);
				_events.Clear();
				return list;
			}
		}

		/// <summary>Alarms set through AlarmManager: the device lists them (alarms) and makes one go off (fire k).</summary>
		public static readonly List<Entry> Alarms = new List<Entry>();

		/// <summary>Notifications posted through NotificationManager: the device taps one (open k).</summary>
		public static readonly List<Entry> Notifications = new List<Entry>();

		static readonly List<Request> _requests = new List<Request>();

		/// <summary>Shows a request to the user; the device answers it later with <see cref="Answer"/>.</summary>
		public static void Ask(Request request)
		{
			lock (_requests) _requests.Add(request);
		}

		/// <summary>The request the user sees now (the latest one still open), or null.</summary>
		public static Request Pending
		{
			get { lock (_requests) return _requests.Count == 0 ? null : _requests[_requests.Count - 1]; }
		}

		/// <summary>Answers the open request of the given kind (any kind when null); false when none is open.</summary>
		public static bool Answer(string kind, string value)
		{
			Request request = null;
			lock (_requests)
			{
				for (var i = _requests.Count - 1; i >= 0; i--)
				{
					if (kind == null || _requests[i].Kind == kind)
					{
						request = _requests[i];
						_requests.RemoveAt(i);
						break;
					}
				}
			}
			if (request == null)
				return false;
			Ui.Post(() => request.OnAnswer(value));
			return true;
		}

		/// <summary>Starts a fresh phone: new UI thread, no events, no open requests.</summary>
		public static void Reset(string dataDir, string driveDir)
		{
			DataDir = System.IO.Path.GetFullPath(dataDir);
			DriveDir = System.IO.Path.GetFullPath(driveDir);
			System.IO.Directory.CreateDirectory(DataDir);
			System.IO.Directory.CreateDirectory(DriveDir);
			lock (_requests) _requests.Clear();
			lock (Alarms) Alarms.Clear();
			lock (Notifications) Notifications.Clear();
			TakeEvents();
			Ui.Dispose();
			Ui = new UiLoop();
		}
	}

	/// <summary>An alarm or a posted notification: its id, what the device lists, what firing or tapping it does.</summary>
	public class Entry
	{
		public int Id { get; set; }
		public string Text { get; set; }
		/// <summary>Runs on the UI thread when the alarm goes off or the notification is tapped.</summary>
		public Action Act { get; set; }
	}

	/// <summary>One thing on screen that waits for the user: an alert, a picker, the camera, the browser.</summary>
	public class Request
	{
		/// <summary>"alert", "date", "time", "photo" or "browser".</summary>
		public string Kind { get; set; }

		/// <summary>What the screen shows for it.</summary>
		public string Text { get; set; }

		/// <summary>Runs on the UI thread with the device's answer: "ok", "cancel", a date, a time, a file.</summary>
		public Action<string> OnAnswer { get; set; }
	}

	/// <summary>
	/// The phone's single UI thread with its own SynchronizationContext. Work posted from any thread
	/// runs there in order.
	/// </summary>
	public sealed class UiLoop : SynchronizationContext, IDisposable
	{
		readonly BlockingCollection<(SendOrPostCallback, object)> _queue = new BlockingCollection<(SendOrPostCallback, object)>();
		readonly Thread _thread;
		int _busy;
		int _outside;
		long _lastWork = DateTime.UtcNow.Ticks;

		/// <summary>Exceptions that escaped work on the UI thread.</summary>
		public event Action<Exception> Error;

		public UiLoop()
		{
			_thread = new Thread(Run) { IsBackground = true, Name = "UI" };
			_thread.Start();
		}

		public bool IsUiThread => Thread.CurrentThread == _thread;

		void Run()
		{
			SetSynchronizationContext(this);
			foreach (var (callback, state) in _queue.GetConsumingEnumerable())
			{
				Interlocked.Exchange(ref _busy, 1);
				try { callback(state); }
				catch (Exception e) { Error?.Invoke(e); if (Error == null) Console.Error.WriteLine(e); }
				finally
				{
					Interlocked.Exchange(ref _lastWork, DateTime.UtcNow.Ticks);
					Interlocked.Exchange(ref _busy, 0);
				}
			}
		}

		public override void Post(SendOrPostCallback d, object state)
		{
			Interlocked.Exchange(ref _lastWork, DateTime.UtcNow.Ticks);
			if (!_queue.IsAddingCompleted)
				_queue.Add((d, state));
		}

		public override void Send(SendOrPostCallback d, object state)
		{
			if (IsUiThread) { d(state); return; }
			using (var done = new ManualResetEventSlim())
			{
				Exception error = null;
				Post(_ => { try { d(state); } catch (Exception e) { error = e; } finally { done.Set(); } }, null);
				done.Wait();
				if (error != null) throw new AggregateException(error);
			}
		}

		public override SynchronizationContext CreateCopy() => this;

		public void Post(Action action) => Post(_ => action(), null);

		/// <summary>Runs the action on the UI thread and waits for it.</summary>
		public void Invoke(Action action) => Send(_ => action(), null);

		/// <summary>Waits until the UI thread has had nothing to do for quietMs (at most timeoutMs).</summary>
		public void WaitIdle(int quietMs = 300, int timeoutMs = 15000)
		{
			var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
			while (DateTime.UtcNow < end)
			{
				var quiet = (DateTime.UtcNow.Ticks - Interlocked.Read(ref _lastWork)) / TimeSpan.TicksPerMillisecond;
				if (_queue.Count == 0 && Volatile.Read(ref _busy) == 0 && Volatile.Read(ref _outside) == 0 && quiet >= quietMs)
					return;
				Thread.Sleep(20);
			}
		}

		/// <summary>Runs a request to an outside service on a worker thread, as the network does; the idle wait waits for it too.</summary>
		public System.Threading.Tasks.Task<T> Outside<T>(Func<T> request)
		{
			Interlocked.Increment(ref _outside);
			return System.Threading.Tasks.Task.Run(() =>
			{
				try { return request(); }
				finally
				{
					Interlocked.Exchange(ref _lastWork, DateTime.UtcNow.Ticks);
					Interlocked.Decrement(ref _outside);
				}
			});
		}

		public void Dispose() => _queue.CompleteAdding();
	}
}
