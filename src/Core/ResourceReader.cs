/*
 * Wraps a ByteReader over signed bytes and offers typed reads that each delegate to it. The bytes
 * come either from a Unity TextAsset resource or from an array the caller supplies. Load builds a
 * reader at once through Create. ProcessPendingLoad instead builds one from pendingPath into the
 * static Loaded field, but only when loadState is 2; it sets loadState to 1 during the build and
 * to 0 afterwards.
 */
using UnityEngine;

namespace Core
{
	public class ResourceReader
	{
		private ByteReader reader;

		public static ResourceReader Loaded;

		private static int loadState;

		private static string pendingPath;

		public ResourceReader(string var) {
            // Resources.Load returns null when no TextAsset exists at the path, and reading
            // data.bytes then throws, so a missing resource never yields a null reader.
            TextAsset data = (TextAsset)Resources.Load(var, typeof(TextAsset));
            this.reader = new ByteReader(ByteConverter.ToSbytes(data.bytes));
        }

		public static void ProcessPendingLoad() {
            if (loadState == 2) { // file read
                loadState = 1; // using
                Loaded = Create(pendingPath);
                loadState = 0; // not using
            }
		}

		public static ResourceReader Load(string var) {
            return Create(var);
        }

		// Reading a file
		private static ResourceReader Create(string var) {
            return new ResourceReader(var);
        }

		public ResourceReader(sbyte[] data) {
            this.reader = new ByteReader(data);
		}

		public short ReadShort() {
            return this.reader.ReadInt16();
		}

		public int ReadInt() {
            return this.reader.ReadInt32();
		}

		public long ReadLong() {
            return this.reader.ReadInt64();
		}

		public void ReadBytes(ref sbyte[] buffer) {
            this.reader.ReadSBytesInto(ref buffer);
		}

		public void ResetPosition() {
            this.reader.Release();
		}

		/// <summary>
		/// ResetPosition and ResetCursor both call the same Release on the reader.
		/// </summary>
		public void ResetCursor() {
            this.reader.Release();
        }

        public string ReadString() {
            return this.reader.ReadText();
        }

        public sbyte ReadSbyte() {
            return this.reader.ReadSignedByteAlt();
        }

        public bool ReadBool() {
            return this.reader.ReadFlag();
        }

        /**
		 * Read and return a single byte as int.
		 * @return the byte value.
		 */
        public int ReadByteValue() {
            // Casting to byte maps the signed value into 0..255, so a read of -1 becomes 255.
            return (byte)this.reader.ReadSignedByteAlt();
        }

        public int ReadVarInt() {
            // Returns the reader's unsigned 16-bit read, in the range 0..65535.
            return this.reader.ReadUInt16();
        }

		/**
		 * Read a specified amount of bytes and store in the buffer
		 * @param b the target buffer
		 */

        public void ReadBlock(ref sbyte[] _data) {
            this.reader.ReadSBytesInto(ref _data);
        }

		public int ReadUInt() {
            return this.reader.RemainingBytes();
		}
	}
}
