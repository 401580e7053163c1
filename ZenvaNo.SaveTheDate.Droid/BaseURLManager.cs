/*
 * Supplies the Android asset folder URL as the base address through the Xamarin.Forms dependency
 * service.
 */
using Android.Net;
using Xamarin.Auth;
using Android.Content;
using Android.App;

[assembly: Xamarin.Forms.Dependency(typeof(ZenvaNo.SaveTheDate.Droid.BaseURLManager))]
namespace ZenvaNo.SaveTheDate.Droid
{
    public class BaseURLManager : IBaseURL
    {
        public string Get()
        {
            return "file:///android_asset/";
        }
    }
}
