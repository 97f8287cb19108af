/*
 * Holds a seven-row settings panel plus a volume, persisted as signed bytes under the options
 * record and shared through GetInstance. Rows 0–4 are two-state toggles, and row 6 steps through
 * values that choose Unity's fixed time step. Row 5 picks an entry of StringTable.MappedGroups[5]
 * shown as a sprite. Tapping row 5 switches drawing to a reversed list, and picking from that list
 * goes through a confirmation dialog carrying a DismissHandler. Show, the load methods and
 * ApplySettings push the values into audio, camera and timing state. SaveSettings reinitialises
 * the string tables when setting 5 changes.
 */
using System;
using System.IO;

using App.Core;
using App.Localization;
using Core;
using Game;
using Network;

using UnityEngine;

namespace App.Dialogs
{
	public class OptionsScreen : BaseScreen
	{
		public static OptionsScreen instance;
		
		private int frameCounter;
		private int optionCount = 7;
		
		public int volume = 100;
		/// <summary>
		/// Indices 0–4 hold 0 or 1, index 5 indexes MappedGroups[5], and index 6 selects the fixed
		/// time step; LoadLayout reallocates the array to zeros.
		/// </summary>
		public int[] settings;
		
		private int slideOffset;
		
		private int padding;
		
		public const int QualityOff = 0;
		
		public const int QualityLow = 1;
		
		public const int QualityMedium = 2;
		
		public const int QualityHigh = 3;
		
		private BaseScreen previousScreen;
		
		public static bool savedDataMissing;
		public static bool soundEnabled;
		
		private bool[] rowVisible;
		
		public int panelX;
		
		public int panelY;
		
		public int panelWidth;
		
		public int panelHeight;

		public int rowHeight;

		public TextureImage[] valueSprites;

        /// <summary>
        /// True while the row-5 list is open; Draw then uses DrawReversed, and Tick skips base.Tick
        /// and its tap-outside close.
        /// </summary>
        public bool isDraggingSlot;
        /// <summary>
        /// Icon size and position recorded by DrawContent for the row-5 hit test in Tick; they are
        /// zero until the panel has been drawn once.
        /// </summary>
        private int languageIconWidth;
		private int languageIconHeight;
		private int languageIconX;
		private int languageIconY;

		/// <summary>
		/// Fixed time steps chosen by settings[6] values 0, 1 and 2; any other value uses the
		/// normal step.
		/// </summary>
		private const float FixedStepFast = 0.035f;
		private const float FixedStepNormal = 0.04f;
		private const float FixedStepSlow = 0.045f;
		
		private bool isPressing;
		
		/// <summary>
		/// Row whose left or right arrow is currently held, or -1; a held arrow is drawn with its
		/// pressed icon.
		/// </summary>
		private int leftPressedRow = -1;
		private int rightPressedRow = -1;
		
		public static OptionsScreen GetInstance()
		{
			if (instance == null)
			{
				instance = new OptionsScreen();
			}
			return instance;
		}
		
		public OptionsScreen()
		{
			rowVisible = new bool[optionCount];
			// One sprite per MappedGroups[5] entry except the last, which DrawContent uses as the
			// row label instead.
			valueSprites = new TextureImage[StringTable.MappedGroups[5].Length - 1];
			for (int i = 0; i < valueSprites.Length; i++)
			{
				valueSprites[i] = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.LanguageIconPrefix() + i);
			}
		}

		public override void Show()
		{
			LoadLayout();
			previousScreen = GameScreen.CurrentScene;
			base.Show();
			// LoadSettings runs LoadLayout again, which zeroes settings, and then reads the saved
			// record over the zeros.
			LoadSettings();
			
			// On devices that are not compact, the loaded values are replaced by defaults: volume
			// 100, every setting 0 and setting 6 at 1, the normal time step.
			if (!Main.isCompactDevice) {
				volume = 100;
				settings[0] = 0;
				settings[1] = 0;
				settings[2] = 0;
				settings[3] = 0;
				settings[4] = 0;
				settings[5] = 0;
				settings[6] = 1;
			}
			
			AudioManager.SetLoopState(settings[2]);
			AudioManager.SetOneShotState(settings[3]);
			

			// Setting 4 at 0 disables sound and sets CameraViewport.SkipAutoCenter; any other
			// value does the reverse.
			if (settings[4] == 0) {
				soundEnabled = false;
				CameraViewport.SkipAutoCenter = true;
			}
			else {
				soundEnabled = true;
				CameraViewport.SkipAutoCenter = false;
			}
		}

