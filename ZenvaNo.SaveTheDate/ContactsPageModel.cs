using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using Xamarin.Forms;
using ZenvaNo.SaveTheDate.Models;

namespace ZenvaNo.SaveTheDate
{
	/// <summary>
	/// The model of the ContactsPage view, shown as a modal page: the phone's contacts; the one
	/// tapped is sent as Messages.ContactsAdded and the page closes.
	/// </summary>
	public class ContactsPageModel : IViewModel
	{
		public event PropertyChangedEventHandler PropertyChanged;

		public INavigationHost Navigation { get; set; }

		public ObservableCollection<ContactListItemModel> Contacts { get; } = DependencyService.Get<IContact>().GetContactList();

		public ICommand SelectContactCommand
		{
			get
			{
				return new Command<ContactListItemModel>(async contact =>
				{
					MessagingCenter.Send(this, Messages.ContactsAdded, contact);
					await Navigation.NavigateBack();
				});
			}
		}
	}
}
