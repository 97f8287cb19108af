/*
 * Builds and sends client request packets through one lazily created NetworkSender. Transmit
 * routes each packet with Dispatch and then flushes it. Each Send method writes its fields in a
 * fixed order under its own packet code, and most swallow IOException or every exception. SendChat
 * also keeps the recent-chat list and chat timing on the EventBus. The routing table in Dispatch
 * is repeated in PacketRouter and PacketSenderBase, so all three copies must change together.
 */
using System;
using App.Core;
namespace Network
{
	public class NetworkSender
	{
		protected static NetworkSender instance;
		public static NetworkSender GetInstance()
		{
			if (instance == null)
			{
				instance = new NetworkSender();
			}
			return instance;
		}
		public void Transmit(Packet packet)
		{
			Dispatch(packet);
			packet.Flush();
		}
		private static void Dispatch(Packet packet)
		{
			// These eight codes go only to the data session.
			if (packet.Code == -41 || packet.Code == -44 || packet.Code == -45 || packet.Code == -46 || packet.Code == -51 || packet.Code == -80 || packet.Code == -108 || packet.Code == -109)
			{
				Main.sessionData.HandleMessage(packet);
				return;
			}
			// These five codes go to the data session first and then to the game session; every
			// other code goes only to the game session.
			if (packet.Code == -27 || packet.Code == -1 || packet.Code == -47 || packet.Code == -79 || packet.Code == -86)
			{
				Main.sessionData.HandleMessage(packet);
				Main.sessionGame.HandleMessage(packet);
				return;
			}
			Main.sessionGame.HandleMessage(packet);
		}
		public void SendLocation(int area, int zone)
		{
			if (ConnectionInfo.Current == null)
			{
				// The wait box is opened only when there is no current connection info.
				Core.GameScreen.OpenWaitBox();
			}
			Packet packet = new Packet(80);
			try
			{
				// Area and zone are truncated to signed bytes, so 200 would be sent as -56.
				packet.GetBuffer().Write((sbyte)area);
				packet.GetBuffer().Write((sbyte)zone);
				packet.GetBuffer().WriteValue((short)MapCoordinates.TileX);
				packet.GetBuffer().WriteValue((short)MapCoordinates.TileY);
				this.Transmit(packet);
			}
			catch (System.IO.IOException)
			{
			}
		}
		public void SendSlotMove(int fromSlot, int toSlot, int count)
		{
			Packet packet = new Packet(84);
			try
			{
				packet.GetBuffer().WriteValue((short)fromSlot);
				packet.GetBuffer().WriteValue((short)toSlot);
				packet.GetBuffer().Write((sbyte)count);
				this.Transmit(packet);
			}
			catch (System.IO.IOException)
			{
			}
		}
		public void SendChat(string text)
		{
			Packet packet;
			// The packet code depends on the bootstrap setting: 77 when it is 10, and 85
			// otherwise.
			if (Game.GameBootstrap.MaxConcurrentRequests == 10)
			{
				packet = new Packet(77);
			}
			else
			{
				packet = new Packet(85);
			}
			try
			{
				packet.GetBuffer().WriteUTF(text);
				packet.GetBuffer().Write(ClientConfig.ChatChannel);
				// Both times are compared by hour and minute only. For example, a last chat at
				// 10:15:20 and a send at 10:15:27 set the interval to 7 and move the last time
				// forward; in any other minute neither value changes.
				if (System.DateTime.Now.Hour - App.Core.EventBus.GetInstance().LastChatTime.Hour == 0 && System.DateTime.Now.Minute - App.Core.EventBus.GetInstance().LastChatTime.Minute == 0)
				{
					App.Core.EventBus.GetInstance().ChatInterval = System.DateTime.Now.Second - App.Core.EventBus.GetInstance().LastChatTime.Second;
					App.Core.EventBus.GetInstance().LastChatTime = System.DateTime.Now;
				}
				// This keeps at most five recent chats by dropping the oldest before the new one
				// is added; the text is recorded before the packet is sent.
				if (App.Core.EventBus.GetInstance().RecentChats.GetCount() >= 5)
				{
					App.Core.EventBus.GetInstance().RecentChats.RemoveAt(0);
				}
				App.Core.EventBus.GetInstance().RecentChats.Add(text);
				this.Transmit(packet);
			}
			catch (System.IO.IOException)
			{
			}
		}
		public void SendSelect(int id)
		{
			Packet packet = new Packet(-95);
			try
			{
				packet.GetBuffer().Write(id);
				this.Transmit(packet);
			}
			catch (System.IO.IOException)
			{
			}
		}
		public void SendToggle(int id, bool enabled)
		{
			Packet packet = new Packet(-49);
			try
			{
				packet.GetBuffer().Write(id);
				packet.GetBuffer().WriteValue(enabled);
				this.Transmit(packet);
			}
			catch (System.IO.IOException)
			{
			}
		}
		public void SendTrade(int id, int amount, int kind)
		{
			Packet packet = new Packet(88);
			try
			{
				packet.GetBuffer().Write(id);
				packet.GetBuffer().WriteValue((short)amount);
				packet.GetBuffer().Write((sbyte)kind);
				this.Transmit(packet);
			}
			catch (System.IO.IOException)
			{
			}
		}
		public void SendBuy(int id, int amount)
		{
			Packet packet = new Packet(89);
			try
			{
				packet.GetBuffer().Write(id);
				packet.GetBuffer().WriteValue((short)amount);
				this.Transmit(packet);
			}
			catch (System.IO.IOException)
			{
			}
		}
		public void SendDrop(int id)
		{
			Packet packet = new Packet(-94);
			try
			{
				packet.GetBuffer().Write(id);
				this.Transmit(packet);
			}
			catch (System.IO.IOException)
			{
			}
		}
		public void SendAction(sbyte action)
		{
			Packet packet = new Packet(90);
			try
			{
				packet.GetBuffer().Write(action);
				this.Transmit(packet);
			}
			catch (System.IO.IOException)
			{
			}
		}
		public void SendUseSkill(short skillId, sbyte target)
		{
			Packet packet = new Packet(-8);
			try
			{
				packet.GetBuffer().WriteValue(skillId);
				// The constant 1 is written after the skill id.
				packet.GetBuffer().WriteValue(1);
				this.Transmit(packet);
			}
			catch (System.IO.IOException)
			{
			}
		}
		public void SendMove(sbyte dx, sbyte dy, int targetId)
		{
			Packet packet = new Packet(78);
			try
			{
				packet.GetBuffer().Write(dx);
				packet.GetBuffer().Write(dy);
				packet.GetBuffer().Write(targetId);
				this.Transmit(packet);
			}
			catch (System.Exception)
			{
			}
		}
		/// <summary>
		/// There is no try block, so any exception from Transmit reaches the caller; the same holds
		/// for SendStop and SendStart.
		/// </summary>
		public void SendRefresh()
		{
			Packet packet = new Packet(41);
			this.Transmit(packet);
		}
		public void SendBulkData(bool flag, sbyte[] data)
		{
			Packet packet = new Packet(43);
			try
			{
				packet.GetBuffer().WriteValue(flag);
				// The length is sent as a signed byte, so arrays over 127 bytes produce a negative
				// count; a null array throws, and the catch below swallows it.
				packet.GetBuffer().Write((sbyte)data.Length);
				for (int idx = 0; idx < data.Length; idx++)
				{
					// Each byte is also appended to GameScreen.PendingText together with the list
					// separator.
					Core.GameScreen.PendingText = (Core.GameScreen.PendingText + data[idx] + App.Localization.StringResources.ListSeparator());
					packet.GetBuffer().Write(data[idx]);
				}
				this.Transmit(packet);
			}
			catch (System.Exception)
			{
			}
		}
		public void SendStop()
		{
			Packet packet = new Packet(44);
			this.Transmit(packet);
		}
		public void SendStart()
		{
			Packet packet = new Packet(45);
			this.Transmit(packet);
		}
		public void SendInvite(int kind, int playerId)
		{
			Packet packet = new Packet(-52);
			try
			{
				packet.GetBuffer().Write((sbyte)kind);
				packet.GetBuffer().Write(playerId);
				this.Transmit(packet);
			}
			catch (System.Exception)
			{
			}
		}
		public void SendEquip(int itemId, int slot, int mode)
		{
			Packet packet = new Packet(-77);
			try
			{
				packet.GetBuffer().Write(itemId);
				packet.GetBuffer().Write((sbyte)slot);
				packet.GetBuffer().Write((sbyte)mode);
				this.Transmit(packet);
			}
			catch (System.Exception)
			{
			}
		}
		public void SendAttack(int targetId, int skill, int value)
		{
			// The attack code is -74 in MainScene's alternate mode and -78 otherwise.
			Packet packet = new Packet(App.Dialogs.MainScene.GetInstance().IsAlternateMode ? ((sbyte)(-74)) : ((sbyte)(-78)));
			try
			{
				packet.GetBuffer().Write(targetId);
				packet.GetBuffer().Write((sbyte)skill);
				packet.GetBuffer().WriteValue((short)value);
				this.Transmit(packet);
			}
			catch (System.Exception)
			{
			}
		}
		public void SendFocus(int id)
		{
			Packet packet = new Packet(47);
			try
			{
				// SendFocus and SendTarget share code 47 and differ only in this leading value, 0
				// here and 11 in SendTarget.
				packet.GetBuffer().WriteValue(0);
				packet.GetBuffer().Write(id);
				this.Transmit(packet);
			}
			catch (System.Exception)
			{
			}
		}
		public void SendTarget(int id)
		{
			Packet packet = new Packet(47);
			try
			{
				packet.GetBuffer().WriteValue(11);
				packet.GetBuffer().Write(id);
				this.Transmit(packet);
			}
			catch (System.Exception)
			{
			}
		}
		public void SendTransfer(int fromId, int toId)
		{
			Packet packet = new Packet(93);
			try
			{
				packet.GetBuffer().WriteValue(fromId);
				packet.GetBuffer().WriteValue(toId);
				this.Transmit(packet);
			}
			catch (System.Exception)
			{
			}
		}
	}
}
