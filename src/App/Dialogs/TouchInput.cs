using App.Core;

namespace App.Dialogs
{
	public class TouchInput : PanelBase
	{
		private static TouchInput instance;

		public static TouchInput hnf()
		{
			if (instance == null)
			{
				instance = new TouchInput();
			}
			return instance;
		}

		public static void hng()
		{
			instance = null;
		}

		public override void BuildLayout()
		{
		}

		public void RetryConnect()
		{
			LoginScreen.GetInstance().RetryConnect();
		}
	}
}
