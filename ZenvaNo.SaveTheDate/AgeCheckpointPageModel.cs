/*
 * View model for the page that shows one checkpoint of a profile's schedule. The constructor loads
 * the page images, and Load receives the profile, the checkpoint and the display details. It then
 * derives the due text, reminder text and pregnancy due-date line from the checkpoint's DueIn and
 * leniency values. Commands and date-picker callbacks set or clear the appointment and completion
 * dates and save notes. Each change is persisted by saving the whole profile through the
 * repository, and most then broadcast Messages.AgeCheckpointUpdated through MessagingCenter.
 * Calendar events, phone calls and date/time dialogs go through DependencyService. Most properties
 * read AgeCheckpoint and the profile, so they only give meaningful values after Load has run.
 */
using System.Runtime.CompilerServices;

namespace ZenvaNo.SaveTheDate
{
    using System;
    using System.Threading.Tasks;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Input;
    using Xamarin.Forms;
    using Autofac;

    public class AgeCheckpointPageModel : PastichePageModel, ILoadable
    {
        /// <summary>
        /// Repository that persists the whole profile; every change on this page is saved with
        /// Save(_schedule, true), never per checkpoint.
        /// </summary>
        IRepository _repository;
        /// <summary>
        /// Profile passed in through Load. It owns AgeCheckpoint, so saving it stores the
        /// checkpoint's dates and notes.
        /// </summary>
        Profile _schedule;
        ImageSource _pageBackgroundImage;
        ImageSource _dottedButtonImage;
        ImageSource _phoneIcon;
        ImageSource _checkMarkOnTick;
        ImageSource _checkMarkOff;
        ImageSource _reminderImage;
        ImageSource _clockImage;
        bool _reminderVisibility;
        private bool _isPregnantRelated;
        string _reminderText;
        public override bool IsBottomBarVisible { get; } = true;
        string _btnSaveText = "Save notes";
        /// <summary>
        /// Button text is centred on Windows and left-aligned on other platforms.
        /// </summary>
        public TextAlignment ButtonTextAlignment { get; set; } = Device.OS == TargetPlatform.Windows ? TextAlignment.Center : TextAlignment.Start;
        HtmlWebViewSource _vaccinationInfo;
        string _editorText;
        /// <summary>
        /// Holds the seven images at indices 0–6 in the order LoadImages adds them, and after Load
        /// the HTML info at index 7. The typed fields are read back by these fixed indices, so the
        /// order of the Add calls matters.
        /// </summary>
        private IList<object> ResourceRefs = new List<object>();
        /// <summary>
        /// Date chosen in the date dialog, kept so TimePickerDismissed can combine it with the
        /// chosen time.
        /// </summary>
        private DateTime _newDate;
        private DateTime _newTime;
        /// <summary>
        /// Set by the date commands from their parameter; it tells DatePickerDismissed whether a
        /// time dialog should follow.
        /// </summary>
        public bool _showTimePicker;

        /// <summary>
        /// Images load first so the image properties have values before any binding reads them.
        /// AgeCheckpoint starts as an empty instance so properties that dereference it do not hit
        /// null before Load supplies the real one.
        /// </summary>
        public AgeCheckpointPageModel(IRepository repository)
        {
            this.LoadImages();

            // A ChromePage message releases the images. ReleaseImages also removes this
            // subscription, so the release happens at most once per instance.
            MessagingCenter.Subscribe<ChromePage>(this, Messages.ReleaseImagesACPM, _ =>
            {
                ReleaseImages();
            });

            AgeCheckpoint = new AgeCheckpoint();

            _repository = repository;
        }


        void LoadImages()
        {
            ResourceRefs.Add(ImageSource.FromFile("lightblue_stripes.png"));
            ResourceRefs.Add(ImageSource.FromFile("dotted_button.png"));
            ResourceRefs.Add(ImageSource.FromFile("schedule_icon_phone.png"));
            ResourceRefs.Add(ImageSource.FromFile("circle_button_ontick.png"));
            ResourceRefs.Add(ImageSource.FromFile("circle_button_off.png"));
            ResourceRefs.Add(ImageSource.FromFile("reminder_dotted_line.png"));
            ResourceRefs.Add(ImageSource.FromFile("reminder_icon.png"));

            _pageBackgroundImage = (ImageSource)ResourceRefs[0];
            _dottedButtonImage = (ImageSource)ResourceRefs[1];
            _phoneIcon = (ImageSource)ResourceRefs[2];
            _checkMarkOnTick = (ImageSource)ResourceRefs[3];
            _checkMarkOff = (ImageSource)ResourceRefs[4];
            _reminderImage = (ImageSource)ResourceRefs[5];
            _clockImage = (ImageSource)ResourceRefs[6];

            // Only these three image properties are announced here; the checkmark images reach the
            // view through AppointmentCheckmark and CompletedCheckmark, which Load raises.
            RaisePropertyChanged(nameof(PageBackgroundImage), nameof(DottedButtonImage), nameof(PhoneIcon));
        }

