/*
 * Shows a modal panel with a list of slots in a scrolled grid of 5 columns, 2 rows visible, with
 * the owner's name and a slot total below. Open stores the list and owner, runs Layout for
 * geometry, fonts and the confirm button, then sets up GameScreen.HudPanel. HudPanel gets the same
 * grid pitch that Draw uses, so scrolling and drawing line up. Update2 ticks each slot's blink and
 * hides confirm once any slot is done. A press and a release both outside the panel close it and
 * bring back the screen that was current when it opened.
 */
using App.Core;
using App.Dialogs;
using App.Localization;
using Core;
using Network;

namespace Gameplay
{
	public class SlotGridDialog : BaseScreen
	{
		public static SlotGridDialog Get()
		{
			if (SlotGridDialog.Instance != null)
			{
				return SlotGridDialog.Instance;
			}
			return SlotGridDialog.Instance = new SlotGridDialog();
		}

		public void Open(ObjectList items, string ownerName)
		{
			this.slots = items;
			this.ownerName = ownerName;
			this.Layout();
			// The content height rounds rows up: 12 slots in 5 columns give (12 + 4) / 5 = 3 rows
			// of frame height + 25, of which two fit the view.
			GameScreen.HudPanel.Setup(this.CenterX - this.PanelWidth / 2 + 20, this.CenterY - this.PanelHeight / 2 + 15 + Fonts.Title.GetLineHeight() + 10, Theme.SlotFrames[0].TileWidth() + 15, Theme.SlotFrames[0].TileHeight() + 25, this.Columns * (Theme.SlotFrames[0].TileWidth() + 15), (this.slots.GetCount() + this.Columns - 1) / this.Columns * (Theme.SlotFrames[0].TileHeight() + 25), this.PanelWidth - 40, this.VisibleRows * (Theme.SlotFrames[0].TileHeight() + 25), this.slots.GetCount());
		}

		/// <summary>
		/// Records the screen to return to, except when re-shown over itself, which would otherwise
		/// make it return to itself.
		/// </summary>
		public override void Show()
		{
			if ((object)GameScreen.CurrentScene != (object)this)
			{
				this.previousScreen = GameScreen.CurrentScene;
			}
			base.Show();
		}

		/// <summary>
		/// Fixes a 312 by 230 panel at screen centre with a visible confirm button in its
		/// bottom-right corner; fonts are created here, so it must run before the first Draw.
		/// </summary>
		public void Layout()
		{
			this.CenterX = GameScreen.ScreenWidth / 2;
			this.CenterY = GameScreen.ViewHeight / 2;
			this.PanelWidth = 312;
			this.PanelHeight = 230;
			this.Columns = 5;
			this.VisibleRows = 2;
			this.ItemDown = new DrawCommand(StringTable.LabelConfirm, new SlotGridDialog.RefreshHandler(), this.CenterX + this.PanelWidth / 2 - 20 - ListMenu.reserveA / 2, this.CenterY + this.PanelHeight / 2 - 17 - Controller.Stage);
			this.ItemDown.IsVisible = true;
			this.titleFont = new Fonts(13, 110831, 110831, 3, true);
			this.slotNumberFont = new Fonts(7, 7050934, 7050934, 0, true);
			this.ownerLabelFont = new Fonts(8, 7050934, 7050934, 0, true);
			this.ownerNameFont = new Fonts(8, 680343, 680343, 0, true);
			this.footerFont = new Fonts(7, 8487297, 8487297, 0, true);
			this.footerFont.Shadow = true;
		}

