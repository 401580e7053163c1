// Stand-in for Plugin.Media (the phone's camera and gallery): the request waits for the device's
// answer `photo FILE`, the image the camera took or the gallery gave, or `cancel`, no photo.
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using StandIn;

namespace Plugin.Media
{
	public static class CrossMedia
	{
		public static MediaImplementation Current { get; } = new MediaImplementation();
	}

	public class MediaImplementation
	{
		public Task<MediaFile> TakePhotoAsync() => Ask("camera: take a photo");

		public Task<MediaFile> PickPhotoAsync() => Ask("gallery: pick a photo");

		static Task<MediaFile> Ask(string text)
		{
			var result = new TaskCompletionSource<MediaFile>();
			Phone.Ask(new Request { Kind = "photo", Text = text, OnAnswer = file => result.SetResult(file == "cancel" ? null : new MediaFile(System.IO.Path.GetFullPath(file))) });
			return result.Task;
		}
	}
}

namespace Plugin.Media.Abstractions
{
	public class MediaFile
	{
		public MediaFile(string path)
		{
			Path = path;
		}

		public string Path { get; }

		public Stream GetStream() => File.OpenRead(Path);
	}
}
