/*
 * Holds the game's shared startup state and a small command table, and supplies tile drawing,
 * path-following animated sprites and wandering creature units. The static constructor of
 * GameBootstrap fills defaults, and the instance constructor picks a platform kind and restriction
 * flag, then loads the default command. ParseServerResponse can later replace the command tables
 * from a reply made of newline-separated rows with space-separated fields. PathWalker keeps shared
 * sprite and animation lists plus per-stage counts mirrored to preferences storage, loading
 * sprites lazily and asking PacketSender4 for missing ones. CreatureUnit runs a per-tick state
 * machine, and HunterCreature overrides its target and aggro hooks to chase entries in
 * TownScreen.Drops.
 */
using System;
using System.Collections.Generic;
using System.IO;

using App.Core;

using App.Dialogs;

using App.Localization;

using Core;

using Game;

using Gameplay;

using Network;

using UnityEngine;

namespace Game
{
	/// <summary>
	/// All fields are static, so every instance shares them; each constructed object overwrites
	/// Instance, so the latest one wins.
	/// </summary>
	public class GameBootstrap : GameScript
	{
		public static string ClientId;

		public static bool IsPaused;

		public static bool IsOnline;

		public static bool IsLoaded;

		public static string[] ServerUrls;

		/// <summary>
		/// Indexed [table][row][column]; both loaders fill table 0 only, with one name per row, and
		/// CommandArgs mirrors the same indices.
		/// </summary>
		public static string[][][] CommandNames;

		public static int[][][] CommandArgs;

		public static string[][][] ResourceTable;

		/// <summary>
		/// Both entries reference the same ServerUrls array, so a change to one element is seen
		/// through both rows.
		/// </summary>
		public static string[][] SegmentNames;

		public static int MaxConcurrentRequests;

		public static sbyte DebugLevel;

		public static string BuildChannel;

		public static string DeviceIdentifier;

		/// <summary>
		/// PlatformMobile, PlatformWeb and PlatformDesktop are distinct bits (1, 2, 4);
		/// PlatformKind is 0 until an instance is constructed and then holds one of them.
		/// </summary>
		public static int PlatformMobile;

		public static int PlatformWeb;

		public static int PlatformDesktop;

		public static int PlatformKind;

		public static string AppVersion;

		/// <summary>
		/// 13 by default; the instance constructor forces it to 0 when DebugLevel is nonzero.
		/// </summary>
		public static sbyte ProtocolVersion;

		public static byte ReleaseStage;

		public const int MenuSceneId = 3;

		public const int GameSceneId = 7;

		public const int ResultSceneId = 12;

		public const int TutorialSceneId = 21;

		public const int CreditsSceneId = 22;

		public static GameBootstrap Instance;

		public static Actor Connection;

		/// <summary>
		/// Returns the same object as Connection, so both names see the same state.
		/// </summary>
		public static Actor MapMode { get { return Connection; } }

		public static GameSession Session;

		/// <summary>
		/// Reads Connection.Inventory on every access, so replacing Connection changes which list
		/// this returns.
		/// </summary>
		public static ObjectList Roster { get { return Connection.Inventory; } }

		public static int RetryCount;

		public static int TimeoutSeconds;

		public static int FrameCounter;

		public static bool IsRegistered;

		public static bool IsTutorialDone;

		public static bool IsRestricted;

		public static bool IsAborted;

		public static bool IsReady;

		public static bool IsEnabled;

		public static bool IsBusy;

		public static bool IsMuted;

		public static bool IsVisible;

		/// <summary>
		/// Starts at 1; NextCommand uses it in the generated name and then increments it, wrapping
		/// from 256 to 0.
		/// </summary>
		private static int commandCounter;

		public static bool IsSetupComplete;

		/// <summary>
		/// Set once the counter first wraps; nothing here clears it again.
		/// </summary>
		public static bool CounterWrapped;

		/// <summary>
		/// Runs once, before the first access to any static member, so Connection, Session and the
		/// default flags exist before any instance is created.
		/// </summary>
		static GameBootstrap()
		{
			GameBootstrap.ClientId = StringResources.GetString190();
			GameBootstrap.IsPaused = false;
			GameBootstrap.IsOnline = false;
			GameBootstrap.IsLoaded = false;
			GameBootstrap.ServerUrls = new string[]
			{
				StringResources.GetPrimaryServerUrl(), StringResources.GetSecondaryServerUrl()
			};
			// Both rows are the same array object, not copies.
			GameBootstrap.SegmentNames = new string[][] { GameBootstrap.ServerUrls, GameBootstrap.ServerUrls };
			GameBootstrap.MaxConcurrentRequests = 8;
			GameBootstrap.DebugLevel = 0;
			GameBootstrap.BuildChannel = StringResources.GetString58();
			GameBootstrap.DeviceIdentifier = SystemInfo.deviceUniqueIdentifier;
			GameBootstrap.PlatformMobile = 1;
			GameBootstrap.PlatformWeb = 2;
			GameBootstrap.PlatformDesktop = 4;
			GameBootstrap.PlatformKind = 0;
			GameBootstrap.AppVersion = Application.version;
			GameBootstrap.ProtocolVersion = 13;
			GameBootstrap.ReleaseStage = 0;
			GameBootstrap.Connection = new Actor();
			GameBootstrap.Session = new GameSession();
			GameBootstrap.IsRegistered = false;
			GameBootstrap.IsTutorialDone = false;
			GameBootstrap.IsAborted = false;
			GameBootstrap.IsReady = false;
			GameBootstrap.IsEnabled = true;
			GameBootstrap.IsBusy = false;
			GameBootstrap.IsMuted = false;
			GameBootstrap.IsVisible = true;
			GameBootstrap.commandCounter = 1;
			GameBootstrap.IsSetupComplete = false;
			GameBootstrap.CounterWrapped = false;
			GameBootstrap.ResourceTable = StringTable.BuildDefaultSets();
		}

