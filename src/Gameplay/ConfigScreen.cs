/*
 * Singleton dialog that shows an item entry and a countdown beside a scrollable list of values,
 * over the screen that opened it. ReadState fills it from one packet: it resets the fields, opens
 * the dialog, then reads the request, rank, icon state, names, summary, countdown, cached text and
 * highlight text in that fixed order. The user can submit one level, or a low/high range, which
 * PacketSender4.SendIntPairQ sends as an integer pair. Update2 runs the parent screen and counts
 * the countdown down once per second. Draw paints the parent first, so the dialog appears on top.
 */
using System;
using Core;
using Network;
using App.Core;
using App.Localization;
namespace Gameplay
{
	public class ConfigScreen : BaseScreen
	{
		/// <summary>
		/// Shown after Text517 in the left frame, followed by the icon picked from iconState.
		/// </summary>
		public int Rank = 10;
		public static ConfigScreen Instance;
		public int PanelX;
		public int PanelY;
		public int PanelWidth;
		public int PanelHeight;
		public int Countdown;
		/// <summary>
		/// Draw and Update2 forward to this screen first; Open never sets it to this dialog itself,
		/// which would make them recurse.
		/// </summary>
		public BaseScreen Parent;
		public string Title = StringResources.rfc();
		public string Owner = StringResources.rfd();
		public string Summary = StringResources.rfe();
		/// <summary>
		/// When set to anything other than the GetString5() value, BuildValuesText returns it
		/// instead of joining Values.
		/// </summary>
		public string CachedText;
		/// <summary>
		/// Reset4 replaces this with null and ReadValues with packet data.
		/// </summary>
		public int[] Values = new int[]{1, 23, 231, 41, 1, 23, 231, 41, 1, 23, 231, 41, 1, 23, 231, 41, 1, 23, 231, 41, 1, 23, 231, 41};
		public Game.MoveAgent Request = new Game.MoveAgent();
		private Fonts timeFont;
		private Fonts titleFont;
		private Fonts summaryFont;
		private Fonts highlightFont;
		private DrawCommand closeButton;
		private DrawCommand submitLevelButton;
		private DrawCommand submitRangeButton;
		private TextField levelField;
		private TextureImage iconStateTwo;
		private TextureImage iconStateThree;
		private TextureImage iconStateOne;
		private TextureImage frameImage;
		private TextureImage[] extraImages;
		private TextField[] rangeFields;
		private string highlightText = StringResources.GetString5();
		private string statusText = StringResources.GetString5();
		/// <summary>
		/// Only 1, 2 and 3 pick an icon; any other value draws no icon and shifts the following
		/// label by 0.
		/// </summary>
		private sbyte iconState;
		private int lastTick;
		public static ConfigScreen GetInstance()
		{
			if (Instance != null)
			{
				return Instance;
			}
			// The instance is created lazily on first use and reused afterwards.
			return Instance = new ConfigScreen();
		}
		public ConfigScreen()
		{
			frameImage = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.rff());
			PanelX = GameScreen.ScreenWidth / 2;
			PanelY = GameScreen.ViewHeight / 2;
			PanelWidth = 450;
			PanelHeight = 250;
			iconStateThree = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.rem());
			iconStateTwo = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.rfg());
			iconStateOne = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.rfh());
			extraImages = new TextureImage[2];
			for (int index = 0; index < extraImages.Length; index++)
			{
				extraImages[index] = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.rfi() + index);
			}
			// These numeric arguments are passed as they stand; the bold flag differs between the
			// fonts.
			timeFont = new Fonts(10, 2410294, 2410294, 0, false);
			titleFont = new Fonts(10, 16715280, 16715280, 0, true);
			summaryFont = new Fonts(10, 2720192, 2720192, 0, true);
			summaryFont.Shadow = true;
			highlightFont = new Fonts(10, 16584209, 16584209, 0, false);
			Countdown = 0;
			// Reset4 overwrites these starting values whenever the dialog is opened through Open.
			Request = new Game.MoveAgent();
			Request.Speed = 10;
			Request.Label = StringResources.rfj();
			Request.Cooldown = 29;
			levelField = new TextField(StringTable.ValueSetY[0], this, null);
			levelField.PosX = PanelX - PanelWidth / 2 + 15 + 5 + 10;
			// The level field sits under the item image, title, time and two body lines. The range
			// fields below use 5 more spacing and 25 more rows, so they sit 30 units lower.
			levelField.PosY = PanelY - PanelHeight / 2 + 40 + 5 + 30 + frameImage.TileHeight() / 2 + 5 + Fonts.TitleFont.GetLineHeight() + timeFont.GetLineHeight() + 5 + Fonts.BodyFont.GetLineHeight() * 2 + 5;
			// With PanelWidth 450 this is 230 - 10 - reserveA - 10, which is 210 - reserveA.
			levelField.Width = (PanelWidth - 30 - 10) / 2 + 25 - 10 - ListMenu.reserveA - 10;
			levelField.Height = 25;
			levelField.SetMode(1);
			rangeFields = new TextField[2];
			rangeFields[0] = new TextField(StringTable.ValueSetY[1], this, null);
			rangeFields[1] = new TextField(StringTable.ValueSetY[2], this, null);
			rangeFields[0].PosX = PanelX - PanelWidth / 2 + 15 + 5 + 10;
			// The second range field starts 100 units right of the first: 50 of width plus a
			// 50-unit gap that holds the Text519 label.
			rangeFields[0].Width = rangeFields[1].Width = 50;
			rangeFields[0].Height = rangeFields[1].Height = 25;
			rangeFields[1].PosX = rangeFields[0].PosX + rangeFields[0].Width + 50;
			rangeFields[0].PosY = rangeFields[1].PosY = PanelY - PanelHeight / 2 + 40 + 5 + 30 + frameImage.TileHeight() / 2 + 5 + Fonts.TitleFont.GetLineHeight() + timeFont.GetLineHeight() + 10 + Fonts.BodyFont.GetLineHeight() * 2 + 5 + 25;
			rangeFields[0].SetMode(1);
			rangeFields[1].SetMode(1);
			// The command ids 0, 1 and 2 are the cases OnPointer switches on.
			closeButton = new DrawCommand(StringTable.Text003, 0, this);
			submitLevelButton = new DrawCommand(StringTable.ValueSetY[3], 1, this);
			submitLevelButton.OffsetX = levelField.PosX + levelField.Width + ListMenu.reserveA / 2 + 5;
			submitLevelButton.OffsetY = levelField.PosY;
			ItemDown = submitLevelButton;
			submitRangeButton = new DrawCommand(StringTable.ValueSetY[4], 2, this);
			submitRangeButton.OffsetX = rangeFields[1].PosX + rangeFields[1].Width + ListMenu.reserveA / 2 + 5;
			submitRangeButton.OffsetY = rangeFields[1].PosY;
			ItemUp = submitRangeButton;
		}
		/// <summary>
		/// Clears every displayed value before new data arrives. Speed -1 hides the item icon in
		/// Draw. Values becomes null, so the joined list is empty until CachedText or ReadValues
		/// supplies content. Showing submitRangeButton again re-arms the range submission check.
		/// </summary>
		public void Reset4()
		{
			Request = new Game.MoveAgent();
			Request.Speed = -1;
			Request.Label = StringResources.GetString5();
			Request.Cooldown = 0;
			Countdown = 0;
			levelField.SetText(StringResources.GetString5());
			rangeFields[0].SetText(StringResources.GetString5());
			rangeFields[1].SetText(StringResources.GetString5());
			Owner = StringResources.GetString5();
			CachedText = StringResources.GetString5();
			Values = null;
			submitRangeButton.IsVisible = true;
			Title = StringResources.GetString5();
			Summary = StringResources.GetString5();
		}
		public void DrawScrollbar()
		{
			// This is the same right-hand frame size as Draw. With a 450 by 250 panel, the width
			// is 175 and the height is 122. The content height is the wrapped line count times the
			// body line height, inside a 116-unit viewport.
			int width = PanelWidth - 30 - ((PanelWidth - 30 - 10) / 2 + 25) - 15;
			int height = (PanelHeight - 55) / 2 + 25;
			GameScreen.HudPanel.Setup(PanelX + PanelWidth / 2 - 15 - width, PanelY + PanelHeight / 2 - 20 - height + 3, width, Fonts.BodyFont.GetLineHeight(), width, Fonts.BodyFont.WrapText(BuildValuesText(), width - 10).Length * Fonts.BodyFont.GetLineHeight(), width, height - 6, Fonts.BodyFont.WrapText(BuildValuesText(), width - 10).Length);
		}
		/// <summary>
		/// Reset4 runs before showing, so a reopened dialog never shows values left over from the
		/// last one.
		/// </summary>
		public void Open(BaseScreen previous)
		{
			Reset4();
			// If the dialog is reopened from itself, the earlier Parent is kept.
			if (previous != this)
			{
				Parent = previous;
			}
			base.Show();
		}
		public override void Show()
		{
			base.Show();
		}
		public override void Draw(GuiPainter painter)
		{
			if (Parent != null)
			{
				Parent.Draw(painter);
			}
			GameScreen.BeginCameraTransform(painter);
			GameScreen.Backdrop.DrawDim(painter);
			GameScreen.Backdrop.DrawTitleBar(painter, PanelX - PanelWidth / 2, PanelY - PanelHeight / 2, PanelWidth, PanelHeight, -1, false);
			Fonts.Bold.DrawText(painter, StringTable.ValueSetY[5], PanelX, PanelY - PanelHeight / 2 + 15, 2);
			GameScreen.Backdrop.DrawLightFrame(painter, PanelX - PanelWidth / 2 + 15, PanelY - PanelHeight / 2 + 40, PanelWidth - 30, PanelHeight - 55);
			int left = PanelX - PanelWidth / 2 + 15 + 5;
			int top = PanelY - PanelHeight / 2 + 40 + 5;
			// For the 450 by 250 panel: left frame 230 by 185, right frame 175 by 122.
			int leftWidth = (PanelWidth - 30 - 10) / 2 + 25;
			int leftHeight = PanelHeight - 55 - 10;
			GameScreen.Backdrop.DrawDarkFrame(painter, left, top, leftWidth, leftHeight);
			int rightWidth = PanelWidth - 30 - ((PanelWidth - 30 - 10) / 2 + 25) - 15;
			int rightHeight = (PanelHeight - 55) / 2 + 25;
			GameScreen.Backdrop.DrawDarkFrame(painter, PanelX + PanelWidth / 2 - 15 - 5 - rightWidth, PanelY + PanelHeight / 2 - 10 - 10 - rightHeight, rightWidth, rightHeight);
			painter.DrawImageAt(frameImage, left + leftWidth / 2, top + 30, 3);
			// The catalog entry is drawn only for a real id. The Cooldown number is shown only
			// when Level is 1, matching ReadRequest, which reads Cooldown only in that case.
			if (Request.Speed != -1)
			{
				ItemCatalog.gdb(Request.Speed).Draw(painter, left + leftWidth / 2, top + 30, 3);
				if (Request.Level == 1)
				{
					Fonts.HighlightFont.DrawText(painter, Request.Cooldown.ToString(), left + leftWidth / 2 + frameImage.TileWidth() / 2 - 5, top + 30 + frameImage.TileHeight() / 2 - Fonts.HighlightFont.GetLineHeight() - 2, 1);
				}
			}
			if (Request.Label != null)
			{
				Fonts.TitleFont.DrawText(painter, Request.Label, left + leftWidth / 2, top + 30 + frameImage.TileHeight() / 2 + 5, 2);
			}
			else
			{
				// A missing label is filled from the catalog, but it is only drawn from the next
				// frame on.
				Request.Label = ItemCatalog.gdb(Request.Speed).dip;
			}
			timeFont.DrawText(painter, GameScreen.FormatTime(Countdown), left + leftWidth / 2, top + 30 + frameImage.TileHeight() / 2 + 5 + Fonts.TitleFont.GetLineHeight(), 2);
			int spacing = 5;
			Fonts.BodyFont.DrawText(painter, statusText, left + 10, top + 30 + frameImage.TileHeight() / 2 + 5 + Fonts.TitleFont.GetLineHeight() + timeFont.GetLineHeight() + spacing, 0);
			Fonts.BodyFont.DrawText(painter, StringTable.Text517 + StringResources.GetString86() + Rank, left + 10, top + 30 + frameImage.TileHeight() / 2 + 5 + Fonts.TitleFont.GetLineHeight() + timeFont.GetLineHeight() + spacing + Fonts.BodyFont.GetLineHeight(), 0);
			TextureImage icon = null;
			if (iconState == 1)
			{
				icon = iconStateOne;
			}
			else if (iconState == 2)
			{
				icon = iconStateTwo;
			}
			else if (iconState == 3)
			{
				icon = iconStateThree;
			}
			painter.DrawImageAt(icon, left + 10 + Fonts.BodyFont.MeasureWidth(StringTable.Text517 + StringResources.GetString86() + Rank) + 3, top + 30 + frameImage.TileHeight() / 2 + 5 + Fonts.TitleFont.GetLineHeight() + timeFont.GetLineHeight() + spacing + Fonts.BodyFont.GetLineHeight() - 3, 0);
			Fonts.BodyFont.DrawText(painter, StringResources.owa() + StringTable.Text518, left + 10 + Fonts.BodyFont.MeasureWidth(StringTable.Text517 + StringResources.GetString86() + Rank) + 3 + (icon != null ? icon.TileWidth() : 0) + 3, top + 30 + frameImage.TileHeight() / 2 + 5 + Fonts.TitleFont.GetLineHeight() + timeFont.GetLineHeight() + spacing + Fonts.BodyFont.GetLineHeight(), 0);
			Fonts.BodyFont.DrawText(painter, StringTable.Text519, rangeFields[0].PosX + rangeFields[0].Width + 25, rangeFields[0].PosY + 5, 2);
			levelField.Draw(painter);
			for (int fieldIndex = 0; fieldIndex < rangeFields.Length; fieldIndex++)
			{
				rangeFields[fieldIndex].Draw(painter);
			}
			GameScreen.BeginCameraTransform(painter);
			int infoX = PanelX + PanelWidth / 2 - 15 - 5 - rightWidth;
			int infoY = top + 5;
			Fonts.BodyFont.DrawText(painter, StringTable.Text521 + StringResources.GetString86(), infoX, infoY, 0);
			titleFont.DrawText(painter, Title, infoX + Fonts.BodyFont.MeasureWidth(StringTable.Text521 + StringResources.GetString86()), infoY, 0);
			Fonts.BodyFont.DrawText(painter, StringTable.Text522 + StringResources.GetString86(), infoX, infoY + Fonts.BodyFont.GetLineHeight(), 0);
			Fonts.BodyFont.DrawText(painter, Owner, infoX + Fonts.BodyFont.MeasureWidth(StringTable.Text522 + StringResources.GetString86()) + 3, infoY + Fonts.BodyFont.GetLineHeight(), 0);
			Fonts.BodyFont.DrawText(painter, StringTable.Text523 + StringResources.GetString86(), infoX, infoY + Fonts.BodyFont.GetLineHeight() * 2, 0);
			summaryFont.DrawText(painter, Summary, infoX + Fonts.BodyFont.MeasureWidth(StringTable.Text523 + StringResources.GetString86()), infoY + Fonts.BodyFont.GetLineHeight() * 2, 0);
			Fonts.BodyFont.DrawText(painter, StringTable.Text524 + StringResources.GetString86(), infoX, infoY + Fonts.BodyFont.GetLineHeight() * 3, 0);
			// Clips to the right frame and shifts the content up by the scroll amount, so only the
			// visible part of the wrapped list shows.
			painter.SetClip(PanelX + PanelWidth / 2 - 15 - rightWidth, PanelY + PanelHeight / 2 - 20 - rightHeight + 3, rightWidth, rightHeight - 6);
			painter.Translate(0, -GridScroller.HorizontalScroll);
			string[] lines = Fonts.BodyFont.WrapText(BuildValuesText(), rightWidth - 10);
			bool highlighted = false;
			for (int line = 0; line < lines.Length; line++)
			{
				string text = lines[line];
				string[] parts = new string[]{StringResources.GetString5(), StringResources.GetString5(), StringResources.GetString5()};
				// Only the first wrapped line that contains highlightText is split. Its first
				// match becomes three parts, and the middle part is drawn with highlightFont. For
				// example, "ab23cd" with highlight "23" gives "ab", "23" and "cd".
				if (!highlightText.Equals(StringResources.GetString5()) && text.IndexOf(highlightText) != -1 && !highlighted)
				{
					highlighted = true;
					parts[0] = text.Substring(0, text.IndexOf(highlightText));
					parts[1] = highlightText;
					parts[2] = text.Substring(text.IndexOf(highlightText) + highlightText.Length, text.Length - text.IndexOf(highlightText) - highlightText.Length);
					int offset = 0;
					for (int part = 0; part < parts.Length; part++)
					{
						Fonts font = null;
						if (part == 1)
						{
							font = highlightFont;
						}
						else
						{
							font = Fonts.BodyFont;
						}
						font.DrawText(painter, parts[part], PanelX + PanelWidth / 2 - 15 - rightWidth + offset, PanelY + PanelHeight / 2 - 10 - 10 - rightHeight + 3 + (line * font.GetLineHeight() + 1), 0);
						// Each part starts 1 unit after the measured width of the one before, so
						// the three pieces line up on one row.
						offset += font.MeasureWidth(parts[part]) + 1;
					}
				}
				else
				{
					Fonts.BodyFont.DrawText(painter, lines[line], PanelX + PanelWidth / 2 - 15 - rightWidth, PanelY + PanelHeight / 2 - 10 - 10 - rightHeight + 3 + (line * Fonts.BodyFont.GetLineHeight() + 1), 0);
				}
			}
			GameScreen.BeginCameraTransform(painter);
			base.Draw(painter);
		}
		private string BuildValuesText()
		{
			// Text from the server takes precedence. Otherwise Values are joined with the ots()
			// separator, and a null array gives the GetString5() value.
			if (!CachedText.Equals(StringResources.GetString5()))
			{
				return CachedText;
			}
			string text = StringResources.GetString5();
			if (Values != null)
			{
				for (int index = 0; index < Values.Length; index++)
				{
					text = text + Values[index];
					if (index < Values.Length - 1)
					{
						text += StringResources.ots();
					}
				}
			}
			return text;
		}
		public override void Update2()
		{
			if (Parent != null)
			{
				Parent.Update2();
			}
			// GetSeconds is compared with the last decrement, so Countdown drops at most once per
			// elapsed second and stops at 0.
			if (GameScreen.GetSeconds() - lastTick >= 1 && Countdown > 0)
			{
				lastTick = GameScreen.GetSeconds();
				Countdown--;
			}
			levelField.Update();
			for (int index = 0; index < rangeFields.Length; index++)
			{
				rangeFields[index].Update();
			}
			// Running this every frame lets the range button state follow what is typed.
			UpdateSubmitEnabled();
		}
		public override void Tick()
		{
			base.Tick();
			// Clears the drag flag, then closes the dialog through the close button when the point
			// test against the panel's full-height column fails.
			if (GameScreen.IsDragging)
			{
				GameScreen.IsDragging = false;
				if (!GameScreen.PointInRectInt(PanelX - PanelWidth / 2, 0, PanelWidth, GameScreen.ScreenHeight))
				{
					closeButton.Invoke();
				}
			}
		}
		public override void OnKey(int key)
		{
			// Keys go to whichever fields report focus, then to the base screen.
			if (levelField.IsFocused())
			{
				levelField.HandleKey(key);
			}
			for (int index = 0; index < rangeFields.Length; index++)
			{
				if (rangeFields[index].IsFocused())
				{
					rangeFields[index].HandleKey(key);
				}
			}
			base.OnKey(key);
		}
		public override void OnPointer(int command, int argument)
		{
			switch (command)
			{
			case 0:
				// Closing hands control back by showing the parent screen again.
				Parent.Show();
				return;
			case 1:
				SubmitLevel();
				return;
			case 2:
				SubmitRange();
				return;
			default:
				return;
			}
		}
		public void SubmitLevel()
		{
			try
			{
				// Empty or non-numeric input, or input beyond int range, makes int.Parse throw,
				// and the catch shows Text525. On success the level is sent with -1 as the second
				// value, and the field is cleared.
				int level = int.Parse(levelField.GetText());
				Logger.LogInfo(StringResources.rfk() + StringTable.ValueSetY[3] + StringResources.GetString86() + level);
				PacketSender4.GetInstance().SendIntPairQ(level, -1);
				levelField.SetText(StringResources.GetString5());
			}
			catch (Exception)
			{
				GameScreen.OpenDialog(StringTable.Text525);
			}
		}
		public void SubmitRange()
		{
			// Runs only after UpdateSubmitEnabled has set IsVisible to false, which happens once
			// both range fields hold text other than the GetString5() value.
			if (!submitRangeButton.IsVisible)
			{
				try
				{
					int low = int.Parse(rangeFields[0].GetText());
					int high = int.Parse(rangeFields[1].GetText());
					// The pair is accepted only when 0 < low < high. For example, 5 and 10 are
					// sent, while 10 and 5 open Text526.
					if (low < high && low > 0 && high > 0)
					{
						Logger.LogInfo(StringResources.rfk() + StringTable.ValueSetY[4] + StringResources.GetString86() + low + StringResources.rfl() + high);
						PacketSender4.GetInstance().SendIntPairQ(low, high);
						rangeFields[0].SetText(StringResources.GetString5());
						rangeFields[1].SetText(StringResources.GetString5());
					}
					else
					{
						GameScreen.OpenDialog(StringTable.Text526);
					}
				}
				catch (Exception)
				{
					GameScreen.OpenDialog(StringTable.Text525);
				}
			}
		}
		public void UpdateSubmitEnabled()
		{
			string low = rangeFields[0].GetText();
			string high = rangeFields[1].GetText();
			// Nothing here sets IsVisible back to true; only Reset4 does.
			if (low != null && !low.Equals(StringResources.GetString5()) && high != null && !high.Equals(StringResources.GetString5()))
			{
				submitRangeButton.IsVisible = false;
			}
		}
		/// <summary>
		/// Reads a signed byte Level, a 32-bit Cooldown only when Level is 1, then a 32-bit
		/// remaining value. Remaining -1 selects the Text272 wording; any other value is shown as a
		/// number before Text267.
		/// </summary>
		public void ReadRequest(short id, Packet packet)
		{
			try
			{
				Request = new Game.MoveAgent();
				Request.Speed = id;
				Request.Level = packet.GetPayload().ReadSignedByte();
				if (Request.Level == 1)
				{
					Request.Cooldown = packet.GetPayload().ReadInt32();
				}
				// The label comes from the catalog entry for the id, replacing any label already
				// set.
				Request.Label = ItemCatalog.gdb(Request.Speed).dip;
				int remaining = packet.GetPayload().ReadInt32();
				if (remaining == -1)
				{
					statusText = StringTable.Text516 + StringResources.GetString86() + StringTable.Text272;
				}
				else
				{
					statusText = StringTable.Text516 + StringResources.GetString86() + remaining + StringResources.GetString78() + StringTable.Text267;
				}
			}
			catch (Exception)
			{
			}
		}
		public void ReadRank(Packet packet)
		{
			try
			{
				Rank = packet.GetPayload().ReadInt32();
			}
			catch (Exception)
			{
			}
		}
		public void ReadCountdown(Packet packet)
		{
			try
			{
				// Stores the 16-bit value with no scaling, unlike the value ReadState multiplies
				// by 60.
				Countdown = packet.GetPayload().ReadInt16();
			}
			catch (Exception)
			{
			}
		}
		public void ReadNames(Packet packet)
		{
			try
			{
				// Reads two UTF-8 strings and then the two summary integers. A failure anywhere is
				// caught here, leaving later fields at their previous values.
				Title = packet.GetPayload().ReadUtf8String();
				Owner = packet.GetPayload().ReadUtf8String();
				ReadSummary(packet);
			}
			catch (Exception)
			{
			}
		}
		/// <summary>
		/// No catch here, so read errors reach the caller. The text puts the second integer after
		/// Text520 and the first after Text519.
		/// </summary>
		public void ReadSummary(Packet packet)
		{
			int firstValue = packet.GetPayload().ReadInt32();
			int secondValue = packet.GetPayload().ReadInt32();
			Summary = StringTable.Text520 + StringResources.GetString78() + secondValue + StringResources.GetString78() + StringTable.Text519 + StringResources.GetString78() + firstValue;
		}
		public void ReadValues(Packet packet)
		{
			try
			{
				// A signed byte limits the count to 127. A negative count makes the array
				// allocation throw, which is caught and leaves Values as it was.
				short count = packet.GetPayload().ReadSignedByte();
				Values = new int[count];
				for (int index = 0; index < count; index++)
				{
					Values[index] = packet.GetPayload().ReadInt32();
				}
			}
			catch (Exception)
			{
			}
		}
		public void ReadState(Packet packet)
		{
			try
			{
				Reset4();
				// Open resets again and shows the dialog over the current scene.
				GetInstance().Open(GameScreen.CurrentScene);
				short id = packet.GetPayload().ReadInt16();
				// An id of -1 leaves every field reset. Otherwise the fields must be read in
				// exactly this order to match the packet. Each inner reader catches its own
				// errors, so reading continues with the next field after one fails.
				if (id != -1)
				{
					ReadRequest(id, packet);
					ReadRank(packet);
					iconState = packet.GetPayload().ReadSignedByte();
					ReadNames(packet);
					// Scaled by 60, while Update2 removes 1 per second.
					Countdown = packet.GetPayload().ReadInt32() * 60;
					CachedText = packet.GetPayload().ReadUtf8String();
					highlightText = packet.GetPayload().ReadUtf8String();
				}
				// Sizes the scroll area from the text just loaded, so it must run after CachedText
				// is set.
				DrawScrollbar();
			}
			catch (Exception)
			{
			}
		}
	}
}
