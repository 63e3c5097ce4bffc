using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Utils;

namespace ResourceManager
{
	/// <summary>
	/// Decrypts the secrets written into the application's build, such as the cloud password.
	/// They are encrypted with AES (CBC, PKCS7 padding) under the SHA-256 hash of the application's identifier,
	/// the 16-byte initialization vector first.
	/// </summary>
	internal static class EncryptionHelper
	{
		private const int InitializationVectorSize = 16;

		/// <summary>
		/// Decrypts the UTF-8 text.
		/// </summary>
		/// <exception cref="CryptographicException">The data was not encrypted for this application.</exception>
		internal static string DecryptText(byte[] encryptedData)
		{
			if (encryptedData == null)
			{
				throw new ArgumentNullException("encryptedData");
			}
			if (encryptedData.Length < InitializationVectorSize)
			{
				throw new CryptographicException("The encrypted data is too short.");
			}

			using (var aes = Aes.Create())
			{
				aes.Key = HashUtils.ComputeSHA256(Application.identifier);
				byte[] initializationVector = new byte[InitializationVectorSize];
				Array.Copy(encryptedData, initializationVector, InitializationVectorSize);
				byte[] text = aes.DecryptCbc(new ReadOnlySpan<byte>(encryptedData, InitializationVectorSize, encryptedData.Length - InitializationVectorSize), initializationVector);
				return Encoding.UTF8.GetString(text);
			}
		}
	}
}
