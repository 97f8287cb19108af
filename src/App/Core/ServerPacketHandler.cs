/*
 * Decodes level-screen messages by packet code: tile labels, a whole level with its units, load
 * errors, unit removals, menu results, visitable players, level data and a text prompt. Most cases
 * pass the read values to the LevelScreen instance. Loading a level (-55) first makes
 * SceneUpdateHandler the dispatcher's fallback, so messages that come after it go there. Code 81
 * reuses SceneUpdateHandler's actor reader, and the counter and named updates go to
 * PacketDispatcher. Exceptions drop the current message.
 */
using System;
using Core;
using Gameplay;
namespace App.Core
{
	using Network;
	public class ServerPacketHandler : PacketHandlerBase
	{
		public new static void Register()
		{
			// The instance is created by a static field initializer, so it is already set here.
			PacketDispatcher.GetInstance().Fallback = instance;
		}
		public override void OnPacket(Packet packet) { Handle(packet); }
		public new void Handle(Packet packet)
		{
			try
			{
				switch (packet.Code)
				{
				case -13:
				{
					// A negative count makes the allocation throw, and the whole label list is
					// dropped.
					short count = packet.GetPayload().ReadShort();
					LabelInfo[] labels = new LabelInfo[count];
					for (int idx = 0; idx < count; idx++)
					{
						labels[idx] = new LabelInfo();
						labels[idx].Text = packet.GetPayload().ReadUTF();
						labels[idx].X = packet.GetPayload().ReadInt();
						labels[idx].Y = packet.GetPayload().ReadInt();
					}
					App.Dialogs.LevelScreen.GetInstance().SetTileTypes(labels);
					break;
				}
				case -55:
				{
					sbyte levelId = packet.GetPayload().ReadSByte();
					int levelKind = packet.GetPayload().ReadInt();
					short tileCount = packet.GetPayload().ReadShort();
					short[] tiles = new short[tileCount];
					for (int idx = 0; idx < tileCount; idx++)
					{
						// Each tile is sent as a signed byte and widened into the short array.
						tiles[idx] = packet.GetPayload().ReadSByte();
					}
					sbyte mode = packet.GetPayload().ReadSByte();
					ObjectList units = new ObjectList();
					short unitCount = packet.GetPayload().ReadShort();
					for (int idx = 0; idx < unitCount; idx++)
					{
						MapObject unit = new MapObject();
						unit.TypeId = packet.GetPayload().ReadShort();
						// Unit coordinates come in tile units and are scaled by 24 pixels, so a
						// byte of 3 places the unit and its origin at 72.
						unit.X = unit.OriginX = packet.GetPayload().ReadSByte() * 24;
						unit.Y = unit.OriginY = packet.GetPayload().ReadSByte() * 24;
						unit.Tint = packet.GetPayload().ReadSByte();
						units.Add(unit);
					}
					ObjectList markers = PacketDispatcher.ReadUnitList(packet);
					// The fallback switches before LoadLevel runs, so scene messages handled
					// during or after the load go to SceneUpdateHandler.
					SceneUpdateHandler.Register();
					App.Dialogs.LevelScreen.GetInstance().LoadLevel(levelId, levelKind, tiles, mode, units, markers);
					break;
				}
				case -16:
				{
					short errorCode = packet.GetPayload().ReadShort();
					string message = packet.GetPayload().ReadUTF();
					App.Dialogs.LevelScreen.GetInstance().ShowLoadError(errorCode, message);
					break;
				}
				case -54:
				{
					MapObject unit = new MapObject();
					unit.TypeId = packet.GetPayload().ReadShort();
					// Here X and Y keep the raw byte values; RemoveUnit receives them unscaled.
					unit.X = packet.GetPayload().ReadSByte();
					unit.Y = packet.GetPayload().ReadSByte();
					App.Dialogs.LevelScreen.GetInstance().RemoveUnit(unit);
					break;
				}
				case -53:
				{
					// Choice 0 carries a value and an option; any other choice carries an actor
					// list. For choice 0 the actor list is null, and otherwise option stays -1 and
					// value stays 0.
					int choice = packet.GetPayload().ReadSByte();
					int option = -1;
					short value = 0;
					ObjectList actors = null;
					if (choice == 0)
					{
						value = packet.GetPayload().ReadShort();
						option = packet.GetPayload().ReadSByte();
					}
					else
					{
						actors = new ObjectList();
						short actorCount = packet.GetPayload().ReadShort();
						for (int idx = 0; idx < actorCount; idx++)
						{
							Actor actor = new Actor();
							actor.Team = packet.GetPayload().ReadInt();
							actor.PendingAction = packet.GetPayload().ReadSByte();
							actors.Add(actor);
						}
					}
					App.Dialogs.LevelScreen.GetInstance().ApplyMenuResult(choice, option, value, actors);
					break;
				}
				// the players whose houses can be visited (the answer to -48, LevelScreen.ReturnToLevelList): [short n][n x (int player, utf name)];
				// their houses' kinds come with -53 [1]
				case -48:
				{
					// The previous list is replaced rather than extended, and ifw is set even when
					// the count is zero.
					App.Dialogs.Resources2.ifs = new ObjectList();
					for (short count = packet.GetPayload().ReadShort(); count > 0; count--)
					{
						Actor actor = new Actor();
						actor.Team = packet.GetPayload().ReadInt();
						actor.SetName(packet.GetPayload().ReadUTF());
						App.Dialogs.Resources2.ifs.Add(actor);
					}
					App.Dialogs.Resources2.ifw = true;
					// The return to the level list happens only when ifu is 2, and ifu is reset so
					// that a later -48 does not repeat it.
					if (App.Dialogs.Resources2.ifu == 2)
					{
						App.Dialogs.Resources2.ifu = 0;
						App.Dialogs.LevelScreen.GetInstance().ReturnToLevelList();
					}
					break;
				}
				case -73:
				{
					int levelId = packet.GetPayload().ReadShort();
					int dataLength = packet.GetPayload().ReadInt();
					// The length is checked against the unread bytes before allocating, so a bad
					// length drops the packet instead of saving partial data.
					if (dataLength < 0 || dataLength > packet.GetPayload().Available())
					{
						throw new System.IO.IOException();
					}
					sbyte[] data = new sbyte[dataLength];
					packet.GetPayload().ReadFully(ref data);
					App.Dialogs.LevelScreen.GetInstance().SaveLevelData(data, levelId);
					break;
				}
				case 56:
					PacketDispatcher.HandleCounterUpdate(packet);
					break;
				case -75:
				{
					int commandId = packet.GetPayload().ReadInt();
					// The server's command id travels with the callback, so the entered text is
					// sent back tagged with the request it answers.
					TouchKeyboard.Open(StringTable.InputPrompt, TouchKeyboard.MultilineMode, App.Localization.StringResources.GetString5(), new MessageCallback(commandId), false);
					break;
				}
				case 81:
					SceneUpdateHandler.HandleAddObject(packet);
					break;
				case 84:
					PacketDispatcher.HandleCounterUpdate(packet);
					break;
				case 85:
					PacketDispatcher.HandleNamedUpdate(packet);
					break;
				case 77:
					PacketDispatcher.HandleNamedUpdate(packet);
					break;
				}
			}
			catch (System.Exception)
			{
			}
		}
		/// <summary>
		/// A static initializer creates this before any static member runs.
		/// </summary>
		private static ServerPacketHandler instance = new ServerPacketHandler();
		private class MessageCallback : IMessageSink
		{
			private int commandId;
			public MessageCallback(int commandId)
			{
				this.commandId = commandId;
			}
			/// <summary>
			/// Sends the typed text with the stored command id, then closes overlays.
			/// </summary>
			public void Invoke(string text)
			{
				PacketSender.GetInstance().SendTextCommand(text, commandId, 1);
				GameScreen.CloseOverlays();
			}
		}
	}
}