        /// <summary>
        /// Drops every image reference and the HTML info so they can be collected; afterwards the
        /// image properties and VaccinationInfo return null.
        /// </summary>
        void ReleaseImages()
        {
            _vaccinationInfo = null;
            _pageBackgroundImage = null;
            _dottedButtonImage = null;
            _phoneIcon = null;
            _checkMarkOnTick = null;
            _checkMarkOff = null;
            _reminderImage = null;
            _clockImage = null;
            ResourceRefs.Clear();
            MessagingCenter.Unsubscribe<ChromePage>(this, Messages.ReleaseImagesACPM);
        }

        public ImageSource PageBackgroundImage => _pageBackgroundImage;
        public ImageSource DottedButtonImage => _dottedButtonImage;
        public ImageSource PhoneIcon => _phoneIcon;
        public ImageSource ReminderImage => _reminderImage;
        public ImageSource ClockImage => _clockImage;
        public bool ReminderVisibility { get => _reminderVisibility; set => _reminderVisibility = value; }

        /// <summary>
        /// Marks the checkpoint as pregnancy-related when its name matches, ignoring case through
        /// ToUpper, any checkpoint in the adult list from ApplicationBag. The flag is only ever set
        /// to true here, never reset. It must run after AgeCheckpoint is assigned.
        /// </summary>
        private void SetPregnantRelated()
        {
            var adultCheckPoints = ApplicationBag.GetAgeCheckPoints(AgeGroup.Adult,true).ToArray();

            foreach (var checkpoint in adultCheckPoints)
                if (checkpoint.Name.ToUpper() == AgeCheckpoint.Name.ToUpper())
                {
                    _isPregnantRelated = true;
                    return;
                }
        }
  
        /// <summary>
        /// Shows the due-date line only for pregnant profiles: always for adults, and for
        /// adolescents only on a pregnancy-related checkpoint. If PregnantDueDate is null the
        /// null-conditional yields null and the result is just "DUE DATE: ".
        /// </summary>
        public string PregnancyText
        {
            get
            {
                if (_schedule == null || !_schedule.IsPregnant)
                    return string.Empty;

                if ((_schedule.AgeGroup == AgeGroup.Adolescent && _isPregnantRelated) || _schedule.AgeGroup == AgeGroup.Adult)
                    return "DUE DATE: " + _schedule?.PregnantDueDate?.ToString("MMM dd, yyyy").ToUpper();

                return string.Empty;
            }
        }

        /// <summary>
        /// Gives the words shown before ReminderText: "today" and "tomorrow" read as "Next reminder
        /// today", while counts read as "Next reminder in 5 days". With no reminder (null text) the
        /// prefix is empty.
        /// </summary>
        public string ReminderPrefix
        {
            get
            {
                if (ReminderText == null)
                    return "";

                switch (ReminderText)
                {
                    case "tomorrow":
                    case "today":
                        return "Next reminder";
                    default:
                        return "Next reminder in";
                }
            }
        }

        public string ReminderText { get => _reminderText; set => _reminderText = value; }

        /// <summary>
        /// Returns days until the next pregnancy reminder, or -1 for none. From 14 days out the
        /// count runs to the 14-day mark: DueIn 20 gives 6. Below that, reminders repeat weekly:
        /// DueIn 10 gives 10 % 7 = 3. When overdue, only LeniencyInDays is added: DueIn -3 with 10
        /// lenient days gives 7, so 0 (today). With 1 lenient day it gives -2, so -1.
        /// </summary>
        private int CalcDaysUntilPregnantReminder()
        {
            var days = AgeCheckpoint.DueIn.Days;

            if (days >= 14)      //=>  14 days before due, show reminders every 7 days until 14 days overdue
                return days - 14;
            else
            {
                if (days <= 0)   // date is overdue, check lenient date
                    days += AgeCheckpoint.LeniencyInDays; 
            }

            if (days >= 0)        //=>28th weeks to 42 weeks loop (previous weeks set negative)
                return days % 7;

            return -1;
        }

