/*
 * Sets up the Xamarin.Forms application. The constructor registers IAccountService and
 * ICloudService, runs ApplicationBag.Initialise, and then chooses the first page through LoadPage.
 * LoadPage builds one command that shows the one-time update alerts and then installs a
 * ChromePage. That page's factories resolve types through the Autofac container passed to
 * SetContainer. The command runs at once if the disclaimer was accepted; otherwise it is handed to
 * DisclaimerPage. Static members hold shared settings, the signed-in account, screen size and
 * OAuth endpoints, and the lifecycle overrides pass start, sleep and resume to IAdjustSession.
 */
using System;
using System.Reflection;
using Xamarin.Forms;
using Autofac;
using ZenvaNo.SaveTheDate.Service;
using Xamarin.Auth;
using ZenvaNo.SaveTheDate.Helpers;

namespace ZenvaNo.SaveTheDate
{
    public class App:Application
    {
        public const string googleClientId = "google-client-id.apps.googleusercontent.com";
        public const string googleSecret = "";
        private readonly object parameter;
        
        public App(object parameter = null)
        {
            // Stored before LoadPage runs, because the command built there passes it on to
            // ChromePage.
            this.parameter = parameter;

            DependencyService.Register<IAccountService>();
            DependencyService.Register<ICloudService>();

            ApplicationBag.Initialise();

            // If the disclaimer is already accepted, LoadPage has set MainPage by this point;
            // IsSyncing is cleared only after that.
            LoadPage();
            IsSyncing = false;
        }

        public static readonly string appName = "ZenvaNo";
        public static readonly string folderName = "NSW App";
        public static readonly string backupFileName = "backup.nswfile";
        public static readonly string backupFileNameiOS = "backup.json";
        public static readonly string backupZipName = "backup.nswfile";
        public static readonly string backupZipContentType = "application/octet-stream";
        public static readonly string zipPassword = "ZIP_PASSWORD_PLACEHOLDER";
        public static readonly string aesSecureKey = "AES_KEY_PLACEHOLDER_32_CHARS_XXX";
        public static readonly string aesSecureIV = "AES_IV_PLACEHLDR";
        
        public static DeviceType AppDeviceType;
        public static double pixelScale;


        /// <summary>
        /// Kept as a field so that DisclaimerPage holds the same command that the accepted path
        /// executes directly.
        /// </summary>
        Xamarin.Forms.Command _savedCommand;
        public void LoadPage(bool cancelledCloudAuth = false)
        {
            _savedCommand = new Command(async (c) => 
            {
                // On this path MainPage is still the DisclaimerPage, so the alerts are awaited on
                // it before MainPage is replaced.
                if(!Settings.DisclaimerAccepted)
                {
						// The flag is set right after the alert, so the out-of-date notice appears
						// at most once for the stored settings.
						if (!Settings.NotUpToDateLatestVersion)
						{
							await MainPage.DisplayAlert("", "This app is not up to date with the latest NSW Immunisation Schedule. Download the ‘Save The Date To Vaccinate – NEW’ app from the App Store today.", "OK");
							Settings.NotUpToDateLatestVersion = true;
						}

						// Exactly one of the two "What is new" texts is shown, chosen by whether
						// the upgrade reported success.
						if (Settings.UpgradeSuccessful) {
							await MainPage.DisplayAlert("What is new", "This app has been updated based on user feedback. You can now create profiles for adolescents and adults, manually add vaccines, link directly to disease information and listen to an expanded range of sound tracks.\u2028Data from existing profiles has automatically migrated to this new version of the app, with the exception of profile photos. You can add or take a new profile picture by editing an individual profile.", "OK");
						} else {
							await MainPage.DisplayAlert("What is new", "This app has been updated based on user feedback. Some users with older versions of the app may experience issues with data transferring to this latest version. If you think that this may apply to you, please manually recreate your child’s profile to ensure reminders are up to date. ZenvaNo apologises for any inconvenience caused and thanks users who provided comments about this issue. You can now create profiles for adolescents and adults, manually add vaccines, link directly to disease information and listen to an expanded range of sound tracks.", "OK");
						}
                        // Set only after the alerts finish, so later LoadPage calls skip the
                        // alerts and go straight to ChromePage.
                        Settings.DisclaimerAccepted = true;
                }
                
                // Both factories read _container when they are invoked, not when they are created,
                // so SetContainer must have run before a page is resolved.
                var factory = new PastichePageFactory((type)=>{return _container.Resolve(type);});
                MainPage = new ChromePage(factory,new PageFactory((type)=>{return _container.Resolve(type);}),parameter,cancelledCloudAuth);
            });

            if(!Settings.DisclaimerAccepted)
            {
                MainPage = new DisclaimerPage(_savedCommand);
            }
            else
            {
                // No await is reached on this path, so the async command sets MainPage
                // synchronously within this call.
                this._savedCommand.Execute(null);
            }
        }

