/*
 * A lazily created singleton that builds outgoing table packets. Each sender writes the room and
 * table ids, then its own fields, and Send hands the packet to session handlers chosen by its code
 * before flushing it. If a write throws, the exception is swallowed and the packet is never sent.
 */
using System;

namespace Network {
	public class PacketSender5 {
		protected static PacketSender5 Instance;

		public static PacketSender5 GetInstance() {
			if (Instance == null) {
				Instance = new PacketSender5();
			}
			return Instance;
		}

		public void Send(Packet packet) {
			Dispatch(packet);
			packet.Flush();
		}

		/// <summary>
		/// Codes in the first set go only to sessionData, codes in the second set go to both
		/// sessions, and every other code goes only to sessionGame, which includes the positive
		/// codes built in this class.
		/// </summary>
		private static void Dispatch(Packet packet) {
			if (packet.Code == -41 || (packet.Code == -44 || packet.Code == -45) || (packet.Code == -46 || packet.Code == -51 || (packet.Code == -80 || packet.Code == -108)) || packet.Code == -109) {
				Main.sessionData.HandleMessage(packet);
			} else if (packet.Code == -27 || packet.Code == -1 || packet.Code == -47 || packet.Code == -79 || packet.Code == -86) {
				Main.sessionData.HandleMessage(packet);
				Main.sessionGame.HandleMessage(packet);
			} else {
				Main.sessionGame.HandleMessage(packet);
			}
		}

		public void SendBattleAction(sbyte roomId, sbyte tableId, sbyte action) {
			Packet packet = new Packet(31);
			try {
				packet.GetBuffer().WriteSByte(roomId);
				packet.GetBuffer().WriteSByte(tableId);
				packet.GetBuffer().WriteSByte(action);
				Send(packet);
			} catch (Exception) { }
		}

		public void SendTarget(sbyte roomId, sbyte tableId) {
			Packet packet = new Packet(113);
			try {
				packet.GetBuffer().WriteSByte(roomId);
				packet.GetBuffer().WriteSByte(tableId);
				Send(packet);
			} catch (Exception) { }
		}

		public void SendFormation(sbyte roomId, sbyte tableId, int[] values, sbyte choice) {
			Packet packet = new Packet(114);
			try {
				packet.GetBuffer().WriteSByte(roomId);
				packet.GetBuffer().WriteSByte(tableId);
				for (int j = 0; j < values.Length; j++) {
					packet.GetBuffer().WriteSByte((sbyte)values[j]);
				}
				packet.GetBuffer().WriteSByte(choice);
				Send(packet);
			} catch (Exception) { }
		}

		/// <summary>
		/// Here the room and table go out as ints. The first ten slots are grouped into runs: each
		/// non-zero kind writes its value byte, and an int -1 marks a change of kind or the end of
		/// a run cut off by kind 0. Kinds {1, 1, 2, 0, ...} write v0, v1, -1, v2, -1, and slots
		/// needs at least ten entries.
		/// </summary>
		public void SendUnitSlots(int roomId, int tableId, Tile[] slots) {
			Packet packet = new Packet(115);
			try {
				packet.GetBuffer().WriteInt(roomId);
				packet.GetBuffer().WriteInt(tableId);
				int lastKind = -1;
				for (int k = 0; k < 10; k++) {
					if (slots[k].kind != 0) {
						if (slots[k].kind != lastKind && lastKind != -1) {
							packet.GetBuffer().WriteInt(-1);
						}
						lastKind = slots[k].kind;
						packet.GetBuffer().WriteSByte(slots[k].value);
					} else if (lastKind != -1) {
						packet.GetBuffer().WriteInt(-1);
						lastKind = -1;
					}
				}
				Send(packet);
			} catch (Exception) { }
		}

		/// <summary>
		/// Entries equal to -1 are skipped, so only real values are written.
		/// </summary>
		public void SendOrder(sbyte roomId, sbyte tableId, int[] values) {
			Packet packet = new Packet(116);
			try {
				packet.GetBuffer().WriteSByte(roomId);
				packet.GetBuffer().WriteSByte(tableId);
				for (int j = 0; j < values.Length; j++) {
					if (values[j] != -1) {
						packet.GetBuffer().WriteSByte((sbyte)values[j]);
					}
				}
				Send(packet);
			} catch (Exception) { }
		}

		/// <summary>
		/// The count byte is written exactly as given, and then up to five moves follow, stopping
		/// at the first -1.
		/// </summary>
		public void SendMoveList(sbyte roomId, sbyte tableId, int[] moves, int count) {
			Packet packet = new Packet(118);
			try {
				packet.GetBuffer().WriteSByte(roomId);
				packet.GetBuffer().WriteSByte(tableId);
				packet.GetBuffer().WriteSByte((sbyte)count);
				for (int j = 0; j < 5; j++) {
					if (moves[j] == -1) {
						break;
					}
					packet.GetBuffer().WriteSByte((sbyte)moves[j]);
				}
				Send(packet);
			} catch (Exception) { }
		}
	}
}
