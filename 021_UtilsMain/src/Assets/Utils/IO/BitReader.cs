using System;
using System.IO;
using System.Text;

namespace Utils.IO
{
    /// <summary>
    /// Provides ability to read values bit per bit from a stream.
    /// </summary>
    public class BitReader
    {
        /// <summary>
        /// Size of the read block. ReadBytes also uses it as the starting allocation when the
        /// length is unknown.
        /// </summary>
        private const int ChunkBufferSize = 6144;

        /// <summary>
        /// The reader takes data in blocks of ChunkBufferSize bytes, so the stream's own position
        /// runs ahead of Position.
        /// </summary>
        private Stream stream;
        private Encoding encoding;
        private readonly long bitLength;

        /// <summary>
        /// Set once the stream returns no data or the chunk reaches bitLength. Bits may still be
        /// left in the current chunk.
        /// </summary>
        private bool endOfStream;
        private byte[] chunkBuffer;
        private int chunkSizeBytes;
        private int chunkSizeBits;
        private int bitIndex;
        private long chunkStartPosition;

        /// <summary>
        /// Scratch array shared by ReadDecimal, so two concurrent calls on one reader would mix
        /// their values.
        /// </summary>
        private int[] tempIntBuffer = new int[4];

        /// <summary>
        /// Gets the position of the reader in the stream in bits.
        /// </summary>
        public long Position
        {
            // chunkStartPosition is in bytes and bitIndex counts from chunkBuffer[0], so this is
            // the absolute bit offset.
            get { return chunkStartPosition * 8 + bitIndex; }
            set { Seek(value, SeekOrigin.Begin); }
        }

        /// <summary>
        /// Indicates wether the length of the stream is known or not.
        /// </summary>
        public bool IsLengthUnknown
        {
            get { return bitLength == -1; }
        }

        /// <summary>
        /// Gets the length of the stream in bits.
        /// </summary>
        public long Length
        {
            get { return bitLength; }
        }

        /// <summary>
        /// Gets the number of bits left in the current chunk.
        /// </summary>
        private int BitsLeftInChunk
        {
            get { return chunkSizeBits - bitIndex; }
        }

        /// <summary>
        /// Initializes a new instance of the BitReader class for the specified stream.
        /// </summary>
        /// <param name="stream">The stream to read from.</param>
        public BitReader(Stream stream)
            : this(stream, Encoding.UTF8, GetStreamBitLengthSafe(stream))
        {
        }

        /// <summary>
        /// Initializes a new instance of the BitReader class for the specified stream and encoding.
        /// </summary>
        /// <param name="stream">The stream to read from.</param>
        /// <param name="encoding">The encoding to use for reading strings.</param>
        public BitReader(Stream stream, Encoding encoding)
            : this(stream, encoding, GetStreamBitLengthSafe(stream))
        {
        }

        /// <summary>
        /// Initializes a new instance of the BitReader class for the specified stream and encoding with a bit length.
        /// </summary>
        /// <param name="stream">The stream to read from.</param>
        /// <param name="encoding">The encoding to use for reading strings.</param>
        public BitReader(Stream stream, Encoding encoding, long bitLength)
        {
            if (stream == null) {
                throw new ArgumentNullException("stream");
            }

            if (encoding == null) {
                throw new ArgumentNullException("encoding");
            }

            if (!stream.CanRead) {
                throw new ArgumentException("The stream cannot be read from.", "stream");
            }

            // -1 marks an unknown length. Any other negative value is rejected. A length larger
            // than the stream still stops at the stream's end.
            if (bitLength < -1) {
                throw new ArgumentOutOfRangeException("bitLength");
            }

            this.stream = stream;
            this.encoding = encoding;
            this.bitLength = bitLength;

            chunkBuffer = new byte[ChunkBufferSize];
            chunkSizeBytes = 0;
            chunkSizeBits = 0;
            bitIndex = 0;
            chunkStartPosition = 0;

            // The first chunk is read at construction, so up to ChunkBufferSize bytes are taken
            // from the stream before any read call.
            ReadNextChunk();
        }

