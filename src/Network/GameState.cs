using System;
using App.Core;
using App.Dialogs;
using App.Localization;
using Core;
using Game;
using Gameplay;

namespace Network
{
	// The map the player stands on and everything on it: the tiles and their types, the walkers (imz),
	// the objects (Entities), the layers above (inq) and below (inr) them, the effects (ina) and particle
	// emitters (ins). The static part is the world; the one instance (GameScreen.ScreenLimits) loads,
	// updates, takes input for and draws it.
	public class GameState
	{
		// id of the map loaded now (24/53 = town, 25 = city, 68.. = houses); the other names read the same value
		public static int MapId = -1;

		public static TextureImage imn;

		public static TileSheet imp;

		public static short[] TileMap = new short[0];

		public static short MapColumns;

		public static short MapRows;

		public static sbyte[] imt = new sbyte[0];

		public static int TileSize = 24;

		public static int imw;

		public static int imx = -1;

		public static ObjectList Entities = new ObjectList();

		public static ObjectList imz = new ObjectList();

		public static ObjectList ina = new ObjectList();

		public static Walker inh;

		public static DrawCommand ini;

		public static TextureImage inj;

		public static int inn = -1;

		public static GridPoint inp = new GridPoint();

		public static ObjectList inq = new ObjectList();

		public static ObjectList inr = new ObjectList();

		public static ObjectList ins = new ObjectList();

		public static int inu = -1;

		public static bool iol;

		public static int iom = -1;

		public static int ipl;

		public static TextureImage[] iqh;

		public static sbyte[] MapKinds = new sbyte[128];

		public static bool InteriorScrollable;

		public static int IdleCounter;

		public static bool ReplaceSprites;

		// the race's pens run no further than the map's width and a tile (StageHandler.BattleActor)
		public static int Round
		{
			get { return MapColumns; }
		}

		public static int RoundLength
		{
			get { return TileSize; }
		}

		public static ObjectList Zones = new ObjectList();

		public static ObjectList ObjectDefinitions = new ObjectList();

		public const sbyte TileFloor = 80;

		public const sbyte TileWall = 88;

		public const sbyte TileNone = -2;

		private static ObjectList notices = new ObjectList();

		private static long noticeTime;

		private static ObjectList route = new ObjectList();

		// the tapped point walked to is a door, entered on arrival
		private static bool doorAhead;

		// steps walked by the keys since the position was last told; the door pushed against was asked for
		private static int keySteps;

		private static bool doorTried;

		public static int Mode
		{
			get { return MapId; }
			set { MapId = value; }
		}

		public static int CurrentScreen
		{
			get { return MapId; }
			set { MapId = value; }
		}

		public static int CurrentMode
		{
			get { return MapId; }
			set { MapId = value; }
		}

		public static int CurrentMap
		{
			get { return MapId; }
			set { MapId = value; }
		}

		public static int MapIndex
		{
			get { return MapId; }
			set { MapId = value; }
		}

		public static int TutorialStep
		{
			get { return MapId; }
			set { MapId = value; }
		}

		public static short Columns
		{
			get { return MapColumns; }
			set { MapColumns = value; }
		}

		public static short GridColumns
		{
			get { return MapColumns; }
			set { MapColumns = value; }
		}

		public static short MapWidth
		{
			get { return MapColumns; }
			set { MapColumns = value; }
		}

		public static short Rows
		{
			get { return MapRows; }
			set { MapRows = value; }
		}

		public static short GridRows
		{
			get { return MapRows; }
			set { MapRows = value; }
		}

		public static int CellSize
		{
			get { return TileSize; }
			set { TileSize = value; }
		}

		public static ObjectList Actors
		{
			get { return imz; }
			set { imz = value; }
		}

		public static ObjectList Units
		{
			get { return imz; }
			set { imz = value; }
		}

		public static ObjectList OtherActors
		{
			get { return Entities; }
			set { Entities = value; }
		}

		public static ObjectList Items
		{
			get { return Entities; }
			set { Entities = value; }
		}

		public static Walker ActiveEntity
		{
			get { return inh; }
			set { inh = value; }
		}

		public static Walker ActiveUnit
		{
			get { return inh; }
			set { inh = value; }
		}

		public static TextureImage ShadowImage
		{
			get { return inj; }
			set { inj = value; }
		}

