/*
 * Shows a modal trade screen drawn over whichever screen was current when it opened. The left half
 * holds two single-row trade boxes: the seller list under the caption, and the buyer list under
 * the connection's label. The right half holds an inventory grid of the page items. GetInstance
 * gives one shared instance, and the nested command classes act on it, so the setters, drawing,
 * touch handling and button commands all share the same lists, selection indices and
 * PurchaseStarted and PurchaseReady flags. SetPageItemsWithTitle must run before the first Draw or
 * Tick, because it builds the layout and loads the frame tiles those methods read.
 */
using System;

using App.Localization;
using Network;
using Core;
using App.Core;
using Gameplay;
using Game;

namespace App.Dialogs{
public class TradePanel : BaseScreen
{

	/// <summary>
	/// Created lazily by GetInstance. A TradePanel built with the public constructor is a separate
	/// object that the command classes below never touch.
	/// </summary>
	private static TradePanel instance;
	public TradePanel() {
	}
	public static TradePanel GetInstance()
	{
		if (instance != null)
			return instance;
		else
			return instance = new TradePanel();
	}
	/// <summary>
	/// The screen that was current when Show ran. Draw paints it underneath, Update2 keeps it
	/// updating, and CloseCommand returns to it.
	/// </summary>
	private BaseScreen previousScreen;
	private ObjectList pageItems;
	ObjectList sellerItems = new ObjectList();
	ObjectList buyerItems = new ObjectList();
	/// <summary>
	/// Selected slot index in each list, or -1 for none. Tick writes these through PickSlot.
	/// </summary>
	int sellerSelected = -1;
	int buyerSelected = -1;
	int pageSelected = -1;

	/// <summary>
	/// PurchaseStarted is set by the lock button and then blocks further offers. The first trade
	/// box is drawn as confirmed when PurchaseReady is true and the second when PurchaseStarted is,
	/// and FinishTradeCommand needs both.
	/// </summary>
	public bool PurchaseStarted = false, PurchaseReady = false;
	string title = StringResources.GetString5();
	/// <summary>
	/// Panel centre and size in screen pixels, filled by ArrangeLayout.
	/// </summary>
	int centerX, centerY, panelWidth, panelHeight;
	TileSheet frameTiles;
	/// <summary>
	/// Each call also replaces the three button objects, because ArrangeLayout constructs them
	/// anew.
	/// </summary>
	public void SetPageItemsWithTitle(ObjectList items, string caption)
	{
		this.pageItems = items;
		this.title = caption;
		ArrangeLayout();
	}
	/// <summary>
	/// Replaces the list object outright, whereas SetSellerSelection appends one item to the
	/// current list.
	/// </summary>
	public void SetSellerItems(ObjectList items)
	{
		sellerItems = items;
	}
	public void SetSellerSelection(Item item)
	{
		sellerItems.Add(item);
	}
	public void SetBuyerItems(ObjectList items)
	{
		buyerItems = items;
	}
	public void SetBuyerSelection(Item item)
	{
		buyerItems.Add(item);
	}
	/// <summary>
	/// Integer maths runs left to right, so the multiply happens before the divide: a 1280-wide
	/// screen gives panelWidth 15360 / 14 = 1097, and a 720-high view gives panelHeight 684. All
	/// three buttons sit 45 pixels above the panel's bottom edge. The first two flank the centre of
	/// the left half, and the third is placed at the centre x of the right half.
	/// </summary>
	private void ArrangeLayout()
	{
		centerX = GameScreen.ScreenWidth / 2;
		centerY = GameScreen.ViewHeight / 2;
		panelWidth = GameScreen.ScreenWidth * 12/14;
		panelHeight = GameScreen.ViewHeight * 19/20;

		ItemUp = new DrawCommand(StringTable.LockLabel, new BeginTradeCommand(), centerX - panelWidth/4 - ListMenu.reserveA/2 - 10 + 5, centerY + panelHeight/2 - 45);
		ItemDown = new DrawCommand(StringTable.TradeLabel, new FinishTradeCommand(), centerX - panelWidth/4 + ListMenu.reserveA/2 + 10 + 10, centerY + panelHeight/2 - 45);
		ItemLeft = new DrawCommand(StringTable.OfferLabel, new SelectItemCommand(), centerX + panelWidth/4, centerY + panelHeight/2 - 45);

		frameTiles = new TileSheet(TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.GetFrameTextureName()),16,16);
	}

