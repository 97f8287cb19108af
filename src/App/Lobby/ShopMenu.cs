/*
 * Shows a scrollable grid of ItemInfo entries for one shopId and lets the player buy from it by
 * touch or by command. The constructor sizes the grid to the screen. LoadItems stores the list and
 * derives maxScroll. DrawItems draws only the rows near the visible window. Tick turns touches
 * into selection, drag and fling velocity. Update2 then runs the delayed tap confirmation and
 * UpdateScroll, which eases scrollOffset toward scrollPosition. Purchases go out through
 * PacketSender2, either directly from BuySelected or from nested keyboard callbacks that read
 * state through the static Instance, and ReturnToMarket hands control back to MarketMenu.
 */
using System;
using Core;

namespace App.Lobby
{
public class ShopMenu : App.Dialogs.SlotBar
{
	/// <summary>
	/// Singleton set only by GetInstance. The nested callbacks read shopId, items, Index and
	/// quantity through it rather than through a stored owner.
	/// </summary>
	public static ShopMenu Instance;

	public static sbyte ModeNone = 0;
	public static sbyte ModeBuy = 1;
	public static sbyte ModeSell = 2;
	/// <summary>
	/// CurrentMode picks the status sprites loaded in ApplyMode and the rarity cut-off for the
	/// badge in DrawItems: below 4 when buying, below 5 when selling.
	/// </summary>
	public static sbyte CurrentMode = ModeBuy;

	public static TileSheet ItemSprites;
	public static TextureImage PanelSprite;
	public static TextureImage SoldStamp;

	public TextureImage PriceTagSprite;
	public TextureImage CheapSprite;

	public TextureImage NewSprite;

	/// <summary>
	/// Cells per row, fixed in the constructor. It is used to map an item index to a cell and back,
	/// and to count rows in LoadItems.
	/// </summary>
	private int columns;
	private int reservedCounter;
	public ObjectList items;
	public int gridOriginX;
	public int gridOriginY;
	/// <summary>
	/// Grows by one per Update2 call up to the item count, and is reset to zero in Show.
	/// </summary>
	public int revealCount;
	public sbyte shopId;
	/// <summary>
	/// Edge of one square grid cell in pixels, set to 110 in the constructor.
	/// </summary>
	private short cellSize;

	public static ShopMenu GetInstance()
	{
		if (App.Lobby.ShopMenu.Instance != null)
		{
			return App.Lobby.ShopMenu.Instance;
		}
		return App.Lobby.ShopMenu.Instance = new App.Lobby.ShopMenu();
	}

	private DrawCommand buyCommand;

	private DrawCommand auxCommandA;

	private DrawCommand auxCommandB;

	/// <summary>
	/// scrollPosition is the target scroll and scrollOffset the drawn one that eases toward it.
	/// scrollRemainder carries the sixteenths left over between frames, and maxScroll comes from
	/// LoadItems.
	/// </summary>
	public int scrollPosition;
	public int scrollOffset;
	public int scrollRemainder;
	public int scrollDelta;
	public int maxScroll;

	/// <summary>
	/// IsPaused is set to true so the selection cursor stays hidden until a tap reveals it.
	/// Clearing MarketMenu's sorted list here mirrors MarketMenu.Show, which clears this screen's
	/// items.
	/// </summary>
	public override void Show()
	{
		Reset2();
		this.Index = 0;
		this.ApplyMode();
		IsPaused = true;
		Game.Screens.MarketMenu.GetInstance().sortedItems.Clear();
		this.revealCount = 0;
		base.Show();
	}

	public void ApplyMode()
	{
		GameScreen.Backdrop.LoadStatusSprites((int)App.Lobby.ShopMenu.CurrentMode);
	}