        /// <summary>
        /// Reads the next chunk.
        /// </summary>
        private void ReadNextChunk()
        {
            if (endOfStream) {
                return;
            }

            // Carries the unread tail of the current chunk to the front of the buffer so a value
            // that straddles two chunks stays contiguous. A negative remainder, which a seek past
            // the data can leave, counts as nothing. Example: 12 bits left gives (12 + 7) >> 3 = 2
            // bytes to carry.
            int alignedBytesLeftInChunk = (Math.Max(0, BitsLeftInChunk) + 7) >> 3;

            // chunkStartPosition first moves to the stream offset of the bytes about to be read,
            // which the bit-length test below needs. It is moved back by the carried bytes at the
            // end, so that it always names the stream byte held in chunkBuffer[0].
            chunkStartPosition += chunkSizeBytes;

            if (alignedBytesLeftInChunk > 0) {
                int startBitIndex = bitIndex & 7;
                // Example: after 6144 bytes with bitIndex 49140, bytes 6142 and 6143 move to
                // indices 0 and 1. The next read fills from index 2, and bitIndex becomes 49140 &
                // 7 = 4.
                Buffer.BlockCopy(chunkBuffer, bitIndex >> 3, chunkBuffer, 0, alignedBytesLeftInChunk);
                chunkSizeBytes = stream.Read(chunkBuffer, alignedBytesLeftInChunk, chunkBuffer.Length - alignedBytesLeftInChunk);
                bitIndex = startBitIndex;
            }
            else {
                chunkSizeBytes = stream.Read(chunkBuffer, 0, chunkBuffer.Length);
                bitIndex = 0;
            }

            if (chunkSizeBytes == 0) {
                endOfStream = true;
                chunkSizeBits = 0;
            }
            else {
                long totalBytesReadEnd = chunkStartPosition + chunkSizeBytes;
                if (totalBytesReadEnd * 8 < bitLength || bitLength == -1) {
                    chunkSizeBits = chunkSizeBytes * 8;
                }
                else if (totalBytesReadEnd * 8 == bitLength) {
                    endOfStream = true;
                    chunkSizeBits = chunkSizeBytes * 8;
                }
                else {
                    endOfStream = true;
                    // The last chunk is cut at bitLength, so bits past it are never exposed.
                    // Example: bitLength 100, the new data starts at byte 0 and 13 bytes are read;
                    // 104 > 100, so the chunk holds 100 bits.
                    chunkSizeBits = (int)(bitLength - chunkStartPosition * 8);
                }
            }

            // This restores the invariant Position == chunkStartPosition * 8 + bitIndex now that
            // the carried bytes sit before the new data.
            chunkStartPosition -= alignedBytesLeftInChunk;
            chunkSizeBytes += alignedBytesLeftInChunk;
            chunkSizeBits += alignedBytesLeftInChunk * 8;
        }

        /// <summary>
        /// Seeks the stream to an bit offset.
        /// </summary>
        /// <param name="bitPosition">Position in the stream in bits.</param>
        private void SeekInternal(long bitPosition)
        {
            long byteOffset = bitPosition >> 3;
            int newBitIndex = (int)(bitPosition & 7);

            chunkStartPosition = stream.Seek(byteOffset, SeekOrigin.Begin);
            // bitIndex must be zero before the refill so nothing is carried over from the old
            // chunk. The sub-byte offset is applied only after the refill.
            chunkSizeBytes = chunkSizeBits = bitIndex = 0;
            endOfStream = false;

            ReadNextChunk();

            bitIndex = newBitIndex;
        }

