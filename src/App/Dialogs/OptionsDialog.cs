/*
 * A singleton dialog screen with two layouts, picked by the mode passed to Open. Mode 0 is a form
 * with a short first field (at most 10 characters), a message field (at most 300), and a checkbox
 * that can be toggled when enabled. Its Send command passes targetId, both texts and the checkbox
 * state to PacketSender4. Other modes show a read-only panel with the sender's name and the
 * wrapped message, drawn from eight loaded frame images, and a touch outside the panel closes it.
 * While the dialog is open, the previous scene is still drawn and updated beneath it. Kind-1
 * requests that arrive during that time are queued, and OnClose replays them.
 */
using App.Core;
using App.Localization;
using Core;
using Game;
using Network;

namespace App.Dialogs
{
	public class OptionsDialog : BaseScreen
	{
		/// <summary>
		/// The scene that was showing when the dialog opened. OnClose shows it again, and Draw and
		/// Update2 keep it running underneath.
		/// </summary>
		private BaseScreen previousScene;

		private int centerX;

		private int centerY;

		private int panelWidth;

		private int panelHeight;

		private int targetId;

		private TextField[] fields;

		private sbyte mode;

		private string message;

		private string senderName;

		private string[] messageLines;

		private TextureImage[] frameImages;

		private bool checkboxChecked;

		private bool checkboxEnabled;

		private string title = StringTable.OptionsTitle;

		private string[] fieldLabels = new string[]
		{
			StringTable.FirstFieldLabel + StringResources.GetString224(),
			StringTable.MessageLabel + StringResources.GetString224(),
			StringTable.CheckboxLabel
		};

		private string[] headerLabels = new string[]
		{
			StringTable.SenderLabel,
			StringTable.MessageLabel
		};

		/// <summary>
		/// A first-in first-out queue of PendingRequest objects waiting for the current dialog to
		/// close.
		/// </summary>
		private ObjectList pendingRequests = new ObjectList();

		public static OptionsDialog Instance;

		public static OptionsDialog GetInstance()
		{
			if (OptionsDialog.Instance != null)
			{
				return OptionsDialog.Instance;
			}
			return OptionsDialog.Instance = new OptionsDialog();
		}

		private sealed class EmptyActionOne : IResettable
		{
			public void Execute()
			{
			}
		}

		private sealed class EmptyActionTwo : IResettable
		{
			public void Execute()
			{
			}
		}

		/// <summary>
		/// Despite its name, this action closes the dialog through OnClose. It is the Cancel
		/// command's action.
		/// </summary>
		private sealed class ReopenOptionsAction : IResettable
		{
			public void Execute()
			{
				OptionsDialog.GetInstance().OnClose();
			}
		}

		/// <summary>
		/// Reads the singleton's fields when it runs. OnClose sets them to null, so this only works
		/// while a mode 0 layout is active.
		/// </summary>
		private sealed class SubmitOptionsAction : IResettable
		{
			public void Execute()
			{
				PacketSender4.GetInstance().SendIntStringsBool(OptionsDialog.GetInstance().targetId, OptionsDialog.GetInstance().fields[0].GetText(), OptionsDialog.GetInstance().fields[1].GetText(), OptionsDialog.GetInstance().checkboxChecked);
			}
		}

		public OptionsDialog()
		{
		}

		/// <summary>
		/// The current scene is closed unless it is MainScene, this dialog or EffectManager.
		/// previousScene is not overwritten when the dialog is already current, so a replayed
		/// request still returns to the scene that was there first.
		/// </summary>
		public override void Show()
		{
			if (GameScreen.CurrentScene != MainScene.GetInstance() && GameScreen.CurrentScene != this && GameScreen.CurrentScene != EffectManager.GetInstance())
			{
				GameScreen.CurrentScene.OnClose();
			}
			if (GameScreen.CurrentScene != this)
			{
				this.previousScene = GameScreen.CurrentScene;
			}
			Layout();
			base.Show();
		}

