/*
 * Round-trip tests for the bit-level writer and reader. Values of many widths and encodings are
 * written to a memory stream, the writer is flushed, the stream is rewound, and a reader must
 * return each value in the same order. The second test checks that reader positions count bits,
 * not bytes, for seeks and skips tens of thousands of bits into the stream.
 */
using System.IO;
using Utils.IO;
using Xunit;

/// <summary>
/// Tests sharing the "Engine" collection name are not run in parallel with each other by xUnit.
/// </summary>
[Collection("Engine")]
public class BitStreamTests
{
    [Fact]
    public void BitReaderReadsBackWhatBitWriterWrote()
    {
        var stream = new MemoryStream();
        var writer = new BitWriter(stream);
        writer.WriteBit(true);
        // 5 is binary 101, which fits the 3 bits given; the reader must be given the same width
        // back, since the width is not stored.
        writer.WriteIntBits32(5, 3);
        // 0x1_2345_6789 lies between 2^32 and 2^33, so it needs 33 bits and is written into 37
        // with the top 4 bits zero.
        writer.WriteIntBits64(0x1_2345_6789UL, 37);
        writer.WritePackedUInt32(300);
        writer.WritePackedUInt64(1UL << 50);
        writer.WriteInt16(-2);
        writer.WriteInt32(-70000);
        writer.WriteUInt64(ulong.MaxValue - 1);
        writer.WriteSingle(1.5f);
        writer.WriteDouble(-2.25);
        writer.WriteDecimal(12.345m);
        writer.WriteString("héllo");
        // Flushed before rewinding so buffered bits reach the stream before the reader is made.
        writer.Flush(true);

        stream.Position = 0;
        var reader = new BitReader(stream);
        Assert.True(reader.ReadBit());
        Assert.Equal(5u, reader.ReadIntBits32(3));
        Assert.Equal(0x1_2345_6789UL, reader.ReadIntBits64(37));
        Assert.Equal(300u, reader.ReadPackedUInt32());
        Assert.Equal(1UL << 50, reader.ReadPackedUInt64());
        Assert.Equal(-2, reader.ReadInt16());
        Assert.Equal(-70000, reader.ReadInt32());
        Assert.Equal(ulong.MaxValue - 1, reader.ReadUInt64());
        Assert.Equal(1.5f, reader.ReadSingle());
        Assert.Equal(-2.25, reader.ReadDouble());
        Assert.Equal(12.345m, reader.ReadDecimal());
        Assert.Equal("héllo", reader.ReadString());
    }

    [Fact]
    public void BitReaderSeeksAndSkipsByBitsAcrossChunks()
    {
        var stream = new MemoryStream();
        var writer = new BitWriter(stream);
        // The single leading bit puts every following Int16 one bit off a byte boundary, so each
        // seek below lands mid-byte.
        writer.WriteBit(true);
        for (int i = 0; i < 5000; i++) writer.WriteInt16((short)i);
        writer.Flush(true);

        stream.Position = 0;
        var reader = new BitReader(stream);
        // 1 + 4000 * 16 = 64001 bits skips the lead bit and values 0 to 3999, so the next read is
        // 4000; Seek returns the new bit position.
        Assert.Equal(1 + 4000 * 16, reader.Seek(1 + 4000 * 16, SeekOrigin.Begin));
        Assert.Equal(4000, reader.ReadInt16());
        // Skips values 4001 to 4010, leaving 4011 next.
        reader.SkipBits(16 * 10);
        Assert.Equal(4011, reader.ReadInt16());
        // Bit 17 is where value 1 starts: the lead bit plus one 16-bit value.
        reader.Position = 1 + 16;
        Assert.Equal(1, reader.ReadInt16());
        // After reading value 1 the position is 33; going back 16 bits returns to 17.
        Assert.Equal(17, reader.Seek(-16, SeekOrigin.Current));
        reader.Position = 0;
        Assert.True(reader.ReadBit());
    }
}
