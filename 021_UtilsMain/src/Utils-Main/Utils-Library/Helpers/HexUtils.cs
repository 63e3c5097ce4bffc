using System;
using System.Text;

namespace Utils
{
	/// <summary>
	/// Hexadecimal text of bytes.
	/// </summary>
	public static class HexUtils
	{
		/// <summary>
		/// Converts the bytes to lower case hexadecimal text, two digits a byte.
		/// </summary>
		public static string BytesToHex(byte[] bytes)
		{
			StringBuilder builder = new StringBuilder(bytes.Length * 2);
			for(int i = 0; i < bytes.Length; i++)
			{
				builder.Append(bytes[i].ToString("x2"));
			}
			return builder.ToString();
		}

		/// <summary>
		/// Converts hexadecimal text, two digits a byte in upper or lower case, to bytes.
		/// </summary>
		public static byte[] HexToBytes(string hex)
		{
			if(hex.Length % 2 != 0)
			{
				throw new FormatException("The hexadecimal text has an odd number of digits.");
			}

			byte[] bytes = new byte[hex.Length / 2];
			for(int i = 0; i < bytes.Length; i++)
			{
				bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
			}
			return bytes;
		}
	}
}
