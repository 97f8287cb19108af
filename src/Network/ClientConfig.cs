namespace Network
{
	public class ClientConfig
	{
		public static sbyte ChatChannel;
	}
}
