// Tests of the Android part's services on the Android stand-in.
using System.Threading.Tasks;
using Xunit;
using ZenvaNo.SaveTheDate.Droid;

namespace ZenvaNo.SaveTheDate.Tests
{
	public class AndroidServicesTests
	{
		/// <summary>The backup is encrypted (AES through the Javax.Crypto stand-in) and decrypts back to the same text.</summary>
		[Fact]
		public async Task FileServiceDecryptsWhatItEncrypted()
		{
			var service = new FileService();
			var json = "[{\"Name\":\"Amy\",\"Postcode\":2000}]";

			var encrypted = await service.Encrypt(json);

			Assert.DoesNotContain("Amy", encrypted);
			Assert.Equal(json, await service.Decrypt(encrypted));
		}
	}
}
