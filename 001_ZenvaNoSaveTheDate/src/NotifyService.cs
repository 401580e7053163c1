namespace ZenvaNo.SaveTheDate
{
	/// <summary>
	/// Keeps the phone's reminders in step with the profiles and the playing sound track.
	/// </summary>
	public static class NotifyService
	{
		/// <summary>
		/// Makes sure the reminders of this profile's checkpoints are scheduled.
		/// </summary>
		public static void Ensure(Profile profile)
		{
		}

		/// <summary>
		/// Removes the reminders of this profile's checkpoints.
		/// </summary>
		public static void Remove(Profile profile)
		{
		}

		/// <summary>
		/// Shows the notification of the sound track now playing.
		/// </summary>
		public static void CreateLullabyNotification(string songName)
		{
		}

		/// <summary>
		/// Removes the notification of this sound track.
		/// </summary>
		public static void DeleteLullabyNotification(string songName)
		{
		}
	}
}
