/*
 * View model for a page that lists one profile's vaccinations, adds new entries, deletes them in
 * edit mode and saves free-text notes. Load takes a Profile, copies its Vaccinations into Items
 * and its notes into the editor. The add command, the per-item delete commands and SaveEditorText
 * write back to that same Profile and persist it through the repository. After each add, both
 * Items and the stored list are sorted by date, so a position in one points at the matching entry
 * in the other. Load must run before any command, because every command uses _schedule.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using System.Threading.Tasks;

namespace ZenvaNo.SaveTheDate
{
    public class NewVaccinationPageModel : PastichePageModel, ILoadable, IEditable
    {
        IRepository _repository;
        ImageSource _pageBackgroundImage, _errorImage, _dottedButtonImage, _vaccineBackgroundImage, _vaccineDeleteIcon;
        Profile _schedule;
        ObservableCollection<VaccinationListModel> _items = new ObservableCollection<VaccinationListModel>();
        string _name;
        DateTime? _date = null;
        string _editorText, _btnSaveText = "Save notes";
        bool _isEditing;
        HtmlWebViewSource _webViewSource;
        /// <summary>
        /// The order of entries matters: LoadImages casts them back by index.
        /// </summary>
        IList<Object> ResourceRefs = new List<Object>();

        public NewVaccinationPageModel(IRepository repository)
        {
            RaisePropertyChanged("FramePadding", "PlaceholderColour", "PlaceholderFontSize", "PlaceholderText", "DatepickerBackgroundColor", "DatepickerTextColor", "ListviewRowHeight");
            RaisePropertyChanged("AddVaccineButtonWR");

            MessagingCenter.Subscribe<ChromePage>(this, Messages.ReleaseImagesNVPM, (_) =>
            {
                ReleaseImages();
            });

            LoadImages();
            InvalidName = false;
            InvalidDate = false;
            RaisePropertyChanged("InvalidName", "InvalidDate");

            _repository = repository;
            // Assigned through the property, not the field, so the CollectionChanged handler is
            // attached. Without it, adds and removes would not raise EditStateChanged.
            Items = new ObservableCollection<VaccinationListModel>();

            // Fills in today only when no date has been chosen yet. An existing date is kept.
            MessagingCenter.Subscribe<NewVaccinationPage>(this, Messages.NewVaccDateSet, (_) =>
                {
                    if (!Date.HasValue)
                    {
                        Date = DateTime.Today;
                        RaisePropertyChanged("Date");

                    }
                });
        }

        /// <summary>
        /// On tablets this is the screen width less 40. Elsewhere it is -1, the Xamarin.Forms value
        /// for no requested size.
        /// </summary>
        public double AddVaccineButtonWR
        {
            get
            {
                if (App.AppDeviceType == DeviceType.Tablet)
                {
                    return App.ScreenWidth - 40;
                }
                else
                    return -1;
            }
        }

        /// <summary>
        /// The six Add calls must keep this order to match the casts below. The last cast expects
        /// ConvertToHtml to yield an HtmlWebViewSource.
        /// </summary>
        void LoadImages()
        {
            ResourceRefs.Add(ImageSource.FromFile("lightblue_stripes.png"));
            ResourceRefs.Add(ImageSource.FromFile("circle_button_error.png"));
            ResourceRefs.Add(ImageSource.FromFile("dotted_button.png"));
            ResourceRefs.Add(ImageSource.FromFile("profile_list_backing.png"));
            ResourceRefs.Add(ImageSource.FromFile("schedule_listing_delete_icon.png"));
            ResourceRefs.Add(Util.ConvertToHtml(Util.GetTextResource("NewVaccinationInfo")));

            _pageBackgroundImage = (ImageSource)ResourceRefs[0];
            _errorImage = (ImageSource)ResourceRefs[1];
            _dottedButtonImage = (ImageSource)ResourceRefs[2];
            _vaccineBackgroundImage = (ImageSource)ResourceRefs[3];
            _vaccineDeleteIcon = (ImageSource)ResourceRefs[4];
            _webViewSource = (HtmlWebViewSource)ResourceRefs[5];

            // The vaccine background and delete icon are not announced here. They reach the view
            // through each list item instead.
            RaisePropertyChanged("PageBackgroundImage", "ErrorImage", "DottedButtonImage", "TextSource");
        }

        /// <summary>
        /// Nothing calls LoadImages again, so the page keeps null images after this. List items
        /// created earlier still hold their own image references. Both subscriptions end here, so
        /// later date messages are ignored.
        /// </summary>
        void ReleaseImages()
        {
            _pageBackgroundImage = null;
            _errorImage = null;
            _dottedButtonImage = null;
            _vaccineBackgroundImage = null;
            _vaccineDeleteIcon = null;
            _webViewSource = null;
            ResourceRefs.Clear();

            MessagingCenter.Unsubscribe<ChromePage>(this, Messages.ReleaseImagesNVPM);
            MessagingCenter.Unsubscribe<NewVaccinationPage>(this, Messages.NewVaccDateSet);
        }

        public ImageSource PageBackgroundImage
        {
            get { return _pageBackgroundImage; }
        }

        public ImageSource ErrorImage
        {
            get { return _errorImage; }
        }

        public ImageSource DottedButtonImage
        {
            get { return _dottedButtonImage; }
        }

        /// <summary>
        /// The cast throws if the parameter is not a Profile. When Vaccinations is null, Items is
        /// left as it was rather than cleared.
        /// </summary>
        public async Task Load(object parameter, object extra = null)
        {
            _schedule = (Profile)parameter;

            if (_schedule.Vaccinations != null)
            {
                // Rebuilt in stored order. Each Add also raises EditStateChanged through the
                // collection handler.
                Items.Clear();
                foreach (var vacc in _schedule.Vaccinations)
                    Items.Add(new VaccinationListModel { VaccinationName = vacc.VaccinationName, VaccinationDate = vacc.VaccinationDate, VaccineBackgroundImage = _vaccineBackgroundImage, VaccineDeleteIcon = _vaccineDeleteIcon });
                RaisePropertyChanged("Items");
            }

            _editorText = _schedule.VaccinationNotes;
            RaisePropertyChanged("EditorText");

            // Lets the page re-read CanBeEdited and IsEditing after loading.
            if (EditStateChanged != null)
                EditStateChanged(this, EventArgs.Empty);
        }

        public double ListviewRowHeight
        {
            get
            {
                if (Device.OS == TargetPlatform.Windows)
                    return 110;
                else
                    return 91;
            }
        }

        public override string Title { get { return "Profile"; } }

        public ObservableCollection<VaccinationListModel> Items
        {
            get { return _items; }
            // Each assignment attaches a handler to the new collection. No property change is
            // raised here, so callers raise "Items" themselves.
            set
            {
                _items = value;
                _items.CollectionChanged += (s, e) => {
                    if (EditStateChanged != null)
                        EditStateChanged(this, EventArgs.Empty);
                };
            }
        }

        public string btnSaveText
        {
            get { return _btnSaveText; }
            set { _btnSaveText = value; }
        }

        public ICommand AddNewVaccination
        {
            get
            {
                // The getter builds a new Command on every read.
                return new Command(async _ =>
                    {
                        if (ValidInput())
                        {
                            Items.Add(new VaccinationListModel { VaccinationName = Name, VaccinationDate = Date, VaccineBackgroundImage = _vaccineBackgroundImage, VaccineDeleteIcon = _vaccineDeleteIcon });

                            // Replaced by a sorted copy through the setter, so the new collection
                            // also gets the handler. Example: Mar 1 and May 5 plus a new Apr 2
                            // become Mar 1, Apr 2, May 5. Date is never null here, because
                            // ValidInput requires it.
                            Items = new ObservableCollection<VaccinationListModel>(Items.OrderBy(v => v.VaccinationDate));

                            if (_schedule.Vaccinations == null)
                                _schedule.Vaccinations = new List<Vaccination>();
                            _schedule.Vaccinations.Add(new Vaccination { VaccinationName = Name, VaccinationDate = Date });
                            // Sorted by the same key as Items, so index positions stay aligned for
                            // deletion.
                            _schedule.Vaccinations = _schedule.Vaccinations.OrderBy(v => v.VaccinationDate).ToList();

                            Analytics.LogNewVaccinationEvent(Name);

                            await _repository.Save(_schedule, true);

                            // Clearing goes through the setters, which also reset InvalidName and
                            // InvalidDate. The emptied form therefore shows no error.
                            Name = string.Empty;
                            Date = null;
                            RaisePropertyChanged("Name", "Date");

                            RaisePropertyChanged("FramePadding", "PlaceholderColour", "PlaceholderFontSize");
                            RaisePropertyChanged("Items");
                        }
                        else
                            RaisePropertyChanged("InvalidName", "InvalidDate");
                    });
            }
        }

        /// <summary>
        /// Both checks always run, so an empty name and a missing date flag both errors at once.
        /// This only sets flags to true; the Name and Date setters clear them.
        /// </summary>
        bool ValidInput()
        {
            bool allGood = true;
            if (string.IsNullOrEmpty(Name))
            {
                allGood = false;
                InvalidName = true;
            }
            if (!Date.HasValue)
            {
                allGood = false;
                InvalidDate = true;
            }
            return allGood;
        }

        /// <summary>
        /// Auto-properties with no notification; the code raises "InvalidName" and "InvalidDate"
        /// itself.
        /// </summary>
        public bool InvalidName { get; set; }

        public bool InvalidDate { get; set; }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                InvalidName = false;
                RaisePropertyChanged("InvalidName");
            }
        }

        public DateTime? Date
        {
            get { return _date; }
            set
            {
                _date = value;
                // This and the placeholder properties are computed from Date, so they must be
                // re-announced on every change.
                RaisePropertyChanged("IsVaccinationDatePromptVisible");
                InvalidDate = false;
                RaisePropertyChanged("InvalidDate", "PlaceholderText", "PlaceholderColour");
            }
        }

        /// <summary>
        /// On Windows the prompt always shows. Elsewhere it hides once a date is chosen.
        /// </summary>
        public bool IsVaccinationDatePromptVisible
        {
            get
            {
                if (Device.OS == TargetPlatform.Windows)
                    return true;
                else
                    return !Date.HasValue;
            }
        }

        /// <summary>
        /// Raises no notification; SaveEditorText reads whatever the editor binding last wrote.
        /// </summary>
        public string EditorText
        {
            get { return _editorText; }
            set { _editorText = value; }
        }

        public ICommand SaveEditorText
        {
            get
            {
                return new Command(async _ =>
                {
                    _schedule.VaccinationNotes = EditorText;
                    await _repository.Save(_schedule, true);

                    // Outside Windows, the button label reads "Saved" for one second and then
                    // reverts. On Windows an alert is shown instead.
                    if (Device.OS != TargetPlatform.Windows) {
                        btnSaveText = "Saved";
                        RaisePropertyChanged("btnSaveText");

                        await Task.Delay(1000);
                        btnSaveText = "Save notes";
                        RaisePropertyChanged("btnSaveText");
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("Success!", "Your notes have been saved", "OK");
                    }
                      
                });
            }
        }

        /// <summary>
        /// Each item gets a delete command that captures that item. Items added after this call get
        /// no command until StartEditing runs again.
        /// </summary>
        public async Task StartEditing()
        {
            _isEditing = true;

            foreach (var item in Items)
            {
                var deleteCommand = new Command(async _ =>
                    {
                        // The index is looked up when the command runs, because earlier deletions
                        // shift positions. It must be read before Remove.
                        var itemIndex = Items.IndexOf(item);
                        Items.Remove(item);
                        // Removing the last item ends edit mode. Remove itself also raises
                        // EditStateChanged through the collection handler.
                        if (Items.Count == 0)
                        {
                            _isEditing = false;
                            if (EditStateChanged != null)
                                EditStateChanged(this, EventArgs.Empty);
                        }
                        // Removes the stored entry at the same position, which relies on both
                        // lists sharing the date order set when entries are added.
                        _schedule.Vaccinations.RemoveAt(itemIndex);
                        await _repository.Save(_schedule, true);
                    });
                item.StartEditing(deleteCommand);
            }
        }

        public async Task StopEditing()
        {
            _isEditing = false;

            foreach (var item in Items)
                item.StopEditing();
        }

        public bool IsEditing { get { return _isEditing; } }

        /// <summary>
        /// False for an empty list, which also stops a page from entering edit mode with nothing to
        /// delete.
        /// </summary>
        public bool CanBeEdited { get { return Items.Count > 0; } }

        /// <summary>
        /// Raised by Load, by any change to the current Items collection, and when the last item is
        /// deleted.
        /// </summary>
        public event EventHandler EditStateChanged;

        public HtmlWebViewSource TextSource
        {
            get
            {
                return _webViewSource;
            }
            set { _webViewSource = value; }
        }

        public Thickness FramePadding
        {
            get
            {
                if (Device.OS == TargetPlatform.iOS)
                    return new Thickness(7, 1, 7, 1);
                else
                    return new Thickness(7, 0, 7, 0);
            }
        }

        /// <summary>
        /// On Windows the field shows the chosen date (abbreviated month, day, year) once one is
        /// set. Elsewhere it always shows the prompt.
        /// </summary>
        public string PlaceholderText
        {
            get
            {
                if (Device.OS == TargetPlatform.Windows)
                {
                    if (!Date.HasValue)
                        return "Vaccination date (required)";
                    else
                        return Date.Value.ToString("MMM dd, yyyy");
                }
                else
                    return "Vaccination date (required)";
            }
        }

        /// <summary>
        /// iOS uses a fixed light grey. Windows switches from gray to black once a date is chosen,
        /// matching PlaceholderText.
        /// </summary>
        public Color PlaceholderColour
        {
            get
            {
                if (Device.OS == TargetPlatform.iOS)
                    return Color.FromRgb(185, 185, 190);
                else if (Device.OS == TargetPlatform.Windows)
                {

                    if (!Date.HasValue)
                        return Color.Gray;
                    else
                        return Color.Black;
                }
                else
                    return Color.Gray;
            }
        }

        /// <summary>
        /// Font size per platform: 17 on iOS, 19 on Windows and 18 elsewhere.
        /// </summary>
        public double PlaceholderFontSize
        {
            get
            {
                if (Device.OS == TargetPlatform.iOS)
                    return 17;
                else if (Device.OS == TargetPlatform.Windows)
                    return 19;
                else
                    return 18;
            }
        }

        /// <summary>
        /// Windows gets an explicit colour; other platforms keep the control's default.
        /// </summary>
        public Color DatepickerBackgroundColor
        {
            get
            {
                if (Device.OS == TargetPlatform.Windows)
                    return Color.White;
                else
                    return Color.Default;
            }
        }

        public Color DatepickerTextColor
        {
            get
            {
                if (Device.OS == TargetPlatform.Windows)
                    return Color.White;
                else
                    return Color.Default;
            }
        }
    }
}
