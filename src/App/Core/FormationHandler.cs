/*
 * Decodes the same room- and table-addressed packets as the battle handler but sends them to the
 * InventoryScreen singleton. Initialize picks the first ValueSetD entry, makes InventoryScreen the
 * GameMessageHandler state and installs this instance as its fallback. Packets for another table
 * are dropped, and any read failure abandons the rest of the packet.
 */
using System;
using App.Lobby;
using Core;
using Game;
using Game.Screens;
using Network;

namespace App.Core {
	public class FormationHandler : PacketHandlerBase {
		public static FormationHandler Instance = new FormationHandler();

		public static void Initialize() {
			LobbyScreen.SlotCount = 4;
			ShopMenu.CurrentMode = ShopMenu.ModeBuy;
			MarketMenu.CategoryName = StringTable.ValueSetD[0];
			GameMessageHandler.State = InventoryScreen.GetInstance();
			GameMessageHandler.Instance.FallbackHandler = Instance;
		}

		public override void OnPacket(Packet packet) { HandlePacket(packet); }
		public void HandlePacket(Packet packet) {
			try {
				sbyte roomId = packet.GetPayload().ReadSByte();
				sbyte tableId = packet.GetPayload().ReadSByte();
				if (!LobbyScreen.IsCurrentSettings(roomId, tableId)) {
					return;
				}
				switch (packet.Code) {
					case 51: {
						int player = packet.GetPayload().ReadInt();
						sbyte slot = packet.GetPayload().ReadSByte();
						int firstValue = packet.GetPayload().ReadInt();
						int secondValue = packet.GetPayload().ReadInt();
						InventoryScreen.GetInstance().AdjustSlot(player, slot, firstValue, secondValue);
						LobbyScreen.Instance.ShowFirstRunTip();
						break;
					}
					// Interactivity is set even when no body follows, and the player and the
					// count-prefixed extras are read only if bytes remain. A negative count throws
					// on allocation, and the outer catch drops the rest of the packet.
					case 50:
						InventoryScreen.GetInstance().AllowReassign = false;
						InventoryScreen.GetInstance().MarkInteractive();
						if (packet.GetPayload().Available() > 0) {
							int player = packet.GetPayload().ReadInt();
							sbyte count = packet.GetPayload().ReadSByte();
							sbyte[] extras = new sbyte[count];
							for (int i = 0; i < count; i++) {
								extras[i] = packet.GetPayload().ReadSByte();
							}
							InventoryScreen.GetInstance().SetExtras(player, extras);
						}
						break;
					// The payload is thirteen tile kinds followed by a player int. After the
					// session starts, two requests go out in order: the identity refresh first,
					// then the handshake.
					case 30: {
						sbyte seat = packet.GetPayload().ReadSByte();
						ObjectList cards = new ObjectList();
						for (int i = 0; i < 13; i++) {
							sbyte tileKind = packet.GetPayload().ReadSByte();
							cards.Add(new Tile(tileKind));
						}
						int player = packet.GetPayload().ReadInt();
						GameScreen.CloseOverlays();
						LobbyScreen.Instance.ClearAllReady();
						InventoryScreen.GetInstance().StartSession(player, seat, cards);
						PacketSender2.GetInstance().SendIdentityRefresh();
						PacketSender4.GetInstance().SendInitialHandshake();
						break;
					}
					case 31: {
						int player = packet.GetPayload().ReadInt();
						sbyte count = packet.GetPayload().ReadSByte();
						sbyte[] result = new sbyte[count];
						for (int i = 0; i < count; i++) {
							result[i] = packet.GetPayload().ReadSByte();
						}
						int score = packet.GetPayload().ReadInt();
						// The pause flag is set before ApplyResult, and the layout is reapplied
						// after it.
						LobbyScreen.IsPaused3 = true;
						InventoryScreen.GetInstance().ApplyResult(player, result, score);
						LobbyScreen.Instance.ApplyLayout();
						break;
					}
					// The from slot, the to slot and the animate flag pass straight through
					// unchanged.
					case 49: {
						int fromSlot = packet.GetPayload().ReadInt();
						int toSlot = packet.GetPayload().ReadInt();
						bool animate = packet.GetPayload().ReadBool();
						InventoryScreen.GetInstance().SwitchTo(fromSlot, toSlot, animate);
						break;
					}
					case 53: {
						int player = packet.GetPayload().ReadInt();
						sbyte[] cards = new sbyte[13];
						// A short card list is caught here instead of by the outer catch, so
						// overlays still close and the finished message still shows; only
						// SetExtras is skipped.
						try {
							for (int i = 0; i < 13; i++) {
								cards[i] = packet.GetPayload().ReadSByte();
							}
						} catch (Exception) {
							cards = null;
						}
						GameScreen.CloseOverlays();
						InventoryScreen.GetInstance().MarkInteractive();
						if (cards != null) {
							InventoryScreen.GetInstance().SetExtras(player, cards);
						}
						LobbyScreen.ShowPlayerMessage(player, StringTable.FinishedText);
						break;
					}
					case 54: {
						string message = packet.GetPayload().ReadUTF();
						InventoryScreen.GetInstance().ShowMessage(message);
						break;
					}
					// This code is accepted and nothing is done with it.
					case 52:
						break;
				}
			} catch (Exception) { }
		}
	}
}