        /// <summary>
        /// Reads bits from the underlying stream into the buffer.
        /// </summary>
        /// <param name="buffer">
        /// The buffer to read the bits into.
        /// </param>
        /// <param name="offset">
        /// The bit index in the buffer.
        /// </param>
        /// <param name="count">
        /// The amount of bits to read from the stream.
        /// </param>
        /// <param name="byteAligned">
        /// Wether to read with byte alignment, if set to zero, counts smaller than 8 bits will be read unaligned.
        /// </param>
        /// <returns>
        /// The amount of bits actually read. 
        /// </returns>
        private long ReadBitsInternal(byte[] buffer, long offset, long count, bool byteAligned)
        {
            int bitsLeftInChunk = BitsLeftInChunk;

            if (bitsLeftInChunk <= 0) {
                if (endOfStream) {
                    return 0;
                }

                ReadNextChunk();

                bitsLeftInChunk = BitsLeftInChunk;

                if (bitsLeftInChunk <= 0) {
                    return 0;
                }
            }

            if (count <= bitsLeftInChunk) {
                //NOTE: Optimized if possible to copy bytes when possible instead of each bit
                //individually or ReadByteBits.
                if (((bitIndex & 7) == 0) && ((offset & 7) == 0)) {
                    int wholeBytesToCopy = (int)(count >> 3);
                    int leftOverBits = (int)(count & 7);

                    int copyDestIndex = (int)(offset >> 3);

                    if (wholeBytesToCopy > 0) {
                        // The trailing part-byte is written as a whole byte, so destination bits
                        // above the bits read become zero. The bit-by-bit branch below keeps them
                        // instead.
                        Buffer.BlockCopy(chunkBuffer, bitIndex >> 3, buffer, copyDestIndex, wholeBytesToCopy);
                        bitIndex += wholeBytesToCopy * 8;
                    }

                    if (leftOverBits > 0) {
                        copyDestIndex += wholeBytesToCopy;
                        byte remainingBits = ReadByteBits(leftOverBits);
                        buffer[copyDestIndex] = remainingBits;
                    }

                    return count;
                }
                else if ((offset & 7) == 0) {
                    int wholeBytesToCopy = (int)(count >> 3);
                    int leftOverBits = (int)(count & 7);

                    int copyDestIndex = (int)(offset >> 3);

                    for (int i = 0; i < wholeBytesToCopy; i++) {
                        buffer[copyDestIndex + i] = ReadByteWithoutCheck();
                    }

                    if (leftOverBits > 0) {
                        copyDestIndex += wholeBytesToCopy;
                        byte remainingBits = ReadByteBits(leftOverBits);
                        buffer[copyDestIndex] = remainingBits;
                    }

                    return count;
                }
                else {
                    int copyDestIndex = (int)(offset >> 3);
                    int copyDestBitIndex = (int)(offset & 7);

                    // Both sides are unaligned, so bits are moved one at a time. Only the target
                    // bit of each destination byte changes.
                    for (long i = 0; i < count; i++) {
                        if (ReadBit()) {
                            buffer[copyDestIndex] |= (byte)(1 << copyDestBitIndex);
                        }
                        else {
                            buffer[copyDestIndex] &= (byte)~(1 << copyDestBitIndex);
                        }

                        if (copyDestBitIndex == 7) {
                            copyDestBitIndex = 0;
                            copyDestIndex++;
                        }
                        else {
                            copyDestBitIndex++;
                        }
                    }

                    return count;                    
                }
            }

            long bitsRead = 0;

            if (byteAligned) {
                // In byte-aligned mode each piece is trimmed to whole bytes. A trailing part-byte
                // is then picked up whole after the refill carries it into the next chunk.
                bitsLeftInChunk = (bitsLeftInChunk >> 3) << 3;

                if (bitsLeftInChunk <= 0) {
                    ReadNextChunk();
                    bitsLeftInChunk = (BitsLeftInChunk >> 3) << 3;

                    if (bitsLeftInChunk <= 0) {
                        return 0;
                    }
                }
            }

            while (count > 0 && bitsLeftInChunk > 0) {
                // The request is capped at what the chunk holds, so this call always takes the
                // single-chunk branch above and recursion never goes deeper than one level.
                long readCount = ReadBitsInternal(buffer, offset, Math.Min(count, bitsLeftInChunk), byteAligned);

                if (readCount == 0) {
                    break;
                }

                count -= readCount;
                offset += readCount;
                bitsRead += readCount;

                if (count > 0) {
                    bitsLeftInChunk = BitsLeftInChunk;

                    if (byteAligned) {
                        bitsLeftInChunk = (bitsLeftInChunk >> 3) << 3;
                    }

                    if (bitsLeftInChunk <= 0) {
                        ReadNextChunk();
                        bitsLeftInChunk = BitsLeftInChunk;

                        if (byteAligned) {
                            bitsLeftInChunk = (bitsLeftInChunk >> 3) << 3;
                        }
                    }
                }
                else {
                    bitsLeftInChunk = 0;
                }
            }

            return bitsRead;
        }

