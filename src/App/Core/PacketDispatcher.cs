using System;
using Core;
using Game;
using Gameplay;
using Network;
using App.Dialogs;

namespace App.Core
{
	public class PacketDispatcher : IPlayerController
	{
		private static PacketDispatcher instance;

		// the handlers registered (a Register() sets Fallback), the last registered first; null clears them
		private ObjectList handlers = new ObjectList();

		public PacketHandlerBase Fallback
		{
			get { return handlers.GetCount() == 0 ? null : (PacketHandlerBase)handlers.GetAt(0); }
			set
			{
				if (value == null)
				{
					handlers.Clear();
					return;
				}
				handlers.Remove(value);
				handlers.InsertAt(value, 0);
			}
		}

		// handlers registered for codes of their own (ServerPacketHandler2: -112), next to the Fallback that takes the rest
		public readonly System.Collections.Generic.Dictionary<sbyte, PacketHandlerBase> Handlers = new System.Collections.Generic.Dictionary<sbyte, PacketHandlerBase>();

		public static PacketDispatcher GetInstance()
		{
			if (instance == null)
			{
				instance = new PacketDispatcher();
			}
			return instance;
		}

		public void HandleMessage(Packet packet)
		{
			try
			{
				switch (packet.Code)
				{
				case -33:
				case -32:
				{
					sbyte result = packet.GetPayload().ReadSByte();
					if (result == 0)
					{
						GameScreen.OpenDialog(packet.GetPayload().ReadUTF());
						break;
					}
					GameBootstrap.Connection.Team = packet.GetPayload().ReadInt();
					GameBootstrap.Connection.SetName(packet.GetPayload().ReadUTF());
					LoginScreen.GetInstance().SaveSession();
					// 2: the account has no avatar yet: the character creation (StartScreen), whose Done sends -5
					if (result == 2)
					{
						StartScreen.GetInstance().Show();
						GameScreen.CloseOverlays();
					}
					break;
				}
				// the answer to the avatar StartScreen sent (-5): [byte 1 = made]
				case -5:
					StartScreen.GetInstance().ConfirmExit(packet.GetPayload().ReadSByte() == 1);
					break;
				case -42:
				{
					string accountId = packet.GetPayload().ReadUTF();
					string token = packet.GetPayload().ReadUTF();
					LoginScreen.GetInstance().LoginWithCredentials(accountId, token);
					break;
				}
				case -91:
					if (packet.GetPayload().ReadSByte() == 0)
					{
						GameScreen.OpenDialog(packet.GetPayload().ReadUTF());
						break;
					}
					LoginScreen.GetInstance().SetCredentials(packet.GetPayload().ReadUTF(), packet.GetPayload().ReadUTF());
					break;
				case 80:
				{
					sbyte mapId = packet.GetPayload().ReadSByte();
					packet.GetPayload().ReadSByte();
					short x = packet.GetPayload().ReadShort();
					short y = packet.GetPayload().ReadShort();
					ObjectList actors = PacketDispatcher.ReadUnitList(packet);
					GameScreen.ScreenLimits.iqp((int)mapId, false);
					Actor player = GameBootstrap.Connection;
					player.X = player.StartX = x;
					player.Y = player.StartY = y;
					GameState.iqq(player);
					for (int i = 0; i < actors.GetCount(); i++)
					{
						Actor actor = (Actor)actors.GetAt(i);
						if (actor.Team != player.Team)
						{
							GameState.iqq(actor);
						}
					}
					MainScene.pendingSceneId = mapId;
					ServerPacketHandler.Register();
					ServerPacketHandler3.Register();
					SceneUpdateHandler.Register();
					ServerPacketHandler2.RegisterHandler();
					GameMessageHandler.Register();
					MainScene.GetInstance().Show();
					GameScreen.CloseOverlays();
					break;
				}
				case -51:
					PacketDispatcher.HandleDataAnswer(packet);
					break;
				// the frames (-80) and icons (-109) drawing asks for by id (ItemCatalog.GetFrame / GetIcon):
				// [short id][short length][image], as the town's sprites come (ServerPacketHandler3 82)
				case -80:
				case -109:
				{
					short id = packet.GetPayload().ReadShort();
					sbyte[] image = new sbyte[packet.GetPayload().ReadShort()];
					packet.GetPayload().ReadFully(ref image);
					(packet.Code == -80 ? ItemCatalog.FrameCache : ItemCatalog.IconCache).Set(id + "", new SpriteFrame(TextureImage.FromBytes(ByteConverter.ToBytes(image))));
					if (packet.Code == -80)
					{
						ItemCatalog.gco.Remove(id);
					}
					break;
				}
				// a sprite from 2000 on (ItemCatalog.GetExtendedSprite), one as ParseSprites reads it
				case -108:
				{
					DrawableElement sprite = (DrawableElement)ItemCatalog.ParseSprites(PacketDispatcher.ReadRest(packet), true).GetAt(0);
					ItemCatalog.ExtendedSprites.Set(sprite.spriteId + "", sprite);
					ItemCatalog.PendingIds.Remove(sprite.spriteId);
					break;
				}
				case -69:
				{
					sbyte clipId = packet.GetPayload().ReadSByte();
					short version = packet.GetPayload().ReadShort();
					byte[] clip = ByteConverter.ToBytes(PacketDispatcher.ReadRest(packet));
					AudioManager.StorePair((short)clipId, version, clip);
					AudioManager.CacheClip(clip, clipId);
					LoadingScreen.GetInstance().CountAnswer();
					// counting clears IsWaiting; with the catalog's tables all in, set it again as their answers do
					ItemCatalog.FinishLoading();
					// one sent in the game, not asked for by the loading's sync, is played (AudioManager.PlayStoredClip: when the
					// music is on; one it asked for, missing, comes here too)
					if (GameScreen.CurrentScene != LoadingScreen.GetInstance())
					{
						AudioManager.PlayStoredClip("" + clipId, clipId);
					}
					break;
				}
				// a private message (OptionsDialog.Open): [int player id][utf name][utf text][byte mode][byte flag];
				// mode 1 shows one received, mode 0 opens the form to write to that player
				case -88:
					OptionsDialog.GetInstance().Open(packet.GetPayload().ReadInt(), packet.GetPayload().ReadUTF(), packet.GetPayload().ReadUTF(), packet.GetPayload().ReadSByte(), packet.GetPayload().ReadSByte());
					break;
				// the online gifts' progress (Gameplay.ShopScreen): [byte action]... as its HandleServerPacket reads; the screen's
				// own requests go as -87 [4][action]
				case -87:
					Gameplay.ShopScreen.GetInstance().HandleServerPacket(packet);
					break;
				// the timed pick-one-reward offer (ChoiceDialog; the HUD's side button shown while it runs asks again with -14 [0],
				// a pick sends -14 [1][byte index]): [int seconds][int count][byte n]{[short item id][byte m]{[utf line]}}
				case -14:
				{
					int seconds = packet.GetPayload().ReadInt();
					int count = packet.GetPayload().ReadInt();
					ObjectList choices = new ObjectList();
					for (int n = packet.GetPayload().ReadSByte(); n > 0; n--)
					{
						short itemId = packet.GetPayload().ReadShort();
						string[] lines = new string[packet.GetPayload().ReadSByte()];
						for (int i = 0; i < lines.Length; i++)
						{
							lines[i] = packet.GetPayload().ReadUTF();
						}
						choices.Add(new App.Dialogs.ChoiceDialog.ChoiceItem(itemId, lines));
					}
					App.Dialogs.ChoiceDialog.GetInstance().IsOpen = true;
					App.Dialogs.ChoiceDialog.GetInstance().Open(seconds, count, choices);
					break;
				}
				// an NPC's talk, the answer to the -59 [int id] a tap on it sent (HudRenderer.EntityClickAction, which opened the
				// waiting box): [int actor id][utf name][utf text][byte n]{[utf option][int option id][bool waits]}; the
				// ScrollPanel shows it, an option picked sends its id (-59), one that waits opens the waiting box again
				case -59:
				{
					int actorId = packet.GetPayload().ReadInt();
					string name = packet.GetPayload().ReadUTF();
					string text = packet.GetPayload().ReadUTF();
					ObjectList options = new ObjectList();
					bool[] waits = new bool[packet.GetPayload().ReadSByte()];
					for (int i = 0; i < waits.Length; i++)
					{
						options.Add(new DrawCommand(packet.GetPayload().ReadUTF(), new TalkOption(packet.GetPayload().ReadInt())));
						waits[i] = packet.GetPayload().ReadBoolean();
					}
					GameScreen.CloseOverlays();
					App.Dialogs.ScrollPanel.GetInstance().Show(options, actorId, name, text, waits);
					break;
				}
				// the pen race begins (PlayScreen): its handler takes this message and the race's next ones
				case 1:
					StageHandler.Initialize();
					goto default;
				// a trade with another player (TradePanel, whose lock, trade and cancel send 127 [0], [1], [2]): [byte 0][utf partner]
				// opens it on the player's items, [byte 1] the partner has locked his offer, [byte 2] the trade is over
				case 127:
					switch (packet.GetPayload().ReadSByte())
					{
					case 0:
						TradePanel.GetInstance().SetPageItemsWithTitle(GameBootstrap.Connection.Inventory, packet.GetPayload().ReadUTF());
						TradePanel.GetInstance().SetSellerItems(new ObjectList());
						TradePanel.GetInstance().SetBuyerItems(new ObjectList());
						TradePanel.GetInstance().PurchaseStarted = TradePanel.GetInstance().PurchaseReady = false;
						TradePanel.GetInstance().Show();
						break;
					case 1:
						TradePanel.GetInstance().PurchaseReady = true;
						break;
					case 2:
						MainScene.GetInstance().Show();
						break;
					}
					break;
				default:
					if (this.Handlers.ContainsKey(packet.Code))
					{
						this.Handlers[packet.Code].OnPacket(packet);
						break;
					}
					// the message goes on down the handlers until one of them reads it (one that has no case for a code reads nothing)
					int size = packet.GetPayload().Available();
					for (int i = 0; i < handlers.GetCount() && (i == 0 || packet.GetPayload().Available() == size); i++)
					{
						((PacketHandlerBase)handlers.GetAt(i)).OnPacket(packet);
					}
					break;
				}
			}
			catch (Exception)
			{
			}
		}

