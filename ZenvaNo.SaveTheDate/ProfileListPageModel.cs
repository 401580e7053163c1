using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace ZenvaNo.SaveTheDate
{
	/// <summary>
	/// The model of the ProfileListPage view: the profiles in the repository's order; in edit mode
	/// each row can be deleted.
	/// </summary>
	public class ProfileListPageModel : PastichePageModel, ILoadable, IEditable
	{
		IRepository _repository;
		bool _isEditing;

		public ProfileListPageModel(IRepository repository)
		{
			_repository = repository;
			Items = new ObservableCollection<ProfileListItemModel>();
			// The Edit button shows only while there is a profile, so the page hears of every change.
			Items.CollectionChanged += (s, e) => EditStateChanged?.Invoke(this, EventArgs.Empty);

			MessagingCenter.Subscribe<ProfileFormPageModel>(this, Messages.ScheduleAddedOrUpdated, async _ =>
			{
				await Refresh();
			});
		}

		public override string Title
		{
			get { return "Profile"; }
		}

		public ObservableCollection<ProfileListItemModel> Items { get; }

		/// <summary>
		/// A parameter is the id of a profile whose details open straight away, as when a reminder
		/// is tapped.
		/// </summary>
		public async Task Load(object parameter, object extra = null)
		{
			await Refresh();

			if (parameter != null)
			{
				// Opened once the list is shown: a navigation inside this Load would leave the details
				// page hidden behind the frame's next container.
				Device.BeginInvokeOnMainThread(async () => await NavigateTo<ScheduleDetailsPageModel>(parameter));
			}
		}

		async Task Refresh()
		{
			var profiles = await _repository.GetAll();
			Items.Clear();
			foreach (var profile in profiles)
				Items.Add(new ProfileListItemModel(profile));
			// Rows shown while editing get their Delete too.
			if (_isEditing)
				await StartEditing();
		}

		public ICommand AddProfileCommand
		{
			get
			{
				return new Command(async () => await NavigateTo<SelectAgePageModel>());
			}
		}

		public ICommand OpenProfileCommand
		{
			get
			{
				return new Command<ProfileListItemModel>(async item => await NavigateTo<ScheduleDetailsPageModel>(item.Profile.Id));
			}
		}

		public async Task StartEditing()
		{
			_isEditing = true;

			foreach (var item in Items)
			{
				var deleteCommand = new Command(async _ =>
				{
					Items.Remove(item);
					// Deleting the last profile ends edit mode, as there is nothing left to edit.
					if (Items.Count == 0)
					{
						_isEditing = false;
						EditStateChanged?.Invoke(this, EventArgs.Empty);
					}
					await _repository.Delete(item.Profile.Id);
					NotifyService.Remove(item.Profile);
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

		public bool CanBeEdited { get { return Items.Count > 0; } }

		public event EventHandler EditStateChanged;
	}
}