	public ShopMenu()
	{
		this.items = new ObjectList();
		this.reservedCounter = 0;
		this.buyCommand = new DrawCommand(Network.StringTable.Text042, 1);
		ItemDown = new DrawCommand(Network.StringTable.Text008, 5);
		ItemLeft = new DrawCommand(Network.StringTable.Text077, 4);
		this.AddSlot(2, 1);
		this.cellSize = 110;
		// Example for a 480-pixel-wide screen: 480/110+1 = 5 columns, but 5*110 = 550 exceeds
		// 480-55 = 425, so the count drops to 4.
		this.columns = GameScreen.ScreenWidth / this.cellSize + 1;
		// 让每行正好放满
        if (this.columns * this.cellSize > GameScreen.ScreenWidth - this.cellSize / 2)
        {
            this.columns--;
        }
		// Origins are offset by half a cell, so cell coordinates mark cell centres; Tick subtracts
		// cellSize/2 again to find the left and top edges.
		this.gridOriginX = this.cellSize / 2;
		this.gridOriginY = this.cellSize / 2 + 20;
		this.gridOriginY += 10;
		if (GameScreen.ScreenWidth > this.columns * this.cellSize)
		{
			// Centres the grid: with 4 columns on 480 pixels, (480-440)/2+55 gives gridOriginX =
			// 75.
			this.gridOriginX = (GameScreen.ScreenWidth - this.columns * this.cellSize) / 2 + this.cellSize / 2;
		}
	}

    public static TextureImage SelectionCursor;

	public void ExitShop()
	{
		GameScreen.OpenWaitBox();
		this.ReturnToMarket();
	}

	/// <summary>
	/// Ids come from the DrawCommands made in the constructor: 1 from buyCommand, 5 from ItemDown
	/// and 4 from ItemLeft. Id 3 reuses the key-1 path that sends shopId.
	/// </summary>
	public override void OnCommand(int command)
	{
		switch (command)
		{
		case 1:
		{
			this.BuySelected();
			break;
		}

		case 2:
		{
			this.ReturnToMarket();
			break;
		}

		case 3:
		{
			this.OnKeyUp(1);
			break;
		}

		case 4:
		{
			this.ShowQuantityInput();
			break;
		}

		case 5:
		{
			GameScreen.OpenWaitBox();
			Network.PacketSender2.GetInstance().SendStatusRequest();
			break;
		}
		}
	}

	/// <summary>
	/// Key 1 requests this shop by id and key 3 sends the current power level. Key 4 leaves to the
	/// market, and key 2 does nothing.
	/// </summary>
	public override void OnKeyUp(int key)
	{
		switch (key)
		{
		case 1:
		{
			GameScreen.OpenWaitMessage(Network.StringTable.Text001);
			Network.PacketSender2.GetInstance().SendCommand(this.shopId);
			break;
		}

		case 2:
		{
			break;
		}

		case 3:
		{
			GameScreen.OpenWaitBox();
			Network.PacketSender4.GetInstance().SendSbyte(Game.GameBootstrap.MapMode.PowerLevel);
			break;
		}

		case 4:
		{
			this.ReturnToMarket();
			break;
		}
		}
	}

	private int quantity;

	/// <summary>
	/// The entered text reaches QuantityCallback, which stores the number and then opens
	/// ShowPurchaseConfirm.
	/// </summary>
	private void ShowQuantityInput()
	{
		TouchKeyboard.Open(Network.StringTable.Text077, TouchKeyboard.NumericMode, Localization.StringResources.GetString5(), new ShopMenu.QuantityCallback(this), false);
	}

	private int viewportHeight;

	/// <summary>
	/// Text typed here is sent together with the quantity stored by QuantityCallback; see
	/// PurchaseConfirmCallback.
	/// </summary>
	protected void ShowPurchaseConfirm()
	{
		TouchKeyboard.Open(Network.StringTable.Text079, TouchKeyboard.MultilineMode, Localization.StringResources.GetString5(), new ShopMenu.PurchaseConfirmCallback(), false);
	}

