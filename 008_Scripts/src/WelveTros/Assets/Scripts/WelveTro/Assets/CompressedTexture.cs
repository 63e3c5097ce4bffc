using System;
using System.IO;
using System.Text;

using UnityEngine;

namespace WelveTro.Assets
{
    /// <summary>
    /// A class for loading, saving and handling compressed textures.
    /// </summary>
    public sealed class CompressedTexture
    {
        /// <summary>
        /// Available texture flags for compressed textures.
        /// </summary>
        [Flags]
        public enum TextureFlags : byte
        {
            None       = 0,
            HasAlpha   = 0b_0001,
            CanRead    = 0b_0010,
            UseMipmaps = 0b_0100,
            WrapRepeat = 0b_1000
        }


        /// <summary>
        /// The compressed texture header ID.
        /// </summary>
        private const uint HeaderID = 0xBADA00FF;

        /// <summary>
        /// The flags.
        /// </summary>
        private TextureFlags flags;
        
        /// <summary>
        /// The compressed texture data.
        /// </summary>
        private byte[] textureData;


        /// <summary>
        /// Gets the compressed texture flags.
        /// </summary>
        /// 
        /// <value>
        /// The flags.
        /// </value>
        public TextureFlags Flags
        {
            get
            {
                return flags;
            }
        }

        /// <summary>
        /// Gets the compressed texture data.
        /// </summary>
        /// 
        /// <value>
        /// The texture data.
        /// </value>
        public byte[] TextureData
        {
            get
            {
                return textureData;
            }
        }


        /// <summary>
        /// Constructor for a compressed texture.
        /// </summary>
        /// 
        /// <param name="flags">
        /// The texture flags.
        /// </param>
        /// 
        /// <param name="textureData">
        /// The texture data.
        /// </param>
        private CompressedTexture(TextureFlags flags, byte[] textureData)
        {
            this.flags = flags;
            this.textureData = textureData;
        }

        /// <summary>
        /// Constructor for a compressed texture based in compressed data.
        /// </summary>
        /// 
        /// <param name="compressedData">
        /// The compressed data.
        /// </param>
        public CompressedTexture(byte[] compressedData)
        {
            if (compressedData == null)
            {
                throw new ArgumentNullException("compressedData");
            }
            ReadData(compressedData);
        }


        /// <summary>
        /// Reads the data from the compressed data.
        /// </summary>
        /// 
        /// <param name="compressedData">
        /// The compressed data.
        /// </param>
        private void ReadData(byte[] compressedData)
        {
            using (var stream = new MemoryStream(compressedData, writable: false))
            {
                using (var reader = new BinaryReader(stream, Encoding.UTF8))
                {
                    if (reader.ReadUInt32() != HeaderID)
                    {
                        throw new InvalidDataException(
                            "The provided data is not of valid format.");
                    }

                    flags = (TextureFlags)reader.ReadByte();

                    int textureDataLength = reader.ReadInt32();
                    textureData = reader.ReadBytes(textureDataLength);
                }
            }
        }


        /// <summary>
        /// Saves the compressed texture to a file nicely. This file will be safe with
        /// running through the Unity asset import pipeline, but will need to be renamed
        /// with extension ".bytes".
        /// </summary>
        /// 
        /// <param name="filePath">
        /// File path.
        /// </param>
        public void Save(string filePath)
        {
            if (filePath == null)
            {
                throw new ArgumentNullException("filePath");
            }

            using (var fileStream = File.Create(filePath))
            {
                using (var writer = new BinaryWriter(fileStream, Encoding.UTF8))
                {
                    writer.Write(HeaderID);

                    writer.Write((byte)flags);

                    writer.Write(textureData.Length);
                    writer.Write(textureData, 0, textureData.Length);
                }
            }
        }

        /// <summary>
        /// Exports the data to a file, ignoring the flags (may negatively affect if used with
        /// the Asset Import pipeline). This will cause invalid ".bytes" files.
        /// </summary>
        /// 
        /// <param name="filePath">
        /// File path.
        /// </param>
        public void Export(string filePath)
        {
            File.WriteAllBytes(filePath, textureData);
        }


        /// <summary>
        /// Loads a compressed texture from a file exactly as formatted by
        /// <see cref="Save(string)"/>.
        /// </summary>
        /// 
        /// <param name="filePath">
        /// File path.
        /// </param>
        /// 
        /// <returns>
        /// The compressed texture.
        /// </returns>
        public static CompressedTexture LoadFromFile(string filePath)
        {
            if (filePath == null)
            {
                throw new ArgumentNullException("filePath");
            }

            byte[] compressedData = File.ReadAllBytes(filePath);
            return new CompressedTexture(compressedData);
        }

        /// <summary>
        /// Creates a new compressed texture by loading a source file.
        /// </summary>
        /// 
        /// <param name="filePath">
        /// The file path.
        /// </param>
        /// 
        /// <param name="flags">
        /// The compressed texture flags.
        /// </param>
        /// 
        /// <returns>
        /// A compressed texture.
        /// </returns>
        public static CompressedTexture CreateFromFile(string filePath, TextureFlags flags)
        {
            if (filePath == null)
            {
                throw new ArgumentNullException("filePath");
            }

            byte[] textureData = File.ReadAllBytes(filePath);
            return new CompressedTexture(flags, textureData);
        }
    }
}
