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

		/// <summary>
		/// Computes the SHA-1 of the UTF-8 bytes of the text.
		/// </summary>
		public static byte[] ComputeSHA1(string text)
		{
			return ComputeSHA1(Encoding.UTF8.GetBytes(text));
		}

		public static byte[] ComputeSHA1(byte[] buffer)
		{
			return ComputeSHA1(buffer, 0, buffer.Length);
		}

		public static byte[] ComputeSHA1(byte[] buffer, int offset, int count)
		{
			using(SHA1 sha = SHA1.Create())
			{
				return sha.ComputeHash(buffer, offset, count);
			}
		}

		/// <summary>
		/// Computes the SHA-256 of the UTF-8 bytes of the text.
		/// </summary>
		public static byte[] ComputeSHA256(string text)
		{
			return ComputeSHA256(Encoding.UTF8.GetBytes(text));
		}

		public static byte[] ComputeSHA256(byte[] buffer)
		{
			return ComputeSHA256(buffer, 0, buffer.Length);
		}

		public static byte[] ComputeSHA256(byte[] buffer, int offset, int count)
		{
			using(SHA256 sha = SHA256.Create())
			{
				return sha.ComputeHash(buffer, offset, count);
			}
		}

		/// <summary>
		/// Computes the SHA-256 of what is left of the stream.
		/// </summary>
		public static byte[] ComputeSHA256(System.IO.Stream stream)
		{
			using(SHA256 sha = SHA256.Create())
			{
				return sha.ComputeHash(stream);
			}
		}

		/// <summary>
		/// Computes the SHA-512 of the UTF-8 bytes of the text.
		/// </summary>
		public static byte[] ComputeSHA512(string text)
		{
			return ComputeSHA512(Encoding.UTF8.GetBytes(text));
		}

		public static byte[] ComputeSHA512(byte[] buffer)
		{
			return ComputeSHA512(buffer, 0, buffer.Length);
		}

		public static byte[] ComputeSHA512(byte[] buffer, int offset, int count)
		{
			using(SHA512 sha = SHA512.Create())
			{
				return sha.ComputeHash(buffer, offset, count);
			}
		}

		/// <summary>
		/// Computes the SHA-1 of the text's bytes in the encoding.
		/// </summary>
		public static byte[] ComputeSHA1(string text, Encoding encoding)
		{
			return ComputeSHA1(encoding.GetBytes(text));
		}
	}
}
