// Stand-in for PCLStorage: FileSystem.Current.LocalStorage is the app's storage folder on the phone.
using System.Threading.Tasks;
using StandIn;

namespace PCLStorage
{
	/// <summary>A folder on the phone.</summary>
	public interface IFolder
	{
		string Path { get; }

		Task<IFolder> GetFolderAsync(string name);
	}

	/// <summary>The phone's file system.</summary>
	public interface IFileSystem
	{
		/// <summary>The app's storage folder (<see cref="Phone.DataDir"/>).</summary>
		IFolder LocalStorage { get; }
	}

	public static class FileSystem
	{
		public static IFileSystem Current { get; } = new PhoneFileSystem();

		class PhoneFileSystem : IFileSystem
		{
			public IFolder LocalStorage => new Folder(Phone.DataDir);
		}

		class Folder : IFolder
		{
			public Folder(string path) { Path = System.IO.Path.GetFullPath(path); }

			public string Path { get; }

			public Task<IFolder> GetFolderAsync(string name) => Task.FromResult<IFolder>(new Folder(System.IO.Path.Combine(Path, name)));
		}
	}
}
