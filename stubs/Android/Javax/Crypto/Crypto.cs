// Stand-in for Javax.Crypto and Javax.Crypto.Spec (Mono.Android): PBKDF2-HMAC-SHA1 key derivation
// and AES-CBC with PKCS5 padding, handed on to System.Security.Cryptography.
using System;
using System.Security.Cryptography;
using Java.Security;
using Java.Security.Spec;

namespace Javax.Crypto
{
	public interface ISecretKey : IKey { }

	public enum CipherMode
	{
		EncryptMode = 1,
		DecryptMode = 2,
	}

	public class SecretKeyFactory
	{
		SecretKeyFactory() { }

		public static SecretKeyFactory GetInstance(string algorithm)
		{
			// Unlike Mono.Android, which throws Java.Security.NoSuchAlgorithmException for an
			// unknown name, this stub throws CryptographicException, and Cipher.GetInstance below
			// does the same.
			if (!string.Equals(algorithm, "PBKDF2WithHmacSHA1", StringComparison.OrdinalIgnoreCase))
				throw new CryptographicException("No such algorithm: " + algorithm);
			return new SecretKeyFactory();
		}

		public ISecretKey GenerateSecret(IKeySpec keySpec)
		{
			var spec = (Spec.PBEKeySpec)keySpec;
			var password = System.Text.Encoding.UTF8.GetBytes(spec.Password);
			using (var pbkdf2 = new Rfc2898DeriveBytes(password, spec.Salt, spec.IterationCount))
				return new Spec.SecretKeySpec(pbkdf2.GetBytes(spec.KeyLength / 8), "PBKDF2WithHmacSHA1");
		}
	}

	public class Cipher
	{
		CipherMode _direction;
		byte[] _key, _iv;

		Cipher() { }

		/// <summary>Knows "AES/CBC/PKCS5Padding" (any case).</summary>
		public static Cipher GetInstance(string transformation)
		{
			if (!string.Equals(transformation, "AES/CBC/PKCS5Padding", StringComparison.OrdinalIgnoreCase))
				throw new CryptographicException("No such transformation: " + transformation);
			return new Cipher();
		}

		public void Init(CipherMode opmode, IKey key, IAlgorithmParameterSpec @params)
		{
			_direction = opmode;
			_key = key.GetEncoded();
			// Null parameters end in a NullReferenceException here, while Android's cipher makes a
			// random IV itself when it is set up for encryption.
			_iv = ((Spec.IvParameterSpec)@params).GetIV();
		}

		public byte[] DoFinal(byte[] input)
		{
			using (var aes = Aes.Create())
			{
				aes.Mode = System.Security.Cryptography.CipherMode.CBC;
				aes.Padding = PaddingMode.PKCS7;
				aes.Key = _key;
				aes.IV = _iv;
				// Bad padding on decrypt gives CryptographicException here, not
				// Javax.Crypto.BadPaddingException.
				using (var transform = _direction == CipherMode.EncryptMode ? aes.CreateEncryptor() : aes.CreateDecryptor())
					return transform.TransformFinalBlock(input, 0, input.Length);
			}
		}
	}
}

namespace Javax.Crypto.Spec
{
	public class PBEKeySpec : IKeySpec
	{
		public PBEKeySpec(char[] password, byte[] salt, int iterationCount, int keyLength)
		{
			Password = password;
			Salt = salt;
			IterationCount = iterationCount;
			KeyLength = keyLength;
		}

		public char[] Password { get; }
		public byte[] Salt { get; }
		public int IterationCount { get; }
		/// <summary>In bits.</summary>
		public int KeyLength { get; }
	}

	public class SecretKeySpec : ISecretKey, IKeySpec
	{
		readonly byte[] _key;

		public SecretKeySpec(byte[] key, string algorithm)
		{
			_key = (byte[])key.Clone();
		}

		public byte[] GetEncoded() => (byte[])_key.Clone();
	}

	public class IvParameterSpec : IAlgorithmParameterSpec
	{
		readonly byte[] _iv;
		public IvParameterSpec(byte[] iv) { _iv = (byte[])iv.Clone(); }
		public byte[] GetIV() => (byte[])_iv.Clone();
	}
}