		public void Layout()
		{
			this.centerX = GameScreen.ScreenWidth / 2;
			this.centerY = GameScreen.ViewHeight / 2;
			// The text fields are created again on each layout, so any text typed earlier is
			// discarded. Both are locked and disabled.
			if (this.mode == 0)
			{
				this.panelWidth = 300;
				this.panelHeight = 170;
				this.fields = new TextField[2];
				this.fields[0] = new TextField(StringTable.MappedGroups + StringResources.GetString78() + StringTable.FirstFieldLabel.ToLower(), this, null);
				this.fields[0].LabelText = StringTable.MappedGroups + StringResources.GetString78() + StringTable.FirstFieldLabel.ToLower();
				this.fields[0].SetMaxLength(10);
				// The first field starts just after its label's width. The checkbox position in
				// Draw and the hit test in Tick are both measured from this field's right edge.
				this.fields[0].PosX = this.centerX - this.panelWidth / 2 + 15 + Fonts.Small.MeasureWidth(this.fieldLabels[0]) + 5;
				this.fields[0].PosY = this.centerY - this.panelHeight / 2 + 10 + Fonts.Bold.GetHeight();
				this.fields[0].Width = 100;
				this.fields[1] = new TextField(StringTable.MessageLabel, this, null);
				this.fields[1].LabelText = StringTable.MessageHint;
				this.fields[1].SetMaxLength(300);
				this.fields[1].PosX = this.centerX - this.panelWidth / 2 + 15;
				this.fields[1].PosY = this.centerY - this.panelHeight / 2 + 10 + Fonts.Bold.GetHeight() + 5 + Fonts.Small.GetHeight() * 2 + 10;
				this.fields[1].Width = this.panelWidth - 30;
				// The message field fills the panel below the header block, leaving a 15 margin at
				// the bottom.
				this.fields[1].Height = this.panelHeight - (10 + Fonts.Bold.GetHeight() + 5 + Fonts.Small.GetHeight() * 2 + 10 + 15);
				this.fields[1].ShowCaret = true;
				for (int i = 0; i < this.fields.Length; i++)
				{
					this.fields[i].IsLocked = true;
					this.fields[i].IsEnabled = false;
				}
				this.ItemDown = new DrawCommand(StringTable.CancelLabel, new ReopenOptionsAction());
				this.ItemLeft = new DrawCommand(StringTable.SendLabel, new SubmitOptionsAction());
				this.ItemDown.OffsetX = this.centerX - this.panelWidth / 2 + ListMenu.reserveA / 2 + 30;
				this.ItemLeft.OffsetX = this.centerX + this.panelWidth / 2 - ListMenu.reserveA / 2 - 30;
				// Cancel and Send share one row at the panel's bottom edge, with Cancel on the
				// left and Send on the right.
				this.ItemDown.OffsetY = (this.ItemLeft.OffsetY = this.centerY + this.panelHeight / 2 - Controller.Stage / 2);
				return;
			}
			this.panelWidth = 224;
			this.messageLines = Fonts.Small.SplitLines(this.message, this.panelWidth - 30);
			this.panelHeight = 230;
			this.frameImages = new TextureImage[8];
			string text = StringResources.GetString5();
			// checkboxEnabled chooses the frame set. The images with suffixes 1 to 8 go into
			// indices 0 to 7.
			if (!this.checkboxEnabled)
			{
				text = StringResources.GetFrameSetDefault();
			}
			else
			{
				text = StringResources.GetFrameSetAlt();
			}
			for (int j = 1; j <= this.frameImages.Length; j++)
			{
				this.frameImages[j - 1] = TextureImage.LoadResource(StringTable.GetDefaultLabel() + text + j);
			}
		}

		/// <summary>
		/// A kind-1 request that arrives while this dialog is current is queued, not shown. In
		/// every other case the dialog switches to the request at once. The value r == 1 sets
		/// checkboxEnabled.
		/// </summary>
		public void Open(int a, string b, string d, sbyte s, sbyte r)
		{
			if (s == 1 && GameScreen.CurrentScene == this)
			{
				this.pendingRequests.Add(new PendingRequest(a, b, d, s, r));
			}
			else
			{
				this.mode = s;
				this.message = d;
				this.senderName = b;
				this.targetId = a;
				this.checkboxEnabled = (r == 1);
				Show();
			}
		}

