/*
 * Holds one board cell's grid position, its sprite row and the counter that players raise by
 * tapping.
 */
using Core;
using Network;
using Game.Screens;

namespace Network
{
	public class Slot
	{
		public int Row;
		public int Count;
		public int X;
		public int Y;
		public Slot()
		{
		}
		public void DrawSlot(GuiPainter a)
		{
			if (ItemCatalog.GetFrame(872).Id != -1)
			{
                a.DrawImageAligned(ItemCatalog.GetFrame(872).Image, 0, this.Row * PuzzleScreen.slotHeight, PuzzleScreen.slotWidth, PuzzleScreen.slotHeight, 0, this.X, this.Y, 0);
			}
		}
	}
}
