using App.Core;

namespace Gameplay
{
	public class PanelDialog : PanelBase
	{
		private static PanelDialog instance;

		public static PanelDialog GetInstance()
		{
			if (instance == null)
			{
				instance = new PanelDialog();
			}
			return instance;
		}

		public override void BuildLayout()
		{
		}
	}
}
