namespace Network
{
	using Core;

	public class ConnectionInfo
	{
		public static App.Core.PanelBase Current
		{
			get
			{
				return GameScreen.ActiveModal;
			}
		}
	}
}
