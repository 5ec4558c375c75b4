using System;

namespace Unity.IO.Compression {
    // accepts uncompressed bytes and remembers how much they were
    // pulls up to 64k bytes and emits a stored block (the length specified in bits 3 to 18)
    // LEN   NLEN (bytes)
    // 5 bytes
    // bits  1       2
    // least significant bits of first byte -- we use final=0, type=00
    // there might also be up to 7 "extra bits" before the length to align
    // on a byte boundary
    // so we can represent up to 65536 bytes in 65536+5 bytes
    // for every 64k.

    // we might use this as last block -- should be better than the 3.5 bit overhead of
    // fixed huffman
internal class CopyEncoder {
    const int PaddingSize = 5;
    const int MaxUncompressedBlockSize = 65536;

    public CopyEncoder() {
    }

    public void GetBlock(DeflateInput input, OutputBuffer output, bool isFinal) {
        int count = 0;

        if (input != null) {
            count = Math.Min(input.Count, output.FreeBytes - PaddingSize - output.BitsInBuffer);

            // if our buffer was an odd number of bytes in size then we might have to reduce by another byte
             if (count > MaxUncompressedBlockSize - PaddingSize) {
                count = MaxUncompressedBlockSize - PaddingSize;
            }
        }
        if (isFinal) {
            output.WriteBits(3, 1);
        } else {
            output.WriteBits(3, 0);
        }
        output.FlushBits(); // emit pending bits so we are byte boundary
        WriteLenNLen((ushort)count, output); // dump length and ~length
        if (input != null && count > 0) {
            output.WriteBytes(input.Buffer, input.StartIndex, count);
            input.ConsumeBytes(count);
        }
    }

    // dumps length and ~length
    void WriteLenNLen(ushort len, OutputBuffer output) {
        output.WriteUInt16(len);
        ushort notLen = (ushort)~len;
        output.WriteUInt16(notLen);
    }
}
}
