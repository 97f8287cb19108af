/*
 * Two singleton screens live here. LoadingScreen shows a splash built from a background, logo and
 * prompt, each taken from a cached base64 copy or a bundled resource. More than three seconds
 * after Show, Update2 switches it to a playing phase that registers packet handlers, requests a
 * sync, and draws a progress bar of Answered against questionCount. AddQuestion, CountAnswer and
 * HandleAnswer feed those counters and a queue of held-back packets that Update2 drains during
 * idle periods; once every question is answered it leaves the screen. ChoiceMenuScreen draws two
 * icon rows and, on a touch, returns, starts a round through LoadingScreen, or opens another
 * scene.
 */
using System;
using UnityEngine;
using Firebase.Analytics;
using Core;
using Network;
using Game;
using Game.Screens;
using App.Core;
using App.Localization;
using Logger = Core.Logger;
namespace App.Dialogs
{
	public class LoadingScreen : BaseScreen
	{
		/// <summary>
		/// Shared singleton, created on first GetInstance call and reused after that.
		/// </summary>
		public static LoadingScreen Instance;

		public static int ActiveIndex = -1;

		/// <summary>
		/// Static count of answers in the playing phase, compared with questionCount; Update2 can
		/// force it equal after an idle timeout.
		/// </summary>
		public static int Answered;

		/// <summary>
		/// Tick value from the last Show or Reset6; Update2 leaves the splash phase once more than
		/// three whole seconds have passed since it.
		/// </summary>
		public static long StartTicks;

		/// <summary>
		/// Static, so it survives across instances; setting it to null makes the next Show load it
		/// again.
		/// </summary>
		public static TextureImage Background;

		public static TextureImage Logo;

		/// <summary>
		/// Packets held back by HandleAnswer, released one at a time by CountAnswer and by the idle
		/// timeout in Update2.
		/// </summary>
		private ObjectList pendingPackets = new ObjectList();

		public static TextureImage AltLogo;

		public static TextureImage AltBackground;

		public static TextureImage Prompt;

		/// <summary>
		/// Bars[0] is the track and Bars[1] is the fill; Draw uses tile 0 as the left piece, a
		/// stretched tile 1 as the middle and tile 2 as the right piece.
		/// </summary>
		public static TileSheet[] Bars;

		/// <summary>
		/// Screen restored when the playing phase ends; null sends the user to ReturnToMenu
		/// instead.
		/// </summary>
		public BaseScreen PreviousScreen;

		public int LevelIndex;

		public static bool Transitioning = false;

		public static bool ReturnRequested = false;

		/// <summary>
		/// Selects between the splash phase and the progress phase in both Update2 and Draw.
		/// </summary>
		public static bool Playing = false;

		/// <summary>
		/// Total questions counted by AddQuestion; this is the divisor for the bar step and the
		/// percentage.
		/// </summary>
		private int questionCount;

		/// <summary>
		/// Together with dotCount, drives the once-per-second status text animation in Draw.
		/// </summary>
		private int lastSecond;

		private int dotCount;

		private string statusText = StringTable.LoadingText;

		/// <summary>
		/// Seconds timestamp refreshed on every question, answer and queued send; Update2 measures
		/// the 15-second idle limit from it.
		/// </summary>
		private long lastActivity;

		/// <summary>
		/// Set outside this class; while it is true and Playing is set, Update2 checks for
		/// completion. AddQuestion and CountAnswer clear it.
		/// </summary>
		public bool IsWaiting;

		/// <summary>
		/// Counts packets HandleAnswer sent directly; once it exceeds 5, further packets can be
		/// queued.
		/// </summary>
		public int Misses;

		/// <summary>
		/// Text the status line falls back to after the dot animation wraps.
		/// </summary>
		private string baseStatusText = StringResources.GetString5();

		public static LoadingScreen GetInstance()
		{
			if (Instance != null)
			{
				return Instance;
			}

			return Instance = new LoadingScreen();
		}

		public LoadingScreen()
		{
		}

		public static void ResetStatics()
		{
		}

