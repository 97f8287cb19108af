/*
 * Subclasses ByteReader with constructors that either wrap a signed byte array by assigning Data
 * or defer to the base path constructor.
 */
using Core;


namespace Game
{
    public class ByteArrayReader : ByteReader
    {
        public ByteArrayReader() { }

        public ByteArrayReader(sbyte[] data)
        {
            this.Data = data;
        }

        public ByteArrayReader(string path)
            : base(path)
        {
        }
    }
}
