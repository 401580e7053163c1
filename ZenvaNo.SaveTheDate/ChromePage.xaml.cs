/*
 * Hosts the app's main frame: a top bar, a bottom tab bar and two content containers that take
 * turns showing pages from PasticheNavigation, with dissolve or slide animations between them.
 * NavigateTo uses the model type to choose between two paths: chrome pages go through
 * PasticheNavigation into the containers, and any other model gets a page from the page factory
 * that is pushed modally. NavigateBack pops a modal first if one exists, and otherwise steps the
 * navigator back. After each change inside the frame, SetCurrentPage places the new page, swaps
 * the container roles, and then refreshes the bars, the edit-state subscription and the top-bar
 * buttons. The first size allocation starts the home page, and OnAppearing may start a cloud
 * upload or switch to a login page.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ZenvaNo.SaveTheDate {
    public partial class ChromePage : ContentPage, INavigationHost {
        /// <summary>
        /// Height kept above the page content when the model shows the top bar; OnPlatform gives 70
        /// on iOS and 50 on Android and Windows Phone, and GetPageRect uses it as the content's y
        /// offset.
        /// </summary>
        public static double TOPBAR_HEIGHT = Xamarin.Forms.Device.OnPlatform<int>(70, 50, 50);
        /// <summary>
        /// Kept until the first OnSizeAllocated, then passed to the first HomePageModel load.
        /// </summary>
        private object notifyParameter;
        /// <summary>
        /// Guards the swap of the two container references in SwapContainerVariables.
        /// </summary>
        readonly object _gate = new object();

        /// <summary>
        /// Set on the first OnSizeAllocated so the first navigation runs only once, even though
        /// layout passes repeat.
        /// </summary>
        private bool _isInitialized;
        /// <summary>
        /// When true, OnAppearing on Android skips account retrieval and cloud upload.
        /// </summary>
        private bool _cancelledCloudAuth;

        readonly IPageFactory _pageFactory;
        readonly PasticheNavigation _pasticheNavigation;

        /// <summary>
        /// Receives the next page; the two ViewContainer views trade roles after every transition.
        /// </summary>
        ContentView _incomingPageContainer;
        ContentView _outgoingPageContainer;

        /// <summary>
        /// Navigation is not started here, because page rectangles are computed from Bounds, which
        /// has no real size until OnSizeAllocated.
        /// </summary>
        public ChromePage(IPastichePageFactory viewFactory, IPageFactory pageFactory, 
            object parameter = null, 
            bool cancelledCloudAuth = false) {
            InitializeComponent();

            // Hidden until the first page is shown, so the tab bar does not appear over an empty
            // frame.
            BottomBarView.IsVisible = false;

            notifyParameter = parameter;
            _pageFactory = pageFactory;
            _cancelledCloudAuth = cancelledCloudAuth;

            _pasticheNavigation = new PasticheNavigation(viewFactory);
            TopBar = new TopBarViewModel(OnLeftTopBarButtonTapped, OnRightTopBarButtonTapped);
            BottomBar = new BottomBarViewModel(OnTabButtonTapped);

            // Lets the XAML bind to the TopBar and BottomBar properties.
            BindingContext = this;

            // iOS keeps the bar image at y 0, while Android and Windows Phone move it up by 20; it
            // is 76 tall on every platform.
            TopBarImage.SetValue(AbsoluteLayout.LayoutBoundsProperty, Device.OnPlatform<Rectangle>(
                new Rectangle(0, 0, 1, 76),
                new Rectangle(0, -20, 1, 76),
                new Rectangle(0, -20, 1, 76)));

            TopBarGrid.SetValue(AbsoluteLayout.LayoutBoundsProperty, Device.OnPlatform<Rectangle>(
                new Rectangle(0, 0, 1, 70),
                new Rectangle(0, -20, 1, 70),
                new Rectangle(0, -20, 1, 70)));

            // ViewContainer1 starts as the outgoing container and ViewContainer2 as the incoming
            // one.
            _outgoingPageContainer = ViewContainer1;
            _incomingPageContainer = ViewContainer2;
        }

        public TopBarViewModel TopBar { get; }
        public BottomBarViewModel BottomBar { get; }

        protected override async void OnSizeAllocated(double width, double height) {
            base.OnSizeAllocated(width, height);

            if(!_isInitialized) {
                _isInitialized = true;

                // Called only after the base layout has run, so GetPageRect inside SetCurrentPage
                // sees the real Bounds.
                this.NavigateTo<HomePageModel>(notifyParameter);

                BottomBarView.IsVisible = true;
            }
        }

        async Task SetCurrentPage(PageTransition transition) {
            // The outgoing model is unsubscribed so that edits on a page no longer shown do not
            // redraw the top-bar buttons.
            var editableModel = _outgoingPageContainer.Content?.BindingContext as IEditable;
            if(editableModel != null) {
                editableModel.EditStateChanged -= HandleEditStateChanged;
            }

            // Only the Windows Phone action is non-null: there, idle containers are hidden, so the
            // incoming one must be made visible before use.
            Xamarin.Forms.Device.OnPlatform(null, null, new System.Action(() => 
            {
                _incomingPageContainer.IsVisible = true;
            }));

            _incomingPageContainer.Content = _pasticheNavigation.CurrentPage;
            BottomBar.SetSelected(_pasticheNavigation.CurrentStackIndex);

            // Pops modals until none remain on iOS, or at most one remains on Android and Windows
            // Phone, so the chrome page is uncovered.
            while(Navigation.ModalStack.Count > Xamarin.Forms.Device.OnPlatform(0, 1, 1)) {
                await Navigation.PopModalAsync();
            }

            // Incoming rectangle from GetPageRect, sized for the bars the new model shows.
            var incomingRect = GetPageRect(_pasticheNavigation.CurrentModel);

            switch(transition) {
                case PageTransition.Dissolve:
                    // Dissolve: the incoming page is put at its final place at full opacity and
                    // sent to the back. The outgoing page, still on top, then fades to 0 over 200
                    // ms to uncover it.
                    _incomingPageContainer.SetValue(AbsoluteLayout.LayoutBoundsProperty, incomingRect);
                    _incomingPageContainer.Layout(incomingRect);
                    _incomingPageContainer.Opacity = 1;
                    _incomingPageContainer.Layout(incomingRect);

                    Container.LowerChild(_incomingPageContainer);

                    // The outgoing page fades out, then is lowered beneath the incoming container.
                    await _outgoingPageContainer.FadeTo(0, 200
                    );

                    Container.LowerChild(_outgoingPageContainer);
                    SwapContainerVariables();
                    break;

                case PageTransition.SlideFromRight:
                    // Slide from right: the page starts one width to the right, at x =
                    // incomingRect.Right, and slides left over the outgoing page, which has been
                    // sent to the back.
                    var slideOutRect = new Rectangle(incomingRect.Right, incomingRect.Top,
                        incomingRect.Width, incomingRect.Height);

                    _incomingPageContainer.SetValue(AbsoluteLayout.LayoutBoundsProperty, slideOutRect);
                    _incomingPageContainer.Opacity = 1;

                    Container.LowerChild(_outgoingPageContainer);

                    await _incomingPageContainer.LayoutTo(incomingRect, 200);

                    // LayoutTo moves only the current bounds; the LayoutBounds value is also
                    // written so the next AbsoluteLayout pass does not snap the page back to its
                    // start position.
                    _incomingPageContainer.SetValue(AbsoluteLayout.LayoutBoundsProperty, incomingRect);

                    SwapContainerVariables();
                    break;

                case PageTransition.SlideFromLeft:
                    // Mirror of the right slide: the page starts at x = -width and enters from the
                    // left edge.
                    var bounceOutRect = new Rectangle(-incomingRect.Width, incomingRect.Top,
                        incomingRect.Width, incomingRect.Height);

                    _incomingPageContainer.SetValue(AbsoluteLayout.LayoutBoundsProperty, bounceOutRect);
                    _incomingPageContainer.Opacity = 1;

                    Container.LowerChild(_outgoingPageContainer);

                    await _incomingPageContainer.LayoutTo(incomingRect, 200);

                    _incomingPageContainer.SetValue(AbsoluteLayout.LayoutBoundsProperty, incomingRect);

                    SwapContainerVariables();
                    break;
            }

            // Bar visibility and title are updated only after the animation has finished.
            HandleShowHideBottomBar(_pasticheNavigation.CurrentModel.IsBottomBarVisible);
            TopBar.SetTitle(_pasticheNavigation.CurrentModel.Title);

            // The new model is subscribed so its edit-state changes redraw the top-bar buttons.
            editableModel = _pasticheNavigation.CurrentModel as IEditable;
            if(editableModel != null) {
                editableModel.EditStateChanged += HandleEditStateChanged;
            }

            await SetTopBarButtons();
        }

        /// <summary>
        /// Swaps the incoming and outgoing references so the container just shown becomes the
        /// outgoing one for the next transition; on Windows Phone the old page's container is
        /// hidden first.
        /// </summary>
        private void SwapContainerVariables() {
            Xamarin.Forms.Device.OnPlatform(null, null, new System.Action(() => 
            {
                _outgoingPageContainer.IsVisible = false;
            }));

            lock(_gate) {
                var temp = _outgoingPageContainer;
                _outgoingPageContainer = _incomingPageContainer;
                _incomingPageContainer = temp;
            }
        }

        async void HandleShowHideBottomBar(bool isVisible) {
            TopBarImage.IsVisible = _pasticheNavigation.CurrentModel.IsTopBarVisible;
            TopBarGrid.IsVisible = _pasticheNavigation.CurrentModel.IsTopBarVisible;
            // The bar is 52 tall; with Bounds.Height 640 it moves to y 588 when visible, and to y
            // 640, just below the bottom edge, when hidden.
            var newBottomBarRect = new Rectangle(0, isVisible ? (Bounds.Height - 52) : Bounds.Height, Bounds.Width, 52);

            await BottomBarView.LayoutTo(newBottomBarRect, 100, Easing.SinInOut);

            // On Windows only, the keyboard is dismissed after the bar moves.
            if (Device.OS == TargetPlatform.Windows)
            {
                DependencyService.Get<IKeyboardManager>().HideKeyboard();
            }
            BottomBarView.SetValue(AbsoluteLayout.LayoutBoundsProperty, newBottomBarRect);
        }

        private Rectangle GetPageRect(PastichePageModel model) {
            // Example on iOS with both bars shown and a height of 640: the area above the bottom
            // bar is 588, and after subtracting 70 the rectangle is (0, 70, width, 518). Windows
            // Phone measures from App.ScreenHeight and App.ScreenWidth instead of Bounds.
            var topBarHeight = model.IsTopBarVisible ? TOPBAR_HEIGHT : 0;
             var heightAboveBottomBar = (model.IsBottomBarVisible ? Xamarin.Forms.Device.OnPlatform<double>(Bounds.Height, Bounds.Height, App.ScreenHeight) - 52 : Xamarin.Forms.Device.OnPlatform<double>(Bounds.Height, Bounds.Height, App.ScreenHeight));
            var contentHeight = heightAboveBottomBar - topBarHeight;

            return new Rectangle(0, topBarHeight, Xamarin.Forms.Device.OnPlatform<double>(Bounds.Width, Bounds.Width, App.ScreenWidth), contentHeight);
        }

        async Task OnLeftTopBarButtonTapped() {
            // Left top-bar button acts as back. For three model types, the message that matches
            // the type is sent before leaving.
            var topPage = _pasticheNavigation.CurrentModel;
            if (topPage is ScheduleDetailsPageModel)
            {
                MessagingCenter.Send<ChromePage>(this, Messages.ReleaseImagesSDPM);
            }
            else if (topPage is AgeCheckpointPageModel)
            {
                MessagingCenter.Send<ChromePage>(this, Messages.ReleaseImagesACPM);
            }
            else if (topPage is NewVaccinationPageModel)
            {
                MessagingCenter.Send<ChromePage>(this, Messages.ReleaseImagesNVPM);
            }

            await NavigateBack();

            if (Device.OS == TargetPlatform.Windows)
            {
                DependencyService.Get<IKeyboardManager>().HideKeyboard();
            }
        }

        async Task OnRightTopBarButtonTapped() {
            // Right button toggles editing on IEditable models, then redraws the buttons; taps on
            // other models do nothing.
            var editableModel = _pasticheNavigation.CurrentModel as IEditable;
            if(editableModel != null) {
                if(editableModel.IsEditing) {
                    await editableModel.StopEditing();
                } else {
                    await editableModel.StartEditing();
                }

                await SetTopBarButtons();
            }
        }

        async void HandleEditStateChanged(object sender, EventArgs e) {
            await SetTopBarButtons();
        }

        /// <summary>
        /// Back is hidden while editing and otherwise follows CanNavigateBack. An editable model
        /// gets accept/"Done" text that is centred while editing, and edit/"Edit" text aligned to
        /// the start when not editing, with leading spaces on iOS. Models that are not editable get
        /// no image and empty text.
        /// </summary>
        async Task SetTopBarButtons() {
            var text = string.Empty;
            var canGoBack = _pasticheNavigation.CanNavigateBack;
            string imageSource = null;

            var editableModel = _pasticheNavigation.CurrentModel as IEditable;
            if(editableModel != null) {
                if(editableModel.IsEditing) {
                    canGoBack = false;
                } else {
                    if(_pasticheNavigation.CanNavigateBack) {
                        canGoBack = true;
                    }
                }

                if(editableModel.CanBeEdited) {
                    if(editableModel.IsEditing) {
                        if (Device.OS != TargetPlatform.Windows) TopBarRightButton.HorizontalTextAlignment = TextAlignment.Center;
                        imageSource = "accept.png";
                        text = "Done";
                        if (Device.OS == TargetPlatform.iOS) 
                            text = "Done";
                    } else {
                        if (Device.OS != TargetPlatform.Windows) TopBarRightButton.HorizontalTextAlignment = TextAlignment.Start;
                        imageSource = "edit.png";
                        text = "Edit";
                        if (Device.OS == TargetPlatform.iOS)
                            text = "  Edit";
                    }
                } else {
                    imageSource = null;
                }
            }

            TopBar.SetButtons(canGoBack, imageSource, text);
        }

        Task OnTabButtonTapped(int tabIndex) {
            // Tab indexes 0 to 3 map to home, profile list, lullabies and about; any other index
            // throws.
            switch(tabIndex) {
                case 0:
                    return this.NavigateTo<HomePageModel>();
                case 1:
                    return this.NavigateTo<ProfileListPageModel>();
                case 2:
                    return this.NavigateTo<LullabiesPageModel>();
                case 3:
                    return this.NavigateTo<AboutPageModel>();
                default:
                    throw new ArgumentOutOfRangeException("tabIndex");
            }
        }

        public async Task NavigateTo<TPageModel>(
            object parameter = null,
            object extra = null)
            where TPageModel : IViewModel {
            // Models derived from PastichePageModel are shown inside the frame; any other
            // IViewModel becomes a modal page.
            if(typeof(PastichePageModel).GetTypeInfo().IsAssignableFrom(typeof(TPageModel).GetTypeInfo())) {
                var result = _pasticheNavigation.NavigateTo<TPageModel>();

                if(result.NewPageCreated) {
                    // Only a newly created model gets this page as its Navigation and is loaded
                    // with the parameters; a reused model keeps its state.
                    _pasticheNavigation.CurrentModel.Navigation = this;

                    var loadableModel = _pasticheNavigation.CurrentModel as ILoadable;
                    if(loadableModel != null && result.NewPageCreated) {
                        await loadableModel.Load(parameter, extra);
                    }
                }

                // While a sync is running, the home page is asked again to show its loading
                // indicator.
                if (App.IsSyncing)
                {
                    MessagingCenter.Send<string, bool>("CloudService", "Home_ShowLoading", true);
                }

                if(result.NewPageCreated || result.StackChanged) {
                    // A stack change slides in from the right; a new page in the same stack
                    // dissolves. When neither flag is set, the page shown stays as it is.
                    await SetCurrentPage(result.StackChanged ? PageTransition.SlideFromRight : PageTransition.Dissolve);
                }

                // Same modal trimming as SetCurrentPage, done even when no transition happened.
                var minStackCount = Xamarin.Forms.Device.OnPlatform(0, 1, 1);
                while(Navigation.ModalStack.Count > minStackCount) {
                    await Navigation.PopModalAsync();
                }
            } else {
                // Modal path: the factory page's model gets this page as its Navigation and is
                // loaded before the push.
                var page = _pageFactory.CreateBoundPage<TPageModel>();
                ((page.BindingContext as IViewModel)).Navigation = this;
                var loadableModel = (page.BindingContext as ILoadable);
                if(loadableModel != null) {
                    await loadableModel.Load(parameter, extra);
                }

                NavigationPage.SetHasNavigationBar(page, false);
                // If a modal is open, the new page is stacked on the top modal's navigation;
                // otherwise it is wrapped in a NavigationPage, whose bar is hidden by
                // SetHasNavigationBar.
                if(Navigation.ModalStack.Count > 0) {
                    await Navigation.ModalStack[Navigation.ModalStack.Count - 1].Navigation.PushModalAsync(page);
                } else {
                    var navPage = new NavigationPage(page);
                    await Navigation.PushModalAsync(navPage);
                }
            }
        }

        public async Task NavigateBack() {
            // With no modals open, the navigator steps back and the previous page slides in from
            // the left.
            if(Navigation.ModalStack.Count == 0) {
                _pasticheNavigation.NavigateBack();
                await SetCurrentPage(PageTransition.SlideFromLeft);
            } else {
                await Navigation.PopModalAsync();
            }
        }

        protected override bool OnBackButtonPressed() {
            // Returning false on the home page leaves the hardware back press to the system.
            if(_pasticheNavigation.CurrentModel is HomePageModel) {
                return false;
            }

            // On the root page of another tab, back goes to home; on any other page, it goes back
            // one step. Returning true marks the press as handled.
            if(_pasticheNavigation.RootTypes.Contains(_pasticheNavigation.CurrentModel.GetType())) {
                this.NavigateTo<HomePageModel>();
            } else {
                NavigateBack();
            }

            return true;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // The alert shows while the setting is false; setting it to true afterwards keeps it
            // from showing again.
            if (!ZenvaNo.SaveTheDate.Helpers.Settings.NotUpToDateLatestVersion)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", "This app is not up to date with the latest NSW Immunisation Schedule. Download the ‘Save The Date To Vaccinate – NEW’ app from the App Store today.", "OK");
                    ZenvaNo.SaveTheDate.Helpers.Settings.NotUpToDateLatestVersion = true;
                });
            }

            // Android: unless cloud sign-in was cancelled, the account is retrieved. With no
            // logged-in user, the app shows an alert and replaces MainPage with SocialLoginPage;
            // with a user, it shows loading, sets IsSyncing and starts the upload.
            if (Xamarin.Forms.Device.RuntimePlatform == Device.Android)
            {
                if (!_cancelledCloudAuth) //if user didn't cancel the GDrive authentication screen, go ahead and retrieve the account, continue with the app, backup and restore. If not, continue the app normally
                {
                    await Xamarin.Forms.DependencyService.Get<ZenvaNo.SaveTheDate.Service.IAccountService>().Retrieve();

                    if (App.LoggedUser == null)
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            if (Xamarin.Forms.Device.RuntimePlatform == Device.iOS)
                            {
                                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Attention", "This app needs to make a backup and integrate with ICloud, please log in.", "OK");
                            }
                            else
                            {
                                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Attention", "This app needs to make a backup and integrate with Google Drive, please log in .", "OK");
                            }
                            Xamarin.Forms.Application.Current.MainPage = new SocialLoginPage();
                        });
                    }
                    else
                    {
                        MessagingCenter.Send<string, bool>("CloudService", "Home_ShowLoading", true);
                        App.IsSyncing = true;
                        Xamarin.Forms.DependencyService.Get<ZenvaNo.SaveTheDate.Service.ICloudService>().Upload();
                    } 
                }
            }
            else if(Xamarin.Forms.Device.RuntimePlatform == Device.iOS)
            {
                // iOS starts the loading indicator, sync flag and upload without retrieving an
                // account first.
                MessagingCenter.Send<string, bool>("CloudService", "Home_ShowLoading", true);
                App.IsSyncing = true;
                Xamarin.Forms.DependencyService.Get<ZenvaNo.SaveTheDate.Service.ICloudService>().Upload();
            }
        }
    }
}
