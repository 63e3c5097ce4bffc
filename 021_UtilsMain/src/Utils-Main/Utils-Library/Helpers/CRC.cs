using System;
using System.IO;
using System.Text;

namespace Utils
{
	/// <summary>
	/// CRC-32 checksums (the IEEE 802.3 polynomial, as zip and PNG use).
	/// </summary>
	public static class CRC
	{
		private static readonly uint[] table = CreateTable();

		private static uint[] CreateTable()
		{
			uint[] result = new uint[256];
			for(uint i = 0; i < 256; i++)
			{
				uint value = i;
				for(int bit = 0; bit < 8; bit++)
				{
					value = (value & 1) != 0 ? (value >> 1) ^ 0xEDB88320u : value >> 1;
				}
				result[i] = value;
			}
			return result;
		}

		/// <summary>
		/// Computes the CRC-32 of bytes.
		/// </summary>
		public static uint ComputeCRC32(byte[] data, int offset, int count)
		{
			return ~Update(0xFFFFFFFFu, data, offset, count);
		}

		/// <summary>
		/// Computes the CRC-32 of a file's contents.
		/// </summary>
		public static uint ComputeFileCRC32(string path)
		{
			uint crc = 0xFFFFFFFFu;
			byte[] buffer = new byte[65536];
			using(FileStream stream = File.OpenRead(path))
			{
				int read;
				while((read = stream.Read(buffer, 0, buffer.Length)) > 0)
				{
					crc = Update(crc, buffer, 0, read);
				}
			}
			return ~crc;
		}

		// Advances the CRC-32 register over the bytes.
		private static uint Update(uint crc, byte[] data, int offset, int count)
		{
			for(int i = offset; i < offset + count; i++)
			{
				crc = table[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
			}
			return crc;
		}

		/// <summary>
		/// Computes the CRC-32 of the UTF-8 bytes of the text.
		/// </summary>
		public static uint ComputeCRC32(string text)
		{
			return ComputeCRC32(Encoding.UTF8.GetBytes(text));
		}

		/// <summary>
		/// Computes the CRC-32 of bytes.
		/// </summary>
		public static uint ComputeCRC32(byte[] data)
		{
			return ComputeCRC32(data, 0, data.Length);
		}
	}
}
