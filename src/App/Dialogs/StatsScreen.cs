/*
 * Shows a modal panel for the connected actor's target item: its name, its icon, and three
 * labelled percentage bars, each with a plus icon. Open reads the actor from
 * GameBootstrap.Connection. If TargetItem is -1 it clears the item and returns without showing
 * anything. Otherwise it looks up the item, calls Layout, and sets itself as the active modal.
 * Layout sizes the panel from the screen, creates the bottom button with an action that does
 * nothing, and loads the bar images that Draw and Tick depend on. Tick hit-tests the three plus
 * icons using the same offsets Draw builds through its translations.
 */
using App.Core;
using App.Localization;
using Core;
using Game;
using Gameplay;
using Network;
namespace App.Dialogs;

public class StatsScreen : PanelBase
{
	private static StatsScreen instance;

	private int centerX;

	private int centerY;

	private int panelWidth;

	private int panelHeight;

	private DrawableElement item;

	private Actor actor;

	private TextureImage barFrame;

	private TextureImage barFill;

	private TextureImage plusIcon;

	private string firstValue = StringResources.rpf();

	private string secondValue = StringResources.rpg();

	public static StatsScreen GetInstance()
	{
		if (instance != null)
		{
			return instance;
		}
		instance = new StatsScreen();
		return instance;
	}

	public override void BuildLayout()
	{
	}