		/// <summary>
		/// Order matters: the DebugLevel override runs before the version log so the logged
		/// ProtocolVersion is the one in use, and Initialize comes last so the command tables are
		/// filled after platform detection.
		/// </summary>
		public GameBootstrap()
		{
			GameBootstrap.Instance = this;
			if (GameBootstrap.DebugLevel != 0)
			{
				GameBootstrap.ProtocolVersion = 0;
			}
			// Android maps to PlatformMobile, IPhonePlayer to PlatformWeb, and every other
			// platform, the editor included, to PlatformDesktop.
			if (Application.platform == RuntimePlatform.Android)
			{
				GameBootstrap.PlatformKind = GameBootstrap.PlatformMobile;
			}
			else if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				GameBootstrap.PlatformKind = GameBootstrap.PlatformWeb;
			}
			else
			{
				GameBootstrap.PlatformKind = GameBootstrap.PlatformDesktop;
			}
			Debug.Log(string.Concat(new object[]
			{
				StringResources.GetVersionLogPrefix(), GameBootstrap.DebugLevel, StringResources.GetVersionLogSeparator(), GameBootstrap.ProtocolVersion
			}));
			Debug.Log(StringResources.GetChannelLogPrefix() + GameBootstrap.BuildChannel);
			// IsRestricted ends up true only when the application identifier lacks the marker
			// string and PlatformKind is PlatformWeb; a marker anywhere in the identifier always
			// clears it.
			if (GameBootstrap.GetIdentifier().IndexOf(StringResources.GetRestrictedIdentifierMarker()) == -1)
			{
				if (GameBootstrap.PlatformKind == GameBootstrap.PlatformWeb)
				{
					GameBootstrap.IsRestricted = true;
				}
				else
				{
					GameBootstrap.IsRestricted = false;
				}
			}
			else
			{
				GameBootstrap.IsRestricted = false;
			}
			// Initialize calls LoadDefaultCommands, so the command tables are never null once
			// construction finishes.
			this.Initialize();
		}

		public static void OpenUrl(string url)
		{
			Application.OpenURL(url);
		}

		public static string GetIdentifier()
		{
			return Application.identifier;
		}

		public void OnResponse(string response) { ParseServerResponse(response); }

		/// <summary>
		/// Each row reads as name, integer argument, integer kind, then optional extra fields. For
		/// example, the row "ab 4 1 9" stores {"ab"} and {4} at row 0 and, because kind is 1, sets
		/// LoadingScreen's LevelIndex to 9.
		/// </summary>
		public void ParseServerResponse(string response)
		{
			// A reply equal to this resource string opens the error dialog and leaves the existing
			// command tables untouched.
			if (response.Equals(StringResources.GetString5()))
			{
				GameScreen.OpenDialog(StringTable.ErrorText);
				return;
			}
			// Clearing first means a reply that fails partway leaves the tables null or only
			// partly filled, since the catch below discards every exception without reporting it.
			GameBootstrap.CommandNames = null;
			GameBootstrap.CommandArgs = null;
			try
			{
				// A trailing newline yields an empty last row, which has no second field, so
				// parsing throws there after the earlier rows are stored and skips the
				// ScrollScreen reset.
				string[] lines = response.Split(new char[]
				{
					'\n'
				});
				string[][] fields = new string[lines.Length][];
				GameBootstrap.CommandNames = new string[2][][];
				GameBootstrap.CommandArgs = new int[2][][];
				// One row per reply line in table 0; table 1 stays null after a parsed reply.
				GameBootstrap.CommandNames[0] = new string[fields.Length][];
				GameBootstrap.CommandArgs[0] = new int[fields.Length][];
				for (int i = 0; i < fields.Length; i++)
				{
					fields[i] = lines[i].Split(new char[]
					{
						' '
					});
					GameBootstrap.CommandNames[0][i] = new string[]
					{
						fields[i][0].Trim()
					};
					GameBootstrap.CommandArgs[0][i] = new int[]
					{
						int.Parse(fields[i][1])
					};
					// Kind 0 aborts with a message, kind 1 also sets the level index from the
					// fourth field, and any other kind only records the row.
					int kind = int.Parse(fields[i][2]);
					if (kind == 0)
					{
						string message = StringResources.GetString5();
						for (int j = 3; j < fields[i].Length; j++)
						{
							message = message + fields[i][j] + StringResources.GetString78();
						}
						GameScreen.OpenDialog(message);
						// Returning here skips the remaining rows and the ScrollScreen reset, so
						// earlier rows stay in the tables.
						GameBootstrap.IsAborted = true;
						return;
					}
					if (kind == 1)
					{
						LoadingScreen.GetInstance().LevelIndex = int.Parse(fields[i][3]);
					}
				}
				// Reached only when every row parsed without an abort or an exception.
				ScrollScreen.charIndex = 0;
				ScrollScreen.lineIndex = 0;
			}
			catch (Exception)
			{
			}
		}

		private void Initialize()
		{
			GameBootstrap.LoadDefaultCommands();
		}

		/// <summary>
		/// Allocates both tables, with table 0 holding two rows and table 1 one row, but fills only
		/// row 0 of table 0. It also turns off GameScreen.UseGameSession, marks setup complete and
		/// sets LevelIndex to 5.
		/// </summary>
		public static void LoadDefaultCommands()
		{
			GameBootstrap.CommandNames = new string[2][][];
			GameBootstrap.CommandArgs = new int[2][][];
			GameBootstrap.CommandNames[0] = new string[2][];
			GameBootstrap.CommandNames[1] = new string[1][];
			GameBootstrap.CommandArgs[0] = new int[2][];
			GameBootstrap.CommandArgs[1] = new int[1][];
			GameBootstrap.CommandNames[0][0] = new string[]
			{
				StringResources.GetDefaultCommand()
			};
			GameScreen.UseGameSession = false;
			GameBootstrap.CommandArgs[0][0] = new int[]
			{
				19129
			};
			GameBootstrap.IsSetupComplete = true;
			LoadingScreen.GetInstance().LevelIndex = 5;
		}

		/// <summary>
		/// Needs CommandNames[0] already allocated. It replaces only the name in slot [0][0] and
		/// keeps the argument. With the counter at 255, the name ends in 255 and the counter wraps
		/// to 0, so the names cycle 1..255 and then 0..255.
		/// </summary>
		public static void NextCommand()
		{
			string command = StringResources.GetCommandPrefix() + GameBootstrap.commandCounter;
			GameBootstrap.CommandNames[0][0] = new string[]
			{
				command
			};
			GameBootstrap.commandCounter++;
			if (GameBootstrap.commandCounter > 255)
			{
				GameBootstrap.commandCounter = 0;
				GameBootstrap.CounterWrapped = true;
			}
		}

