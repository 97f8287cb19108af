/*
 * Runs a singleton login and lobby screen. It owns six text fields, a set of numbered DrawCommand
 * buttons and several button images, lays them out from the view height, and draws either a lobby
 * view or a login panel depending on the static isInLobby flag. Touch hit-tests in Tick and
 * HandleLobbyInput, key routing in OnKey, and the numeric codes handled by OnCommand and OnPointer
 * lead into login validation, server connection and the menu routing in RunMenuAction, often
 * through nested IResettable actions that reach back via GetInstance. Update2 drives the field
 * updates, the title easing and a countdown tied to the Audio statics. SaveSession and LoadSession
 * store account, credential and progress state under one key in a fixed field order.
 */
using System;
using Network;
using Game;
using App.Core;
using Core;
using Gameplay;
using Game.Screens;
using App.Localization;

namespace App.Dialogs {
    /// <summary>
    /// The nested action classes reach this screen through GetInstance or the static Instance
    /// field. A LoginScreen built any other way would not see their changes.
    /// </summary>
    public class LoginScreen : BaseScreen {
        /// <summary>
        /// Set to true by StartCountdown. TryEnterGame only takes the ScrollScreen.Show route when
        /// this is true, so before any countdown has started it falls through to StartLevel.
        /// </summary>
        public bool isReady;

    /// <summary>
    /// Filled in lazily by GetInstance. ShowConnectAction reads it directly, so GetInstance must
    /// have run before that action executes.
    /// </summary>
    public static LoginScreen Instance;

    /// <summary>
    /// Holds the username, limited to 20 characters. Show, DrawLobby, RunMenuAction, ExitToMenu and
    /// NeedsLogin compare its text, together with accountId, against the GetString5 value to choose
    /// a menu variant or a login packet.
    /// </summary>
    public TextField UserNameField;

    public TextField PasswordField;

    public TextField ConfirmField;

    public TextField ServerKeyField;

    /// <summary>
    /// Host mode updates and draws this field together with HostField. On the second host-mode
    /// press of command 1, the text after its first ':' is moved into PasswordField.
    /// </summary>
    public TextField PortField;

    /// <summary>
    /// Used only in host mode. On the second press of command 1, the text after its first ':'
    /// becomes the username, and the part before it may be remapped.
    /// </summary>
    public TextField HostField;

    /// <summary>
    /// Passed to Backdrop.DrawCheckbox. The constructor and InitializeLayout both set it to 0, and
    /// no other code here changes it.
    /// </summary>
    private int checkboxValue;

    /// <summary>
    /// Current vertical position of the title image drawn by DrawTitle. SmoothScroll eases it
    /// toward targetTitleY on every Update2.
    /// </summary>
    private int titleY;

    /// <summary>
    /// Target that titleY eases toward. UpdateLayout sets it to panelY / 2, or to panelY - 100
    /// while the on-screen keyboard is visible.
    /// </summary>
    private int targetTitleY;

    /// <summary>
    /// Its label is switched between Text172 and Text162 by ToggleMode to reflect the
    /// rememberCredentials flag.
    /// </summary>
    private DrawCommand rememberButton;

    /// <summary>
    /// Command-1 button at the bottom left of the panel. Command 5, ConnectToServer and
    /// ShowConnectAction assign it to ItemDown as the down-navigation target.
    /// </summary>
    private DrawCommand loginButton;

    private DrawCommand registerButton;

    private DrawCommand extrasButton;

    private DrawCommand closeExtrasButton;

    private DrawCommand menuActionButton;

    private DrawCommand linkButton;

    private DrawCommand idleButton;

    /// <summary>
    /// While this is true, Update2 also updates ConfirmField and ServerKeyField. Command 4 sets it;
    /// command 5 and ConnectToServer clear it and re-run the dialog layout.
    /// </summary>
    public bool isShowingExtras;

    /// <summary>
    /// Selects which branch of the countdown logic in Update2 runs. StartCountdown sets it, and
    /// Update2 clears it once the countdown has elapsed.
    /// </summary>
    public bool isCountingDown;

    public short[] shortValues;

    /// <summary>
    /// Panel rectangle. BuildLayout uses it to place the bottom buttons, DrawLoginPanel uses it for
    /// the title bar and scaled title image, and ShowConnectAction uses it to place the Continue
    /// button.
    /// </summary>
    public int panelX;

    public int panelY;

    public int panelWidth;

    public int panelHeight;

    /// <summary>
    /// Origin of the remember-credentials checkbox. Tick uses the same point for the checkbox hit
    /// rectangle and for the header click at an offset of +200, +2.
    /// </summary>
    public int toolbarX;

    public int toolbarY;

    /// <summary>
    /// Computed by UpdateLayout. It is clamped to the range 70..99, or forced to 80 on screens 128
    /// pixels wide or narrower.
    /// </summary>
    public int innerWidth;

    public int innerX;

    /// <summary>
    /// Timestamp from GameScreen.GetTicks. It is stamped by InitializeLayout and again when
    /// ValidateLogin succeeds.
    /// </summary>
    public long lastTickTime;

    public static int savedLevel;

    /// <summary>
    /// Set to true by LoadSession when no save exists, and persisted by SaveSession. When it is
    /// false after loading, LoadSession deletes the otx entry; command 55 clears it before saving.
    /// </summary>
    public static bool isNewSession;

    /// <summary>
    /// Selects between the lobby view and the login panel in both Draw and Tick. While it is true,
    /// Update2 does not update any text field.
    /// </summary>
    public static bool isInLobby;

    /// <summary>
    /// Persisted flag. When it is set and the CommandNames check passes, the lobby's left button
    /// and RunMenuAction open ScrollScreen instead of calling TryEnterGame.
    /// </summary>
    public static bool isLocalGame;

    /// <summary>
    /// Defaults to true. When it is false, SaveSession leaves out the username and password, and
    /// LoadSession reads them only if the stored flag is true, so this flag fixes the record
    /// layout.
    /// </summary>
    private bool rememberCredentials = true;

    public string saveName = StringResources.rks();

    /// <summary>
    /// Overwritten by ConnectToServer with the password text exactly as typed, while the packet it
    /// sends carries the lowercased form.
    /// </summary>
    public string savedPassword = StringResources.GetString5();

    /// <summary>
    /// The length of this array encodes the menu variant. Show replaces it with 4 labels (no
    /// account and no username) or 5 labels, and RunMenuAction and ExitToMenu branch on that
    /// length. It holds 3 labels until Show runs.
    /// </summary>
    private string[] menuLabels = new string[3]
        { StringTable.Text505, StringTable.Text507, StringTable.Text508 };

    public int lastInputX;

    public int lastInputY;

    /// <summary>
    /// -1 after Show and after each lobby release, 0 for the lobby's left button, 1 for the right
    /// button, and 4 for the reset button. RunMenuAction switches on it, and StartCountdown and
    /// ResumeOrMenuAction return to the lobby when it is 0.
    /// </summary>
    public sbyte menuState;

    /// <summary>
    /// Account identity, set by LoginWithCredentials and SetPendingLogin and persisted by
    /// SaveSession. A value other than GetString5 means an account is stored.
    /// </summary>
    private string accountId = StringResources.GetString5();

    private string accountToken = StringResources.GetString5();

    private TextureImage titleImage;

    /// <summary>
    /// Each of these arrays holds two frames, indexed by its matching button state: 0 for normal
    /// and 1 while pressed.
    /// </summary>
    private TextureImage[] menuButtonImages;

    private TextureImage[] resetButtonImages;

    private TextureImage[] infoButtonImages;

    /// <summary>
    /// Button states are 0 or 1. A touch inside the button's rectangle sets the state to 1, and the
    /// following release handling sets it back to 0.
    /// </summary>
    private int leftButtonState;

    private int rightButtonState;

    private int resetButtonState;

    private int infoButtonState;

    /// <summary>
    /// The countdown runs from countdownStart, in GameScreen.GetSeconds units, for
    /// countdownSeconds. GetRemainingTime and the expiry test in Update2 derive everything from
    /// these two fields.
    /// </summary>
    private int countdownSeconds;

    private int countdownStart;

    /// <summary>
    /// The last height given to UpdateLayout. It is kept so that later LayoutDialog calls reuse it
    /// without the caller passing it again.
    /// </summary>
    private int viewHeight;

    /// <summary>
    /// Two-step state for command 1. The first press turns it on and fills HostField and PortField;
    /// the second press splits those fields and turns it off. It also decides which field pair is
    /// updated and drawn.
    /// </summary>
    private bool isHostMode = false;

    /// <summary>
    /// Cleared by Show. NameEntryHandler sets it when GameBootstrap.CommandNames is null.
    /// </summary>
    public static bool needsNameInput = false;

    public string playerName = null;

    public string serverText = null;

    private int reservedValue;

    /// <summary>
    /// Set when a touch begins on the checkbox rectangle. A later IsDragging inside the same
    /// rectangle toggles rememberCredentials and clears this flag, which makes the checkbox a
    /// press-then-release control.
    /// </summary>
    private bool isTogglePressed = false;

    private bool reservedFlag;

    private int layoutStep;

