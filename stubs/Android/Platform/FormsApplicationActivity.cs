// Stand-in for Xamarin.Forms.Platform.Android's FormsApplicationActivity: shows the Forms app in an
// activity, follows its MainPage, sends Start/Sleep/Resume, and hands the back button to the app.
using System.ComponentModel;
using Android.OS;

namespace Xamarin.Forms.Platform.Android
{
	public class FormsApplicationActivity : global::Android.App.Activity
	{
		Application _application;
		bool _started, _paused;

		/// <summary>What this activity shows (for the device).</summary>
		public Platform Platform { get; private set; }

		protected override void OnCreate(Bundle savedInstanceState) => base.OnCreate(savedInstanceState);

		protected void LoadApplication(Application application)
		{
			// Unlike the real activity, this does not set Application.Current; a null application
			// throws inside the Platform constructor on the next line.
			_application = application;
			Platform = new Platform(application);
			application.PropertyChanged += OnApplicationPropertyChanged;
			Platform.SetPage(application.MainPage);
		}

		void OnApplicationPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(Application.MainPage))
				Platform.SetPage(_application.MainPage);
		}

		protected override void OnStart()
		{
			base.OnStart();
			if (_started) return;
			_started = true;
			_application?.SendStart();
		}

		protected override void OnPause()
		{
			base.OnPause();
			_paused = true;
			_application?.SendSleep();
		}

		protected override void OnResume()
		{
			base.OnResume();
			if (!_paused) return;
			_paused = false;
			_application?.SendResume();
		}

		protected override void OnDestroy()
		{
			if (_application != null) _application.PropertyChanged -= OnApplicationPropertyChanged;
			Platform?.Dispose();
			base.OnDestroy();
		}

		public override void OnBackPressed()
		{
			if (Platform != null && Platform.SendBackButtonPressed()) return;
			base.OnBackPressed();
		}
	}
}