    /// <summary>
    /// Records the current scene only when it is a different screen. If the panel were shown again
    /// while current, previousScreen would become the panel itself, and Draw and Update2 would call
    /// themselves without end.
    /// </summary>
    public override void Show()
    {
        if (GameScreen.CurrentScene != this)
        {
            this.previousScreen = GameScreen.CurrentScene;
        }
        base.Show();
    }
    /// <summary>
    /// The order matters: the screen below is painted first, then dimmed, then the panel is drawn,
    /// and the base draw runs last so its output lands on top.
    /// </summary>
    public override void Draw(GuiPainter painter)
	{
		if(previousScreen != null)
			previousScreen.Draw(painter);
		
		GameScreen.Backdrop.DrawDim(painter);
		DrawContent(painter);

		base.Draw(painter);
	}
	public override void DrawContent(GuiPainter painter)
	{
		
		GameScreen.BeginCameraTransform(painter);
		GameScreen.Backdrop.Draw(painter, centerX - panelWidth/2, centerY - panelHeight/2, panelWidth, panelHeight,-1,false);
		
		Fonts.TitleFont.DrawString(painter, StringTable.TradeLabel.ToUpper(), centerX, centerY - panelHeight/2 + 7, 2);
		// t is the inset of the inner area from the panel's sides. Tick writes 30 where this code
		// uses t*2, so changing t needs the same change there.
		int t = 15;

		// The two rectangles overlap in a cross. One spans the full inner width but stops a tile
		// height short of the top and bottom; the other spans the full height but stops a tile
		// width short of each side. The four frame tiles then fill the corner notches: 0 top-left,
		// 1 top-right, 2 bottom-left, 3 bottom-right.
		painter.SetColor(0xacd9fa);
		painter.DrawSolidRect(centerX - panelWidth/2 + t,centerY - panelHeight/2 + 30 + frameTiles.TileHeight, centerX + panelWidth/2 - t - (centerX - panelWidth/2 + t), panelHeight - 45 - frameTiles.TileHeight*2);
		painter.DrawSolidRect(centerX - panelWidth/2 + t + frameTiles.TileWidth,centerY - panelHeight/2 + 30, panelWidth - t*2 - frameTiles.TileWidth*2, centerY + panelHeight/2 - 15 - (centerY - panelHeight/2 + 30));

		frameTiles.DrawTile(0, centerX - panelWidth/2 + t, centerY - panelHeight/2 + 30,0,painter);
		frameTiles.DrawTile(1, centerX + panelWidth/2 - t - frameTiles.TileWidth, centerY - panelHeight/2 + 30,0,painter);
		frameTiles.DrawTile(2, centerX - panelWidth/2 + t, centerY + panelHeight/2 - 15 - frameTiles.TileHeight, 0,painter);
		frameTiles.DrawTile(3, centerX + panelWidth/2 - t - frameTiles.TileWidth, centerY + panelHeight/2 - 15 - frameTiles.TileHeight, 0,painter);

		// Each box is 100 pixels high. They are stacked at 33 and 136 pixels below the panel top,
		// from 30 + 3*(i+1) + 100*i.
		for(int i=0; i<2; i++)
		{
			
			DrawTradeBox(painter, centerX - (panelWidth-t*2)/2 + 3,centerY - panelHeight/2 + 30 + 3*(i+1) + 100*i, (panelWidth-t*2)/2, 100, i==0?title:GameBootstrap.Connection.Label, i==0?(sellerItems):(buyerItems), i==0?(sellerSelected):(buyerSelected), i==0?PurchaseReady:PurchaseStarted);
		}

		// The inventory takes the right half, starting 6 pixels right of centre.
		DrawInventory(painter, centerX + 3+3, centerY - panelHeight/2 + 30+3, (panelWidth-t*2)/2 - 9, centerY + panelHeight/2 - 30 - frameTiles.TileHeight - 13);
	}
	/// <summary>
	/// Draws one row of slots only. The loop runs over width / SlotSize columns, so y % columns is
	/// y and y / columns is 0, and items past that count are not shown. x centres the row: width
	/// 533 with SlotSize 48 gives 11 slots and x = (533 - 528) / 2 + 2 = 4.
	/// </summary>
	private void DrawTradeBox(GuiPainter painter, int left, int top, int width, int height, string caption, ObjectList items, int selected, bool confirmed)
	{
        if (!confirmed)
        { 
            GameScreen.Backdrop.DrawBox(painter, left, top, width, height);
        }
        else
        {
            GameScreen.Backdrop.DrawBoxActive(painter, left, top, width, height);
        }
		Fonts.HeaderFont.DrawString(painter, caption, left + width/2, top, 2);
		int x = (width - width/Gameplay.Hud.SlotSize*Gameplay.Hud.SlotSize)/2+2;
		for (int y = 0; y < width / Gameplay.Hud.SlotSize; y++)
		{
			// The selected slot uses the second slot image; -1 never matches.
			if (y == selected&&selected!=-1)
				painter.DrawImageTopLeft(Gameplay.Hud.SlotImages[1], left + y % (width / Gameplay.Hud.SlotSize) * Gameplay.Hud.SlotSize + x, top + Fonts.HeaderFont.GetHeight() + 5);
			else
				painter.DrawImageTopLeft(Gameplay.Hud.SlotImages[0], left + y % (width / Gameplay.Hud.SlotSize) * Gameplay.Hud.SlotSize + x, top + Fonts.HeaderFont.GetHeight() + 5);
			if (y < items.GetCount())
			{
				Item item = (Item)items.GetAt(y);
				DrawableElement template = ItemCatalog.GetTemplate(item.TemplateId);
				template.Draw(painter, left + y % (width / Gameplay.Hud.SlotSize) * Gameplay.Hud.SlotSize + x, top + Fonts.HeaderFont.GetHeight() + 5, 3);

				// Counts are drawn only for positive quantities, near the slot's right edge.
				if (item.Quantity > 0)
				{
					Fonts.CountFont.DrawString(painter, "" + item.Quantity, left + y % (width / Gameplay.Hud.SlotSize) * Gameplay.Hud.SlotSize - 6 + Gameplay.Hud.SlotSize + x, top + y / (width / Gameplay.Hud.SlotSize) * Gameplay.Hud.SlotSize + 3 + Fonts.HeaderFont.GetHeight() + 5, 1);
				}
				// For the selected item, a name line and a value line appear under the slot row.
				if (y == selected&&selected!=-1)
				{
					Fonts.DetailFont.DrawString(painter, ItemCatalog.GetName(template), left + x, top + Fonts.HeaderFont.GetHeight() + 5 + Gameplay.Hud.SlotSize, 0);
					Fonts.DetailFont.DrawString(painter, StringTable.StatLabels[2] + StringResources.GetString86() + ItemCatalog.GetValue(template), left + x, top + Fonts.HeaderFont.GetHeight() + 5 + Gameplay.Hud.SlotSize + Fonts.DetailFont.GetHeight(), 0);
				}
			}
		}
	}
	/// <summary>
	/// Lays out width / SlotSize columns by height / SlotSize - 1 rows, leaving the space of one
	/// row for the hint text. The same margin x is used both horizontally and vertically. Empty
	/// slots are still drawn when pageItems is null or shorter than the grid.
	/// </summary>
	private void DrawInventory(GuiPainter painter, int left, int top, int width, int height)
	{
		GameScreen.Backdrop.DrawBox(painter, left, top, width, height);
		
		int x = (width - width / Gameplay.Hud.SlotSize * Gameplay.Hud.SlotSize) / 2 + 2;
		for (int y = 0; y < width / Gameplay.Hud.SlotSize * (height / Gameplay.Hud.SlotSize - 1); y++)
		{
			if (y == pageSelected&&pageSelected!=-1)
				painter.DrawImageTopLeft(Gameplay.Hud.SlotImages[1], left + y % (width / Gameplay.Hud.SlotSize) * Gameplay.Hud.SlotSize + x, top + y / (width / Gameplay.Hud.SlotSize) * Gameplay.Hud.SlotSize + x);
			else
				painter.DrawImageTopLeft(Gameplay.Hud.SlotImages[0], left + y % (width / Gameplay.Hud.SlotSize) * Gameplay.Hud.SlotSize + x, top + y / (width / Gameplay.Hud.SlotSize) * Gameplay.Hud.SlotSize + x);
			if (this.pageItems!=null && y < this.pageItems.GetCount())
			{
				Item item = (Item)this.pageItems.GetAt(y);
				DrawableElement template = ItemCatalog.GetTemplate(item.TemplateId);
				template.Draw(painter, left + y % (width / Gameplay.Hud.SlotSize) * Gameplay.Hud.SlotSize + x, top + y / (width / Gameplay.Hud.SlotSize) * Gameplay.Hud.SlotSize + x, 3);
				if (item.Quantity > 0)
				{
					Fonts.CountFont.DrawString(painter, "" + item.Quantity, left + y % (width / Gameplay.Hud.SlotSize) * Gameplay.Hud.SlotSize - 6 + Gameplay.Hud.SlotSize + x, top + y / (width / Gameplay.Hud.SlotSize) * Gameplay.Hud.SlotSize + 3 + x, 1);
				}
			}
		}
		Fonts.DetailFont.DrawString(painter, StringResources.GetInventoryHint(), left + width - x, top + height - ListMenu.reserveB - Fonts.DetailFont.GetHeight() - 5, 1);
	}
	/// <summary>
	/// Forwards updates to the screen underneath, so it keeps running while the panel is open.
	/// </summary>
	public override void Update2()
	{
		if (previousScreen != null)
		{
			previousScreen.Update2();
		}
	}
	/// <summary>
	/// The hit tests mirror DrawContent's geometry. The inventory test is one slot shorter than the
	/// drawn box, so touches on the hint row leave the selection unchanged.
	/// </summary>
	public override void Tick()
	{
		if (GameScreen.IsTouchBegan)
		{
			if (GameScreen.PointInRectInt(centerX + 3+3, centerY - panelHeight/2 + 30+3, (panelWidth - 30) / 2 - 9, centerY + panelHeight / 2 - 30 - frameTiles.TileHeight - 13 - Gameplay.Hud.SlotSize))
			{
				int x = ((panelWidth - 30) / 2 - 9 - ((panelWidth - 30) / 2 - 9) / Gameplay.Hud.SlotSize * Gameplay.Hud.SlotSize) / 2 + 2;
				// Passes the same columns, rows and margin as DrawInventory, so the index matches
				// the drawn slot.
				PickSlot(ref pageSelected, centerX + 3+3, centerY - panelHeight/2 + 30+3, (panelWidth - 30) / 2 - 9, centerY + panelHeight / 2 - 30 - frameTiles.TileHeight - 13, Gameplay.Hud.SlotSize, Gameplay.Hud.SlotSize, ((panelWidth - 30) / 2 - 9) / Gameplay.Hud.SlotSize, (centerY + panelHeight / 2 - 30 - frameTiles.TileHeight - 13) / Gameplay.Hud.SlotSize - 1,x,x);
			}
			for (int i = 0; i < 2; i++)
			{
				if (GameScreen.PointInRectInt(centerX - (panelWidth-30)/2 + 3,centerY - panelHeight/2 + 30+3*(i+1) + 100*i, (panelWidth-30)/2,100))
				{
					int x = ((panelWidth - 30) / 2 - (panelWidth - 30) / 2 / Gameplay.Hud.SlotSize * Gameplay.Hud.SlotSize) / 2 + 2;
					// PickSlot updates a local copy through ref, which is then written back to the
					// matching field. Rows is 1, and the vertical margin skips the header text, as
					// DrawTradeBox does.
					int j = i == 0 ? sellerSelected : buyerSelected;
					int ax = 5 + Fonts.HeaderFont.GetHeight();
					PickSlot(ref j, centerX - (panelWidth - 30) / 2 + 3, centerY - panelHeight / 2 + 30+3*(i+1) + 100*i, (panelWidth - 30) / 2, 100, Gameplay.Hud.SlotSize, Gameplay.Hud.SlotSize, (panelWidth - 30) / 2 / Gameplay.Hud.SlotSize, 1, x, ax);
					if (i == 0)
						sellerSelected = j;
					else buyerSelected = j;
				}
			}
			
		}
		// A drag anywhere outside the panel asks for confirmation: Yes runs CloseCommand and No
		// does nothing. The check runs on every Tick while the drag lasts.
		if (GameScreen.IsDragging)
		{
			if (!GameScreen.PointInRectInt(centerX - panelWidth/2,centerY - panelHeight/2, panelWidth,panelHeight))
			{
				GameScreen.MessageBox.ShowConfirm(StringTable.CancelTradePrompt, new DrawCommand(StringTable.YesLabel, new CloseCommand()), new DrawCommand(StringTable.NoLabel, new NoOpCommand()));
			}
		}
		base.Tick();
	}
	/// <summary>
	/// Turns the pointer into a row from Y (stored in sx) and a column from X (sy), then into index
	/// row * columns + column. With 48-pixel slots and 11 columns, a pointer 60 pixels below and
	/// 150 right of the margins gives row 1, column 3, index 14. Negative results become 0, and
	/// anything at or past rows * columns becomes -1, meaning no selection.
	/// </summary>
	private void PickSlot(ref int index, int left, int top, int width, int height, int slotHeight, int slotWidth, int columns, int rows, int marginX, int marginY)
	{
		int sx = ((GameScreen.PointerY - (top + marginY)) / slotHeight);
		int sy = ((GameScreen.PointerX - (left + marginX)) / slotWidth);

		index = sx * columns + sy;

		if (index < 0)
			index = 0;
		if (index >= rows*columns)
			index = -1;
	}