		public static int SelectedIndex
		{
			get { return inn; }
			set { inn = value; }
		}

		public static TextureImage[] Interior
		{
			get { return iqh; }
			set { iqh = value; }
		}

		// ---- the world (static) ----

		// cell index of map point (x, y) in pixels, -1 outside the map
		public static int iqt(int x, int y)
		{
			if (x < 0 || y < 0 || MapColumns <= 0)
			{
				return -1;
			}
			int column = x / TileSize;
			int row = y / TileSize;
			if (column >= MapColumns || row >= MapRows)
			{
				return -1;
			}
			int cell = row * MapColumns + column;
			if (cell >= imt.Length || cell >= TileMap.Length)
			{
				return -1;
			}
			return cell;
		}

		public static int GetTileIndex(int x, int y)
		{
			return iqt(x, y);
		}

		// tile type under map point (x, y): 80 floor, 88 wall, seats and doors..., -2 outside the map
		public static int iqs(int x, int y)
		{
			int cell = iqt(x, y);
			if (cell == -1)
			{
				return TileNone;
			}
			return imt[cell];
		}

		public static int GetTileType(int x, int y)
		{
			return iqs(x, y);
		}

		// true when a walker cannot step on map point (x, y)
		public static bool iqr(int x, int y)
		{
			return iqs(x, y) != TileFloor;
		}

		public static bool IsInsideArea(int x, int y)
		{
			return iqt(x, y) != -1 && !iqr(x, y);
		}

		// sets the type of tile (column, row)
		public static void iqp(int column, int row, sbyte type)
		{
			if (column < 0 || row < 0 || column >= MapColumns || row >= MapRows)
			{
				return;
			}
			int cell = row * MapColumns + column;
			if (cell < imt.Length)
			{
				imt[cell] = type;
			}
		}

		public static void SetTile(int column, int row, sbyte type)
		{
			iqp(column, row, type);
		}

		// orders a layer by its feet (y), front last; returns the same list
		public static ObjectList iqp(ObjectList list)
		{
			if (list == null)
			{
				return list;
			}
			for (int i = 1; i < list.GetCount(); i++)
			{
				object item = list.GetAt(i);
				int y = ((EntityBase)item).Y;
				int j = i - 1;
				while (j >= 0 && ((EntityBase)list.GetAt(j)).Y > y)
				{
					list.SetAt(list.GetAt(j), j + 1);
					j--;
				}
				list.SetAt(item, j + 1);
			}
			return list;
		}

		public static ObjectList SortEntities(ObjectList list)
		{
			return iqp(list);
		}

		// the zones stand on the map with the walkers: put the list's zones back among them
		public static void RefreshZones(ObjectList zones)
		{
			for (int i = imz.GetCount() - 1; i >= 0; i--)
			{
				if (imz.GetAt(i) is MapZone)
				{
					imz.RemoveAt(i);
				}
			}
			for (int i = 0; i < zones.GetCount(); i++)
			{
				imz.Add(zones.GetAt(i));
			}
			iqp(imz);
		}

		// an actor comes onto the map (or is refreshed there)
		public static void iqq(Actor actor)
		{
			if (actor == null)
			{
				return;
			}
			Actor existing = ird(actor.Team);
			if (existing != null && existing != actor)
			{
				imz.Remove(existing);
				Enemy oldPet = ire(actor.Team);
				if (oldPet != null)
				{
					oldPet.Target3 = actor;
				}
			}
			if (!Contains(imz, actor))
			{
				imz.Add(actor);
			}
			if (actor.StartX == 0 && actor.StartY == 0)
			{
				actor.StartX = actor.X;
				actor.StartY = actor.Y;
			}
			iqp(imz);
		}

		public static void Add(Actor actor)
		{
			iqq(actor);
		}

		public static void LoadOpponent(Actor actor)
		{
			iqq(actor);
		}

		// puts an object of the given type at map point (x, y)
		public static void iqq(int type, int x, int y, int width)
		{
			Entities.Add(new Game.MapObject(type, x, y, width));
			iqp(Entities);
		}

		// puts a named marker at map point (x, y)
		public static void iqp(string text, int x, int y, int kind)
		{
			Pickup marker = new Pickup(text, x, y);
			marker.ObjectType = kind;
			Entities.Add(marker);
			iqp(Entities);
		}

