/*
 * Board dialog where two sides place marks on a 16 by 16 grid, built on the ScreenBase frame,
 * countdown and start animation. Instance keeps one shared screen, and each Show runs LoadLayout,
 * which gives an empty grid and a centered scroll position. SetOpponent stores the other actor and
 * arms the animation. SetIndex accepts a cell only once the board is enabled, and PlaceMark then
 * sets moveReady2, which the base Update2 needs before it steps the animation. OnIndexReset opens
 * a leave prompt whose action closes the board through Update and OnClose.
 */
using System;
using UnityEngine;
using App.Core;
using App.Dialogs;
using App.Localization;
using Core;
using Game;
using Gameplay;
using Network;

namespace Game.Screens
{
	public class BoardScreen : App.Dialogs.ScreenBase
	{
		/// <summary>
		/// Lazily creates the one BoardScreen kept in instance3.
		/// </summary>
		public static BoardScreen Instance()
		{
			if (BoardScreen.instance3 != null)
			{
				return BoardScreen.instance3;
			}
			return BoardScreen.instance3 = new BoardScreen();
		}

		public override void Show()
		{
			base.Show();
			this.LoadLayout();
		}

		/// <summary>
		/// Piece, mark flag and side change only for a non-null actor, but the animation is armed
		/// either way.
		/// </summary>
		public void SetOpponent(Actor a, bool b, int g)
		{
			if (a != null)
			{
				this.currentPiece = a;
				this.useFirstMark = b;
				this.playerSide = g;
			}
			this.animating = true;
		}