		/// <summary>
		/// int.Parse throws FormatException on a non-numeric argument, and by then the name in slot
		/// [0][0] has already been replaced.
		/// </summary>
		public static void StoreCommand(string command, string argument)
		{
			GameBootstrap.CommandNames[0][0] = new string[]
			{
				command
			};
			GameBootstrap.CommandArgs[0][0] = new int[]
			{
				int.Parse(argument)
			};
		}
	}

	/// <summary>
	/// Draws one entry of the parallel TileIds and TileOffsetsX/Y arrays chosen by index. The
	/// inherited spriteId selects the source: -1 draws nothing, 2000 or more uses
	/// ItemCatalog.GetTileFrame, and lower values use an ItemCatalog.SpriteFrames card.
	/// </summary>
	public class TileRenderer : DrawableElement
	{
		public sbyte BaseOffsetX;

		public sbyte BaseOffsetY;

		public short[] TileIds;

		public sbyte[] TileOffsetsX;

		public sbyte[] TileOffsetsY;

		public override void Draw(GuiPainter painter, int index, int x, int y, int layer, int flags)
		{
			if (this.spriteId != -1)
			{
				if (this.spriteId >= 2000)
				{
					SpriteFrame frame = ItemCatalog.GetTileFrame((int)this.TileIds[index]);
					int width = frame.Width;
					int height = frame.Height;
					// A frame whose Status is -1 is skipped and nothing is drawn for this index.
					if (frame.Status != -1)
					{
						// On Walker.BaseLayer the x offset is mirrored: x + ox - (2*ox + width)
						// equals x - ox - width. For example, ox 3 and width 20 give x+3 on other
						// layers and x-23 on the base layer.
						painter.DrawImageAligned(frame.Texture, 0, 0, width, height, layer, x + this.TileOffsetsX[index] - (layer == Walker.BaseLayer ? this.TileOffsetsX[index] * 2 + frame.Width : 0), y + (int)this.TileOffsetsY[index], 0);
						return;
					}
				}
				else
				{
					CardInfo card = ItemCatalog.SpriteFrames[(int)this.TileIds[index]];
					card.Draw(painter, x + this.TileOffsetsX[index] - (layer == Walker.BaseLayer ? this.TileOffsetsX[index] * 2 + card.GetImage(-1).TileWidth() : 0), y + (int)this.TileOffsetsY[index], layer, 0);
				}
			}
		}

		/// <summary>
		/// Uses the same source selection as Draw, but the offsets are doubled and the width comes
		/// from the texture tile size. On the base layer x + 2*ox - (2*ox + w) collapses to x - w,
		/// so ox 3 and w 20 give x+6 or x-20.
		/// </summary>
		public override void DrawOverlay(GuiPainter painter, int index, int x, int y, int layer, int flags)
		{
			if (this.spriteId != -1)
			{
				if (this.spriteId >= 2000)
				{
					SpriteFrame frame = ItemCatalog.GetTileFrame((int)this.TileIds[index]);
					if (frame.Status != -1)
					{
						painter.DrawImageAligned(frame.Texture, 0, 0, frame.Texture.TileWidth(), frame.Texture.TileHeight(), layer, x + this.TileOffsetsX[index] * 2 - (layer == Walker.BaseLayer ? this.TileOffsetsX[index] * 2 + frame.Texture.TileWidth() : 0), y + this.TileOffsetsY[index] * 2, 0);
						return;
					}
				}
				else
				{
					CardInfo card = ItemCatalog.SpriteFrames[(int)this.TileIds[index]];
					// Draws the card's source rectangle straight from its sheet image rather than
					// through card.Draw as the main pass does.
					painter.DrawImageAligned(ItemCatalog.GetImage((int)card.SheetId).Image, (int)card.SrcX, (int)card.SrcY, (int)card.SrcWidth, (int)card.SrcHeight, layer, x + this.TileOffsetsX[index] * 2 - (layer == Walker.BaseLayer ? this.TileOffsetsX[index] * 2 + card.SrcWidth : 0), y + this.TileOffsetsY[index] * 2, 0);
				}
			}
		}

		public TileRenderer()
		{
		}
	}
}

namespace Gameplay
{
	/// <summary>
	/// Follows a looping list of points at Speed per Update and draws every shared AnimatedSprite
	/// whose FrameGroupId equals TypeId. The static members manage the stage-count cache and the
	/// sprite cache that the animations read from.
	/// </summary>
	public class PathWalker : MapObject
	{
		public static PathWalker Instance;

		public static short BaseLevel;

		/// <summary>
		/// Sum of the second column of stageCounts; LoadStageCounts resets and recomputes it.
		/// </summary>
		public static short TotalCount;

		/// <summary>
		/// Rows of [id, count]; null until loaded or saved.
		/// </summary>
		private static short[][] stageCounts;

		public short TypeId;

		/// <summary>
		/// Each entry is [x, y]; Update walks it by PathIndex and loops back to entry 0.
		/// </summary>
		public int[][] Path;

		public int PathIndex;

		public int WaypointX;

		public int WaypointY;

		public float Speed = 0.1f;

		public float StepX;

		public float StepY;

		public float PositionX;

		public float PositionY;

		public float Elevation;

		public static PathWalker GetInstance()
		{
			if (PathWalker.Instance != null)
			{
				return PathWalker.Instance;
			}
			return PathWalker.Instance = new PathWalker();
		}

		public PathWalker()
		{
		}

