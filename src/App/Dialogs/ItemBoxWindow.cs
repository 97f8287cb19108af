/*
 * Shows a modal box of item slots over whatever screen was current before it, two cells per row in
 * a scrollable inset, with an optional add-slot cell, a countdown header with a paid refresh
 * button, or a back button. A caller fills the box with Open, and can later use SetSlots, AddItem,
 * RemoveItem and SetCountdown. Show then picks the title and header from IsSelectMode and the
 * first slot. Each frame, Update2 and Tick drive the timers and touches and Draw paints the box.
 * Slot choices arrive through SetIndex, which passes them to TradeWindow while that window is the
 * active modal. Confirmed choices become small action objects whose Execute sends a request
 * through PacketSender3, opens TradeWindow or does nothing, and a touch outside the panel closes
 * the box through Update.
 */
#pragma warning disable 109
#pragma warning disable 169
#pragma warning disable 414
#pragma warning disable 626
#pragma warning disable 659
#pragma warning disable 660
#pragma warning disable 628
#pragma warning disable 1591
#define __DEBUG__
using App.Core;
using Core;
using Gameplay;
using Network;
using App.Localization;
using System;

namespace App.Dialogs
{
	/// <summary>
	/// ItemSlot and RestartTimerAction read and write fields of the object that GetInstance
	/// returns.
	/// </summary>
	public class ItemBoxWindow: BaseScreen
	{
		/// <summary>
		/// Shared object returned by GetInstance and set on its first call.
		/// </summary>
		public static ItemBoxWindow Instance;

		private int centerX;

		private int centerY;

		private int width;

		private int height;

		private int listX;

		private int listY;

		private int listWidth;

		private int listHeight;

		/// <summary>
		/// Screen that was current when Show captured it. It is drawn and updated underneath this
		/// box and is shown again when Update closes the box.
		/// </summary>
		private BaseScreen previousScreen;

		/// <summary>
		/// Slot list whose entries are ItemSlot objects, or null for empty slots. Entry i is drawn
		/// in grid cell i.
		/// </summary>
		private ObjectList items;

		private TextureImage slotImage;

		private TextureImage addSlotImage;

		private TextureImage lockImage;

		private TextureImage markImage;

		private TextureImage timerIcon;

		private TileSheet refreshButton;

		private TileSheet backButton;

		/// <summary>
		/// Number of usable slots. Draw renders EnabledSlots + 1 cells, and the extra cell shows
		/// the add-slot image only when canExpand is set.
		/// </summary>
		public int EnabledSlots = 2;

		private string title;

		/// <summary>
		/// The three pressed fields hold 0 or 1. refreshPressed and backPressed also serve as tile
		/// indexes when those buttons are drawn, and Tick acts on any field set to 1 and then
		/// resets it.
		/// </summary>
		private int outsidePressed;

		private int refreshPressed;

		private int backPressed;

		private bool canExpand = false;

		private bool showTimer = false;

		private bool canRefresh = true;

		private bool showBack = false;

		public bool IsSelectMode = false;

		/// <summary>
		/// Seconds that must pass after a confirmed refresh before the refresh button accepts
		/// touches again.
		/// </summary>
		private int refreshCooldown = 10;

		private GridScroller scroller;

		/// <summary>
		/// GameScreen.GetSeconds value taken when the last refresh was confirmed;
		/// RestartTimerAction sets it.
		/// </summary>
		private int lastRefreshTime;

		/// <summary>
		/// Countdown drawn in the timer header. SetCountdown sets it and Update2 lowers it.
		/// </summary>
		private int remainingSeconds;

		private int lastTickTime;

		/// <summary>
		/// Price drawn beside the refresh button and quoted in its confirm prompt; SetCountdown
		/// sets it.
		/// </summary>
		private int refreshCost;

		/// <summary>
		/// Creates the object on the first call and returns that same object on every later call.
		/// </summary>
		public static ItemBoxWindow GetInstance()
		{
			if (ItemBoxWindow.Instance != null)
			{
				return ItemBoxWindow.Instance;
			}
			ItemBoxWindow.Instance = new ItemBoxWindow();
			return ItemBoxWindow.Instance;
		}

