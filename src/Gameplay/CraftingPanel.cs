/*
 * Runs a singleton crafting overlay drawn over whichever screen opened it: a scrollable row of
 * queue slots, a two-row recipe grid, and a lower area. That lower area shows recipe details, the
 * progress of the selected slot, or unlock hints with an ingredient checklist. ShowRecipes must
 * run first, because its InitLayout call computes the panel geometry, loads textures and creates
 * the scrollers that Draw, Update2 and Tick use. Taps in Tick go through SelectSlot and SetIndex,
 * which choose the view and place the ItemDown/ItemUp buttons whose IResettable handlers check
 * local state and send requests through PacketSender3. Results come back through AddToQueue,
 * CompleteQueued and SetDisplayedAmount, which rewrite the slot list and rebuild the slot buttons,
 * while each slot counts down locally in SlotData.
 */
using Core;
using Network;
using App.Core;
using App.Dialogs;
using System;
using UnityEngine;
using App.Localization;
namespace Gameplay
{
	public class CraftingPanel : BaseScreen
	{
		/// <summary>
		/// One queue slot: the recipe it holds (-1 when empty) and a countdown in whole seconds,
		/// measured against GameScreen.GetSeconds().
		/// </summary>
		public class SlotData
		{
			public int RecipeId;

			public int remainingCount;

			/// <summary>
			/// Second at which the countdown last moved. It starts at creation time, so the first
			/// decrement waits for the clock to pass that second.
			/// </summary>
			public int lastTick;

			public bool IsComplete;

			public SlotData(int recipeId, int remaining)
			{
				RecipeId = recipeId;
				remainingCount = remaining;
				lastTick = GameScreen.GetSeconds();
			}

			/// <summary>
			/// Decrements at most once per call, and only after the seconds clock has moved past
			/// lastTick, so several seconds skipped between calls still count as one step.
			/// IsComplete is set on the step that would go below zero: a count of 2 goes 2, 1, 0,
			/// then completes on the third step and stays clamped at 0.
			/// </summary>
			public void Tick()
			{
				if (lastTick < GameScreen.GetSeconds())
				{
					lastTick = GameScreen.GetSeconds();
					remainingCount--;
					if (remainingCount < 0)
					{
						remainingCount = 0;
						IsComplete = true;
					}
				}
			}
		}

		/// <summary>
		/// Craft action behind each recipe button. It checks the selected slot and every ingredient
		/// locally, and sends the craft request only when all checks pass.
		/// </summary>
		private class CraftHandler : IResettable
		{
			private ObjectData recipe;

			public CraftHandler(ObjectData recipeData)
			{
				recipe = recipeData;
			}

			public void Execute()
			{
				// -1 means no slot is selected; OnClose resets selectedIndex to this.
				if (CraftingPanel.GetInstance().selectedIndex == -1)
				{
					GameScreen.OpenDialog(StringTable.SelectSlotFirst);
					return;
				}
				// Any recipe id other than -1 makes the slot busy, whether the job is still
				// running or already finished.
				if (((SlotData)CraftingPanel.GetInstance().slots.GetAt(CraftingPanel.GetInstance().selectedIndex)).RecipeId != -1)
				{
					GameScreen.OpenDialog(StringTable.SlotBusy);
					return;
				}
				// Ingredient ids are split by range, the same split Draw uses for icons. Below 50
				// is a frame sequence and 50 to 99 a unit type, both counted through FindShopById;
				// 100 and up is an item counted through FindStockById. FrameTimes[i] is the
				// quantity of Frames[i] that is required.
				for (int i = 0; i < recipe.Frames.Length; i++)
				{
					Template stock = null;
					string ingredientName = StringResources.GetString5();
					if (recipe.Frames[i] < 100)
					{
						stock = TownScreen.FindShopById((int)recipe.Frames[i]);
						if (recipe.Frames[i] < 50)
						{
							FrameSequence sequence = Events.FindFrameSequence((int)recipe.Frames[i]);
							if (sequence != null)
							{
								ingredientName = sequence.Name;
							}
						}
						else
						{
							UnitTypeData unitType = Events.FindUnitType((int)recipe.Frames[i]);
							if (unitType != null)
							{
								// Only RenderFlags 1 and 2 get a prefixed name; any other value
								// keeps the default name from GetString5.
								if (unitType.RenderFlags == 1)
								{
									ingredientName = StringTable.TypeOnePrefix + StringResources.GetString78() + unitType.Texture;
								}
								else if (unitType.RenderFlags == 2)
								{
									ingredientName = StringTable.TypeTwoPrefix + StringResources.GetString78() + unitType.Texture;
								}
							}
						}
					}
					else
					{
						stock = TownScreen.FindStockById((int)recipe.Frames[i]);
						ingredientName = TownScreen.FindItemDef((int)recipe.Frames[i]).Name;
					}
					// A missing stock record counts as not enough. The first short ingredient
					// aborts with a dialog naming it, so later ingredients are not checked.
					if (stock == null || stock.Value < recipe.FrameTimes[i])
					{
						GameScreen.OpenDialog(StringTable.NotEnoughText + ingredientName);
						return;
					}
				}
				// Sends the slot index and recipe.X, then SendCode70. The slot is not filled here;
				// that happens when AddToQueue is called.
				PacketSender3.GetInstance().SendByteShortStatusCode91((byte)CraftingPanel.GetInstance().selectedIndex, recipe.X);
				PacketSender3.GetInstance().SendCode70();
			}
		}

		/// <summary>
		/// Default callback of an occupied slot button. It sends the selected slot index with a
		/// leading 1 through the same call SelectSlot uses with a leading 0. The stored recipe id
		/// is not sent.
		/// </summary>
		private class DiscardSlotHandler : IResettable
		{
			private int recipeId;

			public DiscardSlotHandler(int id)
			{
				recipeId = id;
			}

			public void Execute()
			{
				PacketSender3.GetInstance().SendByteStatusCode91((byte)1, (byte)CraftingPanel.GetInstance().selectedIndex);
			}
		}

		/// <summary>
		/// Cancel button of the progress view. It asks for confirmation, and Yes sends the selected
		/// slot with recipe -1 through the same call CraftHandler uses to start a job.
		/// </summary>
		private class ConfirmCancelHandler : IResettable
		{
			private sealed class ConfirmCancelAction : IResettable
			{
				public void Execute()
				{
					PacketSender3.GetInstance().SendByteShortStatusCode91((byte)CraftingPanel.GetInstance().selectedIndex, (short)(-1));
				}
			}

