/*
 * Builds a scrolling vaccination-checkpoint view in code, binding its controls to properties and
 * commands of the binding context.
 */
namespace ZenvaNo.SaveTheDate
{
	using Xamarin.Forms;

	public partial class AgeCheckpointPage : ContentView
	{
		/// <summary>
		/// In each toggle row, a full-span dotted button sits under a centred icon that runs the
		/// same command, so tapping either has the same effect.
		/// </summary>
		private void InitializeComponent()
		{
			var backgroundImage = new Image();
			var vaccineImage = new Image();
			var vaccineFrame = new Frame();
			var nameLabel = new Label();
			var vaccinationNameLabel = new Label();
			var dueTextLabel = new Label();
			var pregTextLabel = new Label();
			var infoStack = new StackLayout();
			var vaccineGrid = new Grid();
			var vaccineWebView = new DynamicWebView();
			var callDoctorButton = new ImageButton();
			var phoneIconButton = new ImageButton();
			var callDoctorGrid = new Grid();
			var doctorApptButton = new ImageButton();
			var doctorApptCheckmark = new ImageButton();
			var doctorApptGrid = new Grid();
			var appointmentDateButton = new ImageButton();
			var vaccCompleteButton = new ImageButton();
			var completeCheckmark = new ImageButton();
			var vaccCompleteGrid = new Grid();
			var remTimeImage = new Image();
			var remTimePrefix = new Label();
			var remTimeText = new Label();
			var remTimeLayout = new StackLayout();
			var clockImage = new Image();
			var remTimeGrid = new Grid();
			var completedDateButton = new ImageButton();
			var notesLabel = new Label();
			var notesEditor = new Editor();
			var saveNotesButton = new ImageButton();
			var bottomGrid = new Grid();
			var vaccineStack = new StackLayout();
			var scrollView = new ScrollView();
			var absoluteLayout = new AbsoluteLayout();

			var nameScope = new Xamarin.Forms.Internals.NameScope();
			Xamarin.Forms.Internals.NameScope.SetNameScope(this, nameScope);
			((Xamarin.Forms.Internals.INameScope)nameScope).RegisterName("VaccineWebView", vaccineWebView);
			((Xamarin.Forms.Internals.INameScope)nameScope).RegisterName("CallDoctorButton", callDoctorButton);
			((Xamarin.Forms.Internals.INameScope)nameScope).RegisterName("DoctorApptButton", doctorApptButton);
			((Xamarin.Forms.Internals.INameScope)nameScope).RegisterName("VaccCompleteButton", vaccCompleteButton);
			((Xamarin.Forms.Internals.INameScope)nameScope).RegisterName("ReminderLabel", remTimeImage);

			VaccineWebView = vaccineWebView;
			CallDoctorButton = callDoctorButton;
			DoctorApptButton = doctorApptButton;
			VaccCompleteButton = vaccCompleteButton;
			ReminderLabel = remTimeImage;

			backgroundImage.SetBinding(Image.SourceProperty, "PageBackgroundImage");
			AbsoluteLayout.SetLayoutBounds(backgroundImage, new Rectangle(0, 0, 1, 1));
			AbsoluteLayout.SetLayoutFlags(backgroundImage, AbsoluteLayoutFlags.All);
			backgroundImage.Aspect = Aspect.Fill;
			absoluteLayout.Children.Add(backgroundImage);

			scrollView.BackgroundColor = Color.Transparent;
			AbsoluteLayout.SetLayoutBounds(scrollView, new Rectangle(0, 0, 1, 1));
			AbsoluteLayout.SetLayoutFlags(scrollView, AbsoluteLayoutFlags.All);

			vaccineStack.Padding = new Thickness(20);

			vaccineGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 100 });
			vaccineGrid.RowDefinitions.Add(new RowDefinition { Height = 25 });
			vaccineGrid.RowDefinitions.Add(new RowDefinition { Height = 25 });
			vaccineGrid.RowDefinitions.Add(new RowDefinition { Height = 25 });

