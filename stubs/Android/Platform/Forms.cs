// Stand-in for Xamarin.Forms.Platform.Android's Forms class: Init plays the Android platform for
// Xamarin.Forms on the phone stand-in (platform services, device info, system resources).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using StandIn;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
	public static class Forms
	{
		/// <summary>The activity Forms was started with.</summary>
		public static Context Context { get; private set; }

		public static bool IsInitialized { get; private set; }

		/// <summary>Raised for each native view made for a Forms view.</summary>
		public static event EventHandler<Xamarin.Forms.Platform.Android.ViewInitializedEventArgs> ViewInitialized;

		internal static void OnViewInitialized(VisualElement view, Android.Views.View nativeView)
		{
			ViewInitialized?.Invoke(view, new Xamarin.Forms.Platform.Android.ViewInitializedEventArgs { View = view, NativeView = nativeView });
		}

		/// <summary>A fresh phone: Forms forgets the last app (its context, handlers, messages and services).</summary>
		internal static void Reset()
		{
			Context = null;
			ViewInitialized = null;
			IsInitialized = false;
			Android.App.Application.Context = null;
			Application.Current = null;
			typeof(MessagingCenter).GetMethod("ClearSubscribers", BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance).Invoke(MessagingCenter.Instance, null);
			((System.Collections.IDictionary)typeof(DependencyService).GetField("DependencyImplementations", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
		}

		public static void Init(Context activity, Bundle bundle)
		{
			Context = activity;
			Android.App.Application.Context = Android.App.Application.Context ?? activity;
			Device.PlatformServices = new AndroidPlatformServices();
			Device.Info = new AndroidDeviceInfo();
			DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
			Ticker.SetDefault(new PhoneTicker());
			IsInitialized = true;
		}

		class SystemResourcesProvider : ISystemResourcesProvider
		{
			public IResourceDictionary GetSystemResources() => new ResourceDictionary();
		}

		class AndroidDeviceInfo : DeviceInfo
		{
			/// <summary>
			/// These are fixed values; the real platform reads the sizes and density from the
			/// device's display.
			/// </summary>
			public override Size PixelScreenSize => new Size(1080, 1920);
			public override Size ScaledScreenSize => new Size(360, 640);
			public override double ScalingFactor => 3;
		}

		/// <summary>No animation runs on the phone stand-in: animations end at once.</summary>
		class PhoneTicker : Ticker
		{
			protected override void EnableTimer() { }
			protected override void DisableTimer() { }
			public override bool SystemEnabled => false;
		}

		class AndroidPlatformServices : IPlatformServices
		{
			public bool IsInvokeRequired => !Phone.Ui.IsUiThread;

			public string RuntimePlatform => Device.Android;

			/// <summary>
			/// This is always Light; the real platform reads it from the device's night-mode
			/// setting.
			/// </summary>
			public OSAppTheme RequestedTheme => OSAppTheme.Light;

			public void BeginInvokeOnMainThread(Action action)
			{
				Phone.Ui.Post(action);
			}

			public Ticker CreateTicker() => new PhoneTicker();

			public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

			public string GetHash(string input) => GetMD5Hash(input);

			public string GetMD5Hash(string input)
			{
				using (var md5 = System.Security.Cryptography.MD5.Create())
				{
					var bytes = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(input));
					return BitConverter.ToString(bytes).Replace("-", "").ToLowerInvariant();
				}
			}

			public Color GetNamedColor(string name) => Color.Default;

			public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
			{
				switch (size)
				{
					case NamedSize.Micro: return 10;
					case NamedSize.Small: return 14;
					case NamedSize.Large: return 22;
					case NamedSize.Title: return 24;
					default: return 18;
				}
			}

			public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
				=> Xamarin.Forms.Platform.Android.Platform.GetNativeSize(view, widthConstraint, heightConstraint);

			public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
				=> Task.FromResult<Stream>(null);

			/// <summary>
			/// This throws, where the real platform hands back the app's isolated storage.
			/// </summary>
			public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

			/// <summary>
			/// This only prints an event; the real platform starts an activity to view the URI.
			/// </summary>
			public void OpenUriAction(Uri uri) => Phone.Event("browser opens " + uri);

			public void QuitApplication() => Phone.Event("app quits");

			public void StartTimer(TimeSpan interval, Func<bool> callback)
			{
				Timer timer = null;
				timer = new Timer(_ => Phone.Ui.Post(() =>
				{
					if (!callback()) timer.Dispose();
				}), null, interval, interval);
			}
		}
	}
}

namespace Xamarin.Forms.Platform.Android
{
	public class ViewInitializedEventArgs : EventArgs
	{
		public VisualElement View { get; internal set; }
		public global::Android.Views.View NativeView { get; internal set; }
	}
}