		// a walker leaves the map, and with it what follows it
		public static void iqr(EntityBase entity)
		{
			if (entity == null)
			{
				return;
			}
			imz.Remove(entity);
			Entities.Remove(entity);
			if (entity is Actor)
			{
				Actor actor = (Actor)entity;
				Enemy pet = ire(actor.Team);
				if (pet != null)
				{
					imz.Remove(pet);
				}
				if (inh == actor)
				{
					inh = null;
				}
			}
		}

		public static void Remove(EntityBase entity)
		{
			iqr(entity);
		}

		// takes every entity of the list off the map
		public static void Remove(ObjectList list)
		{
			if (list == null)
			{
				return;
			}
			for (int i = list.GetCount() - 1; i >= 0; i--)
			{
				object item = list.GetAt(i);
				imz.Remove(item);
				Entities.Remove(item);
			}
			list.Clear();
		}

		// an actor: (re)spawns the pet its items call for; anything else: takes it off the map
		public static void iqp(EntityBase entity)
		{
			if (entity is Actor)
			{
				Actor owner = (Actor)entity;
				Enemy pet = ire(owner.Team);
				if (pet != null)
				{
					imz.Remove(pet);
				}
				if (owner.TargetItem != -1 && Contains(imz, owner) && ItemCatalog.GetRenderer(owner.TargetItem) is TileRenderer)
				{
					imz.Add(new Enemy(owner));
					iqp(imz);
				}
				return;
			}
			if (entity == null)
			{
				return;
			}
			imz.Remove(entity);
			Entities.Remove(entity);
			if (inq != null)
			{
				inq.Remove(entity);
			}
			if (inr != null)
			{
				inr.Remove(entity);
			}
			if (inh == entity)
			{
				inh = null;
			}
		}

		// leaves the current map (the screen showing it goes away)
		public static void iqp(int mapId)
		{
			MapId = mapId;
			iqy();
		}

		// the actor with this id on the map
		public static Actor ird(int id)
		{
			for (int i = 0; i < imz.GetCount(); i++)
			{
				Actor actor = imz.GetAt(i) as Actor;
				if (actor != null && actor.Direction == 0 && actor.Team == id)
				{
					return actor;
				}
			}
			return null;
		}

		public static Actor FindActor(int id)
		{
			return ird(id);
		}

		public static Actor GetActor(int id)
		{
			return ird(id);
		}

		// the pet that follows actor id
		public static Enemy ire(int id)
		{
			for (int i = 0; i < imz.GetCount(); i++)
			{
				Enemy pet = imz.GetAt(i) as Enemy;
				if (pet != null && pet.Target3 != null && pet.Target3.Team == id)
				{
					return pet;
				}
			}
			return null;
		}

		public static ObjectDefinition irb(int typeId)
		{
			for (int i = 0; i < ObjectDefinitions.GetCount(); i++)
			{
				ObjectDefinition definition = (ObjectDefinition)ObjectDefinitions.GetAt(i);
				if (definition.Category == typeId)
				{
					return definition;
				}
			}
			return ItemCatalog.GetObjectDefinition(typeId);
		}

		public static ObjectDefinition GetObjectDefinition(int typeId)
		{
			return irb(typeId);
		}

		// the stored layout of map id: [int count][count tiles][short columns][count tile types]
		public static ResourceReader iqw(int mapId)
		{
			return ItemCatalog.OpenReader("map" + mapId);
		}

		// the walk to a tapped point is over
		public static void iqy()
		{
			ipl = 0;
			route.Clear();
			doorAhead = false;
			if (GameBootstrap.Connection != null && GameBootstrap.Connection.State2 == -5)
			{
				GameBootstrap.Connection.State2 = 0;
			}
		}

		public static void ShowNotice(string notice)
		{
			if (notice == null)
			{
				return;
			}
			if (notices.GetCount() == 0)
			{
				noticeTime = GameScreen.GetTicks();
			}
			notices.Add(notice);
		}

		private static bool Contains(ObjectList list, object item)
		{
			for (int i = 0; i < list.GetCount(); i++)
			{
				if (list.GetAt(i) == item)
				{
					return true;
				}
			}
			return false;
		}

		// ---- the instance: load, update, input and draw ----

