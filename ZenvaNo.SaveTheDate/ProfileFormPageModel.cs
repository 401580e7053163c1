using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Forms;
using ZenvaNo.SaveTheDate.Models;

namespace ZenvaNo.SaveTheDate
{
	/// <summary>
	/// The model of the ProfileFormPage view: starts a profile of an age group, or edits a stored
	/// one, and saves it with its own copy of the schedule.
	/// </summary>
	public class ProfileFormPageModel : PastichePageModel, ILoadable
	{
		IRepository _repository;
		Profile _profile = new Profile();
		// The pickers always show a date, so these say whether one was chosen.
		DateTime? _dateOfBirth;

		public ProfileFormPageModel(IRepository repository)
		{
			_repository = repository;

			// Opening a picker chooses its date; an empty one becomes today, as the picker shows.
			MessagingCenter.Subscribe<ProfileFormPage>(this, Messages.DateOfBirthSet, _ =>
			{
				if (!_dateOfBirth.HasValue)
				{
					DateOfBirth = DateTime.Today;
					RaisePropertyChanged(nameof(DateOfBirth));
				}
			});
			MessagingCenter.Subscribe<ProfileFormPage>(this, Messages.PregnancyDateSet, _ =>
			{
				if (!_profile.PregnantDueDate.HasValue)
				{
					PregnantDueDate = DateTime.Today;
					RaisePropertyChanged(nameof(PregnantDueDate));
				}
			});
			MessagingCenter.Subscribe<ContactsPageModel, ContactListItemModel>(this, Messages.ContactsAdded, (_, contact) =>
			{
				DoctorName = contact.Name;
				DoctorPhoneNumber = contact.PhoneNumber;
				RaisePropertyChanged(nameof(DoctorName), nameof(DoctorPhoneNumber));
			});
		}

		public override string Title
		{
			get { return "Profile"; }
		}

		/// <summary>
		/// An AgeGroup starts a new profile of that group; a profile id edits that profile.
		/// </summary>
		public async Task Load(object parameter, object extra = null)
		{
			if (parameter is AgeGroup)
			{
				_profile = new Profile { AgeGroup = (AgeGroup)parameter };
			}
			else
			{
				_profile = await _repository.GetProfile((int)parameter);
				_dateOfBirth = _profile.DateOfBirth;
			}

			RaisePropertyChanged(nameof(Name), nameof(DateOfBirth), nameof(IsDateOfBirthPromptVisible), nameof(Postcode),
				nameof(IsAboriginal), nameof(IsPregnancyVisible), nameof(IsPregnant), nameof(PregnantDueDate),
				nameof(IsDueDatePromptVisible), nameof(DoctorName), nameof(DoctorPhoneNumber), nameof(Photo));
		}

		public string Name
		{
			get { return _profile.Name; }
			set
			{
				_profile.Name = value;
				InvalidName = false;
				RaisePropertyChanged(nameof(InvalidName));
			}
		}

		public DateTime DateOfBirth
		{
			get { return _dateOfBirth ?? DateTime.Today; }
			set
			{
				_dateOfBirth = value;
				InvalidDateOfBirth = false;
				RaisePropertyChanged(nameof(IsDateOfBirthPromptVisible), nameof(InvalidDateOfBirth));
			}
		}

		public bool IsDateOfBirthPromptVisible => !_dateOfBirth.HasValue;

		public string Postcode
		{
			get { return _profile.Postcode; }
			set { _profile.Postcode = value; }
		}

		public bool IsAboriginal
		{
			get { return _profile.IsAboriginal; }
			set { _profile.IsAboriginal = value; }
		}

		/// <summary>
		/// Adolescents and adults can be pregnant; children cannot.
		/// </summary>
		public bool IsPregnancyVisible => _profile.AgeGroup != AgeGroup.Child;

		public bool IsPregnant
		{
			get { return _profile.IsPregnant; }
			set
			{
				_profile.IsPregnant = value;
				InvalidDueDate = false;
				RaisePropertyChanged(nameof(IsPregnant), nameof(InvalidDueDate));
			}
		}

		public DateTime PregnantDueDate
		{
			get { return _profile.PregnantDueDate ?? DateTime.Today; }
			set
			{
				_profile.PregnantDueDate = value;
				InvalidDueDate = false;
				RaisePropertyChanged(nameof(IsDueDatePromptVisible), nameof(InvalidDueDate));
			}
		}

		public bool IsDueDatePromptVisible => !_profile.PregnantDueDate.HasValue;

		public string DoctorName
		{
			get { return _profile.DoctorName; }
			set { _profile.DoctorName = value; }
		}

		public string DoctorPhoneNumber
		{
			get { return _profile.DoctorPhoneNumber; }
			set { _profile.DoctorPhoneNumber = value; }
		}

