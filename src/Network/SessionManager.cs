namespace Network
{
	using App.Dialogs;
	using Core;

	public class SessionManager
	{
		private static SessionManager instance;

		public static SessionManager mta()
		{
			if (instance == null)
			{
				instance = new SessionManager();
			}
			return instance;
		}

		public static App.Core.BaseScreen GetCurrent()
		{
			return GameScreen.CurrentScene;
		}

		public void mtb()
		{
			OptionsScreen options = OptionsScreen.GetInstance();
			int off = (options.settings[2] == 1) ? 0 : 1;
			options.settings[2] = off;
			options.settings[3] = off;
			AudioManager.SetLoopState(off);
			AudioManager.SetOneShotState(off);
		}
	}
}