		public override void Show()
		{
			// The field is captured only when another screen is current, so showing the box again
			// never makes it its own background. Draw and Update2 call previousScreen and would
			// otherwise call back into themselves.
			if (GameScreen.CurrentScene != this)
			{
				this.previousScreen = GameScreen.CurrentScene;
			}
			if (this.IsSelectMode)
			{
				this.title = StringTable.ItemBoxTitles[0];
			}
			else
			{
				ItemBoxWindow.ItemSlot slot = null;
				if (this.items.GetCount() != 0)
				{
					slot = (ItemBoxWindow.ItemSlot)this.items.GetAt(0);
				}
				// A first slot built with the kind-bearing ItemSlot constructor (Kind other than
				// -1) titles the box with its item description and enables the back button. An
				// empty list, a null first slot or a Kind of -1 gives the timer header instead,
				// which uses the shorter 240 panel.
				if (slot != null && slot.Kind != -1)
				{
					Template template = new Template();
					template.Id = slot.ItemId;
					TownScreen.FillTemplate(template);
					this.title = template.Description.ToUpper();
					this.showBack = true;
				}
				else
				{
					this.title = StringTable.ItemBoxTitles[1];
					this.showTimer = true;
					this.height = 240;
				}
			}
			// Layout reads showTimer and height as set above, so it must run after them. Open must
			// already have run, because items and slotImage are read here.
			this.UpdateLayout();
			base.Show();
		}

