/*
 * Decodes server packets for a two-player match on an 8x8 grid of signed bytes and passes the
 * decoded data to the GemBoardScreen singleton. Initialize sets lobby and shop state, picks a
 * market category, and registers the static instance as the fallback handler of
 * GameMessageHandler. Each packet starts with two signed bytes that are checked against the
 * current lobby settings, and packets that fail the check are dropped. After that, each code's
 * fields are read in a fixed order, so the order of reads must match the sender's layout exactly.
 */
using App.Localization;
using App.Lobby;
using Core;
using Game.Screens;
using Gameplay;
using Network;

namespace Game
{
	public class PacketHandler : PacketHandlerBase
	{
		public PacketHandler()
		{
		}

		/// <summary>
		/// Picks category 2 when ReelGame.isReady is true. Otherwise it picks 2 when
		/// GameScreen.PanelWidth is 0 and 0 for any other width.
		/// </summary>
		public static void Initialize()
		{
			LobbyScreen.SlotCount = (sbyte)2;
			ShopMenu.CurrentMode = ShopMenu.ModeNone;
			if (ReelGame.isReady)
			{
				MarketMenu.SelectCategory((sbyte)2, (LobbyScreen)GemBoardScreen.GetInstance());
			}
			else
			{
				MarketMenu.SelectCategory(GameScreen.PanelWidth == 0 ? (sbyte)2 : (sbyte)0, (LobbyScreen)GemBoardScreen.GetInstance());
			}

			// instance is created by its static initializer, so it is already set when this runs.
			GameMessageHandler.Instance.FallbackHandler = instance;
		}

		public void Reset()
		{
		}

		public void Suspend()
		{
		}

		public void Resume()
		{
		}

