/*
 * Shows a single shared modal panel with an actor's stats drawn on top of whatever screen was
 * current. Show stores the actors, loads row icons once, works out the panel layout, and adds an
 * optional action button. It then calls Enter, which records the previous scene before this screen
 * takes over. Tick runs a press, drag-off cancel and release cycle for the close box and the two
 * tabs. Release hands control back by showing the previous screen and dropping references. Draw
 * and Update2 forward to the previous screen first, so it keeps rendering and updating underneath.
 * CloseAction sends the chosen code and closes the panel.
 */
using App.Core;
using App.Localization;
using Core;
using Gameplay;
using Network;
using UnityEngine;
namespace App.Dialogs;

public class BattlePreviewScreen : BaseScreen
{
	/// <summary>
	/// Set only by GetInstance. CloseAction reaches the panel through this field, so the panel must
	/// have been obtained through GetInstance.
	/// </summary>
	public static BattlePreviewScreen Instance;

	public int PanelX;

	public int PanelY;

	public int PanelWidth;

	public int PanelHeight;

	public int RowsTop;

	public int RowHeight;

	public int TitleY;

	public int LeftLabelWidth;

	public int RightLabelWidth;

	/// <summary>
	/// Set to 5 while the close box is held and reset to 0 otherwise. Draw passes ActionState / 3
	/// to the option list, giving 1 while pressed and 0 when idle.
	/// </summary>
	public sbyte ActionState;

	/// <summary>
	/// Captured by Enter. Release, Update2 and Draw all dereference it, so Enter (called from Show)
	/// must run before any of them.
	/// </summary>
	private BaseScreen previousScreen;

	public TextureImage[] PartIcons;

	public TextureImage[] RowIcons;

	private TextureImage portraitFrame;

	private TextureImage portraitFrameAlt;

	public TextureImage OverlayImage;

	private Actor opponent;

	private Actor actor;

	private sbyte firstMode;

	private sbyte secondMode;

	private string caption = StringResources.GetString5();

	private int selectedTab = 0;

	private bool isPressed = false;

	/// <summary>
	/// Index of the tab under an active press, or -1 when none is pressed.
	/// </summary>
	private sbyte pressedTab = -1;

	public static BattlePreviewScreen GetInstance()
	{
		if (Instance != null)
		{
			return Instance;
		}
		Instance = new BattlePreviewScreen();
		return Instance;
	}

