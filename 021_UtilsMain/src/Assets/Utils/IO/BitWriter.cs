using System;
using System.IO;
using System.Text;

namespace Utils.IO
{
    /// <summary>
    /// Provides the ability to write values bit per bit to a stream.
    /// </summary>
    public class BitWriter
    {
        private const int ChunkBufferSize = 6144;

        private Stream stream;
        private Encoding encoding;

        private byte[] chunkBuffer;
        private int bitIndex;

        private bool hasFlushedFinal;

        /// <summary>
        /// Gets the amount of bits left in the buffer.
        /// </summary>
        private int BitsLeftInBuffer
        {
            get { return (chunkBuffer.Length * 8) - bitIndex; }
        }

        /// <summary>
        /// Initializes a new instance of the BitWriter class for the specified stream.
        /// </summary>
        /// <param name="stream">The stream to write to.</param>
        public BitWriter(Stream stream)
            : this (stream, Encoding.UTF8)
        {

        }

        /// <summary>
        /// Initializes a new instance of the BitWriter class for the specified stream with the specified encoding.
        /// </summary>
        /// <param name="stream">The stream to write to.</param>
        /// <param name="encoding">The encoding to use when writing strings.</param>
        public BitWriter(Stream stream, Encoding encoding)
        {
            if (stream == null) {
                throw new ArgumentNullException("stream");
            }

            if (encoding == null) {
                throw new ArgumentNullException("encoding");
            }

            if (!stream.CanWrite) {
                throw new ArgumentException("The stream cannot be written to.", "stream");
            }

            this.stream = stream;
            this.encoding = encoding;

            chunkBuffer = new byte[ChunkBufferSize];
            bitIndex = 0;
        }

        /// <summary>
        /// Checks if a chunk has to be written.
        /// </summary>
        /// <param name="bitCount">
        /// The minimum amount of bits in the buffer after returning.
        /// </param>
        private void FlushIfNecessary(int bitCount)
        {
            if ((chunkBuffer.Length * 8) - bitIndex < bitCount) {
                Flush(false);
            }
        }

        /// <summary>
        /// Writes a byte to the chunk buffer without checking for overflow.
        /// </summary>
        /// <param name="value">The value to write.</param>
        private void WriteByteWithoutChecks(byte value)
        {
            int startBit = bitIndex & 7;

            if (startBit == 0) {
                chunkBuffer[bitIndex >> 3] = value;
            }
            else {
                int baseIndex = bitIndex >> 3;

                chunkBuffer[baseIndex] |= (byte)((value << startBit) & 0xFF);
                chunkBuffer[baseIndex + 1] |= (byte)(value >> (8 - startBit));
            }

            bitIndex += 8;
        }

        /// <summary>
        /// Flushes the bit buffer to the underlying stream.
        /// </summary>
        /// <param name="final">
        /// Indicates wether this is the last time the stream is flushed.
        /// </param>
        public void Flush(bool final)
        {
            if (final) {
                if (hasFlushedFinal) {
                    throw new InvalidOperationException("The final flush can only be once per bit writer.");
                }

                hasFlushedFinal = true;
            }

            int bytesToWrite = (bitIndex >> 3);

            if (bitIndex == 0 || (!final && bytesToWrite == 0)) {
                return;
            }

            if (final && ((bitIndex & 7) != 0)) {
                bytesToWrite++;
            }

            stream.Write(chunkBuffer, 0, bytesToWrite);

            if (!final && ((bitIndex & 7) != 0)) {
                bitIndex &= 7;
                chunkBuffer[0] = (byte)(chunkBuffer[bytesToWrite] & ((1 << bitIndex) - 1));
                Array.Clear(chunkBuffer, 1, bytesToWrite);
            }
            else {
                bitIndex = 0;
                
                if (!final) {
                    Array.Clear(chunkBuffer, 0, bytesToWrite);
                }
            }
        }

        /// <summary>
        /// Writes a single bit.
        /// </summary>
        public void WriteBit(bool bit)
        {
            FlushIfNecessary(1);

            if (bit) {
                chunkBuffer[bitIndex >> 3] |= (byte)(1 << (bitIndex & 7));
            }

            bitIndex++;
        }

