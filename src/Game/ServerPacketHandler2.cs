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
	public class ServerPacketHandler2 : PacketHandlerBase
	{
		public static ServerPacketHandler2 GetInstance()
		{
			if (ServerPacketHandler2.instance != null)
			{
				return ServerPacketHandler2.instance;
			}
			return ServerPacketHandler2.instance = new ServerPacketHandler2();
		}

		public static void RegisterHandler()
		{
			PacketDispatcher.GetInstance().Handlers[-112] = ServerPacketHandler2.GetInstance();
		}

		public override void OnPacket(Packet packet) { HandleServerPacket(packet); }
		public void HandleServerPacket(Packet packet)
		{
			GameScreen.CloseWaitBox();
			try
			{
				sbyte subCommand = packet.GetPayload().awi();
				switch (subCommand)
				{
				case 0:
				{
					short count = packet.GetPayload().awl();
					short[] values = new short[(int)count];
					for (int i = 0; i < (int)count; i++)
					{
						values[i] = packet.GetPayload().awl();
					}
					PlayerStore.grm().grq(values);
					PlayerStore.grm().Show();
					break;
				}
				case 1:
				{
					int groupId = packet.GetPayload().awn();
					string groupName = packet.GetPayload().awt();
					string firstText = packet.GetPayload().awt();
					string secondText = packet.GetPayload().awt();
					short icon = packet.GetPayload().awl();
					string title = packet.GetPayload().awt();
					long firstValue = packet.GetPayload().awo();
					long secondValue = packet.GetPayload().awo();
					string status = packet.GetPayload().awt();
					int score = packet.GetPayload().awn();
					int memberCount = packet.GetPayload().awn();
					int memberLimit = packet.GetPayload().awn();
					PlayerStore.grm().gok = groupId;
					PlayerStore.grm().gmb.Clear();
					for (int i = 0; i < memberCount; i++)
					{
						int memberId = packet.GetPayload().awn();
						string memberName = packet.GetPayload().awt();
						sbyte memberRole = packet.GetPayload().awi();
						long firstTime = packet.GetPayload().awo();
						long secondTime = packet.GetPayload().awo();
						long contribution = packet.GetPayload().awo();
						bool firstFlag = packet.GetPayload().awq();
						bool secondFlag = packet.GetPayload().awp();
						PlayerStore.grm().gmb.Add(new PlayerStore.oj(memberId, memberName, (byte)memberRole, contribution, firstTime, secondTime, firstFlag, secondFlag));
					}
					int rank = packet.GetPayload().awn();
					status = status + StringResources.qzx() + rank.ToString() + StringResources.ovu();
					if (PlayerStore.grm().gof)
					{
						PlayerStore.grm().grq(groupId, groupName, icon, title, status, memberCount, memberLimit, score, firstText);
					}
					else
					{
						PlayerStore.grm().grq((sbyte)0);
						PlayerStore.grm().grq(groupId, groupName, icon, title, status, memberCount, memberLimit, score, secondText, firstValue, secondValue);
					}
					PlayerStore.oj.gsx(PlayerStore.grm().gmb);
					PlayerStore.grm().Show();
					break;
				}
				case 2:
				{
					sbyte listKind = packet.GetPayload().awi();
					string caption = packet.GetPayload().awt();
					int count = packet.GetPayload().awn();
					ObjectList entries = new ObjectList();
					for (int i = 0; i < count; i++)
					{
						PlayerStore.pg entry = new PlayerStore.pg();
						entry.gvm = packet.GetPayload().awn();
						entry.gvn = packet.GetPayload().awt();
						entry.gvo = packet.GetPayload().awt();
						entry.gvr = packet.GetPayload().awl();
						entry.gvs = packet.GetPayload().awo();
						entry.gvt = packet.GetPayload().awo();
						entry.gvp = packet.GetPayload().awt();
						entry.gvu = packet.GetPayload().awn();
						entry.gvv = packet.GetPayload().awn();
						entries.Add(entry);
					}
					PlayerStore.grm().Show();
					PlayerStore.grm().grq(entries, (byte)listKind, caption);
					break;
				}
				case 25:
				{
					if (packet.GetPayload().awi() == 0)
					{
						string caption = packet.GetPayload().awt();
						int count = packet.GetPayload().awn();
						ObjectList entries = new ObjectList();
						for (int i = 0; i < count; i++)
						{
							PlayerStore.pg entry = new PlayerStore.pg();
							entry.gvm = packet.GetPayload().awn();
							entry.gvn = packet.GetPayload().awt();
							entry.gvr = packet.GetPayload().awl();
							entry.gvp = packet.GetPayload().awt();
							entry.gvu = packet.GetPayload().awn();
							entry.gvv = packet.GetPayload().awn();
							entries.Add(entry);
						}
						PlayerStore.grm().Show();
						PlayerStore.grm().grq(entries, (byte)0, caption);
					}
					else
					{
						string caption = packet.GetPayload().awt();
						int count = packet.GetPayload().awn();
						int[] ids = new int[count];
						string[] names = new string[count];
						for (int i = 0; i < count; i++)
						{
							ids[i] = packet.GetPayload().awn();
							names[i] = packet.GetPayload().awt();
							Debug.LogError(names[i]);
						}
						int marker = packet.GetPayload().awn();
						string footer = StringResources.GetString5();
						if (marker != -1)
						{
							footer = packet.GetPayload().awt();
						}
						PlayerStore.grm().grq(caption, ids, names, footer);
					}
					break;
				}
				case 4:
				{
					int count = packet.GetPayload().awn();
					ObjectList entries = new ObjectList();
					for (int i = 0; i < count; i++)
					{
						PlayerStore.ox entry = new PlayerStore.ox();
						entry.gtp = packet.GetPayload().awn();
						entry.gtq = packet.GetPayload().awt();
						entry.gtv(packet.GetPayload().awt());
						entries.Add(entry);
					}
					PlayerStore.grm().grr(entries);
					break;
				}
				case 5:
				case 6:
				{
					int id = packet.GetPayload().awn();
					string text = packet.GetPayload().awt();
					PlayerStore.grm().grq(id, text, subCommand == 5);
					break;
				}
				case 7:
					PlayerStore.grm().__nabfbd10daf8965c8860b3582();
					break;
				case 9:
				{
					packet.GetPayload().awn();
					string title = packet.GetPayload().awt();
					string text = packet.GetPayload().awt();
					sbyte kind = packet.GetPayload().awi();
					App.Dialogs.Hud.jwj().jwm(title, text, 1, kind);
					break;
				}
				case 11:
				{
					int first = packet.GetPayload().awn();
					int second = packet.GetPayload().awn();
					PlayerStore.grm().grr(first, second);
					break;
				}
				case 12:
				{
					PlayerStore.grm().gog = packet.GetPayload().awq();
					int selectedId = 0;
					if (PlayerStore.grm().gog)
					{
						selectedId = packet.GetPayload().awn();
					}
					sbyte count = packet.GetPayload().awi();
					PlayerStore.grm().goh = new sbyte[(int)count];
					for (int i = 0; i < (int)count; i++)
					{
						PlayerStore.grm().goh[i] = packet.GetPayload().awi();
					}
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
					packet.GetPayload().awi();
					string caption = packet.GetPayload().awt();
					GameScreen.MessageBox.kds(caption, new DrawCommand(StringTable.Text004, new ServerPacketHandler2.ResetHandler()), new DrawCommand(StringTable.Text215, new ServerPacketHandler2.NoOpHandler()));
					break;
				}
				case 14:
				{
					string text = packet.GetPayload().awt();
					PlayerStore.grm().grw(text);
					break;
				}
				case 15:
				{
					short count = packet.GetPayload().awl();
					for (int i = 0; i < (int)count; i++)
					{
						short id = packet.GetPayload().awl();
						long firstValue = packet.GetPayload().awo();
						long secondValue = packet.GetPayload().awo();
						long thirdValue = packet.GetPayload().awo();
						int amount = packet.GetPayload().awn();
						PlayerStore.ph.gxa().gxb(id, firstValue, secondValue, thirdValue, amount);
					}
					PlayerStore.ph.gxa().__n5b09f1760f9afd982528ff0e();
					break;
				}
				case 16:
				case 17:
				case 18:
					ClientSender.GetInstance().SendIdOne(PlayerStore.grm().goj);
					break;
				case 19:
				{
					ObjectList entries = new ObjectList();
					short count = packet.GetPayload().awl();
					PlayerStore.grm().gmn = new string[(int)count];
					PlayerStore.grm().gmo = new short[(int)count];
					for (int i = 0; i < (int)count; i++)
					{
						PlayerStore.grm().gmo[i] = packet.GetPayload().awl();
						PlayerStore.grm().gmn[i] = packet.GetPayload().awt();
						PlayerStore.pa entry = new PlayerStore.pa();
						entry.gug = packet.GetPayload().awt();
						for (int j = 0; j < 3; j++)
						{
							string name = packet.GetPayload().awt();
							int first = packet.GetPayload().awn();
							int second = packet.GetPayload().awn();
							int third = packet.GetPayload().awn();
							int fourth = packet.GetPayload().awn();
							entry.guq(name, third, second, first, fourth);
						}
						entries.Add(entry);
					}
					for (int i = 0; i < 3; i++)
					{
						PlayerStore.grm().gox[i] = packet.GetPayload().awt();
					}
					PlayerStore.grm().grq(entries);
					if (packet.GetPayload().awp())
					{
						PlayerStore.grm().gma = new string[5];
						for (int i = 0; i < 5; i++)
						{
							PlayerStore.grm().gma[i] = packet.GetPayload().awt();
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
					short count = packet.GetPayload().awl();
					PlayerStore.grm().gmo = new short[(int)count];
					for (int i = 0; i < (int)count; i++)
					{
						PlayerStore.grm().gmo[i] = packet.GetPayload().awl();
					}
					break;
				}
				case 21:
				{
					short id = packet.GetPayload().awl();
					sbyte kind = packet.GetPayload().awi();
					sbyte state = packet.GetPayload().awi();
					ObjectList rows = new ObjectList();
					PlayerStore.grm().gme = new ObjectList();
					PlayerStore.grm().gpc = 0;
					if (state != 0)
					{
						int firstValue = packet.GetPayload().awn();
						int secondValue = packet.GetPayload().awn();
						short count = packet.GetPayload().awl();
						string[][] table = new string[(int)count][];
						for (int i = 0; i < (int)count; i++)
						{
							int teamId = packet.GetPayload().awn();
							string name = packet.GetPayload().awt();
							int points = packet.GetPayload().awn();
							if (GameBootstrap.Connection.Team == teamId)
							{
								PlayerStore.grm().gpc = points;
							}
							table[i] = new string[]
							{
								name,
								string.Concat(points)
							};
						}
						rows.Add(table);
						PlayerStore.pa.guq((int)id, (int)kind, firstValue, secondValue, rows, state);
					}
					else if (!PlayerStore.grm().gru(GameBootstrap.Connection.Team))
					{
						PlayerStore.grm().grv(id);
					}
					PlayerStore.pa.guq((int)id);
					break;
				}
				case 22:
				case 23:
				case 24:
				{
					short id = packet.GetPayload().awl();
					if (subCommand == 22)
					{
						packet.GetPayload().awi();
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
					int actorId = packet.GetPayload().awn();
					if (packet.GetPayload().awn() >= 0)
					{
						sbyte extraKind = packet.GetPayload().awi();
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

		private static ServerPacketHandler2 instance;

		private class ResetHandler : IResettable
		{
			public void Execute()
			{
				ClientSender.GetInstance().SendLevel(1);
			}
		}

		private class NoOpHandler : IResettable
		{
			public void Execute()
			{
			}
		}
	}
}
