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
			sbyte settingA = ((sbyte)packet.GetPayload().awi());
			sbyte settingB = ((sbyte)packet.GetPayload().awi());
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
			switch (code)
			{
				case (sbyte)30:
				{
					matchMode = ((sbyte)packet.GetPayload().awi());
					matchId = packet.GetPayload().awn();
					startGrid = new sbyte[8][];
					for (int row = 0; row < 8; row++)
					{
						startGrid[row] = new sbyte[8];
					}

					for (int row = 0; row < 8; row++)
					{
						for (int col = 0; col < 8; col++)
						{
							startGrid[row][col] = (sbyte)packet.GetPayload().awi();
						}
					}

					for (int index = 0; index < 2; index++)
					{
						Actor actor = LobbyScreen.FindPlayer(packet.GetPayload().awn());
						actor.Depth2 = packet.GetPayload().awl();
						actor.Width = actor.Height = 0;
						actor.ScoreBase = actor.ViewRange = packet.GetPayload().awl();
						actor.TimeLimit = packet.GetPayload().awl();
						actor.WidthLimit = packet.GetPayload().awl();
						actor.Step = ((sbyte)(actor.Step * 2));
						actor.SetForm(4);
					}

					GemBoardScreen.GetInstance().BeginMatch(matchId, (int)matchMode, startGrid);
					PacketSender4.GetInstance().SendInitialHandshake();
					return;
				}

				case (sbyte)114:
				{
					matchCount = ((sbyte)packet.GetPayload().awi());
					matchValues = new sbyte[(int)matchCount];
					matchPoints = new GridPoint[(int)matchCount];
					for (int index = 0; index < matchCount; index++)
					{
						matchPoints[index] = new GridPoint();
						matchValues[index] = (sbyte)packet.GetPayload().awi();
						matchPoints[index].Z = (sbyte)packet.GetPayload().awi();
						matchPoints[index].Kind = (sbyte)packet.GetPayload().awi();
					}

					resultKind = ((sbyte)packet.GetPayload().awi());
					messageCount = ((sbyte)packet.GetPayload().awi());
					messages = new ObjectList();
					for (int index = 0; index < messageCount; index++)
					{
						string text = packet.GetPayload().awt();
						messages.Add(text);
					}

					for (int index = 0; index < 2; index++)
					{
						Actor actor = LobbyScreen.FindPlayer(packet.GetPayload().awn());
						actor.Pose = (sbyte)packet.GetPayload().awi();
						actor.Depth2 = packet.GetPayload().awl();
						actor.Width = (short)(packet.GetPayload().awl() - actor.ScoreBase);
						actor.Height = (short)(packet.GetPayload().awl() - actor.TimeLimit);
						actor.btn = packet.GetPayload().awq();
						if (actor.btn)
						{
							GemBoardScreen.GetInstance().bonusReady = true;
						}
					}

					GemBoardScreen.GetInstance().ApplyMatches(matchValues, matchPoints, resultKind, messages);
					return;
				}

				case (sbyte)31:
				{
					swapPlayerId = packet.GetPayload().awn();
					swapFrom = ((sbyte)packet.GetPayload().awi());
					swapTo = ((sbyte)packet.GetPayload().awi());
					GemBoardScreen.GetInstance().OnSwapRequested(swapPlayerId, (int)swapFrom, (int)swapTo);
					return;
				}

				case (sbyte)49:
				{
					turnPlayerId = packet.GetPayload().awn();
					GemBoardScreen.GetInstance().BeginTurn(turnPlayerId);
					return;
				}

				case (sbyte)34:
				{
					levelId = packet.GetPayload().awn();
					levelGrid = new sbyte[8][];
					for (int row = 0; row < 8; row++)
					{
						levelGrid[row] = new sbyte[8];
					}

					for (int row = 0; row < 8; row++)
					{
						for (int col = 0; col < 8; col++)
						{
							levelGrid[row][col] = (sbyte)packet.GetPayload().awi();
						}
					}

					GemBoardScreen.GetInstance().StartLevel(levelId, levelGrid);
					return;
				}

				case (sbyte)51:
				{
					resultMessages = new ObjectList();
					for (int index = 0; index < 2; index++)
					{
						int playerId = packet.GetPayload().awn();
						int scoreDelta = packet.GetPayload().awn();
						Actor actor = LobbyScreen.FindPlayer(playerId);
						actor.Step = ((sbyte)(actor.Step / 2));
						actor.State = (sbyte)0;
						actor.SetScore(actor.GetTotalScore() + scoreDelta);
						if (scoreDelta != 0)
						{
							GameScreen.AddEffect(scoreDelta, actor.X, actor.Y, -1, (sbyte)30, -1, (sbyte)-1);
							string message = (actor.Label) + (StringResources.GetString86());
							if (scoreDelta > 0)
							{
								GemBoardScreen.GetInstance().playerSide = actor.Team;
								message = string.Concat(new object[]{message, StringTable.Text113, StringResources.qzy(), scoreDelta, StringTable.Text028});
							}
							else
							{
								message = string.Concat(new object[]{message, StringTable.Text114, StringResources.GetString225(), scoreDelta, StringTable.Text028});
							}

							resultMessages.Add(StringResources.GetString225());
							resultMessages.Add(message);
						}
					}

					GemBoardScreen.GetInstance().ExitBoard(resultMessages);
					LobbyScreen.Instance.ShowFirstRunTip();
					return;
				}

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
							grid[row][col] = (sbyte)packet.GetPayload().awi();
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
