/*
 * Shows tutorial and story text in a speech bubble, page by page, and walks the player through a
 * series of chapters: intro, battle, victory, scene tutorial, boss, warning, menu, ending and
 * credits. Each chapter method fetches its text groups from GameScreen.Labels on first use and
 * sets CurrentMode to the scene it belongs to. Most of them also place a marker MapObject of type
 * -9 and drag the camera to a target. They then load one group through
 * GameScreen.Tutorial.LoadPages and bump a static per-chapter counter. AdvancePage, run by the
 * down command, steps through pages and, on the last page, uses GameState.Mode to chain the next
 * chapter or hide the bubble. The counters and flags are static and so outlive each instance, and
 * GameScreen.Tutorial must already be assigned before any chapter method runs.
 */
namespace Game {
    using App.Core;
    using App.Dialogs;
    using App.Localization;
    using Core;
    using Network;

    public class IntroScreen : Controller {
        private int marginX;
        private int boxY;
        private int boxHeight;
        private int pageIndex;
        /// <summary>
        /// One entry per page, each holding the lines LoadPages wrapped to TextWidth; it is null
        /// until the first load, which Tick and Draw both check.
        /// </summary>
        private string[][] pages;
        public byte animFrame;
        /// <summary>
        /// The scene this overlay belongs to; Tick's key clearing and all of Draw act only while it
        /// equals GameScreen.CurrentScene.
        /// </summary>
        public static BaseScreen CurrentMode;
        private string[][] menuTexts;
        private string[][] warningTexts;
        private string[][] introTexts;
        /// <summary>
        /// Per-step marker and camera coordinates, rebuilt by whichever chapter method starts a
        /// chapter and indexed by later steps; being static, they are shared by every instance and
        /// overwritten by each chapter.
        /// </summary>
        private static short[] targetX;
        private static short[] targetY;
        private string[][] battleTexts;
        private string[][] tutorialTexts;
        /// <summary>
        /// Keys accepted by IsKeyExpected, indexed by the running chapter's counter minus one.
        /// </summary>
        public static sbyte[] expectedKeys;
        public static int TextWidth;
        private string[][] bossTexts;
        private string[][] victoryTexts;
        private string[][] endingTexts;
        private string[][] creditTexts;
        public GridPoint Transition;

        public IntroScreen() {
            Skipping = false;
            PageVisible = true;
            this.marginX = 10;
            this.pageIndex = 0;
            this.ItemDown = new DrawCommand(StringResources.GetString675(), new AdvanceCallback());
            this.ItemUp = new DrawCommand(StringTable.SkipLabel, new NavigateCallback());
            // The wrap width is the bubble's inner width less 100; for example, a ScreenWidth of
            // 480 with a margin of 10 gives 480 - 20 - 100 = 360.
            TextWidth = (GameScreen.ScreenWidth - (this.marginX * 2)) - 100;
        }

        public void Refresh() {
        }

        public override void Tick() {
            if (PageVisible) {
                // While a page is shown, the bubble's commands are re-applied to the backdrop on
                // every tick.
                GameScreen.Backdrop.SetCommands(this.ItemUp, this.ItemDown, this.ItemLeft, this.ItemRight);
                GameScreen.Backdrop.OnShow();
                base.Tick();
            }
            if ((PageVisible && (CurrentMode == GameScreen.CurrentScene)) && ((GameScreen.OverlayScreen == null) && ((GameScreen.ActiveModal == null) && (this.pages != null)))) {
                // While text is up in its own scene with no overlay or modal above it, the held
                // flags at indices 2, 4, 6 and 8 are cleared on every tick.
                GameScreen.KeyHeld[2] = GameScreen.KeyHeld[4] = GameScreen.KeyHeld[6] = GameScreen.KeyHeld[8] = false;
            }
        }

