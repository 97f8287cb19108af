/*
 * Runs a pre-game screen that swaps the connection's inventory items among catalog sprites grouped
 * by scale tier. Show resets the inventory and rebuilds the tier lists from the item catalog. It
 * then seeds the starting items and loads the icons and the locked action field. CycleMode and
 * ShiftSelection change sprite ids on those items and re-sort them, and SetTab changes the tab
 * that decides what CycleMode does. Update2 advances item animation and the blink and shake
 * counters passed to the side panel. Command 0 starts the game only while the header checkbox is
 * on, and command 1 returns to the login screen.
 */
using App.Core;
using App.Localization;
using Core;
using Firebase.Analytics;
using Game;
using Network;

namespace App.Dialogs
{
	public class StartScreen : BaseScreen
	{
		public static StartScreen GetInstance()
		{
			if (Instance == null)
			{
				Instance = new StartScreen();
			}
			return Instance;
		}

		/// <summary>
		/// The ids match the DrawCommands built in Show: 0 for the down slot and 1 for the up slot.
		/// Any other id does nothing.
		/// </summary>
		public override void OnCommand(int A_1)
		{
			switch (A_1)
			{
			case 0:
				StartGame();
				return;
			case 1:
				ReturnToMenu();
				return;
			default:
				return;
			}
		}

		/// <summary>
		/// RebuildItemLists must run before seeding, because the seeded items read the first entry
		/// of the tier-10, tier-20 and tier-50 lists. Two more items take fixed values before the
		/// inventory is sorted.
		/// </summary>
		public override void Show()
		{
			GameBootstrap.Connection.Inventory = new ObjectList();
			GameBootstrap.Connection.Layer = Walker.DefaultLayer;
			RebuildItemLists();
			this.ItemDown = new DrawCommand(StringTable.Text201, 0);
			this.ItemUp = new DrawCommand(StringTable.ToTitleCaseText(StringTable.Text330), 1);
			Item A_ = new Item();
			A_.SpriteId = ((TileRenderer)tier10Items.GetAt(0)).spriteId;
			GameBootstrap.Connection.AddItem(A_);
			Item A_2 = new Item();
			A_2.SpriteId = ((TileRenderer)tier20Items.GetAt(0)).spriteId;
			GameBootstrap.Connection.AddItem(A_2);
			Item A_3 = new Item();
			A_3.SpriteId = 4;
			GameBootstrap.Connection.AddItem(A_3);
			Item A_4 = new Item();
			A_4.SpriteId = ((TileRenderer)tier50Items.GetAt(0)).spriteId;
			GameBootstrap.Connection.AddItem(A_4);
			GameBootstrap.Connection.AddItem(new Item(0));
			GameBootstrap.Connection.SortItems();
			LoadLayout();
			GameScreen.Backdrop.LoadNoticeSprite();
			base.Show();
		}

		public override void OnIndexReset()
		{
			LoginScreen.GetInstance().OnIndexReset();
		}

		/// <summary>
		/// The panel is fixed at 197 by 160 around the view centre. Each of the four icon sets
		/// loads two frames, named by appending 0 and 1 to a resource prefix. The action field
		/// matches the subtitle icon's width, is centred on screen, and is locked and disabled.
		/// </summary>
		public void LoadLayout()
		{
			this.centerX = GameScreen.CenterX;
			this.centerY = GameScreen.ViewHeight / 2;
			this.panelWidth = 197;
			this.panelHeight = 160;
			this.titleIcon = TextureImage.LoadResource(StringResources.rrf());
			this.subtitleIcon = TextureImage.LoadResource(StringResources.rrg());
			this.LeftIcons = new TextureImage[2];
			this.RightIcons = new TextureImage[2];
			this.HoverLeftIcons = new TextureImage[2];
			this.HoverRightIcons = new TextureImage[2];
			for (int i = 0; i < 2; i++)
			{
				this.LeftIcons[i] = TextureImage.LoadResource(StringResources.rrh() + i);
				this.RightIcons[i] = TextureImage.LoadResource(StringResources.rri() + i);
				this.HoverLeftIcons[i] = TextureImage.LoadResource(StringResources.rrj() + i);
				this.HoverRightIcons[i] = TextureImage.LoadResource(StringResources.rrk() + i);
			}
			this.ActionButton = new TextField(StringTable.Text125, this, null);
			this.ActionButton.SetMode(0);
			this.ActionButton.Width = subtitleIcon.TileWidth();
			this.ActionButton.PosX = GameScreen.ScreenWidth / 2 - (this.ActionButton.Width / 2);
			this.ActionButton.PosY = centerY - (panelHeight / 2) + 13 + Fonts.ValueFont.GetLineHeight();
			this.ActionButton.IsLocked = true;
			this.ActionButton.IsEnabled = false;
			this.ActionButton.LabelText = StringTable.Text125;
		}

