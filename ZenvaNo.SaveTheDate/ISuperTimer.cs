using System;
namespace ZenvaNo.SaveTheDate
{
    public interface ISuperTimer
    {
        /// <summary>
        /// Initializes an instance of the timer.
        /// </summary>
        /// <param name="interval">Interval, in milliseconds, between ticks.</param>
        /// <param name="countdownFinishedEvent">Countdown finished event.</param>
        /// <param name="autoReset">If set to <c>true</c> auto reset the timer when the countdown finishes.</param>
        void InitTimer(int interval, EventHandler countdownFinishedEvent, EventHandler updateDataEvent, bool autoReset = false);

        /// <summary>
        /// Starts the timer.
        /// </summary>
        void StartTimer();

        /// <summary>
        /// Stops the timer.
        /// </summary>
        void StopTimer();

        /// <summary>
        /// Gets the time left, in milliseconds, until the countdown finishes.
        /// </summary>
        int RemainingTime { get; }
    }
}