		/// <summary>
		/// Does nothing if this screen is already current, so the timer and textures are not reset
		/// by a repeated call.
		/// </summary>
		public override void Show()
		{
			if (Instance == GameScreen.CurrentScene)
			{
				return;
			}

			StartTicks = GameScreen.GetTicks();
			if (Background == null)
			{
				// Cached bytes hold ASCII base64 text; it is decoded to text, then from base64
				// into image bytes. Without a cache entry the bundled resource is used.
				byte[] data = Logger.LoadBytes(StringResources.GetBackgroundCacheKey(), false);
				if (data != null)
				{
					Background = TextureImage.FromBytes(Convert.FromBase64String(System.Text.Encoding.ASCII.GetString(data)));
				}
				else
				{
					Background = TextureImage.LoadResource(StringResources.GetBackgroundPath());
				}
			}

			if (Logo == null)
			{
				byte[] data = Logger.LoadBytes(StringResources.GetLogoCacheKey(), false);
				if (data != null)
				{
					Logo = TextureImage.FromBytes(Convert.FromBase64String(System.Text.Encoding.ASCII.GetString(data)));
				}
				else
				{
					Logo = TextureImage.LoadResource(StringResources.GetLogoPath());
				}
			}

			if (Prompt == null)
			{
				// Draw needs Prompt in both phases, because the logo position is computed from its
				// height.
				Prompt = this.CreatePrompt(this.LevelIndex);
			}

			// Showing during the playing phase remembers the screen behind this one and restarts
			// the idle clock.
			if (Playing)
			{
				if (GameScreen.CurrentScene != this)
				{
					this.PreviousScreen = GameScreen.CurrentScene;
				}

				this.lastActivity = GameScreen.GetSeconds();
				AudioManager.PlaySound(89);
			}

			App.Core.ScrollPanel.GetInstance().InitLayout();
			base.Show();
			FirebaseAnalytics.LogEvent(StringResources.GetLoadingEventName());
		}

		/// <summary>
		/// Ignores the command value and always restarts login with GameBootstrap.ReleaseStage.
		/// </summary>
		public override void OnCommand(int command)
		{
			this.RestartLogin(GameBootstrap.ReleaseStage);
		}

		public override void Tick()
		{
		}

		/// <summary>
		/// When connected, reloads session and settings and shows login with ReturnRequested set.
		/// Otherwise it forwards pointer code 101 to the current session controller.
		/// </summary>
		public void ReturnToMenu()
		{
			if (Network2.IsConnected())
			{
				LoginScreen.GetInstance().LoadSession();
				OptionsScreen.GetInstance().LoadSettings();
				ReturnRequested = true;
				LoginScreen.GetInstance().Show();
			}
			else
			{
				((Controller)SessionManager.GetCurrent()).OnPointer(101, -1);
			}
		}

