/*
 * Shows a vertically scrolling list of ReplyEntry rows, sorted by dpq, with a header row before
 * each dpq group. A header is an entry whose dpn is -1, and its dpq indexes the group name.
 * LoadItems builds that list, RecalculateLayout derives the scroll range, and DrawList draws only
 * the visible rows. Tick and UpdateScroll handle touch selection, drag, fling and easing the same
 * way as ShopMenu's grid, but with one column and a 10-pixel movement threshold. ConfirmSelection
 * sends the chosen row's dpn and stores its dpq in ReelGame.pendingSpins.
 */
using System;

namespace Game.Screens
{
using Network;
using App.Lobby;

public class MarketMenu : App.Dialogs.SlotBar
{
    /// <summary>
    /// Singleton set by GetInstance and used by ShopMenu to clear this list and to show this screen
    /// again.
    /// </summary>
    public static MarketMenu Instance;

	public Core.TextureImage categoryIcon;

	public static Core.TileSheet itemSprites;

	/// <summary>
	/// Set by SelectCategory and shown in the titles of both this screen and ShopMenu.
	/// </summary>
	public static string CategoryName;

	public Core.TextureImage ghostSprite;

    public static MarketMenu GetInstance()
    {
        if (Instance == null)
        {
			Instance = new MarketMenu();
        }
        return Instance;
    }


	/// <summary>
	/// Display list including header entries. When it is non-empty, index 0 is a header, so
	/// selection starts at 1.
	/// </summary>
	public Core.ObjectList sortedItems = new Core.ObjectList();

	public int viewportHeight;
	public int selectedIndex;
	public int rowHeight;
	private Core.DrawCommand selectCommand;

	private Core.DrawCommand backCommand;

	private Core.DrawCommand extraCommand;
	/// <summary>
	/// Same roles as in ShopMenu: target scroll, drawn offset, sixteenths carried between frames,
	/// delta and upper limit.
	/// </summary>
	public int scrollPosition;
	public int scrollOffset;
	public int scrollRemainder;
	public int scrollDelta;
	public int maxScroll;
	public int pageOffset;
	public int lastSelectedIndex;
	/// <summary>
	/// Set to 50 by RecalculateLayout. Tick's hit-test subtracts the same literal 50.
	/// </summary>
	public int listTopMargin;
	public int leftMargin;

	public Core.TextureImage emptySprite;
	public byte markerStyle;
	public static int DefaultWidth;
	public static int DefaultHeight;

	/// <summary>
	/// Touch-tracking state with the same meanings as ShopMenu's fields of the same names.
	/// </summary>
	private int tickCount;
	private long pressTick;
	private int dragStartScroll;
	private int flingVelocity;
	private int lastSampleY;
	private int lastSampleTick;
	private bool spareFlagA;
	private bool spareFlagB;
	private int tapDelay;
	private int lastPointerY;
	private bool isTracking;
	private bool wasFlinging;

	/// <summary>
	/// base.Show runs first, then selection resets to the first real row and ShopMenu's items are
	/// cleared. A nonzero Difficulty sets IsPaused, so the selection highlight stays hidden until a
	/// tap.
	/// </summary>
	public override void Show()
	{
		base.Show();
		this.selectedIndex = 1;
		App.Lobby.ShopMenu.GetInstance().items.Clear();
		if (Core.Controller.Difficulty > 0)
		{
			IsPaused = true;
		}
		this.RecalculateLayout();
		Core.GameScreen.Backdrop.LoadAssets();
		Core.GameScreen.ScreenLimits.iqp();
	}

	public MarketMenu()
	{
		// Field initialisers run before this body, so sortedItems is an empty list here and
		// maxScroll comes out as 0 or greater.
		this.RecalculateLayout();
		this.InitTimers();
		this.leftMargin = 20;
		ItemLeft = new Core.DrawCommand(Network.StringTable.Text002, 0);
		ItemDown = new Core.DrawCommand(Network.StringTable.Text008, 1);
		this.AddSlot(2, 1);
	}

