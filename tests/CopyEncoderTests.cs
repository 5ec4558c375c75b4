/*
 * Checks that CopyEncoder.GetBlock writes stored deflate blocks which .NET's DeflateStream
 * inflates back to the input. It also checks that a block is cut to the output room and that
 * DeflateInput moves past what was taken. Block gives each call a fresh OutputBuffer of the given
 * size and keeps only the bytes written. Inflate joins the blocks in order and decompresses them.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using Unity.IO.Compression;
using Xunit;

public class CopyEncoderTests
{
    /// <summary>
    /// At 70000 bytes the input is longer than one stored block can carry, so the second test needs
    /// two blocks.
    /// </summary>
    static readonly byte[] Bytes = Enumerable.Range(0, 70000).Select(i => (byte)(i * 7 + i / 256)).ToArray();

    static byte[] Inflate(params byte[][] blocks)
    {
        using var inflater = new DeflateStream(new MemoryStream(blocks.SelectMany(b => b).ToArray()), CompressionMode.Decompress);
        var inflated = new MemoryStream();
        inflater.CopyTo(inflated);
        return inflated.ToArray();
    }

    static byte[] Block(DeflateInput input, int room, bool isFinal)
    {
        var written = new byte[room];
        var output = new OutputBuffer(written);
        new CopyEncoder().GetBlock(input, output, isFinal);
        return written.Take(output.BytesWritten).ToArray();
    }

    [Fact]
    public void StoredBlocksInflateBackToTheInput()
    {
        var final = Block(new DeflateInput { Buffer = Bytes, Count = 1000 }, 2000, true);
        Assert.Equal(Bytes.Take(1000), Inflate(final));
        var first = Block(new DeflateInput { Buffer = Bytes, StartIndex = 5, Count = 1000 }, 2000, false);
        // A non-final block must be followed by a final one; a final block made from null input
        // ends the stream and adds no data.
        Assert.Equal(Bytes.Skip(5).Take(1000), Inflate(first, Block(null, 10, true)));
    }

    [Fact]
    public void ABlockIsCutToTheRoomLeftAndTheRestWaits()
    {
        var input = new DeflateInput { Buffer = Bytes, Count = 100 };
        var first = Block(input, 20, false);
        Assert.Equal(20, first.Length);
        // Of the 20 bytes of room, the 5-byte stored-block header takes 5, leaving 15 for data, so
        // the input moves to StartIndex 15 with 85 bytes left.
        Assert.Equal((15, 85), (input.StartIndex, input.Count));
        Assert.Equal(Bytes.Take(100), Inflate(first, Block(input, 200, true)));
        Assert.Equal(0, input.Count);

        input = new DeflateInput { Buffer = Bytes, Count = Bytes.Length };
        first = Block(input, 80000, false);
        // Even with 80000 bytes of room, the first block takes only 65531 of the 70000 bytes,
        // which leaves 4469 for the final block.
        Assert.Equal(Bytes.Length - 65531, input.Count);
        Assert.Equal(Bytes, Inflate(first, Block(input, 80000, true)));
    }
}
