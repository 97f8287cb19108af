namespace Network
{
	public class he
	{
		public string doy;
	}
}
