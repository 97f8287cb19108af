/*
 * Handles grid-round packets once BeginBattle has installed this handler as GameMessageHandler's
 * fallback, so only codes that handler does not list arrive here. Every packet opens with two
 * settings bytes and is dropped unless they match the current table. The rest of the payload
 * updates PuzzleScreen.Instance3's lane specs, rolls, time limit and projectiles, and any
 * exception is swallowed.
 */
using System;
using App.Lobby;
using Core;
using Game.Screens;
using Network;

namespace Game
{
	public class GridStateHandler : PacketHandlerBase
	{
		public static void CreateInstance()
		{
			GridStateHandler.Instance = new GridStateHandler();
		}

		/// <summary>
		/// Sets the lobby to five slots and sell mode and picks market category 3, or category 1
		/// when the reel game is not ready and PanelWidth is nonzero. It then creates the instance
		/// if none exists and installs it as the fallback.
		/// </summary>
		public static void BeginBattle()
		{
			LobbyScreen.SlotCount = 5;
			ShopMenu.CurrentMode = ShopMenu.ModeSell;
			if (ReelGame.isReady)
			{
				MarketMenu.SelectCategory(3, PuzzleScreen.GetInstance());
			}
			else
			{
				MarketMenu.SelectCategory((GameScreen.PanelWidth == 0) ? 3 : 1, PuzzleScreen.GetInstance());
			}
			if (GridStateHandler.Instance == null)
			{
				GridStateHandler.Instance = new GridStateHandler();
			}
			GameMessageHandler.Instance.FallbackHandler = GridStateHandler.Instance;
		}

		public override void OnPacket(Packet packet) { ProcessGridPacket(packet); }
		public void ProcessGridPacket(Packet packet)
		{
			try
			{
				sbyte settingA = packet.GetPayload().ReadSignedByte();
				sbyte settingB = packet.GetPayload().ReadSignedByte();
				if (!LobbyScreen.IsCurrentSettings(settingA, settingB))
				{
					return;
				}
				switch (packet.Code)
				{
				case 30:
				{
					sbyte limit = packet.GetPayload().ReadSignedByte();
					PuzzleScreen.Instance3.timeLimit = limit;
					PuzzleScreen.Instance3.StartLevel(settingA, settingB, limit);
					PacketSender4.GetInstance().SendInitialHandshake();
					break;
				}
				case 31:
				{
					sbyte lane = packet.GetPayload().ReadSignedByte();
					// Lane -1 carries no lane data: the screen shows hints and stops being busy.
					// Any other lane reads six spec bytes into that lane before it becomes active.
					if (lane == -1)
					{
						PuzzleScreen.Instance3.ShowHints();
						PuzzleScreen.Instance3.isBusy = false;
					}
					else
					{
						for (int i = 0; i < 6; i++)
						{
							PuzzleScreen.Instance3.laneSpecs[(int)lane][i] = packet.GetPayload().ReadSignedByte();
						}
						PuzzleScreen.Instance3.SetActiveLane(lane);
					}
					break;
				}
				case 27:
				{
					sbyte[] rolls = new sbyte[3];
					for (int j = 0; j < 3; j++)
					{
						rolls[j] = packet.GetPayload().ReadSignedByte();
					}
					PuzzleScreen.Instance3.SetRollValues(rolls);
					PuzzleScreen.Instance3.SetDefaultCursor();
					break;
				}
				case 103:
				{
					sbyte selectedLane = packet.GetPayload().ReadSignedByte();
					PuzzleScreen.Instance3.SelectLane(selectedLane);
					break;
				}
				case 115:
				{
					sbyte row = packet.GetPayload().ReadSignedByte();
					sbyte from = packet.GetPayload().ReadSignedByte();
					sbyte to = packet.GetPayload().ReadSignedByte();
					sbyte value = packet.GetPayload().ReadSignedByte();
					// The move applies only when the two positions differ and the value is
					// positive. The value is stored at the target position before the swap is
					// requested.
					if (from != to && value > 0)
					{
						PuzzleScreen.Instance3.laneSpecs[(int)row][(int)to] = value;
						PuzzleScreen.Instance3.RequestSwap(row, from, to);
					}
					break;
				}
				case 110:
				{
					sbyte source = packet.GetPayload().ReadSignedByte();
					sbyte target = packet.GetPayload().ReadSignedByte();
					int power = packet.GetPayload().ReadInt32();
					PuzzleScreen.Instance3.QueueProjectile(source, target, power);
					break;
				}
				case 51:
				{
					// One Int32 is read per slot in Slots2, so the payload must hold as many
					// results as the local slot count.
					int[] results = new int[LobbyScreen.Slots2.GetCount()];
					for (int k = 0; k < results.Length; k++)
					{
						results[k] = packet.GetPayload().ReadInt32();
					}
					PuzzleScreen.Instance3.StartRoll(results);
					LobbyScreen.Instance.ShowFirstRunTip();
					break;
				}
				case 112:
				{
					sbyte roundLimit = packet.GetPayload().ReadSignedByte();
					PuzzleScreen.Instance3.timeLimit = roundLimit;
					// A six-byte spec is read for every slot, one slot after another.
					for (int m = 0; m < LobbyScreen.Slots2.GetCount(); m++)
					{
						for (int n = 0; n < 6; n++)
						{
							PuzzleScreen.Instance3.laneSpecs[m][n] = packet.GetPayload().ReadSignedByte();
						}
					}
					PuzzleScreen.Instance3.BeginRound(roundLimit);
					break;
				}
				// Code 49, like any unlisted code, does nothing beyond the settings check.
				case 49:
					break;
				}
			}
			catch (Exception)
			{
			}
		}

		public GridStateHandler()
		{
		}

		public static GridStateHandler Instance;
	}
}