		// loads map mapId as stored (iqw); with none stored, on the tiles already set (TileMap, MapColumns)
		public void iqp(int mapId, bool scrollable)
		{
			iqp(iqw(mapId), mapId, scrollable);
		}

		public void Load(int mapId, bool scrollable)
		{
			iqp(mapId, scrollable);
		}

		// loads map mapId from reader (null: keep the tiles and columns already set) and clears what stood on the last map
		public void iqp(ResourceReader reader, int mapId, bool scrollable)
		{
			if (reader != null)
			{
				try
				{
					// [int n][n tiles][short columns][n tile types]; the town's map 25 is kept as its bare tiles
					// (TownScreen.ExpandMap reads it so), which leaves the tiles and columns as they were set
					int count = reader.ReadInt();
					short[] tiles = new short[reader.ReadUInt() == count * 2 + 2 ? count : 0];
					if (tiles.Length == 0)
					{
						throw new FormatException();
					}
					for (int i = 0; i < tiles.Length; i++)
					{
						tiles[i] = (short)(byte)reader.ReadSbyte();
					}
					TileMap = tiles;
					MapColumns = reader.ReadShort();
					imt = new sbyte[tiles.Length];
					for (int i = 0; i < imt.Length; i++)
					{
						imt[i] = reader.ReadSbyte();
					}
				}
				catch (Exception)
				{
				}
				reader.ResetPosition();
			}
			if (MapColumns <= 0)
			{
				MapColumns = 1;
			}
			MapRows = (short)(TileMap.Length / MapColumns);
			if (imt.Length != TileMap.Length)
			{
				imt = new sbyte[TileMap.Length];
				for (int i = 0; i < imt.Length; i++)
				{
					imt[i] = TileMap[i] == -1 ? TileWall : TileFloor;
				}
			}
			MapId = mapId;
			// the map's floor is drawn from the game's tile image (the house editor puts the house's own after loading)
			if (imn != null)
			{
				imp = new TileSheet(imn, TileSize, TileSize);
			}
			imx = mapId >= 0 && mapId < MapKinds.Length ? MapKinds[mapId] : -1;
			InteriorScrollable = scrollable;
			bool playerHere = GameBootstrap.Connection != null && Contains(imz, GameBootstrap.Connection);
			imz.Clear();
			Entities.Clear();
			ina.Clear();
			ins.Clear();
			inq = new ObjectList();
			inr = new ObjectList();
			inh = null;
			inn = -1;
			iqy();
			if (playerHere)
			{
				imz.Add(GameBootstrap.Connection);
			}
			for (int i = 0; i < ItemCatalog.MapObjects.GetCount(); i++)
			{
				Gameplay.MapObject source = (Gameplay.MapObject)ItemCatalog.MapObjects.GetAt(i);
				if (source.Frame == mapId)
				{
					Gameplay.MapObject placed = new Gameplay.MapObject(0, source.X * TileSize, source.Y * TileSize, source.Frame, source.TypeId);
					placed.Tint = source.Tint;
					Entities.Add(placed);
				}
			}
			iqp(Entities);
			CameraViewport.GetShared().RecalculateBounds(mapId);
		}

		// one frame of the world: walkers, objects, layers, effects, emitters, the walk to a tapped point, notices
		public void iqs()
		{
			IdleCounter++;
			Tick(imz);
			Tick(Entities);
			Tick(inq);
			Tick(inr);
			for (int i = 0; i < ina.GetCount(); i++)
			{
				object effect = ina.GetAt(i);
				((EntityBase)effect).Activate();
				if (i < ina.GetCount() && ina.GetAt(i) != effect)
				{
					i--;
				}
			}
			for (int i = 0; i < ins.GetCount(); i++)
			{
				object emitter = ins.GetAt(i);
				((ParticleEmitter)emitter).Tick();
				if (i < ins.GetCount() && ins.GetAt(i) != emitter)
				{
					i--;
				}
			}
			iqp(imz);
			Actor player = GameBootstrap.Connection;
			if (player != null && player.State2 == -5 && route.GetCount() > 0 && TrigMath.Distance(player.X, player.Y, player.StartX, player.StartY) <= player.Step)
			{
				GridPoint next = (GridPoint)route.GetAt(0);
				route.RemoveAt(0);
				ipl = route.GetCount();
				player.SetTarget(next.X, next.Y);
			}
			else if (doorAhead && player != null && player.State2 != -5)
			{
				doorAhead = false;
				iqp(inp.X, inp.Y);
			}
			if (notices.GetCount() > 0 && GameScreen.GetTicks() - noticeTime > 3000L)
			{
				notices.RemoveAt(0);
				noticeTime = GameScreen.GetTicks();
			}
		}

