/*
 * Shows a panel of credit lines near the bottom of the screen, kept as one shared instance.
 * SetLines stores the lines and sizes the panel, so it must run before Draw. BuildLayout makes the
 * panel the active modal and Tick forwards slot input. The down-slot command closes overlays and
 * clears the instance.
 */
using App.Core;
using Core;
using Network;

namespace App.Dialogs
{
	public class CreditsPanel : PanelBase
	{
		public static CreditsPanel GetInstance()
		{
			if (instance == null)
			{
				instance = new CreditsPanel();
			}
			return instance;
		}

		public CreditsPanel()
		{
			this.ItemDown = new DrawCommand(StringTable.Text025, new ClosePanelCallback());
		}

		public override void BuildLayout() {
			GameScreen.ActiveModal = this;
		}

		public void Dismiss()
		{
		}

		public override void Tick()
		{
			GameScreen.Backdrop.HandleSlotInput(ItemUp, ItemDown, ItemLeft, ItemRight);
		}

		public override void Draw(GuiPainter A_1)
		{
			// The panel is placed up from the bottom edge. With ScreenHeight 480, Combo 0,
			// HeaderOffset 40 and panelHeight 100, panelY is 480-40-100-10 = 330.
			this.panelY = GameScreen.ScreenHeight - ((Controller.Combo != 0) ? Controller.Combo : GameScreen.HeaderOffset) - this.panelHeight - 10;
			GameScreen.Backdrop.DrawTitleBar(A_1, 8, this.panelY, GameScreen.ScreenWidth - 16, this.panelHeight, -1, false);
			this.panelY += 5 + Controller.Lives - Fonts.Default.GetLineHeight() / 2;
			for (int i = 0; i < this.CreditLines.GetCount(); i++)
			{
				string a = (string)this.CreditLines.GetAt(i);
				Fonts.Default.DrawText(A_1, a, 40, this.panelY + 3, 0);
				this.panelY += Fonts.Default.GetLineHeight();
			}
			GameScreen.BeginCameraTransform(A_1);
			GameScreen.Backdrop.DrawStatusBar(A_1);
			GameScreen.Backdrop.DrawSlotLabels(A_1, this.ItemUp, this.ItemDown, this.ItemLeft, this.ItemRight);
		}

		public void SetLines(ObjectList A_1)
		{
			this.CreditLines = A_1;
			this.panelHeight = this.CreditLines.GetCount() * Fonts.ValueFont.GetLineHeight() + Controller.Lives * 2 + 10;
		}

		public ObjectList CreditLines;

		private static CreditsPanel instance;

		private int panelY;

		private int panelHeight;

		private class ClosePanelCallback : IResettable
		{
			public void Execute()
			{
				GameScreen.CloseOverlays();
				// Clearing the static field makes the next GetInstance build a new panel rather
				// than return this one.
				CreditsPanel.instance = null;
			}

			public ClosePanelCallback()
			{
			}
		}
	}
}