        /// <summary>
        /// Backed by Application.Current.Properties under the key "LoggedUser". Returns null until
        /// a value is stored; a stored value that is not an Account makes the cast throw.
        /// </summary>
        public static Account LoggedUser
        {
            get
            {
                if (Application.Current.Properties.ContainsKey("LoggedUser"))
                {
                    return (Account)Application.Current.Properties["LoggedUser"];
                }
                else {
                    return null;
                }
            }
            set
            {
                Application.Current.Properties["LoggedUser"] = value;
            }
        }

        public static string iCloudUrl { get; set; }

        public static bool IsSyncing { get; set; }
        /// <summary>
        /// The ?. skips the call when DependencyService supplies no IAdjustSession. Start and
        /// resume both call OnResume, and sleep calls OnPause.
        /// </summary>
        protected override void OnStart()
        {
            DependencyService.Get<IAdjustSession>()?.OnResume();
        }
        protected override void OnSleep()
        {
            DependencyService.Get<IAdjustSession>()?.OnPause();
        }
        protected override void OnResume()
        {
            DependencyService.Get<IAdjustSession>()?.OnResume();
        }

		#region 依赖注入
		/// <summary>
		/// 依赖注入容器
		/// </summary>
		IContainer _container;
        /// <summary>
        /// 设置依赖注入容器
        /// </summary>
        /// <param name="container">依赖注入容器</param>
        public void SetContainer(IContainer container)
        {
            // Must be called before Resolve or the page factories are used, since both read
            // _container directly.
            _container = container;
        }

        /// <summary>
        /// 解析服务
        /// </summary>
        /// <param name="serviceType">服务类</param>
        /// <returns>返回实例</returns>
        public static object Resolve(Type serviceType)
        {
            // Casts Current to App, so this works only while the running Application is this
            // class.
            return ((App)Current)._container.Resolve(serviceType);
        }
        ///<summary>
        ///解析服务
        ///</summary>
        ///<typeparam name="TService">服务类</typeparam>
        ///<returns>返回实例</returns>
        public static TService Resolve<TService>()
        {
            return ((App)Current)._container.Resolve<TService>();
        }
		#endregion
		#region 其它属性
		/// <summary>
		/// 屏幕宽度
		/// </summary>
		public static double ScreenWidth { get; set; }
		/// <summary>
		/// 屏幕高度
		/// </summary>
		public static double ScreenHeight { get; set; }

        public static readonly Uri googleOAuth = new Uri("https://accounts.google.com/o/oauth2/auth");
        public static readonly Uri googleAccessTokenUrl = new Uri("https://www.googleapis.com/oauth2/v4/token");
        public static readonly Uri googleRedirect = new Uri("com.googleusercontent.apps.google-client-id:/oauth2redirect");
        public static readonly Uri googleRequestUrl = new Uri("https://www.googleapis.com/oauth2/v2/userinfo");
		public static readonly string HockeyAppId = "HOCKEYAPP_APP_ID";
		#endregion
	}

    [AttributeUsage(AttributeTargets.Field)]
    public class AdjustIdAttribute : Attribute
    {
        public AdjustIdAttribute(string id)
        {
            Id = id;
        }
        public string Id { get; set; }
        /// <summary>
        /// Reads the AdjustIdAttribute on the AdjustEventName field whose name equals
        /// name.ToString(), and returns null if that field has no attribute. The name must be a
        /// named enum member for the field lookup to find it.
        /// </summary>
        public static string GetId(AdjustEventName name)
        {
            return typeof(AdjustEventName)
            .GetRuntimeField(name.ToString())
            .GetCustomAttribute<AdjustIdAttribute>()?.Id;
        }
    }
}
