/*
 * Shows wrapped text in a box near the bottom of the screen, with up to three slot buttons. Open
 * wraps the text and sets the box height, BuildLayout makes the banner the active modal, and Draw
 * renders it. Tick sends all input to the backdrop's slot handler, and OnCommand closes the banner
 * or passes commands on.
 */
using Core;
using App.Core;
using Network;
using Game.Screens;

namespace App.Dialogs
{
	public class TextBanner : PanelBase
	{
		public string[] Lines;
		public bool ShowIcon;
		private int boxHeight;
		private int openTime;
		private int nowTime;
		private bool isVisible;
		public static TileSheet Icon;
		/// <summary>
		/// Open does not register the banner as the modal; this method does.
		/// </summary>
		public override void BuildLayout()
		{
			GameScreen.ActiveModal = this;
		}
		public void Open(string text, DrawCommand leftButton, DrawCommand centerButton, DrawCommand rightButton)
		{
			this.Lines = Fonts.ValueFont.WrapText(text, GameScreen.ScreenWidth - 200);
			this.ItemUp = leftButton;
			this.ItemDown = centerButton;
			this.ItemLeft = rightButton;
			// For this particular text the banner stays hidden for 500 ms of Environment.TickCount
			// time, and the center button moves to the ItemLeft slot.
			if (text.Equals(StringTable.Text001))
			{
				this.isVisible = false;
				this.ItemLeft = centerButton;
				this.ItemDown = null;
			}
			else
			{
				this.isVisible = true;
			}
			this.openTime = System.Environment.TickCount;
			// The height is 90 for up to four lines; from five lines on it grows: 6 lines with a
			// line height of 16 give 116.
			this.boxHeight = 90;
			if (this.Lines.Length >= 5)
			{
	            this.boxHeight = this.Lines.Length * Fonts.ValueFont.GetLineHeight() + 20;
			}
		}
		public override void Tick()
		{
			GameScreen.Backdrop.HandleSlotInput(this.ItemUp, this.ItemDown, this.ItemLeft, this.ItemRight);
		}
		public override void Draw(GuiPainter painter)
		{
			GameScreen.BeginCameraTransform(painter);
			if (!this.isVisible)
			{
				this.nowTime = System.Environment.TickCount;
				if (this.nowTime - this.openTime > 500)
				{
					this.isVisible = true;
				}
				return;
			}
			// The box's bottom edge sits 25 px above the screen bottom, it is inset 80 px on each
			// side, and the text is centered vertically inside it.
			int num = GameScreen.ScreenHeight - this.boxHeight - 30 + 5;
			GameScreen.Backdrop.DrawMutedFrame(painter, 80, num, GameScreen.ScreenWidth - 160, this.boxHeight);
			int num2 = num + (this.boxHeight - this.Lines.Length * Fonts.ValueFont.GetLineHeight()) / 2;
			if (this.ShowIcon)
			{
				// The icon tile cycles from 0 to 11, changing every second frame.
				TextBanner.Icon.DrawTileScaled(GameScreen.FrameCounter % 24 / 2, (float)(GameScreen.CenterX - 90), (float)(num2 + 10), 0, 3, painter);
			}
			int num3 = num2;
			for (int i = 0; i < this.Lines.Length; i++)
			{
				Fonts.ValueFont.DrawText(painter, this.Lines[i], (float)GameScreen.CenterX, (float)num3, 2);
				num3 += Fonts.ValueFont.GetLineHeight();
			}
			GameScreen.BeginCameraTransform(painter);
			GameScreen.Backdrop.DrawStatusBar(painter);
			if (this.isVisible)
			{
				GameScreen.Backdrop.DrawSlotLabels(painter, this.ItemUp, this.ItemDown, this.ItemLeft, this.ItemRight);
			}
		}
	    /// <summary>
	    /// -2 shows the exit prompt, -1 only closes the banner, and any other code goes to the
	    /// current scene.
	    /// </summary>
	    public override void OnCommand(int command)
		{
	        if (command != -2)
	        {
	            if (command == -1)
	            {
	                GameScreen.ActiveModal = null;
	                return;
	            }
	            GameScreen.CurrentScene.OnCommand(command);
	        }
	        else MainScene.jaw().ShowExitPrompt();
		}
	}
}