	public void ShowExitPrompt()
	{
		GameScreen.OpenDialogWith(Localization.StringResources.rvh(), new ShopMenu.CloseCallback());
	}

	/// <summary>
	/// Touch-tracking state for Tick. pressTick is the tickCount when the touch began, and
	/// lastSampleY/lastSampleTick are refreshed every second tick to measure fling speed. tapDelay
	/// counts Update2 calls before a quick tap is confirmed, and wasFlinging marks a touch that
	/// landed on a still-moving list.
	/// </summary>
	private long pressTick;

	private int dragStartScroll;

	private int flingVelocity;
	private int lastSampleY;
	private int lastSampleTick;
	private int tickCount;
	private bool spareFlagA;
	private bool spareFlagB;
	private int tapDelay;
	private int lastPointerY;
	private bool isTracking;
	private bool wasFlinging;

	/// <summary>
	/// An out-of-range Index does nothing. A locked item first asks for text through a keyboard
	/// whose PurchaseCallback sends it. Any other item is sent at once with the keyboard's default
	/// string.
	/// </summary>
	protected void BuySelected()
	{
		if (this.Index >= this.items.GetCount())
		{
			return;
		}
		ItemInfo item = (ItemInfo)this.items.GetAt((int)this.Index);
		if (item.IsLocked)
		{
			TouchKeyboard.Open(Network.StringTable.Text079, TouchKeyboard.NumericMode, Localization.StringResources.GetString5(), new ShopMenu.PurchaseCallback(), false);
		}
		else
		{
			Network.PacketSender2.GetInstance().SendTextCommand(this.shopId, item.Kind, Localization.StringResources.GetString5());
			GameScreen.InputMode = 0;
		}
	}

	/// <summary>
	/// After InputMode becomes 0, Draw skips the grid. MarketMenu.Show also clears this screen's
	/// items.
	/// </summary>
	private void ReturnToMarket()
	{
		GameScreen.HudPanel.Stop();
		Network.PacketSender2.GetInstance().SendHeartbeat();
		GameScreen.InputMode = 0;
		Game.Screens.MarketMenu.GetInstance().Show();
	}

	/// <summary>
	/// The title's y is 30 - scrollOffset, so it scrolls together with the grid.
	/// </summary>
	public override void Draw(GuiPainter painter)
	{
        GameScreen.BeginCameraTransform(painter);
        GameScreen.Backdrop.DrawSplash(painter);
        Game.Screens.ReelGame.DrawLabel(painter, Network.StringTable.Text052 + Game.Screens.MarketMenu.CategoryName + Localization.StringResources.GetString78() + this.shopId, GameScreen.ScreenWidth / 2, 30 - 
			this.scrollOffset);
		if (this.items.GetCount() > 0 && GameScreen.InputMode == -1)
		{
			this.DrawItems(painter);
		}
		base.Draw(painter);
		GameScreen.PrepareCanvas(painter);
	}

