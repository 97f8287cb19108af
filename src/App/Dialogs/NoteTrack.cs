/*
 * Vertical list of labelled DrawCommand rows in Notes, drawn inside a frame at ViewX/TargetY.
 * Touch drags scroll the list and short presses select a row and activate it. Tick handles touch
 * and slot input, while Update3 runs the delayed selection, pulse decay, scroll spring and BaseY
 * easing. Activating a row first runs the static SelectedItem and then the row's own callback, or
 * forwards the row's key code to the current scene.
 */
using App.Core;
using Core;
using Network;

namespace App.Dialogs
{
	public class NoteTrack : App.Core.ScreenBase
	{
		public static NoteTrack Current;

		public bool IsPlaying;

		public ObjectList Notes;

		public int CurrentIndex;

		public int State;

		public int ViewX;

		public int TargetY;

		public int HitWidth;

		public int HitHeight;

		public int BaseY;

		public int Padding;

		public int RowHeight;

		public int Gap;

		public int Delay;

		public int ScrollTarget;

		public int ScrollPosition;

		public int ScrollVelocity;

		public int ScrollForce;

		public int MaxScroll;

		private int pulse;

		private int noteCount;

		public static DrawCommand SelectedItem;

		public static TextureImage CursorSprite;

		public static TextureImage HighlightSprite;

		private int flingSpeed;

		private int overscrollLimit;

		private int dragStartScroll;

		private int sampleY;

		private int pendingSelectTicks;

		private bool isDragging;

		private bool touchStarted;

		private long pressTick;

		private long tickCount;

		private long sampleTick;

		public static NoteTrack GetInstance()
		{
			if (Current != null)
			{
				return Current;
			}
			return Current = new NoteTrack();
		}

		public NoteTrack()
		{
			InitCursor();
		}

		/// <summary>
		/// Code 0 activates the current row and code 1 clears IsPlaying; other codes are ignored.
		/// </summary>
		public override void OnCommand(int a)
		{
			switch (a)
			{
			case 0:
				ActivateSelected();
				break;
			case 1:
				IsPlaying = false;
				break;
			}
		}

		public void InitCursor()
		{
			// Uses code 1, the value OnCommand treats as clearing IsPlaying.
			ItemUp = new DrawCommand(StringTable.Text003, 1);
		}

		private void ClampIndex()
		{
			if (CurrentIndex < 0)
			{
				CurrentIndex = 0;
			}
			if (CurrentIndex >= noteCount)
			{
				CurrentIndex = 0;
			}
		}

		public void SetPosition(int a, int b)
		{
			// Negative coordinates are clamped to 0.
			ViewX = a;
			TargetY = b;
			if (ViewX < 0)
			{
				ViewX = 0;
			}
			if (TargetY < 0)
			{
				TargetY = 0;
			}
		}

		private void ActivateSelected()
		{
			// SelectedItem runs before the row under CurrentIndex. Each one runs either its
			// callback or, when it has none, its code.
			IsPlaying = false;
			if (SelectedItem != null)
			{
				if (SelectedItem.Callback != null)
				{
					SelectedItem.Callback.Execute();
				}
				else
				{
					OnCommand(SelectedItem.Code);
				}
			}
			DrawCommand item = (DrawCommand)Notes.GetAt(CurrentIndex);
			if (item.Callback != null)
			{
				item.Callback.Execute();
			}
			else
			{
				GameScreen.CurrentScene.OnKeyUp(item.Code);
			}
		}

		public override void Tick()
		{
			HandleTouch();
			GameScreen.Backdrop.HandleSlotInput(ItemUp, ItemLeft, ItemDown, ItemRight);
			// pendingSelectTicks is decremented both here and in Update3.
			if (pendingSelectTicks > 0)
			{
				pendingSelectTicks--;
				if (pendingSelectTicks == 0)
				{
					SelectAtPointer();
				}
			}
		}