        /// <summary>
        /// Reads a byte without checking if it is possible.
        /// </summary>
        private byte ReadByteWithoutCheck()
        {
            if ((bitIndex & 7) == 0) {
                byte value = chunkBuffer[bitIndex >> 3];
                bitIndex += 8;
                return value;
            }

            int index = bitIndex >> 3;
            int mod = bitIndex & 7;

            // Joins the high bits of this byte with the low bits of the next one. Example: with
            // mod 3 the result is (b0 >> 3) | ((b1 & 7) << 5). The caller must ensure 8 bits
            // remain in the chunk, because index + 1 is read unchecked.
            byte result = (byte)(((chunkBuffer[index] >> mod)) | ((chunkBuffer[index + 1] & ((1 << mod) - 1)) << (8 - mod)));

            bitIndex += 8;

            return result;
        }

        /// <summary>
        /// Safely checks the length of the stream in bits.
        /// </summary>
        /// <param name="stream">The stream to check the length of.</param>
        /// <returns>
        /// The length of the stream in bits or -1 if not possible.
        /// </returns>
        private static long GetStreamBitLengthSafe(Stream stream)
        {
            if (stream == null) {
                throw new ArgumentNullException("stream");
            }

            // Streams without seeking commonly throw from Length. Any exception is mapped to -1,
            // the unknown-length marker.
            try {
                return stream.Length * 8;
            }
            catch {
                return -1;
            }
        }

        /// <summary>
        /// Skips the specified amount of bits in the stream.
        /// </summary>
        /// <param name="bitCount">Amount of bits to skip.</param>
        /// <returns>Amount of bits actually skipped.</returns>
        public long SkipBits(long bitCount)
        {
            if (bitCount <= 0) {
                return 0;
            }

            long previousPosition = Position;

            // The result is the distance actually moved, which can be less than bitCount.
            return Seek(bitCount, SeekOrigin.Current) - previousPosition;
        }

        /// <summary>
        /// Skips the specified amount of bytes in the stream.
        /// </summary>
        /// <param name="byteCount">Amount of bytes to skip.</param>
        /// <returns>Amount of bytes actually skipped.</returns>
        public long SkipBytes(long byteCount)
        {
            if (byteCount <= 0) {
                return 0;
            }

            // A skipped part-byte counts as a whole byte. Example: 13 bits skipped reports 2
            // bytes.
            return (SkipBits(byteCount * 8) + 7) >> 3;
        }