		public override void Update2()
		{
			// Integer division means 3999 ms gives 3, which is not above 3, so the switch happens
			// from 4000 ms.
			if ((GameScreen.GetTicks() - StartTicks) / 1000L > 3L && !Playing)
			{
				// Only spinState 2 is handled: it returns to the main scene, releases reel
				// resources and drops textures so they reload later. Other nonzero values leave
				// the splash in place.
				if (ReelGame.spinState != 0)
				{
					switch (ReelGame.spinState)
					{
					case 2:
						MainScene.GetInstance().Show();
						Background = null;
						ReelGame.spinState = 0;
						GameScreen.Backdrop.Update2();
						ReelGame.ReleaseResources();
						ReelGame.RestartRound();
						AltBackground = null;
						Bars = null;
						Prompt = null;
						break;
					}
				}
				else
				{
					// spinState 0 enters the playing phase. It loads the tile, starts a fresh hash
					// store, registers handlers and requests a sync, then lazily creates the
					// playing-phase textures.
					GameScreen.LoadCurrentTile();
					ItemCatalog.Hashes = new HashStore();
					Game.ServerPacketHandler.RegisterHandler();
					PacketSender.GetInstance().RequestSync();
					Playing = true;
					this.lastActivity = GameScreen.GetSeconds();
					if (AltLogo == null)
					{
						AltLogo = this.CreateAltLogo(this.LevelIndex);
					}

					if (AltBackground == null)
					{
						AltBackground = this.CreateAltBackground(this.LevelIndex);
					}

					if (Bars == null)
					{
						Bars = new TileSheet[2];
						for (int i = 0; i < 2; i++)
						{
							// Resource path is the default label plus the bar prefix plus index 0
							// or 1.
							Bars[i] = new TileSheet(TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.GetBarPrefix() + i), 12, 16);
						}
					}

					if (Prompt == null)
					{
						Prompt = this.CreatePrompt(this.LevelIndex);
					}
				}
			}
			else
			{
				// Reached before the three seconds pass, or at any time once Playing is set.
				App.Core.ScrollPanel.GetInstance().LoadAllLists();
				if (Playing && this.IsWaiting)
				{
					// After more than 15 idle seconds, one queued packet is sent and the clock
					// restarts. With an empty queue, the same timeout marks every question as
					// answered.
					if (this.pendingPackets.GetCount() != 0 && GameScreen.GetSeconds() - this.lastActivity > 15)
					{
						PacketSender4.GetInstance().Send((Packet)this.pendingPackets.GetAt(0));
						this.pendingPackets.RemoveAt(0);
						this.lastActivity = GameScreen.GetSeconds();
					}
					else if (this.pendingPackets.GetCount() == 0 && GameScreen.GetSeconds() - this.lastActivity > 15)
					{
						Answered = this.questionCount;
					}

					// Completion resets the counters, restores the previous scene directly (or
					// goes to the menu), drops the playing textures and calls SendEmptyTm.
					if (Answered == this.questionCount && this.pendingPackets.GetCount() == 0)
					{
						this.questionCount = 0;
						Answered = 0;
						this.Misses = 0;
						if (this.PreviousScreen != null)
						{
							GameScreen.CurrentScene = this.PreviousScreen;
						}
						else
						{
							this.ReturnToMenu();
						}

						GameScreen.InputMode = -1;
						Playing = false;
						AltBackground = null;
						Bars = null;
						Prompt = null;
						PacketSender4.GetInstance().SendEmptyTm();
					}
				}
				else if (!this.IsWaiting)
				{
					// Keeping the clock fresh while not waiting means the idle limit counts only
					// from when waiting began.
					this.lastActivity = GameScreen.GetSeconds();
				}
			}
		}

		/// <summary>
		/// Stores stage in settings slot 5 and saves it before showing login. The layout is
		/// initialized before the username field gets focus, and Background is cleared so it
		/// reloads on the next Show.
		/// </summary>
		private void RestartLogin(int stage)
		{
			LoginScreen.isNewSession = true;
			ReturnRequested = false;
			GameScreen.IsTouchBegan = false;
			GameScreen.Backdrop.OnCommand(stage);
			OptionsScreen.GetInstance().settings[5] = stage;
			OptionsScreen.GetInstance().SaveSettings(0);
			LoginScreen.GetInstance().Show();
			LoginScreen.GetInstance().InitializeLayout();
			Background = null;
			LoginScreen.GetInstance().UserNameField.SetFocus(true);
		}