			vaccineFrame.Padding = new Thickness(3);
			vaccineFrame.VerticalOptions = LayoutOptions.Center;
			vaccineFrame.HorizontalOptions = LayoutOptions.Center;
			vaccineFrame.BackgroundColor = Color.Transparent;
			Grid.SetRowSpan(vaccineFrame, 3);
			vaccineImage.SetBinding(Image.SourceProperty, "Photo");
			vaccineFrame.Content = vaccineImage;
			vaccineGrid.Children.Add(vaccineFrame);

			Grid.SetColumn(infoStack, 1);
			Grid.SetRowSpan(infoStack, 3);
			infoStack.Padding = new Thickness(0, 0, 0, 0);
			infoStack.Spacing = 2d;

			nameLabel.SetBinding(Label.TextProperty, "Name");
			nameLabel.FontFamily = Styles.BoldFont;
			nameLabel.FontSize = 26d;
			nameLabel.TextColor = Color.Black;
			nameLabel.FontAttributes = FontAttributes.Bold;
			nameLabel.VerticalOptions = LayoutOptions.Center;
			infoStack.Children.Add(nameLabel);

			vaccinationNameLabel.SetBinding(Label.TextProperty, "VaccinationName");
			vaccinationNameLabel.FontFamily = Styles.NormalFont;
			vaccinationNameLabel.TextColor = Styles.StdGray;
			vaccinationNameLabel.FontSize = 12d;
			vaccinationNameLabel.VerticalOptions = LayoutOptions.Center;
			infoStack.Children.Add(vaccinationNameLabel);

			dueTextLabel.SetBinding(Label.TextProperty, "DueText");
			dueTextLabel.FontFamily = Styles.NormalFont;
			dueTextLabel.TextColor = Styles.StdGray;
			dueTextLabel.FontSize = 12d;
			dueTextLabel.VerticalOptions = LayoutOptions.Center;
			infoStack.Children.Add(dueTextLabel);

			pregTextLabel.FontFamily = Styles.NormalFont;
			pregTextLabel.SetBinding(Label.TextProperty, "PregnancyText");
			pregTextLabel.VerticalOptions = LayoutOptions.Center;
			pregTextLabel.FontSize = 12d;
			pregTextLabel.FontAttributes = FontAttributes.Bold;
			pregTextLabel.TextColor = Styles.StdGray;
			infoStack.Children.Add(pregTextLabel);

			vaccineGrid.Children.Add(infoStack);
			vaccineStack.Children.Add(vaccineGrid);

			vaccineWebView.SetBinding(WebView.SourceProperty, "VaccinationInfo");
			vaccineStack.Children.Add(vaccineWebView);

