/*
 * Defines PanelBase, a Controller with an empty per-tick hook and an abstract BuildLayout, and
 * SettingsPanel, a modal with one row per value, each with left and right arrows around a number
 * box. Configure sets up two fixed rows stepping by 1000 and by 1, while Open takes any number of
 * rows and its own confirm command. RefreshLayout sizes and centres the panel, places the buttons
 * and makes it the active modal. Each Tick, UpdateSlider changes the values on taps, and with
 * growing steps while a touch is held.
 */
namespace App.Core
{
	/// <summary>
	/// Base for panels with a layout step; OnTick does nothing unless overridden.
	/// </summary>
	public abstract class PanelBase : global::Core.Controller
	{
		public virtual void OnTick(int value)
		{
		}

		public abstract void BuildLayout();
	}
}

namespace Gameplay
{
	using App.Core;
	using Core;
	using Network;
	using App.Dialogs;
	using App.Localization;
	using Game;
	using Game.Screens;

	public class SettingsPanel : PanelBase
	{
		/// <summary>
		/// Shared instance created by GetInstance; ApplyCommand reads the values through it.
		/// </summary>
		public static SettingsPanel Instance;

		private int panelLeft;

		private int panelTop;

		private int panelWidth;

		private int panelHeight;

		private TextureImage[] leftArrows;

		private TextureImage[] rightArrows;

		public TileSheet valueFrame;

		private string title;

		private string[] labels;

		/// <summary>
		/// Ticks the current touch has been held; one counter serves every row and is reset when
		/// IsDragging is set.
		/// </summary>
		private int holdTicks;

		private int markerA;

		private int markerB;

		private int markerC;

		private int markerD;

		/// <summary>
		/// Current value of each row. It is parallel with maxValues, steps, labels and both
		/// arrow-state arrays, and every loop runs over maxValues.Length.
		/// </summary>
		private int[] values;

		private int[] maxValues;

		/// <summary>
		/// Arrow press state per row, 0 or 1, used directly as the index of the arrow image.
		/// </summary>
		private int[] leftStates;

		private int[] rightStates;

		private int[] steps;

		/// <summary>
		/// One text field shared by every row; DrawSlider moves it onto a row's box when both its x
		/// and y differ from that box.
		/// </summary>
		private TextField valueField = new TextField(StringTable.ValueFieldLabel, GameScreen.CurrentScene, new SettingsPanel.ApplyCommand());

		public static SettingsPanel GetInstance()
		{
			if (SettingsPanel.Instance != null)
			{
				return SettingsPanel.Instance;
			}
			return SettingsPanel.Instance = new SettingsPanel();
		}