		public override void Draw(GuiPainter a)
		{
			if (this.previousScene != null)
			{
				this.previousScene.Draw(a);
			}
			if (this.mode == 0)
			{
				GameScreen.Backdrop.DrawTitleBar(a, this.centerX - this.panelWidth / 2, this.centerY - this.panelHeight / 2, this.panelWidth, this.panelHeight, -1, false);
				Fonts.Bold.DrawString(a, this.title, this.centerX, this.centerY - this.panelHeight / 2 + 10, 2);
				Fonts.Small.DrawString(a, this.fieldLabels[0], this.centerX - this.panelWidth / 2 + 15, this.centerY - this.panelHeight / 2 + 10 + Fonts.Bold.GetHeight() + 5, 0);
				Fonts.Small.DrawString(a, this.fieldLabels[1], this.centerX - this.panelWidth / 2 + 15, this.centerY - this.panelHeight / 2 + 10 + Fonts.Bold.GetHeight() + 5 + Fonts.Small.GetHeight() + 5, 0);
				if (this.checkboxEnabled)
				{
					// The checkbox rectangle here must stay the same as the one Tick tests for
					// touches.
					HudRenderer.CheckboxSprite.DrawFrame(this.checkboxChecked ? 1 : 0, this.centerX - this.panelWidth / 2 + 15 + Fonts.Small.MeasureWidth(this.fieldLabels[0]) + this.fields[0].Width + 15, this.centerY - this.panelHeight / 2 + 10 + Fonts.Bold.GetHeight() + 3, 0, a);
					Fonts.Small.DrawString(a, this.fieldLabels[2], (float)(this.centerX - this.panelWidth / 2 + 15 + Fonts.Small.MeasureWidth(this.fieldLabels[0]) + this.fields[0].Width + 15 + HudRenderer.CheckboxSprite.FrameWidth + 5), (float)(this.centerY - this.panelHeight / 2 + 10 + Fonts.Bold.GetHeight() + Fonts.Small.GetHeight() / 2), 0);
				}
				GameScreen.Backdrop.DrawLightFrame(a, this.centerX - this.panelWidth / 2 + 15 + Fonts.Small.MeasureWidth(this.fieldLabels[0]) + 5, this.centerY - this.panelHeight / 2 + 10 + Fonts.Bold.GetHeight() + 5, 50, Fonts.Small.GetHeight() + 5);
				for (int i = 0; i < this.fields.Length; i++)
				{
					this.fields[i].Draw(a);
				}
			}
			else if (this.mode == 1)
			{
				this.DrawPanelFrame(a, this.centerX - this.panelWidth / 2, this.centerY - this.panelHeight / 2, this.panelWidth, this.panelHeight);
				Fonts.Small.DrawString(a, this.headerLabels[0], this.centerX - this.panelWidth / 2 + 15, this.centerY - this.panelHeight / 2 + 10, 0);
				Fonts.Bold.DrawString(a, this.senderName, this.centerX - this.panelWidth / 2 + 15 + Fonts.Small.MeasureWidth(this.headerLabels[0]) + 10, this.centerY - this.panelHeight / 2 + 10, 0);
				Fonts.Small.DrawString(a, this.headerLabels[1], this.centerX, this.centerY - this.panelHeight / 2 + 10 + Fonts.Bold.GetHeight() + 10, 2);
				for (int j = 0; j < this.messageLines.Length; j++)
				{
					Fonts.Small.DrawString(a, this.messageLines[j], this.centerX - this.panelWidth / 2 + 15, this.centerY - this.panelHeight / 2 + 10 + Fonts.Bold.GetHeight() + 10 + Fonts.Small.GetHeight() + Fonts.Small.GetHeight() * j, 0);
				}
			}
			base.Draw(a);
		}

		/// <summary>
		/// Frame indices by placement: 0, 1 and 2 are the top-left corner, top edge and top-right
		/// corner, 3 and 4 are the left and right edges, and 5, 6 and 7 are the bottom-left corner,
		/// bottom edge and bottom-right corner.
		/// </summary>
		private void DrawPanelFrame(GuiPainter a, int b, int d, int s, int r)
		{
			a.DrawImageTopLeft(this.frameImages[0], b, d);
			a.DrawImageTopLeft(this.frameImages[2], b + s - this.frameImages[2].TileWidth(), d);
			// Side tiles get one extra tile. For example, r = 230 with corners of height 20 and a
			// side tile of height 16 gives 190 / 16 + 1 = 12 tiles. If there is no room between
			// the corners, no side tiles are drawn.
			int num = (r - this.frameImages[0].TileHeight() - this.frameImages[5].TileHeight()) / this.frameImages[3].TileHeight() + 1;
			if (r - this.frameImages[0].TileHeight() - this.frameImages[5].TileHeight() <= 0)
			{
				num = 0;
			}
			for (int i = 0; i < num; i++)
			{
				a.DrawImageTopLeft(this.frameImages[3], b, d + this.frameImages[0].TileHeight() + i * this.frameImages[3].TileHeight());
				a.DrawImageTopLeft(this.frameImages[4], b + s - this.frameImages[4].TileWidth(), d + this.frameImages[2].TileHeight() + i * this.frameImages[4].TileHeight());
			}
			// Edge tiles get no extra tile. For example, s = 224 with corners of width 20 and an
			// edge tile of width 16 gives 184 / 16 = 11 tiles.
			for (int j = 0; j < (s - this.frameImages[0].TileWidth() - this.frameImages[2].TileWidth()) / this.frameImages[1].TileWidth(); j++)
			{
				a.DrawImageTopLeft(this.frameImages[1], b + this.frameImages[0].TileWidth() + j * this.frameImages[1].TileWidth(), d);
				a.DrawImageTopLeft(this.frameImages[6], b + this.frameImages[5].TileWidth() + j * this.frameImages[1].TileWidth(), d + r - this.frameImages[6].TileHeight());
			}
			a.DrawImageTopLeft(this.frameImages[5], b, d + r - this.frameImages[5].TileHeight());
			a.DrawImageTopLeft(this.frameImages[7], b + s - this.frameImages[7].TileWidth(), d + r - this.frameImages[7].TileHeight());
			a.SetColor(16777215);
			// After the tiles are drawn, the interior is filled with a solid rectangle inside the
			// corner insets.
			a.DrawSolidRect(b + this.frameImages[0].TileWidth(), d + this.frameImages[0].TileHeight(), s - this.frameImages[0].TileWidth() - this.frameImages[2].TileWidth(), r - this.frameImages[0].TileHeight() - this.frameImages[5].TileHeight());
		}