        /// <summary>
        /// Called through AdvanceCallback. Before the last page it moves one page on and
        /// re-measures the bubble, and two chapters chain straight into their next step there. On
        /// the last page it hands camera centring back and picks the next action from
        /// GameState.Mode: end the tutorial, continue the intro, boss or menu, or otherwise hide
        /// the bubble.
        /// </summary>
        private void AdvancePage() {
            if (this.pageIndex < (this.pages.Length - 1)) {
                this.pageIndex += 1;
                PageVisible = true;
                this.UpdateLayout();
                if (GameState.Mode == 0x17) {
                    // victoryIndex is already 1 while the first victory group is showing, so
                    // victoryIndex - 1 selects targetX[0], the same point the camera is dragged
                    // to.
                    if ((victoryIndex == 1) && (this.pageIndex == (this.pages.Length - 1))) {
                        CameraViewport.GetShared().BeginDrag((float) targetX[0], 20f);
                        CameraViewport.SkipAutoCenter = true;
                        MapObject marker = new MapObject(-9, targetX[victoryIndex - 1], 50, 20);
                        GameState.Entities.Add(marker);
                        GameState.SortEntities(GameState.Entities);
                        return;
                    }
                } else if ((GameState.Mode == 9) && ((battleIndex == 1) && (this.pageIndex == (this.pages.Length - 1)))) {
                    // On reaching the final page of the first battle group, StartBattle runs at
                    // once and loads the second group with its marker at targetX[1].
                    this.StartBattle();
                    return;
                }
            } else if (this.pageIndex == (this.pages.Length - 1)) {
                // Any branch below that starts a new chapter turns skipping of auto-centring back
                // on itself.
                CameraViewport.SkipAutoCenter = false;
                if (100 == GameState.Mode) {
                    GameScreen.Tutorial = null;
                    return;
                }
                // In the effect scene, once introIndex equals the number of intro groups,
                // ShowIntro runs again; it clears the tutorial once introIndex has reached
                // StageOrder.Length.
                if ((GameScreen.CurrentScene == EffectManager.Scene) && ((this.introTexts != null) && (introIndex == this.introTexts.Length))) {
                    this.ShowIntro();
                    return;
                }
                if (GameState.Mode == 0x18) {
                    // After boss steps 3 and 4, the old markers are removed and a fresh instance
                    // takes over GameScreen.Tutorial. It must be assigned before StartBoss,
                    // because StartBoss loads its pages into GameScreen.Tutorial.
                    if ((bossIndex == 3) || (bossIndex == 4)) {
                        this.RemoveMarkers();
                        GameScreen.Tutorial = new IntroScreen();
                        GameScreen.Tutorial.StartBoss();
                        PageVisible = true;
                        return;
                    }
                    // Step 5 shows the closing message near the town label cell, but only when it
                    // is not already skipping; ShowMessageAt sets Skipping, so a second pass falls
                    // through and hides the bubble.
                    if (((bossIndex == 5) && PageVisible) && !Skipping) {
                        this.ShowMessageAt((TownScreen.labelCell.X + 0x1b) + 50, 0xb2);
                        return;
                    }
                } else if (GameState.Mode == 0x19) {
                    // The tutorial is removed only when tutorialIndex equals the group count minus
                    // one; in every other case the bubble is just hidden below.
                    if (tutorialIndex == (this.tutorialTexts.Length - 1)) {
                        GameScreen.Tutorial = null;
                    }
                } else if (GameState.Mode == 13) {
                    // In mode 13 paging restarts at 0 and the next menu group loads, unless
                    // ShowMessageAt has set Skipping, in which case the bubble hides.
                    this.pageIndex = 0;
                    if (!Skipping) {
                        this.ShowMenu();
                        return;
                    }
                }
                // The fall-through moves the box just under the top offset and hides it; the next
                // chapter call shows it again.
                this.boxY = GameScreen.TopOffset + 5;
                PageVisible = false;
            }
        }