		/// <summary>
		/// Keeps catalog renderers with BaseOffsetX 0 and a BaseOffsetY of 0 or the current
		/// layoutMode, bucketed by scale 50, 20 or 10; other scales are dropped. ApplyFilter with
		/// filterIndex 0 moves items to each tier's first entry. ShiftSelection(0, j) then wraps
		/// each stored tier index to the new list size and reapplies it.
		/// </summary>
		public void RebuildItemLists()
		{
			GameBootstrap.Connection.PowerLevel = layoutMode;
			if (tier50Items != null)
			{
				tier50Items.Clear();
				tier20Items.Clear();
				tier10Items.Clear();
			}
			tier50Items = new ObjectList();
			tier20Items = new ObjectList();
			tier10Items = new ObjectList();
			for (int i = 0; i < ItemCatalog.gbt.Length; i++)
			{
				if (ItemCatalog.gbt[i] is TileRenderer)
				{
					TileRenderer bx = (TileRenderer)ItemCatalog.gbt[i];
					if (bx != null && (bx.BaseOffsetY == this.layoutMode || bx.BaseOffsetY == 0) && bx.BaseOffsetX == 0)
					{
						if (bx.scale == 50)
						{
							tier50Items.Add(bx);
						}
						else if (bx.scale == 20)
						{
							tier20Items.Add(bx);
						}
						else if (bx.scale == 10)
						{
							tier10Items.Add(bx);
						}
					}
				}
			}
			this.filterIndex = 0;
			this.ApplyFilter();
			for (int j = 0; j < 3; j++)
			{
				ShiftSelection(0, j);
			}
			GameBootstrap.Connection.SortItems();
			GameBootstrap.Connection.SetAnimFrame(0);
		}

		/// <summary>
		/// While musicEnabled is false, this only shows a dialog whose callback does nothing.
		/// Otherwise it turns sound off and shows a wait message. It loads the current tile only
		/// when neither session is connected, then sends the inventory and saves the login session.
		/// </summary>
		protected void StartGame()
		{
			if (!musicEnabled)
			{
				GameScreen.ShowDialog(StringTable.Text511, new DismissCallback());
				return;
			}
			GameScreen.IsSoundOn = false;
			GameScreen.OpenWaitMessage(StringTable.Text202 + StringResources.GetString3());
			if (!Main.sessionData.IsConnected() && !Main.sessionGame.IsConnected())
			{
				GameScreen.LoadCurrentTile();
			}
			PacketSender4.GetInstance().SendInventory();
			LoginScreen.GetInstance().SaveSession();
		}

		protected void ReturnToMenu()
		{
			LoginScreen.GetInstance().isReady = true;
			LoginScreen.GetInstance().Show();
			LoginScreen.GetInstance().RetryConnect();
		}

		public override void OnKey(int A_1)
		{
			if (this.ActionButton.IsFocused())
			{
				this.ActionButton.HandleKey(A_1);
			}
			base.OnKey(A_1);
		}

