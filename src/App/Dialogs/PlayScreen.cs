/*
 * Runs a timed round with six pens held in Pens, ten random spectators per team, a betting panel
 * in practice mode and a short sprite animation in bonus mode. BeginFishing must run first: it
 * loads the textures once, places the pens, starts the one-second clock and picks the menu items.
 * Update2 then counts down time, marks the round complete once every pen has run through its
 * segments, hands out PendingReward and animates the spectators. Tick turns key presses and
 * touches into pressed-state fields, and ApplySelection acts on them when the touch ends, sending
 * packets. Draw reads that same state.
 */
using System;
using Network;
using Core;
using App.Core;
using Gameplay;
using Game;
using App.Localization;

namespace App.Dialogs
{
	public class PlayScreen : BaseScreen, IGameScreen
	{
        /// <summary>
        /// Singleton slot that GetInstance fills on first use; the constructor does not set it, so
        /// a PlayScreen built with new elsewhere is not what GetInstance returns.
        /// </summary>
        public static PlayScreen Instance;
        public DrawCommand ShadowSprite;
        public DrawCommand IdleSprite;
        public DrawCommand AlertSprite;
        /// <summary>
        /// Highlighted row for key navigation; Tick clamps it to 0..6 and ApplySelection sets it to
        /// the row the player touched.
        /// </summary>
        int selectedPen;
        /// <summary>
        /// Always indexed 0..5 without checking Length, so a non-null array needs at least six
        /// actors.
        /// </summary>
        public StageHandler.BattleActor[] Pens;
        /// <summary>
        /// Seconds left in the round, lowered once per second by Update2 and never below 0;
        /// DrawInfo shows it next to the first stat icon.
        /// </summary>
        short timeLeft;
        short infoWidth;
        short infoHeight;
        public bool IsPractice;
        public bool IsBonus;
        public bool IsComplete;
        /// <summary>
        /// Environment.TickCount value at the last one-second step, reset by BeginFishing so a new
        /// round never starts with a stale second already gone.
        /// </summary>
        long lastSecondTick;
        /// <summary>
        /// Frames left in the bonus intro animation; BeginFishing sets it to 48 and Update2 lowers
        /// it by one per call. Draw picks the strip row as 3 - BonusTimer/12, so 30 gives 30/12 = 2
        /// and row 1.
        /// </summary>
        public sbyte BonusTimer;
        public sbyte Phase = 1;
        /// <summary>
        /// Index of the pen the camera focuses on next; OnPointer case 3 uses it, then wraps it
        /// from 6 back to 0.
        /// </summary>
        public sbyte PenIndex;
        public static TextureImage TileLarge;
        public static TextureImage TileSmall;
        public static TextureImage[] TileFrames;
        public static TextureImage[] TileStates;
        Bubble speechBubble;
        public StageHandler.InfoPanel PendingReward;
        public static sbyte[][] CycleTable;
        /// <summary>
        /// Layout of the practice betting panel. PanelX and PanelY place it on screen, and the Pad,
        /// Top, List and Page values are offsets inside it, because Draw translates by
        /// PanelX/PanelY while the hit tests in Tick add them back by hand.
        /// </summary>
        public int PanelWidth;
        public int ViewHeight;
        public int PanelX;
        public int PanelY;
        public int PadLeft;
        public int TopY;
        public int ListWidth;
        public int ListHeight;
        public int PageX;
        public int PageY;
        public int PageWidth;
        public int PageHeight;
        /// <summary>
        /// Rectangle of the amount picker, centred on the screen by the constructor and used both
        /// for drawing and for hit tests.
        /// </summary>
        public int ToolX;
        public int ToolY;
        public int ToolWidth;
        public int ToolHeight;
        public TileSheet SmallIcon;
        public TileSheet RowButton;
        public TileSheet ActionButton;
        /// <summary>
        /// Seconds shown in large type after the round completes; Update2 lowers it once per second
        /// in bonus or non-practice play and floors it at 0, but no start value is set in this
        /// class.
        /// </summary>
        public short Countdown;
        public long LastCountdownTick;
        TileSheet statIcons;
        /// <summary>
        /// True while the 3x3 picker of bet amounts replaces the pen list; ApplySelection opens it
        /// from a bet button and closes it after an amount or the close button.
        /// </summary>
        bool amountPickerOpen;
        /// <summary>
        /// 5 while the picker's close button is held and 0 otherwise. ApplySelection closes the
        /// picker only when it is exactly 5, and DrawAmountPanel passes CloseTimer/3 (1 or 0) as
        /// the backdrop style.
        /// </summary>
        public sbyte CloseTimer;
        int selectionState;
        int elapsedSeconds;
        /// <summary>
        /// Update2 calls remaining before a delayed ApplySelection. Starting from 5 it counts 4, 3,
        /// 2, 1, 0 and fires on the fifth call, then drops to -1 and stays idle. The default 0 only
        /// steps to -1 and never fires.
        /// </summary>
        sbyte tapDelay;
        /// <summary>
        /// True from the moment a press lands on a button until the touch ends; touchStartFrame
        /// keeps the frameCount of that press so Tick can tell a quick tap from a long hold.
        /// </summary>
        bool touchActive;
        long touchStartFrame;
        /// <summary>
        /// Details of one pen set by SetInfo and drawn by DrawInfo in the left list box; nothing in
        /// this class clears hasInfo once it is set.
        /// </summary>
        bool hasInfo;
        short infoIcon;
        short infoAmount;
        string infoName;
        sbyte infoLevel;
        sbyte infoFirstRank;
        sbyte infoSecondRank;
        ObjectList spareList = new ObjectList();
        /// <summary>
        /// Spectator actors made by SpawnSpectators, ten per call; each one is also added to
        /// GameState.Entities.
        /// </summary>
        public ObjectList Spectators = new ObjectList();
        /// <summary>
        /// Row of the pen icon being pressed, the row whose bet button was pressed, and the picker
        /// button being pressed; -1 means none. betPen stays set while the picker is open, because
        /// the chosen amount is sent for that row's pen.
        /// </summary>
        int pressedPen = -1;
        int betPen = -1;
        int pressedAmount = -1;
        /// <summary>
        /// Nine amounts for the picker grid, read row by row in threes: index 4 is the middle
        /// button and sends 2000.
        /// </summary>
        int[] betAmounts = new int[] { 100, 500, 1000, 2000, 5000, 10000, 20000, 30000, 50000 };
        /// <summary>
        /// Indexed by infoFirstRank and infoSecondRank in DrawInfo, so those values must be 0, 1 or
        /// 2. A null entry falls back to StringResources.GetString5().
        /// </summary>
        string[] firstRankNames = new string[] { StringResources.GetRankLowText(), StringResources.GetString298(), StringResources.GetRankHighText() };
        string[] secondRankNames = new string[] { StringResources.GetRankLowText(), StringResources.GetString298(), StringResources.GetRankHighText() };
        /// <summary>
        /// Creates the shared screen on first call and returns the same one afterwards.
        /// </summary>
        public static PlayScreen GetInstance()
        {
            if (Instance != null)
            {
                return Instance;
            }
            return Instance = new PlayScreen();
        }
        public static string EmptyText = StringResources.GetString5();
        /// <summary>
        /// Builds the lookup rows and the two menu commands, then fixes the layout sizes. The
        /// command ids 3 and 2 match the camera-cycle and quit cases in OnPointer.
        /// </summary>
        public PlayScreen()
        {
            // Three rows of twelve: row 0 alternates 0 and 1 in runs of three, row 1 does the same
            // with 2 and 3, and row 2 holds only 4.
            CycleTable = new sbyte[3][];
            CycleTable[0] = new sbyte[12] {
				0,
				0,
				0,
				1,
				1,
				1,
				0,
				0,
				0,
				1,
				1,
				1
			};
            CycleTable[1] = new sbyte[12] {
				2,
				2,
				2,
				3,
				3,
				3,
				2,
				2,
				2,
				3,
				3,
				3
			};
            CycleTable[2] = new sbyte[12] {
				4,
				4,
				4,
				4,
				4,
				4,
				4,
				4,
				4,
				4,
				4,
				4
			};
            IdleSprite = new DrawCommand(StringTable.NextText, 3, this);
            AlertSprite = new DrawCommand(StringTable.CloseText, 2, this);
            PanelWidth = 280;
            ViewHeight = 240;
            PadLeft = 9;
            // The list box and the pen page share their top (23) and their height (211), so the
            // two boxes line up.
            TopY = (PageY = 23);
            ListWidth = 138;
            ListHeight = (PageHeight = 211);
            PageWidth = 120;
            PageX = 150;
            ToolWidth = 234;
            ToolHeight = 130;
            // Centres the picker; for a 320-pixel-wide screen, ToolX = (320 - 234) / 2 = 43.
            ToolX = (GameScreen.ScreenWidth - ToolWidth) / 2;
            ToolY = (GameScreen.ScreenHeight - ToolHeight) / 2;
            CenterPanel();
        }
        /// <summary>
        /// Recentres the betting panel. It uses GameScreen.ViewHeight rather than ScreenHeight for
        /// the vertical space, so a 320-wide screen gives PanelX = (320 - 280) / 2 = 20.
        /// </summary>
        public void CenterPanel()
        {
            PanelX = (GameScreen.ScreenWidth - PanelWidth) / 2;
            PanelY = (GameScreen.ViewHeight - ViewHeight) / 2;
        }
        public override void Enter()
        {
            base.Enter();
        }
        /// <summary>
        /// Resets the round and sets it up for bonus, practice or normal play. Bonus play skips pen
        /// placement, camera setup and the X reset, and only sets the player's Y, the flags, the
        /// timer and the menu items.
        /// </summary>
        public void BeginFishing(StageHandler.BattleActor[] pens, short seconds, bool bonus, bool practice)
        {
            IsComplete = false;
            Phase = 1;
            selectionState = -1;
            GameScreen.ActiveModal = null;
            GameScreen.ActiveWindow = null;
            // The static TileLarge guards every load here, including the per-instance sheets.
            // Because the catch discards the error, a failed load leaves later fields unset, and
            // if TileLarge is still null the whole block runs again on the next call.
            if (TileLarge == null)
            {
                try
                {
                    SmallIcon = new TileSheet(TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.GetSmallIconPath()), 20, 20);
                    RowButton = new TileSheet(TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.GetRowButtonPath()), 31, 31);
                    ActionButton = new TileSheet(TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.GetActionButtonPath()), 70, 25);
                    statIcons = new TileSheet(TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.GetStatIconsPath()), 14, 14);
                    TileLarge = TextureImage.FromAsset(StringTable.GetDefaultLabel() + StringResources.GetLargeTilePath());
                    TileSmall = TextureImage.FromAsset(StringTable.GetDefaultLabel() + StringResources.GetSmallTilePath());
                    TileFrames = new TextureImage[5];
                    // Frame paths end with the index, so five files numbered 0 to 4 are read; the
                    // three state images are read the same way as 0 to 2.
                    for (int j = 0; j < 5; j++)
                    {
                        TileFrames[j] = TextureImage.FromAsset(StringTable.GetDefaultLabel() + StringResources.GetTileFramePath() + j);
                    }
                    TileStates = new TextureImage[3];
                    for (int k = 0; k < 3; k++)
                    {
                        TileStates[k] = TextureImage.FromAsset(StringTable.GetDefaultLabel() + StringResources.GetTileStatePath() + k);
                    }
                }
                catch (Exception)
                {
                }
            }
            if (!bonus)
            {
                // Practice rounds first clear entities whose Direction is 10.
                if (practice)
                {
                    for (int r = 0; r < GameState.Entities.GetCount(); r++)
                    {
                        EntityBase entity = (EntityBase)GameState.Entities.GetAt(r);
                        if (entity.Direction == 10)
                        {
                            GameState.Remove(entity);
                        }
                    }
                }
                // The scene is rebuilt only when this screen is not already current: entities are
                // cleared, limits 108 are loaded, spectators for teams 1 and 2 are spawned and the
                // player's connection entity is added back.
                if (Instance != GameScreen.CurrentScene)
                {
                    GameState.Remove(GameState.Entities);
                    GetInstance().Show();
                    GameState.SelectedIndex = -1;
                    GameScreen.ScreenLimits.Load(108, true);
                    SpawnSpectators(1);
                    SpawnSpectators(2);
                    GameState.Add(GameBootstrap.Connection);
                    GetInstance().RefreshPlayer();
                    CameraViewport.SkipAutoCenter = false;
                }
                Pens = null;
                Pens = pens;
                if (pens != null)
                {
                    // Places the six pens in a column at X 20, 12 pixels apart from Y 80, so pen 5
                    // sits at Y 140; each one joins the entity list so it is drawn and updated.
                    for (int w = 0; w < 6; w++)
                    {
                        Pens[w].X = 20;
                        Pens[w].Y = 80 + w * 12;
                        GameState.Entities.Add(Pens[w]);
                    }
                    // Focuses the camera on the third pen and sets PenIndex to 3, so the next
                    // cycle command moves on to Pens[3].
                    CameraViewport.GetShared().FocusTarget = Pens[2];
                    PenIndex = 3;
                }
                GameBootstrap.Connection.X = (GameBootstrap.Connection.StartX = 0);
            }
            GameBootstrap.Connection.Y = (GameBootstrap.Connection.StartY = 96);
            IsBonus = bonus;
            IsPractice = practice;
            timeLeft = seconds;
            // ItemDown is kept only when pens exist and the round is practice and not bonus; every
            // other case clears it.
            if (pens == null)
            {
                ItemDown = null;
            }
            else if (!(!bonus & practice))
            {
                ItemDown = null;
            }
            lastSecondTick = Environment.TickCount;
            if (bonus)
            {
                BonusTimer = 48;
                ItemDown = null;
                ItemLeft = IdleSprite;
            }
            else
            {
                ItemLeft = null;
                if (!practice)
                {
                    ItemLeft = IdleSprite;
                    // Normal rounds skip each pen ahead through its segments until the summed
                    // counts reach (seconds - 4) * 20. X grows by kind times count, and the
                    // segment that crosses the limit is counted too. With seconds 10 the limit is
                    // 120, so counts 50, 50, 50 reach 150 on the third segment, leaving
                    // SegmentIndex at 3. When seconds is 4 or less, the limit is at most 0 and
                    // only the first segment is taken.
                    for (int x = 0; x < 6; x++)
                    {
                        int num = 0;
                        for (int y = 0; y < Pens[x].SegmentCounts.Length; y++)
                        {
                            num += Pens[x].SegmentCounts[y];
                            Pens[x].X += Pens[x].SegmentKinds[y] * Pens[x].SegmentCounts[y];
                            Pens[x].SegmentIndex++;
                            if (num >= (seconds - 4) * 20)
                            {
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // Practice rounds announce Pens[0]'s team through SendIntTd, the same call
                    // ApplySelection makes when a pen icon is tapped.
                    PacketSender4.GetInstance().SendIntTd(Pens[0].Team);
                }
            }
            infoWidth = 200;
            // Sized for seven text lines plus three bottom margins and 20 pixels.
            infoHeight = (short)(Controller.LineHeight * 7 + Controller.BottomMargin * 3 + 20);
            speechBubble = new Bubble();
        }
        /// <summary>
        /// Sorts catalog elements into five tiers by scale (10 to 50), keeping only entries with
        /// tileId -1, spriteId below 2000, layer above 0 and BaseOffsetY equal to this team or 0.
        /// It then builds ten actors, each wearing one random item from every tier. Direction 11 is
        /// how Update2 and AttachSpeech find spectators again.
        /// </summary>
        void SpawnSpectators(int team)
        {
            ObjectList tier1 = new ObjectList();
            ObjectList tier2 = new ObjectList();
            ObjectList tier3 = new ObjectList();
            ObjectList tier4 = new ObjectList();
            ObjectList tier5 = new ObjectList();
            for (int i = 0; i < ItemCatalog.Elements.Length; i++)
            {
                DrawableElement element = ItemCatalog.Elements[i];
                if (element.tileId == -1 && element.spriteId < 2000 && element.layer > 0)
                {
                    TileRenderer renderer = (TileRenderer)(object)element;
                    if (renderer.BaseOffsetY == team || renderer.BaseOffsetY == 0)
                    {
                        if (renderer.scale == 10)
                        {
                            tier1.Add(renderer);
                        }
                        else if (element.scale == 20)
                        {
                            tier2.Add(renderer);
                        }
                        else if (element.scale == 30)
                        {
                            tier3.Add(renderer);
                        }
                        else if (element.scale == 40)
                        {
                            tier4.Add(renderer);
                        }
                        else if (element.scale == 50)
                        {
                            tier5.Add(renderer);
                        }
                    }
                }
            }
            for (int j = 0; j < 10; j++)
            {
                Actor actor = new Actor();
                actor.PowerLevel = (sbyte)team;
                Item item = new Item();
                item.TemplateId = ((DrawableElement)tier1.GetAt(TrigMath.RandomUpTo(tier1.GetCount()))).spriteId;
                actor.AddItem(item);
                Item item2 = new Item();
                item2.TemplateId = ((DrawableElement)tier2.GetAt(TrigMath.RandomUpTo(tier2.GetCount()))).spriteId;
                actor.AddItem(item2);
                Item item3 = new Item();
                item3.TemplateId = ((DrawableElement)tier3.GetAt(TrigMath.RandomUpTo(tier3.GetCount()))).spriteId;
                actor.AddItem(item3);
                Item item4 = new Item();
                item4.TemplateId = ((DrawableElement)tier4.GetAt(TrigMath.RandomUpTo(tier4.GetCount()))).spriteId;
                actor.AddItem(item4);
                Item item5 = new Item();
                item5.TemplateId = ((DrawableElement)tier5.GetAt(TrigMath.RandomUpTo(tier5.GetCount()))).spriteId;
                actor.AddItem(item5);
                actor.SortItems();
                actor.Direction = 11;
                // X is random across the map width in pixels, and Y is tile row 2 for team 1 or
                // row 7 otherwise; with a tile size of 24 that gives 48 or 168.
                actor.X = actor.StartX = TrigMath.RandomUpTo(GameState.MapWidth * GameState.TileSize);
                actor.Y = actor.StartY = GameState.TileSize * (team == 1 ? 2 : 7);
                Spectators.Add(actor);
                GameState.Entities.Add(actor);
            }
        }
        public void RefreshPlayer()
        {
            CameraViewport.GetShared().RecalculateBounds(GameState.MapWidth);
        }
        /// <summary>
        /// Opens a two-entry menu whose ids 0 and 2 lead to OnPointer's request and quit cases.
        /// </summary>
        public override void OnIndexReset()
        {
            ObjectList list = new ObjectList();
            list.Add(new DrawCommand(StringResources.GetMenuOptionText(), 0, this));
            list.Add(new DrawCommand(StringTable.CloseText, 2, this));
            ScrollableListMenu.GetInstance().Open(list);
        }
        /// <summary>
        /// Handles menu command ids. 0 sends SendEmptyTi and waits, 2 asks to quit with a prompt
        /// chosen by IsBonus, and 3 cycles the camera. 5 runs the reset code after the switch,
        /// while 1, 4 and any other id do nothing.
        /// </summary>
        public override void OnPointer(int action, int arg)
        {
            switch (action)
            {
                case 0:
                    PacketSender4.GetInstance().SendEmptyTi();
                    GameScreen.OpenWaitBox();
                    return;
                case 2:
                    {
                        IResettable command = new QuitCommand();
                        if (IsBonus)
                        {
                            GameScreen.OpenDialogWith(StringResources.GetBonusQuitPrompt(), command);
                        }
                        else
                        {
                            GameScreen.OpenDialogWith(StringResources.GetQuitPrompt(), command);
                        }
                        return;
                    }
                case 3:
                    {
                        // Focuses on the current PenIndex and only then advances it, so PenIndex 5
                        // shows Pens[5] and wraps to 0.
                        CameraViewport.GetShared().FocusTarget = Pens[PenIndex++];
                        if (PenIndex >= 6)
                        {
                            PenIndex = 0;
                        }
                        return;
                    }
                case 5:
                    break;
                case 1:
                case 4:
                    return;
                default:
                    return;
            }
            // Case 5 only: puts the cycle command back on the left item outside practice, and
            // resets selectedPen to the first row in practice.
            if (IsBonus || !IsPractice)
            {
                ItemLeft = IdleSprite;
            }
            if (!IsBonus && IsPractice)
            {
                selectedPen = 0;
            }
        }
        /// <summary>
        /// Per-frame logic: delayed taps, both one-second clocks, the player's anchor position,
        /// round completion, reward hand-out, the bonus timer, speech bubble expiry and spectator
        /// animation.
        /// </summary>
        public override void Update2()
        {
            if (tapDelay >= 0)
            {
                tapDelay -= 1;
                if (tapDelay == 0)
                {
                    ApplySelection();
                }
            }
            if (IsBonus || !IsPractice)
            {
                if (Environment.TickCount - LastCountdownTick >= 1000L)
                {
                    LastCountdownTick = Environment.TickCount;
                    Countdown -= 1;
                    if (Countdown < 0)
                    {
                        Countdown = 0;
                    }
                }
            }
            // Pins the player's connection entity to the camera: horizontally at the screen
            // centre, 40 pixels above the bottom edge.
            GameBootstrap.Connection.SetPosition((int)(CameraViewport.GetShared().ViewX + (float)GameScreen.CenterX), (int)(CameraViewport.GetShared().ViewY + (float)GameScreen.ScreenHeight - 40f));
            // Counts elapsedSeconds only while timeLeft is still at or above 0 after the step, so
            // seconds after the clock hits zero are not added.
            if (Environment.TickCount - lastSecondTick >= 1000L)
            {
                lastSecondTick = Environment.TickCount;
                timeLeft -= 1;
                if (timeLeft < 0)
                {
                    timeLeft = 0;
                }
                else
                {
                    elapsedSeconds += 1;
                }
            }
            if (Pens != null)
            {
                // Counts pens that have used up all their segments; in a non-bonus practice round
                // the count stays 0, so the round never completes here.
                int num = 0;
                for (int i = 0; i < 6; i++)
                {
                    if (IsBonus || !IsPractice)
                    {
                        if (Pens[i].SegmentIndex >= Pens[i].SegmentKinds.Length)
                        {
                            num++;
                        }
                    }
                }
                // The !IsComplete guard removes the pens from the game state only on the frame the
                // sixth pen finishes.
                if (!IsComplete && num == 6)
                {
                    IsComplete = true;
                    for (int j = 0; j < 6; j++)
                    {
                        GameState.Remove(Pens[j]);
                    }
                }
                // PendingReward may arrive before or after completion, and the reward is applied
                // on whichever frame both hold. It adds FourthStat to Stats[0], shows a floating
                // number and clears IsComplete, which also hides the countdown label in Draw.
                if (IsComplete && PendingReward != null)
                {
                    IsComplete = false;
                    GameScreen.ActiveWindow = PendingReward;
                    GameBootstrap.Connection.Stats[0] = GameBootstrap.Connection.Stats[0] + PendingReward.FourthStat;
                    GameScreen.AddEffect(PendingReward.FourthStat, GameScreen.CenterX, GameScreen.ScreenHeight - 30, -1, -1, -1, -1);
                    PendingReward = null;
                }
            }
            GameScreen.ScreenLimits.Update();
            if (IsBonus && BonusTimer > 0)
            {
                BonusTimer -= 1;
            }
            if (speechBubble != null && speechBubble.IsFinished())
            {
                speechBubble.Text = null;
            }
            if (IsBonus || !IsPractice)
            {
                // Casts every entity to Walker, so every entry in GameState.Entities must be one.
                for (int i2 = 0; i2 < GameState.Entities.GetCount(); i2++)
                {
                    Walker walker = (Walker)GameState.Entities.GetAt(i2);
                    if (walker.Direction == 11)
                    {
                        Actor actor = (Actor)(object)walker;
                        // Score holds the whole second of the last roll and Depth2 the wait before
                        // the next. A roll at second 100 with Depth2 8 re-rolls once
                        // TickCount/1000 exceeds 108, at second 109.
                        if (Environment.TickCount / 1000 - actor.Score > (long)((int)actor.Depth2))
                        {
                            actor.Score = Environment.TickCount / 1000;
                            actor.Depth2 = (short)(TrigMath.RandomUpTo(10) + 6);
                            // A roll of 1 picks action 0, 3 picks action 0 with a jump, 2 picks
                            // action 7, and any other value picks action 2.
                            int num2 = TrigMath.RandomUpTo(6);
                            if (num2 == 1)
                            {
                                actor.SetAction((sbyte)0);
                            }
                            else if (num2 == 3)
                            {
                                actor.SetAction((sbyte)0);
                                actor.StartJump();
                            }
                            else if (num2 == 2)
                            {
                                actor.SetAction((sbyte)7);
                            }
                            else
                            {
                                actor.SetAction((sbyte)2);
                            }
                        }
                    }
                }
            }
        }
        public void OnIdle(int value)
        {
        }
        /// <summary>
        /// Counts Tick calls; press timing compares against it rather than wall-clock time.
        /// </summary>
        long frameCount;
        /// <summary>
        /// Handles input each frame. The base tick is skipped while a tutorial page is visible,
        /// keys 2 and 8 move selectedPen up or down, and touches are tested only in non-bonus
        /// practice rounds with pens placed.
        /// </summary>
        public override void Tick()
        {
            frameCount += 1;
            if (GameScreen.Tutorial == null || !IntroScreen.PageVisible)
            {
                base.Tick();
            }
            if (GameScreen.ConsumeKeyDown(2))
            {
                selectedPen--;
                if (selectedPen < 0)
                {
                    selectedPen = 0;
                }
            }
            else if (GameScreen.ConsumeKeyDown(8))
            {
                selectedPen++;
                if (selectedPen > 6)
                {
                    selectedPen = 6;
                }
            }
            if (GameScreen.IsTouchBegan && Pens != null && !IsBonus && IsPractice)
            {
                if (amountPickerOpen)
                {
                    // The close button's 40x40 hit box starts 23 pixels inside the picker's right
                    // edge and 18 pixels above its top, so it overhangs the corner.
                    if (GameScreen.PointInRectInt(ToolX + ToolWidth - 23, ToolY - 18, 40, 40))
                    {
                        GameScreen.IsTouchBegan = false;
                        CloseTimer = 5;
                        touchActive = true;
                        touchStartFrame = frameCount;
                    }
                    else
                    {
                        for (int index = 0; index < 9; index++)
                        {
                            // Grid cell for index i sits in column i % 3 and row i / 3. With a
                            // 70-pixel button, index 4 lies at ToolX + 7 + 75 = ToolX + 82 and
                            // ToolY + 43 + 29 - Difficulty.
                            if (GameScreen.PointInRectInt(ToolX + 7 + index % 3 * (5 + ActionButton.TileWidth), ToolY + (ToolHeight - 87) + index / 3 * 29 - Controller.Difficulty, 70, 26))
                            {
                                pressedAmount = index;
                                GameScreen.IsTouchBegan = false;
                                touchActive = true;
                                touchStartFrame = frameCount;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // Each of the six rows, 35 pixels apart, has a 31x31 pen icon at its left and
                    // a 70-wide bet button at its right; the first hit wins and ends the scan.
                    for (int i = 0; i < 6; i++)
                    {
                        if (GameScreen.PointInRectInt(PanelX + PageX + 6, PanelY + PageY + 3 + 35 * i, 31, 31))
                        {
                            pressedPen = i;
                            touchActive = true;
                            GameScreen.IsTouchBegan = false;
                            touchStartFrame = frameCount;
                            break;
                        }
                        if (GameScreen.PointInRectInt(PanelX + PageX + PageWidth - 6 - ActionButton.TileWidth, PanelY + PageY + 3 + 35 * i, 70, 31))
                        {
                            betPen = i;
                            touchActive = true;
                            GameScreen.IsTouchBegan = false;
                            touchStartFrame = frameCount;
                            break;
                        }
                    }
                }
            }
            // While the touch is held, sliding off the pressed button cancels that press (the
            // index goes back to -1, or CloseTimer to 0), so ApplySelection later finds nothing to
            // do.
            if (touchActive)
            {
                if (GameScreen.IsTouchActive)
                {
                    if (pressedAmount != -1)
                    {
                        if (!GameScreen.PointInRectInt(ToolX + 7 + pressedAmount % 3 * (5 + ActionButton.TileWidth), ToolY + (ToolHeight - 87) + pressedAmount / 3 * 29 - Controller.Difficulty, 70, 26))
                        {
                            pressedAmount = -1;
                        }
                    }
                    else if (CloseTimer != 0)
                    {
                        if (!GameScreen.PointInRectInt(ToolX + ToolWidth - 23, ToolY - 18, 40, 40))
                        {
                            CloseTimer = 0;
                        }
                    }
                    else if (pressedPen != -1)
                    {
                        if (!GameScreen.PointInRectInt(PanelX + PageX + 6, PanelY + PageY + 3 + 35 * pressedPen, 31, 31))
                        {
                            pressedPen = -1;
                        }
                    }
                    else if (betPen != -1 && !amountPickerOpen && !GameScreen.PointInRectInt(PanelX + PageX + PageWidth - 6 - ActionButton.TileWidth, PanelY + PageY + 3 + 35 * betPen, 70, 31))
                    {
                        betPen = -1;
                    }
                }
                if (GameScreen.IsDragging)
                {
                    // A press that ends within 4 frames, for example one pressed at frame 100 and
                    // seen here at 103, is applied five Update2 calls later so its pressed frame
                    // stays drawn; a longer hold applies at once.
                    if (frameCount - touchStartFrame <= 4L)
                    {
                        tapDelay = 5;
                    }
                    else
                    {
                        ApplySelection();
                    }
                    touchActive = false;
                    GameScreen.IsDragging = false;
                }
            }
            GameScreen.ScreenLimits.HandleInput();
        }
        /// <summary>
        /// Acts on the press being released, in priority order: amount, close button, pen icon, bet
        /// button. Choosing amount index 2 while betPen is 4 sends Pens[4].Team with 1000 and
        /// closes the picker.
        /// </summary>
        void ApplySelection()
        {
            if (pressedAmount != -1)
            {
                PacketSender4.GetInstance().SendIntPairP(Pens[betPen].Team, betAmounts[pressedAmount]);
                pressedAmount = -1;
                betPen = -1;
                amountPickerOpen = false;
                return;
            }
            if (CloseTimer == 5)
            {
                CloseTimer = 0;
                amountPickerOpen = false;
                betPen = -1;
                return;
            }
            if (pressedPen != -1)
            {
                selectedPen = pressedPen;
                PacketSender4.GetInstance().SendIntTd(Pens[pressedPen].Team);
                pressedPen = -1;
                return;
            }
            if (betPen != -1)
            {
                amountPickerOpen = true;
            }
        }
        /// <summary>
        /// Draws the limits layer first, then in practice either the picker or the pen list (the
        /// list only while no modal is open), or in bonus the intro strip. After that come the
        /// speech bubble, the base screen and, after completion, the countdown.
        /// </summary>
        public override void Draw(GuiPainter painter)
        {
            DrawContent(painter);
            GameScreen.BeginCameraTransform(painter);
            if (IsPractice)
            {
                if (amountPickerOpen)
                {
                    DrawAmountPanel(painter);
                }
                else if (GameScreen.ActiveModal == null)
                {
                    GameScreen.Backdrop.Draw(painter, PanelX, PanelY, PanelWidth, ViewHeight, -1, false);
                    painter.Translate(PanelX, PanelY);
                    Fonts.Regular.DrawString(painter, StringTable.BetText, (float)(PanelWidth / 2), 6f, 2);
                    ScrollPanel.DrawNinePatch(painter, PadLeft, TopY, ListWidth, ListHeight, SmallIcon, -1);
                    ScrollPanel.DrawNinePatch(painter, PageX, PageY, PageWidth, PageHeight, ScrollPanel.frameSprite, 10409727);
                    for (int i = 0; i < 6; i++)
                    {
                        // Pen icon frame 1 marks the row being pressed.
                        RowButton.DrawTile((pressedPen == i) ? 1 : 0, PageX + 6, PageY + 3 + 35 * i, 0, painter);
                        Fonts.Small.DrawString(painter, StringResources.GetLevelPrefix() + Pens[i].Level, (float)(PageX + 6 + 31), (float)(PageY + 3 + 35 * i + RowButton.TileHeight - Controller.TextBaseline), 1);
                        ItemCatalog.DrawIcon(painter, (int)Pens[i].ShadowSpriteId, PageX + 6 + 15, PageY + 3 + 35 * i + 15, 3);
                        TileSheet button = ActionButton;
                        int frame;
                        // A bet button shows its pressed frame only while it is pressed and the
                        // picker is still closed; once the picker opens it goes back to frame 0.
                        if (betPen == i)
                        {
                            frame = ((!amountPickerOpen) ? 1 : 0);
                        }
                        else
                        {
                            frame = 0;
                        }
                        button.DrawTile(frame, PageX + PageWidth - 6 - ActionButton.TileWidth, PageY + 7 + 35 * i, 0, painter);
                        // A positive PopupValue replaces the bet label on that row's button; when
                        // Difficulty is 1, both texts are lifted 2 more pixels.
                        if (Pens[i].PopupValue > 0)
                        {
                            Fonts.Regular.DrawString(painter, string.Concat(Pens[i].PopupValue), PageX + PageWidth - 6 - ActionButton.TileWidth / 2, (float)(PageY + 7 + 12 + 35 * i - Controller.LineHeight / 2 - 2 - ((Controller.Difficulty != 1) ? 0 : 2)), 2);
                        }
                        else
                        {
                            Fonts.Regular.DrawString(painter, StringTable.BetText, PageX + PageWidth - 6 - ActionButton.TileWidth / 2, (float)(PageY + 7 + 12 + 35 * i - Controller.LineHeight / 2 - 2 - ((Controller.Difficulty != 1) ? 0 : 2)), 2);
                        }
                    }
                    if (hasInfo && Pens != null)
                    {
                        DrawInfo(painter);
                    }
                }
            }
            else if (IsBonus && BonusTimer > 0)
            {
                // Frame 1065 is cut into four equal-height rows; id -1 means the frame is not
                // available and nothing is drawn.
                SpriteFrame sprite = ItemCatalog.GetFrame(1065);
                if (sprite.Id != -1)
                {
                    int num = sprite.Height / 4;
                    painter.DrawImageAligned(sprite.Image, 0, (3 - BonusTimer / 12) * num, (int)sprite.Width, num, 0, GameScreen.ScreenWidth / 2, GameScreen.ScreenHeight / 2, 3);
                }
            }
            GameScreen.BeginCameraTransform(painter);
            if (speechBubble != null && speechBubble.Text != null)
            {
                speechBubble.Draw(painter);
            }
            if (GameScreen.Tutorial == null || !IntroScreen.PageVisible)
            {
                base.Draw(painter);
            }
            if (IsBonus || !IsPractice)
            {
                if (GameScreen.ActiveModal == null && IsComplete)
                {
                    Fonts.Large.DrawString(painter, string.Concat(Countdown), (float)GameScreen.CenterX, 5f, 2);
                }
            }
            GameScreen.FlushCanvas(painter);
        }
        /// <summary>
        /// Draws the picker's backdrop in the style given by CloseTimer/3, then the nine amount
        /// buttons relative to ToolX/ToolY with the same column and row steps that Tick uses for
        /// hit tests.
        /// </summary>
        private void DrawAmountPanel(GuiPainter painter)
        {
            GameScreen.BeginCameraTransform(painter);
            GameScreen.Backdrop.Draw(painter, ToolX, ToolY, ToolWidth, ToolHeight, CloseTimer / 3, false);
            painter.Translate(ToolX, ToolY);
            Fonts.Regular.DrawString(painter, StringResources.GetAmountTitle(), (float)(ToolWidth / 2), 10f, 2);
            for (int i = 0; i < 9; i++)
            {
                ActionButton.DrawTile((pressedAmount == i) ? 1 : 0, 7 + i % 3 * (5 + ActionButton.TileWidth), ToolHeight - 87 + i / 3 * 29, 0, painter);
                Fonts.Regular.DrawString(painter, string.Concat(betAmounts[i]), (float)(7 + i % 3 * (5 + ActionButton.TileWidth) + ActionButton.TileWidth / 2), (float)(ToolHeight - 87 + i / 3 * 29 + ActionButton.TileHeight / 2 - Controller.LineHeight / 2 - 2), 2);
            }
            GameScreen.BeginCameraTransform(painter);
        }
        /// <summary>
        /// Fills the left list box: the name and icon on top, then four label-and-value rows
        /// starting at TopY + 70 and stepping LineHeight + 2 with values right-aligned, then the
        /// time left and Stats[0] beside two stat icons near the bottom.
        /// </summary>
        void DrawInfo(GuiPainter painter)
        {
            Fonts.Regular.DrawString(painter, infoName, (float)(PadLeft + ListWidth / 2), (float)(TopY + 6), 2);
            ItemCatalog.DrawIcon(painter, (int)infoIcon, PadLeft + ListWidth / 2, TopY + 40, 3);
            int num = TopY + 70;
            Fonts.Regular.DrawString(painter, StringResources.GetString626(), (float)(PadLeft + 8), (float)num, 0);
            Fonts.Regular.DrawString(painter, string.Concat(infoAmount, StringResources.GetString4()), (float)(PadLeft + ListWidth - 8), (float)(num + Controller.LineHeight / 2 - Controller.LineHeight / 2), 1);
            num += Controller.LineHeight + 2;
            Fonts.Regular.DrawString(painter, StringResources.GetLevelLabel(), (float)(PadLeft + 8), (float)num, 0);
            Fonts.Regular.DrawString(painter, StringResources.GetLevelPrefix() + infoLevel, (float)(PadLeft + ListWidth - 8), (float)(num + Controller.LineHeight / 2 - Controller.LineHeight / 2), 1);
            num += Controller.LineHeight + 2;
            Fonts.Regular.DrawString(painter, StringResources.GetFirstRankLabel(), (float)(PadLeft + 8), (float)num, 0);
            Fonts.Regular.DrawString(painter, firstRankNames[(int)infoFirstRank] ?? StringResources.GetString5(), (float)(PadLeft + ListWidth - 8), (float)(num + Controller.LineHeight / 2 - Controller.LineHeight / 2), 1);
            num += Controller.LineHeight + 2;
            Fonts.Regular.DrawString(painter, StringResources.GetSecondRankLabel(), (float)(PadLeft + 8), (float)num, 0);
            Fonts.Regular.DrawString(painter, secondRankNames[(int)infoSecondRank] ?? StringResources.GetString5(), (float)(PadLeft + ListWidth - 8), (float)(num + Controller.LineHeight / 2 - Controller.LineHeight / 2), 1);
            statIcons.DrawTileScaled(0, (float)(PadLeft + statIcons.TileWidth / 2 + 8), (float)(TopY + ListHeight - Controller.BottomMargin - statIcons.TileHeight - 8), 0, 3, painter);
            Fonts.Regular.DrawString(painter, string.Concat(timeLeft), (float)(PadLeft + 8 + statIcons.TileWidth + 2), (float)(TopY + ListHeight - Controller.BottomMargin - statIcons.TileHeight - 8 - Fonts.Regular.GetLineHeight() / 2 - ((Controller.Difficulty != 1) ? 0 : 1)), 0);
            statIcons.DrawTileScaled(1, (float)(PadLeft + statIcons.TileWidth / 2 + 8), (float)(TopY + ListHeight - Controller.BottomMargin - Controller.Difficulty), 0, 3, painter);
            Fonts.Regular.DrawString(painter, string.Concat(GameBootstrap.Connection.Stats[0]), (float)(PadLeft + 8 + statIcons.TileWidth + 2), (float)(TopY + ListHeight - Controller.BottomMargin - Controller.Difficulty - Controller.LineHeight / 2 - ((Controller.Difficulty != 1) ? 0 : 1)), 0);
        }
        /// <summary>
        /// Draws an input box: a filled, outlined rectangle, then clipped text inset by 3 pixels.
        /// The label shows instead of DisplayText when DisplayText equals the GetString5 value.
        /// </summary>
        void DrawTextField(GuiPainter painter, TextField field)
        {
            painter.SetClip(field.PosX, field.PosY, field.Width + 1, field.Height + 1);
            painter.SetColor(16579834);
            painter.DrawSolidRect((float)field.PosX, (float)field.PosY, (float)field.Width, (float)field.Height);
            painter.SetColor(2598571);
            painter.DrawOutline((float)field.PosX, (float)field.PosY, (float)field.Width, (float)field.Height);
            painter.SetClip(field.PosX + 3, field.PosY + 1, field.Width - 8, field.Height - 2);
            painter.SetColor(0);
            float textX = (float)(TextField.DefaultTick + field.ScrollOffset + field.PosX);
            float textY = (float)(field.PosY + (field.Height - Controller.FontHeight) / 2);
            if (field.DisplayText.Equals(StringResources.GetString5()))
            {
                Fonts.Regular.DrawString(painter, field.LabelText, textX, textY, 0);
            }
            else
            {
                Fonts.Input.DrawString(painter, field.DisplayText, textX, textY, 0);
            }
            if (field.IsFocused() && field.CycleTimer == 0)
            {
                // Caret blinks on FrameCounter in runs of five (counter 7 gives 1, odd, so it is
                // hidden) unless CaretBlink is above 0; its X is the measured width of the text
                // before CaretIndex.
                if (field.CaretBlink > 0 || field.FrameCounter / 5 % 2 == 0)
                {
                    painter.SetColor(0);
                    int caretX = TextField.DefaultTick + field.ScrollOffset + field.PosX + Fonts.InputMeasure.MeasureString(field.DisplayText.Substring(0, field.CaretIndex));
                    painter.DrawSolidRect((float)caretX, (float)(field.PosY + 2), 1f, (float)(field.Height - 4));
                }
            }
        }
        /// <summary>
        /// Draws the screen-limits layer and its overlay, each wrapped in a camera transform.
        /// </summary>
        public override void DrawContent(GuiPainter painter)
        {
            GameScreen.BeginCameraTransform(painter);
            GameScreen.ScreenLimits.Draw(painter);
            GameScreen.ScreenLimits.DrawOverlay(painter);
            GameScreen.BeginCameraTransform(painter);
        }
        public void Say(string text) { ShowMessage(text); }

        /// <summary>
        /// Ignores text equal to the GetString5 value. Otherwise it shows a bubble centred above
        /// the top bar and input field, and also sends the text through SendStringAlone.
        /// </summary>
        public void ShowMessage(string text)
        {
            if (text.Equals(StringResources.GetString5()))
            {
                return;
            }
            speechBubble = new Bubble(50, text, 0, -1);
            speechBubble.X = GameScreen.CenterX;
            speechBubble.Y = GameScreen.ScreenHeight - speechBubble.Height - BaseScreen.TopBarHeight - EventBus.GetInstance().InputField.Height;
            PacketSender4.GetInstance().SendStringAlone(text);
        }
        /// <summary>
        /// Stores the pen details that DrawInfo shows and turns that box on.
        /// </summary>
        public void SetInfo(short icon, string name, short amount, sbyte level, sbyte firstRank, sbyte secondRank)
        {
            hasInfo = true;
            infoIcon = icon;
            infoName = name;
            infoAmount = amount;
            infoLevel = level;
            infoFirstRank = firstRank;
            infoSecondRank = secondRank;
        }
        /// <summary>
        /// Chooses a random spectator whose X lies strictly inside a screen-width window starting
        /// at the camera's TargetX, shifted right a third of a screen outside practice, and gives
        /// it a bubble. With TargetX 200 and width 300 the window is 300 to 600; if no spectator is
        /// inside, nothing happens.
        /// </summary>
        public void AttachSpeech(string text)
        {
            ObjectList candidates = new ObjectList();
            int num = (int)CameraViewport.GetShared().TargetX;
            if (IsBonus || !IsPractice)
            {
                num += GameScreen.ScreenWidth / 3;
            }
            for (int i = 0; i < GameState.Entities.GetCount(); i++)
            {
                Walker walker = (Walker)GameState.Entities.GetAt(i);
                if (walker.Direction == 11 && (float)walker.X > (float)num && (float)walker.X < (float)(num + GameScreen.ScreenWidth))
                {
                    candidates.Add(walker);
                }
            }
            if (candidates.GetCount() > 0)
            {
                int index = TrigMath.RandomUpTo(candidates.GetCount());
                ((Actor)candidates.GetAt(index)).Projectile2 = new Bubble(50, text, 0, -1);
            }
        }
        /// <summary>
        /// Command whose Execute does nothing.
        /// </summary>
        private class EmptyCommand : IResettable
        {
            public void Execute()
            {
            }
        }
        /// <summary>
        /// Sends OnPointer id 1, which this class's OnPointer ignores.
        /// </summary>
        private class OpenPanelCommand : IResettable
        {
            public void Execute()
            {
                PlayScreen.GetInstance().OnPointer(1, -1);
            }
        }
        /// <summary>
        /// Run when the quit prompt is confirmed: opens a wait box and sends SendIntR with 9.
        /// </summary>
        private class QuitCommand : IResettable
        {
            public void Execute()
            {
                GameScreen.OpenWaitBox();
                PacketSender4.GetInstance().SendIntR(9);
            }
        }
    }
}
