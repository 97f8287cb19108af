namespace Network
{
	using Core;

	public class Events
	{
		public static int InitState;

		public static FrameSequence[] hnt = new FrameSequence[0];

		public static ObjectList Products = new ObjectList();

		public static ObjectList hnw = new ObjectList();

		public static ObjectList hnx = new ObjectList();

		public static ObjectList hny = new ObjectList();

		public static ObjectList Recipes = new ObjectList();

		public static HashStore Sprites = new HashStore();

		public static CardInfo[] Cards = new CardInfo[0];

		public static TextureImage[] CardImages = new TextureImage[0];

		public static short[] MapPointsX = new short[0];

		public static short[] MapPointsY = new short[0];

		public static int MapWidth;

		public static int MapHeight;

		public static void Initialize()
		{
			InitState = 1;
		}

		public static void LoadMap(sbyte pointCount, short[] pointsX, short[] pointsY, int mapWidth, int mapHeight)
		{
			MapPointsX = pointsX;
			MapPointsY = pointsY;
			MapWidth = mapWidth;
			MapHeight = mapHeight;
		}

		public static void LoadTiles(short columns, short rows, sbyte[] tiles)
		{
			short[] map = new short[tiles.Length];
			sbyte[] types = new sbyte[tiles.Length];
			for (int i = 0; i < tiles.Length; i++)
			{
				map[i] = tiles[i];
				types[i] = (tiles[i] == -1) ? GameState.TileWall : GameState.TileFloor;
			}
			GameState.MapColumns = columns;
			GameState.MapRows = rows;
			GameState.TileMap = map;
			GameState.imt = types;
			// the town's tiles are kept as map 25's, which TownScreen.ExpandMap reads whole (ResourceReader.ReadUInt = the bytes left)
			PrefsStorage.Save("map25", tiles);
		}

		public static void LoadCardData(sbyte[] data)
		{
			ResourceReader reader = new ResourceReader(data);
			TextureImage[] images = new TextureImage[reader.ReadByteValue()];
			for (int i = 0; i < images.Length; i++)
			{
				sbyte[] bytes = new sbyte[reader.ReadInt()];
				reader.ReadBytes(ref bytes);
				images[i] = TrigMath.ToAd(ByteConverter.ToBytes(bytes));
			}
			CardInfo[] cards = new CardInfo[reader.ReadShort()];
			for (int i = 0; i < cards.Length; i++)
			{
				CardInfo card = new CardInfo();
				card.Id = (short)i;
				card.ImageId = (short)reader.ReadByteValue();
				card.X = reader.ReadShort();
				card.Y = reader.ReadShort();
				card.FrameWidth = reader.ReadShort();
				card.FrameHeight = reader.ReadShort();
				cards[i] = card;
			}
			reader.ResetPosition();
			CardImages = images;
			Cards = cards;
		}

		public static void LoadObjects(sbyte[] data)
		{
			ResourceReader reader = new ResourceReader(data);
			FrameSequence[] seeds = new FrameSequence[reader.ReadByteValue()];
			for (int i = 0; i < seeds.Length; i++)
			{
				seeds[i] = ReadSequence(reader);
			}
			ObjectList products = new ObjectList();
			for (int count = reader.ReadByteValue(), i = 0; i < count; i++)
			{
				products.Add(ReadSequence(reader));
			}
			ObjectList unitTypes = new ObjectList();
			for (int count = reader.ReadByteValue(), i = 0; i < count; i++)
			{
				unitTypes.Add(ReadUnitType(reader));
			}
			ObjectList items = new ObjectList();
			for (int count = reader.ReadShort(), i = 0; i < count; i++)
			{
				Item item = new Item();
				item.Level = reader.ReadShort();
				item.ImageId = reader.ReadShort();
				item.Category = reader.ReadSbyte();
				item.Tier = reader.ReadSbyte();
				item.Name = reader.ReadString();
				item.Cols = reader.ReadInt();
				item.RowCount = reader.ReadInt();
				items.Add(item);
			}
			ObjectList buildings = new ObjectList();
			for (int count = reader.ReadByteValue(), i = 0; i < count; i++)
			{
				buildings.Add(ReadObject(reader));
			}
			ObjectList recipes = new ObjectList();
			for (int count = reader.ReadByteValue(), i = 0; i < count; i++)
			{
				recipes.Add(ReadObject(reader));
			}
			reader.ResetPosition();
			hnt = seeds;
			Products = products;
			hnw = unitTypes;
			hnx = items;
			hny = buildings;
			Recipes = recipes;
		}

		private static FrameSequence ReadSequence(ResourceReader reader)
		{
			FrameSequence sequence = new FrameSequence();
			sequence.Layer = reader.ReadShort();
			sequence.Name = reader.ReadString();
			sequence.Tag = reader.ReadString();
			sequence.FrameIndices = new short[reader.ReadByteValue()];
			for (int i = 0; i < sequence.FrameIndices.Length; i++)
			{
				sequence.FrameIndices[i] = reader.ReadShort();
			}
			sequence.OffsetX = reader.ReadShort();
			sequence.OffsetY = reader.ReadShort();
			sequence.LastIndex = reader.ReadShort();
			sequence.Bounds[0] = reader.ReadShort();
			sequence.Bounds[1] = reader.ReadShort();
			sequence.Width = reader.ReadShort();
			sequence.Height = reader.ReadShort();
			sequence.Speed = reader.ReadShort();
			sequence.UseAlternate = reader.ReadBool();
			sequence.Scale = reader.ReadSbyte();
			return sequence;
		}

		private static UnitTypeData ReadUnitType(ResourceReader reader)
		{
			UnitTypeData unitType = new UnitTypeData();
			unitType.Rarity = reader.ReadSbyte();
			unitType.FrameDivisor = reader.ReadSbyte();
			unitType.RenderFlags = reader.ReadSbyte();
			unitType.LifetimeMinutes = reader.ReadInt();
			unitType.Cost = reader.ReadInt();
			unitType.Stats[0] = reader.ReadInt();
			unitType.Stats[1] = reader.ReadInt();
			unitType.Damage = reader.ReadShort();
			unitType.Range = reader.ReadShort();
			unitType.PrimaryTarget = reader.ReadShort();
			unitType.SecondaryTarget = reader.ReadShort();
			for (int i = 0; i < unitType.SpriteIds.Length; i++)
			{
				unitType.SpriteIds[i] = reader.ReadShort();
			}
			for (int i = 0; i < unitType.FrameTable.Length; i++)
			{
				for (int j = 0; j < unitType.FrameTable[i].Length; j++)
				{
					unitType.FrameTable[i][j] = reader.ReadSbyte();
				}
			}
			unitType.Texture = reader.ReadString();
			unitType.Description = reader.ReadString();
			return unitType;
		}

		private static ObjectData ReadObject(ResourceReader reader)
		{
			ObjectData data = new ObjectData();
			data.X = reader.ReadShort();
			data.Y = reader.ReadShort();
			data.Width = reader.ReadShort();
			data.Height = reader.ReadShort();
			data.Name = reader.ReadString();
			int count = reader.ReadByteValue();
			data.Frames = new short[count];
			data.FrameTimes = new short[count];
			for (int i = 0; i < count; i++)
			{
				data.Frames[i] = reader.ReadShort();
				data.FrameTimes[i] = reader.ReadShort();
			}
			data.Costs[0] = reader.ReadInt();
			data.Costs[1] = reader.ReadInt();
			return data;
		}

		public static FrameSequence hof(int id)
		{
			for (int i = 0; i < hnt.Length; i++)
			{
				if (hnt[i].Layer == id)
				{
					return hnt[i];
				}
			}
			return null;
		}

		public static FrameSequence GetFrameSequence(int id)
		{
			return hof(id);
		}

		public static FrameSequence hod(int id)
		{
			for (int i = 0; i < Products.GetCount(); i++)
			{
				FrameSequence sequence = (FrameSequence)Products.GetAt(i);
				if (sequence.Layer == id)
				{
					return sequence;
				}
			}
			return null;
		}

		public static FrameSequence GetEffect(int id)
		{
			return hod(id);
		}

		public static FrameSequence FindFrameSequence(int id)
		{
			return hod(id);
		}

		public static UnitTypeData hoe(int id)
		{
			for (int i = 0; i < hnw.GetCount(); i++)
			{
				UnitTypeData unitType = (UnitTypeData)hnw.GetAt(i);
				if (unitType.Rarity == id)
				{
					return unitType;
				}
			}
			return null;
		}

		public static UnitTypeData GetUnitType(int id)
		{
			return hoe(id);
		}

		public static UnitTypeData FindUnitType(int id)
		{
			return hoe(id);
		}

		public static ObjectData hoc(int id)
		{
			return Find(hny, id);
		}

		public static ObjectData GetObjectData(int id)
		{
			return hoc(id);
		}

		public static ObjectData FindRecipe(int id)
		{
			return Find(Recipes, id);
		}

		private static ObjectData Find(ObjectList list, int id)
		{
			for (int i = 0; i < list.GetCount(); i++)
			{
				ObjectData data = (ObjectData)list.GetAt(i);
				if (data.X == id)
				{
					return data;
				}
			}
			return null;
		}

		public static SpriteFrame hob(int id)
		{
			SpriteFrame sprite = (SpriteFrame)Sprites.Find(id + string.Empty);
			if (sprite == null)
			{
				sprite = new SpriteFrame();
				Sprites.Set(id + string.Empty, sprite);
			}
			return sprite;
		}

		public static SpriteFrame GetItemIcon(int id)
		{
			return hob(id);
		}

		public static void hob(GuiPainter painter, int id, int x, int y, int anchor)
		{
			SpriteFrame sprite = hob(id);
			if (sprite.Image != null)
			{
				painter.DrawImageAt(sprite.Image, (float)x, (float)y, anchor);
			}
		}

		public static void DrawItemIcon(GuiPainter painter, int id, int x, int y, int anchor)
		{
			hob(painter, id, x, y, anchor);
		}

		public static void DrawIcon(GuiPainter painter, int id, int x, int y, int anchor)
		{
			hob(painter, id, x, y, anchor);
		}

		public static void DrawSpriteFrame(GuiPainter painter, int id, int x, int y, int anchor)
		{
			hob(painter, id, x, y, anchor);
		}
	}
}