        /// <summary>
        /// Returns days until the next general reminder, or -1 for none. Overdue counts are
        /// extended by the leniency days plus 30 days per lenient month, so DueIn -20 with 1
        /// lenient month becomes 10.
        /// </summary>
        private int CalcDaysUntilReminder()
        {
            var days = AgeCheckpoint.DueIn.Days;

            if (days <= 0)   // date is overdue, check lenient date
                days += AgeCheckpoint.LeniencyInDays + AgeCheckpoint.LeniencyInMonths * 30;
                
            // Only checkpoints without an appointment get reminders before the due date. Without
            // one, 20 days gives 6 (the 14-day mark), 8 gives 3 (the 5-day mark) and 3 gives 2
            // (the day before). With an appointment, any positive count falls through every check
            // below and returns -1.
            if (AgeCheckpoint?.AppointmentDate == null) //=> when there is no recorded doctor appointment
            {
                if (days >= 14)  //=> 14 days before due, show reminders every 7 days until 14 days overdue, then start every day reminder
                    return days - 14;
                if (days >= 5)   //=> 5 days before due, show reminders every 7 and 1 days until 14 days overdue, then start every day reminder
                    return days - 5;
                if (days >= 1)   //=> Reminder for 1 day before due, then every day
                    return days - 1;
            }

            // After the due date, reminders fall on days 0, 1, 3, 7 and 14 overdue. For example -2
            // gives 1 (day 3), -5 gives 2 (day 7), -10 gives 4 (day 14), and anything past -14
            // returns -1.
            if (days == 0)       //=> due today
                return days;
            if (days == -1)      //=> due yesterday
                return days + 1;
            if (days >= -3)      //=> from 2 to 3 days overdue
                return days + 3;
            if (days >= -7)      //=> from 4 to 7 days overdue
                return days + 7;
            if (days >= -14)     //=> 2 weeks overdue, will stop after
                return days + 14;

            return -1;
        }

        /// <summary>
        /// Turns the day count from the matching calculator into display text. 0 gives "today" and
        /// 1 gives "tomorrow". Under 30 gives "29 days", and 30 or more gives whole weeks, so 45
        /// gives "6 weeks". A negative count gives null.
        /// </summary>
        private string CalcReminderText()
        {
            int days = -1;

            if (_isPregnantRelated)
                days = CalcDaysUntilPregnantReminder();
            else 
                days = CalcDaysUntilReminder();

            if (days == 0)
                if (DateTime.Now.Hour >= 9 && !_isPregnantRelated) //=> if there is a reminder, it is either 8 or 9, and work to be done of figuring out a reminder is 8am - showing 'tomorrow' is annoying after 9am
                    days++;                  //=> instead, add one day to the reminder text to say 'tomorrow'

            if (days < 0)
                return null;
            if (days == 0)
                return "today";
            if (days == 1)
                return "tomorrow";
            if (days < 30)
                return $"{days} days";

            return $"{days / 7} weeks";
        }

