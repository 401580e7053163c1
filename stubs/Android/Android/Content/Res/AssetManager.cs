// Stand-in for Android.Content.Res.AssetManager and AssetFileDescriptor (Mono.Android): reads the
// app package's Assets folder, which the Droid project copies next to its assembly.
using System;
using System.IO;
using System.Linq;

namespace Android.Content.Res
{
	public class AssetManager
	{
		readonly string _root;

		internal AssetManager(string root) { _root = root; }

		internal string PathOf(string path)
		{
			var full = System.IO.Path.Combine(_root, path);
			if (!File.Exists(full))
				throw new FileNotFoundException(path, path);
			return full;
		}

		/// <summary>The file names in an asset folder (an empty list for a missing one).</summary>
		public string[] List(string path)
		{
			var dir = System.IO.Path.Combine(_root, path);
			if (!Directory.Exists(dir))
				return new string[0];
			return Directory.GetFiles(dir).Select(System.IO.Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToArray();
		}

		public AssetFileDescriptor OpenFd(string fileName)
		{
			var full = PathOf(fileName);
			return new AssetFileDescriptor(new Java.IO.FileDescriptor(full), 0, new FileInfo(full).Length);
		}
	}

	public class AssetFileDescriptor
	{
		internal AssetFileDescriptor(Java.IO.FileDescriptor fileDescriptor, long startOffset, long length)
		{
			FileDescriptor = fileDescriptor;
			StartOffset = startOffset;
			Length = length;
		}

		public Java.IO.FileDescriptor FileDescriptor { get; }
		public long StartOffset { get; }
		public long Length { get; }

		/// <summary>The stand-in holds no open file, so there is nothing to release.</summary>
		public void Close() { }
	}
}

namespace Android.Content
{
	public partial class Context
	{
		/// <summary>The folder of the app package on the phone: where the app's assembly lies.</summary>
		internal string PackageDir => System.IO.Path.GetDirectoryName(GetType().Assembly.Location);

		public Res.AssetManager Assets => new Res.AssetManager(System.IO.Path.Combine(PackageDir, "Assets"));
	}
}
