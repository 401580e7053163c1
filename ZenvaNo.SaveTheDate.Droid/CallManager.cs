/*
 * Places a phone call to the given number by starting an ACTION_CALL intent on the Forms context;
 * any exception is only logged.
 */
using System;
using Android.Content;
using Android.Net;
using Xamarin.Forms;

[assembly: Dependency(typeof(ZenvaNo.SaveTheDate.Droid.CallManager))]
namespace ZenvaNo.SaveTheDate.Droid
{
    public class CallManager : ICallManager
    {
        public void Call(string number)
        {
            try
            {
                // The number is escaped, so a # or other reserved character stays part of it.
                var uri = Android.Net.Uri.Parse(String.Format("tel:{0}", Android.Net.Uri.Encode(number)));
                Console.WriteLine("Request: " + number + ". Calling: " + uri.ToString());
                // ACTION_CALL dials directly rather than only opening the dialer with the number
                // filled in.
                var intent = new Intent(Intent.ActionCall, uri);
                Forms.Context.StartActivity(intent);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
    }
}
