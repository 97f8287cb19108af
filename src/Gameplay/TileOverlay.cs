/*
 * Draws one map tile object, skipping it when it lies more than 10 pixels outside the camera's
 * horizontal view. It draws an optional coin badge and the event's frame sequence. While the event
 * is unfinished, it also draws icons, plus a label, timer and progress bars when the tile is under
 * the town cursor. Draw also advances a chain of four 9-frame overlay animations, played intro,
 * hold, blink, outro, so their speed follows the draw rate.
 */
namespace Gameplay
{
	using Core;
	using Game;
	using Network;
	using App.Dialogs;
	using App.Localization;

	public class TileOverlay : MapObject
	{
		public int TileX, TileY, EventId;
	public short ElapsedTime;
	public long StartTick;
	public bool IsSelected, HasLeftIcon, HasRightIcon, ShowBadge;
	public sbyte CompletionPercent, BarFill, Level, Number;
	public int Variant;
	public bool IsAnimating, IsPlayingBlink, IsPlayingHold, IsPlayingIntro, IsPlayingOutro;
	public static TileSheet BlinkAnimation;
	public static TileSheet HoldAnimation;
	public static TileSheet IntroAnimation;
	public static TileSheet OutroAnimation;
	public int AnimationFrame;

	public TileOverlay ()
	{
	}

