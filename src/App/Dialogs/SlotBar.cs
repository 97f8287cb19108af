/*
 * Turns a screen into a bottom bar of tappable icon slots. AddSlot appends a command whose
 * Argument holds the icon index. Tick first lets the backdrop handle the four directional items,
 * then runs a touch cycle using each slot's Flags. A press sets Flags to 1, sliding off resets it
 * to 0, and releasing over a slot that is still pressed invokes that slot's command. DrawSlots is
 * static and also takes null slots, so it can draw just the status bar and labels. It picks each
 * slot's StateIcons tile by Flags and its ValueIcons tile by Argument, so the pressed state and
 * the drawing stay linked.
 */
using App.Core;
using App.Localization;
using Core;
using Gameplay;
using Network;
namespace App.Dialogs;

public class SlotBar : BaseScreen
{
	public static TileSheet StateIcons;

	public static TileSheet ValueIcons;

	public ObjectList Slots = new ObjectList();

	private bool isPressed = false;

	public void AddSlot(int command, int icon)
	{
		DrawCommand slot = new DrawCommand(StringResources.GetString5(), command);
		// Draw uses Argument as the ValueIcons tile index.
		slot.Argument = (sbyte)icon;
		Slots.Add(slot);
	}

	public override void Tick()
	{
		base.Tick();
		GameScreen.Backdrop.HandleSlotInput(ItemUp, ItemDown, ItemLeft, ItemRight);
		if (GameScreen.IsTouchBegan)
		{
			for (int i = 0; i < Slots.GetCount(); i++)
			{
				// Slot i is centred at x = 4 + w/2 + (h + 4)·i, with the step based on tile
				// height, and at y = ViewHeight - reserveB/2 + 1. With 32 × 32 tiles the centres
				// are at 20, 56 and 92. The hit rect is the tile placed around that centre.
				if (GameScreen.PointInRectInt(4 + StateIcons.TileWidth / 2 + (StateIcons.TileHeight + 4) * i - StateIcons.TileWidth / 2, GameScreen.ViewHeight - ListMenu.reserveB / 2 + 1 - StateIcons.TileHeight / 2, StateIcons.TileWidth, StateIcons.TileHeight))
				{
					((DrawCommand)Slots.GetAt(i)).Flags = 1;
					GameScreen.IsTouchBegan = false;
					isPressed = true;
					break;
				}
			}
		}
		if (!isPressed)
		{
			return;
		}
		if (GameScreen.IsTouchActive)
		{
			// Only the first pressed slot found off the pointer is reset, then the loop stops.
			for (int j = 0; j < Slots.GetCount(); j++)
			{
				DrawCommand slot = (DrawCommand)Slots.GetAt(j);
				if (slot.Flags == 1 && !GameScreen.PointInRectInt(4 + StateIcons.TileWidth / 2 + (StateIcons.TileHeight + 4) * j - StateIcons.TileWidth / 2, GameScreen.ViewHeight - ListMenu.reserveB / 2 + 1 - StateIcons.TileHeight / 2, StateIcons.TileWidth, StateIcons.TileHeight))
				{
					slot.Flags = 0;
					break;
				}
			}
		}
		if (!GameScreen.IsDragging)
		{
			return;
		}
		// The release invokes only a slot that is still flagged and still under the pointer, and
		// clears the flag first so the drawn state returns to normal.
		for (int k = 0; k < Slots.GetCount(); k++)
		{
			DrawCommand pressed = (DrawCommand)Slots.GetAt(k);
			if (pressed.Flags == 1 && GameScreen.PointInRectInt(4 + StateIcons.TileWidth / 2 + (StateIcons.TileHeight + 4) * k - StateIcons.TileWidth / 2, GameScreen.ViewHeight - ListMenu.reserveB / 2 + 1 - StateIcons.TileHeight / 2, StateIcons.TileWidth, StateIcons.TileHeight))
			{
				pressed.Flags = 0;
				pressed.Invoke();
				GameScreen.IsDragging = false;
				isPressed = false;
				break;
			}
		}
	}

	public override void Update2()
	{
	}

	public override void Draw(GuiPainter painter)
	{
		DrawSlots(painter, ItemUp, ItemDown, ItemLeft, ItemRight, Slots);
	}

	public static void DrawSlots(GuiPainter painter, DrawCommand up, DrawCommand down, DrawCommand left, DrawCommand right, ObjectList slots)
	{
		GameScreen.BeginCameraTransform(painter);
		GameScreen.Backdrop.DrawStatusBar(painter);
		// Labels and slots are drawn when no modal is open and gie is clear, or when PrizeLadder
		// is the modal. Even with PrizeLadder open, a set gie flag stops drawing after the status
		// bar.
		if (GameScreen.ActiveModal == null && !EventBus.gie || GameScreen.ActiveModal == PrizeLadder.Instance)
		{
			if (EventBus.gie)
			{
				return;
			}
			GameScreen.Backdrop.DrawSlotLabels(painter, up, down, left, right);
			if (slots != null)
			{
				for (int l = 0; l < slots.GetCount(); l++)
				{
					DrawCommand slot = (DrawCommand)slots.GetAt(l);
					StateIcons.DrawTileScaled(slot.Flags, 4 + StateIcons.TileWidth / 2 + (StateIcons.TileHeight + 4) * l, GameScreen.ViewHeight - ListMenu.reserveB / 2 + 1, 0, 3, painter);
					ValueIcons.DrawTileScaled(slot.Argument, 4 + StateIcons.TileWidth / 2 + (StateIcons.TileHeight + 4) * l, GameScreen.ViewHeight - ListMenu.reserveB / 2 + 1, 0, 3, painter);
				}
			}
		}
	}
}
