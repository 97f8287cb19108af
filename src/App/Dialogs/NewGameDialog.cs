/*
 * Collects nine text values in a scrolling form and sends them through PacketSender4. GetInstance
 * returns one shared dialog, and BuildLayout creates and positions the fields, optionally
 * prefilling them. BuildLayout also wires the down-slot command to Submit through SubmitCallback.
 * Each Update2 call resets non-numeric text in the three number fields and advances the scroll
 * animation. Tick, OnKey and Draw route updates, key presses and painting to the fields. Submit
 * stops at the first required field still holding its initial value and opens a message; otherwise
 * it shows a wait box and sends all nine values.
 */
using System;
using App.Core;
using App.Localization;
using Core;
using Network;

namespace App.Dialogs
{
	public class NewGameDialog : BaseScreen
	{
		public static NewGameDialog GetInstance()
		{
			if (Instance != null)
			{
				return Instance;
			}
			return Instance = new NewGameDialog();
		}

		/// <summary>
		/// Passing true prefills each field from resources instead of the initial value. Rows are
		/// stacked from the panel top. With panelWidth 280, the inner width num2 is 252 and each
		/// number box is (252-8)/3 = 81 wide. The number boxes are placed right to left from the
		/// right margin: Third at panelX+185, Second at panelX+100 and First at panelX+15.
		/// </summary>
		public void BuildLayout(bool a)
		{
			panelWidth = 280;
			if (panelWidth > GameScreen.ScreenWidth)
			{
				panelWidth = GameScreen.ScreenWidth;
			}
			panelHeight = 210;
			panelX = (GameScreen.ScreenWidth - panelWidth) / 2;
			// The panel is centred vertically, then raised by half of ListMenu.reserveB and by one
			// title line, then lowered 10 pixels; the first row starts 15 pixels below the title
			// line.
			panelY = ((GameScreen.ScreenHeight - panelHeight) / 2) - (ListMenu.reserveB / 2) + 10 - titleFont.GetLineHeight();
			int num = panelY + titleFont.GetLineHeight() + 15;
			int num2 = panelWidth - 28;
			NameBox = new TextField(StringResources.GetString5(), this, new NoOpCallback());
			NameBox.FieldId = StringResources.rpy();
			NameBox.LabelText = StringResources.rpz();
			NameBox.AllowSymbols = false;
			NameBox.Width = num2;
			if (a)
			{
				NameBox.SetText(StringResources.rqa());
			}
			else
			{
				NameBox.SetText(StringResources.GetString5());
			}
			NameBox.SetMode(0);
			NameBox.PosX = panelX + 14;
			NameBox.PosY = num;
			num += NameBox.Height + 2;
			int num3 = (num2 - 8) / 3;
			ThirdValueBox = new TextField(StringResources.GetString5(), this, new NoOpCallback());
			ThirdValueBox.FieldId = StringResources.rqb();
			ThirdValueBox.LabelText = StringResources.rqc();
			ThirdValueBox.AllowSymbols = false;
			ThirdValueBox.Width = num3;
			if (a)
			{
				ThirdValueBox.SetText(StringResources.rqd());
			}
			else
			{
				ThirdValueBox.SetText(StringResources.GetString5());
			}
			ThirdValueBox.SetMode(1);
			ThirdValueBox.PosX = (panelX + panelWidth) - 14 - ThirdValueBox.Width;
			ThirdValueBox.PosY = num;
			SecondValueBox = new TextField(StringResources.GetString5(), this, new NoOpCallback());
			SecondValueBox.FieldId = StringResources.rqe();
			SecondValueBox.LabelText = StringResources.rqf();
			SecondValueBox.AllowSymbols = false;
			SecondValueBox.Width = num3;
			if (a)
			{
				SecondValueBox.SetText(StringResources.GetString281());
			}
			else
			{
				SecondValueBox.SetText(StringResources.GetString5());
			}
			SecondValueBox.SetMode(1);
			SecondValueBox.PosX = (ThirdValueBox.PosX - 4) - num3;
			SecondValueBox.PosY = num;
			FirstValueBox = new TextField(StringResources.GetString5(), this, new NoOpCallback());
			FirstValueBox.FieldId = StringResources.rqg();
			FirstValueBox.LabelText = StringResources.rqh();
			FirstValueBox.AllowSymbols = false;
			FirstValueBox.Width = num3;
			if (a)
			{
				FirstValueBox.SetText(StringResources.GetString281());
			}
			else
			{
				FirstValueBox.SetText(StringResources.GetString5());
			}
			FirstValueBox.SetMode(1);
			FirstValueBox.PosX = (SecondValueBox.PosX - 4) - num3;
			FirstValueBox.PosY = num;
			// Every row advance uses NameBox's height plus 2, whichever field occupies the row.
			num += NameBox.Height + 2;
			FourthBox = new TextField(StringResources.GetString5(), this, new NoOpCallback());
			FourthBox.FieldId = StringResources.rqi();
			FourthBox.LabelText = StringResources.rqj();
			FourthBox.AllowSymbols = false;
			FourthBox.Width = num2;
			if (a)
			{
				FourthBox.SetText(StringResources.rqk());
			}
			else
			{
				FourthBox.SetText(StringResources.GetString5());
			}
			FourthBox.SetMode(0);
			FourthBox.PosX = panelX + 14;
			FourthBox.PosY = num;
			num += NameBox.Height + 2;
			FifthBox = new TextField(StringResources.GetString5(), this, new NoOpCallback());
			FifthBox.FieldId = StringResources.rql();
			FifthBox.LabelText = StringResources.rqm();
			FifthBox.AllowSymbols = false;
			FifthBox.Width = num2;
			if (a)
			{
				FifthBox.SetText(StringResources.rqn());
			}
			else
			{
				FifthBox.SetText(StringResources.GetString5());
			}
			FifthBox.SetMode(1);
			FifthBox.PosX = panelX + 14;
			FifthBox.PosY = num;
			num += NameBox.Height + 2;
			SixthBox = new TextField(StringResources.GetString5(), this, new NoOpCallback());
			SixthBox.FieldId = StringResources.rqo();
			SixthBox.LabelText = StringResources.rqp();
			SixthBox.AllowSymbols = false;
			// This row pairs two boxes. SixthBox starts at the left margin and is (252-5)/2 = 123
			// wide. SeventhBox is 126 wide, starts at panelX+140 and ends at the right margin.
			SixthBox.Width = (num2 - 5) / 2;
			if (a)
			{
				SixthBox.SetText(StringResources.rqq());
			}
			else
			{
				SixthBox.SetText(StringResources.GetString5());
			}
			SixthBox.SetMode(0);
			SixthBox.PosX = panelX + 14;
			SixthBox.PosY = num;
			SeventhBox = new TextField(StringResources.GetString5(), this, new NoOpCallback());
			SeventhBox.FieldId = StringResources.rqr();
			SeventhBox.LabelText = StringResources.rqs();
			SeventhBox.AllowSymbols = false;
			SeventhBox.Width = num2 / 2;
			if (a)
			{
				SeventhBox.SetText(StringResources.rqk());
			}
			else
			{
				SeventhBox.SetText(StringResources.GetString5());
			}
			SeventhBox.SetMode(0);
			SeventhBox.PosX = (panelX + panelWidth) - ((num2 / 2) + 14);
			SeventhBox.PosY = num;
			num += NameBox.Height + 2;
			EighthBox = new TextField(StringResources.GetString5(), this, new NoOpCallback());
			EighthBox.FieldId = StringResources.rqt();
			EighthBox.LabelText = StringResources.rqu();
			EighthBox.AllowSymbols = false;
			EighthBox.Width = num2;
			if (a)
			{
				EighthBox.SetText(StringResources.rqn());
			}
			else
			{
				EighthBox.SetText(StringResources.GetString5());
			}
			EighthBox.SetMode(0);
			EighthBox.PosX = panelX + 14;
			EighthBox.PosY = num;
			// The note wraps at 10 pixels inside each side. The panel height is recomputed to fit
			// the rows, the wrapped note and a title line, and is capped at the view height minus
			// ListMenu.reserveB.
			noteLines = Fonts.BodyFont.WrapText(StringResources.rqv(), panelWidth - 20);
			panelHeight = num + (Fonts.BodyFont.GetLineHeight() * noteLines.Length) + 5 + titleFont.GetLineHeight();
			if (panelHeight > (GameScreen.ViewHeight - ListMenu.reserveB))
			{
				panelHeight = GameScreen.ViewHeight - ListMenu.reserveB;
			}
			this.Show();
			this.scrollMax = num - panelWidth;
			if (this.scrollMax < 0)
			{
				this.scrollMax = 0;
			}
			// Each rebuild of the layout restarts scrolling at offset 0.
			this.scrollTarget = 0;
			this.scrollOffset = 0;
			this.ItemDown = new DrawCommand(StringResources.ojf(), new SubmitCallback());
			// The submit command is centred under the panel, 2 pixels below its bottom edge.
			this.ItemDown.OffsetX = panelX + (panelWidth / 2);
			this.ItemDown.OffsetY = panelY + panelHeight + 2;
			GameScreen.CloseOverlays();
		}