		/// <summary>
		/// Requires Background, Logo and Prompt in both phases, plus AltBackground, AltLogo and
		/// Bars in the playing phase.
		/// </summary>
		public override void Draw(GuiPainter painter)
		{
			painter.SetColor(16777215);
			painter.DrawSolidRect(0, 0, GameScreen.ScreenWidth, GameScreen.ScreenHeight);
			float scale = 0;
			// Example: a 1280-high background with a DesignHeight of 640 gives a scale of 2. A
			// 400-wide logo is then drawn 100 wide, starting at half the screen width minus 50.
			scale = Background.TileHeight() / ScreenScaler.DesignHeight;
			if (!Playing)
			{
				painter.DrawTextureFlippedInt(Background, 0, 0, GameScreen.ScreenWidth, GameScreen.ScreenHeight, 0);
				painter.DrawTextureFlipped(Logo, GameScreen.ScreenWidth / 2 - Logo.TileWidth() / scale / 2 / 2, GameScreen.ViewHeight / 2 - Prompt.TileHeight() / 2 - 10 - Logo.TileHeight() / scale / 2 / 2, Logo.TileWidth() / scale / 2, Logo.TileHeight() / scale / 2, 0);
				painter.DrawImageAt(Prompt, GameScreen.ScreenWidth / 2, GameScreen.ViewHeight / 2 + 20, 3);
				GameScreen.FlushCanvas(painter);
			}
			else
			{
				painter.DrawTextureFlippedInt(AltBackground, 0, 0, GameScreen.ScreenWidth, GameScreen.ScreenHeight, 0);
				// AltLogo is drawn with Logo's dimensions, so Logo must also be loaded.
				painter.DrawTextureFlipped(AltLogo, GameScreen.ScreenWidth / 2 - Logo.TileWidth() / scale / 2 / 2, GameScreen.ViewHeight / 2 - Prompt.TileHeight() / 2 - 10 - Logo.TileHeight() / scale / 2 / 2, Logo.TileWidth() / scale / 2, Logo.TileHeight() / scale / 2, 0);
				painter.DrawImageAt(Prompt, GameScreen.ScreenWidth / 2, GameScreen.ViewHeight / 2 + 20, 3);
				int offset = 10;
				// The track runs from a quarter to three quarters of the screen width: left piece,
				// right piece, and a stretched middle between them.
				Bars[0].DrawTile(0, GameScreen.ScreenWidth / 4, GameScreen.ViewHeight - 50 + offset, 0, painter);
				Bars[0].DrawTile(2, GameScreen.ScreenWidth / 4 + GameScreen.ScreenWidth / 2 - Bars[0].TileWidth, GameScreen.ViewHeight - 50 + offset, 0, painter);
				painter.DrawTextureFlippedInt(Bars[0].Tiles[1], GameScreen.ScreenWidth / 4 + Bars[0].TileWidth, GameScreen.ViewHeight - 50 + offset, GameScreen.ScreenWidth / 2 - Bars[0].TileWidth * 2, Bars[0].TileHeight, 0);
				// A full count of answers fills half the screen. Example: width 800 with 4
				// questions gives a step of 100, so Answered 1 fills 100.
				float step = this.questionCount != 0 ? GameScreen.ScreenWidth / 2f / this.questionCount : 0;
				// A fill inside the left piece crops tile 0; a fill inside the middle adds a
				// cropped middle; otherwise the full left and middle are drawn and the right piece
				// is cropped. Example: 12-wide tiles and a fill of 100 give a middle 88 wide.
				if (Answered * step < Bars[1].TileWidth)
				{
					painter.DrawImageRegion(Bars[1].Tiles[0], 0, 0, Answered * step, Bars[1].TileHeight, 0, GameScreen.ScreenWidth / 4, GameScreen.ViewHeight - 50 + offset, 0, 0);
				}
				else if (Answered * step - Bars[1].TileWidth < GameScreen.ScreenWidth / 2 - Bars[1].TileWidth * 2)
				{
					Bars[1].DrawTile(0, GameScreen.ScreenWidth / 4, GameScreen.ViewHeight - 50 + offset, 0, painter);
					painter.DrawImageRegion(Bars[1].Tiles[1], 0, 0, Answered * step - Bars[1].TileWidth, Bars[1].TileHeight, 0, GameScreen.ScreenWidth / 4 + Bars[1].TileWidth, GameScreen.ViewHeight - 50 + offset, 0, 0);
				}
				else
				{
					Bars[1].DrawTile(0, GameScreen.ScreenWidth / 4, GameScreen.ViewHeight - 50 + offset, 0, painter);
					painter.DrawTextureFlippedInt(Bars[1].Tiles[1], GameScreen.ScreenWidth / 4 + Bars[1].TileWidth, GameScreen.ViewHeight - 50 + offset, GameScreen.ScreenWidth / 2 - Bars[1].TileWidth * 2, Bars[1].TileHeight, 0);
					painter.DrawImageRegion(Bars[1].Tiles[2], 0, 0, Answered * step - (GameScreen.ScreenWidth / 2 - Bars[1].TileWidth * 2) - Bars[1].TileWidth, Bars[1].TileHeight, 0, GameScreen.ScreenWidth / 4 + GameScreen.ScreenWidth / 2 - Bars[1].TileWidth, GameScreen.ViewHeight - 50 + offset, 0, 0);
				}

				// Once per second it appends the GetString2 string; on the fourth append the text
				// resets to baseStatusText.
				if (this.lastSecond < GameScreen.GetSeconds())
				{
					this.lastSecond = GameScreen.GetSeconds();
					this.dotCount++;
					this.statusText += StringResources.GetString2();
					if (this.dotCount > 3)
					{
						this.dotCount = 0;
						this.statusText = this.baseStatusText;
					}
				}

				Fonts.FontRenderer.DrawString(painter, this.statusText, GameScreen.ScreenWidth / 2, GameScreen.ViewHeight * 3 / 4 + 5 + offset, 2);
				// percent is Answered*100/questionCount as a float string. whole is the part
				// before the first GetString2 occurrence, or the empty prefix when there is none;
				// if that prefix equals GetString5, the full string is used.
				string percent = this.questionCount != 0 ? (Answered / (this.questionCount / 100f)).ToString() : StringResources.GetString58();
				string whole = percent.Substring(0, percent.IndexOf(StringResources.GetString2()) != -1 ? percent.IndexOf(StringResources.GetString2()) : 0).Equals(StringResources.GetString5()) ? percent : percent.Substring(0, percent.IndexOf(StringResources.GetString2()) != -1 ? percent.IndexOf(StringResources.GetString2()) : 0);
				// int.Parse is tried first and float.Parse on failure. Values above 100 become
				// GetFullPercentText, then the suffix and Main.sessionData.fat are appended.
				try
				{
					Fonts.TitleFont.DrawString(painter, (int.Parse(whole ?? StringResources.GetString5()) > 100 ? StringResources.GetFullPercentText() : whole) + StringResources.GetPercentSuffix() + Main.sessionData.fat, GameScreen.ScreenWidth / 2, GameScreen.ViewHeight - 50 + offset, 2);
				}
				catch
				{
					Fonts.TitleFont.DrawString(painter, (float.Parse(whole ?? StringResources.GetString5()) > 100 ? StringResources.GetFullPercentText() : whole) + StringResources.GetPercentSuffix() + Main.sessionData.fat, GameScreen.ScreenWidth / 2, GameScreen.ViewHeight - 50 + offset, 2);
				}

				Fonts.SmallFont.DrawString(painter, StringTable.TipText, GameScreen.ScreenWidth / 2, GameScreen.ViewHeight - 50 + Fonts.SmallFont.GetHeight() + 7 + offset, 2);
			}

			base.Draw(painter);
		}