		private void SelectAtPointer()
		{
			int a = RowHeight;
			int b = BaseY + GameScreen.TopOffset;
			// Example: RowHeight 30, BaseY 50, TopOffset 0, ScrollTarget 60 and pointer y 95 give
			// (60 + 45)/30 = 3. An out-of-range row only pauses the track.
			int row = (ScrollTarget + GameScreen.PointerY - b) / a;
			if (row >= 0 && row < noteCount)
			{
				CurrentIndex = row;
				ActivateSelected();
			}
			// Pausing hides the row highlight in DrawTrack.
			IsPaused = true;
		}

		private void HandleTouch()
		{
			tickCount++;
			// Touch is handled only in state 0, the only state in which DrawFrame draws the track.
			if (State != 0)
			{
				return;
			}
			if (GameScreen.IsTouchBegan)
			{
				touchStarted = true;
				// The hit area extends 2 px to each side and 7 px above the track.
				if (GameScreen.PointInRectInt(ViewX - 2, BaseY - 7 + GameScreen.TopOffset, HitWidth + 4, HitHeight + 15))
				{
					IsLocked = true;
					GameScreen.IsTouchBegan = false;
					dragStartScroll = ScrollPosition;
					pressTick = tickCount;
					isDragging = true;
				}
			}
			if (isDragging)
			{
				int dragDelta = GameScreen.GetDragDeltaY();
				long heldTicks = tickCount - pressTick;
				if (GameScreen.IsTouchActive)
				{
					if (GameScreen.FrameCounter % 3 == 0)
					{
						sampleY = GameScreen.PointerY;
						sampleTick = tickCount;
					}
					flingSpeed = 0;
					// While the pointer has moved less than 20 px from the press, the highlight
					// follows the row under it. Beyond 20 px the highlight is hidden. A still
					// press held for 4 to 7 ticks shows it.
					if (TrigMath.Abs(dragDelta) < 20)
					{
						int top = BaseY + 1 + GameScreen.TopOffset;
						int rowHeight = RowHeight;
						int row = (ScrollTarget + GameScreen.PointerY - top) / rowHeight;
						if (row >= 0 && row < noteCount)
						{
							CurrentIndex = row;
						}
					}
					if (TrigMath.Abs(dragDelta) >= 20)
					{
						IsPaused = true;
					}
					else if (heldTicks > 3 && heldTicks < 8)
					{
						IsPaused = false;
					}
					ScrollTarget = dragStartScroll + dragDelta;
					// Past either end the drag moves at a third of the pointer travel, which gives
					// a rubber-band feel.
					if (ScrollTarget < 0 || ScrollTarget > MaxScroll)
					{
						ScrollTarget = dragStartScroll + dragDelta / 3;
					}
					ScrollPosition = ScrollTarget;
				}
				if (GameScreen.IsDragging && GameScreen.PointInRectInt(ViewX - 2, BaseY - 7 + GameScreen.TopOffset, HitWidth + 4, HitHeight + 15))
				{
					int elapsed = (int)(tickCount - sampleTick);
					int travel = sampleY - GameScreen.PointerY;
					// A fling needs more than 40 px of travel since the last sample, taken under
					// 10 ticks ago, while strictly inside the range. Example: 60 px over 3 ticks
					// gives 60/3*10 = 200.
					if (TrigMath.Abs(travel) > 40 && elapsed < 10 && ScrollTarget > 0 && ScrollTarget < MaxScroll)
					{
						flingSpeed = travel / elapsed * 10;
					}
					sampleTick = -1L;
					if (TrigMath.Abs(dragDelta) < 20)
					{
						// A short press schedules the selection 5 counts later. A longer still
						// press selects at once when the highlight is visible.
						if (heldTicks <= 4)
						{
							IsPaused = false;
							pendingSelectTicks = 5;
						}
						else if (!IsPaused)
						{
							SelectAtPointer();
						}
					}
					GameScreen.IsDragging = false;
				}
			}
			if (touchStarted && GameScreen.IsDragging)
			{
				touchStarted = false;
				// A release from a touch that never started a drag on the track clears IsPlaying.
				if (!isDragging)
				{
					IsPlaying = false;
				}
				isDragging = false;
				GameScreen.IsDragging = false;
			}
		}