		public override void Update2()
		{
			this.ValidateNumbers();
			this.UpdateScroll();
		}

		/// <summary>
		/// Because this runs every Update2, any text that int.Parse rejects is replaced at once.
		/// The first two fields fall back to their shared prefill value and the third falls back to
		/// its own. A field still holding the initial value is left alone, so Submit can report it
		/// as missing.
		/// </summary>
		private void ValidateNumbers()
		{
			if (!FirstValueBox.GetText().Equals(StringResources.GetString5()))
			{
				string nse = FirstValueBox.GetText();
				try
				{
					int.Parse(nse);
				}
				catch (Exception)
				{
					FirstValueBox.SetText(StringResources.GetString281());
				}
			}
			if (!SecondValueBox.GetText().Equals(StringResources.GetString5()))
			{
				string nse2 = SecondValueBox.GetText();
				try
				{
					int.Parse(nse2);
				}
				catch (Exception)
				{
					SecondValueBox.SetText(StringResources.GetString281());
				}
			}
			if (!ThirdValueBox.GetText().Equals(StringResources.GetString5()))
			{
				string nse3 = ThirdValueBox.GetText();
				try
				{
					int.Parse(nse3);
				}
				catch (Exception)
				{
					ThirdValueBox.SetText(StringResources.rqd());
				}
			}
		}

