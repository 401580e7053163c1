/*
 * Model for the start screen. It hides the top and bottom bars, exposes a busy flag for the view,
 * and turns command parameters into navigation between page models. Load passes any non-null
 * parameter straight on to the profile list, then subscribes to "Home_ShowLoading" messages so
 * that other code can switch the busy flag.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using System.Threading.Tasks;
using Autofac;

namespace ZenvaNo.SaveTheDate
{
	public class HomePageModel: PastichePageModel, ILoadable
	{
		private bool isBusy;

		public async Task Load (object parameter, object extra = null)
		{
			if (parameter != null)
			{
				await NavigateTo<ProfileListPageModel> (parameter);
			}

			MessagingCenter.Subscribe<string, bool>(this, "Home_ShowLoading", (sender, show) => {
				ShowLoading(show);
			});
		}

		public void ShowLoading(bool show)
		{
			IsBusy = show;
		}

		public override bool IsTopBarVisible
		{
			get { return false; }
		}

		public override bool IsBottomBarVisible
		{
			get { return false; }
		}

		public override string Title
		{
			get { return null; }
		}

		public bool IsBusy
		{
			get {
				return isBusy;
			}
			set {
				isBusy = value;
				RaisePropertyChanged (nameof(IsBusy));
			}
		}

		public ICommand NavigationCommand {
			get {
				// A new Command is built on each read. "Profiles", "About" and "Soundtracks" each
				// map to a page model, and any other parameter throws.
				return new Command (async (parameter) => {
					switch ((string)parameter)
				{
						case "Profiles":
						await NavigateTo<ProfileListPageModel> ();
						break;
						case "About":
						await NavigateTo<AboutPageModel> ();
						break;
						case "Soundtracks":
						await NavigateTo<LullabiesPageModel>();
						break;
						default:
						throw new NotImplementedException (string.Format ("Unknown navigation parameter: {0}", parameter));
					}
				});
			}
		}
	}
}
