/*
 * Loads a packed resource archive into memory and serves its named entries as raw signed bytes or
 * as decoded textures. The constructor reads the whole file once: an entry count, then a name and
 * a length for each entry, then one data block. All of it is XOR-decoded with a repeating key, and
 * each entry's offset in that block is recorded. Static helpers keep a current archive, cached by
 * name, and a fallback archive. SetCurrent or SetFallback must run before the matching
 * ReadEntryFrom helper or CloseCurrent is used.
 */
using System;
using System.IO;
using System.Collections;
namespace Network{
    public class AssetArchive
    {
        /// <summary>
        /// Set by SetCurrent; ReadEntryFromCurrent and CloseCurrent dereference it without a null
        /// check.
        /// </summary>
        public static AssetArchive CurrentArchive;
        public static AssetArchive FallbackArchive;

        /// <summary>
        /// Maps each name passed to SetCurrent to its loaded archive, so a name is read from disk
        /// only once; SetFallback does not use this cache.
        /// </summary>
        public static Hashtable Cache = new Hashtable(); 

        private String[] entryNames;
        private int[] entryOffsets;
        private int[] entryLengths;
        private SByte[] data;
        private int entryCount;
        /// <summary>
        /// Built in the constructor as one byte for the entry count plus nameLength + 3 for each
        /// entry.
        /// </summary>
        private int headerSize;
        private String path;

        public static void CloseCurrent()
        {
            CurrentArchive.CloseReader();
            CurrentArchive = null;
        }

        /// <summary>
        /// Repeating XOR key; XOR is its own inverse, so Decrypt both encodes and decodes.
        /// </summary>
        public SByte[] XorKey = new SByte[] {1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13};

        /// <summary>
        /// Captured from XorKey.Length in the constructor; Decrypt wraps the key index with this
        /// value, not with the array's current length.
        /// </summary>
        private int keyLength;

        private Core.ResourceReader reader;

        public AssetArchive(String fileName)
        {
            this.keyLength = XorKey.Length;
            int nameLength = 0;

            sbyte[] nameBytes;
            int offset = 0;
            int totalLength = 0;
            this.path = fileName;
            this.headerSize = 0;
            this.OpenReader();
            try
            {
                // Read order: entry count, then for each entry a name length, the name bytes and a
                // data length, then one block holding all entry data back to back.
                this.entryCount = this.DecodeInt(this.reader.ReadByteValue());
                (this.headerSize)++;
                this.entryNames = new String[this.entryCount];
                this.entryOffsets = new int[this.entryCount];
                this.entryLengths = new int[this.entryCount];
                int index = 0;
                while(index < this.entryCount)
                {
                    nameLength = this.DecodeInt(this.reader.ReadSbyte());
                    nameBytes = new SByte[nameLength];
                    this.reader.ReadBytes(ref nameBytes);
                    // Each buffer is decoded starting from key position 0, so every name and the
                    // data block restart the key.
                    this.Decrypt(nameBytes);
                    this.entryNames[index] = new String(Core.ByteConverter.ToChars(nameBytes));
                    // Offsets are running sums of earlier lengths: lengths 4, 6 and 3 give offsets
                    // 0, 4 and 10 and a 13-byte data block.
                    this.entryOffsets[index] = offset;
                    this.entryLengths[index] = this.DecodeInt(this.reader.ReadVarInt());
                    offset += this.entryLengths[index];
                    totalLength += this.entryLengths[index];
                    this.headerSize += nameLength + 3;
                    index++;
                }

                this.data = new sbyte[totalLength];
                this.reader.ReadBlock(ref this.data);
                this.Decrypt(this.data);
            }
            catch(System.IO.IOException)
            {
            }

            // Runs after parsing whether or not an IOException ended it early; the payload stays
            // in memory, so later reads do not touch the file.
            this.CloseReader();
        }

        public static Core.TextureImage ReadEntryFromCurrent(String name)
        {
            // A null name is replaced with a localized resource string before the lookup.
            return AssetArchive.CurrentArchive.ReadEntry(((name != null)?(name):(App.Localization.StringResources.GetString5())));
        }

        public static Core.TextureImage ReadEntryFromFallback(String name)
        {
            return AssetArchive.FallbackArchive.ReadEntry(((name != null)?(name):(App.Localization.StringResources.GetString5())));
        }

        public static void SetCurrent(String name)
        {
            AssetArchive archive = (AssetArchive)AssetArchive.Cache[name];
            if(archive != null)
            {
                AssetArchive.CurrentArchive = archive;
            }
            else
            {
                // The file path is StringTable.GetDefaultLabel() followed by the name, while the
                // cache key is the bare name.
                AssetArchive.CurrentArchive = new AssetArchive(StringTable.GetDefaultLabel() + name);
                AssetArchive.Cache[name] = AssetArchive.CurrentArchive;
            }
        }

        public static void SetFallback(String name)
        {
            // Builds a new archive on every call, even for a name it has loaded before.
            AssetArchive.FallbackArchive = new AssetArchive(StringTable.GetDefaultLabel() + name);
        }

        private int DecodeInt(int value)
        {
            return value;
        }

        private void Decrypt(SByte[] buffer)
        {
            int length = buffer.Length;
            int index = 0;
            while(index < length)
            {
                // The key index wraps: with the 13-byte key, buffer index 13 uses XorKey[0] again.
                buffer[index] = (sbyte)(buffer[index] ^ this.XorKey[index % this.keyLength]);
                index++;
            }

        }

        private void OpenReader()
        {
            this.reader = Core.ResourceReader.Load(this.path);
        }

        public void CloseReader()
        {
            try
            {
                if(this.reader != null)
                {
                    this.reader.ResetPosition();
                }
            }
            catch(System.IO.IOException)
            {
            }

        }

        public SByte[] ReadBytesStrict(String name)
        {
            int index = 0;
            while(index < this.entryCount)
            {
                // Linear search with culture-sensitive String.CompareTo; if names repeat, the
                // first match wins.
                if(this.entryNames[index].CompareTo(name) == 0)
                {
                    // Returns a copy, so callers can change it without touching the archive data.
                    SByte[] result = new SByte[this.entryLengths[index]];
                    Array.Copy(this.data, this.entryOffsets[index], result, 0, this.entryLengths[index]);
                    return result;
                }

                index++;
            }

            // Unlike ReadBytesOrNull, a missing name throws here.
            throw new Exception(App.Localization.StringResources.ovm() + name + App.Localization.StringResources.ovn());
        }

        public Core.TextureImage ReadEntry(String name)
        {
            // A resource string is appended to the name before matching, so callers pass the name
            // without it.
            name += App.Localization.StringResources.ovo();
            int index = 0;
            while(index < this.entryCount)
            {
                if(this.entryNames[index].CompareTo(name) == 0)
                {
                    SByte[] result = new SByte[this.entryLengths[index]];
                    Array.Copy(this.data, this.entryOffsets[index], result, 0, this.entryLengths[index]);
                    // The bytes are converted to unsigned form before texture decoding; a missing
                    // name returns null.
                    return Core.TextureImage.FromBytes(Core.ByteConverter.ToBytes(result));
                }

                index++;
            }

            return null;
        }

        public SByte[] ReadBytesOrNull(String name)
        {
            int index = 0;
            while(index < this.entryCount)
            {
                if(this.entryNames[index].CompareTo(name) == 0)
                {
                    SByte[] result = new SByte[this.entryLengths[index]];
                    Array.Copy(this.data, this.entryOffsets[index], result, 0, this.entryLengths[index]);
                    return result;
                }

                index++;
            }

            return null;
        }
    }
}