	public void Layout()
	{
		centerX = GameScreen.ScreenWidth / 2;
		centerY = GameScreen.ViewHeight / 2;
		// Example: an 800 × 400 view gives a 480 × 180 panel centred at (400, 200).
		panelWidth = GameScreen.ScreenWidth * 3 / 5;
		panelHeight = GameScreen.ViewHeight * 2 / 5 + 20;
		// The button is placed 20 px plus half the reserved width in from the panel's left edge,
		// and 15 px plus the reserved height above its bottom edge.
		ItemDown = new DrawCommand(StringTable.Text530, new NoopAction(), centerX - panelWidth / 2 + ListMenu.reserveA / 2 + 20, centerY + panelHeight / 2 - ListMenu.reserveB - 15);
		barFrame = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.rpd());
		barFill = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.rpe());
		plusIcon = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.rgc());
	}

	public void Open()
	{
		actor = GameBootstrap.Connection;
		if (actor.TargetItem != -1)
		{
			item = ItemCatalog.gdb(GameBootstrap.Connection.TargetItem);
		}
		else
		{
			item = null;
			return;
		}
		Layout();
		GameScreen.ActiveModal = this;
	}

	public override void Update()
	{
	}

	public override void Draw(GuiPainter painter)
	{
		GameScreen.Backdrop.DrawDim(painter);
		GameScreen.Backdrop.DrawFrame(painter, centerX - panelWidth / 2, centerY - panelHeight / 2, panelWidth, panelHeight);
		Fonts.Bold.DrawText(painter, StringTable.Text531, centerX, centerY - panelHeight / 2 + 10, 2);
		// The translations add up: the panel corner, then (10, 10 + bold line height), then (dka +
		// 40, 10). The bars are then placed at x = 65 from that origin.
		painter.Translate(centerX - panelWidth / 2, centerY - panelHeight / 2);
		painter.Translate(10, 10 + Fonts.Bold.GetLineHeight());
		Fonts.ValueFont.DrawText(painter, item.name, (Gameplay.Hud.dka + 40) / 2, 0f, 2);
		painter.DrawImageAt(Gameplay.Hud.dls[0], (Gameplay.Hud.dka + 35) / 2, (Gameplay.Hud.dka + 40) / 2, 3);
		item.Draw(painter, (Gameplay.Hud.dka + 35) / 2, (Gameplay.Hud.dka + 40) / 2, 3);
		painter.Translate(Gameplay.Hud.dka + 40, 10);
		ItemCatalog.gcz(actor.Inventory, actor.TargetItem);
		Fonts.BodyFont.DrawText(painter, StringTable.Text532);
		Fonts.ValueFont.DrawText(painter, firstValue, 0f, Fonts.BodyFont.GetLineHeight());
		// The three bars are drawn at fixed values of 100, 50 and 10 percent, each two body lines
		// plus 5 px below the previous one.
		DrawProgressBar(painter, 65, 5, 0, 0, 100);
		Fonts.BodyFont.DrawText(painter, StringTable.Text533, 0f, Fonts.BodyFont.GetLineHeight() * 2 + 5);
		Fonts.ValueFont.DrawText(painter, secondValue, 0f, Fonts.BodyFont.GetLineHeight() * 3 + 5);
		DrawProgressBar(painter, 65, 5 + Fonts.BodyFont.GetLineHeight() * 2 + 5, 0, 0, 50);
		Fonts.BodyFont.DrawText(painter, StringTable.Text534, 0f, Fonts.BodyFont.GetLineHeight() * 4 + 10);
		Fonts.BodyFont.DrawText(painter, StringTable.Text530.ToLower(), 0f, Fonts.BodyFont.GetLineHeight() * 5 + 10);
		DrawProgressBar(painter, 65, 5 + Fonts.BodyFont.GetLineHeight() * 4 + 10, 0, 0, 10);
		base.Draw(painter);
	}

	/// <summary>
	/// A width of 0 means the fill's own tile width. The fill is cropped to that width × percent /
	/// 100, so a 60 px tile at 50 shows 30 px. The percent text is centred on the frame, and the
	/// plus icon sits 10 px past the frame's right edge.
	/// </summary>
	private void DrawProgressBar(GuiPainter painter, int x, int y, int width, int reserved, int percent)
	{
		painter.DrawImageAt(barFrame, x, y, 0);
		painter.DrawImageAligned(barFill, 0, 0, ((width == 0) ? barFill.TileWidth() : width) * percent / 100, barFill.TileHeight(), 0, x, y, 0);
		Fonts.ValueFont.DrawText(painter, percent + StringResources.GetString4(), x + barFrame.TileWidth() / 2, y + barFrame.TileHeight() / 2 - Fonts.ValueFont.GetLineHeight() / 2 - 1, 2);
		painter.DrawImageAt(plusIcon, x + ((width == 0) ? barFrame.TileWidth() : width) + 10, y - 2, 0);
	}

	public override void Tick()
	{
		if (GameScreen.IsTouchBegan)
		{
			// Each rect adds up Draw's translations to reach the plus icon beside one bar. A hit
			// only consumes the touch and has no other effect.
			if (GameScreen.PointInRectInt(centerX - panelWidth / 2 + 10 + Gameplay.Hud.dka + 40 + 65 + barFrame.TileWidth() + 10, centerY - panelHeight / 2 + 10 + Fonts.Bold.GetLineHeight() + 10 + 5 - 2, plusIcon.TileWidth(), plusIcon.TileHeight()))
			{
				GameScreen.IsTouchBegan = false;
			}
			if (GameScreen.PointInRectInt(centerX - panelWidth / 2 + 10 + Gameplay.Hud.dka + 40 + 65 + barFrame.TileWidth() + 10, centerY - panelHeight / 2 + 10 + Fonts.Bold.GetLineHeight() + 10 + 5 - 2 + Fonts.BodyFont.GetLineHeight() * 2 + 5, plusIcon.TileWidth(), plusIcon.TileHeight()))
			{
				GameScreen.IsTouchBegan = false;
			}
			if (GameScreen.PointInRectInt(centerX - panelWidth / 2 + 10 + Gameplay.Hud.dka + 40 + 65 + barFrame.TileWidth() + 10, centerY - panelHeight / 2 + 10 + Fonts.Bold.GetLineHeight() + 10 + 5 - 2 + Fonts.BodyFont.GetLineHeight() * 4 + 10, plusIcon.TileWidth(), plusIcon.TileHeight()))
			{
				GameScreen.IsTouchBegan = false;
			}
		}
		// The base tick runs after the plus-icon checks, so a touch they consumed is no longer
		// seen as beginning.
		base.Tick();
	}

	private class NoopAction : IResettable
	{
		public void Execute()
		{
		}
	}
}
