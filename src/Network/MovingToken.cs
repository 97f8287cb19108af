/*
 * A labelled token that eases toward its target, halving the gap each Step. When Moving is set, it
 * marks itself arrived on reaching the target, and Draw stops showing it. MoveTo jumps it straight
 * to a point for dragging.
 */
using System;
using Core;
using Network;
using Game.Screens;

namespace Network
{
	public class MovingToken
	{
		public int CurX;
		public int CurY;
		public int Label;
		public int Column;
		public int Group;
		public int Span;
		public int TargetX;
		public int TargetY;
		public int Travel;
		public bool IsArrived;
		public bool Moving;
        public bool Snapped;
        public MovingToken(int a, int b, int g, int i, int j, int k, int r, int s, bool w)
		{
			this.CurX = a;
			this.CurY = b;
			this.Label = j;
			this.Column = k;
			this.Group = r;
			this.Span = s;
			this.TargetX = g;
			this.TargetY = i;
			this.Moving = w;
            // Travel is set here from the slot and cell sizes, but no code shown here reads it.
            this.Travel = PuzzleScreen.slotWidth - PuzzleScreen.cellWidth;
		}
		public void Step()
		{
			if (this.CurX != this.TargetX)
			{
				// Halving eases the move: from 0 to 10, X goes 5, 7, 8, 9, then snaps to 10 once
				// the halved gap is 0.
				if (this.TargetX - this.CurX >> 1 == 0)
				{
					this.CurX = this.TargetX;
				}
				else
				{
					this.CurX += this.TargetX - this.CurX >> 1;
				}
			}
			if (this.CurY != this.TargetY)
			{
				if (this.TargetY - this.CurY >> 1 == 0)
				{
					this.CurY = this.TargetY;
				}
				else
				{
					this.CurY += this.TargetY - this.CurY >> 1;
				}
			}
			// Only a token with Moving set can arrive; tokens created at rest never do.
			if (this.Moving && this.CurX == this.TargetX && this.CurY == this.TargetY)
			{
				this.IsArrived = true;
				this.Snapped = false;
			}
		}
		public void Draw(GuiPainter a)
		{
			if (!this.IsArrived)
			{
				int num = this.CurX;
				int num2 = this.CurY;
				// An unsnapped token sits in one quarter of its slot: Column % 2 picks the left or
				// right half, and Column / 2 picks the top or bottom.
				if (!this.Snapped)
				{
                    num = this.CurX + PuzzleScreen.slotWidth / 4 + this.Column % 2 * PuzzleScreen.slotWidth / 2;
                    num2 = this.CurY + PuzzleScreen.slotHeight / 4 + this.Column / 2 * PuzzleScreen.slotHeight / 2;
				}
				if (ItemCatalog.GetFrame(870).Id != -1)
				{
                    a.DrawImageAligned(ItemCatalog.GetFrame(870).Image, 0, this.Column * PuzzleScreen.cellHeight, PuzzleScreen.cellWidth, PuzzleScreen.cellHeight, 0, num, num2, 3);
                    Fonts.FontRenderer.DrawText(a, string.Concat(this.Label), (float)num, (float)(num2 - Controller.LineHeight / 2), 2);
				}
			}
		}
		public void MoveTo(int a, int b)
		{
			this.TargetX = a;
			this.TargetY = b;
			this.CurX = a;
			this.CurY = b;
			this.Snapped = true;
		}
	}
}