        /// <summary>
        /// Seeks the stream to a specified position.
        /// </summary>
        /// <param name="offset">The position in the stream to seek to.</param>
        /// <param name="origin">The origin to seek from.</param>
        /// <returns>The new position of the stream in bits.</returns>
        public long Seek(long offset, SeekOrigin origin)
        {
            long currentPosition = Position;
            long newPosition;

            switch (origin) {
                case SeekOrigin.Begin:
                    newPosition = offset;
                    break;

                case SeekOrigin.Current:
                    newPosition = currentPosition + offset;
                    break;

                case SeekOrigin.End:
                    if (IsLengthUnknown) {
                        throw new InvalidOperationException("Unable to seek from the end of the stream, because the length is unknown.");
                    }

                    newPosition = Length + offset;
                    break;

                default:
                    throw new ArgumentException("The seek origin is not supported.", "origin");
            }

            // A position before the start is clamped to 0. No clamp is applied at the end here.
            if (newPosition < 0) {
                newPosition = 0;
            }

            if (newPosition == currentPosition) {
                return currentPosition;
            }

            if (newPosition < currentPosition) {
                // Any backward move requires CanSeek, even when the target is still inside the
                // loaded chunk.
                if (!stream.CanSeek) {
                    throw new NotSupportedException("The base stream does not allow seeking. So you can only seek forward with this reader.");
                }

                long backwardsSeekAmount = currentPosition - newPosition;

                // bitIndex counts from the start of the buffer, so a backward move of up to
                // bitIndex bits stays inside the loaded data.
                if (bitIndex >= backwardsSeekAmount) {
                    bitIndex -= (int)backwardsSeekAmount;
                }
                else {
                    SeekInternal(newPosition);
                }
            }
            else {
                long forwardSeekAmount = newPosition - currentPosition;

                // Strictly less than, so a move that lands exactly at the chunk end goes through
                // the refill path.
                if (forwardSeekAmount < BitsLeftInChunk) {
                    bitIndex += (int)forwardSeekAmount;
                }
                else {
                    if (stream.CanSeek) {
                        SeekInternal(newPosition);

                        return Position;
                    }

                    // Without seeking, chunks are read and dropped until the target is reached or
                    // the data ends. Position then stops at the last available bit, and SkipBits
                    // reports the shorter distance.
                    forwardSeekAmount -= BitsLeftInChunk;
                    bitIndex = chunkSizeBits;

                    while (forwardSeekAmount > 0 && !endOfStream) {
                        ReadNextChunk();

                        if (forwardSeekAmount < BitsLeftInChunk) {
                            bitIndex += (int)forwardSeekAmount;
                            forwardSeekAmount = 0;
                        }
                        else {
                            forwardSeekAmount -= BitsLeftInChunk;
                            bitIndex = chunkSizeBits;
                        }
                    }

                    if (forwardSeekAmount > 0) {
                        if (forwardSeekAmount <= BitsLeftInChunk) {
                            bitIndex += (int)forwardSeekAmount;
                        }
                        else {
                            bitIndex += BitsLeftInChunk;
                        }
                    }
                }
            }

            return Position;
        }

        /// <summary>
        /// Reads a bit from the underlying stream.
        /// </summary>
        public bool ReadBit()
        {
            if (BitsLeftInChunk <= 0) {
                if (endOfStream) {
                    throw new EndOfStreamException();
                }

                ReadNextChunk();

                if (BitsLeftInChunk <= 0) {
                    throw new EndOfStreamException();
                }
            }

            // Bits are taken least significant first within each byte.
            bool result = (chunkBuffer[bitIndex >> 3] & (1 << (bitIndex & 7))) != 0;
            bitIndex++;

            return result;
        }

        /// <summary>
        /// Reads up to eight bits from the underlying stream.
        /// </summary>
        /// <param name="bitCount">The number of bits to read.</param>
        public byte ReadByteBits(int bitCount)
        {
            if (bitCount < 0 || bitCount > 8) {
                throw new ArgumentOutOfRangeException("bitCount");
            }

            if (bitCount == 0) {
                return 0;
            }

            if (bitCount == 8) {
                return ReadByte();
            }

            byte result = 0;

            for (int i = 0; i < bitCount; i++) {
                if (ReadBit()) {
                    result |= (byte)(1 << i);
                }
            }

            return result;
        }

        /// <summary>
        /// Reads bits from the stream into a buffer.
        /// </summary>
        /// <param name="buffer">Buffer to read into</param>
        /// <param name="offset">Bit index in buffer</param>
        /// <param name="count">Number of bits to read</param>
        public long ReadBitsBuffer(byte[] buffer, long offset, long count)
        {
            if (buffer == null) {
                throw new ArgumentNullException("buffer");
            }

            // A zero count returns before offset is checked, so any offset is accepted then.
            if (count == 0) {
                return 0;
            }

            if (offset < 0 || offset >= buffer.Length * 8) {
                throw new ArgumentOutOfRangeException("offset");
            }

            if (count < 0 || offset + count > buffer.Length * 8) {
                throw new ArgumentOutOfRangeException("count");
            }

            // Returns the number of bits read, which is below count when the data ends. Offset and
            // count are in bits.
            return ReadBitsInternal(buffer, offset, count, false);
        }

        public byte[] ReadBitsBuffer(int bitCount)
        {
            int byteCount = bitCount >> 3;
            int bitsLeftAfter = bitCount & 7;

            // Example: 13 bits gives 2 bytes. The first byte is full and the second holds 5 bits
            // in its low positions.
            byte[] buffer = new byte[byteCount + (bitsLeftAfter > 0 ? 1 : 0)];

            Read(buffer, 0, byteCount);

            if (bitsLeftAfter > 0) {
                buffer[byteCount] = ReadByteBits(bitsLeftAfter);
            }

            return buffer;
        }

