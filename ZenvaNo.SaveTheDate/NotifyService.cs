using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace ZenvaNo.SaveTheDate
{
	/// <summary>
	/// Keeps the phone's reminders in step with the profiles and the playing sound track.
	/// Reminders go off at 8am on the days AgeCheckpointPageModel's countdown counts to, each with
	/// the profile's id as Extra, so tapping one opens that profile. What each NotificationKey does:
	/// - TwoWeekBefore, FiveDayBefore: 14 and 5 days before the due date, only while no doctor
	///   appointment is recorded.
	/// - Today, Yesterday, OneWeekAgo, TwoWeekAgo: on the lenient due date (the due date plus the
	///   leniency days and months, a month counted as 30 days), then 1 day, 1 week and 2 weeks
	///   after it; after that reminders stop.
	/// - PregnancyWeekOne to PregnancyWeekFourterrn: the weekly reminders of a pregnancy-related
	///   checkpoint (14 and 7 days before its due date, then each week counted back from its lenient
	///   due date down to the due date); the next fourteen still to come, in order.
	/// - AboriginalAprilOne to AboriginalJuneThree, AdolescentOne, AdolescentTwo: the code gives
	///   them no meaning (no checkpoint or countdown names them), so they are left unused. An
	///   adolescent gets reminders only for pregnancy-related checkpoints, with the pregnancy keys.
	/// The page's countdown also counts to 1 day before the due date, to 3 days after the lenient
	/// due date and, within the leniency, to 14, 5 and 1 days before the lenient due date; no key
	/// stands for those days, so no reminder is set on them.
	/// </summary>
	public static class NotifyService
	{
		const int LullabyNotificationId = 1;

		/// <summary>
		/// Replaces the reminders of this profile's checkpoints with the current set.
		/// </summary>
		public static void Ensure(Profile profile)
		{
			Remove(profile);

			var notifications = DependencyService.Get<ILocalNotifications>();
			foreach (var checkpoint in profile.AgeCheckpoints)
				foreach (var notification in Reminders(profile, checkpoint))
					notifications.CreateNotification(notification);
		}

		/// <summary>
		/// Removes all of this profile's reminders, for every checkpoint of the schedules.
		/// </summary>
		public static void Remove(Profile profile)
		{
			var notifications = DependencyService.Get<ILocalNotifications>();
			var checkpoints = ApplicationBag.GetAgeCheckPoints(AgeGroup.Child)
				.Concat(ApplicationBag.GetAgeCheckPoints(AgeGroup.Adolescent))
				.Concat(ApplicationBag.GetAgeCheckPoints(AgeGroup.Adult, true));

			foreach (var checkpoint in checkpoints)
				foreach (NotificationKey key in Enum.GetValues(typeof(NotificationKey)))
					notifications.DeleteNotification(new LocalNotification { Id = NotificationId(profile, checkpoint, key), Extra = profile.Id });
		}

		/// <summary>
		/// Unique per profile, checkpoint and key.
		/// </summary>
		static int NotificationId(Profile profile, AgeCheckpoint checkpoint, NotificationKey key)
		{
			return (profile.Id * 100 + checkpoint.CheckpointId) * 100 + (int)key;
		}

		static IEnumerable<LocalNotification> Reminders(Profile profile, AgeCheckpoint checkpoint)
		{
			// Pregnancy related as AgeCheckpointPageModel decides it: named like a pregnancy checkpoint.
			var isPregnantRelated = ApplicationBag.GetAgeCheckPoints(AgeGroup.Adult, true)
				.Any(c => c.Name.ToUpper() == checkpoint.Name.ToUpper());

			if (checkpoint.IsCompleted || (profile.AgeGroup == AgeGroup.Adolescent && !isPregnantRelated))
				return Enumerable.Empty<LocalNotification>();

			// Due dates as ScheduleDetailsPageModel computes them.
			var due = profile.IsPregnant
				? profile.PregnantDueDate.Value.AddDays(checkpoint.DueSinceBirthInDays).Date
				: profile.DateOfBirth.AddDays(checkpoint.DueSinceBirthInDays).AddMonths(checkpoint.DueSinceBirthInMonths).Date;
			var days = new List<Tuple<NotificationKey, DateTime>>();

			if (isPregnantRelated)
			{
				// CalcDaysUntilPregnantReminder counts only the leniency days.
				var weeks = new List<DateTime> { due.AddDays(-14), due.AddDays(-7) };
				for (var week = checkpoint.LeniencyInDays / 7; week >= 0; week--)
					weeks.Add(due.AddDays(checkpoint.LeniencyInDays - week * 7));

				var key = NotificationKey.PregnancyWeekOne;
				foreach (var day in weeks.Where(IsToCome).Take(14))
					days.Add(Tuple.Create(key++, day));
			}
			else
			{
				var lenientDue = due.AddDays(checkpoint.LeniencyInDays + checkpoint.LeniencyInMonths * 30);

				if (checkpoint.AppointmentDate == null)
				{
					days.Add(Tuple.Create(NotificationKey.TwoWeekBefore, due.AddDays(-14)));
					days.Add(Tuple.Create(NotificationKey.FiveDayBefore, due.AddDays(-5)));
				}
				days.Add(Tuple.Create(NotificationKey.Today, lenientDue));
				days.Add(Tuple.Create(NotificationKey.Yesterday, lenientDue.AddDays(1)));
				days.Add(Tuple.Create(NotificationKey.OneWeekAgo, lenientDue.AddDays(7)));
				days.Add(Tuple.Create(NotificationKey.TwoWeekAgo, lenientDue.AddDays(14)));
			}

			return days.Where(d => IsToCome(d.Item2)).Select(d => new LocalNotification
			{
				Id = NotificationId(profile, checkpoint, d.Item1),
				Title = $"{profile.Name}'s {checkpoint.Name} vaccination",
				Body = d.Item2 < due ? $"Due on {due:MMM d, yyyy}" : d.Item2 == due ? "Due today" : $"Due since {due:MMM d, yyyy}",
				NotifyDate = ReminderTime(d.Item2),
				Extra = profile.Id
			}).ToList();
		}

		// The hour AgeCheckpointPageModel's CalcReminderText counts with: "a reminder is 8am".
		static DateTime ReminderTime(DateTime day) => day.AddHours(8);

		static bool IsToCome(DateTime day) => ReminderTime(day) > DateTime.Now;

		static LocalNotification LullabyNotification(string songName)
		{
			return new LocalNotification { Id = LullabyNotificationId, Title = "Now playing", Body = songName };
		}

		/// <summary>
		/// Shows the notification of the sound track now playing.
		/// </summary>
		public static void CreateLullabyNotification(string songName)
		{
			DependencyService.Get<ILocalNotifications>().CreateLullabyNotification(LullabyNotification(songName));
		}

		/// <summary>
		/// Removes the notification of this sound track.
		/// </summary>
		public static void DeleteLullabyNotification(string songName)
		{
			DependencyService.Get<ILocalNotifications>().DeleteLullabyNotification(LullabyNotification(songName));
		}
	}
}
