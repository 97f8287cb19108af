using Core;
using Network;

namespace App.Dialogs
{
	public class BotController
	{
		private static BotController instance;

		public int state;

		public int phase;

		public int targetMap;

		public long nextBreakTime;

		public long breakInterval;

		public ObjectList TargetList = new ObjectList();

		public ObjectList SourceList = new ObjectList();

		public static BotController GetInstance()
		{
			if (instance == null)
			{
				instance = new BotController();
			}
			return instance;
		}

		public static bool IsActive()
		{
			return Audio.msc != null;
		}

		public static bool IsAutoRunning()
		{
			return IsActive() && GetInstance().phase == 2;
		}

		public void Reset()
		{
			TargetList.Clear();
			SourceList.Clear();
			phase = 0;
		}

		public void SetTargetMap(int map)
		{
			targetMap = map;
		}

		public void SetPhase(int value)
		{
			phase = value;
		}

		public void Stop()
		{
			phase = 0;
		}
	}
}
