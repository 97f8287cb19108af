/*
 * Holds the game's shared screen state in static fields and runs each frame through Update and
 * Draw. Input arrives through BeginTouch, BeginDrag, SetPointer, HandleKey and MarkKeyPressed.
 * These fill the pointer fields and the 14-slot KeyDown, KeyHeld and KeyUp arrays that scenes read
 * or consume. Update advances timers, pinch zoom, deferred calls and then the current scene and
 * its layers. Draw paints the scene, actors, window, modal or overlay, effects and banners in that
 * order. InitializeSession has to run before ResizeView or Update, because both dereference the
 * Backdrop, MessageBox and HudPanel objects it creates.
 */
using UnityEngine;

namespace Core
{
	/// <summary>
	/// Almost all state is static, so every instance sees the same screen; an instance only owns
	/// the speech, flash and last-input fields that Update and Draw use.
	/// </summary>
	public class GameScreen
	{
		public static GameScreen Instance;
		public static bool IsLocked;
		/// <summary>
		/// When true, LoadCurrentTile connects both sessions to the same host and port. When false,
		/// which is the static default, the data session goes to a separate fixed host on port
		/// 19129.
		/// </summary>
		public static bool UseGameSession;

		/// <summary>
		/// Indexed 0..13 by the key-to-slot mapping in HandleKey. A slot is set on press and
		/// cleared by ConsumeKeyDown or ClearKeyDown, so each press is seen once.
		/// </summary>
		public static bool[] KeyDown;
		/// <summary>
		/// Set for a slot by MarkKeyPressed when that key is released, and cleared only by
		/// ClearKeyUp.
		/// </summary>
		public static bool[] KeyUp;
		/// <summary>
		/// True for a slot from its press in HandleKey until its release in MarkKeyPressed, or
		/// until ClearKeyHeld wipes all slots.
		/// </summary>
		public static bool[] KeyHeld;

		/// <summary>
		/// Set by BeginTouch and cleared by BeginDrag, ClearKeyHeld and ClearKeyUp. Together with
		/// IsDragging it gates IsPointInRectInt and IsPointInRectFloat.
		/// </summary>
		public static bool IsTouchActive;
		public static bool IsDragging;
		/// <summary>
		/// True from BeginTouch until the end of the next Update pass that runs the scene branch,
		/// which resets it together with IsDragging.
		/// </summary>
		public static bool IsTouchBegan;

		public static int PointerX;
		public static int PointerY;
		/// <summary>
		/// Drag origin taken at BeginTouch, and again when a pinch ends with one finger still down.
		/// GetDragDeltaX and GetDragDeltaY measure from here.
		/// </summary>
		public static int PointerStartX;
		public static int PointerStartY;

		/// <summary>
		/// Incremented once per Update and reset to 0 after passing 10000. Code that keys off
		/// FrameCounter % 20 therefore keeps a steady cadence.
		/// </summary>
		public static int FrameCounter;

		/// <summary>
		/// ResizeView sets this to the height it is given minus TopOffset. ViewHeight keeps the
		/// full height, so the two differ only while TopOffset is non-zero.
		/// </summary>
		public static int ScreenWidth;
		public static int ScreenHeight;
		/// <summary>
		/// Integer halves of ScreenWidth and ScreenHeight. For a 801-pixel width, CenterX is 400.
		/// </summary>
		public static int CenterX;
		public static int CenterY;
		public static int LayoutWidth;
		public static int ViewHeightOffset;
		public static int ViewHeight;

		/// <summary>
		/// The base scene. ActiveWindow, ActiveModal and OverlayScreen are layered above it and
		/// take ticks and keys ahead of it.
		/// </summary>
		public static App.Core.BaseScreen CurrentScene;
		public static App.Dialogs.MessageWindow MessageBox;
		/// <summary>
		/// Cleared on every ResizeView. It is ticked and drawn only while ActiveModal is null.
		/// </summary>
		public static App.Core.ScreenBase OverlayScreen;
		public static App.Dialogs.MessageBox ModalScreen;
		/// <summary>
		/// While set, it replaces OverlayScreen for ticks and drawing. It also blocks deferred
		/// calls unless MessageBox is speaking.
		/// </summary>
		public static App.Core.PanelBase ActiveModal;

		public static ObjectList PendingTasks;
		public static int SavedIndex;
		public static Network.ItemCatalog EffectPlayer;
		public static Network.GameState ScreenLimits;

		public static GridScroller HudPanel;

		/// <summary>
		/// Gets keys before every other layer in HandleKey. While it is set, the scene's own Tick
		/// and the HudPanel update are skipped.
		/// </summary>
		public static Game.Overlay ActiveWindow;

		/// <summary>
		/// Widgets updated and drawn after the current scene in each frame.
		/// </summary>
		public static ObjectList Actors;

		/// <summary>
		/// Queue of Gameplay.ItemRecord entries for the scrolling top banner. Only the head entry
		/// moves and is drawn.
		/// </summary>
		public static ObjectList MessageQueue;

		public static bool NeedsRefresh;
		public static bool IsSoundOn;

		public static bool IsTitleShown;
		public static bool IsMenuEnabled;

		/// <summary>
		/// Starts at -1. A value of 0 freezes scene updates and drawing unless ReelGame.isReady is
		/// set. Any value other than -1 runs UpdateFlash each frame, and value 1 is the one that
		/// widens the flash until it resets this field to -1.
		/// </summary>
		public static int InputMode;
		public static IRenderCommands Backdrop;

		/// <summary>
		/// Added to ViewHeight when the clip rectangle is set in both transform helpers.
		/// </summary>
		public static int HeaderOffset;
		/// <summary>
		/// Vertical translation applied by both transform helpers. AddFloatingText resets it to 0.
		/// </summary>
		public static int TopOffset;

		public static int PanelWidth;
		/// <summary>
		/// Horizontal translation. BeginFixedTransform uses it as is, while BeginCameraTransform
		/// divides it by Controller.Scale.
		/// </summary>
		public static int ScrollX;

		public static int MinimumWidth;
		public static int MaximumWidth;

		public static Game.IntroScreen Tutorial;

		/// <summary>
		/// FIFO queue of IResettable calls. Update runs at most one per frame.
		/// </summary>
		public static ObjectList DeferredCalls;

		public static string SavedTitle;
		public static string SavedSubtitle;
		public static Network.StringTable Labels;
		/// <summary>
		/// Frame countdown for the centre banner. It stays at -1 while idle, ShowMessage sets it to
		/// 100, and the banner is drawn while it is above 0.
		/// </summary>
		public static int MessageTimer;
		public static string MessageText;
		public static TextureImage Caption;
		public static bool IsHintShown;
		public static int HintLevel;
		public static string HintText;

		private static bool isPaused;
		/// <summary>
		/// Finger distance seen on the previous pinch frame. A value of 0 means there is no
		/// baseline yet, so the next move only records distances and leaves the scale unchanged.
		/// </summary>
		public static float PinchPreviousDistance;
		public static float PinchStartDistance;
		public static float PinchDeltaCache;
		/// <summary>
		/// World point at the screen centre, captured on the first pinch frame. CenterCamera keeps
		/// this point centred while the scale changes.
		/// </summary>
		public static float CameraTargetX;
		public static float CameraTargetY;
		public static bool IsPinching;
		/// <summary>
		/// Set when a pinch ends. It is -1 when Controller.Scale lies in (1, 1.25), in (1.5, 2) or
		/// above 2, and 1 otherwise.
		/// </summary>
		public static sbyte ZoomDirection;
		public static int CameraSnapStep;
		public static int LastMoveIndex;
		public static bool IsDebugMode;
		public static TextureImage HeaderFont;
		/// <summary>
		/// Vertical slide offset of the top banner. It grows by one per frame up to HighlightFont's
		/// line height plus 2 while messages are queued, and shrinks by one per frame back to 0
		/// once the queue is empty.
		/// </summary>
		public static int HintAlpha;
		/// <summary>
		/// Height of the strip that DrawHintBubble fills. The strip is drawn ending at HintAlpha,
		/// so it slides down as HintAlpha grows.
		/// </summary>
		private static int shakeTick;
		/// <summary>
		/// DateTime ticks of the most recent MarkInput call.
		/// </summary>
		private long lastInputTicks;
		public static ObjectList Effects;

		public static string EmptyText;
		public static string PendingText;
		public static string ScratchText;
		/// <summary>
		/// Speech banner state. ShowSpeech starts a count of 5, and UpdateSpeech lowers
		/// speechSeconds once per new wall-clock second until it drops below 0.
		/// </summary>
		private bool isSpeechShown;
		private string speechText;
		private int speechSeconds;
		private int lastSpeechSecond;
		/// <summary>
		/// flashOffset is the half-gap of the opening bars in DrawFlash. flashFrame is the cursor
		/// animation counter used when InputMode is not 1.
		/// </summary>
		private int flashOffset;
		private int flashFrame;

		public static ObjectList Particles;

		/// <summary>
		/// Shared cancel button built with code -1. ResizeView, OpenDialogWith, OpenDialogWithCode
		/// and ShowChoice replace it, while OpenDialogWithData reuses whatever is current.
		/// </summary>
		public static DrawCommand CloseAction;

		public static GridPoint[] Slots;
		public static GridPoint SelectedSlot;
		/// <summary>
		/// One timestamp shared by every DecrementOnSecond caller. Within a given second, only the
		/// first call to reach it decrements its value.
		/// </summary>
		private static int lastSecond;

		/// <summary>
		/// Design resolution from ScreenScaler, truncated to int.
		/// </summary>
		public int GetScreenWidth()
		{
			return (int) ScreenScaler.DesignWidth;
		}

		public int GetScreenHeight()
		{
			return (int) ScreenScaler.DesignHeight;
		}

		/// <summary>
		/// Adds the remainder back instead of rounding. For a width of 1280 and GuiPainter.Scale 3,
		/// this gives 426 + 2 = 428.
		/// </summary>
		public int GetScaledWidth()
		{
			int width = this.GetScreenWidth();
			return (width / GuiPainter.Scale) + (width % GuiPainter.Scale);
		}

		public int GetScaledHeight()
		{
			int height = this.GetScreenHeight();
			return (height / GuiPainter.Scale) + (height % GuiPainter.Scale);
		}

		public GameScreen()
		{
		}

		/// <summary>
		/// With one decrement per Update, the banner stays visible for about 100 frames.
		/// </summary>
		public static void ShowMessage(string text)
		{
			GameScreen.MessageText = text;
			GameScreen.MessageTimer = 100;
		}

