namespace Network
{
	public class PacketHandlerBase
	{
		public virtual void OnPacket(Packet packet)
		{
		}
	}
}