        /// <summary>
        /// The parameter is cast directly to AgeCheckpointParams, so any other type throws.
        /// AgeCheckpoint must be assigned before the placeholders and SetPregnantRelated, and
        /// SetPregnantRelated must run before the notifications, because DueText and PregnancyText
        /// read its flag.
        /// </summary>
        public async Task Load(object parameter, object extra)
        {
            var param = (AgeCheckpointParams)parameter;
            _schedule = param.Schedule;

            // Name is uppercased with a possessive suffix, so a name like "Sam" shows as "SAM'S".
            Name = param.Name.ToUpper() + "'S";
            Photo = param.Photo;
            AgeCheckpoint = param.AgeCheckpoint;
            _editorText = param.AgeCheckpoint.Notes;

            // Placeholders are filled only when the matching date row is visible; otherwise they
            // keep their previous value.
            if (IsAppointmentDateVisible)
                AppointmentDatePlaceholder = AgeCheckpoint.AppointmentDate?.ToString("MMM dd, yyyy hh:mm tt").ToUpper();
            if (IsCompletedDateVisible)
                CompletedDatePlaceholder = AgeCheckpoint.CompletedDate?.ToString("MMM dd, yyyy").ToUpper();

            SetPregnantRelated();

            RaisePropertyChanged(
                nameof(Name),
                nameof(Photo),
                nameof(VaccinationName),
                nameof(DueText),
                nameof(AppointmentCheckmark),
                nameof(AppointmentDate),
                nameof(CompletedCheckmark),
                nameof(CompletedDate),
                nameof(IsAppointmentDateVisible),
                nameof(IsCompletedDateVisible),
                nameof(EditorText),
                nameof(VaccinationInfo),
                nameof(CallDoctorText),
                nameof(CompletedDateColour),
                nameof(AppointmentDateColour),
                nameof(CompletedDatePlaceholder),
                nameof(AppointmentDatePlaceholder),
                nameof(ReminderVisibility),
                nameof(IsDoctorAppointmentVisible),
                nameof(CallDoctorVisible),
                nameof(PregnancyText)
                );

            // Loads the schedule info for this age group and checkpoint, converts it to HTML and
            // stores it as entry 7. This relies on LoadImages having left exactly seven entries in
            // the list.
            ResourceRefs.Add(Util.ConvertToHtml(
                ApplicationBag.GetScheduleInfo(_schedule.AgeGroup,AgeCheckpoint.Name)));
            _vaccinationInfo = (HtmlWebViewSource)ResourceRefs[7];
            RaisePropertyChanged(nameof(VaccinationInfo));

            // The reminder is computed last, after the pregnancy flag and checkpoint are in place,
            // and both ReminderText and ReminderPrefix are raised because the prefix is derived
            // from it.
            ReminderText = CalcReminderText();
            RaisePropertyChanged(nameof(ReminderPrefix));
            RaisePropertyChanged(nameof(ReminderText));
        }

        public AgeCheckpoint AgeCheckpoint { get; set; }
        
        public override string Title => "Profile";

        public ImageSource Photo { get; set; }

        public string Name { get; set; }

        public string VaccinationName => AgeCheckpoint?.Name == null ? "" : $"{AgeCheckpoint.Name.ToUpper()} VACCINATION";

        /// <summary>
        /// Reading this property recomputes ReminderVisibility as a side effect through
        /// CalcDueText, unless the checkpoint is completed or belongs to a non-pregnancy adolescent
        /// checkpoint.
        /// </summary>
        public string DueText
        {
            get
            {
                if (AgeCheckpoint?.Name == null)
                    return "";

                //=>adolescent reminders only happen for pregnancy reminders, else count them as complete
                if (_schedule?.AgeGroup == AgeGroup.Adolescent && !_isPregnantRelated)
                {
                    if (AgeCheckpoint.CompletedDate != null)
                        return "HAS BEEN COMPLETED";

                    return "";
                }

                if (AgeCheckpoint.CompletedDate == null)
                    return CalcDueText();

                return "HAS BEEN COMPLETED";
            }
        }

        //=> calculates and sets all text that shows how overdue checkpoint is
        private string CalcDueText()
        {
            var isCompleted = AgeCheckpoint.IsCompleted;
            var days = AgeCheckpoint.DueIn.Days; //positive numbers are in future, negative are in past
            // Example: DueIn -10 with 5 lenient days and 1 lenient month gives -10 + 5 + 30 = 25,
            // which is still inside the lenient window.
            var lenientDays = (days + AgeCheckpoint.LeniencyInDays) + (AgeCheckpoint.LeniencyInMonths * 30); //add both lenient periods to normal due date

            // Pregnancy-related reminders hide as soon as the lenient window ends. Others stay
            // visible until 14 days past it. Both hide once the checkpoint is completed.
            if (_isPregnantRelated) //=> if it's childs pregnancy or adult, only display if just about to go overdue or is overdue
            {
                if (lenientDays < 0 | isCompleted)
                    _reminderVisibility = false;
                else
                    _reminderVisibility = true;
            }
            else if (lenientDays < -14 | isCompleted) //=>  show reminder up until 14 days after injection
                _reminderVisibility = false;
            else
                _reminderVisibility = true;

            RaisePropertyChanged(nameof(ReminderVisibility));

            // overwrite due date if in lenient range, as due date is displayed without lenient days factored in
            if (days != lenientDays && days <= 0 && lenientDays >= 0)
                return $"DUE NOW";
            else if (lenientDays < 0)
                days = lenientDays;

            // Future due dates are shown as an absolute date computed from now plus the day count,
            // not read from the checkpoint.
            if (days > 0)
            {
                var dueDate = DateTime.Now.AddDays(days);
                return $"DUE: {dueDate.ToString("MMM d, yyyy").ToUpper()}";

            }
            if (days == 0)
                return $"DUE TODAY";
            if (days == -1)
                return $"DUE YESTERDAY";
            // Trace: days -3 with lenientDays 4 returns "DUE NOW" above. Days -3 with lenientDays
            // -1 uses -1 and returns "DUE YESTERDAY". Values from -2 to -6 give "N DAYS AGO".
            if (days > -7)
                return $"DUE: {System.Math.Abs(days)} DAYS AGO";
            // Weeks use integer division: -7 gives 1 week and -20 gives 2 weeks.
            if (days > -30)
            {
                var w = System.Math.Abs(days) / 7;

                if (w == 1)
                    return $"DUE: {w} WEEK AGO";
                else
                    return $"DUE: {w} WEEKS AGO";
            }

            // Months are counted as 30 days, so -95 gives 3 months.
            var m = System.Math.Abs(days) / 30;

            if (m == 1)
                return $"DUE: {m} MONTH AGO";
            else 
                return $"DUE: {m} MONTHS AGO";
        }