		public void Update()
		{
			iqs();
		}

		private static void Tick(ObjectList list)
		{
			if (list == null)
			{
				return;
			}
			for (int i = 0; i < list.GetCount(); i++)
			{
				object entity = list.GetAt(i);
				((EntityBase)entity).Activate();
				if (i < list.GetCount() && list.GetAt(i) != entity)
				{
					i--;
				}
			}
		}

		// input on the map: the arrow keys walk the player (into doors, onto seats, off them), a tap opens what stands there or walks to it
		public void iqt()
		{
			Actor player = GameBootstrap.Connection;
			if (player == null || !Contains(imz, player))
			{
				return;
			}
			int dx = 0;
			int dy = 0;
			if (GameScreen.KeyHeld[4])
			{
				dx = -player.Step;
			}
			else if (GameScreen.KeyHeld[6])
			{
				dx = player.Step;
			}
			if (GameScreen.KeyHeld[2])
			{
				dy = -player.Step;
			}
			else if (GameScreen.KeyHeld[8])
			{
				dy = player.Step;
			}
			if (dx != 0 || dy != 0)
			{
				IdleCounter = 0;
				iqy();
				if (player.State == 2 || player.State == 13)
				{
					player.RestoreTile();
					MainScene.SendAction((short)player.State);
					return;
				}
				if (player.State == 4)
				{
					player.CheckBelowSwitch(dx > 0 ? 1 : (dx < 0 ? -1 : 0), dy > 0 ? 1 : (dy < 0 ? -1 : 0));
					if (player.State != 4)
					{
						MainScene.SendAction((short)player.State);
					}
					return;
				}
				if (!player.TryMoveTo(dx, dy))
				{
					doorTried = false;
					player.SetTarget(player.X + dx, player.Y + dy);
					player.State = 1;
					keySteps++;
					if (keySteps % 5 == 0)
					{
						MainScene.GetInstance().RefreshCursor();
					}
				}
				else if (!doorTried)
				{
					doorTried = true;
					if (!player.CanMoveTo(dx, dy) && iqt(player.X + dx * 3, player.Y + dy * 3) != -1 && iqs(player.X + dx * 3, player.Y + dy * 3) != TileFloor)
					{
						player.TryPushTo(player.X + dx * 3, player.Y + dy * 3);
					}
				}
			}
			else
			{
				doorTried = false;
				if (keySteps > 0)
				{
					keySteps = 0;
					MainScene.GetInstance().RefreshCursor();
				}
			}
			if (GameScreen.IsTouchBegan && !OptionsScreen.soundEnabled && GameScreen.ActiveModal == null && GameScreen.OverlayScreen == null)
			{
				iqv(GameScreen.PointerX, GameScreen.PointerY);
			}
		}

		public void HandleInput()
		{
			iqt();
		}

		public void Tick()
		{
			iqt();
		}

		// a tap at screen point (x, y)
		public void iqv(int x, int y)
		{
			inp = new GridPoint((int)(x / Controller.Scale + CameraViewport.GetShared().ViewX), (int)((y - GameScreen.TopOffset) / Controller.Scale + CameraViewport.GetShared().ViewY));
			IdleCounter = 0;
			if (!GameScreen.Backdrop.TryOpenPopup(inp.X, inp.Y))
			{
				GameBootstrap.Connection.State2 = -5;
				iol = false;
				iqv();
			}
		}

		public void HandleTap()
		{
			iqv(GameScreen.PointerX, GameScreen.PointerY);
		}