		public override void OnPointer(int x, int y)
		{
			// Only x of 0 is handled, matching the 0 passed when ItemDown is built; any other x is
			// ignored.
			if (x == 0)
			{
				ApplyAndClose();
				return;
			}
		}

		public void LoadLayout()
		{
			ItemDown = new DrawCommand(StringTable.OkText, 0, this);
			padding = BaseScreen.Padding;
			slideOffset = GameScreen.ScreenHeight;
			_ = ListMenu.defaultStyle;
			_ = Controller.Lives;
			
			// The constructor always allocates rowVisible, so this block runs on every call and
			// discards any unsaved edits in settings.
			if (rowVisible != null)
			{
				panelWidth = 200;
				panelHeight = 300;
				// Centres the 200 × 300 panel: with ScreenWidth 320, panelX = (320 − 200) / 2 =
				// 60.
				panelX = (GameScreen.ScreenWidth - panelWidth) / 2;
				panelY = (GameScreen.ViewHeight - panelHeight) / 2;
				rowHeight = 35;
				for (int i = 0; i < optionCount; i++)
				{
					rowVisible[i] = true;
				}
				rowVisible[3] = true;
				settings = new int[optionCount];
			}
			// The OK command is centred horizontally, Controller.Stage pixels above the panel
			// bottom.
			ItemDown.OffsetX = GameScreen.CenterX;
			ItemDown.OffsetY = panelY + panelHeight - Controller.Stage;
		}
		
		protected void ApplyAndClose()
		{
			AudioManager.SetLoopState(settings[2]);
			AudioManager.SetOneShotState(settings[3]);
			if (settings[4] == 0) {
				soundEnabled = false;
				CameraViewport.SkipAutoCenter = true;
			}
			else {
				soundEnabled = true;
				CameraViewport.SkipAutoCenter = false;
			}
			SaveSettings(volume);
			previousScreen.Show();
			// Checks in order: setting 2 not 1 plays sound 85; otherwise setting 3 not 1 marks
			// audio as playing; otherwise a stop is requested.
			if (settings[2] != 1) {
				AudioManager.PlaySound(85);
				return;
			}
			if (settings[3] != 1) {
				AudioManager.StopRequested = false;
				AudioManager.IsPlaying = true;
				return;
			}
			AudioManager.RequestStop();
		}
		
		public void SaveSettings(int newVolume)
		{
			volume = newVolume;
			// The record is the volume byte followed by one byte per setting, 8 bytes in all; each
			// value is cast to sbyte.
			SbyteReader writer = new SbyteReader();
			try
			{
				writer.WriteSignedByte((sbyte)newVolume);
				for (int g = 0; g < optionCount; g++)
				{
					writer.WriteSignedByte((sbyte)settings[g]);
				}
			}
			catch (IOException)
			{
			}
			// A failed save is ignored; the in-memory settings still apply below.
			try
			{
				PrefsStorage.Save(StringResources.OptionsRecordName(), writer.ReadSbytes());
				writer.ClearBuffer();
			}
			catch (Exception)
			{
			}
			ApplySettings();
		    // When setting 5 is unchanged the method stops here. Otherwise value 0 builds
		    // StringTable, 2 builds TableInitializer, and any other value builds
		    // LookupTablesInitializer, followed by the reset dialog.
		    if ((byte)settings[5] == GameBootstrap.ReleaseStage)
		    {
		        return;
		    }
		    GameBootstrap.ReleaseStage = (byte)settings[5];
		    switch (GameBootstrap.ReleaseStage)
		    {
		        case 0:
		            new StringTable();
		            break;
		        case 2:
		            new TableInitializer();
		            break;
		        default:
		            new LookupTablesInitializer();
		            break;
		    }
		    LoginScreen.GetInstance().ShowResetDialog();
		}
		
