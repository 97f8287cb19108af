using System.IO;
using System.IO.Compression;
namespace Core
{
	public class Compression
	{
		public static byte[] Compress(sbyte[] data)
		{
			MemoryStream output = new MemoryStream();
			using (GZipStream zip = new GZipStream(output, CompressionMode.Compress))
			{
				zip.Write(ByteConverter.ToBytes(data), 0, data.Length);
			}
			return output.ToArray();
		}

		public static sbyte[] Decompress(byte[] data)
		{
			MemoryStream output = new MemoryStream();
			using (GZipStream zip = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
			{
				zip.CopyTo(output);
			}
			return ByteConverter.ToSbytes(output.ToArray());
		}
	}
}