		/// <summary>
		/// Order matters here. Fonts are loaded before their line heights are read, and Backdrop is
		/// created before its string tables are initialised. BorderSize becomes the value font's
		/// line height plus 6. The dialog, HUD and GameState objects made at the end are the ones
		/// ResizeView and Update dereference without null checks.
		/// </summary>
		public void InitializeSession()
		{
			GameScreen.Labels = new Network.StringTable();
			Fonts.LoadFonts();
			GameScreen.Backdrop = new Game.HudRenderer();
			GameScreen.Backdrop.InitStringTables();
			App.Core.BaseScreen.BorderSize = Fonts.ValueFont.GetLineHeight() + 6;
			Controller.box = (sbyte) Fonts.BodyFont.GetLineHeight();
			Controller.boy = (sbyte) Fonts.TitleFont.GetLineHeight();
			Controller.boz = (sbyte) Fonts.ValueFont.GetLineHeight();
			Controller.bpa = (sbyte) Fonts.CountFont.GetLineHeight();
			TrigMath.BuildTables();
			GameScreen.MessageBox = new App.Dialogs.MessageWindow();
			GameScreen.ModalScreen = new App.Dialogs.MessageBox();
			GameScreen.HudPanel = new GridScroller();
			GameScreen.ScreenLimits = new Network.GameState();
		}

		/// <summary>
		/// Does nothing while TextField.DebugMode is set. Otherwise it re-runs ResizeView with the
		/// current size.
		/// </summary>
		public void ReflowIfReady()
		{
			if (!Network.TextField.DebugMode)
			{
				this.ResizeView(GameScreen.ScreenWidth, GameScreen.ScreenHeight);
			}
		}

		/// <summary>
		/// Hands the canvas to Network.Network2.mrb.
		/// </summary>
		public static void FlushCanvas(GuiPainter canvas)
		{
			Network.Network2.mrb(canvas);
		}

		public static void PrepareCanvas(GuiPainter canvas)
		{
		}

		/// <summary>
		/// Recomputes screen size and centre, lets Backdrop redo its layout, and then asks each
		/// screen that exists, or is the current scene, to rebuild for the new size. Screens that
		/// are not open are skipped through their Instance null checks or identity checks against
		/// CurrentScene.
		/// </summary>
		public void ResizeView(int width, int height)
		{
			// LayoutWidth and ScreenWidth both take the new width. The ViewHeight assignment below
			// keeps the full height, while ScreenHeight has TopOffset subtracted.
			GameScreen.LayoutWidth = GameScreen.ScreenWidth = width;
			GameScreen.ViewHeightOffset = GameScreen.ScreenHeight = height - GameScreen.TopOffset;
			GameScreen.ViewHeightOffset = height;
			GameScreen.ViewHeight = height;
			Controller.Score = 20;
			GameScreen.NeedsRefresh = false;
			// For example, a height of 600 with TopOffset 0 gives CenterY 300.
			GameScreen.CenterX = GameScreen.ScreenWidth / 2;
			GameScreen.CenterY = GameScreen.ScreenHeight / 2;
			GameScreen.Backdrop.RecalculateLayout();
			GameScreen.Backdrop.SetDefaultSpacing();
			// Any overlay is dropped on resize rather than relaid out.
			GameScreen.OverlayScreen = null;
			if (GameScreen.CurrentScene != null && GameScreen.CurrentScene == App.Dialogs.LoginScreen.Instance)
			{
				App.Dialogs.LoginScreen.GetInstance().UpdateLayout(height);
			}
			if (Gameplay.Hud.djt != null)
			{
				Gameplay.Hud.dnz();
			}
			if (Network.ListMenu.Instance != null)
			{
				Network.ListMenu.GetInstance().Reposition();
			}
			if (App.Lobby.LobbyScreen.Instance != null)
			{
				App.Lobby.LobbyScreen.Instance.InitLayout();
			}
			if (GameScreen.MessageBox != null)
			{
				GameScreen.MessageBox.RebuildLayout();
			}
			if (Game.Screens.MarketMenu.Instance != null && (Game.Screens.MarketMenu.Instance == GameScreen.CurrentScene))
			{
				Game.Screens.MarketMenu.GetInstance().RecalculateLayout();
			}
			if (GameScreen.ModalScreen != null)
			{
				// The modal dialog receives the full ViewHeight as its argument.
				GameScreen.ModalScreen.OnTick(GameScreen.ViewHeight);
			}
			if (GameScreen.CurrentScene != null && GameScreen.CurrentScene == App.Dialogs.MatchScreen.Instance)
			{
				App.Dialogs.MatchScreen.GetInstance().RebuildLayout();
			}
			if (App.Core.EventBus.gic != null)
			{
				App.Core.EventBus.gio().gim(GameScreen.ViewHeight);
			}
			if (Gameplay.MessageWindow.Instance != null && Gameplay.MessageWindow.Instance == GameScreen.ActiveWindow)
			{
				Gameplay.MessageWindow.GetInstance().Refresh();
			}
			if (GameScreen.CurrentScene != null)
			{
				if (GameScreen.CurrentScene == App.Dialogs.PlayScreen.Instance)
				{
					App.Dialogs.PlayScreen.GetInstance().CenterPanel();
				}
				if (App.Dialogs.StartScreen.Instance == GameScreen.CurrentScene)
				{
					App.Dialogs.StartScreen.GetInstance().LoadLayout();
				}
				if (App.Lobby.ShopMenu.Instance == GameScreen.CurrentScene)
				{
					App.Lobby.ShopMenu.GetInstance().ComputePageCount();
				}
				if (GameScreen.CurrentScene == App.Dialogs.OptionsScreen.instance)
				{
					App.Dialogs.OptionsScreen.GetInstance().LoadLayout();
				}
				if (GameScreen.CurrentScene == App.Dialogs.ScrollScreen.Instance)
				{
					App.Dialogs.ScrollScreen.GetInstance().ComputeLayout();
				}
				if (GameScreen.CurrentScene == App.Dialogs.Resources2.ihl())
				{
					App.Dialogs.Resources2.ihl().ihn();
				}
				if (GameScreen.CurrentScene == App.Dialogs.MatchScreen.GetInstance())
				{
					App.Dialogs.MatchScreen.GetInstance().RefreshLayout();
				}
				if (GameScreen.ActiveWindow != null)
				{
					GameScreen.ActiveWindow.ShowPage(GameScreen.ViewHeight);
				}
			}
			// Rebuilt after every resize so the cancel button carries the current Text015 label.
			GameScreen.CloseAction = new DrawCommand(Network.StringTable.Text015, -1);
		}

		/// <summary>
		/// Queues a message for the scrolling top banner. It does nothing while ReelGame.isReady is
		/// set or when the text equals the GetString5 resource.
		/// </summary>
		public void AddFloatingText(string text)
		{
			if (Game.Screens.ReelGame.isReady || text.Equals(App.Localization.StringResources.GetString5()))
			{
				return;
			}
			// The record receives the negated pixel width of the text. Its kha position starts 10
			// pixels past the right edge, and UpdateHintBubble moves it 2 pixels left per frame
			// until kha drops below the record's dqy.
			Gameplay.ItemRecord record = new Gameplay.ItemRecord(text, -Fonts.Default.MeasureWidth(text));
			record.kha = GameScreen.ScreenWidth + 10;
			GameScreen.MessageQueue.Add(record);
			// A HintAlpha of 1 starts the slide-in from UpdateHintBubble. When the hint caption is
			// shown, it jumps straight to 15 instead.
			if (GameScreen.HintAlpha == 0)
			{
				GameScreen.HintAlpha = 1;
			}
			if (GameScreen.IsHintShown)
			{
				GameScreen.HintAlpha = 15;
			}
			GameScreen.TopOffset = 0;
		}

		/// <summary>
		/// Connects the game and data sessions only when neither is connected and boot has not been
		/// aborted. Host and port come from GameBootstrap tables indexed by ScrollScreen's
		/// lineIndex and charIndex, with the default tables loaded on first use.
		/// </summary>
		public static void LoadCurrentTile()
		{
			if (!Main.sessionGame.IsConnected() && !Main.sessionData.IsConnected() && !Game.GameBootstrap.IsAborted)
			{
				string host = App.Localization.StringResources.GetString5();
				int locationZ = 0;
				if (Game.GameBootstrap.CommandNames == null)
				{
					Game.GameBootstrap.LoadDefaultCommands();
				}
				host = Game.GameBootstrap.CommandNames[0][App.Dialogs.ScrollScreen.lineIndex][App.Dialogs.ScrollScreen.charIndex];
				locationZ = Game.GameBootstrap.CommandArgs[0][App.Dialogs.ScrollScreen.lineIndex][App.Dialogs.ScrollScreen.charIndex];
				// This table is read one column to the right of the host and port entries.
				App.Dialogs.EffectManager.jyf = Game.GameBootstrap.ResourceTable[0][App.Dialogs.ScrollScreen.lineIndex][App.Dialogs.ScrollScreen.charIndex + 1];
				Game.GameBootstrap.ClientId = App.Localization.StringResources.GetString190();
				// Both sessions get the PacketDispatcher as listener before Connect is called, so
				// their first packets have a handler.
				Main.sessionGame.SetListener((Network.IPlayerController) App.Core.PacketDispatcher.GetInstance());
				Main.sessionData.SetListener((Network.IPlayerController) App.Core.PacketDispatcher.GetInstance());
				if (GameScreen.UseGameSession)
				{
					Main.sessionGame.Connect(host, locationZ);
					Main.sessionData.Connect(host, locationZ);
				}
				else
				{
					Main.sessionGame.Connect(host, locationZ);
					Main.sessionData.Connect(App.Localization.StringResources.GetString191(), 19129);
				}
				// Client info is sent once both Connect calls have been issued.
				Network.PacketSender4.GetInstance().SendClientInfo();
			}
		}

		/// <summary>
		/// Sets isPaused, drops both connections, then reloads options from saved settings or
		/// defaults.
		/// </summary>
		public void PauseSessions()
		{
			GameScreen.isPaused = true;
			Main.sessionGame.Disconnect();
			Main.sessionData.Disconnect();
			App.Dialogs.OptionsScreen.GetInstance().LoadSettingsOrDefaults();
		}