		// walks the player to the tapped point inp along the floor
		public void iqv()
		{
			Actor player = GameBootstrap.Connection;
			route.Clear();
			int start = iqt(player.X, player.Y);
			int goal = iqt(inp.X, inp.Y);
			player.CanPush = goal != -1 && imt[goal] != TileFloor;
			doorAhead = player.CanPush && (GameScreen.Backdrop.GetStatusText(inp.X, inp.Y) != null || imt[goal] == 17 || imt[goal] == 86 || imt[goal] == 87);
			if (goal == -1 || imt[goal] == TileWall)
			{
				player.State2 = 0;
				ipl = 0;
				return;
			}
			if (start == -1 || start == goal)
			{
				player.SetTarget(inp.X, inp.Y);
				ipl = 0;
				return;
			}
			int[] from = new int[imt.Length];
			for (int i = 0; i < from.Length; i++)
			{
				from[i] = -1;
			}
			from[start] = start;
			int[] queue = new int[imt.Length];
			int head = 0;
			int tail = 0;
			queue[tail++] = start;
			while (head < tail && from[goal] == -1)
			{
				int cell = queue[head++];
				int column = cell % MapColumns;
				for (int k = 0; k < 4; k++)
				{
					int next = k == 0 ? (column > 0 ? cell - 1 : -1) : k == 1 ? (column < MapColumns - 1 ? cell + 1 : -1) : k == 2 ? cell - MapColumns : cell + MapColumns;
					if (next < 0 || next >= imt.Length || from[next] != -1)
					{
						continue;
					}
					if (imt[next] != TileFloor && next != goal)
					{
						continue;
					}
					from[next] = cell;
					queue[tail++] = next;
				}
			}
			if (from[goal] == -1)
			{
				player.State2 = 0;
				ipl = 0;
				return;
			}
			for (int cell = goal; cell != start; cell = from[cell])
			{
				if (cell == goal)
				{
					route.InsertAt(new GridPoint(inp.X, inp.Y), 0);
				}
				else
				{
					route.InsertAt(new GridPoint(cell % MapColumns * TileSize + TileSize / 2, cell / MapColumns * TileSize + TileSize - 1), 0);
				}
			}
			GridPoint first = (GridPoint)route.GetAt(0);
			route.RemoveAt(0);
			ipl = route.GetCount();
			player.SetTarget(first.X, first.Y);
		}

		// stops the walk to a tapped point
		public void iqp()
		{
			iol = false;
			iom = -1;
			iqy();
		}

		// tries the door at map point (x, y); true when the tile there leads to another map
		public bool iqp(int x, int y)
		{
			int type = iqs(x, y);
			// a fishing spot (17, "Fishing spot" in the English pack): the player casts there (BattleScreen, the fishing round)
			if (type == 17)
			{
				return BattleScreen.GetInstance().BeginMove(x, y);
			}
			// a pen's sign in the town (87 the first pen's, 86 the second's, TownScreen.PlaceUnitMarkers): collects what its animals made
			if ((type == 87 || type == 86) && GameScreen.CurrentScene == TownScreen.GetInstance())
			{
				ObjectList markers = type == 87 ? TownScreen.leftPanel : TownScreen.rightPanel;
				int cell = iqt(x, y);
				for (int i = 0; i < markers.GetCount(); i++)
				{
					GridPoint marker = (GridPoint)markers.GetAt(i);
					if (iqt(marker.X, marker.Y) == cell)
					{
						TownScreen.GetInstance().CollectMarker(type == 87 ? 1 : 2, i, markers);
					}
				}
				return true;
			}
			if (type == TileNone || type == TileFloor || GameScreen.Backdrop.GetStatusText(x, y) == null)
			{
				return false;
			}
			MainScene.pendingSceneId = (sbyte)type;
			GameScreen.OpenWaitBox();
			NetworkSender.GetInstance().SendLocation(type, -1);
			return true;
		}

		public bool IsBlocked(int x, int y)
		{
			return iqp(x, y);
		}

		// keeps the player inside the map after it changed size
		public void iqq()
		{
			Actor player = GameBootstrap.Connection;
			if (player == null)
			{
				return;
			}
			if (iqt(player.X, player.Y) == -1)
			{
				player.X = player.StartX = MapColumns * TileSize / 2;
				player.Y = player.StartY = MapRows * TileSize / 2;
				CameraViewport.GetShared().RecalculateBounds(MapId);
			}
			else if (GameScreen.CurrentScene != App.Dialogs.LevelScreen.GetInstance())
			{
				// the town keeps its camera inside the map; the house editor sets its own
				CameraViewport.GetShared().RecalculateBounds(MapId);
			}
		}

