/*
 * One roll-display cell: Advance chooses which row of a vertical sprite strip to show, either
 * stepping through its shared frame sequence or holding FixedFrame, and Draw blits that row at the
 * cell position.
 */
using Core;
using Network;
using Game.Screens;

namespace Network
{
	public class AnimatedCell
	{
		public int X;
		public int FrameIndex;
		public int Frame;
		public int Y;
		public int Sequence;
		public int FixedFrame;
		public bool IsFixed;
		public static sbyte FrameWidth;
		public static sbyte FrameHeight;
		public static int[][] Sequences = new int[3][];
		/// <summary>
		/// Every construction sets the shared frame size to 54 by 54.
		/// </summary>
		public AnimatedCell(int a, int b, int g, int i, bool j)
		{
			this.X = a;
			this.Y = b;
			this.Sequence = g;
			this.FixedFrame = i;
			this.IsFixed = j;
			AnimatedCell.FrameHeight = 54;
			AnimatedCell.FrameWidth = 54;
		}
		public void Draw(GuiPainter a)
		{
			if (ItemCatalog.GetFrame(874).Id != -1)
			{
                a.DrawImageAligned(ItemCatalog.GetFrame(874).Image, 0, this.Frame * (int)AnimatedCell.FrameHeight, (int)AnimatedCell.FrameWidth, (int)AnimatedCell.FrameHeight, 0, this.X, this.Y, GuiPainter.AlignLeft | GuiPainter.AlignCenterX);
			}
		}
		/// <summary>
		/// While not fixed, the cell steps every second frame and wraps to the start of its
		/// sequence after the last entry.
		/// </summary>
		public void Advance()
		{
			if (!this.IsFixed)
			{
				if (GameScreen.FrameCounter % 2 == 0)
				{
					this.FrameIndex++;
					if (this.FrameIndex > AnimatedCell.Sequences[this.Sequence].Length - 1)
					{
						this.FrameIndex = 0;
					}
				}
				this.Frame = AnimatedCell.Sequences[this.Sequence][this.FrameIndex];
			}
			else
			{
				this.Frame = this.FixedFrame;
			}
		}
	}
}