	/// <summary>
	/// Action ids 1 to 3 match the ids given to the DrawCommands built in OnCommand case 0.
	/// </summary>
	public override void OnPointer(int action, int arg)
	{
		switch (action)
		{
		case 1:
		{
			Core.GameScreen.OpenWaitBox();
			Network.PacketSender2.GetInstance().SendStatusRequest();
			break;
		}

		case 2:
		{
			Core.GameScreen.OpenWaitBox();
			Network.PacketSender2.GetInstance().SendHeartbeat();
			break;
		}

		case 3:
		{
			Core.GameScreen.OpenWaitBox();
			Network.PacketSender4.GetInstance().SendSbyte(Game.GameBootstrap.MapMode.PowerLevel);
			break;
		}
		}
	}

	public override void OnCommand(int command)
	{
		// Id 0 opens a pop-up list whose retry entry appears only at Difficulty 0. Id 1 confirms
		// the selected row. Id 2 sends value 9, drops LobbyScreen.Instance and opens a wait box.
		switch (command)
		{
		case 0:
		{
            Core.ObjectList menu = new Core.ObjectList();
			menu.Add(new Core.DrawCommand(Network.StringTable.Text008, 1, this));
			menu.Add(new Core.DrawCommand(Network.StringTable.Text007, 2, this));
            if (Core.Controller.Difficulty == 0)
            {
                menu.Add(App.Dialogs.MainScene.jaw().retryButton);
            }
			menu.Add(new Core.DrawCommand(Network.StringTable.Text076, 3, this));
			App.Dialogs.ScrollableListMenu.GetInstance().Open(menu);
			break;
		}

		case 1:
		{
			this.ConfirmSelection();
			break;
		}

		case 2:
		{
			Network.PacketSender4.GetInstance().SendIntR(9);
			App.Lobby.LobbyScreen.Instance = null;
			Core.GameScreen.OpenWaitBox();
			break;
		}
		}
	}

	/// <summary>
	/// Builds three DrawCommands with ids 0, 1 and 2, and sets Flags to 1 on the third.
	/// </summary>
	public void InitTimers()
	{
		this.backCommand = new Core.DrawCommand(Network.StringTable.Text002, 0);
		this.selectCommand = new Core.DrawCommand(Network.StringTable.Text042, 1);
		this.extraCommand = new Core.DrawCommand(Network.StringTable.Text003, 2);
		this.extraCommand.Flags = 1;
	}

	/// <summary>
	/// ReelGame.isReady chooses which name table category indexes, so category must be valid for
	/// that table.
	/// </summary>
	public static void SelectCategory(int category, App.Lobby.LobbyScreen screen)
	{
        if (ReelGame.isReady == false) {
			CategoryName = Network.StringTable.ValueSetB[category];
		} else {
			CategoryName = Network.StringTable.ValueSetE[category];
		}
		Game.GameMessageHandler.State = screen;
	}

	public override void Update()
	{
		// Each Update call runs OnCommand id 2.
		this.OnCommand(2);
	}

	public override void OnShow()
	{
		if (ItemUp != null)
		{
			ItemUp.Invoke();
		}
	}

	/// <summary> 计算属性
	/// 
	/// </summary>
	/// <returns> void
	/// 
	/// </returns>
	public void RecalculateLayout()
	{
		this.rowHeight = App.Core.BaseScreen.Padding;
		// Integer order divides before multiplying: a HeaderOffset of 90 removes 60 pixels.
		this.viewportHeight = Core.GameScreen.ViewHeight - Core.GameScreen.HeaderOffset / 3 * 2;
		if (this.sortedItems == null)
		{
			return;
		}
        // The guard avoids dividing by a zero row height. The extra 50/rowHeight + 1 rows cover
        // the top margin: 20 items, rowHeight 40 and viewport 600 give (20+1+1)*40 - 600 = 280.
        if (rowHeight != 0)
        {
            int c = this.sortedItems.GetCount();
            this.maxScroll = (c + 50 / this.rowHeight + 1) * this.rowHeight - this.viewportHeight;
            if (this.maxScroll < 0)
            {
                this.maxScroll = 0;
            }
            this.listTopMargin = 50;
        }
	}

