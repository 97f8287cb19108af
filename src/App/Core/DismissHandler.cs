/*
 * Holds a slot index; executing it ends slot picking on the options screen, stores the index as
 * setting 5 and opens the restart-required dialog.
 */
using App.Dialogs;
using App.Localization;
using Core;

namespace App.Core
{
	internal class DismissHandler : IResettable
	{
		private int index;

		public DismissHandler(int index)
		{
			this.index = index;
		}

		public void Execute()
		{
			OptionsScreen.GetInstance().isDraggingSlot = false;
			OptionsScreen.GetInstance().settings[5] = this.index;
			GameScreen.OpenDialog(StringResources.RestartRequiredText());
		}
	}
}