		/// <summary>
		/// Fields are checked in the order Name, First, Second, Third, Fourth, Fifth, Sixth,
		/// Seventh, and only the first one still at its initial value gets a message. EighthBox is
		/// sent without this check. The three numbers are parsed here, relying on ValidateNumbers
		/// having reset non-numeric text.
		/// </summary>
		public void Submit()
		{
			if (NameBox.GetText().Equals(StringResources.GetString5()))
			{
				GameScreen.OpenDialog(StringResources.rqw());
				return;
			}
			if (FirstValueBox.GetText().Equals(StringResources.GetString5()))
			{
				GameScreen.OpenDialog(StringResources.rqx());
				return;
			}
			if (SecondValueBox.GetText().Equals(StringResources.GetString5()))
			{
				GameScreen.OpenDialog(StringResources.rqy());
				return;
			}
			if (ThirdValueBox.GetText().Equals(StringResources.GetString5()))
			{
				GameScreen.OpenDialog(StringResources.rqz());
				return;
			}
			if (FourthBox.GetText().Equals(StringResources.GetString5()))
			{
				GameScreen.OpenDialog(StringResources.rra());
				return;
			}
			if (FifthBox.GetText().Equals(StringResources.GetString5()))
			{
				GameScreen.OpenDialog(StringResources.rrb());
				return;
			}
			if (SixthBox.GetText().Equals(StringResources.GetString5()))
			{
				GameScreen.OpenDialog(StringResources.rrc());
				return;
			}
			if (SeventhBox.GetText().Equals(StringResources.GetString5()))
			{
				GameScreen.OpenDialog(StringResources.rrd());
				return;
			}
			GameScreen.OpenWaitBox();
			PacketSender4.GetInstance().SendNineFields(this.NameBox.GetText(), int.Parse(this.FirstValueBox.GetText()), int.Parse(this.SecondValueBox.GetText()), int.Parse(this.ThirdValueBox.GetText()), this.FourthBox.GetText(), this.FifthBox.GetText(), this.SixthBox.GetText(), this.SeventhBox.GetText(), this.EighthBox.GetText());
		}

