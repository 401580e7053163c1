using System;
using System.Globalization;
using Flurry.Analytics.Portable;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenvaNo.SaveTheDate
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class NewVaccinationPage : ContentView
	{
		public NewVaccinationPage ()
		{
			InitializeComponent ();
			DateEntry.SetBinding(DatePicker.DateProperty, "Date", converter: new NoDateConverter());

			// Logged in the constructor, so each new instance counts one visit.
			AnalyticsApi.LogPageView();
			Analytics.LogPageViewEvent(Analytics.PageViewEvents.NEWVACCINATION_PAGEVIEW);
		}

		/// <summary>
		/// The opened picker shows a date, so the model takes today when it has none yet.
		/// </summary>
		void OnDateFocused (object sender, FocusEventArgs e)
		{
			MessagingCenter.Send(this, Messages.NewVaccDateSet);
		}

		/// <summary>
		/// No date shows as the picker's earliest date, which reads back as no date, so any date
		/// set on the picker differs from the one shown and reaches the model.
		/// </summary>
		class NoDateConverter : IValueConverter
		{
			public object Convert (object value, Type targetType, object parameter, CultureInfo culture)
			{
				return value ?? DatePicker.MinimumDateProperty.DefaultValue;
			}

			public object ConvertBack (object value, Type targetType, object parameter, CultureInfo culture)
			{
				return Equals(value, DatePicker.MinimumDateProperty.DefaultValue) ? null : value;
			}
		}
	}
}
