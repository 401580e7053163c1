using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;

namespace ZenvaNo.SaveTheDate
{
	/// <summary>
	/// One checkpoint of a profile's schedule in the schedule list. The images come from the page
	/// model's shared list, at the indices its LoadImages gives them.
	/// </summary>
	public class AgeCheckpointListItemModel : INotifyPropertyChanged
	{
		ImageSource _completeBacking;
		ImageSource _normalBacking;
		ImageSource _errorBacking;
		ImageSource _tick;
		ImageSource _off;
		ImageSource _error;
		readonly bool _isPregnantRelated;

		public event PropertyChangedEventHandler PropertyChanged;

		public AgeCheckpointListItemModel(AgeCheckpoint ageCheckpoint, ref IList<object> resourceRefs, AgeGroup ageGroup)
		{
			AgeCheckpoint = ageCheckpoint;
			AgeGroup = ageGroup;

			// Backings come in threes (top, bottom, middle) from index 6: complete, normal, error;
			// a checkpoint that is both first and last uses the single backings 21 to 23.
			var position = ageCheckpoint.IsFirst ? (ageCheckpoint.IsLast ? -1 : 0) : (ageCheckpoint.IsLast ? 1 : 2);
			_completeBacking = (ImageSource)resourceRefs[position < 0 ? 21 : 6 + position];
			_normalBacking = (ImageSource)resourceRefs[position < 0 ? 23 : 9 + position];
			_errorBacking = (ImageSource)resourceRefs[position < 0 ? 22 : 12 + position];
			_tick = (ImageSource)resourceRefs[3];
			_off = (ImageSource)resourceRefs[4];
			_error = (ImageSource)resourceRefs[5];

			// An adolescent's checkpoints named as in the pregnancy schedule count as pregnancy
			// related, as the checkpoint page decides it.
			_isPregnantRelated = ageGroup == AgeGroup.Adolescent && ApplicationBag.GetAgeCheckPoints(AgeGroup.Adult, true)
				.Any(c => c.Name.ToUpper() == ageCheckpoint.Name?.ToUpper());

			MessagingCenter.Subscribe<ScheduleDetailsPageModel>(this, Messages.ReleaseImagesSDPMItems, _ => ReleaseImages());
			MessagingCenter.Subscribe<AgeCheckpointPageModel, AgeCheckpoint>(this, Messages.AgeCheckpointUpdated, (sender, checkpoint) =>
			{
				if (checkpoint == AgeCheckpoint)
					Refresh();
			});
		}

		void ReleaseImages()
		{
			_completeBacking = _normalBacking = _errorBacking = null;
			_tick = _off = _error = null;

			MessagingCenter.Unsubscribe<ScheduleDetailsPageModel>(this, Messages.ReleaseImagesSDPMItems);
			MessagingCenter.Unsubscribe<AgeCheckpointPageModel, AgeCheckpoint>(this, Messages.AgeCheckpointUpdated);
			Refresh();
		}

		void Refresh()
		{
			foreach (var name in new[] { nameof(DueText), nameof(BackgroundImage), nameof(CheckmarkImage) })
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}

		public AgeCheckpoint AgeCheckpoint { get; }

		public AgeGroup AgeGroup { get; }

		public string Name => AgeCheckpoint.Name;

		public string Label => AgeCheckpoint.Label;

		/// <summary>
		/// Adolescent school vaccines show no due state, as on the checkpoint page.
		/// </summary>
		bool ShowsDueState => AgeGroup != AgeGroup.Adolescent || _isPregnantRelated;

		int LenientDays => AgeCheckpoint.DueIn.Days + AgeCheckpoint.LeniencyInDays + AgeCheckpoint.LeniencyInMonths * 30;

		/// <summary>
		/// Overdue once the lenient date has passed.
		/// </summary>
		public bool IsOverdue => !AgeCheckpoint.IsCompleted && ShowsDueState && LenientDays < 0;

		public ImageSource BackgroundImage => AgeCheckpoint.IsCompleted ? _completeBacking : IsOverdue ? _errorBacking : _normalBacking;

		public ImageSource CheckmarkImage => AgeCheckpoint.IsCompleted ? _tick : IsOverdue ? _error : _off;

		/// <summary>
		/// The due text the checkpoint page shows for this checkpoint.
		/// </summary>
		public string DueText
		{
			get
			{
				if (AgeCheckpoint.IsCompleted)
					return "HAS BEEN COMPLETED";
				if (!ShowsDueState)
					return "";

				var days = AgeCheckpoint.DueIn.Days;
				if (days != LenientDays && days <= 0 && LenientDays >= 0)
					return "DUE NOW";
				if (LenientDays < 0)
					days = LenientDays;

				if (days > 0)
					return $"DUE: {DateTime.Now.AddDays(days).ToString("MMM d, yyyy").ToUpper()}";
				if (days == 0)
					return "DUE TODAY";
				if (days == -1)
					return "DUE YESTERDAY";
				if (days > -7)
					return $"DUE: {-days} DAYS AGO";
				if (days > -30)
					return $"DUE: {-days / 7} WEEK{(-days / 7 == 1 ? "" : "S")} AGO";
				return $"DUE: {-days / 30} MONTH{(-days / 30 == 1 ? "" : "S")} AGO";
			}
		}
	}
}
