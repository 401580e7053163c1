namespace ZenvaNo.SaveTheDate
{
	/// <summary>
	/// The model of the ProfileFormPage view.
	/// </summary>
	public class ProfileFormPageModel : PastichePageModel
	{
		public override string Title
		{
			get { return "Profile"; }
		}
	}
}