	/// <summary>
	/// On the first press, sets PurchaseStarted, calls SendEmptyW and makes ItemUp visible. Later
	/// presses do nothing.
	/// </summary>
	private class BeginTradeCommand : IResettable
	{
	    public void Execute()
	    {
	        if (!TradePanel.GetInstance().PurchaseStarted)
	        {
	            TradePanel.GetInstance().PurchaseStarted = true;

	            PacketSender4.GetInstance().SendEmptyW();
	            TradePanel.GetInstance().ItemUp.IsVisible = true;
	        }
	    }

	}
	/// <summary>
	/// Calls SendEmptyX only when both flags are set; otherwise shows the not-ready message with a
	/// do-nothing command.
	/// </summary>
	private class FinishTradeCommand : IResettable
	{
	    public void Execute()
	    {
	        if (TradePanel.GetInstance().PurchaseStarted&&TradePanel.GetInstance().PurchaseReady)
	        {
	            PacketSender4.GetInstance().SendEmptyX();
	            return;
	        }
	        GameScreen.ShowDialog(StringTable.TradeNotReadyMessage, new NoOpCommand());

	    }

	}
	/// <summary>
	/// Takes the inventory item at pageSelected after range checks, and does nothing once the trade
	/// is locked or no valid slot is selected. An item with a positive quantity first opens a
	/// quantity prompt in BuildPlacer whose Yes button runs ApplyItemCommand; an item with zero
	/// quantity is applied at once.
	/// </summary>
	private class SelectItemCommand : IResettable
	{
	    public void Execute()
	    {
	        Item item=null;
	        if(TradePanel.GetInstance().pageItems!=null && TradePanel.GetInstance().pageSelected!=-1 && TradePanel.GetInstance().pageSelected<TradePanel.GetInstance().pageItems.GetCount())
	            item = (Item)TradePanel.GetInstance().pageItems.GetAt(TradePanel.GetInstance().pageSelected);
	        if(!TradePanel.GetInstance().PurchaseStarted&&item != null) 
	        {
	            if (item.Quantity > 0)
	            {
	                BuildPlacer.GetInstance().ConfigureKind((sbyte)1,0,(int)item.Quantity);
	                BuildPlacer.GetInstance().ConfigureButtons(StringTable.QuantityPromptStart + StringResources.GetQuoteStart() + ItemCatalog.GetName(ItemCatalog.GetTemplate(item.TemplateId)) + StringResources.GetQuoteEnd() + StringTable.QuantityPromptEnd, new DrawCommand(StringTable.YesLabel, new ApplyItemCommand(item)), null, new DrawCommand(StringTable.NoLabel, new NoOpCommand()));
	                BuildPlacer.GetInstance().BuildLayout();
	            }
	            else
	            {
	                new ApplyItemCommand(item).Execute();
	            }

	        }

	    }

	}