        private void UpdateLayout() {
            // The height is lines times LineHeight plus twice Lives, and never less than two
            // lines; with LineHeight 15 and Lives 6, a one-line page gives 27, which is raised to
            // 42.
            this.boxHeight = (this.pages[this.pageIndex].Length * LineHeight) + (Lives * 2);
            if (this.boxHeight < ((LineHeight * 2) + (Lives * 2))) {
                this.boxHeight = (LineHeight * 2) + (Lives * 2);
            }
            // Each new page puts the box back at y = 5; only hiding in AdvancePage moves it
            // elsewhere.
            this.boxY = 5;
        }

        public override void Draw(GuiPainter a) {
            if ((CurrentMode == GameScreen.CurrentScene) && ((GameScreen.ActiveModal == null) && (GameScreen.OverlayScreen == null))) {
                GameScreen.BeginCameraTransform(a);
                a.SetColorWithAlpha(0, GameScreen.HintAlpha);
                if (PageVisible) {
                    Bubble.GetInstance().Draw(a, this.marginX, this.boxY, GameScreen.ScreenWidth - (this.marginX * 2), this.boxHeight, 0xffffff, 0xd4b886, (sbyte) 0);
                    if ((this.pages != null) && (this.pages[this.pageIndex] != null)) {
                        int num = 0;
                        // A page with a single line is drawn 2 pixels higher.
                        if (this.pages[this.pageIndex].Length == 1) {
                            num = 2;
                        }
                        for (int i = 0; i < this.pages[this.pageIndex].Length; i++) {
                            // Text is centred horizontally on the bubble and the block of lines is
                            // centred vertically; with boxY 5, boxHeight 42 and one line of 15,
                            // the line sits at 5 + 21 - 7 - 2 = 17.
                            Fonts.Normal.DrawString(a, this.pages[this.pageIndex][i], (float) (this.marginX + ((GameScreen.ScreenWidth - (this.marginX * 2)) / 2)), (float) ((((this.boxY + (this.boxHeight / 2)) - ((this.pages[this.pageIndex].Length * LineHeight) / 2)) + (i * LineHeight)) - num), 2);
                        }
                        // Cycles through 0 to 7, one step per drawn frame while text is shown.
                        this.animFrame += 1;
                        if (this.animFrame >= 8) {
                            this.animFrame = 0;
                        }
                        // The painter is then shifted by the negative camera position of the
                        // current scene: the effect scene uses EffectManager's camera plus its
                        // offset, and every other scene uses the shared viewport.
                        if (GameScreen.CurrentScene == EffectManager.Scene) {
                            a.Translate((int) (-EffectManager.CameraX + EffectManager.GetInstance().OffsetX), (int) (-EffectManager.CameraY + EffectManager.GetInstance().OffsetY));
                        } else {
                            a.Translate(-(int) CameraViewport.GetShared().ViewX, -(int) CameraViewport.GetShared().ViewY);
                        }
                    }
                }
                if (PageVisible) {
                    base.Draw(a);
                }
            }
        }

        /// <summary>
        /// Ends the intro when introIndex reaches StageOrder.Length, clearing the tutorial and
        /// switching sound off; otherwise it picks the stage for this step (introIndex 1 gives
        /// StageOrder[1] = 4) and loads that intro group.
        /// </summary>
        public void ShowIntro() {
            if (introIndex == StageOrder.Length) {
                GameScreen.Tutorial = null;
                GameScreen.IsSoundOn = false;
            } else {
                if (this.introTexts == null) {
                    this.introTexts = GameScreen.Labels.GetPrimaryGroups();
                }
                CurrentMode = EffectManager.Scene;
                PageVisible = true;
                if (introIndex < StageOrder.Length) {
                    EffectManager.GetInstance().StageId = StageOrder[introIndex];
                }
                GameScreen.Tutorial.LoadPages(this.introTexts[introIndex]);
                introIndex += 1;
            }
        }

        /// <summary>
        /// Makes one page per input string, wrapped to TextWidth. pageIndex is left unchanged, so
        /// the layout is measured at whatever page index is current.
        /// </summary>
        public void LoadPages(string[] a) {
            this.pages = new string[a.Length][];
            for (int i = 0; i < this.pages.Length; i++) {
                this.pages[i] = Fonts.Normal.SplitLines(a[i], TextWidth);
            }
            this.UpdateLayout();
            PageVisible = true;
        }

