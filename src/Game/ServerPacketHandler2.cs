/*
 * Decodes inbound packets registered under code -112. The first payload byte selects a
 * sub-command, and each case reads its fields in a fixed order. The values go into the PlayerStore
 * singleton, a dialog or an actor, and some cases reply at once through ClientSender. Every packet
 * first closes the wait box that ClientSender.SendPacket opens after each send. All reads advance
 * one payload stream, so a case must consume every field it receives, even ignored ones, before
 * reading the next. Cases 16 to 18 resend the id that case 12 last stored.
 */
using System;
using App.Core;
using App.Dialogs;
using App.Localization;
using Core;
using Gameplay;
using Network;
using UnityEngine;

namespace Game
{
	/// <summary>
	/// Single handler instance; RegisterHandler installs it in the dispatcher table under code
	/// -112.
	/// </summary>
	public class ServerPacketHandler2 : PacketHandlerBase
	{
		/// <summary>
		/// Creates the instance on the first call and returns that same object on every later call.
		/// </summary>
		public static ServerPacketHandler2 GetInstance()
		{
			if (ServerPacketHandler2.instance != null)
			{
				return ServerPacketHandler2.instance;
			}
			return ServerPacketHandler2.instance = new ServerPacketHandler2();
		}

		/// <summary>
		/// Assigns by key, so calling it again just stores the same singleton at -112 again.
		/// </summary>
		public static void RegisterHandler()
		{
			PacketDispatcher.GetInstance().Handlers[-112] = ServerPacketHandler2.GetInstance();
		}

