// Stand-in for Google.Apis.Drive.v2.DriveService (Google Drive API v2 client): the Files requests
// CloudService makes, served from the folder that stands for the user's cloud drive
// (StandIn.Phone.DriveDir: <id>.json holds a file's metadata, <id> its content). Queries are the
// "and"-joined clauses CloudService builds. When the folder cannot be read or written, requests
// fail as they would without a network.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Google.Apis.Download;
using Google.Apis.Services;
using Google.Apis.Upload;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using StandIn;
using File = Google.Apis.Drive.v2.Data.File;

namespace Google.Apis.Drive.v2
{
	/// <summary>
	/// Each request holds only its arguments until it is executed; then ExecuteAsync, DownloadAsync
	/// or UploadAsync calls the static Drive helper off the UI thread, where folder IO failures
	/// become HttpRequestException, and uploads and downloads report any failure in their progress
	/// rather than throwing.
	/// </summary>
	public class DriveService
	{
		/// <summary>
		/// The initializer is ignored here, unlike the real service, which takes its credentials
		/// and application name from it.
		/// </summary>
		public DriveService(BaseClientService.Initializer initializer)
		{
			Files = new FilesResource();
		}

		public FilesResource Files { get; }

		public static class Scope
		{
			public const string Drive = "https://www.googleapis.com/auth/drive";
			public const string DriveAppdata = "https://www.googleapis.com/auth/drive.appdata";
			public const string DriveFile = "https://www.googleapis.com/auth/drive.file";
		}
	}

	public class FilesResource
	{
		internal FilesResource() { }

		public ListRequest List() => new ListRequest();
		public GetRequest Get(string fileId) => new GetRequest(fileId);
		public InsertRequest Insert(File body) => new InsertRequest(body);
		public InsertMediaUpload Insert(File body, Stream stream, string contentType) => new InsertMediaUpload(body, stream, contentType);
		public UpdateMediaUpload Update(File body, string fileId, Stream stream, string contentType) => new UpdateMediaUpload(body, fileId, stream, contentType);
		/// <summary>Nothing is deleted until the request is executed.</summary>
		public DeleteRequest Delete(string fileId) => new DeleteRequest(fileId);

		public class ListRequest
		{
			public string Q { get; set; }

			public Task<Data.FileList> ExecuteAsync() => Drive.Run(() =>
			{
				var match = Drive.Query(Q);
				// All matches come back in a single list ordered by id, without the paging
				// (maxResults and nextPageToken) that the real service uses.
				return new Data.FileList { Items = Drive.All().Where(match).ToList() };
			});
		}

		public class GetRequest
		{
			readonly string _id;
			internal GetRequest(string id) { _id = id; }

			public MediaDownloader MediaDownloader { get; } = new MediaDownloader();

			public Task<File> ExecuteAsync() => Drive.Run(() => Drive.Read(_id));

			/// <summary>Writes the file's content to stream; the outcome is reported through MediaDownloader.</summary>
			public Task<IDownloadProgress> DownloadAsync(Stream stream) => Phone.Ui.Outside(() =>
			{
				Progress progress;
				try
				{
					var content = Drive.Reach(() => { Drive.Read(_id); return System.IO.File.ReadAllBytes(Drive.PathOf(_id)); });
					stream.Write(content, 0, content.Length);
					MediaDownloader.Report(new Progress { Status = DownloadStatus.Downloading, BytesDownloaded = content.Length });
					progress = new Progress { Status = DownloadStatus.Completed, BytesDownloaded = content.Length };
				}
				catch (Exception e)
				{
					progress = new Progress { Status = DownloadStatus.Failed, Exception = e };
				}
				MediaDownloader.Report(progress);
				return (IDownloadProgress)progress;
			});

			class Progress : IDownloadProgress
			{
				public DownloadStatus Status { get; set; }
				public long BytesDownloaded { get; set; }
				public Exception Exception { get; set; }
			}
		}