	/// <summary>
	/// Both translations put each item at (column*cellSize, row*cellSize) relative to the grid
	/// origin, shifted up by the current scroll.
	/// </summary>
	public void DrawItems(GuiPainter painter)
	{
		painter.Translate((int)this.gridOriginX, (int)this.gridOriginY);
		painter.Translate(0, -this.scrollOffset);

        // Starts one row above the first row touched by scrollOffset. With scrollOffset 250 and 4
        // columns: 250/110 = 2 rows, so 8-4 = item 4. The end adds a screen's worth of rows plus
        // three spare rows and is clamped to the item count.
        int first = (this.scrollOffset) / this.cellSize * this.columns - this.columns;
        if (first < 0)
        {
            first = 0;
        }
        int last = first + (GameScreen.ScreenHeight) / this.cellSize * this.columns + this.columns * 2 + this.columns;
        if (last > this.items.GetCount())
        {
            last = this.items.GetCount();
        }

		// tagWidth positions the Kind text left of the tag and the rarity badge right of it.
		int tagWidth = this.PriceTagSprite.TileWidth();
		this.PriceTagSprite.TileHeight();
		for (int li = first; li < last && li < this.items.GetCount(); li++)
		{
            // Index-to-cell mapping: item 6 with 4 columns sits at x = 2*110 = 220, y = 1*110 =
            // 110.
            int x = li % this.columns * this.cellSize;
            int y = li / this.columns * this.cellSize;
			ItemInfo item = (ItemInfo)this.items.GetAt(li);
			// The cursor is drawn only for the selected item and only while IsPaused is false.
			if (li == this.Index && !IsPaused)
			{
                painter.DrawImageAt(SelectionCursor, (float)x, (float)(y + 10), 3);
			}
			ItemSprites.DrawTileScaled((int)item.Level, (float)x, (float)(y + 10), 0, 3, painter);
            painter.DrawImageAt(this.PriceTagSprite, (float)x, (float)(y - ItemSprites.TileHeight / 2 - 5), 3);
            Fonts.HighlightFont.DrawText(painter, string.Concat(new object[] { item.Kind }), (float)(x - tagWidth / 2 + 10), (float)(y - ShopMenu.ItemSprites.TileHeight / 2 - 7 - Fonts.HighlightFont.GetLineHeight() / 2), 2);
            Fonts.SmallFont.DrawText(painter, item.Name, (float)(x + 8), (float)(y - ItemSprites.TileHeight / 2 - 7 - Fonts.SmallFont.GetLineHeight() / 2), 2);
			if ((CurrentMode == ModeBuy && item.Rarity < 4) || (CurrentMode == ModeSell && item.Rarity < 5))
			{
                painter.DrawImageAt(this.CheapSprite, (float)(x + tagWidth / 2), (float)(y - ItemSprites.TileHeight / 2 - 5), 3);
				Fonts.HighlightFont.DrawText(painter, string.Concat(new object[] { item.Rarity }), (float)(x + tagWidth / 2), (float)(y - ShopMenu.ItemSprites.TileHeight / 2 - 5 - Fonts.HighlightFont.GetLineHeight() / 2 + 1), 2);
			}
            if (item.IsNew)
            {
                painter.DrawImageAt(this.NewSprite, (float)x, (float)(y + 10), 3);
            }
            // Locked items get SoldStamp near the lower-right corner of their cell.
            if (item.IsLocked)
            {
                painter.DrawImageAt(SoldStamp, (float)(x + this.cellSize / 2 - 10), (float)(y + this.cellSize / 2 - 14), 3);
            }
		} 
	}

