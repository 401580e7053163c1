// Stand-in for Google.Apis.Drive.v2.Data (Google Drive API v2 client): the file metadata the app
// reads and writes; kept in the drive folder as JSON with the API's field names.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Google.Apis.Drive.v2.Data
{
	public class File
	{
		[JsonProperty("id")]
		public string Id { get; set; }

		[JsonProperty("title")]
		public string Title { get; set; }

		[JsonProperty("mimeType")]
		public string MimeType { get; set; }

		[JsonProperty("parents")]
		public IList<ParentReference> Parents { get; set; }

		[JsonProperty("explicitlyTrashed")]
		public bool? ExplicitlyTrashed { get; set; }

		[JsonProperty("trashedDate")]
		public DateTime? TrashedDate { get; set; }
	}

	public class ParentReference
	{
		[JsonProperty("id")]
		public string Id { get; set; }
	}

	public class FileList
	{
		[JsonProperty("items")]
		public IList<File> Items { get; set; }
	}
}
