// Stand-in for Unity's ImageConversion: a texture's pixels written as a PNG image (8-bit RGBA, its top row first) and
// a PNG image of 8-bit RGB or RGBA, not interlaced, read into a texture, which takes the image's size.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public static class ImageConversion
    {
        static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        static uint[] crcTable;

        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            int width = tex.width, height = tex.height;
            Color32[] pixels = tex.GetPixels32();
            var raw = new byte[height * (width * 4 + 1)];
            for (int row = 0, i = 0; row < height; row++)
            {
                raw[i++] = 0;
                for (int x = 0; x < width; x++)
                {
                    Color32 c = pixels[(height - 1 - row) * width + x];
                    raw[i++] = c.r; raw[i++] = c.g; raw[i++] = c.b; raw[i++] = c.a;
                }
            }

            var png = new MemoryStream();
            png.Write(Signature, 0, Signature.Length);
            var header = new byte[13];
            WriteInt(header, 0, width);
            WriteInt(header, 4, height);
            header[8] = 8;
            header[9] = 6;
            WriteChunk(png, "IHDR", header);
            var data = new MemoryStream();
            using (var zlib = new ZLibStream(data, CompressionLevel.Optimal, true)) zlib.Write(raw, 0, raw.Length);
            WriteChunk(png, "IDAT", data.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            if (data == null || data.Length < Signature.Length || !data.AsSpan(0, Signature.Length).SequenceEqual(Signature)) return false;

            int width = 0, height = 0, channels = 0;
            var compressed = new MemoryStream();
            for (int at = Signature.Length; at + 8 <= data.Length;)
            {
                int length = ReadInt(data, at);
                string type = Encoding.ASCII.GetString(data, at + 4, 4);
                if (length < 0 || at + 12 + length > data.Length) return false;
                if (type == "IHDR")
                {
                    width = ReadInt(data, at + 8);
                    height = ReadInt(data, at + 12);
                    byte depth = data[at + 16], colorType = data[at + 17], interlace = data[at + 20];
                    channels = colorType == 6 ? 4 : colorType == 2 ? 3 : 0;
                    if (depth != 8 || channels == 0 || interlace != 0 || width <= 0 || height <= 0) return false;
                }
                else if (type == "IDAT") compressed.Write(data, at + 8, length);
                else if (type == "IEND") break;
                at += 12 + length;
            }
            if (channels == 0) return false;

            int stride = width * channels;
            var raw = new byte[height * (stride + 1)];
            try
            {
                compressed.Position = 0;
                using (var zlib = new ZLibStream(compressed, CompressionMode.Decompress)) zlib.ReadExactly(raw);
            }
            catch (Exception)
            {
                return false;
            }

            var pixels = new Color32[width * height];
            var previous = new byte[stride];
            var line = new byte[stride];
            for (int row = 0; row < height; row++)
            {
                int start = row * (stride + 1);
                byte filter = raw[start];
                for (int i = 0; i < stride; i++)
                {
                    int a = i >= channels ? line[i - channels] : 0, b = previous[i], c = i >= channels ? previous[i - channels] : 0;
                    int predicted;
                    switch (filter)
                    {
                        case 0: predicted = 0; break;
                        case 1: predicted = a; break;
                        case 2: predicted = b; break;
                        case 3: predicted = (a + b) / 2; break;
                        case 4: predicted = Paeth(a, b, c); break;
                        default: return false;
                    }
                    line[i] = (byte)(raw[start + 1 + i] + predicted);
                }
                for (int x = 0; x < width; x++)
                {
                    int i = x * channels;
                    pixels[(height - 1 - row) * width + x] = new Color32(line[i], line[i + 1], line[i + 2], channels == 4 ? line[i + 3] : (byte)255);
                }
                var swap = previous; previous = line; line = swap;
            }

            tex.Reinitialize(width, height);
            var colors = new Color[pixels.Length];
            for (int i = 0; i < pixels.Length; i++) colors[i] = pixels[i];
            tex.SetPixels(colors);
            return true;
        }

        static int Paeth(int a, int b, int c)
        {
            int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
            return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
        }

        static void WriteChunk(Stream png, string type, byte[] data)
        {
            var chunk = new byte[data.Length + 12];
            WriteInt(chunk, 0, data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, chunk, 4);
            data.CopyTo(chunk, 8);
            WriteInt(chunk, data.Length + 8, (int)Crc(chunk, 4, data.Length + 4));
            png.Write(chunk, 0, chunk.Length);
        }

        static uint Crc(byte[] bytes, int offset, int count)
        {
            if (crcTable == null)
            {
                var table = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    table[n] = c;
                }
                crcTable = table;
            }
            uint crc = 0xFFFFFFFFu;
            for (int i = offset; i < offset + count; i++) crc = crcTable[(crc ^ bytes[i]) & 0xFF] ^ (crc >> 8);
            return crc ^ 0xFFFFFFFFu;
        }

        static void WriteInt(byte[] bytes, int at, int value)
        {
            bytes[at] = (byte)(value >> 24); bytes[at + 1] = (byte)(value >> 16); bytes[at + 2] = (byte)(value >> 8); bytes[at + 3] = (byte)value;
        }

        static int ReadInt(byte[] bytes, int at)
        {
            return bytes[at] << 24 | bytes[at + 1] << 16 | bytes[at + 2] << 8 | bytes[at + 3];
        }
    }
}
