using System.Collections.Generic;

namespace ZenvaNo.SaveTheDate
{
	/// <summary>
	/// One checkpoint of a profile's schedule in the schedule list. The images come from the page
	/// model's shared list.
	/// </summary>
	public class AgeCheckpointListItemModel
	{
		readonly IList<object> _resourceRefs;

		public AgeCheckpointListItemModel(AgeCheckpoint ageCheckpoint, ref IList<object> resourceRefs, AgeGroup ageGroup)
		{
			AgeCheckpoint = ageCheckpoint;
			_resourceRefs = resourceRefs;
			AgeGroup = ageGroup;
		}

		public AgeCheckpoint AgeCheckpoint { get; }

		public AgeGroup AgeGroup { get; }
	}
}