		/// <summary>
		/// The profile's photo, or the default picture of its age group.
		/// </summary>
		public ImageSource Photo
		{
			get
			{
				switch (_profile.AgeGroup)
				{
					case AgeGroup.Child:
						return _profile.PhotoData.ToImageSource(ImageSource.FromFile("child_default_thumb.png"));
					case AgeGroup.Adolescent:
						return _profile.PhotoData.ToImageSource(ImageSource.FromFile("adol_default_thumb.png"));
					default:
						return _profile.PhotoData.ToImageSource(ImageSource.FromFile("adult_default_thumb.png"));
				}
			}
		}

		public bool InvalidName { get; set; }

		public bool InvalidDateOfBirth { get; set; }

		public bool InvalidDueDate { get; set; }

		public ICommand TakePhotoCommand
		{
			get { return new Command(async () => SetPhoto(await CrossMedia.Current.TakePhotoAsync())); }
		}

		public ICommand PickPhotoCommand
		{
			get { return new Command(async () => SetPhoto(await CrossMedia.Current.PickPhotoAsync())); }
		}

		/// <summary>
		/// Keeps the photo upright, cropped to a square and sized down.
		/// </summary>
		void SetPhoto(MediaFile file)
		{
			// No photo when the user backs out of the camera or the gallery: the one there stays.
			if (file == null)
				return;
			var orientation = DependencyService.Get<IExif>().GetOrientation(file.Path);
			using (var stream = file.GetStream())
			using (var memory = new MemoryStream())
			{
				stream.CopyTo(memory);
				_profile.PhotoData = DependencyService.Get<IImageResizer>().ResizeImage(memory.ToArray(), 300, 300, orientation);
			}
			RaisePropertyChanged(nameof(Photo));
		}

		/// <summary>
		/// Opens the phone's contacts; the one chosen comes back as the doctor.
		/// </summary>
		public ICommand ChooseDoctorCommand
		{
			get { return new Command(async () => await NavigateTo<ContactsPageModel>()); }
		}

		public ICommand SaveCommand
		{
			get
			{
				return new Command(async () =>
				{
					if (!ValidInput())
					{
						RaisePropertyChanged(nameof(InvalidName), nameof(InvalidDateOfBirth), nameof(InvalidDueDate));
						return;
					}

					var isNew = _profile.Id == 0;
					_profile.DateOfBirth = _dateOfBirth.Value;
					_profile.AgeCheckpoints = ScheduleCheckpoints(_profile.AgeCheckpoints);

					await _repository.Save(_profile);
					NotifyService.Ensure(_profile);
					if (isNew)
						Analytics.LogProfilEvent(Analytics.PROFILE_CREATE, _profile);
					DependencyService.Get<IAdjustSession>()?.FireEvent(isNew ? AdjustEventName.CreateProfile : AdjustEventName.SaveProfile);
					MessagingCenter.Send(this, Messages.ScheduleAddedOrUpdated);

					// Back to the edited profile's details, which reload themselves; a new profile's
					// details open in place of the form.
					await Navigation.NavigateBack();
					if (isNew)
						await NavigateTo<ScheduleDetailsPageModel>(_profile.Id);
				});
			}
		}

		bool ValidInput()
		{
			// All checks run, so every missing field is flagged at once.
			InvalidName = string.IsNullOrWhiteSpace(_profile.Name);
			InvalidDateOfBirth = !_dateOfBirth.HasValue;
			InvalidDueDate = _profile.IsPregnant && !_profile.PregnantDueDate.HasValue;
			return !(InvalidName || InvalidDateOfBirth || InvalidDueDate);
		}

		/// <summary>
		/// Own copies of the schedule's checkpoints for the profile's age group and pregnancy, first
		/// and last marked; one the profile already had keeps its completion, appointment and notes.
		/// </summary>
		List<AgeCheckpoint> ScheduleCheckpoints(List<AgeCheckpoint> recorded)
		{
			// A pregnant adolescent (null) follows the adolescent schedule and the pregnancy one.
			var schedule = ApplicationBag.GetAgeCheckPoints(_profile.AgeGroup, _profile.IsPregnant)
				?? ApplicationBag.GetAgeCheckPoints(AgeGroup.Adolescent).Concat(ApplicationBag.GetAgeCheckPoints(AgeGroup.Adult, true)).ToList();

			var checkpoints = schedule.Select(c =>
			{
				var old = recorded.Find(r => r.CheckpointId == c.CheckpointId && r.Name == c.Name);
				return new AgeCheckpoint
				{
					CheckpointId = c.CheckpointId,
					Name = c.Name,
					Label = c.Label,
					DueSinceBirthInDays = c.DueSinceBirthInDays,
					DueSinceBirthInMonths = c.DueSinceBirthInMonths,
					LeniencyInDays = c.LeniencyInDays,
					LeniencyInMonths = c.LeniencyInMonths,
					About = c.About,
					PreventionAgainst = c.PreventionAgainst,
					CompletedDate = old?.CompletedDate,
					AppointmentDate = old?.AppointmentDate,
					Notes = old?.Notes
				};
			}).ToList();

			for (var i = 0; i < checkpoints.Count; i++)
			{
				checkpoints[i].IsFirst = i == 0;
				checkpoints[i].IsLast = i == checkpoints.Count - 1;
			}
			return checkpoints;
		}
	}
}