		public void LoadSettings()
		{
			LoadLayout();
			ResourceReader reader = ItemCatalog.OpenRecord(StringResources.OptionsRecordName());
			savedDataMissing = false;
			// With no saved record, settings keep the zeros from LoadLayout, and neither
			// ReleaseStage nor ApplySettings is touched.
			if (reader == null)
			{
				return;
			}
			try
			{
				volume = reader.ReadSbyte();
				settings = new int[optionCount];
				

				for (int i = 0; i < optionCount; i++)
				{
					settings[i] = reader.ReadSbyte();

					// Toggle values above 1 are reset to 0; settings 5 and 6 are kept as read.
					if (i < 5 && settings[i] > 1)
					{
						settings[i] = 0;
					}
				}
				reader.ResetPosition();

			}
			catch (IOException)
			{
			}
			// If reading stopped early on an IOException, the values read so far are kept and the
			// rest remain zero.
			GameBootstrap.ReleaseStage = (byte)settings[5];
			ApplySettings();
		}
		
		/// <summary>
		/// Used when no settings screen is shown. Unlike LoadSettings, it writes a default record
		/// when none exists.
		/// </summary>
		public void LoadSettingsOrDefaults()
		{
			LoadLayout();
			ResourceReader reader = ItemCatalog.OpenRecord(StringResources.OptionsRecordName());
			savedDataMissing = false;
			if (reader == null)
			{
				// Setting 5 is already 0 here, so SaveSettings finds it equal to ReleaseStage and
				// returns without reinitialising tables or showing the reset dialog.
				settings[5] = 0;
				new StringTable();
				GameBootstrap.ReleaseStage = (byte)settings[5];
				SaveSettings(100);
				return;
			}
			try
			{
				volume = reader.ReadSbyte();
				settings = new int[optionCount];
				for (int i = 0; i < optionCount; i++)
				{
					settings[i] = reader.ReadSbyte();
					
					if (i < 5 && settings[i] > 1)
					{
						settings[i] = 0;
					}
					
				}
				reader.ResetPosition();
			}
			catch (IOException)
			{
			}
			// Applies the same values as ApplySettings, except the audio loop and one-shot states
			// are not set here.
			if (settings[4] == 0) {
				soundEnabled = false;
				CameraViewport.SkipAutoCenter = true;
			}
			else {
				soundEnabled = true;
				CameraViewport.SkipAutoCenter = false;
			}
			GameBootstrap.ReleaseStage = (byte)settings[5];
			GameScreen.Backdrop.Refresh();

			switch (settings[6]) {
				case 0:
					UnityEngine.Time.fixedDeltaTime = FixedStepFast;
					break;
				case 1:
					UnityEngine.Time.fixedDeltaTime = FixedStepNormal;
					break;
				case 2:
					UnityEngine.Time.fixedDeltaTime = FixedStepSlow;
					break;
				
				default:
					UnityEngine.Time.fixedDeltaTime = FixedStepNormal;
					break;
			}
		}
		
		/// <summary>
		/// Pushes the current settings into sound, camera, audio, backdrop and Unity timing; it is
		/// run after every load and save.
		/// </summary>
		private void ApplySettings()
		{
			if (settings[4] == 0) {
				soundEnabled = false;
				CameraViewport.SkipAutoCenter = true;
			}
			else {
				soundEnabled = true;
				CameraViewport.SkipAutoCenter = false;
			}
			AudioManager.SetLoopState(settings[2]);
			AudioManager.SetOneShotState(settings[3]);
			GameScreen.Backdrop.Refresh();
			switch (settings[6]) {
				case 0:
					UnityEngine.Time.fixedDeltaTime = FixedStepFast;
					break;
				case 1:
					UnityEngine.Time.fixedDeltaTime = FixedStepNormal;
					break;
				case 2:
					UnityEngine.Time.fixedDeltaTime = FixedStepSlow;
					break;
				
				default:
					UnityEngine.Time.fixedDeltaTime = FixedStepNormal;
					break;
			}
		}
		