		/// <summary>
		/// Counting a question also enters the playing phase if needed and resets the idle state.
		/// </summary>
		public void AddQuestion()
		{
			this.questionCount++;
			if (!Playing)
			{
				Playing = true;
			}

			this.lastActivity = GameScreen.GetSeconds();
			this.IsWaiting = false;
		}

		/// <summary>
		/// Answers count only while Playing, and each one releases at most one queued packet. Open
		/// message-box overlays are closed either way.
		/// </summary>
		public void CountAnswer()
		{
			if (Playing)
			{
				Answered++;
				this.lastActivity = GameScreen.GetSeconds();
				this.IsWaiting = false;
				if (this.pendingPackets.GetCount() != 0)
				{
					PacketSender4.GetInstance().Send((Packet)this.pendingPackets.GetAt(0));
					this.pendingPackets.RemoveAt(0);
				}
			}

			if (GameScreen.MessageBox.IsOpen)
			{
				GameScreen.CloseOverlays();
			}
		}

		/// <summary>
		/// The first six packets are sent directly. After that, while this screen is current and
		/// answers are outstanding, packets are inserted at a random index in [0, count); an empty
		/// queue gives index 0.
		/// </summary>
		public void HandleAnswer(Packet packet)
		{
			if (this.Misses > 5 && GameScreen.CurrentScene == this && Answered != this.questionCount)
			{
				this.pendingPackets.InsertAt(packet, UnityEngine.Random.Range(0, this.pendingPackets.GetCount()));
				return;
			}

			this.Misses++;
			PacketSender4.GetInstance().Send(packet);
		}

