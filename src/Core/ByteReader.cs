/*
 * Reads big-endian integers, booleans and length-prefixed UTF-8 strings in sequence from a
 * signed-byte array, moving one shared read position forward. The array is either passed in by the
 * caller or loaded from a Resources text asset and run through Compression.Decompress. Single-byte
 * reads clamp at the end and return 0, while the multi-byte integer reads index the array
 * directly. String reads take a 2-byte length from ReadInt16 and then that many bytes, which is
 * the layout ByteWriter.WriteUtf8String produces.
 */
using System.Text;
using UnityEngine;
using Core;
namespace Core
{
	public class ByteReader
	{
		public sbyte[] Data;

		/// <summary>
		/// Index of the next byte to read; every read method advances it.
		/// </summary>
		private int position;

		/// <summary>
		/// Saved position that ResetToMark restores, so a section can be read twice.
		/// </summary>
		private int mark;

		public ByteReader()
		{
		}

		public ByteReader(sbyte[] data)
		{
			Data = data;
		}

		public ByteReader(string resourcePath)
		{
			TextAsset textAsset = (TextAsset)Resources.Load(resourcePath, typeof(TextAsset));
			Data = Compression.Decompress(textAsset.bytes);
		}

		public sbyte ReadSignedByte()
		{
			if (position < Data.Length)
			{
				return Data[position++];
			}
			// Past the end the position is pinned to Data.Length, so RemainingBytes reports 0 and
			// each further call returns 0.
			position = Data.Length;
			return 0;
		}

		public sbyte ReadSignedByteValue()
		{
			return ReadSignedByte();
		}

		public sbyte ReadSignedByteAlt()
		{
			return ReadSignedByte();
		}

		public void SetMark(int index)
		{
			mark = position;
		}

		public void ResetToMark()
		{
			position = mark;
		}

		public byte ReadUnsignedByte()
		{
			return ToUnsignedByte(ReadSignedByte());
		}

		public short ReadInt16()
		{
			short num = 0;
			for (int i = 0; i < 2; i++)
			{
				num <<= 8;
				// Masking with 255 stops a negative byte from sign-extending: bytes 0x01, 0xFF
				// give (1 << 8) | 255 = 511, not -1.
				num = (short)(num | (short)(255 & Data[position++]));
			}
			return num;
		}

		public ushort ReadUInt16()
		{
			ushort num = 0;
			for (int i = 0; i < 2; i++)
			{
				num <<= 8;
				num |= (ushort)(255 & Data[position++]);
			}
			return num;
		}

		public int ReadInt32()
		{
			int num = 0;
			for (int i = 0; i < 4; i++)
			{
				num <<= 8;
				num |= 255 & Data[position++];
			}
			return num;
		}

		public long ReadInt64()
		{
			long num = 0L;
			for (int i = 0; i < 8; i++)
			{
				num <<= 8;
				num |= 255 & Data[position++];
			}
			return num;
		}

		public bool ReadBool()
		{
			// Only a positive byte counts as true: 1 gives true, while 0 and any byte from 0x80 up
			// (read as negative) give false.
			if (ReadSignedByte() <= 0)
			{
				return false;
			}
			return true;
		}

		public bool ReadFlag()
		{
			if (ReadSignedByte() <= 0)
			{
				return false;
			}
			return true;
		}

		public string ReadUtf8String()
		{
			short num = ReadInt16();
			// A length prefix above 32767 reads as a negative short, and allocating the array then
			// throws OverflowException.
			byte[] array = new byte[num];
			for (int i = 0; i < num; i++)
			{
				array[i] = ToUnsignedByte(ReadSignedByte());
			}
			Encoding encoding = new UTF8Encoding();
			return encoding.GetString(array);
		}

		public string ReadUtf8Text()
		{
			short num = ReadInt16();
			byte[] array = new byte[num];
			for (int i = 0; i < num; i++)
			{
				array[i] = ToUnsignedByte(ReadSignedByte());
			}
			Encoding encoding = new UTF8Encoding();
			return encoding.GetString(array);
		}

		public string ReadText()
		{
			return ReadUtf8Text();
		}

		public int ReadByteOrEnd()
		{
			if (position < Data.Length)
			{
				return ReadUnsignedByte();
			}
			// Returns 0 to 255 for a byte and -1 once the data is used up, so callers can loop
			// until they see -1.
			return -1;
		}

		public int ReadSBytesInto(ref sbyte[] target)
		{
			if (target == null)
			{
				return 0;
			}
			int num = 0;
			for (int i = 0; i < target.Length; i++)
			{
				// Past the end, ReadSignedByte fills the remaining slots with 0.
				target[i] = ReadSignedByte();
				if (position > Data.Length)
				{
					return -1;
				}
				num++;
			}
			return num;
		}

		public void ReadSBytesFull(ref sbyte[] target)
		{
			// Reads nothing and leaves target untouched unless all target.Length bytes still
			// remain.
			if (target == null || target.Length + position > Data.Length)
			{
				return;
			}
			for (int i = 0; i < target.Length; i++)
			{
				target[i] = ReadSignedByte();
			}
		}

		public int RemainingBytes()
		{
			if (Data == null)
			{
				// -1 marks a released reader (Data null), which is different from one read to the
				// end, which gives 0.
				return -1;
			}
			return Data.Length - position;
		}

		public static byte ToUnsignedByte(sbyte value)
		{
			// Zero and negative values go through +256: -1 becomes 255, -128 becomes 128, and 0
			// becomes 256, which the byte cast wraps back to 0.
			if (value > 0)
			{
				return (byte)value;
			}
			return (byte)(value + 256);
		}

		public static byte[] ToUnsignedBytes(sbyte[] values)
		{
			byte[] array = new byte[values.Length];
			for (int i = 0; i < values.Length; i++)
			{
				if (values[i] > 0)
				{
					array[i] = (byte)values[i];
				}
				else
				{
					array[i] = (byte)(values[i] + 256);
				}
			}
			return array;
		}

		public void Release()
		{
			Data = null;
		}

		public void ReleaseBuffer()
		{
			Data = null;
		}

		public sbyte ReadSByte() { return ReadSignedByte(); }

		public short ReadShort() { return ReadInt16(); }

		public ushort ReadUnsignedShort() { return ReadUInt16(); }

		public int ReadInt() { return ReadInt32(); }

		public bool ReadBoolean() { return ReadBool(); }

		public string ReadUTF() { return ReadUtf8String(); }

		public string ReadUtf() { return ReadUtf8String(); }

		public string AsString() { return ReadUtf8String(); }

		public void ReadFully(ref sbyte[] target) { ReadSBytesFull(ref target); }

		public int Available() { return RemainingBytes(); }

		public void awg(ref sbyte[] target) { ReadSBytesFull(ref target); }

		public void ReadSBytesRange(ref sbyte[] target, int offset, int count)
		{
			if (target == null)
			{
				return;
			}
			for (int i = 0; i < count; i++)
			{
				// offset shifts where bytes land: offset 4 with count 3 fills target[4] to
				// target[6].
				target[i + offset] = ReadSignedByte();
				if (position > Data.Length)
				{
					break;
				}
			}
		}
	}
}