    /// <summary>
    /// A gesture starts only inside the top viewportHeight pixels. viewportHeight is 0 until
    /// LoadItems runs, so no touch is tracked before then.
    /// </summary>
    public override void Tick()
    {
        base.Tick();
        this.tickCount++;
        if (GameScreen.IsTouchBegan)
        {
            this.lastPointerY = GameScreen.PointerStartY;
            this.wasFlinging = false;
            if (GameScreen.PointInRectInt(0, 0, GameScreen.ScreenWidth, this.viewportHeight))
            {
                if (this.flingVelocity != 0)
                {
                    this.wasFlinging = true;
                }
                this.dragStartScroll = this.scrollPosition;
                this.pressTick = this.tickCount;
                this.isTracking = true;
            }
            // Clearing the flag makes each touch start be handled once.
            GameScreen.IsTouchBegan = false;
        }
        if (this.isTracking)
        {
			// i is the finger travel since the previous tick, positive when the finger moves up; j
			// holds the same value.
			int i = this.lastPointerY - GameScreen.PointerY;
            int j = this.lastPointerY - GameScreen.PointerY;
            this.lastPointerY = GameScreen.PointerY;
            long elapsed = this.tickCount - this.pressTick;
            if (GameScreen.IsTouchActive)
            {
				if (this.tickCount % 2 == 0)
				{
				    this.lastSampleY = GameScreen.PointerY;
					this.lastSampleTick = this.tickCount;
				}
				this.flingVelocity = 0;
				// Near-still finger: hit-test the cell. With origin (75,85), scroll 0 and pointer
				// (300,200): row (200-30)/110 = 1 and col (300-20)/110 = 2, so Index = 1*4+2 = 6.
				if (TrigMath.Abs(i) < 5 && TrigMath.Abs(j) < 5)
				{
					int row = (GameScreen.PointerY - (this.gridOriginY - this.cellSize / 2) + this.scrollPosition) / this.cellSize;
					int col = (GameScreen.PointerX - (this.gridOriginX - this.cellSize / 2)) / this.cellSize;
                    if (row >= 0 && GameScreen.PointInRectInt(this.gridOriginX - this.cellSize / 2, 0, GameScreen.ScreenWidth - (this.gridOriginX - this.cellSize / 2) * 2, this.viewportHeight))
					{
						this.Index = row * this.columns + col;
					}
				}
				// Movement of 5 pixels or more hides the cursor. A still press held for 4 to 7
				// ticks shows it, unless the touch stopped a fling; this branch compares row
				// against the item count.
				if (TrigMath.Abs(GameScreen.GetDragDeltaY()) >= 5 || TrigMath.Abs(GameScreen.GetDragDeltaX()) >= 5)
				{
					IsPaused = true;
				}
				else
				{
					if (elapsed > 3L && elapsed < 8L)
					{
						int row = (GameScreen.PointerY - (this.gridOriginY - this.cellSize / 2) + this.scrollPosition) / this.cellSize;
						if (row >= 0 && row < this.items.GetCount() && !this.wasFlinging)
						{
							IsPaused = false;
						}
					}
				}
                // Both branches move the target by half the finger travel: a 20-pixel drag up
                // scrolls by 10. Out of range this gives overscroll that UpdateScroll pulls back.
                if (this.scrollPosition < 0 || this.scrollPosition > this.maxScroll)
                {
                    this.scrollPosition = this.dragStartScroll + i / 2;
                    this.dragStartScroll = this.scrollPosition;
                }
                else
                {
                    this.scrollPosition = this.dragStartScroll + i / 2;
					this.dragStartScroll = this.scrollPosition;
                }
				// During a drag the drawn offset jumps straight to the target, so there is no
				// easing lag.
				this.scrollOffset = this.scrollPosition;
            }
			// Ends the gesture when GameScreen reports IsDragging inside the viewport.
			if (GameScreen.IsDragging && GameScreen.PointInRectInt(0, 0, GameScreen.ScreenWidth, this.viewportHeight))
			{
				this.wasFlinging = false;
				int ticks = this.tickCount - this.lastSampleTick;
                int distance = this.lastSampleY - GameScreen.PointerY;
				// Fling: 60 pixels since a sample taken 2 ticks earlier gives 60/2*10 = 300. It
				// only starts while the scroll is strictly inside 0..maxScroll.
				if (TrigMath.Abs(distance) > 40 && ticks < 10 && this.scrollPosition > 0 && this.scrollPosition < this.maxScroll)
                {
                    this.flingVelocity = distance / ticks * 10;
                }
				// With -1 the difference becomes tickCount+1, so a stale sample cannot trigger a
				// fling on the next release.
				this.lastSampleTick = -1;
                if (TrigMath.Abs(i) < 5 && TrigMath.Abs(j) < 5)
				{
					// A tap of 4 ticks or less reveals the cursor and confirms after 5 Update2
					// calls. A longer still press with the cursor already visible confirms at
					// once.
					if (elapsed <= 4L)
					{
						IsPaused = false;
                        this.tapDelay = 5;
					}
					else if (!IsPaused)
					{
						this.ConfirmTap();
					}
				}
				this.isTracking = false;
				GameScreen.IsDragging = false;
			}
        }
    }

