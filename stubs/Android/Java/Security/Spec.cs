// Stand-in for Java.Security and Java.Security.Spec (Mono.Android): the key and parameter
// interfaces the crypto classes of Javax.Crypto take.
namespace Java.Security
{
	public interface IKey
	{
		byte[] GetEncoded();
	}
}

namespace Java.Security.Spec
{
	public interface IKeySpec { }

	public interface IAlgorithmParameterSpec { }
}