	public override void Reset()
	{
		this.RecalculateLayout();
	}

	protected void ConfirmSelection()
	{
		// Header rows carry dpn -1 and are ignored. selectedIndex must be inside sortedItems.
		sbyte id = ((Network.ReplyEntry)this.sortedItems.GetAt(this.selectedIndex)).dpn;
		if (id == -1)
		{
			return;
		}
		// pendingSpins takes the row's dpq before its dpn is sent.
		ReelGame.pendingSpins = ((Network.ReplyEntry)this.sortedItems.GetAt(this.selectedIndex)).dpq;
		Network.PacketSender2.GetInstance().SendCommand(id);
		Core.GameScreen.InputMode = 0;
	}

	public override void Draw(Core.GuiPainter painter)
	{
		this.DrawContent(painter);
		base.Draw(painter);
		Core.GameScreen.PrepareCanvas(painter);
	}

	public override void DrawContent(Core.GuiPainter painter)
	{
		Core.GameScreen.Backdrop.DrawSplash(painter);
		Game.Screens.ReelGame.DrawLabel(painter, Network.StringTable.Text052 + Game.Screens.MarketMenu.CategoryName, Core.GameScreen.ScreenWidth / 2, 30 - this.scrollOffset);
		this.DrawList(painter);
	}

	private void DrawList(Core.GuiPainter painter)
	{
		// The camera transform is applied even when the list is then skipped as empty or while
		// InputMode is not -1.
		Core.GameScreen.BeginCameraTransform(painter);
		if (this.sortedItems == null || this.sortedItems.GetCount() == 0 || Core.GameScreen.InputMode != -1)
		{
			return;
		}
        painter.Translate(0, (int)this.listTopMargin);
        painter.Translate(0, -this.scrollOffset);
        int y = 4;
        int i = (this.rowHeight - Core.Controller.boy) / 2;
        // Example: scrollOffset 130 and rowHeight 40 give first = 3-1 = 2, and y starts at 4 +
        // 2*40 = 84.
        int first = this.scrollOffset / this.rowHeight - 1; // 可见部分里面的最上面一个位置
		if (first < 0)
		{
			first = 0;
		}
		int last = first + Core.GameScreen.ViewHeight / this.rowHeight + 2; // 可见部分里面的最后一个位置
		if (last > this.sortedItems.GetCount())
		{
			last = this.sortedItems.GetCount();
		}
		y += first * this.rowHeight;
		for (int j = first; j < last && j < this.sortedItems.GetCount(); j++)
		{
			Network.ReplyEntry entry = (Network.ReplyEntry)this.sortedItems.GetAt(j);
			// The highlight frame covers only a selected non-header row and only while IsPaused is
			// false.
			if (!IsPaused && j == this.selectedIndex && entry.dpn != -1)
			{
                Core.GameScreen.Backdrop.DrawGreenFrame(painter, this.leftMargin + 50 + 1, y + 1, Core.GameScreen.ScreenWidth - this.leftMargin * 2 - 50, this.rowHeight - 2);
			}
			if (entry.dpn == -1)
			{
                // Header row: category icon plus the group name that ValueSetT gives for dpq.
                painter.DrawImageAt(this.categoryIcon, this.leftMargin, y + this.rowHeight / 2 - 12, 0);
                Core.Fonts.HighlightFont.DrawText(painter, Network.StringTable.ValueSetT[(int)entry.dpq], this.leftMargin + 30, y + this.rowHeight / 2 - Core.Fonts.HighlightFont.GetLineHeight() / 2, 0);
                y += this.rowHeight;
			}
			else
			{
                // Item row: an outline, a divider 50 pixels in, a filled 50-pixel box holding dpn,
                // and the dpo sprite tile near the right edge.
                painter.SetColor(15196756);
                painter.DrawOutline(this.leftMargin, y, Core.GameScreen.ScreenWidth - this.leftMargin * 2, this.rowHeight);

                painter.DrawSolidRect(this.leftMargin + 50 + 1, y, 1, this.rowHeight);
                painter.SetColor(7607603);
                painter.DrawSolidRect((int)this.leftMargin + 1, (int)y + 1, 50, this.rowHeight - 1);
				Core.Fonts.ValueFont.DrawText(painter, string.Concat(new object[] { entry.dpn }), this.leftMargin + 25, y + this.rowHeight / 2 - Core.Fonts.ValueFont.GetLineHeight() / 2, 2);
				itemSprites.DrawTileScaled((int)entry.dpo, this.leftMargin + (Core.GameScreen.ScreenWidth - this.leftMargin * 2 - itemSprites.TileWidth / 2) - (this.rowHeight - itemSprites.TileHeight) / 2, y + this.rowHeight / 2, 0, 3, painter);
				y += this.rowHeight;
            }
		}
	}