		public SettingsPanel()
		{
			if (this.leftArrows == null)
			{
				this.leftArrows = new TextureImage[2];
				this.rightArrows = new TextureImage[2];
				for (int i = 0; i < 2; i++)
				{
					this.leftArrows[i] = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.GetLeftArrowPrefix() + i);
					this.rightArrows[i] = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.GetRightArrowPrefix() + i);
				}
			}
			if (this.valueFrame == null)
			{
				this.valueFrame = new TileSheet(TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.GetSliderFramePath()), 25, 28);
			}
		}

		/// <summary>
		/// Sets up two rows that start at 0, step by 1000 and by 1, and stop at the given maximums.
		/// Adds confirm (ApplyCommand) and cancel buttons and makes the panel the active modal.
		/// </summary>
		public virtual void Configure(int firstMax, int secondMax)
		{
			this.maxValues = new int[2];
			this.maxValues[0] = firstMax;
			this.maxValues[1] = secondMax;
			this.leftStates = new int[2];
			this.rightStates = new int[2];
			this.values = new int[2];
			this.labels = new string[2];
			this.labels[0] = StringTable.ToTitleCaseText(StringTable.FirstValueName);
			this.labels[1] = StringTable.ToTitleCaseText(StringTable.SecondValueName);
			this.steps = new int[2];
			this.steps[0] = 1000;
			this.steps[1] = 1;
			GameScreen.ActiveModal = this;
			this.title = StringTable.SettingsTitle;
			this.ItemUp = new DrawCommand(StringTable.ToTitleCaseText(StringTable.ConfirmLabel), new SettingsPanel.ApplyCommand());
			this.ItemLeft = new DrawCommand(StringTable.CancelLabel, new SettingsPanel.CancelCommand());
			this.RefreshLayout();
		}

		/// <summary>
		/// Uses the given arrays directly, since arrays are references, so labels and steps must be
		/// at least as long as maxValues. All values start at 0.
		/// </summary>
		public virtual void Open(string title, string[] labels, int[] maxValues, int[] steps, IResettable onConfirm)
		{
			this.title = title;
			this.labels = labels;
			this.maxValues = maxValues;
			this.steps = steps;
			this.values = new int[maxValues.Length];
			this.leftStates = new int[maxValues.Length];
			this.rightStates = new int[maxValues.Length];
			this.ItemUp = new DrawCommand(StringTable.ToTitleCaseText(StringTable.ConfirmLabel), onConfirm);
			this.ItemLeft = new DrawCommand(StringTable.CancelLabel, new SettingsPanel.CancelCommand());
			this.RefreshLayout();
		}

		public override void BuildLayout()
		{
		}

		public override void Reset()
		{
			this.markerC = 0;
			this.markerD = 0;
			this.markerA = 0;
			this.markerB = 0;
		}

		/// <summary>
		/// Height grows with the number of rows. Example: title height 20, frame height 28 and
		/// Controller.Stage 40 give 10+20+10+2*33+20+15 = 141 for two rows. The buttons are placed
		/// along the bottom edge according to which of ItemUp, ItemDown and ItemLeft exist.
		/// </summary>
		public virtual void RefreshLayout()
		{
			if (GameScreen.InputMode == 0 && ReelGame.isReady)
			{
				GameScreen.InputMode = -1;
			}
			this.panelHeight = 10 + Fonts.TitleFont.GetHeight() + 10 + this.maxValues.Length * (this.valueFrame.TileHeight + 5) + Controller.Stage / 2 + 15;
			this.panelWidth = 250;
			this.panelLeft = GameScreen.CenterX - this.panelWidth / 2;
			this.panelTop = GameScreen.ViewHeight / 2 - this.panelHeight / 2;
			// Two buttons: confirm just left of centre and cancel just right, half a slot from the
			// middle each.
			if (this.ItemDown == null && this.ItemUp != null && this.ItemLeft != null)
			{
				this.ItemUp.OffsetX = this.panelLeft + this.panelWidth / 2 - BaseScreen.SlotSize / 2 - 2;
				this.ItemUp.OffsetY = (this.ItemLeft.OffsetY = this.panelTop + this.panelHeight - Controller.Stage / 2 - 5);
				this.ItemLeft.OffsetX = this.panelLeft + this.panelWidth / 2 + BaseScreen.SlotSize / 2 + 2;
			}
			if (this.ItemUp != null && this.ItemDown != null && this.ItemLeft != null)
			{
				this.ItemUp.OffsetX = this.panelLeft + this.panelWidth / 2 - BaseScreen.SlotSize - 20;
				this.ItemUp.OffsetY = this.panelTop + this.panelHeight - Controller.Stage / 2 - 5;
				this.ItemLeft.OffsetX = this.panelLeft + this.panelWidth / 2 + BaseScreen.SlotSize + 20;
				this.ItemLeft.OffsetY = this.panelTop + this.panelHeight - Controller.Stage / 2 - 5;
				this.ItemDown.OffsetX = GameScreen.CenterX;
				this.ItemDown.OffsetY = this.panelTop + this.panelHeight - Controller.Stage / 2 - 5;
			}
			if (this.ItemUp == null && this.ItemLeft == null && this.ItemDown != null)
			{
				this.ItemDown.OffsetY = this.panelTop + this.panelHeight - Controller.Stage / 2 - 5;
				this.ItemDown.OffsetX = GameScreen.CenterX;
			}
			GameScreen.ActiveModal = this;
		}

		/// <summary>
		/// Draws the backdrop, the title, and for each row a label at the left and its slider 30
		/// pixels right of centre.
		/// </summary>
		public override void Draw(GuiPainter painter)
		{
			GameScreen.BeginCameraTransform(painter);
			GameScreen.Backdrop.DrawFullBackdrop(painter);
			GameScreen.Backdrop.DrawTitleBar(painter, this.panelLeft, this.panelTop, this.panelWidth, this.panelHeight, -1, false);
			Fonts.TitleFont.DrawString(painter, this.title, (float)GameScreen.CenterX, (float)(this.panelTop + 10), 2);
			for (int i = 0; i < this.maxValues.Length; i++)
			{
				Fonts.TitleFont.DrawString(painter, this.labels[i] + StringResources.GetString86(), (float)(this.panelLeft + 30), (float)(this.panelTop + 10 + Fonts.TitleFont.GetHeight() + 13 + i * (4 + this.valueFrame.TileHeight)), 0);
				this.DrawSlider(painter, GameScreen.CenterX + 30, this.panelTop + 10 + Fonts.TitleFont.GetHeight() + 10 + i * (this.valueFrame.TileHeight + 5), 100, this.valueFrame.TileHeight, this.values[i], this.leftStates[i], this.rightStates[i], ref this.valueField);
			}
			base.Draw(painter);
		}

		/// <summary>
		/// Draws the arrows outside a width-wide box built from the frame's two end tiles, fills
		/// the space between them in two colors and centres the value. The state arguments pick the
		/// arrow images.
		/// </summary>
		public virtual void DrawSlider(GuiPainter painter, int centerX, int top, int width, int height, int value, int leftState, int rightState, ref TextField field)
		{
			painter.DrawImageAt(this.leftArrows[leftState], (float)(centerX - width / 2 - this.leftArrows[0].TileWidth() - 5), (float)(top + 2), 0);
			painter.DrawImageAt(this.rightArrows[rightState], (float)(centerX + width / 2 + 5), (float)(top + 2), 0);
			this.valueFrame.DrawTile(0, centerX - width / 2, top, 0, painter);
			this.valueFrame.DrawTile(1, centerX + width / 2 - this.valueFrame.TileWidth, top, 0, painter);
			if (field != null && field.PosX != centerX - width / 2 && field.PosY != top)
			{
				field.PosX = centerX - width / 2;
				field.PosY = top;
				field.Width = width;
				field.Height = this.valueFrame.TileHeight;
			}
			painter.SetColor(0x2981C0);
			painter.DrawSolidRect((float)(centerX - width / 2 + this.valueFrame.TileWidth), (float)top, (float)(width - this.valueFrame.TileWidth * 2), 2f);
			painter.DrawSolidRect((float)(centerX - width / 2 + this.valueFrame.TileWidth), (float)(top + height - 2), (float)(width - this.valueFrame.TileWidth * 2), 2f);
			painter.SetColor(0xAAE8FD);
			painter.DrawSolidRect((float)(centerX - width / 2 + this.valueFrame.TileWidth), (float)(top + 1), (float)(width - this.valueFrame.TileWidth * 2), (float)(height - 2));
			Fonts.ValueFont.DrawString(painter, string.Concat(value), (float)centerX, (float)(top + 5), 2);
		}

		/// <summary>
		/// The layout arguments match the slider positions used by Draw, so taps are tested against
		/// the drawn arrows.
		/// </summary>
		public override void Tick()
		{
			for (int i = 0; i < this.maxValues.Length; i++)
			{
				this.UpdateSlider(GameScreen.CenterX + 30, this.panelTop + 10 + Fonts.TitleFont.GetHeight() + 10 + i * (this.valueFrame.TileHeight + 5), 100, this.valueFrame.TileHeight, this.maxValues[i], this.steps[i], ref this.leftStates[i], ref this.rightStates[i], ref this.values[i], ref this.valueField);
			}
			base.Tick();
		}

		/// <summary>
		/// A tap moves the value by one step within 0 to maxValue and shows the arrow pressed.
		/// While the touch stays active, every fifth tick after the tenth repeats the move if the
		/// point is over an arrow, by 5 steps after 40 ticks and 10 steps after 100. Example: step
		/// 1000, held 45 ticks, each repeat subtracts 5000.
		/// </summary>
		public virtual void UpdateSlider(int centerX, int top, int width, int height, int maxValue, int step, ref int leftState, ref int rightState, ref int value, ref TextField field)
		{
			if (GameScreen.IsTouchBegan)
			{
				if (GameScreen.PointInRectInt(centerX - width / 2 - this.leftArrows[0].TileWidth() - 5, top + 2, this.leftArrows[0].TileWidth(), this.leftArrows[0].TileHeight()))
				{
					GameScreen.IsTouchBegan = false;
					leftState = 1;
					value = value - step;
					if (value < 0)
					{
						value = 0;
					}
				}
				if (GameScreen.PointInRectInt(centerX + width / 2 + 5, top + 2, this.leftArrows[0].TileWidth(), this.leftArrows[0].TileHeight()))
				{
					GameScreen.IsTouchBegan = false;
					rightState = 1;
					value = value + step;
					if (value > maxValue)
					{
						value = maxValue;
					}
				}
			}
			else if (GameScreen.IsTouchActive)
			{
				this.holdTicks++;
				int amount = step;
				if (this.holdTicks > 40)
				{
					amount = 5 * step;
				}
				if (this.holdTicks > 100)
				{
					amount = 10 * step;
				}
				if (this.holdTicks > 10 && this.holdTicks % 5 == 0)
				{
					if (GameScreen.PointInRectInt(centerX - width / 2 - this.leftArrows[0].TileWidth() - 5, top + 2, this.leftArrows[0].TileWidth(), this.leftArrows[0].TileHeight()))
					{
						value = value - amount;
						if (value < 0)
						{
							value = 0;
						}
					}
					if (GameScreen.PointInRectInt(centerX + width / 2 + 5, top + 2, this.leftArrows[0].TileWidth(), this.leftArrows[0].TileHeight()))
					{
						value = value + amount;
						if (value > maxValue)
						{
							value = maxValue;
						}
					}
				}
			}
			// IsDragging ends the hold: the counter and both arrow states are reset.
			if (GameScreen.IsDragging)
			{
				this.holdTicks = 0;
				leftState = 0;
				rightState = 0;
			}
			if (field != null)
			{
				field.Update();
			}
		}

		/// <summary>
		/// Sends the first two values as a pair, matching the two rows Configure creates, then
		/// calls Update on the panel.
		/// </summary>
		private class ApplyCommand : IResettable
		{
			public void Execute()
			{
				ClientSender.GetInstance().SendIdPair(SettingsPanel.GetInstance().values[0], SettingsPanel.GetInstance().values[1]);
				SettingsPanel.GetInstance().Update();
			}
		}

		/// <summary>
		/// Calls Update on the panel without sending anything.
		/// </summary>
		private class CancelCommand : IResettable
		{
			public void Execute()
			{
				SettingsPanel.GetInstance().Update();
			}
		}
	}
}
