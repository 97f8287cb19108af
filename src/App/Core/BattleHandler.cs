/*
 * Decodes table-game packets from the server and turns each into a call on the MahjongTable
 * singleton. Initialize sets shared lobby and shop statics, makes MahjongTable the
 * GameMessageHandler state and registers this instance as that handler's fallback, so packets no
 * other handler claims reach OnPacket. Every packet starts with a room id and a table id, and
 * packets for any table other than the current one are dropped before the code is examined. Each
 * case then reads its fields in wire order, usually closes open overlays, and passes the decoded
 * values on.
 */
using System;
using App.Lobby;
using Core;
using Game;
using Game.Screens;
using Network;

namespace App.Core {
	public class BattleHandler : PacketHandlerBase {
		public static BattleHandler Instance = new BattleHandler();

		public static void Initialize() {
			LobbyScreen.SlotCount = 4;
			ShopMenu.CurrentMode = ShopMenu.ModeBuy;
			MarketMenu.CategoryName = StringTable.ValueSetD[1];
			GameMessageHandler.State = MahjongTable.GetInstance();
			GameMessageHandler.Instance.FallbackHandler = Instance;
		}

		/// <summary>
		/// Both entry points share HandlePacket, and successive GetPayload reads take successive
		/// fields, so fields must be read in exactly the order the server writes them.
		/// </summary>
		public override void OnPacket(Packet packet) { HandlePacket(packet); }
		public void HandlePacket(Packet packet) {
			// Any exception, including a payload that ends partway through a field, abandons the
			// rest of this packet, and calls that already ran are not undone.
			try {
				sbyte roomId = packet.GetPayload().ReadSByte();
				sbyte tableId = packet.GetPayload().ReadSByte();
				if (!LobbyScreen.IsCurrentSettings(roomId, tableId)) {
					return;
				}
				switch (packet.Code) {
					// The payload is a seat byte, nine tile kinds and two ints, and the handshake
					// is sent only after StartRound has taken the new hand.
					case 30: {
						sbyte seat = packet.GetPayload().ReadSByte();
						ObjectList tiles = new ObjectList();
						for (int i = 0; i < 9; i++) {
							sbyte kind = packet.GetPayload().ReadSByte();
							tiles.Add(new Tile(kind));
						}
						int firstValue = packet.GetPayload().ReadInt();
						int secondValue = packet.GetPayload().ReadInt();
						GameScreen.CloseOverlays();
						LobbyScreen.Instance.ClearAllReady();
						MahjongTable.GetInstance().StartRound(seat, tiles, firstValue, secondValue);
						PacketSender4.GetInstance().SendInitialHandshake();
						break;
					}
					case 49: {
						int slot = packet.GetPayload().ReadInt();
						int value = packet.GetPayload().ReadInt();
						MahjongTable.GetInstance().OnSlotChanged(slot, value);
						break;
					}
					case 31: {
						int firstValue = packet.GetPayload().ReadInt();
						int secondValue = packet.GetPayload().ReadInt();
						// A drawn value of -1 means no extra byte follows, so extra stays 0.
						int drawn = packet.GetPayload().ReadSByte();
						sbyte extra = 0;
						if (drawn != -1) {
							extra = packet.GetPayload().ReadSByte();
						}
						GameScreen.CloseOverlays();
						MahjongTable.GetInstance().OnDiscard(firstValue, secondValue, drawn, extra);
						break;
					}
					case 113: {
						int discard = packet.GetPayload().ReadSByte();
						GameScreen.CloseOverlays();
						MahjongTable.GetInstance().AddDiscard(discard);
						break;
					}
					case 114: {
						int player = packet.GetPayload().ReadInt();
						// The tile byte is present only when hasTile is true; otherwise tile stays
						// 0.
						bool hasTile = packet.GetPayload().ReadBool();
						int tile = 0;
						if (hasTile) {
							tile = packet.GetPayload().ReadSByte();
						}
						sbyte action = packet.GetPayload().ReadSByte();
						GameScreen.CloseOverlays();
						MahjongTable.GetInstance().OnEatResult(hasTile, tile, player, action);
						break;
					}
					case 115: {
						int player = packet.GetPayload().ReadInt();
						bool hasHand = packet.GetPayload().ReadBool();
						bool flag = packet.GetPayload().ReadBool();
						// When hasHand is false nothing more is read, and both arrays stay all
						// zeros rather than -1.
						int[] scores = new int[4];
						int[] hand = new int[12];
						if (hasHand) {
							for (int i = 0; i < 4; i++) {
								scores[i] = packet.GetPayload().ReadInt();
							}
							for (int i = 0; i < 12; i++) {
								hand[i] = -1;
							}
							int count = 0;
							// The hand takes every remaining byte and unused slots stay -1, so
							// five trailing bytes fill hand[0..4] and leave hand[5..11] at -1.
							while (packet.GetPayload().Available() > 0) {
								hand[count] = packet.GetPayload().ReadSByte();
								count++;
							}
						}
						GameScreen.CloseOverlays();
						MahjongTable.GetInstance().OnLayDown(hasHand, hand, flag, scores, player);
						break;
					}
					case 51: {
						int[] totals = new int[4];
						for (int i = 0; i < 4; i++) {
							totals[i] = packet.GetPayload().ReadInt();
						}
						int[] deltas = new int[4];
						for (int i = 0; i < 4; i++) {
							deltas[i] = packet.GetPayload().ReadInt();
						}
						// Each of the four hands has eleven slots preset to -1, so positions that
						// are never read stay -1.
						int[][] hands = new int[4][];
						for (int i = 0; i < 4; i++) {
							hands[i] = new int[11];
						}
						for (int i = 0; i < 4; i++) {
							for (int j = 0; j < 11; j++) {
								hands[i][j] = -1;
							}
						}
						int handIndex = 0;
						int tileIndex = 0;
						// The remaining bytes are tiles, and a -1 closes the current hand: the
						// bytes 3, 4, -1, 7 give hands[0] = {3, 4, -1, ...} and hands[1] = {7, -1,
						// ...}. handIndex stops at 3 and tileIndex stops at 10, so surplus
						// separators or tiles overwrite the last hand or its last slot and stay
						// inside the arrays.
						while (packet.GetPayload().Available() > 0) {
							sbyte tile = packet.GetPayload().ReadSByte();
							if (tile == -1) {
								if (handIndex < 3) {
									handIndex++;
								}
								tileIndex = 0;
							} else {
								hands[handIndex][tileIndex] = tile;
								if (tileIndex < 10) {
									tileIndex++;
								}
							}
						}
						GameScreen.CloseOverlays();
						MahjongTable.GetInstance().OnRoundResult(deltas, hands, totals);
						LobbyScreen.Instance.ShowFirstRunTip();
						break;
					}
					case 116: {
						bool hasChoice = packet.GetPayload().ReadBool();
						sbyte choice = -1;
						if (hasChoice) {
							choice = packet.GetPayload().ReadSByte();
						}
						GameScreen.CloseOverlays();
						MahjongTable.GetInstance().OnCardSent(hasChoice, choice);
						break;
					}
					case 118: {
						sbyte choice = packet.GetPayload().ReadSByte();
						GameScreen.CloseOverlays();
						MahjongTable.GetInstance().OnGroupChangeResult(choice);
						break;
					}
					// Unlike most cases, this one leaves overlays open.
					case 119: {
						int player = packet.GetPayload().ReadInt();
						int[] scores = new int[4];
						for (int i = 0; i < 4; i++) {
							scores[i] = packet.GetPayload().ReadInt();
						}
						MahjongTable.GetInstance().OnInstantWin(player, scores);
						break;
					}
					case 112: {
						int turnTile = packet.GetPayload().ReadSByte();
						int currentPlayer = packet.GetPayload().ReadInt();
						int nextPlayer = packet.GetPayload().ReadInt();
						int remaining = packet.GetPayload().ReadInt();
						int[][] melds = new int[4][];
						int[][] flowers = new int[4][];
						for (int i = 0; i < 4; i++) {
							melds[i] = new int[4];
							flowers[i] = new int[3];
						}
						for (int i = 0; i < 4; i++) {
							for (int j = 0; j < 4; j++) {
								melds[i][j] = -1;
								if (j < 3) {
									flowers[i][j] = -1;
								}
							}
						}
						int meldIndex = 0;
						int tileIndex = 0;
						// Each of the four players has up to three flower bytes, and -1 or -2 ends
						// that player's list early; a player with three flowers has no terminator
						// byte.
						for (int i = 0; i < 4; i++) {
							for (int j = 0; j < 3; j++) {
								int flower = packet.GetPayload().ReadSByte();
								if (flower == -2 || flower == -1) {
									break;
								}
								flowers[i][j] = flower;
							}
						}
						// The remaining bytes fill four meld rows of four, and a -1 moves to the
						// next row. Once meldIndex reaches 3, a -1 is stored as a value, and
						// tileIndex stops at 3, so extra bytes overwrite the last slot.
						while (packet.GetPayload().Available() > 0) {
							int tile = packet.GetPayload().ReadSByte();
							if (meldIndex < 3 && tile == -1) {
								meldIndex++;
								tileIndex = 0;
							} else {
								melds[meldIndex][tileIndex] = tile;
								if (tileIndex < 3) {
									tileIndex++;
								}
							}
						}
						MahjongTable.GetInstance().RestoreRound(turnTile, currentPlayer, nextPlayer, melds, flowers, remaining);
						break;
					}
					case 120: {
						int value = packet.GetPayload().ReadInt();
						MahjongTable.GetInstance().OnLocalWin(value);
						break;
					}
				}
			} catch (Exception) { }
		}
	}
}
