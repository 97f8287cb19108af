/*
 * Runs a modal trade panel opened for one box slot. It shows a two-row scrollable grid of items
 * built from a price table, plus two slider rows with numeric fields for amount and price.
 * SetPriceTable supplies TradeEntry rows, and Open builds the fields and grid, makes the panel
 * GameScreen.ActiveModal and selects the first item; after that, ItemBoxWindow.SetIndex forwards
 * grid choices to SelectItem. Tick moves values between the touch keyboard, the text fields and
 * the sliders, and QuantityInput clamps typed values. Confirming asks for confirmation and then
 * sends the slot, item id, amount and price through PacketSender3, while Update clears ActiveModal
 * and the grid.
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
	public class TradeWindow: PanelBase
	{
		public static TradeWindow Instance;

		private int centerX;

		private int centerY;

		private int width;

		private int height;

		private int selectedIndex;

		private int columns;

		/// <summary>
		/// Templates matched from priceTable; grid cell i shows entry i.
		/// </summary>
		private ObjectList entries = new ObjectList();

		/// <summary>
		/// TradeEntry rows, replaced as a whole by SetPriceTable.
		/// </summary>
		private ObjectList priceTable = new ObjectList();

		/// <summary>
		/// Upper limit on the amount, set to 1000 in Open.
		/// </summary>
		private int maxQuantity;

		/// <summary>
		/// Box slot index given to Open and sent with the purchase.
		/// </summary>
		private int slotIndex;

		/// <summary>
		/// Row labels. Their count sizes every parallel array below, where index 0 is the amount
		/// and index 1 is the price.
		/// </summary>
		private string[] labels = new string[]{StringTable.AmountLabel, StringTable.CapitalizeWord(StringTable.PriceLabel) + StringResources.GetString86()};

		/// <summary>
		/// Confirm texts: index 0 is used when amount times price is at least 20, and index 1
		/// otherwise.
		/// </summary>
		private string[] prompts = new string[]{StringTable.LargeTradePrompt, StringTable.TradePrompt};

		private int[] values;

		private int[] sliderPositions;

		private int[] sliderOffsets;

		private int[] maxValues;

		private int[] minValues;

		private TextField[] fields;

		/// <summary>
		/// Last touch keyboard text that Tick saw, so a value is parsed only when the text changes.
		/// </summary>
		private string keyboardText = StringResources.GetString5();

		public static TradeWindow GetInstance()
		{
			if (TradeWindow.Instance != null)
			{
				return TradeWindow.Instance;
			}
			TradeWindow.Instance = new TradeWindow();
			return TradeWindow.Instance;
		}

		public override void BuildLayout()
		{
		}

		/// <summary>
		/// SetPriceTable must be called first, because the grid is rebuilt from priceTable here.
		/// The amount starts capped at 1000 and the price at 30, and both have a minimum of 1.
		/// </summary>
		public void Open(int index)
		{
			this.InitLayout();
			this.slotIndex = index;
			this.values = new int[this.labels.Length];
			this.sliderPositions = new int[this.labels.Length];
			this.sliderOffsets = new int[this.labels.Length];
			this.maxValues = new int[this.labels.Length];
			this.fields = new TextField[this.labels.Length];
			this.maxValues[0] = this.maxQuantity = 1000;
			this.maxValues[1] = 30;
			this.minValues = new int[this.labels.Length];
			this.minValues[0] = 1;
			this.minValues[1] = 1;
			for (int i = 0; i < this.fields.Length; i++)
			{
				this.fields[i] = new TextField(StringResources.GetString5(), GameScreen.CurrentScene, new TradeWindow.SelectQuantityAction());
				this.fields[i].AllowSymbols = false;
				this.fields[i].IsEnabled = false;
				this.fields[i].IsLocked = true;
				this.fields[i].SetText("" + this.values[i]);
				this.fields[i].SetMode(TouchKeyboard.NumericMode);
			}
			this.fields[0].SetFocus(true);
			this.RebuildEntries();
			// Reset to -1 first because SelectItem ignores the index already selected. This lets
			// the first entry be selected, when there is one.
			this.selectedIndex = -1;
			GameScreen.ActiveModal = this;
			this.SelectItem(0, true);
		}

		public void SetPriceTable(ObjectList table)
		{
			this.priceTable = table;
		}

		/// <summary>
		/// Looks each entry up among shop templates, then among stock templates, and skips ids
		/// found in neither, so entries can be shorter than priceTable.
		/// </summary>
		private void RebuildEntries()
		{
			this.entries.Clear();
			for (int i = 0; i < this.priceTable.GetCount(); i++)
			{
				TradeWindow.TradeEntry entry = (TradeWindow.TradeEntry)this.priceTable.GetAt(i);
				Template template = TownScreen.FindShopById(entry.ItemId);
				if (template == null)
				{
					template = TownScreen.FindStockById(entry.ItemId);
				}
				if (template != null)
				{
					this.entries.Add(template);
				}
			}
			// Columns are half the entries rounded up, with a minimum of 5. For example, 7 entries
			// give 4, which is raised to 5, and 13 entries give 7.
			this.columns = this.entries.GetCount() / 2;
			if (this.entries.GetCount() % 2 != 0)
			{
				this.columns++;
			}
			if (this.columns < 5)
			{
				this.columns = 5;
			}
			GameScreen.HudPanel.Setup(this.centerX - this.width / 2 + 10, this.centerY - this.height / 2 + 10, Gameplay.Hud.SlotImages[0].TileWidth() + 5, Gameplay.Hud.SlotImages[0].TileHeight() + 5, this.columns * (Gameplay.Hud.SlotImages[0].TileWidth() + 5), (Gameplay.Hud.SlotImages[0].TileHeight() + 5) * 2, this.width - 20, Gameplay.Hud.SlotImages[0].TileHeight() * 2, this.entries.GetCount());
		}

		private void InitLayout()
		{
			this.centerX = GameScreen.ScreenWidth / 2;
			this.centerY = GameScreen.ViewHeight / 2;
			this.width = 256;
			this.height = 200;
			this.ItemDown = new DrawCommand(StringTable.ConfirmLabel, new TradeWindow.ConfirmPurchaseAction());
			this.ItemLeft = new DrawCommand(StringTable.CancelLabel, new TradeWindow.ExitTradeAction(false));
			this.ItemDown.OffsetX = this.centerX - this.width / 4;
			this.ItemDown.OffsetY = this.ItemLeft.OffsetY = this.centerY + this.height / 2 - Controller.Stage / 2;
			this.ItemLeft.OffsetX = this.centerX + this.width / 4;
		}

		/// <summary>
		/// Cells are laid out row by row, with columns cells in each of two rows; with 5 columns,
		/// cell 7 sits in column 2 of the second row. The grid shifts sideways by
		/// GridScroller.VerticalScroll.
		/// </summary>
		public override void Draw(GuiPainter painter)
		{
			GameScreen.BeginCameraTransform(painter);
			GameScreen.Backdrop.DrawDim(painter);
			GameScreen.Backdrop.DrawPanel(painter, this.centerX - this.width / 2, this.centerY - this.height / 2, this.width, this.height, -1, false);
			painter.SetClip(this.centerX - this.width / 2 + 10, this.centerY - this.height / 2 + 12, this.width - 20, 2 * (Gameplay.Hud.SlotImages[0].TileHeight() + 5));
			painter.Translate(-GridScroller.VerticalScroll, 0);
			for (int i = 0; i < 2 * this.columns; i++)
			{
				int x = this.centerX - this.width / 2 + 10 + 3 + (Gameplay.Hud.SlotImages[0].TileWidth() + 5) * (i % this.columns);
				int y = this.centerY - this.height / 2 + 12 + (Gameplay.Hud.SlotImages[0].TileHeight() + 5) * (i / this.columns);
				if (i == this.selectedIndex)
				{
					painter.DrawImageAt(Gameplay.Hud.SlotImages[1], (float)x, (float)y, 0);
				}
				else
				{
					painter.DrawImageAt(Gameplay.Hud.SlotImages[0], (float)x, (float)y, 0);
				}
				if (i < this.entries.GetCount())
				{
					Template template = (Template)this.entries.GetAt(i);
					if (template != null)
					{
						if ((int)template.Id < 50)
						{
							Events.GetEffect((int)template.Id).DrawIcon(painter, 7, x + Gameplay.Hud.SlotSize / 2, y + Gameplay.Hud.SlotSize / 2, 3);
						}
						else
						{
							UnitTypeData unitType = Events.GetUnitType((int)template.Id);
							if (unitType != null)
							{
								ItemCatalog.DrawIcon(painter, (int)unitType.PrimaryTarget, x + Gameplay.Hud.SlotSize / 2, y + Gameplay.Hud.SlotSize / 2, 3);
							}
							else
							{
								TownScreen.FindItemDef((int)template.Id).DrawIcon(painter, x + Gameplay.Hud.SlotSize / 2, y + Gameplay.Hud.SlotSize / 2, 0, 3);
							}
						}
					}
					// Shows the template's Value in the cell's top-right corner.
					Fonts.SmallFont.DrawString(painter, "" + template.Value, (float)(x - 6 + Gameplay.Hud.SlotSize), (float)(y + 3), 1);
				}
			}
			GameScreen.BeginCameraTransform(painter);
			// One label and one slider per row, with each row placed below the previous one.
			for (int j = 0; j < this.labels.Length; j++)
			{
				Fonts.LabelFont.DrawString(painter, this.labels[j], (float)(this.centerX - this.width / 2 + 20), (float)(this.centerY - this.height / 2 + 2 * (Gameplay.Hud.SlotImages[0].TileHeight() + 5) + 25 + j * (4 + SettingsPanel.GetInstance().valueFrame.TileHeight)), 0);
				SettingsPanel.GetInstance().DrawSlider(painter, GameScreen.CenterX + 25, this.centerY - this.height / 2 + 2 * (Gameplay.Hud.SlotImages[0].TileHeight() + 5) + 20 + j * (SettingsPanel.GetInstance().valueFrame.TileHeight + 5), 100, SettingsPanel.GetInstance().valueFrame.TileHeight, this.values[j], this.sliderPositions[j], this.sliderOffsets[j], ref this.fields[j]);
			}
			base.Draw(painter);
		}

		/// <summary>
		/// A touch start closes the keyboard, focuses the touched field and opens the numeric
		/// keyboard for it with an amount or price title; other fields lose focus.
		/// </summary>
		public override void Tick()
		{
			if (GameScreen.IsTouchBegan)
			{
				TouchKeyboard.Close();
				for (int i = 0; i < this.fields.Length; i++)
				{
					if (GameScreen.PointInRectInt(this.fields[i].PosX, this.fields[i].PosY, this.fields[i].Width, this.fields[i].Height))
					{
						this.fields[i].SetFocus(true);
						TouchKeyboard.Open((i != 0) ? StringTable.EnterPriceTitle : StringTable.EnterAmountTitle, TouchKeyboard.NumericMode, StringResources.GetString5(), new TradeWindow.QuantityInput(i), false);
					}
					else
					{
						this.fields[i].SetFocus(false);
					}
				}
			}
			// Sliders read and write each row's value, position and offset by reference, within
			// that row's minimum and maximum.
			for (int j = 0; j < this.labels.Length; j++)
			{
				SettingsPanel.GetInstance().UpdateSlider(GameScreen.CenterX + 25, this.centerY - this.height / 2 + 2 * (Gameplay.Hud.SlotImages[0].TileHeight() + 5) + 20 + j * (SettingsPanel.GetInstance().valueFrame.TileHeight + 5), 100, SettingsPanel.GetInstance().valueFrame.TileHeight, this.maxValues[j], this.minValues[j], ref this.sliderPositions[j], ref this.sliderOffsets[j], ref this.values[j], ref this.fields[j]);
			}
			for (int k = 0; k < this.fields.Length; k++)
			{
				// New keyboard text is copied into the focused field's value as soon as it parses
				// as an integer, and text that doesn't parse leaves the value unchanged. No
				// clamping happens on this path.
				if (TouchKeyboard.Keyboard != null && this.fields[k].IsFocused() && !TouchKeyboard.Keyboard.text.Equals(this.keyboardText))
				{
					this.keyboardText = TouchKeyboard.Keyboard.text;
					int typed;
					if (Int32.TryParse(this.keyboardText, out typed))
					{
						this.values[k] = typed;
					}
					this.fields[k].Update();
				}
			}
			base.Tick();
			GameScreen.HudPanel.Update();
		}

		/// <summary>
		/// Ignores repeats, -1, unconfirmed picks and indexes beyond the grid. The amount limit
		/// becomes the smaller of the item's Value and maxQuantity, so a Value of 250 gives 250 and
		/// 5000 gives 1000. The price limit becomes the table's Price, the price value becomes its
		/// Quantity, and the amount restarts at 0.
		/// </summary>
		public void SelectItem(int index, bool confirmed)
		{
			if (index == this.selectedIndex || index == -1 || !confirmed || index >= this.entries.GetCount())
			{
				return;
			}
			this.selectedIndex = index;
			Template template = (Template)this.entries.GetAt(this.selectedIndex);
			if (template.Value < this.maxQuantity)
			{
				this.maxValues[0] = template.Value;
			}
			else
			{
				this.maxValues[0] = this.maxQuantity;
			}
			this.maxValues[1] = this.GetPrice(template.Id);
			this.values[0] = 0;
			this.values[1] = this.GetQuantity(template.Id);
		}

		/// <summary>
		/// Returns the Price of the first row with that id, or 0 when no row matches.
		/// </summary>
		public int GetPrice(int itemId)
		{
			for (int i = 0; i < this.priceTable.GetCount(); i++)
			{
				TradeWindow.TradeEntry entry = (TradeWindow.TradeEntry)this.priceTable.GetAt(i);
				if (entry.ItemId == itemId)
				{
					return entry.Price;
				}
			}
			return 0;
		}

		/// <summary>
		/// Returns the Quantity of the first row with that id, or 0 when no row matches.
		/// </summary>
		public int GetQuantity(int itemId)
		{
			for (int i = 0; i < this.priceTable.GetCount(); i++)
			{
				TradeWindow.TradeEntry entry = (TradeWindow.TradeEntry)this.priceTable.GetAt(i);
				if (entry.ItemId == itemId)
				{
					return entry.Quantity;
				}
			}
			return 0;
		}

		/// <summary>
		/// Closes the panel by clearing ActiveModal, so ItemBoxWindow handles selections again.
		/// </summary>
		public override void Update()
		{
			GameScreen.ActiveModal = null;
			this.entries.Clear();
		}

		/// <summary>
		/// Passes the key to each focused field. Key code -5 also runs the field's OnChanged
		/// action, which is SelectQuantityAction for the fields built in Open.
		/// </summary>
		public override void OnKey(int key)
		{
			base.OnKey(key);
			for (int i = 0; i < this.fields.Length; i++)
			{
				if (this.fields[i].IsFocused())
				{
					this.fields[i].HandleKey(key);
					if (key == -5)
					{
						this.fields[i].OnChanged.Execute();
					}
				}
			}
		}

		private class ConfirmPurchaseAction: IResettable
		{
			public void Execute()
			{
				string text = StringResources.GetString5();
				// For example, an amount of 3 and a price of 7 give 21, which selects the
				// large-trade prompt.
				if (TradeWindow.GetInstance().values[0] * TradeWindow.GetInstance().values[1] >= 20)
				{
					text = TradeWindow.GetInstance().prompts[0];
				}
				else
				{
					text = TradeWindow.GetInstance().prompts[1];
				}
				if (TradeWindow.GetInstance().selectedIndex != -1 && TradeWindow.GetInstance().selectedIndex < TradeWindow.GetInstance().entries.GetCount())
				{
					GameScreen.MessageBox.ShowConfirm(text, new DrawCommand(StringTable.ConfirmLabel, new TradeWindow.PurchaseAction()), new DrawCommand(StringTable.CancelLabel, new TradeWindow.ExitTradeAction(false)));
					return;
				}
				// Without a valid selection, a notice is shown whose action makes this panel the
				// active modal again.
				GameScreen.ShowDialog(StringTable.SelectItemFirst, new TradeWindow.ExitTradeAction(true));
			}
		}

		private class PurchaseAction: IResettable
		{
			public void Execute()
			{
				// The slot index is narrowed to sbyte before sending.
				PacketSender3.GetInstance().SendQuadCode103((sbyte)TradeWindow.GetInstance().slotIndex, ((Template)TradeWindow.GetInstance().entries.GetAt(TradeWindow.GetInstance().selectedIndex)).Id, TradeWindow.GetInstance().values[0], TradeWindow.GetInstance().values[1]);
			}
		}

		/// <summary>
		/// Closes the keyboard and unfocuses every field. When reopen is set, it first restores
		/// this panel as ActiveModal.
		/// </summary>
		private class ExitTradeAction: IResettable
		{
			private bool reopen;

			public ExitTradeAction(bool reopenWindow = false)
			{
				this.reopen = reopenWindow;
			}

			public void Execute()
			{
				if (this.reopen)
				{
					GameScreen.ActiveModal = TradeWindow.GetInstance();
				}
				TouchKeyboard.Close();
				for (int i = 0; i < TradeWindow.GetInstance().fields.Length; i++)
				{
					TradeWindow.GetInstance().fields[i].SetFocus(false);
				}
			}
		}

		/// <summary>
		/// Applies the focused field's text through QuantityInput, then closes the keyboard and
		/// unfocuses all fields. It expects one field to be focused, and if several are focused the
		/// last one wins.
		/// </summary>
		public class SelectQuantityAction: IResettable
		{
			public void Execute()
			{
				TextField field = null;
				int index = -1;
				for (int i = 0; i < TradeWindow.GetInstance().fields.Length; i++)
				{
					if (TradeWindow.GetInstance().fields[i].IsFocused())
					{
						field = TradeWindow.GetInstance().fields[i];
						index = i;
					}
				}
				new TradeWindow.QuantityInput(index).Invoke(field.GetText());
				TouchKeyboard.Close();
				for (int j = 0; j < TradeWindow.GetInstance().fields.Length; j++)
				{
					TradeWindow.GetInstance().fields[j].SetFocus(false);
				}
			}
		}

		/// <summary>
		/// Stores the parsed text for one row, clamped into 1 to maxValues. With a price limit of
		/// 30, 45 becomes 30 and 0 becomes 1. Text equal to GetString5 is ignored, and other
		/// non-numeric text makes Int32.Parse throw.
		/// </summary>
		public class QuantityInput: IMessageSink
		{
			private int index;

			public QuantityInput(int fieldIndex)
			{
				this.index = fieldIndex;
			}

			public void Invoke(string text)
			{
				if (text.Equals(StringResources.GetString5()))
				{
					return;
				}
				TradeWindow.GetInstance().values[this.index] = Int32.Parse(text);
				if (TradeWindow.GetInstance().values[this.index] > TradeWindow.GetInstance().maxValues[this.index])
				{
					TradeWindow.GetInstance().values[this.index] = TradeWindow.GetInstance().maxValues[this.index];
				}
				if (TradeWindow.GetInstance().values[this.index] < 1)
				{
					TradeWindow.GetInstance().values[this.index] = 1;
				}
			}
		}

		/// <summary>
		/// One row of the price table. SelectItem uses Price as the price slider's limit and
		/// Quantity as its starting value.
		/// </summary>
		public class TradeEntry
		{
			public int ItemId;

			public int Price;

			public int Quantity;
		}
	}
}
