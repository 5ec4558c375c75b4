namespace Unity.IO.Compression {
    // the bytes still to be encoded: Buffer[StartIndex .. StartIndex + Count)
    internal class DeflateInput {
        public byte[] Buffer { get; set; }
        public int StartIndex { get; set; }
        public int Count { get; set; }

        public void ConsumeBytes(int n) {
            StartIndex += n;
            Count -= n;
        }
    }
}