		public PathWalker(short typeId, int x, int y, bool onGrid = true, sbyte[] pathData = null)
		{
			this.TypeId = typeId;
			if (onGrid)
			{
				// Grid input counts tenths of a tile: x/10 is the column and x%10 the fraction.
				// With TileSize 20 and x 34: 3*20 + 10 + 0.4*20 = 78. The same y gives 3*20 + 20 -
				// 5 + 8 = 83, near the tile's bottom.
				this.PositionX = (float)(this.X = (int)(x / 10 * GameState.TileSize + GameState.TileSize / 2 + x % 10 / 10f * GameState.TileSize));
				this.PositionY = (float)(this.Y = (int)(y / 10 * GameState.TileSize + GameState.TileSize - 5 + y % 10 / 10f * GameState.TileSize));
			}
			else
			{
				this.PositionX = (float)(this.X = x);
				this.PositionY = (float)(this.Y = y);
			}
			this.Direction = -1;
			if (pathData != null)
			{
				ResourceReader reader = new ResourceReader(pathData);
				ObjectList points = new ObjectList();
				// Each record starts with a nonzero unsigned marker followed by two ints scaled
				// down by GuiPainter.Scale; a zero marker ends the list.
				while (reader.ReadUInt() > 0)
				{
					PathWalker.PathPoint point = new PathWalker.PathPoint();
					point.X = reader.ReadInt() / GuiPainter.Scale;
					point.Y = reader.ReadInt() / GuiPainter.Scale;
					points.Add(point);
				}
				reader.ResetPosition();
				this.Path = new int[points.GetCount()][];
				for (int k = 0; k < points.GetCount(); k++)
				{
					PathWalker.PathPoint point2 = (PathWalker.PathPoint)points.GetAt(k);
					this.Path[k] = new int[2];
					this.Path[k][0] = point2.X;
					this.Path[k][1] = point2.Y;
				}
				// The first point is both the start position and the first waypoint, so pathData
				// must hold at least one point or Path[0] throws.
				this.PositionX = (float)(this.X = this.WaypointX = this.Path[0][0]);
				this.PositionY = (float)(this.Y = this.WaypointY = this.Path[0][1]);
			}
		}

		/// <summary>
		/// Reloads counts from storage, sends byte 3 only when the stored total differs from
		/// expectedTotal, and always sends byte 4 afterwards.
		/// </summary>
		public static void SyncProgress(short stageId, short expectedTotal)
		{
			PathWalker.LoadStageCounts();
			if (PathWalker.TotalCount != expectedTotal)
			{
				PacketSender4.GetInstance().SendByteP((byte)3);
			}
			PacketSender4.GetInstance().SendByteP((byte)4);
		}