    /// <summary>
    /// Builds the six fields. All of them start disabled and locked, and only UserNameField gets
    /// focus. UserNameField and ServerKeyField are capped at 20 characters, and four fields
    /// validate their characters.
    /// </summary>
    public LoginScreen() {
        this.HostField = new TextField(StringResources.rkt(), this, new NoOpAction());
        this.HostField.LabelText = StringResources.rkt();
        this.HostField.IsEnabled = false;
        this.HostField.IsLocked = true;
        this.HostField.SetMode(TouchKeyboard.SingleLineMode);
        this.PortField = new TextField(StringResources.rku(), this, new NoOpAction());
        this.PortField.LabelText = StringResources.rku();
        this.PortField.IsEnabled = false;
        this.PortField.IsLocked = true;
        this.PortField.SetMode(TouchKeyboard.SingleLineMode);
        this.UserNameField = new TextField(StringResources.rkv(), this, new NoOpAction());
        this.UserNameField.LabelText = StringResources.rkv();
        this.UserNameField.SetFocus(true);
        this.UserNameField.IsEnabled = false;
        this.UserNameField.IsLocked = true;
        this.UserNameField.SetMode(TouchKeyboard.SingleLineMode);
        this.UserNameField.SetMaxLength(20);
        this.PasswordField = new TextField(StringResources.GetString528(), this, new NoOpAction());
        this.PasswordField.LabelText = StringResources.GetString528();
        this.ConfirmField = new TextField(StringResources.rkw(), this, new NoOpAction());
        this.ServerKeyField = new TextField(StringResources.ptf(), this, new NoOpAction());
        this.ServerKeyField.LabelText = StringResources.rkx();
        this.ServerKeyField.SetMaxLength(20);
        this.PasswordField.ValidateChars = true;
        this.ConfirmField.ValidateChars = true;
        this.UserNameField.ValidateChars = true;
        this.ServerKeyField.ValidateChars = true;
        this.PasswordField.IsEnabled = false;
        this.ConfirmField.IsEnabled = false;
        this.ServerKeyField.IsEnabled = false;
        this.PasswordField.IsLocked = true;
        this.UserNameField.IsLocked = true;
        this.ConfirmField.IsLocked = true;
        this.ServerKeyField.IsLocked = true;
        // UpdateLayout runs BuildLayout, so all buttons and images exist once the constructor
        // returns. Draw and Tick index those image arrays without null checks.
        this.UpdateLayout(GameScreen.ViewHeight);
        this.PasswordField.SetMode(TouchKeyboard.MultilineMode);
        this.ConfirmField.SetMode(TouchKeyboard.MultilineMode);
        this.ServerKeyField.SetMode(TouchKeyboard.SingleLineMode);
        this.checkboxValue = 0;
    }

        /// <summary>
        /// Returns the shared instance, constructing it on the first call. Construction also runs
        /// the layout and all image loading.
        /// </summary>
        public static LoginScreen GetInstance() {
            return Instance == null ? Instance = new LoginScreen() : Instance;
        }

            /// <summary>
            /// Opens the Text044 dialog with code 54. OnCommand handles code 54 by calling
            /// SaveSession.
            /// </summary>
            public override void OnClose() {
                GameScreen.OpenDialogWithCode(StringTable.Text044, 54);
            }

            /// <summary>
            /// Rebuilds the layout, loads the backdrop, creates a new Actor as
            /// GameBootstrap.Connection, and then enters the lobby with menuState -1. BuildLayout
            /// runs twice here, directly and again inside UpdateLayout.
            /// </summary>
            public override void Show() {
                GetInstance().InitializeLayout();
                this.BuildLayout();
                GameScreen.Backdrop.LoadSprites();
                needsNameInput = false;
                GameBootstrap.Connection = new Actor();
                this.UpdateLayout(GameScreen.ViewHeight);
                base.Show();
                this.menuState = -1;
                isInLobby = true;
                // Chooses the menu variant. With no account and no username the menu has 4 labels.
                // If a username is present, the 5-label menu's first entry is Text507 followed by
                // ots and the name. Otherwise the menu has 5 plain labels.
                if (this.accountId.Equals(StringResources.GetString5()) && this.UserNameField.GetText().Equals(StringResources.GetString5())) {
                    this.menuLabels = new string[4] {
                        StringTable.Text505,
                        StringTable.Text509,
                        StringTable.Text163,
                        StringTable.Text168
                    };
                } else if (!this.UserNameField.GetText().Equals(StringResources.GetString5())) {
                    this.menuLabels = new string[5] {
                        StringTable.Text507 + (!this.UserNameField.GetText().Equals(StringResources.GetString5()) ? StringResources.ots() + this.UserNameField.GetText() : StringResources.GetString5()),
                        StringTable.Text505,
                        StringTable.Text508,
                        StringTable.Text163,
                        StringTable.Text168
                    };
                } else if (this.UserNameField.GetText().Equals(StringResources.GetString5())) {
                    this.menuLabels = new string[5] {
                        StringTable.Text507,
                        StringTable.Text505,
                        StringTable.Text508,
                        StringTable.Text163,
                        StringTable.Text168
                    };
                }
                // Starts a 15-second countdown on Show, but only when none is running and
                // Audio.msc is non-null.
                if (!this.isCountingDown && Audio.msc != null) {
                    GetInstance().StartCountdown(15);
                }
            }

            /// <summary>
            /// Shows the Text342 prompt. Its action, ResetSessionAction, tears down both sessions
            /// and opens the loading screen.
            /// </summary>
            public void ShowResetDialog() {
                GameScreen.ShowDialog(StringTable.Text342, new ResetSessionAction());
            }

            /// <summary>
            /// Leaves focus only on UserNameField. OnKey sends keys to the first focused field, so
            /// this makes username input take priority.
            /// </summary>
            public void ResetFieldVisibility() {
                this.PasswordField.SetFocus(false);
                this.ConfirmField.SetFocus(false);
                this.UserNameField.SetFocus(true);
                this.HostField.SetFocus(false);
                this.PortField.SetFocus(false);
            }

            /// <summary>
            /// Clears the ReelGame flags and GameState.inu, stamps lastTickTime and resets the
            /// title scroll. Unless MapId is 25 it calls ScreenLimits.iqp(26, true), then centres
            /// the connection actor and moves the camera to (0, -500).
            /// </summary>
            public void InitializeLayout() {
                ReelGame.spinState = 0;
                ReelGame.isReady = false;
                GameState.inu = -1;
                this.lastTickTime = GameScreen.GetTicks();
                this.ResetScroll();
                if (GameState.MapId != 25) {
                    GameScreen.ScreenLimits.iqp(26, true);
                }
                // Places the actor at half the map width in pixels plus 30. For example, with 40
                // columns: 40 * 24 / 2 + 30 = 510, which is assigned to both X and StartX.
                GameBootstrap.Connection.X = GameBootstrap.Connection.StartX = GameState.MapColumns * 24 / 2 + 30;
                CameraViewport.GetShared().JumpTo(0, -500);
                this.checkboxValue = 0;
            }

