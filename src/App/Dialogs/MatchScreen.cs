/*
 * Shows catalog entries grouped by their Difficulty value, one group per ListMenu page, or on map
 * 25 a fixed two-row list whose choice opens a numeric keyboard. Enter rebuilds the layout,
 * creates a PurchaseManager and restores today's purchase count before showing; SetCards replaces
 * the entries. Choosing an entry either calls the native purchase path or buys one of ResultNames.
 * Purchase results go through Submit into PostForm, which posts to ServerUrl. Update2 then polls
 * the single static request and shows a dialog for the reply, an error or a 10-second timeout.
 */
using System;
using System.Collections.Generic;
using App.Core;
using App.Localization;
using Core;
using Game;
using Game.Screens;
using Gameplay;
using Network;
using UnityEngine.Networking;

namespace App.Dialogs
{
	public class MatchScreen : BaseScreen
	{
		/// <summary>
		/// Created lazily by GetInstance and shared by all callers.
		/// </summary>
		public static MatchScreen Instance;

		/// <summary>
		/// Entries given to SetCards; while null, RefreshLayout builds no pages and UpdateScroller
		/// returns early.
		/// </summary>
		private ObjectList items;

		/// <summary>
		/// Distinct Difficulty values of items in first-seen order; Page indexes this list to
		/// choose which entries DrawItems and ApplyChoice use.
		/// </summary>
		private ObjectList categories;

		/// <summary>
		/// 0 for the grouped entry list, 1 for the two-row list used on map 25; picks ApplyChoice
		/// or ShowPicker on confirm and DrawItems or DrawModeList when drawing.
		/// </summary>
		public int Mode2;

		/// <summary>
		/// RefreshLayout sets 2 on map 25, but UpdateScroller overwrites it with the entry count
		/// whenever items is set.
		/// </summary>
		public int SlotCount;

		public int Page;

		/// <summary>
		/// Screen returned to on back or close and drawn underneath when ReelGame is not ready; set
		/// by Enter.
		/// </summary>
		private BaseScreen previousScreen;

		private DrawCommand firstCommand;

		private DrawCommand secondCommand;

		private DrawCommand backCommand;

		/// <summary>
		/// While true, Tick ignores ListMenu paging, OnKey forwards keys to the focused field, and
		/// Update2 leaves the soft keys alone.
		/// </summary>
		private bool isEditing;

		private TextField firstField;

		private TextField secondField;

		private TextureImage rowIcon;

		private TextureImage leftIcon;

		private TextureImage rightIcon;

		/// <summary>
		/// Panel geometry is computed by UpdateLayout, except panelY, which RefreshLayout copies
		/// from the ListMenu origin.
		/// </summary>
		private int panelX;

		private int panelY;

		private int panelWidth;

		private int panelHeight;

		private int rowHeight;

		private sbyte menuStyle;

		/// <summary>
		/// Horizontal marquee shift for the selected row's text; Update2 moves it by scrollStep
		/// each call.
		/// </summary>
		private int scrollOffset;

		/// <summary>
		/// Purchases counted today: LoadStats restores it, a success reply in Update2 increments
		/// and saves it, and ApplyChoice stops category 4 purchases once it reaches 5.
		/// </summary>
		private static int dailyCount;

		/// <summary>
		/// Recreated on every Enter; TryPlay calls it, so Enter must have run before a purchase is
		/// attempted.
		/// </summary>
		private static PurchaseManager purchaseManager;

		/// <summary>
		/// The one outstanding web request; a new post replaces it and Update2 clears it once it
		/// finishes, fails or times out.
		/// </summary>
		private static UnityWebRequest request;

		public static MatchScreen GetInstance()
		{
			if (Instance == null)
			{
				Instance = new MatchScreen();
			}
			return Instance;
		}

