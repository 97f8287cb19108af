/*
 * Shows a horizontally scrollable row of four symbol tiles that the player can drag, fling and
 * tap, and sends the chosen tile or a close request through PacketSender4. Show must run
 * LoadSymbols before LayoutReels, because the layout reads the tile height from the first loaded
 * sheet. Tick turns touch input into a target scroll position, a selected index and timers.
 * Update2 runs fling decay, edge spring and bounce motion each frame. DrawContent paints the tiles
 * shifted by scrollOffset. The sheets, scroll values and flags are static, so they are shared
 * across instances and outlive this screen until ReleaseResources or ClearCache nulls the sheets.
 */
using App.Core;
using App.Dialogs;
using App.Localization;
using Core;
using Gameplay;
using Network;
using UnityEngine;

namespace Game.Screens
{
	public class ReelGame : SlotBar
	{
		public static ReelGame Instance;

		public DrawCommand Spinner;

		private int selectedIndex;

		private int gridX;

		private int gridY;

		private int cellWidth;

		private int cellHeight;

		private int columns;

		private int hitSize;

		private static TileSheet[] reels;

		public static int scrollPosition;

		public static int scrollOffset;

		public static int springVelocity;

		public static int springForce;

		public static int maxOffset;

		public static bool isReady;

		public static bool isSettled;

		public static TextureImage cachedTexture;

		public static TextureImage[] frameParts;

		public static int pendingBonus;

		public static int pendingMultiplier;

		public static int pendingTokens;

		public static int pendingSpins;

		public static int reelCount;

		public static int spinState;

		public float anchorOffset;

		public float flingVelocity;

		public float lastTouchX;

		public float stopTimer;

		public float pauseTimer;

		public float elapsedTime;

		public float touchStartTime;

		public float lastTouchTime;

		public bool isDragging;

		private int lastPointerX;

		private int bounceStep = 2;

		private int bounceSpeed;

		private int bounceOffset = -40;

		private int bounceDirection = 1;

		public ReelGame()
		{
			this.Spinner = new DrawCommand(StringTable.Text042, 0);
			this.ItemLeft = new DrawCommand(StringResources.pvk(), 2);
			this.AddSlot(1, 1);
		}

		/// <summary>
		/// Loads the sheets only once; a later call reloads them only after ReleaseResources or
		/// ClearCache has set reels back to null. Difficulty is used as Difficulty - 1 into
		/// FallbackLabels, so it must be at least 1. Difficulty 2 loads tiles with LoadResource and
		/// every other value uses FromAsset; the three label frame parts always use LoadResource.
		/// </summary>
		public static void LoadSymbols()
		{
			if (reels != null)
			{
				return;
			}
			ReelGame.reelCount = 4;
			ReelGame.reels = new TileSheet[ReelGame.reelCount];
			ReelGame.frameParts = new TextureImage[3];
			if (Controller.Difficulty == 2)
			{
				for (int i = 0; i < ReelGame.reelCount; i++)
				{
					ReelGame.reels[i] = new TileSheet(TextureImage.LoadResource(StringTable.FallbackLabels[Controller.Difficulty - 1] + StringResources.rvz() + i), 71, 76);
				}
			}
			else
			{
				for (int j = 0; j < ReelGame.reelCount; j++)
				{
					ReelGame.reels[j] = new TileSheet(TextureImage.FromAsset(StringTable.FallbackLabels[Controller.Difficulty - 1] + StringResources.rvz() + j), 71, 76);
				}
			}
			for (int k = 0; k < 3; k++)
			{
				ReelGame.frameParts[k] = TextureImage.LoadResource(StringTable.FallbackLabels[Controller.Difficulty - 1] + StringResources.rwa() + k);
			}
		}

		/// <summary>
		/// Differs from ClearCache only in also clearing ItemMenu.instance.
		/// </summary>
		public static void ReleaseResources()
		{
			ReelGame.reels = null;
			ReelGame.cachedTexture = null;
			ItemMenu.instance = null;
			SplashScreen.LogoImage = null;
		}