		public override void Tick()
		{
            // While the row-5 list is closed, a tap outside the panel returns to the previous
            // screen, on any device.
            if (!isDraggingSlot)
            {
                base.Tick();
                if (GameScreen.IsTouchBegan)
                {
                    if (GameScreen.PointerX < panelX || GameScreen.PointerX > panelX + panelWidth || GameScreen.PointerY < panelY || GameScreen.PointerY > panelY + panelHeight)
                    {
                        previousScreen.Show();
                    }
                }
            }


			
            // Arrow, icon and list handling below runs only on compact devices.
            if (!Main.isCompactDevice) {
				return;
			}

		    if (GameScreen.IsTouchBegan)
		    {
		        if (isDraggingSlot)
		        {
		            // A tap outside the panel closes the list, but the loop below still tests the
		            // same tap.
		            if (GameScreen.PointerX < panelX || GameScreen.PointerX > panelX + panelWidth || GameScreen.PointerY < panelY || GameScreen.PointerY > panelY + panelHeight)
		            {
		                isDraggingSlot = false;
		            }

		            // Walks the entries from last to first and skips the last one. Each hit box is
		            // twice the sprite size, placed from the right edge of the panel at row i + 1.
		            for (int i = StringTable.MappedGroups[5].Length - 1; i >= 0; i--)
		            {
		                if (i != StringTable.MappedGroups[5].Length - 1)
		                {
		                    if (GameScreen.PointInRectInt(panelX + (panelWidth - 20 - 3 - valueSprites[0].TileWidth()), panelY + rowHeight * (i + 1) + valueSprites[0].TileHeight() / 2,
		                        valueSprites[0].TileWidth() * 2, valueSprites[0].TileHeight() * 2))
		                    {
		                        // Outside stage 0 the choice is confirmed through a dialog whose
		                        // DismissHandler stores i. In stage 0 the list closes and only the
		                        // restart notice is shown.
		                        if (GameBootstrap.ReleaseStage != 0)
		                        {
		                            DismissHandler handler = new DismissHandler(i);
		                            GameScreen.OpenDialogWith(
		                                StringTable.ChangeLanguagePrompt + StringTable.MappedGroups[5][i] + StringResources.QuestionSuffix(),
		                                handler);
		                        }
		                        else
		                        {
		                            isDraggingSlot = false;
		                            GameScreen.OpenDialog(StringResources.RestartRequiredText());
		                        }
		                    }
		                }
		            }
		        }
		        else
		        {
		            for (int j = 0; j < optionCount; j++)
		            {
		                if (j != 5)
		                {
		                    // Each arrow is a 40 × 40 box centred on its row. With panelX 60,
		                    // panelY 50 and rowHeight 35, row 0's left box starts at (130, 65).
		                    if (GameScreen.PointInRectInt(panelX + 90 - 20, panelY + (j + 1) * rowHeight - 20, 40, 40))
		                    {
		                        isPressing = true;
		                        leftPressedRow = j;
		                        GameScreen.IsTouchBegan = false;
		                    }
		                    else if (GameScreen.PointInRectInt(panelX + panelWidth - 30 - 20, panelY + (j + 1) * rowHeight - 20, 40, 40))
		                    {
		                        isPressing = true;
		                        rightPressedRow = j;
		                        GameScreen.IsTouchBegan = false;
		                    }
		                }
		                else
		                {
		                    // Row 5 uses the icon size from the last DrawContent as its box. The
		                    // box is placed midway between the arrows: with panelX 60 and width
		                    // 200, midx = (130 + 228) / 2 = 179.
		                    int x = languageIconWidth;
		                    int w = languageIconHeight;
		                    int midx = (panelX + 90 - 20 + panelX + panelWidth - 30 - 2) / 2;
		                    int my = panelY + (j + 1) * rowHeight - 20;
		                    my += w / 2;
		                    if (GameScreen.PointInRectInt(midx, my, x, w))
		                    {
		                        isPressing = true;
		                        isDraggingSlot = true;
		                        GameScreen.IsTouchBegan = false;
		                    }
		                }
		            }
		        }
		    }

            // Sliding off a held arrow cancels it. When IsDragging is set, a still-held arrow
            // applies −1 (left) or +1 (right) and is cleared.
            if (isPressing) {
				if (GameScreen.IsTouchActive) {
					if (leftPressedRow != -1 && !GameScreen.PointInRectInt(panelX + 90 - 20, panelY + (leftPressedRow + 1) * rowHeight - 20, 40, 40)) {
						leftPressedRow = -1;
					}
					else if (rightPressedRow != -1 && !GameScreen.PointInRectInt(panelX + panelWidth - 30 - 20, panelY + (rightPressedRow + 1) * rowHeight - 20, 40, 40)) {
						rightPressedRow = -1;
					}
				}
				if (GameScreen.IsDragging) {
					GameScreen.IsDragging = false;
					isPressing = false;
					if (leftPressedRow != -1) {
						ChangeSetting(-1, leftPressedRow);
						leftPressedRow = -1;
					}
					else if (rightPressedRow != -1) {
						ChangeSetting(1, rightPressedRow);
						rightPressedRow = -1;
					}
				}
			}
		}

