using System;
using System.IO;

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
			uint crc = 0xFFFFFFFFu;
			for(int i = offset; i < offset + count; i++)
			{
				crc = table[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
			}
			return ~crc;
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
					for(int i = 0; i < read; i++)
					{
						crc = table[(crc ^ buffer[i]) & 0xFF] ^ (crc >> 8);
					}
				}
			}
			return ~crc;
		}

		/// <summary>
		/// Computes the CRC-32 of all the bytes.
		/// </summary>
		public static uint ComputeCRC32(byte[] data)
		{
			return ComputeCRC32(data, 0, data.Length);
		}
	}
}
