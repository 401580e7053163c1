namespace ZenvaNo.SaveTheDate
{
	/// <summary>
	/// Each value is a key shared by sender and subscriber; two fields with the same value would
	/// make their subscribers receive each other's messages.
	/// </summary>
	public static class Messages
	{
		/// <summary>
		/// Before assigning any string to a new message, serious consideration should be made to whether
		/// it should use this class instead. The goal is to keep all strings used for message passing
		/// in one location, both ensuring their uniqueness, and centralising what could be an easy
		/// error spot for runtime errors.
		/// </summary>
		public static readonly string ScheduleAddedOrUpdated = "ScheduleAddedOrUpdated";
		public static readonly string AgeCheckpointUpdated = "AgeCheckpointUpdated";
		/// <summary>
		/// The message name is the string value, not the field name, so this field and
		/// "ContactedAdded" must stay as they are for senders and subscribers to match.
		/// </summary>
		public static readonly string ContactsAdded = "ContactedAdded";
		public static readonly string ReleaseImagesSDPM = "ReleaseImagesSDPM";
		public static readonly string ReleaseImagesSDPMItems = "ReleaseImagesSDPMItems";
		public static readonly string ReleaseImagesACPM = "ReleaseImagesACPM";
		public static readonly string ReleaseImagesNVPM = "ReleaseImagesNVPM";
		public static readonly string DateOfBirthSet = "DateOfBirthSet";
		public static readonly string PregnancyDateSet = "PregnancyDateSet";
		public static readonly string NewVaccDateSet = "NewVaccDateSet";
		public static readonly string LullabiesPullDownEvent = "LullabiesPullDownEvent";
		public static readonly string LullabiesPullDownFinished = "LullabiesPullDownFinished";
		public static readonly string TogglePlaylistShow = "TogglePlaylistShow";
		public static readonly string LullabiesSongSelected = "LullabiesSongSelected";
	}
}