        /// <summary>
        /// Step 0 loads the first text with no marker, step 1 drags the camera and places a marker
        /// at targetX[1], and a counter equal to the two targets shows the closing message at
        /// (0x120, 150).
        /// </summary>
        public void StartBattle() {
            if (this.battleTexts == null) {
                this.battleTexts = GameScreen.Labels.GetSecondaryGroups();
            }
            CurrentMode = MainScene.Instance;
            targetX = new short[] { 180, 0x138 };
            expectedKeys = new sbyte[] { (sbyte) 10, (sbyte) 100 };
            if (battleIndex != 0) {
                if (battleIndex == targetX.Length) {
                    this.ShowMessageAt(0x120, 150);
                    return;
                }
                CameraViewport.GetShared().BeginDrag((float) targetX[battleIndex], 20f);
                CameraViewport.SkipAutoCenter = true;
            }
            if (battleIndex != 0) {
                MapObject marker = new MapObject(-9, targetX[battleIndex], 50, 20);
                GameState.Entities.Add(marker);
                GameState.SortEntities(GameState.Entities);
            }
            GameScreen.Tutorial.LoadPages(this.battleTexts[battleIndex]);
            battleIndex += 1;
        }

        /// <summary>
        /// Works like StartBattle with three targets: steps 1 and 2 get a marker and a camera drag,
        /// and step 3 closes with a message at (0x280, 150).
        /// </summary>
        public void StartVictory() {
            if (this.victoryTexts == null) {
                this.victoryTexts = GameScreen.Labels.GetTertiaryGroups();
            }
            CurrentMode = MainScene.Instance;
            targetX = new short[] { 0x361, 0x1bd, 0x5f };
            expectedKeys = new sbyte[] { (sbyte) 0x39, (sbyte) 0x68, (sbyte) 0x3a, (sbyte) 100 };
            if (victoryIndex != 0) {
                if (victoryIndex == targetX.Length) {
                    this.ShowMessageAt(0x280, 150);
                    return;
                }
                CameraViewport.GetShared().BeginDrag((float) targetX[victoryIndex], 20f);
                CameraViewport.SkipAutoCenter = true;
                MapObject marker = new MapObject(-9, targetX[victoryIndex], 50, 20);
                GameState.Entities.Add(marker);
                GameState.SortEntities(GameState.Entities);
            }
            GameScreen.Tutorial.LoadPages(this.victoryTexts[victoryIndex]);
            victoryIndex += 1;
        }

        /// <summary>
        /// Always accepts while Skipping. Otherwise it compares the key with expectedKeys at the
        /// running counter minus one for the current mode; for example, in mode 9 with battleIndex
        /// 1 only expectedKeys[0] matches. Modes 0x19 and 0x39 bound-check with counter &lt;=
        /// Length, which is the same as counter - 1 &lt; Length.
        /// </summary>
        public bool IsKeyExpected(int a) {
            if (Skipping) {
                return true;
            }
            switch (GameState.Mode) {
                case 0x17:
                    if (((victoryIndex - 1) < expectedKeys.Length) && (a == expectedKeys[victoryIndex - 1])) {
                        return true;
                    }
                    break;

                case 9:
                    if (((battleIndex - 1) < expectedKeys.Length) && (a == expectedKeys[battleIndex - 1])) {
                        return true;
                    }
                    break;

                case 0x19:
                    if ((tutorialIndex <= expectedKeys.Length) && (a == expectedKeys[tutorialIndex - 1])) {
                        return true;
                    }
                    break;

                case 0x39:
                    if ((WarningIndex <= expectedKeys.Length) && (a == expectedKeys[WarningIndex - 1])) {
                        return true;
                    }
                    break;

                default:
                    break;
            }
            return false;
        }

