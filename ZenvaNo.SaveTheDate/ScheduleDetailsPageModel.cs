/*
 * View model for one profile's schedule page. The constructor loads images and text resources into
 * the positional ResourceRefs list and subscribes to two messages: one releases those resources,
 * the other forces a reload of the shown profile after it is edited. Load fetches the profile
 * through IRepository, works out each checkpoint's days until due from birth or pregnancy due
 * date, wraps them in list items that share ResourceRefs, and raises change notices for the
 * derived properties. The remaining properties build display text, a photo and an HTML info block
 * from the profile's age group, pregnancy and Aboriginal flags.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace ZenvaNo.SaveTheDate
{
	public class ScheduleDetailsPageModel : PastichePageModel, ILoadable, IEditable
	{
		IRepository _repository;
		public override string Title => "Profile";
		//otpimization attempting to removve images fast to decrease RAM
		private IList<Object> ResourceRefs = new List<Object>();

		private ImageSource _childDefaultPhoto;
		private ImageSource _adolescentDefaultPhoto;
		private ImageSource _adultDefaultPhoto;

		private ImageSource _pageBackgroundImage;
		private ImageSource _dottedButtonImage;

		public override bool IsBottomBarVisible { get; } = true;

		Profile _schedule;
		private ImageSource _photo;

		private string _aboriginalInfo;
		private string _adultInfo;
		private string _pregnancyInfo;
		private string _adolescentPregnancyInfo;

		public bool IsCreateVaccinationButtonEnabled { get; set; } = true;

		public ScheduleDetailsPageModel(IRepository repository)
		{
			#region image cache releas
			// ReleaseImages removes this subscription, together with the update subscription
			// below.
			MessagingCenter.Subscribe<ChromePage>(this, Messages.ReleaseImagesSDPM, _ =>
			{
				ReleaseImages();
			});
			LoadImages();
			#endregion
			_repository = repository;
			AgeCheckpoints = new ObservableCollection<AgeCheckpointListItemModel>();
			// Starts as an empty profile with Id 0, so a first Load with a nonzero id fetches from
			// the repository, while Load(0) would skip the fetch.
			_schedule = new Profile();
			MessagingCenter.Subscribe<ProfileFormPageModel>(
				this,
				Messages.ScheduleAddedOrUpdated, async _ =>
				{
					if (_schedule != null)
					{
						// Clearing _schedule makes Load refetch even for the same id, so edited
						// values are shown.
						var id = _schedule.Id;
						_schedule = null;

						await Load(id);
					}
				}
			);
		}
		void LoadImages()
		{

			ResourceRefs.Add(ImageSource.FromFile("lightblue_stripes.png"));//index 0
			ResourceRefs.Add(ImageSource.FromFile("dotted_button.png"));//index 1

			ResourceRefs.Add(ImageSource.FromFile("schedule_default.png"));//2
			ResourceRefs.Add(ImageSource.FromFile("circle_button_ontick.png"));//3
			ResourceRefs.Add(ImageSource.FromFile("circle_button_off.png"));//4
			ResourceRefs.Add(ImageSource.FromFile("circle_button_error.png"));//5
			ResourceRefs.Add(ImageSource.FromFile("schedule_table_item_top_bg_complete.png"));//6
			ResourceRefs.Add(ImageSource.FromFile("schedule_table_item_bot_bg_complete.png"));//7
			ResourceRefs.Add(ImageSource.FromFile("schedule_table_item_bg_pressed_complete.png"));//8
			ResourceRefs.Add(ImageSource.FromFile("schedule_table_item_top_bg.png"));//9
			ResourceRefs.Add(ImageSource.FromFile("schedule_table_item_bot_bg.png"));//10
			ResourceRefs.Add(ImageSource.FromFile("schedule_table_item_bg.png"));//11
			ResourceRefs.Add(ImageSource.FromFile("schedule_table_item_top_bg_error.png"));//12
			ResourceRefs.Add(ImageSource.FromFile("schedule_table_item_bot_bg_error.png"));//13
			ResourceRefs.Add(ImageSource.FromFile("schedule_table_item_bg_pressed_error.png"));//14
			ResourceRefs.Add(ImageSource.FromFile("right_arrow.png"));//15
			ResourceRefs.Add(ImageSource.FromFile("schedule_table_divider.png"));//16
			ResourceRefs.Add(ImageSource.FromFile("white_arrow.png"));//17
			ResourceRefs.Add(ImageSource.FromFile("child_default_thumb.png"));	//18
			ResourceRefs.Add(ImageSource.FromFile("adol_default_thumb.png"));	//19
			ResourceRefs.Add(ImageSource.FromFile("adult_default_thumb.png"));	//20
			ResourceRefs.Add(ImageSource.FromFile("single_backing_completed.png"));	//21
			ResourceRefs.Add(ImageSource.FromFile("single_backing_error.png"));	//22
			ResourceRefs.Add(ImageSource.FromFile("single_backing.png"));	//23


			// These casts rely on the positions noted on the Adds above.
			_pageBackgroundImage = (ImageSource)ResourceRefs[0];
			_dottedButtonImage = (ImageSource)ResourceRefs[1];
			_childDefaultPhoto = (ImageSource)ResourceRefs[18];
			_adolescentDefaultPhoto = (ImageSource)ResourceRefs[19];
			_adultDefaultPhoto = (ImageSource)ResourceRefs[20];

			RaisePropertyChanged(new String[]{"PageBackgroundImage", "DottedButtonImage"});


			// Windows reads WP_-prefixed text resources; the other platforms read the unprefixed
			// ones, and both fill indices 24–27 in the same order.
			if (Device.OS == TargetPlatform.Windows)
			{
				ResourceRefs.Add(Util.GetTextResource("WP_ScheduleDetailsPregnancyInfo"));	//24
				ResourceRefs.Add(Util.GetTextResource("WP_ScheduleDetailsAdultInfo"));	//25
				ResourceRefs.Add(Util.GetTextResource("WP_ScheduleDetailsAboriginalInfo"));	//26
				ResourceRefs.Add(Util.GetTextResource("WP_ScheduleDetailsAdolescentPregnancyInfo"));	//27
			}
			else
			{

				ResourceRefs.Add(Util.GetTextResource("ScheduleDetailsPregnancyInfo"));	//24
				ResourceRefs.Add(Util.GetTextResource("ScheduleDetailsAdultInfo"));	//25
				ResourceRefs.Add(Util.GetTextResource("ScheduleDetailsAboriginalInfo"));	//26
				ResourceRefs.Add(Util.GetTextResource("ScheduleDetailsAdolescentPregnancyInfo"));	//27
			}
			_pregnancyInfo = (String)ResourceRefs[24];
			_adultInfo = (String)ResourceRefs[25];
			_aboriginalInfo = (String)ResourceRefs[26];	
			_adolescentPregnancyInfo = (String)ResourceRefs[27];	

		}

		/// <summary>
		/// Drops the cached images and texts, clears the shared list, tells list items to release
		/// theirs through ReleaseImagesSDPMItems, and unsubscribes both messages, so later profile
		/// edits no longer reload this page model.
		/// </summary>
		void ReleaseImages()
		{
			_photo = null;

			_pageBackgroundImage = null;
			_dottedButtonImage = null;
			_pregnancyInfo = null;

			_adultInfo = null;
			_aboriginalInfo = null;
			_adolescentPregnancyInfo = null;



			ResourceRefs.Clear();

			MessagingCenter.Send(this, Messages.ReleaseImagesSDPMItems);

			MessagingCenter.Unsubscribe<ChromePage>(this, Messages.ReleaseImagesSDPM);
			MessagingCenter.Unsubscribe<ProfileFormPageModel>(this,
				Messages.ScheduleAddedOrUpdated);
		}



		public ImageSource PageBackgroundImage
		{
			get { return _pageBackgroundImage; }
		}
		public ImageSource DottedButtonImage
		{
			get { return _dottedButtonImage; }
		}
		public String NewVaccineButtonText { 
			get { return (_schedule.AgeGroup == AgeGroup.Adult) ? "Record vaccines here" : "Record all other vaccines here" ; }
		}
		/// <summary>
		/// parameter must be a boxed int profile id; extra, when given, is a boxed CheckpointId
		/// whose checkpoint page opens after loading.
		/// </summary>
		public async Task Load(object parameter, object extra = null)
		{
			// Refetches only when nothing is loaded or a different profile is asked for; otherwise
			// the cached profile and its list items are reused.
			if (_schedule == null || _schedule.Id != (int)parameter)
			{
				_schedule = await _repository.GetProfile((int)parameter);
				// A page left without its Back still hears of updates; a profile deleted since is not
				// shown again.
				if (_schedule == null)
					return;

				var birthday = _schedule.DateOfBirth;

				this.AgeCheckpoints.Clear();
				foreach (var checkpoint in _schedule.AgeCheckpoints)
				{
						// When showing children use date of birth
						if (!_schedule.IsPregnant)
						{
							// Default to the date of birth but do modifications if we have information for it...
							double daysSpan = DaysFromNow(birthday.AddDays(checkpoint.DueSinceBirthInDays).AddMonths(checkpoint.DueSinceBirthInMonths));
							// DueIn is days from today, negative once past: birth date plus
							// DueSinceBirthInDays, then plus DueSinceBirthInMonths; for example 14
							// days and 2 months after birth.
							checkpoint.DueIn = TimeSpan.FromDays(daysSpan);
							this.AgeCheckpoints.Add(new AgeCheckpointListItemModel(checkpoint, ref ResourceRefs, _schedule.AgeGroup));
						}
						else
						{
							// Pregnant profiles count from PregnantDueDate, which must have a
							// value, and only DueSinceBirthInDays is added; the months offset is
							// not used.
							double daysSpan = DaysFromNow(_schedule.PregnantDueDate.Value.AddDays(checkpoint.DueSinceBirthInDays));
							checkpoint.DueIn = TimeSpan.FromDays(daysSpan);
							this.AgeCheckpoints.Add(new AgeCheckpointListItemModel(checkpoint, ref ResourceRefs, _schedule.AgeGroup));
						}
				}

				// Every property that reads _schedule is re-announced after a fetch.
				RaisePropertyChanged(new [] {
					nameof(PersonName),
					nameof(AgeGroupText),
					nameof(IsAdult),
					nameof(DateOfBirthText),
					nameof(PregnancyText),
					nameof(AgeCheckpoints),
					nameof(IsPregnant),
					nameof(IsAboriginal),
					nameof(Photo),
					nameof(VaccineTitle),
					nameof(NewVaccineButtonText),
					nameof(DisplayInfo),
					nameof(DisplayInfoAvailable),
					nameof(HasVaccine)
				});
			}

			if (extra != null)
			{
				
				// Find returns null when no checkpoint has that CheckpointId, and the checkpoint
				// page is still opened with it.
				var checkpoint = _schedule.AgeCheckpoints.Find(x => x.CheckpointId == (int)extra);

				await Navigation.NavigateTo<AgeCheckpointPageModel>(
				new AgeCheckpointParams(_schedule, Photo, checkpoint));
			}
		}
		/// <summary>
		/// The three equality checks compare whole DateTime values, time included; other dates use
		/// TimeSpan.Days, which drops the fractional part toward zero: 2.75 days ahead gives 2, 1.5
		/// days behind gives -1.
		/// </summary>
		double DaysFromNow(DateTime date)
		{
			if (DateTime.Today == date)
				return 0;
			else if (DateTime.Today.AddDays(-1) == date)
				return -1;
			else if (DateTime.Today.AddDays(1) == date)
				return 1;
			else
			{
				return (date - DateTime.Today).Days;
			}


		}

		public string PersonName
		{
			// "Sam" becomes "SAM'S"; a null name or profile gives just "'S".
			get { return _schedule?.Name?.ToUpper()+"'S"; }
		}

		public ImageSource Photo
		{
			get
			{
				// Picks the age group's default image for ToImageSource; when _schedule is null no
				// case matches and the last computed _photo is returned.
				switch (_schedule?.AgeGroup)
				{
					case AgeGroup.Child:
						_photo = _schedule?.PhotoData.ToImageSource(_childDefaultPhoto);
						break;
					case AgeGroup.Adolescent:
						_photo = _schedule?.PhotoData.ToImageSource(_adolescentDefaultPhoto);
						break;
					case AgeGroup.Adult:
						_photo = _schedule?.PhotoData.ToImageSource(_adultDefaultPhoto);
						break;
				}
				return _photo;
			}
		}

		public string AgeGroupText
		{
			get { return _schedule.AgeGroup.ToString().ToUpper() + " VACCINATION PROFILE"; }
		}

		public string DateOfBirthText
		{
			get { return "BORN: " + _schedule.DateOfBirth.ToString("MMM dd, yyyy").ToUpper(); }
		}

		public bool IsAdult
		{
			get
			{
				return _schedule.AgeGroup == AgeGroup.Adult;
			}
		}
		public bool HasVaccine{
			get {
				// && binds tighter than ||: adults count only when pregnant, children always,
				// adolescents only when not pregnant; a non-pregnant adult gives false.
				if (_schedule.AgeGroup == AgeGroup.Adult && IsPregnant || 
					_schedule.AgeGroup == AgeGroup.Child ||
					_schedule.AgeGroup == AgeGroup.Adolescent && !IsPregnant) {
					return true;
				}

				return false;
			}
		}

		public bool IsPregnant
		{
			get { return _schedule.IsPregnant; }
		}

		public string PregnancyText
		{
			get
			{
				string info;
				//This method returns a clean appropriate pregnancy message.
				if (_schedule != null && _schedule.IsPregnant) {
					info = "DUE DATE: " + _schedule.PregnantDueDate?.ToString ("MMM dd, yyyy").ToUpper ();
				} else {
					info = "";
				}


				return info;
			}

		}

		public string VaccineTitle
		{
			get
			{
				// Child gives "SCHEDULED VACCINES" and Adolescent gives "SCHOOL VACCINES"; a null
				// name or any other group falls through to "SCHEDULED VACCINE".
				if (_schedule?.Name != null) {
					if (_schedule?.AgeGroup == AgeGroup.Child) {
						return "SCHEDULED VACCINES";
					}
				}

				if (_schedule?.Name != null) {
					if (_schedule?.AgeGroup == AgeGroup.Adolescent) {
						return "SCHOOL VACCINES";
					}
				}

				return "SCHEDULED VACCINE";

			}
		}

		public bool IsAboriginal
		{
			get { return _schedule.IsAboriginal; }
		}

		public IList<AgeCheckpointListItemModel> AgeCheckpoints { get; set; }

		public async Task OpenVaccinationDetails(AgeCheckpoint item)
		{
			await Navigation.NavigateTo<AgeCheckpointPageModel>(
				new AgeCheckpointParams(_schedule, Photo, item));
		}

		public event EventHandler EditStateChanged;

		public bool CanBeEdited
		{
			get { return true; }
		}

		public async Task StartEditing()
		{
			// Opens the profile form with this profile's id, then raises EditStateChanged after
			// the navigation task completes.
			await Navigation.NavigateTo<ProfileFormPageModel>(_schedule.Id);
			EditStateChanged?.Invoke(this, EventArgs.Empty);
		}

		public async Task StopEditing() { }

		public ICommand CreateVaccinationCommand
		{
			get
			{
				// Each read of the property builds a new Command; the bound button stays disabled
				// until NavigateTo completes, so taps during navigation cannot start a second
				// page.
				return new Command(async () =>
				{
					IsCreateVaccinationButtonEnabled = false;
					RaisePropertyChanged(nameof(IsCreateVaccinationButtonEnabled));
					await this.NavigateTo<NewVaccinationPageModel>(_schedule);
					IsCreateVaccinationButtonEnabled = true;
					RaisePropertyChanged(nameof(IsCreateVaccinationButtonEnabled));
				});
			}
		}

		public bool IsEditing
		{
			get { return false; }
		}

		public bool DisplayInfoAvailable
		{
			get { return IsAdult || IsPregnant || IsAboriginal; }
		}

		public HtmlWebViewSource DisplayInfo
		{
			get
			{
				// Pieces are appended in a fixed order, each followed by "</br>": adult,
				// Aboriginal (not for adolescents), adult pregnancy, adolescent pregnancy; a
				// pregnant Aboriginal adult gets the adult, Aboriginal and pregnancy texts.
				string info = string.Empty;

				if (IsAdult) 
				{
					info += _adultInfo;
					info += "</br>";
				}

				if (IsAboriginal) 
				{
					if (_schedule?.AgeGroup != AgeGroup.Adolescent) {
						info += _aboriginalInfo;
						info += "</br>";
					}
				}

				if (IsPregnant) 
				{
					if (_schedule?.AgeGroup == AgeGroup.Adult) {
						info += _pregnancyInfo;
						info += "</br>";
					}
				}

				if (IsPregnant) 
				{
					if (_schedule?.AgeGroup == AgeGroup.Adolescent) {
						info += _adolescentPregnancyInfo;
						info += "</br>";
					}
				}

				return Util.ConvertToHtml(info);
			}
		}
	}
}