		/// <summary>
		/// While scrollVelocity is non-zero, the offset moves by velocity/15 each call and the
		/// velocity decays by velocity/20+1. For example, 300 moves the offset 20 and drops to 284.
		/// Past either end, the velocity is first clamped to ±500, cut by a fifth, and zeroed once
		/// its magnitude is under 110.
		/// </summary>
		public void UpdateScroll()
		{
			if (cooldownTicks > 0)
			{
				cooldownTicks--;
			}
			if (scrollVelocity != 0)
			{
				if (scrollOffset < 0 || scrollOffset > scrollMax)
				{
					if (scrollVelocity > 500)
					{
						scrollVelocity = 500;
					}
					else if (scrollVelocity < -500)
					{
						scrollVelocity = -500;
					}
					scrollVelocity -= scrollVelocity / 5;
					if (TrigMath.Abs(scrollVelocity / 10) <= 10)
					{
						scrollVelocity = 0;
					}
				}
				scrollOffset += scrollVelocity / 15;
				// Matching the target to the offset keeps the easing step below idle during a
				// fling.
				scrollTarget = scrollOffset;
				if (scrollVelocity != 0)
				{
					scrollVelocity -= (scrollVelocity / 20) + 1;
				}
			}
			else if (scrollOffset < 0)
			{
				// Once the fling has stopped, an offset past either end targets the nearest end,
				// and the easing below moves it there.
				scrollTarget = 0;
			}
			else if (scrollOffset > scrollMax)
			{
				scrollTarget = scrollMax;
			}
			// The offset eases about a quarter of the remaining gap per call, carried in
			// sixteenths. From -40 toward 0: a step of 160 moves it to -30. A step of 120 then
			// moves 7 to -23 and keeps 8 in scrollRemainder for the next call.
			if (scrollOffset != scrollTarget)
			{
				scrollStep = (scrollTarget - scrollOffset) << 2;
				scrollRemainder += scrollStep;
				scrollOffset += scrollRemainder >> 4;
				scrollRemainder &= 15;
			}
		}

		/// <summary>
		/// The first six fields form one else-if chain, so a key goes to the first focused one in
		/// the order Name, Third, Second, First, Fourth, Fifth. Sixth, Seventh and Eighth are then
		/// checked separately, and each returns after handling the key.
		/// </summary>
		public override void OnKey(int A_1)
		{
			if (NameBox.IsFocused())
			{
				NameBox.HandleKey(A_1);
			}
			else if (ThirdValueBox.IsFocused())
			{
				ThirdValueBox.HandleKey(A_1);
			}
			else if (SecondValueBox.IsFocused())
			{
				SecondValueBox.HandleKey(A_1);
			}
			else if (FirstValueBox.IsFocused())
			{
				FirstValueBox.HandleKey(A_1);
			}
			else if (FourthBox.IsFocused())
			{
				FourthBox.HandleKey(A_1);
			}
			else if (FifthBox.IsFocused())
			{
				FifthBox.HandleKey(A_1);
			}
			if (SixthBox.IsFocused())
			{
				SixthBox.HandleKey(A_1);
				return;
			}
			if (SeventhBox.IsFocused())
			{
				SeventhBox.HandleKey(A_1);
				return;
			}
			if (EighthBox.IsFocused())
			{
				EighthBox.HandleKey(A_1);
				return;
			}
		}