		/// <summary>
		/// Rows 0–4 flip between 0 and 1 whatever the direction. Other rows step and wrap over 0 …
		/// MappedGroups[index].Length − 2: with length 4, −1 from 0 gives 2 and +1 from 2 gives 0.
		/// </summary>
		private void ChangeSetting(int direction, int index)
		{
			if (index < 5) {
				if (settings[index] == 0) {
					settings[index] = 1;
				}
				else {
					settings[index] = 0;
				}
			}
			else if (settings[index] == 0 && direction == -1) {
				settings[index] = StringTable.MappedGroups[index].Length - 2;
			}
			else if (settings[index] == StringTable.MappedGroups[index].Length - 2 && direction == 1) {
				settings[index] = 0;
			}
			else {
				settings[index] += direction;
			}
		}
		
		public override void Update2()
		{
			previousScreen.Update2();
			if (slideOffset != 0) {
				// Halves the remaining offset so the panel slides up from ScreenHeight. The
				// arithmetic shift rounds down, so 3 becomes 1 and 1 becomes 1 + (−1) = 0.
				slideOffset += -slideOffset >> 1;
				
				if (slideOffset < 0) {
					slideOffset = 0;
				}
			}
		}

		public override void Draw(GuiPainter painter)
		{
			// The previous screen's content is drawn underneath; while the list is open, base.Draw
			// is skipped.
			previousScreen.DrawContent(painter);
            if (isDraggingSlot)
            {
                DrawReversed(painter);
                return;
            }
			DrawContent(painter);
			base.Draw(painter);
			painter.SetColor(0);
		}