	public void LoadItems(Core.ObjectList list)
	{
        int lastGroup;
        // In-place selection sort of the caller's list by ascending dpq. Each pass swaps the
        // smallest remaining dpq into position e, and entries with equal dpq may change order.
        for (int e = 0; e < list.GetCount(); e++)
        {
			Network.ReplyEntry i = (Network.ReplyEntry)list.GetAt(e);
			for (int j = e; j < list.GetCount(); j++)
			{
                Network.ReplyEntry k = (Network.ReplyEntry)list.GetAt(j);
				if (k.dpq < i.dpq)
				{
					list.SetAt(i, j);
					list.SetAt(k, e);
                    i = k;
				}
			}
		}
        this.sortedItems = new Core.ObjectList();
        // -1 is used as a start marker, so the first entry always gets a header. Example: dpq
        // 2,1,2 sorts to 1,2,2 and becomes H1, a, H2, b, c.
        lastGroup = -1;
		for (int e = 0; e < list.GetCount(); e++)
		{
			Network.ReplyEntry i = (Network.ReplyEntry)list.GetAt(e);
            if (lastGroup == -1 || i.dpq != lastGroup)
			{
				this.sortedItems.Add(new Network.ReplyEntry((sbyte)(-1), (sbyte)0, (sbyte)0, i.dpq));
			}
			this.sortedItems.Add(i);
            lastGroup = i.dpq;
		}
		// Index 1 is the first real row; pendingSpins is reset and the scroll range is rebuilt for
		// the new count.
		this.selectedIndex = 1;
		this.RecalculateLayout();
		ReelGame.pendingSpins = 0;
	}