		/// <summary>
		/// Centers the panel in the view, restores the 350 by 280 size and loads every image that
		/// the box and its slots draw. The scroller is created once and kept across later opens.
		/// </summary>
		private void InitLayout()
		{
			this.centerX = GameScreen.ScreenWidth / 2;
			this.centerY = GameScreen.ViewHeight / 2;
			this.width = 350;
			this.height = 280;
			this.slotImage = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.SlotImagePath());
			this.addSlotImage = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.AddSlotImagePath());
			this.markImage = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.MarkImagePath());
			this.lockImage = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.LockImagePath());
			this.timerIcon = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.TimerIconPath());
			this.refreshButton = new TileSheet(TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.RefreshButtonPath()), 23, 23);
			this.backButton = new TileSheet(TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.BackButtonPath()), 23, 23);
			if (this.scroller == null)
			{
				this.scroller = new GridScroller();
			}
		}

		/// <summary>
		/// Opens a two-entry list menu instead of the grid. The first entry runs
		/// SelectItemAction(-1), which sends (1, 0, -1), and the second runs CancelAction, which
		/// sends (0, -1, -1).
		/// </summary>
		public void ShowPrompt()
		{
			ObjectList list = new ObjectList();
			TextureImage closeIcon = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.CloseIconPath());
			TextureImage takeIcon = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.TakeIconPath());
			list.Add(new ItemBoxWindow.ImageButton(StringTable.ToTitleCaseText(StringTable.ItemBoxTitles[1]), new ItemBoxWindow.SelectItemAction(-1), takeIcon));
			list.Add(new ItemBoxWindow.ImageButton(StringTable.CloseLabel, new ItemBoxWindow.CancelAction(), closeIcon));
			ScrollableListMenu.GetInstance().OpenWithLayout(list, true);
			ScrollableListMenu.GetInstance().SetItemSize(takeIcon.TileWidth() + 5);
		}

		/// <summary>
		/// Resets the layout and replaces the slot list, turning a null list into an empty one so
		/// later GetCount calls work. The timer and back header are switched off here and only Show
		/// turns them back on.
		/// </summary>
		public void Open(ObjectList list, int enabledSlots = 0, bool expandable = false)
		{
			this.InitLayout();
			this.items = list;
			this.canExpand = expandable;
			this.EnabledSlots = enabledSlots;
			if (this.items == null)
			{
				this.items = new ObjectList();
			}
			this.showTimer = false;
			this.showBack = false;
		}

		/// <summary>
		/// Sizes the scroller for two cells per row. One extra cell is counted for the add slot
		/// only when the box is in select mode and can expand.
		/// </summary>
		private void UpdateLayout()
		{
			int count = this.items.GetCount();
			int extra;
			if (!this.IsSelectMode || !this.canExpand)
			{
				extra = 0;
			}
			else
			{
				extra = 1;
			}
			int rows = (count + extra) / 2;
			int count2 = this.items.GetCount();
			int extra2;
			if (!this.IsSelectMode || !this.canExpand)
			{
				extra2 = 0;
			}
			else
			{
				extra2 = 1;
			}
			// The row count is cells divided by two, rounded up. For example, 3 items plus the
			// extra cell give 4 / 2 = 2 rows with no remainder, and 3 items alone give 1 row plus
			// 1 for the remainder, also 2. Each row takes a slot height plus 5, with a further 5
			// of margin.
			int contentHeight = (rows + (count2 + extra2) % 2) * (this.slotImage.TileHeight() + 5) + 5;
			// Content is never shorter than the visible list, so a short list still fills the
			// inset.
			if (contentHeight < this.height - Fonts.TitleFont.GetHeight() - 25)
			{
				contentHeight = this.height - Fonts.TitleFont.GetHeight() - 25;
			}
			this.listX = this.centerX - this.width / 2 + 10;
			this.listWidth = this.width - 20;
			// With the timer header the list starts 20 lower and is 20 shorter, which leaves room
			// for the countdown line.
			if (!this.showTimer)
			{
				this.listY = this.centerY - this.height / 2 + Fonts.TitleFont.GetHeight() + 15;
				this.listHeight = this.height - Fonts.TitleFont.GetHeight() - 25;
			}
			else
			{
				this.listY = this.centerY - this.height / 2 + Fonts.TitleFont.GetHeight() + 15 + 20;
				this.listHeight = this.height - Fonts.TitleFont.GetHeight() - 25 - 20;
			}
			// In select mode the item count given to the scroller is one higher than the list
			// size.
			this.scroller.SetupAndLog(this.listX, this.listY, this.slotImage.TileWidth(), this.slotImage.TileHeight() + 5, 2 * this.slotImage.TileWidth(), contentHeight, this.listWidth, this.listHeight, this.items.GetCount() + (this.IsSelectMode ? 1 : 0));
		}

		/// <summary>
		/// Paints the previous screen first so the box appears as an overlay on top of it.
		/// </summary>
		public override void Draw(GuiPainter painter)
		{
			if (this.previousScreen != null)
			{
				this.previousScreen.Draw(painter);
			}
			GameScreen.Backdrop.DrawPanel(painter, this.centerX - this.width / 2, this.centerY - this.height / 2, this.width, this.height, -1, false);
			Fonts.TitleFont.DrawString(painter, this.title, (float)this.centerX, (float)(this.centerY - this.height / 2 + 10), 2);
			GameScreen.Backdrop.DrawInset(painter, this.listX, this.listY, this.listWidth, this.listHeight);
			// During the cooldown, the seconds left are drawn to the left of the refresh button.
			// For example, a cooldown of 10 with a refresh at 100 and a current time of 104 shows
			// 6. Once refresh is allowed again, the potion icon and refreshCost are drawn there
			// instead.
			if (this.showTimer)
			{
				this.refreshButton.DrawTile(this.refreshPressed, this.centerX + this.width / 2 - 15 - this.refreshButton.TileWidth, this.centerY - this.height / 2 + Fonts.TitleFont.GetHeight() + 10, 0, painter);
				if (!this.canRefresh)
				{
					Fonts.NumberFont.DrawString(painter, "" + (this.refreshCooldown - (GameScreen.GetSeconds() - this.lastRefreshTime)), (float)(this.centerX + this.width / 2 - 15 - this.refreshButton.TileWidth - 5), (float)(this.centerY - this.height / 2 + Fonts.TitleFont.GetHeight() + 10 + this.refreshButton.TileHeight / 2 - Fonts.NumberFont.GetHeight() / 2), 1);
				}
				else
				{
					painter.DrawImageAt(ShopScreen.potionIconImage, (float)(this.centerX + this.width / 2 - 15 - this.refreshButton.TileWidth - 5 - ShopScreen.potionIconImage.TileWidth() / 2), (float)(this.centerY - this.height / 2 + Fonts.TitleFont.GetHeight() + 10 + this.refreshButton.TileHeight / 2 - ShopScreen.potionIconImage.TileHeight() / 2), 1);
					Fonts.BodyFont.DrawString(painter, "" + this.refreshCost, (float)(this.centerX + this.width / 2 - 15 - this.refreshButton.TileWidth - 5 - ShopScreen.potionIconImage.TileWidth() - 5), (float)(this.centerY - this.height / 2 + Fonts.TitleFont.GetHeight() + 10 + this.refreshButton.TileHeight / 2 - Fonts.BodyFont.GetHeight() / 2), 1);
				}
				painter.DrawImageAt(this.timerIcon, (float)(this.centerX - this.width / 2 + 15), (float)(this.centerY - this.height / 2 + Fonts.TitleFont.GetHeight() + 15), 0);
				Fonts.BodyFont.DrawString(painter, GameScreen.FormatTime(this.remainingSeconds) + StringResources.GetString78() + StringTable.RemainingText, (float)(this.centerX - this.width / 2 + 15 + this.timerIcon.TileWidth() + 5), (float)(this.centerY - this.height / 2 + Fonts.TitleFont.GetHeight() + 15 + this.timerIcon.TileHeight() / 2 - Fonts.BodyFont.GetHeight() / 2), 0);
			}
			if (this.showBack)
			{
				this.backButton.DrawTile(this.backPressed, this.centerX - this.width / 2 + 10, this.centerY - this.height / 2 + 7, 0, painter);
			}
			// List cells are clipped to the inset, less 5 at the top and bottom, and shifted up by
			// the scroller's offset.
			painter.SetClip(this.listX, this.listY + 5, this.listWidth, this.listHeight - 10);
			painter.Translate(0, -this.scroller.AltHorizontalScroll);
			int x = this.listX + 5;
			int y = this.listY + 5;
			// An occupied index draws its ItemSlot, an empty index below EnabledSlots draws the
			// empty-slot image, and index EnabledSlots draws the add-slot image when canExpand is
			// set and nothing otherwise.
			for (int i = 0; i < this.EnabledSlots + 1; i++)
			{
				TextureImage image = null;
				ItemBoxWindow.ItemSlot slot = null;
				if (i < this.items.GetCount())
				{
					slot = (ItemBoxWindow.ItemSlot)this.items.GetAt(i);
				}
				if (slot != null)
				{
					slot.Draw(painter, x, y);
				}
				else if (i < this.EnabledSlots)
				{
					image = this.slotImage;
				}
				else if (i == this.EnabledSlots && this.canExpand)
				{
					image = this.addSlotImage;
				}
				if (image != null)
				{
					painter.DrawImageTopLeft(image, x, y);
				}
				x += this.slotImage.TileWidth() + 5;
				// After each odd index the cursor returns to the left edge of the next row, giving
				// two cells per row. With EnabledSlots 2, cells 0 and 1 share the first row and
				// cell 2 starts the second.
				if (i != 0 && i % 2 != 0)
				{
					x = this.centerX - this.width / 2 + 10 + 5;
					y += this.slotImage.TileHeight() + 5;
				}
			}
			GameScreen.BeginCameraTransform(painter);
			base.Draw(painter);
		}

		/// <summary>
		/// Keeps the screen underneath animating and advances scrolling. It also re-enables refresh
		/// once refreshCooldown seconds have passed, and lowers remainingSeconds by one on each
		/// call that finds at least a second since the last decrement.
		/// </summary>
		public override void Update2()
		{
			if (this.previousScreen != null)
			{
				this.previousScreen.Update2();
			}
			if (this.scroller != null)
			{
				this.scroller.AnimateAlt();
			}
			if (GameScreen.GetSeconds() - this.lastRefreshTime >= this.refreshCooldown)
			{
				this.canRefresh = true;
			}
			if (this.remainingSeconds > 0 && GameScreen.GetSeconds() - this.lastTickTime >= 1)
			{
				this.lastTickTime = GameScreen.GetSeconds();
				this.remainingSeconds--;
			}
		}

		/// <summary>
		/// Touches are handled in two phases. A touch start on a hot area locks the screen and sets
		/// a flag, and the action runs on a tick where the screen is locked and
		/// GameScreen.IsDragging is set.
		/// </summary>
		public override void Tick()
		{
			if (GameScreen.IsTouchBegan)
			{
				// A touch start outside the panel flags a close. The refresh and back areas lie
				// inside the panel, so the same touch can't also flag them.
				if (!GameScreen.PointInRectInt(this.centerX - this.width / 2, this.centerY - this.height / 2, this.width, this.height))
				{
					this.IsLocked = true;
					this.outsidePressed = 1;
				}
				// The refresh button responds only while the timer header is shown and the
				// cooldown has passed.
				if (this.showTimer && this.canRefresh && GameScreen.PointInRectInt(this.centerX + this.width / 2 - 15 - this.refreshButton.TileWidth, this.centerY - this.height / 2 + Fonts.TitleFont.GetHeight() + 10, this.refreshButton.TileWidth, this.refreshButton.TileHeight))
				{
					this.IsLocked = true;
					this.refreshPressed = 1;
				}
				if (this.showBack && GameScreen.PointInRectInt(this.centerX - this.width / 2 + 10, this.centerY - this.height / 2 + 7, this.backButton.TileWidth, this.backButton.TileHeight))
				{
					this.IsLocked = true;
					this.backPressed = 1;
				}
			}
			if (this.IsLocked && GameScreen.IsDragging)
			{
				this.IsLocked = false;
				if (this.backPressed == 1)
				{
					this.backPressed = 0;
					GameScreen.IsDragging = false;
					this.showBack = false;
					// Back sends the same (1, 0, -1) request that SelectItemAction sends when it
					// has no item.
					PacketSender3.GetInstance().SendOptionalCode103(1, 0, -1);
				}
				if (this.refreshPressed == 1)
				{
					this.refreshPressed = 0;
					GameScreen.IsDragging = false;
					// Refresh first asks for confirmation, quoting refreshCost in diamonds. Only
					// confirming runs RestartTimerAction, which starts the cooldown.
					GameScreen.MessageBox.ShowConfirm(StringTable.RefreshPrompt + StringResources.GetString78() + this.refreshCost + StringResources.GetString78() + StringTable.CurrencyDiamond, new DrawCommand(StringTable.ConfirmLabel, new ItemBoxWindow.RestartTimerAction()), new DrawCommand(StringTable.CancelLabel, new ItemBoxWindow.NoOpAction()));
				}
				if (this.outsidePressed == 1)
				{
					GameScreen.IsDragging = false;
					// Update closes the box by clearing the slots and showing the previous screen
					// again.
					this.Update();
					this.outsidePressed = 0;
				}
			}
			base.Tick();
			if (this.scroller != null)
			{
				this.scroller.UpdateAlt();
			}
		}

		/// <summary>
		/// While TradeWindow is the active modal, selections belong to it and are passed on
		/// unchanged. Otherwise only a confirmed selection acts, with the action chosen from the
		/// mode and the slot at that index.
		/// </summary>
		public override void SetIndex(int index, bool confirmed)
		{
			if (GameScreen.ActiveModal == TradeWindow.GetInstance())
			{
				TradeWindow.GetInstance().SelectItem(index, confirmed);
				return;
			}
			this.Index = index;
			if (confirmed)
			{
				IResettable action = null;
				ItemBoxWindow.ItemSlot slot = null;
				if (this.Index < this.items.GetCount())
				{
					slot = (ItemBoxWindow.ItemSlot)this.items.GetAt(this.Index);
				}
				if (this.IsSelectMode)
				{
					// In select mode, a marked or locked slot is used at once and any other
					// occupied slot asks first. An empty enabled slot opens TradeWindow for that
					// index, and the add-slot cell sends ModeAction(0).
					if (slot != null)
					{
						if (slot.IsMarked || slot.IsLocked)
						{
							action = new ItemBoxWindow.UseSlotAction(this.Index);
						}
						else
						{
							GameScreen.MessageBox.ShowConfirm(StringTable.UseSlotPrompt, new DrawCommand(StringTable.ConfirmLabel, new ItemBoxWindow.UseSlotAction(this.Index)), new DrawCommand(StringTable.CancelLabel, new ItemBoxWindow.NoOpAction()));
						}
					}
					else if (this.Index < this.EnabledSlots)
					{
						action = new ItemBoxWindow.OpenStoreAction(this.Index);
					}
					else
					{
						action = new ItemBoxWindow.ModeAction(0);
					}
				}
				else if (slot != null)
				{
					// Outside select mode, a slot with a Kind of -1 sends its item id directly. A
					// slot with a Kind asks for confirmation showing the total, for example unit
					// price 15 and quantity 4 shows 60 gold, and then sends its Kind and SubKind.
					// An empty index does nothing.
					if (slot.Kind == -1)
					{
						action = new ItemBoxWindow.SelectItemAction(slot.ItemId);
					}
					else
					{
						GameScreen.MessageBox.ShowConfirm(StringTable.ConfirmPrefix + StringResources.GetString78() + slot.Name + StringResources.GetString78() + StringTable.QuantityLabel + StringResources.GetString78() + slot.Quantity + StringResources.GetString78() + StringTable.TotalLabel + StringResources.GetString78() + slot.UnitPrice * slot.Quantity + StringResources.GetString78() + StringTable.CurrencyGold + StringResources.QuestionMark(), new DrawCommand(StringTable.ConfirmLabel, new ItemBoxWindow.ItemAction(slot)), new DrawCommand(StringTable.CancelLabel, new ItemBoxWindow.NoOpAction()));
					}
				}
				if (action != null)
				{
					action.Execute();
				}
			}
		}

		/// <summary>
		/// Quotes the expansion cost, in gems when result is non-zero and in gold when it is zero.
		/// Confirming sends ModeAction(1).
		/// </summary>
		public void ShowResult(sbyte result, int amount)
		{
			GameScreen.MessageBox.ShowConfirm(StringTable.ConfirmPrefix + StringResources.GetString78() + StringTable.SlotExpandText + StringResources.GetString78() + StringTable.SlotCostText + StringResources.GetString78() + amount + ((result != 0) ? StringTable.CurrencyGems : StringTable.CurrencyGold), new DrawCommand(StringTable.ConfirmLabel, new ItemBoxWindow.ModeAction(1)), new DrawCommand(StringTable.CancelLabel, new ItemBoxWindow.NoOpAction()));
		}

		/// <summary>
		/// Appends one null entry before laying out again, so the slot list grows by one on each
		/// call.
		/// </summary>
		public void SetSlots(int count, bool expandable)
		{
			this.EnabledSlots = count;
			this.canExpand = expandable;
			this.items.Add(null);
			this.UpdateLayout();
		}

		/// <summary>
		/// Uses the constructor that leaves Kind at -1, so added items are chosen through
		/// SelectItemAction rather than the priced confirm.
		/// </summary>
		public void AddItem(int index, short itemId, int quantity, int unitPrice)
		{
			this.items.SetAt(new ItemBoxWindow.ItemSlot(itemId, quantity, unitPrice, false, false), index);
		}

		public void RemoveItem(int index)
		{
			this.items.SetAt(null, index);
		}

		/// <summary>
		/// No layout pass is needed, because Draw reads both values every frame.
		/// </summary>
		public void SetCountdown(int seconds, int cost)
		{
			this.remainingSeconds = seconds;
			this.refreshCost = cost;
		}

		/// <summary>
		/// In select mode this cancels. Otherwise it sends the first slot's item id, or -1 when the
		/// list is empty or the first entry is null or has a Kind of -1; SelectItemAction sends -1
		/// as the (1, 0, -1) request.
		/// </summary>
		public void ConfirmSelection()
		{
			IResettable action = null;
			if (this.IsSelectMode)
			{
				action = new ItemBoxWindow.CancelAction();
			}
			else
			{
				int itemId;
				if (this.items.GetCount() <= 0)
				{
					itemId = -1;
				}
				else if (this.items.GetAt(0) == null || ((ItemBoxWindow.ItemSlot)this.items.GetAt(0)).Kind == -1)
				{
					itemId = -1;
				}
				else
				{
					itemId = ((ItemBoxWindow.ItemSlot)this.items.GetAt(0)).ItemId;
				}
				action = new ItemBoxWindow.SelectItemAction((short)itemId);
			}
			if (action != null)
			{
				action.Execute();
			}
		}

		/// <summary>
		/// Closes the box by dropping all slots, returning to the previous screen and leaving
		/// select mode. Show must have set previousScreen before this runs.
		/// </summary>
		public override void Update()
		{
			this.items.Clear();
			this.previousScreen.Show();
			this.IsSelectMode = false;
		}

		/// <summary>
		/// Menu entry that renders its icon in place of the default drawing.
		/// </summary>
		private class ImageButton: DrawCommand
		{
			private TextureImage image;

			public ImageButton(string label, IResettable action, TextureImage icon): base(label, action)
			{
				this.image = icon;
			}

			public override void Render(GuiPainter painter, int x, int y)
			{
				painter.DrawImageAt(this.image, (float)x, (float)y, 3);
			}
		}

		private class CancelAction: IResettable
		{
			public void Execute()
			{
				PacketSender3.GetInstance().SendOptionalCode103(0, -1, -1);
			}
		}

		/// <summary>
		/// Sends (1, 1, id) for a real item and (1, 0, -1) for the default id of -1.
		/// </summary>
		private class SelectItemAction: IResettable
		{
			private short itemId;

			public SelectItemAction(short id = -1)
			{
				this.itemId = id;
			}

			public void Execute()
			{
				if (this.itemId != -1)
				{
					PacketSender3.GetInstance().SendOptionalCode103(1, 1, this.itemId);
					return;
				}
				PacketSender3.GetInstance().SendOptionalCode103(1, 0, -1);
			}
		}

		private class UseSlotAction: IResettable
		{
			private int slotIndex;

			public UseSlotAction(int index)
			{
				this.slotIndex = index;
			}

			public void Execute()
			{
				PacketSender3.GetInstance().SendIntCode103(this.slotIndex);
			}
		}

		/// <summary>
		/// Sends the slot's Kind and SubKind rather than its item id.
		/// </summary>
		private class ItemAction: IResettable
		{
			private ItemBoxWindow.ItemSlot slot;

			public ItemAction(ItemBoxWindow.ItemSlot itemSlot)
			{
				this.slot = itemSlot;
			}

			public void Execute()
			{
				PacketSender3.GetInstance().SendIntShortCode103(this.slot.Kind, this.slot.SubKind);
			}
		}

		/// <summary>
		/// Opening TradeWindow also makes it the active modal, so later SetIndex calls go to it.
		/// </summary>
		private class OpenStoreAction: IResettable
		{
			private int slotIndex;

			public OpenStoreAction(int index)
			{
				this.slotIndex = index;
			}

			public void Execute()
			{
				TradeWindow.GetInstance().Open(this.slotIndex);
			}
		}

		/// <summary>
		/// Sends the single mode byte, which is 0 from the add-slot cell and 1 after the expansion
		/// confirm.
		/// </summary>
		private class ModeAction: IResettable
		{
			private sbyte mode;

			public ModeAction(sbyte value)
			{
				this.mode = value;
			}

			public void Execute()
			{
				PacketSender3.GetInstance().SendSByteCode103(this.mode);
			}
		}

		/// <summary>
		/// The local cooldown starts before the request is sent, so Update2 keeps the button
		/// disabled for refreshCooldown seconds whatever reply comes back.
		/// </summary>
		private class RestartTimerAction: IResettable
		{
			public void Execute()
			{
				ItemBoxWindow.GetInstance().lastRefreshTime = GameScreen.GetSeconds();
				ItemBoxWindow.GetInstance().canRefresh = false;
				PacketSender3.GetInstance().SendCode103Seven();
			}
		}

		/// <summary>
		/// Used as the Cancel action of this box's confirm dialogs.
		/// </summary>
		private class NoOpAction: IResettable
		{
			public void Execute()
			{
			}
		}

		/// <summary>
		/// A Kind of -1, which the first constructor leaves in place, marks a plain item. The
		/// second constructor sets Kind and SubKind for entries that are confirmed with a price and
		/// sent by kind.
		/// </summary>
		public class ItemSlot
		{
			public short ItemId;

			public int Quantity;

			public int UnitPrice;

			public string Name;

			public bool IsMarked;

			public bool IsLocked;

			public int Kind = -1;

			public short SubKind;

			/// <summary>
			/// A quantity or unitPrice of -1 hides that part of the drawing. The name is the item
			/// template's description.
			/// </summary>
			public ItemSlot(short itemId, int quantity = -1, int unitPrice = -1, bool marked = false, bool locked = false)
			{
				this.ItemId = itemId;
				Template template = new Template();
				template.Id = itemId;
				TownScreen.FillTemplate(template);
				this.Name = template.Description;
				this.Quantity = quantity;
				this.UnitPrice = unitPrice;
				this.IsMarked = marked;
				this.IsLocked = locked;
			}

			public ItemSlot(int kind, short subKind, short itemId, int quantity, int unitPrice)
			{
				this.Kind = kind;
				this.SubKind = subKind;
				this.ItemId = itemId;
				this.Quantity = quantity;
				this.UnitPrice = unitPrice;
				Template template = new Template();
				template.Id = itemId;
				TownScreen.FillTemplate(template);
				this.Name = template.Description;
			}

			/// <summary>
			/// Draws a fixed 159 by 53 frame, then the item icon, quantity, name and price, then
			/// the lock and mark overlays.
			/// </summary>
			public void Draw(GuiPainter painter, int x, int y)
			{
				GameScreen.Backdrop.DrawSlotFrame(painter, x - 1, y, 159, 53);
				painter.DrawImageTopLeft(Gameplay.Hud.SlotImages[0], x + 5, y + 5);
				// Ids below 50 draw an effect icon. Higher ids draw the unit type's target icon
				// when a unit type exists, and the item definition's icon otherwise.
				if (this.ItemId < 50)
				{
					Events.GetEffect((int)this.ItemId).DrawIcon(painter, 7, x + 5 + Gameplay.Hud.SlotImages[0].TileWidth() / 2, y + 5 + Gameplay.Hud.SlotImages[1].TileHeight() / 2, 3);
				}
				else
				{
					UnitTypeData unitType = Events.GetUnitType((int)this.ItemId);
					if (unitType != null)
					{
						ItemCatalog.DrawIcon(painter, (int)unitType.PrimaryTarget, x + 5 + Gameplay.Hud.SlotImages[0].TileWidth() / 2, y + 5 + Gameplay.Hud.SlotImages[1].TileHeight() / 2, 3);
					}
					else
					{
						TownScreen.FindItemDef((int)this.ItemId).DrawIcon(painter, x + 5 + Gameplay.Hud.SlotImages[0].TileWidth() / 2, y + 5 + Gameplay.Hud.SlotImages[1].TileHeight() / 2, 0, 3);
					}
				}
				if (this.Quantity != -1)
				{
					Fonts.SmallFont.DrawString(painter, "" + this.Quantity, (float)(x + 5 + Gameplay.Hud.SlotImages[0].TileWidth() - 5), (float)(y + 5), 1);
				}
				Fonts.NameFont.DrawString(painter, this.Name, (float)(x + 5 + Gameplay.Hud.SlotImages[0].TileWidth() + 10), (float)(y + 5), 0);
				string text = StringTable.PriceLabel;
				// A price with no quantity is labelled as a cost, and in that case no currency
				// icon is drawn before the number.
				if (this.Quantity == -1 && this.UnitPrice != -1)
				{
					text = StringTable.CostLabel;
				}
				if (this.UnitPrice != -1)
				{
					Fonts.BodyFont.DrawString(painter, text + StringResources.GetString86(), (float)(x + 5 + Gameplay.Hud.SlotImages[0].TileWidth() + 10), (float)(y + 5 + Fonts.NameFont.GetHeight() + 13), 0);
					if (this.Quantity != -1)
					{
						painter.DrawImageAt(PlayerStore.GetInstance().CurrencyIcon, (float)(x + 5 + Gameplay.Hud.SlotImages[0].TileWidth() + 10 + Fonts.BodyFont.GetWidth(text)), (float)(y + 5 + Fonts.NameFont.GetHeight() + 10), 0);
					}
					Fonts.NumberFont.DrawString(painter, "" + this.UnitPrice, (float)(x + 5 + Gameplay.Hud.SlotImages[0].TileWidth() + 10 + Fonts.BodyFont.GetWidth(text) + PlayerStore.GetInstance().CurrencyIcon.TileWidth()), (float)(y + 5 + Fonts.NameFont.GetHeight() + 13), 0);
				}
				if (this.IsLocked)
				{
					painter.DrawImageTopLeft(ItemBoxWindow.GetInstance().lockImage, x, y);
				}
				// Overlay images come from the shared window's loaded images, and the mark is
				// skipped when its image is null.
				if (this.IsMarked && ItemBoxWindow.GetInstance().markImage != null)
				{
					painter.DrawImageTopLeft(ItemBoxWindow.GetInstance().markImage, x, y);
				}
			}
		}
	}
}
