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
	}
}