		public static void ClearCache()
		{
			ReelGame.reels = null;
			ReelGame.cachedTexture = null;
			SplashScreen.LogoImage = null;
		}

		public static ReelGame GetInstance()
		{
			if (ReelGame.Instance == null)
			{
				ReelGame.Instance = new ReelGame();
			}
			return ReelGame.Instance;
		}

		public override void Show()
		{
			BaseScreen.Scroll = BaseScreen.SelectionIndex;
			this.Index = 2;
			GameScreen.OverlayScreen = null;
			GameScreen.CloseOverlays();
			ReelGame.LoadSymbols();
			base.Show();
			this.LayoutReels();
			if (GameScreen.InputMode == 0)
			{
				GameScreen.InputMode = 1;
			}
			ReelGame.isSettled = (ReelGame.isReady = true);
			EventBus.gio().gim(GameScreen.ViewHeight);
		}

		/// <summary>
		/// Example: ScreenWidth 480 gives cellWidth 120, capped to 100; gridX = (480 - 400) / 2 +
		/// 50 = 90, the centre of the first cell; maxOffset = 400 - 480 = -80, which is clamped to
		/// 0.
		/// </summary>
		public void LayoutReels()
		{
			this.columns = 4;
			this.hitSize = 70;
			this.cellWidth = GameScreen.ScreenWidth / this.columns;
			if (this.cellWidth > 100)
			{
				this.cellWidth = 100;
			}
			this.cellHeight = ReelGame.reels[0].TileHeight + 5;
			this.gridY = GameScreen.ScreenHeight - this.cellHeight * 2 + this.cellHeight / 2;
			this.gridX = (GameScreen.ScreenWidth - this.columns * this.cellWidth) / 2 + this.cellWidth / 2;
			ReelGame.maxOffset = this.columns * this.cellWidth - GameScreen.ScreenWidth;
			if (ReelGame.maxOffset < 0)
			{
				ReelGame.maxOffset = 0;
			}
			ReelGame.ResetPosition();
		}

		/// <summary>
		/// Shrinks ScreenHeight by the header padding and moves the first three slots to sit that
		/// far above ViewHeight. RestartRound later restores the full scaled height.
		/// </summary>
		public static void ResetPosition()
		{
			GameScreen.HeaderOffset = BaseScreen.Padding;
			GameScreen.ScreenHeight = GameScreen.Instance.GetScaledHeight() - GameScreen.HeaderOffset;
			Debug.Log(StringResources.rwb() + GameScreen.ScreenHeight);
			for (int i = 0; i < 3; i++)
			{
				GameScreen.Slots[i].Y = GameScreen.ViewHeight - GameScreen.HeaderOffset;
			}
		}

		public static void RestartRound()
		{
			GameScreen.ViewHeight = (GameScreen.ScreenHeight = GameScreen.Instance.GetScaledHeight());
			Debug.Log(StringResources.rwc() + GameScreen.ScreenHeight);
			GameScreen.Backdrop.Tick();
		}

		/// <summary>
		/// Command 0 acts on the current selection, command 1 closes the round and is also what
		/// OnClose sends, and command 2 sends a request and waits for the reply.
		/// </summary>
		public override void OnCommand(int command)
		{
			switch (command)
			{
			case 0:
			{
				int index = this.selectedIndex;
				if (index >= 0 && index <= 3)
				{
					this.StopAt(this.selectedIndex);
					return;
				}
				if (index != 4)
				{
					return;
				}
				PrizeLadder.GetInstance().BuildLayout();
				return;
			}
			case 1:
				ReelGame.spinState = 1;
				GameScreen.HudPanel.Stop();
				PacketSender4.GetInstance().SendEmptyTg();
				ReelGame.RestartRound();
				GameScreen.OpenWaitBox();
				return;
			case 2:
				PacketSender4.GetInstance().SendIntMarkDirty(1);
				GameScreen.OpenWaitBox();
				return;
			default:
				return;
			}
		}

