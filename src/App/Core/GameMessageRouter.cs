/*
 * Routes a packet by a leading sub-kind byte to the world-update, item or idle handler, once
 * Register has made the single router the dispatcher's fallback.
 */
using System;
using Network;
namespace App.Core
{
	public class GameMessageRouter : PacketHandlerBase
	{
		private static GameMessageRouter instance;
		public static GameMessageRouter GetInstance()
		{
			if (instance != null)
			{
				return instance;
			}
			return instance = new GameMessageRouter();
		}
		public static void Register()
		{
			PacketDispatcher.GetInstance().Fallback = GetInstance();
		}
		public override void OnPacket(Packet packet) { Handle(packet); }
		public new void Handle(Packet packet)
		{
			try
			{
				// Reading this byte advances the payload, so each handler starts at its own next
				// field; unknown kinds and any exception thrown are dropped.
				switch (packet.GetPayload().ReadSByte())
				{
				case 1:
					WorldUpdateHandler.GetInstance().Handle(packet);
					break;
				case 2:
					ItemPacketHandler.GetInstance().Handle(packet);
					break;
				case 3:
					Gameplay.IdleHandler.GetInstance2().HandleNoop(packet);
					break;
				}
			}
			catch (System.Exception)
			{
			}
		}
	}
}