		/// <summary>
		/// Returns to the splash phase, restarts the three-second timer, and clears the counters
		/// and the queue.
		/// </summary>
		public void Reset6()
		{
			Playing = false;
			this.Misses = 0;
			this.IsWaiting = false;
			StartTicks = GameScreen.GetTicks();
			this.questionCount = Answered = 0;
			this.pendingPackets.Clear();
		}

		/// <summary>
		/// Replaces the text only when it is not already contained in baseStatusText. Both fields
		/// are set, so the animation restarts from the new text.
		/// </summary>
		public void SetDefaultText(string text)
		{
			if (this.baseStatusText.IndexOf(text) == -1)
			{
				this.baseStatusText = this.statusText = text;
			}
		}

		/// <summary>
		/// Copies the data into a buffer, compresses it and stores it under the prefix plus slot;
		/// any exception is swallowed. SaveHistory and SaveStats differ only in the key prefix.
		/// </summary>
		public static void SaveData(sbyte[] data, int slot)
		{
			SbyteReader buffer = new SbyteReader();
			try
			{
				string key;
				key = StringResources.GetDataKeyPrefix() + slot;
				buffer.AppendSByteArray(data);
				Logger.SaveBytes(key, Compression.Compress(buffer.ReadSbytes()));
				buffer.ClearBuffer();
			}
			catch (Exception)
			{
			}
		}

		public static void SaveHistory(sbyte[] data, int slot)
		{
			SbyteReader buffer = new SbyteReader();
			try
			{
				string key;
				key = StringResources.GetHistoryKeyPrefix() + slot;
				buffer.AppendSByteArray(data);
				Logger.SaveBytes(key, Compression.Compress(buffer.ReadSbytes()));
				buffer.ClearBuffer();
			}
			catch (Exception)
			{
			}
		}

		public static void SaveStats(sbyte[] data, int slot)
		{
			SbyteReader buffer = new SbyteReader();
			try
			{
				string key;
				key = StringResources.GetStatsKeyPrefix() + slot;
				buffer.AppendSByteArray(data);
				Logger.SaveBytes(key, Compression.Compress(buffer.ReadSbytes()));
				buffer.ClearBuffer();
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// The three saves run independently, so a failure in one does not stop the others.
		/// </summary>
		public static void SaveAll(int slot, sbyte[] data, sbyte[] history, sbyte[] stats)
		{
			SaveData(data, slot);
			SaveHistory(history, slot);
			SaveStats(stats, slot);
		}

		/// <summary>
		/// Reads the stored short from the catalog resource, or 0 when there is none. Only a
		/// changed value sends byte 10 and writes through PrefsStorage.
		/// </summary>
		public static void SaveProgress(short progress)
		{
			short stored = 0;
			ResourceReader reader = ItemCatalog.OpenResource(StringResources.GetProgressKey());
			if (reader != null)
			{
				stored = reader.ReadShort();
				reader.ResetPosition();
			}

			if (stored != progress)
			{
				PacketSender4.GetInstance().SendByteP((byte)10);
				SbyteReader buffer = new SbyteReader();
				buffer.WriteInt16(progress);
				PrefsStorage.Save(StringResources.GetProgressKey(), buffer.ReadSbytes());
			}
		}

		/// <summary>
		/// Returns the same resource path for every level.
		/// </summary>
		public TextureImage CreateAltBackground(int level)
		{
			new SbyteReader();
			Logger.LoadBytes(StringResources.GetDataKeyPrefix() + level, false);
			return TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.GetAltBackgroundPath());
		}

		public TextureImage CreatePrompt(int level)
		{
			return TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.GetPromptPath());
		}