		// the answers to the -51 requests of the loading screen; the first byte repeats the request's
		private static void HandleDataAnswer(Packet packet)
		{
			sbyte kind = packet.GetPayload().ReadSByte();
			switch (kind)
			{
			case 0:
			{
				sbyte imageId = packet.GetPayload().ReadSByte();
				short frameId = packet.GetPayload().ReadShort();
				short version = packet.GetPayload().ReadShort();
				ItemCatalog.SaveFrameImage(imageId, frameId, version, PacketDispatcher.ReadRest(packet));
				break;
			}
			case 1:
				AudioManager.ApplyPairs(PacketDispatcher.ReadPairs(packet));
				break;
			case 2:
				ItemCatalog.UpdateCardVersions(PacketDispatcher.ReadPairs(packet));
				break;
			case 3:
				PathWalker.SaveStageCounts(PacketDispatcher.ReadPairs(packet));
				break;
			case 8:
				ItemCatalog.OnNamesReceived(PacketDispatcher.ReadRest(packet));
				break;
			case 9:
				ItemCatalog.OnLabelsReceived(PacketDispatcher.ReadRest(packet));
				break;
			case 22:
			{
				short cardId = packet.GetPayload().ReadShort();
				ItemCatalog.SaveCard(cardId, PacketDispatcher.ReadRest(packet));
				break;
			}
			case 23:
			{
				short stageId = packet.GetPayload().ReadShort();
				PathWalker.SaveStageData(stageId, PacketDispatcher.ReadRest(packet));
				break;
			}
			case 26:
			{
				short key = packet.GetPayload().ReadShort();
				short value = packet.GetPayload().ReadShort();
				AudioManager.StorePair(key, value, ByteConverter.ToBytes(PacketDispatcher.ReadRest(packet)));
				break;
			}
			case 27:
				if (packet.GetPayload().ReadSByte() == 3)
				{
					ItemCatalog.OnTemplateTextsReceived(PacketDispatcher.ReadRest(packet));
				}
				return;
			// a named file the server pushes: [utf name][the file], kept under its name (the maps' layouts "map" + id,
			// the speaker icons, the title logo, the info URL)
			case 28:
				StringTable.LoadSettingsFile(packet);
				return;
			}
			LoadingScreen.GetInstance().CountAnswer();
			ItemCatalog.FinishLoading();
		}