		public override void OnClose()
		{
			this.OnCommand(1);
		}

		/// <summary>
		/// Stores the chosen tile index as an sbyte in MainScene.pendingAction. It also sets
		/// InputMode to 0, and DrawContent stops drawing tiles while InputMode is not -1.
		/// </summary>
		public void StopAt(int era)
		{
			PacketSender4.GetInstance().SendIntR(3);
			MainScene.pendingAction = (sbyte)era;
			GameScreen.InputMode = 0;
		}

		public void ArmSpinner()
		{
			ReelGame.isSettled = true;
			this.Spinner.Invoke();
		}

		/// <summary>
		/// stopTimer is set to 5 by a short tap in Tick and counts down one per frame. When it
		/// reaches zero it arms the spinner, unless the current scene is Hud.djt.
		/// </summary>
		public override void Update2()
		{
			if (this.stopTimer > 0f)
			{
				this.stopTimer -= 1f;
				if (this.stopTimer == 0f && GameScreen.CurrentScene != Gameplay.Hud.djt)
				{
					this.ArmSpinner();
				}
			}
			if (this.flingVelocity != 0f)
			{
				// Past either edge, the fling is clamped to ±500 and loses a fifth each frame. It
				// is zeroed once |v / 10| falls to 10 or less, which means below 110 in magnitude.
				if (ReelGame.scrollOffset < 0 || ReelGame.scrollOffset > ReelGame.maxOffset)
				{
					if (this.flingVelocity > 500f)
					{
						this.flingVelocity = 500f;
					}
					else if (this.flingVelocity < -500f)
					{
						this.flingVelocity = -500f;
					}
					this.flingVelocity -= this.flingVelocity / 5f;
					if (TrigMath.Abs((int)(this.flingVelocity / 10f)) <= 10)
					{
						this.flingVelocity = 0f;
					}
				}
				// Example: v = 200 moves the offset 13 pixels and leaves v at 190 after the
				// one-twentieth decay.
				ReelGame.scrollOffset += (int)(this.flingVelocity / 15f);
				ReelGame.scrollPosition = ReelGame.scrollOffset;
				this.flingVelocity -= this.flingVelocity / 20f;
			}
			else if (ReelGame.scrollOffset < 0)
			{
				ReelGame.scrollPosition = 0;
			}
			else if (ReelGame.scrollOffset > ReelGame.maxOffset)
			{
				ReelGame.scrollPosition = ReelGame.maxOffset;
			}
			// Fixed-point spring with four fractional bits. Example: target 0 and offset -20 give
			// force 80 and velocity 80, so the offset moves by 80 >> 4 = 5 to -15. The & 15 keeps
			// only the low four bits of velocity for the next frame.
			if (ReelGame.scrollOffset != ReelGame.scrollPosition)
			{
				ReelGame.springForce = ReelGame.scrollPosition - ReelGame.scrollOffset << 2;
				ReelGame.springVelocity += ReelGame.springForce;
				ReelGame.scrollOffset += ReelGame.springVelocity >> 4;
				ReelGame.springVelocity &= 15;
			}
			// Bounce starts at offset -40 with speed 0. The speed grows by bounceStep each frame
			// until the offset passes 0. Then the direction flips and the speed drops by twice the
			// step. It runs only while bounceSpeed stays non-negative.
			if (this.bounceSpeed >= 0)
			{
				this.bounceOffset += this.bounceDirection * this.bounceSpeed;
				this.bounceSpeed += this.bounceDirection * this.bounceStep;
				if (this.bounceSpeed <= 0)
				{
					this.bounceDirection *= -1;
				}
				if (this.bounceOffset > 0)
				{
					this.bounceDirection *= -1;
					this.bounceSpeed -= 2 * this.bounceStep;
				}
			}
		}