		public override void Update2()
		{
			this.ActionButton.Update();
			if (this.blinkTicks > 0)
			{
				this.blinkTicks--;
			}
			if (this.shakeTicks > 0)
			{
				this.shakeTicks--;
			}
			GameBootstrap.Connection.AdvanceAnimation();
			CameraViewport.GetShared().Tick();
		}

		/// <summary>
		/// Wraps the tab between 0 and 1: -1 becomes 1 and 2 becomes 0.
		/// </summary>
		public void SetTab(int A_1)
		{
			this.tabIndex = A_1;
			if (this.tabIndex < 0)
			{
				this.tabIndex = 1;
			}
			if (this.tabIndex > 1)
			{
				this.tabIndex = 0;
			}
		}

		/// <summary>
		/// A_2 picks the tier index to change: 0 for scale 50, 1 for 20, and any other value for
		/// 10, though the switch acts only on 0 to 2. The index wraps inside the item loop: with
		/// three entries, 2+1 becomes 0 and 0-1 becomes 2. With an empty inventory no wrap happens.
		/// Only items whose current sprite has that tier's scale are changed.
		/// </summary>
		public void ShiftSelection(int A_1, int A_2)
		{
			if (A_2 == 0)
			{
				tier50Index += A_1;
			}
			else if (A_2 == 1)
			{
				tier20Index += A_1;
			}
			else
			{
				tier10Index += A_1;
			}
			for (int i = 0; i < GameBootstrap.Connection.Inventory.GetCount(); i++)
			{
				Item hi = (Item)GameBootstrap.Connection.Inventory.GetAt(i);
				TileRenderer bx = (TileRenderer)ItemCatalog.gdb(hi.SpriteId);
				switch (A_2)
				{
				case 0:
					if (tier50Index >= tier50Items.GetCount())
					{
						tier50Index = 0;
					}
					if (tier50Index < 0)
					{
						tier50Index = tier50Items.GetCount() - 1;
					}
					if (bx.scale == 50 && tier50Items.GetCount() != 0 && tier50Index < tier50Items.GetCount())
					{
						hi.SpriteId = ((TileRenderer)tier50Items.GetAt(tier50Index)).spriteId;
					}
					break;
				case 1:
					if (tier20Index >= tier20Items.GetCount())
					{
						tier20Index = 0;
					}
					if (tier20Index < 0)
					{
						tier20Index = tier20Items.GetCount() - 1;
					}
					if (bx.scale == 20 && tier20Items.GetCount() != 0 && tier20Index < tier20Items.GetCount())
					{
						hi.SpriteId = ((TileRenderer)tier20Items.GetAt(tier20Index)).spriteId;
					}
					break;
				case 2:
					if (tier10Index >= tier10Items.GetCount())
					{
						tier10Index = 0;
					}
					if (tier10Index < 0)
					{
						tier10Index = tier10Items.GetCount() - 1;
					}
					if (bx.scale == 10 && tier10Items.GetCount() != 0 && tier10Index < tier10Items.GetCount())
					{
						hi.SpriteId = ((TileRenderer)tier10Items.GetAt(tier10Index)).spriteId;
					}
					break;
				}
			}
			GameBootstrap.Connection.SortItems();
		}

		/// <summary>
		/// filterIndex wraps between 0 and 1. On tab 0, layoutMode instead toggles between 1 and 2
		/// and the lists are rebuilt, which resets filterIndex to 0. On any other tab, the new
		/// filterIndex is applied.
		/// </summary>
		public void CycleMode(int A_1)
		{
			this.filterIndex += A_1;
			if (this.filterIndex < 0)
			{
				this.filterIndex = 1;
			}
			if (this.filterIndex > 1)
			{
				this.filterIndex = 0;
			}
			if (tabIndex == 0)
			{
				if (this.layoutMode == 1)
				{
					this.layoutMode = 2;
				}
				else
				{
					this.layoutMode = 1;
				}
				this.RebuildItemLists();
				return;
			}
			ApplyFilter();
		}