		private static short[][] ReadPairs(Packet packet)
		{
			short[][] pairs = new short[packet.GetPayload().ReadShort()][];
			for (int i = 0; i < pairs.Length; i++)
			{
				pairs[i] = new short[2];
				pairs[i][0] = packet.GetPayload().ReadShort();
				pairs[i][1] = packet.GetPayload().ReadShort();
			}
			return pairs;
		}

		private static sbyte[] ReadRest(Packet packet)
		{
			sbyte[] data = new sbyte[packet.GetPayload().Available()];
			packet.GetPayload().ReadFully(ref data);
			return data;
		}

		// the player's money, fullness and moves (56, 84)
		public static void HandleCounterUpdate(Packet packet)
		{
			int money = packet.GetPayload().ReadInt();
			int fullness = packet.GetPayload().ReadInt();
			int moves = packet.GetPayload().ReadInt();
			GameBootstrap.Connection.SyncStats(money, fullness, moves);
		}

		// what a player said (77, 85): a bubble over that player
		public static void HandleNamedUpdate(Packet packet)
		{
			int actorId = packet.GetPayload().ReadInt();
			string text = packet.GetPayload().ReadUTF();
			Actor actor = actorId == GameBootstrap.Connection.Team ? GameBootstrap.Connection : GameState.ird(actorId);
			if (actor != null)
			{
				actor.AddProjectile(100, text, 0);
			}
		}

		// a byte count, then that many players as SceneUpdateHandler.ReadObject reads them
		public static ObjectList ReadUnitList(Packet packet)
		{
			ObjectList actors = new ObjectList();
			sbyte count = packet.GetPayload().ReadSByte();
			for (int i = 0; i < count; i++)
			{
				Actor actor = SceneUpdateHandler.ReadObject(packet);
				if (actor != null)
				{
					actors.Add(actor);
				}
			}
			return actors;
		}

		// an option of an NPC's talk (-59): sends its id
		private class TalkOption : IResettable
		{
			private int id;

			public TalkOption(int id)
			{
				this.id = id;
			}

			public void Execute()
			{
				PacketSender4.GetInstance().SendIntY(id);
			}
		}

		// connecting has begun
		public void ClearQueue()
		{
		}

		// the connection could not be made
		public void FlushPending()
		{
			Main.sessionGame.Disconnect();
			Main.sessionData.Disconnect();
			GameScreen.ShowDialog(StringTable.Text321, new SceneController.ReturnToMainCallback());
		}

		// the connection was lost
		public void FlushAll()
		{
			GameScreen.ShowDialog(StringTable.Text321, new SceneController.ReturnToMainCallback());
		}
	}
}
