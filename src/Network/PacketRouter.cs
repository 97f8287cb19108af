/*
 * Routes a received packet to the data session, the game session or both by its code, then flushes
 * the packet and opens the wait box; Instance is created on first use. The routing table matches
 * the copies in NetworkSender and PacketSenderBase.
 */
using App.Core;
namespace Network
{
	public class PacketRouter
	{
		public static PacketRouter Instance;
		public static PacketRouter GetInstance()
		{
			if (Instance != null)
			{
				return Instance;
			}
			return Instance = new PacketRouter();
		}
		public void Handle(Packet packet)
		{
			Dispatch(packet);
			packet.Flush();
			// The wait box opens only after dispatch and flush have returned.
			Core.GameScreen.OpenWaitBox();
		}
		private static void Dispatch(Packet packet)
		{
			if (packet.Code == -41 || packet.Code == -44 || packet.Code == -45 || packet.Code == -46 || packet.Code == -51 || packet.Code == -80 || packet.Code == -108 || packet.Code == -109)
			{
				Main.sessionData.HandleMessage(packet);
				return;
			}
			if (packet.Code == -27 || packet.Code == -1 || packet.Code == -47 || packet.Code == -79 || packet.Code == -86)
			{
				Main.sessionData.HandleMessage(packet);
				Main.sessionGame.HandleMessage(packet);
				return;
			}
			Main.sessionGame.HandleMessage(packet);
		}
	}
}
