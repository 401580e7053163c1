// Stand-in for Android.Content.Context and ContextWrapper (Mono.Android): the members the app calls.
namespace Android.Content
{
	public partial class Context
	{
	}

	public partial class ContextWrapper : Context
	{
	}
}
