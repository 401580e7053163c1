/*
 * Runs two System.Timers timers. The main timer fires the caller's handler after the interval,
 * once or repeatedly depending on autoReset. A one-second ticker counts the remaining seconds down
 * and can also call a second handler on each tick. InitTimer must be called before StartTimer,
 * which resets the count; handlers run on thread-pool threads.
 */
using System;
using System.Timers;
using static System.Timers.Timer;

[assembly: Xamarin.Forms.Dependency(typeof(ZenvaNo.SaveTheDate.Droid.SuperTimerImplementation))]
namespace ZenvaNo.SaveTheDate.Droid
{
    public class SuperTimerImplementation : ISuperTimer
    {
        public SuperTimerImplementation() { }

        private Timer countdownTimer;
        private Timer internalTimer;
        private int interval;
        /// <summary>
        /// The ticker is not stopped when the main timer fires, so the count keeps falling below
        /// zero until StopTimer is called.
        /// </summary>
        private int remainingSeconds = 0;
        public static void Init()
        {
        }

        public void InitTimer(int interval, EventHandler e, bool autoReset)
        {
            countdownTimer = new Timer(interval);
            // The caller's EventHandler is wrapped as an ElapsedEventHandler, so it receives
            // ElapsedEventArgs as its EventArgs.
            countdownTimer.Elapsed += new ElapsedEventHandler(e);
            countdownTimer.AutoReset = autoReset;

            this.interval = interval;

            InitInternalTimer();
        }

        public void InitTimer(int interval, EventHandler e, EventHandler ev, bool autoReset)
        {
            countdownTimer = new Timer(interval);
            countdownTimer.Elapsed += new ElapsedEventHandler(e);
            countdownTimer.AutoReset = autoReset;

            this.interval = interval;

            InitInternalTimer(ev);
        }

        void InitInternalTimer()
        {
            internalTimer = new Timer(1000);
            internalTimer.Elapsed += new ElapsedEventHandler((object sender, ElapsedEventArgs e) =>
            {
                remainingSeconds--;
            });
            internalTimer.AutoReset = true;
        }

        void InitInternalTimer(EventHandler ev)
        {
            internalTimer = new Timer(1000);
            internalTimer.Elapsed += new ElapsedEventHandler((object sender, ElapsedEventArgs e) =>
            {
                remainingSeconds--;
            });
            internalTimer.Elapsed += new ElapsedEventHandler(ev);
            internalTimer.AutoReset = true;
        }

        public void StartTimer()
        {
            // Integer division: 5000 ms gives 5, and RemainingTime then reports 5000, 4000 and so
            // on, while 2500 ms gives only 2.
            remainingSeconds = interval / 1000;
            countdownTimer.Start();
            internalTimer.Start();
        }

        public void StopTimer()
        {
            if (countdownTimer != null)
            {
                countdownTimer.Stop();
            }
            if (internalTimer != null)
            {
                internalTimer.Stop();
            }
        }

        /// <summary>
        /// Throws if read before InitTimer has created the main timer.
        /// </summary>
        public bool IsTimerEnabled => countdownTimer.Enabled;
        public int Interval => interval;
        public int RemainingTime => remainingSeconds * 1000;
    }
}