        /// <summary>
        /// Reads a byte from the underlying stream.
        /// </summary>
        public byte ReadByte()
        {
            int bitsLeftInChunk = BitsLeftInChunk;

            if (bitsLeftInChunk <= 0) {
                if (endOfStream) {
                    throw new EndOfStreamException();
                }

                ReadNextChunk();

                bitsLeftInChunk = BitsLeftInChunk;

                if (bitsLeftInChunk <= 0) {
                    throw new EndOfStreamException();
                }
            }

            // With at least 8 bits left in the chunk, index + 1 is still inside the loaded data.
            // With fewer, the byte is split across the refill below.
            if (bitsLeftInChunk >= 8) {
                if ((bitIndex & 7) == 0) {
                    byte value = chunkBuffer[bitIndex >> 3];
                    bitIndex += 8;

                    return value;
                }

                int index = bitIndex >> 3;
                int mod = bitIndex & 7;

                byte result = (byte)(((chunkBuffer[index] >> mod)) | ((chunkBuffer[index + 1] & ((1 << mod) - 1)) << (8 - mod)));

                bitIndex += 8;

                return result;
            }

            // Example: with 3 bits left, value1 holds bits 0 to 2, and after the refill the other
            // 5 bits are shifted up by 3. If the stream ends in between, the second read throws
            // after the first bits were already consumed.
            byte value1 = ReadByteBits(bitsLeftInChunk);
            ReadNextChunk();
            byte value2 = ReadByteBits(8 - bitsLeftInChunk);

            return (byte)(value1 | (value2 << bitsLeftInChunk));
        }

        /// <summary>
        /// Reads a signed byte from the underlying stream.
        /// </summary>
        public sbyte ReadSByte()
        {
            return (sbyte)ReadByte();
        }

        /// <summary>
        /// Reads bytes from the stream into a buffer.
        /// </summary>
        /// <param name="buffer">Buffer to read into</param>
        /// <param name="offset">Index to read into</param>
        /// <param name="count">Number of bytes to read</param>
        /// <returns>Number of bytes actually read.</returns>
        public int Read(byte[] buffer, int offset, int count)
        {
            if (buffer == null) {
                throw new ArgumentNullException("buffer");
            }

            if (count == 0) {
                return 0;
            }

            if (offset < 0 || offset >= buffer.Length) {
                throw new ArgumentOutOfRangeException("offset");
            }

            if (count < 0 || offset + count > buffer.Length) {
                throw new ArgumentOutOfRangeException("count");
            }

            // Byte arguments are turned into bits, and the bit total is rounded up. Example: 20
            // bits available returns 3, the last byte holding only 4 bits.
            return (int)((ReadBitsInternal(buffer, offset * 8, count * 8, true) + 7) >> 3);
        }

        /// <summary>
        /// Reads a specified number of bytes from the underlying stream.
        /// </summary>
        /// <remarks>
        /// This will throw a <see cref="EndOfStreamException"/> if the amount of bytes specified to be read exceeds the length of the stream.
        /// </remarks>
        /// <param name="count">Number of bytes to read from the stream.</param>
        public byte[] ReadBytes(int count)
        {
            if (count < 0) {
                throw new ArgumentOutOfRangeException("count");
            }

            // With a known length, a request that does not fit throws before anything is consumed.
            if (!IsLengthUnknown) {
                long bitsRemaining = Length - Position;

                if ((long)count * 8 > bitsRemaining) {
                    throw new EndOfStreamException();
                }
            }
            else if (count > ChunkBufferSize) {
                byte[] result = new byte[ChunkBufferSize];
                int total = 0;

                while (total < count) {
                    if (total == result.Length) {
                        Array.Resize(ref result, (int)Math.Min((long)result.Length * 2, count));
                    }

                    int read = Read(result, total, result.Length - total);

                    if (read <= 0) {
                        throw new EndOfStreamException();
                    }

                    total += read;
                }

                return result;
            }

            byte[] buffer = new byte[count];

            // A short read throws, but the bytes already read stay consumed.
            if (Read(buffer, 0, count) < count) {
                throw new EndOfStreamException();
            }

            return buffer;
        }