		public override void DrawContent(GuiPainter painter)
		{
			// Cancels the painter's current offset, then applies the slide and panel origin, so
			// rows below use panel-relative coordinates.
			painter.Translate(-painter.GetOffsetX(), -painter.GetOffsetY());
			painter.Translate(0, slideOffset);
			GameScreen.Backdrop.DrawTitleBar(painter, panelX, panelY + 10, panelWidth, panelHeight, -1, false);
			painter.Translate(panelX, panelY);
			if (frameCounter >= 4) {
				frameCounter = 0;
			}
			
			


			// j is the centre y of the current row, starting one row down; x nudges every element
			// 3 pixels right.
			int j = rowHeight;
			int x = 3;
			for (int i = 0; i < optionCount; i++) {
				if (rowVisible[i]) {
					if (i < 5)
					{
						painter.DrawImageAt(ListMenu.Icons[leftPressedRow == i ? 1 : 0][2], 100 + x, j + 2, 3);
						painter.DrawImageAt(ListMenu.Icons[rightPressedRow == i ? 1 : 0][3], panelWidth - 40 + x, j + 2, 3);
						
						// For toggle rows, group entries 0 and 1 are the values and entry 2 is the
						// row label.
						Fonts.ValueFont.DrawText(painter, StringTable.MappedGroups[i][settings[i]], 90 + (panelWidth - 30 - 90) / 2 + x, j - Fonts.ValueFont.LineHeight() / 2, 2);
						Fonts.LabelFont.DrawText(painter, StringTable.MappedGroups[i][2], 20 + x, j - Fonts.LabelFont.LineHeight() / 2, 0);
					}
					else if (i == 5)
                    {
                        // Records the icon size and position that Tick's row-5 hit test reads.
                        languageIconWidth = valueSprites[0].TileWidth();
                        languageIconHeight = valueSprites[0].TileHeight();
						languageIconX = (100 + x + panelWidth - 40) / 2;
						languageIconY = j + 2;

						Fonts.LabelFont.DrawText(painter, StringTable.MappedGroups[i][StringTable.MappedGroups[5].Length - 1], 20 + x, j - Fonts.LabelFont.LineHeight() / 2, 0);
						painter.DrawImageAt(valueSprites[settings[5]], languageIconX, languageIconY, 3);
					}
					else
					{
						painter.DrawImageAt(ListMenu.Icons[leftPressedRow == i ? 1 : 0][2], 100 + x, j + 2, 3);
						painter.DrawImageAt(ListMenu.Icons[rightPressedRow == i ? 1 : 0][3], panelWidth - 40 + x, j + 2, 3);
						
						Fonts.ValueFont.DrawText(painter, StringTable.MappedGroups[i][settings[i]], 90 + (panelWidth - 30 - 90) / 2 + x, j - Fonts.ValueFont.LineHeight() / 2, 2);
						// For row 6, the last entry of its group is the label and the entries
						// before it are the values.
						Fonts.LabelFont.DrawText(painter, StringTable.MappedGroups[i][StringTable.MappedGroups[i].Length - 1], 20 + x, j - Fonts.LabelFont.LineHeight() / 2, 0);
					}
					j += rowHeight;
				}
			}
			frameCounter++;
		}

        
        /// <summary>
        /// Draws the row-5 list: the last MappedGroups[5] entry as an uppercased centred heading,
        /// then entries 0 … Length − 2 in order, each with its sprite at the right. With length 4,
        /// i = 3 is the heading and i = 2, 1, 0 draw entries 0, 1, 2.
        /// </summary>
        public void DrawReversed(GuiPainter painter)
        {
			painter.Translate(-painter.GetOffsetX(), -painter.GetOffsetY());
			painter.Translate(0, slideOffset);
			GameScreen.Backdrop.DrawTitleBar(painter, panelX, panelY + 10, panelWidth, panelHeight, -1, false);
			painter.Translate(panelX, panelY);
			if (frameCounter >= 4) {
				frameCounter = 0;
			}
			
			
			
			
			int j = rowHeight;
			int x = 3;
			for (int i = StringTable.MappedGroups[5].Length - 1; i >= 0; i--) {
				if (i == StringTable.MappedGroups[5].Length - 1)
                {
                    Fonts.LabelFont.DrawText(painter, StringTable.MappedGroups[5][i].ToUpper(),
                        panelWidth / 2 - Fonts.LabelFont.MeasureWidth(StringTable.MappedGroups[5][i].ToUpper()) / 2,
                        j - Fonts.LabelFont.LineHeight() / 2, 0);
                }
				else
                {
					Fonts.LabelFont.DrawText(painter, StringTable.MappedGroups[5][StringTable.MappedGroups[5].Length - 2 - i], 20 + x, j - Fonts.LabelFont.LineHeight() / 2, 0); 
                    painter.DrawImageAt(valueSprites[StringTable.MappedGroups[5].Length - 2 - i], panelWidth - 20 - x - valueSprites[0].TileWidth(),
						j - valueSprites[0].TileHeight() / 2, 0);
				}
				j += rowHeight;
			}
			frameCounter++;
        }
	}
}
