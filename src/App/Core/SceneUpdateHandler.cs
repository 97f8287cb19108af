/*
 * Decodes scene and battle messages by packet code and forwards the read fields to MainScene,
 * BattleScreen, ItemCatalog or PacketDispatcher. Register makes the shared Instance the
 * dispatcher's fallback, and ServerPacketHandler calls it when a level loads, so later unrouted
 * packets arrive here. Each case reads its fields in a fixed order, and that order is the wire
 * layout. HandleAddObject and ReadObject share one actor layout: the first puts the actor into the
 * scene, while the second returns it to WorldUpdateHandler. Any exception stops the current
 * message, which is then dropped.
 */
using System;
using Core;
namespace App.Core
{
	using Network;
	public class SceneUpdateHandler : PacketHandlerBase
	{
		public static SceneUpdateHandler Instance;
		/// <summary>
		/// The handler is created only on the first call; every call re-points the fallback, so
		/// this also undoes a later Register from another handler.
		/// </summary>
		public static void Register()
		{
			if (Instance == null)
			{
				Instance = new SceneUpdateHandler();
			}
			PacketDispatcher.GetInstance().Fallback = Instance;
		}
		public override void OnPacket(Packet packet) { Handle(packet); }
		public new void Handle(Packet packet)
		{
			try
			{
				// Unknown codes fall through the switch and are ignored.
				switch (packet.Code)
				{
				case -111:
				{
					int entryId = packet.GetPayload().ReadInt();
					sbyte result = packet.GetPayload().ReadSByte();
					sbyte rank = packet.GetPayload().ReadSByte();
					int reward = packet.GetPayload().ReadInt();
					short bonus = packet.GetPayload().ReadShort();
					App.Dialogs.BattleScreen.GetInstance().ShowResult(entryId, result, rank, reward, bonus);
					break;
				}
				case 81:
					HandleAddObject(packet);
					break;
				// a zone on the map (a building or stand the player taps for its menu)
				case 86:
					ItemCatalog.OnZoneAdded(packet);
					break;
				case 84:
					PacketDispatcher.HandleCounterUpdate(packet);
					break;
				case 85:
					PacketDispatcher.HandleNamedUpdate(packet);
					break;
				case 83:
				{
					int objectId = packet.GetPayload().ReadInt();
					App.Dialogs.MainScene.GetInstance().RemoveObject(objectId);
					break;
				}
				case 87:
				{
					int objectId = packet.GetPayload().ReadInt();
					sbyte value = packet.GetPayload().ReadSByte();
					short extendedValue = (short)value;
					// The trailing short is optional. For example, a byte of 5 with nothing after
					// it gives 5, while a byte of 5 followed by a short of 300 passes 300.
					if (packet.GetPayload().Available() > 0)
					{
						extendedValue = packet.GetPayload().ReadShort();
					}
					App.Dialogs.MainScene.GetInstance().OnPointer(objectId, (int)((value == extendedValue) ? value : extendedValue));
					break;
				}
				case 88:
				{
					int objectId = packet.GetPayload().ReadInt();
					int ownerId = packet.GetPayload().ReadInt();
					short iconId = packet.GetPayload().ReadShort();
					// This text is kept only when the icon id is not -1; with -1 the packet
					// carries its own title right after the icon.
					string title = App.Localization.StringResources.GetString5();
					if (iconId == -1)
					{
						title = packet.GetPayload().ReadUTF();
					}
					int amount = packet.GetPayload().ReadInt();
					sbyte state = packet.GetPayload().ReadSByte();
					int firstValue = packet.GetPayload().ReadInt();
					int secondValue = packet.GetPayload().ReadInt();
					int thirdValue = packet.GetPayload().ReadInt();
					App.Dialogs.MainScene.GetInstance().ShowObjectDetails(objectId, ownerId, (int)iconId, title, amount, (int)state, firstValue, secondValue, thirdValue);
					break;
				}
				case 89:
				{
					int objectId = packet.GetPayload().ReadInt();
					int ownerId = packet.GetPayload().ReadInt();
					short iconId = packet.GetPayload().ReadShort();
					string title = App.Localization.StringResources.GetString5();
					int frame = 0;
					// Either a title or a frame follows the icon, never both, so the frame stays 0
					// whenever the title is sent.
					if (iconId == -1)
					{
						title = packet.GetPayload().ReadUTF();
					}
					else
					{
						frame = packet.GetPayload().ReadShort();
					}
					App.Dialogs.MainScene.GetInstance().ShowObjectLabel(objectId, ownerId, (int)iconId, title, frame);
					break;
				}
				case 90:
				{
					// A negative count makes the array allocation throw, and the outer catch drops
					// the message; each entry is widened from a signed byte.
					sbyte count = packet.GetPayload().ReadSByte();
					int[] order = new int[count];
					for (int idx = 0; idx < count; idx++)
					{
						order[idx] = packet.GetPayload().ReadSByte();
					}
					App.Dialogs.MainScene.GetInstance().SetObjectOrder(order);
					// Overlays close only after the new order has been applied.
					GameScreen.CloseOverlays();
					break;
				}
				case 41:
				{
					int entryId = packet.GetPayload().ReadInt();
					App.Dialogs.BattleScreen.GetInstance().ShowEntry(entryId);
					break;
				}
				case 43:
				{
					int entryId = packet.GetPayload().ReadInt();
					short score = packet.GetPayload().ReadShort();
					App.Dialogs.BattleScreen.GetInstance().EndRound(entryId, (int)score);
					break;
				}
				case 44:
				{
					int entryId = packet.GetPayload().ReadInt();
					App.Dialogs.BattleScreen.GetInstance().CloseEntry(entryId);
					break;
				}
				case 79:
				{
					int entryId = packet.GetPayload().ReadInt();
					int round = packet.GetPayload().ReadShort();
					short duration = packet.GetPayload().ReadShort();
					sbyte chunkCount = packet.GetPayload().ReadSByte();
					sbyte[][] chunks = new sbyte[chunkCount][];
					for (int idx = 0; idx < chunkCount; idx++)
					{
						int length = packet.GetPayload().ReadInt();
						// The length is checked against the unread bytes before allocating, so a
						// bad length throws an IOException, the outer catch drops the packet and
						// no round starts.
						if (length < 0 || length > packet.GetPayload().Available())
						{
							throw new System.IO.IOException();
						}
						chunks[idx] = new sbyte[length];
						packet.GetPayload().ReadFully(ref chunks[idx]);
					}
					// This stays null when the payload ends after the main chunks, so StartRound
					// must accept a missing extra set.
					sbyte[][] extraChunks = null;
					if (packet.GetPayload().Available() > 0)
					{
						sbyte extraCount = packet.GetPayload().ReadSByte();
						extraChunks = new sbyte[extraCount][];
						for (int idx = 0; idx < extraCount; idx++)
						{
							int length = packet.GetPayload().ReadInt();
							if (length < 0 || length > packet.GetPayload().Available())
							{
								throw new System.IO.IOException();
							}
							extraChunks[idx] = new sbyte[length];
							packet.GetPayload().ReadFully(ref extraChunks[idx]);
						}
					}
					App.Dialogs.BattleScreen.GetInstance().StartRound(entryId, round, duration, chunks, extraChunks);
					break;
				}
				case 45:
				{
					bool accepted = packet.GetPayload().ReadBoolean();
					string message = App.Localization.StringResources.GetString5();
					if (!accepted)
					{
						message = packet.GetPayload().ReadUTF();
					}
					App.Dialogs.BattleScreen.GetInstance().ShowConfirm(accepted, message);
					break;
				}
				case 46:
				{
					int entryId = packet.GetPayload().ReadInt();
					int panel = packet.GetPayload().ReadSByte();
					App.Dialogs.BattleScreen.GetInstance().SpawnPanel(entryId, panel);
					break;
				}
				case 92:
					// The optional short is read only to consume it; nothing is done with either
					// value.
					if (packet.GetPayload().ReadBoolean())
					{
						packet.GetPayload().ReadShort();
					}
					break;
				case 93:
				{
					int objectId = packet.GetPayload().ReadInt();
					int position = packet.GetPayload().ReadInt();
					App.Dialogs.MainScene.GetInstance().MoveObject(objectId, position);
					break;
				}
				}
			}
			catch (System.Exception)
			{
			}
		}
		/// <summary>
		/// Reads an actor in the shared layout and adds it to the scene unless ItemCatalog marks
		/// its label hidden. The order is: team, name, item ids, position, layer, badge, extra
		/// kind, secondary item, dead flag, spacing, held and back items, an optional overlay item,
		/// then placed effects.
		/// </summary>
		public static void HandleAddObject(Packet packet)
		{
			Gameplay.Actor actor = new Gameplay.Actor();
			actor.Team = packet.GetPayload().ReadInt();
			actor.SetName(packet.GetPayload().ReadUTF());
			sbyte itemCount = packet.GetPayload().ReadSByte();
			for (int idx = 0; idx < itemCount; idx++)
			{
				short itemId = packet.GetPayload().ReadShort();
				// Item ids that Lookup maps to -5 are skipped, so the actor gets fewer items than
				// the count says.
				if (ItemCatalog.Lookup(itemId) != -5)
				{
					actor.AddItem(new Item(ItemCatalog.Lookup(itemId)));
				}
			}
			actor.X = packet.GetPayload().ReadShort();
			actor.Y = packet.GetPayload().ReadShort();
			actor.Layer = packet.GetPayload().ReadSByte();
			actor.BadgeFrame = packet.GetPayload().ReadSByte();
			actor.ExtraKind = packet.GetPayload().ReadSByte();
			actor.SecondaryItem = packet.GetPayload().ReadShort();
			actor.IsDead = (packet.GetPayload().ReadSByte() == 1);
			// The wire byte is inverted against 100: for example, 30 gives a spacing of 70.
			actor.Spacing = (sbyte)(100 - packet.GetPayload().ReadSByte());
			actor.HeldItem = packet.GetPayload().ReadShort();
			actor.BackItem = packet.GetPayload().ReadShort();
			// This test is true whenever any byte remains, including the effect count that
			// follows, so the sender has to include the overlay short whenever effects come after
			// it.
			if (packet.GetPayload().Available() > 0)
			{
				actor.OverlayItem = packet.GetPayload().ReadShort();
			}
			sbyte effectCount = packet.GetPayload().ReadSByte();
			actor.Items.Clear();
			for (int idx = 0; idx < effectCount; idx++)
			{
				short effectId = packet.GetPayload().ReadShort();
				sbyte column = packet.GetPayload().ReadSByte();
				sbyte row = packet.GetPayload().ReadSByte();
				// Each effect is placed at its column and row with 0 as the second argument.
				actor.Place(effectId, 0, (int)column, (int)row);
			}
			if (!ItemCatalog.IsHidden(actor.Label))
			{
				App.Dialogs.MainScene.GetInstance().AddActor(actor);
			}
			// Sorting runs for hidden actors too, after the scene may already hold the actor.
			actor.SortItems();
		}
		/// <summary>
		/// Uses the same layout as HandleAddObject but returns the actor instead of adding it. A
		/// team of -1 ends the read early and returns null, so callers must handle null.
		/// </summary>
		public static Gameplay.Actor ReadObject(Packet packet)
		{
			Gameplay.Actor actor = new Gameplay.Actor();
			actor.Team = packet.GetPayload().ReadInt();
			if (actor.Team == -1)
			{
				return null;
			}
			actor.SetName(packet.GetPayload().ReadUTF());
			sbyte itemCount = packet.GetPayload().ReadSByte();
			for (int idx = 0; idx < itemCount; idx++)
			{
				short itemId = packet.GetPayload().ReadShort();
				if (ItemCatalog.Lookup(itemId) != -5)
				{
					actor.AddItem(new Item(ItemCatalog.Lookup(itemId)));
				}
			}
			actor.X = packet.GetPayload().ReadShort();
			actor.Y = packet.GetPayload().ReadShort();
			actor.Layer = packet.GetPayload().ReadSByte();
			actor.BadgeFrame = packet.GetPayload().ReadSByte();
			actor.ExtraKind = packet.GetPayload().ReadSByte();
			actor.SecondaryItem = packet.GetPayload().ReadShort();
			actor.IsDead = (packet.GetPayload().ReadSByte() == 1);
			actor.Spacing = (sbyte)(100 - packet.GetPayload().ReadSByte());
			actor.HeldItem = packet.GetPayload().ReadShort();
			actor.BackItem = packet.GetPayload().ReadShort();
			if (packet.GetPayload().Available() > 0)
			{
				actor.OverlayItem = packet.GetPayload().ReadShort();
			}
			sbyte effectCount = packet.GetPayload().ReadSByte();
			actor.Items.Clear();
			for (int idx = 0; idx < effectCount; idx++)
			{
				short effectId = packet.GetPayload().ReadShort();
				sbyte column = packet.GetPayload().ReadSByte();
				sbyte row = packet.GetPayload().ReadSByte();
				actor.Place(effectId, 0, (int)column, (int)row);
			}
			return actor;
		}
		private class DelayedRequest : IResettable
		{
			/// <summary>
			/// Sends a location request for area 21, zone 0 and the current map tile.
			/// </summary>
			public void Execute()
			{
				NetworkSender.GetInstance().SendLocation(21, 0);
			}
		}
	}
}