		/// <summary>
		/// Centers a 354 by 250 panel holding 30 px cells, 16 by 16. Making a new cells array on
		/// each Show clears every mark. The HUD content is 480 by 480 inside a 330 by 210 view, and
		/// both scroll offsets start at half their maximum so the grid opens centered.
		/// </summary>
		public void LoadLayout()
		{
			this.centerX = GameScreen.ScreenWidth / 2;
			this.centerY = GameScreen.ViewHeight / 2 + 7;
			this.panelWidth = 354;
			this.panelHeight = 250;
			this.cellSize = 30;
			this.columns = 16;
			this.rows = 16;
			this.cells = new TextureImage[this.columns * this.rows];

			this.firstMark = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.BoardMarkFirst());
			this.secondMark = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.BoardMarkSecond());
			GameScreen.HudPanel.Setup(this.centerX - this.panelWidth / 2 + 11, this.centerY - this.panelHeight / 2 + 29, this.cellSize, this.cellSize, this.columns * this.cellSize, this.rows * this.cellSize, this.panelWidth - 24, this.panelHeight - 40, this.columns * this.rows);
			GridScroller.VerticalTarget = (GridScroller.VerticalScroll = GameScreen.HudPanel.MaxScrollY / 2);
			GridScroller.HorizontalTarget = (GridScroller.HorizontalScroll = GameScreen.HudPanel.MaxScrollX / 2);
			this.primaryFrame = (this.secondaryFrame = Fonts.Normal);
		}

		public override void Draw(GuiPainter a)
		{
			base.Draw(a);
			// Local player's label and overlay go on the left of the panel, the opponent's on the
			// right.
			this.DrawFrame(a, this.centerX - this.panelWidth / 2, this.centerY - this.panelHeight / 2, this.panelWidth, this.panelHeight);
			this.DrawCountdown(a, this.centerX, this.centerY - this.panelHeight / 2 + 5);
			this.primaryFrame.DrawString(a, GameBootstrap.Connection.Label, (float)(this.centerX - this.panelWidth / 2 + this.borderImages[0].TileWidth() + 25), (float)(this.centerY - this.panelHeight / 2 + 5 + 4), 0);
			GameBootstrap.Connection.Layer = Walker.DefaultLayer;
			GameBootstrap.Connection.DrawOverlay(a, this.centerX - this.panelWidth / 2 + 25, this.centerY - this.panelHeight / 2 + 25, false);
			if (this.currentPiece != null)
			{
				this.secondaryFrame.DrawString(a, this.currentPiece.Label, (float)(this.centerX + this.panelWidth / 2 - this.borderImages[0].TileWidth() - 25), (float)(this.centerY - this.panelHeight / 2 + 5 + 4), 1);
				this.currentPiece.Layer = Walker.BaseLayer;
				this.currentPiece.DrawOverlay(a, this.centerX + this.panelWidth / 2 - 25, this.centerY - this.panelHeight / 2 + 25, false);
			}
			a.SetColor(15258021);
			a.DrawSolidRect((float)(this.centerX - this.panelWidth / 2 + 15), (float)(this.centerY - this.panelHeight / 2 + 30), (float)(this.panelWidth - 30), (float)(this.panelHeight - 40));
			// Scrolling applies only once the board is enabled, so the grid stays unscrolled
			// during the start animation.
			if (this.boardEnabled2)
			{
				a.Translate((float)(-(float)GridScroller.VerticalScroll), (float)(-(float)GridScroller.HorizontalScroll));
			}
			// Draws columns + 1 vertical lines and rows + 1 horizontal lines, 17 of each, to
			// enclose the 480 px grid.
			for (int i = 0; i < this.columns + 1; i++)
			{
				a.DrawOutline((float)(this.centerX - this.panelWidth / 2 + 11 + i * this.cellSize), (float)(this.centerY - this.panelHeight / 2 + 29), 1f, (float)(this.rows * this.cellSize));
			}
			for (int j = 0; j < this.rows + 1; j++)
			{
				a.DrawOutline((float)(this.centerX - this.panelWidth / 2 + 11), (float)(this.centerY - this.panelHeight / 2 + 29 + j * this.cellSize), (float)(this.columns * this.cellSize), 1f);
			}
			// Cell k is in column k % columns and row k / columns. For k = 17 that is column 1,
			// row 1, and the image is offset by half a cell.
			for (int k = 0; k < this.cells.Length; k++)
			{
				TextureImage cell = this.cells[k];
				if (cell != null)
				{
					a.DrawImageAt(cell, (float)(this.centerX - this.panelWidth / 2 + 10 + this.cellSize / 2 + k % this.columns * this.cellSize), (float)(this.centerY - this.panelHeight / 2 + 30 + this.cellSize / 2 + k / this.columns * this.cellSize), 3);
				}
			}
			// The countdown animation is drawn after the camera transform begins, at the panel
			// center.
			GameScreen.BeginCameraTransform(a);
			this.DrawCountdownAnimation(a, this.centerX, this.centerY);
		}

		public override void Update2()
		{
			base.Update2();
			GameBootstrap.Connection.AdvanceAnimation();
			if (this.currentPiece != null)
			{
				this.currentPiece.AdvanceAnimation();
			}
			this.AnimateFrames();
		}

		public override void Tick()
		{
			base.Tick();
		}

		/// <summary>
		/// A pick counts only when the board is enabled, b is set, the index differs from the
		/// current one and the cell is empty. The flag passed on is the opposite of the current
		/// useFirstMark.
		/// </summary>
		public override void SetIndex(int a, bool b)
		{
			if (this.boardEnabled2)
			{
				if (b)
				{
					if (a != Index)
					{
						if (this.IsCellEmpty(a))
						{
							base.SetIndex(a, b);
							this.PlaceMark(a, !this.useFirstMark, -1);
						}
					}
				}
			}
		}

		private bool IsCellEmpty(int a)
		{
			if (this.cells[a] != null)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Side 1 keeps b as given and any other side inverts it. From SetIndex with useFirstMark
		/// true, side 1 gets the second mark and other sides the first. A move number g other than
		/// -1 becomes both current and last, while -1 repeats the last. Clearing Index and setting
		/// moveReady2 meets the last condition base Update2 needs to step its animation.
		/// </summary>
		public void PlaceMark(int a, bool b, int g = -1)
		{
			if (this.playerSide == 1)
			{
				this.useFirstMark = b;
			}
			else
			{
				this.useFirstMark = !b;
			}
			this.cells[a] = (this.useFirstMark ? this.firstMark : this.secondMark);
			if (g != -1)
			{
				this.lastMove = (this.currentMove = g);
			}
			else
			{
				this.currentMove = this.lastMove;
			}
			this.primaryFrame = (this.secondaryFrame = Fonts.Normal);
			Index = -1;
			this.moveReady2 = true;
		}

		public override void OnIndexReset()
		{
			// The prompt text depends on whether a mark was placed, and either prompt runs
			// ReturnAction.
			if (this.moveReady2)
			{
				GameScreen.OpenDialogWith(StringTable.MoveMadeLeaveText, new BoardScreen.ReturnAction());
				return;
			}
			GameScreen.OpenDialogWith(StringTable.NoMoveLeaveText, new BoardScreen.ReturnAction());
		}

		public override void Update()
		{
			base.Update();
		}

		/// <summary>
		/// Closes the shared board through Update, which calls OnClose, reshowing the previous
		/// screen and resetting the round.
		/// </summary>
		private class ReturnAction : IResettable
		{
			public void Execute()
			{
				BoardScreen.Instance().Update();
			}
		}

		public static BoardScreen instance3;

		private int centerX = 0;
		private int centerY = 0;
		private int panelWidth;
		private int panelHeight;
		private int columns;
		private int rows;
		private int cellSize;
		private int lastMove;
		private int currentMove;
		private int playerSide;
		private TextureImage firstMark;
		private TextureImage secondMark;
		private TextureImage[] cells;
		/// <summary>
		/// Chooses firstMark over secondMark for the next placed cell.
		/// </summary>
		private bool useFirstMark;
	}
}