		/// <summary>
		/// Dispatcher entry point; all decoding happens in HandleServerPacket.
		/// </summary>
		public override void OnPacket(Packet packet) { HandleServerPacket(packet); }
		public void HandleServerPacket(Packet packet)
		{
			// Runs for any -112 packet, unknown sub-commands included, and closes the wait box
			// that ClientSender.SendPacket opened.
			GameScreen.CloseWaitBox();
			// Any exception from a read or a store call ends handling of this packet silently;
			// updates made before the failure stay in place.
			try
			{
				// Sub-command byte; a value with no matching case reads nothing further and
				// changes nothing.
				sbyte subCommand = packet.GetPayload().ReadSignedByte();
				switch (subCommand)
				{
				case 0:
				{
					// A negative count makes the array allocation throw, which the outer catch
					// swallows before any store update.
					short count = packet.GetPayload().ReadInt16();
					short[] values = new short[(int)count];
					for (int i = 0; i < (int)count; i++)
					{
						values[i] = packet.GetPayload().ReadInt16();
					}
					// The values are handed over before Show is called; case 2 uses the reverse
					// order.
					PlayerStore.grm().grq(values);
					PlayerStore.grm().Show();
					break;
				}
				case 1:
				{
					// Fixed group header: every field through memberLimit must be read, even
					// though only one of firstText or secondText is used and the two long values
					// are used only when gof is false.
					int groupId = packet.GetPayload().ReadInt32();
					string groupName = packet.GetPayload().ReadUtf8String();
					string firstText = packet.GetPayload().ReadUtf8String();
					string secondText = packet.GetPayload().ReadUtf8String();
					short icon = packet.GetPayload().ReadInt16();
					string title = packet.GetPayload().ReadUtf8String();
					long firstValue = packet.GetPayload().ReadInt64();
					long secondValue = packet.GetPayload().ReadInt64();
					string status = packet.GetPayload().ReadUtf8String();
					int score = packet.GetPayload().ReadInt32();
					int memberCount = packet.GetPayload().ReadInt32();
					int memberLimit = packet.GetPayload().ReadInt32();
					// The group id is stored and the member list cleared before members are read,
					// so a read failure mid-loop leaves a partial list.
					PlayerStore.grm().gok = groupId;
					PlayerStore.grm().gmb.Clear();
					for (int i = 0; i < memberCount; i++)
					{
						int memberId = packet.GetPayload().ReadInt32();
						string memberName = packet.GetPayload().ReadUtf8String();
						sbyte memberRole = packet.GetPayload().ReadSignedByte();
						long firstTime = packet.GetPayload().ReadInt64();
						long secondTime = packet.GetPayload().ReadInt64();
						long contribution = packet.GetPayload().ReadInt64();
						bool firstFlag = packet.GetPayload().ReadFlag();
						bool secondFlag = packet.GetPayload().ReadBool();
						PlayerStore.grm().gmb.Add(new PlayerStore.oj(memberId, memberName, (byte)memberRole, contribution, firstTime, secondTime, firstFlag, secondFlag));
					}
					// The rank follows the whole member list in the payload, so it can only be
					// read after the loop. It is appended to status between two localized strings,
					// e.g. rank 3 gives status + prefix + "3" + suffix.
					int rank = packet.GetPayload().ReadInt32();
					status = status + StringResources.qzx() + rank.ToString() + StringResources.ovu();
					// With gof set, the short overload gets firstText; otherwise grq is first
					// called with 0 and then the longer overload gets secondText plus both long
					// values.
					if (PlayerStore.grm().gof)
					{
						PlayerStore.grm().grq(groupId, groupName, icon, title, status, memberCount, memberLimit, score, firstText);
					}
					else
					{
						PlayerStore.grm().grq((sbyte)0);
						PlayerStore.grm().grq(groupId, groupName, icon, title, status, memberCount, memberLimit, score, secondText, firstValue, secondValue);
					}
					// Runs over the freshly filled member list before Show is called.
					PlayerStore.oj.gsx(PlayerStore.grm().gmb);
					PlayerStore.grm().Show();
					break;
				}
				case 2:
				{
					// Each entry carries nine fields in exactly this order; the kind byte and the
					// caption are passed along with the finished list.
					sbyte listKind = packet.GetPayload().ReadSignedByte();
					string caption = packet.GetPayload().ReadUtf8String();
					int count = packet.GetPayload().ReadInt32();
					ObjectList entries = new ObjectList();
					for (int i = 0; i < count; i++)
					{
						PlayerStore.pg entry = new PlayerStore.pg();
						entry.gvm = packet.GetPayload().ReadInt32();
						entry.gvn = packet.GetPayload().ReadUtf8String();
						entry.gvo = packet.GetPayload().ReadUtf8String();
						entry.gvr = packet.GetPayload().ReadInt16();
						entry.gvs = packet.GetPayload().ReadInt64();
						entry.gvt = packet.GetPayload().ReadInt64();
						entry.gvp = packet.GetPayload().ReadUtf8String();
						entry.gvu = packet.GetPayload().ReadInt32();
						entry.gvv = packet.GetPayload().ReadInt32();
						entries.Add(entry);
					}
					// Show is called before the list is handed over, the reverse of cases 0 and 1.
					PlayerStore.grm().Show();
					PlayerStore.grm().grq(entries, (byte)listKind, caption);
					break;
				}
				case 25:
				{
					// Mode byte 0 selects a shorter entry record without the gvo, gvs and gvt
					// fields, and the list is always passed with kind 0.
					if (packet.GetPayload().ReadSignedByte() == 0)
					{
						string caption = packet.GetPayload().ReadUtf8String();
						int count = packet.GetPayload().ReadInt32();
						ObjectList entries = new ObjectList();
						for (int i = 0; i < count; i++)
						{
							PlayerStore.pg entry = new PlayerStore.pg();
							entry.gvm = packet.GetPayload().ReadInt32();
							entry.gvn = packet.GetPayload().ReadUtf8String();
							entry.gvr = packet.GetPayload().ReadInt16();
							entry.gvp = packet.GetPayload().ReadUtf8String();
							entry.gvu = packet.GetPayload().ReadInt32();
							entry.gvv = packet.GetPayload().ReadInt32();
							entries.Add(entry);
						}
						PlayerStore.grm().Show();
						PlayerStore.grm().grq(entries, (byte)0, caption);
					}
					else
					{
						// Any other mode byte carries parallel id and name arrays instead of entry
						// objects; count sizes both arrays.
						string caption = packet.GetPayload().ReadUtf8String();
						int count = packet.GetPayload().ReadInt32();
						int[] ids = new int[count];
						string[] names = new string[count];
						for (int i = 0; i < count; i++)
						{
							ids[i] = packet.GetPayload().ReadInt32();
							names[i] = packet.GetPayload().ReadUtf8String();
							Debug.LogError(names[i]);
						}
						// The footer string is present only when marker is not -1; with -1 nothing
						// more is read and the GetString5 default is kept.
						int marker = packet.GetPayload().ReadInt32();
						string footer = StringResources.GetString5();
						if (marker != -1)
						{
							footer = packet.GetPayload().ReadUtf8String();
						}
						PlayerStore.grm().grq(caption, ids, names, footer);
					}
					break;
				}
				case 4:
				{
					// Each entry is an int and two strings; the second string goes through gtv
					// rather than a field assignment.
					int count = packet.GetPayload().ReadInt32();
					ObjectList entries = new ObjectList();
					for (int i = 0; i < count; i++)
					{
						PlayerStore.ox entry = new PlayerStore.ox();
						entry.gtp = packet.GetPayload().ReadInt32();
						entry.gtq = packet.GetPayload().ReadUtf8String();
						entry.gtv(packet.GetPayload().ReadUtf8String());
						entries.Add(entry);
					}
					PlayerStore.grm().grr(entries);
					break;
				}
				case 5:
				case 6:
				{
					// Cases 5 and 6 share one layout; the trailing argument is true only for 5.
					int id = packet.GetPayload().ReadInt32();
					string text = packet.GetPayload().ReadUtf8String();
					PlayerStore.grm().grq(id, text, subCommand == 5);
					break;
				}
				case 7:
					// Carries no payload beyond the sub-command byte.
					PlayerStore.grm().ShowWorld();
					break;
				case 9:
				{
					// A leading int is read and discarded only to reach the title; the dialog call
					// always passes 1 as its third argument.
					packet.GetPayload().ReadInt32();
					string title = packet.GetPayload().ReadUtf8String();
					string text = packet.GetPayload().ReadUtf8String();
					sbyte kind = packet.GetPayload().ReadSignedByte();
					App.Dialogs.Hud.jwj().jwm(title, text, 1, kind);
					break;
				}
				case 11:
				{
					int first = packet.GetPayload().ReadInt32();
					int second = packet.GetPayload().ReadInt32();
					PlayerStore.grm().grr(first, second);
					break;
				}
				case 12:
				{
					// When the flag is set, an int id comes before the byte array; when it is
					// clear, the id is absent from the payload and selectedId stays 0.
					PlayerStore.grm().gog = packet.GetPayload().ReadFlag();
					int selectedId = 0;
					if (PlayerStore.grm().gog)
					{
						selectedId = packet.GetPayload().ReadInt32();
					}
					// goh is replaced by a new array each time, sized by this signed byte count.
					sbyte count = packet.GetPayload().ReadSignedByte();
					PlayerStore.grm().goh = new sbyte[(int)count];
					for (int i = 0; i < (int)count; i++)
					{
						PlayerStore.grm().goh[i] = packet.GetPayload().ReadSignedByte();
					}
					// With the flag set, the id is kept in goj and sent back as sub-command 1.
					// Otherwise goh[0] goes out as sub-command 25, so a zero count throws here and
					// the catch drops the reply.
					if (PlayerStore.grm().gog)
					{
						PlayerStore.grm().goj = selectedId;
						ClientSender.GetInstance().SendIdOne(selectedId);
					}
					else
					{
						ClientSender.GetInstance().SendModeId((int)PlayerStore.grm().goh[0]);
					}
					break;
				}
				case 13:
				{
					// One leading byte is skipped. The first button sends SendLevel(1) through
					// ResetHandler; the second runs NoOpHandler, which does nothing.
					packet.GetPayload().ReadSignedByte();
					string caption = packet.GetPayload().ReadUtf8String();
					GameScreen.MessageBox.Open(caption, new DrawCommand(StringTable.Text004, new ServerPacketHandler2.ResetHandler()), new DrawCommand(StringTable.Text215, new ServerPacketHandler2.NoOpHandler()));
					break;
				}
				case 14:
				{
					string text = packet.GetPayload().ReadUtf8String();
					PlayerStore.grm().grw(text);
					break;
				}
				case 15:
				{
					// Each record is a short, three longs and an int; ShowEntries runs once, after
					// every record is added.
					short count = packet.GetPayload().ReadInt16();
					for (int i = 0; i < (int)count; i++)
					{
						short id = packet.GetPayload().ReadInt16();
						long firstValue = packet.GetPayload().ReadInt64();
						long secondValue = packet.GetPayload().ReadInt64();
						long thirdValue = packet.GetPayload().ReadInt64();
						int amount = packet.GetPayload().ReadInt32();
						PlayerStore.ph.GetInstance().AddEntry(id, firstValue, secondValue, thirdValue, amount);
					}
					PlayerStore.ph.GetInstance().ShowEntries();
					break;
				}
				// No payload is read; each of these resends sub-command 1 with the id that case 12
				// last stored in goj.
				case 16:
				case 17:
				case 18:
					ClientSender.GetInstance().SendIdOne(PlayerStore.grm().goj);
					break;
				case 19:
				{
					// gmn and gmo are replaced with arrays of length count and filled in step with
					// the entries, so index i of each refers to the same record.
					ObjectList entries = new ObjectList();
					short count = packet.GetPayload().ReadInt16();
					PlayerStore.grm().gmn = new string[(int)count];
					PlayerStore.grm().gmo = new short[(int)count];
					for (int i = 0; i < (int)count; i++)
					{
						PlayerStore.grm().gmo[i] = packet.GetPayload().ReadInt16();
						PlayerStore.grm().gmn[i] = packet.GetPayload().ReadUtf8String();
						PlayerStore.pa entry = new PlayerStore.pa();
						entry.gug = packet.GetPayload().ReadUtf8String();
						// Exactly three sub-records follow each entry name. guq receives the ints
						// in the order third, second, first, fourth, not in read order.
						for (int j = 0; j < 3; j++)
						{
							string name = packet.GetPayload().ReadUtf8String();
							int first = packet.GetPayload().ReadInt32();
							int second = packet.GetPayload().ReadInt32();
							int third = packet.GetPayload().ReadInt32();
							int fourth = packet.GetPayload().ReadInt32();
							entry.guq(name, third, second, first, fourth);
						}
						entries.Add(entry);
					}
					// Three strings are written into the existing gox array after all entries;
					// that array is not reallocated.
					for (int i = 0; i < 3; i++)
					{
						PlayerStore.grm().gox[i] = packet.GetPayload().ReadUtf8String();
					}
					PlayerStore.grm().grq(entries);
					// A true bool means five strings follow and gma gets a new array; false sets
					// gma to null and reads nothing more.
					if (packet.GetPayload().ReadBool())
					{
						PlayerStore.grm().gma = new string[5];
						for (int i = 0; i < 5; i++)
						{
							PlayerStore.grm().gma[i] = packet.GetPayload().ReadUtf8String();
						}
					}
					else
					{
						PlayerStore.grm().gma = null;
					}
					break;
				}
				case 20:
				{
					// Replaces only gmo with a new array and leaves gmn as case 19 set it.
					short count = packet.GetPayload().ReadInt16();
					PlayerStore.grm().gmo = new short[(int)count];
					for (int i = 0; i < (int)count; i++)
					{
						PlayerStore.grm().gmo[i] = packet.GetPayload().ReadInt16();
					}
					break;
				}
				case 21:
				{
					short id = packet.GetPayload().ReadInt16();
					sbyte kind = packet.GetPayload().ReadSignedByte();
					sbyte state = packet.GetPayload().ReadSignedByte();
					ObjectList rows = new ObjectList();
					// gme and gpc are reset before either branch, so a state of 0 still clears
					// them.
					PlayerStore.grm().gme = new ObjectList();
					PlayerStore.grm().gpc = 0;
					// A non-zero state brings two ints and rows of teamId, name and points. gpc
					// takes the points of the row whose teamId matches the local connection's
					// Team, and stays 0 if no row matches.
					if (state != 0)
					{
						int firstValue = packet.GetPayload().ReadInt32();
						int secondValue = packet.GetPayload().ReadInt32();
						short count = packet.GetPayload().ReadInt16();
						string[][] table = new string[(int)count][];
						for (int i = 0; i < (int)count; i++)
						{
							int teamId = packet.GetPayload().ReadInt32();
							string name = packet.GetPayload().ReadUtf8String();
							int points = packet.GetPayload().ReadInt32();
							if (GameBootstrap.Connection.Team == teamId)
							{
								PlayerStore.grm().gpc = points;
							}
							// Each row becomes a pair of strings, e.g. name "Red" with 40 points
							// gives {"Red", "40"}.
							table[i] = new string[]
							{
								name,
								string.Concat(points)
							};
						}
						// The whole table is added as one element, so rows holds exactly one item
						// here.
						rows.Add(table);
						PlayerStore.pa.guq((int)id, (int)kind, firstValue, secondValue, rows, state);
					}
					else if (!PlayerStore.grm().gru(GameBootstrap.Connection.Team))
					{
						// With state 0, grv runs only when gru returns false for the local Team.
						PlayerStore.grm().grv(id);
					}
					// The single-argument guq runs on every path of this case, after either
					// branch.
					PlayerStore.pa.guq((int)id);
					break;
				}
				case 22:
				case 23:
				case 24:
				{
					// All three read a short id, and only 22 also skips one byte. Cases 22 and 23
					// reply with sub-command 21 for the same id; 24 sends sub-command 19 and then
					// passes the id to grr.
					short id = packet.GetPayload().ReadInt16();
					if (subCommand == 22)
					{
						packet.GetPayload().ReadSignedByte();
						ClientSender.GetInstance().SendShortValueAlt(id);
					}
					if (subCommand == 23)
					{
						ClientSender.GetInstance().SendShortValueAlt(id);
					}
					if (subCommand == 24)
					{
						ClientSender.GetInstance().SendRefresh();
						PlayerStore.grm().grr(id);
					}
					break;
				}
				case 26:
				{
					int actorId = packet.GetPayload().ReadInt32();
					// The extra byte is present only when this int is non-negative. If no actor is
					// found, the byte is still consumed but nothing changes.
					if (packet.GetPayload().ReadInt32() >= 0)
					{
						sbyte extraKind = packet.GetPayload().ReadSignedByte();
						Actor actor = GameState.ird(actorId);
						if (actor != null)
						{
							actor.ExtraKind = extraKind;
						}
					}
					break;
				}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Set lazily by GetInstance and never cleared in this class.
		/// </summary>
		private static ServerPacketHandler2 instance;

		/// <summary>
		/// Confirm action for case 13: sends sub-command 13 with level 1.
		/// </summary>
		private class ResetHandler : IResettable
		{
			public void Execute()
			{
				ClientSender.GetInstance().SendLevel(1);
			}
		}

		/// <summary>
		/// Cancel action for case 13; Execute has an empty body, so choosing it sends nothing.
		/// </summary>
		private class NoOpHandler : IResettable
		{
			public void Execute()
			{
			}
		}
	}
}