		public override void Draw(GuiPainter painter)
		{
			if (this.previousScreen != null)
			{
				this.previousScreen.Draw(painter);
			}
			GameScreen.BeginCameraTransform(painter);
			GameScreen.Backdrop.DrawFrame(painter, this.CenterX - this.PanelWidth / 2, this.CenterY - this.PanelHeight / 2, this.PanelWidth, this.PanelHeight, -1, false);
			this.titleFont.DrawText(painter, this.title, (float)this.CenterX, (float)(this.CenterY - this.PanelHeight / 2 + 15), 2);
			// The grid is clipped to two rows below the title and shifted up by
			// GridScroller.HorizontalScroll; the shift is undone after the loop.
			painter.SetClip(this.CenterX - this.PanelWidth / 2 + 20, this.CenterY - this.PanelHeight / 2 + 15 + Fonts.Title.GetLineHeight() + 10, this.PanelWidth - 40, this.VisibleRows * (Theme.SlotFrames[0].TileHeight() + 25));
			painter.Translate(0, -GridScroller.HorizontalScroll);
			int num = this.CenterX - this.PanelWidth / 2 + 20 + Theme.SlotFrames[0].TileWidth() / 2;
			int num2 = this.CenterY - this.PanelHeight / 2 + 15 + Fonts.Title.GetLineHeight() + 25 + Theme.SlotFrames[0].TileHeight() / 2;
			for (int i = 0; i < this.slots.GetCount(); i++)
			{
				SlotGridDialog.GridSlot slot = (SlotGridDialog.GridSlot)this.slots.GetAt(i);
				// Slot i sits in column i % 5 and row i / 5, with a pitch of frame width + 15
				// across and frame height + 25 down; its label shows the 1-based number above it.
				this.slotNumberFont.DrawText(painter, this.slotPrefix + StringResources.GetString78() + (i + 1), (float)(num + i % this.Columns * (Theme.SlotFrames[0].TileWidth() + 15)), (float)(num2 + i / this.Columns * (Theme.SlotFrames[0].TileHeight() + 25) - Theme.SlotFrames[0].TileWidth() / 2 - 7 - this.slotNumberFont.GetLineHeight() / 2), 2);
				slot.Draw(painter, num + i % this.Columns * (Theme.SlotFrames[0].TileWidth() + 15), num2 + i / this.Columns * (Theme.SlotFrames[0].TileHeight() + 25));
			}
			painter.Translate(0, GridScroller.HorizontalScroll);
			GameScreen.BeginCameraTransform(painter);
			this.ownerLabelFont.DrawText(painter, StringTable.LabelOwner, (float)(this.CenterX - this.PanelWidth / 2 + 20), (float)(this.CenterY + this.PanelHeight / 2 - 20 - this.footerFont.GetLineHeight() - 10), 0);
			this.ownerNameFont.DrawText(painter, this.ownerName, (float)(this.CenterX - this.PanelWidth / 2 + 20 + this.slotNumberFont.GetTextWidth(StringTable.LabelOwner) + 7), (float)(this.CenterY + this.PanelHeight / 2 - 20 - this.footerFont.GetLineHeight() - 10), 0);
			this.footerFont.DrawText(painter, StringTable.LabelTotal + StringResources.GetString78() + this.slots.GetCount() + StringResources.GetString78() + StringTable.LabelSlot.ToLower(), (float)(this.CenterX - this.PanelWidth / 2 + 20), (float)(this.CenterY + this.PanelHeight / 2 - 20 - this.footerFont.GetLineHeight() / 2), 0);
			base.Draw(painter);
		}

		public override void Update2()
		{
			if (this.previousScreen != null)
			{
				this.previousScreen.Update2();
			}
			for (int i = 0; i < this.slots.GetCount(); i++)
			{
				SlotGridDialog.GridSlot slot = (SlotGridDialog.GridSlot)this.slots.GetAt(i);
				slot.Tick();
				// Once any slot is done, confirm stays hidden until Layout runs again.
				if (slot.IsDone)
				{
					this.ItemDown.IsVisible = false;
				}
			}
		}

