using System.ComponentModel;
using System.Threading.Tasks;

namespace ZenvaNo.SaveTheDate
{
	/// <summary>
	/// Base of every page model shown inside ChromePage: its navigation host, what the chrome shows
	/// around the page (bars and title) and change notices for the bindings.
	/// </summary>
	public abstract class PastichePageModel : IViewModel
	{
		public event PropertyChangedEventHandler PropertyChanged;

		public INavigationHost Navigation { get; set; }

		public virtual bool IsTopBarVisible
		{
			get { return true; }
		}

		public virtual bool IsBottomBarVisible
		{
			get { return true; }
		}

		public virtual string Title
		{
			get { return null; }
		}

		protected void RaisePropertyChanged(params string[] propertyNames)
		{
			foreach (var name in propertyNames)
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}

		protected Task NavigateTo<TPageModel>(object parameter = null, object extra = null)
			where TPageModel : IViewModel
		{
			return Navigation.NavigateTo<TPageModel>(parameter, extra);
		}
	}
}