			/// <summary>
			/// Callback for the No button; it runs nothing.
			/// </summary>
			private sealed class DismissAction : IResettable
			{
				public void Execute()
				{
				}
			}

			private int recipeId;

			public ConfirmCancelHandler(int id)
			{
				recipeId = id;
			}

			public void Execute()
			{
				GameScreen.MessageBox.ShowConfirm(StringTable.ConfirmCancelText, new DrawCommand(StringTable.YesText, (IResettable)new ConfirmCancelAction()), new DrawCommand(StringTable.NoText, (IResettable)new DismissAction()));
			}
		}

		/// <summary>
		/// Collect action: sends the selected slot index as an sbyte. SlotButton switches to it
		/// when its countdown completes, and SelectSlot runs it directly when a completed slot is
		/// tapped.
		/// </summary>
		private class CancelQueueHandler : IResettable
		{
			private SlotData slot;

			public CancelQueueHandler(SlotData slotData)
			{
				slot = slotData;
			}

			public void Execute()
			{
				PacketSender3.GetInstance().SendSByteStatusCode91((sbyte)CraftingPanel.GetInstance().selectedIndex);
			}
		}

		/// <summary>
		/// Unlock action that Draw's hint view offers once every ingredient row is satisfied.
		/// </summary>
		private class ConfirmAction : IResettable
		{
			public void Execute()
			{
				PacketSender3.GetInstance().SendStatusThreeCode91();
			}
		}

		/// <summary>
		/// Unlock action that the hint view offers when at least four slots are unlocked,
		/// showAdvanced is set and hideLocked is clear.
		/// </summary>
		private class ClearAllHandler : IResettable
		{
			public void Execute()
			{
				PacketSender3.GetInstance().SendStatusFiveCode91();
			}
		}

		/// <summary>
		/// Grid cell for a recipe. It draws the result item's icon (recipe.Y) centred in the slot,
		/// and its callback is the recipe's CraftHandler.
		/// </summary>
		private class RecipeButton : DrawCommand
		{
			private ObjectData recipe;

			public RecipeButton(string label, IResettable callback, ObjectData recipeData)
				: base(label, callback)
			{
				recipe = recipeData;
			}

			public override void Render(GuiPainter painter, int x, int y)
			{
				Item item = TownScreen.FindItemDef((int)recipe.Y);
				Events.DrawItemIcon(painter, item.ImageId, x + Hud.SlotSize / 2, y + Hud.SlotSize / 2, 3);
			}
		}

		/// <summary>
		/// One line of the unlock checklist: an item id, the recipe looked up from it for the name
		/// and icon, and owned/required counts. CompleteQueued increments owned when a matching
		/// craft finishes.
		/// </summary>
		public class IngredientRow
		{
			public short ItemId;

			private ObjectData recipe;

			public int owned;

			public int required;

			/// <summary>
			/// Set to true in Draw the first time owned reaches required, and never cleared in this
			/// file. Draw's callers read it right after drawing each row, so the value they see is
			/// current.
			/// </summary>
			public bool IsSatisfied;

			public IngredientRow(short itemId, int ownedCount, int requiredCount)
			{
				ItemId = itemId;
				recipe = Events.FindRecipe(itemId);
				owned = ownedCount;
				required = requiredCount;
			}

			public void Draw(GuiPainter painter, int x, int y)
			{
				Events.DrawItemIcon(painter, TownScreen.FindItemDef((int)recipe.Y).ImageId, x, y, 3);
				Fonts.NameFont.DrawString(painter, recipe.Name, x + 30, y - Fonts.NameFont.LineHeight() / 2, 0);
				// Shows owned and required joined by the count separator, placed near the right
				// edge using the singleton's panelWidth.
				Fonts.LabelFont.DrawString(painter, owned + StringResources.GetCountSeparator() + required, x + CraftingPanel.GetInstance().panelWidth - 70, y - Fonts.LabelFont.LineHeight() / 2, 2);
				if (!IsSatisfied && owned >= required)
				{
					IsSatisfied = true;
				}
			}
		}

		/// <summary>
		/// Button for an occupied slot. It draws the result icon and the remaining time, and turns
		/// itself into a collect button once the countdown completes.
		/// </summary>
		private class SlotButton : DrawCommand
		{
			private ObjectData recipe;

			public SlotData SlotData;

			/// <summary>
			/// Keeps the switch to collect a one-time change per button. SetSlots builds new
			/// buttons, so the flag starts over whenever the slot list changes.
			/// </summary>
			private bool collectReady;

			public SlotButton(string label, IResettable callback, SlotData slotData)
				: base(label, callback)
			{
				SlotData = slotData;
				// RecipeId is narrowed to short for the FindRecipe lookup. An empty slot keeps
				// recipe null, and Render then draws nothing.
				if ((short)slotData.RecipeId != -1)
				{
					recipe = Events.FindRecipe((short)slotData.RecipeId);
				}
				else
				{
					recipe = null;
				}
			}

			public override void Render(GuiPainter painter, int x, int y)
			{
				if (recipe != null)
				{
					Item item = TownScreen.FindItemDef((int)recipe.Y);
					Events.DrawItemIcon(painter, item.ImageId, x + Hud.SlotSize / 2, y + Hud.SlotSize / 2, 3);
					if (!SlotData.IsComplete)
					{
						Fonts.SmallFont.DrawString(painter, GameScreen.FormatTime(SlotData.remainingCount), x + Hud.SlotSize / 2, y + Hud.SlotSize - Fonts.SmallFont.LineHeight() / 2 - 10, 2);
					}
					// In this file the slot's countdown advances only here, so a timer moves only
					// while Draw renders its slot button.
					SlotData.Tick();
					if (SlotData.IsComplete && !collectReady)
					{
						Callback = new CancelQueueHandler(SlotData);
						Label = StringTable.CollectLabel;
						// If the selected slot holds the same recipe, the collect button
						// (ItemDown) is moved to the panel centre and the cancel button (ItemUp)
						// is removed.
						if (CraftingPanel.GetInstance().selectedIndex != -1 && CraftingPanel.GetInstance().selectedIndex < CraftingPanel.GetInstance().slots.GetCount() && ((SlotData)CraftingPanel.GetInstance().slots.GetAt(CraftingPanel.GetInstance().selectedIndex)).RecipeId == SlotData.RecipeId)
						{
							CraftingPanel.GetInstance().ItemDown.OffsetX = CraftingPanel.GetInstance().centerX;
							CraftingPanel.GetInstance().ItemUp = null;
						}
						collectReady = true;
					}
				}
			}
		}