		public override void Update2()
		{
			if (this.previousScene != null)
			{
				this.previousScene.Update2();
			}
			if (this.mode == 0)
			{
				for (int i = 0; i < this.fields.Length; i++)
				{
					this.fields[i].Update();
				}
			}
		}

		public override void Tick()
		{
			if (this.mode == 0)
			{
				for (int i = 0; i < this.fields.Length; i++)
				{
					this.fields[i].HandleTouch();
				}
				// Toggling the checkbox clears IsTouchBegan, so base.Tick does not see that touch
				// again.
				if (GameScreen.IsTouchBegan && GameScreen.PointInRectInt(this.centerX - this.panelWidth / 2 + 15 + Fonts.Small.MeasureWidth(this.fieldLabels[0]) + this.fields[0].Width + 15, this.centerY - this.panelHeight / 2 + 10 + Fonts.Bold.GetHeight() + 3, HudRenderer.CheckboxSprite.FrameWidth, HudRenderer.CheckboxSprite.FrameHeight) && this.checkboxEnabled)
				{
					this.checkboxChecked = !this.checkboxChecked;
					GameScreen.IsTouchBegan = false;
				}
			}
			else if (GameScreen.IsTouchBegan && !GameScreen.PointInRectInt(this.centerX - this.panelWidth / 2, this.centerY - this.panelHeight / 2, this.panelWidth, this.panelHeight))
			{
				this.OnClose();
			}
			base.Tick();
		}

		public override void OnKey(int a)
		{
			if (this.mode == 0)
			{
				for (int i = 0; i < this.fields.Length; i++)
				{
					if (this.fields[i].IsFocused())
					{
						this.fields[i].HandleKey(a);
					}
				}
			}
			base.OnKey(a);
		}

		/// <summary>
		/// The previous scene is shown again and the fields and commands are dropped. Then the
		/// oldest queued request is opened. It is removed from the queue only after Open returns.
		/// </summary>
		public override void OnClose()
		{
			if (this.previousScene != null)
			{
				this.previousScene.Show();
			}
			this.fields = null;
			this.ItemDown = null;
			this.ItemLeft = null;
			if (this.pendingRequests.GetCount() > 0)
			{
				PendingRequest pending = (PendingRequest)this.pendingRequests.GetAt(0);
				// IsChecked is turned back into 1 or 0, and Open uses it as checkboxEnabled.
				this.Open(pending.Id, pending.Text, pending.Detail, pending.Kind, (sbyte)(pending.IsChecked ? 1 : 0));
				this.pendingRequests.RemoveAt(0);
			}
		}
	}
}

namespace Network
{
	/// <summary>
	/// Holds the arguments of a deferred Open call. b goes to Text (the sender), d goes to Detail
	/// (the message), and r == 1 is stored as IsChecked.
	/// </summary>
	internal class PendingRequest
	{
		public int Id;

		public string Text;

		public string Detail;

		public sbyte Kind;

		public bool IsChecked;

		public PendingRequest(int a, string b, string d, sbyte s, sbyte r)
		{
			this.Id = a;
			this.Text = b;
			this.Detail = d;
			this.Kind = s;
			this.IsChecked = (r == 1);
		}
	}
}
