namespace ZenvaNo.SaveTheDate
{
	/// <summary>
	/// The model of the ProfileListPage view.
	/// </summary>
	public class ProfileListPageModel : PastichePageModel
	{
		public override string Title
		{
			get { return "Profile"; }
		}
	}
}
