/*
 * Shows nine fixed prize amounts as a 3x3 grid in a centered modal panel, where the player moves a
 * highlight with keys or touch and submits the chosen amount after a confirmation dialog.
 * BuildLayout loads the tile sheet and computes the layout once, then makes the panel the active
 * modal. Tick updates the selection each frame, and Draw paints the grid over the reel game. The
 * confirmation callback reads the shared singleton's prizes and selectedIndex, so it sends
 * whatever the instance from GetInstance holds.
 */
namespace Gameplay;

using Network;
using App.Localization;
using Core;
using Game.Screens;
using App.Dialogs;
using App.Core;

public class PrizeLadder : PanelBase
{
	/// <summary>
	/// Runs after the player confirms: it sends the prize under the current selection, then opens a
	/// wait box.
	/// </summary>
	private class SubmitCallback : IResettable
	{
		public void Execute()
		{
			PacketSender4.GetInstance().SendIntTe(GetInstance().prizes[GetInstance().selectedIndex]);
			GameScreen.OpenWaitBox();
		}
	}

	private TileSheet tileSheet;

	public static PrizeLadder Instance;

	private int panelX;

	private int panelY;

	private int panelWidth;

	private int panelHeight;

	private int cellHeight;

	private int cellWidth;

	private int selectedIndex;

	private int[] prizes;

	public static PrizeLadder GetInstance()
	{
		if (Instance != null)
		{
			return Instance;
		}
		return Instance = new PrizeLadder();
	}

	public override void BuildLayout()
	{
		LoadContent();
		GameScreen.ActiveModal = this;
	}

	private void LoadContent()
	{
		// Content and layout are built once; later BuildLayout calls reuse them.
		if (tileSheet != null)
		{
			return;
		}
		try
		{
			// Difficulty indexes FallbackLabels starting from 1; the last size argument is 37 at
			// difficulty 2 and 18 otherwise.
			tileSheet = new TileSheet(TextureImage.LoadResource(StringTable.FallbackLabels[Controller.Difficulty - 1] + StringResources.GetPrizeGridPath()), 65, (Controller.Difficulty == 2) ? 37 : 18);
		}
		catch (System.Exception)
		{
		}
		// The panel is three tiles plus padding in each direction, and each cell is a third of it;
		// for example, a tile width of 40 gives a panel width of 150 and a cell width of 50.
		panelWidth = tileSheet.TileWidth * 3 + 30;
		panelHeight = tileSheet.TileHeight * 3 + 60;
		panelX = (GameScreen.ScreenWidth - panelWidth) / 2;
		panelY = (GameScreen.ScreenHeight - panelHeight) / 2;
		cellHeight = panelHeight / 3;
		cellWidth = panelWidth / 3;
		// Prize i sits at row i / 3, column i % 3.
		prizes = new int[] { 100, 1000, 10000, 50000, 100000, 500000, 1000000, 5000000, 10000000 };
		ItemDown = new DrawCommand(StringTable.SelectLabel, 0, this);
		ItemLeft = new DrawCommand(StringTable.CloseLabel, 1, this);
	}

	public override void OnPointer(int command, int value)
	{
		switch (command)
		{
		// Command 0 comes from the select button (ItemDown) and command 1 from the close button
		// (ItemLeft).
		case 0:
			GameScreen.OpenDialogWith(StringTable.ConfirmPrizePrompt, new SubmitCallback());
			break;
		case 1:
			GameScreen.ActiveModal = null;
			break;
		}
	}

	public void Reset3()
	{
	}

	public override void Tick()
	{
		GameScreen.Backdrop.UpdateButtons(ItemUp, ItemDown, ItemLeft, ItemRight);
		// Keys 2, 4, 6 and 8 move up, left, right and down, and at most one is handled per tick;
		// each move stays inside the grid, so index 4 can reach 1, 3, 5 or 7.
		if (GameScreen.ConsumeKeyDown(2))
		{
			if (selectedIndex / 3 > 0)
			{
				selectedIndex -= 3;
			}
		}
		else if (GameScreen.ConsumeKeyDown(4))
		{
			if (selectedIndex % 3 > 0)
			{
				selectedIndex--;
			}
		}
		else if (GameScreen.ConsumeKeyDown(6))
		{
			if (selectedIndex % 3 < 2)
			{
				selectedIndex++;
			}
		}
		else if (GameScreen.ConsumeKeyDown(8) && selectedIndex / 3 < 2)
		{
			selectedIndex += 3;
		}
		if (!GameScreen.IsTouchBegan)
		{
			return;
		}
		// A touch selects the cell it lands in and clears IsTouchBegan, so the same touch is not
		// handled again.
		for (int num = 0; num < prizes.Length; num++)
		{
			if (GameScreen.PointInRectInt(panelX + num % 3 * cellWidth, panelY + num / 3 * cellHeight, cellWidth, cellHeight))
			{
				GameScreen.IsTouchBegan = false;
				selectedIndex = num;
				break;
			}
		}
	}

	public override void Draw(GuiPainter a)
	{
		ReelGame.GetInstance().DrawContent(a);
		GameScreen.BeginCameraTransform(a);
		GameScreen.Backdrop.DrawPanel(a, panelX, panelY, panelWidth, panelHeight);
		a.Translate(panelX, panelY);
		for (int i = 0; i < prizes.Length; i++)
		{
			// Tile 1 marks the selected cell and tile 0 the others, each centered in its cell
			// relative to the translated panel origin.
			tileSheet.DrawTileScaled((selectedIndex == i) ? 1 : 0, (float)(cellWidth / 2 + i % 3 * cellWidth), (float)(cellHeight / 2 + i / 3 * cellHeight), 0, 3, a);
			Fonts.FontRenderer.DrawString(a, prizes[i].ToString() ?? "", (float)(cellWidth / 2 + i % 3 * cellWidth), (float)(cellHeight / 2 + i / 3 * cellHeight - Controller.LineHeight / 2), 2);
		}
		GameScreen.BeginCameraTransform(a);
		SlotBar.DrawSlots(a, ItemUp, ItemDown, ItemLeft, ItemRight, null);
	}
}
