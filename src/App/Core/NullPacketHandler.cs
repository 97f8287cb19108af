/*
 * Installs a handler that ignores every packet: Register makes the lazily created single instance
 * the dispatcher's fallback, replacing whichever handler was set before.
 */
namespace App.Core
{
	using Network;
	public class NullPacketHandler : PacketHandlerBase
	{
		private static NullPacketHandler instance;
		public static NullPacketHandler GetInstance()
		{
			if (instance != null)
			{
				return instance;
			}
			return instance = new NullPacketHandler();
		}
		public static void Register()
		{
			PacketDispatcher.GetInstance().Fallback = GetInstance();
		}
		public override void OnPacket(Packet packet) { Handle(packet); }
		public new void Handle(Packet packet)
		{
		}
	}
}
