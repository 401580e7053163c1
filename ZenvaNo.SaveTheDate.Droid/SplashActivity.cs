/*
 * Launcher activity with the splash theme that starts MainActivity at once, passing on its integer
 * "Extra", which is 0 when absent.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace ZenvaNo.SaveTheDate.Droid
{
    /// <summary>
    /// NoHistory removes the splash from the back stack, so Back from MainActivity does not return
    /// to it.
    /// </summary>
    [Activity(Label = "Save The Date To Vaccinate", MainLauncher = true, Theme = "@style/SplashTheme", NoHistory = true, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class SplashActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            var extra = Intent.GetIntExtra("Extra", 0);
            var extras = new Bundle();
            extras.PutInt("Extra", extra);

            var intent = new Intent(this, typeof(MainActivity));
            intent.PutExtras(extras);
            StartActivity(intent);
        }
    }
}
