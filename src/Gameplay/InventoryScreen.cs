/*
 * Shows item groups as tabs, each split into pages of a scrolling grid, with a preview and text
 * lines for the selected slot. Initialize stores the groups and sizes the panel. SelectGroup
 * either loads a built group's pages, or clears isReady so Update2 calls ResolveNext on that group
 * once per frame until isBuilt and then selects it again. LoadPages hands the page titles to the
 * shared ListMenu, and RebuildLayout sizes the grid for the current page. Nested slot and command
 * classes read this screen's state back through the GetInstance singleton.
 */
namespace Gameplay
{
	using Network;
	using App.Localization;
	using App.Core;
	using App.Dialogs;
	using Game;
	using Core;
	using Game.Screens;

	public class InventoryScreen : BaseScreen
	{
		/// <summary>
		/// Shared instance created by GetInstance; ItemSlot, ReplaceItemCommand and PositionButtons
		/// all reach this screen through it rather than through a reference of their own.
		/// </summary>
		public static InventoryScreen Instance;

		/// <summary>
		/// Index of the selected cell on the current page, or -1 for none; RebuildLayout resets it
		/// to -1 and SetIndex stores new values.
		/// </summary>
		public int selectedSlot = -1;

		/// <summary>
		/// Index into groups of the tab being shown; SelectGroup stores any value but only acts on
		/// indexes inside the list.
		/// </summary>
		public int groupIndex = -1;

		/// <summary>
		/// Current page of the group; LoadPages resets it to 0, and ChangePage pulls it back when a
		/// step lands on pageCount or below zero.
		/// </summary>
		public int pageIndex;

		public int pageCount;

		public int panelX;

		public int panelY;

		public int panelWidth;

		public int panelHeight;

		public int contentHeight;

		/// <summary>
		/// Side of one grid cell in pixels, set to 45 by Initialize; panel, grid, tab and button
		/// positions are all derived from it.
		/// </summary>
		public int cellSize;

		/// <summary>
		/// Rows of cells framed by Draw, computed by RebuildLayout as the page count over 5 rounded
		/// up, and never fewer than visibleRows.
		/// </summary>
		public int rowCount;

		/// <summary>
		/// Cells per row; RebuildLayout sets it to half the item count plus one, with a minimum of
		/// 6.
		/// </summary>
		public int columnCount;

		public int visibleRows;

		public int headerHeight;

		/// <summary>
		/// Which footerIcons image Draw shows: Tick sets it to 1 while the footer icon is pressed
		/// and back to 0 when the press ends.
		/// </summary>
		public int actionIndex;

		/// <summary>
		/// Text lines for the selected item, filled by ItemSlot.Execute through ClearMessages and
		/// AddMessage and drawn by DrawSelectedInfo.
		/// </summary>
		private ObjectList messages = new ObjectList();

		/// <summary>
		/// Slot lists of the current group, one per page, taken from ItemGroup.groupLists; a null
		/// entry makes Draw skip the grid for that page.
		/// </summary>
		private ObjectList[] pages;

		/// <summary>
		/// Scene that was current when Show ran; Draw and Update2 run it underneath this panel, and
		/// Update shows it again.
		/// </summary>
		private BaseScreen previousScreen;

		private string[] pageTitles;

		/// <summary>
		/// False while the selected group is still being built; Draw then paints only the previous
		/// scene, and Update2 keeps resolving the group.
		/// </summary>
		private bool isReady;

		public TextureImage[] typeIcons;

		public TextureImage[] arrowIcons;

		public TextureImage[] footerIcons;

		public TextureImage titleIcon;

		private TileSheet tabSheet;

		private ObjectList groups;

		/// <summary>
		/// Returns the shared instance, creating it on the first call.
		/// </summary>
		public static InventoryScreen GetInstance()
		{
			if (InventoryScreen.Instance != null)
			{
				return InventoryScreen.Instance;
			}
			return InventoryScreen.Instance = new InventoryScreen();
		}

