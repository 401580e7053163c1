/*
 * Loads a schedule from a JSON file embedded in the assembly, picked by age group and, on Windows,
 * a WP_ variant, then deserializes it through RootObject and returns its checkpoints.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.IO;
using System.Reflection;

namespace ZenvaNo.SaveTheDate
{
	public class ScheduleDownloader
	{
		/// <summary>
		/// Nothing is awaited, so the task is already complete when returned.
		/// </summary>
		public async Task<IList<AgeCheckpoint>> Download(AgeGroup ageGroup)
		{
			Assembly assembly = typeof(ScheduleDownloader).GetTypeInfo().Assembly;
			// Stream.Null remains when the group matches none of the three branches; reading it
			// yields an empty string.
			Stream stream = Stream.Null;
			if (ageGroup == AgeGroup.Child)
			{
                if (Xamarin.Forms.Device.OS == Xamarin.Forms.TargetPlatform.Windows)
                {
					stream = assembly.GetManifestResourceStream ("ZenvaNo.SaveTheDate.WP_childschedule.json");
                }else {
                	stream = assembly.GetManifestResourceStream ("ZenvaNo.SaveTheDate.childschedule.json");
				}
			}
			if (ageGroup == AgeGroup.Adolescent)
			{
                if (Xamarin.Forms.Device.OS == Xamarin.Forms.TargetPlatform.Windows)
                {
					stream = assembly.GetManifestResourceStream ("ZenvaNo.SaveTheDate.WP_adolescentSchedule.json");
                }else {
                	stream = assembly.GetManifestResourceStream ("ZenvaNo.SaveTheDate.adolescentSchedule.json");
				}
			}
			if (ageGroup == AgeGroup.Adult)
			{
                if (Xamarin.Forms.Device.OS == Xamarin.Forms.TargetPlatform.Windows)
                {
					// Adult maps to the pregnancy schedule resources.
					stream = assembly.GetManifestResourceStream ("ZenvaNo.SaveTheDate.WP_PregnantSchedule.json");
				}else {
					stream = assembly.GetManifestResourceStream ("ZenvaNo.SaveTheDate.PregnantSchedule.json");
				}
			}
			string json = "";
			// GetManifestResourceStream returns null for an unknown resource name, which leaves
			// json empty.
			if (stream != null) {
				using (var reader = new StreamReader(stream))
				{
					json = reader.ReadToEnd();
				}
			}
			RootObject rootObject = JsonConvert.DeserializeObject<RootObject> (json);
			return rootObject.AgeCheckpoints;
		}
	}
}
