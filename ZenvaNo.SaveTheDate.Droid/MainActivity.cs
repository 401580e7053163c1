/*
 * Android entry activity that fixes portrait orientation, initialises Xamarin.Forms, the gesture
 * and Flurry libraries and global exception logging, then starts the shared App, passing an
 * integer id when the launching intent carries a non-zero "Extra" value. After LoadApplication,
 * RegisterComponents builds an Autofac container and hands it to the running App. It then stores
 * the screen size in density-independent units on static App fields and keeps the activity in
 * AndroidUtils.Context.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Xamarin.Forms;
using Autofac;
using Xamarin.Forms.Platform.Android;
using System.IO;
using System.Reflection;
using Java.IO;
using Google.Apis.Drive.v2;
using ICSharpCode.SharpZipLib.Zip;
using Google.Apis.Drive.v2.Data;
using Android;
using Java.Util;
using Flurry.Analytics;
using Android.Provider;

namespace ZenvaNo.SaveTheDate.Droid
{
    [Activity(Label = "Save The Date To Vaccinate", Icon = "@drawable/icon", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, WindowSoftInputMode = Android.Views.SoftInput.AdjustPan)]
    public class MainActivity : FormsApplicationActivity
    {

        /// <summary>
        /// Attached to AppDomain.UnhandledException in OnCreate so unhandled exceptions reach
        /// Analytics.LogError.
        /// </summary>
        void HandleExceptions(object sender, UnhandledExceptionEventArgs e)
        {
            Analytics.LogError((Exception)e.ExceptionObject);
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
           
            RequestedOrientation = ScreenOrientation.Portrait;

            Forms.Init(this, bundle);


            MR.Gestures.Android.Settings.LicenseKey = "YOUR_MR_GESTURES_LICENSE_KEY";
            FlurryAgent.Init(this, "YOUR_FLURRY_API_KEY");
            
            // Log any unhandled exception to analytics
            AppDomain.CurrentDomain.UnhandledException += HandleExceptions;
            // Copies each view's non-blank StyleId into the native ContentDescription, so the id
            // is visible on the native view.
            Forms.ViewInitialized += (object sender, ViewInitializedEventArgs e) =>
            {
                if (!string.IsNullOrWhiteSpace(e.View.StyleId))
                {
                    e.NativeView.ContentDescription = e.View.StyleId;
                }
            };

            if (bundle != null)
            {
                var test = bundle.GetInt("Extra");
            }
            // An intent without "Extra", or with 0, yields 0, and App is then started with null.
            var id = Intent.GetIntExtra("Extra", 0);

            if (id != 0)
            {
                LoadApplication(new App(id));
            }
            else
            {
                LoadApplication(new App(null));
            }
            // Must follow LoadApplication, because RegisterComponents casts Application.Current to
            // App to hand over the container.
            RegisterComponents();

            var metrics = this.Resources.DisplayMetrics;
            App.ScreenWidth = ConvertPixelsToDp(metrics.WidthPixels);
            App.ScreenHeight = ConvertPixelsToDp(metrics.HeightPixels);

			AndroidUtils.Context = this;
        }
		
        private void RegisterComponents()
        {
            var builder = new ContainerBuilder();
            // SQLiteDatabase serves IRepository; every type in App's assembly is then registered
            // as itself.
            builder.RegisterType<SQLiteDatabase>().As<IRepository>();

            // Default registration.
            builder.RegisterAssemblyTypes(typeof(App).Assembly);

            // Build container so Xamarin forms can resolve them.
            ((App)Xamarin.Forms.Application.Current).SetContainer(builder.Build());
        }

        private int ConvertPixelsToDp(float pixelValue)
        {
            // Divides by the density factor and truncates, e.g. 1080 pixels at density 3.0 gives
            // 360 dp.
            return (int)((pixelValue) / Resources.DisplayMetrics.Density);
        }
        
        protected override void OnStart()
        {
            base.OnStart();
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