        /// <summary>
        /// Writes up to eight bits to the underlying stream.
        /// </summary>
        /// <param name="value">Value holding the bits to write.</param>
        /// <param name="bitCount">Number of bits to write.</param>
        public void WriteByteBits(byte value, int bitCount)
        {
            if (bitCount < 0 || bitCount > 8) {
                throw new ArgumentOutOfRangeException("bitCount");
            }

            if (bitCount == 0) {
                return;
            }

            if (bitCount == 8) {
                WriteByte(value);
                return;
            }

            FlushIfNecessary(bitCount);

            int byteIndex = bitIndex;

            for (int i = 0; i < bitCount; i++) {
                if ((value & (1 << i)) != 0) {
                    chunkBuffer[byteIndex >> 3] |= (byte)(1 << (byteIndex & 7));
                }

                byteIndex++;
            }

            bitIndex = byteIndex;
        }

        /// <summary>
        /// Writes bits to the underlying stream.
        /// </summary>
        /// <param name="buffer">Buffer to read from.</param>
        /// <param name="offset">Read offset in bits from beginning of the buffer.</param>
        /// <param name="count">Amount of bits to write.</param>
        public void WriteBitsBuffer(byte[] buffer, long offset, long count)
        {
            if (buffer == null) {
                throw new ArgumentNullException("buffer");
            }

            if (count == 0) {
                return;
            }

            if (offset < 0 || offset >= buffer.Length * 8) {
                throw new ArgumentOutOfRangeException("offset");
            }

            if (count < 0 || offset + count > buffer.Length * 8) {
                throw new ArgumentOutOfRangeException("count");
            }

            int byteIndex = (int)(offset >> 3);
            int bitIndex = (int)(offset & 7);

            if (bitIndex > 0) {
                byte startByte = (byte)((buffer[byteIndex] >> bitIndex) & 0xFF);
                int startBits = (int)Math.Min(count, 8 - bitIndex);

                WriteByteBits(startByte, startBits);
                count -= startBits;
                byteIndex++;
            }

            int aligned = (int)(count >> 3);
            int leftover = (int)(count & 7);

            if (aligned > 0) {
                Write(buffer, byteIndex, aligned);
            }

            if (leftover > 0) {
                byte leftoverByte = buffer[byteIndex + aligned];

                WriteByteBits(leftoverByte, leftover);
            }
        }

        /// <summary>
        /// Writes a byte to the underlying stream.
        /// </summary>
        public void WriteByte(byte value)
        {
            FlushIfNecessary(8);

            if ((bitIndex & 7) == 0) {
                chunkBuffer[bitIndex >> 3] = value;
            }
            else {
                int index = bitIndex >> 3;
                int mod = bitIndex & 7;

                chunkBuffer[index] |= (byte)((value << mod) & 0xFF);
                chunkBuffer[index + 1] |= (byte)(value >> (8 - mod));
            }

            bitIndex += 8;
        }

        /// <summary>
        /// Writes a signed byte to the underlying stream.
        /// </summary>
        public void WriteSByte(sbyte value)
        {
            WriteByte((byte)value);
        }