		/// <summary>
		/// The ListMenu selection is restored from Page inside RefreshLayout, which runs here
		/// before Page is reset to 0.
		/// </summary>
		public void Enter(BaseScreen parent)
		{
			RefreshLayout();
			Page = 0;
			Index = 0;
			previousScreen = parent;
			isEditing = false;
			// With IsPaused true no row is highlighted, since both draw methods only frame the
			// selection when it is false.
			IsPaused = true;
			// When ReelGame is ready only ItemLeft gets the back command; otherwise all three
			// soft-key slots are cleared.
			if (ReelGame.isReady)
			{
				ItemLeft = backCommand;
			}
			else
			{
				ItemDown = null;
				ItemUp = ItemLeft = null;
			}
			purchaseManager = new PurchaseManager();
			purchaseManager.Initialize();
			// Restores today's purchase count from storage before the screen is shown.
			LoadStats();
			base.Show();
		}

		public void RefreshLayout()
		{
			// Icons load only while null; OnCommand and OnClose drop rowIcon, so it is reloaded
			// the next time the layout is refreshed.
			if (rowIcon == null)
			{
				rowIcon = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.rmy());
			}
			if (leftIcon == null)
			{
				leftIcon = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.rhf());
			}
			if (rightIcon == null)
			{
				rightIcon = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.rem());
			}
			string title = StringResources.GetString5();
			string[] labels = new string[2];
			// Map 25 uses the fixed two-row mode and opens a wait box; every other map builds
			// pages from the entries' difficulties.
			if (GameState.MapId == 25)
			{
				Mode2 = 1;
				SlotCount = 2;
				title = StringTable.ValueSetR[1];
				labels[0] = StringTable.ValueSetR[1];
				labels[1] = StringTable.ValueSetR[2];
				GameScreen.OpenWaitBox();
			}
			else
			{
				title = StringTable.ValueSetR[0];
				Mode2 = 0;
				labels[0] = StringTable.ValueSetR[0];
				labels[1] = StringTable.ValueSetR[2];
				// Rebuilt on every call by a linear scan that skips values already present:
				// difficulties 4,1,4 give categories [4,1] and two page labels. If items is null,
				// the two fixed labels remain.
				categories = new ObjectList();
				if (items != null)
				{
					for (int i = 0; i < items.GetCount(); i++)
					{
						bool found = false;
						ResourceInfo info = (ResourceInfo)items.GetAt(i);
						for (int j = 0; j < categories.GetCount(); j++)
						{
							if (info.Difficulty == (sbyte)categories.GetAt(j))
							{
								found = true;
								break;
							}
						}
						if (!found)
						{
							categories.Add(info.Difficulty);
						}
					}
					labels = new string[categories.GetCount()];
					for (int k = 0; k < categories.GetCount(); k++)
					{
						labels[k] = GetCategoryLabel((sbyte)categories.GetAt(k));
					}
				}
			}
			// One ListMenu page per label; when ReelGame is ready its origin is moved to 25 +
			// BorderSize + 1 before panelY is read from it.
			ListMenu.GetInstance().Open(title, panelWidth, panelHeight, labels.Length, menuStyle, labels, null);
			ListMenu.GetInstance().selectedIndex = Page;
			if (ReelGame.isReady)
			{
				ListMenu.GetInstance().originY = 25 + BaseScreen.BorderSize + 1;
			}
			panelY = ListMenu.GetInstance().originY;
			// The layout and scroller are updated after panelY is read, because the HudPanel setup
			// depends on it.
			UpdateLayout();
			UpdateScroller();
			PositionPanels();
		}

		private string GetCategoryLabel(sbyte category)
		{
			string result = StringResources.GetString5();
			// Categories 1 and 4 share the ValueSetR[0] label; any other value gets the GetString5
			// string.
			if (category == 1 || category == 4)
			{
				result = StringTable.ValueSetR[0];
			}
			return result;
		}

		public void PositionPanels()
		{
			// Both fields share X = CenterX - 50; the first sits at CenterY - 20 and the second 45
			// units lower.
			if (firstField != null)
			{
				firstField.PosX = GameScreen.CenterX - 70 + 20;
				firstField.PosY = GameScreen.CenterY - 60 + 40;
				secondField.PosX = GameScreen.CenterX - 70 + 20;
				secondField.PosY = GameScreen.CenterY - 60 + 85;
			}
		}

		public override void SetIndex(int index, bool selected)
		{
			// Selecting the row that is already current acts as a confirm, before the base class
			// records the index.
			if (selected && Index == index)
			{
				ConfirmChoice();
			}
			base.SetIndex(index, selected);
		}

		public string[][] SlotLabels = new string[2][]
		{
			new string[6]
			{
				StringResources.rmz(),
				StringResources.rna(),
				StringResources.rnb(),
				StringResources.rnc(),
				StringResources.rnd(),
				StringResources.rne()
			},
			new string[6]
			{
				StringResources.rnf(),
				StringResources.rng(),
				StringResources.rnh(),
				StringResources.rni(),
				StringResources.rnj(),
				StringResources.rnk()
			}
		};

		private GridPoint gridOrigin = new GridPoint(0, 1);

		/// <summary>
		/// Marquee direction used by Update2: -1 moves text left, 1 moves it back right.
		/// </summary>
		private int scrollStep = -1;

		public MatchScreen()
		{
			// Only the commands are built here; the layout is left to Enter and RefreshLayout.
			firstCommand = new DrawCommand(StringTable.Text197, 0);
			secondCommand = new DrawCommand(StringTable.Text042, 0);
			backCommand = new DrawCommand(StringTable.Text003, 1);
		}

		public override void OnCommand(int index)
		{
			switch (index)
			{
			// Same dispatch as ConfirmChoice.
			case 0:
				if (Mode2 == 0)
				{
					ApplyChoice();
				}
				else
				{
					ShowPicker();
				}
				break;
			case 1:
				// Same steps as OnClose: stop the HUD scroller, return to the previous screen and
				// drop rowIcon.
				GameScreen.HudPanel.Stop();
				previousScreen.Show();
				rowIcon = null;
				break;
			}
		}

		public override void OnClose()
		{
			GameScreen.HudPanel.Stop();
			previousScreen.Show();
			rowIcon = null;
		}

		protected void ShowPicker()
		{
			// The typed text reaches ChoiceCallback.Invoke.
			TouchKeyboard.Open(StringTable.Text093, TouchKeyboard.NumericMode, StringResources.GetString5(), new ChoiceCallback(this), false);
		}

		protected void ApplyChoice()
		{
			// Keeps item order, so Index is a position within the current page and matches the row
			// order DrawItems uses.
			ObjectList matches = new ObjectList();
			for (int i = 0; i < items.GetCount(); i++)
			{
				ResourceInfo info = (ResourceInfo)items.GetAt(i);
				if (info.Difficulty == (sbyte)categories.GetAt(Page))
				{
					matches.Add(info);
				}
			}
			// Index -1 means no row is selected, so nothing is bought.
			if (Index != -1)
			{
				ResourceInfo selected = (ResourceInfo)matches.GetAt(Index);
				// Category 1 entries go to the native purchase call with their Version; category 4
				// entries buy ResultNames[Index] unless 5 purchases were already made today, in
				// which case a dialog opens instead.
				if ((sbyte)categories.GetAt(Page) == 1)
				{
					NativePlatform.Purchase(selected.Version, GameBootstrap.Connection.Label2, GameBootstrap.ClientId);
				}
				if ((sbyte)categories.GetAt(Page) == 4)
				{
					if (dailyCount < 5)
					{
						TryPlay(ResultNames[Index]);
						return;
					}
					GameScreen.OpenDialog(StringTable.Text375);
				}
			}
		}

		public void ConfirmChoice()
		{
			if (Mode2 == 0)
			{
				ApplyChoice();
			}
			else
			{
				ShowPicker();
			}
		}

		public void RebuildLayout()
		{
			// Sizes are recomputed first so RefreshLayout opens the ListMenu with current
			// dimensions.
			UpdateLayout();
			RefreshLayout();
		}

		public override void Draw(GuiPainter graphics)
		{
			GameScreen.BeginCameraTransform(graphics);
			// The background is the title screen when ReelGame is ready, otherwise the previous
			// screen's content.
			if (ReelGame.isReady)
			{
				GameScreen.Backdrop.DrawSplash(graphics);
				GameScreen.Backdrop.DrawTitleScreen(graphics, StringTable.Text197.ToUpper(), string.Concat(GameBootstrap.Connection.bqm[0], StringTable.Text028), string.Concat(GameBootstrap.Connection.bqm[2], StringTable.Text029));
			}
			else if (previousScreen != null)
			{
				previousScreen.DrawContent(graphics);
			}
			// While the ChoiceDialog is the active window only the background is drawn.
			if (Gameplay.ChoiceDialog.Instance != null && (object)GameScreen.ActiveWindow == Gameplay.ChoiceDialog.Instance)
			{
				return;
			}
			if (!ReelGame.isReady)
			{
				ListMenu.GetInstance().Draw(graphics);
				graphics.Translate(0, panelY + ListMenu.defaultStyle + Controller.Lives);
				graphics.SetClip(panelX + 5, 0, panelWidth - 10, ListMenu.GetInstance().itemHeight - ListMenu.defaultStyle - 2 * Controller.Lives);
			}
			else
			{
				graphics.Translate(0, panelY);
				graphics.SetClip(panelX + 5, 0, panelWidth - 10, panelHeight);
			}
			// Rows are shifted up by the shared scroller position so scrolled-off rows fall
			// outside the clip.
			graphics.Translate(0, -GridScroller.HorizontalScroll);
			if (Mode2 == 0)
			{
				DrawItems(graphics);
			}
			else
			{
				DrawModeList(graphics);
			}
			base.Draw(graphics);
			GameScreen.FlushCanvas(graphics);
		}

		private void DrawFields(GuiPainter graphics)
		{
			GameScreen.BeginCameraTransform(graphics);
			graphics.Translate(panelX, panelY);
			GameScreen.BeginCameraTransform(graphics);
			// Each label is drawn 10 units left of its field and one line height plus 2 above it.
			Fonts.ValueFont.DrawText(graphics, StringTable.ValueSetH[2], (float)(firstField.PosX - 10), (float)(firstField.PosY - Fonts.ValueFont.GetLineHeight() - 2), 0);
			Fonts.ValueFont.DrawText(graphics, StringTable.ValueSetH[3], (float)(secondField.PosX - 10), (float)(secondField.PosY - Fonts.ValueFont.GetLineHeight() - 2), 0);
			firstField.Draw(graphics);
			secondField.Draw(graphics);
		}

		public void SetCards(ObjectList list)
		{
			UpdateLayout();
			// Copies the entries into a new list, so later changes to the caller's list do not
			// change what is shown. Categories are not regrouped here; RefreshLayout must run for
			// new difficulties to get pages.
			items = new ObjectList();
			for (int i = 0; i < list.GetCount(); i++)
			{
				ResourceInfo info = (ResourceInfo)list.GetAt(i);
				items.Add(info);
			}
			UpdateScroller();
			scrollOffset = 0;
		}

		private void UpdateScroller()
		{
			if (items == null)
			{
				return;
			}
			int count = items.GetCount();
			// Content height is rows times rowHeight, for example 7 entries with rowHeight 20 give
			// 140; map 25 always uses 2 rows.
			int contentHeight = items.GetCount() * rowHeight;
			int rows = items.GetCount();
			if (GameState.MapId == 25)
			{
				contentHeight = rowHeight * 2;
				rows = 2;
			}
			GameScreen.HudPanel.Setup(panelX, panelY + ((!ReelGame.isReady) ? (ListMenu.defaultStyle + Controller.Lives) : 0), panelWidth, rowHeight, panelWidth, contentHeight, panelWidth, panelHeight - (ListMenu.defaultStyle + 2 * Controller.Lives) - Controller.Lives, rows);
			SlotCount = count;
		}

		private void UpdateLayout()
		{
			if (ReelGame.isReady)
			{
				// When ReelGame is ready the panel spans the screen width plus 8; otherwise it
				// takes the login panel's width and is 8 paddings high, capped at ScreenHeight -
				// Padding (Padding 30 on a 200-high screen gives 240, capped to 170).
				panelWidth = GameScreen.ScreenWidth + 8;
				panelHeight = GameScreen.ScreenHeight - 25 - BaseScreen.BorderSize + Controller.Lives * 2;
			}
			else
			{
				panelWidth = LoginScreen.GetInstance().panelWidth;
				panelHeight = 8 * BaseScreen.Padding;
				if (panelHeight > GameScreen.ScreenHeight - BaseScreen.Padding)
				{
					panelHeight = GameScreen.ScreenHeight - BaseScreen.Padding;
				}
			}
			rowHeight = BaseScreen.Padding;
			// Centres the panel horizontally.
			panelX = GameScreen.CenterX - panelWidth / 2;
			UpdateScroller();
		}

		private void DrawModeList(GuiPainter graphics)
		{
			for (int i = 0; i < 2; i++)
			{
				if (!IsPaused && i == Index)
				{
					GameScreen.Backdrop.DrawGreyFrame(graphics, panelX + 8, i * rowHeight + 10, panelWidth - 16, rowHeight);
				}
				// Only the selected row's text is shifted by scrollOffset.
				Fonts.ValueFont.DrawText(graphics, StringTable.ValueSetS[i], (float)(panelX + 10 + ((Index == i) ? scrollOffset : 0)), (float)(i * rowHeight + 10 + rowHeight / 2 - Fonts.ValueFont.GetLineHeight() / 2), 0);
			}
		}

		private void DrawItems(GuiPainter graphics)
		{
			// Text starts 14 units right of the row icon's tile width.
			int textOffset = rowIcon.TileWidth() + 14;
			int rowCount = 0;
			int start;
			if (items != null)
			{
				for (int i = 0; i < items.GetCount(); i++)
				{
					if (((ResourceInfo)items.GetAt(i)).Difficulty == (sbyte)categories.GetAt(Page))
					{
						rowCount++;
					}
				}
			}
			// First pass: highlight the selected row, in a colour that depends on
			// ReelGame.isReady.
			for (int j = 0; j < rowCount; j++)
			{
				if (j == Index && !IsPaused)
				{
					if (ReelGame.isReady)
					{
						graphics.SetColor(14328855);
						graphics.DrawSolidRect(panelX + 8, j * rowHeight + 10, panelWidth - 16, rowHeight - 10);
					}
					else
					{
						graphics.SetColor(16115642);
						graphics.DrawSolidRect(panelX + 8, j * rowHeight + 10, panelWidth - 16, rowHeight - 10);
					}
				}
			}
			start = 0;
			// Second pass: start resumes after the last match, so each matching entry is drawn
			// once in order. For difficulties [1,4,1] on a page for category 1, row 0 draws entry
			// 0 and row 1 skips entry 1 and draws entry 2.
			for (int k = 0; k < rowCount; k++)
			{
				for (int l = start; l < items.GetCount(); l++)
				{
					ResourceInfo info = (ResourceInfo)items.GetAt(l);
					if (info.Difficulty == (sbyte)categories.GetAt(Page))
					{
						graphics.SetClip(panelX + 4 + textOffset - 3, GridScroller.HorizontalScroll, panelWidth - textOffset - 2 - 4, panelHeight - ((!ReelGame.isReady) ? (ListMenu.defaultStyle + 2 * Controller.Lives) : 0));
						// Row text is built from the entry's first three tags.
						string text = string.Format(StringResources.rnl(), info.Tags[0], info.Tags[1], info.Tags[2]);
						graphics.DrawTextureFlippedInt(leftIcon, panelX + textOffset + 4, k * rowHeight + rowHeight / 2 - Controller.boz / 2, Fonts.ValueFont.GetLineHeight(), Fonts.ValueFont.GetLineHeight(), 0);
						Fonts.ValueFont.DrawText(graphics, text, (float)(panelX + textOffset + 4 + Fonts.ValueFont.GetLineHeight() + 10), (float)(k * rowHeight + rowHeight / 2 - Controller.boz / 2), 0);
						graphics.DrawImageTopLeft(rightIcon, panelX + textOffset + 4 + Fonts.ValueFont.GetLineHeight() + Fonts.ValueFont.MeasureWidth(text) + 10, k * rowHeight + rowHeight / 2 - Controller.boz / 2);
						start = l + 1;
						break;
					}
				}
			}
		}

		private void ChangePage(int delta)
		{
			// Page is not bounded here; the label depends only on Mode2 and whether Page is 0.
			Page += delta;
			string text = StringResources.GetString5();
			if (Mode2 == 0)
			{
				if (Page == 0)
				{
					text = StringTable.ValueSetR[0];
					ItemUp = null;
				}
				else
				{
					text = StringTable.ValueSetR[2];
				}
			}
			else if (Page == 0)
			{
				text = StringTable.ValueSetR[1];
				ItemUp = null;
			}
			else
			{
				text = StringTable.ValueSetR[2];
			}
			ListMenu.GetInstance().SelectLabel(text, Page);
		}

		public override void Tick()
		{
			base.Tick();
			if (!ReelGame.isReady && !isEditing)
			{
				// A nonzero delta from the ListMenu changes the page and clears IsTouchBegan.
				int delta = ListMenu.GetInstance().HandleInput();
				if (delta != 0)
				{
					ChangePage(delta);
					GameScreen.IsTouchBegan = false;
				}
			}
		}

		private void TogglePage()
		{
			// Flips Page between 0 and 1 and shows the matching label.
			string text = StringResources.GetString5();
			if (Page == 0)
			{
				Page = 1;
				ItemUp = null;
				text = StringTable.ValueSetR[2];
			}
			else
			{
				text = ((Mode2 != 1) ? StringTable.ValueSetR[0] : StringTable.ValueSetR[1]);
				Page = 0;
			}
			ListMenu.GetInstance().SelectLabel(text, Page);
		}

		public override void OnKey(int key)
		{
			if (isEditing)
			{
				// Keys go only to whichever field has focus; with no focused field they are
				// dropped.
				if (firstField.IsFocused())
				{
					firstField.HandleKey(key);
				}
				else if (secondField.IsFocused())
				{
					secondField.HandleKey(key);
				}
			}
		}

		public override void Update2()
		{
			// The previous screen keeps updating underneath this one.
			ListMenu.GetInstance().UpdateScroll();
			if (previousScreen != null)
			{
				previousScreen.Update2();
			}
			if (isEditing && ListMenu.GetInstance().selectedIndex == 0)
			{
				firstField.Update();
				secondField.Update();
			}
			int textWidth = 0;
			if (Mode2 == 0)
			{
				// Any failure here, such as items being null or Index out of range, leaves
				// textWidth at 0, which resets the marquee.
				try
				{
					ResourceInfo info = (ResourceInfo)items.GetAt(Index);
					textWidth = Fonts.ValueFont.MeasureWidth(info.Title);
				}
				catch
				{
				}
			}
			else
			{
				textWidth = Fonts.ValueFont.MeasureWidth(StringTable.ValueSetS[Index]);
			}
			// Text wider than panelWidth - 20 scrolls back and forth. With panelWidth 200 and
			// textWidth 250 the offset runs 0, -1 … down to -80, then turns and climbs until it
			// passes 0.
			if (textWidth > panelWidth - 20)
			{
				scrollOffset += scrollStep;
				if (scrollOffset <= -(textWidth - (panelWidth - 30)))
				{
					scrollStep = 1;
				}
				if (scrollOffset > 0)
				{
					scrollStep = -1;
				}
			}
			else
			{
				scrollOffset = 0;
			}
			// Outside editing the soft keys are cleared on every update: page 0 clears ItemDown,
			// or ItemUp on map 25, and other pages clear both.
			if (!isEditing)
			{
				if (Page == 0)
				{
					if (GameState.MapId != 25)
					{
						ItemDown = null;
					}
					else
					{
						ItemUp = null;
					}
				}
				else
				{
					ItemUp = null;
					ItemDown = null;
				}
			}
			if (request == null)
			{
				return;
			}
			if (request.isDone)
			{
				// A reply matching GetString281 counts as success: it opens a dialog, increments
				// and saves the daily count, and sends the last transaction and product. Any other
				// reply restores purchases.
				if (request.downloadHandler.text == StringResources.GetString281())
				{
					GameScreen.OpenDialog(StringTable.Text373);
					dailyCount++;
					SaveStats();
					PacketSender4.GetInstance().SendStringPairInt(lastTransaction, lastProduct, 1);
				}
				else if (request.downloadHandler.text == StringResources.GetString55())
				{
					GameScreen.OpenDialog(StringTable.Text374 + StringResources.rnm());
					purchaseManager.RestorePurchases();
				}
				else
				{
					GameScreen.OpenDialog(StringTable.Text375);
					purchaseManager.RestorePurchases();
				}
				elapsed = 0f;
				request = null;
			}
			else if (request.error != null)
			{
				GameScreen.OpenDialog(StringTable.Text376);
				elapsed = 0f;
				request = null;
			}
			// A request that is neither done nor failed is dropped after more than 10 seconds of
			// accumulated frame time.
			elapsed += UnityEngine.Time.deltaTime;
			if (elapsed > 10f)
			{
				GameScreen.OpenDialog(StringTable.Text377);
				elapsed = 0f;
				request = null;
			}
		}

		public static void ParseAndSubmit(string message)
		{
			// The product is the text before the first '#'. Every occurrence of the product
			// followed by the ovc string is then removed, and the transaction is the text before
			// the next '@'. If either mark is missing, IndexOf returns -1 and Substring throws.
			int index = message.IndexOf('#');
			string product = message.Substring(0, index);
			message = message.Replace(product + StringResources.ovc(), StringResources.GetString5());
			index = message.IndexOf('@');
			string transaction = message.Substring(0, index);
			string receipt = message.Replace(transaction + StringResources.rnn(), StringResources.GetString5());
			Submit(product, transaction, receipt);
		}

		public static void Submit(string product, string transaction, string receipt)
		{
			// Kept so the success branch of Update2 can report this transaction and product.
			lastTransaction = transaction;
			lastReceipt = receipt;
			lastProduct = product;
			GameScreen.OpenDialog(StringTable.Text378);
			SubmitIfLoggedIn(product, transaction, receipt);
		}

		public static void SubmitIfLoggedIn(string product, string transaction, string receipt)
		{
			// Nothing is posted, and no request starts, without a connection or when Label2 equals
			// the GetString5 string.
			if (GameBootstrap.Connection != null && !GameBootstrap.Connection.Label2.Equals(StringResources.GetString5()))
			{
				PostForm(GameBootstrap.Connection.Label2, product, transaction, receipt);
			}
		}

		public static void PostReport(string message)
		{
			// Any outstanding request is replaced, and the timeout clock restarts.
			if (request != null)
			{
				request = null;
			}
			List<IMultipartFormSection> multipartFormSections = new List<IMultipartFormSection>();
			multipartFormSections.Add(new MultipartFormDataSection(StringResources.GetString121(), UnityWebRequest.EscapeURL(message), StringResources.rno()));
			multipartFormSections.Add(new MultipartFormDataSection(StringResources.rnp(), StringResources.GetString58()));
			multipartFormSections.Add(new MultipartFormDataSection(StringResources.rnq(), GameBootstrap.Connection.Label2));
			multipartFormSections.Add(new MultipartFormDataSection(StringResources.rnr(), StringResources.GetString190()));
			request = UnityWebRequest.Post(ServerUrl, multipartFormSections);
			request.SendWebRequest();
			elapsed = 0f;
		}

		public static void TryPlay(string productId)
		{
			// In the editor no purchase is attempted, and while a request is pending only a dialog
			// opens.
			if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.OSXEditor || UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsEditor)
			{
				return;
			}
			if (request != null)
			{
				GameScreen.OpenDialog(StringTable.Text378);
				return;
			}
			purchaseManager.BuyProduct(productId);
		}

		public static void SubmitForward(string product, string transaction, string receipt)
		{
			// Posts like Submit, but without storing the last values or opening the dialog.
			SubmitIfLoggedIn(product, transaction, receipt);
		}

		public static void PostForm(string user, string product, string transaction, string receipt)
		{
			if (request != null)
			{
				request = null;
			}
			UnityEngine.WWWForm wWWForm = new UnityEngine.WWWForm();
			// User and receipt are always sent; product and transaction only when they differ from
			// the GetString5 string.
			wWWForm.AddField(StringResources.rns(), user);
			if (product != StringResources.GetString5())
			{
				wWWForm.AddField(StringResources.rnt(), product);
			}
			if (transaction != StringResources.GetString5())
			{
				wWWForm.AddField(StringResources.rnu(), transaction);
			}
			wWWForm.AddField(StringResources.rnv(), receipt);
			request = UnityWebRequest.Post(ServerUrl, wWWForm);
			request.SendWebRequest();
			elapsed = 0f;
		}

		public void SaveStats()
		{
			SbyteReader writer = new SbyteReader();
			// Writes today's date as a binary long, then the count; LoadStats reads them back in
			// the same order.
			writer.WriteInt64(DateTime.Today.ToBinary());
			writer.WriteInt32(dailyCount);
			PrefsStorage.Save(StringResources.rnw(), writer.ReadSbytes());
		}

		public void LoadStats()
		{
			ResourceReader reader = ItemCatalog.gcy(StringResources.rnw());
			if (reader != null)
			{
				// The stored count is used only if it was saved today; otherwise the in-memory
				// count is left as it is.
				if (reader.ReadLong() == DateTime.Today.ToBinary())
				{
					dailyCount = reader.ReadInt();
				}
				reader.ResetPosition();
			}
		}

		/// <summary>
		/// Seconds since the last post; Update2 compares it against its 10-second limit.
		/// </summary>
		private static float elapsed = 0f;

		private static bool pending = false;

		private static string lastTransaction = StringResources.GetString5();

		private static string lastReceipt = StringResources.GetString5();

		private static string lastProduct = StringResources.GetString5();

		/// <summary>
		/// Product ids passed to TryPlay, indexed by row position on a category 4 page, so only the
		/// first six rows map to a product.
		/// </summary>
		public static string[] ResultNames = new string[6]
		{
			StringResources.rnx(),
			StringResources.rny(),
			StringResources.rnz(),
			StringResources.roa(),
			StringResources.rob(),
			StringResources.roc()
		};

		public static string[,] ResultTable = new string[6, 3]
		{
			{
				StringResources.rod(),
				StringResources.roe(),
				StringResources.ouq()
			},
			{
				StringResources.rof(),
				StringResources.rog(),
				StringResources.roh()
			},
			{
				StringResources.roi(),
				StringResources.roj(),
				StringResources.rok()
			},
			{
				StringResources.rol(),
				StringResources.rom(),
				StringResources.ron()
			},
			{
				StringResources.roo(),
				StringResources.rop(),
				StringResources.roq()
			},
			{
				StringResources.ror(),
				StringResources.ros(),
				StringResources.rot()
			}
		};

		/// <summary>
		/// Built once at class initialisation by formatting each ResultTable row with the rou
		/// format string.
		/// </summary>
		public static string[] ResultLabels = new string[6]
		{
			string.Format(StringResources.rou(), ResultTable[0, 0], ResultTable[0, 1], ResultTable[0, 2]),
			string.Format(StringResources.rou(), ResultTable[1, 0], ResultTable[1, 1], ResultTable[1, 2]),
			string.Format(StringResources.rou(), ResultTable[2, 0], ResultTable[2, 1], ResultTable[2, 2]),
			string.Format(StringResources.rou(), ResultTable[3, 0], ResultTable[3, 1], ResultTable[3, 2]),
			string.Format(StringResources.rou(), ResultTable[4, 0], ResultTable[4, 1], ResultTable[4, 2]),
			string.Format(StringResources.rou(), ResultTable[5, 0], ResultTable[5, 1], ResultTable[5, 2])
		};

		/// <summary>
		/// Target of both PostForm and PostReport.
		/// </summary>
		public static string ServerUrl = StringResources.rov();

		private class ChoiceCallback : IMessageSink
		{
			private readonly MatchScreen owner;

			public ChoiceCallback(MatchScreen owner)
			{
				this.owner = owner;
			}

			public void Invoke(string text)
			{
				try
				{
					// Any other text closes overlays, parses the number and sends it with the
					// owner's current Index. A parse failure is swallowed after the overlays are
					// already closed.
					if (!text.Equals(StringResources.GetString5()))
					{
						GameScreen.CloseOverlays();
						int value = int.Parse(text);
						PacketSender3.GetInstance().SendSwappedIntPairCode55(value, owner.Index);
						GameScreen.OpenWaitBox();
					}
				}
				catch (Exception)
				{
				}
			}
		}

		private class ContinueCallback : IResettable
		{
			private MatchScreen owner;

			public ContinueCallback(MatchScreen owner)
			{
				this.owner = owner;
			}

			public void Execute()
			{
				// The layout is rebuilt before the dialog and keyboard are hidden.
				owner.RefreshLayout();
				Gameplay.ChoiceDialog.GetInstance().Hide();
				TextField.HideKeyboardIfVisible();
			}
		}
	}
}
