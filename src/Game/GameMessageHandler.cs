/*
 * Routes game-side server packets by code to the lobby, shop, market and setup code, and keeps the
 * local player's Actor, GameBootstrap.Connection, in step with lobby data. Register makes the
 * shared Instance the dispatcher's fallback and clears its FallbackHandler;
 * GridStateHandler.BeginBattle later sets that handler, so codes this switch does not list reach
 * the grid handler. Several cases first compare two settings bytes with
 * LobbyScreen.IsCurrentSettings and drop the packet when they differ. Exceptions are swallowed, so
 * any steps taken before a failure stay in effect.
 */
using System;
using App.Core;
using App.Localization;
using App.Lobby;
using Core;
using Game.Screens;
using Gameplay;
using Network;
using InventoryScreen = Game.Screens.InventoryScreen;
using ItemInfo = Core.ItemInfo;

namespace Game
{
	public class GameMessageHandler : PacketHandlerBase
	{
		public static void Register()
		{
			// in front of the handlers registered before: the dispatcher hands them what neither the lobby nor its game reads
			PacketDispatcher.GetInstance().Fallback = GameMessageHandler.Instance;
			// the world opens (80): no table game is on and the game hall (96 set it) is left
			GameMessageHandler.Instance.FallbackHandler = null;
			// Clearing isReady makes the next code-96 packet run the one-time position reset and
			// backdrop load again.
			ReelGame.isReady = false;
		}