			callDoctorGrid.SetBinding(VisualElement.IsVisibleProperty, "CallDoctorVisible");
			callDoctorGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 5 });
			callDoctorGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			callDoctorGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			callDoctorGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 5 });
			callDoctorGrid.RowDefinitions.Add(new RowDefinition { Height = 5 });
			callDoctorGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			callDoctorGrid.RowDefinitions.Add(new RowDefinition { Height = 5 });

			callDoctorButton.SetBinding(ImageButton.BackgroundImageProperty, "DottedButtonImage");
			callDoctorButton.SetBinding(Button.TextProperty, "CallDoctorText");
			callDoctorButton.FontSize = 16d;
			callDoctorButton.FontFamily = Styles.CartoonFont;
			callDoctorButton.TextColor = Color.White;
			callDoctorButton.SetBinding(Button.CommandProperty, "CallDoctorCommand");
			Grid.SetColumnSpan(callDoctorButton, 4);
			Grid.SetRowSpan(callDoctorButton, 3);
			callDoctorGrid.Children.Add(callDoctorButton);

			phoneIconButton.SetBinding(ImageButton.BackgroundImageProperty, "PhoneIcon");
			phoneIconButton.SetBinding(Button.CommandProperty, "CallDoctorCommand");
			phoneIconButton.HorizontalOptions = LayoutOptions.Center;
			phoneIconButton.VerticalOptions = LayoutOptions.Center;
			Grid.SetColumn(phoneIconButton, 1);
			Grid.SetRow(phoneIconButton, 1);
			callDoctorGrid.Children.Add(phoneIconButton);
			vaccineStack.Children.Add(callDoctorGrid);

			doctorApptGrid.SetBinding(VisualElement.IsVisibleProperty, "IsDoctorAppointmentVisible");
			doctorApptGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 5 });
			doctorApptGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			doctorApptGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			doctorApptGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 5 });
			doctorApptGrid.RowDefinitions.Add(new RowDefinition { Height = 5 });
			doctorApptGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			doctorApptGrid.RowDefinitions.Add(new RowDefinition { Height = 5 });

			doctorApptButton.SetBinding(ImageButton.BackgroundImageProperty, "DottedButtonImage");
			doctorApptButton.Text = "Doctor's appointment made";
			doctorApptButton.FontSize = 16d;
			doctorApptButton.FontFamily = Styles.CartoonFont;
			doctorApptButton.TextColor = Color.White;
			doctorApptButton.SetBinding(Button.CommandProperty, "ToggleAppointment");
			Grid.SetColumnSpan(doctorApptButton, 4);
			Grid.SetRowSpan(doctorApptButton, 3);
			doctorApptGrid.Children.Add(doctorApptButton);

			doctorApptCheckmark.SetBinding(ImageButton.BackgroundImageProperty, "AppointmentCheckmark");
			doctorApptCheckmark.SetBinding(Button.CommandProperty, "ToggleAppointment");
			doctorApptCheckmark.HorizontalOptions = LayoutOptions.Center;
			doctorApptCheckmark.VerticalOptions = LayoutOptions.Center;
			Grid.SetColumn(doctorApptCheckmark, 1);
			Grid.SetRow(doctorApptCheckmark, 1);
			doctorApptGrid.Children.Add(doctorApptCheckmark);
			vaccineStack.Children.Add(doctorApptGrid);

			appointmentDateButton.SetValue(ImageButton.BackgroundImageProperty, ImageSource.FromFile("form_edittext_bg.png"));
			appointmentDateButton.SetBinding(Button.CommandProperty, "AppointmentDateCommand");
			appointmentDateButton.CommandParameter = "DateTime";
			appointmentDateButton.SetBinding(Button.TextProperty, "AppointmentDatePlaceholder");
			appointmentDateButton.SetBinding(Button.TextColorProperty, "AppointmentDateColour");
			appointmentDateButton.FontSize = 18d;
			appointmentDateButton.SetBinding(ImageButton.HorizontalTextAlignmentProperty, "ButtonTextAlignment");
			appointmentDateButton.SetBinding(VisualElement.IsVisibleProperty, "IsAppointmentDateVisible");
			vaccineStack.Children.Add(appointmentDateButton);

			vaccCompleteGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 5 });
			vaccCompleteGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			vaccCompleteGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			vaccCompleteGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 5 });
			vaccCompleteGrid.RowDefinitions.Add(new RowDefinition { Height = 5 });
			vaccCompleteGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			vaccCompleteGrid.RowDefinitions.Add(new RowDefinition { Height = 5 });

			vaccCompleteButton.Text = "Vaccination completed";
			vaccCompleteButton.FontSize = 16d;
			vaccCompleteButton.FontFamily = Styles.CartoonFont;
			vaccCompleteButton.TextColor = Color.White;
			vaccCompleteButton.SetBinding(ImageButton.BackgroundImageProperty, "DottedButtonImage");
			vaccCompleteButton.SetBinding(Button.CommandProperty, "ToggleIsCompleted");
			Grid.SetColumnSpan(vaccCompleteButton, 4);
			Grid.SetRowSpan(vaccCompleteButton, 3);
			vaccCompleteGrid.Children.Add(vaccCompleteButton);

			completeCheckmark.SetBinding(ImageButton.BackgroundImageProperty, "CompletedCheckmark");
			completeCheckmark.SetBinding(Button.CommandProperty, "ToggleIsCompleted");
			completeCheckmark.HorizontalOptions = LayoutOptions.Center;
			completeCheckmark.VerticalOptions = LayoutOptions.Center;
			Grid.SetColumn(completeCheckmark, 1);
			Grid.SetRow(completeCheckmark, 1);
			vaccCompleteGrid.Children.Add(completeCheckmark);
			vaccineStack.Children.Add(vaccCompleteGrid);

			remTimeGrid.SetBinding(VisualElement.IsVisibleProperty, "ReminderVisibility");
			remTimeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 5 });
			remTimeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			remTimeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			remTimeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 5 });
			remTimeGrid.RowDefinitions.Add(new RowDefinition { Height = 5 });
			remTimeGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			remTimeGrid.RowDefinitions.Add(new RowDefinition { Height = 5 });

			remTimeImage.SetBinding(Image.SourceProperty, "ReminderImage");
			remTimeImage.Aspect = Aspect.Fill;
			Grid.SetColumnSpan(remTimeImage, 4);
			Grid.SetRowSpan(remTimeImage, 3);
			remTimeGrid.Children.Add(remTimeImage);

			remTimeLayout.HorizontalOptions = LayoutOptions.CenterAndExpand;
			remTimeLayout.VerticalOptions = LayoutOptions.CenterAndExpand;
			remTimeLayout.Orientation = StackOrientation.Horizontal;
			Grid.SetColumnSpan(remTimeLayout, 4);
			Grid.SetRowSpan(remTimeLayout, 3);

			remTimePrefix.SetBinding(Label.TextProperty, "ReminderPrefix");
			remTimePrefix.FontSize = 16d;
			remTimePrefix.FontFamily = Styles.CartoonFont;
			remTimePrefix.TextColor = Styles.StdGray;
			remTimeLayout.Children.Add(remTimePrefix);

			remTimeText.SetBinding(Label.TextProperty, "ReminderText");
			remTimeText.FontSize = 16d;
			remTimeText.FontFamily = Styles.CartoonFont;
			remTimeText.TextColor = Color.Black;
			remTimeLayout.Children.Add(remTimeText);
			remTimeGrid.Children.Add(remTimeLayout);

			clockImage.SetBinding(Image.SourceProperty, "ClockImage");
			clockImage.HorizontalOptions = LayoutOptions.Center;
			clockImage.VerticalOptions = LayoutOptions.Center;
			Grid.SetColumn(clockImage, 1);
			Grid.SetRow(clockImage, 1);
			remTimeGrid.Children.Add(clockImage);
			vaccineStack.Children.Add(remTimeGrid);

			completedDateButton.SetValue(ImageButton.BackgroundImageProperty, ImageSource.FromFile("form_edittext_bg.png"));
			completedDateButton.SetBinding(Button.CommandProperty, "CompletedDateCommand");
			completedDateButton.CommandParameter = "Date";
			completedDateButton.SetBinding(Button.TextProperty, "CompletedDatePlaceholder");
			completedDateButton.SetBinding(Button.TextColorProperty, "CompletedDateColour");
			completedDateButton.FontSize = 18d;
			completedDateButton.SetBinding(ImageButton.HorizontalTextAlignmentProperty, "ButtonTextAlignment");
			completedDateButton.SetBinding(VisualElement.IsVisibleProperty, "IsCompletedDateVisible");
			vaccineStack.Children.Add(completedDateButton);

			notesLabel.FontSize = 22d;
			notesLabel.Text = "NOTES";
			notesLabel.FontFamily = Styles.CartoonFont;
			notesLabel.TextColor = Styles.StdGray;
			vaccineStack.Children.Add(notesLabel);

			notesEditor.Keyboard = Keyboard.Text;
			notesEditor.SetBinding(Editor.TextProperty, "EditorText");
			notesEditor.HeightRequest = 100d;
			vaccineStack.Children.Add(notesEditor);

			saveNotesButton.SetBinding(ImageButton.BackgroundImageProperty, "DottedButtonImage");
			saveNotesButton.SetBinding(Button.TextProperty, "btnSaveText");
			saveNotesButton.FontSize = 16d;
			saveNotesButton.FontFamily = Styles.CartoonFont;
			saveNotesButton.TextColor = Color.White;
			saveNotesButton.SetBinding(Button.CommandProperty, "SaveEditorText");
			vaccineStack.Children.Add(saveNotesButton);

			bottomGrid.Padding = new Thickness(5, 0, 5, 0);
			bottomGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			bottomGrid.RowDefinitions.Add(new RowDefinition { Height = 5 });
			bottomGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			bottomGrid.RowDefinitions.Add(new RowDefinition { Height = 5 });
			vaccineStack.Children.Add(bottomGrid);

			scrollView.Content = vaccineStack;
			absoluteLayout.Children.Add(scrollView);
			Content = absoluteLayout;
		}
	}
}