        /// <summary>
        /// Reads a 16-bit integer from the underlying stream.
        /// </summary>
        public short ReadInt16()
        {
            byte value1 = ReadByte();
            byte value2 = ReadByte();

            // Little-endian: the first byte read is the least significant.
            return (short)(value1 | ((int)value2) << 8);
        }

        /// <summary>
        /// Reads a unsigned 16-bit integer from the underlying stream.
        /// </summary>
        public ushort ReadUInt16()
        {
            byte value1 = ReadByte();
            byte value2 = ReadByte();

            return (ushort)(value1 | ((int)value2) << 8);
        }

        /// <summary>
        /// Reads a 32-bit integer from the underlying stream.
        /// </summary>
        public int ReadInt32()
        {
            byte value1 = ReadByte();
            int value2 = ReadByte();
            int value3 = ReadByte();
            int value4 = ReadByte();

            return value1 | (value2 << 8) | (value3 << 16) | (value4 << 24);
        }

        /// <summary>
        /// Reads a unsigned 32-bit integer from the underlying stream.
        /// </summary>
        public uint ReadUInt32()
        {
            byte value1 = ReadByte();
            uint value2 = ReadByte();
            uint value3 = ReadByte();
            uint value4 = ReadByte();

            return value1 | (value2 << 8) | (value3 << 16) | (value4 << 24);
        }

        /// <summary>
        /// Reads a 64-bit integer from the underlying stream.
        /// </summary>
        public long ReadInt64()
        {
            // Declared unsigned so the first byte is zero-extended before the cast to long.
            ulong value1 = ReadByte();
            long value2 = ReadByte();
            long value3 = ReadByte();
            long value4 = ReadByte();
            long value5 = ReadByte();
            long value6 = ReadByte();
            long value7 = ReadByte();
            long value8 = ReadByte();

            return (long)value1 | (value2 << 8) | (value3 << 16) | (value4 << 24) |
                (value5 << 32) | (value6 << 40) | (value7 << 48) | (value8 << 56);
        }

        /// <summary>
        /// Reads an unsigned 64-bit integer from the underlying stream.
        /// </summary>
        public ulong ReadUInt64()
        {
            ulong value1 = ReadByte();
            ulong value2 = ReadByte();
            ulong value3 = ReadByte();
            ulong value4 = ReadByte();
            ulong value5 = ReadByte();
            ulong value6 = ReadByte();
            ulong value7 = ReadByte();
            ulong value8 = ReadByte();

            return value1 | (value2 << 8) | (value3 << 16) | (value4 << 24) |
                (value5 << 32) | (value6 << 40) | (value7 << 48) | (value8 << 56);
        }