        /// <summary>
        /// The call button needs both a doctor name and phone number on the profile, and it is
        /// never shown for adolescents.
        /// </summary>
        public bool CallDoctorVisible => IsDoctorAppointmentVisible && (_schedule?.DoctorName != null && _schedule?.DoctorPhoneNumber != null);

        public string CallDoctorText
        {
            get
            {
                if (_schedule?.DoctorName != null)
                    if (_schedule?.DoctorPhoneNumber != null)
                        return "Call " + _schedule?.DoctorName;
                return "";
            }
        }

        /// <summary>
        /// Each read builds a new Command. The call goes through ICallManager only when both doctor
        /// details are present.
        /// </summary>
        public ICommand CallDoctorCommand
        {
            get
            {
                return new Command(() =>
                {
                    if (_schedule?.DoctorName != null)
                        if (_schedule?.DoctorPhoneNumber != null)
                            DependencyService.Get<ICallManager>().Call(_schedule?.DoctorPhoneNumber);
                });
            }
        }

        /// <summary>
        /// Appointment features are hidden for adolescent profiles. With no profile loaded the
        /// comparison is null != Adolescent, which gives true.
        /// </summary>
        public bool IsDoctorAppointmentVisible => _schedule?.AgeGroup != AgeGroup.Adolescent;

        public ImageSource AppointmentCheckmark => AgeCheckpoint.AppointmentDate == null ? _checkMarkOff : _checkMarkOnTick;

        /// <summary>
        /// The getter maps no appointment to DateTime.MinValue so pickers always get a value, and
        /// the setter maps MinValue back to null. Setting the same value does nothing. A new value
        /// is saved with the profile, and if it is non-null a calendar event is created for it.
        /// </summary>
        public DateTime AppointmentDate
        {
            get
            {
                return AgeCheckpoint.AppointmentDate == null ? DateTime.MinValue : AgeCheckpoint.AppointmentDate.Value;
            }
            set
            {
                if (AgeCheckpoint.AppointmentDate != value)
                {
                    if (Device.OS == TargetPlatform.Windows)
                    {
                        AgeCheckpoint.AppointmentDate = (value == DateTime.MinValue) ? (DateTime?)null : value;

                        if (_schedule != null)
                        {
                            _repository.Save(_schedule, true);
                            if (AgeCheckpoint.AppointmentDate != null)
                            {
                                var cal = DependencyService.Get<ICalenderManager>();
                                cal.CreateEvent(_schedule.Name, AgeCheckpoint.Name, AgeCheckpoint.AppointmentDate.Value);
                            }
                        }
                    }
                    else
                    {
                        // On non-Windows platforms, the calendar event for the old date is removed
                        // before the date is replaced, so that event is not left behind.
                        if (AgeCheckpoint.AppointmentDate != null)
                        {
                            var cal = DependencyService.Get<ICalenderManager>();
                            if (cal.EventExists(_schedule.Name, AgeCheckpoint.Name, AgeCheckpoint.AppointmentDate.Value))
                                DependencyService.Get<ICalenderManager>().RemoveEvent(_schedule.Name, AgeCheckpoint.Name, AgeCheckpoint.AppointmentDate.Value);
                        }

                        AgeCheckpoint.AppointmentDate = (value == DateTime.MinValue) ? (DateTime?)null : value;

                        if (_schedule != null)
                        {
                            _repository.Save(_schedule, true);
                            if (AgeCheckpoint.AppointmentDate != null)
                            {
                                var cal = DependencyService.Get<ICalenderManager>();
                                cal.CreateEvent(_schedule.Name, AgeCheckpoint.Name, AgeCheckpoint.AppointmentDate.Value);
                            }
                        }
                    }
                }
            }
        }