	public override void Tick()
    {
        base.Tick();
        this.tickCount++;
        if (Core.GameScreen.IsTouchBegan)
        {
            this.lastPointerY = Core.GameScreen.PointerStartY;
            this.wasFlinging = false;
            if (Core.GameScreen.PointInRectInt(0, 0, Core.GameScreen.ScreenWidth, this.viewportHeight))
            {
                if (this.flingVelocity != 0)
                {
                    this.wasFlinging = true;
                }
                this.dragStartScroll = this.scrollPosition;
                this.pressTick = this.tickCount;
                this.isTracking = true;
            }
            Core.GameScreen.IsTouchBegan = false;
        }
        if (this.isTracking)
        {
            int i = this.lastPointerY - Core.GameScreen.PointerY;
            this.lastPointerY = Core.GameScreen.PointerY;
            long elapsed = this.tickCount - this.pressTick;
            if (Core.GameScreen.IsTouchActive)
            {
                if (this.tickCount % 2 == 0)
                {
                    this.lastSampleY = Core.GameScreen.PointerY;
                    this.lastSampleTick = this.tickCount;
                }
                this.flingVelocity = 0;
                // Rows are hit-tested even for headers; ConfirmSelection then ignores them.
                // Example: rowHeight 40, pointer y 170, scroll 0 gives (170-50)/40 = 3.
                if (Core.TrigMath.Abs(i) < 10)
                {
                    int li = (Core.GameScreen.PointerY - 50 + this.scrollPosition) / this.rowHeight;
                    if (li >= 0 && li < this.sortedItems.GetCount())
                    {
                        this.selectedIndex = li;
                    }
                }
                // A 10-pixel drag hides the highlight. A still press of 4 to 7 ticks on an
                // existing row shows it, unless the touch stopped a fling.
                if (Core.TrigMath.Abs(Core.GameScreen.GetDragDeltaY()) >= 10)
                {
                    IsPaused = true;
                }
                else
                {
                    if (elapsed > 3L && elapsed < 8L)
                    {
                        int li = (this.scrollPosition + Core.GameScreen.PointerY - 50) / this.rowHeight;
                        if (li >= 0 && li < this.sortedItems.GetCount() && !this.wasFlinging)
                        {
                            IsPaused = false;
                        }
                    }
                }
                // Both branches move the target by half the finger travel, as in ShopMenu.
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
                this.scrollOffset = this.scrollPosition;
            }
            if (Core.GameScreen.IsDragging && Core.GameScreen.PointInRectInt(0, 0, Core.GameScreen.ScreenWidth, this.viewportHeight))
            {
                this.wasFlinging = false;
                int ticks = this.tickCount - this.lastSampleTick;
                int distance = this.lastSampleY - Core.GameScreen.PointerY;
                // Fling start, as in ShopMenu: 60 pixels over 2 ticks gives velocity 300, and only
                // while the scroll is strictly inside range.
                if (Core.TrigMath.Abs(distance) > 40 && ticks < 10 && this.scrollPosition > 0 && this.scrollPosition < this.maxScroll)
                {
                    this.flingVelocity = distance / ticks * 10;
                }
                this.lastSampleTick = -1;
                if (Core.TrigMath.Abs(i) < 10)
                {
                    // A quick tap reveals the highlight and confirms after 5 Update2 calls; a
                    // longer still press confirms at once if the highlight is shown.
                    if (elapsed <= 4L)
                    {
                        IsPaused = false;
                        this.tapDelay = 5;
                    }
                    else
                    {
                        if (!IsPaused)
                        {
                            this.ActivateSelection();
                        }
                    }
                }
                this.isTracking = false;
                Core.GameScreen.IsDragging = false;
            }
        }
    }

    private void ActivateSelection()
    {
        this.ConfirmSelection();
    }

	public override void Update2()
	{
        // The pre-decrement fires the delayed confirmation on the fifth call after a quick tap.
        if (this.tapDelay > 0 && (--this.tapDelay) == 0)
        {
            this.ActivateSelection();
        }
		this.UpdateScroll();
	}

    /// <summary>
    /// Same fling, friction, overscroll cap at half the viewport, and quarter-step fixed-point
    /// easing as ShopMenu.UpdateScroll, applied to the list's offset.
    /// </summary>
    public void UpdateScroll()
    {
        if (this.flingVelocity != 0)
        {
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
                    this.scrollOffset += this.flingVelocity / 10;
                }
            }
            this.scrollPosition = this.scrollOffset;
            this.flingVelocity -= this.flingVelocity / 10;
            if (this.flingVelocity / 10 == 0)
            {
                this.flingVelocity = 0;
            }
        }
        else
        {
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
			this.scrollDelta = this.scrollPosition - this.scrollOffset << 2;
            this.scrollRemainder += this.scrollDelta;
            this.scrollOffset += this.scrollRemainder >> 4;
            this.scrollRemainder &= 15;
        }
    }
}
}
