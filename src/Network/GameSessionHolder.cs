/*
 * Lazily creates one shared holder whose Session takes the value of Main.sessionGame when the
 * holder is constructed.
 */
namespace Network
{
	public class GameSessionHolder
	{
		public static GameSessionHolder GetInstance()
		{
			if (GameSessionHolder.instance != null)
			{
				return GameSessionHolder.instance;
			}
			return GameSessionHolder.instance = new GameSessionHolder();
		}

		public GameSessionHolder()
		{
		}

		private static GameSessionHolder instance;

		public IControllerHost Session = Main.sessionGame;
	}
}
