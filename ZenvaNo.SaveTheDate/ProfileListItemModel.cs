using System.ComponentModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace ZenvaNo.SaveTheDate
{
	/// <summary>
	/// One row of the profile list; while editing it carries the command that deletes it.
	/// </summary>
	public class ProfileListItemModel : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		public ProfileListItemModel(Profile profile)
		{
			Profile = profile;
		}

		public Profile Profile { get; }

		public string Name => Profile.Name;

		public string AgeGroupText => Profile.AgeGroup.ToString().ToUpper();

		/// <summary>
		/// The profile's photo, or the default thumbnail of its age group.
		/// </summary>
		public ImageSource Photo
		{
			get
			{
				switch (Profile.AgeGroup)
				{
					case AgeGroup.Child:
						return Profile.PhotoData.ToImageSource(ImageSource.FromFile("child_default_thumb.png"));
					case AgeGroup.Adolescent:
						return Profile.PhotoData.ToImageSource(ImageSource.FromFile("adol_default_thumb.png"));
					default:
						return Profile.PhotoData.ToImageSource(ImageSource.FromFile("adult_default_thumb.png"));
				}
			}
		}

		public ICommand DeleteCommand { get; private set; }

		public bool IsEditing => DeleteCommand != null;

		public void StartEditing(ICommand deleteCommand)
		{
			DeleteCommand = deleteCommand;
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DeleteCommand)));
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsEditing)));
		}

		public void StopEditing()
		{
			StartEditing(null);
		}
	}
}