		/// <summary>
		/// Places the camera so that CameraTargetX and CameraTargetY sit at the screen centre at
		/// the current Controller.Scale. Fling velocity is cleared, and the view then snaps to the
		/// target with no easing. For example, a target X of 500, ScreenWidth 800 and Scale 2 give
		/// TargetX = 500 - 400/2 = 300.
		/// </summary>
		public void CenterCamera()
		{
			GameScreen.CurrentScene.OnLoaded();
			Network.CameraViewport.GetShared().LastTouchTick = 0L;
			Network.CameraViewport.GetShared().FlingVelocityY = 0f;
			Network.CameraViewport.GetShared().FlingVelocityX = 0f;
			Network.CameraViewport.GetShared().TargetX = GameScreen.CameraTargetX - (float)(GameScreen.ScreenWidth / 2) / Controller.Scale;
			Network.CameraViewport.GetShared().TargetY = GameScreen.CameraTargetY - (float)(GameScreen.ViewHeight / 2) / Controller.Scale;
			// Tick runs before clamping, so MaxX and MaxY are read after the viewport has updated.
			Network.CameraViewport.GetShared().Tick();
			// Vertical clamping applies only when the map is taller than the view, and only from
			// above.
			if (GameScreen.ViewHeight < Network.GameState.MapRows * Network.CameraViewport.ScaledTileSize && Network.CameraViewport.GetShared().TargetY > Network.CameraViewport.GetShared().MaxY)
			{
				Network.CameraViewport.GetShared().TargetY = Network.CameraViewport.GetShared().ViewY = Network.CameraViewport.GetShared().MaxY;
			}
			// Horizontally, the target is clamped to [0, MaxX] only when the map is wider than the
			// screen.
			if (GameScreen.ScreenWidth < Network.GameState.MapColumns * Network.CameraViewport.ScaledTileSize)
			{
				if (Network.CameraViewport.GetShared().TargetX < 0f)
				{
					Network.CameraViewport.GetShared().TargetX = 0f;
				}
				else if (Network.CameraViewport.GetShared().TargetX > Network.CameraViewport.GetShared().MaxX)
				{
					Network.CameraViewport.GetShared().TargetX = Network.CameraViewport.GetShared().MaxX;
				}
			}
			// View is copied from Target so the camera jumps directly to the centred position.
			Network.CameraViewport.GetShared().ViewX = Network.CameraViewport.GetShared().TargetX;
			Network.CameraViewport.GetShared().ViewY = Network.CameraViewport.GetShared().TargetY;
		}

		/// <summary>
		/// Does a full ResizeView when EventBus.gie is set, when force is true or when the screen
		/// is in portrait. Otherwise only the login screen, ActiveWindow and ActiveModal get the
		/// new height. The Hud.jug check runs in both cases.
		/// </summary>
		public void ApplyLayout(int height, bool force)
		{
			if (App.Core.EventBus.gie || force || Screen.orientation == ScreenOrientation.Portrait)
			{
				this.ResizeView(GameScreen.ScreenWidth, GameScreen.ScreenHeight);
			}
			else
			{
				if (GameScreen.CurrentScene == App.Dialogs.LoginScreen.Instance)
				{
					App.Dialogs.LoginScreen.GetInstance().UpdateLayout(height);
				}
				if (GameScreen.ActiveWindow != null)
				{
					GameScreen.ActiveWindow.ShowPage(height);
				}
				if (GameScreen.ActiveModal != null)
				{
					GameScreen.ActiveModal.OnTick(height);
				}
			}
			if (GameScreen.CurrentScene == App.Dialogs.Hud.jug)
			{
				App.Dialogs.Hud.jwj().jwk(height);
			}
		}

		/// <summary>
		/// Same as ResizeView with the current ScreenWidth and ScreenHeight.
		/// </summary>
		public void Relayout()
		{
			this.ResizeView(GameScreen.ScreenWidth, GameScreen.ScreenHeight);
		}