		public override void Tick()
		{
			// A press outside the panel locks, and a release also outside closes it; presses
			// inside go to the base handling.
			if (GameScreen.IsTouchBegan && !GameScreen.PointInRectInt(this.CenterX - this.PanelWidth / 2, this.CenterY - this.PanelHeight / 2, this.PanelWidth, this.PanelHeight))
			{
				this.IsLocked = true;
				GameScreen.IsTouchBegan = false;
			}
			if (this.IsLocked && GameScreen.IsDragging && !GameScreen.PointInRectInt(this.CenterX - this.PanelWidth / 2, this.CenterY - this.PanelHeight / 2, this.PanelWidth, this.PanelHeight))
			{
				this.IsLocked = false;
				GameScreen.IsDragging = false;
				this.OnClose();
			}
			base.Tick();
		}

		/// <summary>
		/// Clears the slot list passed to Open and returns to the remembered screen, if any.
		/// </summary>
		public override void OnClose()
		{
			this.slots.Clear();
			if (this.previousScreen != null)
			{
				this.previousScreen.Show();
			}
		}

		public override void Update()
		{
		}

		public static SlotGridDialog Instance;

		private ObjectList slots = new ObjectList();

		public int CenterX;

		public int CenterY;

		public int PanelWidth;

		public int PanelHeight;

		public int Columns;

		public int VisibleRows;

		private string ownerName;

		private string title = StringTable.LabelSlotTitle;

		private BaseScreen previousScreen;

		private string slotPrefix = StringTable.LabelSlot.ToUpper();

		private Fonts slotNumberFont;

		private Fonts ownerLabelFont;

		private Fonts ownerNameFont;

		private Fonts footerFont;

		private Fonts titleFont;

		private class RefreshHandler : IResettable
		{
			public void Execute()
			{
				for (int i = 0; i < SlotGridDialog.Get().slots.GetCount(); i++)
				{
					_ = ((SlotGridDialog.GridSlot)SlotGridDialog.Get().slots.GetAt(i)).IsDone;
				}
			}
		}

		/// <summary>
		/// One grid cell: a catalog item picture with an optional count and badge, plus a blinking
		/// highlight once done.
		/// </summary>
		public class GridSlot
		{
			public GridSlot(int itemId, short catalogId, int count, bool hasBadge, bool isDone)
			{
				this.itemId = itemId;
				this.catalogId = catalogId;
				this.count = count;
				this.hasBadge = hasBadge;
				this.IsDone = isDone;
			}

			public void Draw(GuiPainter painter, int x, int y)
			{
				// The first drawn position is recorded, with -1 meaning not yet set.
				if (this.originX == -1 || this.originY == -1)
				{
					this.originX = x;
					this.originY = y;
				}
				painter.DrawImageAt(Theme.SlotFrames[0], (float)x, (float)y, 3);
				if (this.IsDone)
				{
					Resources2.BlinkTiles[0].DrawTile(this.blinkOn ? 0 : 1, x, y, 3, painter);
				}
				painter.DrawImageAt(ItemCatalog.GetItemFrame((short)this.catalogId).Image, (float)x, (float)y, 3);
				// The default count of -1 hides the number.
				if (this.count != -1)
				{
					Fonts.Small.DrawText(painter, this.count + "", (float)(x + Theme.SlotFrames[0].TileWidth() / 2 - 5), (float)(y + Theme.SlotFrames[0].TileHeight() / 2 - 3 - Fonts.Small.GetLineHeight()), 1);
				}
				if (this.hasBadge)
				{
					painter.DrawImageAt(ShopScreen.panelImage, (float)x, (float)y, 3);
				}
			}

			/// <summary>
			/// Flips the highlight every 6 calls and wraps the counter to 0 after 1000 so it stays
			/// small.
			/// </summary>
			public void Tick()
			{
				this.frame++;
				if (this.frame % 6 == 0)
				{
					this.blinkOn = !this.blinkOn;
				}
				if (this.frame > 1000)
				{
					this.frame = 0;
				}
			}

			private int count = -1;

			private int itemId;

			private int catalogId;

			private int frame;

			private bool hasBadge;

			public bool IsDone;

			private bool blinkOn;

			private int originX = -1;

			private int originY = -1;
		}
	}
}