	public BattlePreviewScreen()
	{
		PanelWidth = Gameplay.Hud.djy;
		// This starting height is replaced by Show's computed height on every Show.
		PanelHeight = Gameplay.Hud.djz;
		// Five part icons are loaded, but Draw uses only the first four.
		PartIcons = new TextureImage[5];
		for (int i = 0; i < 5; i++)
		{
			PartIcons[i] = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.row() + i);
		}
		OverlayImage = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.rox());
	}

	public override void Enter()
	{
		// This must be read before base.Enter replaces CurrentScene. In the other order, the panel
		// would record itself and Release would reopen it.
		previousScreen = GameScreen.CurrentScene;
		base.Enter();
	}

	public void Release()
	{
		// Showing the previous screen runs its Enter and makes it current again. Clearing
		// portraitFrame makes LoadImages reload the frames and row icons on the next Show.
		previousScreen.Show();
		ItemDown = null;
		opponent = null;
		actor = null;
		portraitFrame = null;
		portraitFrameAlt = null;
	}

	public void Show(Actor player, Actor enemy, string title, short commandId, sbyte modeA, sbyte modeB, string captionText, short actionCode, string actionLabel)
	{
		opponent = enemy;
		actor = player;
		firstMode = modeA;
		secondMode = modeB;
		caption = captionText;
		// Must precede the RowHeight line, which reads RowIcons.
		LoadImages();
		actor.Layer = Walker.DefaultLayer;
		if (enemy != null)
		{
			enemy.Layer = Walker.BaseLayer;
		}
		// Example: a row icon 20 px high gives RowHeight 30 and PanelHeight 120 + 90 + 40 = 250.
		// On difficulty 1, RowsTop is 250 - 138 = 112. Otherwise it is 250 - 174 = 76, leaving
		// more room below the rows.
		RowHeight = RowIcons[2].TileHeight() + 10;
		PanelX = (GameScreen.ScreenWidth - PanelWidth) / 2;
		PanelHeight = 120 + RowHeight * 3 + 40;
		TitleY = 25;
		if (Controller.Difficulty == 1)
		{
			RowsTop = PanelHeight - (RowHeight * 3 + 48);
		}
		else
		{
			RowsTop = PanelHeight - (RowHeight * 3 + 84);
		}
		// Centres the panel in the view height, then shifts it down by half the tab height,
		// because the tabs are drawn above PanelY.
		PanelY = (GameScreen.ViewHeight - PanelHeight) / 2 + ListMenu.defaultStyle / 2;
		ItemDown = null;
		// The button exists only when a label other than StringResources.GetString5() is given.
		// Otherwise ItemDown stays null from the line above.
		if (actionLabel != StringResources.GetString5())
		{
			ItemDown = new DrawCommand(actionLabel, new CloseAction(actionCode));
			ItemDown.OffsetX = PanelX + 20 + ListMenu.reserveA / 2;
			ItemDown.OffsetY = PanelY + RowsTop + ListMenu.defaultStyle - ListMenu.reserveB - 3;
		}
		// Measures the three row labels and the right-hand values (Frames[2] to Frames[4]) with
		// the value font. Each width field keeps the largest result, and Draw aligns text against
		// these widths.
		for (int x = 0; x < 3; x++)
		{
			string text = StringResources.GetString5();
			// Row 0 uses the lives text when Lives is not -1, and otherwise uses ValueSetQ[0] plus
			// Hundreds. Draw makes the same choice, so the measured and drawn strings match.
			if (x == 0 && actor.Lives != -1)
			{
				text = StringTable.Text577 + actor.Lives;
			}
			else
			{
				text = StringTable.ValueSetQ[x] + ((x == 0) ? ("" + actor.Hundreds) : StringResources.GetString5());
			}
			int width = Fonts.ValueFont.MeasureWidth(text);
			if (width > LeftLabelWidth)
			{
				LeftLabelWidth = width;
			}
			width = Fonts.ValueFont.MeasureWidth("" + actor.Frames[2 + x]);
			if (width > RightLabelWidth)
			{
				RightLabelWidth = width;
			}
		}
		// Trims the measured label width after measuring. Draw right-aligns the labels 2 px left
		// of margin + LeftLabelWidth.
		LeftLabelWidth -= 4;
		Enter();
		// Enter runs only after the layout is complete, then any open overlays are closed.
		GameScreen.CloseOverlays();
	}

	private void LoadImages()
	{
		if (portraitFrame == null)
		{
			portraitFrame = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.roy());
			portraitFrameAlt = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.roz());
			RowIcons = new TextureImage[3];
			for (int i = 0; i < 3; i++)
			{
				RowIcons[i] = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.rpa() + i);
			}
		}
	}

	public override void Update2()
	{
		// Keeps the underlying screen's logic running while the panel is on top.
		previousScreen.Update2();
	}

	public override void Tick()
	{
		base.Tick();
		// Each tab is SlotSize + 20 wide. With SlotSize 60, tab 0 spans PanelX + 12 to PanelX + 92
		// and tab 1 spans PanelX + 92 to PanelX + 172.
		int tabWidth = SlotSize + 20;
		if (GameScreen.IsTouchBegan)
		{
			// The close box is a 40 × 40 rect with its corner at (PanelX + PanelWidth - 20, PanelY
			// + TopBarHeight - 23). Draw outlines the same rect.
			if (GameScreen.PointInRectInt(PanelX + PanelWidth + 5 - 5 - 20, PanelY + TopBarHeight - 6 + 3 - 20, 40, 40))
			{
				isPressed = true;
				// Clearing IsTouchBegan consumes the touch so later handlers this frame ignore it.
				GameScreen.IsTouchBegan = false;
				ActionState = 5;
			}
			else
			{
				for (int i = 0; i < 2; i++)
				{
					if (GameScreen.PointInRectInt(PanelX + 12 + i * tabWidth, PanelY - ListMenu.defaultStyle, tabWidth, (int)ListMenu.defaultStyle))
					{
						isPressed = true;
						GameScreen.IsTouchBegan = false;
						pressedTab = (sbyte)i;
						break;
					}
				}
			}
		}
		if (!isPressed)
		{
			return;
		}
		// While the touch is held, moving off the pressed target cancels only its highlight.
		// isPressed stays true until the release step.
		if (GameScreen.IsTouchActive)
		{
			if (ActionState == 5 && !GameScreen.PointInRectInt(PanelX + PanelWidth + 5 - 5 - 20, PanelY + TopBarHeight - 6 + 3 - 20, 40, 40))
			{
				ActionState = 0;
			}
			else if (pressedTab != -1 && !GameScreen.PointInRectInt(PanelX + 12 + pressedTab * tabWidth, PanelY - ListMenu.defaultStyle, tabWidth, (int)ListMenu.defaultStyle))
			{
				pressedTab = -1;
			}
		}
		// The code treats IsDragging as the end of the press. Only then is a tab selected or the
		// panel released.
		if (!GameScreen.IsDragging)
		{
			return;
		}
		GameScreen.IsDragging = false;
		isPressed = false;
		// A tab that stays pressed until release becomes the selected tab. The close box releases
		// the panel only if it kept ActionState 5 through the drag.
		if (pressedTab != -1)
		{
			selectedTab = pressedTab;
			pressedTab = -1;
		}
		else if (ActionState == 5)
		{
			Release();
			ActionState = 0;
		}
	}

	public override void Draw(GuiPainter painter)
	{
		// The previous screen's content is drawn first, so the panel appears over it.
		previousScreen.DrawContent(painter);
		GameScreen.BeginCameraTransform(painter);
		GameScreen.Backdrop.DrawOptionList(painter, PanelX, PanelY - ListMenu.defaultStyle, PanelHeight + ListMenu.defaultStyle, PanelWidth, selectedTab, ListMenu.GetInstance().animSpeed, SlotSize, (int)ListMenu.defaultStyle, 2, 2, ListMenu.GetInstance().itemTimers, ListMenu.GetInstance().itemOffsets, StringTable.ValueSetW[selectedTab], (sbyte)(ActionState / 3), -1, false, false, StringTable.ValueSetW);
		// Translations add up. From here coordinates are relative to the panel origin, and after
		// the separator they are also offset by RowsTop.
		painter.Translate(PanelX, PanelY);
		int iconStep = 23;
		int margin = 20;
		// The four part icons are stacked on a 23 px grid, centred at x = 27 and y = 31 + 23i. The
		// values beside them use the same row centres.
		for (int i = 0; i < 4; i++)
		{
			painter.DrawImageAt(PartIcons[i], 16 + iconStep / 2, 20 + iconStep / 2 + i * iconStep, 3);
		}
		Fonts.ValueFont.DrawText(painter, "" + actor.Stats[0], 16 + iconStep, 20 + iconStep / 2 - Fonts.ValueFont.GetLineHeight() / 2);
		Fonts.ValueFont.DrawText(painter, "" + actor.Stats[2], 16 + iconStep, 20 + iconStep / 2 + iconStep - Fonts.ValueFont.GetLineHeight() / 2);
		Fonts.ValueFont.DrawText(painter, "" + actor.Stats[3], 16 + iconStep, 20 + iconStep / 2 + iconStep * 2 - Fonts.ValueFont.GetLineHeight() / 2);
		Fonts.ValueFont.DrawText(painter, actor.Hundreds + StringResources.GetString226() + actor.Fraction + StringResources.GetString4(), 16 + iconStep, 20 + iconStep / 2 + iconStep * 3 - Fonts.ValueFont.GetLineHeight() / 2);
		int barWidth = 0;
		// The portrait frame is placed 20 px in from the panel's right edge, and the actor overlay
		// is drawn inside it.
		painter.DrawImageAt(portraitFrame, PanelWidth - portraitFrame.TileWidth() - 20, TitleY, 0);
		actor.DrawOverlay(painter, PanelWidth - portraitFrame.TileWidth() - 20 + 40, TitleY + portraitFrame.TileHeight() - 10, true);
		painter.Translate(0, RowsTop);
		// Two 1 px lines of different colours form the separator at the top of the rows area.
		painter.SetColor(29068);
		painter.DrawSolidRect(20f, 0f, PanelWidth - 40, 1f);
		painter.SetColor(12255224);
		painter.DrawSolidRect(20f, 1f, PanelWidth - 40, 1f);
		// Vertically centres the three rows in the space left below RowsTop after the tab height.
		// For example, (250 - 112 - 30 - 90) / 2 - 2 = 7.
		int barsTop = (PanelHeight - RowsTop - ListMenu.defaultStyle - RowHeight * 3) / 2 - 2;
		for (int j = 0; j < 3; j++)
		{
			// RowIcons[2] is the bar frame for both the left and right column of each row.
			painter.DrawImageAt(RowIcons[2], margin + LeftLabelWidth + RowIcons[2].TileWidth() / 2, barsTop + RowHeight / 2 + RowHeight * j, 3);
			painter.DrawImageAt(RowIcons[2], PanelWidth - margin - RightLabelWidth - RowIcons[2].TileWidth() / 2, barsTop + RowHeight / 2 + RowHeight * j, 3);
			if (j == 0)
			{
				if (actor.Lives != -1)
				{
					Fonts.ValueFont.DrawText(painter, StringTable.Text577 + actor.Lives, margin + LeftLabelWidth - 2, barsTop + RowHeight / 2 + RowHeight * j - Fonts.ValueFont.GetLineHeight() / 2 - 2, 1);
				}
				else
				{
					Fonts.ValueFont.DrawText(painter, StringTable.ValueSetQ[j] + ((j == 0) ? ("" + actor.Hundreds) : StringResources.GetString5()), margin + LeftLabelWidth - 2, barsTop + RowHeight / 2 + RowHeight * j - Fonts.ValueFont.GetLineHeight() / 2 - 2, 1);
				}
			}
			else
			{
				Fonts.ValueFont.DrawText(painter, StringTable.ValueSetQ[j] + ((j == 0) ? ("" + actor.Hundreds) : StringResources.GetString5()), margin + LeftLabelWidth - 2, barsTop + RowHeight / 2 + RowHeight * j - Fonts.ValueFont.GetLineHeight() / 2 - 2, 1);
			}
			Fonts.ValueFont.DrawText(painter, StringTable.ValueSetQ[3 + j], PanelWidth - margin - RightLabelWidth - RowIcons[2].TileWidth() - 2, barsTop + RowHeight / 2 + RowHeight * j - Fonts.ValueFont.GetLineHeight() / 2 - 2, 1);
		}
		// Row 0 shows Phase as its percentage when Lives is set, and Fraction otherwise. Rows 1
		// and 2 show Frames[0] and Frames[1].
		if (actor.Lives != -1)
		{
			Fonts.ValueFont.DrawText(painter, actor.Phase + StringResources.GetString4(), margin + LeftLabelWidth + RowIcons[2].TileWidth() + 2, barsTop + RowHeight / 2 - Fonts.ValueFont.GetLineHeight() / 2 - 3);
		}
		else
		{
			Fonts.ValueFont.DrawText(painter, actor.Fraction + StringResources.GetString4(), margin + LeftLabelWidth + RowIcons[2].TileWidth() + 2, barsTop + RowHeight / 2 - Fonts.ValueFont.GetLineHeight() / 2 - 3);
		}
		for (int k = 0; k < 3; k++)
		{
			if (k > 0)
			{
				Fonts.ValueFont.DrawText(painter, "" + actor.Frames[k - 1], margin + LeftLabelWidth + RowIcons[2].TileWidth() + 2, barsTop + RowHeight / 2 + RowHeight * k - Fonts.ValueFont.GetLineHeight() / 2 - 2);
			}
			Fonts.ValueFont.DrawText(painter, "" + actor.Frames[2 + k], PanelWidth - margin - RightLabelWidth + 2, barsTop + RowHeight / 2 + RowHeight * k - Fonts.ValueFont.GetLineHeight() / 2 - 2);
		}
		int iconShift = 0;
		// On difficulty 2, the bar fill images are raised by 1 px.
		if (Controller.Difficulty == 2)
		{
			iconShift = 1;
		}
		// Each bar fill is shown by clipping RowIcons[1] to value × tile width / 100. A value of
		// 40 on a 50 px tile shows 20 px. The left bar uses Phase, Fraction or Frames[l - 1], and
		// the right bar uses Frames[2 + l].
		for (int l = 0; l < 3; l++)
		{
			if (l == 0)
			{
				if (actor.Lives != -1)
				{
					barWidth = actor.Phase * RowIcons[1].TileWidth() / 100;
				}
				else
				{
					barWidth = actor.Fraction * RowIcons[1].TileWidth() / 100;
				}
			}
			else
			{
				barWidth = actor.Frames[l - 1] * RowIcons[1].TileWidth() / 100;
			}
			painter.SetClip(margin + LeftLabelWidth + 1, barsTop + RowHeight * l, barWidth, RowHeight);
			painter.DrawImageAt(RowIcons[1], margin + LeftLabelWidth + RowIcons[2].TileWidth() / 2 + 1, barsTop + RowHeight / 2 + RowHeight * l - iconShift, 3);
			barWidth = actor.Frames[2 + l] * RowIcons[1].TileWidth() / 100;
			painter.SetClip(PanelWidth - margin - RightLabelWidth - RowIcons[2].TileWidth() + 2, barsTop + RowHeight * l, barWidth, RowHeight);
			painter.DrawImageAt(RowIcons[1], PanelWidth - margin - RightLabelWidth - RowIcons[2].TileWidth() / 2 + 1, barsTop + RowHeight / 2 + RowHeight * l - iconShift, 3);
		}
		// Resets the clip to the rows area so the RowIcons[0] layer drawn next over each bar is
		// not cut by the last bar's clip.
		painter.SetClip(0, 0, PanelWidth, PanelHeight - ListMenu.defaultStyle - RowsTop);
		for (int m = 0; m < 3; m++)
		{
			painter.DrawImageAt(RowIcons[0], margin + LeftLabelWidth + RowIcons[2].TileWidth() / 2 + 1, barsTop + RowHeight / 2 + RowHeight * m - 2, 3);
			painter.DrawImageAt(RowIcons[0], PanelWidth - margin - RightLabelWidth - RowIcons[2].TileWidth() / 2 + 1, barsTop + RowHeight / 2 + RowHeight * m - 2, 3);
		}
		// BaseScreen.Draw runs while the panel translation is still applied.
		base.Draw(painter);
		painter.SetColor(0);
		painter.DrawOutline(PanelX + PanelWidth + 5 - 5 - 20, PanelY + TopBarHeight - 6 + 3 - 20, 40f, 40f);
	}

	/// <summary>
	/// When run, this action sends its code paired with -1, returns to the previous screen through
	/// Release, and opens the wait box.
	/// </summary>
	private class CloseAction : IResettable
	{
		private short code;

		public CloseAction(short code)
		{
			this.code = code;
		}

		public void Execute()
		{
			PacketSender4.GetInstance().SendIntPairAlt(code, -1);
			BattlePreviewScreen.Instance.Release();
			GameScreen.OpenWaitBox();
		}
	}
}