		// ---- drawing (map space; each part sets the camera itself) ----

		private static void BeginMap(GuiPainter painter)
		{
			GameScreen.BeginCameraTransform(painter);
			painter.Translate(-CameraViewport.GetShared().ViewX, -CameraViewport.GetShared().ViewY);
		}

		// the floor: the visible tiles
		public void iqx(GuiPainter painter)
		{
			BeginMap(painter);
			if (imp == null || MapColumns <= 0)
			{
				return;
			}
			int firstColumn = (int)(CameraViewport.GetShared().ViewX / TileSize);
			int firstRow = (int)(CameraViewport.GetShared().ViewY / TileSize);
			int lastColumn = (int)((CameraViewport.GetShared().ViewX + GameScreen.ScreenWidth / Controller.Scale) / TileSize) + 1;
			int lastRow = (int)((CameraViewport.GetShared().ViewY + GameScreen.ViewHeight / Controller.Scale) / TileSize) + 1;
			if (firstColumn < 0)
			{
				firstColumn = 0;
			}
			if (firstRow < 0)
			{
				firstRow = 0;
			}
			if (lastColumn > MapColumns)
			{
				lastColumn = MapColumns;
			}
			if (lastRow > MapRows)
			{
				lastRow = MapRows;
			}
			for (int row = firstRow; row < lastRow; row++)
			{
				for (int column = firstColumn; column < lastColumn; column++)
				{
					int tile = TileMap[row * MapColumns + column];
					if (tile != -1)
					{
						imp.DrawTile(tile, column * TileSize, row * TileSize, 0, painter);
					}
				}
			}
		}

		// the layer under everything
		public void iqs(GuiPainter painter)
		{
			BeginMap(painter);
			Paint(inr, painter);
		}

		// the floor and the layer under everything
		public void iqq(GuiPainter painter)
		{
			iqx(painter);
			iqs(painter);
		}

		// what stands on the map, objects and walkers front to back by their feet, then the layer above
		public void iqv(GuiPainter painter)
		{
			BeginMap(painter);
			for (int i = 0; i < ina.GetCount(); i++)
			{
				((EntityBase)ina.GetAt(i)).Paint(painter);
			}
			int objectIndex = 0;
			int walkerIndex = 0;
			while (objectIndex < Entities.GetCount() || walkerIndex < imz.GetCount())
			{
				EntityBase next;
				if (walkerIndex >= imz.GetCount() || (objectIndex < Entities.GetCount() && ((EntityBase)Entities.GetAt(objectIndex)).Y <= ((EntityBase)imz.GetAt(walkerIndex)).Y))
				{
					next = (EntityBase)Entities.GetAt(objectIndex++);
				}
				else
				{
					next = (EntityBase)imz.GetAt(walkerIndex++);
				}
				next.Erase(painter);
				next.Paint(painter);
				next.Animate(painter);
			}
			Paint(inq, painter);
			for (int i = 0; i < MainScene.ActivePanels.GetCount(); i++)
			{
				((SegmentChain)MainScene.ActivePanels.GetAt(i)).Draw(painter);
			}
		}

		public void Draw(GuiPainter painter)
		{
			iqq(painter);
			iqv(painter);
		}

		// over the screen: the notice of the moment
		public void iqp(GuiPainter painter)
		{
			GameScreen.BeginCameraTransform(painter);
			if (notices.GetCount() == 0)
			{
				return;
			}
			string text = (string)notices.GetAt(0);
			int width = Fonts.Default.MeasureWidth(text) + 20;
			int height = Fonts.Default.GetLineHeight() + 10;
			painter.SetColor(0);
			painter.DrawSolidRect((float)((GameScreen.ScreenWidth - width) / 2), (float)(BaseScreen.TopBarHeight + 10), (float)width, (float)height);
			Fonts.Default.DrawText(painter, text, (float)(GameScreen.ScreenWidth / 2), (float)(BaseScreen.TopBarHeight + 15), 2);
		}

		public void DrawOverlay(GuiPainter painter)
		{
			iqp(painter);
		}

		private static void Paint(ObjectList list, GuiPainter painter)
		{
			if (list == null)
			{
				return;
			}
			for (int i = 0; i < list.GetCount(); i++)
			{
				((EntityBase)list.GetAt(i)).Paint(painter);
			}
		}
	}
}
