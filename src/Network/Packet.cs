/*
 * A message made of a one-byte Code plus either an outgoing ByteWriter, from the constructors
 * without data, or an incoming ByteReader over received bytes. GetPayload and GetBuffer return
 * whichever side exists, and the other side is null.
 */
namespace Network {
    using Core;

    public class Packet {
        public sbyte Code;
        private ByteReader reader;
        private ByteWriter writer;

        public Packet(int value) {
            // The cast keeps only the low 8 bits, so 200 becomes -56.
            this.Code = (sbyte) value;
            this.writer = new ByteWriter();
        }

        public Packet() {
            this.writer = new ByteWriter();
        }

        public Packet(sbyte type) {
            this.Code = type;
            this.writer = new ByteWriter();
        }

        public Packet(sbyte type, sbyte[] data) {
            this.Code = type;
            this.reader = new ByteReader(data);
        }

        public sbyte[] GetBytes() {
            // a message that came in: the bytes of its payload not read yet
            if (this.writer == null) { sbyte[] rest = new sbyte[this.reader.Available()]; this.reader.ReadFully(ref rest); return rest; }
            return this.writer.ToArray();
        }

        public ByteReader GetPayload() {
            return this.reader;
        }

        public ByteWriter GetBuffer() {
            return this.writer;
        }

        public void Flush() {
        }
    }
}