		/// <summary>
		/// Sends packet 23 with the id for each incoming pair whose id is new or whose count
		/// differs from the cache. With cache {[5,2]}, input {[5,3],[6,1]} sends for 5 and 6, while
		/// {[5,2]} sends nothing. It then stores an int32 row count followed by int16 pairs, the
		/// layout LoadStageCounts reads back.
		/// </summary>
		public static void SaveStageCounts(short[][] counts)
		{
			for (int i = 0; i < counts.Length; i++)
			{
				bool found = false;
				if (PathWalker.stageCounts != null)
				{
					for (int j = 0; j < PathWalker.stageCounts.Length; j++)
					{
						if (PathWalker.stageCounts[j][0] == counts[i][0])
						{
							found = true;
							if (PathWalker.stageCounts[j][1] == counts[i][1])
							{
								break;
							}
							PacketSender4.GetInstance().SendByteShortAlt((byte)23, counts[i][0]);
							break;
						}
					}
				}
				if (!found)
				{
					PacketSender4.GetInstance().SendByteShortAlt((byte)23, counts[i][0]);
				}
			}
			// The cache is replaced before writing, so a failed write still leaves memory updated,
			// and the exception is discarded.
			PathWalker.stageCounts = counts;
			SbyteReader writer = new SbyteReader();
			try
			{
				writer.WriteInt32(counts.Length);
				for (int k = 0; k < counts.Length; k++)
				{
					writer.WriteInt16(counts[k][0]);
					writer.WriteInt16(counts[k][1]);
				}
				PrefsStorage.Save(StringResources.GetStageDataKey(), writer.ReadSbytes());
				writer.ClearBuffer();
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Writes id, cached count (0 when the id is not cached) and the data under the stage key
		/// plus the id. LoadSprite reads keys of this form and takes the second short as Variant.
		/// With stageCounts null the loop throws, the catch discards it, and nothing is saved.
		/// </summary>
		public static void SaveStageData(short stageId, sbyte[] data)
		{
			SbyteReader writer = new SbyteReader();
			try
			{
				short count = 0;
				for (int i = 0; i < PathWalker.stageCounts.Length; i++)
				{
					if (PathWalker.stageCounts[i][0] == stageId)
					{
						count = PathWalker.stageCounts[i][1];
						break;
					}
				}
				string path = StringResources.GetStageDataKey() + stageId;
				writer.WriteInt16(stageId);
				writer.WriteInt16(count);
				writer.AppendSByteArray(data);
				PrefsStorage.Save(path, writer.ReadSbytes());
				writer.ClearBuffer();
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Resetting first means a missing resource leaves TotalCount 0 and the cache null; a
		/// failed read leaves a partly filled array with null rows and a partial total.
		/// </summary>
		public static void LoadStageCounts()
		{
			PathWalker.TotalCount = 0;
			PathWalker.stageCounts = null;
			ResourceReader reader = ItemCatalog.OpenResource(StringResources.GetStageDataKey());
			if (reader == null)
			{
				return;
			}
			try
			{
				int count = reader.ReadInt();
				PathWalker.stageCounts = new short[count][];
				for (int i = 0; i < count; i++)
				{
					PathWalker.stageCounts[i] = new short[2];
					PathWalker.stageCounts[i][0] = reader.ReadShort();
					PathWalker.stageCounts[i][1] = reader.ReadShort();
					PathWalker.TotalCount += PathWalker.stageCounts[i][1];
				}
				reader.ResetPosition();
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// The cache is searched before any other check, so repeated ids cost one linear scan. A
		/// missing resource sends packet 23 and returns null without caching, so each later call
		/// asks again until the data exists.
		/// </summary>
		public static CardInfo LoadSprite(short spriteId)
		{
			for (int i = 0; i < PathWalker.Sprites.GetCount(); i++)
			{
				CardInfo cached = (CardInfo)PathWalker.Sprites.GetAt(i);
				if (cached.Id == spriteId)
				{
					return cached;
				}
			}
			if (spriteId == -1)
			{
				return null;
			}
			ResourceReader reader = ItemCatalog.OpenResource(StringResources.GetStageDataKey() + spriteId);
			if (reader == null)
			{
				PacketSender4.GetInstance().SendByteShortAlt((byte)23, spriteId);
				return null;
			}
			CardInfo card = new CardInfo();
			try
			{
				card.Id = reader.ReadShort();
				card.Variant = reader.ReadShort();
				sbyte[] bytes = new sbyte[reader.ReadUInt()];
				reader.ReadBytes(ref bytes);
				reader.ResetPosition();
				card.Image = TextureImage.FromBytes(ByteConverter.ToBytes(bytes));
				// Ids 3001, 3002 and 3003 get SetFrames(4, -1); every other id gets SetFrames(-1,
				// -1).
				if (card.Id == 3001 || card.Id == 3002 || card.Id == 3003)
				{
					card.SetFrames(4, -1);
				}
				else
				{
					card.SetFrames(-1, -1);
				}
			}
			catch (Exception)
			{
			}
			// The card is cached even when reading failed partway, so that partial card is
			// returned on every later lookup of its id.
			PathWalker.Sprites.Add(card);
			return card;
		}

		public override void Draw(GuiPainter painter)
		{
			for (int i = 0; i < PathWalker.Animations.GetCount(); i++)
			{
				PathWalker.AnimatedSprite sprite = (PathWalker.AnimatedSprite)PathWalker.Animations.GetAt(i);
				if (sprite.FrameGroupId == this.TypeId)
				{
					sprite.DrawAtPrecise(painter, this.PositionX, this.PositionY, this.Elevation);
				}
			}
		}

		/// <summary>
		/// Arrival counts when the walker sits exactly on the waypoint or within Speed of it.
		/// Otherwise each axis moves by plus or minus Speed independently, so from (0,0) toward
		/// (2,1) with Speed 0.1 each update adds (0.1, 0.1). On an ordinary arrival the previous
		/// step is still applied once.
		/// </summary>
		public override void Update()
		{
			for (int i = 0; i < PathWalker.Animations.GetCount(); i++)
			{
				PathWalker.AnimatedSprite sprite = (PathWalker.AnimatedSprite)PathWalker.Animations.GetAt(i);
				if (sprite.FrameGroupId == this.TypeId)
				{
					sprite.AdvanceFrame();
				}
			}
			if (this.Path != null)
			{
				if ((this.WaypointX == this.PositionX && this.WaypointY == this.PositionY) || TrigMath.DistanceFloat((float)this.WaypointX, (float)this.WaypointY, this.PositionX, this.PositionY) <= this.Speed)
				{
					// Passing the last point jumps back to the first point with steps and
					// elevation zeroed, so the path repeats rather than reversing.
					this.PathIndex++;
					if (this.PathIndex >= this.Path.Length)
					{
						this.PathIndex = 0;
						this.PositionX = (float)this.Path[0][0];
						this.PositionY = (float)this.Path[0][1];
						this.StepX = (this.StepY = (this.Elevation = 0f));
					}
					this.WaypointX = this.Path[this.PathIndex][0];
					this.WaypointY = this.Path[this.PathIndex][1];
					this.Elevation = 0f;
				}
				else
				{
					if (this.WaypointX != this.PositionX)
					{
						this.StepX = (this.WaypointX - this.PositionX < 0f ? -1 : 1) * this.Speed;
					}
					else
					{
						this.StepX = 0f;
					}
					if (this.WaypointY != this.PositionY)
					{
						this.StepY = (this.WaypointY - this.PositionY < 0f ? -1 : 1) * this.Speed;
					}
					else
					{
						this.StepY = 0f;
					}
				}
				this.PositionX += this.StepX;
				this.PositionY += this.StepY;
			}
		}

		/// <summary>
		/// Shared by every PathWalker; each walker draws and advances only the entries whose
		/// FrameGroupId matches its TypeId.
		/// </summary>
		public static ObjectList Animations = new ObjectList();

		/// <summary>
		/// Cache filled by LoadSprite, which only adds to it.
		/// </summary>
		public static ObjectList Sprites = new ObjectList();

		public class AnimatedSprite
		{
			public short FrameGroupId;

			private short[] frames;

			private int frameIndex;

			private long lastTick;

			public AnimatedSprite(short frameGroupId, short[] frames)
			{
				this.FrameGroupId = frameGroupId;
				this.frames = frames;
			}

			/// <summary>
			/// Lifts the image by half its tile height so y marks its vertical middle; elevation is
			/// passed negated.
			/// </summary>
			public void DrawAt(GuiPainter painter, int x, int y, int elevation = 0)
			{
				CardInfo card = PathWalker.LoadSprite(this.frames[this.frameIndex]);
				if (card == null)
				{
					return;
				}
				painter.DrawImageAtFlags(card.GetImage(-1), (float)x, (float)(y - card.GetImage(-1).TileHeight() / 2), 3, -elevation);
			}

			public void DrawAtPrecise(GuiPainter painter, float x, float y, float elevation = 0f)
			{
				CardInfo card = PathWalker.LoadSprite(this.frames[this.frameIndex]);
				if (card == null)
				{
					return;
				}
				painter.DrawImageAtFlags(card.GetImage(-1), x, y - card.GetImage(-1).TileHeight() / 2, 3, -(int)elevation);
			}

			/// <summary>
			/// Advances at most once per 220 units of GameScreen.GetTicks and wraps at the array
			/// end or at the first -1 entry. For example, frames {10, 11, -1} play 10, 11, 10, and
			/// so on.
			/// </summary>
			public void AdvanceFrame()
			{
				if (GameScreen.GetTicks() - this.lastTick >= 220L)
				{
					this.lastTick = GameScreen.GetTicks();
					this.frameIndex++;
					if (this.frameIndex >= this.frames.Length || this.frames[this.frameIndex] == -1)
					{
						this.frameIndex = 0;
					}
				}
			}
		}

		private class PathPoint
		{
			public int X;

			public int Y;

			public PathPoint()
			{
			}
		}
	}

	public class CreatureUnit : Walker
	{
		public const sbyte KindSmall = 50;

		public const sbyte KindMedium = 51;

		public const sbyte KindLarge = 52;

		public const sbyte KindBoss = 53;

		public const sbyte StateIdle3 = 1;

		public const sbyte StateAttack = 2;

		public const sbyte StateDead2 = 3;

		/// <summary>
		/// Count of steps since ResetMovement; MoveTowardTarget scales the displacement from the
		/// start point by it.
		/// </summary>
		public int MoveTicks;

		public int HeadingAngle;

		public int TargetDistance;

		public int VariantIndex;

		public int PauseTicks;

		public bool IsHunting;

		public int ElapsedTime;

		public int HealthPercent;

		public bool IsSpawned;

		public bool CanPursue;

		/// <summary>
		/// Flags for icons 0 and 1, drawn left and right above the health bar.
		/// </summary>
		public bool[] StatusIcons = new bool[2];

		public sbyte UnitType;

		public sbyte SpawnOffsetY;

		public sbyte OffsetY;

		public sbyte AnimationFrame;

		public GridPoint Target2;

		public int Reward;

		public bool IsStunned;

		public int StunStartSeconds;

		public CreatureUnit()
		{
			this.Direction = 2;
		}

		public virtual void PlaceAtStart()
		{
		}

		/// <summary>
		/// Timer starts at a random value from TrigMath.RandomUpTo(12), which offsets this
		/// creature's frame-table column and the Timer==0 decisions in Activate. StepY copies
		/// Depth, which is 4.
		/// </summary>
		public CreatureUnit(int x, int y, int team, sbyte unitType)
		{
			UnitTypeData data = Events.GetUnitType((int)unitType);
			this.Label = data.Texture;
			this.Direction = 2;
			this.SetPosition(x, y);
			this.Layer = 0;
			this.State = 0;
			this.Team = team;
			this.VariantIndex = 0;
			this.Depth = 4;
			this.StepY = this.Depth;
			this.Step = 1;
			this.UnitType = unitType;
			this.Timer = TrigMath.RandomUpTo(12);
		}

		/// <summary>
		/// Skips drawing when X is more than 30 beyond either side of the camera view, or while
		/// FormationEditor is the scene or ItemMenu is the overlay. PosX is cached as the frame row
		/// height: a height of 120 with FrameDivisor 3 gives 40, so AnimationFrame 2 reads source y
		/// 80.
		/// </summary>
		public override void Paint(GuiPainter painter)
		{
			if (this.X + 30 < CameraViewport.GetShared().ViewX || this.X - 30 > CameraViewport.GetShared().ViewX + GameScreen.ScreenWidth || (object)GameScreen.CurrentScene == (object)FormationEditor.GetInstance() || GameScreen.OverlayScreen != null && (object)GameScreen.OverlayScreen == (object)ItemMenu.instance)
			{
				return;
			}
			UnitTypeData data = Events.GetUnitType((int)this.UnitType);
			SpriteFrame frame = ItemCatalog.GetUnitFrame(data.SpriteIds[this.VariantIndex]);
			if (frame.Status == -1)
			{
				return;
			}
			if (this.PosX == 0)
			{
				this.PosX = (short)(frame.Height / data.FrameDivisor);
			}
			// Direction 7 freezes AnimationFrame at its last value instead of reading
			// FrameTable[State][Timer].
			if (this.Direction != 7)
			{
				this.AnimationFrame = data.FrameTable[(int)this.State][this.Timer];
			}
			painter.DrawImageAligned(frame.Texture, 0, this.AnimationFrame * this.PosX, frame.Texture.TileWidth(), (int)this.PosX, (int)this.Layer, this.X, this.Y + this.OffsetY, data.RenderFlags != 4 ? 33 : 17);
			base.Render(painter);
			// The overlay sits PosX + 2 above the creature, so the bar clears the sprite row.
			this.DrawOverlay(painter, frame.Texture.TileWidth(), this.PosX + 2, this.X, this.Y, GameState.ActiveEntity);
		}

		/// <summary>
		/// The highlighted argument is not read; the creature passes itself as the owner.
		/// </summary>
		public override void DrawOverlay(GuiPainter painter, int x, int y, bool highlighted)
		{
			UnitTypeData data = Events.GetUnitType((int)this.UnitType);
			SpriteFrame frame = ItemCatalog.GetUnitFrame(data.SpriteIds[this.VariantIndex]);
			if (frame.Status == -1)
			{
				return;
			}
			if (this.PosX == 0)
			{
				this.PosX = (short)(frame.Height / data.FrameDivisor);
			}
			if (this.Direction != 7)
			{
				this.AnimationFrame = data.FrameTable[(int)this.State][this.Timer];
			}
			painter.DrawImageAligned(frame.Texture, 0, this.AnimationFrame * this.PosX, frame.Texture.TileWidth(), (int)this.PosX, (int)this.Layer, x, y + this.OffsetY, data.RenderFlags != 4 ? 33 : 17);
			this.DrawOverlay(painter, frame.Texture.TileWidth(), this.PosX + 2, x, y, this);
		}

		/// <summary>
		/// Shifts by half the tile width and half the row height so that x, y become the sprite's
		/// center.
		/// </summary>
		public void DrawCentered(GuiPainter painter, int x, int y)
		{
			UnitTypeData data = Events.GetUnitType((int)this.UnitType);
			SpriteFrame frame = ItemCatalog.GetUnitFrame(data.SpriteIds[this.VariantIndex]);
			if (frame.Status == -1)
			{
				return;
			}
			if (this.PosX == 0)
			{
				this.PosX = (short)(frame.Height / data.FrameDivisor);
			}
			if (this.Direction != 7)
			{
				this.AnimationFrame = data.FrameTable[(int)this.State][this.Timer];
			}
			painter.DrawImageAligned(frame.Texture, 0, this.AnimationFrame * this.PosX, frame.Texture.TileWidth(), (int)this.PosX, (int)this.Layer, x + frame.Texture.TileWidth() / 2, y + this.OffsetY + this.PosX / 2, data.RenderFlags != 4 ? 33 : 17);
		}

		/// <summary>
		/// The bar is 22 + 5*VariantIndex wide, and the fill is HealthPercent of that width:
		/// VariantIndex 2 and health 50 give 16 of 32. While ElapsedTime is within
		/// LifetimeMinutes*60, remaining = LifetimeMinutes*60 - ElapsedTime is shown as
		/// remaining/60 and the remainder, so 2 and 50 give 70, shown as 1 and 10.
		/// </summary>
		public void DrawOverlay(GuiPainter painter, int width, int barOffset, int x, int y, EntityBase owner)
		{
			if (this.Direction == 7)
			{
				barOffset = 10;
			}
			int extraWidth = this.VariantIndex * 5;
			if (this.StatusIcons[0])
			{
				TownScreen.numberSprites.DrawIcon(0, (float)(x - 10), (float)(y - (24 + this.OffsetY) - barOffset), 0, 3, painter);
			}
			if (this.StatusIcons[1])
			{
				TownScreen.numberSprites.DrawIcon(1, (float)(x + 10), (float)(y - (24 + this.OffsetY) - barOffset), 0, 3, painter);
			}
			painter.DrawTextureFlippedInt(HudRenderer.MenuTextures[0], x - (22 + extraWidth) / 2, y - (18 + this.OffsetY) - barOffset, 22 + extraWidth, 4, 0);
			painter.DrawTextureFlippedInt(HudRenderer.MenuTextures[1], x - (22 + extraWidth) / 2, y - (18 + this.OffsetY) - barOffset, this.HealthPercent * (22 + extraWidth) / 100, 4, 0);
			int remaining = Events.GetUnitType((int)this.UnitType).LifetimeMinutes * 60 - this.ElapsedTime;
			if (this.ElapsedTime <= Events.GetUnitType((int)this.UnitType).LifetimeMinutes * 60)
			{
				Fonts.FontRenderer.DrawText(painter, string.Concat(new object[]
				{
					remaining / 60, StringResources.GetString224(), remaining - remaining / 60 * 60
				}), (float)x, (float)(y - (13 + this.OffsetY) - barOffset), 2);
				return;
			}
			int days;
			switch (this.UnitType)
			{
			case 50:
			case 55:
				days = 7;
				break;
			case 51:
			case 54:
			case 58:
				days = 30;
				break;
			case 52:
				days = 20;
				break;
			case 53:
			case 57:
			case 59:
				days = 15;
				break;
			case 56:
			case 60:
				days = 10;
				break;
			default:
				days = -1;
				break;
			}
			// Past the lifetime, the per-type days value sets minutesLeft = days*1440 -
			// ElapsedTime. Days 7 and ElapsedTime 3000 give 7080, shown as 7080/1440 + 1 = 5 plus
			// the suffix; 1440 or less is split into quotient and remainder by 60. Unlisted types
			// draw no text.
			if (days != -1)
			{
				int minutesLeft = days * 24 * 60 - this.ElapsedTime;
				string message;
				if (minutesLeft > 1440)
				{
					message = StringResources.GetString53() + (minutesLeft / 1440 + 1) + StringResources.GetDaysSuffix();
				}
				else
				{
					message = string.Concat(new object[]
					{
						StringResources.GetString53(), minutesLeft / 60, StringResources.GetString224(), minutesLeft - minutesLeft / 60 * 60
					});
				}
				Fonts.FontRenderer.DrawText(painter, message, (float)x, (float)(y - (13 + this.OffsetY) - barOffset), 2);
			}
		}

		/// <summary>
		/// A stun ends once more than 10 whole seconds of Environment.TickCount have passed, and
		/// the creature does nothing else until then. Timer cycles 0..11. When the creature is not
		/// moving (State != 1), it re-rolls State each time Timer reaches 0.
		/// </summary>
		public override void Activate()
		{
			base.Update();
			if (this.IsStunned)
			{
				if (Environment.TickCount / 1000 - this.StunStartSeconds > 10)
				{
					this.IsStunned = false;
				}
				return;
			}
			this.Timer++;
			if (this.Timer >= 12)
			{
				this.Timer = 0;
			}
			this.UpdateAggro();
			if (this.State != 1)
			{
				if (this.Timer == 0)
				{
					// One draw from RandomUpTo(5 + (UnitType - 50)*5), so n is 5 for type 50 and
					// 15 for type 52. Only a result of 2 is kept, and that case also picks a
					// random layer.
					this.State = (sbyte)TrigMath.RandomUpTo(5 + (this.UnitType - 50) * 5);
					if (this.State != 2)
					{
						this.State = 0;
					}
					else
					{
						this.Layer = (sbyte)TrigMath.RandomPick((int)Walker.DefaultLayer, (int)Walker.BaseLayer);
					}
				}
				// While the pause counts down, no new target is chosen.
				if (this.PauseTicks > 0)
				{
					this.PauseTicks--;
					return;
				}
				// Once the pause is over, a State 2 from the roll is replaced by 1 in the same
				// tick. The layer faces right when the target lies to the right.
				this.ChooseTarget();
				if (this.Target2.X > this.X)
				{
					this.Layer = Walker.DefaultLayer;
				}
				else
				{
					this.Layer = Walker.BaseLayer;
				}
				this.RecalculateTarget();
				this.State = 1;
			}
			else
			{
				this.MoveTowardTarget();
			}
		}

		public virtual void ChooseTarget()
		{
		}

		public virtual void UpdateAggro()
		{
		}

		/// <summary>
		/// The displacement is measured from StartX/StartY, not accumulated. dx shifts by 10 before
		/// multiplying by Step, while dy multiplies by -Step before shifting. When TryMove returns
		/// true, StepX/StepY are applied only if TryTurn also returns true, and the move ends
		/// either way.
		/// </summary>
		public virtual void MoveTowardTarget()
		{
			int dx = this.Step * (this.MoveTicks * TrigMath.CosDegrees(TrigMath.WrapAngle(this.HeadingAngle)) >> 10);
			int dy = -this.Step * (this.MoveTicks * TrigMath.SinDegrees(TrigMath.WrapAngle(this.HeadingAngle))) >> 10;
			if (this.TryMove(dx, dy))
			{
				if (this.TryTurn(dx, dy))
				{
					this.X += this.StepX;
					this.Y += this.StepY;
				}
				this.ResetMovement();
				return;
			}
			this.X = this.StartX + dx;
			this.Y = this.StartY + dy;
			int traveled = TrigMath.Distance(this.StartX, this.StartY, this.X, this.Y);
			this.MoveTicks++;
			// A move also ends once the straight distance from the start exceeds the
			// TargetDistance fixed by RecalculateTarget.
			if (traveled > this.TargetDistance)
			{
				this.ResetMovement();
			}
		}

		public void SetTarget(GridPoint target)
		{
			this.Target2 = target;
		}

		public virtual void RecalculateTarget()
		{
			this.TargetDistance = TrigMath.Distance(this.X, this.Y, this.Target2.X, this.Target2.Y);
			// The y difference is negated to match the negated Step used for dy in
			// MoveTowardTarget.
			this.HeadingAngle = TrigMath.Atan2Degrees(this.Target2.X - this.X, -(this.Target2.Y - this.Y));
		}

		public virtual void PickRandomTarget()
		{
			// Picks coordinates in multiples of 4: with GridColumns 10, x is RandomUpTo(60)*4.
			this.SetTarget(new GridPoint(TrigMath.RandomUpTo(GameState.GridColumns * 6) * 4, TrigMath.RandomUpTo(GameState.GridRows * 6) * 4));
		}

		/// <summary>
		/// Snapshots the current position as the new start, so the next move measures from here.
		/// </summary>
		public virtual void ResetMovement()
		{
			this.State = 0;
			this.StartX = this.X;
			this.StartY = this.Y;
			this.StepX = 0;
			this.StepY = 0;
			this.MoveTicks = 0;
		}
	}
}

namespace App.Dialogs
{
	/// <summary>
	/// GroupId against Team selects the behavior. A creature in its own group that is not hunting
	/// wanders with moves capped at 150. A hunting one heads for a random drop in
	/// TownScreen.Drops[SpawnType] at Step 2. Any other creature follows the first HunterCreature
	/// whose Team equals its GroupId.
	/// </summary>
	public class HunterCreature : CreatureUnit
	{
		public int GroupId;

		public sbyte SpawnType;

		public HunterCreature(int x, int y, int team, sbyte unitType) : base(x, y, team, unitType)
		{
		}

		public override void Activate()
		{
			base.Activate();
		}

		public override void RecalculateTarget()
		{
			base.RecalculateTarget();
			// Caps a non-hunting own-group wander at 150, so a far random target becomes a shorter
			// move on the same heading.
			if (!this.IsHunting && this.Team == this.GroupId && this.TargetDistance > 150)
			{
				this.TargetDistance = 150;
			}
		}

		/// <summary>
		/// Callers must ensure the list for SpawnType is non-empty.
		/// </summary>
		public virtual MoveAgent PickItem()
		{
			return (MoveAgent)TownScreen.Drops[(int)this.SpawnType].GetAt(TrigMath.RandomUpTo(TownScreen.Drops[(int)this.SpawnType].GetCount()));
		}

		public override void ChooseTarget()
		{
			if (!this.IsHunting && this.GroupId == this.Team)
			{
				this.PickRandomTarget();
				return;
			}
			GridPoint target = new GridPoint();
			if (this.IsHunting && TownScreen.Drops[(int)this.SpawnType].GetCount() > 0)
			{
				MoveAgent item = this.PickItem();
				if (item != null)
				{
					target.X = item.X;
					target.Y = item.Y;
					this.Step = 2;
					this.SetTarget(target);
					return;
				}
				this.PickRandomTarget();
				return;
			}
			else
			{
				// Takes the first HunterCreature whose Team equals GroupId, which may be this
				// creature itself; if none is found the target stays a default GridPoint.
				int count = GameState.Units.GetCount();
				for (int i = 0; i < count; i++)
				{
					Walker walker = (Walker)GameState.Units.GetAt(i);
					if (walker is HunterCreature && walker.Team == this.GroupId)
					{
						target = new GridPoint(walker.X, walker.Y);
						break;
					}
				}
				// SpawnType 1 always follows; other types outside GameState.IsInsideArea wander
				// instead.
				if (this.SpawnType != 1 && !GameState.IsInsideArea(this.X, this.Y))
				{
					this.PickRandomTarget();
					return;
				}
				this.MoveToTarget(target);
				return;
			}
		}

		public virtual void MoveToTarget(GridPoint target)
		{
		}

		/// <summary>
		/// When a move ends while pursuing and hunting, the first drop within 2 on both axes is
		/// removed from both lists, hunting stops, Step returns to 1, and TownScreen.CollectItem
		/// gets the item's Speed and this Team.
		/// </summary>
		public override void ResetMovement()
		{
			int count = TownScreen.Drops[(int)this.SpawnType].GetCount();
			if (this.CanPursue && this.IsHunting && count > 0)
			{
				for (int i = 0; i < count; i++)
				{
					MoveAgent item = (MoveAgent)TownScreen.Drops[(int)this.SpawnType].GetAt(i);
					if (TrigMath.Abs(item.X - this.X) <= 2 && TrigMath.Abs(item.Y - this.Y) <= 2)
					{
						TownScreen.Drops[(int)this.SpawnType].Remove(item);
						GameState.Items.Remove(item);
						this.CanPursue = false;
						this.IsHunting = false;
						this.Step = 1;
						TownScreen.GetInstance().CollectItem(item.Speed, this.Team);
						break;
					}
				}
			}
			base.ResetMovement();
			// Own-group creatures pause 100 ticks; others pause 100 - SpawnType*RandomUpTo(70).
			// SpawnType 1 with a roll of 30 gives 70, while SpawnType 2 with a roll of 60 gives
			// -20, which the PauseTicks > 0 check treats as no pause.
			this.PauseTicks = 100 - (this.GroupId != this.Team ? this.SpawnType * TrigMath.RandomUpTo(70) : 0);
		}

		/// <summary>
		/// An empty drop list always clears hunting; otherwise hunting turns on only while
		/// CanPursue is true.
		/// </summary>
		public override void UpdateAggro()
		{
			if (TownScreen.Drops[(int)this.SpawnType].GetCount() == 0)
			{
				this.IsHunting = false;
				return;
			}
			if (!this.CanPursue || this.IsHunting)
			{
				return;
			}
			this.IsHunting = true;
		}
	}
}

namespace Core
{
	/// <summary>
	/// CreatureUnit indexes FrameTable as [State][Timer], so rows cover states 0..2 and columns
	/// cover Timer 0..11. It indexes SpriteIds by VariantIndex and compares LifetimeMinutes*60
	/// against ElapsedTime.
	/// </summary>
	public class UnitTypeData
	{
		public sbyte Rarity;

		public sbyte FrameDivisor;

		public sbyte RenderFlags;

		public int LifetimeMinutes;

		public int Cost;

		public int[] Stats = new int[2];

		public short Damage;

		public short Range;

		public short PrimaryTarget = -1;

		public short SecondaryTarget = -1;

		public short[] SpriteIds = new short[3];

		public sbyte[][] FrameTable;

		public string Texture;

		public string Description;

		/// <summary>
		/// Sizes FrameTable at 3 rows of 12 to match the State and Timer ranges that CreatureUnit
		/// uses to index it.
		/// </summary>
		public UnitTypeData()
		{
			this.FrameTable = new sbyte[3][];
			for (int i = 0; i < 3; i++)
			{
				this.FrameTable[i] = new sbyte[12];
			}
		}
	}
}
