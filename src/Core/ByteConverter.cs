/*
 * Converts between unsigned bytes, signed bytes and chars one element at a time. Each method
 * allocates a new array of the same length and casts every element into it.
 */
namespace Core
{
    public class ByteConverter
    {
        public static sbyte[] ToSbytes(byte[] data)
        {
            sbyte[] result = new sbyte[data.Length];
            for (int i = 0; i < result.Length; i++)
            {
                // The unchecked cast keeps the bits, so byte 200 becomes -56, and ToBytes turns
                // -56 back into 200.
                result[i] = (sbyte)data[i];
            }
            return result;
        }

        public static byte[] ToBytes(sbyte[] data)
        {
            byte[] result = new byte[data.Length];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = (byte)data[i];
            }
            return result;
        }

        public static char[] ToChars(sbyte[] data)
        {
            char[] result = new char[data.Length];
            for (int i = 0; i < result.Length; i++)
            {
                // Casting a negative sbyte to char sign-extends it, so -1 becomes U+FFFF rather
                // than 255.
                result[i] = (char)data[i];
            }
            return result;
        }
    }
}
