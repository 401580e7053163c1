// Stand-in for Java.IO.FileDescriptor (Mono.Android): an open file of the app package, as an
// AssetFileDescriptor hands it to the MediaPlayer.
namespace Java.IO
{
	public class FileDescriptor
	{
		internal FileDescriptor(string path) { Path = path; }

		/// <summary>The file on the phone it stands for.</summary>
		internal string Path { get; }
	}
}
