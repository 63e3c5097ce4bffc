using System;

namespace BackendAPI.Helpers
{
	/// <summary>
	/// Helper methods for various encoding functions.
	/// </summary>
	internal static class EncodingHelper
	{
		#region Private Static Fields

		private static readonly char[] Base64Padding = { '=' };

		#endregion


		#region Internal Static Methods

		/// <summary>
		/// Encodes the specified buffer using Base64 (RFC 4648) URL/HTTP encoding.
		/// </summary>
		/// <param name="buffer">The byte buffer to encode.</param>
		/// <returns>Base64 string representing the byte buffer.</returns>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="buffer"/> is <c>null</c>.
		/// </exception>
		internal static string Base64UrlEncode(byte[] buffer)
		{
			if (buffer == null)
				throw new ArgumentNullException("buffer");


			return Base64UrlEncode(buffer, 0, buffer.Length);
		}

		/// <summary>
		/// Encodes the specified buffer using Base64 (RFC 4648) URL/HTTP encoding.
		/// </summary>
		/// <param name="buffer">The byte buffer to encode.</param>
		/// <param name="offset">The buffer offset to start encoding from.</param>
		/// <param name="count">The number of bytes to use from the buffer.</param>
		/// <returns>Base64 string representing the byte buffer.</returns>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="buffer"/> is <c>null</c>.
		/// </exception>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <paramref name="offset"/> is out of range. This parameter must be non-negative and a valid 
		/// index in the buffer. -or-
		/// <paramref name="count"/> is out of range. This parameter must be non-negative and no greater 
		/// than the length of the buffer minus the offset.
		/// </exception>
		internal static string Base64UrlEncode(byte[] buffer, int offset, int count)
		{
			if (buffer == null)
				throw new ArgumentNullException("buffer");

			if (offset < 0 || offset >= buffer.Length)
				throw new ArgumentOutOfRangeException("offset");

			if (count < 0 || offset + count > buffer.Length)
				throw new ArgumentOutOfRangeException("count");


			// Remove padding and replace URL unsafe characters
			string output = Convert.ToBase64String(buffer, offset, count, Base64FormattingOptions.None)
				.TrimEnd(Base64Padding)
				.Replace('+', '-')
				.Replace('/', '_');

			return output;
		}

		/// <summary>
		/// Decodes the specified Base64 (RFC 4648) URL/HTTP encoded string.
		/// </summary>
		/// <param name="base64">The Base64 encoded string to decode.</param>
		/// <returns>The decoded byte array.</returns>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="base64"/> is <c>null</c>.
		/// </exception>
		internal static byte[] Base64UrlDecode(string base64)
		{
			if (base64 == null)
				throw new ArgumentNullException("base64");


			// RFC4648 require 4-character blocks, fill with '=' where applicable
			//
			// 2 padding characters for 1 byte:     AA==
			// 1 padding character for 2 bytes:     AAA=
			// No padding for 3 bytes:              AAAA

			int fill;

			 fill = 3 - ((base64.Length + 3) % 4);

			// Construct new char array with padding fill
			char[] outputChars = new char[base64.Length + fill];

			for (int count = 0; count < base64.Length; count++)
			{
				char c = base64[count];

				if (c == '-')
					c = '+';
				else if (c == '_')
					c = '/';

				outputChars[count] = c;
			}

			for (int count = base64.Length; count < outputChars.Length; count++)
				outputChars[count] = '=';


			// Time to return bytes :)
			return Convert.FromBase64CharArray(outputChars, 0, outputChars.Length);
		}

		#endregion
	}
}
