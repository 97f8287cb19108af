/*
 * Keeps the game's downloaded content (images, sprite definitions, sprite frames, item templates,
 * names, labels, object definitions, map objects and card images) in static fields and in
 * PrefsStorage, so a later session can load it from storage instead of asking the server again.
 * Synchronize compares the stored version numbers with the ones the server reports, loads whatever
 * is stored and current, and sends one request for each missing or outdated set while counting
 * them in PendingRequests. Each matching On...Received handler parses the reply, stores the raw
 * bytes, lowers the counter and calls FinishLoading, which does its work only once the counter is
 * back at zero. Lookups such as GetSprite, GetImage, GetFrame, GetIcon and GetCard read these
 * caches, and several of them send a request to the server when an entry is not there yet. The
 * short-named members near the end forward to the descriptive methods.
 */
using App.Dialogs;
using App.Localization;
using Core;
using Game;

namespace Network
{
    public class ItemCatalog
    {
        /// <summary>
        /// Wipes every PrefsStorage entry. After this, each Load... method finds nothing in
        /// storage, tries the Logger.LoadBytes fallback in OpenReader/LoadData, and returns false
        /// or null when that has nothing either, so the next Synchronize requests every data set
        /// again.
        /// </summary>
        public static void ClearStorage()
        {
            PrefsStorage.DeleteAll();
        }

        /// <summary>
        /// Gives each hash store and list a fresh empty instance. Sprites, SpriteFrames, the
        /// version numbers, cardVersions, replacedSpriteIds and history are not touched and keep
        /// their values. FlippedImages, Templates and ActiveList get an instance here and nowhere
        /// else in this class except the Hashes setter, ParseTemplates and SetActiveList.
        /// </summary>
        public static void Reset()
        {
            ImagesById = new HashStore();
            FlippedImages = new HashStore();
            FrameCache = new HashStore();
            IconCache = new HashStore();
            ExtendedSprites = new HashStore();
            Templates = new ObjectList();
            Names = new ObjectList();
            LabelSets = new ObjectList();
            LocalizedNames = new ObjectList();
            Cards = new ObjectList();
            images = new ObjectList();
            ObjectDefinitions = new ObjectList();
            MapObjects = new ObjectList();
            ActiveList = new ObjectList();
            Animations = new ObjectList();
            ExtraListA = new ObjectList();
            ExtraListB = new ObjectList();
        }

        private ObjectList items = new ObjectList();

        public ItemCatalog()
        {
        }

        /// <summary>
        /// Storage keys, read once from StringResources when the class is first used. Each names
        /// the PrefsStorage entry that holds one kind of cached data, and the same string is passed
        /// to DeleteKey when a stored record cannot be parsed.
        /// </summary>
        public static string SpriteDefinitionsKey = StringResources.GetSpriteDefinitionsKey();

        public static string SpriteFramesKey = StringResources.GetSpriteFramesKey();

        public static string AuxKey1 = StringResources.GetAuxKey1();

        public static string TemplatesKey = StringResources.GetTemplatesKey();

        public static string TemplateTextsKey = StringResources.GetTemplateTextsKey();

        public static string NameVersionsKey = StringResources.GetNameVersionsKey();

        public static string NamesKey = StringResources.GetNamesKey();

        public static string AltNamesKey = StringResources.GetAltNamesKey();

        public static string LocalizedNamesKey = StringResources.GetLocalizedNamesKey();

        public static string LabelsKey = StringResources.GetLabelsKey();

        public static string ImagesKey = StringResources.GetImagesKey();

        public static string ObjectDefinitionsKey = StringResources.GetObjectDefinitionsKey();

        public static string MapObjectsKey = StringResources.GetMapObjectsKey();

        public static string AuxKey2 = StringResources.GetAuxKey2();

        public static string AuxKey3 = StringResources.GetAuxKey3();

        public static string VersionsKey = StringResources.GetVersionsKey();

        /// <summary>
        /// Stored version of the sprite-frame data. Together with SpritesVersion, TemplatesVersion,
        /// ObjectDefinitionsVersion and MapObjectsVersion it is filled by LoadVersions and written
        /// by SaveVersions; ExtraVersion is not part of that record.
        /// </summary>
        public static int FramesVersion = 0;

        public static int SpritesVersion = 0;

        public static int TemplatesVersion = 0;

        public static int ExtraVersion = 0;

        /// <summary>
        /// Built by ParseSpriteFrames with one slot more than the number of frames read, so the
        /// last slot is always null.
        /// </summary>
        public static CardInfo[] SpriteFrames = null;

        /// <summary>
        /// Indexed directly by sprite id (see ToSpriteArray); ids that no element uses leave null
        /// gaps. GetSprite reads this array for ids below 2000.
        /// </summary>
        public static DrawableElement[] Sprites = null;

        /// <summary>
        /// Count of server requests still waiting for an answer. It starts at -1, so FinishLoading
        /// returns early until Synchronize has set it to 0; each request sent adds one and each
        /// counted reply handler subtracts one.
        /// </summary>
        public static int PendingRequests = -1;

        public static int ObjectDefinitionsVersion = 0;

        public static int MapObjectsVersion = 0;

        /// <summary>
        /// Sprite ids taken from the optional replaced-id block of the sprite data. While it is
        /// null, ResolveSpriteId and GetDisplayId return ids unchanged.
        /// </summary>
        private static short[] replacedSpriteIds;

        /// <summary>
        /// Images ready for drawing, keyed by the image id as a decimal string (the FrameData Width
        /// field). FinishLoading fills it; GetImage and DrawImage read it.
        /// </summary>
        public static HashStore ImagesById = new HashStore();

        /// <summary>
        /// Stays null until Reset or the Hashes setter assigns a store; GetFlippedImage looks
        /// entries up here by image id string.
        /// </summary>
        public static HashStore FlippedImages;

        /// <summary>
        /// Frame and icon entries keyed by id string. GetFrame and GetIcon put an empty placeholder
        /// here on first use and send a request; PurgeCaches removes entries that have gone unused
        /// for more than 200 seconds.
        /// </summary>
        public static HashStore FrameCache = new HashStore();

        public static HashStore IconCache = new HashStore();

        /// <summary>
        /// Sprites with ids of 2000 and above, which live outside the Sprites array and are fetched
        /// one at a time by GetExtendedSprite.
        /// </summary>
        public static HashStore ExtendedSprites = new HashStore();

        /// <summary>
        /// Null until Reset or ParseTemplates sets it; ApplyTemplateTexts and GetValue read it, so
        /// templates must be parsed before either runs.
        /// </summary>
        public static ObjectList Templates;

        public static ObjectList Names = new ObjectList();

        public static ObjectList LabelSets = new ObjectList();

        /// <summary>
        /// Entries whose Id is a sprite id and whose Description holds that sprite's localized
        /// name; GetSprite, GetExtendedSprite and GetDisplayName search it linearly.
        /// </summary>
        public static ObjectList LocalizedNames = new ObjectList();

        /// <summary>
        /// Card images already read by GetCard, searched linearly by Id before storage is
        /// consulted.
        /// </summary>
        public static ObjectList Cards = new ObjectList();

        /// <summary>
        /// Image records that Synchronize manages. The Width field carries the image id and the
        /// Height field is compared with the server's value to decide whether an image must be
        /// fetched again; Data holds the raw bytes until FinishLoading drops them.
        /// </summary>
        private static ObjectList images = new ObjectList();

        public static ObjectList ObjectDefinitions = new ObjectList();

        public static ObjectList MapObjects = new ObjectList();

        public static ObjectList ActiveList;

        public static ObjectList Animations = new ObjectList();

        public static ObjectList ExtraListA = new ObjectList();

        public static ObjectList ExtraListB = new ObjectList();

        /// <summary>
        /// Pairs of [card id, card version], loaded by LoadCardVersions and replaced by
        /// UpdateCardVersions; SaveCard looks up a card's version here.
        /// </summary>
        private static short[][] cardVersions;

        /// <summary>
        /// Sum of the version halves of the card pairs as LoadCardVersions adds them up;
        /// CheckCardVersions compares it with the server's figure. Being a short, the sum wraps
        /// past 32767.
        /// </summary>
        private static short cardVersionSum;

        private static ObjectList pendingList = new ObjectList();

        public static bool StateFlag;

        public static int LastImageId;

        public static int ExtraValue;

        /// <summary>
        /// Set to true by CheckDataVersions when any of the three data versions differ; this class
        /// only ever sets it to true.
        /// </summary>
        public static bool VersionsChanged = false;