		/// <summary>
		/// Singleton created lazily by GetInstance. The nested handlers and buttons reach the
		/// panel's state through it.
		/// </summary>
		public static CraftingPanel Instance;

		/// <summary>
		/// Screen that was current when the panel was shown. It is drawn and updated underneath
		/// every frame and shown again by OnClose.
		/// </summary>
		private BaseScreen previousScreen;

		private int centerX;

		private int centerY;

		private int panelWidth;

		private int panelHeight;

		private int recipeColumns;

		private int recipeRows;

		/// <summary>
		/// Badge value in the progress view; -1 hides the badge. SelectSlot resets it when entering
		/// that view, and SetDisplayedAmount fills it.
		/// </summary>
		private int displayedAmount = -1;

		/// <summary>
		/// Once unlockedSlots reaches this value, the hint view shows the all-unlocked text and
		/// offers no unlock button.
		/// </summary>
		public int fullUnlockCount;

		public int slotCount;

		private ObjectList recipeButtons;

		/// <summary>
		/// Buttons only for occupied slots, kept in slot order, so their indices are compacted
		/// relative to slots.
		/// </summary>
		private ObjectList slotButtons;

		/// <summary>
		/// One SlotData per slot, indexed by slot number; empty slots have RecipeId -1.
		/// </summary>
		private ObjectList slots;

		private ObjectList ingredients;

		/// <summary>
		/// Selected slot number, or -1. It also gates recipes: a recipe with Height h is shown and
		/// selectable only when selectedIndex &gt;= h - 1.
		/// </summary>
		public int selectedIndex;

		/// <summary>
		/// Slots below this index are usable. The rest draw a lock icon, and selecting one opens
		/// the hint view.
		/// </summary>
		public int unlockedSlots;

		private TextureImage lockIcon;

		private TextureImage frameImage;

		private TextureImage doneIcon;

		private TextureImage ingredientBackground;

		private TileSheet progressSheet;

		/// <summary>
		/// Enters the checklist height as (ingredientRowOffset - 1) slot sizes, so at 1 it adds
		/// nothing.
		/// </summary>
		private int ingredientRowOffset = 1;

		public TileSheet StatusAnimation;

		/// <summary>
		/// showRecipes and showProgress pick the lower area: recipe details and grid, the selected
		/// slot's progress, or the unlock hints when both are false.
		/// </summary>
		private bool showRecipes;

		private bool showProgress;

		/// <summary>
		/// Set when a real job is queued. CompleteQueued clears it once no occupied slot remains.
		/// </summary>
		public bool hasPendingJob;

		private GridScroller slotScroller;

		private GridScroller recipeScroller;

		private int progressFrame;
		/// <summary>
		/// Current spinner frame, and the GetTicks value at which it last advanced.
		/// </summary>
		private long lastFrameTick;

		/// <summary>
		/// Hint texts by unlock stage: few slots, four or more, and all unlocked.
		/// </summary>
		private string[] hintTexts = new string[3]
		{
			StringTable.HintFirstSlots,
			StringTable.HintMoreSlots,
			StringTable.HintAllUnlocked
		};

		/// <summary>
		/// Cleared by Update2 while a modal is open. Tick then ignores input until a new touch
		/// begins.
		/// </summary>
		public bool isActive = true;

		public bool hideLocked;

		public bool showAdvanced;

		/// <summary>
		/// Set by a tap outside the panel; Tick then closes the panel through Update.
		/// </summary>
		private bool closeRequested;

		/// <summary>
		/// Creates the panel on first use and returns the same instance afterwards.
		/// </summary>
		public static CraftingPanel GetInstance()
		{
			if (Instance != null)
			{
				return Instance;
			}
			return Instance = new CraftingPanel();
		}

		public CraftingPanel()
		{
			StatusAnimation = new TileSheet(TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.GetStatusSheetPath()), 13, 25);
		}

		/// <summary>
		/// previousScreen is replaced only when another screen is current. Showing the panel again
		/// over itself therefore keeps the real underlying screen, instead of making the panel its
		/// own background in Draw and Update2.
		/// </summary>
		public override void Show()
		{
			if (GameScreen.CurrentScene != this)
			{
				previousScreen = GameScreen.CurrentScene;
			}
			base.Show();
		}