		public override void Tick()
		{
			this.elapsedTime += 1f;
			base.Tick();
			// A touch starts a drag only if it lands in a tile's hit box. The box is hitSize
			// square around the tile centre and extends down by a line of value text plus 10
			// pixels. The touch is consumed so no other handler sees it.
			if (GameScreen.IsTouchBegan)
			{
				for (int i = 0; i < ReelGame.reels.Length; i++)
				{
					if (GameScreen.IsPointInRectInt(this.gridX + i % this.columns * this.cellWidth - this.hitSize / 2, this.gridY + i / this.columns * this.cellHeight - this.hitSize / 2, this.hitSize, this.hitSize + Fonts.ValueFont.GetLineHeight() + 10))
					{
						this.lastPointerX = GameScreen.PointerStartX;
						this.touchStartTime = this.elapsedTime;
						this.anchorOffset = (float)ReelGame.scrollOffset;
						this.flingVelocity = 0f;
						GameScreen.IsTouchBegan = false;
						this.isDragging = true;
						break;
					}
				}
			}
			if (this.isDragging)
			{
				float heldTime = this.elapsedTime - this.touchStartTime;
				int deltaX = this.lastPointerX - GameScreen.PointerX;
				this.lastPointerX = GameScreen.PointerX;
				if (GameScreen.IsTouchActive)
				{
					// Records the pointer every second frame as the sample used to measure fling
					// speed on release.
					if (this.elapsedTime % 2f == 0f)
					{
						this.lastTouchX = (float)GameScreen.PointerX;
						this.lastTouchTime = this.elapsedTime;
					}
					this.flingVelocity = 0f;
					// At or beyond an edge, the position follows half of the total drag from the
					// anchor, which gives rubber-band resistance. Inside the range it follows each
					// frame's pointer delta and moves the anchor with it.
					if (ReelGame.scrollPosition <= 0 || ReelGame.scrollPosition >= ReelGame.maxOffset)
					{
						ReelGame.scrollPosition = (int)(this.anchorOffset + (float)(GameScreen.GetDragDeltaX() / 2));
					}
					else
					{
						ReelGame.scrollPosition = (int)(this.anchorOffset + (float)deltaX);
						this.anchorOffset = (float)ReelGame.scrollPosition;
					}
					ReelGame.scrollOffset = ReelGame.scrollPosition;
					// Selection is only updated during the first 20 frames of a hold. Example:
					// gridX 40, cellWidth 80, scroll 0 and pointer x 130 give column (130 - 0) /
					// 80 = 1. The result is clamped to 0 through reels.Length - 1.
					if (heldTime < 20f)
					{
						int column = (ReelGame.scrollPosition + GameScreen.PointerX - (this.gridX - this.cellWidth / 2)) / this.cellWidth;
						int row = (GameScreen.PointerY - (this.gridY - this.cellWidth / 2)) / this.cellHeight;
						this.selectedIndex = row * this.columns + column;
						if (this.selectedIndex < 0)
						{
							this.selectedIndex = 0;
						}
						if (this.selectedIndex >= ReelGame.reels.Length)
						{
							this.selectedIndex = ReelGame.reels.Length - 1;
						}
					}
					// Moving 10 pixels on either axis marks the drag as settled, which removes the
					// highlight. A still hold between 3 and 8 frames clears isSettled so
					// DrawContent highlights the selected tile.
					if (TrigMath.Abs(GameScreen.GetDragDeltaY()) >= 10 || TrigMath.Abs(GameScreen.GetDragDeltaX()) >= 10)
					{
						ReelGame.isSettled = true;
					}
					else if (heldTime > 3f && heldTime < 8f)
					{
						ReelGame.isSettled = false;
					}
				}
				if (GameScreen.IsDragging)
				{
					float swipeDistance = this.lastTouchX - (float)GameScreen.PointerX;
					int swipeFrames = (int)(this.elapsedTime - this.lastTouchTime);
					// A release fling needs more than 40 pixels since the last sample, under 20
					// frames, and a position strictly inside the scroll range. Example: 60 pixels
					// over 3 frames gives velocity 200.
					if (TrigMath.Abs((int)swipeDistance) > 40 && swipeFrames < 20 && ReelGame.scrollPosition > 0 && ReelGame.scrollPosition < ReelGame.maxOffset)
					{
						this.flingVelocity = swipeDistance / (float)swipeFrames * 10f;
					}
					this.lastTouchTime = -1f;
					// A release without 10 pixels of movement counts as a tap. Within 4 frames it
					// starts the stop timer; a longer hold arms the spinner at once if it is not
					// already settled.
					if (TrigMath.Abs(GameScreen.GetDragDeltaY()) < 10 && TrigMath.Abs(GameScreen.GetDragDeltaX()) < 10)
					{
						if (heldTime <= 4f)
						{
							this.stopTimer = 5f;
							ReelGame.isSettled = false;
						}
						else if (!ReelGame.isSettled)
						{
							this.ArmSpinner();
						}
						GameScreen.Backdrop.Update3();
					}
					this.isDragging = false;
				}
			}
		}