	public override void Draw (GuiPainter painter)
	{
		if (X < CameraViewport.GetShared().ViewX - 10 || X > CameraViewport.GetShared().ViewX + GameScreen.ScreenWidth + 10)
		{
			return;
		}
		if (ShowBadge)
		{
			if (EntityBase.Difficulty == 2)
			{
				painter.DrawImageAt(TownScreen.coinSprite, X - 13, Y - 18, 0);
			}
			else
			{
				painter.DrawImageAt(TownScreen.coinSprite, X - 11, Y - 15, 0);
			}
		}
		int cursorX, cursorY;
			cursorX = TownScreen.cursorCell.CellX;
			cursorY = TownScreen.cursorCell.CellY;
		if (TileX == cursorX && TileY == cursorY)
		{
			Fonts.FontRenderer.DrawString(painter, StringResources.GetTileLabel() + Number, X, Y - 44, 2);
		}
		// With no event, only the badge and the cursor label are drawn.
		if (EventId == -1)
		{
			return;
		}
		FrameSequence sequence = Events.GetFrameSequence(EventId);
		sequence.Draw(painter, Variant, X, Y, GuiPainter.AlignBottom | GuiPainter.AlignCenterX);
		int duration;
		// Detail drawing stops once ElapsedTime passes (OffsetX + LastIndex) * 60 with LastIndex
		// above 0, at 100 percent completion, or when ElapsedTime is negative.
		duration = sequence.OffsetX * 60 + sequence.LastIndex * 60;
		if (ElapsedTime > duration && sequence.LastIndex > 0 || CompletionPercent == 100 || ElapsedTime < 0)
		{
			return;
		}
		if (HasRightIcon)
		{
			painter.DrawImageAt(TownScreen.buttonSprites[1], X + 5, Y - 2, 3);
		}
		if (HasLeftIcon)
		{
			painter.DrawImageAt(TownScreen.buttonSprites[0], X - 7, Y, 3);
		}
		if (TileX == cursorX && TileY == cursorY)
		{
			sequence.Draw(painter, 7, cursorX * 24 - 3, cursorY * 24 - 40, GuiPainter.AlignBottom | GuiPainter.AlignCenterX);
			painter.DrawTextureFlippedInt(HudRenderer.MenuTextures[0], cursorX * 24 - 3, cursorY * 24 - 37, 31, 4, 0);
			// The fill bar is BarFill percent of 31 pixels; for example, 50 gives 15.
			painter.DrawTextureFlippedInt(HudRenderer.MenuTextures[1], cursorX * 24 - 3, cursorY * 24 - 37, BarFill * 31 / 100, 4, 0);
			long remaining;
			// Remaining time is OffsetX * 3600 - StartTick, floored at 0, and shown as hours and
			// minutes; for example, 5000 shows 1 and 23. Once OffsetX * 60 - ElapsedTime is 0 or
			// less, CompletedLabel replaces it.
			remaining = sequence.OffsetX * 60 * 60 - StartTick;
			long left;
			left = sequence.OffsetX * 60 - ElapsedTime;
			string label;
			label = StringResources.GetString5();
			if (remaining < 0)
			{
				remaining = 0;
			}
			long hours, minutes;
			hours = remaining / 60 / 60;
			minutes = remaining / 60 % 60;
			label = label + hours + StringResources.GetString224() + minutes;
			if (left <= 0)
			{
				label = StringTable.CompletedLabel;
			}
			Fonts.FontRenderer.DrawString(painter, label, cursorX * 24 + 5, cursorY * 24 - 40 - Controller.TextHeight, 0);
			int progress;
			// Progress is scaled to 30 steps and held between 1 and 29 while running, then set to
			// 30 once ElapsedTime exceeds OffsetX * 60. For example, OffsetX 2 and ElapsedTime 60
			// give 50 percent, 15 steps and a 15-pixel bar.
			progress = ElapsedTime * 100 / (sequence.OffsetX * 60);
			progress = progress * 30 / 100;
			if (progress == 0)
			{
				progress = 1;
			}
			if (progress >= 30)
			{
				progress = 29;
			}
			if (sequence.OffsetX * 60 - ElapsedTime < 0)
			{
				progress = 30;
			}
			painter.DrawTextureFlippedInt(HudRenderer.MenuTextures[0], cursorX * 24 - 3, cursorY * 24 - 32, 31, 4, 0);
			painter.DrawTextureFlippedInt(HudRenderer.MenuTextures[2], cursorX * 24 - 3, cursorY * 24 - 32, progress * 31 / 30, 4, 0);
			// With both icons shown, the right tile moves 6 pixels right and the left tile 6
			// pixels left, so they sit side by side.
			int shift;
			shift = 0;
			if (HasRightIcon)
			{
				shift = 1;
				TownScreen.tileSprite.DrawTile(1, cursorX * 24 + 5 + (HasLeftIcon ? 6 : 0), cursorY * 24 - 22, 0, painter);
			}
			if (HasLeftIcon)
			{
				TownScreen.tileSprite.DrawTile(0, cursorX * 24 + 4 - shift * 6, cursorY * 24 - 22, 0, painter);
			}
		}
		// Each phase adds one frame per draw and shows tile AnimationFrame / 2 (0 to 4). At 9 it
		// resets the frame and clears its own flag, and IsAnimating clears once no later phase is
		// pending. Each later phase requires the earlier flags to be clear, which fixes the order.
		// When a phase ends, the next one starts in the same draw.
		if (IsAnimating)
		{
			if (IsPlayingIntro)
			{
				AnimationFrame++;
				if (AnimationFrame >= 9)
				{
					AnimationFrame = 0;
					if (!IsPlayingBlink && !IsPlayingHold && !IsPlayingOutro)
					{
						IsAnimating = false;
					}
					IsPlayingIntro = false;
				}
				IntroAnimation.DrawTile(AnimationFrame / 2, X - 24, Y - 24, 0, painter);
			}
			if (!IsPlayingIntro && IsPlayingHold)
			{
				AnimationFrame++;
				if (AnimationFrame >= 9)
				{
					AnimationFrame = 0;
					if (!IsPlayingBlink && !IsPlayingOutro)
					{
						IsAnimating = false;
					}
					IsPlayingHold = false;
				}
				HoldAnimation.DrawTile(AnimationFrame / 2, X - 24, Y - 24, 0, painter);
			}
			if (!IsPlayingHold && !IsPlayingIntro && IsPlayingBlink)
			{
				AnimationFrame++;
				if (AnimationFrame >= 9)
				{
					AnimationFrame = 0;
					if (!IsPlayingOutro)
					{
						IsAnimating = false;
					}
					IsPlayingBlink = false;
				}
				BlinkAnimation.DrawTile(AnimationFrame / 2, X - 24, Y - 24, 0, painter);
			}
			if (!IsPlayingHold && !IsPlayingIntro && !IsPlayingBlink && IsPlayingOutro)
			{
				AnimationFrame++;
				if (AnimationFrame >= 9)
				{
					AnimationFrame = 0;
					IsAnimating = false;
					IsPlayingOutro = false;
				}
				OutroAnimation.DrawTile(AnimationFrame / 2, X - 24, Y - 24, 0, painter);
			}
		}
	}
	}
}