		/// <summary>
		/// Centres a panel 5/6 of the screen width and 7/8 of the view height. On a 960 by 640 view
		/// that is 800 by 560 around (480, 320), so the left edge sits at 80. The scrollers are
		/// recreated, which discards their scroll positions.
		/// </summary>
		public void InitLayout()
		{
			centerX = GameScreen.ScreenWidth / 2;
			centerY = GameScreen.ViewHeight / 2;
			panelWidth = GameScreen.ScreenWidth * 5 / 6;
			panelHeight = GameScreen.ViewHeight * 7 / 8;
			lockIcon = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.GetLockIconPath());
			frameImage = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.GetFrameImagePath());
			progressSheet = new TileSheet(TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.GetProgressSheetPath()), 48, 47);
			doneIcon = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.GetDoneIconPath());
			ingredientBackground = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.GetIngredientBackgroundPath());
			slotScroller = new GridScroller();
			recipeScroller = new GridScroller();
		}

		public void ShowRecipes(ObjectList slotList, ObjectList ingredientList)
		{
			InitLayout();
			// The grid is fixed at 20 columns here, and Draw and Tick loop over 2 rows, so recipes
			// past index 39 get no cell. recipeRows is a ceiling division by 5: 12 recipes gives 2
			// + 1 = 3.
			recipeColumns = 20;
			recipeRows = Events.Recipes.GetCount() / 5 + ((Events.Recipes.GetCount() % 5 > 0) ? 1 : 0);
			SetSlots(slotList);
			ingredients = ingredientList;
			recipeButtons = new ObjectList();
			for (int i = 0; i < Events.Recipes.GetCount(); i++)
			{
				ObjectData recipe = (ObjectData)Events.Recipes.GetAt(i);
				recipeButtons.Add(new RecipeButton(StringTable.CraftLabel, new CraftHandler(recipe), recipe));
			}
			// Both counts come from the same list here, so right after this call no slot in the
			// row is drawn as locked.
			unlockedSlots = slotList.GetCount();
			// the slot row is drawn and tapped over slotCount slots (nothing else sets it)
			slotCount = slotList.GetCount();
			showRecipes = true;
			// Clears the recipe highlight and both action buttons.
			Index = -1;
			ItemDown = (ItemUp = null);
			slotScroller.SetupAndLog(centerX - panelWidth / 2 + 10, centerY - panelHeight / 2 + Fonts.HeaderFont.LineHeight() + 10, Hud.SlotFrames[0].TileWidth() + 5, Hud.SlotFrames[0].TileHeight() + 5, (Hud.SlotFrames[0].TileWidth() + 5) * slotCount, Hud.SlotFrames[0].TileHeight() + 5, panelWidth - 20, Hud.SlotFrames[0].TileHeight(), Events.Recipes.GetCount());
			// Counts the columns that do not fit the panel width. An 800-pixel panel with 75-pixel
			// tiles (80 with spacing) fits 10, so 20 - 10 = 10; the result feeds the recipe
			// scroller's size arguments.
			int overflowColumns = recipeColumns - panelWidth / (Hud.SlotFrames[0].TileWidth() + 5);
			recipeScroller.SetupAndLog(centerX - panelWidth / 2 + 10, centerY - panelHeight / 2 + Fonts.HeaderFont.LineHeight() + Hud.SlotFrames[0].TileHeight() + 32, Hud.SlotFrames[0].TileWidth() + 5, Hud.SlotFrames[0].TileHeight() + 5, panelWidth * 2, (Hud.SlotFrames[0].TileHeight() + 5) * 2, panelWidth * 2 - (Hud.SlotFrames[0].TileHeight() + 5) * overflowColumns + (Hud.SlotFrames[0].TileHeight() + 5) / 2 * overflowColumns - (Hud.SlotFrames[0].TileHeight() + 5) / 4, Hud.SlotFrames[0].TileHeight() * 2, Events.Recipes.GetCount());
		}

		/// <summary>
		/// Rebuilds slotButtons from scratch and skips empty slots. Each button starts with
		/// DiscardSlotHandler and a cleared collectReady flag.
		/// </summary>
		public void SetSlots(ObjectList slotList)
		{
			slots = slotList;
			slotButtons = new ObjectList();
			for (int i = 0; i < slotList.GetCount(); i++)
			{
				SlotData slot = (SlotData)slotList.GetAt(i);
				if (slot.RecipeId != -1)
				{
					slotButtons.Add(new SlotButton(StringTable.SlotButtonLabel, new DiscardSlotHandler(slot.RecipeId), slot));
				}
			}
		}

		/// <summary>
		/// Writes a fresh SlotData at slotIndex, replacing any earlier job, and then rebuilds the
		/// buttons. With recipeId -1 this empties the slot.
		/// </summary>
		public void AddToQueue(sbyte slotIndex, short recipeId, int seconds)
		{
			SlotData slot = new SlotData(recipeId, seconds);
			slots.SetAt(slot, slotIndex);
			SetSlots(slots);
			// Re-running SelectSlot points ItemDown/ItemUp at the newly built buttons instead of
			// the discarded ones. It also repeats SelectSlot's request for slot details when the
			// slot is running.
			if (selectedIndex != -1)
			{
				SelectSlot(selectedIndex);
			}
			if (recipeId != -1)
			{
				// The notification fires after the given seconds and is keyed by recipe id.
				// CompleteQueued hides it by that same key, so two slots running one recipe share
				// a key.
				NotificationService.GetInstance().Show(slot.RecipeId, new TimeSpan(0, 0, seconds), StringResources.GetNotificationTitle(), StringTable.CraftReadyPrefix + StringResources.GetString78() + Events.FindRecipe((short)slot.RecipeId).Name + StringResources.GetString78() + StringTable.ReadyText.ToLower());
				hasPendingJob = true;
			}
		}

		/// <summary>
		/// Empties the slot through AddToQueue with -1 and plays an effect with the result item's
		/// icon. It then credits the finished craft to each checklist row with the same item id,
		/// never above required.
		/// </summary>
		public void CompleteQueued(sbyte slotIndex, short recipeId)
		{
			AddToQueue(slotIndex, -1, 0);
			GameScreen.AddEffectWithSprite(0, TownScreen.reserveCount, TownScreen.reserveLimit - 50, -1, Events.GetItemIcon(TownScreen.FindItemDef(Events.FindRecipe(recipeId).Y).ImageId).Image, -1);
			PacketSender3.GetInstance().SendCode70();
			for (int i = 0; i < ingredients.GetCount(); i++)
			{
				IngredientRow row = (IngredientRow)ingredients.GetAt(i);
				if (row.ItemId == recipeId && row.owned < row.required)
				{
					row.owned++;
				}
			}
			// AddToQueue has just rebuilt slotButtons, so zero buttons means no slot holds a job.
			if (slotButtons.GetCount() == 0)
			{
				hasPendingJob = false;
			}
			NotificationService.GetInstance().Hide(recipeId);
		}

		/// <summary>
		/// slotIndex is ignored; the value applies to whichever slot the progress view shows.
		/// </summary>
		public void SetDisplayedAmount(sbyte slotIndex, int amount)
		{
			displayedAmount = amount;
		}

		/// <summary>
		/// Draws the underlying screen first, then the frame, the slot row and one of the three
		/// lower views. base.Draw runs last, so the action buttons appear on top.
		/// </summary>
		public override void Draw(GuiPainter painter)
		{
			if (previousScreen != null)
			{
				previousScreen.Draw(painter);
			}
			painter.ResetState();
			GameScreen.Backdrop.DrawFrame(painter, centerX - panelWidth / 2, centerY - panelHeight / 2, panelWidth, panelHeight, -1, false);
			Fonts.HeaderFont.DrawString(painter, StringTable.PanelTitle, centerX, centerY - panelHeight / 2 + 10, 2);
			GameScreen.Backdrop.DrawInset(painter, centerX - panelWidth / 2 + 10, centerY - panelHeight / 2 + Fonts.HeaderFont.LineHeight() + 10, panelWidth - 20, Hud.SlotFrames[0].TileHeight() + 10);
			// Counts the empty slots seen so far, so slot i maps to its compacted button. Slots
			// [A, empty, B] give buttons [A, B]; at i = 2, skipped is 1, so button 1 (B) is used.
			int skipped = 0;
			// Clips to the slot inset and shifts left by the scroller's offset, so slots beyond
			// the panel width can be scrolled into view.
			painter.SetClip(centerX - panelWidth / 2 + 15, centerY - panelHeight / 2 + Fonts.HeaderFont.LineHeight() + 10, panelWidth - 30, Hud.SlotFrames[0].TileHeight() + 10);
			painter.Translate(-slotScroller.AltVerticalScroll, 0);
			for (int i = 0; i < slotCount; i++)
			{
				if (i == selectedIndex)
				{
					painter.DrawImageTopLeft(Hud.SlotFrames[1], centerX - panelWidth / 2 + 10 + 5 + (Hud.SlotFrames[0].TileWidth() + 4) * i, centerY - panelHeight / 2 + Fonts.HeaderFont.LineHeight() + 10 + 5);
				}
				else
				{
					painter.DrawImageTopLeft(Hud.SlotFrames[0], centerX - panelWidth / 2 + 10 + 5 + (Hud.SlotFrames[0].TileWidth() + 4) * i, centerY - panelHeight / 2 + Fonts.HeaderFont.LineHeight() + 10 + 5);
				}
				if (i < unlockedSlots)
				{
					// slotButtons stays null until SetSlots has run.
					if (slotButtons != null)
					{
						if (i < slots.GetCount() && ((SlotData)slots.GetAt(i)).RecipeId != -1)
						{
							((DrawCommand)slotButtons.GetAt(i - skipped)).Render(painter, centerX - panelWidth / 2 + 10 + 5 + (Hud.SlotFrames[0].TileWidth() + 4) * i, centerY - panelHeight / 2 + Fonts.HeaderFont.LineHeight() + 10 + 5);
						}
						else
						{
							skipped++;
						}
					}
				}
				else if (i >= unlockedSlots)
				{
					painter.DrawImageTopLeft(lockIcon, centerX - panelWidth / 2 + 10 + 5 + (Hud.SlotFrames[0].TileWidth() + 4) * i + Hud.SlotFrames[0].TileWidth() / 2 - lockIcon.TileWidth() / 2, centerY - panelHeight / 2 + Fonts.HeaderFont.LineHeight() + 10 + 5 + Hud.SlotFrames[0].TileHeight() / 2 - lockIcon.TileHeight() / 2);
				}
			}
			painter.ResetState();
			painter.SetColor(12311540);
			// Divider line between the slot row and the lower area.
			painter.DrawSolidRect(centerX - panelWidth / 2 + 10, centerY - panelHeight / 2 + Fonts.HeaderFont.LineHeight() + 10 + 5 + Hud.SlotFrames[0].TileHeight() + 5 + 5, panelWidth - 20, 2f);
			if (showRecipes)
			{
				// Details appear only for a highlighted recipe that passes the same Height gate as
				// the grid and SetIndex, so a recipe hidden for this slot cannot be inspected.
				if (Index != -1 && Index < Events.Recipes.GetCount() && ((ObjectData)Events.Recipes.GetAt(Index)).Height - 1 <= selectedIndex)
				{
					ObjectData recipe = (ObjectData)Events.Recipes.GetAt(Index);
					Item item = TownScreen.FindItemDef((int)recipe.Y);
					GameScreen.Backdrop.DrawInfoPanel(painter, centerX - panelWidth / 2 + 15, centerY + panelHeight / 2 - panelHeight * 9 / 40 - 15, panelWidth / 3, panelHeight * 9 / 40);
					int infoTop = centerY + panelHeight / 2 - panelHeight * 9 / 40 - 15;
					Fonts.NameFont.DrawString(painter, recipe.Name, centerX - panelWidth / 2 + 30, infoTop + 5, 0);
					Fonts.LabelFont.DrawString(painter, StringTable.CraftTimeLabel, centerX - panelWidth / 2 + 30, infoTop + 5 + Fonts.NameFont.LineHeight(), 0);
					// recipe.Width is shown as the craft time with TimeUnit appended. Below it,
					// item.Cols is drawn as the cost, followed by the currency icon.
					Fonts.ValueFont.DrawString(painter, recipe.Width + StringResources.GetString78() + StringTable.TimeUnit, centerX - panelWidth / 2 + 30 + Fonts.LabelFont.MeasureWidth(StringTable.CraftTimeLabel), infoTop + 5 + Fonts.NameFont.LineHeight(), 0);
					Fonts.LabelFont.DrawString(painter, StringTable.CostLabel, centerX - panelWidth / 2 + 30, infoTop + 5 + Fonts.NameFont.LineHeight() + Fonts.LabelFont.LineHeight() + 1 + PlayerStore.GetInstance().CurrencyIcon.TileHeight() / 2 - Fonts.SmallFont.LineHeight() / 2, 0);
					Fonts.SmallFont.DrawString(painter, item.Cols + "", centerX - panelWidth / 2 + 30 + Fonts.LabelFont.MeasureWidth(StringTable.CostLabel), infoTop + 5 + Fonts.NameFont.LineHeight() + Fonts.LabelFont.LineHeight() + 1 + PlayerStore.GetInstance().CurrencyIcon.TileHeight() / 2 - Fonts.SmallFont.LineHeight() / 2, 0);
					painter.DrawImageAt(PlayerStore.GetInstance().CurrencyIcon, centerX - panelWidth / 2 + 30 + Fonts.LabelFont.MeasureWidth(StringTable.CostLabel + StringResources.GetString78()) + Fonts.SmallFont.MeasureWidth(item.Cols + StringResources.GetString78()), infoTop + 5 + Fonts.NameFont.LineHeight() + Fonts.LabelFont.LineHeight() + 1, 0);
					// The strip runs from one third across the panel to just left of the right
					// button area (ListMenu.reserveA). The same width is split evenly among the
					// ingredients below.
					painter.DrawTextureFlippedInt(ingredientBackground, centerX - panelWidth / 2 + 30 + panelWidth / 3, centerY + panelHeight / 2 - panelHeight * 9 / 40 - 15, centerX + panelWidth / 2 - ListMenu.reserveA / 2 - 10 - (centerX - panelWidth / 2 + 30 + panelWidth / 3) - ListMenu.reserveA / 2 - 10, panelHeight * 9 / 40, 0);
					for (int j = 0; j < recipe.Frames.Length; j++)
					{
						Template stock = null;
						// A 300-pixel strip with 3 ingredients gives 100-pixel columns, with icons
						// centred 50, 150 and 250 pixels from the strip's start.
						int columnWidth = (centerX + panelWidth / 2 - ListMenu.reserveA / 2 - 10 - (centerX - panelWidth / 2 + 30 + panelWidth / 3) - ListMenu.reserveA / 2 - 10) / recipe.Frames.Length;
						int firstX = centerX - panelWidth / 2 + 30 + panelWidth / 3 + columnWidth / 2;
						int iconY = centerY + panelHeight / 2 - panelHeight * 9 / 40 + 5;
						if (recipe.Frames[j] < 50)
						{
							stock = TownScreen.FindShopById(recipe.Frames[j]);
							FrameSequence sequence = Events.FindFrameSequence(recipe.Frames[j]);
							if (sequence != null)
							{
								sequence.Draw(painter, 7, firstX + columnWidth * j, iconY, 3);
							}
						}
						else if (recipe.Frames[j] < 100)
						{
							stock = TownScreen.FindShopById(recipe.Frames[j]);
							UnitTypeData unitType = Events.FindUnitType(recipe.Frames[j]);
							if (unitType != null)
							{
								ItemCatalog.DrawUnitIcon(painter, unitType.PrimaryTarget, firstX + columnWidth * j, iconY, 3);
							}
						}
						else
						{
							stock = TownScreen.FindStockById(recipe.Frames[j]);
							Item ingredientItem = TownScreen.FindItemDef(recipe.Frames[j]);
							if (ingredientItem != null)
							{
								Events.DrawItemIcon(painter, ingredientItem.ImageId, firstX + columnWidth * j, iconY, 3);
							}
						}
						Fonts font = Fonts.SmallFont;
						// Quantities the player cannot cover are drawn in WarningFont. This is the
						// same test CraftHandler runs before sending.
						if (stock == null || stock.Value < recipe.FrameTimes[j])
						{
							font = Fonts.WarningFont;
						}
						font.DrawString(painter, recipe.FrameTimes[j] + "", firstX + columnWidth * j, iconY + 10, 2);
					}
				}
				painter.ResetState();
				painter.SetClip(centerX - panelWidth / 2 + 10, centerY - panelHeight / 2 + Fonts.HeaderFont.LineHeight() + Hud.SlotFrames[0].TileHeight() + 32, panelWidth - 20, Hud.SlotFrames[0].TileHeight() * 2 + 15);
				painter.Translate(-recipeScroller.AltVerticalScroll, 0);
				// A cell's recipe index is row * recipeColumns + column, so with 20 columns the
				// second row starts at recipe 20.
				for (int gridRow = 0; gridRow < 2; gridRow++)
				{
					for (int gridColumn = 0; gridColumn < recipeColumns; gridColumn++)
					{
						int cellX = centerX - panelWidth / 2 + 10 + 5 + (Hud.SlotFrames[0].TileWidth() + 5) * gridColumn - recipeScroller.AltVerticalTarget;
						int cellY = centerY - panelHeight / 2 + Fonts.HeaderFont.LineHeight() + Hud.SlotFrames[0].TileHeight() + 32 + (Hud.SlotFrames[0].TileHeight() + 5) * gridRow;
						if (gridRow * recipeColumns + gridColumn == Index)
						{
							painter.DrawImageAt(Hud.SlotFrames[1], cellX, cellY, 0);
						}
						else
						{
							painter.DrawImageAt(Hud.SlotFrames[0], cellX, cellY, 0);
						}
						// Every cell draws a frame, but a recipe's button is drawn only if the
						// recipe exists and passes the Height gate. For example, Height 3 needs
						// selectedIndex 2 or higher.
						if (gridColumn + gridRow * recipeColumns < recipeButtons.GetCount() && selectedIndex >= ((ObjectData)Events.Recipes.GetAt(gridColumn + gridRow * recipeColumns)).Height - 1)
						{
							((DrawCommand)recipeButtons.GetAt(gridColumn + gridRow * recipeColumns)).Render(painter, cellX, cellY);
						}
					}
				}
			}
			else if (showProgress)
			{
				// Returns before base.Draw when the selected slot is empty, so no action buttons
				// are drawn that frame.
				SlotData slot = (SlotData)slots.GetAt(selectedIndex);
				if ((short)slot.RecipeId == -1)
				{
					return;
				}
				ObjectData recipe = Events.FindRecipe((short)slot.RecipeId);
				Item item = TownScreen.FindItemDef((int)recipe.Y);
				Fonts.NameFont.DrawString(painter, recipe.Name, centerX, centerY - (Hud.SlotFrames[0].TileHeight() - 5) / 2, 2);
				Events.DrawItemIcon(painter, item.ImageId, centerX, centerY + (Hud.SlotFrames[0].TileHeight() - 5) / 2, 3);
				if (!slot.IsComplete)
				{
					progressSheet.DrawTile(progressFrame, centerX, centerY + 50, 3, painter);
				}
				else
				{
					painter.DrawImageAt(doneIcon, centerX, centerY + 50 + 9, 3);
				}
				// Advances the spinner by one frame once more than 100 GetTicks units have passed,
				// wrapping to 0 after the last tile. Because this runs in Draw, the spinner moves
				// only while this view is drawn.
				if (GameScreen.GetTicks() - lastFrameTick > 100)
				{
					lastFrameTick = GameScreen.GetTicks();
					progressFrame++;
					if (progressFrame >= progressSheet.TileCount)
					{
						progressFrame = 0;
					}
				}
				// The badge is positioned relative to ItemDown, which SelectSlot set to the slot's
				// button when it entered this view.
				if (displayedAmount != -1)
				{
					Fonts.SmallFont.DrawString(painter, displayedAmount + "", ItemDown.OffsetX - PlayerStore.GetInstance().BadgeIcon.TileWidth() / 2, ItemDown.OffsetY - ListMenu.reserveB + 3, 1);
					painter.DrawImageTopLeft(PlayerStore.GetInstance().BadgeIcon, ItemDown.OffsetX - PlayerStore.GetInstance().BadgeIcon.TileWidth() / 2, ItemDown.OffsetY - ListMenu.reserveB);
				}
			}
			else
			{
				// With all slots unlocked, the last hint is used. With four or more unlocked, the
				// middle hint is used unless hideLocked is set without showAdvanced. Otherwise the
				// first hint is used.
				string[] lines;
				if (unlockedSlots >= fullUnlockCount)
				{
					lines = Fonts.LabelFont.WrapLines(hintTexts[2], panelWidth - 35);
				}
				else if (unlockedSlots >= 4 && !hideLocked)
				{
					lines = Fonts.LabelFont.WrapLines(hintTexts[1], panelWidth - 35);
				}
				else if (showAdvanced && unlockedSlots >= 4)
				{
					lines = Fonts.LabelFont.WrapLines(hintTexts[1], panelWidth - 35);
				}
				else
				{
					lines = Fonts.LabelFont.WrapLines(hintTexts[0], panelWidth - 35);
				}
				for (int line = 0; line < lines.Length; line++)
				{
					Fonts lineFont = null;
					// HintFont is used only while fewer than four slots are unlocked and not all
					// of them are. Lines are spaced by HeaderFont's line height whichever font
					// draws them.
					lineFont = ((unlockedSlots < fullUnlockCount) ? ((unlockedSlots >= 4) ? Fonts.NameFont : Fonts.HintFont) : Fonts.NameFont);
					lineFont.DrawString(painter, lines[line], centerX - panelWidth / 2 + 15, centerY - panelHeight / 2 + Fonts.HeaderFont.LineHeight() + 10 + 5 + Hud.SlotFrames[0].TileHeight() + 5 + 5 + 2 + Fonts.HeaderFont.LineHeight() * line, 0);
				}
				int satisfiedCount = 0;
				// Height left for the checklist below the hint lines. Rows are spread evenly
				// across it: listHeight 200 with 4 rows gives 50 pixels per row.
				int listHeight = panelHeight - (centerY - Hud.SlotSize + Hud.SlotSize * (ingredientRowOffset - 1) + lines.Length * Fonts.HintFont.LineHeight());
				if (unlockedSlots >= fullUnlockCount)
				{
					// ItemDown is reassigned or cleared on every frame in this view, so any button
					// set earlier is replaced.
					ItemDown = null;
				}
				else if (unlockedSlots < 4)
				{
					for (int rowIndex = 0; rowIndex < ingredients.GetCount(); rowIndex++)
					{
						IngredientRow row = (IngredientRow)ingredients.GetAt(rowIndex);
						row.Draw(painter, centerX - panelWidth / 2 + 30, panelHeight - listHeight + 20 + rowIndex * (listHeight / ingredients.GetCount()));
						if (row.IsSatisfied)
						{
							satisfiedCount++;
						}
					}
					// With an empty checklist both counts are 0, so the highlight and the unlock
					// button appear straight away.
					if (satisfiedCount == ingredients.GetCount())
					{
						GameScreen.Backdrop.DrawHighlight(painter, centerX - panelWidth / 2 + 10, centerY - panelHeight / 2 + Fonts.HeaderFont.LineHeight() + 10 + 5 + Hud.SlotFrames[0].TileHeight() + 5 + 5 + 2, panelWidth - 20, centerY + panelHeight / 2 - (centerY - panelHeight / 2 + Fonts.HeaderFont.LineHeight() + 10 + 5 + Hud.SlotFrames[0].TileHeight() + 20 + 2));
						ItemDown = new DrawCommand(StringTable.UnlockLabel, new ConfirmAction());
						ItemDown.OffsetX = centerX;
						ItemDown.OffsetY = centerY - Hud.SlotSize - 10 + (centerY + panelHeight / 2 - (centerY - Hud.SlotSize)) / 2;
					}
				}
				else
				{
					// With four or more slots unlocked, the ClearAllHandler button appears only
					// when showAdvanced is on and hideLocked is off. With hideLocked set, the
					// checklist is drawn instead, and a complete checklist offers the
					// ConfirmAction button.
					if (showAdvanced && !hideLocked)
					{
						ItemDown = new DrawCommand(StringTable.UnlockLabel, new ClearAllHandler());
						ItemDown.OffsetX = centerX;
						ItemDown.OffsetY = centerY - Hud.SlotSize - 10 + (centerY + panelHeight / 2 - (centerY - Hud.SlotSize)) / 2;
					}
					else
					{
						ItemDown = null;
					}
					if (hideLocked)
					{
						for (int rowIndex = 0; rowIndex < ingredients.GetCount(); rowIndex++)
						{
							IngredientRow row = (IngredientRow)ingredients.GetAt(rowIndex);
							row.Draw(painter, centerX - panelWidth / 2 + 30, panelHeight - listHeight + 20 + rowIndex * (listHeight / ingredients.GetCount()));
							if (row.IsSatisfied)
							{
								satisfiedCount++;
							}
						}
						if (satisfiedCount == ingredients.GetCount())
						{
							GameScreen.Backdrop.DrawHighlight(painter, centerX - panelWidth / 2 + 10, centerY - panelHeight / 2 + Fonts.HeaderFont.LineHeight() + 10 + 5 + Hud.SlotFrames[0].TileHeight() + 5 + 5 + 2, panelWidth - 20, centerY + panelHeight / 2 - (centerY - panelHeight / 2 + Fonts.HeaderFont.LineHeight() + 10 + 5 + Hud.SlotFrames[0].TileHeight() + 20 + 2));
							ItemDown = new DrawCommand(StringTable.UnlockLabel, new ConfirmAction());
							ItemDown.OffsetX = centerX;
							ItemDown.OffsetY = centerY - Hud.SlotSize - 10 + (centerY + panelHeight / 2 - (centerY - Hud.SlotSize)) / 2;
						}
					}
				}
			}
			base.Draw(painter);
		}

		public void SetFilters(bool hide, bool advanced)
		{
			hideLocked = hide;
			showAdvanced = advanced;
		}

		/// <summary>
		/// Same as SetFilters(true, false): the checklist path, with no ClearAllHandler button.
		/// </summary>
		public void ShowBasicOnly()
		{
			hideLocked = true;
			showAdvanced = false;
		}

		/// <summary>
		/// Keeps the underlying screen running and eases both scrollers. Any open modal turns off
		/// input handling in Tick.
		/// </summary>
		public override void Update2()
		{
			if (previousScreen != null)
			{
				previousScreen.Update2();
			}
			slotScroller.AnimateAlt();
			recipeScroller.AnimateAlt();
			if (GameScreen.ActiveModal != null)
			{
				isActive = false;
			}
		}

		public override void Tick()
		{
			// While inactive, a new touch only reactivates the panel. That touch is consumed here
			// and is not handled as a tap.
			if (!isActive)
			{
				if (GameScreen.IsTouchActive)
				{
					isActive = true;
				}
				return;
			}
			slotScroller.UpdateAlt();
			recipeScroller.UpdateAlt();
			if (GameScreen.IsTouchActive)
			{
				// IsLocked routes taps: a touch in the slot row sends them to the slots, and a
				// touch in the recipe grid sends them to the recipes. A touch anywhere else keeps
				// the previous choice.
				if (GameScreen.PointInRectInt(centerX - panelWidth / 2 + 10, centerY - panelHeight / 2 + Fonts.HeaderFont.LineHeight() + 10 + 5, panelWidth - 20, Hud.SlotFrames[0].TileHeight()))
				{
					IsLocked = true;
				}
				else if (GameScreen.PointInRectInt(centerX - panelWidth / 2 + 10, centerY - panelHeight / 2 + Fonts.HeaderFont.LineHeight() + Hud.SlotFrames[0].TileHeight() + 32, panelWidth - 20, Hud.SlotFrames[0].TileHeight() * 2 + 15))
				{
					IsLocked = false;
				}
			}
			if (IsLocked)
			{
				for (int i = 0; i < slotCount; i++)
				{
					// Hit rectangles are offset by the slot scroller's target, so taps follow the
					// scrolled row.
					int slotX = centerX - panelWidth / 2 + 10 + 5 + (Hud.SlotFrames[0].TileWidth() + 5) * i - slotScroller.AltVerticalTarget;
					int slotY = centerY - panelHeight / 2 + Fonts.HeaderFont.LineHeight() + 10 + 5;
					if (GameScreen.PointInRectInt(slotX, slotY, Hud.SlotFrames[0].TileWidth(), Hud.SlotFrames[0].TileHeight()))
					{
						SelectSlot(i);
					}
				}
			}
			else
			{
				for (int gridRow = 0; gridRow < 2; gridRow++)
				{
					for (int gridColumn = 0; gridColumn < recipeColumns; gridColumn++)
					{
						int cellX = centerX - panelWidth / 2 + 10 + 5 + (Hud.SlotFrames[0].TileWidth() + 5) * gridColumn - recipeScroller.AltVerticalTarget * 2;
						int cellY = centerY - panelHeight / 2 + Fonts.HeaderFont.LineHeight() + Hud.SlotFrames[0].TileHeight() + 32 + (Hud.SlotFrames[0].TileHeight() + 5) * gridRow;
						if (GameScreen.PointInRectInt(cellX, cellY, Hud.SlotFrames[0].TileWidth(), Hud.SlotFrames[0].TileHeight()))
						{
							// The cell number is passed even when no recipe sits there; SetIndex
							// and Draw check it against the recipe count.
							SetIndex(gridColumn + gridRow * recipeColumns, false);
						}
					}
				}
			}
			// Dragging hands input routing back to the recipe grid.
			if (GameScreen.IsDragging)
			{
				IsLocked = false;
			}
			// A tap outside the panel that moved less than 5 pixels horizontally closes it. The
			// touch is cleared and IsDragging is set, so the check below calls Update, and through
			// it OnClose, in the same frame.
			if (GameScreen.IsTouchActive && Mathf.Abs(GameScreen.PointerStartX - GameScreen.PointerX) < 5 && !GameScreen.IsPointInRectInt(centerX - panelWidth / 2, centerY - panelHeight / 2, panelWidth, panelHeight))
			{
				closeRequested = true;
				GameScreen.IsTouchActive = false;
				GameScreen.IsDragging = true;
			}
			if (closeRequested && GameScreen.IsDragging)
			{
				Update();
				closeRequested = false;
			}
			base.Tick();
		}

		/// <summary>
		/// Picks the lower view for the given slot. A slot past the unlocked ones shows hints, and
		/// a running job shows progress. A finished job is collected at once while the recipe view
		/// stays, and an empty slot shows recipes.
		/// </summary>
		public void SelectSlot(int index)
		{
			selectedIndex = index;
			showProgress = false;
			showRecipes = true;
			if (index >= unlockedSlots)
			{
				showRecipes = false;
			}
			int buttonIndex = -1;
			if (slotButtons != null && index < slots.GetCount())
			{
				SlotData slot = (SlotData)slots.GetAt(index);
				if (slot.RecipeId != -1)
				{
					if (!slot.IsComplete)
					{
						showProgress = true;
						showRecipes = false;
						displayedAmount = -1;
						// displayedAmount was just reset, so the badge stays hidden until
						// SetDisplayedAmount is called.
						PacketSender3.GetInstance().SendByteStatusCode91(0, (byte)index);
						// Finds this slot's button by recipe id. If two slots run the same recipe,
						// the last match wins.
						for (int i = 0; i < slotButtons.GetCount(); i++)
						{
							if (((SlotButton)slotButtons.GetAt(i)).SlotData.RecipeId == slot.RecipeId)
							{
								buttonIndex = i;
							}
						}
					}
					else
					{
						new CancelQueueHandler(slot).Execute();
					}
				}
			}
			if (showProgress)
			{
				// The slot's own button (discard, or collect once complete) goes left of centre
				// and a cancel button to its right, both near the panel's bottom edge.
				ItemDown = (DrawCommand)slotButtons.GetAt(buttonIndex);
				ItemDown.OffsetX = GameScreen.ScreenWidth / 2 - ListMenu.reserveA / 2 - 10;
				ItemDown.OffsetY = centerY + panelHeight / 2 - 10 - ListMenu.reserveB;
				ItemUp = new DrawCommand(StringTable.CancelLabel, new ConfirmCancelHandler(((SlotData)slots.GetAt(index)).RecipeId));
				ItemUp.OffsetX = GameScreen.ScreenWidth / 2 + ListMenu.reserveA / 2 + 10;
				ItemUp.OffsetY = centerY + panelHeight / 2 - 10 - ListMenu.reserveB;
			}
			else
			{
				ItemDown = null;
				ItemUp = null;
			}
			// Clearing Index drops any recipe highlight and its details when the slot changes.
			Index = -1;
		}

		/// <summary>
		/// Handled only in the recipe view. After the base call, a recipe that passes the Height
		/// gate for the selected slot makes its RecipeButton, whose callback is CraftHandler, the
		/// ItemDown button at the bottom right.
		/// </summary>
		public override void SetIndex(int index, bool flag)
		{
			if (!showProgress && showRecipes)
			{
				base.SetIndex(index, flag);
				ItemDown = null;
				ItemUp = null;
				if (Index != -1 && Index < recipeButtons.GetCount() && ((ObjectData)Events.Recipes.GetAt(Index)).Height - 1 <= selectedIndex)
				{
					ItemDown = (DrawCommand)recipeButtons.GetAt(Index);
					ItemDown.OffsetX = centerX + panelWidth / 2 - ListMenu.reserveA / 2 - 10;
					ItemDown.OffsetY = centerY + panelHeight / 2 - ListMenu.reserveB - panelHeight * 9 / 80;
				}
			}
		}

		/// <summary>
		/// Shows the underlying screen again and resets the selection and views. With selectedIndex
		/// at -1, CraftHandler refuses to craft until a slot is chosen again. Slot data and buttons
		/// are kept.
		/// </summary>
		public override void OnClose()
		{
			GameScreen.HudPanel.Stop();
			if (previousScreen != null)
			{
				previousScreen.Show();
			}
			selectedIndex = -1;
			ItemDown = (ItemUp = null);
			showRecipes = (showProgress = false);
			displayedAmount = -1;
		}

		/// <summary>
		/// Closing goes through here; Tick calls it for taps outside the panel.
		/// </summary>
		public override void Update()
		{
			OnClose();
		}
	}
}