		public override void DrawContent(GuiPainter painter)
		{
			GameScreen.Backdrop.Paint(painter);
			// Tiles are drawn only while InputMode is -1. The origin is moved to the first cell
			// centre and shifted left by scrollOffset. The selected tile uses frame 1 while
			// isSettled is false.
			if (ReelGame.reels != null && GameScreen.InputMode == -1)
			{
				if (GameScreen.PanelWidth != 2)
				{
					ReelGame.DrawLabel(painter, StringTable.Text411, GameScreen.ScreenWidth / 2, (this.gridY - this.cellHeight / 2) / 2);
				}
				painter.Translate(this.gridX, this.gridY);
				painter.Translate(-ReelGame.scrollOffset, 0);
				if (GameScreen.InputMode == -1)
				{
					for (int i = 0; i < ReelGame.reels.Length; i++)
					{
						ReelGame.reels[i].DrawTileScaled((this.selectedIndex != i || ReelGame.isSettled) ? 0 : 1, (float)(i % this.columns * this.cellWidth), (float)(i / this.columns * this.cellHeight), 0, 3, painter);
					}
				}
			}
		}

		public override void Draw(GuiPainter painter)
		{
			GameScreen.BeginCameraTransform(painter);
			this.DrawContent(painter);
			base.Draw(painter);
			GameScreen.PrepareCanvas(painter);
		}

		/// <summary>
		/// Builds a label frame from whole middle parts with the left and right caps outside them,
		/// and text centred above the centre line. Example: text width 70 and part width 10 give 9
		/// parts spanning 90 pixels, starting at centerX - 45. With partCount 0 the two caps meet
		/// at centerX.
		/// </summary>
		public static void DrawLabel(GuiPainter painter, string text, int centerX, int centerY)
		{
			int labelWidth = Fonts.SmallFont.MeasureWidth(text) + 20;
			int partWidth = ReelGame.frameParts[1].TileWidth();
			int partCount = labelWidth / partWidth;
			for (int i = 0; i < partCount; i++)
			{
				painter.DrawImageAt(ReelGame.frameParts[1], (float)(centerX - partCount * partWidth / 2 + partWidth * i), (float)(centerY - ReelGame.frameParts[1].TileHeight() / 2), 0);
			}
			painter.DrawImageAt(ReelGame.frameParts[0], (float)(centerX - partCount * partWidth / 2 - ReelGame.frameParts[0].TileWidth()), (float)(centerY - ReelGame.frameParts[1].TileHeight() / 2), 0);
			painter.DrawImageAt(ReelGame.frameParts[2], (float)(centerX - partCount * partWidth / 2 + partCount * partWidth), (float)(centerY - ReelGame.frameParts[1].TileHeight() / 2), 0);
			Fonts.SmallFont.DrawText(painter, text, (float)centerX, (float)(centerY - Fonts.SmallFont.GetLineHeight()), 2);
		}
	}
}
