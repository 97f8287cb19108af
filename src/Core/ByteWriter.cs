/*
 * Serializes values into a growable signed-byte buffer in big-endian order, mirroring ByteReader.
 * Each typed write first calls EnsureCapacity for its full size and then appends byte by byte
 * through AppendSByte, which does no bounds check of its own. Strings are written as a 2-byte
 * length followed by their bytes. ToArray copies out only the written prefix.
 */
using UnityEngine;
using System.Text;
using System;
using Core;

namespace Core
{
	public class ByteWriter
	{
		/// <summary>
		/// Number of bytes written so far, which is also the index of the next free slot.
		/// </summary>
		private int position;

		public sbyte[] buffer = new sbyte[2048];

		/// <summary>
		/// Must stay equal to buffer.Length, because EnsureCapacity checks against this field and
		/// not against the array.
		/// </summary>
		private int capacity = 2048;

		public ByteWriter()
		{
		}

		public void WriteSByte(sbyte value)
		{
			EnsureCapacity(1);
			buffer[position++] = value;
		}

		public void AppendSByte(sbyte value)
		{
			// No capacity check here, so callers must reserve room with EnsureCapacity first, as
			// every multi-byte writer does.
			buffer[position++] = value;
		}

		public void WriteSignedByte(sbyte value)
		{
			WriteSByte(value);
		}

		public void WriteIntAsByte(int value)
		{
			WriteSByte((sbyte)value);
		}

		public void WriteByte(byte value)
		{
			WriteSByte((sbyte)value);
		}

		public void WriteByteArray(byte[] values)
		{
			EnsureCapacity(values.Length);
			for (int i = 0; i < values.Length; i++)
			{
				AppendSByte((sbyte)values[i]);
			}
		}

		public void WriteSByteArray(sbyte[] values)
		{
			EnsureCapacity(values.Length);
			for (int i = 0; i < values.Length; i++)
			{
				AppendSByte(values[i]);
			}
		}

		public void WriteInt16(short value)
		{
			EnsureCapacity(2);
			for (int num = 1; num >= 0; num--)
			{
				// Shifts of 8 and then 0 write the high byte first: 258 is written as 0x01, 0x02.
				AppendSByte((sbyte)((int)value >> num * 8));
			}
		}

		public void WriteIntAsInt16(int value)
		{
			EnsureCapacity(2);
			short num = (short)value;
			for (int num2 = 1; num2 >= 0; num2--)
			{
				AppendSByte((sbyte)(num >> num2 * 8));
			}
		}

		public void WriteUInt16(ushort value)
		{
			EnsureCapacity(2);
			for (int num = 1; num >= 0; num--)
			{
				AppendSByte((sbyte)(value >> num * 8));
			}
		}

		public void WriteInt32(int value)
		{
			EnsureCapacity(4);
			for (int num = 3; num >= 0; num--)
			{
				AppendSByte((sbyte)(value >> num * 8));
			}
		}

		public void WriteInt64(long value)
		{
			EnsureCapacity(8);
			for (int num = 7; num >= 0; num--)
			{
				AppendSByte((sbyte)(value >> num * 8));
			}
		}

		public void WriteBool(bool value)
		{
			WriteSByte((sbyte)(value ? 1 : 0));
		}

		public void AppendBool(bool value)
		{
			WriteSByte((sbyte)(value ? 1 : 0));
		}

		public void WriteString(string value)
		{
			// The prefix counts chars and the sbyte cast keeps only the low 8 bits of each UTF-16
			// char, so the output matches ReadUtf8String's decoding only for ASCII text.
			char[] array = value.ToCharArray();
			WriteInt16((short)array.Length);
			EnsureCapacity(array.Length);
			for (int i = 0; i < array.Length; i++)
			{
				AppendSByte((sbyte)array[i]);
			}
		}

		public void WriteUtf8String(string value)
		{
			Encoding unicode = Encoding.Unicode;
			Encoding utF = Encoding.UTF8;
			// The text is encoded as UTF-16 and then converted to UTF-8, and the prefix is the
			// UTF-8 byte count: "é" gets prefix 2 followed by two bytes.
			byte[] bytes = unicode.GetBytes(value);
			byte[] bytes2 = Encoding.Convert(unicode, utF, bytes);
			WriteInt16((short)bytes2.Length);
			EnsureCapacity(bytes2.Length);
			for (int i = 0; i < bytes2.Length; i++)
			{
				sbyte converted = (sbyte)bytes2[i];
				AppendSByte(converted);
			}
		}

		public void WriteSByteToBuffer(sbyte value)
		{
			WriteSByte(value);
		}

		public void AppendSByteArray(sbyte[] values)
		{
			WriteSByteArray(values);
		}

		public sbyte[] ToArray()
		{
			if (position <= 0)
			{
				// Returns null rather than an empty array when nothing has been written, so
				// callers must check for null.
				return null;
			}
			sbyte[] array = new sbyte[position];
			for (int i = 0; i < position; i++)
			{
				array[i] = buffer[i];
			}
			return array;
		}

		public void EnsureCapacity(int count)
		{
			// Growth example: with capacity 2048, position 2040 and count 16, 2056 exceeds 2048,
			// so the old contents are copied into a new array of 2048 + 1024 + 16 = 3088 bytes.
			if (position + count > capacity)
			{
				sbyte[] array = new sbyte[capacity + 1024 + count];
				for (int i = 0; i < capacity; i++)
				{
					array[i] = buffer[i];
				}
				buffer = null;
				buffer = array;
				capacity += 1024 + count;
			}
		}

		public byte ToUnsignedByteValue(sbyte value)
		{
			if (value > 0)
			{
				return (byte)value;
			}
			return (byte)(value + 256);
		}

		public byte[] ToUnsignedByteArray(sbyte[] values)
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

		public void Write(sbyte value) { WriteSByte(value); }

		public void Write(int value) { WriteInt32(value); }

		public void Put(int value) { WriteSByte((sbyte)value); }

		public void Put(short value) { WriteInt16(value); }

		public void Put(bool value) { WriteBool(value); }

		public void Append(string value) { WriteUtf8String(value); }

		public void Append(bool value) { WriteBool(value); }

		public void Append(int value) { WriteInt32(value); }

		public void WriteValue(short value) { WriteInt16(value); }

		public void WriteValue(int value) { WriteInt32(value); }

		public void WriteValue(bool value) { WriteBool(value); }

		public void WriteInt(int value) { WriteInt32(value); }

		public void WriteUTF(string value) { WriteUtf8String(value); }

		public void axb(int value) { WriteSByte((sbyte)value); }

		public void Clear()
		{
			buffer = null;
		}

		public void ClearBuffer()
		{
			buffer = null;
		}
	}
}