	/// <summary>
	/// Adds the item to the buyer list and sends its template id and quantity. For positive
	/// quantities, the amount entered in BuildPlacer replaces item.Quantity first, cast to short.
	/// The lock is checked again because it may have been set while the prompt was open.
	/// </summary>
	private class ApplyItemCommand : IResettable
	{
	    Item item;
	    public ApplyItemCommand(Item item)
	    {
	        this.item = item;
	    }
	    public void Execute()
	    {
	        if(!TradePanel.GetInstance().PurchaseStarted)
	        {
	            if (item.Quantity > 0)
	            {
	                item.Quantity = (short)BuildPlacer.GetInstance().Quantity;
	            }
	            TradePanel.GetInstance().SetBuyerSelection(item);
	            PacketSender4.GetInstance().SendIntPair(item.TemplateId, (int)item.Quantity);
	        }
	    }

	}
	/// <summary>
	/// Calls SendEmptyY, then returns to the previous screen if one was recorded.
	/// </summary>
	private class CloseCommand : IResettable
	{
	    public void Execute()
	    {
	        PacketSender4.GetInstance().SendEmptyY();
	        if (TradePanel.GetInstance().previousScreen != null)
	        {
	            TradePanel.GetInstance().previousScreen.Show();
	        }
	    }

	}
	/// <summary>
	/// Used wherever a button or dialog needs a command but no action.
	/// </summary>
	private class NoOpCommand : IResettable
	{

	    public void Execute()
	    {

	    }


	}
}

}