		public class InsertRequest
		{
			readonly File _body;
			internal InsertRequest(File body) { _body = body; }

			/// <summary>The fields the response carries (all when null).</summary>
			public string Fields { get; set; }

			public Task<File> ExecuteAsync() => Drive.Run(() => Drive.Project(Drive.Write(_body, null), Fields));
		}

		/// <summary>An upload of content; failures are reported by the progress it returns, not thrown.</summary>
		public abstract class MediaUpload
		{
			readonly Stream _stream;
			readonly string _contentType;

			internal MediaUpload(Stream stream, string contentType)
			{
				_stream = stream;
				_contentType = contentType;
			}

			public string Fields { get; set; }

			public File ResponseBody { get; private set; }

			internal abstract File Store(byte[] content, string contentType);

			public Task<IUploadProgress> UploadAsync() => Phone.Ui.Outside(() =>
			{
				try
				{
					var content = new MemoryStream();
					_stream.CopyTo(content);
					ResponseBody = Drive.Reach(() => Drive.Project(Store(content.ToArray(), _contentType), Fields));
					return (IUploadProgress)new Progress { Status = UploadStatus.Completed, BytesSent = content.Length };
				}
				catch (Exception e)
				{
					return new Progress { Status = UploadStatus.Failed, Exception = e };
				}
			});

			class Progress : IUploadProgress
			{
				public UploadStatus Status { get; set; }
				public long BytesSent { get; set; }
				public Exception Exception { get; set; }
			}
		}

		public class InsertMediaUpload : MediaUpload
		{
			readonly File _body;
			internal InsertMediaUpload(File body, Stream stream, string contentType) : base(stream, contentType) { _body = body; }

			internal override File Store(byte[] content, string contentType)
			{
				_body.MimeType = _body.MimeType ?? contentType;
				return Drive.Write(_body, content);
			}
		}

		public class UpdateMediaUpload : MediaUpload
		{
			readonly File _body;
			readonly string _id;
			internal UpdateMediaUpload(File body, string id, Stream stream, string contentType) : base(stream, contentType) { _body = body; _id = id; }

			internal override File Store(byte[] content, string contentType)
			{
				var file = Drive.Read(_id);
				file.Title = _body.Title ?? file.Title;
				file.Parents = _body.Parents ?? file.Parents;
				file.MimeType = _body.MimeType ?? contentType;
				return Drive.Write(file, content);
			}
		}

		public class DeleteRequest
		{
			readonly string _id;
			internal DeleteRequest(string id) { _id = id; }

			/// <summary>Removes the file's metadata and content; an unknown id fails as not found.</summary>
			public Task<string> ExecuteAsync() => Drive.Run(() =>
			{
				Drive.Read(_id);
				System.IO.File.Delete(Drive.PathOf(_id));
				System.IO.File.Delete(Drive.PathOf(_id) + ".json");
				return string.Empty;
			});
		}
	}

	public class MediaDownloader
	{
		internal MediaDownloader() { }

		public event Action<IDownloadProgress> ProgressChanged;

		internal void Report(IDownloadProgress progress) => ProgressChanged?.Invoke(progress);
	}

	/// <summary>The drive folder, as the service sees it.</summary>
	static class Drive
	{
		/// <summary>Runs a request on a worker thread, as the network would.</summary>
		public static Task<T> Run<T>(Func<T> request) => Phone.Ui.Outside(() => Reach(request));

		/// <summary>Runs a request here; a folder that cannot be reached fails it.</summary>
		public static T Reach<T>(Func<T> request)
		{
			try { return request(); }
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
			{
				throw new HttpRequestException("The drive cannot be reached", e);
			}
		}

		public static string PathOf(string id) => Path.Combine(Phone.DriveDir, id);