        public bool IsAppointmentDateVisible => AgeCheckpoint.AppointmentDate != null && IsDoctorAppointmentVisible;

        /// <summary>
        /// Flips the appointment between none and today. The existing calendar event is removed
        /// first because the clear below loses the date needed to find it.
        /// </summary>
        public ICommand ToggleAppointment
        {
            get
            {
                return new Command(_ =>
                {
                    if (IsAppointmentDateVisible)
                    {
                        if (AgeCheckpoint.AppointmentDate != null)
                        {
                            if (Device.OS != TargetPlatform.Windows)
                            {
                                var cal = DependencyService.Get<ICalenderManager>();
                                if (cal.EventExists(_schedule.Name, AgeCheckpoint.Name, AgeCheckpoint.AppointmentDate.Value))
                                    DependencyService.Get<ICalenderManager>().RemoveEvent(_schedule.Name, AgeCheckpoint.Name, AgeCheckpoint.AppointmentDate.Value);
                            }
                             
                        }
                    }

                    AgeCheckpoint.AppointmentDate = AgeCheckpoint.AppointmentDate == null
                        ? DateTime.Today
                        : (DateTime?)null;

                    // Only a freshly set appointment equals today, since toggling off yields null.
                    // The auto-created event is made only on non-Windows platforms.
                    if (AgeCheckpoint.AppointmentDate == DateTime.Today && Device.OS != TargetPlatform.Windows)
                    {
                        var cal = DependencyService.Get<ICalenderManager>();
                        cal.CreateEventAuto(_schedule.Name, AgeCheckpoint.Name, AgeCheckpoint.AppointmentDate.Value);
                    }

                    _repository.Save(_schedule,true);

                    // After toggling off, AppointmentDate returns DateTime.MinValue, so the
                    // placeholder is formatted from that value.
                    AppointmentDatePlaceholder = AppointmentDate.ToString("MMM d, yyyy hh:mm tt").ToUpper();

                    RaisePropertyChanged(nameof(AppointmentDate), nameof(AppointmentCheckmark), nameof(IsAppointmentDateVisible), nameof(AppointmentDatePlaceholder));
                    Analytics.LogVaccinationEvent(AgeCheckpoint);

                    MessagingCenter.Send<AgeCheckpointPageModel, AgeCheckpoint>(this, Messages.AgeCheckpointUpdated, AgeCheckpoint);
                });
            }
        }

        public ImageSource CompletedCheckmark => AgeCheckpoint.CompletedDate == null ? _checkMarkOff : _checkMarkOnTick;

        /// <summary>
        /// Rejects future completion dates: it shows an alert without awaiting it and stores today
        /// instead, so picking tomorrow records today. MinValue clears the date. The profile is
        /// saved only when one is loaded.
        /// </summary>
        public DateTime CompletedDate
        {
            get
            {
                return AgeCheckpoint.CompletedDate == null ? DateTime.MinValue : AgeCheckpoint.CompletedDate.Value;
            }
            set
            {
                if (AgeCheckpoint.CompletedDate != value)
                {
                    if (value.Date > DateTime.Today)
                    {
                        var dateError = "The completion date cannot be set in the future.";
                        Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Invalid completion date", dateError, "OK");
                        AgeCheckpoint.CompletedDate = DateTime.Today;
                    }
                    else
                        AgeCheckpoint.CompletedDate = (value == DateTime.MinValue) ? (DateTime?)null : value;

                    CompletedDatePlaceholder = CompletedDate.ToString("MMM d, yyyy").ToUpper();

                    RaisePropertyChanged(nameof(CompletedDatePlaceholder));

                    if (_schedule != null)
                        _repository.Save(_schedule, true);
                }
            }
        }

        public bool IsCompletedDateVisible => AgeCheckpoint.CompletedDate != null;