		/// <summary>
		/// Stores the groups, sizes the panel, selects the first group and shows the screen.
		/// Example: with Controller.Lives at 0 the panel is 45*6+11 = 281 wide and 45*5+15 = 240
		/// high. Icons load only while their field is null, so they are kept across calls, but
		/// tabSheet is loaded again on each call.
		/// </summary>
		public virtual void Initialize(ObjectList itemGroups)
		{
			this.groups = itemGroups;
			this.cellSize = 45;
			this.panelWidth = this.cellSize * 6 + Controller.Lives + 11;
			this.contentHeight = this.panelHeight = this.cellSize * 5 + 15 + Controller.Lives;
			// Provisional left edge that centres six cells; LoadPages replaces it with the
			// ListMenu origin once pages exist.
			this.panelX = GameScreen.CenterX - this.cellSize * 6 / 2;
			this.groupIndex = 0;
			// If group 0 is not built yet, this clears isReady and may open a wait box, and
			// Update2 finishes the build.
			this.SelectGroup(this.groupIndex);
			this.Show();
			GameScreen.CloseOverlays();
			if (this.titleIcon == null)
			{
				this.titleIcon = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.GetTitleIconPath());
			}
			if (this.typeIcons == null)
			{
				this.typeIcons = new TextureImage[3];
				this.typeIcons[0] = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.GetTypeIconPathA());
				this.typeIcons[1] = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.GetTypeIconPathB());
				this.typeIcons[2] = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.GetTypeIconPathC());
			}
			if (this.arrowIcons == null)
			{
				this.arrowIcons = new TextureImage[2];
				for (int i = 0; i < this.arrowIcons.Length; i++)
				{
					// Each name is the default label, the arrow prefix, the index 0 or 1 and the
					// image suffix; the footer icon names below have no suffix.
					this.arrowIcons[i] = TextureImage.LoadResource(string.Concat(new object[] { StringTable.GetDefaultLabel(), StringResources.GetArrowIconPrefix(), i, StringResources.GetImageSuffix() }));
				}
			}
			if (this.footerIcons == null)
			{
				this.footerIcons = new TextureImage[2];
				for (int i = 0; i < this.footerIcons.Length; i++)
				{
					this.footerIcons[i] = TextureImage.LoadResource(string.Concat(new object[] { StringTable.GetDefaultLabel(), StringResources.GetFooterIconPrefix(), i }));
				}
			}
			this.tabSheet = new TileSheet(TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.GetTabSheetPath()), 24, 12);
		}

		/// <summary>
		/// Records the covered scene only when another scene is current, so calling Show again
		/// while this screen is already current keeps the original one.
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
		/// Draws the previous scene first so this panel overlays it, then, once ready, draws the
		/// ListMenu frame, the cell frames, the visible items, the preview and text for the
		/// selected slot, the group tabs to the left and the footer icon.
		/// </summary>
		public override void Draw(GuiPainter painter)
		{
			if (this.previousScreen != null)
			{
				this.previousScreen.Draw(painter);
			}
			if (!this.isReady)
			{
				return;
			}
			GameScreen.BeginCameraTransform(painter);
			ListMenu.GetInstance().Draw(painter);
			painter.SetColor(0);
			painter.Translate(GameScreen.HudPanel.StartX, GameScreen.HudPanel.OriginY);
			if (this.pages[this.pageIndex] != null)
			{
				painter.SetClip(0, 0, 6 * this.cellSize, GameScreen.HudPanel.ViewWidth);
				painter.Translate(-GridScroller.VerticalScroll, 0);
				// Every cell up to rowCount*columnCount gets a frame, empty or not. Cell i is
				// centred at column i % columnCount and row i / columnCount: with 6 columns and
				// 45-pixel cells, cell 8 is centred at (2*45+22, 1*45+22) = (112, 67).
				for (int i = 0; i < this.rowCount * this.columnCount; i++)
				{
					if (i == this.selectedSlot && !this.IsPaused)
					{
						painter.DrawImageAt(Theme.SlotFrames[1], (float)(this.cellSize * (i % this.columnCount) + this.cellSize / 2), (float)(this.cellSize * (i / this.columnCount) + this.cellSize / 2), 3);
					}
					else
					{
						painter.DrawImageAt(Theme.SlotFrames[0], (float)(this.cellSize * (i % this.columnCount) + this.cellSize / 2), (float)(this.cellSize * (i / this.columnCount) + this.cellSize / 2), 3);
					}
				}
				int itemCount = this.pages[this.pageIndex].GetCount();
				// Only items from the first scrolled row through visibleRows+1 rows further are
				// rendered. Example: scroll 90, cellSize 45 and 6 columns give items 90/45*6 = 12
				// up to 12+3*6 = 30, capped at the page count.
				int firstVisible = GridScroller.HorizontalScroll / this.cellSize * this.columnCount;
				if (firstVisible < 0)
				{
					firstVisible = 0;
				}
				int lastVisible = GridScroller.HorizontalScroll / this.cellSize * this.columnCount + (this.visibleRows + 1) * this.columnCount;
				if (lastVisible > this.pages[this.pageIndex].GetCount())
				{
					lastVisible = this.pages[this.pageIndex].GetCount();
				}
				for (int i = firstVisible; i < lastVisible && i < itemCount; i++)
				{
					painter.SetClip(GridScroller.VerticalScroll, 0, 6 * this.cellSize, GameScreen.HudPanel.ViewWidth);
					((DrawCommand)this.pages[this.pageIndex].GetAt(i)).Render(painter, this.cellSize * (i % this.columnCount), this.cellSize * (i / this.columnCount));
				}
				// Removes the scroll shift so the preview and the text are drawn at fixed
				// positions.
				painter.Translate(GridScroller.VerticalScroll, 0);
				painter.SetClip(0, 0, this.panelWidth - 9, this.panelHeight);
				// The preview is drawn whenever selectedSlot is below the page count, which
				// includes -1, and the screen is not paused. It is created on demand and placed at
				// x 25, or 15 when Controller.Difficulty is 1. The painter then moves right by 50
				// or 30, so DrawSelectedInfo writes beside the preview.
				if (this.messages != null && this.selectedSlot < this.pages[this.pageIndex].GetCount() && !this.IsPaused)
				{
					if (MainScene.ItemPreview != null)
					{
						// The vertical position centres the preview between the grid bottom and
						// the panel bottom, less the ListMenu header.
						MainScene.ItemPreview.DrawPreview(painter, 25 - ((Controller.Difficulty == 1) ? 10 : 0), this.visibleRows * this.cellSize + this.headerHeight + (this.panelHeight - ListMenu.defaultStyle - this.headerHeight - (this.visibleRows * this.cellSize + this.headerHeight)) / 2, false);
						painter.Translate(50 - ((Controller.Difficulty == 1) ? 20 : 0), 0);
					}
					else
					{
						MainScene.CreateItemPreview(GameBootstrap.Connection);
						MainScene.ItemPreview.DrawPreview(painter, 25 - ((Controller.Difficulty == 1) ? 10 : 0), this.visibleRows * this.cellSize + this.headerHeight + (this.panelHeight - ListMenu.defaultStyle - this.headerHeight - (this.visibleRows * this.cellSize + this.headerHeight)) / 2, false);
						painter.Translate(50 - ((Controller.Difficulty == 1) ? 20 : 0), 0);
					}
				}
				if (!this.IsPaused)
				{
					this.DrawSelectedInfo(painter);
				}
			}
			// Resets the transform so the tabs are placed in screen space from the ListMenu
			// origin.
			GameScreen.BeginCameraTransform(painter);
			// line is the tab width; the tabs start just left of the grid and below the menu
			// header.
			int line = 65;
			int tabY = ListMenu.GetInstance().originY + ListMenu.defaultStyle + Controller.Lives + 5;
			int tabX = ListMenu.GetInstance().originX + (this.panelWidth - 6 * this.cellSize) / 2 - line - 2;
			for (int j = 0; j < this.groups.GetCount(); j++)
			{
				InventoryScreen.ItemGroup group = (InventoryScreen.ItemGroup)this.groups.GetAt(j);
				if (j == this.groupIndex)
				{
					painter.DrawImageAt(HudRenderer.PanelFrameSprite.Tiles[0], (float)(tabX - HudRenderer.PanelFrameSprite.TileWidth), (float)tabY, 0);
					painter.DrawImageAt(HudRenderer.PanelFrameSprite.Tiles[3], (float)(tabX - HudRenderer.PanelFrameSprite.TileWidth), (float)(tabY + HudRenderer.PanelFrameSprite.TileHeight), 0);
					painter.DrawTextureFlipped(HudRenderer.BorderTextures[0], (float)tabX, (float)tabY, (float)line - this.arrowIcons[0].TileWidth() - 1.5f, (float)HudRenderer.BorderTextures[0].TileHeight(), 0);
					painter.DrawTextureFlipped(HudRenderer.BorderTextures[1], (float)tabX, (float)(tabY + HudRenderer.PanelFrameSprite.TileHeight), (float)line - this.arrowIcons[0].TileWidth() - 1.5f, (float)HudRenderer.BorderTextures[1].TileHeight(), 0);
					painter.DrawImageAt(this.arrowIcons[0], (float)(tabX + line - this.arrowIcons[0].TileWidth() - 1.5f), (float)tabY, 0);
					painter.DrawImageAt(this.arrowIcons[1], (float)(tabX + line - this.arrowIcons[0].TileWidth() - 1.5f), (float)(tabY + HudRenderer.PanelFrameSprite.TileHeight), 0);
					// The tab label is the group's nameId number turned into text.
					Fonts.TabFont.DrawString(painter, string.Concat(group.nameId), (float)(tabX - 5), (float)(tabY + HudRenderer.PanelFrameSprite.TileHeight - Fonts.TabFont.GetHeight() / 2), 0);
				}
				else
				{
					int inset = 15;
					painter.DrawImageAt(this.tabSheet.Tiles[1], (float)(tabX - this.tabSheet.TileWidth + inset), (float)(tabY + 6), 0);
					painter.DrawImageAt(this.tabSheet.Tiles[0], (float)(tabX - this.tabSheet.TileWidth + inset), (float)(tabY + this.tabSheet.TileHeight + 6), 0);
					painter.DrawTextureFlippedInt(HudRenderer.DividerTexture, tabX + 3, tabY + 6, line - 11, this.tabSheet.TileHeight * 2, 0);
					Fonts.TabFont.DrawString(painter, string.Concat(group.nameId), (float)tabX, (float)(tabY + this.tabSheet.TileHeight - 2), 0);
				}
				// Kinds below 3 pick one of the three type icons; any other kind uses the icon of
				// the tile set of the catalog item at locationId.
				TextureImage icon = (group.kind < 3) ? this.typeIcons[(int)group.kind] : ItemCatalog.GetTileSet(ItemCatalog.GetItem(group.locationId).tileIndex).Icon;
				if (icon != null)
				{
					painter.DrawImageAt(icon, tabX + line - icon.TileWidth() / 2 - 13, (float)(tabY + ((j == this.groupIndex) ? HudRenderer.PanelFrameSprite.TileHeight : (this.tabSheet.TileHeight + 7))), 3);
				}
				// Moves down by twice the tab's tile size, plus a 5 pixel gap, or 10 right before
				// the selected tab. Tick walks the tabs with its own copy of this formula for
				// hit-testing.
				tabY += ((j == this.groupIndex) ? HudRenderer.SelectedFrameSprite.TileWidth : this.tabSheet.TileHeight) * 2 + ((j + 1 == this.groupIndex) ? 10 : 5);
			}
			if (this.footerIcons != null)
			{
				painter.DrawImageAt(this.footerIcons[this.actionIndex], (float)(ListMenu.GetInstance().originX + 10), (float)(ListMenu.GetInstance().originY + ListMenu.GetInstance().itemHeight - 10 - this.footerIcons[0].TileHeight()), 0);
			}
			base.Draw(painter);
		}

		/// <summary>
		/// Writes the message lines below the grid. The text area is the full panel width, or half
		/// of it when an ItemDown or ItemUp button takes the other half.
		/// </summary>
		public virtual void DrawSelectedInfo(GuiPainter painter)
		{
			int infoWidth = this.panelWidth;
			if (this.ItemDown != null || this.ItemUp != null)
			{
				infoWidth = this.panelWidth / 2;
			}
			int height = this.messages.GetCount() * Fonts.SmallFont.GetHeight() + this.cellSize * 2;
			painter.SetClip(5, this.visibleRows * this.cellSize, this.panelWidth - 95, height);
			if (this.messages != null && this.selectedSlot < this.pages[this.pageIndex].GetCount())
			{
				int baseTop = this.cellSize * 2;
				int textTop = baseTop + 10;
				for (int i = 0; i < this.messages.GetCount(); i++)
				{
					MessageEntry entry = (MessageEntry)this.messages.GetAt(i);
					int scroll = 0;
					// Example: with infoWidth 140, lines up to 120 px wide are drawn still; a
					// wider line calls UpdateScroll(105) and is shifted left by its ScrollOffset
					// when that is not negative.
					if (entry.Width > infoWidth - 25 + 5)
					{
						entry.UpdateScroll(infoWidth - 25 - 10);
						if (entry.ScrollOffset >= 0)
						{
							scroll = entry.ScrollOffset;
						}
					}
					Fonts.SmallFont.DrawString(painter, StringTable.ToTitleCaseText(entry.Text), (float)(5 - scroll), (float)(textTop + i * Fonts.SmallFont.GetHeight()), 0);
				}
			}
		}

		/// <summary>
		/// Updates the previous scene, then either advances the pending group build by one
		/// ResolveNext step and returns, or scrolls the menu and runs every slot's Execute, which
		/// lets the selected slot fill the preview and the messages.
		/// </summary>
		public override void Update2()
		{
			if (this.previousScreen != null)
			{
				this.previousScreen.Update2();
			}
			if (this.groupIndex != -1 && this.groupIndex < this.groups.GetCount() && !this.isReady)
			{
				((InventoryScreen.ItemGroup)this.groups.GetAt(this.groupIndex)).ResolveNext();
				if (((InventoryScreen.ItemGroup)this.groups.GetAt(this.groupIndex)).isBuilt)
				{
					this.isReady = true;
					// Selecting the group again now reaches LoadPages, because groupNames and
					// groupLists exist.
					this.SelectGroup(this.groupIndex);
					GameScreen.CloseOverlays();
				}
				return;
			}
			ListMenu.GetInstance().UpdateScroll();
			if (this.pages[this.pageIndex] != null)
			{
				int count = this.pages[this.pageIndex].GetCount();
				for (int i = 0; i < count; i++)
				{
					((DrawCommand)this.pages[this.pageIndex].GetAt(i)).Execute();
				}
			}
			if (!this.IsPaused && MainScene.ItemPreview != null)
			{
				MainScene.ItemPreview.Animate();
			}
		}

		/// <summary>
		/// Stores the slot and makes its command the ItemDown button; -1 or a slot past the end of
		/// the page clears ItemDown. PositionButtons then lays out whatever buttons remain.
		/// </summary>
		public override void SetIndex(int slot, bool notify)
		{
			if (this.pages[this.pageIndex] == null)
			{
				return;
			}
			if (this.pages[this.pageIndex] != null && slot < this.pages[this.pageIndex].GetCount() && slot != -1)
			{
				this.ItemDown = (DrawCommand)this.pages[this.pageIndex].GetAt(slot);
			}
			else
			{
				this.ItemDown = null;
			}
			this.selectedSlot = slot;
			this.PositionButtons();
		}

		/// <summary>
		/// An unbuilt group only clears isReady, and opens a wait box when no modal is showing; its
		/// pages are loaded later, when Update2 sees isBuilt.
		/// </summary>
		public virtual void SelectGroup(int index)
		{
			this.groupIndex = index;
			if (index < this.groups.GetCount() && index != -1)
			{
				if (!((InventoryScreen.ItemGroup)this.groups.GetAt(index)).isBuilt)
				{
					this.isReady = false;
					if (GameScreen.ActiveModal == null)
					{
						GameScreen.OpenWaitBox();
					}
					return;
				}
				this.LoadPages(((InventoryScreen.ItemGroup)this.groups.GetAt(index)).groupNames, ((InventoryScreen.ItemGroup)this.groups.GetAt(index)).groupLists);
			}
		}

		/// <summary>
		/// Pausing also drops ItemDown, so no item button is left on screen.
		/// </summary>
		public override void SetPaused(bool active)
		{
			if (active)
			{
				this.ItemDown = null;
			}
			base.SetPaused(active);
		}

		/// <summary>
		/// Drops ItemDown or ItemUp when its label is null or equals the GetString5 value. It then
		/// stacks the remaining buttons, in the order ItemDown, ItemUp, ItemLeft, at the panel's
		/// right edge, centred in the area below the first two grid rows.
		/// </summary>
		public virtual void PositionButtons()
		{
			if (this.ItemDown != null && (this.ItemDown.Label == null || this.ItemDown.Label.Equals(StringResources.GetString5())))
			{
				this.ItemDown = null;
			}
			if (this.ItemUp != null && (this.ItemUp.Label == null || this.ItemUp.Label.Equals(StringResources.GetString5())))
			{
				this.ItemUp = null;
			}
			int buttonCount = 0;
			if (this.ItemUp != null)
			{
				buttonCount++;
			}
			if (this.ItemDown != null)
			{
				buttonCount++;
			}
			if (this.ItemLeft != null)
			{
				buttonCount++;
			}
			int areaTop = GameScreen.HudPanel.OriginY + this.cellSize * 2 + 2;
			int areaHeight = InventoryScreen.GetInstance().panelHeight - (GameScreen.HudPanel.OriginY - this.panelY) - this.cellSize * 2 - 5;
			int spacing = ListMenu.reserveB - 5;
			if (buttonCount == 2)
			{
				spacing += 10;
			}
			// Example: if reserveB were 40, two buttons get spacing 35+10 = 45, so the stack
			// starts 45 above the middle of the area and each next button sits 50 lower.
			int buttonY = areaTop + areaHeight / 2 - spacing * buttonCount / 2;
			if (this.ItemDown != null)
			{
				this.ItemDown.OffsetX = this.panelX + this.panelWidth - ListMenu.reserveA / 2 - 12;
				this.ItemDown.OffsetY = buttonY - 5;
				buttonY += spacing + 5;
			}
			if (this.ItemUp != null)
			{
				this.ItemUp.OffsetX = this.panelX + this.panelWidth - ListMenu.reserveA / 2 - 12;
				this.ItemUp.OffsetY = buttonY - 5;
				buttonY += spacing + 5;
			}
			if (this.ItemLeft != null)
			{
				this.ItemLeft.OffsetX = this.panelX + this.panelWidth - ListMenu.reserveA / 2 - 12;
				this.ItemLeft.OffsetY = buttonY - 5;
				buttonY += spacing + 5;
			}
		}

		/// <summary>
		/// A first touch on a non-selected tab, or on the footer icon, only sets IsLocked; the
		/// group changes, or the footer packet is sent, on a later tick when IsDragging is set over
		/// that target. ListMenu page input is handled last.
		/// </summary>
		public override void Tick()
		{
			if (GameScreen.IsTouchBegan)
			{
				int line = 55;
				int tabY = ListMenu.GetInstance().originY + ListMenu.defaultStyle + Controller.Lives + 5;
				int column = ListMenu.GetInstance().originX + (this.panelWidth - 6 * this.cellSize) / 2 - line;
				// Hit-tests the whole tab column first, and consumes the touch so nothing
				// underneath reacts to it.
				if (GameScreen.PointInRectInt(column - HudRenderer.DropdownFrameSprite.TileHeight, tabY, line, HudRenderer.SelectedFrameSprite.TileWidth * 2 * this.groups.GetCount()))
				{
					GameScreen.IsTouchBegan = false;
					for (int i = 0; i < this.groups.GetCount(); i++)
					{
						if (i != this.groupIndex && GameScreen.PointInRectInt(column - HudRenderer.DropdownFrameSprite.TileHeight + 15, tabY, line - 11, HudRenderer.DropdownFrameSprite.TileWidth * 2))
						{
							this.IsLocked = true;
						}
						tabY += ((i == this.groupIndex) ? HudRenderer.SelectedFrameSprite.TileWidth : HudRenderer.DropdownFrameSprite.TileWidth) * 2 + ((i + 1 == this.groupIndex) ? 10 : 5);
					}
				}
				// Pressing the footer icon locks input and shows its pressed image.
				if (GameScreen.PointInRectInt(ListMenu.GetInstance().originX + 10, ListMenu.GetInstance().originY + ListMenu.GetInstance().itemHeight - 10 - this.footerIcons[0].TileHeight(), this.footerIcons[0].TileWidth(), this.footerIcons[0].TileHeight()))
				{
					GameScreen.IsTouchBegan = false;
					this.IsLocked = true;
					this.actionIndex = 1;
				}
			}
			if (this.IsLocked && GameScreen.IsDragging)
			{
				int line = 55;
				int tabY = ListMenu.GetInstance().originY + ListMenu.defaultStyle + Controller.Lives + 5;
				int column = ListMenu.GetInstance().originX + (this.panelWidth - 6 * this.cellSize) / 2 - line;
				for (int i = 0; i < this.groups.GetCount(); i++)
				{
					if (GameScreen.PointInRectInt(column - HudRenderer.DropdownFrameSprite.TileHeight + 15, tabY, line - 11, HudRenderer.DropdownFrameSprite.TileWidth * 2))
					{
						GameScreen.IsDragging = false;
						this.IsLocked = false;
						this.SelectGroup(i);
					}
					tabY += ((i == this.groupIndex) ? HudRenderer.SelectedFrameSprite.TileWidth : HudRenderer.DropdownFrameSprite.TileWidth) * 2 + ((i + 1 == this.groupIndex) ? 10 : 5);
				}
				// The packet is sent only when the locked press ends over the footer icon.
				if (GameScreen.PointInRectInt(ListMenu.GetInstance().originX + 10, ListMenu.GetInstance().originY + ListMenu.GetInstance().itemHeight - 10 - this.footerIcons[0].TileHeight(), this.footerIcons[0].TileWidth(), this.footerIcons[0].TileHeight()))
				{
					this.IsLocked = false;
					GameScreen.IsDragging = false;
					this.actionIndex = 0;
					PacketSender4.GetInstance().SendEmptyTd();
				}
				// A press that ends anywhere else restores the unpressed footer image.
				if (this.actionIndex == 1)
				{
					this.actionIndex = 0;
				}
			}
			// HandleInput returns a page step; a non-zero step changes the page and consumes the
			// touch.
			int pageDelta = ListMenu.GetInstance().HandleInput();
			if (pageDelta != 0)
			{
				this.ChangePage(pageDelta);
				GameScreen.IsTouchBegan = false;
			}
			base.Tick();
		}

		/// <summary>
		/// Example: with pageCount 3, pageIndex 2 and delta +1 the index reaches 3 and is pulled
		/// back to 2. All three buttons are cleared and RebuildLayout resets the selection.
		/// </summary>
		public virtual void ChangePage(int delta)
		{
			this.pageIndex += delta;
			if (this.pageIndex == this.pageCount)
			{
				this.pageIndex = this.pageCount - 1;
			}
			if (this.pageIndex < 0)
			{
				this.pageIndex = 0;
			}
			this.ItemLeft = null;
			this.ItemUp = this.ItemDown = null;
			this.RebuildLayout();
		}

		/// <summary>
		/// Clears Index and then runs Update, which tears the screen down.
		/// </summary>
		public override void OnClose()
		{
			this.Index = -1;
			this.Update();
		}

		/// <summary>
		/// Shows the previous scene again and resets the state. groups.Clear empties the very list
		/// passed to Initialize, so the caller must supply groups again next time.
		/// </summary>
		public override void Update()
		{
			if (this.previousScreen != null)
			{
				this.previousScreen.Show();
			}
			this.groups.Clear();
			this.groupIndex = 0;
			this.selectedSlot = -1;
			GameScreen.HudPanel.Stop();
			this.ItemDown = null;
			MainScene.ItemPreview = null;
		}

		/// <summary>
		/// Null text is ignored. The TitleFont width stored with each line is what DrawSelectedInfo
		/// compares to decide whether the line scrolls.
		/// </summary>
		public virtual void AddMessage(string text)
		{
			if (text != null)
			{
				this.messages.Add(new MessageEntry(text, Fonts.TitleFont.GetWidth(text)));
			}
		}

		public virtual void ClearMessages()
		{
			this.messages.Clear();
		}

		/// <summary>
		/// Opens the ListMenu with the group's page titles, re-centres it and copies its origin
		/// into panelX and panelY for PositionButtons. titles must hold an entry for every list,
		/// since pages are labelled by index.
		/// </summary>
		public virtual void LoadPages(string[] titles, ObjectList[] lists)
		{
			this.pageIndex = 0;
			this.pages = lists;
			this.ItemLeft = null;
			this.ItemUp = this.ItemDown = null;
			this.pageTitles = titles;
			this.pageCount = this.pages.Length;
			ListMenu.GetInstance().Open(this.pageTitles[this.pageIndex], this.panelWidth, this.panelHeight, this.pageCount, 0, this.pageTitles, null);
			ListMenu.GetInstance().originX = GameScreen.ScreenWidth / 2 - this.panelWidth / 2 + 25;
			this.panelX = ListMenu.GetInstance().originX;
			this.panelY = ListMenu.GetInstance().originY;
			this.RebuildLayout();
		}

		/// <summary>
		/// Recomputes the grid size for the current page and sets up HudPanel. The selection is
		/// reset to -1, and SetIndex(-1) then clears ItemDown. An exception anywhere inside is
		/// caught and ignored, leaving the fields set before it.
		/// </summary>
		public virtual void RebuildLayout()
		{
			try
			{
				this.selectedSlot = -1;
				this.headerHeight = 25;
				if (this.pages[this.pageIndex] != null)
				{
					// Example: 13 items give 13/5 = 2 rows plus one for the remainder, so 3; 4
					// items give 0+1 = 1 row, raised to 2.
					this.rowCount = this.pages[this.pageIndex].GetCount() / 5;
					this.visibleRows = 2;
					if (this.pages[this.pageIndex].GetCount() % 5 != 0)
					{
						this.rowCount++;
					}
					if (this.rowCount < this.visibleRows)
					{
						this.rowCount = this.visibleRows;
					}
				}
				int itemCount = 1;
				if (this.pages[this.pageIndex] == null)
				{
					this.columnCount = 1;
				}
				else
				{
					itemCount = this.pages[this.pageIndex].GetCount();
					// Example: 13 items give 13/2+1 = 7 columns; fewer than 10 items stay at the
					// minimum of 6.
					this.columnCount = itemCount / 2 + 1;
					if (this.columnCount < 6)
					{
						this.columnCount = 6;
					}
				}
				ListMenu.GetInstance().originX = GameScreen.CenterX - this.panelWidth / 2 + 25;
				// The grid origin is the menu origin, shifted to centre six cells in the panel and
				// placed just below the menu header.
				GameScreen.HudPanel.Setup(ListMenu.GetInstance().originX + (this.panelWidth - 6 * this.cellSize) / 2, ListMenu.GetInstance().originY + ListMenu.defaultStyle + Controller.Lives, this.cellSize, this.cellSize, this.cellSize * this.columnCount, this.cellSize * 2, this.cellSize * 6, this.cellSize * 2, itemCount);
				ListMenu.GetInstance().SelectLabel(this.pageTitles[this.pageIndex], this.pageIndex);
				if (this.pages[this.pageIndex] != null && this.selectedSlot < this.pages[this.pageIndex].GetCount() && this.selectedSlot != -1)
				{
					this.ItemDown = (DrawCommand)this.pages[this.pageIndex].GetAt(this.selectedSlot);
					this.PositionButtons();
				}
				else
				{
					this.ItemDown = null;
				}
				this.SetIndex(this.selectedSlot, false);
			}
			catch (System.Exception)
			{
			}
		}

		/// <summary>
		/// One tab of items: holds item ids, resolves them through ItemCatalog over several frames,
		/// then sorts them into pages by each element's scale.
		/// </summary>
		public class ItemGroup
		{
			/// <summary>
			/// Values below 3 pick one of the typeIcons for the tab; the value is also passed on to
			/// UseItemCommand.
			/// </summary>
			public sbyte kind;

			public short[] itemIds;

			public int nameId;

			public int order;

			public short locationId;

			public short slotA;

			public short slotB;

			public bool isBuilt;

			public bool itemsLoaded;

			public string[] groupNames;

			public ObjectList[] groupLists;

			private ObjectList items = new ObjectList();

			/// <summary>
			/// Appends one catalog element per id in order, so items[i] matches itemIds[i]; the
			/// itemsLoaded flag keeps ResolveNext from appending them twice.
			/// </summary>
			public virtual void LoadItems()
			{
				for (int i = 0; i < this.itemIds.Length; i++)
				{
					this.items.Add(ItemCatalog.GetItem(this.itemIds[i]));
				}
				this.itemsLoaded = true;
			}

			/// <summary>
			/// Fetches at most one element per call: elements whose spriteId equals their id are
			/// skipped, and the first with spriteId -1 is fetched again before the call returns.
			/// BuildGroups runs only once the loop completes without such a placeholder, and
			/// Update2 calls this once per frame until then.
			/// </summary>
			public virtual void ResolveNext()
			{
				if (this.isBuilt)
				{
					return;
				}
				if (!this.itemsLoaded)
				{
					this.LoadItems();
				}
				for (int i = 0; i < this.items.GetCount(); i++)
				{
					DrawableElement element;
					if (this.items.GetCount() > i)
					{
						element = (DrawableElement)this.items.GetAt(i);
						if (this.itemIds != null && element.spriteId == this.itemIds[i])
						{
							continue;
						}
						if (element.spriteId == -1)
						{
							this.items.SetAt(ItemCatalog.GetItem(this.itemIds[i]), i);
							return;
						}
					}
					else
					{
						this.items.Add(ItemCatalog.GetItem(this.itemIds[i]));
					}
					element = (DrawableElement)this.items.GetAt(i);
					if (element.spriteId == -1)
					{
						return;
					}
				}
				this.BuildGroups();
			}

			/// <summary>
			/// Sorts items into pages by element.scale, in first-seen order, and names each page
			/// from its scale; scales 10 to 60 have their own names and all other scales share
			/// OtherCategoryName, so they share one page. Items whose type is -5 get no slot. Each
			/// slot records its position within its page.
			/// </summary>
			public virtual void BuildGroups()
			{
				System.Collections.Generic.List<ObjectList> lists = new System.Collections.Generic.List<ObjectList>();
				System.Collections.Generic.List<sbyte> scales = new System.Collections.Generic.List<sbyte>();
				System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();
				for (int i = 0; i < this.items.GetCount(); i++)
				{
					if (this.itemIds == null || ItemCatalog.GetItemType(this.itemIds[i]) != -5)
					{
						DrawableElement element = (DrawableElement)this.items.GetAt(i);
						string label = StringTable.SlotLabel;
						ObjectList target = null;
						if (scales.Contains(element.scale))
						{
							int index = scales.IndexOf(element.scale);
							target = lists[index];
						}
						else
						{
							string groupName = StringResources.GetString5();
							switch (element.scale)
							{
							case 10:
								groupName = StringTable.Category10Name;
								break;
							case 20:
								groupName = StringTable.Category20Name;
								break;
							case 30:
								groupName = StringTable.CapitalizeWord(StringTable.Category30Name);
								break;
							case 40:
								groupName = StringTable.Category40Name;
								break;
							case 50:
								groupName = StringTable.Category50Name;
								break;
							case 60:
								groupName = StringTable.Category60Name;
								break;
							default:
								groupName = StringTable.OtherCategoryName;
								break;
							}
							if (!names.Contains(groupName))
							{
								scales.Add(element.scale);
								lists.Add(new ObjectList());
								names.Add(groupName);
								target = lists[lists.Count - 1];
							}
							else
							{
								target = lists[names.IndexOf(groupName)];
							}
						}
						target.Add(new ItemSlot(label, new UseItemCommand((this.itemIds != null) ? this.itemIds[i] : (short)(-1), this.kind), element, (this.itemIds != null) ? this.itemIds[i] : (short)(-1), target.GetCount()));
					}
				}
				// The arrays keep the first-seen order, which becomes the page order shown by
				// LoadPages.
				this.groupNames = new string[names.Count];
				this.groupLists = new ObjectList[lists.Count];
				for (int i = 0; i < scales.Count; i++)
				{
					this.groupNames[i] = names[i];
					this.groupLists[i] = lists[i];
				}
				// Marks the group as done, clears EventBus.IsWaiting, resets the touch keyboard
				// text and closes the keyboard.
				this.isBuilt = true;
				EventBus.IsWaiting = false;
				if (TouchKeyboard.Keyboard != null)
				{
					TouchKeyboard.Keyboard.text = StringResources.GetString5();
				}
				TouchKeyboard.Close();
			}

			/// <summary>
			/// Grid cell for one item. Update2 runs Execute every frame; while slotIndex equals the
			/// selected slot it fills the preview and message lines once, and shown stops repeats
			/// until the selection moves away.
			/// </summary>
			internal class ItemSlot : DrawCommand
			{
				private readonly DrawableElement element;

				private readonly short itemId;

				private readonly int slotIndex;

				private bool shown;

				public ItemSlot(string label, UseItemCommand command, DrawableElement element, short itemId, int slotIndex) : base(label, command)
				{
					this.element = element;
					this.itemId = itemId;
					this.slotIndex = slotIndex;
				}

				public override void Execute()
				{
					if (this.slotIndex == InventoryScreen.GetInstance().selectedSlot)
					{
						if (this.shown)
						{
							return;
						}
						DrawableElement current = this.element;
						// A placeholder element with spriteId -1 is looked up again on each call;
						// if the result still has no sprite, shown stays false and the next frame
						// retries.
						if (this.element.spriteId == -1)
						{
							current = ItemCatalog.GetItem(this.itemId);
						}
						if (current.spriteId != -1)
						{
							MainScene.ItemPreview = null;
							MainScene.SetPreviewItem(current);
							InventoryScreen.GetInstance().ClearMessages();
							InventoryScreen.GetInstance().AddMessage(current.name);
							// Elements with tileId -1 are treated as TileRenderer and get a second
							// line made of the first level prefix and BaseOffsetX.
							if (current.tileId == -1)
							{
								InventoryScreen.GetInstance().AddMessage(StringTable.LevelPrefixes[0] + ((TileRenderer)current).BaseOffsetX);
							}
							this.shown = true;
							return;
						}
					}
					else
					{
						this.shown = false;
					}
				}

				/// <summary>
				/// Uses the same placeholder lookup as Execute and draws the item centred in its
				/// cell; cells with no sprite stay empty.
				/// </summary>
				public override void Render(GuiPainter painter, int x, int y)
				{
					DrawableElement current = this.element;
					if (this.element.spriteId == -1)
					{
						current = ItemCatalog.GetItem(this.itemId);
					}
					if (current.spriteId != -1)
					{
						current.Draw(painter, x + InventoryScreen.GetInstance().cellSize / 2, y + InventoryScreen.GetInstance().cellSize / 2, 3);
					}
				}
			}

			/// <summary>
			/// Opens a confirmation dialog naming the item; confirming runs a ReplaceItemCommand
			/// with the same id and kind.
			/// </summary>
			internal class UseItemCommand : IResettable
			{
				private readonly short itemId;

				private readonly int kind;

				public UseItemCommand(short itemId, int kind)
				{
					this.itemId = itemId;
					this.kind = kind;
				}

				public void Execute()
				{
					GameScreen.OpenDialogWith(StringTable.ReplacePrompt + StringResources.GetConfirmSeparator() + ItemCatalog.GetItem(this.itemId).name + StringResources.GetConfirmSuffix(), new ReplaceItemCommand(this.itemId, this.kind));
				}
			}

			/// <summary>
			/// Closes the inventory first, then opens FortuneWheelScreen with the item and kind
			/// over GameScreen.CurrentScene, read after the close.
			/// </summary>
			internal class ReplaceItemCommand : IResettable
			{
				private readonly short itemId;

				private int kind;

				public ReplaceItemCommand(short itemId, int kind)
				{
					this.itemId = itemId;
					this.kind = kind;
				}

				public void Execute()
				{
					InventoryScreen.GetInstance().OnClose();
					FortuneWheelScreen.Get().Open(GameScreen.CurrentScene, this.itemId, this.kind);
				}
			}
		}
	}
}
