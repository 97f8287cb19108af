/*
 * Draws one slot counter: a sprite cut from row Frame of a strip chosen by screen width, with
 * Value written centred on it.
 */
using Core;
using Network;
using Game.Screens;

namespace Network
{
	public class DamageNumber
	{
		public int PosX;
		public int PosY;
		public int Value;
		public int Frame;
		public static int DefaultSize;
		public DamageNumber(int a, int b, int g, int i)
		{
			this.PosX = a;
			this.PosY = b;
			this.Value = g;
			this.Frame = i;
		}
		public void Draw(GuiPainter a)
		{
			SpriteFrame frame = ItemCatalog.GetFrame((short)(GameScreen.ScreenWidth > 200 ? 870 : 871));
			if (frame.Id != -1)
			{
                // The row height and width come from PuzzleScreen's cell size, which depends on
                // screen width.
                a.DrawImageAligned(frame.Image, 0, this.Frame * PuzzleScreen.cellHeight, PuzzleScreen.cellWidth, PuzzleScreen.cellHeight, 0, this.PosX, this.PosY, 3);
                Fonts.FontRenderer.DrawText(a, string.Concat(this.Value), (float)this.PosX, (float)(this.PosY - Controller.LineHeight / 2), 2);
			}
		}
	}
}