    /// <summary>
    /// buyCommand was created with id 1, the id OnCommand maps to BuySelected.
    /// </summary>
    private void ConfirmTap()
    {
        buyCommand.Invoke();
    }

	/// <summary>
	/// Replaces the list and derives the scroll range from a ceiling row count: 10 items in 4
	/// columns give 3 rows, so maxScroll = 330 - viewportHeight, floored at 0.
	/// </summary>
	public void LoadItems(ObjectList list)
	{
		this.items = list;
		this.viewportHeight = GameScreen.ViewHeight - Network.ListMenu.reserveB;
		int rows = list.GetCount() / this.columns;
		if (list.GetCount() % this.columns > 0)
		{
			rows++;
		}
		this.maxScroll = rows * this.cellSize - this.viewportHeight;
		if (this.maxScroll < 0)
		{
			this.maxScroll = 0;
		}
	}

	/// <summary>
	/// Counts the rows into a local, then sets gridOriginY to 110. That replaces the constructor's
	/// value and moves both drawing and hit-testing.
	/// </summary>
	public void ComputePageCount()
	{
		int i = this.items.GetCount() / this.columns;
		if (this.items.GetCount() % this.columns != 0)
		{
			i++;
		}
		this.gridOriginY = 110;
	}
	
	public override void Update2()
	{
        // Pre-decrement: with tapDelay 5, the confirmation fires on the fifth call.
        if (this.tapDelay > 0 && (--this.tapDelay) == 0)
        {
            this.ConfirmTap();
        }
		if (this.revealCount < this.items.GetCount())
		{
			this.revealCount++;
		}
		this.UpdateScroll();
	}

    /// <summary>
    /// Runs once per Update2 call. A fling moves scrollOffset directly with friction, the target is
    /// clamped back into 0..maxScroll, and the final block eases the drawn offset toward the
    /// target.
    /// </summary>
    public void UpdateScroll()
    {
        if (this.flingVelocity != 0)
        {
            // While overscrolled, velocity loses a quarter per call and the drift is velocity/20.
            // It stops once velocity/10 is 1 or less.
            if (this.scrollOffset < 0 || this.scrollOffset > this.maxScroll)
            {
                this.flingVelocity -= this.flingVelocity / 4;
                this.scrollOffset += this.flingVelocity / 20;
                if (this.flingVelocity / 10 <= 1)
                {
                    this.flingVelocity = 0;
                }
            }
            if (this.scrollOffset < 0)
            {
                // Overscroll is capped at half the viewport on either end; the target is set to
                // the nearest limit and the fling ends.
                if (this.scrollOffset < -this.viewportHeight / 2)
                {
                    this.scrollOffset = -this.viewportHeight / 2;
                    this.scrollPosition = 0;
                    this.flingVelocity = 0;
                }
            }
            else
            {
                if (this.scrollOffset > this.maxScroll)
                {
                    if (this.scrollOffset > this.maxScroll + this.viewportHeight / 2)
                    {
                        this.scrollOffset = this.maxScroll + this.viewportHeight / 2;
                        this.scrollPosition = this.maxScroll;
                        this.flingVelocity = 0;
                    }
                }
                else
                {
                    // Inside the range, the fling advances by velocity/10 per call.
                    this.scrollOffset += this.flingVelocity / 10;
                }
            }
            this.scrollPosition = this.scrollOffset;
            // A 10% loss per call: 300, 270, 243 and so on. It stops once the magnitude drops
            // below 10.
            this.flingVelocity -= this.flingVelocity / 10;
            if (this.flingVelocity / 10 == 0)
            {
                this.flingVelocity = 0;
            }
        }
        else
        {
            // With no fling, an out-of-range offset gets its target clamped to 0 or maxScroll, so
            // the easing below springs the list back.
            if (this.scrollOffset < 0)
            {
                this.scrollPosition = 0;
            }
            else
            {
                if (this.scrollOffset > this.maxScroll)
                {
                    this.scrollPosition = this.maxScroll;
                }
            }
        }
        if (this.scrollOffset != this.scrollPosition)
        {
            // Fixed-point easing: four times the gap is added to the remainder, and the offset
            // takes remainder>>4, a quarter of the gap. Example: gap 100 gives 400, so +25 with
            // remainder 0; the next gap 75 gives 300, so +18 with remainder 12 kept by &15.
            this.scrollDelta = this.scrollPosition - this.scrollOffset << 2;
            this.scrollRemainder += this.scrollDelta;
            this.scrollOffset += this.scrollRemainder >> 4;
            this.scrollRemainder &= 15;
        }
    }
    /// <summary>
    /// Same action as OnCommand id 5: a wait box, then a status request.
    /// </summary>
    private class ExitCallback : IResettable 
    {
        public virtual void Execute()
        {
            GameScreen.OpenWaitBox();
            Network.PacketSender2.GetInstance().SendStatusRequest();
        }

