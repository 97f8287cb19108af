/*
 * Draws the game's shared interface pieces (framed panels, tab strips, text fields, bottom command
 * buttons, the top bar, a virtual d-pad and the status bar) and turns touches on them into state
 * changes or commands. Images live in static fields. The static constructor loads most of them,
 * into this class's fields and other classes' fields alike. LoadSprites, LoadCellSprites,
 * LoadAssets and DrawTiledPanel fill the rest lazily, and the Unload and Release methods clear
 * some so that the next load repeats. Input reads GameScreen flags in three phases: IsTouchBegan
 * picks a control and is cleared to consume the touch, IsTouchActive tracks whether the finger
 * stays on it, and IsDragging finishes the press and fires the action. Drawing and hit-testing
 * share geometry, such as the top-bar offsets and the slot positions from RecalculateLayout, so
 * both sides must change together.
 */
using System;
using App.Core;
using App.Dialogs;
using App.Localization;
using App.Lobby;
using Core;
using Game.Screens;
using Gameplay;
using Network;
using ChoiceDialog = App.Dialogs.ChoiceDialog;
using ItemSlot = Core.ItemSlot;
using MessageWindow = App.Dialogs.MessageWindow;

namespace Game
{
    /// <summary>
    /// Per-touch button states are instance fields, while the images are static, so every instance
    /// draws from one shared set of loaded images.
    /// </summary>
    public class HudRenderer : System.Object, IRenderCommands
    {
		/// <summary>
		/// Sprite sheets and textures shared with other screens; a field read before the method
		/// that loads it has run is still null.
		/// </summary>
		public static TileSheet PanelLargeSprite;
		public static TileSheet DropdownFrameSprite;
		public static TileSheet SelectedFrameSprite;
		public static TextureImage BuildingTexture;
		public static TextureImage HighlightTexture;
		public static TextureImage ShadowTexture;
		public static TextureImage StatusBarTexture;
		public static TextureImage CenterBadgeTexture;
		public static TextureImage TimerIconTexture;
		public static TextureImage BackgroundTexture;
		/// <summary>
		/// The 52 map-cell icons, filled by LoadCellSprites and cleared by UnloadCellSprites; the
		/// DrawCell methods index it as group * 4 + variant.
		/// </summary>
		public static TextureImage[] CellTextures;
		/// <summary>
		/// Three button images loaded in the static constructor. DrawCenteredText uses index 0 for
		/// a button at rest and 1 while HandleMenuClick's hold counter is 4 (4 / 3 = 1). Index 2 is
		/// for the highlighted case. The size of image 1 sets the default ListMenu.reserveA and
		/// reserveB.
		/// </summary>
		public static TextureImage[] ButtonTextures;
		public static TextureImage[] BorderTextures;
		public static TileSheet[] FrameSprites;
		public static TileSheet CheckboxSprite;
		public static TileSheet NameTagSprite;
		public static TileSheet MarkerSprite;
		public static TileSheet PanelFrameSprite;
		public static TileSheet HelpIconSprite;
		public static TileSheet SettingsIconSprite;
		public static TileSheet ExitIconSprite;
		public static TileSheet LightFrameSprite;
		public static TileSheet DarkFrameSprite;
		public static TileSheet GreenFrameSprite;
		public static TileSheet GreyFrameSprite;
		public static TileSheet MutedFrameSprite;
		/// <summary>
		/// Filled by LoadSprites; its check of ModeTabTextures against null decides whether the
		/// whole set loads again.
		/// </summary>
		public static TextureImage[] ModeTabTextures;
		public static TextureImage[] TopBarIcons;
		public static TextureImage[] TabTextures;
		public static TextureImage[] TabTexturesAlternate;
		public static TextureImage[] SideIcons;
		public static TextureImage[] PanelTextures;
		public static TextureImage[] PanelHeaderTextures;
		public static TextureImage[] MenuTextures;
		/// <summary>
		/// Colours handed to GuiPainter.SetColor by the panel fills: FrameColor for the inside of
		/// DrawTiledPanel, OverlayColor for DrawInnerFrame and PanelColor for DrawOuterFrame.
		/// </summary>
		public static int PanelColor = 35217;
		public static int OverlayColor = 16709;
		public static int FrameColor = 23135;
		public static int TooltipColor = 10276804;
		public static int AccentColor = 10461344;
		public static TextureImage DividerTexture;
		public static TextureImage LabelTexture;
		public static TextureImage NotifyBadgeTexture;
		public static TextureImage HeaderIconA;
		public static TextureImage HeaderIconB;
		public static TextureImage HeaderIconC;
		public static TextureImage MenuIconD;
		public static TextureImage MenuIconE;
		public static TextureImage MenuIconF;
		public static TextureImage MenuIconG;
		public static TextureImage MenuIconH;
		/// <summary>
		/// Shared list of ItemSlot widgets. DrawTopBar writes each shown slot's X and Y as it
		/// draws, and UpdateTopBar hit-tests those same X and Y with the slot's Width and Height,
		/// so a slot can only be tapped where it was last drawn.
		/// </summary>
		public static ObjectList WidgetList;
		/// <summary>
		/// Full-screen image loaded with FromAsset in the static constructor and stretched by
		/// DrawFullBackdrop and DrawBackdrop.
		/// </summary>
		private static TextureImage loadingScreen;
		private AudioPlayer audioPlayer;
		private static int instanceCounter = 0;
		/// <summary>
		/// Subtracted from a tile's posX and posY by the DrawCell methods, so an icon's top-left
		/// corner sits 36 units left of and 48 units above the tile point.
		/// </summary>
		private int cellOffsetX = 36;
		private int cellOffsetY = 48;
		/// <summary>
		/// Countdown used by TickMessageQueue; -1 means no countdown is running, and the next call
		/// with queued messages starts a new one.
		/// </summary>
		private int messageDelay = -1;
		private ObjectList messageQueue = new ObjectList();
		private int itemSpacing = 40;
		private Actor previewActor = new Actor();
		/// <summary>
		/// D-pad press flags, 0 or 1, set by HandleDpadPress; DrawDpad uses each one as the first
		/// index into ListMenu.Icons, so a pressed arrow is drawn from the second image group.
		/// </summary>
		public int RightPicked;
		public int LeftPicked;
		public int DownPicked;
		public int UpPicked;
		/// <summary>
		/// Row 0 to 2 of the side-panel arrow last tapped, or -1. DrawSidePanel draws that row's
		/// arrow with its second image, and HandleSidePanelInput sets both fields back to -1 once
		/// the touch ends.
		/// </summary>
		private int leftRowHover = -1;
		private int rightRowHover = -1;
		public int CenterPicked;
		/// <summary>
		/// True from a touch that hit a d-pad box until its release is handled, so the hold and
		/// release checks in HandleDpadPress run only for a touch that began on the d-pad.
		/// </summary>
		private bool dpadActive;
		/// <summary>
		/// Result strings of GetStatusText, one per group of status codes. If one of these is null,
		/// its code looks like an unmapped one to TryOpenPopup, which then goes on to try the
		/// neighbouring positions.
		/// </summary>
		public static string TextWantedLabel;
		public static string TextAlertWarning;
		public static string TextUnavailable;
		public static string TextStandard;
		public static string TextPlaced;
		public static string TextRecovered;
		public static string TextLocked;
		public static string TextBlocked;
		public static string TextTrapped;
		public static string TextDelayed;
		public static string TextBurning;
		public static string TextFlooded;
		public static string TextWatched;
		public static string TextHidden;
		public static string TextDefeated;
		public static string TextExpired;
		public static string TextSecured;
		public static string TextChanged;
		public static string TextPrivate;
		public static string TextShared;
		public static string TextLinked;
		public static string TextPaused;
		public static string TextRecent;
		public static string TextCharged;
		public static string TextReserved;
		public static string TextRestricted;
		public static string TextPending;
		public static string TextFinal;
		private int reservedValueA;
		private int reservedValueB;
		/// <summary>
		/// Press states of the top-bar controls, 0 at rest or 1 pressed. DrawTopBar uses each as an
		/// image index, and UpdateTopBar sets it on touch, resets it when the finger leaves the
		/// control and acts on it at release.
		/// </summary>
		private int modeTabState;
		private int menuButtonState;
		private int settingsButtonState;
		private int reservedValueC;
		private int boardButtonState;
		private int sideButtonState;
		/// <summary>
		/// Set when a touch begins. It stays true only if the touch hit a top-bar control or the
		/// town scene is shown, and UpdateTopBar's hold and release handling runs only while it is
		/// true.
		/// </summary>
		private bool topBarPressed;
		/// <summary>
		/// GameScreen.GetTicks value at the moment the settings button was pressed. A hold longer
		/// than 1000 of those units counts as a long press and opens the quick icons.
		/// </summary>
		private long settingsPressTime;
		/// <summary>
		/// True while the row of quick icons below the settings button is shown. Tapping an icon,
		/// the settings action, or any held touch that is not a settings long press turns it off.
		/// </summary>
		private bool showQuickIcons;
		private bool menuPressed;
		private int leftButtonState;
		private int rightButtonState;
		/// <summary>
		/// Built on the first DrawSidePanel call from three string-table entries and kept after
		/// that, so the labels stay in the language that was active at that call.
		/// </summary>
		private string[] rowLabels;
		private TileSheet noticeSprite;
		/// <summary>
		/// DrawStatusBar compares lastBlinkSecond with GameScreen.GetSeconds, so the countdown and
		/// the separator toggle each advance once per new second rather than once per draw.
		/// </summary>
		private int lastBlinkSecond;
		private bool colonVisible;
		/// <summary>
		/// Pressed state, 0 or 1, of the four bottom slot labels. DrawSlotLabels uses it as the
		/// name-tag tile index, and HandleSlotInput fires a slot only if its state is still 1 at
		/// release.
		/// </summary>
		private sbyte slotState0;
		private sbyte slotState1;
		private sbyte slotState2;
		private sbyte slotState3;
		/// <summary>
		/// 1 while the speaker icon is pressed; it is the index into SpeakerIcons, and its release
		/// calls SessionManager.mta().mtb().
		/// </summary>
		private int speakerState;
		/// <summary>
		/// Two icons built in LoadSprites, left null when building them throws; DrawTopBar and the
		/// speaker hit test both skip the speaker in that case.
		/// </summary>
		public static TextureImage[] SpeakerIcons;
		/// <summary>
		/// Runs once, before the class is first used, and loads the shared GUI images, many of them
		/// into other classes' static fields; every path starts with StringTable.GetDefaultLabel().
		/// If any load here throws, the runtime raises a TypeInitializationException and
		/// HudRenderer cannot be used at all.
		/// </summary>
		static HudRenderer()
		{
			TextField.PendingEvent = 8;
			TextField.PendingCount = 8;
			ListMenu.BorderColors = new int[]{3521446, 2378578, 8052436, 2716523, 16701696, 7042560};
			GameScreen.Caption = TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/selected.png");
			Actor.ShieldSprite = new TileSheet(TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/pet_add.png"), 50, 48);
		    Actor.FlashSprite = new TileSheet(TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/pet_add_mark.png"), 11, 10);
			GameScreen.HeaderFont = TextureImage.FromAsset(StringTable.GetDefaultLabel() + "/gui/arrow.png");
			MainScene.iyn = TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/town_seltown_info.png");
			Enemy.Materials[0] = TextureImage.FromAsset(StringTable.GetDefaultLabel() + "/gui/town_owner_0.png");
			Enemy.Materials[1] = TextureImage.FromAsset(StringTable.GetDefaultLabel() + "/gui/town_owner_1.png");
			ItemMenu.cursorStyle = new TileSheet(TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/town_owner_pass_0.png"), 24, 24);
			FormationEditor.shadowSprite = new TileSheet(TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/town_owner_pass_1.png"), 24, 24);
			MainScene.iya = TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/town_seltown_pass_enter.png");
			Actor.DigitSprite = new TileSheet(TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/safeGround_close.png"), 9, 9);
			Actor.EffectSprites = new TileSheet[2];
            // The two safe-ground frames have file names ending in 1 and 2, hence i + 1.
            for (int i = 0; i < 2; i++)
            {
				Actor.EffectSprites[i] = new TileSheet(TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/safeGround_open" + (i + 1).ToString()), 21, 20);
            }
			MarkerSprite = new TileSheet(TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/eagle_find.png"), 13, 13);
			TopBarIcons = new TextureImage[2];
			SideIcons = new TextureImage[2];
			BaseScreen.IconStrip = new TileSheet(TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/castle_config_topRightIcon.png"), 32, 23);
			Resources2.igf = new TextureImage[2];
			Resources2.ige = new TextureImage[2];
			Resources2.igi = new TextureImage[3];
			Resources2.igj = new TextureImage[2];
			Resources2.igm = new TileSheet[3];
			Resources2.igl = TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/town_knight_pass_arrowLeft.png");
			Resources2.igk = TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/town_knight_pass_arrowRight.png");
			Resources2.igj[0] = TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/town_knight_pass_next_normal.png");
			Resources2.igj[1] = TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/town_knight_pass_next_selected.png");
            // Three knight images per set, with file suffixes 1 to 3; the pass sheets are cut into
            // 79 by 67 tiles.
            for (int i = 0; i < 3; i++)
            {
				Resources2.igi[i] = TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/town_knight_normal" + (i + 1).ToString());
				Resources2.igm[i] = new TileSheet(TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/town_knight_pass" + (i + 1).ToString()), 79, 67);
            }
            // Suffixes 0 and 1 give the images at rest and pressed: TopBarIcons are indexed by
            // menuButtonState and SideIcons by sideButtonState.
            for (int i = 0; i < 2; i++)
            {
                TopBarIcons[i] = TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/town_seltown_pass_level_sel" + i);
                SideIcons[i] = TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/town_seltown_pass_acc_sel" + i);
				Resources2.ige[i] = TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/town_knight_pass_" + i + "_normal");
				Resources2.igf[i] = TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/town_knight_pass_" + i + "_selected");
            }
			CheckboxSprite = new TileSheet(TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/castle_config_green.png"), 22, 22);
			TextField.BaseStyle = new TileSheet(TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/hurtMask.png"), 25, 14);

			ListMenu.Icons = new TextureImage[2][];
            // A 2 by 4 table: the first index picks an image group and the second a direction. The
            // file name appends both digits, so group 1, direction 3 reads castle_arrow_013.
            // DrawDpad reads [2] for left, [3] for right, [0] for up and [1] for down.
            for (int group = 0; group < 2; group++)
            {
				ListMenu.Icons[group] = new TextureImage[4];
                for (int direction = 0; direction < 4; direction++)
                {
					ListMenu.Icons[group][direction] = TextureImage.LoadResource(string.Concat(new object[]
					{
					StringTable.GetDefaultLabel(),
					"/gui/castle_arrow_0",
					group,
					direction
					}));
                }
            }
			// Needs ListMenu.Icons filled by the loop above; the arrow size is the height of the
			// group-0 left arrow plus 8.
			MessageWindow.ArrowSize = ListMenu.Icons[0][2].TileHeight() + 8;
			MessageWindow.OptionPanel.ValueSprite = TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/castle_install_bg.png");
			MessageWindow.OptionPanel.HeaderSprite = TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/castle_install_slot.png");
			MessageWindow.OptionPanel.OptionSprites = new TextureImage[2];
			BackgroundTexture = TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/castle_install_working.png");
			loadingScreen = TextureImage.FromAsset(StringTable.GetDefaultLabel() + "/gui/loading_screen.png");
			ButtonTextures = new TextureImage[3];
			MenuTextures = new TextureImage[3];
            for (int index = 0; index < 2; index++)
            {
				MessageWindow.OptionPanel.OptionSprites[index] = TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/castle_install_cpt_" + index);
            }
            for (int index = 0; index < 3; index++)
            {
				ButtonTextures[index] = TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/blackMarketButton_" + index);
                MenuTextures[index] = TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/mini_button_" + index);
            }
			// Default bottom-button size, taken from the pressed button image. LoadAssets replaces
			// it with name-tag sizes and ReleaseAssets restores these values. Controller.Stage
			// keeps the height that DrawCenteredText uses to centre text vertically.
			ListMenu.reserveA = ButtonTextures[1].TileWidth();
			ListMenu.reserveB = ButtonTextures[1].TileHeight();
			Controller.Stage = ListMenu.reserveB;
			PanelFrameSprite = new TileSheet(TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/bot_close.png"), 20, 20);
			// Top, bottom, left and right edge strips, in that index order, which DrawTitleBar
			// stretches between the PanelFrameSprite corners.
			BorderTextures = new TextureImage[4];
            for (int index = 0; index < 4; index++)
            {
				BorderTextures[index] = TextureImage.LoadResource(string.Concat(new object[]
				{
				StringTable.GetDefaultLabel(),
				"/gui/bot_close",
				index,
				".png"
				}));
            }
			PanelLargeSprite = new TileSheet(TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/captialcastle_ico.png"), 100, 50);
			// Both sheets cut the same image with different tile sizes (17 by 30 and 12 by 24),
			// giving the ends of the selected and unselected tabs in DrawOptionList.
			SelectedFrameSprite = new TileSheet(TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/info_l.png"), 17, 30);
			DropdownFrameSprite = new TileSheet(TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/info_l.png"), 12, 24);
			LabelTexture = TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/info_l2.png");
			DividerTexture = TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/curStateBg.png");
			NotifyBadgeTexture = TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/question2.png");
			HelpIconSprite = new TileSheet(TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/town_btn_up_normal.png"), 24, 24);
			SettingsIconSprite = new TileSheet(TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/town_btn_down_normal.png"), 24, 24);
			ExitIconSprite = new TileSheet(TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/town_btn_object_normal.png"), 24, 24);
			LightFrameSprite = new TileSheet(TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/buttonSep_v1.png"), 12, 12);
			DarkFrameSprite = new TileSheet(TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/buttonSep_v.png"), 12, 12);
			MutedFrameSprite = new TileSheet(TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/buttonSep_h.png"), 12, 12);
			GreenFrameSprite = new TileSheet(TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/buttonSep_h1.png"), 16, 16);
			GreyFrameSprite = new TileSheet(TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/buttonSep_default.png"), 12, 12);
			// Starts empty; DrawTopBar and UpdateTopBar cast each entry to ItemSlot.
			WidgetList = new ObjectList();
		}
        /// <summary>
        /// Loads the top-bar tab images, the speaker icons and the header and menu icons once. A
        /// non-null ModeTabTextures marks the set as loaded, and UnloadSprites clears that field so
        /// the next call loads everything again.
        /// </summary>
        public void LoadSprites()
        {
			if (ModeTabTextures != null)
			{
				return;
			}
			ModeTabTextures = new TextureImage[2];
			TabTextures = new TextureImage[2];
			TabTexturesAlternate = new TextureImage[2];
            try
            {
				// Each icon is built from an embedded string passed through Network2.mrg,
				// Base64-decoded and read as image bytes. A failure anywhere while building the
				// array is caught and sets SpeakerIcons to null, so the field never holds a partly
				// built array.
				SpeakerIcons = new TextureImage[]
				{
					TextureImage.FromBytes(Convert.FromBase64String(Network2.mrg("Ly9naWYvc291bC5naWY="))),
					TextureImage.FromBytes(Convert.FromBase64String(Network2.mrg("Ly9naWYvc291bDIuZ2lm")))
				};
            }
            catch (Exception)
            {
				SpeakerIcons = null;
            }
			// Each pass loads the image at rest and the pressed image (suffixes 0 and 1) of the
			// three tab variants that DrawTopBar chooses between by scene.
			for (int i = 0; i < 2; i++)
			{
				ModeTabTextures[i] = TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/topControl0_" + i);
				TabTextures[i] = TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/topControl1_" + i);

				TabTexturesAlternate[i] = TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/topControl2_" + i);
			}
			MessageWindow.CursorSprite = new TileSheet(TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/castle_config_topRightIcon.png"), 16, 16);
			ItemMenu.highlightStyle = new TileSheet(TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/tapSecieIcon.png"), 30, 30);
			HeaderIconA = TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/castle_detail_hot.png");
			HeaderIconB = TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/castle_detail_fire.png");
			HeaderIconC = TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/castle_detail_cold.png");
			MenuIconD = TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/electricityIcon.png");
			MenuIconE = TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/poisonIcon.png");
			MenuIconF = TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/neFrost.png");
			MenuIconG = TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/inDark.png");
			MenuIconH = TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/neDark.png");
		}   
		
		/// <summary>
		/// Drops only ModeTabTextures and ItemMenu.highlightStyle; the other images from
		/// LoadSprites stay loaded, but the null check makes the next LoadSprites call load all of
		/// them again.
		/// </summary>
		public void UnloadSprites()
		{
			ModeTabTextures = null;
			ItemMenu.highlightStyle = null;
		}
        /// <summary>
        /// Draws a rounded text-field card with the field's text, or the placeholder label, and a
        /// blinking caret; multiline wraps the text instead of scrolling it sideways. The body is
        /// two crossing rectangles in an outer colour, then the same pair one pixel further in with
        /// an inner colour, leaving the rounded corners to the four BaseStyle tiles.
        /// </summary>
        public void DrawPlayerCard(GuiPainter painter, int x, int y, int width, int height, TextField field, bool highlighted, sbyte markerFrame, bool multiline)
        {
			GameScreen.BeginCameraTransform(painter);
			// Shrinks the height by one before any geometry is worked out, so the bottom corners
			// and fills end one pixel above y + height.
			height--;
			TextField.BaseStyle.DrawTile(0, x, y, 0, painter);
			TextField.BaseStyle.DrawTile(1, x, y + height - TextField.BaseStyle.TileHeight, 0, painter);
			TextField.BaseStyle.DrawTile(2, x + width - TextField.BaseStyle.TileWidth, y, 0, painter);
			TextField.BaseStyle.DrawTile(3, x + width - TextField.BaseStyle.TileWidth, y + height - TextField.BaseStyle.TileHeight, 0, painter);
			painter.SetColor(2720192);
			painter.DrawSolidRect((float)(x + TextField.BaseStyle.TileWidth), (float)y, (float)(width - TextField.BaseStyle.TileWidth * 2), (float)height);
			painter.DrawSolidRect((float)x, (float)(y + TextField.BaseStyle.TileHeight - 1), (float)width, (float)(height - TextField.BaseStyle.TileHeight * 2 + 2));
			painter.SetColor(11200765);
			painter.DrawSolidRect((float)(x + TextField.BaseStyle.TileWidth), (float)(y + 1), (float)(width - TextField.BaseStyle.TileWidth * 2), (float)(height - 2));
			painter.DrawSolidRect((float)(x + 1), (float)(y + TextField.BaseStyle.TileHeight - 1), (float)(width - 2), (float)(height - TextField.BaseStyle.TileHeight * 2 + 2));
            if (!multiline)
            {
				// A DisplayText of "..." means the field is showing its placeholder; the marker
				// appears only on a focused field that holds real text.
				if (field.IsFocused() && !field.DisplayText.Equals("..."))
				{
					MarkerSprite.DrawTileScaled((int)markerFrame, (float)(x + width - 10), (float)(y + height / 2), 0, 3, painter);
				}
				// The clip keeps scrolled text inside the card: it starts 3 px in on the left,
				// ends 5 px before the right edge and ends 3 px above the bottom.
				painter.SetClip(x + 3, y + 1, width - 8, height - 4);
				painter.SetColor(0);
				if (field.DisplayText.Equals("..."))
				{
					Fonts.TitleFont.DrawText(painter, field.LabelText, (float)(TextField.DefaultTick + field.ScrollOffset + x + 3), (float)(y + (height - Fonts.TitleFont.GetLineHeight()) / 2 - 2), 0);
				}
				else
				{
					// The text is raised 2 px except in TouchKeyboard.MultilineMode, and
					// DefaultTick plus ScrollOffset shift it sideways for long input.
					Fonts.BodyFont.DrawText(painter, field.DisplayText, (float)(TextField.DefaultTick + field.ScrollOffset + x + 3), (float)(y + (height - Fonts.BodyFont.GetLineHeight()) / 2 - ((field.Mode == TouchKeyboard.MultilineMode) ? 0 : 2)), 0);
				}
				// The caret is drawn only while the field is focused and CycleTimer is 0, and then
				// either because CaretBlink is positive or on the even half of a 10-frame cycle:
				// FrameCounter 0 to 4 shows it, 5 to 9 hides it. Its x is the width of the text
				// before CaretIndex, measured as that prefix with "|" appended minus the width of
				// "|" alone.
				if (field.IsFocused() && field.CycleTimer == 0 && (field.CaretBlink > 0 || field.FrameCounter / 5 % 2 == 0))
				{
					painter.SetColor(0);
					painter.DrawSolidRect((float)(TextField.DefaultTick + field.ScrollOffset + x + Fonts.BodyFont.MeasureWidth(field.DisplayText.Substring(0, field.CaretIndex) + "|") - Fonts.BodyFont.MeasureWidth("|") - 1 + 3), (float)(y + 6), 1f, (float)(height - 12));
                    return;
				}
                return;
            }
			// The text and the label are both wrapped 25 px narrower than the card, leaving room
			// for the marker on the right.
			string[] textLines = Fonts.BodyFont.WrapText(field.GetText(), width - 25);
			string[] labelLines = Fonts.TitleFont.WrapText(field.LabelText, width - 25);
            if (field.IsFocused() && !field.DisplayText.Equals("..."))
            {
				MarkerSprite.DrawTileScaled((int)markerFrame, (float)(x + width - 10), (float)(y + 5 + 10), 0, 3, painter);
            }
			painter.SetClip(x, y + 1, width, height);
            // When the wrapped lines fill the height or more, all the text moves up by one line.
            // For example, with a height of 60 and 20 px lines the shift starts at 3 lines, and it
            // is still a single line however many lines overflow.
            if (textLines.Length * Fonts.BodyFont.GetLineHeight() >= height)
            {
				painter.Translate(0, -Fonts.BodyFont.GetLineHeight());
            }
            if (field.DisplayText.Equals("..."))
            {
                for (int line = 0; line < labelLines.Length; line++)
                {
					Fonts.TitleFont.DrawText(painter, labelLines[line], (float)(TextField.DefaultTick + x), (float)(y + Fonts.TitleFont.GetLineHeight() / 2 + Fonts.TitleFont.GetLineHeight() * line), 0);
                }
            }
            else
            {
                for (int line = 0; line < textLines.Length; line++)
                {
					Fonts.BodyFont.DrawText(painter, textLines[line], (float)(TextField.DefaultTick + x), (float)(y + Fonts.BodyFont.GetLineHeight() * line), 0);
                }
            }
			if (field.IsFocused() && field.CycleTimer == 0)
			{
				if (field.CaretBlink > 0 || field.FrameCounter / 5 % 2 == 0)
				{
					painter.SetColor(0);
					// With no wrapped text, or an empty last line, the caret is placed with
					// TitleFont from the caret prefix. Otherwise it goes on the last line's row,
					// at the width of that line minus its final character, plus "|".
					if (textLines == null || textLines[textLines.Length - 1].Length == 0)
					{
						painter.DrawSolidRect((float)(TextField.DefaultTick + x + Fonts.TitleFont.MeasureWidth(field.DisplayText.Substring(0, field.CaretIndex) + "|") - Fonts.TitleFont.MeasureWidth("|") - 1 + 2), (float)(y + Fonts.TitleFont.GetLineHeight() / 2), 1f, (float)Fonts.TitleFont.GetLineHeight());
                        return;
					}
					painter.DrawSolidRect((float)(TextField.DefaultTick + x + Fonts.BodyFont.MeasureWidth(textLines[textLines.Length - 1].Substring(0, textLines[textLines.Length - 1].Length - 1) + "|") - 1 + 2), (float)(y + Fonts.BodyFont.GetLineHeight() * (textLines.Length - 1)), 1f, (float)Fonts.BodyFont.GetLineHeight());
				}
			}
        }
        /// <summary>
        /// Draws a filled, framed box. The full form puts PanelFrameSprite tiles in the corners
        /// (tile 3 bottom-left, tile 2 bottom-right), stretches BorderTextures between them and
        /// fills from 5 px inside the corner tiles. The compact form stretches only the top strip
        /// across the whole width and fills below it. A Resources2.igf badge is drawn only in
        /// compact form, and only when badgeIndex is not -1, at x + width - 20, y - 20.
        /// </summary>
        public void DrawTitleBar(GuiPainter painter, int x, int y, int width, int height, int badgeIndex, bool compact)
        {
            if (!compact)
            {
				PanelFrameSprite.DrawTile(0, x, y, 0, painter);
				PanelFrameSprite.DrawTile(1, x + width - PanelFrameSprite.TileWidth, y, 0, painter);
				PanelFrameSprite.DrawTile(3, x, y + height - PanelFrameSprite.TileHeight, 0, painter);
				PanelFrameSprite.DrawTile(2, x + width - PanelFrameSprite.TileWidth, y + height - PanelFrameSprite.TileHeight, 0, painter);
				// The edge strips are one pixel longer than the gap between corners, and the side
				// strips start one pixel above it, so each strip overlaps its corners by a pixel.
				painter.DrawTextureFlippedInt(BorderTextures[0], x + PanelFrameSprite.TileWidth, y, width - PanelFrameSprite.TileWidth * 2 + 1, PanelFrameSprite.TileHeight, 0);
				painter.DrawTextureFlippedInt(BorderTextures[1], x + PanelFrameSprite.TileWidth, y + height - PanelFrameSprite.TileHeight, width - PanelFrameSprite.TileWidth * 2 + 1, PanelFrameSprite.TileHeight, 0);
				painter.DrawTextureFlippedInt(BorderTextures[2], x, y + PanelFrameSprite.TileHeight - 1, PanelFrameSprite.TileWidth, height - PanelFrameSprite.TileHeight * 2 + 2, 0);
				painter.DrawTextureFlippedInt(BorderTextures[3], x + width - PanelFrameSprite.TileWidth, y + PanelFrameSprite.TileHeight - 1, PanelFrameSprite.TileWidth, height - PanelFrameSprite.TileHeight * 2 + 2, 0);
				painter.SetColor(16777215);
				painter.DrawSolidRect((float)(x + PanelFrameSprite.TileWidth - 5), (float)(y + PanelFrameSprite.TileHeight - 5), (float)(width - PanelFrameSprite.TileWidth * 2 + 10), (float)(height - PanelFrameSprite.TileHeight * 2 + 10));
            }
            else
            {
				painter.DrawTextureFlippedInt(BorderTextures[0], x, y, width, PanelFrameSprite.TileHeight, 0);
				painter.SetColor(16777215);
				painter.DrawSolidRect((float)x, (float)(y + PanelFrameSprite.TileHeight), (float)width, (float)(height - PanelFrameSprite.TileHeight));
            }
            if (!(badgeIndex == -1) & compact)
            {
				painter.DrawImageAt(Resources2.igf[badgeIndex], (float)(x + width - 20), (float)(y - 20), 3);
			}
        }
        /// <summary>
        /// Draws a tab strip above a DrawTitleBar body. The unselected tabs are drawn first under a
        /// clip of tabHeight. Then BeginCameraTransform runs again and the clip grows by 8 px, so
        /// the selected tab, drawn last, reaches over the top of the body. ListMenu is given the
        /// labels; when tabIcons is set, a tab uses tabIcons[tab][1] when unselected and [0] when
        /// selected.
        /// </summary>
        public void DrawOptionList(GuiPainter painter, int x, int y, int height, int width, int selectedIndex, int extraA, int tabLabelWidth, int tabHeight, int tabCount, int extraB, int[] extraValuesA, int[] extraValuesB, string title, sbyte badgeIndex, sbyte titleOffset, bool extraFlag, bool compact, string[] labels, float scrollX, TextureImage[][] tabIcons)
        {
			GameScreen.BeginCameraTransform(painter);
			ListMenu.GetInstance().SetLabels(labels);
			// The strip starts ListMenu.gap in, or 14 when gap is 0. Each tab takes
			// ListMenu.slotWidth when that is set and wider than the label, and otherwise the
			// label width plus 10. For example, gap 0, slotWidth 0 and tabLabelWidth 60 give a
			// spacing of 70, putting tab 2's centre at x + 14 + 140 + 35 = x + 189.
			int tabInset = (ListMenu.gap != 0) ? ListMenu.gap : 14;
			int tabSpacing = (ListMenu.slotWidth != 0 && tabLabelWidth < ListMenu.slotWidth) ? ListMenu.slotWidth : (tabLabelWidth + 10);
			// With gap 0 and width 250 this is 236; four tabs at 70 each need 280, so the strip is
			// translated by -scrollX.
			int visibleWidth = width - tabInset - ListMenu.gap;
			painter.SetColor(0);
			this.DrawTitleBar(painter, x, y + tabHeight, width, height - tabHeight, -1, compact);
			// Only an overflowing strip is translated; the same test is made again after the
			// transform restarts below, so the selected tab gets the same scroll.
			if (tabCount * tabSpacing > visibleWidth)
			{
				painter.SetClip(x + ListMenu.gap, y, visibleWidth, tabHeight);
				painter.Translate(-scrollX, 0f);
			}
			else
			{
				painter.SetClip(x + ListMenu.gap, y, visibleWidth, tabHeight);
			}
			for (int tab = 0; tab < tabCount; tab++)
			{
                if (tab != selectedIndex)
                {
					DropdownFrameSprite.DrawTile(0, tabInset + x + tab * tabSpacing + tabSpacing / 2 - tabLabelWidth / 2, y + tabHeight - DropdownFrameSprite.TileHeight + 6, 0, painter);
					DropdownFrameSprite.DrawTile(1, tabInset + x + tab * tabSpacing + tabSpacing / 2 + tabLabelWidth / 2 - DropdownFrameSprite.TileWidth - 2, y + tabHeight - DropdownFrameSprite.TileHeight + 6, 0, painter);
					// The divider texture is stretched between the two end tiles, starting one
					// pixel inside the left end.
					painter.DrawTextureFlippedInt(DividerTexture, tabInset + x + tab * tabSpacing + tabSpacing / 2 - tabLabelWidth / 2 + DropdownFrameSprite.TileWidth - 1, y + tabHeight - DropdownFrameSprite.TileHeight + 6, tabLabelWidth - DropdownFrameSprite.TileWidth * 2 + 2, DropdownFrameSprite.TileHeight, 0);
					if (tabIcons != null)
					{
						painter.DrawImageAt(tabIcons[tab][1], (float)(tabInset + x + tab * tabSpacing + tabSpacing / 2), (float)(y + tabHeight - DropdownFrameSprite.TileHeight / 2 + 4), 3);
					}
					else
					{
						Fonts.TitleFont.DrawText(painter, labels[tab], (float)(tabInset + x + tab * tabSpacing + tabSpacing / 2), (float)(y + tabHeight - DropdownFrameSprite.TileHeight / 2 - Fonts.TitleFont.GetLineHeight() / 2 + 3), 2);
					}
				}
			}
            // BeginCameraTransform runs here only when the strip was translated above, just before
            // the translation is applied again for the selected tab.
            if (tabCount * tabSpacing > visibleWidth)
            {
				GameScreen.BeginCameraTransform(painter);
			}
            if (tabCount * tabSpacing > visibleWidth)
            {
				painter.SetClip(x + ListMenu.gap, y, visibleWidth, tabHeight + 8);
				painter.Translate(-scrollX, 0f);
			}
            else
            {
				painter.SetClip(x + ListMenu.gap, y, visibleWidth, tabHeight + 8);
			}
			SelectedFrameSprite.DrawTile(0, tabInset + x + selectedIndex * tabSpacing + tabSpacing / 2 - tabLabelWidth / 2, y + tabHeight - SelectedFrameSprite.TileHeight + 6, 0, painter);
			SelectedFrameSprite.DrawTile(1, tabInset + x + selectedIndex * tabSpacing + tabSpacing / 2 + tabLabelWidth / 2 - SelectedFrameSprite.TileWidth, y + tabHeight - SelectedFrameSprite.TileHeight + 6, 0, painter);
			// Labels 80 px or wider get a middle piece 8 px wider that starts 4 px further left;
			// narrower labels get one 2 px wider that starts 1 px further left.
			painter.DrawTextureFlippedInt(LabelTexture, tabInset + x + selectedIndex * tabSpacing + tabSpacing / 2 - tabLabelWidth / 2 + (SelectedFrameSprite.TileWidth - 2) + ((tabLabelWidth >= 80) ? -4 : -1), y + tabHeight - SelectedFrameSprite.TileHeight + 6, tabLabelWidth - SelectedFrameSprite.TileWidth * 2 + 4 + ((tabLabelWidth >= 80) ? 8 : 2), LabelTexture.TileHeight() + 1, 0);
			// With several tabs the selected label is drawn in bold. A single tab instead shows
			// the title argument, shifted by titleOffset and clipped to the tab when it is wider
			// than tabLabelWidth.
			if (tabCount > 1)
			{
                if (tabIcons != null)
                {
					painter.DrawImageAt(tabIcons[selectedIndex][0], (float)(tabInset + x + selectedIndex * tabSpacing + tabSpacing / 2), (float)(y + tabHeight - SelectedFrameSprite.TileHeight / 2 + 6), 3);
				}
                else
                {
					Fonts.Bold.DrawText(painter, labels[selectedIndex], (float)(tabInset + x + selectedIndex * tabSpacing + tabSpacing / 2), (float)(y + tabHeight - SelectedFrameSprite.TileHeight / 2 + 2 - Fonts.Bold.GetLineHeight() / 2 + 6), 2);
				}
			}
            else if (tabIcons != null)
            {
				painter.DrawImageAt(tabIcons[selectedIndex][0], (float)(tabInset + x + selectedIndex * tabSpacing + tabSpacing / 2), (float)(y + tabHeight - DropdownFrameSprite.TileHeight / 2 + 6), 3);
			}
            else
            {
				if (Fonts.Bold.MeasureWidth(title) > tabLabelWidth)
				{
					painter.SetClip(tabInset + x + selectedIndex * tabSpacing + tabSpacing / 2 - tabLabelWidth / 2 + SelectedFrameSprite.TileWidth - 4, y + tabHeight - SelectedFrameSprite.TileHeight + 6, tabLabelWidth - SelectedFrameSprite.TileWidth - 8, tabHeight);
				}
				Fonts.Bold.DrawText(painter, title, (float)(tabInset + x + selectedIndex * tabSpacing + tabSpacing / 2 + titleOffset), (float)(y + tabHeight - DropdownFrameSprite.TileHeight / 2 - Fonts.Bold.GetLineHeight() / 2 - 4 + 6), 2);
				GameScreen.BeginCameraTransform(painter);
			}
			GameScreen.BeginCameraTransform(painter);
			// The clip reaches one badge width past the right edge, so the badge can stand outside
			// the box.
			painter.SetClip(x, 0, width + Resources2.igf[0].TileWidth(), height);
            if (!(badgeIndex == -1) & compact)
            {
				painter.DrawImageAt(Resources2.igf[(int)badgeIndex], (float)(x + width - 5 - (compact ? 25 : 0)), (float)(y + tabHeight - 15), 3);
			}
			GameScreen.BeginCameraTransform(painter);
        }
        public void DrawFillRect(GuiPainter painter, int x, int y, int width, int height)
        {
			painter.SetColor(0);
			painter.DrawSolidRect((float)x, (float)y, (float)width, (float)height);
        }
        /// <summary>
        /// Stretches a button texture over the rectangle and centres the bold text in it.
        /// Highlighted uses texture 2, shifted left by half its image width; otherwise
        /// ButtonTextures[style] is used, so style must be 0, 1 or 2.
        /// </summary>
        public void DrawButtonLabel(GuiPainter painter, int x, int y, int width, int height, int style, string text, bool highlighted)
        {
            if (highlighted)
            {
				painter.DrawTextureFlippedInt(ButtonTextures[2], x - ButtonTextures[2].TileWidth() / 2, y, width, height, 0);
				Fonts.Bold.DrawText(painter, text, (float)(x + width / 2), (float)(y + height / 2 - Fonts.Bold.GetLineHeight() / 2 - 1), 2);
				return;
			}
			painter.DrawTextureFlippedInt(ButtonTextures[style], x, y, width, height, 0);
			if (style == 0)
			{
				Fonts.Bold.DrawText(painter, text, (float)(x + width / 2), (float)(y + height / 2 - Fonts.Bold.GetLineHeight() / 2 - 1), 2);
				return;
			}
			Fonts.Bold.DrawText(painter, text, (float)(x + width / 2), (float)(y + height / 2 - Fonts.Bold.GetLineHeight() / 2 - 1), 2);
        }
        /// <summary>
        /// Centres a button image at its natural size on centerX, with the text centred on centerX
        /// and vertically within Controller.Stage, the button height. Highlighted uses image 2
        /// whatever style says.
        /// </summary>
        public void DrawCenteredText(GuiPainter painter, int centerX, int y, int style, string text, bool highlighted)
        {
            if (highlighted)
            {
				painter.DrawImageAt(ButtonTextures[2], (float)(centerX - ButtonTextures[2].TileWidth() / 2), (float)y, 0);
				Fonts.Bold.DrawText(painter, text, (float)centerX, (float)(y + Controller.Stage / 2 - Fonts.Bold.GetLineHeight() / 2 - 1), 2);
				return;
			}
			painter.DrawImageAt(ButtonTextures[style], (float)(centerX - ButtonTextures[style].TileWidth() / 2), (float)y, 0);
			if (style == 0)
			{
				Fonts.Bold.DrawText(painter, text, (float)centerX, (float)(y + Controller.Stage / 2 - Fonts.Bold.GetLineHeight() / 2 - 1), 2);
				return;
			}
			Fonts.Bold.DrawText(painter, text, (float)centerX, (float)(y + Controller.Stage / 2 - Fonts.Bold.GetLineHeight() / 2 - 1), 2);
        }
        /// <summary>
        /// Draws up to four bottom command buttons, skipping any null command or null label.
        /// OffsetX -1 puts a button centred on its GameScreen.Slots entry at ViewHeight - reserveB
        /// - 3; otherwise it is centred on OffsetX at OffsetY. The style is the slot's HoldFrames
        /// divided by 3: the 4 set by HandleMenuClick gives image 1 and 0 gives image 0. IsVisible
        /// is passed as the highlight flag.
        /// </summary>
        public void DrawMenuItems(GuiPainter painter, DrawCommand first, DrawCommand second, DrawCommand third, DrawCommand fourth)
        {
			int slotSize = BaseScreen.SlotSize;
            if (first != null && first.Label != null)
            {
                if (first.OffsetX != -1)
                {
					this.DrawCenteredText(painter, first.OffsetX, first.OffsetY, Controller.HoldFrames0 / 3, first.Label, first.IsVisible);
				}
                else
                {
					this.DrawCenteredText(painter, GameScreen.Slots[0].X + slotSize / 2, GameScreen.ViewHeight - ListMenu.reserveB - 3, Controller.HoldFrames0 / 3, first.Label, first.IsVisible);
				}
			}
            if (second != null && second.Label != null)
            {
                if (second.OffsetX != -1)
                {
					this.DrawCenteredText(painter, second.OffsetX, second.OffsetY, Controller.HoldFrames1 / 3, second.Label, second.IsVisible);
				}
                else
                {
					this.DrawCenteredText(painter, GameScreen.Slots[1].X + slotSize / 2, GameScreen.ViewHeight - ListMenu.reserveB - 3, Controller.HoldFrames1 / 3, second.Label, second.IsVisible);
				}
			}
            if (third != null && third.Label != null)
            {
                if (third.OffsetX != -1)
                {
					this.DrawCenteredText(painter, third.OffsetX, third.OffsetY, Controller.HoldFrames2 / 3, third.Label, third.IsVisible);
				}
                else
                {
					this.DrawCenteredText(painter, GameScreen.Slots[2].X + slotSize / 2, GameScreen.ViewHeight - ListMenu.reserveB - 3, Controller.HoldFrames2 / 3, third.Label, third.IsVisible);
				}
			}
            if (fourth != null && fourth.Label != null)
            {
                if (fourth.OffsetX != -1)
                {
					this.DrawCenteredText(painter, fourth.OffsetX, fourth.OffsetY, Controller.HoldFrames3 / 3, fourth.Label, fourth.IsVisible);
                    return;
				}
                else
                {
					this.DrawCenteredText(painter, GameScreen.Slots[2].X + slotSize / 2, GameScreen.ViewHeight - ListMenu.reserveB - 3, Controller.HoldFrames3 / 3, fourth.Label, fourth.IsVisible);
				}
			}
        }
        /// <summary>
        /// Loads the 52 cell icons and the building image once. BuildingTexture, loaded last, is
        /// the loaded marker, so after a failure (logged with its stack trace) the next call starts
        /// again from the beginning.
        /// </summary>
        public void LoadCellSprites()
        {
            if (BuildingTexture != null)
            {
                return;
            }
            try
            {
				CellTextures = new TextureImage[52];
                for (int i = 0; i < 52; i++)
                {
					CellTextures[i] = TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/icon_h_" + i);
                }
				BuildingTexture = TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/attri_building.png");
            }
            catch (Exception ex)
            {
				UnityEngine.Debug.LogError(ex.StackTrace);
            }
        }
        public void UnloadCellSprites()
        {
			CellTextures = null;
			BuildingTexture = null;
        }
		/// <summary>
		/// A tile with gfd -1 shows the building image. Any other gfd picks CellTextures[order[gfd
		/// / 4] * 4 + gfd % 4]: the group comes from the tile's order table and the variant from
		/// gfd. For example, gfd 9 reads order[2], and if that holds 5 the index is 21; the result
		/// must stay below 52.
		/// </summary>
		public void DrawCell(GuiPainter painter, Tile tile)
		{
			if (tile.gfd == -1)
			{
				painter.DrawImageAt(BuildingTexture, (float)(tile.posX - cellOffsetX), (float)(tile.posY - cellOffsetY), 0);
				return;
			}
			painter.DrawImageAt(CellTextures[tile.order[tile.gfd / 4] * 4 + tile.gfd % 4], (float)(tile.posX - cellOffsetX), (float)(tile.posY - cellOffsetY), 0);
		}
		/// <summary>
		/// Draws exactly as DrawCell does; DrawCellHighlight and DrawCellFlag below are the same
		/// again.
		/// </summary>
		public void DrawCellAlt(GuiPainter painter, Tile tile)
		{
			if (tile.gfd == -1)
			{
				painter.DrawImageAt(BuildingTexture, (float)(tile.posX - cellOffsetX), (float)(tile.posY - cellOffsetY), 0);
				return;
			}
			painter.DrawImageAt(CellTextures[tile.order[tile.gfd / 4] * 4 + tile.gfd % 4], (float)(tile.posX - cellOffsetX), (float)(tile.posY - cellOffsetY), 0);
		}
		public void DrawCellHighlight(GuiPainter painter, Tile tile)
		{
			if (tile.gfd == -1)
			{
				painter.DrawImageAt(BuildingTexture, (float)(tile.posX - cellOffsetX), (float)(tile.posY - cellOffsetY), 0);
				return;
			}
			painter.DrawImageAt(CellTextures[tile.order[tile.gfd / 4] * 4 + tile.gfd % 4], (float)(tile.posX - cellOffsetX), (float)(tile.posY - cellOffsetY), 0);
		}
		public void DrawCellFlag(GuiPainter painter, Tile tile, bool flag)
		{
			if (tile.gfd == -1)
			{
				painter.DrawImageAt(BuildingTexture, (float)(tile.posX - cellOffsetX), (float)(tile.posY - cellOffsetY), 0);
				return;
			}
			painter.DrawImageAt(CellTextures[tile.order[tile.gfd / 4] * 4 + tile.gfd % 4], (float)(tile.posX - cellOffsetX), (float)(tile.posY - cellOffsetY), 0);
		}
        public void SetDefaultSpacing()
        {
			Controller.Lives = 9;
		}
        /// <summary>
        /// Recomputes the bottom-slot positions from the screen size. Padding is a twelfth of
        /// ScreenHeight with a floor of 40, so 480 gives 40 and 720 gives 60. Controller.Combo,
        /// used as the margin under the slots, is HeaderOffset / 12 once GameScreen.Instance exists
        /// (60 gives 5) and 0 before that. TopBarHeight is 16 before that point and 0 after.
        /// </summary>
        public void RecalculateLayout()
        {
			BaseScreen.Padding = GameScreen.ScreenHeight / 12;
            if (BaseScreen.Padding < 40)
            {
				BaseScreen.Padding = 40;
			}
			Controller.Combo = 0;
			BaseScreen.TopBarHeight = 16;
			GameScreen.HeaderOffset = BaseScreen.Padding;
			if (GameScreen.Instance != null)
			{
				Controller.Combo = GameScreen.HeaderOffset / 12;
			}
			// Three 86-wide slots: one at x 2, one centred on CenterX and one ending 2 px from the
			// right edge, all at ScreenHeight - Combo - 5.
			BaseScreen.SlotSize = 86;
			int screenHeight = GameScreen.ScreenHeight;
			GameScreen.Slots[0] = new GridPoint(2, screenHeight - Controller.Combo - 5, 2);
			GameScreen.Slots[1] = new GridPoint(GameScreen.CenterX - BaseScreen.SlotSize / 2, screenHeight - Controller.Combo - 5, 2);
			GameScreen.Slots[2] = new GridPoint(GameScreen.ScreenWidth - BaseScreen.SlotSize - 2, screenHeight - Controller.Combo - 5, 2);
			GameScreen.SelectedSlot = new GridPoint(GameScreen.ScreenWidth - 2, 1, Fonts.arr);
			if (GameScreen.Instance != null)
			{
				BaseScreen.TopBarHeight = 0;
			}
		}
        /// <summary>
        /// Returns the zero-based index of the first command, checked 0 to 3 in order, whose button
        /// contains the touch point, or -1; it also returns -1 while ButtonTextures is not loaded.
        /// The boxes follow DrawMenuItems: a default button is tested on its slot at ViewHeight -
        /// reserveB - 3, and one with an offset is tested centred on OffsetX.
        /// </summary>
        public int HitTestMenu(DrawCommand first, DrawCommand second, DrawCommand third, DrawCommand fourth)
        {
            if (ButtonTextures == null)
            {
                return -1;
            }
            if (first != null)
            {
                if (first.OffsetX != -1)
                {
                    if (GameScreen.PointInRectInt(first.OffsetX - BaseScreen.SlotSize / 2, first.OffsetY, BaseScreen.SlotSize, Controller.Stage))
                    {
                        return 0;
                    }
                }
                else if (GameScreen.PointInRectInt(GameScreen.Slots[0].X, GameScreen.ViewHeight - ListMenu.reserveB - 3, BaseScreen.SlotSize, Controller.Stage))
                {
                    return 0;
                }
            }
            if (second != null)
            {
                if (second.OffsetX != -1)
                {
                    if (GameScreen.PointInRectInt(second.OffsetX - ListMenu.reserveA / 2, second.OffsetY, ListMenu.reserveA, ListMenu.reserveB))
                    {
                        return 1;
                    }
                }
                else if (GameScreen.PointInRectInt(GameScreen.Slots[1].X, GameScreen.ViewHeight - ListMenu.reserveB - 3, BaseScreen.SlotSize, Controller.Stage))
                {
                    return 1;
                }
            }
            if (third != null)
            {
                if (third.OffsetX != -1)
                {
                    if (GameScreen.PointInRectInt(third.OffsetX - ListMenu.reserveA / 2, third.OffsetY, ListMenu.reserveA, ListMenu.reserveB))
                    {
                        return 2;
                    }
                }
                else if (GameScreen.PointInRectInt(GameScreen.Slots[2].X, GameScreen.ViewHeight - ListMenu.reserveB - 3, BaseScreen.SlotSize, Controller.Stage))
                {
                    return 2;
                }
            }
            if (fourth != null)
            {
                if (fourth.OffsetX != -1)
                {
                    if (GameScreen.PointInRectInt(fourth.OffsetX - ListMenu.reserveA / 2, fourth.OffsetY, ListMenu.reserveA, ListMenu.reserveB))
                    {
                        return 3;
                    }
                }
                else if (GameScreen.PointInRectInt(GameScreen.Slots[2].X, GameScreen.ViewHeight - ListMenu.reserveB - 3, BaseScreen.SlotSize, Controller.Stage))
                {
                    return 3;
                }
            }
            return -1;
        }
		public void OnMessage(string message, int kind)
		{
		}
		/// <summary>
		/// Shows a random queued message after a random pause. When the countdown is idle (-1), a
		/// call sets it to 50 plus RandomUpTo(200) and returns. Each later call counts it down, and
		/// the call that brings it back to -1 passes a random entry to OnMessage with kind 1; the
		/// entry stays in the queue. For example, set to 60, the message fires on the 61st call.
		/// </summary>
		public void TickMessageQueue()
		{
			if (messageQueue.GetCount() > 0)
			{
				if (messageDelay == -1)
				{
					messageDelay = (int)(50 + TrigMath.RandomUpTo(200));
					return;
				}
				messageDelay--;
				if (messageDelay == -1)
				{
					this.OnMessage((string)messageQueue.GetAt(TrigMath.RandomUpTo(this.messageQueue.GetCount())), 1);
                    return;
				}
			}
		}
		public void HandleItemsChanged(ObjectList items)
		{
		}
		public void OnLoaded()
		{
		}
		/// <summary>
		/// Draws box tile 0, and tile 1 over it when checked, then the fixed StringTable.Text179
		/// label to its right; the box sits half a title-font line below y.
		/// </summary>
		public void DrawCheckbox(GuiPainter painter, int x, int y, int width, bool isChecked)
		{
			int frame = 0;
			CheckboxSprite.DrawTile(frame, x, y + Fonts.TitleFont.GetLineHeight() / 2, 0, painter);
			if (isChecked)
			{
				CheckboxSprite.DrawTile(1, x, y + Fonts.TitleFont.GetLineHeight() / 2, 0, painter);
			}
			Fonts.TitleFont.DrawText(painter, StringTable.Text179, (float)(x + CheckboxSprite.TileWidth + 5), (float)(y + CheckboxSprite.TileHeight / 2 - 2), 0);
		}
		/// <summary>
		/// Same fill as DrawAccentRect but 3 px wider on each side.
		/// </summary>
		public void DrawAccentEdge(GuiPainter painter, int x, int y, int width, int height)
		{
			painter.SetColor(16115642);
			painter.DrawSolidRect((float)(x - 3), (float)y, (float)(width + 6), (float)height);
		}
		/// <summary>
		/// Draws a left arrow from group leftIcon and a right arrow from group rightIcon, spacing
		/// apart; each index must be 0 or 1, because ListMenu.Icons has two groups.
		/// </summary>
		public void DrawBadgePair(GuiPainter painter, int offset, int x, int y, int spacing, int leftIcon, int rightIcon)
		{
			painter.DrawImageAt(ListMenu.Icons[leftIcon][2], (float)x, (float)y, 3);
			painter.DrawImageAt(ListMenu.Icons[rightIcon][3], (float)(x + spacing), (float)y, 3);
		}
		public void DrawTextLine(GuiPainter painter, string text, int x, int y, int anchor, bool bold)
		{
            if (!bold)
            {
				Fonts.Default.DrawText(painter, text, (float)x, (float)y, anchor);
			}
            else
            {
				Fonts.ValueFont.DrawText(painter, text, (float)x, (float)y, anchor);
			}
		}
		public int MeasureText(string text)
		{
			return Fonts.Default.MeasureWidth(text);
		}
		public void DrawAccentRect(GuiPainter painter, int x, int y, int width, int height)
		{
			painter.SetColor(16115642);
			painter.DrawSolidRect((float)x, (float)y, (float)width, (float)height);
		}
		/// <summary>
		/// Stretches the loading-screen image over the full screen width and view height.
		/// </summary>
		public void DrawFullBackdrop(GuiPainter painter)
		{
			painter.DrawTextureFlippedInt(loadingScreen, 0, 0, GameScreen.ScreenWidth, GameScreen.ViewHeight, 0);
		}
		public void DrawBackdrop(GuiPainter painter, int x, int y, int width, int height)
		{
			painter.DrawTextureFlippedInt(loadingScreen, x, y, width, height, 0);
		}
		/// <summary>
		/// Lays out the login panel and its six fields. The panel is 255 wide and centred. With
		/// extras shown, rows are 5 apart and the height is four field heights plus 25 plus half of
		/// reserveB, so fields 30 high and a reserveB of 40 give 165. Without extras, rows are 15
		/// apart and the height is 135.
		/// </summary>
		public void LayoutDialog(LoginScreen screen, int height)
		{
			screen.panelWidth = 255;
			int spacing = 15;
			if (screen.isShowingExtras)
			{
				spacing = 5;
				screen.panelHeight = screen.UserNameField.Height * 4 + spacing * 5 + ListMenu.reserveB / 2;
			}
			else
			{
				screen.panelHeight = 135;
			}
			// For the fixed 135 panel this gives (135 - 20) / 3 = 38.
			screen.lastInputX = (screen.panelHeight - 20) / 3;
			screen.lastInputY = 10;
			screen.panelY = height / 2 - screen.panelHeight / 2;
			screen.panelX = GameScreen.CenterX - screen.panelWidth / 2;
			int rowY = screen.panelY + spacing + 2;
			// Every field is 215 wide and starts 20 px inside the panel, since panelX + 255 - 215
			// - 20 = panelX + 20.
			screen.UserNameField.Width = screen.PasswordField.Width = screen.ConfirmField.Width = screen.ServerKeyField.Width = screen.HostField.Width = screen.PortField.Width = screen.panelWidth - 40;
			// Fields set together here share one row position: user name with host, and password
			// with port. Confirm and server key take rows three and four, and the toolbar sits 15
			// px above row three.
			screen.UserNameField.PosY = screen.HostField.PosY = rowY;
			screen.UserNameField.PosX = screen.ServerKeyField.PosX = screen.PasswordField.PosX = screen.ConfirmField.PosX = screen.HostField.PosX = (screen.PortField.PosX = screen.panelX + screen.panelWidth - screen.UserNameField.Width - 20);
			rowY += screen.UserNameField.Height + spacing;
			screen.PasswordField.PosY = screen.PortField.PosY = rowY;
			rowY += screen.UserNameField.Height + spacing;
			screen.ConfirmField.PosY = rowY;
			screen.toolbarY = rowY - 15;
			screen.toolbarX = screen.panelX + 20;
			rowY += screen.UserNameField.Height + spacing;
			screen.ServerKeyField.PosY = rowY;
		}
		/// <summary>
		/// Draws the four arrows 80 px from the centre; while its flag is 1, an arrow is drawn from
		/// the second group of ListMenu.Icons.
		/// </summary>
		public void DrawDpad(GuiPainter painter, int x, int y)
		{
			GameScreen.BeginCameraTransform(painter);
			painter.DrawImageAt(ListMenu.Icons[LeftPicked][2], (float)(x - 80), (float)y, 3);
			painter.DrawImageAt(ListMenu.Icons[RightPicked][3], (float)(x + 80), (float)y, 3);
			painter.DrawImageAt(ListMenu.Icons[UpPicked][0], (float)x, (float)(y - 80), 3);
			painter.DrawImageAt(ListMenu.Icons[DownPicked][1], (float)x, (float)(y + 80), 3);
		}
        /// <summary>
        /// Reads the d-pad for one call and returns an action code: 3 right, 1 left, 4 down or 2 up
        /// at release, 5 on each call while the centre is held, otherwise -1. The hit boxes are 80
        /// by 80, centred 80 px right of, left of, below and above (x, y), plus one on the centre.
        /// A new touch tests them in that order and consumes IsTouchBegan on a hit.
        /// </summary>
        public int HandleDpadPress(int x, int y)
        {
            if (GameScreen.IsTouchBegan)
            {
                if (GameScreen.PointInRectInt(x + 80 - 40, y - 40, 80, 80))
                {
					dpadActive = true;
					GameScreen.IsTouchBegan = false;
					RightPicked = 1;
				}
				else if (GameScreen.PointInRectInt(x - 80 - 40, y - 40, 80, 80))
				{
					dpadActive = true;
					GameScreen.IsTouchBegan = false;
					LeftPicked = 1;
				}
				else if (GameScreen.PointInRectInt(x - 40, y + 80 - 40, 80, 80))
				{
					dpadActive = true;
					GameScreen.IsTouchBegan = false;
					DownPicked = 1;
				}
				else if (GameScreen.PointInRectInt(x - 40, y - 80 - 40, 80, 80))
				{
					dpadActive = true;
					GameScreen.IsTouchBegan = false;
					UpPicked = 1;
				}
				else if (GameScreen.PointInRectInt(x - 40, y - 40, 80, 80))
				{
					dpadActive = true;
					GameScreen.IsTouchBegan = false;
					CenterPicked = 1;
				}
			}
			// While the touch is held, a direction flag is dropped as soon as the finger leaves
			// its box, so sliding off cancels it; the centre flag is not dropped this way and
			// keeps returning 5.
			if (dpadActive)
			{
				if (GameScreen.IsTouchActive)
				{
                    if (!GameScreen.PointInRectInt(x + 80 - 40, y - 40, 80, 80))
                    {
						RightPicked = 0;
					}
                    if (!GameScreen.PointInRectInt(x - 80 - 40, y - 40, 80, 80))
                    {
						LeftPicked = 0;
					}
                    if (!GameScreen.PointInRectInt(x - 40, y + 80 - 40, 80, 80))
                    {
						DownPicked = 0;
					}
                    if (!GameScreen.PointInRectInt(x - 40, y - 80 - 40, 80, 80))
                    {
						UpPicked = 0;
					}
					if (CenterPicked == 1)
					{
						return 5;
					}
				}
                // On release the d-pad goes inactive, and the first flag still set, in the order
                // right, left, down, up, decides the code. A centre release only clears its flag
                // and falls through to -1.
                if (GameScreen.IsDragging)
                {
					GameScreen.IsDragging = false;
					dpadActive = false;
                    if (RightPicked == 1)
                    {
						RightPicked = 0;
						return 3;
                    }
                    if (LeftPicked == 1)
                    {
						LeftPicked = 0;
						return 1;
                    }
                    if (DownPicked == 1)
                    {
						DownPicked = 0;
						return 4;
                    }
                    if (UpPicked == 1)
                    {
						UpPicked = 0;
						return 2;
                    }
                    if (CenterPicked == 1)
                    {
						CenterPicked = 0;
					}
				}
			}
			return -1;
		}
        public void OnSelectionChanged(int index)
        {
		}
        /// <summary>
        /// Fills MahjongTable's four seat anchor tables, index 0 at the top, 1 left, 2 bottom and 3
        /// right, from the screen size, the LobbyScreen slot size and MahjongTable.origin. Origin,
        /// and the Combo and TopBarHeight values from RecalculateLayout, need to be current before
        /// this runs.
        /// </summary>
        public void BuildHudLayout()
        {
			int screenHeight = GameScreen.ScreenHeight;
			MahjongTable.spawnPoints = new GridPoint[]
			{
				new GridPoint(GameScreen.CenterX + 5, 5, Fonts.arq),
				new GridPoint(5, screenHeight / 2, Fonts.arq),
				new GridPoint(GameScreen.CenterX + 5, screenHeight - 50, Fonts.arq),
				new GridPoint(GameScreen.ScreenWidth - 5, screenHeight / 2, Fonts.arr)
			};
			MahjongTable.seatTrays = new GridPoint[]
			{
				new GridPoint(GameScreen.CenterX, 2, 3),
				new GridPoint(10, screenHeight / 2, GuiPainter.AlignLeft | GuiPainter.AlignTop),
				new GridPoint(GameScreen.CenterX - 10, screenHeight - 75 - BaseScreen.TopBarHeight, 3),
				new GridPoint(GameScreen.ScreenWidth - 60, screenHeight / 2, 3)
			};
			// The board height leaves Controller.Combo free at the bottom, or 24 when Combo is 0:
			// a 480 screen with Combo 0 gives 456, so the side seats sit at y 228.
			int boardHeight = GameScreen.ScreenHeight - ((Controller.Combo != 0) ? Controller.Combo : 24);
			MahjongTable.discardAnchors = new GridPoint[]
			{
				new GridPoint(GameScreen.CenterX, LobbyScreen.SlotHeight / 2, 0),
				new GridPoint(LobbyScreen.SlotWidth, boardHeight / 2, 0),
				new GridPoint(GameScreen.CenterX, MahjongTable.origin.Y - LobbyScreen.SlotHeight / 3, 0),
				new GridPoint(GameScreen.ScreenWidth - LobbyScreen.SlotWidth, boardHeight / 2, 0)
			};
			MahjongTable.meldAnchors = new GridPoint[]
			{
				new GridPoint(GameScreen.CenterX, 0, 0),
				new GridPoint(LobbyScreen.SlotWidth / 2, boardHeight / 2, 0),
				new GridPoint(GameScreen.CenterX, MahjongTable.origin.Y - LobbyScreen.SlotHeight / 6, 0),
				new GridPoint(GameScreen.ScreenWidth - LobbyScreen.SlotWidth / 2, boardHeight / 2, 0)
			};
			MahjongTable.seatAnchors = new GridPoint[]
			{
				new GridPoint(GameScreen.CenterX, LobbyScreen.SlotHeight + 2, Fonts.ars),
				new GridPoint(LobbyScreen.SlotWidth + LobbyScreen.SlotWidth / 2 + 5, boardHeight / 2 - 10, Fonts.arq),
				new GridPoint(GameScreen.CenterX, MahjongTable.origin.Y - LobbyScreen.SlotHeight / 3 - LobbyScreen.SlotHeight / 2 - Fonts.FontRenderer.GetLineHeight() - 1, Fonts.ars),
				new GridPoint(GameScreen.ScreenWidth - LobbyScreen.SlotWidth / 2 - LobbyScreen.SlotWidth - 5, boardHeight / 2 - 10, Fonts.arr)
			};
		}
		public int GetPanelHeight()
		{
			return 120;
		}
		public void ApplyLanguage(int language)
		{
			StringTable.ApplyPresetFields(language);
		}
		/// <summary>
		/// Maps the code GameState.iqs gives for a map position to a display string. -1 gives
		/// Text081, each listed code its own string, any other negative down to -125 gives Text080,
		/// and every other code gives null. Code 77 depends on GameScreen.PanelWidth: ValueSetB[2]
		/// when it is 0, otherwise ValueSetB[0]. TryOpenPopup treats null as nothing to list at
		/// that position.
		/// </summary>
		public string GetStatusText(int x, int y)
		{
			int number = GameState.iqs(x, y);
			switch (number)
			{
				case -1:
					return StringTable.Text081;
				case 0:
				case 1:
				case 2:
				case 3:
				case 4:
				case 5:
				case 6:
				case 7:
				case 8:
				case 11:
				case 12:
					return TextStandard;
				case 9:
					return TextHidden;
				case 13:
					return TextBlocked;
				case 14:
					return TextPlaced;
				case 15:
					return TextRecovered;
				case 16:
					return TextLocked;
				case 17:
					return TextDelayed;
				case 18:
					return TextTrapped;
				case 21:
					return TextReserved;
				case 24:
					return TextFlooded;
				case 25:
					return TextBurning;
				case 27:
				case 56:
					return StringTable.Text080;
				case 28:
					return TextExpired;
				case 29:
					return StringTable.Text080;
				case 53:
					return TextWatched;
				case 54:
					return TextCharged;
				case 55:
					return TextWantedLabel;
				case 52:
				case 57:
				case 59:
				case 62:
				case 64:
				case 99:
				case 113:
				case 117:
					return TextUnavailable;
				case 58:
				case 63:
					return TextDefeated;
				case 68:
				case 69:
				case 70:
					return TextRestricted;
				case 71:
					return TextPending;
				case 72:
					return StringTable.ValueSetB[0];
				case 73:
					return StringTable.ValueSetB[1];
				case 76:
					return StringTable.ValueSetB[2];
				case 77:
					if (GameScreen.PanelWidth == 0)
					{
						return StringTable.ValueSetB[2];
					}
					return StringTable.ValueSetB[0];
				case 78:
					return TextChanged;
				case 83:
					return StringTable.Text080;
				case 84:
					return TextPrivate;
				case 85:
					return TextShared;
				case 86:
					return TextLinked;
				case 87:
					return TextPaused;
				case 89:
					return TextRecent;
				case 93:
					return TextSecured;
				case 107:
					return TextFinal;
				case 108:
				case 109:
					return TextAlertWarning;
			}
			if (number >= -125 && number < 0)
			{
				return StringTable.Text080;
			}
			return null;
		}
		/// <summary>
		/// Handles a tap at (x, y). It collects nearby walkers of other teams as labelled entries,
		/// adds a marker entry when the tapped map position or a neighbour has a status text, then
		/// acts on what it found. It returns true after running a lone entity's action, after
		/// resetting the selection when nothing was hit, or after opening FormationEditor's arrange
		/// mode. It returns false for coordinates at 0 or below, taps out of reach, or a marker
		/// that is the only entry.
		/// </summary>
		public bool TryOpenPopup(int x, int y)
		{
			if (x > 0 && y > 0)
			{
                // A tap counts only within 300 units of the player in the town scene and 35 units
                // elsewhere.
                if (TrigMath.Distance(x, y, GameBootstrap.Connection.X, GameBootstrap.Connection.Y) <= ((GameScreen.CurrentScene == TownScreen.Instance) ? 300 : 35))
                {
					bool found = false;
					ObjectList points = new ObjectList();
					ObjectList items = new ObjectList();
					for (int i = 0; i < GameState.imz.GetCount(); i++)
					{
						Walker player = (Walker)GameState.imz.GetAt(i);
						// Only walkers of another team whose Direction is not 4 are considered.
						if (player.Team != GameBootstrap.Connection.Team && player.Direction != 4 && ((player.Team == GameBootstrap.Connection.Team && GameScreen.CurrentScene != TownScreen.Instance) || player.Team != GameBootstrap.Connection.Team))
						{
							// A walker is hit when it is at most 20 units to either side of the
							// tap and 1 to 29 units below it.
							if (TrigMath.Abs(player.X - x) <= 20 && player.Y - y < 30 && player.Y - y > 0)
							{
								// GameState.inh is left pointing at the last walker hit, and a
								// walker with Direction 0 also becomes MainScene.iyh.
								GameState.inh = player;
								if (player.Direction == 0)
								{
									MainScene.iyh = (Actor)(object)player;
								}
								found = true;
								string text = GameState.inh.Label;
								if (GameState.inh.Direction == 2)
								{
									text = "...";
								}
								// Labels over 8 characters are cut to 8 plus "..", so a
								// 9-character name shows its first 8 followed by ".."; a Direction
								// 2 walker shows "..." instead of its name.
								if (text.Length > 8)
								{
									text = text.Substring(0, 8) + "..";
								}
								// Collection stops at six entries, or at the first hit while the
								// town scene is being dragged; the hit that triggers the stop is
								// not added.
								if (items.GetCount() >= 6 || (GameScreen.CurrentScene == TownScreen.Instance && (GameScreen.CurrentScene != TownScreen.Instance || TownScreen.isDragging)))
								{
									break;
								}
								// Each listed walker is paused and gets a screen point, offset by
								// the camera view and TopOffset, whose Z holds its Team, so points
								// stays index-aligned with the entity entries.
								GameState.inh.IsPaused = true;
								GridPoint point = new GridPoint((int)(GameState.inh.X - CameraViewport.GetShared().ViewX - GameScreen.TopOffset), (int)(GameState.inh.Y - CameraViewport.GetShared().ViewY - GameScreen.TopOffset), GameState.inh.Team);
								points.Add(point);
								items.Add(new HudRenderer.EntityLabelItem(text, new HudRenderer.EntityClickAction(GameState.inh), GameState.inh));
							}
						}
					}
					// The status text is looked up at GameState.inp, then 24 units to the left and
					// right, then 24 up and down, stopping at the first non-null answer.
					string tileText = this.GetStatusText((int)GameState.inp.X, (int)GameState.inp.Y);
					if (tileText == null)
					{
						tileText = this.GetStatusText((int)(GameState.inp.X - 24f), (int)GameState.inp.Y);
					}
					if (tileText == null)
					{
						tileText = this.GetStatusText((int)(GameState.inp.X + 24f), (int)GameState.inp.Y);
					}
					if (tileText == null)
					{
						tileText = this.GetStatusText((int)GameState.inp.X, (int)(GameState.inp.Y - 24f));
					}
					if (tileText == null)
					{
						tileText = this.GetStatusText((int)GameState.inp.X, (int)(GameState.inp.Y + 24f));
					}
					// With a status text, a marker entry is added after the entities, so items can
					// hold one more entry than points; if the marker is the only entry, the method
					// returns false.
					if (tileText != null)
					{
						found = true;
						items.Add(new HudRenderer.MarkerItem(tileText, new HudRenderer.NeighborCheckAction()));
						if (items.GetCount() == 1)
						{
							return false;
						}
					}
					else if (items.GetCount() == 1 && points.GetCount() > 0)
					{
                        ((DrawCommand)items.GetAt(0)).Callback.Execute();
						// A single entity entry with no marker runs its action at once instead of
						// opening a list, then unpauses the actor found from the team stored in
						// the point's Z.
						Actor actor = GameState.ird(((GridPoint)points.GetAt(0)).Z);
						if (actor != null)
						{
							actor.IsPaused = false;
						}
						return true;
					}
					// Nothing was hit: Connection.State2 becomes -5, iol becomes false and
					// ScreenLimits.iqv runs.
					if (items.GetCount() == 0)
					{
						GameBootstrap.Connection.State2 = -5;
						GameState.iol = false;
						GameScreen.ScreenLimits.iqv();
						return true;
					}
					if (found)
					{
						// For a list, a hidden "..." pickup at the tap's screen position becomes
						// the pending selection, the entity list is refreshed through iqp and the
						// counters are reset before arrange mode opens with the collected entries
						// and points.
						FormationEditor.pendingSelection = new Pickup("...", (int)(GameState.inp.X - CameraViewport.GetShared().ViewX), (int)(GameState.inp.Y - CameraViewport.GetShared().ViewY));
						FormationEditor.pendingSelection.HideFlag = 1;
						GameState.Entities = GameState.iqp(GameState.Entities);
						GameState.iol = true;
						GameState.ipl = 0;
						GameState.iom = -1;
                        (FormationEditor.GetInstance()).EnterArrangeMode(items, points);
						return true;
					}
					GameState.iol = false;
				}
			}
			return false;
		}
        public void OnCreated()
        {
		}
        /// <summary>
        /// Draws the top bar from left to right, with every icon on the baseline 18 +
        /// GameScreen.HintAlpha. When saving is allowed, a scene tab sits at the left and
        /// leftOffset becomes 70 in MainScene and 50 elsewhere, moving the menu and settings
        /// buttons right. In the town scene, four header icons spaced by tile width plus 5 replace
        /// the tab, and they are hidden while trade is open.
        /// </summary>
        public void DrawTopBar(GuiPainter painter)
        {
            GameScreen.BeginCameraTransform(painter);
            painter.SetColor(0);
			int leftOffset = 0;
			if (GameScreen.CanSave())
			{
				if (GameScreen.CurrentScene == (MainScene.Instance))
				{
					leftOffset = 70;
					painter.DrawImageAt(ModeTabTextures[modeTabState], 33f, (float)(18 + GameScreen.HintAlpha), 3);
				}
				else if (GameScreen.CurrentScene != MatchBoard.GetInstance3() && GameScreen.CurrentScene != BoardScreen.Instance())
				{
					leftOffset = 50;
					if (GameScreen.CurrentScene == (TownScreen.GetInstance()))
					{
						if (!TownScreen.GetInstance().isTradeOpen)
						{
							int spacing = 5;
							painter.DrawImageAt(HeaderIconA, 23f, (float)(18 + GameScreen.HintAlpha), 3);
							painter.DrawImageAt(HeaderIconB, (float)(23 + HeaderIconA.TileWidth() + spacing), (float)(18 + GameScreen.HintAlpha), 3);
							painter.DrawImageAt(HeaderIconC, (float)(23 + (HeaderIconA.TileWidth() + spacing) * 2), (float)(18 + GameScreen.HintAlpha), 3);
							painter.DrawImageAt(TownScreen.timeSprite, (float)(23 + (HeaderIconA.TileWidth() + spacing) * 3), (float)(18 + GameScreen.HintAlpha), 3);
						}
					}
					else
					{
						painter.DrawImageAt(TabTextures[modeTabState], 23f, (float)(18 + GameScreen.HintAlpha), 3);
					}
				}
				else
				{
					leftOffset = 50;
					painter.DrawImageAt(TabTexturesAlternate[modeTabState], 23f, (float)(18 + GameScreen.HintAlpha), 3);
				}
				// In the EffectManager scene, locked widgets are laid out after the tab, 8 px
				// apart, and the positions written back to each slot are the ones UpdateTopBar
				// tests; an exception quietly ends the whole loop.
				if (GameScreen.CurrentScene == (EffectManager.jyz()))
				{
					try
					{
						int shown = 0;
						for (int j = 0; j < HudRenderer.WidgetList.GetCount(); j++)
						{
							ItemSlot slot = (ItemSlot)HudRenderer.WidgetList.GetAt(j);
							if (slot.IsLocked)
							{
								slot.X = 23 - HudRenderer.TabTextures[modeTabState].TileWidth() / 2 + HudRenderer.TabTextures[modeTabState].TileWidth() + 5 + (slot.LoadImage(slot.Index).TileWidth() + 8) * shown;
								slot.Y = 18 - HudRenderer.TabTextures[modeTabState].TileHeight() / 2 + GameScreen.HintAlpha + 3;
								painter.DrawImageAt(slot.LoadImage(slot.Index), (float)slot.X, (float)slot.Y, 0);
								shown++;
							}
						}
					}
					catch
					{
					}
				}
				if (HudRenderer.SpeakerIcons != null)
					painter.DrawImageAt(HudRenderer.SpeakerIcons[this.speakerState], (float)(GameScreen.ScreenWidth / 2), (float)(18 + GameScreen.HintAlpha), 3);
			}
			// The menu button needs both CanOpenMenu and CanOpenShop; a badge is added at its
			// lower right when the Hud flag jvl or jvm is set.
			if (GameScreen.CanOpenMenu() && GameScreen.CanOpenShop())
			{
				painter.DrawImageAt(HudRenderer.TopBarIcons[this.menuButtonState], (float)(leftOffset + HudRenderer.TopBarIcons[0].TileWidth() / 2), (float)(18 + GameScreen.HintAlpha), 3);
                if (App.Dialogs.Hud.jwj().jvl || App.Dialogs.Hud.jwj().jvm)
                {
					painter.DrawImageAt(NotifyBadgeTexture, (float)(leftOffset + HudRenderer.TopBarIcons[0].TileWidth() / 2 + HudRenderer.TopBarIcons[this.menuButtonState].TileWidth() / 2 - 3), (float)(18 + GameScreen.HintAlpha + HudRenderer.TopBarIcons[this.menuButtonState].TileHeight() / 2 - 3), 3);
				}
			}
			// In map 25, widgets flagged IsVisible are listed; elsewhere, those flagged
			// IsSelected. Outside map 25 the row always leaves room for the side button, shown or
			// not. An exception skips only the slot that raised it.
			if (GameScreen.CanOpenShop())
			{
				BaseScreen.IconStrip.DrawTile(this.settingsButtonState, leftOffset + HudRenderer.TopBarIcons[0].TileWidth() + 23, 18 + GameScreen.HintAlpha, 3, painter);
				int shown = 0;
				for (int k = 0; k < HudRenderer.WidgetList.GetCount(); k++)
				{
					ItemSlot slot = (ItemSlot)HudRenderer.WidgetList.GetAt(k);
					try
					{
						if (GameState.MapId == 25)
						{
							if (slot.IsVisible)
							{
								slot.X = leftOffset + (23 - HudRenderer.TopBarIcons[0].TileWidth() / 2) + HudRenderer.TopBarIcons[0].TileWidth() * 2 + (ChoiceDialog.GetInstance().IsOpen ? (HudRenderer.TopBarIcons[0].TileWidth() + 4) : 0) + 8 + (slot.LoadImage(slot.Index).TileWidth() + 8) * shown;
								slot.Y = 18 - HudRenderer.TopBarIcons[0].TileHeight() / 2 + GameScreen.HintAlpha;
								painter.DrawImageAt(slot.LoadImage(slot.Index), (float)slot.X, (float)slot.Y, 0);
								shown++;
							}
						}
						else if (slot.IsSelected)
						{
							slot.X = leftOffset + (23 - HudRenderer.TopBarIcons[0].TileWidth() / 2) + HudRenderer.TopBarIcons[0].TileWidth() * 2 + (HudRenderer.TopBarIcons[0].TileWidth() + 4) + 8 + (slot.LoadImage(slot.Index).TileWidth() + 8) * shown;
							slot.Y = 18 - HudRenderer.TopBarIcons[0].TileHeight() / 2 + GameScreen.HintAlpha;
							painter.DrawImageAt(slot.LoadImage(slot.Index), (float)slot.X, (float)slot.Y, 0);
							shown++;
						}
					}
					catch
					{
					}
				}
				// Quick icons appear in a row below the bar. Icon 0 is the settings strip, whose
				// sheet is built anew on each draw; the others use the top half of the fourth
				// image Constants.ghz returns for each entry of Constants.ghv.
				if (this.showQuickIcons)
				{
					for (int index = 0; index < Constants.ghv.Length; index++)
					{
						TileSheet sheet;
						if (index == 0)
						{
							sheet = new TileSheet(TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/castle_config_topRightIcon.png"), 32, 23);
						}
						else
						{
							TextureImage icon = Constants.ghz(Constants.ghv[index])[3];
							sheet = new TileSheet(icon, icon.TileWidth(), icon.TileHeight() / 2);
						}
						sheet.DrawTile(0, leftOffset + HudRenderer.TopBarIcons[0].TileWidth() + 23 + index * (sheet.TileWidth + 5), 18 + GameScreen.HintAlpha + HudRenderer.TopBarIcons[0].TileHeight() + 5, 3, painter);
					}
				}
				// The side button shows while ChoiceDialog is open, with a badge added when the
				// dialog's isClosed flag is set.
				if (ChoiceDialog.GetInstance().IsOpen)
				{
					painter.DrawImageAt(HudRenderer.SideIcons[this.sideButtonState], (float)(leftOffset + HudRenderer.TopBarIcons[0].TileWidth() + 23 + BaseScreen.IconStrip.TileWidth + 5), (float)(18 + GameScreen.HintAlpha), 3);
					if (ChoiceDialog.GetInstance().isClosed)
					{
						painter.DrawImageAt(HudRenderer.NotifyBadgeTexture, (float)(leftOffset + HudRenderer.TopBarIcons[0].TileWidth() + 23 + BaseScreen.IconStrip.TileWidth + HudRenderer.SideIcons[0].TileWidth() - 10), (float)(18 + GameScreen.HintAlpha + HudRenderer.TopBarIcons[this.menuButtonState].TileHeight() / 2 - 3), 3);
					}
				}
				// The board button is hidden while ReelGame is ready, in the play, battle and
				// fortune-wheel scenes, and while DragBoard is the overlay.
				if (!ReelGame.isReady && GameScreen.CurrentScene != PlayScreen.Instance && (GameScreen.OverlayScreen == null || GameScreen.OverlayScreen != DragBoard.GetInstance()) && GameScreen.CurrentScene != BattleScreen.GetInstance() && GameScreen.CurrentScene != FortuneWheelScreen.Get())
				{
					painter.DrawImageAt(DragBoard.GetInstance().ItemSprites[this.boardButtonState], (float)(GameScreen.ScreenWidth - DragBoard.GetInstance().ItemSprites[0].TileWidth() / 2 + 2), (float)(22 + GameScreen.HintAlpha + DragBoard.GetInstance().ItemSprites[0].TileHeight() / 2), 3);
				}
			}
        }
        /// <summary>
        /// Handles touches on the top bar in three phases, then moves the ChoiceDialog countdown
        /// on. The leftOffset here must match DrawTopBar: 70 in MainScene, 50 in other scenes when
        /// saving is allowed, otherwise 0.
        /// </summary>
        public void UpdateTopBar()
        {
			int leftOffset = 0;
			if (GameScreen.CanSave())
			{
				if (GameScreen.CurrentScene == (MainScene.Instance))
				{
					leftOffset = 70;
				}
				else
				{
					leftOffset = 50;
				}
			}
			// A new touch is consumed first. The controls are then tried in the order scene tab,
			// menu, settings, side, board, quick icons, speaker, and the first hit sets its state;
			// the tab cannot be tapped in the town scene.
			if (GameScreen.IsTouchBegan)
			{
                topBarPressed = true;
				GameScreen.IsTouchBegan = false;
				if (GameScreen.CanSave() && GameScreen.CurrentScene != TownScreen.GetInstance() && ((GameScreen.CurrentScene == MainScene.Instance && GameScreen.PointInRectInt(0, 0, HudRenderer.ModeTabTextures[0].TileWidth(), 35 + GameScreen.HintAlpha)) || (GameScreen.CurrentScene != MainScene.Instance && GameScreen.PointInRectInt(0, 0, HudRenderer.TabTextures[0].TileWidth(), 35 + GameScreen.HintAlpha))))
				{
					this.modeTabState = 1;
					if (EventBus.gie)
					{
						EventBus.gie = false;
					}
				}
				else if (GameScreen.CanOpenMenu() && GameScreen.PointInRectInt(leftOffset - 5, 0, 40, 35 + GameScreen.HintAlpha))
				{
					this.menuButtonState = 1;
				}
				else if (GameScreen.CanOpenShop() && GameScreen.PointInRectInt(leftOffset + HudRenderer.TopBarIcons[0].TileWidth() + 3, 0, 39, 35 + GameScreen.HintAlpha))
				{
					this.settingsButtonState = 1;
					// The press time starts the long-press check made while the touch is held.
					this.settingsPressTime = GameScreen.GetTicks();
				}
				else if (GameScreen.CanOpenShop() && GameScreen.PointInRectInt(leftOffset + HudRenderer.TopBarIcons[0].TileWidth() + 10 + BaseScreen.IconStrip.TileWidth, 0, 39, 35 + GameScreen.HintAlpha) && ChoiceDialog.GetInstance().IsOpen)
				{
					this.sideButtonState = 1;
				}
				else if (GameScreen.CanOpenShop() && !ReelGame.isReady && GameScreen.CurrentScene != PlayScreen.Instance && GameScreen.CurrentScene != BattleScreen.GetInstance() && GameScreen.CurrentScene != FortuneWheelScreen.Get() && (GameScreen.OverlayScreen == null || GameScreen.OverlayScreen != DragBoard.Current) && GameScreen.PointInRectInt(GameScreen.ScreenWidth - DragBoard.GetInstance().ItemSprites[0].TileWidth() + 2, 22 + GameScreen.HintAlpha, DragBoard.GetInstance().ItemSprites[0].TileWidth(), DragBoard.GetInstance().ItemSprites[0].TileHeight()))
				{
					this.boardButtonState = 1;
				}
				else if (this.showQuickIcons)
				{
					for (int i = 0; i < Constants.ghv.Length; i++)
					{
						TextureImage icon;
						if (i == 0)
						{
							icon = BaseScreen.IconStrip.Tiles[0];
						}
						else
						{
							icon = Constants.ghz(Constants.ghv[i])[3];
						}
						if (GameScreen.PointInRectInt(leftOffset + HudRenderer.TopBarIcons[0].TileWidth() + 23 + i * (icon.TileWidth() + 5) - icon.TileWidth() / 2, 18 + GameScreen.HintAlpha + HudRenderer.TopBarIcons[0].TileHeight() + 5 - icon.TileHeight() / 2, icon.TileWidth(), icon.TileHeight()))
						{
							// Tapping a quick icon runs Constants.ghx for its entry and closes the
							// row.
							Constants.ghx(Constants.ghv[i]);
							this.showQuickIcons = false;
						}
					}
				}
				else if (GameScreen.CanSave() && HudRenderer.SpeakerIcons != null && GameScreen.PointInRectInt(GameScreen.ScreenWidth / 2 - HudRenderer.SpeakerIcons[0].TileWidth() / 2, 0, HudRenderer.SpeakerIcons[0].TileWidth(), 35 + GameScreen.HintAlpha))
				{
					this.speakerState = 1;
				}
				else
				{
					if (GameScreen.CurrentScene == (TownScreen.GetInstance()))
					{
						this.topBarPressed = true;
					}
					else
					{
						this.topBarPressed = false;
					}
					// A touch that hit no control is handed back by setting IsTouchBegan again, so
					// later handlers still see it; in the town scene topBarPressed stays set, so
					// the header icons can take it below.
					GameScreen.IsTouchBegan = true;
				}
				// Every widget slot under the touch sends its Id through PacketSender4, using the
				// same visibility rule as DrawTopBar for the current scene; this runs for every
				// new touch, whether or not a control was hit.
				for (int j = 0; j < HudRenderer.WidgetList.GetCount(); j++)
				{
					ItemSlot slot = (ItemSlot)HudRenderer.WidgetList.GetAt(j);
					if (GameScreen.IsPointInRectInt(slot.X, slot.Y, slot.Width, slot.Height))
					{
						if (GameScreen.CurrentScene == (EffectManager.jyz()))
						{
							if (slot.IsLocked)
							{
								PacketSender4.GetInstance().SendIntY(slot.Id);
							}
						}
						else if (GameState.MapId == 25)
						{
							if (slot.IsVisible)
							{
								PacketSender4.GetInstance().SendIntY(slot.Id);
							}
						}
						else if (slot.IsSelected)
						{
							PacketSender4.GetInstance().SendIntY(slot.Id);
						}
					}
				}
			}
			if (this.topBarPressed)
			{
				// Town header icons are hit-tested at 23 - w/2 + (w + 5) * i for icon width w,
				// matching their drawn centres, so with w = 30 the boxes start at 8, 43, 78 and
				// 113. Each hit runs its command and sets IsDragging, which the release step
				// below, reached in this same call, clears again.
				if (GameScreen.IsTouchBegan && GameScreen.CurrentScene == (TownScreen.GetInstance()))
				{
					int spacing = 5;
					this.topBarPressed = false;
					if (GameScreen.PointInRectInt(23 - HudRenderer.HeaderIconA.TileWidth() / 2, 18 + GameScreen.HintAlpha - HudRenderer.HeaderIconA.TileHeight() / 2, HudRenderer.HeaderIconA.TileWidth(), HudRenderer.HeaderIconA.TileHeight()))
					{
						// The first icon acts only when the player's team equals
						// TownScreen.activeCityId, and it also resets every button state.
						if (GameBootstrap.Connection.Team == TownScreen.activeCityId)
						{
							new DrawCommand(StringTable.Text023, 0, (Controller)TownScreen.GetInstance()).Invoke();
							this.speakerState = 0;
							this.modeTabState = 0;
							this.menuButtonState = 0;
							this.sideButtonState = 0;
							this.boardButtonState = 0;
							GameScreen.IsTouchBegan = false;
							GameScreen.IsDragging = true;
							GameScreen.IsTouchActive = false;
						}
					}
					else if (GameScreen.PointInRectInt(23 + spacing + HudRenderer.HeaderIconA.TileWidth() / 2, 18 + GameScreen.HintAlpha - HudRenderer.HeaderIconA.TileHeight() / 2, HudRenderer.HeaderIconA.TileWidth(), HudRenderer.HeaderIconA.TileHeight()))
					{
						new DrawCommand(StringTable.Text331, new TownScreen.ServiceAllAction()).Invoke();
						GameScreen.IsTouchBegan = false;
						GameScreen.IsDragging = true;
						GameScreen.IsTouchActive = false;
					}
					else if (GameScreen.PointInRectInt(23 + spacing * 2 + HudRenderer.HeaderIconA.TileWidth() * 3 / 2, 18 + GameScreen.HintAlpha - HudRenderer.HeaderIconA.TileHeight() / 2, HudRenderer.HeaderIconA.TileWidth(), HudRenderer.HeaderIconA.TileHeight()))
					{
						new TownScreen.TradeCommand(StringTable.Text582, new TownScreen.OpenTradeAction()).Invoke();
						GameScreen.IsTouchBegan = false;
						GameScreen.IsDragging = true;
						GameScreen.IsTouchActive = false;
					}
					else if (GameScreen.PointInRectInt(23 + spacing * 3 + HudRenderer.HeaderIconA.TileWidth() * 5 / 2, 18 + GameScreen.HintAlpha - HudRenderer.HeaderIconA.TileHeight() / 2, HudRenderer.HeaderIconA.TileWidth(), HudRenderer.HeaderIconA.TileHeight()))
					{
						new DrawCommand(StringTable.EventTitle, 17, (Controller)TownScreen.GetInstance()).Invoke();
						GameScreen.IsTouchBegan = false;
						GameScreen.IsDragging = true;
						GameScreen.IsTouchActive = false;
					}
				}
				// While the touch is held, a pressed control the finger has left goes back to 0.
				// Outside the town scene the menu, settings and side checks form one chain, so
				// only the first that applies runs in a call.
				if (GameScreen.IsTouchActive)
				{
					if (this.speakerState == 1 && !GameScreen.PointInRectInt(GameScreen.ScreenWidth / 2 - HudRenderer.SpeakerIcons[0].TileWidth() / 2, 0, HudRenderer.SpeakerIcons[0].TileWidth(), 35 + GameScreen.HintAlpha))
					{
						this.speakerState = 0;
					}
					if (GameScreen.CurrentScene != (TownScreen.GetInstance()))
					{
						if (this.modeTabState == 1 && GameScreen.CurrentScene != MainScene.Instance && !GameScreen.PointInRectInt(0, 0, HudRenderer.TabTextures[0].TileWidth(), 35 + GameScreen.HintAlpha))
						{
							this.modeTabState = 0;
						}
						if (this.modeTabState == 1 && GameScreen.CurrentScene == (MainScene.Instance) && !GameScreen.PointInRectInt(0, 0, HudRenderer.ModeTabTextures[0].TileWidth(), 35 + GameScreen.HintAlpha))
						{
							this.modeTabState = 0;
						}
						else if (this.menuButtonState == 1 && !GameScreen.PointInRectInt(leftOffset - 5, 0, 40, 35 + GameScreen.HintAlpha))
						{
							this.menuButtonState = 0;
						}
						else if (this.settingsButtonState == 1 && !GameScreen.PointInRectInt(leftOffset + HudRenderer.TopBarIcons[0].TileWidth() + 3, 0, 39, 35 + GameScreen.HintAlpha))
						{
							this.settingsButtonState = 0;
						}
						else if (this.sideButtonState == 1 && !GameScreen.PointInRectInt(leftOffset + HudRenderer.TopBarIcons[0].TileWidth() + 10 + BaseScreen.IconStrip.TileWidth, 0, 39, 35 + GameScreen.HintAlpha) && ChoiceDialog.GetInstance().IsOpen)
						{
							this.sideButtonState = 0;
						}
						// Holding the settings button inside its box for more than 1000 GetTicks
						// units opens the quick icons, resets the button so its release does
						// nothing, and clears the held key; at any other moment of a held touch
						// the quick icons are hidden.
						if (this.settingsButtonState == 1 && GameScreen.PointInRectInt(leftOffset + HudRenderer.TopBarIcons[0].TileWidth() + 3, 0, 39, 35 + GameScreen.HintAlpha))
						{
							if (GameScreen.GetTicks() - this.settingsPressTime > 1000L)
							{
								this.showQuickIcons = true;
								this.settingsButtonState = 0;
								GameScreen.ClearKeyHeld();
							}
						}
						else
						{
							this.showQuickIcons = false;
						}
					}
				}
				// At release the speaker is checked on its own; then, outside the town scene, only
				// the first control still pressed acts, in the order tab, menu, settings, side,
				// board. A control the finger slid off was already reset and does nothing.
				if (GameScreen.IsDragging)
				{
					GameScreen.IsDragging = false;
					this.topBarPressed = false;
					if (this.speakerState == 1)
					{
						this.speakerState = 0;
						SessionManager.mta().mtb();
					}
					if (GameScreen.CurrentScene != (TownScreen.GetInstance()))
					{
						if (this.modeTabState == 1)
						{
							this.modeTabState = 0;
							GameScreen.CurrentScene.OnIndexReset();
						}
						else if (this.menuButtonState == 1)
						{
							this.menuButtonState = 0;
							App.Dialogs.Hud.jwj().Show();
						}
						else if (this.settingsButtonState == 1)
						{
							this.settingsButtonState = 0;
							EventBus.gio().gim();
							this.showQuickIcons = false;
						}
						else if (this.sideButtonState == 1)
						{
							this.sideButtonState = 0;
							PacketSender4.GetInstance().SendEmptyTf();
						}
						else if (this.boardButtonState == 1)
						{
							this.boardButtonState = 0;
							MainScene.jaw().jbf(GameScreen.ScreenWidth - DragBoard.GetInstance().ItemSprites[0].TileWidth() + 2, 22 + GameScreen.HintAlpha);
						}
					}
				}
			}
			// Runs whether or not there was a touch: GameScreen.DecrementOnSecond lowers the
			// dialog's TargetIndex, and the dialog closes once that reaches 0 or below.
			if (ChoiceDialog.GetInstance().IsOpen)
			{
				GameScreen.DecrementOnSecond(ref ChoiceDialog.GetInstance().TargetIndex);
				if (ChoiceDialog.GetInstance().TargetIndex <= 0)
				{
					ChoiceDialog.GetInstance().IsOpen = false;
				}
			}
		}
        /// <summary>
        /// Tracks presses on the bottom command buttons. A new touch on a non-null command, found
        /// with GameScreen.Backdrop's HitTestMenu, consumes IsTouchBegan and sets that slot's
        /// HoldFrames to 4, which DrawMenuItems turns into image 4 / 3 = 1. While the touch is
        /// held, every hold counter whose button is no longer under the finger drops to 0. No
        /// command is invoked here.
        /// </summary>
        public void HandleMenuClick(DrawCommand first, DrawCommand second, DrawCommand third, DrawCommand fourth)
        {
            if (GameScreen.IsTouchBegan)
            {
				switch (GameScreen.Backdrop.HitTestMenu(first, second, third, fourth))
				{
					case 0:
						if (first == null)
						{
							break;
						}
						GameScreen.IsTouchBegan = false;
						Controller.HoldFrames0 = 4;
						this.menuPressed = true;
						break;
					case 1:
						if (second == null)
						{
							break;
						}
						GameScreen.IsTouchBegan = false;
						Controller.HoldFrames1 = 4;
						this.menuPressed = true;
						break;
					case 2:
						if (third == null)
						{
							break;
						}
						GameScreen.IsTouchBegan = false;
						Controller.HoldFrames2 = 4;
						this.menuPressed = true;
						break;
					case 3:
						if (fourth == null)
						{
							break;
						}
						GameScreen.IsTouchBegan = false;
						Controller.HoldFrames3 = 4;
						this.menuPressed = true;
						break;
				}
			}
			if (this.menuPressed && GameScreen.IsTouchActive)
			{
				int hit = this.HitTestMenu(first, second, third, fourth);
				if (Controller.HoldFrames0 != 0 && hit != 0)
				{
					Controller.HoldFrames0 = 0;
				}
				if (Controller.HoldFrames1 != 0 && hit != 1)
				{
					Controller.HoldFrames1 = 0;
				}
				if (Controller.HoldFrames2 != 0 && hit != 2)
				{
					Controller.HoldFrames2 = 0;
				}
				if (Controller.HoldFrames3 != 0 && hit != 3)
				{
					Controller.HoldFrames3 = 0;
				}
			}
        }
        public void DrawIndicator(GuiPainter painter, int x, int y, int width, bool flag, int value, int[] values)
        {
		}
        /// <summary>
        /// Picks the string tables by GameBootstrap.ReleaseStage: stages 1 and 2 use their own
        /// initializers and languages 1 and 2, and any other stage uses the base StringTable and
        /// language 0. The new objects are not kept, so only their constructors' effects count, and
        /// those happen before ApplyLanguage applies the preset fields.
        /// </summary>
        public void InitStringTables()
        {
			if (GameBootstrap.ReleaseStage == 1)
			{
				new LookupTablesInitializer();
				GameScreen.Backdrop.ApplyLanguage(1);
				return;
			}
			if (GameBootstrap.ReleaseStage == 2)
			{
				new TableInitializer();
				GameScreen.Backdrop.ApplyLanguage(2);
				return;
			}
			new StringTable();
			GameScreen.Backdrop.ApplyLanguage(0);
		}
        public void DrawSplash(GuiPainter painter)
        {
			painter.DrawTextureFlippedInt(SplashScreen.BackgroundImage, 0, 0, GameScreen.ScreenWidth, GameScreen.ViewHeight, 0);
        }
        public void DrawLogo(GuiPainter painter, int x, int y)
        {
			painter.DrawImageAt(SplashScreen.LogoImage, (float)x, (float)y, 3);
        }
        /// <summary>
        /// Draws the splash image as the background, the title centred at the top, a rule at y 25
        /// that is BaseScreen.BorderSize thick, and two texts under it, anchored at x 10 and at
        /// ScreenWidth - 10.
        /// </summary>
        public void DrawTitleScreen(GuiPainter painter, string title, string leftText, string rightText)
        {
			painter.SetClip(0, 0, GameScreen.ScreenWidth, GameScreen.ScreenHeight);
			GameScreen.Backdrop.DrawSplash(painter);
			Fonts.TitleFont.DrawText(painter, title, (float)(GameScreen.ScreenWidth / 2), 2f, 2);
			painter.SetColor(6192786);
			painter.DrawSolidRect(0f, 25f, (float)GameScreen.ScreenWidth, (float)BaseScreen.BorderSize);
			Fonts.Default.DrawText(painter, leftText, 10f, 28f, 0);
			Fonts.Default.DrawText(painter, rightText, (float)(GameScreen.ScreenWidth - 10), 28f, 1);
        }
        /// <summary>
        /// Loads the shop item sheet for a category, cut into 81 by 64 tiles: 0 gives "clothes", 1
        /// gives "hero" and any other value gives "eag". It also loads fixed shop and lobby images
        /// from /gif without a language prefix and sizes the lobby drag area.
        /// </summary>
        public void LoadStatusSprites(int category)
        {
			string text;
			if (category == 0)
			{
				text = "clothes";
			}
			else if (category == 1)
			{
				text = "hero";
			}
			else
			{
				text = "eag";
			}
            ShopMenu.ItemSprites = new TileSheet(TextureImage.LoadResource("/gif/" + text), 81, 64);
			ShopMenu.GetInstance().CheapSprite = TextureImage.LoadResource("/gif/lotteryPrce");
			ShopMenu.GetInstance().NewSprite = TextureImage.LoadResource("/gif/marblebg");
			ShopMenu.SoldStamp = TextureImage.LoadResource("/gif/pow_first.png");
			ShopMenu.SelectionCursor = TextureImage.LoadResource("/gif/pow_halfl.png");
			LobbyScreen.DragIcon = TextureImage.LoadResource("/gif/items_show.png");
			LobbyScreen.DragX = GameScreen.ScreenWidth / 2;
			LobbyScreen.DragY = (GameScreen.ViewHeight - ListMenu.reserveB) / 2 + 15;
			// The drag area is 100 px narrower than the screen with a ceiling of 600: a width of
			// 480 gives 380, and 800 gives 600.
			LobbyScreen.DragWidth = GameScreen.ScreenWidth - 100;
            if (LobbyScreen.DragWidth > 600)
            {
				LobbyScreen.DragWidth = 600;
			}
			LobbyScreen.DragHeight = GameScreen.ViewHeight - ListMenu.reserveB - 50;
			LobbyScreen.Markers = new TextureImage[2];
			LobbyScreen.Markers[0] = TextureImage.LoadResource("/gif/time.png");
			LobbyScreen.Markers[1] = TextureImage.LoadResource("/gif/num.png");
			LobbyScreen.EmptySlotSprite = TextureImage.LoadResource("/gif/again.png");
        }
        /// <summary>
        /// Takes BaseScreen.AccentColor from the tileset. It reads the tile in the second column of
        /// the last map row, cuts that 24-pixel tile from GameState.imp's texture and keeps its
        /// top-left pixel. With TileCount 10 and tile 23, the region arguments are 48 and 72. A
        /// tile of -1 leaves the colour and Scroll unchanged.
        /// </summary>
        public void SampleAccentColor()
        {
			int tileIndex = GameState.TileMap[(GameState.MapRows - 1) * GameState.MapColumns + 1];
            if (tileIndex != -1)
            {
				BaseScreen.AccentColor = TrigMath.ExtractRegion(tileIndex / GameState.imp.TileCount * 24, tileIndex % GameState.imp.TileCount * 24, 24, 24, GameState.imp.Texture).Texture.GetPixel(0, 0);
				BaseScreen.Scroll = -1;
			}
        }
        /// <summary>
        /// Loads bottom-bar and menu images from /gui without a language prefix, and switches
        /// ListMenu.reserveA and reserveB to the name-tag width and status-bar height, the slot
        /// size used by HitTestSlot and DrawSlotLabels. A throw silently skips every later load in
        /// the block; ReelGame.LoadSymbols runs either way.
        /// </summary>
        public void LoadAssets()
        {
			try
			{
				NoteTrack.CursorSprite = TextureImage.LoadResource("/gui/crusade.png");
				MessageWindow.PanelBackground = TextureImage.LoadResource("/gui/castle_config_lock.png");
				MessageWindow.CursorSprite = new TileSheet(TextureImage.LoadResource("/gui/castle_config_topRightIcon.png"), 27, 18);
				MarketMenu.itemSprites = new TileSheet(TextureImage.LoadResource("/gui/setting_castle_configuration_up.png"), 27, 18);
				ShopMenu.GetInstance().PriceTagSprite = TextureImage.LoadResource("/gui/attri_items.png");
				SlotBar.StateIcons = new TileSheet(TextureImage.LoadResource("/gui/alchemy_configuration_flip.png"), 30, 30);
				SlotBar.ValueIcons = new TileSheet(TextureImage.LoadResource("/gui/alchemy_mutation.png"), 30, 30);
				HudRenderer.NameTagSprite = new TileSheet(TextureImage.LoadResource("/gui/compass_monster_tips.png"), 84, 28);
				MarketMenu.GetInstance().categoryIcon = TextureImage.LoadResource("/gui/setting_title_yesOrNo.png");
				PuzzleScreen.overlayImage = TextureImage.LoadResource("/gui/bottom_date.png");
				ListMenu.reserveA = HudRenderer.NameTagSprite.TileWidth;
				HudRenderer.StatusBarTexture = TextureImage.LoadResource("/gui/bottom_stander.png");
				HudRenderer.TimerIconTexture = TextureImage.LoadResource("/gui/countDown_time.png");
				ListMenu.reserveB = HudRenderer.StatusBarTexture.TileHeight();
				HudRenderer.CenterBadgeTexture = TextureImage.LoadResource("/gui/map_preview.png");
			}
			catch (Exception)
			{
            }
			ReelGame.LoadSymbols();
        }
        /// <summary>
        /// Drops images loaded by LoadAssets and DrawTiledPanel, so DrawTiledPanel reloads on its
        /// next call and DrawSlotLabels draws nothing. Restores the button-sized reserveA and
        /// reserveB that the static constructor set.
        /// </summary>
        public void ReleaseAssets()
        {
			SplashScreen.BackgroundImage = null;
			NameTagSprite = null;
			PanelTextures = null;
			PanelHeaderTextures = null;
			ItemMenu.instance = null;
			CenterBadgeTexture = null;
			ListMenu.reserveB = HudRenderer.ButtonTextures[1].TileHeight();
			ListMenu.reserveA = HudRenderer.ButtonTextures[1].TileWidth();
        }
        public void DrawItemList(GuiPainter painter, ObjectList items, int x, int y)
        {
		}
        /// <summary>
        /// Sets MarketMenu.CategoryName from ValueSetB at index id, or from ValueSetD when ReelGame
        /// is ready, and hands the lobby screen to GameMessageHandler.State.
        /// </summary>
        public void SetStage(int id, LobbyScreen screen)
        {
			if (!ReelGame.isReady)
			{
				MarketMenu.CategoryName = StringTable.ValueSetB[id];
			}
			else
			{
				MarketMenu.CategoryName = StringTable.ValueSetD[id];
			}
			GameMessageHandler.State = screen;
		}
        /// <summary>
        /// Draws the start screen's side panel relative to the panel origin: a heading, the action
        /// text slot, the title icon with its left and right buttons and an overlay, and three rows
        /// of arrows with values. The two Translate calls add up, so the rows are drawn from the
        /// right edge of the title icon. HandleSidePanelInput repeats these positions with the
        /// panel's screen origin added and must change with them.
        /// </summary>
        public void DrawSidePanel(GuiPainter painter, int x, int y, int width, int height)
        {
			if (rowLabels == null)
			{
				rowLabels = new string[]
				{
					StringTable.Text099,
					StringTable.Text098,
					StringTable.Text097
				};
			}
			Fonts.ValueFont.DrawText(painter, StringTable.Text202, (float)(StartScreen.GetInstance().panelWidth / 2), 5f, 2);
			this.DrawPlayerSlot(painter, 12, 13 + Fonts.ValueFont.GetLineHeight(), StartScreen.GetInstance().ActionButton, StartScreen.GetInstance().ActionButton.ButtonState);
			painter.DrawImageAt(StartScreen.GetInstance().titleIcon, 12f, (float)(StartScreen.GetInstance().panelHeight - 12 - StartScreen.GetInstance().titleIcon.TileHeight()), 0);
			painter.Translate(12, StartScreen.GetInstance().panelHeight - 12 - StartScreen.GetInstance().titleIcon.TileHeight());
			painter.DrawImageAt(StartScreen.GetInstance().LeftIcons[this.leftButtonState], 5f, 5f, 0);
			painter.DrawImageAt(StartScreen.GetInstance().RightIcons[this.rightButtonState], (float)(StartScreen.GetInstance().titleIcon.TileWidth() - 5 - StartScreen.GetInstance().RightIcons[0].TileWidth()), 5f, 0);
			GameBootstrap.Connection.DrawOverlay(painter, StartScreen.GetInstance().titleIcon.TileWidth() / 2, StartScreen.GetInstance().titleIcon.TileHeight() / 2 + this.previewActor.PosX - 10, false);
			painter.Translate(StartScreen.GetInstance().titleIcon.TileWidth(), 0);
			for (int row = 0; row < 3; row++)
			{
				painter.DrawImageAt(StartScreen.GetInstance().HoverLeftIcons[(this.leftRowHover == row) ? 1 : 0], 5f, (float)((StartScreen.GetInstance().HoverLeftIcons[0].TileHeight() + 9) * row), 0);
				painter.DrawImageAt(StartScreen.GetInstance().HoverRightIcons[(this.rightRowHover == row) ? 1 : 0], (float)(StartScreen.GetInstance().panelWidth - (12 + StartScreen.GetInstance().titleIcon.TileWidth()) - 12 - StartScreen.GetInstance().HoverRightIcons[0].TileWidth()), (float)((StartScreen.GetInstance().HoverLeftIcons[0].TileHeight() + 9) * row), 0);
				// Rows 0, 1 and 2 show tier50Index, tier20Index and tier10Index after their
				// labels; rows are one arrow height plus 9 apart.
				int tierValue = (row == 0) ? StartScreen.GetInstance().tier50Index : ((row == 1) ? StartScreen.GetInstance().tier20Index : StartScreen.GetInstance().tier10Index);
				Fonts.ValueFont.DrawText(painter, this.rowLabels[row] + StringResources.GetString78() + tierValue, (float)((StartScreen.GetInstance().panelWidth - StartScreen.GetInstance().titleIcon.TileWidth() - 12) / 2), (float)((StartScreen.GetInstance().HoverLeftIcons[0].TileHeight() + 9) * row), 2);
			}
		}
        /// <summary>
        /// Single-line version of DrawPlayerCard's text drawing, on the start screen's subtitle
        /// image: the same placeholder, marker and caret rules, with the text 6 px in instead of 3.
        /// </summary>
        public void DrawPlayerSlot(GuiPainter painter, int x, int y, TextField field, sbyte markerFrame)
        {
			painter.DrawImageAt(StartScreen.GetInstance().subtitleIcon, (float)x, (float)y, 0);
            if (field.IsFocused() && !field.DisplayText.Equals("..."))
            {
				MarkerSprite.DrawTileScaled((int)markerFrame, (float)(x + StartScreen.GetInstance().subtitleIcon.TileWidth() - 10), (float)(y + StartScreen.GetInstance().subtitleIcon.TileHeight() / 2), 0, 3, painter);
			}
            if (field.DisplayText.Equals("..."))
            {
				Fonts.Bold.DrawText(painter, field.LabelText, (float)(TextField.DefaultTick + field.ScrollOffset + x + 6), (float)(y + (StartScreen.GetInstance().subtitleIcon.TileHeight() - Fonts.BodyFont.GetLineHeight()) / 2), 0);
			}
            else
            {
				Fonts.BodyFont.DrawText(painter, field.DisplayText, (float)(TextField.DefaultTick + field.ScrollOffset + x + 6), (float)(y + (StartScreen.GetInstance().subtitleIcon.TileHeight() - Fonts.BodyFont.GetLineHeight()) / 2 - ((field.Mode == TouchKeyboard.MultilineMode) ? 0 : 2)), 0);
			}
            if (field.IsFocused() && field.CycleTimer == 0)
            {
                if (field.CaretBlink > 0 || field.FrameCounter / 5 % 2 == 0)
                {
					painter.SetColor(0);
					painter.DrawSolidRect((float)(TextField.DefaultTick + field.ScrollOffset + x + Fonts.BodyFont.MeasureWidth(field.DisplayText.Substring(0, field.CaretIndex) + "|") - Fonts.BodyFont.MeasureWidth("|") - 1 + 6), (float)(y + 6), 1f, (float)(StartScreen.GetInstance().subtitleIcon.TileHeight() - 12));
				}
			}
        }
        /// <summary>
        /// The panel's screen origin is StartScreen's centerX - panelWidth / 2 and centerY -
        /// panelHeight / 2, plus the DrawSidePanel offsets. A new touch on the left or right button
        /// sets layoutMode to 1 or 2 and rebuilds the lists. A row arrow shifts that row's
        /// selection by -1 or +1 and is remembered so the draw can show it.
        /// </summary>
        public void HandleSidePanelInput()
        {
            if (GameScreen.IsTouchBegan)
            {
                if (GameScreen.PointInRectInt(StartScreen.GetInstance().centerX - StartScreen.GetInstance().panelWidth / 2 + 12 + 5, StartScreen.GetInstance().centerY - StartScreen.GetInstance().panelHeight / 2 + StartScreen.GetInstance().panelHeight - 12 - StartScreen.GetInstance().titleIcon.TileHeight() + 5, StartScreen.GetInstance().LeftIcons[0].TileWidth(), StartScreen.GetInstance().LeftIcons[0].TileHeight()))
                {
                    StartScreen.GetInstance().layoutMode = 1;
					StartScreen.GetInstance().RebuildItemLists();
					GameScreen.IsTouchBegan = false;
				}
				else if (GameScreen.PointInRectInt(StartScreen.GetInstance().centerX - StartScreen.GetInstance().panelWidth / 2 + StartScreen.GetInstance().titleIcon.TileWidth() - 5 - StartScreen.GetInstance().RightIcons[0].TileWidth() + 12, StartScreen.GetInstance().centerY - StartScreen.GetInstance().panelHeight / 2 + StartScreen.GetInstance().panelHeight - 12 - StartScreen.GetInstance().titleIcon.TileHeight() + 5, StartScreen.GetInstance().RightIcons[0].TileWidth(), StartScreen.GetInstance().RightIcons[0].TileHeight()))
				{
					StartScreen.GetInstance().layoutMode = 2;
					StartScreen.GetInstance().RebuildItemLists();
					GameScreen.IsTouchBegan = false;
				}
				for (int row = 0; row < 3; row++)
				{
					if (GameScreen.PointInRectInt(StartScreen.GetInstance().centerX - StartScreen.GetInstance().panelWidth / 2 + 12 + StartScreen.GetInstance().titleIcon.TileWidth() + 5, StartScreen.GetInstance().centerY - StartScreen.GetInstance().panelHeight / 2 + StartScreen.GetInstance().panelHeight - 12 - StartScreen.GetInstance().titleIcon.TileHeight() + (StartScreen.GetInstance().HoverLeftIcons[0].TileHeight() + 9) * row, StartScreen.GetInstance().HoverLeftIcons[0].TileWidth(), StartScreen.GetInstance().HoverLeftIcons[0].TileHeight()))
					{
						this.leftRowHover = row;
						StartScreen.GetInstance().ShiftSelection(-1, row);
						GameScreen.IsTouchBegan = false;
						break;
					}
					if (GameScreen.PointInRectInt(StartScreen.GetInstance().centerX - StartScreen.GetInstance().panelWidth / 2 + 12 + StartScreen.GetInstance().titleIcon.TileWidth() + StartScreen.GetInstance().panelWidth - (12 + StartScreen.GetInstance().titleIcon.TileWidth()) - 12 - StartScreen.GetInstance().HoverRightIcons[0].TileWidth(), StartScreen.GetInstance().centerY - StartScreen.GetInstance().panelHeight / 2 + StartScreen.GetInstance().panelHeight - 12 - StartScreen.GetInstance().titleIcon.TileHeight() + (StartScreen.GetInstance().HoverRightIcons[0].TileHeight() + 9) * row, StartScreen.GetInstance().HoverRightIcons[0].TileWidth(), StartScreen.GetInstance().HoverRightIcons[0].TileHeight()))
					{
						this.rightRowHover = row;
						StartScreen.GetInstance().ShiftSelection(1, row);
						GameScreen.IsTouchBegan = false;
						break;
					}
				}
            }
			// While the touch is held, the first button under the finger is marked pressed, and
			// sliding off does not clear the mark; once the touch is no longer active, every
			// pressed and row mark is cleared.
			if (GameScreen.IsTouchActive)
			{
				if (GameScreen.PointInRectInt(StartScreen.GetInstance().centerX - StartScreen.GetInstance().panelWidth / 2 + 12 + 5, StartScreen.GetInstance().centerY - StartScreen.GetInstance().panelHeight / 2 + StartScreen.GetInstance().panelHeight - 12 - StartScreen.GetInstance().titleIcon.TileHeight() + 5, StartScreen.GetInstance().LeftIcons[0].TileWidth(), StartScreen.GetInstance().LeftIcons[0].TileHeight()))
				{
					this.leftButtonState = 1;
					return;
				}
				if (GameScreen.PointInRectInt(StartScreen.GetInstance().centerX - StartScreen.GetInstance().panelWidth / 2 + StartScreen.GetInstance().titleIcon.TileWidth() - 5 - StartScreen.GetInstance().RightIcons[0].TileWidth() + 12, StartScreen.GetInstance().centerY - StartScreen.GetInstance().panelHeight / 2 + StartScreen.GetInstance().panelHeight - 12 - StartScreen.GetInstance().titleIcon.TileHeight() + 5, StartScreen.GetInstance().RightIcons[0].TileWidth(), StartScreen.GetInstance().RightIcons[0].TileHeight()))
				{
					this.rightButtonState = 1;
					return;
				}
			}
            else
            {
                if (this.leftButtonState == 1)
                {
					this.leftButtonState = 0;
				}
                if (this.rightButtonState == 1)
                {
					this.rightButtonState = 0;
				}
                if (this.leftRowHover != -1)
                {
					this.leftRowHover = -1;
				}
                if (this.rightRowHover != -1)
                {
					this.rightRowHover = -1;
				}
            }
        }
        /// <summary>
        /// Loads the 33 by 20 notice sheet; a failure is ignored and leaves the previous value in
        /// place.
        /// </summary>
        public void LoadNoticeSprite()
        {
            try
            {
				this.noticeSprite = new TileSheet(TextureImage.FromAsset(StringTable.GetDefaultLabel() + "/gui/head_sos.png"), 33, 20);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Draws Stats[0] at x with its icon 38 px after the number, then Stats[2] at x + w0 + 100
        /// with the second icon 40 px after that number, where w0 is the width of the first number.
        /// </summary>
        public void DrawNamedRow(GuiPainter painter, int x, int y)
        {
			int firstWidth = Fonts.TitleFont.MeasureWidth("" + GameBootstrap.Connection.Stats[0]);
			int secondWidth = Fonts.TitleFont.MeasureWidth("" + GameBootstrap.Connection.Stats[2]);
			Fonts.TitleFont.DrawText(painter, "" + GameBootstrap.Connection.Stats[0], (float)x, (float)y, 0);
			painter.DrawImageAt(BattlePreviewScreen.GetInstance().PartIcons[0], (float)(x + firstWidth + 38), (float)(y + Fonts.TitleFont.GetLineHeight() / 2), 3);
			painter.DrawImageAt(BattlePreviewScreen.GetInstance().PartIcons[1], (float)(x + secondWidth + 140 + firstWidth), (float)(y + Fonts.TitleFont.GetLineHeight() / 2), 3);
			Fonts.TitleFont.DrawText(painter, "" + GameBootstrap.Connection.Stats[2], (float)(x + firstWidth + 100), (float)y, 0);
        }
        /// <summary>
        /// Stretches the status bar across the bottom. Outside spins and the Resources2.ihl scene,
        /// it shows the bonus count beside the timer icon at the top right, with a countdown to its
        /// left. The countdown is pendingMultiplier split into minutes and seconds, so 125 shows 2,
        /// a separator, then 5; the separator alternates each second through colonVisible.
        /// </summary>
        public void DrawStatusBar(GuiPainter painter)
        {
			int barHeight = HudRenderer.StatusBarTexture.TileHeight();
			painter.DrawTextureFlippedInt(HudRenderer.StatusBarTexture, 0, GameScreen.ViewHeight - barHeight, GameScreen.ScreenWidth, barHeight, 0);
			int right = GameScreen.ScreenWidth - 4;
			int centerY = 4 + HudRenderer.TimerIconTexture.TileHeight() / 2;
			if (ReelGame.pendingSpins == 0 && GameScreen.CurrentScene != Resources2.ihl())
			{
				painter.DrawImageAt(HudRenderer.TimerIconTexture, (float)(right - HudRenderer.TimerIconTexture.TileWidth()), (float)centerY, 2);
				Fonts.atb.DrawText(painter, "" + ReelGame.pendingBonus, (float)(right - HudRenderer.TimerIconTexture.TileWidth() - 4), (float)(centerY - Fonts.atb.GetLineHeight() / 2 - 2), 1);
                if (ReelGame.pendingMultiplier > -1)
                {
					Fonts.atb.DrawText(painter, string.Concat(new object[]
					{
						StringResources.ovt(),
						ReelGame.pendingMultiplier / 60,
						this.colonVisible ? StringResources.GetString224() : StringResources.GetString78(),
						ReelGame.pendingMultiplier % 60,
						StringResources.ovu()
					}), (float)(right - HudRenderer.TimerIconTexture.TileWidth() - Fonts.atb.MeasureWidth("" + ReelGame.pendingBonus) - 8), (float)(centerY - Fonts.atb.GetLineHeight() / 2 - 2), 1);
				}
				// An expired countdown (-1) with fewer bonuses than tokens sends PacketSender4's
				// handshake and returns; this repeats on every draw for as long as both conditions
				// hold.
				if (ReelGame.pendingMultiplier == -1 && ReelGame.pendingBonus < ReelGame.pendingTokens)
				{
					PacketSender4.GetInstance().SendInitialHandshake();
					return;
				}
				// Otherwise, while bonuses are below tokens, the first draw in each new second
				// flips the separator and takes one from the countdown.
				if (ReelGame.pendingBonus < ReelGame.pendingTokens && this.lastBlinkSecond < GameScreen.GetSeconds())
				{
					this.lastBlinkSecond = GameScreen.GetSeconds();
					this.colonVisible = !this.colonVisible;
					ReelGame.pendingMultiplier--;
				}
			}
		}
        /// <summary>
        /// Draws the bottom name-tag labels, and nothing until LoadAssets has set NameTagSprite. A
        /// label of "..." hides its slot. The default positions are the left edge plus 4, the
        /// screen centre, and the right edge minus 4; the fourth label appears only with an
        /// explicit OffsetX. Each tag uses its slotState as tile index and is centred half a
        /// reserveA right of OffsetX, matching HitTestSlot's box.
        /// </summary>
        public void DrawSlotLabels(GuiPainter painter, DrawCommand first, DrawCommand second, DrawCommand third, DrawCommand fourth)
        {
			int labelY = GameScreen.ViewHeight - ListMenu.reserveB / 2;
			if (HudRenderer.NameTagSprite == null)
			{
				return;
			}
			if (first != null && first.Label != "...")
			{
				if (first.OffsetX != -1)
				{
					HudRenderer.NameTagSprite.DrawTileScaled((int)this.slotState0, (float)(first.OffsetX + ListMenu.reserveA / 2), (float)labelY, 0, 3, painter);
					Fonts.ValueFont.DrawText(painter, first.Label, (float)(first.OffsetX + ListMenu.reserveA / 2), (float)(labelY - Fonts.ValueFont.GetLineHeight() / 2 - 2), 2);
				}
				else
				{
					HudRenderer.NameTagSprite.DrawTileScaled((int)this.slotState0, (float)(4 + ListMenu.reserveA / 2), (float)labelY, 0, 3, painter);
					Fonts.ValueFont.DrawText(painter, first.Label, (float)(4 + ListMenu.reserveA / 2), (float)(labelY - Fonts.ValueFont.GetLineHeight() / 2 - 2), 2);
				}
			}
			if (second != null && second.Label != "...")
			{
				if (second.OffsetX != -1)
				{
					HudRenderer.NameTagSprite.DrawTileScaled((int)this.slotState1, (float)(second.OffsetX + ListMenu.reserveA / 2), (float)labelY, 0, 3, painter);
					Fonts.ValueFont.DrawText(painter, second.Label, (float)(second.OffsetX + ListMenu.reserveA / 2), (float)(labelY - Fonts.ValueFont.GetLineHeight() / 2 - 2), 2);
				}
				else
				{
					HudRenderer.NameTagSprite.DrawTileScaled((int)this.slotState1, GameScreen.ScreenWidth / 2, (float)labelY, 0, 3, painter);
					Fonts.ValueFont.DrawText(painter, second.Label, GameScreen.ScreenWidth / 2, (float)(labelY - Fonts.ValueFont.GetLineHeight() / 2 - 2), 2);
				}
			}
			if (third != null && third.Label != "...")
			{
				if (third.OffsetX != -1)
				{
					HudRenderer.NameTagSprite.DrawTileScaled((int)this.slotState2, (float)(third.OffsetX + ListMenu.reserveA / 2), (float)labelY, 0, 3, painter);
					Fonts.ValueFont.DrawText(painter, third.Label, (float)(third.OffsetX + ListMenu.reserveA / 2), (float)(labelY - Fonts.ValueFont.GetLineHeight() / 2 - 2), 2);
				}
				else
				{
					HudRenderer.NameTagSprite.DrawTileScaled((int)this.slotState2, (float)(GameScreen.ScreenWidth - ListMenu.reserveA / 2 - 4), (float)labelY, 0, 3, painter);
					Fonts.ValueFont.DrawText(painter, third.Label, (float)(GameScreen.ScreenWidth - ListMenu.reserveA / 2 - 4), (float)(labelY - Fonts.ValueFont.GetLineHeight() / 2 - 2), 2);
				}
			}
			if (fourth != null && fourth.Label != "..." && fourth.OffsetX != -1)
			{
				HudRenderer.NameTagSprite.DrawTileScaled((int)this.slotState3, (float)(fourth.OffsetX + ListMenu.reserveA / 2), (float)labelY, 0, 3, painter);
				Fonts.ValueFont.DrawText(painter, fourth.Label, (float)(fourth.OffsetX + ListMenu.reserveA / 2), (float)(labelY - Fonts.ValueFont.GetLineHeight() / 2 - 2), 2);
			}
        }
        /// <summary>
        /// Runs a slot's command on a tap that starts and ends on that slot. A new touch marks the
        /// slot under it; while the touch is held, being over one slot clears the marks on the
        /// others; a release over a slot still marked invokes its command and consumes IsDragging.
        /// Releasing over another slot, or over none, leaves the mark set.
        /// </summary>
        public void HandleSlotInput(DrawCommand first, DrawCommand second, DrawCommand third, DrawCommand fourth)
        {
            if (GameScreen.IsTouchBegan)
            {
				switch (HitTestSlot(first, second, third, fourth))
				{
					case 1:
						this.slotState0 = 1;
						GameScreen.IsTouchBegan = false;
						break;
					case 2:
						this.slotState1 = 1;
						GameScreen.IsTouchBegan = false;
						break;
					case 3:
						this.slotState2 = 1;
						GameScreen.IsTouchBegan = false;
						break;
					case 4:
						this.slotState3 = 1;
						GameScreen.IsTouchBegan = false;
						break;
				}
			}
			if (GameScreen.IsTouchActive)
			{
				switch (HitTestSlot(first, second, third, fourth))
				{
					case 1:
						this.slotState1 = (this.slotState2 = (this.slotState3 = 0));
						break;
					case 2:
						this.slotState0 = (this.slotState2 = (this.slotState3 = 0));
						break;
					case 3:
						this.slotState0 = (this.slotState1 = (this.slotState3 = 0));
						break;
					case 4:
						this.slotState0 = (this.slotState1 = (this.slotState2 = 0));
						break;
				}
			}
			if (GameScreen.IsDragging)
			{
				switch (HitTestSlot(first, second, third, fourth))
				{
					case 1:
						if (this.slotState0 == 1)
						{
							first.Invoke();
							GameScreen.IsDragging = false;
							this.slotState0 = 0;
						}
						break;
					case 2:
						if (this.slotState1 == 1)
						{
							this.slotState1 = 0;
							second.Invoke();
							GameScreen.IsDragging = false;
						}
						break;
					case 3:
						if (this.slotState2 == 1)
						{
							this.slotState2 = 0;
							third.Invoke();
							GameScreen.IsDragging = false;
						}
						break;
					case 4:
						if (this.slotState3 == 1)
						{
							this.slotState3 = 0;
							fourth.Invoke();
							GameScreen.IsDragging = false;
						}
						break;
				}
			}
        }
		/// <summary>
		/// Returns 1 to 4 for the first slot, in order, whose reserveA by reserveB box contains the
		/// touch, or -1; the numbering is one-based, unlike HitTestMenu's. Slots labelled "..."
		/// never match. The third and fourth default to the same right-hand box, so there the third
		/// is found first.
		/// </summary>
		public static int HitTestSlot(DrawCommand first, DrawCommand second, DrawCommand third, DrawCommand fourth)
		{
			if (first != null && !(first.Label.Equals("...")))
			{
				if (first.OffsetX != -1)
				{
					if (GameScreen.PointInRectInt(first.OffsetX, first.OffsetY, ListMenu.reserveA, ListMenu.reserveB))
					{
						return 1;
					}
				}
				else if (GameScreen.PointInRectInt(4, GameScreen.ViewHeight - ListMenu.reserveB, ListMenu.reserveA, ListMenu.reserveB))
				{
					return 1;
				}
			}
			if (second != null && !(second.Label.Equals("...")))
			{
				if (second.OffsetX != -1)
				{
					if (GameScreen.PointInRectInt(second.OffsetX, second.OffsetY, ListMenu.reserveA, ListMenu.reserveB))
					{
						return 2;
					}
				}
				else if (GameScreen.PointInRectInt(GameScreen.ScreenWidth / 2 - ListMenu.reserveA / 2, GameScreen.ViewHeight - ListMenu.reserveB, ListMenu.reserveA, ListMenu.reserveB))
				{
					return 2;
				}
			}
			if (third != null && !(third.Label.Equals("...")))
			{
				if (third.OffsetX != -1)
				{
					if (GameScreen.PointInRectInt(third.OffsetX, third.OffsetY, ListMenu.reserveA, ListMenu.reserveB))
					{
						return 3;
					}
				}
				else if (GameScreen.PointInRectInt(GameScreen.ScreenWidth - 4 - ListMenu.reserveA, GameScreen.ViewHeight - ListMenu.reserveB, ListMenu.reserveA, ListMenu.reserveB))
				{
					return 3;
				}
			}
			if (fourth != null && !(fourth.Label.Equals("...")))
			{
				if (fourth.OffsetX != -1)
				{
					if (GameScreen.PointInRectInt(fourth.OffsetX, fourth.OffsetY, ListMenu.reserveA, ListMenu.reserveB))
					{
						return 4;
					}
				}
				else if (GameScreen.PointInRectInt(GameScreen.ScreenWidth - 4 - ListMenu.reserveA, GameScreen.ViewHeight - ListMenu.reserveB, ListMenu.reserveA, ListMenu.reserveB))
				{
					return 4;
				}
			}
			return -1;
		}
        public void DrawFrame(GuiPainter painter, int x, int y, int width, int height)
        {
			DrawTiledPanel(painter, x, y, width, height, true);
		}
        /// <summary>
        /// Draws a nine-part panel from PanelTextures: 0, 1 and 2 are the top-left corner, top edge
        /// and top-right corner; 3 and 4 the left and right edges; 5, 6 and 7 the bottom pieces. It
        /// then fills the inside with FrameColor from 20 px in, on top of the tiles. With drawTop
        /// false, the top row is left out for DrawScrollPanel.
        /// </summary>
        public static void DrawTiledPanel(GuiPainter painter, int x, int y, int width, int height, bool drawTop)
        {
			// the panel's corners, edges and middle and its header's three pieces, loaded at the first draw and again after
			// ReleaseAssets lets them go
			if (PanelTextures == null)
			{
				PanelTextures = new TextureImage[8];
				PanelHeaderTextures = new TextureImage[3];
				for (int index = 0; index < 8; index++)
				{
					PanelTextures[index] = TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/panel_" + index);
					PanelHeaderTextures[index % 3] = TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/panel_header_" + index % 3);
				}
			}
			int tileWidth = HudRenderer.PanelTextures[0].TileWidth();
			int tileHeight = HudRenderer.PanelTextures[0].TileHeight();
			if (drawTop)
			{
				painter.DrawImageAt(HudRenderer.PanelTextures[0], (float)x, (float)y, 0);
				// Edge tiles fill columns 1 to width / tileWidth - 2, and one more is placed flush
				// before the corner to cover any remainder. For example, width 100 with 24-px
				// tiles gives edge tiles at 24 and 48, the extra one at 52 and the corner at 76.
				for (int column = 1; column < width / tileWidth - 1; column++)
				{
					painter.DrawImageAt(HudRenderer.PanelTextures[1], (float)(x + tileWidth * column), (float)y, 0);
				}
				painter.DrawImageAt(HudRenderer.PanelTextures[1], (float)(x + width - tileWidth * 2), (float)y, 0);
				painter.DrawImageAt(HudRenderer.PanelTextures[2], (float)(x + width - tileWidth), (float)y, 0);
			}
			// Side pieces repeat down the rows when more than two rows fit, plus one placed flush
			// above the bottom corner.
			if (height / tileHeight > 2)
			{
				for (int row = 1; row < height / tileHeight; row++)
				{
					painter.DrawImageAt(HudRenderer.PanelTextures[3], (float)x, (float)(y + tileHeight * row), 0);
					painter.DrawImageAt(HudRenderer.PanelTextures[4], (float)(x + width - tileWidth), (float)(y + tileHeight * row), 0);
				}
				painter.DrawImageAt(HudRenderer.PanelTextures[3], (float)x, (float)(y + height - tileHeight * 2), 0);
				painter.DrawImageAt(HudRenderer.PanelTextures[4], (float)(x + width - tileWidth), (float)(y + height - tileHeight * 2), 0);
			}
			// Panels from just under two to three tiles high also get one side piece centred
			// vertically; with 24-px tiles that means heights 39 to 72.
			if (height > tileHeight * 2 - 10 && height <= tileHeight * 3)
			{
				painter.DrawImageAt(HudRenderer.PanelTextures[3], (float)x, (float)(y + height / 2 - tileHeight / 2), 0);
				painter.DrawImageAt(HudRenderer.PanelTextures[4], (float)(x + width - tileWidth), (float)(y + height / 2 - tileHeight / 2), 0);
			}
			painter.DrawImageAt(HudRenderer.PanelTextures[5], (float)x, (float)(y + height - tileHeight), 0);
			for (int column = 1; column < width / tileWidth - 1; column++)
			{
				painter.DrawImageAt(HudRenderer.PanelTextures[6], (float)(x + tileWidth * column), (float)(y + height - tileHeight), 0);
			}
			painter.DrawImageAt(HudRenderer.PanelTextures[6], (float)(x + width - tileWidth * 2), (float)(y + height - tileHeight), 0);
			painter.DrawImageAt(HudRenderer.PanelTextures[7], (float)(x + width - tileWidth), (float)(y + height - tileHeight), 0);
			// The fill is drawn last, so it covers whatever the tiles drew inside the 20-px
			// margin.
			painter.SetColor(HudRenderer.FrameColor);
			painter.DrawSolidRect((float)(x + 20), (float)(y + 20), (float)(width - 40), (float)(height - 40));
		}
        public void DrawInnerFrame(GuiPainter painter, int left, int top, int right, int bottom)
        {
			painter.SetColor(HudRenderer.OverlayColor);
			painter.DrawSolidRect((float)left, (float)(top + 1), (float)(right - left), (float)(bottom - top + 1));
		}
        public void DrawOuterFrame(GuiPainter painter, int x, int y, int width, int height)
        {
			painter.SetColor(HudRenderer.PanelColor);
			painter.DrawSolidRect((float)x, (float)y, (float)width, (float)height);
		}
        /// <summary>
        /// Calls DrawTiledPanel without its top row, which also loads PanelHeaderTextures on first
        /// use, then draws the header strip with the same corner, repeated middle, flush extra
        /// middle and corner scheme. The order matters, because the header textures are null until
        /// DrawTiledPanel has run once.
        /// </summary>
        public void DrawScrollPanel(GuiPainter painter, int x, int y, int width, int height)
        {
			DrawTiledPanel(painter, x, y, width, height, false);
			int tileWidth = HudRenderer.PanelHeaderTextures[0].TileWidth();
			painter.DrawImageAt(HudRenderer.PanelHeaderTextures[0], (float)x, (float)y, 0);
			for (int column = 1; column < width / tileWidth - 1; column++)
			{
				painter.DrawImageAt(HudRenderer.PanelHeaderTextures[1], (float)(x + tileWidth * column), (float)y, 0);
			}
			painter.DrawImageAt(HudRenderer.PanelHeaderTextures[1], (float)(x + width - tileWidth * 2), (float)y, 0);
			painter.DrawImageAt(HudRenderer.PanelHeaderTextures[2], (float)(x + width - tileWidth), (float)y, 0);
        }
        public void DrawCenterBadge(GuiPainter painter, int x, int y, int width, int height)
        {
			painter.DrawImageAt(HudRenderer.CenterBadgeTexture, (float)(x + width / 2), (float)(y + height / 2 + 4), 3);
        }
        /// <summary>
        /// Fills two crossing rectangles, one inset by the tile height at top and bottom and one by
        /// the tile width at left and right, which covers all but the four corners; corner tiles 0
        /// to 3 are then drawn over them. The dark and muted forms extend their fills by one pixel
        /// in height, and the green and grey forms match this one.
        /// </summary>
        public void DrawLightFrame(GuiPainter painter, int x, int y, int width, int height)
        {
			painter.SetColor(16777215);
			painter.DrawSolidRect((float)x, (float)(y + HudRenderer.LightFrameSprite.TileHeight), (float)width, (float)(height - HudRenderer.LightFrameSprite.TileHeight * 2));
			painter.DrawSolidRect((float)(x + HudRenderer.LightFrameSprite.TileWidth), (float)y, (float)(width - HudRenderer.LightFrameSprite.TileWidth * 2), (float)height);
			HudRenderer.LightFrameSprite.DrawTile(0, x, y, 0, painter);
			HudRenderer.LightFrameSprite.DrawTile(1, x + width - HudRenderer.LightFrameSprite.TileWidth, y, 0, painter);
			HudRenderer.LightFrameSprite.DrawTile(2, x, y + height - HudRenderer.LightFrameSprite.TileHeight, 0, painter);
			HudRenderer.LightFrameSprite.DrawTile(3, x + width - HudRenderer.LightFrameSprite.TileWidth, y + height - HudRenderer.LightFrameSprite.TileHeight, 0, painter);
        }
        /// <summary>
        /// Same pattern as DrawLightFrame, with its own colour and DarkFrameSprite.
        /// </summary>
        public void DrawDarkFrame(GuiPainter painter, int x, int y, int width, int height)
        {
			painter.SetColor(9082525);
			painter.DrawSolidRect((float)x, (float)(y + HudRenderer.DarkFrameSprite.TileHeight), (float)width, (float)(height - HudRenderer.DarkFrameSprite.TileHeight * 2 + 1));
			painter.DrawSolidRect((float)(x + HudRenderer.DarkFrameSprite.TileWidth), (float)y, (float)(width - HudRenderer.DarkFrameSprite.TileWidth * 2), (float)(height + 1));
			HudRenderer.DarkFrameSprite.DrawTile(0, x, y, 0, painter);
			HudRenderer.DarkFrameSprite.DrawTile(1, x + width - HudRenderer.DarkFrameSprite.TileWidth, y, 0, painter);
			HudRenderer.DarkFrameSprite.DrawTile(2, x, y + height - HudRenderer.DarkFrameSprite.TileHeight, 0, painter);
			HudRenderer.DarkFrameSprite.DrawTile(3, x + width - HudRenderer.DarkFrameSprite.TileWidth, y + height - HudRenderer.DarkFrameSprite.TileHeight, 0, painter);
        }
        public void DrawMutedFrame(GuiPainter painter, int x, int y, int width, int height)
        {
			painter.SetColor(15395562);
			painter.DrawSolidRect((float)x, (float)(y + HudRenderer.MutedFrameSprite.TileHeight), (float)width, (float)(height - HudRenderer.MutedFrameSprite.TileHeight * 2 + 1));
			painter.DrawSolidRect((float)(x + HudRenderer.MutedFrameSprite.TileWidth), (float)y, (float)(width - HudRenderer.MutedFrameSprite.TileWidth * 2), (float)(height + 1));
			HudRenderer.MutedFrameSprite.DrawTile(0, x, y, 0, painter);
			HudRenderer.MutedFrameSprite.DrawTile(1, x + width - HudRenderer.MutedFrameSprite.TileWidth, y, 0, painter);
			HudRenderer.MutedFrameSprite.DrawTile(2, x, y + height - HudRenderer.MutedFrameSprite.TileHeight, 0, painter);
			HudRenderer.MutedFrameSprite.DrawTile(3, x + width - HudRenderer.MutedFrameSprite.TileWidth, y + height - HudRenderer.MutedFrameSprite.TileHeight, 0, painter);
        }
        public void DrawGreenFrame(GuiPainter painter, int x, int y, int width, int height)
        {
			painter.SetColor(11327994);
			painter.DrawSolidRect((float)x, (float)(y + HudRenderer.GreenFrameSprite.TileHeight), (float)width, (float)(height - HudRenderer.GreenFrameSprite.TileHeight * 2));
			painter.DrawSolidRect((float)(x + HudRenderer.GreenFrameSprite.TileWidth), (float)y, (float)(width - HudRenderer.GreenFrameSprite.TileWidth * 2), (float)height);
			HudRenderer.GreenFrameSprite.DrawTile(0, x, y, 0, painter);
			HudRenderer.GreenFrameSprite.DrawTile(1, x + width - HudRenderer.GreenFrameSprite.TileWidth, y, 0, painter);
			HudRenderer.GreenFrameSprite.DrawTile(2, x, y + height - HudRenderer.GreenFrameSprite.TileHeight, 0, painter);
			HudRenderer.GreenFrameSprite.DrawTile(3, x + width - HudRenderer.GreenFrameSprite.TileWidth, y + height - HudRenderer.GreenFrameSprite.TileHeight, 0, painter);
        }
        public void DrawGreyFrame(GuiPainter painter, int x, int y, int width, int height)
        {
			painter.SetColor(7968174);
			painter.DrawSolidRect((float)x, (float)(y + HudRenderer.GreyFrameSprite.TileHeight), (float)width, (float)(height - HudRenderer.GreyFrameSprite.TileHeight * 2));
			painter.DrawSolidRect((float)(x + HudRenderer.GreyFrameSprite.TileWidth), (float)y, (float)(width - HudRenderer.GreyFrameSprite.TileWidth * 2), (float)height);
			HudRenderer.GreyFrameSprite.DrawTile(0, x, y, 0, painter);
			HudRenderer.GreyFrameSprite.DrawTile(1, x + width - HudRenderer.GreyFrameSprite.TileWidth, y, 0, painter);
			HudRenderer.GreyFrameSprite.DrawTile(2, x, y + height - HudRenderer.GreyFrameSprite.TileHeight, 0, painter);
			HudRenderer.GreyFrameSprite.DrawTile(3, x + width - HudRenderer.GreyFrameSprite.TileWidth, y + height - HudRenderer.GreyFrameSprite.TileHeight, 0, painter);
        }
        // dims what is drawn before, behind a window
        public void DrawDim(GuiPainter painter)
        {
			painter.DrawFadedRect(0, 0, GameScreen.ScreenWidth, GameScreen.ScreenHeight, 0, 0);
        }
        /// <summary>
        /// The members from here to the nested classes forward to the methods above, and several
        /// names reach the same one: seven draw the dim layer and three the title bar.
        /// </summary>
        public void Begin(GuiPainter painter) { this.DrawDim(painter); }
        public void Prepare(GuiPainter painter) { this.DrawDim(painter); }
        public void Erase(GuiPainter painter) { this.DrawDim(painter); }
        public void DrawShade(GuiPainter painter) { this.DrawDim(painter); }
        public void DrawBackground(GuiPainter painter) { this.DrawDim(painter); }
        public void DrawFull(GuiPainter painter) { this.DrawDim(painter); }
        public void Render(GuiPainter painter) { this.DrawDim(painter); }
        public void Paint(GuiPainter painter) { this.DrawSplash(painter); }
        public void Draw(GuiPainter painter, int x, int y, int width, int height, int badgeIndex, bool compact) { this.DrawTitleBar(painter, x, y, width, height, badgeIndex, compact); }
        public void DrawPanel(GuiPainter painter, int x, int y, int width, int height, int badgeIndex, bool compact) { this.DrawTitleBar(painter, x, y, width, height, badgeIndex, compact); }
        /// <summary>
        /// This DrawFrame overload draws a title bar, while the five-argument DrawFrame draws a
        /// tiled panel.
        /// </summary>
        public void DrawFrame(GuiPainter painter, int x, int y, int width, int height, int badgeIndex, bool compact) { this.DrawTitleBar(painter, x, y, width, height, badgeIndex, compact); }
        public void DrawPanel(GuiPainter painter, int x, int y, int width, int height) { this.DrawFrame(painter, x, y, width, height); }
        public void DrawBox(GuiPainter painter, int x, int y, int width, int height) { this.DrawLightFrame(painter, x, y, width, height); }
        public void DrawBoxActive(GuiPainter painter, int x, int y, int width, int height) { this.DrawGreenFrame(painter, x, y, width, height); }
        public void DrawInset(GuiPainter painter, int x, int y, int width, int height) { this.DrawDarkFrame(painter, x, y, width, height); }
        public void DrawInfoPanel(GuiPainter painter, int x, int y, int width, int height) { this.DrawMutedFrame(painter, x, y, width, height); }
        public void DrawHighlight(GuiPainter painter, int x, int y, int width, int height) { this.DrawAccentRect(painter, x, y, width, height); }
        public void DrawSlot(GuiPainter painter, int x, int y, int width, int height) { this.DrawGreyFrame(painter, x, y, width, height); }
        public void DrawSlotFrame(GuiPainter painter, int x, int y, int width, int height) { this.DrawGreyFrame(painter, x, y, width, height); }
        public void SetCommands(DrawCommand first, DrawCommand second, DrawCommand third, DrawCommand fourth) { this.HandleMenuClick(first, second, third, fourth); }
        public void UpdateButtons(DrawCommand first, DrawCommand second, DrawCommand third, DrawCommand fourth) { this.HandleMenuClick(first, second, third, fourth); }
        /// <summary>
        /// Some names here differ from what they reach: Tick recalculates the layout, Reset loads
        /// the cell sprites, OnRefresh unloads them, Update2 releases assets and OnShow runs the
        /// top-bar input.
        /// </summary>
        public void OnIndexReset() { this.BuildHudLayout(); }
        public void OnShow() { this.UpdateTopBar(); }
        public void Refresh() { this.InitStringTables(); }
        public void Tick() { this.RecalculateLayout(); }
        public void Update2() { this.ReleaseAssets(); }
        public void Update3() { this.OnCreated(); }
        public void Reset() { this.LoadCellSprites(); }
        public void OnRefresh() { this.UnloadCellSprites(); }
        public void OnCommand(int language) { this.ApplyLanguage(language); }
		/// <summary>
		/// Popup entry for a map position that has a status text; it draws tile 1 of
		/// FormationEditor.shadowSprite and carries a NeighborCheckAction as its action.
		/// </summary>
		private class MarkerItem : DrawCommand
		{
			public MarkerItem(string text, HudRenderer.NeighborCheckAction action) : base(text, action)
			{
			}
			public override void Render(GuiPainter painter, int x, int y)
			{
				FormationEditor.shadowSprite.DrawTileScaled(1, (float)x, (float)y, 0, 3, painter);
			}
		}
		/// <summary>
		/// Action for one walker entry: it makes the walker the current GameState.inh and then
		/// takes the first matching branch below.
		/// </summary>
		private class EntityClickAction : IResettable
		{
			private Walker target;
			public EntityClickAction(Walker target)
			{
				this.target = target;
			}
			public void Execute()
			{
				GameState.inh = this.target;
				// Direction 5 walkers are handled as FlyingItem and only send a focus request with
				// their RewardId.
				if (this.target.Direction == 5)
				{
					NetworkSender.GetInstance().SendFocus(((FlyingItem)(object)GameState.inh).RewardId);
					return;
				}
				if (this.target.Direction == 0)
				{
					MainScene.iyh = (Actor)(object)this.target;
				}
				if (GameState.inh != null)
				{
					// Records the walker's position times Controller.Scale, minus the camera view,
					// as FormationEditor's active target.
					FormationEditor.GetInstance().activeTarget = new GridPoint((int)((float)GameState.inh.X * Controller.Scale - CameraViewport.GetShared().ViewX), (int)((float)GameState.inh.Y * Controller.Scale - CameraViewport.GetShared().ViewY));
				}
				// In town, the action opens TownScreen command 2 unless the scene is being
				// dragged. Elsewhere, when MainScene.iyh has a Team above 2000000000 and a
				// BadgeFrame other than 4, a wait box opens and that team is sent. Failing both, a
				// Direction 0 walker opens the main menu.
				if (GameScreen.CurrentScene == (TownScreen.Instance))
				{
					if (!TownScreen.isDragging)
					{
						TownScreen.GetInstance().OnCommand(2);
						return;
					}
				}
				else if (MainScene.iyh != null && MainScene.iyh.Team > 2000000000L)
				{
                    if (MainScene.iyh.BadgeFrame != 4)
                    {
						GameScreen.OpenWaitBox();
						PacketSender4.GetInstance().SendIntMarkDirty(MainScene.iyh.Team);
						return;
					}
				}
				else if (this.target.Direction == 0)
				{
					FormationEditor.GetInstance().OpenMainMenu();
				}
			}
        }
		/// <summary>
		/// Tries ScreenLimits.iqp at GameState.inp, then at x + 24, x - 24, y + 24 and y - 24,
		/// stopping at the first call that returns true. This order differs from the status-text
		/// search in TryOpenPopup, which tries x - 24 before x + 24 and y - 24 before y + 24.
		/// </summary>
		private class NeighborCheckAction : IResettable
		{
			public NeighborCheckAction()
			{
			}
			public void Execute()
			{
				int x = GameState.inp.X;
				int y = GameState.inp.Y;
				if (!GameScreen.ScreenLimits.iqp(x, y) && !GameScreen.ScreenLimits.iqp(x + 24, y) && !GameScreen.ScreenLimits.iqp(x - 24, y) && !GameScreen.ScreenLimits.iqp(x, y + 24))
				{
					GameScreen.ScreenLimits.iqp(x, y - 24);
					return;
				}
			}
		}
		/// <summary>
		/// Popup entry that draws its walker's overlay at the entry position, lowered by half the
		/// walker's PosX.
		/// </summary>
		private class EntityLabelItem : DrawCommand
		{
			private Walker entity;
			public EntityLabelItem(string text, HudRenderer.EntityClickAction action, Walker entity) : base(text, action)
			{
				this.entity = entity;
			}
			public override void Render(GuiPainter painter, int x, int y)
			{
				this.entity.DrawOverlay(painter, x, y + this.entity.PosX / 2, true);
			}
		}
	}
}