		public override void OnPacket(Packet packet) { ProcessGameMessage(packet); }
		public void ProcessGameMessage(Packet packet)
		{
			try
			{
				sbyte code = packet.Code;
				switch (code)
				{
				// ActiveModal is cleared even when the settings do not match. On a match, a player
				// id equal to the local team opens a dialog with PostBattleCallback, and any other
				// id removes that player from the lobby.
				case 11:
				{
					sbyte settingA = packet.GetPayload().ReadSignedByte();
					sbyte settingB = packet.GetPayload().ReadSignedByte();
					int playerId = packet.GetPayload().ReadInt32();
					GameScreen.ActiveModal = null;
					if (LobbyScreen.IsCurrentSettings(settingA, settingB))
					{
						if (playerId == GameBootstrap.Connection.Team)
						{
							GameScreen.ShowDialog(StringTable.Text035, new GameMessageHandler.PostBattleCallback());
						}
						else
						{
							LobbyScreen.Instance.RemovePlayer(playerId);
						}
					}
					return;
				}
				// Fields are read in wire order: slot byte, team, name, score, a count-prefixed
				// list of Int16 item ids, score display and held item. Each read advances the same
				// payload, so this order cannot change.
				case 12:
				{
					Actor actor = new Actor();
					int slot = (int)packet.GetPayload().ReadSignedByte();
					actor.Team = packet.GetPayload().ReadInt32();
					actor.SetName(packet.GetPayload().ReadUtf8String());
					actor.SetScore(packet.GetPayload().ReadInt32());
					sbyte itemCount = packet.GetPayload().ReadSignedByte();
					for (int i = 0; i < (int)itemCount; i++)
					{
						actor.AddItem(new Item(packet.GetPayload().ReadInt16()));
					}
					actor.Layer = Walker.DefaultLayer;
					actor.SetScoreDisplay(packet.GetPayload().ReadInt32());
					actor.HeldItem = packet.GetPayload().ReadInt16();
					actor.IsLocked = false;
					InventoryScreen.GetInstance().AllowReassign = true;
					actor.IsLocked = false;
					GameMessageHandler.State.AssignPlayer(slot, actor);
					return;
				}
				case 98:
				{
					// InputMode stays 0 while the packet is parsed and returns to 1 only at the
					// end, so a failure partway through leaves it at 0.
					GameScreen.InputMode = 0;
					sbyte settingA2 = packet.GetPayload().ReadSignedByte();
					sbyte settingB2 = packet.GetPayload().ReadSignedByte();
					int hostId = packet.GetPayload().ReadInt32();
					int stake = packet.GetPayload().ReadInt32();
					ObjectList players = new ObjectList();
					// Player records run until the payload is empty. A team of -1 is a placeholder
					// record made of just that Int32, and it gets a stock name.
					while (packet.GetPayload().RemainingBytes() > 0)
					{
						Actor player = new Actor();
						player.Team = packet.GetPayload().ReadInt32();
						if (player.Team == -1)
						{
							player.SetName(StringResources.GetString5());
						}
						else
						{
							// For the local player, the existing Connection object is filled in
							// rather than a new Actor, so the list holds that same instance.
							if (player.Team == GameBootstrap.Connection.Team)
							{
								player = GameBootstrap.Connection;
							}
							player.SetName(packet.GetPayload().ReadUtf8String());
							player.SetScore(packet.GetPayload().ReadInt32());
							sbyte playerItemCount = packet.GetPayload().ReadSignedByte();
							for (int j = 0; j < (int)playerItemCount; j++)
							{
								Item item = new Item(packet.GetPayload().ReadInt16());
								// Item ids are still read for the local player to keep the payload
								// aligned, but they are not added, so its item list keeps its
								// current contents.
								if (player.Team != GameBootstrap.Connection.Team)
								{
									player.AddItem(item);
								}
							}
							int scoreDisplay = packet.GetPayload().ReadInt32();
							player.SetScoreDisplay(scoreDisplay);
							player.IsLocked = packet.GetPayload().ReadFlag();
							// The host is always locked, whatever flag its record carried.
							if (player.Team == hostId)
							{
								player.IsLocked = true;
							}
							player.HeldItem = packet.GetPayload().ReadInt16();
						}
						players.Add(player);
					}
					GameMessageHandler.State.Configure(settingA2, settingB2, hostId, stake, players);
					InventoryScreen.GetInstance().AllowReassign = true;
					LobbyScreen.IsPaused3 = false;
					// ResetLayout gets 60 for ModeNone, 61 for ModeBuy and 65 for any other shop
					// mode.
					if (ShopMenu.CurrentMode == ShopMenu.ModeNone)
					{
						GameMessageHandler.State.ResetLayout(60);
					}
					else if (ShopMenu.CurrentMode == ShopMenu.ModeBuy)
					{
						GameMessageHandler.State.ResetLayout(61);
					}
					else
					{
						GameMessageHandler.State.ResetLayout(65);
					}
					GameMessageHandler.State.Show();
					InventoryScreen.GetInstance().SetBusy(false);
					GameScreen.CloseOverlays();
					GameScreen.InputMode = 1;
					return;
				}
				case 14:
				{
					int leavingId = packet.GetPayload().ReadInt32();
					int remaining = packet.GetPayload().ReadInt32();
					// The prompt appears only while a game is playing with SlotCount 2. The second
					// id becomes the new host.
					if (LobbyScreen.IsPlaying && LobbyScreen.SlotCount == 2)
					{
						GameMessageHandler.State.PromptAndStart(StringTable.Text037);
					}
					InventoryScreen.GetInstance().AllowReassign = true;
					LobbyScreen.Instance.RemovePlayer(leavingId);
					LobbyScreen.SetHost(remaining);
					return;
				}
				case 16:
				{
					int readyId = packet.GetPayload().ReadInt32();
					bool ready = packet.GetPayload().ReadFlag();
					// When the ready state belongs to the local player, open overlays close before
					// the state is stored.
					if (readyId == GameBootstrap.Connection.Team)
					{
						GameScreen.CloseOverlays();
					}
					GameMessageHandler.State.SetPlayerReady(readyId, ready);
					return;
				}
				case 29:
				{
					sbyte settingA3 = packet.GetPayload().ReadSignedByte();
					sbyte settingB3 = packet.GetPayload().ReadSignedByte();
					int credits = packet.GetPayload().ReadInt32();
					if (LobbyScreen.IsCurrentSettings(settingA3, settingB3))
					{
						GameMessageHandler.State.SetCredits(credits);
					}
					return;
				}
				case 52:
				{
					sbyte settingA4 = packet.GetPayload().ReadSignedByte();
					sbyte settingB4 = packet.GetPayload().ReadSignedByte();
					int scorerId = packet.GetPayload().ReadInt32();
					int gained = packet.GetPayload().ReadInt32();
					string text = packet.GetPayload().ReadUtf8String();
					Actor scorer = LobbyScreen.FindPlayer(scorerId);
					// Zero gains and unknown scorers are ignored. Otherwise the gain is added to
					// the total, so 100 plus 25 gives 125, and Connection gets the same total when
					// it is the scorer, in case it is a separate object from the lobby's Actor.
					if (gained == 0 || scorer == null)
					{
						return;
					}
					scorer.SetScore(scorer.GetTotalScore() + gained);
					if (GameBootstrap.Connection.Team == scorerId)
					{
						GameBootstrap.Connection.SetScore(scorer.GetTotalScore());
					}
					LobbyScreen.ShowPlayerMessage(scorerId, text);
					LobbyScreen.ShowSlotTooltip(scorerId, gained);
					return;
				}
				case 99:
				{
					sbyte settingA5 = packet.GetPayload().ReadSignedByte();
					sbyte settingB5 = packet.GetPayload().ReadSignedByte();
					int senderId = packet.GetPayload().ReadInt32();
					string message = packet.GetPayload().ReadUtf8String();
					if (LobbyScreen.IsCurrentSettings(settingA5, settingB5))
					{
						LobbyScreen.ShowPlayerMessage(senderId, message);
					}
					return;
				}
				case 111:
				{
					sbyte stage = packet.GetPayload().ReadSignedByte();
					// Stages 3, 7 and 21 initialise the formation, battle and packet handlers, and
					// stage 22 starts the grid battle. Each of these then sends a heartbeat, while
					// any other stage returns without one.
					if (stage == 3)
					{
						FormationHandler.Initialize();
					}
					else if (stage == 7)
					{
						BattleHandler.Initialize();
					}
					else if (stage == 21)
					{
						PacketHandler.Initialize();
					}
					else if (stage == 22)
					{
						GridStateHandler.BeginBattle();
					}
					else
					{
						return;
					}
					PacketSender2.GetInstance().SendHeartbeat();
					return;
				}
				case 96:
				{
					ObjectList replies = new ObjectList();
					while ((int)packet.GetPayload().RemainingBytes() > 0)
					{
						ReplyEntry entry = new ReplyEntry();
						entry.dpn = packet.GetPayload().ReadSignedByte();
						entry.dpo = packet.GetPayload().ReadSignedByte();
						entry.dpp = packet.GetPayload().ReadSignedByte();
						entry.dpq = packet.GetPayload().ReadSignedByte();
						replies.Add(entry);
					}
					MarketMenu.GetInstance().LoadItems(replies);
					MarketMenu.GetInstance().Show();
					GameScreen.InputMode = -1;
					// The position reset and backdrop load run only on the first such packet after
					// Register has cleared isReady.
					if (!ReelGame.isReady)
					{
						ReelGame.isReady = true;
						ReelGame.ResetPosition();
						GameScreen.Backdrop.OnLoaded();
					}
					GameScreen.CloseOverlays();
					return;
				}
				case 97:
				{
					ObjectList items = new ObjectList();
					sbyte shop = packet.GetPayload().ReadSignedByte();
					while ((int)packet.GetPayload().RemainingBytes() > 0)
					{
						ItemInfo info = new ItemInfo();
						info.Kind = packet.GetPayload().ReadSignedByte();
						// The grade byte packs two values: the low four bits become Level and the
						// high four become Rarity. For example, 53 gives Level 5 and Rarity 3.
						int grade = (int)packet.GetPayload().ReadUnsignedByte();
						info.Level = (sbyte)(grade % 16);
						info.Rarity = (sbyte)(grade / 16);
						// Bit 0 marks the item locked and bit 1 marks it new, so flags 3 sets
						// both.
						int flags = (int)packet.GetPayload().ReadUnsignedByte();
						info.IsLocked = ((flags & 1) != 0);
						info.IsNew = ((flags & 2) != 0);
						info.Count = (int)packet.GetPayload().ReadInt32();
						info.Name = GameScreen.FormatNumber(info.Count);
						items.Add(info);
					}
					ShopMenu.GetInstance().shopId = shop;
					ShopMenu.GetInstance().LoadItems(items);
					ShopMenu.GetInstance().ComputePageCount();
					GameScreen.InputMode = -1;
					ShopMenu.GetInstance().Show();
					GameScreen.CloseOverlays();
					return;
				}
				default:
					// After Register, FallbackHandler is null until BeginBattle sets it. In that
					// window the call throws, the catch swallows the exception, and the packet is
					// dropped.
					this.FallbackHandler.OnPacket(packet);
					return;
				}
			}
			catch (Exception)
			{
			}
		}

		public GameMessageHandler()
		{
		}

		/// <summary>
		/// Receives the codes this switch does not list. GridStateHandler.BeginBattle sets it and
		/// Register clears it.
		/// </summary>
		public PacketHandlerBase FallbackHandler;

		/// <summary>
		/// The lobby screen that takes the slot, readiness, credit and configuration updates from
		/// these cases.
		/// </summary>
		public static LobbyScreen State;

		public static GameMessageHandler Instance = new GameMessageHandler();

		/// <summary>
		/// Runs when the local player is the one named in a code-11 packet: it opens a wait box,
		/// then sends an id request for LobbyScreen.LevelMajor.
		/// </summary>
		private class PostBattleCallback : IResettable
		{
			public void Execute()
			{
				GameScreen.OpenWaitBox();
				PacketSender2.GetInstance().SendIdRequest(LobbyScreen.LevelMajor);
			}

			public PostBattleCallback()
			{
			}
		}
	}
}