        internal ExitCallback()
        {
        }
    }

    /// <summary>
    /// Reopens the numeric quantity input on the owning menu.
    /// </summary>
    private class RefreshCallback : IResettable 
    {
        private ShopMenu owner;

        public RefreshCallback(ShopMenu owner)
        {
            this.owner = owner;
        }

        public virtual void Execute()
        {
            this.owner.ShowQuantityInput();
        }
    }

    /// <summary>
    /// Same action as OnKeyUp key 3: sends the current power level.
    /// </summary>
    private class MapCallback : IResettable 
    {
        public virtual void Execute()
        {
            GameScreen.OpenWaitBox();
            Network.PacketSender4.GetInstance().SendSbyte(Game.GameBootstrap.MapMode.PowerLevel);
        }

        internal MapCallback()
        {
        }
    }

    private class QuantityCallback : IMessageSink 
    {
        private ShopMenu owner;

        public QuantityCallback(ShopMenu owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// The keyboard's default string means no entry, so nothing happens. Any other text goes to
        /// int.Parse, which throws on non-numeric input. The value is stored through
        /// ShopMenu.Instance before the confirm keyboard opens.
        /// </summary>
        public virtual void Invoke(string text)
        {
            if (text.Equals(Localization.StringResources.GetString5()))
            {
                return;
            }
            ShopMenu.Instance.quantity = int.Parse(text);
            ShopMenu.Instance.ShowPurchaseConfirm();
        }
    }

    private class PurchaseConfirmCallback : IMessageSink 
    {
        public virtual void Invoke(string text)
        {
            // The quantity is cast to sbyte, so values outside -128..127 wrap; for example, 200 is
            // sent as -56.
            Network.PacketSender2.GetInstance().SendTextCommand(ShopMenu.Instance.shopId, (sbyte)ShopMenu.Instance.quantity, text);
            GameScreen.CloseOverlays();
        }

        internal PurchaseConfirmCallback()
        {
        }
    }

    private class CloseCallback : IResettable 
    {
        /// <summary>
        /// Builds the PrizeLadder layout; this callback is passed to the exit prompt dialog.
        /// </summary>
        public virtual void Execute()
        {
            Gameplay.PrizeLadder.GetInstance().BuildLayout();
        }

        internal CloseCallback()
        {
        }
    }

    private class PurchaseCallback : IMessageSink 
    {
        public virtual void Invoke(string text)
        {
            // Reads the item at Index when the text arrives, not when the keyboard opened, and
            // sends its Kind with the entered text.
            ItemInfo item = (ItemInfo)ShopMenu.Instance.items.GetAt((int)ShopMenu.Instance.Index);
            Network.PacketSender2.GetInstance().SendTextCommand(ShopMenu.Instance.shopId, item.Kind, text);
            GameScreen.InputMode = 0;
        }

        internal PurchaseCallback()
        {
        }
    }
}
}