        /// <summary>
        /// The first call sets four targets and their keys. Each step places a marker at that
        /// step's targets and drags the camera there, step 1 first clears the earlier markers, and
        /// a counter equal to the group count shows the closing message at (170, 150).
        /// </summary>
        public void StartScene(BaseScreen a) {
            if (this.tutorialTexts == null) {
                this.tutorialTexts = GameScreen.Labels.GetSeptenaryGroups();
            }
            CurrentMode = a;
            if (tutorialIndex == 0) {
                targetX = new short[] { 0x174, -1, -1, 220 };
                targetY = new short[] { 0x19, -1, -1, 0x19 };
                expectedKeys = new sbyte[] { (sbyte) 0x34, (sbyte) -1, (sbyte) -1, (sbyte) 0x18 };
            } else if (tutorialIndex == this.tutorialTexts.Length) {
                this.ShowMessageAt(170, 150);
                return;
            }
            if (tutorialIndex == 1) {
                this.RemoveMarkers();
            }
            MapObject marker = new MapObject(-9, targetX[tutorialIndex], targetY[tutorialIndex], 20);
            GameState.Entities.Add(marker);
            GameState.SortEntities(GameState.Entities);
            CameraViewport.GetShared().BeginDrag((float) targetX[tutorialIndex], 20f);
            CameraViewport.SkipAutoCenter = true;
            GameScreen.Tutorial.LoadPages(this.tutorialTexts[tutorialIndex]);
            tutorialIndex += 1;
        }

        /// <summary>
        /// Loads the next ending group with no camera move, marker or bounds check.
        /// </summary>
        public void ShowEnding() {
            if (this.endingTexts == null) {
                this.endingTexts = GameScreen.Labels.GetQuaternaryGroups();
            }
            GameScreen.Tutorial.LoadPages(this.endingTexts[endingIndex]);
            endingIndex += 1;
        }

        /// <summary>
        /// Targets are built at step 0 from the first town spawn area and the two town bounds, each
        /// plus 12. The counter maps to a target as follows: 0 to 2 go to 0, 3 to 1, 4 to 2, and
        /// higher values stay as they are. Markers are placed at steps 0 to 2 and 4 but not 3, and
        /// the town's up command is cleared.
        /// </summary>
        public void StartBoss() {
            if (this.bossTexts == null) {
                this.bossTexts = GameScreen.Labels.GetOctonaryGroups();
            }
            CurrentMode = TownScreen.Instance;
            if (bossIndex == 0) {
                targetX = new short[] { (short) ((TownScreen.GetInstance().spawnAreas[0].X * GameState.CellSize) + 12), (short) (TownScreen.lowerBound.X + 12), (short) (TownScreen.upperBound.X + 12) };
                targetY = new short[] { 0x24, 0x24, 0x24 };
            }
            int num = bossIndex;
            if (num < 3) {
                num = 0;
            } else if (num == 3) {
                num = 1;
            } else if (num == 4) {
                num = 2;
            }
            if ((bossIndex < 3) || (bossIndex == 4)) {
                MapObject marker = null;
                marker = new MapObject(-9, targetX[num], targetY[num], 20);
                GameState.Entities.Add(marker);
                GameState.SortEntities(GameState.Entities);
            }
            CameraViewport.GetShared().BeginDrag((float) targetX[num], 36f);
            CameraViewport.SkipAutoCenter = true;
            GameScreen.Tutorial.LoadPages(this.bossTexts[bossIndex]);
            bossIndex += 1;
            TownScreen.GetInstance().ItemUp = null;
        }