        /// <summary>
        /// Writes an array of bytes to the underlying stream.
        /// </summary>
        /// <param name="buffer">Buffer to write.</param>
        public void Write(byte[] buffer)
        {
            if (buffer == null) {
                throw new ArgumentNullException("buffer");
            }

            Write(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Writes an array of bytes to the underlying stream.
        /// </summary>
        /// <param name="buffer">Buffer to write.</param>
        /// <param name="offset">Byte index to start writing from.</param>
        /// <param name="count">Amount of bytes to write from buffer.</param>
        public void Write(byte[] buffer, int offset, int count)
        {
            if (buffer == null) {
                throw new ArgumentNullException("buffer");
            }

            if (count == 0) {
                return;
            }

            if (offset < 0 || offset >= buffer.Length) {
                throw new ArgumentOutOfRangeException("offset");
            }

            if (count < 0 || offset + count > buffer.Length) {
                throw new ArgumentOutOfRangeException("count");
            }

            if ((bitIndex & 7) == 0) {
                //NOTE: while-loop to make sure the buffer has been written as an extreme case- the buffer might be larger than the chunk size.
                while (count > 0) {
                    FlushIfNecessary(count * 8);

                    int toCopyNow = Math.Min(count, BitsLeftInBuffer >> 3);

                    Buffer.BlockCopy(buffer, offset, chunkBuffer, bitIndex >> 3, toCopyNow);
                    bitIndex += toCopyNow * 8;

                    count -= toCopyNow;
                    offset += toCopyNow;
                }
            }
            else {
                do {
                    FlushIfNecessary(count * 8);

                    int toCopyNow = Math.Min(count, BitsLeftInBuffer >> 3);

                    for (int i = 0; i < toCopyNow; i++) {
                        WriteByteWithoutChecks(buffer[offset + i]);
                    }

                    count -= toCopyNow;
                    offset += toCopyNow;
                } while (count > 0);
            }
        }

        /// <summary>
        /// Writes a 16-bit integer to the underlying stream.
        /// </summary>
        public void WriteInt16(short value)
        {
            FlushIfNecessary(16);

            WriteByteWithoutChecks((byte)(value & 0xFF));
            WriteByteWithoutChecks((byte)((value >> 8) & 0xFF));
        }

        /// <summary>
        /// Writes an unsigned 16-bit integer to the underlying stream.
        /// </summary>
        public void WriteUInt16(ushort value)
        {
            FlushIfNecessary(16);

            WriteByteWithoutChecks((byte)(value & 0xFF));
            WriteByteWithoutChecks((byte)((value >> 8) & 0xFF));
        }

        /// <summary>
        /// Writes a 32-bit integer to the underlying stream.
        /// </summary>
        public void WriteInt32(int value)
        {
            FlushIfNecessary(32);

            WriteByteWithoutChecks((byte)(value & 0xFF));
            WriteByteWithoutChecks((byte)((value >> 8) & 0xFF));
            WriteByteWithoutChecks((byte)((value >> 16) & 0xFF));
            WriteByteWithoutChecks((byte)((value >> 24) & 0xFF));
        }

        /// <summary>
        /// Writes an unsigned 32-bit integer to the underlying stream.
        /// </summary>
        public void WriteUInt32(uint value)
        {
            FlushIfNecessary(32);

            WriteByteWithoutChecks((byte)(value & 0xFF));
            WriteByteWithoutChecks((byte)((value >> 8) & 0xFF));
            WriteByteWithoutChecks((byte)((value >> 16) & 0xFF));
            WriteByteWithoutChecks((byte)((value >> 24) & 0xFF));
        }

        /// <summary>
        /// Writes an 64-bit integer to the underlying stream.
        /// </summary>
        public void WriteInt64(long value)
        {
            FlushIfNecessary(64);

            WriteByteWithoutChecks((byte)(value & 0xFF));
            WriteByteWithoutChecks((byte)((value >> 8) & 0xFF));
            WriteByteWithoutChecks((byte)((value >> 16) & 0xFF));
            WriteByteWithoutChecks((byte)((value >> 24) & 0xFF));
            WriteByteWithoutChecks((byte)((value >> 32) & 0xFF));
            WriteByteWithoutChecks((byte)((value >> 40) & 0xFF));
            WriteByteWithoutChecks((byte)((value >> 48) & 0xFF));
            WriteByteWithoutChecks((byte)((value >> 56) & 0xFF));
        }

        /// <summary>
        /// Writes an unsigned 64-bit integer to the underlying stream.
        /// </summary>
        public void WriteUInt64(ulong value)
        {
            FlushIfNecessary(64);

            WriteByteWithoutChecks((byte)(value & 0xFF));
            WriteByteWithoutChecks((byte)((value >> 8) & 0xFF));
            WriteByteWithoutChecks((byte)((value >> 16) & 0xFF));
            WriteByteWithoutChecks((byte)((value >> 24) & 0xFF));
            WriteByteWithoutChecks((byte)((value >> 32) & 0xFF));
            WriteByteWithoutChecks((byte)((value >> 40) & 0xFF));
            WriteByteWithoutChecks((byte)((value >> 48) & 0xFF));
            WriteByteWithoutChecks((byte)((value >> 56) & 0xFF));
        }

        /// <summary>
        /// Writes an integer to the underlying stream in a specified number of bits.
        /// </summary>
        /// <param name="value">Value to write.</param>
        /// <param name="bitCount">Number of bits to write.</param>
        public void WriteIntBits32(uint value, int bitCount)
        {
            if (bitCount < 0 || bitCount > 32) {
                throw new ArgumentOutOfRangeException("bitCount");
            }

            if (bitCount == 0) {
                return;
            }

            if (bitCount == 32) {
                WriteUInt32(value);
                return;
            }

            FlushIfNecessary(bitCount);

            int bitsShifted = 0;
            if (bitCount >= 16) {
                WriteUInt16((ushort)(value & 0xFFFF));
                bitCount -= 16;
                bitsShifted += 16;
            }

            if (bitCount >= 8) {
                WriteByte((byte)(value >> bitsShifted));
                bitCount -= 8;
                bitsShifted += 8;
            }

            int bitIndexTemp = bitIndex;

            for (int i = 0; i < bitCount; i++) {
                if ((((int)value) & (1 << (i + bitsShifted))) != 0) {
                    chunkBuffer[bitIndexTemp >> 3] |= (byte)(1 << (bitIndexTemp & 7));
                }

                bitIndexTemp++;
            }

            bitIndex = bitIndexTemp;
        }

        /// <summary>
        /// Writes a ulong to the underlying stream in a specified number of bits.
        /// </summary>
        /// <param name="value">Value to write.</param>
        /// <param name="bitCount">Number of bits to write.</param>
        public void WriteIntBits64(ulong value, int bitCount)
        {
            if (bitCount < 0 || bitCount > 64) {
                throw new ArgumentOutOfRangeException("bitCount");
            }

            if (bitCount == 0) {
                return;
            }

            if (bitCount == 64) {
                WriteUInt64(value);
                return;
            }

            FlushIfNecessary(bitCount);

            int bitsShifted = 0;
            if (bitCount >= 32) {
                WriteUInt32((uint)(value & 0xFFFFFFFF));
                bitCount -= 32;
                bitsShifted += 32;
            }

            if (bitCount >= 16) {
                WriteUInt16((ushort)((value >> bitsShifted) & 0xFFFF));
                bitCount -= 16;
                bitsShifted += 16;
            }

            if (bitCount >= 8) {
                WriteByte((byte)((value >> bitsShifted) & 0xFF));
                bitCount -= 8;
                bitsShifted += 8;
            }

            int bitIndexTemp = bitIndex;

            for (int i = 0; i < bitCount; i++) {
                if ((value & (ulong)(1L << (i + bitsShifted))) != 0) {
                    chunkBuffer[bitIndexTemp >> 3] |= (byte)(1 << (bitIndexTemp & 7));
                }

                bitIndexTemp++;
            }

            bitIndex = bitIndexTemp;
        }

        /// <summary>
        /// Writes a 32-bit integer to the underlying stream packed in 7-bit frames.
        /// </summary>
        public void WritePackedUInt32(uint value)
        {
            do {
                byte currentByte = (byte)(value & 127);
                value >>= 7;

                if (value > 0) {
                    currentByte |= 128;
                }

                WriteByte(currentByte);
            } while (value > 0);
        }

        /// <summary>
        /// Writes a 64-bit integer to the underlying stream packed in 7-bit frames.
        /// </summary>
        public void WritePackedUInt64(ulong value)
        {
            do {
                byte currentByte = (byte)(value & 127);
                value >>= 7;

                if (value > 0) {
                    currentByte |= 128;
                }

                WriteByte(currentByte);
            } while (value > 0);
        }

        /// <summary>
        /// Writes a Single value to the underlying stream.
        /// </summary>
        public unsafe void WriteSingle(float value)
        {
            uint tmp = *((uint*)&value);

            WriteUInt32(tmp);
        }

        /// <summary>
        /// Writes a Double value to the underlying stream.
        /// </summary>
        public unsafe void WriteDouble(double value)
        {
            ulong tmp = (ulong)(*((long*)&value));

            WriteUInt64(tmp);
        }

        /// <summary>
        /// Writes a decimal value to the underlying stream.
        /// </summary>
        public void WriteDecimal(decimal value)
        {
            int[] bits = decimal.GetBits(value);

            for (int i = 0; i < bits.Length; i++) {
                WriteInt32(bits[i]);
            }
        }

        /// <summary>
        /// Writes a string to the underlying stream based on the current encoding.
        /// </summary>
        public void WriteString(string value)
        {
            if (value == null) {
                throw new ArgumentNullException("value");
            }

            byte[] buffer = encoding.GetBytes(value);

            WritePackedUInt32((uint)buffer.Length);
            Write(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Writes a string to the underlying stream using the specified encoding.
        /// </summary>
        public void WriteString(string value, Encoding encoding)
        {
            if (value == null) {
                throw new ArgumentNullException("value");
            }

            if (encoding == null) {
                throw new ArgumentNullException("encoding");
            }

            byte[] buffer = encoding.GetBytes(value);

            WritePackedUInt32((uint)buffer.Length);
            Write(buffer, 0, buffer.Length);
        }
    }
}
