namespace Network
{
	public class PacketHandlerBase
	{
		public virtual void __nabfbd10daf8965c8860b3582(Packet packet)
		{
		}
	}
}