            /// <summary>
            /// Loads the title image from the default label prefix plus rkl when DebugLevel is 6,
            /// and from the prefix plus rkm otherwise.
            /// </summary>
            public void LoadTitleImage() {
                if (GameBootstrap.DebugLevel == 6) {
                    this.titleImage = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.rkl());
                } else {
                    this.titleImage = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.rkm());
                }
            }

            /// <summary>
            /// Creates the numbered buttons that OnCommand dispatches on. Extras and close-extras
            /// share the bottom-right slot, and register and login share the bottom-left slot, each
            /// at half of Controller.Stage above the panel bottom. It then loads the title, button
            /// and speaker images.
            /// </summary>
            public void BuildLayout() {
                this.idleButton = new DrawCommand(StringTable.Text002, 0);
                this.extrasButton = new DrawCommand(StringTable.Text329, 4, this.panelX + this.panelWidth - BaseScreen.SlotSize / 2 - 30, this.panelY + this.panelHeight - Controller.Stage / 2);
                this.registerButton = new DrawCommand(StringTable.Text329, 3, this.panelX + BaseScreen.SlotSize / 2 + 30, this.panelY + this.panelHeight - Controller.Stage / 2);
                this.loginButton = new DrawCommand(StringTable.Text042, 1, this.panelX + BaseScreen.SlotSize / 2 + 30, this.panelY + this.panelHeight - Controller.Stage / 2);
                this.rememberButton = new DrawCommand(StringTable.Text162, 2);
                this.closeExtrasButton = new DrawCommand(StringTable.Text385, 5, this.panelX + this.panelWidth - BaseScreen.SlotSize / 2 - 30, this.panelY + this.panelHeight - Controller.Stage / 2);
                this.menuActionButton = new DrawCommand(StringTable.Text042, 104);
                this.linkButton = new DrawCommand(StringResources.rkn(), 6, GameScreen.Slots[2].X + BaseScreen.SlotSize / 2, GameScreen.ViewHeight - 3 - Controller.Stage);
                // If Network2.mrg returns Base64 text for oyw, the title image is decoded from it.
                // Otherwise the rko resource is loaded.
                string bV = Network2.mrg(StringResources.oyw());
                if (bV != null)
                    this.titleImage = TextureImage.FromBytes(Convert.FromBase64String(bV));
                else
                    this.titleImage = TextureImage.LoadResource(StringResources.rko());
                this.menuButtonImages = new TextureImage[2];
                this.resetButtonImages = new TextureImage[2];
                this.infoButtonImages = new TextureImage[2];
                // Loads two frames for each button type. Frame names are the default label prefix,
                // a per-button resource and the index 0 or 1.
                for (int index = 0; index < 2; ++index) {
                    this.menuButtonImages[index] = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.rkp() + index);
                    this.resetButtonImages[index] = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.rkq() + index);
                    this.infoButtonImages[index] = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.rkr() + index);
                }
                // Speaker icons are built only once. When they already exist the method stops
                // here, after all other images have been reloaded.
                if (HudRenderer.SpeakerIcons != null)
                    return;
                string bV1 = Network2.mrg(StringResources.oyu());
                string bV2 = Network2.mrg(StringResources.oyv());
                if (bV1 == null || bV2 == null)
                    return;
                // Any decode failure is swallowed and SpeakerIcons stays null, so the next
                // BuildLayout call tries again.
                try {
                    HudRenderer.SpeakerIcons = new TextureImage[2] {
                TextureImage.FromBytes(Convert.FromBase64String(bV1)),
                TextureImage.FromBytes(Convert.FromBase64String(bV2))
                    };
                }
                catch (Exception) {
                }
            }

            /// <summary>
            /// Arms the countdown for a seconds. It also sets Audio.mse to Network2.mre() when
            /// Audio.msc is non-null and to 0 otherwise; 0 disables the delayed prompt branch in
            /// Update2, which needs mse &gt; 0. Clearing Audio.msf lets that prompt open again.
            /// </summary>
            public void StartCountdown(int a) {
                this.isReady = true;
                this.countdownSeconds = a;
                this.countdownStart = GameScreen.GetSeconds();
                this.isCountingDown = true;
                if (this.menuState == 0)
                    isInLobby = true;
                if (Audio.msc != null)
                    Audio.mse = Network2.mre();
                else
                    Audio.mse = 0L;
                Audio.msf = false;
            }

            /// <summary>
            /// Seconds left, computed as countdownSeconds minus elapsed seconds. For example, a
            /// 15-second countdown started at 100 gives 9 at time 106. Once elapsed time passes the
            /// duration the value is negative, and Update2 then ends the countdown.
            /// </summary>
            public int GetRemainingTime() {
                return this.countdownSeconds - (GameScreen.GetSeconds() - this.countdownStart);
            }

            public void EmptyHook() {
            }

            /// <summary>
            /// Stores the height, computes the inner width and x, lays out the dialog and rebuilds
            /// the buttons, then snaps titleY to panelY / 2 and clears the four navigation links.
            /// </summary>
            public void UpdateLayout(int a) {
                this.viewHeight = a;
                this.targetTitleY = a / 2 - 80;
                this.ResetScroll();
                this.innerWidth = GameScreen.ScreenWidth - 30;
                if (this.innerWidth < 70)
                    this.innerWidth = 70;
                if (this.innerWidth > 99)
                    this.innerWidth = 99;
                // Subtraction binds tighter than >>, so this is (ScreenWidth - innerWidth) / 2 +
                // 29. For example, width 320 clamps innerWidth to 99, giving (221 >> 1) + 29 =
                // 139.
                this.innerX = (GameScreen.ScreenWidth - this.innerWidth >> 1) + 29;
                // On narrow screens width 80 is used. At ScreenWidth 128 this gives (48 >> 1) + 20
                // = 44.
                if (GameScreen.ScreenWidth <= 128) {
                    this.innerWidth = 80;
                    this.innerX = (GameScreen.ScreenWidth - this.innerWidth >> 1) + 20;
                }
                // Shifts innerX left by 40 for each Difficulty step above 1. Difficulty 2 moves it
                // 40 pixels left.
                this.innerX -= (Controller.Difficulty - 1) * 40;
                GameScreen.Backdrop.LoadSprites();
                GameScreen.Backdrop.LayoutDialog(this, a);
                this.BuildLayout();
                this.targetTitleY = this.panelY / 2;
                this.titleY = this.targetTitleY;
                this.ItemRight = this.ItemLeft = this.ItemDown = this.ItemUp = null;
                // With the keyboard up, only the target moves to panelY - 100. titleY stays at
                // panelY / 2 and eases toward the target through SmoothScroll.
                if (UnityEngine.TouchScreenKeyboard.visible)
                    this.targetTitleY = this.panelY - 100;
            }

            /// <summary>
            /// Maps pointer codes to actions. Code 4 opens a single-line keyboard whose
            /// TextEntryHandler passes the entered text to ShowNotice. Codes 6 and 7 open URLs
            /// built from DebugLevel and the version and channel. Code 8 does nothing.
            /// </summary>
            public override void OnPointer(int a, int b) {
                switch (a) {
                    case 2:
                        GameScreen.OpenDialogWithCode(StringTable.Text044, 54);
                        break;
                    case 3:
                        GameScreen.ShowDialogCode(StringTable.Text342, 55);
                        break;
                    case 4:
                        TouchKeyboard.Open(StringTable.Text164, TouchKeyboard.SingleLineMode, StringResources.GetString5(), new TextEntryHandler(this), false);
                        break;
                    case 5:
                        OptionsScreen.GetInstance().Show();
                        break;
                    case 6:
                        GameBootstrap.OpenUrl(StringResources.rky() + GameBootstrap.DebugLevel);
                        break;
                    case 7:
                        GameBootstrap.OpenUrl(StringResources.rkz() + GameBootstrap.AppVersion + StringResources.rla() + GameBootstrap.DebugLevel + StringResources.rlb() + GameBootstrap.BuildChannel);
                        break;
                    case 8:
                        break;
                    case 9:
                        ItemCatalog.gcy();
                        GameScreen.ShowDialog(StringTable.Text169 + StringTable.Text168, new ResetSessionAction());
                        break;
                }
            }

            /// <summary>
            /// While the on-screen keyboard is visible, it clears the drag flag and drops
            /// TouchKeyboard.Keyboard before switching to OptionsScreen.
            /// </summary>
            public void CloseDialog() {
                if (UnityEngine.TouchScreenKeyboard.visible) {
                    GameScreen.IsDragging = false;
                    TouchKeyboard.Keyboard = null;
                }
                OptionsScreen.GetInstance().Show();
            }

            /// <summary>
            /// While the on-screen keyboard is visible, it clears the drag and title flags and sets
            /// the keyboard inactive.
            /// </summary>
            public override void OnIndexReset() {
                if (UnityEngine.TouchScreenKeyboard.visible) {
                    GameScreen.IsDragging = false;
                    GameScreen.IsTitleShown = false;
                    TouchKeyboard.Keyboard.active = false;
                }
                ObjectList list = new ObjectList();
                list.Add(new DrawCommand(StringTable.Text163, 4, this));
                list.Add(new DrawCommand(StringTable.Text168, 9, this));
            }

            /// <summary>
            /// Runs a ShowErrorAction, whose Execute opens the ruy URL.
            /// </summary>
            public void ShowNotice(string a) {
                new ShowErrorAction(a).Execute();
            }

            /// <summary>
            /// Flips rememberCredentials. The label becomes Text172 when the flag turns on and
            /// Text162 when it turns off. SaveSession reads the flag to decide whether credentials
            /// are stored.
            /// </summary>
            protected void ToggleMode() {
                if (!this.rememberCredentials) {
                    this.rememberCredentials = true;
                    this.rememberButton.Label = StringTable.Text172;
                    return;
                }
                this.rememberCredentials = false;
                this.rememberButton.Label = StringTable.Text162;
            }

            protected void ShowExtraOptions() {
                this.isShowingExtras = true;
                GameScreen.Backdrop.LayoutDialog(this, this.viewHeight);
            }

            /// <summary>
            /// Checks in a fixed order: username, password and confirmation must not equal
            /// GetString5, and password must equal confirmation. The first failure shows
            /// ValueSetI[0..3] and refocuses that field, except for a mismatch, which refocuses
            /// nothing. On success, the game-mode menu opens directly, or after a Text510 dialog
            /// with code 102 if a server key was entered.
            /// </summary>
            protected void ValidateLogin() {
                if (this.UserNameField.GetText().Equals(StringResources.GetString5())) {
                    GameScreen.OpenDialog(StringTable.ValueSetI[0]);
                    this.UserNameField.SetFocus(true);
                }
                else if (this.PasswordField.GetText().Equals(StringResources.GetString5())) {
                    GameScreen.OpenDialog(StringTable.ValueSetI[1]);
                    this.PasswordField.SetFocus(true);
                }
                else if (this.ConfirmField.GetText().Equals(StringResources.GetString5())) {
                    GameScreen.OpenDialog(StringTable.ValueSetI[2]);
                    this.ConfirmField.SetFocus(true);
                }
                else if (!this.PasswordField.GetText().Equals(this.ConfirmField.GetText())) {
                    GameScreen.OpenDialog(StringTable.ValueSetI[3]);
                }
                else {
                    GameScreen.CloseOverlays();
                    this.lastTickTime = GameScreen.GetTicks();
                    if (!this.ServerKeyField.GetText().Equals(StringResources.GetString5())) {
                        GameScreen.OpenDialogWithCode(StringTable.Text510, 102);
                    }
                    else {
                        this.ShowGameModeMenu();
                    }
                }
            }

            /// <summary>
            /// Central dispatcher for the button and dialog codes. Codes 51–53 come from the
            /// game-mode menu, 54–55 from the close and reset dialogs, 100 from the modal text
            /// screen, and 104 from the menu action button.
            /// </summary>
            public override void OnCommand(int a) {
                switch (a) {
                    case 1: {
                            // Command 1 is refused with a Text511 dialog that has a no-op action
                            // while StartScreen.musicEnabled is false.
                            if (!StartScreen.musicEnabled) {
                                GameScreen.ShowDialog(StringTable.Text511, new EmptyAction());
                            }
                            else {
                                if (isInLobby) {
                                    this.ItemLeft = this.ItemDown = this.ItemUp = null;
                                }
                                // The CommandNames check is true when the first entry's first
                                // string is longer than 1 character, or when a second entry exists
                                // and is non-null. In that case ScrollScreen opens. If either
                                // field differs from rlc, the level starts; only when both equal
                                // rlc does host mode run.
                                if (GameBootstrap.CommandNames[0][0].Length > 1 || GameBootstrap.CommandNames[0].Length > 1 && GameBootstrap.CommandNames[0][1] != null) {
                                    ScrollScreen.GetInstance().Show();
                                }
                                else if (this.UserNameField.GetText() != StringResources.rlc() || this.PasswordField.GetText() != StringResources.rlc()) {
                                    ScrollScreen.GetInstance().StartLevel();
                                }
                                else {
                                    // The first press fills the host and port fields with rld and
                                    // rle and returns. The next press parses them.
                                    if (!this.isHostMode) {
                                        this.isHostMode = true;
                                        this.HostField.SetFocus(true);
                                        this.PortField.SetFocus(false);
                                        this.HostField.SetText(StringResources.rld());
                                        this.PortField.SetText(StringResources.rle());
                                        return;
                                    }
                                    // Splits the host text at its first ':'. For "abc:def" the
                                    // username becomes "def" and the host "abc". A host equal to
                                    // rlf or rlh is then replaced with rlg or rli. Without a ':'
                                    // nothing changes.
                                    for (int index = 0; index < this.HostField.GetText().Length; ++index) {
                                        if (this.HostField.GetText()[index] == ':') {
                                            try {
                                                this.UserNameField.SetText(this.HostField.GetText().Substring(index + 1, this.HostField.GetText().Length - (index + 1)));
                                                this.HostField.SetText(this.HostField.GetText().Substring(0, index));
                                                if (this.HostField.GetText() == StringResources.rlf()) {
                                                    this.HostField.SetText(StringResources.rlg());
                                                }
                                                else if (this.HostField.GetText() == StringResources.rlh()) {
                                                    this.HostField.SetText(StringResources.rli());
                                                }
                                            }
                                            catch (Exception) {
                                                continue;
                                            }
                                            break;
                                        }
                                    }
                                    // Splits the port text the same way: the text after the first
                                    // ':' becomes the password and the text before it stays as the
                                    // port.
                                    for (int index = 0; index < this.PortField.GetText().Length; ++index) {
                                        if (this.PortField.GetText()[index] == ':') {
                                            this.PasswordField.SetText(this.PortField.GetText().Substring(index + 1, this.PortField.GetText().Length - (index + 1)));
                                            this.PortField.SetText(this.PortField.GetText().Substring(0, index));
                                            break;
                                        }
                                    }
                                    this.isHostMode = false;
                                    ScrollScreen.GetInstance().StartLevel();
                                }
                            }
                            break;
                        }
                    case 2:
                        this.ToggleMode();
                        break;
                    case 3:
                        this.ValidateLogin();
                        break;
                    case 4:
                        this.ShowExtraOptions();
                        break;
                    case 5:
                        this.isShowingExtras = false;
                        this.ItemDown = this.loginButton;
                        GameScreen.Backdrop.LayoutDialog(this, this.viewHeight);
                        break;
                    case 6:
                        // Opens rlj on mobile and rlk on web. Other platforms do nothing.
                        if (GameBootstrap.PlatformKind == GameBootstrap.PlatformMobile) {
                            GameBootstrap.OpenUrl(StringResources.rlj());
                            break;
                        }
                        else if (GameBootstrap.PlatformKind == GameBootstrap.PlatformWeb) {
                            GameBootstrap.OpenUrl(StringResources.rlk());
                            break;
                        }
                        break;
                    case 50:
                        GameScreen.OpenDialog(StringTable.Text170);
                        break;
                    case 51:
                        this.ConnectToServer();
                        break;
                    case 52:
                    case 101:
                        break;
                    case 53:
                        GameBootstrap.OpenUrl(StringResources.rll());
                        break;
                    case 54:
                        this.SaveSession();
                        break;
                    case 55:
                        isNewSession = false;
                        SaveSession();
                        // Deletes the otx entry through gdc before showing the exit prompt, after
                        // isNewSession has been cleared and saved.
                        ItemCatalog.gdc(StringResources.otx());
                        MainScene.jaw().ShowExitPrompt();
                        break;
                    case 100: {
                            // Reads the modal screen's text and shows it through ShowNotice,
                            // unless it equals GetString5.
                            string text = GameScreen.ModalScreen.GetText();
                            if (!text.Equals(StringResources.GetString5()))
                                this.ShowNotice(text);
                            break;
                        }
                    case 102:
                        this.ShowGameModeMenu();
                        break;
                    case 103:
                        break;
                    case 104:
                        this.RunMenuAction();
                        break;
                    case 105:
                        // Returns to the lobby and clears all four navigation links, so the lobby
                        // has no focus targets.
                        this.ItemRight = this.ItemLeft = this.ItemDown = this.ItemUp = null;
                        isInLobby = true;
                        break;
                }
            }
            
            /// <summary>
            /// Shows a wait box and sends the lowercased username and password together with the
            /// server key text unchanged. It then hides the extra fields and re-lays out the dialog
            /// with loginButton as the down target.
            /// </summary>
            public void ConnectToServer()
        {
            GameScreen.OpenWaitBox();
            GameScreen.LoadCurrentTile();
            PacketSender4.GetInstance().SendStringTripleP(this.UserNameField.GetText().ToLower(), this.PasswordField.GetText().ToLower(), this.ServerKeyField.GetText());
            // Keeps the password as typed, not in the lowercased form that was sent.
            this.savedPassword = this.PasswordField.GetText();
            this.isShowingExtras = false;
            this.ItemDown = this.loginButton;
            GameScreen.Backdrop.LayoutDialog(this, this.viewHeight);
        }

            /// <summary>
            /// The three buttons carry codes 51, 52 and 53. OnCommand maps them to ConnectToServer,
            /// no action, and opening rll.
            /// </summary>
            protected void ShowGameModeMenu() {
                GameScreen.MessageBox.Open(StringTable.Text175, new DrawCommand(StringTable.Text004, 51), new DrawCommand(StringTable.Text015, 52), new DrawCommand(StringTable.Text174, 53));
            }

            /// <summary>
            /// If the trimmed, lowercased username equals rlm, the device's unique identifier is
            /// shown in a dialog; routing still continues afterwards. Routing: CommandNames null or
            /// setup complete plays the current line, the CommandNames check together with isReady
            /// opens ScrollScreen, and anything else starts the level.
            /// </summary>
            protected void TryEnterGame() {
                string lower1 = this.UserNameField.GetText().ToLower().Trim();
                this.PasswordField.GetText();
                if (lower1.ToLower().Equals(StringResources.rlm()))
                    GameScreen.OpenDialog(UnityEngine.SystemInfo.deviceUniqueIdentifier ?? StringResources.GetString5());
                if (GameBootstrap.CommandNames == null || GameBootstrap.IsSetupComplete)
                    ScrollScreen.GetInstance().PlayCurrentLine();
                else if ((GameBootstrap.CommandNames[0][0].Length > 1 || GameBootstrap.CommandNames[0].Length > 1 && GameBootstrap.CommandNames[0][1] != null) && GetInstance().isReady)
                    ScrollScreen.GetInstance().Show();
                else
                    ScrollScreen.GetInstance().StartLevel();
            }

        /// <summary>
        /// Runs every frame. It updates the visible text fields, eases the title and runs
        /// ScreenLimits.iqs, then steps the countdown state machine driven by isCountingDown and
        /// the Audio statics.
        /// </summary>
        public override void Update2() {
            // Fields are updated only outside the lobby, while this screen is current and no
            // overlay is open. Host mode updates the host and port pair instead of the username
            // and password pair.
            if (!isInLobby && (this == GameScreen.CurrentScene && GameScreen.OverlayScreen == null)) {
                if (this.isHostMode) {
                    this.HostField.Update();
                    this.PortField.Update();
                }
                else {
                    this.UserNameField.Update();
                    this.PasswordField.Update();
                }
                if (this.isShowingExtras) {
                    this.ConfirmField.Update();
                    this.ServerKeyField.Update();
                }
            }
            this.SmoothScroll();
            GameScreen.ScreenLimits.iqs();
            if (!this.isCountingDown) {
                // With no countdown and Audio.msd set: if a modal other than a message box showing
                // Text041 is open, the session is reset and the screen reshown with a 35-second
                // countdown.
                if (Audio.msc != null && Audio.msd > 0L) {
                    if (GameScreen.ActiveModal != null && (GameScreen.ActiveModal != GameScreen.MessageBox || !((MessageWindow)GameScreen.ActiveModal).ContainsText(StringTable.Text041))) {
                        MainScene.jaw().ResetSession();
                        GetInstance().StartCountdown(35);
                        GetInstance().Show();
                    }
                    else if (Network2.mre() - Audio.msd > 60000L) {
                        MainScene.jaw().ResetSession();
                        GetInstance().StartCountdown(10);
                        GetInstance().Show();
                    }
                }
            }
            else if (GameScreen.GetSeconds() - this.countdownStart > this.countdownSeconds) {
                this.isCountingDown = false;
                GameScreen.ActiveModal = null;
                if (Audio.msc != null) {
                    Audio.msd = Network2.mre();
                    ScrollScreen.GetInstance().StartLevel();
                }
            }
            else if (GameScreen.ActiveModal != null && GameScreen.ActiveModal == GameScreen.MessageBox) {
                MessageWindow messageWindow = (MessageWindow)GameScreen.ActiveModal;
                if (messageWindow.ContainsText(StringTable.Text512))
                    messageWindow.SetText(StringTable.Text512 + GetInstance().GetRemainingTime() + StringTable.Text513);
            }
            else if (Audio.msc != null && !Audio.msf && Audio.mse > 0L) {
                if (GameScreen.ActiveModal == null) {
                    if (Network2.mre() - Audio.mse >= 5000L) {
                        Audio.msf = true;
                        GameScreen.OpenMenu(StringTable.Text512 + GetInstance().GetRemainingTime() + StringTable.Text513);
                    }
                }
                else if (Network2.mre() - Audio.mse >= 3000L)
                    GameScreen.ActiveModal = null;
            }
        }

        /// <summary>
        /// Moves titleY by half of the remaining gap each frame. From -50 toward 100 it steps to
        /// 25, then 62, then 81. Because of the shift, a gap of +1 gives a step of 0 and titleY
        /// stays one short, while a gap of -1 gives -1 and titleY arrives.
        /// </summary>
        public void SmoothScroll()
        {
            if (this.targetTitleY != this.titleY)
                this.titleY += this.targetTitleY - this.titleY >> 1;
        }

        /// <summary>
        /// Puts the title at -50, above the top edge, so the next SmoothScroll frames slide it into
        /// place.
        /// </summary>
        public void ResetScroll()
        {
            this.titleY = -50;
        }

        public override void OnKey(int a)
        {
            // Only the first focused field in this order receives the key: username, password,
            // confirm, server key, host, then port. The base screen receives every key regardless.
            if (this.UserNameField.IsFocused())
                this.UserNameField.HandleKey(a);
            else if (this.PasswordField.IsFocused())
                this.PasswordField.HandleKey(a);
            else if (this.ConfirmField.IsFocused())
                this.ConfirmField.HandleKey(a);
            else if (this.ServerKeyField.IsFocused())
                this.ServerKeyField.HandleKey(a);
            else if (this.HostField.IsFocused())
                this.HostField.HandleKey(a);
            else if (this.PortField.IsFocused())
                this.PortField.HandleKey(a);
            base.OnKey(a);
        }

            /// <summary>
            /// Draws the scaled content, then the lobby, or the login panel when this screen is
            /// current with no modal or overlay. The bottom corner buttons are drawn only when no
            /// modal is open, before the base draw and a canvas flush.
            /// </summary>
            public override void Draw(GuiPainter a) {
                this.DrawContent(a);
                GameScreen.BeginCameraTransform(a);
                if (isInLobby)
                    this.DrawLobby(a);
                else if (this == GameScreen.CurrentScene && GameScreen.ActiveModal == null && GameScreen.OverlayScreen == null)
                    this.DrawLoginPanel(a);
                if (GameScreen.ActiveModal == null) {
                    // The reset button sits 5 pixels in from the bottom-left corner. Tick's hit
                    // rectangle (5, ScreenHeight - height - 5) uses the same offsets.
                    a.DrawImageAt(this.resetButtonImages[this.resetButtonState], (float) (this.resetButtonImages[0].TileWidth() / 2 + 5), (float) (GameScreen.ScreenHeight - this.resetButtonImages[0].TileHeight() / 2 - 5), 3);
                    Fonts.BodyFont.DrawText(a, StringTable.Text514, (float) (this.resetButtonImages[0].TileWidth() / 2 + 5 + 7), (float) (GameScreen.ScreenHeight - this.resetButtonImages[0].TileHeight() - 1), 2);
                    // On web the info button is hidden while in the lobby. Tick applies the same
                    // condition before hit-testing it.
                    if (GameBootstrap.PlatformKind != GameBootstrap.PlatformWeb || !isInLobby) {
                        a.DrawImageAt(this.infoButtonImages[this.infoButtonState], (float)(GameScreen.ScreenWidth - this.infoButtonImages[0].TileWidth() / 2 - 5), (float)(GameScreen.ScreenHeight - this.infoButtonImages[0].TileHeight() / 2 - 5), 3);
                        Fonts.BodyFont.DrawText(a, isInLobby ? StringTable.Text167 : StringTable.Text163, (float) (GameScreen.ScreenWidth - this.infoButtonImages[0].TileWidth() / 2 - 5), (float) (GameScreen.ScreenHeight - this.infoButtonImages[0].TileHeight() - 1), 2);
                    }
                }
                GameScreen.BeginCameraTransform(a);
                base.Draw(a);
                GameScreen.FlushCanvas(a);
            }

            /// <summary>
            /// Draws the title above the screen centre and two menu buttons 5 pixels on either side
            /// of the centre line. The left label is Text506 when there is no account and no
            /// username, and Text507 otherwise.
            /// </summary>
            private void DrawLobby(GuiPainter a) {
                GameScreen.BeginCameraTransform(a);
                a.DrawImageAt(this.titleImage, (float)(GameScreen.ScreenWidth / 2), (float)(GameScreen.ScreenHeight / 2 - this.titleImage.TileHeight() / 2), 3);
                a.DrawImageAt(this.menuButtonImages[this.leftButtonState], (float)(GameScreen.ScreenWidth / 2 - this.menuButtonImages[this.leftButtonState].TileWidth() - 5), (float)(GameScreen.ScreenHeight / 2 + this.menuButtonImages[this.leftButtonState].TileHeight()), 0);
                Fonts.Bold.DrawText(a, this.accountId.Equals(StringResources.GetString5()) && this.UserNameField.GetText().Equals(StringResources.GetString5()) ? StringTable.Text506 : StringTable.Text507, (float) (GameScreen.ScreenWidth / 2 - this.menuButtonImages[this.leftButtonState].TileWidth() / 2 - 5), (float) (GameScreen.ScreenHeight / 2 + this.menuButtonImages[this.leftButtonState].TileHeight() + 5), 2);
                a.DrawImageAt(this.menuButtonImages[this.rightButtonState], (float)(GameScreen.ScreenWidth / 2 + 5), (float)(GameScreen.ScreenHeight / 2 + this.menuButtonImages[this.rightButtonState].TileHeight()), 0);
                Fonts.Bold.DrawText(a, StringTable.Text330, (float) (GameScreen.ScreenWidth / 2 + 5 + this.menuButtonImages[this.rightButtonState].TileWidth() / 2), (float) (GameScreen.ScreenHeight / 2 + this.menuButtonImages[this.rightButtonState].TileHeight() + 5), 2);
                // The row of value sprites is skipped while the active modal is the one returned
                // by TouchInput.hnf.
                if (GameScreen.ActiveModal == TouchInput.hnf())
                    return;
                // Centres the row of value sprites. For width 40 and 3 sprites on an 800-pixel
                // screen: 400 - 20 - (35 * 3 / 2 = 52) + 45 * i gives x = 328, 373, 418.
                // HandleLobbyInput hit-tests the same positions.
                for (int index = 0; index < OptionsScreen.GetInstance().valueSprites.Length; ++index)
                    a.DrawImageTopLeft(OptionsScreen.GetInstance().valueSprites[index], GameScreen.ScreenWidth / 2 - OptionsScreen.GetInstance().valueSprites[index].TileWidth() / 2 - (OptionsScreen.GetInstance().valueSprites[index].TileWidth() - 5) * OptionsScreen.GetInstance().valueSprites.Length / 2 + (OptionsScreen.GetInstance().valueSprites[index].TileWidth() + 5) * index, GameScreen.ScreenHeight - OptionsScreen.GetInstance().valueSprites[index].TileHeight() - 5);
            }

            /// <summary>
            /// Multiplies the GUI matrix by Controller.Scale around the origin, draws
            /// ScreenLimits.iqq, then multiplies by the inverse scale so later drawing is unscaled.
            /// </summary>
            public override void DrawContent(GuiPainter a) {
                UnityEngine.GUIUtility.ScaleAroundPivot(new UnityEngine.Vector2(Controller.Scale, Controller.Scale), UnityEngine.Vector2.zero);
                GameScreen.ScreenLimits.iqq(a);
                UnityEngine.GUIUtility.ScaleAroundPivot(new UnityEngine.Vector2(1f / Controller.Scale, 1f / Controller.Scale), UnityEngine.Vector2.zero);
            }

        private void DrawLoginPanel(GuiPainter a) {
            GameScreen.Backdrop.DrawTitleBar(a, panelX, panelY, panelWidth, panelHeight, -1, false);
            // Removes a quarter of each dimension, so the title is drawn at 75%. A 200-wide image
            // loses 50, is drawn 150 wide, and starts 75 left of the panel centre, sitting its
            // drawn height plus 10 above panelY.
            int width = this.titleImage.TileWidth() * 25 / 100;
            int height = this.titleImage.TileHeight() * 25 / 100;
            a.DrawTextureFlippedInt(this.titleImage, panelX + panelWidth / 2 - (this.titleImage.TileWidth() - width) / 2, panelY - (this.titleImage.TileHeight() - height) - 10, this.titleImage.TileWidth() - width, this.titleImage.TileHeight() - height, 0);
            // Host mode shows the host and port fields in place of username and password, matching
            // the pair that Update2 updates.
            if (this.isHostMode) {
                this.HostField.Draw(a);
                this.PortField.Draw(a);
            } else {
                this.UserNameField.Draw(a);
                this.PasswordField.Draw(a);
            }
            GameScreen.BeginCameraTransform(a);
            GameScreen.Backdrop.DrawCheckbox(a, this.toolbarX, this.toolbarY, this.checkboxValue, this.rememberCredentials);
            // The header is placed at toolbarX + 200, toolbarY + 2, the same point Tick passes to
            // StartScreen.HandleClick.
            StartScreen.GetInstance().DrawHeader(a, this.toolbarX + 200, this.toolbarY + 2);
        }

            /// <summary>
            /// The title is hidden while the on-screen keyboard is visible. Otherwise it is drawn
            /// at the eased titleY.
            /// </summary>
            public void DrawTitle(GuiPainter a) {
                if (UnityEngine.TouchScreenKeyboard.visible)
                    return;
                a.DrawImageAt(this.titleImage, (float) GameScreen.CenterX, (float) this.titleY, 3);
            }

            /// <summary>
            /// Handles the two corner buttons in two phases. A touch inside a button locks the
            /// screen, consumes the touch and marks the button pressed. Later, with IsDragging set
            /// while locked, the action runs if the point is still inside. Lobby or login-panel
            /// input follows.
            /// </summary>
            public override void Tick() {
                if (GameScreen.IsTouchActive) {
                    if (GameScreen.PointInRectInt(5, GameScreen.ScreenHeight - this.resetButtonImages[0].TileHeight() - 5, this.resetButtonImages[0].TileWidth(), this.resetButtonImages[0].TileHeight())) {
                        this.IsLocked = true;
                        GameScreen.IsTouchActive = false;
                        this.resetButtonState = 1;
                    }
                    if (GameScreen.PointInRectInt(GameScreen.ScreenWidth - this.infoButtonImages[0].TileWidth() - 5, GameScreen.ScreenHeight - this.infoButtonImages[0].TileHeight() - 5, this.infoButtonImages[0].TileWidth(), this.infoButtonImages[0].TileHeight()) && (GameBootstrap.PlatformKind != GameBootstrap.PlatformWeb || !isInLobby)) {
                        this.IsLocked = true;
                        GameScreen.IsTouchActive = false;
                        this.infoButtonState = 1;
                    }
                }
                if (this.IsLocked && GameScreen.IsDragging) {
                    // Releasing on the reset button sets menuState to 4, calls ItemCatalog.gcy,
                    // and asks for confirmation before ResetSessionAction runs.
                    if (GameScreen.PointInRectInt(5, GameScreen.ScreenHeight - this.resetButtonImages[0].TileHeight() - 5, this.resetButtonImages[0].TileWidth(), this.resetButtonImages[0].TileHeight())) {
                        GameScreen.IsDragging = false;
                        this.menuState = 4;
                        ItemCatalog.gcy();
                        GameScreen.ShowDialog(StringTable.Text169 + StringTable.Text168, new ResetSessionAction());
                    }
                    // Releasing on the info button opens the URL that Network2.mrg returns for oys
                    // while in the lobby, and runs ShowErrorAction otherwise.
                    if (GameScreen.PointInRectInt(GameScreen.ScreenWidth - this.infoButtonImages[0].TileWidth() - 5, GameScreen.ScreenHeight - this.infoButtonImages[0].TileHeight() - 5, this.infoButtonImages[0].TileWidth(), this.infoButtonImages[0].TileHeight()) && (GameBootstrap.PlatformKind != GameBootstrap.PlatformWeb || !isInLobby)) {
                        GameScreen.IsDragging = false;
                        if (isInLobby)
                            GameBootstrap.OpenUrl(Network2.mrg(StringResources.oys()));
                        else
                            new ShowErrorAction(StringResources.GetString5()).Execute();
                    }
                    // Pressed frames return to normal after any release, whether or not it landed
                    // on the button.
                    if (this.resetButtonState == 1)
                        this.resetButtonState = 0;
                    if (this.infoButtonState == 1)
                        this.infoButtonState = 0;
                }
                if (isInLobby) {
                    this.HandleLobbyInput();
                }
                else {
                    // The checkbox hit area starts 10 pixels left of toolbarX. It is as wide as
                    // the Text179 label plus the checkbox sprite plus 5, and 35 pixels tall.
                    if (GameScreen.IsTouchBegan && GameScreen.IsPointInRectInt(this.toolbarX - 10, this.toolbarY, Fonts.TitleFont.MeasureWidth(StringTable.Text179) + HudRenderer.CheckboxSprite.TileWidth + 5, 35)) {
                        this.isTogglePressed = true;
                        GameScreen.IsTouchBegan = false;
                    }
                    if (this.isTogglePressed && GameScreen.IsDragging) {
                        if (GameScreen.PointInRectInt(this.toolbarX - 10, this.toolbarY, Fonts.TitleFont.MeasureWidth(StringTable.Text179) + HudRenderer.CheckboxSprite.TileWidth + 5, 35)) {
                            GameScreen.IsDragging = false;
                            this.isTogglePressed = false;
                            this.ToggleMode();
                        }
                    }
                    // When a touch begins outside portrait orientation, an open on-screen keyboard
                    // is closed.
                    if (GameScreen.IsTouchBegan && UnityEngine.Screen.orientation != UnityEngine.ScreenOrientation.Portrait && TouchKeyboard.Keyboard != null)
                        TouchKeyboard.Close();
                    StartScreen.GetInstance().HandleClick(this.toolbarX + 200, this.toolbarY + 2);
                    // The base screen's Tick runs only for the login panel, not in the lobby.
                    base.Tick();
                }
            }

            /// <summary>
            /// Handles the lobby's two menu buttons with the same press-then-release scheme as the
            /// corner buttons, then handles taps on the value-sprite row that switch the release
            /// stage.
            /// </summary>
            private void HandleLobbyInput() {
                if (GameScreen.IsTouchActive) {
                    if (GameScreen.PointInRectInt(GameScreen.ScreenWidth / 2 - this.menuButtonImages[0].TileWidth() - 5, GameScreen.ScreenHeight / 2 + this.menuButtonImages[0].TileHeight(), this.menuButtonImages[0].TileWidth(), this.menuButtonImages[0].TileHeight())) {
                        this.IsLocked = true;
                        GameScreen.IsTouchActive = false;
                        this.leftButtonState = 1;
                    }
                    if (GameScreen.PointInRectInt(GameScreen.ScreenWidth / 2 + 5, GameScreen.ScreenHeight / 2 + this.menuButtonImages[0].TileHeight(), this.menuButtonImages[0].TileWidth(), this.menuButtonImages[0].TileHeight())) {
                        this.IsLocked = true;
                        GameScreen.IsTouchActive = false;
                        this.rightButtonState = 1;
                    }
                }
                // Any release unlocks the screen and resets menuState to -1. A release that lands
                // on a button then sets menuState to 0 or 1.
                if (this.IsLocked && GameScreen.IsDragging) {
                    this.IsLocked = false;
                    this.menuState = -1;
                    if (GameScreen.PointInRectInt(GameScreen.ScreenWidth / 2 - this.menuButtonImages[0].TileWidth() - 5, GameScreen.ScreenHeight / 2 + this.menuButtonImages[0].TileHeight(), this.menuButtonImages[0].TileWidth(), this.menuButtonImages[0].TileHeight())) {
                        GameScreen.IsDragging = false;
                        this.leftButtonState = 0;
                        isInLobby = false;
                        this.menuState = 0;
                        // Left button: with no account and no username, ResumeOrMenuAction runs. A
                        // local game that passes the CommandNames check opens ScrollScreen.
                        // Anything else goes through TryEnterGame.
                        if (this.accountId.Equals(StringResources.GetString5()) && this.UserNameField.GetText().Equals(StringResources.GetString5()))
                            new ResumeOrMenuAction().Execute();
                        else if (isLocalGame && ((GameBootstrap.CommandNames[0][0].Length > 1 || GameBootstrap.CommandNames[0].Length > 1 && GameBootstrap.CommandNames[0][1] != null)))
                            ScrollScreen.GetInstance().Show();
                            else
                                this.TryEnterGame();
                    }
                    if (GameScreen.PointInRectInt(GameScreen.ScreenWidth / 2 + 5, GameScreen.ScreenHeight / 2 + this.menuButtonImages[0].TileHeight(), this.menuButtonImages[0].TileWidth(), this.menuButtonImages[0].TileHeight())) {
                        GameScreen.IsDragging = false;
                        this.rightButtonState = 0;
                        this.menuState = 1;
                        this.ShowConnect();
                    }
                    if (this.leftButtonState == 1)
                        this.leftButtonState = 0;
                    if (this.rightButtonState == 1)
                        this.rightButtonState = 0;
                }
                if (!GameScreen.IsTouchBegan)
                    return;
                // Hit rectangles match DrawLobby's positions, each enlarged by 5 pixels in width
                // and height.
                for (int index = 0; index < OptionsScreen.GetInstance().valueSprites.Length; ++index) {
                    if (GameScreen.PointInRectInt(GameScreen.ScreenWidth / 2 - OptionsScreen.GetInstance().valueSprites[index].TileWidth() / 2 - (OptionsScreen.GetInstance().valueSprites[index].TileWidth() - 5) * OptionsScreen.GetInstance().valueSprites.Length / 2 + (OptionsScreen.GetInstance().valueSprites[index].TileWidth() + 5) * index, GameScreen.ScreenHeight - OptionsScreen.GetInstance().valueSprites[index].TileHeight() - 5, OptionsScreen.GetInstance().valueSprites[index].TileWidth() + 5, OptionsScreen.GetInstance().valueSprites[index].TileHeight() + 5)) {
                        GameScreen.IsTouchBegan = false;
                        // While ReleaseStage is 0, tapping only shows the raz dialog and nothing
                        // changes.
                        if (GameBootstrap.ReleaseStage == 0) {
                            GameScreen.OpenDialog(StringResources.raz());
                            return;
                        }
                        else {
                            // Stores the tapped index in both settings[5] and ReleaseStage and
                            // saves the settings. It then constructs the table initializer for the
                            // new stage (0, 1, 2, or other), and finally shows the reset prompt.
                            OptionsScreen.GetInstance().settings[5] = index;
                            GameBootstrap.ReleaseStage = (byte) index;
                            OptionsScreen.GetInstance().SaveSettings(100);
                            if (GameBootstrap.ReleaseStage == 0)
                                new StringTable();
                            else if (GameBootstrap.ReleaseStage == 1)
                                new LookupTablesInitializer();
                            else if (GameBootstrap.ReleaseStage == 2)
                                new TableInitializer();
                            else
                                new LookupTablesInitializer();
                            GetInstance().ShowResetDialog();
                        }
                    }
                }
            }

        /// <summary>
        /// Runs the menu entry chosen through menuState. The result depends on menuLabels.Length:
        /// the 4-label menu maps 0 to resume, 1 to connect, 2 to ShowErrorAction and 3 to reset.
        /// Other lengths map 0 to game routing, 1 to clear-or-resume, 2 to connect (only for 5
        /// labels) and 3 to ShowErrorAction (only for 5 labels). Entry 4 resets for every length.
        /// </summary>
        private void RunMenuAction() {
            switch (this.menuState) {
                case 0:
                    if (this.menuLabels.Length == 4)
                        new ResumeOrMenuAction().Execute();
                    else if (isLocalGame && ((GameBootstrap.CommandNames[0][0].Length > 1 || GameBootstrap.CommandNames[0].Length > 1 && GameBootstrap.CommandNames[0][1] != null)))
                        ScrollScreen.GetInstance().Show();
                        else
                            this.TryEnterGame();
                    break;
                case 1:
                    if (this.menuLabels.Length == 4) {
                        this.ShowConnect();
                        break;
                    }
                    ClearCredentialsAction clearAction = new ClearCredentialsAction();
                    // When an account is stored but no username is typed, Text515 asks before
                    // ClearCredentialsAction runs. Otherwise the resume-or-menu path runs
                    // directly.
                    if (!this.accountId.Equals(StringResources.GetString5()) && this.UserNameField.GetText().Equals(StringResources.GetString5()))
                        GameScreen.OpenDialogWith(StringTable.Text515, clearAction);
                    else
                        new ResumeOrMenuAction().Execute();
                    break;
                case 2:
                    if (this.menuLabels.Length == 5) {
                        this.ShowConnect();
                        break;
                    }
                    new ShowErrorAction(StringResources.GetString5()).Execute();
                    break;
                case 3:
                    if (this.menuLabels.Length == 5) {
                        new ShowErrorAction(StringResources.GetString5()).Execute();
                        break;
                    }
                    ItemCatalog.gcy();
                    GameScreen.ShowDialog(StringTable.Text169 + StringTable.Text168, new ResetSessionAction());
                    break;
                case 4:
                    ItemCatalog.gcy();
                    GameScreen.ShowDialog(StringTable.Text169 + StringTable.Text168, new ResetSessionAction());
                    break;
            }
        }

            public void RetryConnect() {
                this.ShowConnect();
            }

            /// <summary>
            /// Uses the same confirmation rule as the clear-credentials entry. With a stored
            /// account and no username, Text515 confirms first; otherwise ShowConnectAction runs
            /// immediately.
            /// </summary>
            private void ShowConnect() {
                ShowConnectAction connectAction = new ShowConnectAction();
                if (!this.accountId.Equals(StringResources.GetString5()) && this.UserNameField.GetText().Equals(StringResources.GetString5()))
                    GameScreen.OpenDialogWith(StringTable.Text515, connectAction);
                else
                    connectAction.Execute();
            }

        /// <summary>
        /// Writes the session record in a fixed order that LoadSession reads back: version, Index,
        /// saveName, remember flag, accountId, token, optional username and password, savedLevel,
        /// isNewSession, itemIndex, isLocalGame. Any exception is swallowed without notice.
        /// </summary>
        public void SaveSession()
        {
            SbyteReader writer = new SbyteReader();
            try
            {
                writer.WriteUtf8String(GameBootstrap.AppVersion);
                // The sbyte cast keeps only the low 8 bits, so an Index of 200 is written as -56.
                writer.WriteSignedByte((sbyte)Index);
                writer.WriteUtf8String(this.saveName);
                writer.WriteBool(this.rememberCredentials);
                writer.WriteUtf8String(this.accountId);
                writer.WriteUtf8String(this.accountToken);
                // Credentials are written only when the flag is true. The flag itself is written
                // earlier so that LoadSession knows whether to read them.
                if (rememberCredentials)
                {
                    writer.WriteUtf8String(GetInstance().UserNameField.GetText());
                    writer.WriteUtf8String(GetInstance().PasswordField.GetText());
                }
                writer.WriteInt32(savedLevel);
                writer.WriteBool(isNewSession);
                writer.WriteSByte((sbyte)ScrollScreen.itemIndex);
                writer.WriteBool(isLocalGame);
                // Stores the bytes under the rln key, then clears the writer's buffer.
                PrefsStorage.Save(StringResources.rln(), writer.ReadSbytes());
                writer.ClearBuffer();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reads the record written by SaveSession from the rln entry. If no entry exists it marks
        /// a new session and stops. On any read error it deletes the entry, keeping whatever values
        /// were read before the failure.
        /// </summary>
        public void LoadSession()
        {
            ResourceReader reader = ItemCatalog.gcy(StringResources.rln());
            if (reader == null)
            {
                LoginScreen.isNewSession = true;
                return;
            }
            string str = StringResources.GetString5();
            try
            {
                // If this first read fails, str keeps the GetString5 value, and the version
                // comparison at the end uses that.
                str = reader.ReadString();
                Index = reader.ReadSbyte();
                this.saveName = reader.ReadString();
                this.rememberCredentials = reader.ReadBool();
                this.accountId = reader.ReadString();
                this.accountToken = reader.ReadString();
                // Reads credentials only when the stored flag says they were written. Otherwise
                // the following reads would be misaligned.
                if (this.rememberCredentials)
                {
                    this.UserNameField.SetText(reader.ReadString());
                    this.PasswordField.SetText(reader.ReadString());
                }
                LoginScreen.savedLevel = reader.ReadInt();
                LoginScreen.isNewSession = reader.ReadBool();
                ScrollScreen.itemIndex = reader.ReadSbyte();
                LoginScreen.isLocalGame = reader.ReadBool();
                reader.ResetPosition();
            }
            catch (Exception)
            {
                ItemCatalog.gdc(StringResources.rln());
            }
            // For a returning session, the otx entry is deleted.
            if (!LoginScreen.isNewSession)
            {
                ItemCatalog.gdc(StringResources.otx());
            }
            // Calls ItemCatalog.gcy only when the stored version differs from the current one and
            // also equals rlo.
            if (!GameBootstrap.AppVersion.Equals(str) && str.Equals(StringResources.rlo()))
            {
                ItemCatalog.gcy();
            }
        }

            /// <summary>
            /// Saves immediately, so the new name is written along with the rest of the current
            /// state.
            /// </summary>
            public void SetSaveName(string a) {
                this.saveName = a;
                this.SaveSession();
            }

            /// <summary>
            /// Sends the login or version packet that fits the current state. In the lobby with no
            /// account, no username and menuState 0 or -1, it instead closes overlays, resets the
            /// game and sends nothing.
            /// </summary>
            public void ExitToMenu() {
                if (isInLobby && this.accountId.Equals(StringResources.GetString5()) && (this.UserNameField.GetText().Equals(StringResources.GetString5()) && (this.menuState == 0 || this.menuState == -1))) {
                    GameScreen.CloseOverlays();
                    GameScreen.ResetGame();
                    return;
                } else if (!Main.sessionGame.IsConnected() && !Main.sessionData.IsConnected())
                    GameScreen.LoadCurrentTile();
                // Sends SendEmptyTl for the lobby's 4-label entry 0 without an account, or for the
                // 5-label entry 1. Otherwise an empty username gets a version check, and a typed
                // one sends the lowercased username, the password unchanged and DeviceIdentifier.
                if (isInLobby && (this.menuState == 0 && this.menuLabels.Length == 4 && this.accountId.Equals(StringResources.GetString5()) || this.menuState == 1 && this.menuLabels.Length == 5))
                    PacketSender4.GetInstance().SendEmptyTl();
                else if (this.UserNameField.GetText().Equals(StringResources.GetString5()))
                    PacketSender4.GetInstance().SendVersionCheck();
                else
                    PacketSender4.GetInstance().SendThreeStrings(this.UserNameField.GetText().ToLower(), this.PasswordField.GetText(), GameBootstrap.DeviceIdentifier);
                // After each send, any fallback handler on the dispatcher is cleared.
                if (PacketDispatcher.GetInstance().Fallback != null)
                    PacketDispatcher.GetInstance().Fallback = null;
            }

            /// <summary>
            /// Puts the given strings into the two fields and opens the Text350 dialog. Nothing is
            /// sent.
            /// </summary>
            public void SetCredentials(string a, string b)
            {
                this.UserNameField.SetText(a);
                this.PasswordField.SetText(b);
                GameScreen.OpenDialog(StringTable.Text350);
            }

            /// <summary>
            /// Stores the account, clears both fields, marks a local game and leaves the lobby
            /// before calling ExitToMenu. Tracing that call: isInLobby is false and the username
            /// equals GetString5, so SendVersionCheck is sent.
            /// </summary>
            public void LoginWithCredentials(string a, string b) {
                this.accountId = a;
                this.accountToken = b;
                this.UserNameField.SetText(StringResources.GetString5());
                this.PasswordField.SetText(StringResources.GetString5());
                isLocalGame = true;
                isInLobby = false;
                this.ExitToMenu();
            }
            
            /// <summary>
            /// Sets the same state as LoginWithCredentials, with the token cleared, but sends
            /// nothing.
            /// </summary>
            public void SetPendingLogin(string a) {
                this.accountId = a;
                this.accountToken = StringResources.GetString5();
                this.UserNameField.SetText(StringResources.GetString5());
                this.PasswordField.SetText(StringResources.GetString5());
                isLocalGame = true;
                isInLobby = false;
            }

            /// <summary>
            /// Returns false only when no account is stored and a username is typed. For example,
            /// with no account and username "x" it returns false; with a stored account it returns
            /// true whatever the fields hold.
            /// </summary>
            public bool NeedsLogin() {
                return !this.accountId.Equals(StringResources.GetString5()) || this.UserNameField.GetText().Equals(StringResources.GetString5());
            }

            /// <summary>
            /// Action passed to every TextField constructor. Execute does nothing.
            /// </summary>
            private class NoOpAction : 
                IResettable
            {
                public void Execute()
                {
                }
            }

            /// <summary>
            /// Keyboard callback used by OnPointer code 4. Any text other than GetString5 is passed
            /// to the owning screen's ShowNotice.
            /// </summary>
            private class TextEntryHandler : 
                IMessageSink
            {
                private LoginScreen owner;

                public TextEntryHandler(LoginScreen a)
                {
                    this.owner = a;
                }

                public void Invoke(string a)
                {
                    GameScreen.ModalScreen.GetText();
                    if (!a.Equals(StringResources.GetString5()))
                        this.owner.ShowNotice(a);
                }
            }

            /// <summary>
            /// Holds a message string. Execute opens the ruy URL.
            /// </summary>
            private class ShowErrorAction : 
                IResettable
            {
                private string message;

                public ShowErrorAction(string a)
                {
                    this.message = a;
                }

                public void Execute()
                {
                    GameBootstrap.OpenUrl(StringResources.ruy());
                }
            }

            /// <summary>
            /// Stores the entered name in playerName. If CommandNames is null it sets
            /// needsNameInput and plays the current script line; otherwise it connects to the
            /// server.
            /// </summary>
            private class NameEntryHandler : 
                IMessageSink
            {
                public NameEntryHandler()
                {
                }

                public void Invoke(string a)
                {
                    LoginScreen.GetInstance().playerName = a;
                    if (GameBootstrap.CommandNames == null)
                    {
                        LoginScreen.needsNameInput = true;
                        ScrollScreen.GetInstance().PlayCurrentLine();
                    }
                    else
                        LoginScreen.GetInstance().ConnectToServer();
                }
            }

            /// <summary>
            /// Clears both credential fields, then opens ScrollScreen when the CommandNames check
            /// passes and starts the level otherwise.
            /// </summary>
            public class ClearCredentialsAction : 
                IResettable
            {
                public void Execute()
                {
                    // accountId is dropped only when a username was typed. RunMenuAction reaches
                    // this action only when the username equals GetString5, so on that path the
                    // account is kept.
                    if (!LoginScreen.GetInstance().UserNameField.GetText().Equals(StringResources.GetString5()))
                        LoginScreen.GetInstance().accountId = StringResources.GetString5();
                    LoginScreen.GetInstance().UserNameField.SetText(StringResources.GetString5());
                    LoginScreen.GetInstance().PasswordField.SetText(StringResources.GetString5());
                    if (GameBootstrap.CommandNames[0][0].Length > 1 || GameBootstrap.CommandNames[0].Length > 1 && GameBootstrap.CommandNames[0][1] != null)
                        ScrollScreen.GetInstance().Show();
                    else
                        ScrollScreen.GetInstance().StartLevel();
                }
            }

            private class EmptyAction : 
                IResettable
            {
                public void Execute()
                {
                }
            }

            /// <summary>
            /// Tears down the session and opens a fresh loading screen.
            /// </summary>
            public class ResetSessionAction : 
                IResettable
            {
                public void Execute()
                {
                    MainScene.jaw().ResetSession();
                    ItemCatalog.gcz();
                    TouchInput.hng();
                    // Clearing the singleton first makes the following GetInstance calls build a
                    // new LoadingScreen rather than reuse the old one.
                    LoadingScreen.Instance = null;
                    PlayerStore.glm = null;
                    LoadingScreen.GetInstance().Reset6();
                    // Pending work is cleared before disconnecting, for both the game and data
                    // sessions, before the loading screen is shown.
                    Main.sessionGame.ClearPending();
                    Main.sessionGame.Disconnect();
                    Main.sessionData.ClearPending();
                    Main.sessionData.Disconnect();
                    LoadingScreen.GetInstance().Show();
                }
            }

            /// <summary>
            /// If neither session is connected, loads the current tile first. During a countdown it
            /// shows the countdown menu with the remaining seconds, returning to the lobby when
            /// menuState is 0. Otherwise it sends SendFlagOne.
            /// </summary>
            private class ResumeOrMenuAction : 
                IResettable
            {
                public void Execute()
                {
                    if (!Main.sessionData.IsConnected() && !Main.sessionGame.IsConnected())
                        GameScreen.LoadCurrentTile();
                    if (LoginScreen.GetInstance().isCountingDown)
                    {
                        GameScreen.OpenMenu(StringTable.Text512 + LoginScreen.GetInstance().GetRemainingTime() + StringTable.Text513);
                        if (LoginScreen.GetInstance().menuState == 0)
                            LoginScreen.isInLobby = true;
                    }
                    else
                        PacketSender4.GetInstance().SendFlagOne();
                }
            }

            /// <summary>
            /// Switches from the lobby to the login panel. loginButton becomes the down target, and
            /// a new Text505 Continue button at the bottom-right of the panel becomes the up
            /// target. Focus moves to the username field unless it already has it.
            /// </summary>
            private class ShowConnectAction : 
                IResettable
            {
                public void Execute()
                {    
                    LoginScreen.isInLobby = false;
                    LoginScreen.Instance.ItemDown = LoginScreen.Instance.loginButton;
                    // The vertical offset uses ListMenu.reserveB / 2, unlike the Controller.Stage
                    // / 2 used by BuildLayout's buttons.
                    LoginScreen.GetInstance().ItemUp = new DrawCommand(StringTable.Text505, new ContinueAction(), LoginScreen.GetInstance().panelX + LoginScreen.GetInstance().panelWidth - BaseScreen.SlotSize / 2 - 30, LoginScreen.GetInstance().panelY + LoginScreen.GetInstance().panelHeight - ListMenu.reserveB / 2);
                    if (LoginScreen.GetInstance().UserNameField.IsFocused())
                        return;
                    LoginScreen.GetInstance().UserNameField.SetFocus(true);
                    LoginScreen.GetInstance().PasswordField.SetFocus(false);
                }
            }

            /// <summary>
            /// Without a running countdown it returns to the lobby and clears the up and down
            /// targets. In every case it then runs ResumeOrMenuAction.
            /// </summary>
            private class ContinueAction : 
                IResettable
            {
                public void Execute()
                {
                    if (!LoginScreen.GetInstance().isCountingDown)
                    {
                        LoginScreen.isInLobby = true;
                        LoginScreen.GetInstance().ItemDown = null;
                        LoginScreen.GetInstance().ItemUp = null;
                    }
                    new ResumeOrMenuAction().Execute();
                }
            }
        }
}