        /// <summary>
        /// Flips completion between none and today, saves, then updates notifications and reminder
        /// visibility and broadcasts the change.
        /// </summary>
        public ICommand ToggleIsCompleted
        {
            get
            {
                return new Command(async _ =>
                {
                    AgeCheckpoint.CompletedDate = AgeCheckpoint.CompletedDate == null
                        ? DateTime.Today
                        : (DateTime?)null;

                    await _repository.Save(_schedule, true);
                    Analytics.LogVaccinationEvent(AgeCheckpoint);
                    CompletedDatePlaceholder = CompletedDate.ToString("MMM d, yyyy").ToUpper();
                    RaisePropertyChanged(nameof(CompletedCheckmark), nameof(CompletedDate), nameof(IsCompletedDateVisible), nameof(VaccinationName), nameof(DueText), nameof(CompletedDatePlaceholder));

                    // Reads the profile back from the repository by id and, if found, runs
                    // NotifyService.Ensure on it on a thread-pool thread.
                    var profile = await _repository.GetProfile(_schedule.Id);

                    if (profile != null)
                        await Task.Run(() => NotifyService.Ensure(profile));

                    // Reminder visibility uses a 77-day overdue cut-off for pregnant profiles and
                    // 14 days for others. Adolescent profiles and completed checkpoints always
                    // hide it.
                    if (_schedule.IsPregnant)
                    {
                        _reminderVisibility = !((_schedule.AgeGroup == AgeGroup.Adolescent) || AgeCheckpoint.IsCompleted || AgeCheckpoint.DueIn.Days <= -77);
                    }
                    else
                        _reminderVisibility = !((_schedule.AgeGroup == AgeGroup.Adolescent) || AgeCheckpoint.IsCompleted || AgeCheckpoint.DueIn.Days <= -14);
                    RaisePropertyChanged(nameof(ReminderVisibility));

                    MessagingCenter.Send<AgeCheckpointPageModel, AgeCheckpoint>(this, Messages.AgeCheckpointUpdated, AgeCheckpoint);

                    // Completion of the whole schedule is checked after every toggle, including
                    // toggling off. An empty checkpoint list counts as fully completed.
                    var allCheckpointsCompleted = true;

                    foreach (var checkpoint in _schedule.AgeCheckpoints)
                    {
                        if (!checkpoint.IsCompleted)
                            allCheckpointsCompleted = false;
                    }

                    if (allCheckpointsCompleted)
                    {
                        var alertMsg = string.Empty;

                        switch (_schedule.AgeGroup)
                        {
                            // A fully completed child schedule gets a congratulation alert about
                            // school entry.
                            case AgeGroup.Child:
                                alertMsg = "Congratulations! Your child is now fully immunised and ready for school entry. Remember to present your child's Immunisation History Statement to the child care centre or primary school at enrolment.";
                                await Application.Current.MainPage.DisplayAlert("Congratulations", alertMsg, "OK");
                                break;
                            case AgeGroup.Adolescent:
                                alertMsg = "Your are now fully immunised.";
                                break;
                            case AgeGroup.Adult:
                                alertMsg = "Your are now fully immuised.";
                                break;
                        }
                    }
                });
            }
        }

        public HtmlWebViewSource VaccinationInfo => _vaccinationInfo;

        /// <summary>
        /// Plain field with no change notification. Typed text is held here until SaveEditorText
        /// copies it into the checkpoint's notes.
        /// </summary>
        public string EditorText { get => _editorText; set => _editorText = value; }

        public string btnSaveText  { get => _btnSaveText; set => _btnSaveText = value; }

        /// <summary>
        /// Saves the notes with the whole profile, then confirms: non-Windows platforms show
        /// "Saved" on the button for one second, while Windows shows an alert.
        /// </summary>
        public ICommand SaveEditorText
        {
            get
            {
                return new Command(async _ =>
                {
                    AgeCheckpoint.Notes = _editorText;
                    await _repository.Save(_schedule, true);

                    if (Device.OS != TargetPlatform.Windows)
                    {
                        btnSaveText = "Saved";
                        RaisePropertyChanged(nameof(btnSaveText));
                        await Task.Delay(1000);
                        btnSaveText = "Save notes";
                        RaisePropertyChanged(nameof(btnSaveText));
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("Success!", "Your notes have been saved", "OK");
                    }

                    MessagingCenter.Send<AgeCheckpointPageModel, AgeCheckpoint>(this, Messages.AgeCheckpointUpdated, AgeCheckpoint);
                });
            }
        }