		public override void Tick()
		{
			GameScreen.Backdrop.HandleSidePanelInput();
			this.HandleClick(GameScreen.ScreenWidth / 2 + 50, this.centerY + (this.panelHeight / 2));
			base.Tick();
		}

		/// <summary>
		/// Gives each item the filterIndex-th entry of the tier matching its current sprite's
		/// scale, and skips tiers too short for the index. The scale is read once, before any
		/// change, so at most one of the three checks applies per item.
		/// </summary>
		private void ApplyFilter()
		{
			for (int i = 0; i < GameBootstrap.Connection.Inventory.GetCount(); i++)
			{
				Item hi = (Item)GameBootstrap.Connection.Inventory.GetAt(i);
				TileRenderer bx = (TileRenderer)ItemCatalog.gdb(hi.SpriteId);
				if (bx.scale == 50 && tier50Items.GetCount() != 0 && this.filterIndex < tier50Items.GetCount())
				{
					hi.SpriteId = ((TileRenderer)tier50Items.GetAt(filterIndex)).spriteId;
				}
				if (bx.scale == 20 && tier20Items.GetCount() != 0 && this.filterIndex < tier20Items.GetCount())
				{
					hi.SpriteId = ((TileRenderer)tier20Items.GetAt(filterIndex)).spriteId;
				}
				if (bx.scale == 10 && tier10Items.GetCount() != 0 && this.filterIndex < tier10Items.GetCount())
				{
					hi.SpriteId = ((TileRenderer)tier10Items.GetAt(filterIndex)).spriteId;
				}
			}
			GameBootstrap.Connection.SortItems();
		}

		public override void Draw(GuiPainter A_1)
		{
			GameScreen.ScreenLimits.iqq(A_1);
			GameScreen.ScreenLimits.iqv(A_1);
			GameScreen.BeginCameraTransform(A_1);
			GameScreen.BeginCameraTransform(A_1);
			GameScreen.Backdrop.DrawTitleBar(A_1, this.centerX - (this.panelWidth / 2), this.centerY - (this.panelHeight / 2), this.panelWidth, this.panelHeight, -1, false);
			A_1.Translate(this.centerX - (this.panelWidth / 2), this.centerY - (this.panelHeight / 2));
			// DrawSidePanel receives the painter translated by the panel's top-left corner, along
			// with the tab, layout mode and both countdowns.
			GameScreen.Backdrop.DrawSidePanel(A_1, this.tabIndex, this.layoutMode, this.blinkTicks, this.shakeTicks);
			base.Draw(A_1);
			this.DrawHeader(A_1, GameScreen.ScreenWidth / 2 + 30, this.centerY + (this.panelHeight / 2));
		}

		/// <summary>
		/// The three items align to half the width of Text127, which is measured but never drawn.
		/// Two text lines sit 5 and 15 pixels below A_3. The checkbox to their left shows frame 1
		/// when musicEnabled is true and frame 0 otherwise.
		/// </summary>
		public void DrawHeader(GuiPainter A_1, int A_2, int A_3)
		{
			Fonts.BodyFont.DrawText(A_1, StringTable.Text126 + StringResources.GetString78(), A_2 - Fonts.BodyFont.MeasureWidth(StringTable.Text127) / 2, A_3 + 5, 0);
			Fonts.BodyFont.DrawText(A_1, StringTable.Text128, A_2 - Fonts.BodyFont.MeasureWidth(StringTable.Text127) / 2, A_3 + 15, 0);
			HudRenderer.CheckboxSprite.cmy(StartScreen.musicEnabled ? 1 : 0, A_2 - Fonts.BodyFont.MeasureWidth(StringTable.Text127) / 2 - HudRenderer.CheckboxSprite.TileWidth / 2 - 5, A_3 + HudRenderer.CheckboxSprite.TileHeight / 2 + 5, 3, A_1);
		}