		public override void Draw(GuiPainter g)
		{
			DrawFrame(g);
			GameScreen.BeginCameraTransform(g);
			if (GameScreen.ActiveModal == null)
			{
				GameScreen.Backdrop.DrawStatusBar(g);
				GameScreen.Backdrop.DrawSlotLabels(g, ItemUp, ItemDown, ItemLeft, ItemRight);
			}
		}

		public void DrawTrack(GuiPainter a)
		{
			GameScreen.BeginCameraTransform(a);
			a.DrawImageAt(CursorSprite, ViewX, TargetY - 5, 0);
			a.SetClip(ViewX, TargetY + 5, HitWidth, HitHeight - 20);
			a.Translate(ViewX + 3, BaseY + 1);
			a.Translate(0, -ScrollPosition);
			int textOffset = (RowHeight - Controller.boz) / 2;
			for (int i = 0; i < noteCount; i++)
			{
				a.SetColor(0);
				if (!IsPaused && i == CurrentIndex)
				{
					a.DrawTextureFlippedInt(HighlightSprite, 0, i * RowHeight, HitWidth - 6, RowHeight, 0);
				}
				Fonts.ValueFont.DrawText(a, ((DrawCommand)Notes.GetAt(i)).Label, 5, i * RowHeight + textOffset, 0);
			}
		}

		public void DrawFrame(GuiPainter a)
		{
			if (noteCount != 0)
			{
				// Translating by the negative current offset returns the painter to its origin
				// before drawing.
				a.Translate(-a.GetOffsetX(), -a.GetOffsetY());
				if (State == 0)
				{
					DrawTrack(a);
				}
			}
		}

		public override void Update3()
		{
			if (pendingSelectTicks > 0)
			{
				pendingSelectTicks--;
				if (pendingSelectTicks == 0)
				{
					SelectAtPointer();
				}
			}
			if (pulse != 0)
			{
				// Halves pulse toward 0 each frame. Positive values reach 0 (8, 4, 2, 1, 0), but
				// negative values stop at -1 (-8, -4, -2, -1), which the next check resets.
				pulse += -pulse >> 1;
			}
			if (pulse == -1)
			{
				pulse = 0;
			}
			ApplyScrollPhysics();
			EaseBaseY();
		}

		public void ApplyScrollPhysics()
		{
			// Same fling decay, overscroll stop and spring as DragBoard. Here the scroll rests at
			// 0 at the top and is pulled back even while a touch is held.
			if (flingSpeed != 0)
			{
				if (ScrollPosition < 0 || ScrollPosition > MaxScroll)
				{
					flingSpeed -= flingSpeed / 4;
					ScrollPosition += flingSpeed / 20;
					if (flingSpeed / 10 <= 1)
					{
						flingSpeed = 0;
					}
				}
				if (ScrollPosition < 0)
				{
					if (ScrollPosition < -overscrollLimit / 2)
					{
						ScrollPosition = -overscrollLimit / 2;
						ScrollTarget = 0;
						flingSpeed = 0;
					}
				}
				else if (ScrollPosition > MaxScroll)
				{
					if (ScrollPosition > MaxScroll + overscrollLimit / 2)
					{
						ScrollPosition = MaxScroll + overscrollLimit / 2;
						ScrollTarget = MaxScroll;
						flingSpeed = 0;
					}
				}
				else
				{
					ScrollPosition += flingSpeed / 10;
				}
				ScrollTarget = ScrollPosition;
				flingSpeed -= flingSpeed / 10;
				if (flingSpeed / 10 == 0)
				{
					flingSpeed = 0;
				}
			}
			else if (ScrollPosition < 0)
			{
				ScrollTarget = 0;
			}
			else if (ScrollPosition > MaxScroll)
			{
				ScrollTarget = MaxScroll;
			}
			if (ScrollPosition != ScrollTarget)
			{
				ScrollForce = (ScrollTarget - ScrollPosition << 2);
				ScrollVelocity += ScrollForce;
				ScrollPosition += ScrollVelocity >> 4;
				ScrollVelocity &= 15;
			}
		}

		private void EaseBaseY()
		{
			if (BaseY > TargetY)
			{
				int step = BaseY - TargetY >> 2;
				if (step < 1)
				{
					step = 1;
				}
				BaseY -= step;
			}
			BaseY = TargetY;
		}
	}
}