        public Color AppointmentDateColour => Color.Black;

        public Color CompletedDateColour => Color.Black;

        public string AppointmentDatePlaceholder { get; set; }

        public string CompletedDatePlaceholder { get; set; }

        /// <summary>
        /// The parameter "DateTime" asks for a date and then a time; any other string asks for a
        /// date only. A non-string parameter fails the cast. Both date commands open the same
        /// dialog, and DatePickerDismissed decides which date receives the result.
        /// </summary>
        public ICommand AppointmentDateCommand => new Command(parameter =>
        {
            if ((string)parameter == "DateTime")
                _showTimePicker = true;
            else
                _showTimePicker = false;
            DependencyService.Get<IDateTimePicker>().StartDateDialog(DatePickerDismissed);
        });

        public ICommand CompletedDateCommand => new Command(parameter =>
        {
            if ((string)parameter == "DateTime")
                _showTimePicker = true;
            else
                _showTimePicker = false;
            DependencyService.Get<IDateTimePicker>().StartDateDialog(DatePickerDismissed);
        });

        /// <summary>
        /// On Android and Windows, the time flag opens the time dialog, whose callback writes the
        /// appointment; otherwise the result becomes the completion date. On iOS, the result goes
        /// straight to the appointment or completion date, but only when that row is visible.
        /// </summary>
        public void DatePickerDismissed(object sender, DialogEventArgs e)
        {
            _newDate = e.Result;

            if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.Windows)
            {
                if (_showTimePicker)
                    DependencyService.Get<IDateTimePicker>().StartTimeDialog(TimePickerDismissed);
                else
                {
                    CompletedDate = _newDate;
                    CompletedDatePlaceholder = CompletedDate.ToString("MMM dd, yyyy").ToUpper();
                    RaisePropertyChanged(nameof(CompletedDatePlaceholder), nameof(CompletedDate), nameof(CompletedDateColour));

                    // The profile is saved here as well as in the CompletedDate setter, and the
                    // update is broadcast so other pages see the new date.
                    _repository.Save(_schedule, true);
                    MessagingCenter.Send<AgeCheckpointPageModel, AgeCheckpoint>(this, Messages.AgeCheckpointUpdated, AgeCheckpoint);
                }
            }

            if (Device.OS == TargetPlatform.iOS)
            {
                if (_showTimePicker && IsAppointmentDateVisible)
                {
                    // Assigning through the AppointmentDate setter also saves the profile and
                    // writes the calendar event for the new date.
                    AppointmentDate = _newDate;
                    if (_showTimePicker)
                        AppointmentDatePlaceholder = AppointmentDate.ToString("MMM dd, yyyy hh:mm tt").ToUpper();
                    else
                        AppointmentDatePlaceholder = AppointmentDate.ToString("MMM dd, yyyy hh:mm tt").ToUpper();
                    RaisePropertyChanged(nameof(AppointmentDatePlaceholder), nameof(AppointmentDate), nameof(AppointmentDateColour));
                }

                if (!_showTimePicker && IsCompletedDateVisible)
                {
                    CompletedDate = _newDate;
                    CompletedDatePlaceholder = CompletedDate.ToString("MMM dd, yyyy").ToUpper();
                    RaisePropertyChanged(nameof(CompletedDatePlaceholder), nameof(CompletedDate), nameof(CompletedDateColour));

                    _repository.Save(_schedule, true);
                    MessagingCenter.Send<AgeCheckpointPageModel, AgeCheckpoint>(this, Messages.AgeCheckpointUpdated, AgeCheckpoint);            
                }
            }
        }

        /// <summary>
        /// Combines the date part of _newDate with the hour, minute and second from the time
        /// dialog. For example, a picked day with 14:30:00 becomes that day at 14:30. Assigning it
        /// runs the AppointmentDate setter, which saves and creates the calendar event.
        /// </summary>
        public void TimePickerDismissed(object sender, DialogEventArgs e)
        {
            _newTime = e.Result;

            AppointmentDate = new DateTime(_newDate.Year, _newDate.Month, _newDate.Day, _newTime.Hour,
                _newTime.Minute, _newTime.Second);

            AppointmentDatePlaceholder = AppointmentDate.ToString("MMM dd, yyyy hh:mm tt");
            RaisePropertyChanged(nameof(AppointmentDatePlaceholder), nameof(AppointmentDate), nameof(AppointmentDateColour));
        }
    }
}
