/*
 * A modal box that shows wrapped message text over one text field (MainWidget), or, in multi-field
 * mode, a stack of text fields taken from an ObjectList. Each Show overload sizes and places the
 * box, fills the field, and attaches OK or Cancel commands to ItemDown and ItemUp. BuildLayout
 * then registers the box as GameScreen.ActiveModal. Draw, OnKey and Tick check multiField to
 * decide whether they work on MainWidget or on each field in Items. OnTick places the box and its
 * controls relative to a bottom coordinate that the caller passes in.
 */
using App.Core;
using App.Localization;
using Core;
using Network;

namespace App.Dialogs
{
	public class MessageBox : PanelBase
	{
		/// <summary>
		/// Its close action invokes the ItemDown of GameScreen.ModalScreen.
		/// </summary>
		public TextField MainWidget = new TextField(StringTable.TextInputId, null, new CloseAction());

		protected string[] textLines;

		/// <summary>
		/// Holds the action passed to the IResettable Show overload, which also becomes the OK
		/// command's action.
		/// </summary>
		public IResettable Choice;

		private TextureImage image;

		private int boxX;

		private int boxY;

		private int boxWidth;

		private int boxHeight;

		/// <summary>
		/// Set by Show(ObjectList) and cleared by Show(string, int), which also drops ItemUp at
		/// that point.
		/// </summary>
		private bool multiField;

		public ObjectList Items = new ObjectList();

		public MessageBox()
		{
			// MainWidget starts locked and disabled. The Show overloads keep it disabled.
			MainWidget.AllowSymbols = false;
			MainWidget.IsEnabled = false;
			MainWidget.IsLocked = true;
		}

		private sealed class CloseAction : IResettable
		{
			public void Execute()
			{
				GameScreen.ModalScreen.ItemDown.Invoke();
			}
		}

		private sealed class NoOpAction : IResettable
		{
			public void Execute()
			{
			}
		}

		/// <summary>
		/// Passes every command number to the current scene unchanged.
		/// </summary>
		public override void OnCommand(int a)
		{
			GameScreen.CurrentScene.OnCommand(a);
		}

		public string GetText()
		{
			return MainWidget.GetText();
		}

		public TextField TextInput { get { return MainWidget; } }

		/// <summary>
		/// Every entry in Items must be a TextField, because the cast throws on anything else. An
		/// empty list returns an empty array.
		/// </summary>
		public string[] GetAllTexts()
		{
			string[] array = new string[Items.GetCount()];
			for (int i = 0; i < Items.GetCount(); i++)
			{
				array[i] = ((TextField)Items.GetAt(i)).GetText();
			}
			return array;
		}

		/// <summary>
		/// Places the box bottom 50 above a. For example, a = 600 and boxHeight = 150 give boxY =
		/// 400. The field sits just above the bottom margin, and the OK command is centred
		/// horizontally at the bottom edge.
		/// </summary>
		public override void OnTick(int a)
		{
			boxY = a - boxHeight - 50;
			MainWidget.PosX = GameScreen.CenterX - MainWidget.Width / 2;
			MainWidget.PosY = boxY + boxHeight - MainWidget.Height - Controller.Stage / 2 - 10;
			if (ItemDown != null)
			{
				ItemDown.OffsetX = GameScreen.ScreenWidth / 2;
				ItemDown.OffsetY = boxY + boxHeight - ListMenu.reserveB / 2;
			}
		}

		/// <summary>
		/// The image height is added to the current boxHeight. Show(string, int) clears the image
		/// and recomputes the height, so call this method after Show.
		/// </summary>
		public void SetImage(TextureImage a)
		{
			image = a;
			boxHeight += a.TileHeight();
			OnTick(GameScreen.ViewHeight);
		}

		/// <summary>
		/// Show runs first, because it resets the layout that the new OK command's position (built
		/// from b) depends on.
		/// </summary>
		public void Show(string a, int b, int d, BaseScreen c)
		{
			Show(a, d);
			BuildLayout();
			MainWidget.ActiveHandler = c;
			MainWidget.SetFocus(true);
			MainWidget.IsEnabled = false;
			ItemDown = new DrawCommand(StringTable.OkLabel, b, GameScreen.CenterX, boxY + boxHeight - Controller.Stage / 2);
		}

