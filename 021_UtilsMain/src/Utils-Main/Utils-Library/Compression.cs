using System;
using System.IO;
using System.IO.Compression;

namespace Utils
{
	/// <summary>
	/// The compression level, from none (0) to the best (9).
	/// </summary>
	public enum CompressionLevel
	{
		NoCompression = 0,
		BestSpeed = 1,
		DefaultCompression = 6,
		BestCompression = 9
	}

	/// <summary>
	/// Compresses and decompresses data in the zlib format.
	/// </summary>
	public static class Compression
	{
		/// <summary>
		/// Creates a stream that decompresses what it reads from the compressed stream.
		/// Disposing it leaves the compressed stream open.
		/// </summary>
		public static Stream CreateDecompressionStream(Stream stream)
		{
			if(stream == null)
			{
				throw new ArgumentNullException("stream");
			}

			return new ZLibStream(stream, CompressionMode.Decompress, true);
		}

		/// <summary>
		/// Creates a stream that compresses what is written to it into the stream.
		/// Disposing it finishes the compressed data and leaves the stream open.
		/// </summary>
		public static Stream CreateCompressionStream(Stream stream, CompressionLevel level = CompressionLevel.DefaultCompression)
		{
			if(stream == null)
			{
				throw new ArgumentNullException("stream");
			}

			return new ZLibStream(stream, ToSystemLevel(level), true);
		}

		public static byte[] Compress(byte[] data, CompressionLevel level = CompressionLevel.DefaultCompression)
		{
			if(data == null)
			{
				throw new ArgumentNullException("data");
			}

			return Compress(data, 0, data.Length, level);
		}

		public static byte[] Compress(byte[] data, int offset, int count, CompressionLevel level = CompressionLevel.DefaultCompression)
		{
			if(data == null)
			{
				throw new ArgumentNullException("data");
			}

			using(var output = new MemoryStream())
			{
				using(var stream = CreateCompressionStream(output, level))
				{
					stream.Write(data, offset, count);
				}

				return output.ToArray();
			}
		}

		/// <summary>
		/// Decompresses the data; the expected size is the size of the original data, if known, or 0.
		/// </summary>
		public static byte[] Decompress(byte[] data, int expectedSize = 0)
		{
			if(data == null)
			{
				throw new ArgumentNullException("data");
			}

			return Decompress(data, 0, data.Length, expectedSize);
		}

		public static byte[] Decompress(byte[] data, int offset, int count, int expectedSize = 0)
		{
			if(data == null)
			{
				throw new ArgumentNullException("data");
			}

			using(var input = new MemoryStream(data, offset, count))
			using(var stream = CreateDecompressionStream(input))
			using(var output = new MemoryStream(Math.Max(expectedSize, 0)))
			{
				stream.CopyTo(output);
				return output.ToArray();
			}
		}

		private static System.IO.Compression.CompressionLevel ToSystemLevel(CompressionLevel level)
		{
			int value = (int)level;
			if(value <= 0)
			{
				return System.IO.Compression.CompressionLevel.NoCompression;
			}

			if(value <= 3)
			{
				return System.IO.Compression.CompressionLevel.Fastest;
			}

			return value < 9 ? System.IO.Compression.CompressionLevel.Optimal : System.IO.Compression.CompressionLevel.SmallestSize;
		}
	}
}
