using System;
using System.Security.Cryptography;
using System.Text;

namespace Utils
{
	/// <summary>
	/// Hash functions.
	/// </summary>
	public static class HashUtils
	{
		/// <summary>
		/// Computes the HMAC-SHA256 of the data with the key.
		/// </summary>
		public static byte[] ComputeHmacSHA256(byte[] key, byte[] data)
		{
			using(HMACSHA256 hmac = new HMACSHA256(key))
			{
				return hmac.ComputeHash(data);
			}
		}

		/// <summary>
		/// Computes the SHA-384 of the UTF-8 bytes of the text.
		/// </summary>
		public static byte[] ComputeSHA384(string text)
		{
			using(SHA384 sha = SHA384.Create())
			{
				return sha.ComputeHash(Encoding.UTF8.GetBytes(text));
			}
		}
	}
}