		public override void Tick()
		{
			base.Tick();
			NameBox.Update();
			ThirdValueBox.Update();
			SecondValueBox.Update();
			FirstValueBox.Update();
			FourthBox.Update();
			FifthBox.Update();
			SixthBox.Update();
			SeventhBox.Update();
			EighthBox.Update();
		}

		/// <summary>
		/// Screen limits and the camera transform are applied even when another modal is active;
		/// only the panel itself is skipped then. Note lines are drawn from the panel's horizontal
		/// middle, like the title. They stack up from 15 pixels above the panel bottom, with 2
		/// pixels less spacing than the font's line height.
		/// </summary>
		public override void Draw(GuiPainter A_1)
		{
			GameScreen.ScreenLimits.iqq(A_1);
			GameScreen.ScreenLimits.iqv(A_1);
			GameScreen.BeginCameraTransform(A_1);
			if (GameScreen.ActiveModal != null)
			{
				return;
			}
			GameScreen.Backdrop.DrawTitleBar(A_1, panelX, panelY, panelWidth, panelHeight, -1, false);
			titleFont.DrawText(A_1, title, panelX + (panelWidth / 2), panelY + 10, 2);
			for (int i = 0; i < noteLines.Length; i++)
			{
				Fonts.BodyFont.DrawText(A_1, noteLines[i], panelX + (panelWidth / 2), (panelY + panelHeight - 15 - ((Fonts.BodyFont.GetLineHeight() - 2) * noteLines.Length)) + (i * (Fonts.BodyFont.GetLineHeight() - 2)), 2);
			}
			NameBox.Draw(A_1);
			ThirdValueBox.Draw(A_1);
			SecondValueBox.Draw(A_1);
			FirstValueBox.Draw(A_1);
			FourthBox.Draw(A_1);
			FifthBox.Draw(A_1);
			SixthBox.Draw(A_1);
			SeventhBox.Draw(A_1);
			EighthBox.Draw(A_1);
			GameScreen.BeginCameraTransform(A_1);
			base.Draw(A_1);
		}

		/// <summary>
		/// Instance stays set, so a later GetInstance returns this same dialog with its fields.
		/// </summary>
		public void Close()
		{
			GameScreen.CloseOverlays();
			MainScene.jaw().LoadBoard();
		}

		public static NewGameDialog Instance;

		private int panelX;

		private int panelY;

		private int panelWidth;

		private int panelHeight;

		public TextField NameBox;

		public TextField FirstValueBox;

		public TextField SecondValueBox;

		public TextField ThirdValueBox;

		public TextField FourthBox;

		public TextField FifthBox;

		public TextField SixthBox;

		public TextField SeventhBox;

		public TextField EighthBox;

		private int scrollTarget;

		private int scrollOffset;

		/// <summary>
		/// Sub-pixel part of the easing movement in sixteenths, 0 to 15 after each easing step.
		/// </summary>
		private int scrollRemainder;

		private int scrollStep;

		/// <summary>
		/// Largest resting scroll offset, clamped to at least 0 in BuildLayout.
		/// </summary>
		private int scrollMax;

		private string title = StringResources.rre();

		private Fonts titleFont = Fonts.ValueFont;

		public static bool isPreviewMode;

		public static bool isTestMode;

		private string[] noteLines;

		private int cooldownTicks;

		/// <summary>
		/// Fling speed: UpdateScroll moves the offset by a fifteenth of it per call and decays it
		/// toward zero.
		/// </summary>
		private int scrollVelocity;

		/// <summary>
		/// Runs Submit on the shared dialog when the down-slot command fires.
		/// </summary>
		private class SubmitCallback : IResettable
		{
			public void Execute()
			{
				NewGameDialog.GetInstance().Submit();
			}

			public SubmitCallback()
			{
			}
		}

		/// <summary>
		/// Callback given to every text field; its Execute does nothing.
		/// </summary>
		private class NoOpCallback : IResettable
		{
			public void Execute()
			{
			}

			public NoOpCallback()
			{
			}
		}
	}
}