        /// <summary>
        /// Step 0 sets a single target, drags the camera 12 to its right at y 130 and places a
        /// marker there; later steps only keep auto-centring skipped, and a counter equal to the
        /// group count closes with a message at (180, 240).
        /// </summary>
        public void ShowWarning(BaseScreen a) {
            if (this.warningTexts == null) {
                this.warningTexts = GameScreen.Labels.GetSecondaryPairs();
            }
            CurrentMode = a;
            if (WarningIndex == 0) {
                targetX = new short[] { 0xc0 };
                expectedKeys = new sbyte[] { (sbyte) 0x38 };
                MapObject marker = new MapObject(-9, targetX[WarningIndex] + 12, 0x87, 20);
                GameState.Entities.Add(marker);
                GameState.SortEntities(GameState.Entities);
                CameraViewport.GetShared().BeginDrag((float) (targetX[WarningIndex] + 12), 130f);
            } else {
                if (WarningIndex == this.warningTexts.Length) {
                    this.ShowMessageAt(180, 240);
                    return;
                }
                CameraViewport.SkipAutoCenter = true;
            }
            GameScreen.Tutorial.LoadPages(this.warningTexts[WarningIndex]);
            WarningIndex += 1;
        }

        /// <summary>
        /// Step 0 only sets the expected key. Steps 1 to 3 drag the camera and place a marker at
        /// target MenuIndex - 1, later steps hand centring back, and a counter equal to the group
        /// count closes with a message at (170, 170).
        /// </summary>
        public void ShowMenu() {
            if (this.menuTexts == null) {
                this.menuTexts = GameScreen.Labels.GetSingleGroups();
            }
            CurrentMode = MainScene.Instance;
            if (MenuIndex == 0) {
                expectedKeys = new sbyte[] { (sbyte) 0x38 };
            } else {
                if (MenuIndex == this.menuTexts.Length) {
                    this.ShowMessageAt(170, 170);
                    return;
                }
                if (MenuIndex < 4) {
                    targetX = new short[] { (short) 12, (short) 0x270, (short) 0x120 };
                    targetY = new short[] { (short) 110, (short) 110, (short) 12 };
                    CameraViewport.GetShared().BeginDrag((float) targetX[MenuIndex - 1], (float) targetY[MenuIndex - 1]);
                    CameraViewport.SkipAutoCenter = true;
                    MapObject marker = new MapObject(-9, targetX[MenuIndex - 1], targetY[MenuIndex - 1], 20);
                    GameState.Entities.Add(marker);
                    GameState.SortEntities(GameState.Entities);
                } else {
                    CameraViewport.SkipAutoCenter = false;
                }
            }
            GameScreen.Tutorial.LoadPages(this.menuTexts[MenuIndex]);
            MenuIndex += 1;
        }

        private void RemoveMarkers() {
            // Removes each entity whose Direction is 1 and whose ObjectType is -9; after a removal
            // i steps back so the entity that shifts into that slot is still checked.
            for (int i = 0; i < GameState.Entities.Size(); i++) {
                object item = GameState.Entities.ElementAt(i);
                EntityBase entity = (EntityBase) item;
                if ((entity.Direction == 1) && (((MapObject) item).ObjectType == -9)) {
                    GameState.Entities.Remove(entity);
                    i -= 1;
                }
            }
        }

        /// <summary>
        /// The closing step sets Skipping, so IsKeyExpected accepts any key and AdvancePage's menu
        /// and boss-5 branches stop chaining. It swaps all markers for one at (a, b), moves the
        /// camera there and shows the names list as pages.
        /// </summary>
        public void ShowMessageAt(int a, int b) {
            this.pageIndex = 0;
            Skipping = true;
            string[] lines = null;
            this.RemoveMarkers();
            MapObject marker = new MapObject(-9, a, b, 20);
            GameState.Entities.Add(marker);
            GameState.SortEntities(GameState.Entities);
            CameraViewport.GetShared().BeginDrag((float) a, (float) b);
            CameraViewport.SkipAutoCenter = true;
            lines = GameScreen.Labels.GetNames();
            GameScreen.Tutorial.LoadPages(lines);
        }

        /// <summary>
        /// Uses the same counter-to-target mapping as StartBoss and starts a fresh boss step only
        /// while that index lies inside targetX; bossIndex 5 maps to 5, so nothing starts. targetX
        /// must already hold the boss targets.
        /// </summary>
        public static void ResumeBoss() {
            int num = bossIndex;
            if (num < 3) {
                num = 0;
            } else if (num == 3) {
                num = 1;
            } else if (num == 4) {
                num = 2;
            }
            if (num < targetX.Length) {
                GameScreen.Tutorial = new IntroScreen();
                GameScreen.Tutorial.StartBoss();
            }
        }