        /// <summary>
        /// Reads a maximum of 32 bits from the underlying stream and assigns then to a uint value.
        /// </summary>
        /// <param name="bitCount">Number of bits to read.</param>
        public uint ReadIntBits32(int bitCount)
        {
            if (bitCount < 0 || bitCount > 32) {
                throw new ArgumentOutOfRangeException("bitCount");
            }

            if (bitCount == 0) {
                return 0;
            }

            uint value = 0;

            // Whole widths first, then single bits, all filled from the low end. Example: 27 bits
            // reads 16, then 8, then 3 single bits at positions 24 to 26.
            if (bitCount == 32) {
                value = ReadUInt32();
            }
            else {
                int bitsShifted = 0;

                if (bitCount >= 16) {
                    value = ReadUInt16();
                    bitCount -= 16;
                    bitsShifted += 16;
                }

                if (bitCount >= 8) {
                    value |= ((uint)ReadByte()) << bitsShifted;
                    bitCount -= 8;
                    bitsShifted += 8;
                }

                for (int i = 0; i < bitCount; i++) {
                    if (ReadBit()) {
                        // i + bitsShifted is at most 30 here, since 32 bits goes through
                        // ReadUInt32.
                        value |= (uint)(1 << (i + bitsShifted));
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// Reads a maximum of 64 bits from the underlying stream and assigns then to a ulong value.
        /// </summary>
        /// <param name="bitCount">Number of bits to read.</param>
        public ulong ReadIntBits64(int bitCount)
        {
            if (bitCount < 0 || bitCount > 64) {
                throw new ArgumentOutOfRangeException("bitCount");
            }

            if (bitCount == 0) {
                return 0;
            }

            ulong value = 0;

            if (bitCount == 64) {
                value = ReadUInt64();
            }
            else {
                int bitsShifted = 0;

                if (bitCount >= 32) {
                    value = ReadUInt32();
                    bitCount -= 32;
                    bitsShifted += 32;
                }

                if (bitCount >= 16) {
                    value |= ((ulong)ReadUInt16()) << bitsShifted;
                    bitCount -= 16;
                    bitsShifted += 16;
                }

                if (bitCount >= 8) {
                    value |= ((ulong)ReadByte()) << bitsShifted;
                    bitCount -= 8;
                    bitsShifted += 8;
                }

                for (int i = 0; i < bitCount; i++) {
                    if (ReadBit()) {
                        // 1UL keeps shifts up to 62 inside a 64-bit value.
                        value |= 1UL << (i + bitsShifted);
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// Reads a 32-bit integer from the underlying stream packed in 7-bit frames.
        /// </summary>
        public uint ReadPackedUInt32()
        {
            bool cont = true;

            uint value = 0;
            int shift = 0;

            while (cont) {
                byte currentByte = ReadByte();

                // Each byte carries 7 value bits, low group first. The high bit set means another
                // byte follows. Example: 0xAC, 0x02 gives 44 | (2 << 7) = 300.
                cont = (currentByte & 128) == 128;
                currentByte &= 127;

                value |= ((uint)currentByte) << (shift * 7);
                shift++;
            }

            return value;
        }

        /// <summary>
        /// Reads a 64-bit integer from the underlying stream packed in 7-bit frames.
        /// </summary>
        public ulong ReadPackedUInt64()
        {
            bool cont = true;

            ulong value = 0;
            int shift = 0;

            while (cont) {
                byte currentByte = ReadByte();

                cont = (currentByte & 128) == 128;
                currentByte &= 127;

                value |= ((ulong)currentByte) << (shift * 7);
                shift++;
            }

            return value;
        }

        /// <summary>
        /// Reads a Single from the underlying stream.
        /// </summary>
        public unsafe float ReadSingle()
        {
            uint value = ReadUInt32();
            // Reinterprets the 32 bits as an IEEE 754 single without numeric conversion.
            return *((float*)&value);
        }

        /// <summary>
        /// Reads a Double from the underlying stream.
        /// </summary>
        public unsafe double ReadDouble()
        {
            ulong value = ReadUInt64();
            // Reinterprets the 64 bits as an IEEE 754 double without numeric conversion.
            return *((double*)&value);
        }

        /// <summary>
        /// Reads a decimal from the underlying stream.
        /// </summary>
        public decimal ReadDecimal()
        {
            // The four ints are read in the order the decimal(int[]) constructor expects: low,
            // middle and high words, then flags. Flags it rejects make it throw ArgumentException.
            for (int i = 0; i < 4; i++) {
                tempIntBuffer[i] = ReadInt32();
            }

            return new decimal(tempIntBuffer);
        }

        /// <summary>
        /// Reads a string from the underlying stream.
        /// </summary>
        public string ReadString()
        {
            // The prefix is a packed byte count, not a char count. A value above int.MaxValue
            // becomes negative here, and ReadBytes then throws ArgumentOutOfRangeException.
            int byteCount = (int)ReadPackedUInt32();
            byte[] buffer = ReadBytes(byteCount);

            return encoding.GetString(buffer);
        }

        /// <summary>
        /// Reads a string from the underlying stream using the specified encoding.
        /// </summary>
        public string ReadString(Encoding encoding)
        {
            if (encoding == null) {
                throw new ArgumentNullException("encoding");
            }

            // This uses the given encoding, which hides the reader's own encoding field.
            int byteCount = (int)ReadPackedUInt32();
            byte[] buffer = ReadBytes(byteCount);

            return encoding.GetString(buffer);
        }
    }
}