		public TextureImage CreateAltLogo(int level)
		{
			return TextureImage.LoadResource(StringResources.GetLogoPath());
		}
	}

	public class ChoiceMenuScreen : BaseScreen
	{
		public static ChoiceMenuScreen Instance;

		private int mode;

		private TextureImage[] icons = new TextureImage[2];

		private string[] labels;

		private int rowHeight;

		private BaseScreen returnScreen;

		public static ChoiceMenuScreen GetInstance()
		{
			if (Instance != null)
			{
				return Instance;
			}

			return Instance = new ChoiceMenuScreen();
		}

		public ChoiceMenuScreen()
		{
		}

		/// <summary>
		/// Mode 0 lists the first option then the alternate; any other mode swaps both the labels
		/// and the icons. rowHeight is twice the icon height plus one.
		/// </summary>
		public void Configure(int selectedMode)
		{
			this.mode = selectedMode;
			this.returnScreen = GameScreen.CurrentScene;
			try
			{
				if (selectedMode == 0)
				{
					this.labels = new string[] { StringResources.GetString313(), StringResources.GetAlternateOptionText() };
					this.icons[0] = TextureImage.FromAsset(StringTable.GetDefaultLabel() + StringResources.GetFirstIconPath());
					this.icons[1] = TextureImage.FromAsset(StringTable.GetDefaultLabel() + StringResources.GetSecondIconPath());
					this.rowHeight = this.icons[1].TileHeight() * 2;
				}
				else
				{
					this.labels = new string[] { StringResources.GetAlternateOptionText(), StringResources.GetString313() };
					this.icons[0] = TextureImage.FromAsset(StringTable.GetDefaultLabel() + StringResources.GetSecondIconPath());
					this.icons[1] = TextureImage.FromAsset(StringTable.GetDefaultLabel() + StringResources.GetFirstIconPath());
					this.rowHeight = this.icons[0].TileHeight() * 2;
				}
			}
			catch (System.IO.IOException)
			{
			}

			// Runs even when asset loading threw, leaving the previous height plus one.
			this.rowHeight++;
		}

		/// <summary>
		/// Consumes the drag flag and hit-tests each row. A row's rectangle starts at x 10 and y 10
		/// plus i times rowHeight, and is rowHeight plus the label width plus 10 wide.
		/// </summary>
		public override void Tick()
		{
			if (GameScreen.IsDragging)
			{
				GameScreen.IsDragging = false;
				for (int i = 0; i < 2; i++)
				{
					if (GameScreen.PointInRectInt(10, 10 + i * this.rowHeight, this.rowHeight + Fonts.MenuFont.MeasureWidth(this.labels[i]) + 10, this.rowHeight))
					{
						if (i == 0)
						{
							// Row 0 in mode 0 returns to the screen captured by Configure.
							// Otherwise it sets spinState 1, which LoadingScreen.Update2 waits on.
							if (this.mode == 0)
							{
								this.returnScreen.Show();
							}
							else
							{
								ReelGame.spinState = 1;
								GameScreen.HudPanel.Hide();
								PacketSender4.GetInstance().SendEmptyTg();
								LoadingScreen.GetInstance().Show();
								ReelGame.RestartRound();
							}
						}
						else if (SplashScreen.Finished)
						{
							ReelGame.isReady = false;
							MainScene.GetInstance().Show();
							CameraViewport.GetShared().RecalculateBounds(GameState.CurrentMap);
						}
						else
						{
							ReelGame.isReady = true;
							ReelGame.GetInstance().Show();
						}

						// Any hit clears both flags, whichever row was chosen.
						SplashScreen.Finished = false;
						LoadingScreen.Transitioning = false;
					}
				}
			}
		}

		public override void Update2()
		{
		}

		public override void Draw(GuiPainter painter)
		{
			GameScreen.BeginCameraTransform(painter);
			painter.SetColor(16777215);
			painter.DrawSolidRect(0, 0, GameScreen.ScreenWidth, (int)ScreenScaler.DesignHeight);
			for (int i = 0; i < 2; i++)
			{
				// Each icon is centered in a square of rowHeight at x 10; its label starts to the
				// right and is vertically centered using Controller.LineHeight.
				painter.DrawImageAt(this.icons[i], 10 + this.rowHeight / 2, this.rowHeight / 2 + 10 + this.rowHeight * i, 3);
				Fonts.MenuFont.DrawString(painter, this.labels[i], 20 + this.rowHeight, this.rowHeight / 2 + 10 + this.rowHeight * i - Controller.LineHeight / 2, 0);
			}
		}
	}
}
