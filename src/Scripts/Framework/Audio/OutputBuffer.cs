using System;

namespace Unity.IO.Compression {
    // writes bits (least significant first) and bytes into the caller's array
    internal class OutputBuffer {
        byte[] byteBuffer;
        int pos;
        uint bitBuf;    // bits not yet written out
        int bitCount;

        public OutputBuffer(byte[] output) {
            byteBuffer = output;
        }

        public int BytesWritten { get { return pos; } }
        public int FreeBytes { get { return byteBuffer.Length - pos; } }

        // bytes that the pending bits will take once flushed
        public int BitsInBuffer { get { return (bitCount + 7) / 8; } }

        public void WriteBits(int n, uint bits) {
            bitBuf |= bits << bitCount;
            for (bitCount += n; bitCount >= 8; bitCount -= 8, bitBuf >>= 8) {
                byteBuffer[pos++] = (byte)bitBuf;
            }
        }

        // pads the pending bits with zeros up to a byte boundary
        public void FlushBits() {
            if (bitCount > 0) {
                WriteBits(8 - bitCount, 0);
            }
        }

        public void WriteUInt16(ushort value) {
            WriteBits(16, value);
        }

        public void WriteBytes(byte[] byteArray, int offset, int count) {
            Array.Copy(byteArray, offset, byteBuffer, pos, count);
            pos += count;
        }
    }
}