		/// <summary>
		/// Runs one frame in this order: connection watchdog, one deferred call, pinch zoom,
		/// orientation tracking, timers, flash and speech, and then, unless InputMode is 0 and no
		/// reel game is ready, the scene layers, effects and music fades.
		/// </summary>
		public void Update()
		{
			try
			{
				// Fires only when both sessions have fbc set, non-null fay, and an fbs more than
				// 20 whole seconds old. Because the check uses integer division, the gap has to
				// reach 21000 ms.
				if (Main.sessionData.fbc && Main.sessionGame.fbc && (GameScreen.GetTicks() - Main.sessionData.fbs) / 1000L > 20L && (GameScreen.GetTicks() - Main.sessionGame.fbs) / 1000L > 20L && Main.sessionData.fay != null && Main.sessionGame.fay != null)
				{
					GameScreen.ShowDialog(Network.StringTable.Text321, new Network.SceneController.ReturnToMainCallback());
					Main.sessionGame.Disconnect();
					Main.sessionData.Disconnect();
				}
				// At most one call runs per frame, and only when no modal is open or while
				// MessageBox is speaking.
				if (GameScreen.DeferredCalls.GetCount() > 0)
				{
					if (GameScreen.ActiveModal == null || GameScreen.MessageBox.IsSpeaking)
					{
						// The call is removed before Execute, so a call that queues another entry
						// does not run twice in the same frame.
						IResettable s = (IResettable) GameScreen.DeferredCalls.GetAt(0);
						GameScreen.DeferredCalls.Remove(s);
						s.Execute();
					}
				}
				// Pinch handling is skipped entirely on the EffectManager.jwy scene.
				if (GameScreen.CurrentScene != App.Dialogs.EffectManager.jwy)
				{
					// No touches and no Up or Down key ends a pinch. As an example, Scale 1.3 sets
					// ZoomDirection to 1 and Scale 2.1 sets it to -1.
					if (Input.touchCount == 0 && !Input.GetKey(KeyCode.UpArrow) && !Input.GetKey(KeyCode.DownArrow))
					{
						if (GameScreen.IsPinching)
						{
							GameScreen.IsDragging = false;
							if (Controller.Scale > 2f || (Controller.Scale > 1f && Controller.Scale < 1.25f || Controller.Scale > 1.5f && Controller.Scale < 2f))
							{
								GameScreen.ZoomDirection = -1;
							}
							else
							{
								GameScreen.ZoomDirection = 1;
							}
						}
						GameScreen.IsPinching = false;
						Network.CameraViewport.GetShared().IsPinching = false;
					}
					// When one finger lifts during a pinch, the drag origin moves to the current
					// pointer position so the remaining finger does not cause a jump.
					if (Input.touchCount == 1)
					{
						GameScreen.IsPinching = false;
						if (Network.CameraViewport.GetShared().IsPinching)
						{
							GameScreen.PointerStartX = (int) ScreenScaler.ToScaledX(Input.mousePosition.x);
							GameScreen.PointerStartY = (int) ScreenScaler.ToScaledY(Input.mousePosition.y);
							Network.CameraViewport.GetShared().IsPinching = false;
						}
					}
					if (Input.touchCount > 1 || Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.DownArrow))
					{
						// Zooming needs two touches, no modal or overlay, and a current scene
						// other than Resources2.ifl or Hud.djt. The Up and Down keys enter the
						// outer branch but never reach this one.
						if (Input.touchCount > 1 && GameScreen.ActiveModal == null && GameScreen.OverlayScreen == null && GameScreen.CurrentScene != App.Dialogs.Resources2.ifl && GameScreen.CurrentScene != Gameplay.Hud.djt)
						{
							Touch touch = Input.GetTouch(0);
							Touch touch2 = Input.GetTouch(1);
							// On the first pinch frame, the world point at the screen centre is
							// recorded and any fling is stopped.
							if (!GameScreen.IsPinching)
							{
								GameScreen.CameraTargetX = Network.CameraViewport.GetShared().ViewX + (float)(GameScreen.ScreenWidth / 2) / Controller.Scale;
								GameScreen.CameraTargetY = Network.CameraViewport.GetShared().ViewY + (float)(GameScreen.ViewHeight / 2) / Controller.Scale;
								Network.CameraViewport.GetShared().FlingVelocityY = 0f;
								Network.CameraViewport.GetShared().FlingVelocityX = 0f;
							}
							if (touch.phase == TouchPhase.Moved || touch2.phase == TouchPhase.Moved)
							{
								// Positive when the fingers spread apart since the last moved
								// frame.
								float delta = Vector2.Distance(touch.position, touch2.position) - GameScreen.PinchPreviousDistance;
								if (GameScreen.IsPinching && GameScreen.PinchPreviousDistance != 0f)
								{
									// Every 800 pixels of spread add 1 to the scale, so 100 pixels
									// adds 0.125. The result is held within [1, 2.2].
									Controller.Scale += delta / 800f;
									if (Controller.Scale < 1f)
									{
										Controller.Scale = 1f;
									}
									else if (Controller.Scale > 2.2f)
									{
										Controller.Scale = 2.2f;
									}
									this.CenterCamera();
								}
								else
								{
									GameScreen.PinchStartDistance = Vector2.Distance(touch.position, touch2.position);
								}
								// Stored on every moved frame, so each frame's delta is relative
								// to the one before it.
								GameScreen.PinchPreviousDistance = Vector2.Distance(touch.position, touch2.position);
							}
							GameScreen.IsPinching = true;
						}
					}
					else
					{
						// Any frame without two touches or a held key clears the baseline, so the
						// next pinch starts fresh.
						GameScreen.PinchPreviousDistance = 0f;
					}
				}
				// Outside portrait, the screen follows the device between the two landscape
				// orientations.
				if (Screen.orientation != ScreenOrientation.Portrait)
				{
					if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft && Screen.orientation != ScreenOrientation.LandscapeLeft)
					{
						Screen.orientation = ScreenOrientation.LandscapeLeft;
					}
					if (Input.deviceOrientation == DeviceOrientation.LandscapeRight && Screen.orientation != ScreenOrientation.LandscapeRight)
					{
						Screen.orientation = ScreenOrientation.LandscapeRight;
					}
				}
				if (TouchKeyboard.IsReady)
				{
					if (App.Core.EventBus.gie || GameScreen.CurrentScene == App.Dialogs.Hud.jwj() || TouchKeyboard.Keyboard == null)
					{
						if (TouchScreenKeyboard.visible && Network.TextField.FocusedField.IsLocked)
						{
							this.GetScaledWidth();
							float keyboardHeight = ((float) TouchScreenKeyboard.area.height - 140f - (float) App.Core.EventBus.gio().gid.Height - 5f) / (float) GuiPainter.Scale;
							using (AndroidJavaClass androidJavaClass = new AndroidJavaClass(App.Localization.StringResources.GetString59()))
							{
								androidJavaClass.GetStatic<AndroidJavaObject>(App.Localization.StringResources.GetString60()).Get<AndroidJavaObject>(App.Localization.StringResources.GetString61()).Call<AndroidJavaObject>(App.Localization.StringResources.GetString62(), new object[0]);
								AndroidJavaObject androidJavaObject4 = androidJavaClass.GetStatic<AndroidJavaObject>(App.Localization.StringResources.GetString60()).Get<AndroidJavaObject>(App.Localization.StringResources.GetString61()).Get<AndroidJavaObject>(App.Localization.StringResources.GetString192());
								AndroidJavaObject androidJavaObject2 = androidJavaObject4 == null ? null : androidJavaObject4.Call<AndroidJavaObject>(App.Localization.StringResources.GetString193(), new object[0]).Call<AndroidJavaObject>(App.Localization.StringResources.GetString194(), new object[0]);
								int visibleHeight = 0;
								if (androidJavaObject2 != null)
								{
									visibleHeight = androidJavaObject2.Call<int>(App.Localization.StringResources.GetString195(), new object[0]);
								}
								int halfHeight = App.Core.EventBus.gio().gid.Height / 2;
							}
						}
					}
				}
				// Resets to 0 once it passes 10000.
				GameScreen.FrameCounter++;
				if (GameScreen.FrameCounter > 10000)
				{
					GameScreen.FrameCounter = 0;
				}
				// Counts down to -1 and stays there until ShowMessage restarts it.
				if (GameScreen.MessageTimer >= 0)
				{
					(GameScreen.MessageTimer)--;
				}
				if (this.isSpeechShown)
				{
					this.UpdateSpeech();
				}
				if (GameScreen.InputMode != -1)
				{
					this.UpdateFlash();
				}
				if (GameScreen.InputMode != 0 || Game.Screens.ReelGame.isReady)
				{
					// The tutorial ticks only when input is active and no modal is open.
					if (GameScreen.InputMode != 0 && GameScreen.Tutorial != null && GameScreen.ActiveModal == null)
					{
						GameScreen.Tutorial.Tick();
					}
					if (GameScreen.Actors.GetCount() > 0)
					{
						// The count is re-read on every pass, so widgets added during an update
						// are also updated this frame.
						for (int i = 0; i < GameScreen.Actors.GetCount(); i++)
						{
							((Widget) GameScreen.Actors.GetAt(i)).Update();
						}
					}
					if (GameScreen.CurrentScene != null)
					{
						if (GameScreen.InputMode != 0 && App.Core.EventBus.gie)
						{
							App.Core.ScrollPanel.GetInstance().Tick();
							App.Core.EventBus.gio().Update();
						}
						// Banner scrolling runs before the scene's Update2 on every frame that has
						// a scene.
						this.UpdateHintBubble();
						GameScreen.CurrentScene.Update2();
						if (GameScreen.HudPanel.IsActive)
						{
							GameScreen.HudPanel.Animate();
						}
						if (GameScreen.InputMode != 0 && GameScreen.ActiveWindow != null)
						{
							GameScreen.ActiveWindow.Tick();
						}
						// Only one layer receives Tick, in priority order: the modal, then the
						// overlay, then the scene itself.
						if (GameScreen.InputMode != 0 && GameScreen.ActiveModal != null)
						{
							GameScreen.ActiveModal.Tick();
						}
						else if (GameScreen.OverlayScreen != null)
						{
							GameScreen.OverlayScreen.Tick();
							// Checked again because the overlay's Tick may have cleared
							// OverlayScreen, for example through CloseOverlays.
							if (GameScreen.OverlayScreen != null)
							{
								GameScreen.OverlayScreen.Update3();
							}
						}
						else
						{
							// The scene's own Tick is skipped while a window is open, during a
							// pinch or while EventBus.gie is set.
							if (GameScreen.InputMode != 0 && GameScreen.ActiveWindow == null && !GameScreen.IsPinching && !App.Core.EventBus.gie)
							{
								GameScreen.CurrentScene.Tick();
							}
							if (GameScreen.HudPanel.IsActive && GameScreen.ActiveWindow == null)
							{
								GameScreen.HudPanel.Update();
							}
						}
						// Runs every 20 frames, at frames 10, 30, 50 and so on.
						if (GameScreen.FrameCounter % 20 == 10)
						{
							Network.ItemCatalog.gdv();
						}
					}
					// One-frame touch flags are cleared only after every layer has had the chance
					// to read them.
					GameScreen.IsTouchBegan = false;
					GameScreen.IsDragging = false;
					this.AdvanceEffects();
					// Fades out by 0.01 per frame and then plays the queued sound. From full
					// volume this takes about 100 frames.
					if (AudioManager.StopRequested)
					{
						Main.main.GetComponent<AudioSource>().volume -= 0.01f;
						if (Main.main.GetComponent<AudioSource>().volume <= 0f)
						{
							AudioManager.StopRequested = false;
							AudioManager.PlaySound(AudioManager.QueuedId);
						}
					}
					// Fades in until the volume reaches the option value. An option of 60 stops
					// the fade at 0.60, which is 60 frames from silence.
					if (AudioManager.IsPlaying)
					{
						Main.main.GetComponent<AudioSource>().volume += 0.01f;
						if (Main.main.GetComponent<AudioSource>().volume * 100f >= App.Dialogs.OptionsScreen.GetInstance().volume)
						{
							AudioManager.IsPlaying = false;
						}
					}
				}
			}
			catch (System.Exception)
			{
			}
		}

		/// <summary>
		/// Skipped on the loading screen. The scene is Reset whenever HintAlpha changes so it can
		/// redraw around the banner.
		/// </summary>
		public void UpdateHintBubble()
		{
			if (GameScreen.CurrentScene == App.Dialogs.LoadingScreen.GetInstance())
			{
				return;
			}
			if (GameScreen.MessageQueue.GetCount() <= 0)
			{
				if (GameScreen.HintAlpha > 0)
				{
					(GameScreen.HintAlpha)--;
					GameScreen.CurrentScene.Reset();
				}
				return;
			}
			// Upper bound for the slide-in. With a line height of 12, HintAlpha stops at 14.
			int limit = Fonts.HighlightFont.GetLineHeight() + 2;
			if (GameScreen.HintAlpha < limit)
			{
				(GameScreen.HintAlpha)++;
				GameScreen.CurrentScene.Reset();
			}
			Gameplay.ItemRecord record = (Gameplay.ItemRecord) GameScreen.MessageQueue.GetAt(0);
			// Only the head record moves, at 2 pixels per frame. It is dequeued once kha drops
			// below dqy, and the next record then starts from its own start position.
			record.kha -= 2;
			if (record.kha < record.dqy)
			{
				GameScreen.MessageQueue.RemoveAt(0);
			}
		}

		public static int GetShakeTick()
		{
			return GameScreen.shakeTick;
		}

		public static void SetShakeTick(int value)
		{
			GameScreen.shakeTick = value;
		}

		/// <summary>
		/// Draws in screen space and restores the camera transform before returning, so callers
		/// keep their world-space drawing state.
		/// </summary>
		public static void DrawHintBubble(GuiPainter canvas)
		{
			GameScreen.BeginFixedTransform(canvas);
			canvas.SetColor(2720192);
			// The strip spans from HintAlpha - shakeTick down to HintAlpha.
			canvas.DrawSolidRect(0f, (float) (GameScreen.HintAlpha - GameScreen.shakeTick), (float) GameScreen.ScreenWidth, (float) GameScreen.shakeTick);
			if (GameScreen.MessageQueue.GetCount() > 0)
			{
				// Text offset from the font height. A line height of 12 gives k = 6 and a text y
				// of 1.
				int k = 15 - Fonts.HighlightFont.GetLineHeight() / 2 - 3;
				Gameplay.ItemRecord record = (Gameplay.ItemRecord) GameScreen.MessageQueue.GetAt(0);
				Fonts.HighlightFont.DrawText(canvas, record.dqw, (float) record.kha, (float) (k / 2 - 2), 0);
			}
			GameScreen.BeginCameraTransform(canvas);
		}

		/// <summary>
		/// Effects are advanced but never removed here; only ClearEffects empties the list.
		/// </summary>
		private void AdvanceEffects()
		{
			for (int i = 0; i < GameScreen.Effects.GetCount(); i++)
			{
				((FloatingText) GameScreen.Effects.GetAt(i)).Advance();
			}
		}

		/// <summary>
		/// Shifts by the negative viewport position so that effects use world coordinates, then
		/// resets the transform for later drawing.
		/// </summary>
		private void DrawEffects(GuiPainter canvas)
		{
			GameScreen.BeginCameraTransform(canvas);
			canvas.Translate(-Network.CameraViewport.GetShared().ViewX, -Network.CameraViewport.GetShared().ViewY);
			for (int i = 0; i < GameScreen.Effects.GetCount(); i++)
			{
				((FloatingText) GameScreen.Effects.GetAt(i)).Draw(canvas);
			}
			GameScreen.BeginCameraTransform(canvas);
		}

		/// <summary>
		/// One-shot read of a press: it returns true once and clears the flag. A key outside 0..13
		/// throws IndexOutOfRangeException.
		/// </summary>
		public static bool ConsumeKeyDown(int key)
		{
			if (GameScreen.KeyDown[key])
			{
				GameScreen.KeyDown[key] = false;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Moves the pointer without touching any of the touch or drag flags.
		/// </summary>
		public void SetPointer(int x, int y)
		{
			GameScreen.PointerX = x;
			GameScreen.PointerY = y;
		}

		/// <summary>
		/// Sets both the drag origin and the current pointer to the touch point, so the drag deltas
		/// start at 0.
		/// </summary>
		public void BeginTouch(int x, int y)
		{
			GameScreen.IsTouchBegan = true;
			GameScreen.IsTouchActive = true;
			GameScreen.PointerStartX = x;
			GameScreen.PointerStartY = y;
			GameScreen.PointerX = x;
			GameScreen.PointerY = y;
		}

		/// <summary>
		/// Ends the tap state, so IsTouchActive goes false while IsDragging becomes true.
		/// </summary>
		public void BeginDrag(int x, int y)
		{
			GameScreen.IsTouchActive = false;
			GameScreen.IsDragging = true;
			GameScreen.PointerX = x;
			GameScreen.PointerY = y;
		}

		/// <summary>
		/// All three clear helpers loop over the full 14 slots allocated in the static constructor.
		/// </summary>
		public static void ClearKeyDown()
		{
			GameScreen.IsDragging = false;
			for (int i = 0; i < 14; i++)
			{
				GameScreen.KeyDown[i] = false;
			}
		}

		public static void ClearKeyHeld()
		{
			GameScreen.IsDragging = false;
			GameScreen.IsTouchActive = false;
			for (int i = 0; i < 14; i++)
			{
				GameScreen.KeyHeld[i] = false;
			}
		}

		public static void ClearKeyUp()
		{
			GameScreen.IsTouchActive = false;
			for (int i = 0; i < 14; i++)
			{
				GameScreen.KeyUp[i] = false;
			}
		}

		/// <summary>
		/// The effect helpers differ only in which FloatingText constructor they call. Every effect
		/// goes into Effects, where AdvanceEffects and DrawEffects process it each frame.
		/// </summary>
		public static void AddEffect(int type, int x, int y, int life, int value, int extra1 = -1, int extra2 = -1)
		{
			GameScreen.Effects.Add(new FloatingText(x, y, type, life, (TextureImage) null, value, extra1, extra2));
		}

		public static void AddEffectWithSprite(int type, int x, int y, int life, TextureImage image, int value)
		{
			GameScreen.Effects.Add(new FloatingText(x, y, type, life, image, value, -1, -1));
		}

		public static void AddEffectAt(int type, int x, int y, int life, int value, int extra)
		{
			GameScreen.Effects.Add(new FloatingText(x, y, type, life, value, extra));
		}

		public static void AddTextEffect(string text, int x, int y, int life, int color, int extra)
		{
			GameScreen.Effects.Add(new FloatingText(x, y, text, life, color, extra));
		}

		public static void AddShortEffect(int x, int y, int z, int value, short id)
		{
			GameScreen.Effects.Add(new FloatingText(x, y, value, id));
		}

		public static void AddSpriteShortEffect(int x, int y, int value, TextureImage image, short id)
		{
			GameScreen.Effects.Add(new FloatingText(x, y, value, image, id));
		}

		public static void ClearEffects()
		{
			GameScreen.Effects.Clear();
		}

		/// <summary>
		/// Scales the GUI matrix when ScreenScaler.Scale is not 1 and restores it afterwards. The
		/// restore sits outside the try block so it also runs after a drawing exception.
		/// </summary>
		public void Draw(GuiPainter canvas)
		{
			if (ScreenScaler.Scale != 1.0f)
			{
				GUIUtility.ScaleAroundPivot(new Vector2(ScreenScaler.Scale, ScreenScaler.Scale), Vector2.zero);
			}

			try
			{
				GameScreen.GetTicks();
				GameScreen.BeginCameraTransform(canvas);
				canvas.Translate(0, 0);
				// InputMode 0 hides all game layers unless ReelGame.isReady is set, matching the
				// gate in Update.
				if (GameScreen.InputMode != 0 || Game.Screens.ReelGame.isReady)
				{
					if (GameScreen.CurrentScene != null)
					{
						GameScreen.CurrentScene.Draw(canvas);
					}
					if (GameScreen.Actors.GetCount() > 0)
					{
						for (int i = 0; i < GameScreen.Actors.GetCount(); i++)
						{
							((Widget) GameScreen.Actors.GetAt(i)).Draw(canvas);
						}
					}
					if (App.Core.EventBus.gie)
					{
						App.Core.EventBus.gio().Draw(canvas);
					}
					if (GameScreen.ActiveWindow != null)
					{
						GameScreen.ActiveWindow.Draw(canvas);
					}
					// As in Update, the modal hides the overlay rather than being drawn on top of
					// it.
					if (GameScreen.ActiveModal != null)
					{
						GameScreen.ActiveModal.Draw(canvas);
					}
					else if (GameScreen.OverlayScreen != null)
					{
						GameScreen.OverlayScreen.Draw(canvas);
					}
					if (GameScreen.CurrentScene != App.Dialogs.Hud.jug)
					{
						GameScreen.Backdrop.DrawTopBar(canvas);
					}
					if (GameScreen.Tutorial != null)
					{
						((Controller) GameScreen.Tutorial).Draw(canvas);
					}
					this.DrawEffects(canvas);
					if (App.Dialogs.OptionsScreen.soundEnabled)
					{
						VirtualJoystick.GetInstance().Draw(canvas);
					}
				}
				// On the EffectManager.jyz scene, the centre banner uses DrawPanels, and only when
				// CommandNames has more than one entry in its first table. The other branch covers
				// every other scene except those it lists.
				if (GameScreen.MessageTimer > 0 && GameScreen.CurrentScene == App.Dialogs.EffectManager.jyz())
				{
					if (Game.GameBootstrap.CommandNames[0][0].Length > 1 || (Game.GameBootstrap.CommandNames[0].Length > 1 && Game.GameBootstrap.CommandNames[0][1] != null))
					{
						this.DrawPanels(canvas);
					}
				}
				else if (GameScreen.CurrentScene != Gameplay.ConfigScreen.GetInstance() && GameScreen.CurrentScene != Gameplay.ShopScreen.GetInstance() && GameScreen.CurrentScene != App.Dialogs.EffectManager.jyz() && GameScreen.CurrentScene != App.Dialogs.OptionsScreen.GetInstance() && GameScreen.MessageTimer > 0 && GameScreen.CurrentScene != App.Dialogs.LoadingScreen.GetInstance())
				{
					this.DrawMessage(canvas, GameScreen.MessageText);
				}
				if (this.isSpeechShown)
				{
					this.DrawMessage(canvas, this.speechText);
				}
				// The hint caption is drawn in screen space. Its y is 8 when Controller.Difficulty
				// is 2 and 6 otherwise.
				GameScreen.BeginFixedTransform(canvas);
				if (GameScreen.IsHintShown)
				{
					canvas.DrawImageAt(GameScreen.Caption, 3f, (float) (Controller.Difficulty == 2 ? 8 : 6), 2);
					Fonts.HighlightFont.DrawText(canvas, Network.StringTable.Text591, (float) (4 + GameScreen.Caption.TileWidth()), 1f, 0);
				}
			}
			catch (System.Exception)
			{
			}
			if (ScreenScaler.Scale != 1.0f)
			{
				GUIUtility.ScaleAroundPivot(new Vector2(1f, 1f), Vector2.zero);
			}
		}

		/// <summary>
		/// Same layout as DrawMessage, with two tiles at CenterX - 42 and CenterX + 43. The only
		/// difference is that the text baseline uses 25 instead of 27.
		/// </summary>
		public void DrawPanels(GuiPainter canvas)
		{
			App.Dialogs.EffectManager.jye.DrawTileScaled(0, (float) (GameScreen.CenterX - 42), 30f, 0, 3, canvas);
			App.Dialogs.EffectManager.jye.DrawTileScaled(0, (float) (GameScreen.CenterX + 42 + 1), 30f, 2, 3, canvas);
			Fonts.Default.DrawText(canvas, GameScreen.MessageText, (float) GameScreen.CenterX, (float) (25 - Fonts.Default.GetLineHeight() / 2), 2);
		}

		public void DrawMessage(GuiPainter canvas, string text)
		{
			App.Dialogs.EffectManager.jye.DrawTileScaled(0, (float) (GameScreen.CenterX - 42), 30f, 0, 3, canvas);
			App.Dialogs.EffectManager.jye.DrawTileScaled(0, (float) (GameScreen.CenterX + 42 + 1), 30f, 2, 3, canvas);
			Fonts.Default.DrawText(canvas, text, (float) GameScreen.CenterX, (float) (27 - Fonts.Default.GetLineHeight() / 2), 2);
		}

		public void HideSpeech()
		{
			this.isSpeechShown = false;
			this.speechText = App.Localization.StringResources.GetString5();
			this.speechSeconds = 0;
		}

		/// <summary>
		/// Starts a count of 5. Because UpdateSpeech hides the text only once the count drops below
		/// 0, the speech stays up for about five to six seconds.
		/// </summary>
		public void ShowSpeech(string text)
		{
			this.isSpeechShown = true;
			this.speechText = text;
			this.speechSeconds = 5;
		}

		/// <summary>
		/// Decrements at most once per change in GetSeconds. The first decrement can happen on the
		/// next frame if lastSpeechSecond is stale.
		/// </summary>
		private void UpdateSpeech()
		{
			if (this.lastSpeechSecond < GameScreen.GetSeconds())
			{
				this.lastSpeechSecond = GameScreen.GetSeconds();
				(this.speechSeconds)--;
				if (this.speechSeconds < 0)
				{
					this.isSpeechShown = false;
				}
			}
		}

		/// <summary>
		/// Undoes the canvas's current translation and then applies ScrollX divided by
		/// Controller.Scale plus TopOffset. For example, ScrollX 100 at Scale 2 becomes 50.
		/// </summary>
		public static void BeginCameraTransform(GuiPainter canvas)
		{
			canvas.Translate(-canvas.GetOffsetX(), -canvas.GetOffsetY());
			int offsetX = (int) (GameScreen.ScrollX / Controller.Scale);
			canvas.Translate(offsetX, GameScreen.TopOffset);
			canvas.SetClip(0, 0, GameScreen.ScreenWidth, GameScreen.ViewHeight + GameScreen.HeaderOffset);
		}

		/// <summary>
		/// Same as BeginCameraTransform, except ScrollX is applied unscaled, for screen-space
		/// drawing.
		/// </summary>
		public static void BeginFixedTransform(GuiPainter canvas)
		{
			canvas.Translate(-canvas.GetOffsetX(), -canvas.GetOffsetY());
			canvas.Translate(GameScreen.ScrollX, GameScreen.TopOffset);
			canvas.SetClip(0, 0, GameScreen.ScreenWidth, GameScreen.ViewHeight + GameScreen.HeaderOffset);
		}

		/// <summary>
		/// In mode 1 the gap opens by 15 pixels per frame, so a CenterY of 300 finishes in 20
		/// frames and InputMode returns to -1. Other modes cycle flashFrame over the cursor's tile
		/// count, doubled while a reel game is ready.
		/// </summary>
		public void UpdateFlash()
		{
			if (GameScreen.InputMode == 1)
			{
				this.flashOffset += 15;
			}
			else
			{
				this.flashFrame++;
				if (this.flashFrame >= App.Dialogs.MessageWindow.CursorSprite.TileCount * (Game.Screens.ReelGame.isReady ? 2 : 1))
				{
					this.flashFrame = 0;
				}
			}
			if (this.flashOffset >= GameScreen.CenterY)
			{
				this.flashOffset = 0;
				GameScreen.InputMode = -1;
			}
		}

		/// <summary>
		/// Fills two bars, from the top down to CenterY - flashOffset and from CenterY +
		/// flashOffset downward, so the screen opens from its centre. The cursor tile index is
		/// flashFrame / 2, so each tile is shown for two frames.
		/// </summary>
		public void DrawFlash(GuiPainter canvas)
		{
			GameScreen.BeginFixedTransform(canvas);
			if (!Game.Screens.ReelGame.isReady)
			{
				canvas.SetClip(0, 0, GameScreen.ScreenWidth, GameScreen.ScreenHeight + 50);
				canvas.SetColor(0);
				canvas.DrawSolidRect(0f, 0f, (float) GameScreen.ScreenWidth, (float) (GameScreen.CenterY - this.flashOffset));
				canvas.DrawSolidRect(0f, (float) (GameScreen.CenterY + this.flashOffset), (float) GameScreen.ScreenWidth, (float) (GameScreen.CenterY - this.flashOffset));
			}
			if (GameScreen.InputMode != 1)
			{
				App.Dialogs.MessageWindow.CursorSprite.DrawTileScaled(this.flashFrame / 2, (float) (GameScreen.ScreenWidth / 2), (float) (GameScreen.ScreenHeight / 2), 0, 3, canvas);
			}
		}

		/// <summary>
		/// Stops MessageBox speaking and drops both the modal and the overlay. ResetHandler uses
		/// this as the default button action.
		/// </summary>
		public static void CloseOverlays()
		{
			GameScreen.MessageBox.SetSpeaking(false);
			GameScreen.ActiveModal = null;
			GameScreen.OverlayScreen = null;
		}

		/// <summary>
		/// Acts only while MessageBox is speaking, so ordinary dialogs stay open.
		/// </summary>
		public static void CloseWaitBox()
		{
			if (GameScreen.MessageBox.IsSpeaking)
			{
				GameScreen.MessageBox.SetSpeaking(false);
				GameScreen.ActiveModal = null;
				GameScreen.OverlayScreen = null;
			}
		}

		/// <summary>
		/// Single-button dialog whose button closes all overlays.
		/// </summary>
		public static void OpenDialog(string text)
		{
			GameScreen.MessageBox.Open(text, new DrawCommand(Network.StringTable.Text025, new GameScreen.ResetHandler()));
		}

		/// <summary>
		/// A confirm button running onConfirm, next to a freshly built cancel button.
		/// </summary>
		public static void OpenDialogWith(string text, IResettable onConfirm)
		{
			GameScreen.CloseAction = new DrawCommand(Network.StringTable.Text015, -1);
			GameScreen.MessageBox.Open(text, new DrawCommand(Network.StringTable.Text014, onConfirm), GameScreen.CloseAction);
		}

		/// <summary>
		/// Without onClose, the single button falls back to ResetHandler.
		/// </summary>
		public static void ShowDialog(string text, IResettable onClose = null)
		{
			if (onClose != null)
			{
				GameScreen.MessageBox.Open(text, new DrawCommand(Network.StringTable.Text025, onClose));
				return;
			}
			GameScreen.MessageBox.Open(text, new DrawCommand(Network.StringTable.Text025, new GameScreen.ResetHandler()));
		}

		public static void ShowDialogs(string[] lines, IResettable onClose = null)
		{
			App.Dialogs.MessageWindow window = GameScreen.MessageBox;
			string label = Network.StringTable.Text025;
			IResettable handler;
			if (onClose != null)
			{
				handler = onClose;
			}
			else
			{
				handler = new GameScreen.ResetHandler();
			}
			window.OpenLines(lines, new DrawCommand(label, handler));
		}

		public static void OpenDialogWithCode(string text, int code)
		{
			GameScreen.CloseAction = new DrawCommand(Network.StringTable.Text015, -1);
			GameScreen.MessageBox.Open(text, new DrawCommand(Network.StringTable.Text014, code), GameScreen.CloseAction);
		}

		/// <summary>
		/// Unlike OpenDialogWithCode, this reuses the current CloseAction instead of building a new
		/// one.
		/// </summary>
		public static void OpenDialogWithData(string text, int code, Controller target)
		{
			GameScreen.MessageBox.Open(text, new DrawCommand(Network.StringTable.Text014, code, target), GameScreen.CloseAction);
		}

		public static void ShowDialogCode(string text, int code)
		{
			GameScreen.MessageBox.Open(text, new DrawCommand(Network.StringTable.Text025, code));
		}

		/// <summary>
		/// Message with no buttons, marked as speaking so that deferred calls can still run and
		/// CloseWaitBox can dismiss it. EventBus.gie is cleared and the touch keyboard is reset and
		/// closed.
		/// </summary>
		public static void OpenWaitMessage(string text)
		{
			GameScreen.MessageBox.Open(text, (DrawCommand) null);
			GameScreen.MessageBox.SetSpeaking(true);
			App.Core.EventBus.gie = false;
			if (TouchKeyboard.Keyboard != null)
			{
				TouchKeyboard.Keyboard.text = App.Localization.StringResources.GetString5();
			}
			TouchKeyboard.Close();
		}

		public static void OpenMenu(string text)
		{
			GameScreen.MessageBox.Open(text, new DrawCommand(Network.StringTable.Text215, -1));
		}

		public static void OpenWaitBox()
		{
			GameScreen.OpenWaitMessage(Network.StringTable.Text001);
		}

		public static void ResetGame()
		{
			App.Dialogs.TouchInput.hnf().RetryConnect();
		}

		/// <summary>
		/// A count is added only when it is above 0, with Text028 after the first and Text029 after
		/// the second. The GetString196 separator appears only when both are present.
		/// </summary>
		public static string FormatCountPair(int first, int second, bool flag)
		{
			string text = App.Localization.StringResources.GetString5();
			if (first > 0)
			{
				text = text + GameScreen.FormatNumber(first) + Network.StringTable.Text028;
			}
			if (second > 0)
			{
				if (first > 0)
				{
					text += App.Localization.StringResources.GetString196();
				}
				text = text + GameScreen.FormatNumber(second) + Network.StringTable.Text029;
			}
			return text;
		}

		/// <summary>
		/// Builds the number from its lowest three-digit group upward. Each full group gets one of
		/// four resource prefixes, chosen by whether the group is 0, under 10, under 100 or larger.
		/// For 1234567 the result is "1", GetString2, "234", GetString2, "567". Values under 1000,
		/// including negatives, are returned as plain digits.
		/// </summary>
		public static string FormatNumber(int value)
		{
			string text = App.Localization.StringResources.GetString5();
			// An upper bound on loop passes; the break on the last group is what actually ends the
			// loop.
			int groups = value / 1000 + 1;
			for (int k = 0; k < groups; k++)
			{
				if (value >= 1000)
				{
					int group = value % 1000;
					if (group == 0)
					{
						text = App.Localization.StringResources.GetString197() + text;
					}
					else if (group < 10)
					{
						text = App.Localization.StringResources.GetString198() + group + text;
					}
					else if (group < 100)
					{
						text = App.Localization.StringResources.GetString199() + group + text;
					}
					else
					{
						text = App.Localization.StringResources.GetString2() + group + text;
					}
					value /= 1000;
				}
				else
				{
					text = value + text;
					break;
				}
			}
			return text;
		}

		/// <summary>
		/// False unless a touch or drag is active, so a stale pointer position never counts as a
		/// hit.
		/// </summary>
		public static bool IsPointInRectFloat(float x, float y, float width, float height)
		{
			if (!GameScreen.IsTouchActive && !GameScreen.IsDragging)
			{
				return false;
			}
			return GameScreen.PointInRectFloat(x, y, width, height);
		}

		public static bool IsPointInRectInt(int x, int y, int width, int height)
		{
			if (!GameScreen.IsTouchActive && !GameScreen.IsDragging)
			{
				return false;
			}
			return GameScreen.PointInRectInt(x, y, width, height);
		}

		/// <summary>
		/// Both edges are inclusive, so a width of 10 covers 11 pixels.
		/// </summary>
		public static bool PointInRectInt(int x, int y, int width, int height)
		{
			if (GameScreen.PointerX >= x && GameScreen.PointerX <= x + width && GameScreen.PointerY >= y && GameScreen.PointerY <= y + height)
			{
				return true;
			}
			return false;
		}

		public static bool PointInRectFloat(float x, float y, float width, float height)
		{
			if (GameScreen.PointerX >= x && GameScreen.PointerX <= x + width && GameScreen.PointerY >= y && GameScreen.PointerY <= y + height)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Uses a dialog when both counts are positive or code is -1, and otherwise hands off to
		/// BuildPlacer. A buy button is added for each positive count, labelled Text014 when it is
		/// the only one. The price text names the single count or both. Cancel is always added
		/// last, so the dialog has between one and three buttons.
		/// </summary>
		public static void ShowChoice(int firstCount, int secondCount, IResettable onFirst, IResettable onSecond, IResettable onCancel, int code, string prefix, string suffix)
		{
			// For example, counts 50 and 0 with code -1 give one buy button labelled Text014 plus
			// cancel, so two buttons. Counts 50 and 0 with code 7 go to BuildPlacer instead.
			if ((firstCount > 0 && secondCount > 0) || code == -1)
			{
				string label = App.Localization.StringResources.GetString5();
				ObjectList commands = new ObjectList();
				if (firstCount > 0)
				{
					commands.Add(new DrawCommand(secondCount <= 0 ? Network.StringTable.Text014 : Network.StringTable.Text028, onFirst));
					label = firstCount + App.Localization.StringResources.GetString78() + Network.StringTable.Text028;
				}
				if (secondCount > 0)
				{
					commands.Add(new DrawCommand(firstCount <= 0 ? Network.StringTable.Text014 : Network.StringTable.Text029, onSecond));
					label = secondCount + App.Localization.StringResources.GetString78() + Network.StringTable.Text029;
				}
				string title = prefix;
				string detail = suffix;
				string price = App.Localization.StringResources.GetString5();
				if (commands.GetCount() == 1)
				{
					price = label;
				}
				else
				{
					price = App.Localization.StringResources.GetString200() + firstCount + Network.StringTable.Text028 + App.Localization.StringResources.GetString196() + secondCount + App.Localization.StringResources.GetString78() + Network.StringTable.Text029;
				}
				// The price string replaces the earlier label, and prefix and suffix fill the
				// template's other tokens.
				label = Network.StringTable.ReplaceTokens(title, detail, price);
				if (onCancel == null)
				{
					GameScreen.CloseAction = new DrawCommand(Network.StringTable.Text015, -1);
					commands.Add(GameScreen.CloseAction);
				}
				else
				{
					commands.Add(new DrawCommand(Network.StringTable.Text015, onCancel));
				}
				switch (commands.GetCount())
				{
					case 1:
						GameScreen.MessageBox.Open(label, (DrawCommand) commands.GetAt(0));
						return;
					case 2:
						GameScreen.MessageBox.Open(label, (DrawCommand) commands.GetAt(0), (DrawCommand) commands.GetAt(1));
						return;
					case 3:
						GameScreen.MessageBox.Open(label, (DrawCommand) commands.GetAt(0), (DrawCommand) commands.GetAt(1), (DrawCommand) commands.GetAt(2));
						return;
					default:
						return;
				}
			}
			// Only this path uses prefix + suffix as a plain item name.
			Gameplay.BuildPlacer.GetInstance().ConfigureKind((sbyte) 1, 1, code);
			Gameplay.BuildPlacer.GetInstance().ItemName = prefix + suffix;
			Gameplay.BuildPlacer.GetInstance().ConfigureCounts(firstCount, secondCount, onFirst, onSecond, onCancel);
			Gameplay.BuildPlacer.GetInstance().BuildLayout();
		}

		/// <summary>
		/// Records the input time before routing the key.
		/// </summary>
		public void MarkInput(int key)
		{
			this.lastInputTicks = System.DateTime.Now.Ticks;
			GameScreen.HandleKey(key);
		}

		/// <summary>
		/// Only the first present layer receives the key: window, then modal, then, when there is
		/// no overlay, either EventBus or the scene. Afterwards the key code is mapped to a slot.
		/// For example, -1 or -38 both map to slot 2, and unmapped codes return without marking any
		/// slot.
		/// </summary>
		public static void HandleKey(int key)
		{
			if (GameScreen.ActiveWindow != null)
			{
				GameScreen.ActiveWindow.OnKey(key);
			}
			else if (GameScreen.ActiveModal != null)
			{
				GameScreen.ActiveModal.OnKey(key);
			}
			else if (GameScreen.OverlayScreen == null)
			{
				if (App.Core.EventBus.gie)
				{
					App.Core.EventBus.gio().gin(key);
				}
				else
				{
					((Controller) GameScreen.CurrentScene).OnKey(key);
				}
			}
			int index;
			switch (key)
			{
				case -39:
				case -2:
					index = 8;
					break;
				case -38:
				case -1:
					index = 2;
					break;
				case -22:
				case -7:
					index = 13;
					break;
				case -21:
				case -6:
					index = 12;
					break;
				case -5:
				case 10:
					index = 5;
					break;
				case -4:
					index = 6;
					break;
				case -3:
					index = 4;
					break;
				case 42:
					index = 10;
					break;
				case 35:
					index = 11;
					break;
				default:
					return;
			}
			GameScreen.KeyHeld[index] = true;
			GameScreen.KeyDown[index] = true;
		}

		public void HandleKeyPress(int key)
		{
			this.MarkKeyPressed(key);
		}

		/// <summary>
		/// Uses the same mapping as HandleKey but records a release, clearing KeyHeld and setting
		/// KeyUp. Codes without a slot are ignored.
		/// </summary>
		public void MarkKeyPressed(int key)
		{
			int index;
			switch (key)
			{
				case -39:
				case -2:
					index = 8;
					break;
				case -38:
				case -1:
					index = 2;
					break;
				case -22:
				case -7:
					index = 13;
					break;
				case -21:
				case -6:
					index = 12;
					break;
				case -5:
				case 10:
					index = 5;
					break;
				case -4:
					index = 6;
					break;
				case -3:
					index = 4;
					break;
				case 42:
					index = 10;
					break;
				case 35:
					index = 11;
					break;
				default:
					return;
			}
			GameScreen.KeyHeld[index] = false;
			GameScreen.KeyUp[index] = true;
		}

		/// <summary>
		/// Every path starts with the same GetDefaultLabel prefix. Some images come from
		/// LoadResource and others from FromAsset. The three bubble sheets use ggz and gha, both
		/// set to 13, as their two size arguments.
		/// </summary>
		public static void LoadAssets()
		{
			Network.Bubble.ggz = 13;
			Network.Bubble.gha = Network.Bubble.ggz;
			Network.Bubble.ghc[0] = new TileSheet(TextureImage.LoadResource(Network.StringTable.GetDefaultLabel() + App.Localization.StringResources.GetString201()), (int) Network.Bubble.ggz, (int) Network.Bubble.gha);
			Network.Bubble.ghc[1] = new TileSheet(TextureImage.LoadResource(Network.StringTable.GetDefaultLabel() + App.Localization.StringResources.GetString202()), (int) Network.Bubble.ggz, (int) Network.Bubble.gha);
			Network.Bubble.ghc[2] = new TileSheet(TextureImage.LoadResource(Network.StringTable.GetDefaultLabel() + App.Localization.StringResources.GetString203()), (int) Network.Bubble.ggz, (int) Network.Bubble.gha);
			Network.Bubble.ghd[0] = TextureImage.LoadResource(Network.StringTable.GetDefaultLabel() + App.Localization.StringResources.GetString204());
			Network.Bubble.ghd[1] = TextureImage.LoadResource(Network.StringTable.GetDefaultLabel() + App.Localization.StringResources.GetString205());
			App.Dialogs.EffectManager.jxi = TextureImage.FromAsset(Network.StringTable.GetDefaultLabel() + App.Localization.StringResources.GetString206());
			Gameplay.FortuneWheelScreen.wheelBase = TextureImage.FromAsset(Network.StringTable.GetDefaultLabel() + App.Localization.StringResources.GetString207());
			Gameplay.FortuneWheelScreen.wheelHub = TextureImage.FromAsset(Network.StringTable.GetDefaultLabel() + App.Localization.StringResources.GetString208());
			Gameplay.FortuneWheelScreen.wheelPegs = TextureImage.FromAsset(Network.StringTable.GetDefaultLabel() + App.Localization.StringResources.GetString209());
			Gameplay.FortuneWheelScreen.particleEffect = new TileSheet(TextureImage.FromAsset(Network.StringTable.GetDefaultLabel() + App.Localization.StringResources.GetString210()), 11, 11);
			Gameplay.FortuneWheelScreen.pointerSprite = TextureImage.FromAsset(Network.StringTable.GetDefaultLabel() + App.Localization.StringResources.GetString211());
			Gameplay.FortuneWheelScreen.wheelRim = TextureImage.FromAsset(Network.StringTable.GetDefaultLabel() + App.Localization.StringResources.GetString212());
			App.Dialogs.BattleScreen.ProgressTrack = TextureImage.LoadResource(Network.StringTable.GetDefaultLabel() + App.Localization.StringResources.GetString213());
			App.Dialogs.BattleScreen.ProgressFrame = TextureImage.LoadResource(Network.StringTable.GetDefaultLabel() + App.Localization.StringResources.GetString214());
			App.Dialogs.BattleScreen.ProgressFill = TextureImage.LoadResource(Network.StringTable.GetDefaultLabel() + App.Localization.StringResources.GetString215());
			App.Dialogs.BattleScreen.LineSprite = new TileSheet(TextureImage.LoadResource(Network.StringTable.GetDefaultLabel() + App.Localization.StringResources.GetString216()), 14, 14);
			App.Dialogs.BattleScreen.ArrowSprite = new TileSheet(TextureImage.LoadResource(Network.StringTable.GetDefaultLabel() + App.Localization.StringResources.GetString217()), 48, 48);
			App.Dialogs.BattleScreen.PanelFrame = new TileSheet(TextureImage.LoadResource(Network.StringTable.GetDefaultLabel() + App.Localization.StringResources.GetString218()), 5, 5);
			Network.GameState.imn = TextureImage.LoadResource(Network.StringTable.GetDefaultLabel() + App.Localization.StringResources.GetString219());
			Network.GameState.inj = TextureImage.FromAsset(Network.StringTable.GetDefaultLabel() + App.Localization.StringResources.GetString220());
			// Uses the same resource as BattleScreen.ArrowSprite, but loads it again as a separate
			// sheet.
			Gameplay.TileOverlay.BlinkAnimation = new TileSheet(TextureImage.LoadResource(Network.StringTable.GetDefaultLabel() + App.Localization.StringResources.GetString217()), 48, 48);
			Gameplay.TileOverlay.HoldAnimation = new TileSheet(TextureImage.LoadResource(Network.StringTable.GetDefaultLabel() + App.Localization.StringResources.GetString221()), 48, 48);
			Gameplay.TileOverlay.IntroAnimation = new TileSheet(TextureImage.LoadResource(Network.StringTable.GetDefaultLabel() + App.Localization.StringResources.GetString222()), 48, 48);
			Gameplay.TileOverlay.OutroAnimation = new TileSheet(TextureImage.LoadResource(Network.StringTable.GetDefaultLabel() + App.Localization.StringResources.GetString223()), 48, 48);
		}

		/// <summary>
		/// True only with no window, modal or item-menu overlay, no ready reel game, none of the
		/// listed scenes current, no LevelScreen placement or palette mode, and the list menu
		/// collapsed. The battle screen is allowed unless a refresh is pending.
		/// </summary>
		public static bool CanOpenMenu()
		{
			return GameScreen.CurrentScene != Gameplay.ConfigScreen.GetInstance() && GameScreen.CurrentScene != Gameplay.ShopScreen.GetInstance() && GameScreen.CurrentScene != App.Dialogs.LoginScreen.Instance && GameScreen.CurrentScene != App.Dialogs.MatchScreen.Instance && GameScreen.CurrentScene != Gameplay.Hud.dnv() && GameScreen.CurrentScene != App.Dialogs.StartScreen.GetInstance() && GameScreen.CurrentScene != App.Dialogs.Resources2.ifl && GameScreen.CurrentScene != Game.Screens.MarketMenu.Instance && GameScreen.CurrentScene != App.Dialogs.OptionsScreen.instance && GameScreen.CurrentScene != App.Dialogs.ScrollScreen.GetInstance() && GameScreen.CurrentScene != App.Dialogs.EffectManager.jyz() && GameScreen.CurrentScene != App.Dialogs.FormationEditor.GetInstance() && GameScreen.CurrentScene != Gameplay.PlayerStore.grm() && GameScreen.CurrentScene != App.Dialogs.TradePanel.GetInstance() && GameScreen.CurrentScene != Gameplay.CraftingPanel.GetInstance() && GameScreen.CurrentScene != App.Dialogs.ChoiceDialog.GetInstance() && GameScreen.CurrentScene != App.Dialogs.OptionsDialog.GetInstance() && GameScreen.CurrentScene != Game.Screens.MatchBoard.GetInstance3() && GameScreen.CurrentScene != Game.Screens.BoardScreen.Instance() && GameScreen.CurrentScene != Gameplay.FortuneWheelScreen.Get() && GameScreen.CurrentScene != Gameplay.InventoryScreen.GetInstance() && GameScreen.CurrentScene != App.Dialogs.ItemBoxWindow.GetInstance() && GameScreen.CurrentScene != Gameplay.MeldPanel.GetInstance() && GameScreen.CurrentScene != App.Dialogs.TownScreen.GetInstance() && GameScreen.ActiveWindow == null && GameScreen.CurrentScene != App.Dialogs.ItemGridScreen.instance && GameScreen.CurrentScene != App.Dialogs.BattlePreviewScreen.Instance && GameScreen.ActiveModal == null && !Game.Screens.ReelGame.isReady && GameScreen.CurrentScene != App.Dialogs.LoadingScreen.Instance && !App.Dialogs.LevelScreen.isPlacingRecipe && !App.Dialogs.LevelScreen.isPlacingUnit && !App.Dialogs.LevelScreen.isPaletteOpen && GameScreen.OverlayScreen != App.Dialogs.ItemMenu.GetInstance() && !App.Dialogs.ScrollableListMenu.GetInstance().isExpanded && (GameScreen.CurrentScene != App.Dialogs.BattleScreen.GetInstance() || !App.Dialogs.BattleScreen.GetInstance().IsRefreshPending);
		}

		/// <summary>
		/// The item-menu overlay, inventory, fortune wheel and battle screen form a first group, in
		/// which only a battle screen without a pending refresh may save. Any other scene has to
		/// pass the exclusion list and then the final check.
		/// </summary>
		public static bool CanSave()
		{
			if (GameScreen.OverlayScreen == App.Dialogs.ItemMenu.GetInstance() || GameScreen.CurrentScene == Gameplay.InventoryScreen.GetInstance() || GameScreen.CurrentScene == Gameplay.FortuneWheelScreen.Get() || GameScreen.CurrentScene == App.Dialogs.BattleScreen.GetInstance())
			{
				return GameScreen.CurrentScene == App.Dialogs.BattleScreen.GetInstance() && !App.Dialogs.BattleScreen.GetInstance().IsRefreshPending;
			}
			else if (GameScreen.CurrentScene != Gameplay.ConfigScreen.GetInstance() && GameScreen.CurrentScene != Gameplay.ShopScreen.GetInstance() && GameScreen.CurrentScene != Game.Screens.TrainingScreen.Instance() && GameScreen.OverlayScreen != App.Dialogs.ItemMenu.GetInstance() && !App.Dialogs.LevelScreen.isPlacingRecipe && !App.Dialogs.LevelScreen.isPlacingUnit && !App.Dialogs.LevelScreen.isPaletteOpen && GameScreen.CurrentScene != App.Dialogs.StartScreen.GetInstance() && GameScreen.CurrentScene != Gameplay.Hud.dnv() && GameScreen.CurrentScene != App.Dialogs.LoginScreen.GetInstance() && GameScreen.CurrentScene != Gameplay.PlayerStore.grm() && GameScreen.CurrentScene != Gameplay.CraftingPanel.GetInstance() && GameScreen.CurrentScene != App.Dialogs.ChoiceDialog.GetInstance() && GameScreen.CurrentScene != App.Dialogs.OptionsDialog.GetInstance() && GameScreen.CurrentScene != Gameplay.FortuneWheelScreen.Get() && GameScreen.CurrentScene != App.Dialogs.ItemBoxWindow.GetInstance() && GameScreen.CurrentScene != Gameplay.MeldPanel.GetInstance() && GameScreen.CurrentScene != App.Dialogs.LoadingScreen.Instance && GameScreen.ActiveWindow == null && !App.Dialogs.LoginScreen.GetInstance().isShowingExtras && GameScreen.ActiveModal == null && GameScreen.CurrentScene != App.Dialogs.Resources2.ifl && GameScreen.CurrentScene != App.Dialogs.FormationEditor.GetInstance() && !App.Dialogs.ScrollableListMenu.GetInstance().isExpanded)
			{
				// The last alternative, !ReelGame.isReady, lets any scene that passed the
				// exclusions save whenever no reel game is ready.
				if (GameScreen.CurrentScene == App.Dialogs.MainScene.Instance || GameScreen.CurrentScene == App.Dialogs.TownScreen.Instance || (GameScreen.CurrentScene == App.Dialogs.LevelScreen.Instance && !App.Dialogs.LevelScreen.isLevelLocked && !App.Dialogs.LevelScreen.isHovering || (GameScreen.CurrentScene == App.Dialogs.EffectManager.jwy || GameScreen.CurrentScene == App.Dialogs.LoginScreen.Instance || GameScreen.CurrentScene == App.Dialogs.ScrollScreen.Instance || GameScreen.CurrentScene == App.Dialogs.StartScreen.Instance || GameScreen.CurrentScene == App.Dialogs.TradePanel.GetInstance() || GameScreen.CurrentScene == App.Dialogs.PlayScreen.Instance || !Game.Screens.ReelGame.isReady)))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Like CanOpenMenu, but with more excluded scenes. It also fails when
		/// GameBootstrap.MaxConcurrentRequests is 8 or when LevelScreen is locked or hovering.
		/// </summary>
		public static bool CanOpenShop()
		{
			return GameScreen.ActiveModal == null && GameScreen.CurrentScene != Gameplay.ConfigScreen.GetInstance() && GameScreen.CurrentScene != Gameplay.ShopScreen.GetInstance() && GameScreen.CurrentScene != App.Dialogs.ScrollScreen.Instance && GameScreen.CurrentScene != App.Dialogs.LoginScreen.Instance && GameScreen.CurrentScene != Gameplay.Hud.dnv() && GameScreen.CurrentScene != App.Dialogs.Resources2.ifl && GameScreen.CurrentScene != App.Dialogs.FormationEditor.instance && GameScreen.ActiveModal == null && GameScreen.CurrentScene != Game.Screens.ReelGame.Instance && GameScreen.CurrentScene != App.Dialogs.MatchScreen.Instance && GameScreen.CurrentScene != App.Dialogs.EffectManager.jyz() && GameScreen.CurrentScene != App.Dialogs.OptionsScreen.instance && GameScreen.CurrentScene != App.Dialogs.TownScreen.Instance && GameScreen.CurrentScene != Gameplay.PlayerStore.grm() && GameScreen.ActiveWindow == null && GameScreen.CurrentScene != App.Dialogs.FormationEditor.GetInstance() && GameScreen.CurrentScene != App.Dialogs.TradePanel.GetInstance() && GameScreen.CurrentScene != Gameplay.CraftingPanel.GetInstance() && GameScreen.CurrentScene != App.Dialogs.ChoiceDialog.GetInstance() && GameScreen.CurrentScene != App.Dialogs.OptionsDialog.GetInstance() && GameScreen.CurrentScene != Game.Screens.MatchBoard.GetInstance3() && GameScreen.CurrentScene != Game.Screens.BoardScreen.Instance() && GameScreen.CurrentScene != Gameplay.FortuneWheelScreen.Get() && GameScreen.CurrentScene != Gameplay.InventoryScreen.GetInstance() && GameScreen.CurrentScene != App.Dialogs.ItemBoxWindow.GetInstance() && GameScreen.CurrentScene != Gameplay.MeldPanel.GetInstance() && !App.Dialogs.LevelScreen.isLevelLocked && !App.Dialogs.LevelScreen.isHovering && Game.GameBootstrap.MaxConcurrentRequests != 8 && GameScreen.CurrentScene != App.Dialogs.ItemGridScreen.instance && GameScreen.CurrentScene != App.Dialogs.BattlePreviewScreen.Instance && !Game.Screens.ReelGame.isReady && GameScreen.CurrentScene != App.Dialogs.LoadingScreen.Instance && !App.Dialogs.LevelScreen.isPlacingRecipe && !App.Dialogs.LevelScreen.isPlacingUnit && !App.Dialogs.LevelScreen.isPaletteOpen && GameScreen.OverlayScreen != App.Dialogs.ItemMenu.GetInstance() && !App.Dialogs.ScrollableListMenu.GetInstance().isExpanded && (GameScreen.CurrentScene != App.Dialogs.BattleScreen.GetInstance() || !App.Dialogs.BattleScreen.GetInstance().IsRefreshPending);
		}

		/// <summary>
		/// Positive when the pointer has moved left. A start of 100 and a current X of 70 give 30.
		/// </summary>
		public static int GetDragDeltaX()
		{
			return GameScreen.PointerStartX - GameScreen.PointerX;
		}

		public static int GetDragDeltaY()
		{
			return GameScreen.PointerStartY - GameScreen.PointerY;
		}

		/// <summary>
		/// Whole seconds since startup, derived from GetTicks.
		/// </summary>
		public static int GetSeconds()
		{
			return (int) GameScreen.GetTicks() / 1000;
		}

		/// <summary>
		/// Milliseconds since startup, from Unity's float realtime clock.
		/// </summary>
		public static long GetTicks()
		{
			return (long) (Time.realtimeSinceStartup * 1000f);
		}

		/// <summary>
		/// Drops the first character when it matches either of two resource strings. Drops the last
		/// when it matches GetString78, or when the original first character matched GetString81.
		/// An empty string throws on the first Substring.
		/// </summary>
		public static string TrimSlash(string text)
		{
			string first = text.Substring(0, 1);
			if (first.Equals(App.Localization.StringResources.GetString81()) || first.Equals(App.Localization.StringResources.GetString78()))
			{
				text = text.Substring(1);
			}
			if (text.Substring(text.Length - 1).Equals(App.Localization.StringResources.GetString78()) || first.Equals(App.Localization.StringResources.GetString81()))
			{
				text = text.Substring(0, text.Length - 1);
			}
			return text;
		}

		/// <summary>
		/// Hours appear only when non-zero, and minutes when either they or the hours are non-zero.
		/// Single-digit parts get the GetString58 prefix and parts are joined by GetString224. For
		/// example, 3725 gives GetString58 "1", GetString224, GetString58 "2", GetString224,
		/// GetString58 "5".
		/// </summary>
		public static string FormatTime(int totalSeconds)
		{
			string text = App.Localization.StringResources.GetString5();
			int hours = totalSeconds / 3600;
			if (hours != 0)
			{
				if (hours.ToString().Length == 1)
				{
					text += App.Localization.StringResources.GetString58();
				}
				text = text + hours + App.Localization.StringResources.GetString224();
			}
			int minutes = (totalSeconds - hours * 3600) / 60;
			if (minutes != 0 || hours != 0)
			{
				if (minutes.ToString().Length == 1)
				{
					text += App.Localization.StringResources.GetString58();
				}
				text = text + minutes + App.Localization.StringResources.GetString224();
			}
			int seconds = totalSeconds - hours * 3600 - minutes * 60;
			if (seconds.ToString().Length == 1)
			{
				text += App.Localization.StringResources.GetString58();
			}
			text = text + seconds;
			return text;
		}

		/// <summary>
		/// Lowers the value by one at most once per new second across all callers, and never below
		/// 0.
		/// </summary>
		public static void DecrementOnSecond(ref int value)
		{
			if (GameScreen.GetSeconds() > GameScreen.lastSecond)
			{
				GameScreen.lastSecond = GameScreen.GetSeconds();
				(value)--;
				if (value <= 0)
				{
					value = 0;
				}
			}
		}

		/// <summary>
		/// The key arrays have 14 slots to match the highest mapped index, 13. InputMode and
		/// MessageTimer start at -1, so no flash or banner runs at startup.
		/// </summary>
		static GameScreen()
		{
			GameScreen.UseGameSession = false;
			GameScreen.KeyDown = new bool[14];
			GameScreen.KeyUp = new bool[14];
			GameScreen.KeyHeld = new bool[14];
			GameScreen.ScreenWidth = 0;
			GameScreen.Actors = new ObjectList();
			GameScreen.MessageQueue = new ObjectList();
			GameScreen.IsTitleShown = false;
			GameScreen.IsMenuEnabled = true;
			GameScreen.InputMode = -1;
			GameScreen.HeaderOffset = 0;
			GameScreen.TopOffset = 0;
			GameScreen.DeferredCalls = new ObjectList();
			GameScreen.MessageTimer = -1;
			GameScreen.MessageText = App.Localization.StringResources.GetString5();
			GameScreen.IsHintShown = false;
			GameScreen.HintLevel = 2;
			GameScreen.HintText = App.Localization.StringResources.GetString5();
			GameScreen.isPaused = false;
			GameScreen.PinchPreviousDistance = 0f;
			GameScreen.IsPinching = false;
			GameScreen.ZoomDirection = 1;
			GameScreen.CameraSnapStep = 0;
			GameScreen.LastMoveIndex = -1;
			GameScreen.IsDebugMode = false;
			GameScreen.Effects = new ObjectList();
			GameScreen.EmptyText = App.Localization.StringResources.GetString5();
			GameScreen.PendingText = App.Localization.StringResources.GetString5();
			GameScreen.ScratchText = App.Localization.StringResources.GetString5();
			GameScreen.Slots = new GridPoint[3];
		}

		/// <summary>
		/// Default button action for the dialog helpers, closing the message box, the modal and the
		/// overlay.
		/// </summary>
		private class ResetHandler : IResettable
		{
			public void Execute()
			{
				GameScreen.CloseOverlays();
			}
		}
	}
}