		public static File Read(string id)
		{
			var path = PathOf(id) + ".json";
			if (id.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || !System.IO.File.Exists(path))
			{
				if (!Directory.Exists(Phone.DriveDir))
					throw new DirectoryNotFoundException(Phone.DriveDir);
				throw new GoogleApiException("drive", "File not found: " + id) { HttpStatusCode = HttpStatusCode.NotFound };
			}
			return JsonConvert.DeserializeObject<File>(System.IO.File.ReadAllText(path));
		}

		public static IEnumerable<File> All()
		{
			return Directory.GetFiles(Phone.DriveDir, "*.json").OrderBy(p => p, StringComparer.Ordinal)
				.Select(p => JsonConvert.DeserializeObject<File>(System.IO.File.ReadAllText(p))).ToList();
		}

		/// <summary>Stores the metadata (a new file gets an id, and the root as parent) and the content when given.</summary>
		public static File Write(File file, byte[] content)
		{
			if (!Directory.Exists(Phone.DriveDir))
				throw new DirectoryNotFoundException(Phone.DriveDir);
			file.Id = file.Id ?? Guid.NewGuid().ToString("N");
			file.Parents = file.Parents ?? new List<Data.ParentReference> { new Data.ParentReference { Id = "root" } };
			if (content != null)
				System.IO.File.WriteAllBytes(PathOf(file.Id), content);
			System.IO.File.WriteAllText(PathOf(file.Id) + ".json", JsonConvert.SerializeObject(file, Formatting.Indented));
			return file;
		}

		/// <summary>Only the named fields, as the service answers when fields are asked for.</summary>
		public static File Project(File file, string fields)
		{
			if (fields == null)
				return file;
			// Only plain top-level names are matched, so a nested selection such as parents(id),
			// which the real service accepts, drops that field here.
			var names = fields.Split(',').Select(f => f.Trim()).ToList();
			var all = JObject.FromObject(file);
			foreach (var property in all.Properties().ToList())
				if (!names.Contains(property.Name))
					property.Remove();
			return all.ToObject<File>();
		}

		static readonly Regex AndOutsideQuotes = new Regex(@"\s+and\s+(?=(?:[^']*'[^']*')*[^']*$)", RegexOptions.IgnoreCase);
		static readonly Regex InParents = new Regex(@"^'(?<id>[^']*)'\s+in\s+parents$");
		static readonly Regex Compare = new Regex(@"^(?<field>\w+)\s*=\s*(?:'(?<text>[^']*)'|(?<flag>true|false))$");

		/// <summary>A test for the query; a clause it does not know is refused as the service refuses it.</summary>
		public static Func<File, bool> Query(string q)
		{
			var tests = new List<Func<File, bool>>();
			// Only clauses joined by "and" in the four forms below are understood; the real
			// service also takes or, not, contains and other operators, which fail here as an
			// invalid query.
			foreach (var clause in AndOutsideQuotes.Split(q?.Trim() ?? "").Where(c => c.Length > 0))
			{
				var parents = InParents.Match(clause);
				var compare = Compare.Match(clause);
				if (parents.Success)
				{
					var id = parents.Groups["id"].Value;
					tests.Add(f => f.Parents != null && f.Parents.Any(p => p.Id == id));
				}
				else if (compare.Success && compare.Groups["field"].Value == "title" && compare.Groups["text"].Success)
				{
					var text = compare.Groups["text"].Value;
					tests.Add(f => f.Title == text);
				}
				else if (compare.Success && compare.Groups["field"].Value == "mimeType" && compare.Groups["text"].Success)
				{
					var text = compare.Groups["text"].Value;
					tests.Add(f => f.MimeType == text);
				}
				else if (compare.Success && compare.Groups["field"].Value == "trashed" && compare.Groups["flag"].Success)
				{
					var trashed = compare.Groups["flag"].Value == "true";
					tests.Add(f => (f.ExplicitlyTrashed == true || f.TrashedDate != null) == trashed);
				}
				else
					throw new GoogleApiException("drive", "Invalid query: " + clause) { HttpStatusCode = HttpStatusCode.BadRequest };
			}
			return f => tests.All(t => t(f));
		}
	}
}
