namespace Network
{
	using App.Dialogs;

	public class Audio
	{
		public static BotController msc;

		public static long msd;

		public static long mse;

		public static bool msf;

		public static BotController CurrentMusic
		{
			get
			{
				return msc;
			}
		}

		public static BotController Session
		{
			get
			{
				return BotController.GetInstance();
			}
		}

		public static void Start(BotController bot)
		{
			msc = bot;
		}

		public static void Stop()
		{
			if (msc != null)
			{
				msc.Stop();
			}
			msc = null;
			msd = 0L;
		}
	}
}