		public void Show(string a, int c)
		{
			image = null;
			// The width starts at the screen width minus 40, shrinks to the text width plus 20,
			// and never goes below half the screen. For example, on a 400 screen with 100-wide
			// text, the width goes from 360 to 120 and is then clamped to 200, and the text wraps
			// at 180.
			boxWidth = GameScreen.ScreenWidth - 40;
			if (Fonts.Normal.MeasureWidth(a) + 20 < boxWidth)
			{
				boxWidth = Fonts.Normal.MeasureWidth(a) + 20;
			}
			if (boxWidth < GameScreen.ScreenWidth / 2)
			{
				boxWidth = GameScreen.ScreenWidth / 2;
			}
			textLines = Fonts.Normal.WrapLines(a, boxWidth - 20);
			boxHeight = Controller.Stage / 2 + 5 + MainWidget.Height + textLines.Length * Controller.LineHeight + 30;
			boxX = (GameScreen.ScreenWidth - boxWidth) / 2;
			// OnTick below replaces this boxY with one based on a 50 margin.
			boxY = GameScreen.ViewHeight - boxHeight - 25;
			if (ItemDown != null)
			{
				ItemDown.OffsetX = GameScreen.ScreenWidth / 2;
				ItemDown.OffsetY = boxY + boxHeight - ListMenu.reserveB / 2;
			}
			MainWidget.AllowSymbols = false;
			MainWidget.SetFocusAndShowKeyboard(true);
			MainWidget.Width = boxWidth - 20;
			OnTick(GameScreen.ViewHeight);
			MainWidget.SetText(StringResources.GetString5());
			MainWidget.SetMode(c);
			if (multiField)
			{
				multiField = false;
				ItemUp = null;
			}
			BuildLayout();
		}

		public void Show(string a, IResettable d, int c, BaseScreen b)
		{
			// The message text itself becomes the field id. The mode is set here and again inside
			// Show.
			MainWidget.FieldId = a;
			MainWidget.SetMode(c);
			Show(a, c);
			Choice = d;
			MainWidget.ActiveHandler = b;
			ItemDown = new DrawCommand(StringTable.OkLabel, Choice);
			OnTick(GameScreen.ViewHeight);
			MainWidget.IsEnabled = false;
			BuildLayout();
		}

		public void Show(ObjectList a)
		{
			image = null;
			Items = a;
			// A label narrower than the current width minus 20 narrows the box, with a floor of
			// half the screen, and resizes only that field. Because of this the width can only
			// shrink as the loop goes on.
			boxWidth = GameScreen.ScreenWidth - 40;
			boxHeight = Controller.Stage / 2 + 5 + MainWidget.Height * a.GetCount() + 30;
			boxY = GameScreen.ViewHeight / 2 - boxHeight / 2 - 25;
			for (int i = 0; i < a.GetCount(); i++)
			{
				TextField field = (TextField)Items.GetAt(i);
				if (Fonts.Normal.MeasureWidth(field.LabelText) + 20 < boxWidth)
				{
					boxWidth = Fonts.Normal.MeasureWidth(field.LabelText) + 20;
					if (boxWidth < GameScreen.ScreenWidth / 2)
					{
						boxWidth = GameScreen.ScreenWidth / 2;
					}
					field.Width = boxWidth - 20;
				}
				field.PosX = GameScreen.CenterX - field.Width / 2;
				// Field i is placed (count − i) rows of (Height + 5) above the bottom margin, so
				// the last field ends up lowest. For example, with 2 fields of height 30, they sit
				// 70 and 35 above it.
				field.PosY = boxY + boxHeight - (field.Height + 5) * (a.GetCount() - i) - Controller.Stage / 2 - 10;
				field.AllowSymbols = false;
				field.IsLocked = true;
				field.IsEnabled = false;
			}
			boxX = (GameScreen.ScreenWidth - boxWidth) / 2;
			if (ItemDown != null)
			{
				// OK and Cancel sit side by side, offset from centre by half of reserveA plus 10.
				ItemDown.OffsetX = GameScreen.ScreenWidth / 2 - ListMenu.reserveA / 2 - 10;
				ItemDown.OffsetY = boxY + boxHeight - ListMenu.reserveB / 2;
			}
			if (ItemUp != null)
			{
				ItemUp.OffsetX = GameScreen.ScreenWidth / 2 + ListMenu.reserveA / 2 + 10;
				ItemUp.OffsetY = boxY + boxHeight - ListMenu.reserveB / 2;
			}
			multiField = true;
		}

