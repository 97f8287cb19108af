/*
 * Handles the match-board sub-messages that GameMessageRouter forwards under kind 1. Those
 * messages cover entering two players, switching turns, placing cards, requesting a match and
 * changing level. GameMessageRouter has already read its own byte, so the kind read here is the
 * next one. Most cases close overlays after updating the MatchBoard instance, and any exception
 * drops the message.
 */
using System;
namespace Network
{
	public class WorldUpdateHandler
	{
		public static WorldUpdateHandler instance;
		public static WorldUpdateHandler GetInstance()
		{
			if (instance != null)
			{
				return instance;
			}
			return instance = new WorldUpdateHandler();
		}
		public void Handle(Packet packet)
		{
			try
			{
				sbyte kind = packet.GetPayload().ReadSByte();
				switch (kind)
				{
				case 0:
					Game.Screens.MatchBoard.GetInstance3().Clear();
					// Both slots are filled from ReadObject, which returns null for a team of -1,
					// so Enter may receive null.
					for (int slot = 0; slot < 2; slot++)
					{
						Gameplay.Actor actor = App.Core.SceneUpdateHandler.ReadObject(packet);
						Game.Screens.MatchBoard.GetInstance3().Enter(actor, 0, 0, false, slot);
					}
					// After both players are in, this sends a request with the value 8 and records
					// the pending scene as the previous mode.
					PacketSender4.GetInstance().SendIntR(8);
					App.Dialogs.MainScene.previousSceneMode = App.Dialogs.MainScene.pendingSceneId;
					Core.GameScreen.CloseOverlays();
					break;
				case 1:
				{
					// A byte of 0 means the first side.
					bool isFirst = packet.GetPayload().ReadSByte() == 0;
					sbyte turn = packet.GetPayload().ReadSByte();
					Game.Screens.MatchBoard.GetInstance3().SwitchTurn(isFirst, (int)turn);
					Core.GameScreen.CloseOverlays();
					break;
				}
				case 2:
				{
					sbyte card = packet.GetPayload().ReadSByte();
					int position = packet.GetPayload().ReadInt();
					// The && stops early, so the flag is read only when the byte before it is 1;
					// the pair data is present only when both are true.
					if (packet.GetPayload().ReadSByte() == 1 && packet.GetPayload().ReadBool())
					{
						sbyte pairCard = packet.GetPayload().ReadSByte();
						// This int is read only to skip it.
						packet.GetPayload().ReadInt();
						int firstTarget = packet.GetPayload().ReadInt();
						int secondTarget = packet.GetPayload().ReadInt();
						Game.Screens.MatchBoard.GetInstance3().ConfirmPair(card, pairCard);
						Game.Screens.MatchBoard.GetInstance3().SetTargets(firstTarget, secondTarget);
					}
					// The card is placed whether or not a pair came with it.
					Game.Screens.MatchBoard.GetInstance3().PlaceCard((int)card, position);
					Core.GameScreen.CloseOverlays();
					break;
				}
				case 3:
				{
					bool isFirst = packet.GetPayload().ReadSByte() == 0;
					// A turn of -1 is passed because this message carries no turn number.
					Game.Screens.MatchBoard.GetInstance3().SwitchTurn(isFirst, -1);
					Core.GameScreen.CloseOverlays();
					break;
				}
				case 4:
				{
					sbyte mode = packet.GetPayload().ReadSByte();
					int firstId = packet.GetPayload().ReadInt();
					int secondId = packet.GetPayload().ReadInt();
					// This stays -1 when the payload ends after the two ids.
					short extra = -1;
					if (packet.GetPayload().Available() > 0)
					{
						extra = packet.GetPayload().ReadShort();
					}
					Game.Screens.MatchBoard.GetInstance3().RequestMatch((int)mode, firstId, secondId, extra);
					break;
				}
				case 5:
				case 6:
				{
					// Kind 6 carries no byte and takes the level from the connection's team; kind
					// 5 reads it from the packet.
					int level = ((kind == 6) ? Game.GameBootstrap.Connection.Team : packet.GetPayload().ReadSByte());
					Game.Screens.MatchBoard.GetInstance3().HandleLevelChange(level);
					Core.GameScreen.CloseOverlays();
					break;
				}
				}
			}
			catch (System.Exception)
			{
			}
		}
	}
}
