/*
 * Subclasses ByteWriter with ReadSbytes, which returns the written content through ToArray.
 */
using Core;

namespace Game
{
    public class SbyteReader : ByteWriter
    {
        public SbyteReader() { }

        public sbyte[] ReadSbytes()
        {
            return this.ToArray();
        }
    }
}