		public void Show(ObjectList a, IResettable d, BaseScreen c)
		{
			ItemDown = new DrawCommand(StringTable.OkLabel, d);
			// Cancel is given an action that does nothing.
			ItemUp = new DrawCommand(StringTable.CancelLabel, new NoOpAction());
			Show(a);
			BuildLayout();
		}

		public void Show(string a, IMessageSink d, int c, BaseScreen b)
		{
			MainWidget.FieldId = StringTable.TextInputId;
			Show(a, c);
			MainWidget.ActiveHandler = b;
			ItemDown = new DrawCommand(StringTable.OkLabel, d);
			OnTick(GameScreen.ViewHeight);
			MainWidget.IsEnabled = false;
			BuildLayout();
		}

		public override void Draw(GuiPainter a)
		{
			GameScreen.BeginCameraTransform(a);
			GameScreen.Backdrop.DrawTitleBar(a, boxX, boxY, boxWidth, boxHeight, -1, false);
			if (!multiField)
			{
				// The text block is centred vertically in the gap between the box top and the
				// field. An image moves it up by half the image's height.
				int b = boxY + (MainWidget.PosY - boxY) / 2 - textLines.Length * Controller.LineHeight / 2 + 4;
				if (image != null)
				{
					a.DrawImageAt(image, boxX + boxWidth / 2, MainWidget.PosY - image.TileHeight() / 2 - 5, 3);
					b -= image.TileHeight() / 2;
				}
				int i = 0;
				int num = b;
				while (i < textLines.Length)
				{
					Fonts.Normal.DrawString(a, textLines[i], GameScreen.CenterX, num, 2);
					i++;
					num += Controller.LineHeight;
				}
				MainWidget.Draw(a);
			}
			else
			{
				for (int j = 0; j < Items.GetCount(); j++)
				{
					((TextField)Items.GetAt(j)).Draw(a);
				}
			}
			base.Draw(a);
		}

		public override void OnKey(int a)
		{
			if (!multiField)
			{
				MainWidget.HandleKey(a);
				// Key -5 also runs MainWidget's OnChanged. In multi-field mode, only focused
				// fields get the key, and OnChanged runs only when it is set.
				if (a == -5)
				{
					MainWidget.OnChanged.Execute();
				}
				return;
			}
			for (int i = 0; i < Items.GetCount(); i++)
			{
				TextField field = (TextField)Items.GetAt(i);
				if (field.IsFocused())
				{
					field.HandleKey(a);
					if (a == -5 && field.OnChanged != null)
					{
						field.OnChanged.Execute();
					}
				}
			}
		}

		public override void Tick()
		{
			if (!multiField)
			{
				MainWidget.Update();
				if (MainWidget.IsFocused())
				{
					// ItemLeft is cleared before base.Tick whenever a field has focus.
					ItemLeft = null;
				}
			}
			else
			{
				for (int i = 0; i < Items.GetCount(); i++)
				{
					TextField field = (TextField)Items.GetAt(i);
					field.Update();
					if (field.IsFocused())
					{
						ItemLeft = null;
					}
				}
			}
			base.Tick();
		}

		public override void BuildLayout()
		{
			GameScreen.ActiveModal = this;
		}

		public void SetFieldId(string d)
		{
			MainWidget.FieldId = d;
			BuildLayout();
		}
	}
}