        /// <summary>
        /// Zeroes every chapter counter and both flags, and turns sound back on.
        /// </summary>
        public static void ResetProgress() {
            GameScreen.IsSoundOn = true;
            bossIndex = 0;
            tutorialIndex = 0;
            MenuIndex = 0;
            battleIndex = 0;
            introIndex = 0;
            WarningIndex = 0;
            victoryIndex = 0;
            endingIndex = 0;
            creditIndex = 0;
            Skipping = false;
            PageVisible = false;
        }

        /// <summary>
        /// The credits are a single group of two lines. Step 0 places a marker at (230, 120) and
        /// drags the camera to (242, 100); step 1 equals the group count and closes with a message
        /// at (0x159, 250).
        /// </summary>
        public void ShowCredits() {
            if (this.creditTexts == null) {
                this.creditTexts = new string[1][];
                this.creditTexts[0] = new string[] { StringResources.GetCreditsLine1(), StringResources.GetCreditsLine2() };
            }
            CurrentMode = MainScene.Instance;
            this.Transition = null;
            if (creditIndex == 0) {
                targetX = new short[] { 230 };
                expectedKeys = new sbyte[] { (sbyte) 0x48 };
                MapObject marker = new MapObject(-9, targetX[creditIndex], 120, 20);
                GameState.Entities.Add(marker);
                CameraViewport.SkipAutoCenter = true;
                GameState.SortEntities(GameState.Entities);
                CameraViewport.GetShared().BeginDrag((float) (targetX[creditIndex] + 12), 100f);
            } else {
                if (creditIndex == this.creditTexts.Length) {
                    this.ShowMessageAt(0x159, 250);
                    return;
                }
                CameraViewport.SkipAutoCenter = true;
            }
            GameScreen.Tutorial.LoadPages(this.creditTexts[creditIndex]);
            creditIndex += 1;
        }

        public static int SavedStage = 0;
        public static int MenuIndex = 0;
        public static int WarningIndex = 0;
        /// <summary>
        /// Shared by every instance; it gates command setup in Tick and all bubble drawing in Draw.
        /// </summary>
        public static bool PageVisible = false;
        private static int introIndex = 0;
        public static int battleIndex = 0;
        public static int tutorialIndex = 0;
        public static int bossIndex = 0;
        public static bool Skipping = false;
        /// <summary>
        /// Stage id used for each intro step, indexed by introIndex.
        /// </summary>
        public static byte[] StageOrder = new byte[] { 1, 4, 2, 0, 3 };
        private static int victoryIndex = 0;
        public static int endingIndex = 0;
        public static int creditIndex = 0;

        /// <summary>
        /// The up command opens a confirmation dialog; confirming it runs ExitCallback.
        /// </summary>
        private class NavigateCallback : IResettable {

            public void Execute() {
                GameScreen.OpenDialogWith(StringTable.SkipConfirm, new IntroScreen.ExitCallback());
            }
        }

        /// <summary>
        /// Ends the tutorial: sound off, tutorial cleared, auto-centring restored, the main scene
        /// resumed and overlays closed.
        /// </summary>
        private class ExitCallback : IResettable {

            public void Execute() {
                GameScreen.IsSoundOn = false;
                GameScreen.Tutorial = null;
                CameraViewport.SkipAutoCenter = false;
                MainScene.GetCurrent().ResumeGame();
                GameScreen.CloseOverlays();
            }
        }

        /// <summary>
        /// Advances whatever instance GameScreen.Tutorial holds, which need not be the one that
        /// created this command.
        /// </summary>
        private class AdvanceCallback : IResettable {

            public void Execute() {
                GameScreen.Tutorial.AdvancePage();
            }
        }
    }
}
