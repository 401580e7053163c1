// Stand-in for Java.Lang (Mono.Android): the base of the Java objects the app gets back from
// GetSystemService, and the exception Java throws for a call in the wrong state.
namespace Java.Lang
{
	public class Object { }

	public class IllegalStateException : System.InvalidOperationException
	{
		public IllegalStateException(string message) : base(message) { }
	}
}