		/// <summary>
		/// Acts only on the frame a touch begins. A touch on the second header line opens one of
		/// two links, chosen by GameBootstrap.ReleaseStage. A touch on the checkbox area flips
		/// musicEnabled.
		/// </summary>
		public void HandleClick(int A_1, int A_2)
		{
			if (GameScreen.IsTouchBegan)
			{
				if (GameScreen.PointInRectInt(A_1 - Fonts.BodyFont.MeasureWidth(StringTable.Text127) / 2, A_2 + 15, Fonts.BodyFont.MeasureWidth(StringTable.Text128), Fonts.BodyFont.GetLineHeight()))
				{
					if (GameBootstrap.ReleaseStage == 0)
					{
						GameBootstrap.OpenUrl(StringResources.rll());
					}
					else
					{
						GameBootstrap.OpenUrl(StringResources.rrl());
					}
				}
				if (GameScreen.PointInRectInt(A_1 - Fonts.BodyFont.MeasureWidth(StringTable.Text127) / 2 - HudRenderer.CheckboxSprite.TileWidth - 5, A_2 + 5, HudRenderer.CheckboxSprite.TileWidth, HudRenderer.CheckboxSprite.TileHeight))
				{
					StartScreen.musicEnabled = !StartScreen.musicEnabled;
				}
			}
		}

		/// <summary>
		/// Overlays close in both cases. true logs an analytics event and loads the board, and
		/// false shows a message.
		/// </summary>
		public void ConfirmExit(bool A_1)
		{
			GameScreen.CloseOverlays();
			if (A_1)
			{
				FirebaseAnalytics.LogEvent(StringResources.rrm());
				MainScene.jaw().LoadBoard();
				return;
			}
			GameScreen.OpenDialog(StringTable.Text210);
		}

		/// <summary>
		/// Stores the two strings as the saved subtitle and title, clears the dispatcher's
		/// fallback, and starts the level on the scroll screen.
		/// </summary>
		public void OpenProfile(string A_1, string A_2)
		{
			GameScreen.SavedSubtitle = A_1;
			GameScreen.SavedTitle = A_2;
			ItemCatalog.gdo();
			PacketDispatcher.GetInstance().Fallback = null;
			ScrollScreen.GetInstance().StartLevel();
		}

		public static StartScreen Instance;

		public int centerX;

		public int centerY;

		public int panelWidth;

		public int panelHeight;

		public TextureImage titleIcon;

		public TextureImage subtitleIcon;

		public TextureImage[] LeftIcons;

		public TextureImage[] RightIcons;

		public TextureImage[] HoverLeftIcons;

		public TextureImage[] HoverRightIcons;

		public static bool tutorialSeen = false;

		/// <summary>
		/// Static, so the checkbox state persists across StartScreen instances; StartGame stops
		/// early while it is false.
		/// </summary>
		public static bool musicEnabled = true;

		public TextField ActionButton;

		public int tabIndex;

		public int filterIndex;

		/// <summary>
		/// Countdowns that Update2 decrements to 0 and Draw passes to DrawSidePanel.
		/// </summary>
		public int blinkTicks;

		public int shakeTicks;

		/// <summary>
		/// Renderers of scale 50, refilled by RebuildItemLists; the next two lists hold scales 20
		/// and 10.
		/// </summary>
		private ObjectList tier50Items;

		private ObjectList tier20Items;

		private ObjectList tier10Items;

		/// <summary>
		/// Positions within each tier list, changed and wrapped by ShiftSelection.
		/// </summary>
		public int tier50Index;

		public int tier20Index;

		public int tier10Index;

		/// <summary>
		/// Catalog filter mode; CycleMode toggles it between 1 and 2 on tab 0, and RebuildItemLists
		/// copies it to the connection's PowerLevel.
		/// </summary>
		public sbyte layoutMode = 1;

		private class StartGameCallback : IResettable
		{
			public void Execute()
			{
				StartScreen.Instance.StartGame();
			}

			public StartGameCallback()
			{
			}
		}

		private class DismissCallback : IResettable
		{
			public void Execute()
			{
			}

			public DismissCallback()
			{
			}
		}
	}
}