		public override void OnPacket(Packet packet) { HandlePacket(packet); }
		public void HandlePacket(Packet packet)
		{
			// These two bytes are read before the code is examined, so every case below reads its
			// own fields starting after them.
			sbyte settingA = ((sbyte)packet.GetPayload().ReadSignedByte());
			sbyte settingB = ((sbyte)packet.GetPayload().ReadSignedByte());
			if (!LobbyScreen.IsCurrentSettings(settingA, settingB))
			{
				return;
			}

			sbyte code = ((sbyte)packet.Code);
			sbyte matchMode;
			int matchId;
			sbyte[][] startGrid;
			sbyte matchCount;
			sbyte[] matchValues;
			GridPoint[] matchPoints;
			sbyte resultKind;
			sbyte messageCount;
			ObjectList messages;
			int swapPlayerId;
			sbyte swapFrom;
			sbyte swapTo;
			int turnPlayerId;
			int levelId;
			sbyte[][] levelGrid;
			ObjectList resultMessages;
			sbyte[][] grid;
			// Codes with no case are ignored, and the rest of their payload stays unread.
			switch (code)
			{
				// Match start: a mode byte and a match id, then 64 grid bytes read row by row,
				// then two player records.
				case (sbyte)30:
				{
					matchMode = ((sbyte)packet.GetPayload().ReadSignedByte());
					matchId = packet.GetPayload().ReadInt32();
					startGrid = new sbyte[8][];
					for (int row = 0; row < 8; row++)
					{
						startGrid[row] = new sbyte[8];
					}

					for (int row = 0; row < 8; row++)
					{
						for (int col = 0; col < 8; col++)
						{
							startGrid[row][col] = (sbyte)packet.GetPayload().ReadSignedByte();
						}
					}

					for (int index = 0; index < 2; index++)
					{
						Actor actor = LobbyScreen.FindPlayer(packet.GetPayload().ReadInt32());
						actor.Depth2 = packet.GetPayload().ReadInt16();
						actor.Width = actor.Height = 0;
						// The values saved here in ScoreBase and TimeLimit are subtracted from the
						// readings in code 114.
						actor.ScoreBase = actor.ViewRange = packet.GetPayload().ReadInt16();
						actor.TimeLimit = packet.GetPayload().ReadInt16();
						actor.WidthLimit = packet.GetPayload().ReadInt16();
						// Step is doubled here and halved again in code 51. For example, 3 becomes
						// 6 for the match and returns to 3 afterwards.
						actor.Step = ((sbyte)(actor.Step * 2));
						actor.SetForm(4);
					}

					GemBoardScreen.GetInstance().BeginMatch(matchId, (int)matchMode, startGrid);
					// The handshake is sent only after BeginMatch has received the starting grid.
					PacketSender4.GetInstance().SendInitialHandshake();
					return;
				}

				// Match result: matchCount triples of value, Z and Kind, then a result kind,
				// counted UTF-8 messages, and two player records.
				case (sbyte)114:
				{
					matchCount = ((sbyte)packet.GetPayload().ReadSignedByte());
					matchValues = new sbyte[(int)matchCount];
					matchPoints = new GridPoint[(int)matchCount];
					for (int index = 0; index < matchCount; index++)
					{
						matchPoints[index] = new GridPoint();
						matchValues[index] = (sbyte)packet.GetPayload().ReadSignedByte();
						matchPoints[index].Z = (sbyte)packet.GetPayload().ReadSignedByte();
						matchPoints[index].Kind = (sbyte)packet.GetPayload().ReadSignedByte();
					}

					resultKind = ((sbyte)packet.GetPayload().ReadSignedByte());
					messageCount = ((sbyte)packet.GetPayload().ReadSignedByte());
					messages = new ObjectList();
					for (int index = 0; index < messageCount; index++)
					{
						string text = packet.GetPayload().ReadUtf8String();
						messages.Add(text);
					}

					for (int index = 0; index < 2; index++)
					{
						Actor actor = LobbyScreen.FindPlayer(packet.GetPayload().ReadInt32());
						actor.Pose = (sbyte)packet.GetPayload().ReadSignedByte();
						actor.Depth2 = packet.GetPayload().ReadInt16();
						// Width and Height hold changes since match start. For example, ScoreBase
						// 100 and a reading of 130 give Width 30.
						actor.Width = (short)(packet.GetPayload().ReadInt16() - actor.ScoreBase);
						actor.Height = (short)(packet.GetPayload().ReadInt16() - actor.TimeLimit);
						actor.IsEmpowered = packet.GetPayload().ReadFlag();
						if (actor.IsEmpowered)
						{
							// This handler only ever sets bonusReady to true and never clears it.
							GemBoardScreen.GetInstance().bonusReady = true;
						}
					}

					GemBoardScreen.GetInstance().ApplyMatches(matchValues, matchPoints, resultKind, messages);
					return;
				}

				// Swap request: a player id and two signed-byte positions, widened to int for
				// OnSwapRequested.
				case (sbyte)31:
				{
					swapPlayerId = packet.GetPayload().ReadInt32();
					swapFrom = ((sbyte)packet.GetPayload().ReadSignedByte());
					swapTo = ((sbyte)packet.GetPayload().ReadSignedByte());
					GemBoardScreen.GetInstance().OnSwapRequested(swapPlayerId, (int)swapFrom, (int)swapTo);
					return;
				}

				case (sbyte)49:
				{
					turnPlayerId = packet.GetPayload().ReadInt32();
					GemBoardScreen.GetInstance().BeginTurn(turnPlayerId);
					return;
				}

				// New level: an int id followed by 64 cells in the same row-major layout as code
				// 30.
				case (sbyte)34:
				{
					levelId = packet.GetPayload().ReadInt32();
					levelGrid = new sbyte[8][];
					for (int row = 0; row < 8; row++)
					{
						levelGrid[row] = new sbyte[8];
					}

					for (int row = 0; row < 8; row++)
					{
						for (int col = 0; col < 8; col++)
						{
							levelGrid[row][col] = (sbyte)packet.GetPayload().ReadSignedByte();
						}
					}

					GemBoardScreen.GetInstance().StartLevel(levelId, levelGrid);
					return;
				}

				// Match end: two records of player id and score delta. Each record undoes the Step
				// doubling, resets State, and adds the delta to the total score.
				case (sbyte)51:
				{
					resultMessages = new ObjectList();
					for (int index = 0; index < 2; index++)
					{
						int playerId = packet.GetPayload().ReadInt32();
						int scoreDelta = packet.GetPayload().ReadInt32();
						Actor actor = LobbyScreen.FindPlayer(playerId);
						actor.Step = ((sbyte)(actor.Step / 2));
						actor.State = (sbyte)0;
						actor.SetScore(actor.GetTotalScore() + scoreDelta);
						// A zero delta changes the score but adds no effect and no message.
						if (scoreDelta != 0)
						{
							GameScreen.AddEffect(scoreDelta, actor.X, actor.Y, -1, (sbyte)30, -1, (sbyte)-1);
							string message = (actor.Label) + (StringResources.GetString86());
							if (scoreDelta > 0)
							{
								// If both deltas are positive, the second record's team is the one
								// kept in playerSide.
								GemBoardScreen.GetInstance().playerSide = actor.Team;
								message = string.Concat(new object[]{message, StringTable.Text113, StringResources.qzy(), scoreDelta, StringTable.Text028});
							}
							else
							{
								message = string.Concat(new object[]{message, StringTable.Text114, StringResources.GetString225(), scoreDelta, StringTable.Text028});
							}

							// Messages are added in pairs, so resultMessages holds 0, 2 or 4
							// entries.
							resultMessages.Add(StringResources.GetString225());
							resultMessages.Add(message);
						}
					}

					GemBoardScreen.GetInstance().ExitBoard(resultMessages);
					LobbyScreen.Instance.ShowFirstRunTip();
					return;
				}

				// Grid refresh: 64 cells read row by row, then passed to LoadGrid.
				case (sbyte)71:
				{
					grid = new sbyte[8][];
					for (int row = 0; row < 8; row++)
					{
						grid[row] = new sbyte[8];
					}

					for (int row = 0; row < 8; row++)
					{
						for (int col = 0; col < 8; col++)
						{
							grid[row][col] = (sbyte)packet.GetPayload().ReadSignedByte();
						}
					}

					GemBoardScreen.GetInstance().LoadGrid(grid);
					return;
				}
			}
		}

		private static PacketHandler instance = new PacketHandler();
	}
}