        /// <summary>
        /// Brings the cached content in line with the server. imageList carries one FrameData per
        /// image with its id in Width and its version in Height; the five ints are the server's
        /// versions for frames, sprites, templates, object definitions and map objects. For each
        /// set, a missing or unreadable record or a different stored version leads to recording the
        /// new version and sending a request. Example: no stored images and three listed, plus an
        /// outdated frame version, leaves PendingRequests at 4, and FinishLoading proceeds only
        /// after the fourth reply.
        /// </summary>
        public void Synchronize(ObjectList imageList, int framesVersion, int spritesVersion, int templatesVersion, int objectDefinitionsVersion, int mapObjectsVersion, int reserved)
        {
            try
            {
                // Starting from zero lets every request below add one, and lets the FinishLoading
                // call at the end do its work at once when nothing had to be requested.
                ItemCatalog.PendingRequests = 0;
                ItemCatalog.LoadVersions();
                if (!ItemCatalog.LoadImages())
                {
                    // With nothing stored, the server's own list becomes the image list, so
                    // OnImageReceived later fills data into these same objects; every listed image
                    // is requested.
                    ItemCatalog.images = imageList;
                    for (int count = imageList.GetCount(), index = 0; index < count; index++)
                    {
                        FrameData image = (FrameData)imageList.GetAt(index);
                        PacketSender.GetInstance().SendSelection(image.Width);
                        ItemCatalog.PendingRequests++;
                    }
                }
                else
                {
                    for (int count = imageList.GetCount(), index = 0; index < count; index++)
                    {
                        FrameData image = (FrameData)imageList.GetAt(index);
                        // An id not in the stored list is appended and requested. A stored image
                        // with a different Height keeps its entry and is requested;
                        // OnImageReceived overwrites its Data, Height and Depth when the answer
                        // arrives.
                        FrameData stored = ItemCatalog.FindImage((int)image.Width);
                        if (stored == null)
                        {
                            ItemCatalog.images.Add(image);
                            PacketSender.GetInstance().SendSelection(image.Width);
                            ItemCatalog.PendingRequests++;
                        }
                        else if (image.Height != stored.Height)
                        {
                            PacketSender.GetInstance().SendSelection(image.Width);
                            ItemCatalog.PendingRequests++;
                        }
                    }
                }
                // The new version is recorded before the reply comes, but SaveVersions only writes
                // it from FinishLoading, that is, after every request has been answered. The same
                // pattern repeats for each data set below.
                if (!ItemCatalog.LoadSpriteFrames())
                {
                    ItemCatalog.FramesVersion = framesVersion;
                    PacketSender.GetInstance().SendConfirm();
                    ItemCatalog.PendingRequests++;
                }
                else if (ItemCatalog.FramesVersion != framesVersion)
                {
                    ItemCatalog.FramesVersion = framesVersion;
                    PacketSender.GetInstance().SendConfirm();
                    ItemCatalog.PendingRequests++;
                }
                if (!ItemCatalog.LoadSprites())
                {
                    ItemCatalog.SpritesVersion = spritesVersion;
                    PacketSender.GetInstance().SendEndTurn();
                    ItemCatalog.PendingRequests++;
                }
                else if (ItemCatalog.SpritesVersion != spritesVersion)
                {
                    ItemCatalog.SpritesVersion = spritesVersion;
                    PacketSender.GetInstance().SendEndTurn();
                    ItemCatalog.PendingRequests++;
                }
                else
                {
                    // Parent links are resolved here only when stored sprites are current; when
                    // new sprite data is requested, OnSpritesReceived resolves them after parsing
                    // the reply.
                    ItemCatalog.ResolveSpriteParents();
                }
                if (!ItemCatalog.LoadTemplates())
                {
                    ItemCatalog.TemplatesVersion = templatesVersion;
                    // Two messages go out for templates but only one is counted, because
                    // OnTemplatesReceived decrements the counter and OnTemplateTextsReceived does
                    // not.
                    PacketSender.GetInstance().SendReady();
                    PacketSender.GetInstance().SendAction();
                    ItemCatalog.PendingRequests++;
                }
                else if (ItemCatalog.TemplatesVersion != templatesVersion)
                {
                    ItemCatalog.TemplatesVersion = templatesVersion;
                    PacketSender.GetInstance().SendReady();
                    PacketSender.GetInstance().SendAction();
                    ItemCatalog.PendingRequests++;
                }
                if (!ItemCatalog.LoadObjectDefinitions())
                {
                    ItemCatalog.ObjectDefinitionsVersion = objectDefinitionsVersion;
                    PacketSender.GetInstance().SendSkip();
                    ItemCatalog.PendingRequests++;
                }
                else if (ItemCatalog.ObjectDefinitionsVersion != objectDefinitionsVersion)
                {
                    ItemCatalog.ObjectDefinitionsVersion = objectDefinitionsVersion;
                    PacketSender.GetInstance().SendSkip();
                    ItemCatalog.PendingRequests++;
                }
                if (!ItemCatalog.LoadMapObjects())
                {
                    ItemCatalog.MapObjectsVersion = mapObjectsVersion;
                    PacketSender.GetInstance().SendDismiss();
                    ItemCatalog.PendingRequests++;
                }
                else if (ItemCatalog.MapObjectsVersion != mapObjectsVersion)
                {
                    ItemCatalog.MapObjectsVersion = mapObjectsVersion;
                    PacketSender.GetInstance().SendDismiss();
                    ItemCatalog.PendingRequests++;
                }
                // When no request was sent, this call saves versions and images and builds the
                // images immediately; otherwise it returns at once and the last reply handler
                // finishes the job.
                ItemCatalog.FinishLoading();
                ItemCatalog.LoadHistory();
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Loads the stored card table, which also adds its versions to cardVersionSum, and
        /// compares that sum with the server's. Example: stored versions 3 and 5 give 8, so an
        /// expected 8 sends nothing and any other value sends the single message with code 2.
        /// </summary>
        public static void CheckCardVersions(short expectedSum)
        {
            ItemCatalog.LoadCardVersions();
            if (ItemCatalog.cardVersionSum != expectedSum)
            {
                PacketSender4.GetInstance().SendByteP(2);
            }
        }

        /// <summary>
        /// For each incoming [id, version] pair, sends message 22 with the id when the id is
        /// unknown or its stored version differs. Example: stored {(4,1)} and incoming
        /// {(4,2),(7,1)} send 22 for card 4 and card 7. The incoming table then replaces the stored
        /// one and is written as an int count followed by short id and short version per card, the
        /// layout LoadCardVersions reads.
        /// </summary>
        public static void UpdateCardVersions(short[][] versions)
        {
            for (int index = 0; index < versions.Length; index++)
            {
                bool found = false;
                if (ItemCatalog.cardVersions != null)
                {
                    for (int stored = 0; stored < ItemCatalog.cardVersions.Length; stored++)
                    {
                        if ((int)versions[index][0] == (int)ItemCatalog.cardVersions[stored][0])
                        {
                            found = true;
                            if ((int)versions[index][1] == (int)ItemCatalog.cardVersions[stored][1])
                            {
                                break;
                            }
                            PacketSender4.GetInstance().SendByteShort(22, versions[index][0]);
                            break;
                        }
                    }
                }
                if (!found)
                {
                    PacketSender4.GetInstance().SendByteShort(22, versions[index][0]);
                }
            }
            // The table is replaced before it is written, so it changes in memory even when the
            // write below throws.
            ItemCatalog.cardVersions = versions;
            SbyteReader writer = new SbyteReader();
            try
            {
                writer.WriteInt32(versions.Length);
                for (int index = 0; index < versions.Length; index++)
                {
                    writer.WriteInt16(versions[index][0]);
                    writer.WriteInt16(versions[index][1]);
                }
                PrefsStorage.Save(StringResources.GetCardInfoKey(), writer.ReadSbytes());
                writer.ClearBuffer();
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Stores one card image under the card-info key with the card id appended: id, the version
        /// found in cardVersions (0 when the id is not listed), then the image bytes. GetCard reads
        /// the record back in that order. cardVersions must already be set; otherwise the loop
        /// throws, the catch swallows it and nothing is saved.
        /// </summary>
        public static void SaveCard(short cardId, sbyte[] data)
        {
            SbyteReader writer = new SbyteReader();
            try
            {
                short version = 0;
                for (int index = 0; index < ItemCatalog.cardVersions.Length; index++)
                {
                    if (ItemCatalog.cardVersions[index][0] == cardId)
                    {
                        version = ItemCatalog.cardVersions[index][1];
                        break;
                    }
                }
                string key = StringResources.GetCardInfoKey() + cardId;
                writer.WriteInt16(cardId);
                writer.WriteInt16(version);
                writer.AppendSByteArray(data);
                PrefsStorage.Save(key, writer.ReadSbytes());
                writer.ClearBuffer();
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Reads the table UpdateCardVersions wrote. With no stored record, cardVersions and
        /// cardVersionSum keep their values.
        /// </summary>
        public static void LoadCardVersions()
        {
            ResourceReader reader = ItemCatalog.OpenReader(StringResources.GetCardInfoKey());
            if (reader == null)
            {
                return;
            }
            try
            {
                int count = reader.ReadInt();
                ItemCatalog.cardVersions = new short[count][];
                for (int index = 0; index < count; index++)
                {
                    ItemCatalog.cardVersions[index] = new short[2];
                    ItemCatalog.cardVersions[index][0] = reader.ReadShort();
                    ItemCatalog.cardVersions[index][1] = reader.ReadShort();
                    // Each version is added onto whatever cardVersionSum already holds.
                    ItemCatalog.cardVersionSum += ItemCatalog.cardVersions[index][1];
                }
                reader.ResetPosition();
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Looks in Cards first, then in storage under the card-info key plus the id. With no
        /// record, message 22 with the card id is sent and null is returned, so callers get null
        /// until the card has been saved by SaveCard and a later call reads it.
        /// </summary>
        public static CardInfo GetCard(short cardId)
        {
            for (int index = 0; index < ItemCatalog.Cards.GetCount(); index++)
            {
                CardInfo card = (CardInfo)ItemCatalog.Cards.GetAt(index);
                if (card.Id == cardId)
                {
                    return card;
                }
            }
            ResourceReader reader = ItemCatalog.OpenReader(StringResources.GetCardInfoKey() + cardId);
            if (reader == null)
            {
                PacketSender4.GetInstance().SendByteShort(22, cardId);
                return null;
            }
            // The new CardInfo is added to Cards even when reading or decoding threw, so later
            // calls return this same object without reading storage again.
            CardInfo result = new CardInfo();
            try
            {
                result.Id = reader.ReadShort();
                result.Version = reader.ReadShort();
                sbyte[] bytes = new sbyte[reader.ReadUInt()];
                reader.ReadBytes(ref bytes);
                reader.ResetPosition();
                // The sbyte buffer is converted to bytes before TextureImage.FromBytes decodes it,
                // then Prepare is called with -1, -1.
                result.Image = TextureImage.FromBytes(ByteConverter.ToBytes(bytes));
                result.Prepare(-1, -1);
            }
            catch (System.Exception)
            {
            }
            ItemCatalog.Cards.Add(result);
            return result;
        }

        /// <summary>
        /// Answers one image request. The counter drops even when no entry in images has the
        /// received id; in that case the data is not kept anywhere.
        /// </summary>
        public static void OnImageReceived(FrameData received)
        {
            ItemCatalog.PendingRequests--;
            for (int count = ItemCatalog.images.GetCount(), index = 0; index < count; index++)
            {
                FrameData image = (FrameData)ItemCatalog.images.GetAt(index);
                if (image.Width == received.Width)
                {
                    image.Data = received.Data;
                    image.Height = received.Height;
                    image.Depth = received.Depth;
                    break;
                }
            }
            ItemCatalog.FinishLoading();
        }

        /// <summary>
        /// Writes images as a short count, then per image: id (Width), Depth, an int byte length,
        /// the bytes and Height, the exact order LoadImages reads. FinishLoading calls this before
        /// it clears each Data field, because the bytes are gone afterwards.
        /// </summary>
        public static void SaveImages()
        {
            SbyteReader writer = new SbyteReader();
            try
            {
                // The count is cast to short, so the layout holds at most 32767 images.
                writer.WriteInt16((short)ItemCatalog.images.GetCount());
                for (int index = 0; index < ItemCatalog.images.GetCount(); index++)
                {
                    FrameData image = (FrameData)ItemCatalog.images.GetAt(index);
                    writer.WriteInt16(image.Width);
                    writer.WriteInt16(image.Depth);
                    writer.WriteInt32(image.Data.Length);
                    writer.AppendSByteArray(image.Data);
                    writer.WriteInt16(image.Height);
                }
                PrefsStorage.Save(ItemCatalog.ImagesKey, writer.ReadSbytes());
                writer.ClearBuffer();
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Rebuilds images from the record SaveImages wrote and returns true whenever a record was
        /// found. If reading throws, the stored key is deleted, the entries read so far stay in
        /// images and the result is still true.
        /// </summary>
        public static bool LoadImages()
        {
            ResourceReader reader = ItemCatalog.OpenReader(ItemCatalog.ImagesKey);
            if (reader == null)
            {
                return false;
            }
            try
            {
                int count = (int)reader.ReadShort();
                ItemCatalog.images = new ObjectList();
                for (int index = 0; index < count; index++)
                {
                    FrameData image = new FrameData();
                    image.Width = reader.ReadShort();
                    image.Depth = reader.ReadShort();
                    int length = (int)reader.ReadInt();
                    image.Data = new sbyte[length];
                    reader.ReadBytes(ref image.Data);
                    image.Height = reader.ReadShort();
                    ItemCatalog.images.Add(image);
                }
            }
            catch (System.Exception)
            {
                ItemCatalog.DeleteKey(ItemCatalog.ImagesKey);
            }
            reader.ResetPosition();
            return true;
        }

        /// <summary>
        /// Turns a list of elements into an array indexed by spriteId, sized by the largest id plus
        /// one. Example: ids 0, 3 and 7 give an array of length 8 with nulls at 1, 2, 4, 5 and 6.
        /// Two elements with the same id leave the later one in the slot; a null list gives null.
        /// </summary>
        private static DrawableElement[] ToSpriteArray(ObjectList list)
        {
            int maxId = 0;
            if (list == null)
            {
                return null;
            }
            for (int index = 0; index < list.GetCount(); index++)
            {
                DrawableElement element = (DrawableElement)list.GetAt(index);
                if ((int)element.spriteId > maxId)
                {
                    maxId = (int)element.spriteId;
                }
            }
            DrawableElement[] result = new DrawableElement[maxId + 1];
            for (int index = 0; index < list.GetCount(); index++)
            {
                DrawableElement element = (DrawableElement)list.GetAt(index);
                result[(int)element.spriteId] = element;
            }
            return result;
        }

        /// <summary>
        /// Reads sprite definitions. Unless single is true the data starts with a short element
        /// count; single means exactly one element with no count. The tileId read for each element
        /// picks its kind: -2 a PlaceholderElement, -1 a TileRenderer with fifteen tile entries,
        /// and any other value an ItemRenderer whose tileId names the parent sprite whose name,
        /// layer, scale and tile index ResolveSpriteParents copies later. Three optional blocks
        /// follow, each introduced by a uint that must be above zero.
        /// </summary>
        public static ObjectList ParseSprites(sbyte[] data, bool single)
        {
            ResourceReader reader = new ResourceReader(data);
            short count = 1;
            try
            {
                if (!single)
                {
                    count = reader.ReadShort();
                }
                ObjectList elements = new ObjectList();
                for (int index = 0; index < (int)count; index++)
                {
                    short spriteId = reader.ReadShort();
                    // The x offset is read as an int and the y offset as a short, so the two
                    // fields take different widths in the data.
                    int offsetX = reader.ReadInt();
                    int offsetY = reader.ReadShort();
                    short tileId = reader.ReadShort();
                    if ((int)tileId == -2)
                    {
                        PlaceholderElement placeholder = new PlaceholderElement();
                        placeholder.spriteId = spriteId;
                        placeholder.frameOffsets[0] = offsetX;
                        placeholder.frameOffsets[1] = offsetY;
                        placeholder.tileId = tileId;
                        placeholder.name = reader.ReadString();
                        placeholder.layer = reader.ReadSbyte();
                        placeholder.tileIndex = reader.ReadShort();
                        elements.Add(placeholder);
                    }
                    else if ((int)tileId == -1)
                    {
                        TileRenderer renderer = new TileRenderer();
                        renderer.spriteId = spriteId;
                        renderer.frameOffsets[0] = offsetX;
                        renderer.frameOffsets[1] = offsetY;
                        renderer.tileId = tileId;
                        renderer.name = reader.ReadString();
                        renderer.layer = reader.ReadSbyte();
                        renderer.scale = reader.ReadSbyte();
                        renderer.BaseOffsetY = reader.ReadSbyte();
                        renderer.BaseOffsetX = reader.ReadSbyte();
                        renderer.tileIndex = reader.ReadShort();
                        renderer.TileIds = new short[15];
                        renderer.TileOffsetsX = new sbyte[15];
                        renderer.TileOffsetsY = new sbyte[15];
                        // Each of the fifteen tile entries is a short tile id followed by signed x
                        // and y byte offsets.
                        for (int tile = 0; tile < 15; tile++)
                        {
                            renderer.TileIds[tile] = reader.ReadShort();
                            renderer.TileOffsetsX[tile] = reader.ReadSbyte();
                            renderer.TileOffsetsY[tile] = reader.ReadSbyte();
                        }
                        elements.Add(renderer);
                    }
                    else
                    {
                        ItemRenderer item = new ItemRenderer();
                        item.spriteId = spriteId;
                        item.frameOffsets[0] = offsetX;
                        item.frameOffsets[1] = offsetY;
                        item.tileId = tileId;
                        item.overlayTile = reader.ReadShort();
                        elements.Add(item);
                    }
                }
                // First optional block: a short count and that many sprite ids, stored through
                // SetReplacedSpriteIds. Without it the previous replaced ids stay in place.
                if (reader.ReadUInt() > 0)
                {
                    short replacedCount = reader.ReadShort();
                    short[] replaced = new short[(int)replacedCount];
                    for (int index = 0; index < (int)replacedCount; index++)
                    {
                        replaced[index] = reader.ReadShort();
                    }
                    ItemCatalog.SetReplacedSpriteIds(replaced);
                }
                // The single & evaluates both sides, so this flag is always read; an int z-order
                // follows only when the flag is set and single is true, and it goes to the last
                // element read.
                if (reader.ReadUInt() > 0 & single)
                {
                    ((DrawableElement)elements.GetAt(elements.GetCount() - 1)).zOrder = reader.ReadInt();
                }
                if (reader.ReadUInt() > 0)
                {
                    // Third optional block: one (short id, int z-order) pair per parsed element,
                    // and each pair sets the z-order of every element with that id.
                    for (int entry = 0; entry < elements.GetCount(); entry++)
                    {
                        short id = reader.ReadShort();
                        int zOrder = reader.ReadInt();
                        for (int other = 0; other < elements.GetCount(); other++)
                        {
                            if (((DrawableElement)elements.GetAt(other)).spriteId == id)
                            {
                                ((DrawableElement)elements.GetAt(other)).zOrder = zOrder;
                            }
                        }
                    }
                }
                reader.ResetPosition();
                return elements;
            }
            catch
            {
                // Any read error logs a message, drains the reader into a buffer the size of the
                // data, resets it and yields null, which every caller treats as unusable data.
                UnityEngine.Debug.LogError(StringResources.GetParseErrorMessage());
                sbyte[] remaining = new sbyte[data.Length];
                reader.ReadBlock(ref remaining);
                reader.ResetPosition();
                return null;
            }
        }

        /// <summary>
        /// Handles the sprite-definition reply. If it cannot be parsed, the request is sent again
        /// and the counter is raised back, so loading keeps waiting; the data is stored only after
        /// it parses.
        /// </summary>
        public static void OnSpritesReceived(sbyte[] data)
        {
            ItemCatalog.PendingRequests--;
            ObjectList elements = ItemCatalog.ParseSprites(data, false);
            if (elements == null)
            {
                PacketSender.GetInstance().SendEndTurn();
                ItemCatalog.PendingRequests++;
                return;
            }
            ItemCatalog.Sprites = ItemCatalog.ToSpriteArray(elements);
            PrefsStorage.Save(ItemCatalog.SpriteDefinitionsKey, data);
            ItemCatalog.ResolveSpriteParents();
            ItemCatalog.FinishLoading();
        }

        /// <summary>
        /// Returns false when nothing is stored or the stored bytes do not parse; in the second
        /// case the key is deleted so the next Synchronize requests fresh data instead of failing
        /// on the same bytes.
        /// </summary>
        public static bool LoadSprites()
        {
            sbyte[] data = ItemCatalog.LoadData(ItemCatalog.SpriteDefinitionsKey);
            if (data == null)
            {
                return false;
            }
            ObjectList elements = ItemCatalog.ParseSprites(data, false);
            if (elements == null)
            {
                ItemCatalog.DeleteKey(ItemCatalog.SpriteDefinitionsKey);
                return false;
            }
            else
            {
                ItemCatalog.Sprites = ItemCatalog.ToSpriteArray(elements);
            }
            return true;
        }

        /// <summary>
        /// Writes the five versions as ints in the order sprites, object definitions, frames,
        /// templates, map objects; LoadVersions must read them in that same order.
        /// </summary>
        private static void SaveVersions()
        {
            SbyteReader writer = new SbyteReader();
            try
            {
                writer.WriteInt32(ItemCatalog.SpritesVersion);
                writer.WriteInt32(ItemCatalog.ObjectDefinitionsVersion);
                writer.WriteInt32(ItemCatalog.FramesVersion);
                writer.WriteInt32(ItemCatalog.TemplatesVersion);
                writer.WriteInt32(ItemCatalog.MapObjectsVersion);
                PrefsStorage.Save(ItemCatalog.VersionsKey, writer.ReadSbytes());
                writer.ClearBuffer();
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// With no record the versions keep their current values, 0 at start, so they differ from
        /// any nonzero server version. A read error leaves the fields already read in place.
        /// </summary>
        private static void LoadVersions()
        {
            ResourceReader reader = ItemCatalog.OpenReader(ItemCatalog.VersionsKey);
            if (reader == null)
            {
                return;
            }
            try
            {
                ItemCatalog.SpritesVersion = reader.ReadInt();
                ItemCatalog.ObjectDefinitionsVersion = reader.ReadInt();
                ItemCatalog.FramesVersion = reader.ReadInt();
                ItemCatalog.TemplatesVersion = reader.ReadInt();
                ItemCatalog.MapObjectsVersion = reader.ReadInt();
            }
            catch (System.Exception)
            {
            }
            reader.ResetPosition();
        }

        /// <summary>
        /// A missing record leaves both stored versions at -1, so any other server version triggers
        /// a request. LoadNames and LoadLabels only run when the versions match, thanks to ||; a
        /// mismatch or a failed load sends message 8 for names or 9 for labels. Example: stored (3,
        /// 5) and server (4, 5) sends 8 and loads labels from storage.
        /// </summary>
        public static void CheckNameVersions(short namesVersion, short labelsVersion)
        {
            short storedNamesVersion = -1;
            short storedLabelsVersion = -1;
            ResourceReader reader = ItemCatalog.OpenReader(ItemCatalog.NameVersionsKey);
            if (reader != null)
            {
                storedNamesVersion = reader.ReadShort();
                storedLabelsVersion = reader.ReadShort();
                reader.ResetPosition();
            }
            if ((int)storedNamesVersion != (int)namesVersion || !ItemCatalog.LoadNames())
            {
                PacketSender4.GetInstance().SendByteP(8);
            }
            if ((int)storedLabelsVersion != (int)labelsVersion || !ItemCatalog.LoadLabels())
            {
                PacketSender4.GetInstance().SendByteP(9);
            }
            // The server's versions are saved at once, before any requested names or labels
            // arrive.
            SbyteReader writer = new SbyteReader();
            writer.WriteInt16(namesVersion);
            writer.WriteInt16(labelsVersion);
            PrefsStorage.Save(ItemCatalog.NameVersionsKey, writer.ReadSbytes());
        }

        /// <summary>
        /// Copies name, layer, scale and tile index from the sprite that each element's tileId
        /// points at, which is how an ItemRenderer, whose parser reads none of these, gets them.
        /// Placeholders and tile renderers (tileId -2 and -1) are skipped. It has to run after
        /// Sprites is built, and a parent id with no element at that index makes the copy fail.
        /// </summary>
        public static void ResolveSpriteParents()
        {
            if (ItemCatalog.Sprites == null)
            {
                return;
            }
            for (int index = 0; index < ItemCatalog.Sprites.Length; index++)
            {
                if (ItemCatalog.Sprites[index] != null && (int)ItemCatalog.Sprites[index].tileId >= 0)
                {
                    DrawableElement parent = ItemCatalog.Sprites[(int)ItemCatalog.Sprites[index].tileId];
                    DrawableElement element = ItemCatalog.Sprites[index];
                    element.name = parent.name;
                    element.layer = parent.layer;
                    element.scale = parent.scale;
                    element.tileIndex = parent.tileIndex;
                }
            }
        }

        /// <summary>
        /// Reads a short count and per entry an id, a description and a name, then overwrites the
        /// description (passed through StringTable.CapitalizeWord) and the name of every template
        /// with a matching Id. Templates must already be parsed; ids with no template are ignored.
        /// </summary>
        private static void ApplyTemplateTexts(sbyte[] data)
        {
            ResourceReader reader = new ResourceReader(data);
            short count = reader.ReadShort();
            Template[] texts = new Template[(int)count];
            for (int index = 0; index < (int)count; index++)
            {
                texts[index] = new Template();
                texts[index].Id = reader.ReadShort();
                texts[index].Description = reader.ReadString();
                texts[index].Name = reader.ReadString();
            }
            for (int index = 0; index < ItemCatalog.Templates.GetCount(); index++)
            {
                for (int text = 0; text < texts.Length; text++)
                {
                    if (((Template)ItemCatalog.Templates.GetAt(index)).Id == texts[text].Id)
                    {
                        ((Template)ItemCatalog.Templates.GetAt(index)).Description = StringTable.CapitalizeWord(texts[text].Description);
                        ((Template)ItemCatalog.Templates.GetAt(index)).Name = texts[text].Name;
                    }
                }
            }
        }

        /// <summary>
        /// Reads a short count and per template: id, description, name, an int cost into Costs[0],
        /// a signed-byte tier and a short rank. This replaces Templates with a new list, which also
        /// discards any text ApplyTemplateTexts had applied.
        /// </summary>
        private static void ParseTemplates(sbyte[] data)
        {
            ResourceReader reader = new ResourceReader(data);
            short count = reader.ReadShort();
            ItemCatalog.Templates = new ObjectList();
            for (int index = 0; index < (int)count; index++)
            {
                Template template = new Template();
                template.Id = reader.ReadShort();
                template.Description = reader.ReadString();
                template.Name = reader.ReadString();
                template.Costs[0] = reader.ReadInt();
                template.Tier = reader.ReadSbyte();
                template.Rank = reader.ReadShort();
                ItemCatalog.Templates.Add(template);
            }
            reader.ResetPosition();
        }

        /// <summary>
        /// Each entry is an id and a name stored in the Name field of a Template; the whole list is
        /// replaced.
        /// </summary>
        private static void ParseNames(sbyte[] data)
        {
            ResourceReader reader = new ResourceReader(data);
            ItemCatalog.Names = new ObjectList();
            short count = reader.ReadShort();
            for (int index = 0; index < (int)count; index++)
            {
                Template entry = new Template();
                entry.Id = reader.ReadShort();
                entry.Name = reader.ReadString();
                ItemCatalog.Names.Add(entry);
            }
            reader.ResetPosition();
        }

        /// <summary>
        /// Each entry is a sprite id and a localized name, kept in the Description field because
        /// GetSprite, GetExtendedSprite and GetDisplayName read it from there.
        /// </summary>
        private static void ParseLocalizedNames(sbyte[] data)
        {
            ResourceReader reader = new ResourceReader(data);
            ItemCatalog.LocalizedNames = new ObjectList();
            short count = reader.ReadShort();
            for (int index = 0; index < (int)count; index++)
            {
                Template entry = new Template();
                entry.Id = reader.ReadShort();
                entry.Description = reader.ReadString();
                ItemCatalog.LocalizedNames.Add(entry);
            }
            reader.ResetPosition();
        }

        /// <summary>
        /// Each entry is an id and a signed-byte label count, followed by that many pairs of a
        /// signed-byte level and a string. A count of zero leaves both Labels and Levels null
        /// rather than empty arrays.
        /// </summary>
        private static void ParseLabels(sbyte[] data)
        {
            ResourceReader reader = new ResourceReader(data);
            ItemCatalog.LabelSets = new ObjectList();
            short count = reader.ReadShort();
            for (int index = 0; index < (int)count; index++)
            {
                Template entry = new Template();
                entry.Id = reader.ReadShort();
                sbyte labelCount = reader.ReadSbyte();
                string[] labels = null;
                sbyte[] levels = null;
                if (labelCount != 0)
                {
                    labels = new string[(int)labelCount];
                    levels = new sbyte[(int)labelCount];
                    for (int label = 0; label < (int)labelCount; label++)
                    {
                        levels[label] = reader.ReadSbyte();
                        labels[label] = reader.ReadString();
                    }
                }
                entry.Labels = labels;
                entry.Levels = levels;
                ItemCatalog.LabelSets.Add(entry);
            }
            reader.ResetPosition();
        }

        /// <summary>
        /// Reads a zone from the packet in a fixed order: id, name, two ints, a kind byte, a
        /// counted list of short ids, two areas of four ints each, and a second counted list. Each
        /// area value is divided by GuiPainter.Scale. Any zone already registered under the same id
        /// is removed first, so a zone sent again replaces the old one.
        /// </summary>
        public static void OnZoneAdded(Packet packet)
        {
            int zoneId = packet.GetPayload().ReadInt32();
            string zoneName = packet.GetPayload().ReadUtf();
            int firstValue = packet.GetPayload().ReadInt32();
            int secondValue = packet.GetPayload().ReadInt32();
            sbyte zoneKind = packet.GetPayload().ReadSByte();
            sbyte firstCount = packet.GetPayload().ReadSByte();
            short[] firstIds = new short[(int)firstCount];
            for (int index = 0; index < (int)firstCount; index++)
            {
                firstIds[index] = packet.GetPayload().ReadInt16();
            }
            GridPoint firstArea = new GridPoint();
            GridPoint secondArea = new GridPoint();
            firstArea.X = packet.GetPayload().ReadInt32() / GuiPainter.Scale;
            firstArea.Y = packet.GetPayload().ReadInt32() / GuiPainter.Scale;
            firstArea.Tag = packet.GetPayload().ReadInt32() / GuiPainter.Scale;
            firstArea.Flags = packet.GetPayload().ReadInt32() / GuiPainter.Scale;
            secondArea.X = packet.GetPayload().ReadInt32() / GuiPainter.Scale;
            secondArea.Y = packet.GetPayload().ReadInt32() / GuiPainter.Scale;
            secondArea.Tag = packet.GetPayload().ReadInt32() / GuiPainter.Scale;
            secondArea.Flags = packet.GetPayload().ReadInt32() / GuiPainter.Scale;
            sbyte secondCount = packet.GetPayload().ReadSByte();
            short[] secondIds = new short[(int)secondCount];
            for (int index = 0; index < (int)secondCount; index++)
            {
                secondIds[index] = packet.GetPayload().ReadInt16();
            }
            ItemCatalog.RemoveZone(zoneId);
            // The MapZone constructor takes the second area before the first one.
            GameState.Zones.Add(new MapZone(zoneId, zoneName, firstIds, secondIds, zoneKind, firstValue, secondValue, secondArea, firstArea));
            GameState.RefreshZones(GameState.Zones);
        }

        /// <summary>
        /// Removes and repaints the first zone whose ZoneType equals the given id. An exception on
        /// one entry is ignored and the loop goes on. The zone list is refreshed even when nothing
        /// matched, so OnZoneAdded triggers two refreshes.
        /// </summary>
        public static void RemoveZone(int zoneId)
        {
            for (int index = 0; index < GameState.Zones.GetCount(); index++)
            {
                try
                {
                    MapZone zone = (MapZone)GameState.Zones.GetAt(index);
                    if (zone.ZoneType == zoneId)
                    {
                        GameState.Zones.RemoveAt(index);
                        zone.PaintGrid();
                        break;
                    }
                }
                catch (System.Exception)
                {
                }
            }
            GameState.RefreshZones(GameState.Zones);
        }

        /// <summary>
        /// Counted reply: replaces Templates, saves the raw bytes and lets FinishLoading check
        /// whether this was the last outstanding answer.
        /// </summary>
        public static void OnTemplatesReceived(sbyte[] data)
        {
            ItemCatalog.PendingRequests--;
            ItemCatalog.ParseTemplates(data);
            PrefsStorage.Save(ItemCatalog.TemplatesKey, data);
            ItemCatalog.FinishLoading();
        }

        /// <summary>
        /// Not counted in PendingRequests; it patches texts into the templates present right now
        /// and saves the bytes for LoadTemplates to apply on later starts.
        /// </summary>
        public static void OnTemplateTextsReceived(sbyte[] data)
        {
            ItemCatalog.ApplyTemplateTexts(data);
            PrefsStorage.Save(ItemCatalog.TemplateTextsKey, data);
        }

        public static void OnLocalizedNamesReceived(sbyte[] data)
        {
            ItemCatalog.ParseLocalizedNames(data);
            PrefsStorage.Save(ItemCatalog.LocalizedNamesKey, data);
        }

        /// <summary>
        /// The same bytes go to AltNamesKey when GameBootstrap.ReleaseStage is nonzero and to
        /// NamesKey otherwise, the same choice LoadNames makes when reading.
        /// </summary>
        public static void OnNamesReceived(sbyte[] data)
        {
            ItemCatalog.ParseNames(data);
            if (GameBootstrap.ReleaseStage != 0)
            {
                PrefsStorage.Save(ItemCatalog.AltNamesKey, data);
                return;
            }
            PrefsStorage.Save(ItemCatalog.NamesKey, data);
        }

        public static void OnLabelsReceived(sbyte[] data)
        {
            ItemCatalog.ParseLabels(data);
            PrefsStorage.Save(ItemCatalog.LabelsKey, data);
        }

        /// <summary>
        /// Parses stored templates and, with a nonzero ReleaseStage, also requires stored template
        /// texts. Without them it returns false, so Synchronize requests templates again even
        /// though Templates has just been filled. A parse error deletes the templates key.
        /// </summary>
        public static bool LoadTemplates()
        {
            sbyte[] data = ItemCatalog.LoadData(ItemCatalog.TemplatesKey);
            if (data == null)
            {
                return false;
            }
            try
            {
                ItemCatalog.ParseTemplates(data);
                if (GameBootstrap.ReleaseStage != 0)
                {
                    sbyte[] texts = ItemCatalog.LoadData(ItemCatalog.TemplateTextsKey);
                    if (texts == null)
                    {
                        return false;
                    }
                    ItemCatalog.ApplyTemplateTexts(texts);
                }
                return true;
            }
            catch (System.Exception)
            {
                ItemCatalog.DeleteKey(ItemCatalog.TemplatesKey);
                return false;
            }
        }

        /// <summary>
        /// Picks the names key by ReleaseStage, as OnNamesReceived does. With a nonzero stage it
        /// also loads localized names, but the result of that load does not affect the return
        /// value.
        /// </summary>
        public static bool LoadNames()
        {
            sbyte[] data;
            if (GameBootstrap.ReleaseStage != 0)
            {
                data = ItemCatalog.LoadData(ItemCatalog.AltNamesKey);
            }
            else
            {
                data = ItemCatalog.LoadData(ItemCatalog.NamesKey);
            }
            if (data == null)
            {
                return false;
            }
            ItemCatalog.ParseNames(data);
            if (GameBootstrap.ReleaseStage != 0)
            {
                ItemCatalog.LoadLocalizedNames();
            }
            return true;
        }

        public static bool LoadLocalizedNames()
        {
            sbyte[] data = ItemCatalog.LoadData(ItemCatalog.LocalizedNamesKey);
            if (data == null)
            {
                return false;
            }
            ItemCatalog.ParseLocalizedNames(data);
            return true;
        }

        public static bool LoadLabels()
        {
            sbyte[] data = ItemCatalog.LoadData(ItemCatalog.LabelsKey);
            if (data == null)
            {
                return false;
            }
            ItemCatalog.ParseLabels(data);
            return true;
        }

        /// <summary>
        /// Reads a short count and per frame an id, an image id, x and y as byte values and a
        /// signed-byte width and height. An optional block (uint flag above zero) then lists frames
        /// by id, image id and version: a matching frame gets the version, otherwise a new frame is
        /// added. Whenever TryLoadImage fails for that version, message 0 with image id and frame
        /// id is sent.
        /// </summary>
        private static CardInfo[] ParseSpriteFrames(sbyte[] data)
        {
            ResourceReader reader = new ResourceReader(data);
            short count = reader.ReadShort();
            ObjectList frames = new ObjectList();
            for (int index = 0; index < (int)count; index++)
            {
                CardInfo frame = new CardInfo();
                frame.Id = reader.ReadShort();
                frame.ImageId = reader.ReadShort();
                frame.X = (short)reader.ReadByteValue();
                frame.Y = (short)reader.ReadByteValue();
                frame.FrameWidth = (sbyte)reader.ReadSbyte();
                frame.FrameHeight = (sbyte)reader.ReadSbyte();
                frames.Add(frame);
            }
            if (reader.ReadUInt() > 0)
            {
                short overrideCount = reader.ReadShort();
                for (int index = 0; index < (int)overrideCount; index++)
                {
                    short frameId = reader.ReadShort();
                    sbyte imageId = reader.ReadSbyte();
                    short version = (short)reader.ReadShort();
                    bool found = false;
                    for (int other = 0; other < frames.GetCount(); other++)
                    {
                        CardInfo frame = (CardInfo)frames.GetAt(other);
                        if ((int)imageId == (int)frame.ImageId && (int)frameId == (int)frame.Id)
                        {
                            frame.Version = version;
                            if (!frame.TryLoadImage(version))
                            {
                                PacketSender4.GetInstance().SendBytePairShort(0, (byte)imageId, frameId);
                            }
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        CardInfo added = new CardInfo();
                        added.ImageId = imageId;
                        added.Id = frameId;
                        added.Version = version;
                        if (!added.TryLoadImage(version))
                        {
                            PacketSender4.GetInstance().SendBytePairShort(0, (byte)imageId, frameId);
                        }
                        frames.Add(added);
                    }
                }
            }
            // The array is one longer than the list, so its last slot stays null.
            CardInfo[] result = new CardInfo[frames.GetCount() + 1];
            for (int index = 0; index < frames.GetCount(); index++)
            {
                CardInfo frame = (CardInfo)frames.GetAt(index);
                result[index] = frame;
            }
            reader.ResetPosition();
            return result;
        }

        /// <summary>
        /// Reads a frame image stored by SaveFrameImage, under a key built from two resource
        /// strings with the image and frame ids between them. A missing record or a stored version
        /// other than the one asked for sends message 0 for that frame and returns null, so the
        /// caller gets the image only on a later try.
        /// </summary>
        public static TextureImage LoadFrameImage(sbyte imageId, short frameId, short version)
        {
            ResourceReader reader = ItemCatalog.OpenReader(StringResources.GetString228() + (int)imageId + StringResources.GetString229() + (int)frameId);
            if (reader == null)
            {
                PacketSender4.GetInstance().SendBytePairShort(0, (byte)imageId, frameId);
                return null;
            }
            if ((int)reader.ReadShort() != (int)version)
            {
                PacketSender4.GetInstance().SendBytePairShort(0, (byte)imageId, frameId);
                return null;
            }
            sbyte[] bytes = new sbyte[reader.ReadUInt()];
            reader.ReadBytes(ref bytes);
            reader.ResetPosition();
            return TextureImage.FromBytes(ByteConverter.ToBytes(bytes));
        }

        /// <summary>
        /// Writes the version as a short first, because LoadFrameImage checks it before it decodes
        /// the bytes.
        /// </summary>
        public static void SaveFrameImage(sbyte imageId, short frameId, short version, sbyte[] data)
        {
            SbyteReader writer = new SbyteReader();
            writer.WriteInt16(version);
            writer.AppendSByteArray(data);
            PrefsStorage.Save(StringResources.GetString228() + (int)imageId + StringResources.GetString229() + (int)frameId, writer.ReadSbytes());
            writer.ClearBuffer();
        }

        /// <summary>
        /// Counted reply: replaces SpriteFrames, saves the raw bytes and lets FinishLoading proceed
        /// if this was the last answer.
        /// </summary>
        public static void OnSpriteFramesReceived(sbyte[] data)
        {
            ItemCatalog.PendingRequests--;
            ItemCatalog.SpriteFrames = ItemCatalog.ParseSpriteFrames(data);
            PrefsStorage.Save(ItemCatalog.SpriteFramesKey, data);
            ItemCatalog.FinishLoading();
        }

        /// <summary>
        /// Returns false when nothing is stored or parsing throws; in the second case the key is
        /// deleted so the next Synchronize asks for fresh data.
        /// </summary>
        public static bool LoadSpriteFrames()
        {
            sbyte[] data = ItemCatalog.LoadData(ItemCatalog.SpriteFramesKey);
            if (data == null)
            {
                return false;
            }
            try
            {
                ItemCatalog.SpriteFrames = ItemCatalog.ParseSpriteFrames(data);
                return true;
            }
            catch (System.Exception)
            {
                ItemCatalog.DeleteKey(ItemCatalog.SpriteFramesKey);
                return false;
            }
        }

        /// <summary>
        /// Reads a short count and per definition: category, label, tooltip, sprite id, width,
        /// signed-byte x and y offsets, a value, height, level and a counted list of signed-byte
        /// (x, y) points kept in Effect. The value 32767 becomes -1, and any value of zero or more
        /// is multiplied by 1000, so a stored 5 becomes 5000 while 32767 stays at -1.
        /// </summary>
        private static ObjectList ParseObjectDefinitions(sbyte[] data)
        {
            ResourceReader reader = new ResourceReader(data);
            short count = reader.ReadShort();
            ObjectList definitions = new ObjectList();
            for (int index = 0; index < (int)count; index++)
            {
                ObjectDefinition definition = new ObjectDefinition();
                definition.Category = reader.ReadShort();
                definition.Label = reader.ReadString();
                definition.Tooltip = reader.ReadString();
                definition.SpriteId = reader.ReadShort();
                definition.Width = reader.ReadShort();
                definition.OffsetX = (sbyte)reader.ReadSbyte();
                definition.OffsetY = (sbyte)reader.ReadSbyte();
                definition.Value = reader.ReadShort();
                if (definition.Value == 32767)
                {
                    definition.Value = -1;
                }
                if ((int)definition.Value > -1)
                {
                    definition.Value *= 1000;
                }
                definition.Height = reader.ReadShort();
                definition.Level = reader.ReadSbyte();
                definition.Effect = new ObjectList();
                for (sbyte pointCount = (sbyte)reader.ReadSbyte(), point = 0; point < (int)pointCount; point++)
                {
                    GridPoint position = new GridPoint();
                    position.X = reader.ReadSbyte();
                    position.Y = reader.ReadSbyte();
                    definition.Effect.Add(position);
                }
                definitions.Add(definition);
            }
            reader.ResetPosition();
            return definitions;
        }

        /// <summary>
        /// Counted reply: replaces ObjectDefinitions with the parsed list, saves the bytes and
        /// calls FinishLoading.
        /// </summary>
        public static void OnObjectDefinitionsReceived(sbyte[] data)
        {
            ItemCatalog.PendingRequests--;
            ItemCatalog.ObjectDefinitions.Clear();
            ItemCatalog.ObjectDefinitions = ItemCatalog.ParseObjectDefinitions(data);
            PrefsStorage.Save(ItemCatalog.ObjectDefinitionsKey, data);
            ItemCatalog.FinishLoading();
        }

        /// <summary>
        /// Returns false when nothing is stored or parsing throws; a parse error deletes the key so
        /// the data is requested again.
        /// </summary>
        public static bool LoadObjectDefinitions()
        {
            sbyte[] data = ItemCatalog.LoadData(ItemCatalog.ObjectDefinitionsKey);
            if (data == null)
            {
                return false;
            }
            try
            {
                ItemCatalog.ObjectDefinitions = ItemCatalog.ParseObjectDefinitions(data);
                return true;
            }
            catch (System.Exception)
            {
                ItemCatalog.DeleteKey(ItemCatalog.ObjectDefinitionsKey);
                return false;
            }
        }

        public static void SetReplacedSpriteIds(short[] ids)
        {
            ItemCatalog.replacedSpriteIds = ids;
        }

        /// <summary>
        /// Restores the subtitle, the title and the scroll index in the order SaveScreenState
        /// writes them. A missing record leaves them unchanged.
        /// </summary>
        public static void LoadScreenState()
        {
            ResourceReader reader = ItemCatalog.OpenReader(StringResources.GetScreenStateKey());
            if (reader == null)
            {
                return;
            }
            GameScreen.SavedSubtitle = reader.ReadString();
            GameScreen.SavedTitle = reader.ReadString();
            ScrollScreen.itemIndex = reader.ReadSbyte();
            reader.ResetPosition();
        }

        /// <summary>
        /// The index is stored as a signed byte, so only values from -128 to 127 come back
        /// unchanged. An error is logged and the buffer is cleared either way.
        /// </summary>
        public static void SaveScreenState()
        {
            SbyteReader writer = new SbyteReader();
            try
            {
                writer.WriteUtf8String(GameScreen.SavedSubtitle);
                writer.WriteUtf8String(GameScreen.SavedTitle);
                writer.WriteSByte((sbyte)ScrollScreen.itemIndex);
                PrefsStorage.Save(StringResources.GetScreenStateKey(), writer.ReadSbytes());
            }
            catch (System.Exception exception)
            {
                UnityEngine.Debug.Log(exception);
            }
            writer.ClearBuffer();
        }

        /// <summary>
        /// Reads a short count and per map object a short frame, a short type id and signed-byte
        /// facing, x and y; the whole list is replaced.
        /// </summary>
        private static void ParseMapObjects(sbyte[] data)
        {
            ResourceReader reader = new ResourceReader(data);
            ItemCatalog.MapObjects = new ObjectList();
            short count = reader.ReadShort();
            for (int index = 0; index < (int)count; index++)
            {
                Gameplay.MapObject mapObject = new Gameplay.MapObject();
                mapObject.Frame = reader.ReadShort();
                mapObject.TypeId = reader.ReadShort();
                mapObject.Facing = (sbyte)reader.ReadSbyte();
                mapObject.X = reader.ReadSbyte();
                mapObject.Y = reader.ReadSbyte();
                ItemCatalog.MapObjects.Add(mapObject);
            }
            reader.ResetPosition();
        }

        /// <summary>
        /// Counted reply: replaces MapObjects, saves the bytes and calls FinishLoading.
        /// </summary>
        public static void OnMapObjectsReceived(sbyte[] data)
        {
            ItemCatalog.PendingRequests--;
            ItemCatalog.MapObjects.Clear();
            ItemCatalog.ParseMapObjects(data);
            PrefsStorage.Save(ItemCatalog.MapObjectsKey, data);
            ItemCatalog.FinishLoading();
        }

        /// <summary>
        /// Returns false when nothing is stored or parsing throws; a parse error deletes the key.
        /// </summary>
        public static bool LoadMapObjects()
        {
            sbyte[] data = ItemCatalog.LoadData(ItemCatalog.MapObjectsKey);
            if (data == null)
            {
                return false;
            }
            try
            {
                ItemCatalog.ParseMapObjects(data);
                return true;
            }
            catch (System.Exception)
            {
                ItemCatalog.DeleteKey(ItemCatalog.MapObjectsKey);
                return false;
            }
        }

        /// <summary>
        /// Does nothing while replies are outstanding. Once the counter is zero it flags the
        /// loading screen as waiting, saves the versions and the images, turns raw image bytes into
        /// images, drops the bytes, indexes every image by id and asks the connection to sort
        /// items. Replies that arrive after the counter reached zero take it below zero, and then
        /// this method returns without doing anything.
        /// </summary>
        public static void FinishLoading()
        {
            if (ItemCatalog.PendingRequests != 0)
            {
                return;
            }
            App.Dialogs.LoadingScreen.GetInstance().IsWaiting = true;
            ItemCatalog.SaveVersions();
            ItemCatalog.SaveImages();
            // Builds the drawable image with TrigMath.ToAd from the raw bytes of every entry that
            // has none yet.
            for (int count = ItemCatalog.images.GetCount(), index = 0; index < count; index++)
            {
                FrameData image = (FrameData)ItemCatalog.images.GetAt(index);
                // each later answer comes here again: an image made the first time has its data dropped below
                if (image.Image == null)
                {
                    image.Image = TrigMath.ToAd(ByteConverter.ToBytes(image.Data));
                }
            }
            // A separate pass: every image is built before any raw bytes are released, and each
            // entry is then put into ImagesById under its id string, the key GetImage looks up.
            for (int index = 0; index < ItemCatalog.images.GetCount(); index++)
            {
                FrameData image = (FrameData)ItemCatalog.images.GetAt(index);
                image.Data = null;
                ItemCatalog.ImagesById.Set(image.Width + "", image);
            }
            GameBootstrap.Connection.SortItems();
        }

        private static void BuildFlippedImage(FrameData source)
        {
            TextureImage flipped = new TextureImage();
            flipped.Width = source.Image.TileWidth();
            flipped.Height = source.Image.TileHeight();
            flipped.Texture = new UnityEngine.Texture2D(flipped.Width, flipped.Height);
            for (int index = 0; index < ItemCatalog.SpriteFrames.Length; index++)
            {
                if (source.Width == ItemCatalog.SpriteFrames[index].ImageId)
                {
                    UnityEngine.Color[] pixels = ItemCatalog.GetImage((int)source.Width).Image.Texture.GetPixels((int)ItemCatalog.SpriteFrames[index].X, (int)ItemCatalog.SpriteFrames[index].Y, (int)ItemCatalog.SpriteFrames[index].FrameWidth, (int)ItemCatalog.SpriteFrames[index].FrameHeight);
                    for (int width = (int)ItemCatalog.SpriteFrames[index].FrameWidth, column = 0; column < width; column++)
                    {
                        for (int row = 0; row < (int)ItemCatalog.SpriteFrames[index].FrameHeight; row++)
                        {
                            UnityEngine.Color saved = new UnityEngine.Color(pixels[row * width + column].a, pixels[row * width + column].b, pixels[row * width + column].g);
                            pixels[row * width + column] = new UnityEngine.Color(pixels[width - column].a, pixels[width - column].b, pixels[width - column].g);
                            pixels[width - column] = new UnityEngine.Color(saved.a, saved.b, saved.g);
                            pixels[row * width + column] = new UnityEngine.Color(0f, 0f, 0f, 0f);
                        }
                    }
                    flipped.Texture.SetPixels((int)ItemCatalog.SpriteFrames[index].X, (int)ItemCatalog.SpriteFrames[index].Y, (int)ItemCatalog.SpriteFrames[index].FrameWidth, (int)ItemCatalog.SpriteFrames[index].FrameHeight, pixels);
                }
            }
            for (int index = 0; index < ItemCatalog.Sprites.Length; index++)
            {
                if ((int)ItemCatalog.Sprites[index].tileId > -1)
                {
                    TileRenderer renderer = (TileRenderer)ItemCatalog.GetSprite(ItemCatalog.Sprites[index].tileId);
                    for (int tile = 0; tile < renderer.TileIds.Length; tile++)
                    {
                        CardInfo frame = ItemCatalog.SpriteFrames[(int)renderer.TileIds[tile]];
                        if (((ItemRenderer)ItemCatalog.Sprites[index]).overlayTile == source.Width)
                        {
                            UnityEngine.Color[] pixels = ItemCatalog.GetImage((int)source.Width).Image.Texture.GetPixels((int)frame.X, (int)frame.Y, (int)frame.FrameWidth, (int)frame.FrameHeight);
                            flipped.Texture.SetPixels((int)frame.X, (int)frame.Y, (int)frame.FrameWidth, (int)frame.FrameHeight, pixels);
                        }
                    }
                }
            }
            flipped.Texture.Apply(false, false);
            FrameData result = new FrameData();
            result.Depth = source.Depth;
            result.Width = source.Width;
            result.Image = flipped;
            result.Height = source.Height;
            ItemCatalog.FlippedImages.Set(result.Width + "", result);
        }

        /// <summary>
        /// Looks up an entry by the decimal string of the image id; the result is null when nothing
        /// is stored under that id.
        /// </summary>
        public static FrameData GetFlippedImage(int imageId)
        {
            return (FrameData)ItemCatalog.FlippedImages.Find(imageId + "");
        }

        /// <summary>
        /// Remembers the last requested id, then draws the indexed image scaled. If it has no built
        /// image yet, one is made from its raw bytes first. An id missing from ImagesById draws
        /// nothing.
        /// </summary>
        public static void DrawImage(GuiPainter painter, int imageId, int x, int y, int width, int height, float scaleX, float scaleY, int anchor, int flags)
        {
            ItemCatalog.LastImageId = imageId;
            FrameData image = ItemCatalog.GetImage(imageId);
            if (image != null)
            {
                if (image.Image == null)
                {
                    image.Image = TrigMath.ToAd(ByteConverter.ToBytes(image.Data));
                }
                painter.DrawImageScaled(image.Image, x, y, width, height, anchor, scaleX, scaleY, flags, 0);
            }
        }

        /// <summary>
        /// Compares three stored data versions, read as 0 when nothing is stored, with the
        /// server's. Each difference sets VersionsChanged and sends SendByteQ with the index 0, 1
        /// or 2 of that version. Example: stored (1, 1, 1) and server (1, 2, 1) sends only index 1.
        /// </summary>
        public static void CheckDataVersions(short firstVersion, short secondVersion, short thirdVersion)
        {
            short storedFirst = 0;
            short storedSecond = 0;
            short storedThird = 0;
            ResourceReader reader = ItemCatalog.OpenReader(StringResources.GetDataVersionsKey());
            if (reader != null)
            {
                storedFirst = reader.ReadShort();
                storedSecond = reader.ReadShort();
                storedThird = reader.ReadShort();
                reader.ResetPosition();
            }
            if ((int)storedFirst != (int)firstVersion)
            {
                ItemCatalog.VersionsChanged = true;
                PacketSender4.GetInstance().SendByteQ(0);
            }
            if ((int)storedSecond != (int)secondVersion)
            {
                ItemCatalog.VersionsChanged = true;
                PacketSender4.GetInstance().SendByteQ(1);
            }
            if ((int)storedThird != (int)thirdVersion)
            {
                ItemCatalog.VersionsChanged = true;
                PacketSender4.GetInstance().SendByteQ(2);
            }
            // Because VersionsChanged is never cleared here, once any call has set it, every later
            // call saves the record even when nothing differs.
            if (ItemCatalog.VersionsChanged)
            {
                SbyteReader writer = new SbyteReader();
                writer.WriteInt16(firstVersion);
                writer.WriteInt16(secondVersion);
                writer.WriteInt16(thirdVersion);
                PrefsStorage.Save(StringResources.GetDataVersionsKey(), writer.ReadSbytes());
            }
        }

        /// <summary>
        /// Reads from PrefsStorage and falls back to Logger.LoadBytes with the same key; it returns
        /// null only when both have nothing. Callers read from the reader and then call
        /// ResetPosition.
        /// </summary>
        public static ResourceReader OpenReader(string key)
        {
            sbyte[] data = PrefsStorage.Load(key);
            if (data == null)
            {
                byte[] bytes = Logger.LoadBytes(key, true);
                if (bytes != null)
                {
                    data = ByteConverter.ToSbytes(bytes);
                }
                if (data == null)
                {
                    return null;
                }
            }
            return new ResourceReader(data);
        }

        /// <summary>
        /// Same lookup order as OpenReader but returns the raw bytes, which the parse methods wrap
        /// in their own reader.
        /// </summary>
        public static sbyte[] LoadData(string key)
        {
            sbyte[] data = PrefsStorage.Load(key);
            if (data == null)
            {
                byte[] bytes = Logger.LoadBytes(key, true);
                if (bytes != null)
                {
                    data = ByteConverter.ToSbytes(bytes);
                }
                if (data == null)
                {
                    return null;
                }
            }
            return data;
        }

        /// <summary>
        /// Saves the command table for the language in settings[4]: that index, the group count,
        /// then per group its command count, the group title (slot 0 of ResourceTable) and per
        /// command the title from ResourceTable slot command + 1, the name and an int argument.
        /// Null strings are written as the StringResources.GetString5 value. LoadCommandTable reads
        /// this layout.
        /// </summary>
        public static void SaveCommandTable()
        {
            SbyteReader writer = new SbyteReader();
            try
            {
                writer.WriteSignedByte((sbyte)OptionsScreen.GetInstance().settings[4]);
                writer.WriteSignedByte((sbyte)GameBootstrap.CommandNames[OptionsScreen.GetInstance().settings[4]].Length);
                for (int group = 0; group < GameBootstrap.CommandNames[OptionsScreen.GetInstance().settings[4]].Length; group++)
                {
                    writer.WriteSignedByte((sbyte)GameBootstrap.CommandNames[OptionsScreen.GetInstance().settings[4]][group].Length);
                    writer.WriteUtf8String(GameBootstrap.ResourceTable[OptionsScreen.GetInstance().settings[4]][group][0] ?? StringResources.GetString5());
                    for (int command = 0; command < GameBootstrap.CommandNames[OptionsScreen.GetInstance().settings[4]][group].Length; command++)
                    {
                        writer.WriteUtf8String(GameBootstrap.ResourceTable[OptionsScreen.GetInstance().settings[4]][group][command + 1] ?? StringResources.GetString5());
                        writer.WriteUtf8String(GameBootstrap.CommandNames[OptionsScreen.GetInstance().settings[4]][group][command] ?? StringResources.GetString5());
                        writer.WriteInt32(GameBootstrap.CommandArgs[OptionsScreen.GetInstance().settings[4]][group][command]);
                    }
                }
                PrefsStorage.Save(StringResources.GetCommandTableKey(), writer.ReadSbytes());
                writer.ClearBuffer();
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Loads the saved table only when it was saved for the language now in settings[4]. It
        /// replaces all three tables with two-language arrays but fills only the current language,
        /// so the other language's groups stay null. A read error deletes the key and leaves the
        /// tables partly filled.
        /// </summary>
        public static void LoadCommandTable()
        {
            ResourceReader reader = ItemCatalog.OpenReader(StringResources.GetCommandTableKey());
            if (reader == null)
            {
                return;
            }
            try
            {
                if ((int)reader.ReadSbyte() != (int)OptionsScreen.GetInstance().settings[4])
                {
                    return;
                }
                int groupCount = (int)reader.ReadSbyte();
                GameBootstrap.ResourceTable = new string[2][][];
                GameBootstrap.CommandNames = new string[2][][];
                GameBootstrap.CommandArgs = new int[2][][];
                for (int language = 0; language < 2; language++)
                {
                    GameBootstrap.ResourceTable[language] = new string[groupCount][];
                    GameBootstrap.CommandNames[language] = new string[groupCount][];
                    GameBootstrap.CommandArgs[language] = new int[groupCount][];
                }
                for (int group = 0; group < groupCount; group++)
                {
                    int commandCount = (int)reader.ReadSbyte();
                    GameBootstrap.ResourceTable[OptionsScreen.GetInstance().settings[4]][group] = new string[commandCount + 1];
                    GameBootstrap.ResourceTable[OptionsScreen.GetInstance().settings[4]][group][0] = reader.ReadString();
                    GameBootstrap.CommandNames[OptionsScreen.GetInstance().settings[4]][group] = new string[commandCount];
                    GameBootstrap.CommandArgs[OptionsScreen.GetInstance().settings[4]][group] = new int[commandCount];
                    for (int command = 0; command < commandCount; command++)
                    {
                        GameBootstrap.ResourceTable[OptionsScreen.GetInstance().settings[4]][group][command + 1] = reader.ReadString();
                        GameBootstrap.CommandNames[OptionsScreen.GetInstance().settings[4]][group][command] = reader.ReadString();
                        GameBootstrap.CommandArgs[OptionsScreen.GetInstance().settings[4]][group][command] = (int)reader.ReadInt();
                    }
                }
                reader.ResetPosition();
            }
            catch (System.Exception)
            {
                ItemCatalog.DeleteKey(StringResources.GetCommandTableKey());
            }
        }

        /// <summary>
        /// Searches the working image list by id, including entries that have no built image yet,
        /// unlike GetImage, which only sees entries FinishLoading has indexed.
        /// </summary>
        public static FrameData FindImage(int imageId)
        {
            for (int count = ItemCatalog.images.GetCount(), index = 0; index < count; index++)
            {
                FrameData image = (FrameData)ItemCatalog.images.GetAt(index);
                if (image.Width == imageId)
                {
                    return image;
                }
            }
            return null;
        }

        public static FrameData GetImage(int imageId)
        {
            return (FrameData)ItemCatalog.ImagesById.Find(imageId + "");
        }

        /// <summary>
        /// Returns the first definition whose Category equals the argument, or null.
        /// </summary>
        public static ObjectDefinition GetObjectDefinition(int category)
        {
            for (int count = ItemCatalog.ObjectDefinitions.GetCount(), index = 0; index < count; index++)
            {
                if (((ObjectDefinition)ItemCatalog.ObjectDefinitions.GetAt(index)).Category == category)
                {
                    return (ObjectDefinition)ItemCatalog.ObjectDefinitions.GetAt(index);
                }
            }
            return null;
        }

        public static void SetActiveList(ObjectList list)
        {
            ItemCatalog.ActiveList = list;
        }

        /// <summary>
        /// True only for 10, 20, 30, 40 and 50.
        /// </summary>
        public static bool IsKnownScale(int scale)
        {
            switch (scale)
            {
                case 10:
                case 20:
                case 30:
                case 40:
                case 50:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the renderer of the first item whose sprite is a TileRenderer with the given
        /// scale, or null when the list is null or nothing matches.
        /// </summary>
        public static TileRenderer FindTileRendererByScale(ObjectList itemList, int scale)
        {
            if (itemList != null)
            {
                for (int index = 0; index < itemList.GetCount(); index++)
                {
                    Item item = (Item)itemList.GetAt(index);
                    DrawableElement element = ItemCatalog.GetSprite(item.SpriteId);
                    if (item != null && element is TileRenderer && ((TileRenderer)element).scale == scale)
                    {
                        return (TileRenderer)element;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first item whose Slot equals slot, or null.
        /// </summary>
        public static Item FindItemBySlot(ObjectList itemList, short slot)
        {
            for (int index = 0; index < itemList.GetCount(); index++)
            {
                Item item = (Item)itemList.GetAt(index);
                if ((int)item.Slot == (int)slot)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first item with the given sprite id, or null when the list is null or
        /// nothing matches.
        /// </summary>
        public static Item FindItemBySprite(ObjectList itemList, int spriteId)
        {
            if (itemList == null)
            {
                return null;
            }
            for (int count = itemList.GetCount(), index = 0; index < count; index++)
            {
                Item item = (Item)itemList.GetAt(index);
                if (item.SpriteId == spriteId)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Both the sprite id and the slot must match; the first such item is returned.
        /// </summary>
        public static Item FindItem(ObjectList itemList, short slot, int spriteId)
        {
            if (itemList == null)
            {
                return null;
            }
            for (int count = itemList.GetCount(), index = 0; index < count; index++)
            {
                Item item = (Item)itemList.GetAt(index);
                if (item.SpriteId == spriteId && (int)item.Slot == (int)slot)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first item whose sprite exists and has the given scale, or null.
        /// </summary>
        public static Item FindItemByScale(int scale, ObjectList itemList)
        {
            for (int count = itemList.GetCount(), index = 0; index < count; index++)
            {
                Item item = (Item)itemList.GetAt(index);
                DrawableElement element = ItemCatalog.GetSprite(item.SpriteId);
                if (element != null && element.scale == scale)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Ids of 2000 and above are cached one by one. With a nonzero ReleaseStage the cached
        /// element's name is overwritten from LocalizedNames on each call. An unknown id gets an
        /// empty TileRenderer with spriteId -1, stored at once so the request (SendShortQ) goes out
        /// only on the first call; later calls return that placeholder until something else
        /// replaces it.
        /// </summary>
        public static DrawableElement GetExtendedSprite(short spriteId)
        {
            DrawableElement element = (DrawableElement)ItemCatalog.ExtendedSprites.Find(spriteId + "");
            if (GameBootstrap.ReleaseStage != 0 && element != null)
            {
                for (int index = 0; index < ItemCatalog.LocalizedNames.GetCount(); index++)
                {
                    if ((int)element.spriteId == ((Template)ItemCatalog.LocalizedNames.GetAt(index)).Id)
                    {
                        element.name = ((Template)ItemCatalog.LocalizedNames.GetAt(index)).Description;
                        break;
                    }
                }
            }
            if (element == null)
            {
                element = new TileRenderer();
                element.spriteId = -1;
                ItemCatalog.ExtendedSprites.Set(spriteId + "", element);
                PacketSender4.GetInstance().SendShortQ(spriteId);
            }
            return element;
        }

        /// <summary>
        /// -5 and -1 give null, ids from 2000 up go to GetExtendedSprite, and others index Sprites
        /// directly, so Sprites must be loaded and the id must fall inside it. With a nonzero
        /// ReleaseStage the sprite's name is overwritten from LocalizedNames before it is returned.
        /// </summary>
        public static DrawableElement GetSprite(short spriteId)
        {
            if ((int)spriteId == -5 || (int)spriteId == -1)
            {
                return null;
            }
            if ((int)spriteId >= 2000)
            {
                return ItemCatalog.GetExtendedSprite(spriteId);
            }
            if (ItemCatalog.Sprites == null)
            {
                return null;
            }
            if (GameBootstrap.ReleaseStage != 0)
            {
                for (int index = 0; index < ItemCatalog.LocalizedNames.GetCount(); index++)
                {
                    if ((int)ItemCatalog.Sprites[(int)spriteId].spriteId == ((Template)ItemCatalog.LocalizedNames.GetAt(index)).Id)
                    {
                        ItemCatalog.Sprites[(int)spriteId].name = ((Template)ItemCatalog.LocalizedNames.GetAt(index)).Description;
                        break;
                    }
                }
            }
            return ItemCatalog.Sprites[(int)spriteId];
        }

        /// <summary>
        /// Changes an id only when replaced ids are loaded, GameState.ReplaceSprites is set and the
        /// id is in the replaced list. Then the sprite's scale chooses the result: 10 gives 327, 20
        /// gives 326, 50 gives 324, and any other scale, including 30 and 40, or a missing sprite
        /// gives -5. Example: a replaced sprite with scale 20 resolves to 326.
        /// </summary>
        public static short ResolveSpriteId(short spriteId)
        {
            short result = spriteId;
            if (ItemCatalog.replacedSpriteIds != null && GameState.ReplaceSprites)
            {
                bool replaced = false;
                for (int index = 0; index < ItemCatalog.replacedSpriteIds.Length; index++)
                {
                    if ((int)ItemCatalog.replacedSpriteIds[index] == (int)spriteId)
                    {
                        replaced = true;
                    }
                }
                if (replaced)
                {
                    result = -5;
                    DrawableElement element = ItemCatalog.GetSprite(spriteId);
                    if (element == null)
                    {
                        return result;
                    }
                    if (!ItemCatalog.IsKnownScale((int)element.scale))
                    {
                        result = -5;
                    }
                    switch (element.scale)
                    {
                        case 10:
                            result = 327;
                            break;
                        case 20:
                            result = 326;
                            break;
                        case 50:
                            result = 324;
                            break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Like ResolveSpriteId but without the GameState.ReplaceSprites check and with other
        /// fallbacks: for a replaced sprite, scales 10, 20 and 50 map to 327, 326 and 324, an
        /// unknown nonzero scale gives -5, and scales 0, 30 and 40 keep the element's own id.
        /// Example: a replaced sprite with scale 15 gives -5, one with scale 40 gives its spriteId.
        /// </summary>
        public static short GetDisplayId(DrawableElement element)
        {
            if (ItemCatalog.replacedSpriteIds != null)
            {
                bool replaced = false;
                for (int index = 0; index < ItemCatalog.replacedSpriteIds.Length; index++)
                {
                    if ((int)ItemCatalog.replacedSpriteIds[index] == (int)element.spriteId)
                    {
                        replaced = true;
                    }
                }
                if (replaced)
                {
                    if (!ItemCatalog.IsKnownScale((int)element.scale) && element.scale != 0)
                    {
                        return -5;
                    }
                    switch (element.scale)
                    {
                        case 10:
                            return 327;
                        case 20:
                            return 326;
                        case 50:
                            return 324;
                    }
                }
            }
            return element.spriteId;
        }

        /// <summary>
        /// In-memory copy of the stored history list; null means empty.
        /// </summary>
        private static string[] history;

        /// <summary>
        /// Appends one entry: the record is rewritten as the new count followed by every old entry
        /// and the new one, a notice for the entry is shown and the record is saved. Example: two
        /// stored entries give a count of 3. Duplicates are not checked.
        /// </summary>
        public static void AddHistory(string entry)
        {
            SbyteReader writer = new SbyteReader();
            int count = ((ItemCatalog.history != null) ? ItemCatalog.history.Length : 0) + 1;
            writer.WriteInt32(count);
            string[] entries = new string[count];
            if (ItemCatalog.history != null)
            {
                for (int index = 0; index < ItemCatalog.history.Length; index++)
                {
                    writer.WriteUtf8String(ItemCatalog.history[index]);
                    entries[index] = ItemCatalog.history[index];
                }
            }
            writer.WriteUtf8String(entry);
            entries[entries.Length - 1] = entry;
            ItemCatalog.history = entries;
            GameState.ShowNotice(Gameplay.Hud.GetInstance().CreateNotice(entry));
            PrefsStorage.Save(StringResources.GetHistoryKey(), writer.ReadSbytes());
        }

        /// <summary>
        /// Replaces the whole list and rewrites the record; an empty list leaves history null and
        /// saves a count of 0.
        /// </summary>
        public static void SetHistory(ObjectList entries)
        {
            if (entries.GetCount() > 0)
            {
                ItemCatalog.history = new string[entries.GetCount()];
                for (int index = 0; index < entries.GetCount(); index++)
                {
                    ItemCatalog.history[index] = (string)entries.GetAt(index);
                }
            }
            else
            {
                ItemCatalog.history = null;
            }
            SbyteReader writer = new SbyteReader();
            int count = (ItemCatalog.history != null) ? ItemCatalog.history.Length : 0;
            writer.WriteInt32(count);
            if (ItemCatalog.history != null)
            {
                for (int index = 0; index < ItemCatalog.history.Length; index++)
                {
                    writer.WriteUtf8String(ItemCatalog.history[index]);
                }
            }
            PrefsStorage.Save(StringResources.GetHistoryKey(), writer.ReadSbytes());
        }

        /// <summary>
        /// A missing record leaves history unchanged. An entry that fails to read is logged by its
        /// index and left null, and reading continues with the next one from the reader's current
        /// position.
        /// </summary>
        public static void LoadHistory()
        {
            ResourceReader reader = ItemCatalog.OpenReader(StringResources.GetHistoryKey());
            if (reader != null)
            {
                int count = (int)reader.ReadInt();
                if (count > 0)
                {
                    ItemCatalog.history = new string[count];
                    for (int index = 0; index < count; index++)
                    {
                        try
                        {
                            ItemCatalog.history[index] = reader.ReadString();
                        }
                        catch
                        {
                            UnityEngine.Debug.LogError(index);
                        }
                    }
                }
                else
                {
                    ItemCatalog.history = null;
                }
                reader.ResetPosition();
            }
        }

        /// <summary>
        /// Reloads from storage on every call, so it also picks up records saved by SetHistory or
        /// AddHistory.
        /// </summary>
        public static string[] GetHistory()
        {
            ItemCatalog.LoadHistory();
            return ItemCatalog.history;
        }

        /// <summary>
        /// Checks only the in-memory list, comparing strings by content; LoadHistory or GetHistory
        /// must have run for stored entries to count.
        /// </summary>
        public static bool HasHistory(string entry)
        {
            if (ItemCatalog.history != null)
            {
                for (int index = 0; index < ItemCatalog.history.Length; index++)
                {
                    if (ItemCatalog.history[index] == entry)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// For an element with a parent (tileId of 0 or more) the parent's id is looked up in
        /// LocalizedNames and the parent's own name is the fallback; otherwise the element's own id
        /// and name are used. Unlike GetSprite, it checks LocalizedNames whatever the ReleaseStage.
        /// </summary>
        public static string GetDisplayName(DrawableElement element)
        {
            if ((int)element.tileId >= 0)
            {
                for (int index = 0; index < ItemCatalog.LocalizedNames.GetCount(); index++)
                {
                    if (((Template)ItemCatalog.LocalizedNames.GetAt(index)).Id == ItemCatalog.GetSprite(element.tileId).spriteId)
                    {
                        return ((Template)ItemCatalog.LocalizedNames.GetAt(index)).Description;
                    }
                }
                return ItemCatalog.GetSprite(element.tileId).name;
            }
            for (int index = 0; index < ItemCatalog.LocalizedNames.GetCount(); index++)
            {
                if (((Template)ItemCatalog.LocalizedNames.GetAt(index)).Id == element.spriteId)
                {
                    return ((Template)ItemCatalog.LocalizedNames.GetAt(index)).Description;
                }
            }
            return element.name;
        }

        /// <summary>
        /// The first GetFrame call may create a placeholder and request the frame; drawing happens
        /// only when the entry's LastUsed is not -1.
        /// </summary>
        public static void DrawFrame(GuiPainter painter, int frameId, int x, int y, int anchor)
        {
            if ((int)ItemCatalog.GetFrame((short)frameId).LastUsed != -1)
            {
                painter.DrawImageAt(ItemCatalog.GetFrame((short)frameId).Image, x, y, anchor);
            }
        }

        /// <summary>
        /// Creates an empty placeholder and sends SendShortR only on the first request for an id;
        /// later calls return the same object. A LastUsed of 0 or more is refreshed with seconds
        /// from Environment.TickCount, the clock PurgeCaches compares icons against.
        /// </summary>
        public static SpriteFrame GetIcon(short iconId)
        {
            SpriteFrame icon = (SpriteFrame)ItemCatalog.IconCache.Find(iconId + "");
            if (icon == null)
            {
                icon = new SpriteFrame();
                ItemCatalog.IconCache.Set(iconId + "", icon);
                PacketSender4.GetInstance().SendShortR((short)iconId);
            }
            else if ((int)icon.LastUsed >= 0)
            {
                icon.LastUsed = System.Environment.TickCount / 1000;
            }
            return icon;
        }

        /// <summary>
        /// Same pattern as GetIcon, but the request goes through SendQueuedShort and the timestamp
        /// comes from GameScreen.GetSeconds.
        /// </summary>
        public static SpriteFrame GetFrame(short frameId)
        {
            SpriteFrame frame = (SpriteFrame)ItemCatalog.FrameCache.Find(frameId + "");
            if (frame == null)
            {
                frame = new SpriteFrame();
                ItemCatalog.FrameCache.Set(frameId + "", frame);
                PacketSender.GetInstance().SendQueuedShort((short)frameId);
            }
            else if ((int)frame.LastUsed >= 0)
            {
                frame.LastUsed = GameScreen.GetSeconds();
            }
            return frame;
        }

        /// <summary>
        /// Each cache is purged only when it holds more than five entries. Entries with LastUsed of
        /// -1 are kept; others unused for more than 200 seconds are removed. Example: an icon last
        /// used at 1000 s is removed at 1250 s since 250 exceeds 200. Keys are collected first and
        /// removed after the enumeration ends, because removing while enumerating a dictionary
        /// breaks the enumerator.
        /// </summary>
        public static void PurgeCaches()
        {
            try
            {
                if (ItemCatalog.FrameCache.GetCount() > 5)
                {
                    ObjectList expired = new ObjectList();
                    System.Collections.IDictionaryEnumerator enumerator = ItemCatalog.FrameCache.GetEntries();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            System.Collections.DictionaryEntry entry = (System.Collections.DictionaryEntry)enumerator.Current;
                            SpriteFrame frame = (SpriteFrame)entry.Value;
                            // The break stops the search after the first expired frame, so one
                            // call removes at most one frame, while the icon loop below collects
                            // every expired icon.
                            if ((int)frame.LastUsed != -1 && (GameScreen.GetTicks() / 1000L - (long)frame.LastUsed > 200L))
                            {
                                string key = (string)entry.Key;
                                expired.Add(key);
                                break;
                            }
                        }
                    }
                    finally
                    {
                        System.IDisposable disposable = enumerator as System.IDisposable;
                        if (disposable != null)
                        {
                            disposable.Dispose();
                        }
                    }
                    for (int index = 0; index < expired.GetCount(); index++)
                    {
                        ItemCatalog.FrameCache.entries.Remove((string)expired.GetAt(index));
                    }
                }
                if (ItemCatalog.IconCache.GetCount() > 5)
                {
                    ObjectList expired = new ObjectList();
                    System.Collections.IDictionaryEnumerator enumerator = ItemCatalog.IconCache.GetEntries();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            System.Collections.DictionaryEntry entry = (System.Collections.DictionaryEntry)enumerator.Current;
                            SpriteFrame icon = (SpriteFrame)entry.Value;
                            if ((int)icon.LastUsed != -1 && System.Environment.TickCount / 1000 - (int)icon.LastUsed > 200)
                            {
                                string key = (string)entry.Key;
                                expired.Add(key);
                            }
                        }
                    }
                    finally
                    {
                        System.IDisposable disposable = enumerator as System.IDisposable;
                        if (disposable != null)
                        {
                            disposable.Dispose();
                        }
                    }
                    for (int index = 0; index < expired.GetCount(); index++)
                    {
                        ItemCatalog.IconCache.entries.Remove((string)expired.GetAt(index));
                    }
                }
            }
            catch (System.Exception exception)
            {
                UnityEngine.Debug.LogError(exception);
            }
        }

        /// <summary>
        /// An element with a parent takes the BaseOffsetX of the parent TileRenderer, a placeholder
        /// (tileId -2) gives 0, and an element with tileId -1 is itself a TileRenderer and gives
        /// its own value.
        /// </summary>
        public static int GetBaseOffsetX(DrawableElement element)
        {
            int offset = 0;
            if ((int)element.tileId >= 0)
            {
                offset = ((TileRenderer)ItemCatalog.GetSprite(element.tileId)).BaseOffsetX;
            }
            else
            {
                if (element.tileId != -2)
                {
                    offset = ((TileRenderer)element).BaseOffsetX;
                }
            }
            return offset;
        }

        /// <summary>
        /// Returns the first animation whose Flags equal the argument, or null.
        /// </summary>
        public static SpriteAnimation FindAnimation(short flags)
        {
            for (int index = 0; index < ItemCatalog.Animations.GetCount(); index++)
            {
                SpriteAnimation animation = (SpriteAnimation)ItemCatalog.Animations.GetAt(index);
                if ((int)animation.Flags == (int)flags)
                {
                    return animation;
                }
            }
            return null;
        }

        /// <summary>
        /// Deletes the PlayerPrefs entry named by GameBootstrap.AppVersion followed by the key;
        /// failures are ignored.
        /// </summary>
        public static void DeleteKey(string key)
        {
            try
            {
                UnityEngine.PlayerPrefs.DeleteKey(GameBootstrap.AppVersion + key);
            }
            catch (System.Exception)
            {
            }
        }

        // the ids asked of the server: frames (-80) and sprites (-108)
        public static ObjectList gco = new ObjectList();

        public static ObjectList PendingIds = new ObjectList();

        // the names callers use for the members above
        public static CardInfo[] gbs { get { return ItemCatalog.SpriteFrames; } }

        public static DrawableElement[] gbt { get { return ItemCatalog.Sprites; } }

        public static DrawableElement[] Elements { get { return ItemCatalog.Sprites; } }

        public static ObjectList gcj { get { return ItemCatalog.ObjectDefinitions; } }

        public static HashStore Hashes { get { return ItemCatalog.FlippedImages; } set { ItemCatalog.FlippedImages = value; } }

        public static void gcy() { ItemCatalog.ClearStorage(); }

        public static void gcy(FrameData received) { ItemCatalog.OnImageReceived(received); }

        public static void gcy(sbyte[] data) { ItemCatalog.OnSpritesReceived(data); }

        /// <summary>
        /// These overloads differ only in parameter types, so gcy((short)7) reaches
        /// CheckCardVersions while gcy(7, list) reaches FindItemByScale; changing a parameter type
        /// here can move callers to another overload without a compile error.
        /// </summary>
        public static void gcy(short expectedSum) { ItemCatalog.CheckCardVersions(expectedSum); }

        public static void gcy(short namesVersion, short labelsVersion) { ItemCatalog.CheckNameVersions(namesVersion, labelsVersion); }

        public static ResourceReader gcy(string key) { return ItemCatalog.OpenReader(key); }

        public static void gcy(GuiPainter painter, int frameId, int x, int y, int anchor) { ItemCatalog.DrawFrame(painter, frameId, x, y, anchor); }

        public static void gcy(GuiPainter painter, int imageId, int x, int y, int width, int height, float scaleX, float scaleY, int anchor, int flags) { ItemCatalog.DrawImage(painter, imageId, x, y, width, height, scaleX, scaleY, anchor, flags); }

        public static Item gcy(int scale, ObjectList itemList) { return ItemCatalog.FindItemByScale(scale, itemList); }

        public static TileRenderer gcy(ObjectList itemList, int scale) { return ItemCatalog.FindTileRendererByScale(itemList, scale); }

        public static void gcz() { ItemCatalog.Reset(); }

        /// <summary>
        /// The int id is cast to short, so values outside the short range wrap; 40000 becomes
        /// -25536.
        /// </summary>
        public static CardInfo gcz(int cardId) { return ItemCatalog.GetCard((short)cardId); }

        public static Item gcz(ObjectList itemList, int spriteId) { return ItemCatalog.FindItemBySprite(itemList, spriteId); }

        /// <summary>
        /// This two-argument overload searches by sprite id only; the three-argument FindItem above
        /// also requires the slot to match.
        /// </summary>
        public static Item FindItem(ObjectList itemList, int spriteId) { return ItemCatalog.FindItemBySprite(itemList, spriteId); }

        public static string gda(DrawableElement element) { return ItemCatalog.GetDisplayName(element); }

        public static void gda(string entry) { ItemCatalog.AddHistory(entry); }

        public static DrawableElement gdb(short spriteId) { return ItemCatalog.GetSprite(spriteId); }

        public static FrameData gdb(int imageId) { return ItemCatalog.GetImage(imageId); }

        public static short gdc(short spriteId) { return ItemCatalog.ResolveSpriteId(spriteId); }

        public static void gdc(string key) { ItemCatalog.DeleteKey(key); }

        public static SpriteFrame gdd(int iconId) { return ItemCatalog.GetIcon((short)iconId); }

        public static void gde(sbyte[] data) { ItemCatalog.OnTemplatesReceived(data); }

        public static SpriteFrame gde(int frameId) { return ItemCatalog.GetFrame((short)frameId); }

        public static SpriteAnimation gdf(short flags) { return ItemCatalog.FindAnimation(flags); }

        public static void gdk(sbyte[] data) { ItemCatalog.OnSpriteFramesReceived(data); }

        public static void gdm(sbyte[] data) { ItemCatalog.OnObjectDefinitionsReceived(data); }

        public static void gdo(sbyte[] data) { ItemCatalog.OnMapObjectsReceived(data); }

        public static void gdo() { ItemCatalog.SaveScreenState(); }

        public static void gdr() { ItemCatalog.SaveCommandTable(); }

        public static void gdv() { ItemCatalog.PurgeCaches(); }

        public static DrawableElement GetItem(short spriteId) { return ItemCatalog.GetSprite(spriteId); }

        public static DrawableElement GetElement(short spriteId) { return ItemCatalog.GetSprite(spriteId); }

        public static FrameData GetElement(int imageId) { return ItemCatalog.GetImage(imageId); }

        public static DrawableElement GetRenderer(short spriteId) { return ItemCatalog.GetSprite(spriteId); }

        public static DrawableElement GetTemplate(short spriteId) { return ItemCatalog.GetSprite(spriteId); }

        public static short GetItemType(short spriteId) { return ItemCatalog.ResolveSpriteId(spriteId); }

        public static short Lookup(short spriteId) { return ItemCatalog.ResolveSpriteId(spriteId); }

        public static string GetName(DrawableElement element) { return ItemCatalog.GetDisplayName(element); }

        public static string GetDescription(DrawableElement element) { return ItemCatalog.GetDisplayName(element); }

        public static SpriteFrame GetSpriteFrame(int iconId) { return ItemCatalog.GetIcon((short)iconId); }

        public static SpriteFrame GetTileFrame(int iconId) { return ItemCatalog.GetIcon((short)iconId); }

        public static SpriteFrame GetTileSet(int iconId) { return ItemCatalog.GetIcon((short)iconId); }

        public static SpriteFrame GetIconSheet(int iconId) { return ItemCatalog.GetIcon((short)iconId); }

        public static SpriteFrame GetItemFrame(short iconId) { return ItemCatalog.GetIcon(iconId); }

        public static SpriteFrame GetEffectTemplate(short iconId) { return ItemCatalog.GetIcon(iconId); }

        public static SpriteFrame GetUnitFrame(int frameId) { return ItemCatalog.GetFrame((short)frameId); }

        public static void DrawIcon(GuiPainter painter, int frameId, int x, int y, int anchor) { ItemCatalog.DrawFrame(painter, frameId, x, y, anchor); }

        public static void DrawUnitIcon(GuiPainter painter, int frameId, int x, int y, int anchor) { ItemCatalog.DrawFrame(painter, frameId, x, y, anchor); }

        public static FrameData GetFrameData(int imageId) { return ItemCatalog.GetImage(imageId); }

        public static CardInfo GetCardData(short cardId) { return ItemCatalog.GetCard(cardId); }

        public static ObjectDefinition GetDefinition(int category) { return ItemCatalog.GetObjectDefinition(category); }

        public static ResourceReader GetReader(string key) { return ItemCatalog.OpenReader(key); }

        public static ResourceReader OpenResource(string key) { return ItemCatalog.OpenReader(key); }

        public static ResourceReader OpenRecord(string key) { return ItemCatalog.OpenReader(key); }

        public static sbyte[] LoadBytes(string key) { return ItemCatalog.LoadData(key); }

        public static bool IsHidden(string entry) { return ItemCatalog.HasHistory(entry); }

        // the price of a sprite's item template (0 if it has none)
        public static int GetValue(DrawableElement element)
        {
            // The sprite id is used as the template id, so the lookup only works when templates
            // and sprites share numbering.
            Template template = Template.FindById(ItemCatalog.Templates, (int)element.spriteId);
            return (template == null) ? 0 : template.Costs[0];
        }
    }
}
