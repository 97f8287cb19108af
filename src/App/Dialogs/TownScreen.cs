/*
 * Runs a town view made of a grid of plot cells and a list of creature units, either for the
 * player's own city or for another player's. LoadCity and SetInventory store the incoming lists in
 * static fields (mapCells, units, inventory, storage, shopGoods, bonusStock), and menus, drawing
 * code and the nested action classes all read them from there. Input passes from Tick through
 * HandleInput, menus and OnPointer/OnCommand into BeginAction, which sets pendingAction. Update2
 * ends that action a few updates later through EndAction, which then runs the next entry of
 * queuedActions or the next drag-selection batch step. Requests go out through PacketSender3, and
 * public entry points such as ReceiveItem, PlantSeed and OnItemSold apply the resulting changes to
 * the local lists and cells.
 */
using System;
using System.IO;
using App.Core;
using App.Localization;
using Core;
using Game;
using Game.Enemies;
using Game.Screens;
using Gameplay;
using Network;
using UnityEngine;
using MapObject = Game.MapObject;

namespace App.Dialogs
{
    /// <summary>
    /// Singleton screen whose state is mostly static, so nested action classes reach it through
    /// TownScreen fields or GetInstance(). Instance is assigned only in GetInstance. Every
    /// construction replaces the shared static button commands and both launchedItems lists.
    /// </summary>
    public class TownScreen : BaseScreen
    {
        /// <summary>
        /// Assigned only by GetInstance. ApplyToolAction, UseSlotAction, QueuedUnitItemAction and
        /// SlotItemAction read this field directly, so GetInstance must have run before any of them
        /// executes.
        /// </summary>
        public static TownScreen Instance;

        /// <summary>
        /// City whose town is on screen; LoadCity sets it. Comparing it with
        /// GameBootstrap.Connection.Team decides own-city against visited-city behaviour
        /// everywhere: which menu entries appear, whether clears are sent, and whether requests are
        /// deferred while a guard chases the player.
        /// </summary>
        public static int activeCityId;

        /// <summary>
        /// Text drawn by DrawOwnerLabel. It holds the visited owner's ShortName, or the player's
        /// own ShortName in the player's city.
        /// </summary>
        private string ownerName;

        /// <summary>
        /// Plot cells (TileOverlay) of the shown city in slot order. Slot i sits at layout position
        /// i as computed by FindSlotAt. LoadCity replaces the whole list; the static constructor
        /// does not create it, so it is null until the first LoadCity.
        /// </summary>
        public static ObjectList mapCells;

        /// <summary>
        /// Owned entries that ReceiveItem and PlantSeed treat as ids below 50. Value is a count and
        /// Description comes from the Events.hod sequence's Name. UseItemOnSlot and InventoryEntry
        /// index into it by position.
        /// </summary>
        public static ObjectList inventory;

        /// <summary>
        /// Stored item templates whose ids resolve through FindItemDef; ReceiveItem merges ids 111
        /// and above here. The tool, feed, heal and target menus all scan it, and their menu
        /// entries keep positions in it.
        /// </summary>
        public static ObjectList storage;

        /// <summary>
        /// Stock keyed by template Id. AddHarvest fills it for sequences with UseAlternate, and
        /// OnBonusCollected adds to it. BuildStockEntries lists it after shopGoods, which is why
        /// BonusStockEntry offsets its index by the goods count.
        /// </summary>
        public static ObjectList bonusStock;

        /// <summary>
        /// Sellable goods: harvests keyed by sequence Layer and unit produce keyed by unit type
        /// Rarity. Costs[0] holds the per-piece price, which ShopGoodsEntry multiplies by Value.
        /// </summary>
        public static ObjectList shopGoods;

        /// <summary>
        /// Marker points that PlaceUnitMarkers puts down for RenderFlags 1 unit types. Each point's
        /// Z holds a unit type so that FindMarker and CollectMarker can match units to it;
        /// rightPanel does the same for RenderFlags 2.
        /// </summary>
        public static ObjectList leftPanel;

        public static ObjectList rightPanel;

        /// <summary>
        /// Creature units of the shown city, identified by their Team value (see FindUnitById).
        /// LoadCity keeps the existing objects on maps 24 and 53 once any exist there.
        /// </summary>
        public static ObjectList units;

        /// <summary>
        /// Agents already thrown: index 0 for units whose type has RenderFlags 1, index 1 for all
        /// others. ThrowItems and the menus subtract these counts from stored Values, so items in
        /// flight are not offered again. LoadCity clears both lists when visiting another city.
        /// </summary>
        public static ObjectList[] launchedItems = new ObjectList[2];

        /// <summary>
        /// LoadSprites fills these sprite fields; ReleaseSprites nulls only some of them. Many
        /// nested Render methods read them directly, so LoadSprites (through ResetState) must run
        /// before any of those menus are drawn.
        /// </summary>
        public static TextureImage[] buttonSprites;

        public static TextureImage cursorSprite;

        public static TextureImage coinSprite;

        public static TextureImage goldSprite;

        public static TileSheet tileSprite;

        public static TileSheet largeTileSprite;

        public static TileSheet smallTileSprite;

        public static TileSheet fontSprites;

        public static TileSheet numberSprites;

        /// <summary>
        /// Top-left tile of each block of plot positions. LoadCity allocates four and ExpandMap
        /// fills them from map points 0 to 3. FindSlotAt and PlaceGrid walk the blocks in order, so
        /// block i owns slots i*gridColumns up to i*gridColumns+gridColumns-1; with 12 columns and
        /// four blocks that is slots 0 to 47.
        /// </summary>
        public GridPoint[] spawnAreas;

        /// <summary>
        /// Actions held back while a guard chases the player in another city. ExitBattle runs them
        /// in order and ClearPending drops them. The field stays null until CommitMove or
        /// CollectMarker creates the list.
        /// </summary>
        private ObjectList deferredActions;

        /// <summary>
        /// ExpandMap sets both offsets from the extra column counts. levelOffset also bounds the
        /// random column of the object that ExpandMap places through iqq(849, ...).
        /// </summary>
        public static int scoreOffset;

        public static int levelOffset;

        /// <summary>
        /// Maps a state index to a cell Level through SetTileState: index 1 gives 0, 2 gives 1, 3
        /// gives 2 and 4 gives 3. The chosen Level is written into GameState.TileMap and selects
        /// the cell frame in DrawContent. PlaceGrid stops laying out positions when a map tile
        /// equals tileStates[0].
        /// </summary>
        public sbyte[] tileStates = new sbyte[] { 1, 0, 1, 2, 3 };

        public byte[] tileStateCodes = new byte[] { 5, 4, 5, 6, 7 };

        /// <summary>
        /// Tile coordinates of the cell that the pointer or batch step is on; an X of -1 means no
        /// cell. Slot-based actions (ApplyItemToSlot, CommitMove, BeginAction) read it through
        /// FindSlotAt, so it has to point at the right cell before they run.
        /// </summary>
        public static GridPoint cursorCell;

        /// <summary>
        /// Map point 8. DrawOwnerLabel uses its X and Y directly as drawing coordinates, with small
        /// offsets.
        /// </summary>
        public static GridPoint labelCell;

        /// <summary>
        /// Map points 5 and 4. ExpandMap divides their X by 24 to find the columns where it inserts
        /// extra tiles.
        /// </summary>
        public static GridPoint lowerBound;

        public static GridPoint upperBound;

        /// <summary>
        /// Units listed in the trade panel. OpenTradeAction builds it and CloseTradeAction sets it
        /// to null, which DrawTradeList checks before drawing.
        /// </summary>
        public ObjectList tradeOffers;

        /// <summary>
        /// -1 when idle, otherwise the action code passed to BeginAction. While it is set,
        /// EnqueueAction queues work instead of running it, several menus refuse to open, and
        /// Update2 counts idleTicks toward EndAction.
        /// </summary>
        public static sbyte pendingAction = -1;

        public static sbyte previousAction;

        /// <summary>
        /// Tile the pending action aims at. BeginAction sets it and EndAction sets it back to null;
        /// UpdatePendingAction and EndAction each turn it back into a slot, with FindSlotAt and
        /// FindCellIndex respectively.
        /// </summary>
        public GridPoint targetCell;

        public const sbyte ActionNone = 0;

        public const sbyte ActionBuild = 1;

        public const sbyte ActionMove = 2;

        public const sbyte ActionRepair = 3;

        public const sbyte ActionSell = 4;

        /// <summary>
        /// Cycles 0 to 9 in Update2.
        /// </summary>
        private int frameCounter;

        /// <summary>
        /// Each spawn area holds gridColumns positions laid out gridStride rows tall. Position j
        /// sits at column offset j / gridStride and row offset j % gridStride, so the values 12 and
        /// 2 give a block 6 wide and 2 high.
        /// </summary>
        public static int gridColumns = 12;

        public static int gridRows = 3;

        public static int gridStride = 2;

        /// <summary>
        /// Slot recorded by BeginAction; -1 means none. EndAction applies its built-in clear or
        /// build effect only while this is -1, then resets it to -1.
        /// </summary>
        public static int pendingSlot = -1;

        /// <summary>
        /// Id of the inventory entry chosen last. EndAction sends a clear for a cleared cell only
        /// while it is -1, and every CellMenuCommand constructor resets it to -1.
        /// </summary>
        public static int pendingItemId = -1;

        /// <summary>
        /// Updates counted by Update2 while an action is pending; it is reset when the action ends.
        /// During drag selection, HandleInput treats a value of 0 as the moment to take the next
        /// batch step.
        /// </summary>
        public int idleTicks;

        /// <summary>
        /// Environment.TickCount in milliseconds at the last city request. UpdateTimers requests
        /// the city again once more than 300 seconds have passed since then.
        /// </summary>
        public long lastTickTime;

        public static int selectedTab = 0;

        /// <summary>
        /// Static counter of TickWander calls. A bubble is considered every 251 calls.
        /// </summary>
        public static int wanderTicks = 0;

        /// <summary>
        /// While true, Tick and Draw handle only the trade panel.
        /// </summary>
        public bool isTradeOpen;

        /// <summary>
        /// Rebuilt on every DrawTradeList call from tradeOffers and the selectedFlags toggles. Draw
        /// reads its count for the header.
        /// </summary>
        public ObjectList filteredOffers;

        private static sbyte[][] rowPattern = new sbyte[][] { new sbyte[] { 0, 0, 0, 0, 0, 1, 1, 1, 1, 1 }, new sbyte[] { 2, 2, 2, 2, 2, 3, 3, 3, 3, 3 }, new sbyte[] { 4, 4, 4, 4, 4, 5, 5, 5, 5, 5 }, new sbyte[] { 6, 6, 6, 6, 6, 7, 7, 7, 7, 7 }, new sbyte[] { 8, 8, 8, 8, 8, 9, 9, 9, 9, 9 } };

        /// <summary>
        /// True during a care round (OnPointer 27, OnKeyUp 10). While it is set, ProcessQueue moves
        /// to the next unit in need instead of running queued actions.
        /// </summary>
        public static bool isWaveActive = false;

        public static TextureImage[] iconSprites;

        public static TextureImage acceptSprite;

        public static TextureImage cancelSprite;

        public static TextureImage infoSprite;

        public static TextureImage timeSprite;

        public static TextureImage costSprite;

        /// <summary>
        /// One toggle per Events.hnw entry, sized by ResetState. Tick flips them, Draw paints them,
        /// and DrawTradeList filters on them, all using the same index.
        /// </summary>
        public static bool[] selectedFlags;

        public static int[] costTable;

        private DrawCommand hoverCommand;

        public static ResourceState resourceState = new ResourceState();

        /// <summary>
        /// LoadCity subtracts this from Stats[1] once in battle mode when it is not 0, then sets it
        /// to 0.
        /// </summary>
        public static int pendingGold = -1;

        public static string emptyText = StringResources.GetString5();

        /// <summary>
        /// True while another city is shown; LoadCity sets it, and ExitBattle and ResetState clear
        /// it. isBattleDeploy additionally allows taps: HandleTap and CollectMarker do nothing
        /// while battle mode is on without deploy.
        /// </summary>
        public static bool isBattleMode = false;

        public static bool isBattleDeploy = false;

        public static bool isPaused = false;

        /// <summary>
        /// LoadCity places these three on the side buttons (ItemUp, ItemLeft, ItemDown) in battle
        /// mode. Their ids 21, 18 and 20 match OnPointer cases.
        /// </summary>
        public DrawCommand moveButton;

        public DrawCommand repairButton;

        public DrawCommand sellButton;

        public static TextureImage[] digitSprites;

        /// <summary>
        /// Shared commands that UpdateHover assigns to hoverCommand: attackButton over a grid cell,
        /// cancelButton while a unit is selected, confirmButton from the exit check.
        /// </summary>
        public static DrawCommand attackButton;

        public static DrawCommand defendButton;

        public static DrawCommand cancelButton;

        public static DrawCommand confirmButton;

        /// <summary>
        /// FocusUnitNeed puts these on the side buttons during a care round. Their ids 29 and 28
        /// match the OnPointer cases that end the round and skip to the next unit.
        /// </summary>
        public static DrawCommand upgradeButton;

        public static DrawCommand demolishButton;

        /// <summary>
        /// Unit flagged IsStunned by a category-4 unit item. UpdatePendingAction clears the flag
        /// and this field once the action starts moving.
        /// </summary>
        private CreatureUnit stunnedUnit;

        /// <summary>
        /// Counts TickWander calls toward the next ambient sound; compared with soundInterval.
        /// </summary>
        private int soundTicks;

        public static bool isSelecting = false;

        /// <summary>
        /// True from StartBatch until OnCommand(5). While it is set, touches on grid cells add them
        /// to batchQueue instead of opening menus.
        /// </summary>
        public static bool isDragging = false;

        /// <summary>
        /// Which jobs ProcessBatch carries out for each queued cell. OnPointer cases 26 and 30 to
        /// 33 set these flags before calling StartBatch, and OnCommand(5) clears most of them.
        /// </summary>
        private bool isBatchMode = false;

        private bool batchBuild;

        private bool batchUpgrade;

        private bool batchCollect;

        /// <summary>
        /// -1 outside selection. StartBatch stores its argument here: 0 for batch jobs, or the
        /// chosen inventory index when planting, which UseSlotAction passes to UseItemOnSlot.
        /// ContinueBatch and ProcessBatch only step while it is not -1.
        /// </summary>
        public static int previousSlot = -1;

        /// <summary>
        /// -1 hides the bouncing marker in DrawHighlight. StartBatch sets it to 0 and drag touches
        /// set it to the touched slot.
        /// </summary>
        public static int selectedSlot = -1;

        /// <summary>
        /// First-in, first-out list of actions that arrived while another action was pending.
        /// ProcessQueue runs one per call and OnCommand(5) clears it.
        /// </summary>
        public ObjectList queuedActions = new ObjectList();

        /// <summary>
        /// Entries of the main menu that OnCommand(1) opens; BuildMenuItems fills it.
        /// </summary>
        public ObjectList menuCommands = new ObjectList();

        /// <summary>
        /// Tenths of a second (TickCount / 100) when the pending action started moving, refreshed
        /// at each animation toggle. It is -1 until UpdatePendingAction starts the action and again
        /// after EndAction.
        /// </summary>
        public long actionTimer = -1L;

        /// <summary>
        /// TickWander waits this many calls between ambient sounds: 350, or 500 once fewer than
        /// four units exist.
        /// </summary>
        private int soundInterval = 350;

        /// <summary>
        /// Update2 ends a pending action once idleTicks exceeds this value, which with 2 is the
        /// third update after the action began.
        /// </summary>
        private int actionDelay = 2;

        /// <summary>
        /// Starts true; ServiceAllAction reads it to decide whether to plan repairs.
        /// </summary>
        private bool batchRepair = true;

        /// <summary>
        /// Set when a tap or batch step should run once the player character is idle. HandleInput
        /// consumes it.
        /// </summary>
        private bool advancePending;

        /// <summary>
        /// GridPoints (tile X, tile Y, and Z holding the slot) of cells picked by dragging.
        /// ProcessBatch handles them from the front.
        /// </summary>
        private ObjectList batchQueue = new ObjectList();

        /// <summary>
        /// Set when a touch starts on a grid tile and consumed when that touch is resolved.
        /// </summary>
        private bool touchPending;

        /// <summary>
        /// Runs 1 to 8 (Update2 wraps it) and drives the bob of the highlight marker.
        /// </summary>
        private int bounceFrame;

        /// <summary>
        /// SetInventory stores this together with waveIndex.
        /// </summary>
        public static sbyte waveKind;

        /// <summary>
        /// Reads and writes GameState.imw directly; Show checks the same value.
        /// </summary>
        public static int waveIndex { get { return GameState.imw; } set { GameState.imw = value; } }

        /// <summary>
        /// While true, the next rebuilding LoadCity performs a full map rebuild even on maps 24 and
        /// 53; the rebuild sets it back to false.
        /// </summary>
        public static bool isLoaded = false;

        /// <summary>
        /// Hold LoadCity's lowerExtra and upperExtra. DrawContent repeats backdrop images 1 and 4
        /// that many extra times, matching the columns ExpandMap inserts into the tile map.
        /// </summary>
        public static sbyte columnOffset;

        public static sbyte rowOffset;

        /// <summary>
        /// When savedX is not -1, the next LoadCity moves the player there, sets both start
        /// coordinates, and resets both fields to -1.
        /// </summary>
        public static int savedX = -1;

        public static int savedY = -1;

        /// <summary>
        /// Countdown shown by the timer commands. UpdateTimers decrements it, and secondsStamp
        /// holds the whole second of the last decrement.
        /// </summary>
        public static int remainingSeconds;

        public static int secondsStamp;

        /// <summary>
        /// When above 0, ShowInventoryList adds the timer tab, and the timer commands look up
        /// Events.hoc(levelId).
        /// </summary>
        public static short levelId = 0;

        /// <summary>
        /// LoadCity reads this to choose between rebuilding the grid and only refreshing data.
        /// RequestCity sets it, and LoadCity sets it back to true afterwards.
        /// </summary>
        private bool rebuildOnLoad = true;

        private int reservedIndex;

        /// <summary>
        /// Index in units from which the care round resumes.
        /// </summary>
        private int unitCursor;

        public static int reserveCount;

        public static int reserveLimit;

        /// <summary>
        /// Creates the screen on first use. Callers that go through this method always get the same
        /// instance.
        /// </summary>
        public static TownScreen GetInstance()
        {
            if (Instance == null)
            {
                Instance = new TownScreen();
            }
            return Instance;
        }

        public static ObjectList[] Drops { get { return launchedItems; } }

        public static ObjectList[] hot { get { return launchedItems; } }

        public ObjectList Commands { get { return menuCommands; } }

        /// <summary>
        /// These public wrappers forward to the methods below under different names. The forwarded
        /// method decides the effect, not the wrapper's name: for example UpdateTrade calls
        /// OnUnitRemoved and MoveBuilding calls OnItemSold.
        /// </summary>
        public static void FillTemplate(Template template) { FillTemplateInfo(template); }

        public static void ClearStock() { ResetState(); }

        public static void ApplyReward(FrameSequence sequence, int amount) { AddHarvest(sequence, amount); }

        public static void ApplyReward(UnitTypeData unitType, int amount) { AddUnitProduct(unitType, amount); }

        public static void UpdateProgress(int before, int after, TileOverlay cell, CreatureUnit unit) { ShowDelta(before, after, cell, unit); }

        public void LoadTown(int cityId, ObjectList cells, ObjectList cityUnits, sbyte lowerExtra, sbyte upperExtra, short level, int seconds) { LoadCity(cityId, cells, cityUnits, lowerExtra, upperExtra, level, seconds); }

        public void LoadInventory(ObjectList owned, ObjectList goods, ObjectList unused, ObjectList stored, ObjectList bonus, sbyte kind, int index) { SetInventory(owned, goods, unused, stored, bonus, kind, index); }

        public void EnterCity(int cityId, bool rebuild) { RequestCity(cityId, rebuild); }

        public void SetBuilding(Template template, int slot, sbyte kind, int stat1, int stat2, int stat3) { ReceiveItem(template, slot, kind, stat1, stat2, stat3); }

        public void ShowStatus(sbyte code, string text) { ShowConfirm(code, text); }

        public void UpdateTrade(int cityId, int unitId, int gold) { OnUnitRemoved(cityId, unitId, gold); }

        public void SetCellState(int unitId, int amount) { CollectUnitReward(unitId, amount); }

        public void ShowVisitor(int cityId, int code, sbyte kind, string text, int stat1, int stat2, int stat3) { OnCityMessage(cityId, code, kind, text, stat1, stat2, stat3); }

        public void SetCountdown(int code) { ConfirmLeave(code); }

        public void UpdateCell(int slot, int amount) { HarvestCell(slot, amount); }

        public void UpdateBuilding(int cityId, int slot, int seedId) { PlantSeed(cityId, slot, seedId); }

        public void MoveBuilding(int gain, int coins, short itemId, int amount) { OnItemSold(gain, coins, itemId, amount); }

        public void RefreshTile(int slot) { RefreshCell(slot); }

        public bool CollectItem(short itemId, int unitId) { return UseStorageItem(itemId, unitId); }

        /// <summary>
        /// Only these four lists receive empty defaults. mapCells and shopGoods stay null until
        /// LoadCity and SetInventory assign them, so code that touches them has to run after those
        /// calls.
        /// </summary>
        static TownScreen()
        {
            inventory = new ObjectList();
            storage = new ObjectList();
            bonusStock = new ObjectList();
            units = new ObjectList();
        }

        /// <summary>
        /// Registers the packet handler before the base Show. When GameState.imw (waveIndex) equals
        /// 1, an EnemyWave is also created and registered.
        /// </summary>
        public override void Show()
        {
            Game.ServerPacketHandler3.Register();
            if (GameState.imw == 1)
            {
                EnemyWave wave = new EnemyWave(4, false, 0);
                wave.Register();
            }
            base.Show();
        }

        public override void OnLoaded()
        {
            CameraViewport.GetShared().RecalculateBounds(25);
        }

        /// <summary>
        /// Leaves battle mode, resizes selectedFlags to the current Events.hnw count with every
        /// filter off, and reloads all sprites. The flag array must match hnw because Tick, Draw
        /// and DrawTradeList index both with the same i.
        /// </summary>
        public static void ResetState()
        {
            isBattleMode = isBattleDeploy = false;
            selectedFlags = new bool[Events.hnw.GetCount()];
            for (int i = 0; i < selectedFlags.Length; i++)
            {
                selectedFlags[i] = false;
            }
            LoadSprites();
        }

        /// <summary>
        /// Nulls only five references; the other sprite fields keep their images until LoadSprites
        /// replaces them.
        /// </summary>
        public static void ReleaseSprites()
        {
            fontSprites = null;
            cursorSprite = null;
            buttonSprites = null;
            tileSprite = null;
            coinSprite = null;
        }

        /// <summary>
        /// Loads each image by prefixing StringTable.GetDefaultLabel() to a StringResources name.
        /// Each TileSheet receives the numeric pair given with its image, and the plain images are
        /// used whole.
        /// </summary>
        public static void LoadSprites()
        {
            // The cursor image depends on GameBootstrap.ReleaseStage: any non-zero stage loads one
            // resource, stage 0 the other.
            if (GameBootstrap.ReleaseStage != 0)
            {
                cursorSprite = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.rjf());
            }
            else
            {
                cursorSprite = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.rjg());
            }
            fontSprites = new TileSheet(TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.rjh()), 24, 24);
            buttonSprites = new TextureImage[2];
            buttonSprites[0] = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.rji());
            buttonSprites[1] = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.rjj());
            tileSprite = new TileSheet(TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.rjk()), 13, 9);
            largeTileSprite = new TileSheet(TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.rjl()), 27, 17);
            smallTileSprite = new TileSheet(TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.rjm()), 13, 13);
            coinSprite = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.rjn());
            numberSprites = new TileSheet(TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.rjo()), 9, 12);
            goldSprite = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.rjp());
            // Eight digit images whose resource names end with their index 0 to 7.
            TownScreen.digitSprites = new TextureImage[8];
            for (int i = 0; i < 8; i++)
            {
                TownScreen.digitSprites[i] = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.rjq() + i);
            }
            TownScreen.iconSprites = new TextureImage[2];
            TownScreen.iconSprites[0] = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.rjr());
            TownScreen.iconSprites[1] = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.rjs());
            TownScreen.cancelSprite = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.rgb());
            TownScreen.acceptSprite = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.rjt());
            TownScreen.infoSprite = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.rju());
            TownScreen.timeSprite = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.rjv());
            TownScreen.costSprite = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.rjw());
        }

        /// <summary>
        /// Recreating both launchedItems lists here empties any thrown-item tracking. The
        /// DrawCommands built with this controller carry ids 29, 28, 21, 18 and 20, which match
        /// OnPointer cases.
        /// </summary>
        public TownScreen()
        {
            launchedItems[0] = new ObjectList();
            launchedItems[1] = new ObjectList();
            attackButton = new DrawCommand(StringTable.Text042, 0);
            defendButton = new DrawCommand(StringTable.Text002, 1);
            cancelButton = new DrawCommand(StringTable.Text042, 2);
            confirmButton = new DrawCommand(StringTable.Text042, 3);
            BuildMenuItems();
            upgradeButton = new DrawCommand(StringTable.Text248, 29, (Controller)this);
            demolishButton = new DrawCommand(StringTable.Text161, 28, (Controller)this);
            moveButton = new DrawCommand(StringTable.Text161, 21, (Controller)this);
            repairButton = new DrawCommand(StringTable.Text003, 18, (Controller)this);
            sellButton = new DrawCommand(StringTable.ToTitleCaseText(StringTable.Text268), 20, (Controller)this);
        }

        /// <summary>
        /// Linear search of inventory by Id; returns null when no entry matches.
        /// </summary>
        public static Template FindOwnedById(int id)
        {
            for (int i = 0; i < inventory.GetCount(); i++)
            {
                if (((Template)inventory.GetAt(i)).Id == id)
                {
                    return (Template)inventory.GetAt(i);
                }
            }
            return null;
        }

        /// <summary>
        /// Same search over storage, but the found template's Description is also overwritten with
        /// the item definition's Name.
        /// </summary>
        public static Template FindStorageById(int id)
        {
            for (int i = 0; i < storage.GetCount(); i++)
            {
                Item item = FindItemDef(id);
                if (((Template)storage.GetAt(i)).Id == id)
                {
                    Template template = (Template)storage.GetAt(i);
                    template.Description = item.Name;
                    return template;
                }
            }
            return null;
        }

        /// <summary>
        /// Shows the wait box and sends SendIntR(8); OnHelpPressed does exactly the same.
        /// </summary>
        public override void OnClose()
        {
            GameScreen.OpenWaitBox();
            PacketSender4.GetInstance().SendIntR(8);
        }

        /// <summary>
        /// Lists storage items with Category 5 and Tier 4 or 101. Choosing one runs
        /// UseStorageAction, which throws from that stack on launchedItems side 1.
        /// </summary>
        protected void ShowPurchaseMenu()
        {
            ObjectList list = new ObjectList();
            for (int i = 0; i < storage.GetCount(); i++)
            {
                Template template = (Template)storage.GetAt(i);
                Item item = FindItemDef(template.Id);
                if (item.Category == 5)
                {
                    if (item.Tier == 4 || item.Tier == 101)
                    {
                        list.Add(new ItemCommand(item.Name, new UseStorageAction(this, template), item));
                    }
                }
            }
            // Anchors the menu at the horizontal centre, Padding + 20 above the bottom edge, with
            // Padding + 10 margins. ShowMenu and several other menus use the same placement.
            int offset = BaseScreen.Padding + 10;
            ItemMenu.GetInstance().Open(list, GameScreen.CenterX, GameScreen.ScreenHeight - offset - 10, offset, offset);
        }

        /// <summary>
        /// Appends to menuCommands without clearing it. OnCommand(5) allocates a new list first, so
        /// the three entries are not added twice.
        /// </summary>
        public void BuildMenuItems()
        {
            menuCommands.Add(new DrawCommand(StringTable.Text297, 27, (Controller)this));
            menuCommands.Add(new TradeCommand(StringTable.Text582, new OpenTradeAction()));
            menuCommands.Add(new DrawCommand(StringTable.Text023, 0, (Controller)this));
        }

        protected void OnHelpPressed()
        {
            GameScreen.OpenWaitBox();
            PacketSender4.GetInstance().SendIntR(8);
        }

        /// <summary>
        /// Taps do nothing in battle mode without deploy. FindSlotAt returns mapCells.GetCount()
        /// for the first free position after the last cell; tapping there shows the empty-slot
        /// message instead of a menu.
        /// </summary>
        protected void HandleTap()
        {
            if (isBattleMode && !isBattleDeploy)
            {
                return;
            }
            if (this.FindSlotAt(cursorCell.X, cursorCell.Y) - mapCells.GetCount() == 0)
            {
                this.ShowEmptyMessage();
                return;
            }
            this.OpenCellMenu();
        }

        /// <summary>
        /// Routes the index reset to OnCommand(1), which opens the main menu unless a chase blocks
        /// it.
        /// </summary>
        public override void OnIndexReset()
        {
            OnCommand(1);
        }

        /// <summary>
        /// Chooses between the planting menus and the cell's action menu for the cell under
        /// cursorCell.
        /// </summary>
        private void OpenCellMenu()
        {
            // MapId 25 never opens cell menus; UpdateHover, DrawOwnerLabel, DrawHighlight and
            // ShowDelta also skip that map.
            if (GameState.MapId == 25)
            {
                return;
            }
            int slot = this.FindSlotAt(cursorCell.X, cursorCell.Y);
            int count = mapCells.GetCount();
            if (slot - count == 0)
            {
                this.ShowEmptyMessage();
            }
            if (slot >= 0 && slot < count)
            {
                TileOverlay cell = (TileOverlay)mapCells.GetAt(slot);
                // Empty cells (EventId -1) and cells with Variant 6 or more can receive a new
                // planting.
                if (cell.EventId == -1 || cell.Variant >= 6)
                {
                    // For slot 0, or a cell whose Number is lower than the previous cell's, the
                    // menu also offers the expand entry; other cells open the inventory list
                    // directly. Example: Numbers 1, 2, 1 at slots 0 to 2 give the longer menu at
                    // slots 0 and 2.
                    if (slot == 0 || (slot > 0 && cell.Number < ((TileOverlay)mapCells.GetAt(slot - 1)).Number))
                    {
                        ObjectList list = new ObjectList();
                        list.Add(new InventoryCommand(StringTable.Text408, new OpenInventoryAction()));
                        list.Add(new ExpandCommand(StringTable.Text407, 11));
                        int offset = BaseScreen.Padding + 10;
                        ItemMenu.GetInstance().Open(list, GameScreen.CenterX, GameScreen.ScreenHeight - offset - 10, offset, offset);
                        return;
                    }
                    this.OpenInventoryMenu();
                    return;
                }
                else
                {
                    this.ShowCellMenu(cell);
                }
            }
        }

        /// <summary>
        /// state is an index 0 to 4 into tileStates; any other value throws.
        /// </summary>
        public void SetTileState(TileOverlay cell, int state) => cell.Level = this.tileStates[state];

        /// <summary>
        /// With an empty inventory shows Text132. Otherwise it lists the inventory, but only when
        /// no action is pending.
        /// </summary>
        protected void OpenInventoryMenu()
        {
            if (inventory.GetCount() == 0)
            {
                GameScreen.OpenDialog(StringTable.Text132);
                return;
            }
            if (pendingAction == -1)
            {
                this.ShowInventoryMenu();
            }
        }

        /// <summary>
        /// Shows Text352 and sends SendIntCode61 for the active city.
        /// </summary>
        protected void ShowEmptyMessage()
        {
            GameScreen.OpenDialog(StringTable.Text352);
            PacketSender3.GetInstance().SendIntCode61(activeCityId);
        }

        /// <summary>
        /// Command ids 1 and 2 reach OnPointer, which sends SendIntPairCode60 with 1 or 2 and
        /// requests the city again with a rebuild.
        /// </summary>
        public void ShowNamedDialog(string text) => GameScreen.MessageBox.Open(text, new DrawCommand(StringTable.Text028, 1, (Controller)this), new DrawCommand(StringTable.Text029, 2, (Controller)this), GameScreen.CloseAction);

        /// <summary>
        /// Builds the action menu for the cell under cursorCell; the cell argument is passed on to
        /// the clear entry.
        /// </summary>
        public void ShowCellMenu(TileOverlay cell)
        {
            int slot = this.FindSlotAt(cursorCell.X, cursorCell.Y);
            _ = (TileOverlay)mapCells.GetAt(slot);
            // Clears the selected entity; OnPointer cases 3 and 5 and several unit actions do
            // nothing while GameState.inh is null.
            if (GameState.inh != null)
            {
                GameState.inh = null;
            }
            if (slot > 0)
            {
                _ = (TileOverlay)mapCells.GetAt(slot - 1);
            }
            // Built only when no action is pending. Each CellMenuCommand's last argument is its
            // fontSprites icon index, and the entries with ids 30 to 33 and 26 start batch modes
            // through OnPointer.
            if (pendingAction == -1)
            {
                ObjectList list = new ObjectList();
                DrawCommand first = new CellMenuCommand(StringTable.Text133, 30, (Controller)this, 2);
                list.Add(first);
                // Clearing is offered only in the player's own city.
                if (activeCityId == GameBootstrap.Connection.Team)
                {
                    list.Add(new CellMenuCommand(StringTable.Text134, new ClearCellAction(cell), 0));
                }
                list.Add(new CellMenuCommand(StringTable.Text298, 31, (Controller)this, 6));
                list.Add(new CellMenuCommand(StringTable.Text339, 32, (Controller)this, 4));
                list.Add(new CellMenuCommand(StringTable.ToTitleCaseText(StringTable.ExtraText7), 33, (Controller)this, 10));
                list.Add(new CellMenuCommand(StringTable.Text331, 26, (Controller)this, 11));
                for (int i = 0; i < storage.GetCount(); i++)
                {
                    Template template = (Template)storage.GetAt(i);
                    Item item = FindItemDef(template.Id);
                    // Tools here are storage items with Tier 0 whose Category is not 2, 3 or 7.
                    // ToolCommand carries id 6 and the storage index i, matching OnPointer case 6,
                    // which finds the template again by that index; storage must not change before
                    // the choice is made.
                    if (item.Tier == 0 && item.Category != 3 && item.Category != 7 && item.Category != 2)
                    {
                        string label = string.Concat(new object[]
                        {
                            item.Name,
                            StringResources.ovt(),
                            template.Value,
                            StringResources.ovu()
                        });
                        list.Add(new ToolCommand(label, 6, i, item, (Controller)this));
                    }
                }
                this.ShowMenu(list);
            }
        }

        /// <summary>
        /// Builds the item menu for the unit selected in GameState.inh, looked up in units by its
        /// Team. It expects inh to be set and that unit to be present in units.
        /// </summary>
        private void ShowUnitItemMenu()
        {
            CreatureUnit unit = TownScreen.FindUnitById((int)((Walker)GameState.inh).Team);
            UnitTypeData unitType = Events.hoe((int)unit.UnitType);
            if (pendingAction == -1)
            {
                ObjectList list = new ObjectList();
                for (int i = 0; i < storage.GetCount(); ++i)
                {
                    Template template = (Template)storage.GetAt(i);
                    Item item = FindItemDef(template.Id);
                    // Items that are not Category 5 and not Tier 0 fit when Tier equals the unit
                    // type's RenderFlags, is 101, or is 100 for any type whose RenderFlags is not
                    // 4. Example: RenderFlags 2 accepts tiers 2, 100 and 101; RenderFlags 4
                    // accepts 4 and 101.
                    if (item.Category != 5 && item.Tier != 0 && (item.Tier == unitType.RenderFlags || item.Tier == 101 || (item.Tier == 100 && unitType.RenderFlags != 4)))
                    {
                        list.Add(new UnitItemCommand(string.Concat(new object[]
                        {
                            item.Name,
                            StringResources.ovt(),
                            template.Value,
                            StringResources.ovu()
                        }), new UnitItemAction(item, template), item));
                    }
                }
                for (int j = 0; j < storage.GetCount(); ++j)
                {
                    Template template2 = (Template)storage.GetAt(j);
                    Item item2 = FindItemDef(template2.Id);
                    // Category 5 items are offered only to types with RenderFlags 4 or 1 and a
                    // matching Tier. The shown count subtracts agents already thrown on that side.
                    // Example: Value 5 with two agents in launchedItems[1] shows 3 for RenderFlags
                    // 4.
                    if (item2.Tier == unitType.RenderFlags && item2.Category == 5 && (unitType.RenderFlags == 4 || unitType.RenderFlags == 1))
                    {
                        int amount = template2.Value;
                        if (unitType.RenderFlags == 4)
                        {
                            amount -= launchedItems[1].GetCount();
                        }
                        else if (unitType.RenderFlags == 1)
                        {
                            amount -= launchedItems[0].GetCount();
                        }
                        if (item2.Category != 4 || unit.StatusIcons[0] || unit.StatusIcons[1])
                        {
                            list.Add(new ThrowItemCommand(string.Concat(new object[]
                            {
                                item2.Name,
                                StringResources.ovt(),
                                amount,
                                StringResources.ovu()
                            }), new ThrowItemAction(item2, unitType, template2), item2));
                        }
                    }
                }
                // The gold entry appears only in the player's own city; its id 3 matches OnPointer
                // case 3, which sends SendIntPairCode52 for the selected unit.
                if (activeCityId == GameBootstrap.Connection.Team)
                {
                    list.Add(new GoldCommand(StringTable.Text137, 3, this));
                }
                int offset = BaseScreen.Padding + 10;
                ItemMenu.GetInstance().Open(list, GameScreen.CenterX, GameScreen.ScreenHeight - offset - 10, offset, offset);
            }
        }

        /// <summary>
        /// Dispatches command ids from menu entries and buttons created with this controller.
        /// argument carries a list index for cases 5 and 6 and is -1 for internal calls.
        /// </summary>
        public override void OnPointer(int command, int argument)
        {
            switch (command)
            {
                case 0:
                    OnHelpPressed();
                    break;
                // Cases 1, 2 and 4 send SendIntPairCode60 with 1, 2 or 3, restart the 300-second
                // refresh timer, and request the city again with a full rebuild.
                case 1:
                    PacketSender3.GetInstance().SendIntPairCode60(activeCityId, 1);
                    lastTickTime = System.Environment.TickCount;
                    RequestCity(activeCityId, true);
                    break;
                case 2:
                    PacketSender3.GetInstance().SendIntPairCode60(activeCityId, 2);
                    lastTickTime = System.Environment.TickCount;
                    RequestCity(activeCityId, true);
                    break;
                case 3:
                    if (GameState.inh == null)
                    {
                        break;
                    }
                    GameScreen.CloseOverlays();
                    PacketSender3.GetInstance().SendIntPairCode52(activeCityId, ((Walker)GameState.inh).Team);
                    break;
                case 4:
                    PacketSender3.GetInstance().SendIntPairCode60(activeCityId, 3);
                    lastTickTime = System.Environment.TickCount;
                    RequestCity(activeCityId, true);
                    break;
                case 5:
                    // Throws from the storage stack at index argument: side 0 when the selected
                    // unit's type has RenderFlags 1, side 1 otherwise. Ignored with no selection
                    // or during drag selection.
                    if (GameState.inh == null || isDragging)
                    {
                        break;
                    }
                    UnitTypeData unitType = Events.hoe((int)FindUnitById(((Walker)GameState.inh).Team).UnitType);
                    for (int j = 0; j < storage.GetCount(); j++)
                    {
                        if (argument == j)
                        {
                            Template template = (Template)storage.GetAt(j);
                            ThrowItems(template, unitType.RenderFlags == 1 ? 0 : 1);
                        }
                    }
                    break;
                case 6:
                    // Applies the storage item at index argument to the cursor cell when any
                    // remain. With a Value of 0 or less it shows Text135 followed by the
                    // template's Description.
                    for (int j = 0; j < storage.GetCount(); j++)
                    {
                        if (j == argument)
                        {
                            Template template = (Template)storage.GetAt(j);
                            if (template.Value > 0)
                            {
                                ApplyItemToSlot((int)template.Id, template);
                            }
                            else
                            {
                                GameScreen.OpenDialog(StringTable.Text135 + template.Description);
                            }
                            break;
                        }
                    }
                    break;
                case 7:
                    PacketSender3.GetInstance().NoOpMarkerR(1);
                    break;
                case 8:
                    PacketSender3.GetInstance().NoOpMarkerS(1);
                    break;
                case 9:
                    PacketSender3.GetInstance().SendOptionalPairCode90(1, 1);
                    break;
                case 10:
                    PacketSender3.GetInstance().SendOptionalPairCode90(1, 2);
                    break;
                case 11:
                    PacketSender3.GetInstance().SendIntCode93(1);
                    break;
                case 12:
                    GameScreen.MessageBox.Open(StringTable.Text335, new DrawCommand(StringTable.Text014, 15, (Controller)this), GameScreen.CloseAction);
                    break;
                case 13:
                    PacketSender3.GetInstance().SendOptionalPairCode94(1, 1);
                    break;
                case 14:
                    PacketSender3.GetInstance().SendOptionalPairCode94(1, 2);
                    break;
                case 15:
                    PacketSender3.GetInstance().SendOptionalPairCode94(0, -1);
                    break;
                case 16:
                    Resources2.ihl().ShowAllPlayers(true);
                    break;
                case 17:
                    PacketSender3.GetInstance().SendCode95();
                    break;
                case 18:
                    GetInstance().ExitBattle();
                    break;
                case 19:
                    PacketSender3.GetInstance().SendCode98();
                    break;
                // Enters deploy mode, which re-enables taps and marker collection, and removes the
                // up and down side buttons.
                case 20:
                    isBattleDeploy = true;
                    ItemUp = null;
                    ItemDown = null;
                    break;
                case 21:
                    PacketSender3.GetInstance().SendIntCode96(0);
                    Gameplay.MessageWindow.GetInstance().Hide();
                    GameScreen.OpenWaitBox();
                    break;
                case 22:
                    break;
                case 23:
                    GameScreen.OpenDialogWithData(StringTable.Text404, 24, (Controller)this);
                    break;
                case 24:
                    break;
                // OnCommand(5) resets all selection state before the inventory list opens.
                case 25:
                    this.OnCommand(5);
                    ShowInventoryMenu();
                    break;
                // Batch cases choose which jobs ProcessBatch does per cell: 26 repair, build and
                // upgrade; 30 build only; 31 upgrade only; 32 repair only; 33 collect only. Each
                // then calls StartBatch(0) so that dragging begins collecting cells.
                case 26:
                    isBatchMode = true;
                    batchRepair = true;
                    batchBuild = true;
                    batchUpgrade = true;
                    batchCollect = false;
                    StartBatch(0);
                    break;
                // Care round: from unitCursor onward, the first unit that FocusUnitNeed accepts is
                // focused and the method returns. unitCursor wraps to 0 after the last unit. When
                // the loop finds no unit, case 29 ends the round and Text353 is shown.
                case 27:
                    isWaveActive = true;
                    for (int i = unitCursor; i < units.GetCount(); i++)
                    {
                        CreatureUnit unit = (CreatureUnit)units.GetAt(i);
                        if (this.FocusUnitNeed(unit))
                        {
                            return;
                        }
                        unitCursor++;
                        if (unitCursor == units.GetCount())
                        {
                            unitCursor = 0;
                        }
                    }
                    OnPointer(29, -1);
                    GameScreen.ShowDialogCode(StringTable.Text353, 5);
                    break;
                // Skips the current unit by advancing unitCursor, wrapping at the end, and reruns
                // case 27.
                case 28:
                    unitCursor++;
                    if (unitCursor == units.GetCount())
                    {
                        unitCursor = 0;
                    }
                    OnPointer(27, -1);
                    break;
                // Ends the care round: clears the side buttons and the cursor and lets the camera
                // recentre, then OnCommand(5) resets everything else.
                case 29:
                    isWaveActive = false;
                    ItemLeft = null;
                    ItemDown = null;
                    ItemUp = null;
                    unitCursor = 0;
                    CameraViewport.SkipAutoCenter = false;
                    OnCommand(5);
                    break;
                case 30:
                    isBatchMode = true;
                    batchRepair = false;
                    batchBuild = true;
                    batchUpgrade = false;
                    batchCollect = false;
                    StartBatch(0);
                    break;
                case 31:
                    isBatchMode = true;
                    batchRepair = false;
                    batchBuild = false;
                    batchUpgrade = true;
                    batchCollect = false;
                    StartBatch(0);
                    break;
                case 32:
                    isBatchMode = true;
                    batchRepair = true;
                    batchBuild = false;
                    batchUpgrade = false;
                    batchCollect = false;
                    StartBatch(0);
                    break;
                case 33:
                    isBatchMode = true;
                    batchRepair = false;
                    batchBuild = false;
                    batchUpgrade = false;
                    batchCollect = true;
                    StartBatch(0);
                    break;
                case 34:
                    Resources2.ihl().ihr();
                    break;
            }
        }

        /// <summary>
        /// Runs the unit item now, or after the pending action, through EnqueueAction.
        /// </summary>
        private void QueueUnitItem(Item item, short itemId, CreatureUnit unit)
        {
            this.EnqueueAction(new QueuedUnitItemAction(item, itemId, unit));
        }

        /// <summary>
        /// Spawns up to three flying agents from 40 pixels above the player, never more than the
        /// stack's Value minus the agents already in launchedItems[side]. Example: Value 5 with 4
        /// launched spawns one; Value 10 with none launched spawns three. Each agent is added both
        /// to launchedItems[side] and to GameState.ina.
        /// </summary>
        protected void ThrowItems(Template template, int side)
        {
            // +1 when the player faces Walker.DefaultLayer, -1 otherwise; it multiplies the
            // horizontal speed.
            int direction = GameBootstrap.Connection.Layer == Walker.DefaultLayer ? 1 : -1;
            int launched = launchedItems[side].GetCount();
            if (template.Value - launched <= 0)
            {
                GameScreen.OpenDialog(StringTable.Text158);
                return;
            }
            for (int i = 0; i < 3 && i < template.Value - launched; i++)
            {
                // Rank is the horizontal speed per update, Lives the vertical speed (negative
                // moves up), Bonus the Y at which ThrownItemRenderer stops the agent, Health2 and
                // Ammo the drawn size, and Speed carries the item id.
                MoveAgent agent = new MoveAgent(GameBootstrap.Connection.X, GameBootstrap.Connection.Y - 40)
                {
                    Speed = template.Id,
                    Health2 = 2,
                    Ammo = 2,
                    Lives = -(4 + TrigMath.RandomUpTo(3)),
                    Rank = direction * (2 + TrigMath.RandomUpTo(3)),
                    Bonus = GameBootstrap.Connection.Y - 20 + TrigMath.RandomUpTo(4) * 5
                };
                Item item = FindItemDef(template.Id);
                // For Tier 4 items, when the map tile 23 pixels below the player is 14, the
                // landing Y becomes 50 plus a random amount and the horizontal speed keeps only
                // its random part.
                if (item.Tier == 4)
                {
                    int index = GameState.iqt(GameBootstrap.Connection.X, GameBootstrap.Connection.Y + 23);
                    if (GameState.TileMap[index] == 14)
                    {
                        agent.Bonus = 50 + TrigMath.RandomUpTo(50);
                        agent.Rank = direction * TrigMath.RandomUpTo(3);
                    }
                }
                agent.SceneRenderer = new ThrownItemRenderer(agent);
                launchedItems[side].Add(agent);
                GameState.ina.Add(agent);
            }
        }

        /// <summary>
        /// Starts the item's action on the cursor cell and sends SendIntTripleCode65 with the slot
        /// and the item's Level. It returns without doing anything when the cursor is at or past
        /// mapCells.GetCount() (the add position included) or storage is empty.
        /// </summary>
        protected void ApplyItemToSlot(int itemId, Template template)
        {
            int slot = this.FindSlotAt(cursorCell.X, cursorCell.Y);
            if (slot >= mapCells.GetCount() || storage.GetCount() == 0)
            {
                return;
            }
            Item item = FindItemDef(template.Id);
            sbyte category = item.Category;
            // Category 7 items run under action code 3, as in ApplyToolAction; every other
            // category is used as the code directly.
            if (category == 7)
            {
                category = 3;
            }
            // The item's Level is passed as BeginAction's slot, so pendingSlot is not -1 (unless
            // Level is -1) and EndAction skips its built-in clear and build effects for this
            // action.
            this.BeginAction(category, (int)item.Level, pendingItemId);
            PacketSender3.GetInstance().SendIntTripleCode65(activeCityId, slot, (int)item.Level);
        }

        /// <summary>
        /// Floats the signed difference after - before, skipped on MapId 25 or when nothing
        /// changed; positive values get the GetString226 prefix. Example: 10 to 13 shows the prefix
        /// and 3; 10 to 7 shows -3. The text appears above the cell's centre when cell is given,
        /// otherwise 30 pixels above the unit, so at least one of the two must be non-null.
        /// </summary>
        public static void ShowDelta(int before, int after, TileOverlay cell, CreatureUnit unit)
        {
            if (GameState.MapId != 25 && before != after)
            {
                string text = StringResources.GetString5();
                if (after - before > 0)
                {
                    text += StringResources.GetString226();
                }
                int x;
                int y;
                if (cell != null)
                {
                    x = cell.TileX * GameState.TileSize + GameState.TileSize / 2;
                    y = cell.TileY * GameState.TileSize - GameState.TileSize / 2;
                }
                else
                {
                    x = unit.X;
                    y = unit.Y - 30;
                }
                GameScreen.AddTextEffect(text + (after - before), x, y, -1, 0, -1);
            }
        }

        /// <summary>
        /// Sends SendIntPairCode64 for the cursor slot. In another city this works only in battle
        /// mode; when a guard is active there (Guard.Level above 0), the request is stored as a
        /// HarvestAction for ExitBattle and Guard.IsChasing is set instead.
        /// </summary>
        protected void CommitMove()
        {
            if (!isBattleMode && GameBootstrap.Connection.Team != activeCityId)
            {
                return;
            }
            int slot = this.FindSlotAt(cursorCell.X, cursorCell.Y);
            _ = (TileOverlay)mapCells.GetAt(slot);
            AudioManager.TriggerChannel(6);
            if (GameBootstrap.Connection.Team != activeCityId && Guard.Level > 0)
            {
                Guard.IsChasing = true;
                if (deferredActions == null)
                {
                    deferredActions = new ObjectList();
                }
                deferredActions.Add(new HarvestAction(slot));
                return;
            }
            PacketSender3.GetInstance().SendIntPairCode64(activeCityId, slot);
        }

        /// <summary>
        /// Sends SendIntTripleCode66 with the slot and the inventory template at inventoryIndex. An
        /// index out of range is caught and treated like a missing template, which shows Text355
        /// and resets through OnCommand(5). When the template's Value is already 0 or less, the
        /// request is still sent before the same message and reset.
        /// </summary>
        private void UseItemOnSlot(int inventoryIndex, int slot)
        {
            if (GameScreen.IsSoundOn)
            {
                IntroScreen.ResumeBoss();
            }
            Template template;
            try
            {
                template = (Template)inventory.GetAt(inventoryIndex);
            }
            catch
            {
                template = null;
            }
            if (template == null)
            {
                pendingItemId = -1;
                GameScreen.OpenDialog(StringTable.Text355);
                this.OnCommand(5);
                return;
            }
            pendingItemId = template.Id;
            PacketSender3.GetInstance().SendIntTripleCode66(activeCityId, slot, (int)template.Id);
            if (template.Value <= 0)
            {
                GameScreen.OpenDialog(StringTable.Text355);
                this.OnCommand(5);
            }
        }

        /// <summary>
        /// Maps a tile to a slot number from the layout alone, whether or not a cell exists there.
        /// Example: with spawnAreas[1] at (10, 5), tile (13, 6) gives j/2 = 3 and j%2 = 1, so j = 7
        /// and the slot is 12 + 7 = 19. Returns -1 outside every block; callers compare the result
        /// with mapCells.GetCount() to tell real cells (below it), the add position (equal) and the
        /// rest.
        /// </summary>
        public int FindSlotAt(int x, int y)
        {
            for (int i = 0; i < spawnAreas.Length; i++)
            {
                for (int j = 0; j < gridColumns; j++)
                {
                    int cellX = spawnAreas[i].X + j / gridStride;
                    int cellY = spawnAreas[i].Y + j % gridStride;
                    if (x == cellX && y == cellY)
                    {
                        return i * gridColumns + j;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Records the pending action and its target. Update2, UpdatePendingAction and EndAction
        /// take it from here.
        /// </summary>
        private void BeginAction(sbyte action, int slot, int itemId)
        {
            pendingSlot = slot;
            pendingItemId = itemId;
            pendingAction = action;
            // Resets three Connection fields before the new action; UpdatePendingAction then waits
            // for Connection.State to be 0 before it starts moving.
            GameBootstrap.Connection.State2 = -1;
            GameBootstrap.Connection.PartnerId = -1;
            GameBootstrap.Connection.TargetId = -1;
            // Action 4 aims at the selected entity's tile (a unit item); every other action aims
            // at the cursor cell.
            if (pendingAction == 4)
            {
                targetCell = new GridPoint(GameState.inh.X / GameState.TileSize, GameState.inh.Y / GameState.TileSize);
            }
            else
            {
                targetCell = new GridPoint(cursorCell.X, cursorCell.Y);
            }
            if (pendingAction == 1)
            {
                AudioManager.TriggerChannel(5);
            }
        }

        /// <summary>
        /// Empty or Variant-6-plus cells are cleared at once with a sound. A cell with something
        /// growing asks first through Text140, using the same ClearSlotAction.
        /// </summary>
        private void ConfirmClear(TileOverlay cell)
        {
            IResettable action = new ClearSlotAction(this);
            if (cell.EventId == -1 || cell.Variant >= 6)
            {
                action.Execute();
                AudioManager.TriggerChannel(4);
                return;
            }
            GameScreen.OpenDialogWith(StringTable.Text140, action);
        }

        /// <summary>
        /// Runs the pending action in two phases. The first phase (timer unset, Connection.State 0)
        /// stamps actionTimer, faces the player toward the target, releases any stunned unit, and
        /// ends the action if the target lies outside every block. The second phase, for actions 0,
        /// 1 and 2, toggles the player's action between 6 and 0 whenever more than 2 tenths of a
        /// second have passed, unless drag selection is on.
        /// </summary>
        private void UpdatePendingAction()
        {
            if (pendingAction != -1 && actionTimer == -1L && GameBootstrap.Connection.State == 0)
            {
                actionTimer = System.Environment.TickCount / 100;
                int slot = -1;
                if (targetCell != null)
                {
                    slot = this.FindSlotAt(targetCell.X, targetCell.Y);
                }
                // Action 4 targets a unit rather than a cell, so slot 0 is forced to keep it from
                // ending here.
                if (pendingAction == 4)
                {
                    slot = 0;
                }
                // Faces BaseLayer when the target tile's left edge lies left of the player's X,
                // otherwise DefaultLayer. SavedFacing gets the same value.
                if (targetCell.X * GameState.TileSize < GameBootstrap.Connection.X)
                {
                    GameBootstrap.Connection.Layer = Walker.BaseLayer;
                }
                else
                {
                    GameBootstrap.Connection.Layer = Walker.DefaultLayer;
                }
                GameBootstrap.Connection.SavedFacing = GameBootstrap.Connection.Layer;
                if (stunnedUnit != null)
                {
                    stunnedUnit.IsStunned = false;
                    stunnedUnit = null;
                }
                if (slot == -1)
                {
                    EndAction();
                    return;
                }
            }
            // The comparison needs a difference of at least 3. Example: started at 1000 tenths,
            // the toggle fires at 1003, stamps 1003, and fires again at 1006.
            if (actionTimer != -1L && (pendingAction == 1 || pendingAction == 0 || pendingAction == 2) && (System.Environment.TickCount / 100 - actionTimer > 2L))
            {
                actionTimer = System.Environment.TickCount / 100;
                if (!isDragging)
                {
                    if (GameBootstrap.Connection.State == 6)
                    {
                        GameBootstrap.Connection.SetAction((sbyte)0);
                        return;
                    }
                    GameBootstrap.Connection.SetAction((sbyte)6);
                }
            }
        }

        /// <summary>
        /// Clears the cursor, the pending action, the idle count and both Chaser and Guard target
        /// ids.
        /// </summary>
        public void ResetSelection()
        {
            cursorCell = new GridPoint();
            pendingAction = -1;
            idleTicks = 0;
            Chaser.TargetId = -1;
            Guard.TargetId = -1;
        }

        /// <summary>
        /// Lays out every cell at its layout position and adds it to GameState.Entities. Each cell
        /// gets TileX/TileY, a pixel X at the tile centre and a Y 18 pixels below the tile top, and
        /// RefreshCell then sets its Level and map tile. The first position after the last cell
        /// gets a MapObject with id -3; LoadCity removes those -3 objects and all TileOverlays
        /// before calling this again.
        /// </summary>
        public void PlaceGrid()
        {
            for (int i = 0; i < spawnAreas.Length; i++)
            {
                for (int j = 0; j < gridColumns; j++)
                {
                    int cellX = spawnAreas[i].X + j / gridStride;
                    int cellY = spawnAreas[i].Y + j % gridStride;
                    if (i * gridColumns + j < mapCells.GetCount())
                    {
                        GameState.iqp(cellX, cellY, (sbyte)51);
                        TileOverlay cell = (TileOverlay)mapCells.GetAt(i * gridColumns + j);
                        cell.TileX = cellX;
                        cell.TileY = cellY;
                        // cell.X / TileSize returns cellX, and cell.Y / TileSize returns cellY
                        // whenever TileSize exceeds 18. UpdateHover, HandleInput and several
                        // actions rely on this when they set cursorCell from a cell.
                        cell.X = cellX * GameState.TileSize + GameState.TileSize / 2;
                        cell.Y = cellY * GameState.TileSize + 18;
                        this.RefreshCell(i * gridColumns + j);
                        GameState.Entities.Add(cell);
                    }
                    else
                    {
                        if (i * gridColumns + j == mapCells.GetCount())
                        {
                            GameState.Entities.Add(new MapObject(-3, cellX * GameState.TileSize + 20, cellY * GameState.TileSize + 20, cursorSprite.TileWidth()));
                            GameState.iqp(cellX, cellY, (sbyte)51);
                            GameState.iqp(GameState.Entities);
                        }
                        // Past the cells, layout stops at the first position whose map tile equals
                        // tileStates[0]; otherwise the tile at a block's origin is set to 4.
                        if (GameState.TileMap[cellY * GameState.MapColumns + cellX] == this.tileStates[0])
                        {
                            GameState.iqp(GameState.Entities);
                            return;
                        }
                        if (cellX == spawnAreas[i].X && cellY == spawnAreas[i].Y)
                        {
                            GameState.TileMap[cellY * GameState.MapColumns + cellX] = 4;
                        }
                    }
                }
            }
            GameState.iqp(GameState.Entities);
        }

        /// <summary>
        /// Finds the cell whose stored TileX/TileY match. Unlike FindSlotAt, it only hits existing
        /// cells and depends on PlaceGrid having set those fields; returns -1 otherwise.
        /// </summary>
        public int FindCellIndex(int x, int y)
        {
            int count = mapCells.GetCount();
            for (int i = 0; i < count; i++)
            {
                TileOverlay cell = (TileOverlay)mapCells.GetAt(i);
                if (cell.TileX == x && cell.TileY == y)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Per-update housekeeping. Any exception is swallowed, so a failure in one step skips the
        /// rest of that update only.
        /// </summary>
        public override void Update2()
        {
            try
            {
                GameScreen.Backdrop.TickMessageQueue();
                this.frameCounter++;
                // frameCounter runs 0 to 9; bounceFrame runs 1 to 8 after the increment and feeds
                // the marker bob in DrawHighlight.
                if (this.frameCounter >= 10)
                {
                    this.frameCounter = 0;
                }
                if (this.bounceFrame >= 8)
                {
                    this.bounceFrame = 0;
                }
                this.bounceFrame++;
                // A pending action ends once idleTicks exceeds actionDelay, on the third update
                // after it began; UpdatePendingAction animates it in the meantime.
                if (pendingAction != -1)
                {
                    this.idleTicks++;
                    if (this.idleTicks > this.actionDelay)
                    {
                        this.idleTicks = 0;
                        this.EndAction();
                    }
                }
                UpdateTimers();
                GameScreen.ScreenLimits.iqs();
                this.UpdatePendingAction();
                // Ambient sounds and speech bubbles run only on maps 24 and 53 and only with units
                // present, because TickWander picks a random index into units.
                if (GameState.MapId == 24 || GameState.MapId == 53)
                {
                    if (units.GetCount() > 0)
                    {
                        this.TickWander();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Plays an occasional creature sound and, less often, a speech bubble listing one unit's
        /// needs.
        /// </summary>
        public void TickWander()
        {
            this.soundTicks++;
            if (this.soundTicks >= this.soundInterval)
            {
                this.soundTicks = 0;
                // The unit is chosen before the interval is updated; with fewer than four units
                // the next sound waits 500 calls instead of 350.
                int index = TrigMath.RandomUpTo(units.GetCount());
                CreatureUnit unit = (CreatureUnit)units.GetAt(index);
                if (units.GetCount() < 4)
                {
                    this.soundInterval = 500;
                }
                else
                {
                    this.soundInterval = 350;
                }
                // Only unit types 50 to 53 have a sound channel; other types stay silent.
                switch (unit.UnitType)
                {
                    case 51:
                        AudioManager.TriggerChannel(70);
                        break;
                    case 53:
                        AudioManager.TriggerChannel(71);
                        break;
                    case 52:
                        AudioManager.TriggerChannel(72);
                        break;
                    case 50:
                        AudioManager.TriggerChannel(73);
                        break;
                }
            }
            wanderTicks++;
            // Every 251 calls a random unit may get a bubble listing its needs, joined by the
            // ots() string. Example: StatusIcons[0] set and HealthPercent 15 give Text141, the
            // separator, then Text145. A unit without needs gets no bubble.
            if (wanderTicks > 250)
            {
                wanderTicks = 0;
                int index2 = TrigMath.RandomUpTo(units.GetCount());
                CreatureUnit unit2 = (CreatureUnit)units.GetAt(index2);
                string text = StringResources.GetString5();
                if (unit2.StatusIcons[0])
                {
                    text += StringTable.Text141;
                }
                if (unit2.StatusIcons[1])
                {
                    if (!text.Equals(StringResources.GetString5()))
                    {
                        text += StringResources.ots();
                    }
                    text += StringTable.Text142;
                }
                if (unit2.CanPursue)
                {
                    if (!text.Equals(StringResources.GetString5()))
                    {
                        text += StringResources.ots();
                    }
                    text += StringTable.Text144;
                }
                // HealthPercent below 20 adds Text145.
                if (unit2.HealthPercent < 20)
                {
                    if (!text.Equals(StringResources.GetString5()))
                    {
                        text += StringResources.ots();
                    }
                    text += StringTable.Text145;
                }
                if (!text.Equals(StringResources.GetString5()))
                {
                    unit2.Projectile2 = new Bubble(25, text, (sbyte)0, -1);
                    unit2.Projectile2.ghq(unit2.X, unit2.Y - 45);
                }
            }
        }

        /// <summary>
        /// Finishes the pending action, applies its built-in effect when it has one, and moves on
        /// to queued work.
        /// </summary>
        public void EndAction()
        {
            // Removes every entity whose drg is -2. After a removal above index 0 the index steps
            // back, so the entity that shifted into that position is checked too.
            for (int i = 0; i < GameState.Entities.GetCount(); i++)
            {
                if (((MapObject)GameState.Entities.GetAt(i)).drg == -2)
                {
                    GameState.Entities.RemoveAt(i);
                    if (i > 0)
                    {
                        i--;
                    }
                }
            }
            actionTimer = -1L;
            int slot = -1;
            // The target is resolved with FindCellIndex, so a target that is not an existing cell
            // resets the state and runs the queue with no cell effect.
            if (targetCell != null)
            {
                slot = this.FindCellIndex(targetCell.X, targetCell.Y);
            }
            if (slot == -1)
            {
                pendingAction = -1;
                GameBootstrap.Connection.State = 0;
                GameBootstrap.Connection.State2 = 0;
                ProcessQueue();
                return;
            }
            // Built-in effects apply only while pendingSlot is -1, as with BeginAction(0, -1, ...)
            // from ClearSlotAction and OnCommand(53).
            if (pendingSlot == -1)
            {
                TileOverlay cell = (TileOverlay)mapCells.GetAt(slot);
                switch (pendingAction)
                {
                    // Clear: state 1 gives Level 0, which is written to the tile map. A clear with
                    // -1 is sent only when the cell held an event and no inventory item was
                    // chosen.
                    case 0:
                        this.SetTileState(cell, 1);
                        cell.Variant = 0;
                        GameState.TileMap[cell.TileY * GameState.MapColumns + cell.TileX] = cell.Level;
                        if (cell.EventId != -1 && pendingItemId == -1)
                        {
                            PacketSender3.GetInstance().SendIntTripleCode66(activeCityId, slot, -1);
                        }
                        cell.EventId = -1;
                        if (GameScreen.IsSoundOn)
                        {
                            GameScreen.Tutorial = new IntroScreen();
                            GameScreen.Tutorial.StartBoss();
                        }
                        break;
                    // Build: unless the cell's Variant is 5, it starts the blink, switches to
                    // state 4 (Level 3), deselects the cell, and sends SendIntTripleCode65 with
                    // 100.
                    case 1:
                        if (cell.Variant != 5)
                        {
                            cell.IsPlayingBlink = true;
                            this.SetTileState(cell, 4);
                            cell.IsSelected = false;
                            GameState.TileMap[cell.TileY * GameState.MapColumns + cell.TileX] = cell.Level;
                            PacketSender3.GetInstance().SendIntTripleCode65(activeCityId, slot, 100);
                        }
                        break;
                }
            }
            // Resets every pending field and the player state before ProcessQueue, so an action
            // taken from the queue starts from idle.
            pendingSlot = -1;
            targetCell = null;
            pendingAction = -1;
            GameBootstrap.Connection.State2 = 0;
            GameBootstrap.Connection.State = 0;
            ProcessQueue();
        }

        /// <summary>
        /// Runs at most one follow-up per call. During a care round it moves to the next unit
        /// (OnKeyUp 10); otherwise it runs and removes the oldest queued action; with none left in
        /// batch mode it asks for the next batch step. A queued action that calls BeginAction
        /// brings the following EndAction back here for the next entry.
        /// </summary>
        private void ProcessQueue()
        {
            if (isWaveActive)
            {
                this.OnKeyUp(10);
                return;
            }
            if (queuedActions.GetCount() > 0)
            {
                IResettable action = (IResettable)queuedActions.GetAt(0);
                action.Execute();
                queuedActions.Remove(action);
                return;
            }
            if (isBatchMode)
            {
                ContinueBatch();
            }
        }

        /// <summary>
        /// Tracks which cell is under the pointer and chooses the hover command.
        /// </summary>
        private void UpdateHover()
        {
            if (GameState.MapId == 25)
            {
                return;
            }
            // Converts the screen pointer to world pixels: divide by the GUI scale, then add the
            // camera offset. Example: pointer X 300 at Scale 2 with ViewX 100 gives world X 250.
            int x = (int)(GameScreen.PointerX / (float)Controller.Scale + (float)CameraViewport.GetShared().ViewX);
            int y = (int)(GameScreen.PointerY / (float)Controller.Scale + (float)CameraViewport.GetShared().ViewY);
            int size = GameState.TileSize;
            int tile = GameState.iqs(x, y);
            int slot = this.FindSlotAt(x / size, y / size);
            // Only a tile reporting 51 (the value PlaceGrid passes to iqp for cell positions) with
            // an existing cell moves the cursor. The hover command is then attackButton, unless a
            // clear or build (0 or 1) is running.
            if (tile == 51 && slot >= 0 && slot < mapCells.GetCount())
            {
                TileOverlay cell = (TileOverlay)mapCells.GetAt(slot);
                cursorCell.X = cell.X / GameState.TileSize;
                cursorCell.Y = cell.Y / GameState.TileSize;
                if (pendingAction == 0 || pendingAction == 1)
                {
                    hoverCommand = null;
                    return;
                }
                hoverCommand = attackButton;
                return;
            }
            else
            {
                if ((object)hoverCommand == attackButton || (object)hoverCommand == confirmButton)
                {
                    hoverCommand = null;
                }
                // Off the grid with nothing selected, the exit check may pick confirmButton. With
                // a selection, cancelButton shows unless another command is hovered or dragging is
                // on; once the selection is gone, a leftover cancel hover and ItemLeft are
                // cleared.
                cursorCell.X = -1;
                cursorCell.Y = -1;
                if (GameState.inh == null && this.CheckExitHover())
                {
                    return;
                }
                if (GameState.inh != null && hoverCommand == null && !isDragging)
                {
                    hoverCommand = cancelButton;
                }
                else if (GameState.inh == null && (object)hoverCommand == cancelButton)
                {
                    hoverCommand = null;
                    ItemLeft = null;
                    return;
                }
                return;
            }
        }

        /// <summary>
        /// Looks at the map tiles 12 pixels right of and 12 pixels below the player. Tile 100 to
        /// the right while facing DefaultLayer, or tile 14 below, selects confirmButton and returns
        /// true.
        /// </summary>
        private bool CheckExitHover()
        {
            int right = GameState.iqt(GameBootstrap.Connection.X + 12, GameBootstrap.Connection.Y);
            int below = GameState.iqt(GameBootstrap.Connection.X, GameBootstrap.Connection.Y + 12);
            if ((GameState.TileMap[right] == 100 && GameBootstrap.Connection.Layer == Walker.DefaultLayer) || GameState.TileMap[below] == 14)
            {
                hoverCommand = confirmButton;
                return true;
            }
            hoverCommand = null;
            return false;
        }

        /// <summary>
        /// Per-frame input for the screen.
        /// </summary>
        public override void Tick()
        {
            // While the trade panel is open, only its scrolling, outside-tap closing and filter
            // toggles run; regular input and base.Tick wait until it closes.
            if (isTradeOpen)
            {
                GameScreen.HudPanel.AnimateAlt();
                GameScreen.HudPanel.UpdateAlt();
                if (GameScreen.IsTouchBegan)
                {
                    // The panel covers the middle two thirds of the width and four fifths of the
                    // height. Example on 960×640: x 160 to 800 and y 64 to 576. A touch outside it
                    // closes trade and marks the touch as consumed.
                    if (GameScreen.PointerX < GameScreen.ScreenWidth / 2 - GameScreen.ScreenWidth / 3 || GameScreen.PointerX > GameScreen.ScreenWidth / 2 + GameScreen.ScreenWidth / 3 || GameScreen.PointerY < GameScreen.ScreenHeight / 2 - GameScreen.ScreenHeight * 2 / 5 || GameScreen.PointerY > GameScreen.ScreenHeight / 2 + GameScreen.ScreenHeight * 2 / 5)
                    {
                        GameScreen.IsTouchActive = false;
                        GameScreen.IsDragging = true;
                        CloseTradeAction close = new CloseTradeAction();
                        close.Execute();
                    }
                }
                // Filter toggles are 25-pixel squares 30 pixels apart, starting 13 pixels in from
                // the panel's left edge below the title; Draw uses the same rectangles. A tap
                // flips selectedFlags[i] and negates AltHorizontalScroll.
                for (int i = 0; i < Events.hnw.GetCount(); i++)
                {
                    if (GameScreen.IsTouchBegan && GameScreen.PointInRectInt(GameScreen.ScreenWidth / 2 - GameScreen.ScreenWidth / 3 + 11 + 6 + 30 * i - 4, GameScreen.ScreenHeight / 2 - GameScreen.ScreenHeight * 2 / 5 + Fonts.TitleFont.GetLineHeight() + 3 + 20 - 4, 25, 25))
                    {
                        GameScreen.IsTouchActive = false;
                        GameScreen.IsTouchBegan = false;
                        GameScreen.IsDragging = true;
                        TownScreen.selectedFlags[i] = !TownScreen.selectedFlags[i];
                        GameScreen.HudPanel.AltHorizontalScroll = -GameScreen.HudPanel.AltHorizontalScroll;
                    }
                }
                return;
            }
            // HandleInput runs before base.Tick. ResetIdle is called on the player only while no
            // action is pending.
            this.HandleInput();
            base.Tick();
            if (GameScreen.ActiveWindow == null)
            {
                GameScreen.ScreenLimits.iqt();
            }
            GameScreen.ScreenLimits.iqq();
            if (pendingAction == -1)
            {
                GameBootstrap.Connection.ResetIdle();
            }
        }

        /// <summary>
        /// Turns touches into grid actions in three phases: running a deferred tap or batch step
        /// once the player is idle, tracking where a touch starts, and acting when it resolves or
        /// while dragging.
        /// </summary>
        private void HandleInput()
        {
            // The branches differ in when the player counts as idle. With
            // OptionsScreen.soundEnabled only Connection.State must be 0; otherwise State and
            // State2 must both be 0 and the player must stand at StartX/StartY. During drag
            // selection, idleTicks of 0 also triggers a step.
            if (OptionsScreen.soundEnabled)
            {
                if ((this.advancePending && GameBootstrap.Connection.State == 0) || (isDragging && this.idleTicks == 0))
                {
                    this.advancePending = false;
                    if (pendingAction == -1)
                    {
                        // A set previousSlot means selection is active, so the next batch cell is
                        // processed; otherwise the stored cursor cell is tapped.
                        if (previousSlot != -1)
                        {
                            ProcessBatch();
                        }
                        else
                        {
                            previousSlot = -1;
                            HandleTap();
                        }
                    }
                }
            }
            else if ((this.advancePending && GameBootstrap.Connection.State == 0 && GameBootstrap.Connection.State2 == 0 && GameBootstrap.Connection.X == GameBootstrap.Connection.StartX && GameBootstrap.Connection.Y == GameBootstrap.Connection.StartY) || (isDragging && this.idleTicks == 0))
            {
                this.advancePending = false;
                if (pendingAction == -1)
                {
                    if (previousSlot != -1)
                    {
                        ProcessBatch();
                    }
                    else
                    {
                        previousSlot = -1;
                        HandleTap();
                    }
                }
            }
            if (GameScreen.IsTouchBegan || (isDragging && GameScreen.IsTouchActive))
            {
                int x = (int)(GameScreen.PointerX / (float)Controller.Scale + (float)CameraViewport.GetShared().ViewX);
                int y = (int)(GameScreen.PointerY / (float)Controller.Scale + (float)CameraViewport.GetShared().ViewY);
                int size = GameState.TileSize;
                // The tile index derived from the world point must lie between 0 and imt.Length
                // before any tile lookup.
                if (y / size * GameState.MapColumns + x / size >= 0 && y / size * GameState.MapColumns + x / size <= GameState.imt.Length)
                {
                    if (GameState.iqs(x, y) == 51)
                    {
                        int slot = this.FindSlotAt(x / size, y / size);
                        // Touching the add position outside batch mode shows the empty-slot
                        // message and ends input handling for this frame.
                        if (slot == mapCells.GetCount() && !isBatchMode)
                        {
                            this.ShowEmptyMessage();
                            return;
                        }
                        this.touchPending = true;
                        isSelecting = true;
                        if (slot >= 0 && slot < mapCells.GetCount())
                        {
                            TileOverlay cell = (TileOverlay)mapCells.GetAt(slot);
                            cursorCell.X = cell.X / GameState.TileSize;
                            cursorCell.Y = cell.Y / GameState.TileSize;
                        }
                        // During drag selection IsPinching is raised while a grid tile is touched;
                        // the end of this method lowers it again once GameScreen.IsDragging is
                        // set.
                        if (isDragging)
                        {
                            GameScreen.IsPinching = true;
                        }
                    }
                    else
                    {
                        cursorCell.X = -1;
                        cursorCell.Y = -1;
                    }
                }
            }
            // A touch that started on the grid is resolved when the GameScreen reports dragging,
            // or at once while drag selection is on.
            if (touchPending && (GameScreen.IsDragging || isDragging))
            {
                touchPending = false;
                isSelecting = false;
                int x = (int)(GameScreen.PointerX / (float)Controller.Scale + (float)CameraViewport.GetShared().ViewX);
                int y = (int)(GameScreen.PointerY / (float)Controller.Scale + (float)CameraViewport.GetShared().ViewY);
                int size = GameState.TileSize;
                // In deploy mode, resolving on the same tile as cursorCell invokes the ItemDown
                // side button instead of selecting anything.
                if (isBattleDeploy && ItemDown != null && cursorCell != null && x / size == cursorCell.X && y / size == cursorCell.Y)
                {
                    ItemDown.Invoke();
                }
                else if (y / size * GameState.MapColumns + x / size >= 0 && y / size * GameState.MapColumns + x / size <= GameState.imt.Length && GameState.iqs(x, y) == 51)
                {
                    int slot = this.FindSlotAt(x / size, y / size);
                    if (slot >= 0 && slot < mapCells.GetCount())
                    {
                        TileOverlay cell = (TileOverlay)mapCells.GetAt(slot);
                        cursorCell.X = cell.X / GameState.TileSize;
                        cursorCell.Y = cell.Y / GameState.TileSize;
                        // During drag selection the touched cell is queued once: ShowBadge marks
                        // queued cells, and ProcessBatch or OnCommand(5) clears it again.
                        if (isDragging && slot >= 0 && slot < mapCells.GetCount())
                        {
                            selectedSlot = slot;
                            // For empty, ripe (Variant 5) or Variant-6-plus cells, batch mode
                            // queues only ripe ones, while planting selection queues all of them.
                            if (cell.EventId == -1 || cell.Variant == 5 || cell.Variant >= 6)
                            {
                                GameScreen.IsDragging = false;
                                if (isBatchMode && cell.Variant != 5)
                                {
                                    if (!isDragging)
                                    {
                                        GameScreen.OpenDialog(StringTable.Text309);
                                    }
                                }
                                else
                                {
                                    if (!cell.ShowBadge)
                                    {
                                        GridPoint point = new GridPoint(x / GameState.TileSize, y / GameState.TileSize, slot);
                                        bool found = false;
                                        for (int m = 0; m < batchQueue.GetCount(); m++)
                                        {
                                            if ((object)(GridPoint)batchQueue.GetAt(m) == (object)point)
                                            {
                                                found = true;
                                                break;
                                            }
                                        }
                                        if (!found)
                                        {
                                            batchQueue.Add(point);
                                        }
                                    }
                                    cell.ShowBadge = true;
                                    this.ContinueBatch();
                                }
                            }
                            else
                            {
                                // A growing cell (event set, Variant below 5) is queued only in
                                // batch mode; planting selection ignores it.
                                GameScreen.IsDragging = false;
                                if (isBatchMode)
                                {
                                    if (!cell.ShowBadge)
                                    {
                                        batchQueue.Add(new GridPoint(x / GameState.TileSize, y / GameState.TileSize, slot));
                                    }
                                    cell.ShowBadge = true;
                                    this.ContinueBatch();
                                }
                                else if (cell.Variant != 5 && !isDragging)
                                {
                                    GameScreen.OpenDialog(StringTable.Text317);
                                }
                            }
                        }
                        else
                        {
                            // Outside drag selection the pointer is moved one tile (TileSize ×
                            // Scale) left and advancePending is set, so the first phase runs
                            // HandleTap on the stored cursor cell on a later frame once the player
                            // is idle.
                            GameScreen.PointerX -= (int)(GameState.TileSize * Controller.Scale);
                            GameScreen.PointerStartX = GameScreen.PointerX;
                            this.advancePending = true;
                        }
                    }
                }
            }
            if (GameScreen.IsDragging && isDragging)
            {
                GameScreen.IsPinching = false;
            }
        }

        /// <summary>
        /// Requests the next batch step, but only while cells are queued and selection is active;
        /// HandleInput performs the step once the player is idle.
        /// </summary>
        private void ContinueBatch()
        {
            if (batchQueue.GetCount() > 0 && previousSlot != -1)
            {
                advancePending = true;
            }
        }

        /// <summary>
        /// Handles the front cell of batchQueue and then removes it.
        /// </summary>
        private void ProcessBatch()
        {
            if (batchQueue.GetCount() > 0 && previousSlot != -1)
            {
                GridPoint point = (GridPoint)batchQueue.GetAt(0);
                TileOverlay cell = (TileOverlay)mapCells.GetAt(point.Z);
                // The badge stays only on an empty cell with Variant 6 or more when no batch job
                // flag is set; every other handled cell loses it.
                if (cell.Variant < 6 || cell.EventId != -1 || batchCollect || batchRepair || batchUpgrade || batchBuild)
                {
                    cell.ShowBadge = false;
                }
                // Moves the cursor to the cell so that the slot-based actions below act on it.
                cursorCell.X = cell.X / GameState.TileSize;
                cursorCell.Y = cell.Y / GameState.TileSize;
                if (isBatchMode)
                {
                    // Collect jobs call CommitMove only for ripe (Variant 5) cells.
                    if (cell.Variant == 5 && batchCollect)
                    {
                        this.CommitMove();
                        this.ContinueBatch();
                    }
                    else
                    {
                        bool queued = false;
                        // A cell with an event, or an empty cell at Level 36 while build is on,
                        // gets a RepairCellAction, which begins action 1 on it.
                        if (cell.EventId != -1 || (cell.Variant < 6 && cell.Level == 36 && batchBuild))
                        {
                            this.EnqueueAction(new RepairCellAction(cell));
                            queued = true;
                        }
                        // Then, for cells with an event or Variant below 6: build queues a
                        // BuildAction; upgrade applies a category 7 tool when HasLeftIcon and a
                        // category 3 tool when HasRightIcon; repair plans tools until BarFill
                        // would reach 100.
                        if (cell.EventId != -1 || cell.Variant < 6)
                        {
                            if (point.Z >= mapCells.GetCount())
                            {
                                return;
                            }
                            if (batchBuild)
                            {
                                this.EnqueueAction(new BuildAction());
                            }
                            if (batchUpgrade)
                            {
                                if (cell.HasLeftIcon && this.ApplyTool(cell, point.Z, 7))
                                {
                                    queued = true;
                                }
                                if (cell.HasRightIcon && this.ApplyTool(cell, point.Z, 3))
                                {
                                    queued = true;
                                }
                            }
                            if (cell.BarFill < 100 && batchRepair && this.AutoRepair(cell, point))
                            {
                                return;
                            }
                        }
                        // When nothing was queued for this cell, the next step is requested at
                        // once; otherwise it arrives through the queue.
                        if (!queued)
                        {
                            this.ContinueBatch();
                        }
                    }
                }
                else if (cell.Variant == 5 && batchCollect)
                {
                    this.CommitMove();
                    this.ContinueBatch();
                }
                else if ((cell.EventId != -1 && cell.Variant >= 6) || cell.EventId == -1)
                {
                    // Outside batch mode (planting), empty cells and cells with Variant 6 or more
                    // get a UseSlotAction, which plants the inventory entry at previousSlot and
                    // then continues the batch.
                    this.EnqueueAction(new UseSlotAction(point));
                }
                batchQueue.Remove(point);
            }
        }

        /// <summary>
        /// Plans category-2 tools from storage to raise BarFill to 100, counting down local copies
        /// of the stock so the real templates stay untouched. With 50 or more missing it prefers
        /// tools whose Name contains Text380 (+50), else the first tool (+30); with less missing it
        /// prefers Text381 names (+30), else the first tool (+50). Example: fill 30 and one tool
        /// named with Text380 only, stock 5: queued at 30→80, again at 80→130, copy left at 3.
        /// </summary>
        private bool AutoRepair(TileOverlay cell, GridPoint point)
        {
            int fill = cell.BarFill;
            Item[] tools = GetItemsByCategory((sbyte)2);
            Template[] stock = new Template[tools.Length];
            for (int j = 0; j < tools.Length; j++)
            {
                Template template = Template.FindById(storage, tools[j].Level);
                stock[j] = new Template();
                stock[j].Id = template.Id;
                stock[j].Value = template.Value;
            }
            while (fill < 100 && cell.Variant != 5)
            {
                bool matched = false;
                bool used = false;
                if (100 - fill >= 50)
                {
                    int fallback = 0;
                    for (int k = 0; k < tools.Length; k++)
                    {
                        if (tools[k].Name.IndexOf(StringTable.Text380) != -1)
                        {
                            fallback = k - 1;
                            this.EnqueueAction(new ApplyToolAction(point.Z, tools[k]));
                            fill += 50;
                            used = true;
                            matched = true;
                            if (stock[k] != null)
                            {
                                if (stock[k].Value > 0)
                                {
                                    stock[k].Value--;
                                }
                                else
                                {
                                    used = false;
                                }
                            }
                        }
                    }
                    if (fallback < 0)
                    {
                        fallback = tools.Length - 1;
                    }
                    if (!matched && tools.Length != 0)
                    {
                        this.EnqueueAction(new ApplyToolAction(point.Z, tools[fallback]));
                        fill += 30;
                        used = true;
                        if (stock[fallback] != null)
                        {
                            if (stock[fallback].Value > 0)
                            {
                                stock[fallback].Value--;
                            }
                            else
                            {
                                used = false;
                            }
                        }
                    }
                }
                else
                {
                    int fallback2 = 0;
                    for (int l = 0; l < tools.Length; l++)
                    {
                        if (tools[l].Name.IndexOf(StringTable.Text381) != -1)
                        {
                            fallback2 = l - 1;
                            this.EnqueueAction(new ApplyToolAction(point.Z, tools[l]));
                            fill += 30;
                            used = true;
                            matched = true;
                            if (stock[l] != null)
                            {
                                if (stock[l].Value > 0)
                                {
                                    stock[l].Value--;
                                }
                                else
                                {
                                    used = false;
                                }
                            }
                        }
                    }
                    if (fallback2 < 0)
                    {
                        fallback2 = tools.Length - 1;
                    }
                    if (!matched && tools.Length != 0)
                    {
                        this.EnqueueAction(new ApplyToolAction(point.Z, tools[fallback2]));
                        fill += 50;
                        used = true;
                        if (stock[fallback2] != null)
                        {
                            if (stock[fallback2].Value > 0)
                            {
                                stock[fallback2].Value--;
                            }
                            else
                            {
                                used = false;
                            }
                        }
                    }
                }
                // Stops with Text354 as floating text when the chosen tool's copy had no stock
                // left or no category-2 tool is stored.
                if (!used)
                {
                    GameScreen.AddTextEffect(StringTable.Text354, (int)CameraViewport.GetShared().ViewX + GameScreen.ScreenWidth / 2, (int)CameraViewport.GetShared().ViewY + GameScreen.ViewHeight / 2, -1, 0, GameScreen.Effects.GetCount() * 10);
                    break;
                }
            }
            return false;
        }

        /// <summary>
        /// Runs the action at once when idle, otherwise appends it to queuedActions. An action that
        /// calls BeginAction itself makes every later one wait until EndAction.
        /// </summary>
        private void EnqueueAction(IResettable action)
        {
            if (pendingAction != -1)
            {
                queuedActions.Add(action);
                return;
            }
            action.Execute();
        }

        /// <summary>
        /// Applies the first storage item with Tier 0 and the given category to slot through
        /// ApplyToolAction and returns true; ripe cells (Variant 5) are skipped. With no match it
        /// reports Text356 (category 3) or Text357 (category 7): as a dialog normally, as floating
        /// text in batch mode.
        /// </summary>
        public bool ApplyTool(TileOverlay cell, int slot, int category)
        {
            bool result = false;
            if (cell.Variant == 5)
            {
                return result;
            }
            for (int i = 0; i < storage.GetCount(); i++)
            {
                Item item = FindItemDef((int)((Template)storage.GetAt(i)).Id);
                if (item.Tier == 0 && item.Category == category)
                {
                    this.EnqueueAction(new ApplyToolAction(slot, item));
                    result = true;
                    break;
                }
            }
            if (!result)
            {
                string text = StringResources.GetString5();
                if (category == 3)
                {
                    text = StringTable.Text356;
                }
                if (category == 7)
                {
                    text = StringTable.Text357;
                }
                if (!isBatchMode)
                {
                    GameScreen.OpenDialog(text);
                }
                else
                {
                    GameScreen.AddTextEffect(text, (int)CameraViewport.GetShared().ViewX + GameScreen.ScreenWidth / 2, (int)CameraViewport.GetShared().ViewY + GameScreen.ViewHeight / 2, -1, 0, GameScreen.Effects.GetCount() * 10);
                }
            }
            return result;
        }

        /// <summary>
        /// Draws the town, then the base screen, and on top the trade panel when it is open.
        /// </summary>
        public override void Draw(GuiPainter a)
        {
            this.DrawContent(a);
            // Base drawing is skipped while a tutorial page is visible.
            if (GameScreen.Tutorial == null || !IntroScreen.PageVisible)
            {
                base.Draw(a);
            }
            GameScreen.FlushCanvas(a);
            // The trade panel is drawn last over the town, then clipped to its list area and
            // shifted by the scroll amount before DrawTradeList. The camera transform at the end
            // is begun only on the path without trade.
            if (isTradeOpen)
            {
                GameScreen.Backdrop.DrawTitleBar(a, GameScreen.ScreenWidth / 2 - GameScreen.ScreenWidth / 3 - 5, GameScreen.ScreenHeight / 2 - GameScreen.ScreenHeight * 2 / 5, GameScreen.ScreenWidth * 2 / 3 + 10, GameScreen.ScreenHeight * 4 / 5 + 5, -1, false);
                Fonts.TitleFont.DrawText(a, StringTable.Text582.ToUpper(), (float)(GameScreen.ScreenWidth / 2 - Fonts.TitleFont.MeasureWidth(StringTable.Text582) / 2), (float)(GameScreen.ScreenHeight / 2 - GameScreen.ScreenHeight * 2 / 5 + Fonts.TitleFont.GetLineHeight() - 5), 0);
                for (int i = 0; i < Events.hnw.GetCount(); i++)
                {
                    if (TownScreen.selectedFlags[i])
                    {
                        a.DrawTextureFlippedInt(Gameplay.Hud.dls[1], GameScreen.ScreenWidth / 2 - GameScreen.ScreenWidth / 3 + 11 + 6 + 30 * i - 4, GameScreen.ScreenHeight / 2 - GameScreen.ScreenHeight * 2 / 5 + Fonts.TitleFont.GetLineHeight() + 3 + 20 - 4, 25, 25, 0);
                    }
                    else
                    {
                        a.DrawTextureFlippedInt(Gameplay.Hud.dls[2], GameScreen.ScreenWidth / 2 - GameScreen.ScreenWidth / 3 + 11 + 6 + 30 * i - 4, GameScreen.ScreenHeight / 2 - GameScreen.ScreenHeight * 2 / 5 + Fonts.TitleFont.GetLineHeight() + 3 + 20 - 4, 25, 25, 0);
                    }
                    SpriteFrame frame = ItemCatalog.gde(((UnitTypeData)Events.hnw.GetAt(i)).Range);
                    a.DrawImageAt(frame.Image, (float)(GameScreen.ScreenWidth / 2 - GameScreen.ScreenWidth / 3 + 11 + 6 + 30 * i), (float)(GameScreen.ScreenHeight / 2 - GameScreen.ScreenHeight * 2 / 5 + Fonts.TitleFont.GetLineHeight() + 3 + 20), 0);
                }
                // The header shows filtered/total when any filter is on, otherwise total/total,
                // joined by owa(). Exceptions while reading the lists are swallowed so the rest of
                // the panel still draws.
                int total = 0;
                int filtered = 0;
                try
                {
                    total = GetInstance().tradeOffers.GetCount();
                    filtered = GetInstance().filteredOffers.GetCount();
                    bool anySelected = false;
                    for (int j = 0; j < TownScreen.selectedFlags.Length; j++)
                    {
                        if (TownScreen.selectedFlags[j])
                        {
                            Fonts.TitleFont.DrawText(a, filtered + StringResources.owa() + total, (float)(GameScreen.ScreenWidth / 2 + GameScreen.ScreenWidth / 3 - 11 - Fonts.TitleFont.MeasureWidth(filtered + StringResources.owa() + total) - 5), (float)(GameScreen.ScreenHeight / 2 - GameScreen.ScreenHeight * 2 / 5 + Fonts.TitleFont.GetLineHeight() + 3 + 20 - 4), 0);
                            anySelected = true;
                        }
                    }
                    if (!anySelected)
                    {
                        Fonts.TitleFont.DrawText(a, total + StringResources.owa() + total, (float)(GameScreen.ScreenWidth / 2 + GameScreen.ScreenWidth / 3 - 11 - Fonts.TitleFont.MeasureWidth(total + StringResources.owa() + total) - 5), (float)(GameScreen.ScreenHeight / 2 - GameScreen.ScreenHeight * 2 / 5 + Fonts.TitleFont.GetLineHeight() + 3 + 20 - 4), 0);
                    }
                }
                catch
                {
                }
                GameScreen.Backdrop.DrawLightFrame(a, GameScreen.ScreenWidth / 2 - GameScreen.ScreenWidth / 3 + 5, GameScreen.ScreenHeight / 2 - GameScreen.ScreenHeight * 2 / 5 + Fonts.TitleFont.GetLineHeight() + 8 + 16 + 21, GameScreen.ScreenWidth * 2 / 3 - 10, GameScreen.ScreenHeight * 4 / 5 + 5 - (Fonts.TitleFont.GetLineHeight() + 8 + 16 + 21 + 11));
                a.SetClip(GameScreen.ScreenWidth / 2 - GameScreen.ScreenWidth / 3, GameScreen.ScreenHeight / 2 - GameScreen.ScreenHeight * 2 / 5 + Fonts.TitleFont.GetLineHeight() + 8 + 16 + 21 + 5, GameScreen.ScreenWidth * 2 / 3, GameScreen.ScreenHeight * 4 / 5 - (Fonts.TitleFont.GetLineHeight() + 8 + 16 + 21 + 11));
                a.Translate(0, -GameScreen.HudPanel.AltHorizontalScroll);
                GetInstance().DrawTradeList(a);
                return;
            }
            GameScreen.BeginCameraTransform(a);
        }

        /// <summary>
        /// Rebuilds filteredOffers on every draw: a unit is kept when its UnitType equals the
        /// Rarity of a selected Events.hnw entry, using the same index as the toggles. With no
        /// filter on, all offers are drawn.
        /// </summary>
        public void DrawTradeList(GuiPainter a)
        {
            if (GetInstance().tradeOffers == null)
            {
                return;
            }
            GetInstance().filteredOffers = new ObjectList();
            for (int i = 0; i < GetInstance().tradeOffers.GetCount(); i++)
            {
                for (int j = 0; j < TownScreen.selectedFlags.Length; j++)
                {
                    if (((CreatureUnit)GetInstance().tradeOffers.GetAt(i)).UnitType == ((UnitTypeData)Events.hnw.GetAt(j)).Rarity && TownScreen.selectedFlags[j])
                    {
                        GetInstance().filteredOffers.Add((CreatureUnit)GetInstance().tradeOffers.GetAt(i));
                    }
                }
            }

            bool anySelected = false;
            for (int i = 0; i < TownScreen.selectedFlags.Length; i++)
            {
                if (TownScreen.selectedFlags[i])
                {
                    this.DrawUnitRows(a, GetInstance().filteredOffers);
                    anySelected = true;
                }
            }

            if (!anySelected)
            {
                this.DrawUnitRows(a, GetInstance().tradeOffers);
            }
        }

        /// <summary>
        /// Draws each unit as a framed row 50 pixels high, rows 55 apart, and handles the two row
        /// buttons while drawing.
        /// </summary>
        public void DrawUnitRows(GuiPainter a, ObjectList rows)
        {
            int top = GameScreen.ScreenHeight / 2 - GameScreen.ScreenHeight * 2 / 5 + Fonts.TitleFont.GetLineHeight() + 8 + 16 + 21 + 5;
            for (int i = 0; i < rows.GetCount(); i++)
            {
                CreatureUnit unit = (CreatureUnit)rows.GetAt(i);
                UnitTypeData unitType = Events.hoe((int)unit.UnitType);
                GameScreen.Backdrop.DrawDarkFrame(a, GameScreen.ScreenWidth / 2 - GameScreen.ScreenWidth / 3 + 11, top, GameScreen.ScreenWidth * 2 / 3 - 22, 50);
                ItemCatalog.gde(unitType.Range);
                if (unit.Direction != 7)
                {
                    unit.DrawCentered(a, GameScreen.ScreenWidth / 2 - GameScreen.ScreenWidth / 3 + 11 + 10 + 5, top + 25 + 5);
                }
                else
                {
                    unit.DrawCentered(a, GameScreen.ScreenWidth / 2 - GameScreen.ScreenWidth / 3 + 11 + 10 + 5, top + 5);
                }
                a.DrawImageTopLeft(TownScreen.iconSprites[0], GameScreen.ScreenWidth / 2 - GameScreen.ScreenWidth / 3 + 11 + 32 + 5 + TownScreen.iconSprites[1].TileWidth(), top + 5);
                // First line: the unit's ElapsedTime split into minutes and seconds, joined by
                // GetString224.
                Fonts.LargeFont.DrawText(a, string.Concat(new object[]
                {
                    unit.ElapsedTime / 60,
                    StringResources.GetString224(),
                    unit.ElapsedTime % 60
                }), (float)(GameScreen.ScreenWidth / 2 - GameScreen.ScreenWidth / 3 + 11 + 32 + 5 + TownScreen.iconSprites[1].TileWidth() * 2 + 5), (float)(top + 5 + TownScreen.iconSprites[1].TileHeight() / 2 - Fonts.LargeFont.GetLineHeight() / 2), 0);
                a.DrawImageTopLeft(TownScreen.iconSprites[1], GameScreen.ScreenWidth / 2 - GameScreen.ScreenWidth / 3 + 11 + 32 + 5 + TownScreen.iconSprites[1].TileWidth(), top + 50 - TownScreen.iconSprites[1].TileHeight() - 5);
                // Second line: time left, Cost converted with × 60 minus ElapsedTime. Example:
                // Cost 5 and ElapsedTime 130 give 170, shown as 2 and 50. A unit past its Cost
                // shows negative parts, e.g. -10 gives 0 and -10.
                int remaining = unitType.Cost * 60 - unit.ElapsedTime;
                Fonts.LargeFont.DrawText(a, string.Concat(new object[]
                {
                    remaining / 60,
                    StringResources.GetString224(),
                    remaining % 60
                }), (float)(GameScreen.ScreenWidth / 2 - GameScreen.ScreenWidth / 3 + 11 + 32 + 5 + TownScreen.iconSprites[1].TileWidth() * 2 + 5), (float)(top + 50 - TownScreen.iconSprites[1].TileHeight() - 5 + TownScreen.iconSprites[1].TileHeight() / 2 - Fonts.LargeFont.GetLineHeight() / 2), 0);
                a.DrawImageAt(TownScreen.timeSprite, (float)(GameScreen.ScreenWidth / 2 - TownScreen.timeSprite.TileWidth()), (float)(top + 5), 0);
                Fonts.LargeFont.DrawText(a, unit.HealthPercent + StringResources.GetString4(), (float)(GameScreen.ScreenWidth / 2 + 10), (float)(top + 5 + TownScreen.iconSprites[1].TileHeight() / 2 - Fonts.LargeFont.GetLineHeight() / 2), 0);
                a.DrawImageAt(TownScreen.costSprite, (float)(GameScreen.ScreenWidth / 2 - TownScreen.costSprite.TileWidth()), (float)(top + 50 - TownScreen.iconSprites[1].TileHeight() - 5), 0);
                // Status icons 0, 1 and 2 from numberSprites follow each other; each shifts right
                // by one tile plus 5 pixels only for the earlier icons that are shown.
                if (unit.StatusIcons[0])
                {
                    TownScreen.numberSprites.DrawTileScaled(0, (float)(GameScreen.ScreenWidth / 2 + 10), (float)(top + 50 - TownScreen.iconSprites[1].TileHeight() - 5 + TownScreen.iconSprites[1].TileHeight() / 2 - TownScreen.numberSprites.TileHeight / 2), 0, 0, a);
                }
                if (unit.StatusIcons[1])
                {
                    TownScreen.numberSprites.DrawTileScaled(1, (float)(GameScreen.ScreenWidth / 2 + 10 + (unit.StatusIcons[0] ? (TownScreen.numberSprites.TileWidth + 5) : 0)), (float)(top + 50 - TownScreen.iconSprites[1].TileHeight() - 5 + TownScreen.iconSprites[1].TileHeight() / 2 - TownScreen.numberSprites.TileHeight / 2), 0, 0, a);
                }
                if (unit.CanPursue)
                {
                    TownScreen.numberSprites.DrawTileScaled(2, (float)(GameScreen.ScreenWidth / 2 + 10 + (unit.StatusIcons[0] ? (TownScreen.numberSprites.TileWidth + 5) : 0) + (unit.StatusIcons[1] ? (TownScreen.numberSprites.TileWidth + 5) : 0)), (float)(top + 50 - TownScreen.iconSprites[1].TileHeight() - 5 + TownScreen.iconSprites[1].TileHeight() / 2 - TownScreen.numberSprites.TileHeight / 2), 0, 0, a);
                }
                a.DrawTextureFlippedInt(TownScreen.cancelSprite, GameScreen.ScreenWidth / 2 + (GameScreen.ScreenWidth * 2 / 3 - 22) / 2 - 5 - 40, top + 25 - 20, 40, 40, 0);
                a.DrawImageAt(TownScreen.goldSprite, (float)(GameScreen.ScreenWidth / 2 + (GameScreen.ScreenWidth * 2 / 3 - 22) / 2 - 5 - 20 - TownScreen.goldSprite.TileWidth() / 2), (float)(top + 25 - TownScreen.goldSprite.TileHeight() / 2), 0);
                // Hit tests subtract AltHorizontalScroll because the rows were drawn after
                // translating by that amount. A hit consumes the touch, draws the pressed image,
                // selects the unit and sends SendIntPairCode52 with its Team.
                if (GameScreen.IsTouchActive && GameScreen.PointInRectInt(GameScreen.ScreenWidth / 2 + (GameScreen.ScreenWidth * 2 / 3 - 22) / 2 - 5 - 40, top + 25 - 20 - GameScreen.HudPanel.AltHorizontalScroll, 40, 40))
                {
                    GameScreen.IsTouchActive = false;
                    GameScreen.IsDragging = true;
                    a.DrawTextureFlippedInt(TownScreen.acceptSprite, GameScreen.ScreenWidth / 2 + (GameScreen.ScreenWidth * 2 / 3 - 22) / 2 - 5 - 40, top + 25 - 20, 40, 40, 0);
                    GameState.inh = (CreatureUnit)rows.GetAt(i);
                    PacketSender3.GetInstance().SendIntPairCode52(activeCityId, ((Walker)GameState.inh).Team);
                }
                a.DrawTextureFlippedInt(TownScreen.cancelSprite, GameScreen.ScreenWidth / 2 + (GameScreen.ScreenWidth * 2 / 3 - 22) / 2 - 10 - 80, top + 25 - 20, 40, 40, 0);
                a.DrawImageAt(TownScreen.infoSprite, (float)(GameScreen.ScreenWidth / 2 + (GameScreen.ScreenWidth * 2 / 3 - 22) / 2 - 10 - 60 - TownScreen.infoSprite.TileWidth() / 2), (float)(top + 25 - TownScreen.infoSprite.TileHeight() / 2), 0);
                // The second button selects the unit the same way and sends its Team through
                // SendByteR, cast to byte.
                if (GameScreen.IsTouchActive && GameScreen.PointInRectInt(GameScreen.ScreenWidth / 2 + (GameScreen.ScreenWidth * 2 / 3 - 22) / 2 - 10 - 80, top + 25 - 20 - GameScreen.HudPanel.AltHorizontalScroll, 40, 40))
                {
                    GameScreen.IsTouchActive = false;
                    GameScreen.IsDragging = true;
                    a.DrawTextureFlippedInt(TownScreen.acceptSprite, GameScreen.ScreenWidth / 2 + (GameScreen.ScreenWidth * 2 / 3 - 22) / 2 - 10 - 80, top + 25 - 20, 40, 40, 0);
                    GameState.inh = (CreatureUnit)rows.GetAt(i);
                    PacketSender4.GetInstance().SendByteR((byte)((Walker)GameState.inh).Team);
                }
                top += 55;
            }
        }

        /// <summary>
        /// Draws the backdrop, the cells and the map overlays inside the camera transform.
        /// </summary>
        public override void DrawContent(GuiPainter a)
        {
            // Scales GUI drawing by Controller.Scale around the origin. The inverse scale near the
            // end restores it for the overlays drawn afterwards.
            UnityEngine.GUIUtility.ScaleAroundPivot(UnityEngine.Vector2.one * (float)Controller.Scale, UnityEngine.Vector2.zero);
            GameScreen.BeginCameraTransform(a);
            GameScreen.Backdrop.DrawFrame(a, 0, GameScreen.ScreenHeight, GameScreen.ScreenWidth, GameScreen.HeaderOffset);
            GameScreen.BeginCameraTransform(a);
            a.Translate(-CameraViewport.GetShared().ViewX, -CameraViewport.GetShared().ViewY);
            GameScreen.ScreenLimits.iqx(a);
            // Draws the backdrop images left to right along the map's bottom, overlapping by one
            // pixel, and skips those off screen. Image 1 repeats columnOffset extra times and
            // image 4 rowOffset times. Example: columnOffset 2 and rowOffset 0 give the order 0,
            // 1, 1, 1, 2, 3, 4 and so on.
            if (GameState.iqh != null)
            {
                int x = 0;
                int repeatLower = (int)columnOffset;
                int repeatUpper = (int)rowOffset;
                for (int i = 0; i < GameState.iqh.Length; i++)
                {
                    if (CameraViewport.GetShared().ViewX + GameScreen.ScreenWidth > x && CameraViewport.GetShared().ViewX < x + GameState.iqh[i].TileWidth())
                    {
                        a.DrawImageAt(GameState.iqh[i], (float)x, (float)(GameState.MapRows * GameState.TileSize - GameState.iqh[i].TileHeight()), 0);
                    }
                    x += GameState.iqh[i].TileWidth() - 1;
                    if (i == 1 && repeatLower > 0)
                    {
                        i--;
                        repeatLower--;
                    }
                    else if (i == 4 && repeatUpper > 0)
                    {
                        i--;
                        repeatUpper--;
                    }
                }
            }
            // Each cell draws frame Level of the card loaded for 3000 + Number, 14 pixels left of
            // and 20 above its position. If any card is null, the method returns here and skips
            // the remaining cells and everything after this loop.
            for (int i = 0; i < mapCells.GetCount(); i++)
            {
                TileOverlay cell = (TileOverlay)mapCells.GetAt(i);
                CardInfo card = PathWalker.LoadSprite((short)(3000 + cell.Number));
                if (card == null)
                {
                    return;
                }
                a.DrawImageAt(card.ctb(cell.Level), (float)(cell.X - 14), (float)(cell.Y - 20), 0);
            }
            GameScreen.ScreenLimits.iqs(a);
            GameScreen.ScreenLimits.iqv(a);
            DrawHighlight(a);
            DrawOwnerLabel(a);
            GameScreen.BeginCameraTransform(a);
            UnityEngine.GUIUtility.ScaleAroundPivot(UnityEngine.Vector2.one / (float)Controller.Scale, UnityEngine.Vector2.zero);
            GameScreen.ScreenLimits.iqp(a);
            GameScreen.DrawHintBubble(a);
        }

        /// <summary>
        /// Skipped on MapId 25; otherwise the owner name is drawn at labelCell shifted by 27 right
        /// and 16 up.
        /// </summary>
        private void DrawOwnerLabel(GuiPainter a)
        {
            if (GameState.MapId == 25)
            {
                return;
            }
            Fonts.FontRenderer.DrawText(a, ownerName, (float)(labelCell.X + 27), (float)(labelCell.Y - 14 - 2), 2);
        }

        /// <summary>
        /// Draws the marker only when a slot is selected, the cursor is on a cell and MapId is not
        /// 25. Its Y bobs between 0 and 4 pixels because bounceFrame (1 to 8) is halved.
        /// </summary>
        public void DrawHighlight(GuiPainter a)
        {
            if (selectedSlot == -1)
            {
                if (cursorCell != null && cursorCell.X != -1)
                {
                    return;
                }
            }
            else if (cursorCell != null && cursorCell.X != -1 && GameState.MapId != 25)
            {
                a.DrawImageAt(MainScene.iya, (float)(cursorCell.X * GameState.TileSize + GameState.TileSize / 2), (float)(cursorCell.Y * GameState.TileSize - 4 + (int)(this.bounceFrame / 2)), 3);
            }
        }

        /// <summary>
        /// Takes over the given owned, goods, stored and bonus lists and sets the wave values.
        /// Inventory descriptions come from Events.hod, and goods are completed through
        /// FillTemplateInfo.
        /// </summary>
        public void SetInventory(ObjectList owned, ObjectList goods, ObjectList unused, ObjectList stored, ObjectList bonus, sbyte kind, int index)
        {
            inventory = owned;
            waveKind = kind;
            waveIndex = index;
            int ownedCount = inventory.GetCount();
            for (int j = 0; j < ownedCount; j++)
            {
                Template template = (Template)inventory.GetAt(j);
                FrameSequence sequence = Events.hod((int)template.Id);
                if (sequence != null)
                {
                    template.Description = sequence.Name;
                }
            }
            shopGoods = goods;
            int goodsCount = shopGoods.GetCount();
            for (int i = 0; i < goodsCount; i++)
            {
                FillTemplateInfo((Template)shopGoods.GetAt(i));
            }
            storage = stored;
            bonusStock = bonus;
        }

        /// <summary>
        /// Fills Costs[0] and Description by id range: below 50 from the Events.hod sequence
        /// (OffsetY and Name); 50 to 99 from the Events.hoe unit type (Damage, plus a Text148,
        /// Text146 or Text147 prefix with its Texture for RenderFlags 1 or 2); 100 and up only the
        /// item definition's Name. Example: id 55 with RenderFlags 2 gets Text147, other ids with
        /// RenderFlags 2 get Text146.
        /// </summary>
        public static void FillTemplateInfo(Template template)
        {
            if (template.Id < 50)
            {
                FrameSequence sequence = Events.hod((int)template.Id);
                template.Costs[0] = sequence.OffsetY;
                template.Description = sequence.Name;
                return;
            }
            if (template.Id < 100)
            {
                template.Costs[0] = Events.hoe((int)template.Id).Damage;
                if (Events.hoe((int)template.Id).RenderFlags == 1)
                {
                    template.Description = StringTable.Text148 + StringResources.GetString78() + Events.hoe((int)template.Id).Texture;
                    return;
                }
                if (Events.hoe((int)template.Id).RenderFlags == 2)
                {
                    if (template.Id == 55)
                    {
                        template.Description = StringTable.Text147 + StringResources.GetString78() + Events.hoe((int)template.Id).Texture;
                        return;
                    }
                    template.Description = StringTable.Text146 + StringResources.GetString78() + Events.hoe((int)template.Id).Texture;
                    return;
                }
            }
            else
            {
                Item item = FindItemDef(template.Id);
                if (item != null)
                {
                    template.Description = item.Name;
                }
            }
        }

        /// <summary>
        /// Linear search of Events.hnx for the item whose Level equals id; the Level field serves
        /// as the item id throughout this class. Returns null when nothing matches.
        /// </summary>
        public static Item FindItemDef(int id)
        {
            for (int i = 0; i < Events.hnx.GetCount(); i++)
            {
                Item item = (Item)Events.hnx.GetAt(i);
                if (item.Level == id)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the definitions of stored items with the given category, in storage order and
        /// one per storage template. Value is not checked, so a stack at 0 still counts.
        /// </summary>
        public static Item[] GetItemsByCategory(sbyte category)
        {
            ObjectList matches = new ObjectList();
            int count = storage.GetCount();
            for (int i = 0; i < count; i++)
            {
                Item item = FindItemDef(((Template)storage.GetAt(i)).Id);
                if (item.Category == category)
                {
                    matches.Add(item);
                }
            }
            Item[] result = new Item[matches.GetCount()];
            for (int j = 0; j < matches.GetCount(); j++)
            {
                result[j] = (Item)matches.GetAt(j);
            }
            return result;
        }

        /// <summary>
        /// Applies a received item: syncs three player stats, flags the HUD and plays a sound, then
        /// merges into storage (ids 111 and up, matched by Id) or inventory (ids below 50).
        /// Non-positive Values and ids 50 to 110 change nothing further. Example: receiving id 120
        /// × 3 with 2 already stored leaves 5.
        /// </summary>
        public void ReceiveItem(Template template, int slot, sbyte kind, int stat1, int stat2, int stat3)
        {
            GameBootstrap.Connection.SyncStats(stat1, stat2, stat3);
            Gameplay.Hud.dlb = true;
            AudioManager.TriggerChannel(2);
            if (template.Value <= 0)
            {
                return;
            }
            if (template.Id >= 111)
            {
                Template existing = Template.FindById(TownScreen.storage, template.Id);
                if (existing != null)
                {
                    existing.Value += template.Value;
                    return;
                }
                Item item = TownScreen.FindItemDef(template.Id);
                template.Description = item.Name;
                TownScreen.storage.Add(template);
                return;
            }
            else if (template.Id <= 100 && template.Id < 50)
            {
                Template existing2 = Template.FindById(TownScreen.inventory, template.Id);
                if (existing2 != null)
                {
                    existing2.Value += template.Value;
                }
                else
                {
                    TownScreen.inventory.Add(template);
                    template.Description = Events.hod((int)template.Id).Name;
                }
                if (inventory.GetCount() == 0)
                {
                    TownScreen.inventory.Add(template);
                    return;
                }
            }
        }

        /// <summary>
        /// Decrements remainingSeconds by at most one per call, once a second has passed since
        /// secondsStamp. On maps 24 and 53 it also requests the active city again, with a rebuild,
        /// more than 300 seconds after lastTickTime.
        /// </summary>
        private void UpdateTimers()
        {
            if (remainingSeconds > 0 && GameScreen.GetTicks() / 1000L - secondsStamp >= 1L)
            {
                remainingSeconds--;
                secondsStamp = (int)(GameScreen.GetTicks() / 1000L);
            }
            if (GameState.MapId != 24 && GameState.MapId != 53)
            {
                return;
            }
            if ((long)(System.Environment.TickCount - this.lastTickTime) / 1000L > 300L)
            {
                this.lastTickTime = System.Environment.TickCount;
                this.RequestCity(activeCityId, true);
            }
        }

        /// <summary>
        /// Installs a city's data and, depending on rebuildOnLoad and the map, rebuilds the map and
        /// grid.
        /// </summary>
        public void LoadCity(int cityId, ObjectList cells, ObjectList cityUnits, sbyte lowerExtra, sbyte upperExtra, short level, int seconds)
        {
            levelId = level;
            remainingSeconds = seconds;
            columnOffset = lowerExtra;
            rowOffset = upperExtra;
            activeCityId = cityId;
            Guard.HasAlerted = false;
            // A foreign city turns on battle and deploy mode and shows its owner's name. An
            // unknown owner stops the load with Text149, after the level, timers, offsets and city
            // id above have already been stored.
            if (cityId != GameBootstrap.Connection.Team)
            {
                isBattleMode = true;
                isBattleDeploy = true;
                Actor owner = Resources2.ihs(cityId);
                if (owner == null)
                {
                    GameScreen.OpenDialog(StringTable.Text149);
                    return;
                }
                if (owner.ShortName == null)
                {
                    owner.SetName(owner.Label);
                }
                this.ownerName = owner.ShortName;
                // Clears thrown-item tracking so the counts start fresh for this visit.
                launchedItems[0].Clear();
                launchedItems[1].Clear();
            }
            else
            {
                this.ownerName = GameBootstrap.Connection.ShortName;
            }
            // Cells are always replaced. Units are replaced except on maps 24 and 53 when units
            // already exist, which keeps the existing unit objects there.
            TownScreen.mapCells = cells;
            if (GameState.MapId != 24 && GameState.MapId != 53 || units.GetCount() == 0)
            {
                TownScreen.units = cityUnits;
            }
            this.RefreshUnitStatus();
            // With rebuildOnLoad set, the grid is renewed. A full rebuild (map, spawn areas,
            // markers and unit placement) happens in battle mode, after isLoaded, or on maps other
            // than 24 and 53; otherwise only the cell entities are replaced.
            if (this.rebuildOnLoad)
            {
                if (isBattleMode || isLoaded || (GameState.MapId != 24 && GameState.MapId != 53))
                {
                    isLoaded = false;
                    this.ResetSelection();
                    this.spawnAreas = new GridPoint[4];
                    GameScreen.ScreenLimits.iqp(25, false);
                    // InputMode is 0 during the rebuild and set back to 1 afterwards.
                    GameScreen.InputMode = 0;
                    this.ExpandMap(lowerExtra, upperExtra);
                    leftPanel = new ObjectList();
                    rightPanel = new ObjectList();
                    this.PlaceUnitMarkers(1, Wanderer2.Center, (sbyte)87, -8, leftPanel);
                    this.PlaceUnitMarkers(2, Chaser.ExitPoint, (sbyte)86, -7, rightPanel);
                    int count = units.GetCount();
                    for (int j = 0; j < count; j++)
                    {
                        CreatureUnit unit = (CreatureUnit)units.GetAt(j);
                        unit.PlaceAtStart();
                        GameState.imz.Add(unit);
                    }
                    GameScreen.InputMode = 1;
                    GameScreen.CloseOverlays();
                }
                // Removes entities whose drg lies in 100 to 799, the -3 add marker and every
                // TileOverlay, so PlaceGrid can add the cells anew. The index steps back after
                // each removal so no entity is skipped.
                for (int j = 0; j < GameState.Entities.GetCount(); j++)
                {
                    MapObject mapObject = (MapObject)GameState.Entities.GetAt(j);
                    if ((mapObject.drg < 800 && mapObject.drg >= 100) || mapObject.drg == -3 || mapObject is TileOverlay)
                    {
                        GameState.Entities.Remove(mapObject);
                        j--;
                    }
                }
                // The player's current position becomes StartX/StartY, which HandleInput checks to
                // decide that the player is idle.
                GameBootstrap.Connection.StartX = GameBootstrap.Connection.X;
                GameBootstrap.Connection.StartY = GameBootstrap.Connection.Y;
                this.PlaceGrid();
                lastTickTime = System.Environment.TickCount;
                if ((object)GameScreen.CurrentScene != this)
                {
                    this.Show();
                }
                if (GameScreen.IsSoundOn)
                {
                    GameScreen.Tutorial = new IntroScreen();
                    GameScreen.Tutorial.StartBoss();
                }
            }
            // rebuildOnLoad returns to true, so the next load rebuilds unless RequestCity asks
            // otherwise.
            rebuildOnLoad = true;
            if (savedX != -1)
            {
                GameBootstrap.Connection.X = GameBootstrap.Connection.StartX = savedX;
                GameBootstrap.Connection.Y = GameBootstrap.Connection.StartY = savedY;
                savedX = (savedY = -1);
            }
            // OnCommand(5) clears any selection left from before the load.
            this.OnCommand(5);
            // In battle, the move, repair and sell commands fill the side buttons; pendingGold,
            // when not 0, is taken from Stats[1] once with a floating effect.
            if (isBattleMode)
            {
                ItemUp = moveButton;
                ItemLeft = repairButton;
                ItemDown = sellButton;
                if (pendingGold != 0)
                {
                    GameBootstrap.Connection.Stats[1] -= pendingGold;
                    GameScreen.AddEffect(-pendingGold, GameBootstrap.Connection.X, GameBootstrap.Connection.Y, -1, -1, -1, -1);
                    pendingGold = 0;
                }
            }
            else
            {
                ItemUp = null;
                ItemLeft = null;
                ItemDown = null;
            }
            CameraViewport.GetShared().FocusOnTarget();
        }

        /// <summary>
        /// Adds one marker per distinct unit type with the given RenderFlags and a PrimaryTarget
        /// other than -1, 24 pixels apart to the right of origin, with Z holding the type. Example:
        /// types 60, 61, 60 with RenderFlags 1 give markers at origin.X and origin.X + 24. In a
        /// foreign battle a unit with a reward also gets a Text268 label through iqp with -50 (tile
        /// 87) or -51, which CollectMarker later removes with RemovePendingItem.
        /// </summary>
        private void PlaceUnitMarkers(int renderFlags, GridPoint origin, sbyte tile, int objectId, ObjectList markers)
        {
            int placed = 0;
            for (int j = 0; j < units.GetCount(); j++)
            {
                CreatureUnit unit = (CreatureUnit)units.GetAt(j);
                UnitTypeData unitType = Events.hoe((int)unit.UnitType);
                if (unitType.RenderFlags == renderFlags && unitType.PrimaryTarget != -1)
                {
                    bool exists = false;
                    int markerCount = markers.GetCount();
                    for (int k = 0; k < markerCount; k++)
                    {
                        if (((GridPoint)markers.GetAt(k)).Z == unit.UnitType)
                        {
                            exists = true;
                            break;
                        }
                    }
                    if (!exists)
                    {
                        markers.Add(new GridPoint(origin.X + placed * 24, origin.Y, (int)unit.UnitType));
                        int index = GameState.iqt(origin.X + placed * 24, origin.Y);
                        GameState.imt[index] = tile;
                        GameState.iqq(objectId, origin.X + placed * 24, origin.Y, -1);
                        if (GameBootstrap.Connection.Team != activeCityId && TownScreen.isBattleMode && unit.Reward > 0)
                        {
                            GameState.iqp(StringTable.Text268, origin.X + placed * 24, origin.Y + 12, (tile == 87) ? (-50) : (-51));
                        }
                        placed++;
                    }
                }
            }
        }

        /// <summary>
        /// Loads the base tile map through GameState.iqw(25) and widens every row: the tile in
        /// column upperBound.X / 24 gets upperExtra copies and the tile in column lowerBound.X / 24
        /// + 2 gets lowerExtra copies. Example: MapColumns 10, upper column 3, upperExtra 2 turn a
        /// row a0 to a9 into a0 a1 a2 a3 a3 a3 a4 to a9, 12 wide. Any IOException is caught and
        /// ignored.
        /// </summary>
        public void ExpandMap(sbyte lowerExtra, sbyte upperExtra)
        {
            try
            {
                // levelOffset and scoreOffset add the extra column counts to Wanderer.DefaultSpeed
                // and Chaser.Difficulty2.
                levelOffset = Wanderer.DefaultSpeed + (int)upperExtra;
                scoreOffset = Chaser.Difficulty2 + (int)lowerExtra;
                // Map points 0 to 3 become the spawn areas, 4 and 5 the upper and lower bounds, 6
                // and 7 the origins for the left and right markers (Wanderer2.Center,
                // Chaser.ExitPoint), and 8 the owner label.
                for (int i = 0; i < spawnAreas.Length; i++)
                {
                    spawnAreas[i] = new GridPoint(Events.MapPointsX[i], Events.MapPointsY[i]);
                }
                upperBound = new GridPoint(Events.MapPointsX[4], Events.MapPointsY[4]);
                lowerBound = new GridPoint(Events.MapPointsX[5], Events.MapPointsY[5]);
                Wanderer2.Center = new GridPoint(Events.MapPointsX[6], Events.MapPointsY[6]);
                Chaser.ExitPoint = new GridPoint(Events.MapPointsX[7], Events.MapPointsY[7]);
                labelCell = new GridPoint(Events.MapPointsX[8], Events.MapPointsY[8]);
                int upperColumn = upperBound.X / 24;
                int lowerColumn = lowerBound.X / 24 + 2;
                ResourceReader reader = GameState.iqw(25);
                GameState.TileMap = new short[reader.ReadUInt()];
                for (int i = 0; i < GameState.TileMap.Length; i++)
                {
                    // Each value is read as sbyte and then cast to byte, so stored tiles run 0 to
                    // 255; for example -1 becomes 255.
                    GameState.TileMap[i] = (byte)reader.ReadSbyte();
                }
                // The new array has MapRows × (upperExtra + lowerExtra) more entries, one run of
                // extra tiles per row; MapColumns grows by the same sum and the player moves right
                // by lowerExtra × 24 pixels.
                short[] expanded = new short[GameState.TileMap.Length + (int)GameState.MapRows * ((int)upperExtra + (int)lowerExtra)];
                int position = 0;
                for (int j = 0; j < GameState.TileMap.Length; j++)
                {
                    expanded[position] = GameState.TileMap[j];
                    position++;
                    if (j % (int)GameState.MapColumns == upperColumn)
                    {
                        for (int k = 0; k < (int)upperExtra; k++)
                        {
                            expanded[position] = GameState.TileMap[j];
                            position++;
                        }
                    }
                    if (j % (int)GameState.MapColumns == lowerColumn)
                    {
                        for (int l = 0; l < (int)lowerExtra; l++)
                        {
                            expanded[position] = GameState.TileMap[j];
                            position++;
                        }
                    }
                }
                GameState.MapColumns += (short)(upperExtra + lowerExtra);
                GameState.TileMap = expanded;
                GameState.Entities.Clear();
                GameScreen.ScreenLimits.iqp((ResourceReader)null, GameState.MapId - 1, true);
                GameBootstrap.Connection.X += (int)lowerExtra * 24;
                // Places object 849 near upperBound, with its column chosen by
                // RandomUpTo(levelOffset - 2) and its row by RandomUpTo(3), in 24-pixel steps.
                GameState.iqq(849, upperBound.X + 12 + TrigMath.RandomUpTo(levelOffset - 2) * 24, upperBound.Y + 12 + TrigMath.RandomUpTo(3) * 24, -1);
            }
            catch (IOException)
            {
            }
        }

        /// <summary>
        /// Groups HunterCreature units by type: the first unit of each type gives its Team as
        /// GroupId to later units of that type. Sets VariantIndex to the third of the lifetime
        /// reached, capped at 2. Example: LifetimeMinutes 30 gives thirds of 600; ElapsedTime 1300
        /// gives 2, 500 gives 0. ElapsedTime -1 or RenderFlags 3 force 0.
        /// </summary>
        public void RefreshUnitStatus()
        {
            ObjectList groups = new ObjectList();
            int count = units.GetCount();
            for (int i = 0; i < count; i++)
            {
                CreatureUnit unit = (CreatureUnit)units.GetAt(i);
                UnitTypeData unitType = Events.hoe((int)unit.UnitType);
                if (unit is HunterCreature)
                {
                    bool found = false;
                    for (int j = 0; j < groups.GetCount(); j++)
                    {
                        GridPoint group = (GridPoint)groups.GetAt(j);
                        if (group.Z == unit.UnitType)
                        {
                            ((HunterCreature)unit).GroupId = group.X;
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        ((HunterCreature)unit).GroupId = unit.Team;
                        groups.Add(new GridPoint(unit.Team, 0, (int)unit.UnitType));
                    }
                }
                int stageLength = (int)unitType.LifetimeMinutes * 60 / 3;
                if (stageLength > 0)
                {
                    unit.VariantIndex = unit.ElapsedTime / stageLength;
                }
                if (unit.VariantIndex > 2)
                {
                    unit.VariantIndex = 2;
                }
                if (unit.ElapsedTime == -1 || unitType.RenderFlags == 3)
                {
                    unit.VariantIndex = 0;
                }
                GameScreen.Backdrop.HandleItemsChanged(units);
            }
        }

        /// <summary>
        /// Plants a seed in a slot on maps 24 and 53, using one of that seed from inventory.
        /// </summary>
        public void PlantSeed(int cityId, int slot, int seedId)
        {
            if (GameState.MapId != 24 && GameState.MapId != 53)
            {
                return;
            }
            Template template = Template.FindById(TownScreen.inventory, seedId);
            if (template != null)
            {
                TileOverlay cell = (TileOverlay)TownScreen.mapCells.GetAt(slot);
                // Makes the seed the cell's event, resets growth, icons and badge, fills BarFill
                // to 100, and writes Level 3 (state 4) into the tile map.
                cell.EventId = seedId;
                this.SetTileState(cell, 4);
                GameState.TileMap[cell.TileY * GameState.MapColumns + cell.TileX] = cell.Level;
                cell.Variant = 0;
                cell.HasRightIcon = false;
                cell.HasLeftIcon = false;
                cell.ShowBadge = false;
                cell.ElapsedTime = 0;
                cell.StartTick = 0L;
                cell.BarFill = 100;
                cell.CompletionPercent = 0;
                // One seed is used up; the inventory entry is removed when it reaches 0.
                template.Value--;
                if (template.Value <= 0)
                {
                    TownScreen.inventory.Remove(template);
                }
                // Schedules a notice 5 minutes before the growth time, using OffsetX as hours.
                // Example: OffsetX 2 gives 1 hour 55 minutes. The notice id is the seed id.
                TimeSpan delay = new TimeSpan((int)Events.hof((int)seedId).OffsetX, 0, 0) - new TimeSpan(0, 5, 0);
                NotificationService.GetInstance().Show(cell.EventId, delay, StringResources.otf(), Events.hof((int)seedId).Name + StringResources.GetString78() + StringTable.Text310);
                return;
            }
            // An unknown seed id only logs an error with the slot and seed id.
            Debug.LogError((object)(StringResources.rjx() + slot + StringResources.owa() + seedId));
        }

        /// <summary>
        /// Recomputes a cell's growth stage and Level and writes the Level into GameState.TileMap.
        /// Empty cells get state 2 (Level 1). Otherwise Variant = ElapsedTime / (OffsetX × 60 / 5),
        /// capped at 5. Example: OffsetX 10 gives stages of 120, so ElapsedTime 300 gives Variant
        /// 2.
        /// </summary>
        public void RefreshCell(int slot)
        {
            TileOverlay cell = (TileOverlay)TownScreen.mapCells.GetAt(slot);
            if (cell.EventId == -1)
            {
                this.SetTileState(cell, 2);
            }
            else
            {
                FrameSequence sequence = Events.hof((int)cell.EventId);
                int stageLength = sequence.OffsetX * 60 / 5;
                cell.Variant = cell.ElapsedTime / stageLength;
                if (cell.Variant >= 5)
                {
                    cell.Variant = 5;
                }
                // The event is dropped (and in the player's own city a clear is sent) when
                // ElapsedTime is negative, when LastIndex is set and ElapsedTime exceeds OffsetX ×
                // 60 by more than LastIndex × 60, when CompletionPercent is 100, or when Variant
                // is negative. Example: OffsetX 10 and LastIndex 30 expire from ElapsedTime 2401.
                if (cell.ElapsedTime < 0 || (sequence.LastIndex != -1 && cell.ElapsedTime - sequence.OffsetX * 60 > sequence.LastIndex * 60) || cell.CompletionPercent == 100 || cell.Variant < 0)
                {
                    cell.EventId = -1;
                    cell.CompletionPercent = 100;
                    cell.HasRightIcon = false;
                    cell.HasLeftIcon = false;
                    if (GameBootstrap.Connection.Team == activeCityId)
                    {
                        PacketSender3.GetInstance().SendIntTripleCode66(activeCityId, slot, -1);
                    }
                }
                // A selected cell uses state 3 (Level 2), an unselected one state 4 (Level 3).
                if (cell.IsSelected)
                {
                    this.SetTileState(cell, 3);
                }
                else
                {
                    this.SetTileState(cell, 4);
                }
            }
            GameState.TileMap[cell.TileY * GameState.MapColumns + cell.TileX] = cell.Level;
        }

        /// <summary>
        /// Shows the gain, adds it to stock through AddHarvest and, in the player's own city,
        /// empties the cell, sends the clear and refreshes it. With an amount above 0 and no
        /// Events.hod sequence for the event, nothing happens.
        /// </summary>
        public void HarvestCell(int slot, int amount)
        {
            TileOverlay cell = (TileOverlay)TownScreen.mapCells.GetAt(slot);
            if (amount > 0)
            {
                if (Events.hod((int)cell.EventId) == null)
                {
                    return;
                }
                GameScreen.AddEffectAt(amount, cell.TileX * GameState.TileSize + 11, cell.TileY * GameState.TileSize, -1, (int)cell.EventId, -1);
            }
            TownScreen.AddHarvest(Events.hod((int)cell.EventId), amount);
            if (activeCityId == GameBootstrap.Connection.Team)
            {
                cell.EventId = -1;
                cell.CompletionPercent = 100;
                cell.HasRightIcon = false;
                cell.HasLeftIcon = false;
                PacketSender3.GetInstance().SendIntTripleCode66(activeCityId, slot, -1);
                this.RefreshCell(slot);
            }
        }

        /// <summary>
        /// Merges a harvest: sequences with UseAlternate go to bonusStock under Height; others go
        /// to shopGoods under Layer, with price and name taken from that Layer's sequence. An
        /// existing entry only has the amount added; otherwise a new template is created.
        /// </summary>
        public static void AddHarvest(FrameSequence sequence, int amount)
        {
            if (sequence.UseAlternate)
            {
                Template template = TownScreen.FindStockById((int)sequence.Height);
                if (template != null)
                {
                    template.Value += amount;
                    return;
                }
                template = new Template();
                template.Id = sequence.Height;
                template.Value = amount;
                template.Costs[0] = sequence.OffsetY;
                template.Description = sequence.Name;
                bonusStock.Add(template);
                return;
            }
            else
            {
                Template template2 = Template.FindById(shopGoods, (int)sequence.Layer);
                if (template2 != null)
                {
                    template2.Value += amount;
                    return;
                }
                template2 = new Template();
                template2.Id = sequence.Layer;
                template2.Value = amount;
                template2.Costs[0] = Events.hod((int)sequence.Layer).OffsetY;
                template2.Description = Events.hod((int)sequence.Layer).Name;
                shopGoods.Add(template2);
                return;
            }
        }

        /// <summary>
        /// Merges unit produce into shopGoods under the type's Rarity. A new entry gets Damage as
        /// its price and then FillTemplateInfo, which may overwrite Description and Costs[0]
        /// according to the id range.
        /// </summary>
        public static void AddUnitProduct(UnitTypeData unitType, int amount)
        {
            Template template = Template.FindById(shopGoods, unitType.Rarity);
            if (template != null)
            {
                template.Value += amount;
                return;
            }
            template = new Template();
            template.Id = unitType.Rarity;
            template.Value = amount;
            template.Description = unitType.Texture;
            template.Costs[0] = unitType.Damage;
            TownScreen.FillTemplateInfo(template);
            shopGoods.Add(template);
        }

        /// <summary>
        /// Ignored for non-positive amounts or unknown units. Adds the produce, shows the amount
        /// above the type's marker on its panel, and schedules a notice with id UnitType + 100,
        /// using LifetimeMinutes as the TimeSpan hours.
        /// </summary>
        public void CollectUnitReward(int unitId, int amount)
        {
            CreatureUnit unit = TownScreen.FindUnitById(unitId);
            if (amount <= 0 || unit == null)
            {
                return;
            }
            UnitTypeData unitType = Events.hoe((int)unit.UnitType);
            TownScreen.AddUnitProduct(unitType, amount);
            if (ItemCatalog.gde(unitType.PrimaryTarget) != null)
            {
                GridPoint marker = null;
                if (unitType.RenderFlags == 1)
                {
                    marker = TownScreen.FindMarker(leftPanel, (int)unit.UnitType);
                }
                else if (unitType.RenderFlags == 2)
                {
                    marker = TownScreen.FindMarker(rightPanel, (int)unit.UnitType);
                }
                if (marker != null)
                {
                    GameScreen.AddEffectWithSprite(amount, marker.X, marker.Y - 25, -1, ItemCatalog.gde(unitType.PrimaryTarget).Image, -1);
                }
                NotificationService.GetInstance().Show((int)(unit.UnitType + 100), new TimeSpan(unitType.LifetimeMinutes, 0, 0), StringResources.otf(), StringTable.Text311 + StringResources.GetString78() + unitType.Texture);
            }
        }

        /// <summary>
        /// Returns the first marker whose Z equals the unit type, or null.
        /// </summary>
        public static GridPoint FindMarker(ObjectList markers, int unitType)
        {
            int count = markers.GetCount();
            for (int j = 0; j < count; j++)
            {
                GridPoint marker = (GridPoint)markers.GetAt(j);
                if (marker.Z == unitType)
                {
                    return marker;
                }
            }
            return null;
        }

        /// <summary>
        /// Applies messages only for the city on screen: syncs three stats and shows the text.
        /// </summary>
        public void OnCityMessage(int cityId, int code, sbyte kind, string text, int stat1, int stat2, int stat3)
        {
            if (cityId != activeCityId)
            {
                return;
            }
            GameBootstrap.Connection.SyncStats(stat1, stat2, stat3);
            GameScreen.OpenDialog(text);
        }

        /// <summary>
        /// Stores the rebuild choice that the next LoadCity reads, then sends the two requests.
        /// </summary>
        public void RequestCity(int cityId, bool rebuild)
        {
            rebuildOnLoad = rebuild;
            PacketSender3.GetInstance().SendIntCode69(cityId);
            PacketSender3.GetInstance().SendCode70();
        }

        /// <summary>
        /// Builds the sale confirmation showing price × amount. The price is OffsetY of the
        /// Events.hod sequence; if that lookup throws, it falls back to the item definition's Cols,
        /// then to the goods template's Costs[0]. Example: amount 4 at price 15 shows 60. Text284
        /// loses its last character before the amount is appended.
        /// </summary>
        private void ConfirmSale(short itemId, int amount)
        {
            try
            {
                GameScreen.OpenDialogWith(StringTable.Text284.Remove(StringTable.Text284.Length - 1) + StringResources.GetString78() + amount + StringResources.GetString78() + Events.hod((int)itemId).Name + StringResources.GetString78() + StringTable.Text575 + StringResources.GetString78() + Events.hod((int)itemId).OffsetY * amount + StringResources.GetString78() + StringTable.Text028, new SellAction(itemId, amount));
            }
            catch
            {
                for (int i = 0; i < Events.hnx.GetCount(); i++)
                {
                    Item item = (Item)Events.hnx.GetAt(i);
                    if (item.Level == itemId)
                    {
                        GameScreen.OpenDialogWith(StringTable.Text284.Remove(StringTable.Text284.Length - 1) + StringResources.GetString78() + amount + StringResources.GetString78() + item.Name + StringResources.GetString78() + StringTable.Text575 + StringResources.GetString78() + item.Cols * amount + StringResources.GetString78() + StringTable.Text028, new SellAction(itemId, amount));
                        return;
                    }
                }
                for (int i = 0; i < shopGoods.GetCount(); i++)
                {
                    Template template = (Template)shopGoods.GetAt(i);
                    if (template.Id == itemId)
                    {
                        Debug.LogError((object)((Template)shopGoods.GetAt(i)).Costs[0]);
                        GameScreen.OpenDialogWith(StringTable.Text284.Remove(StringTable.Text284.Length - 1) + StringResources.GetString78() + amount + StringResources.GetString78() + template.Name + StringResources.GetString78() + StringTable.Text575 + StringResources.GetString78() + template.Costs[0] * amount + StringResources.GetString78() + StringTable.Text028, new SellAction(itemId, amount));
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Offers the two prices from Stats[0] and Stats[1]; the buttons send SendTimedRequest with
        /// 1 or 2.
        /// </summary>
        protected void ShowUnitPurchase(UnitTypeData unitType)
        {
            GameScreen.ShowChoice(unitType.Stats[0], unitType.Stats[1], new BuyWithCoinsAction(unitType), new BuyWithGoldAction(unitType), null, -1, unitType.Texture, StringResources.GetString5());
        }

        /// <summary>
        /// Opens the HUD with four tabs: seeds (plus buyable unit types on MapId 25, after the
        /// seeds), tile recipes, stock for sale, and owned items (inventory then storage). Each
        /// entry keeps its index in its tab list; UnitEntry, StorageEntry and BonusStockEntry
        /// subtract the count of entries in front of them before comparing with Hud.dko.
        /// </summary>
        public void BuildEntries()
        {
            ObjectList seeds = new ObjectList();
            for (int i = 0; i < Events.hnt.Length; i++)
            {
                int index = i;
                seeds.Add(new SeedEntry(StringTable.Text062, new OpenBuildAction(Events.hnt[index].Layer), index));
            }
            if (GameState.MapId == 25)
            {
                int count = Events.hnw.GetCount();
                for (int k = 0; k < count; k++)
                {
                    UnitTypeData unitType = (UnitTypeData)Events.hnw.GetAt(k);
                    int index = k;
                    seeds.Add(new UnitEntry(StringTable.Text062, new UnitPurchaseAction(this, unitType, index), unitType, index));
                }
            }
            ObjectList owned = new ObjectList();
            int ownedCount = inventory.GetCount();
            for (int j = 0; j < ownedCount; j++)
            {
                int index = j;
                owned.Add(new InventoryEntry(StringResources.GetString5(), new EmptyAction(), index));
            }
            int storedCount = storage.GetCount();
            for (int j = 0; j < storedCount; j++)
            {
                int index = j;
                owned.Add(new StorageEntry(StringResources.GetString5(), new EmptyAction(), index));
            }
            Gameplay.Hud.dnv().Show();
            Gameplay.Hud.dlc = true;
            Gameplay.Hud.dnv().dnx(new string[]
            {
                StringTable.Text152,
                StringTable.Text153,
                StringTable.Text110,
                StringTable.Text156
            }, new ObjectList[]
            {
                seeds,
                this.BuildTileEntries(),
                this.BuildStockEntries(),
                owned
            }, (ObjectList)null, (sbyte[])null);
            if (GameScreen.IsSoundOn && !IntroScreen.Skipping)
            {
                GameScreen.Tutorial = new IntroScreen();
                GameScreen.Tutorial.StartScene((BaseScreen)Gameplay.Hud.djt);
            }
        }

        /// <summary>
        /// Items with IsRotated and any price (RowCount or Cols above 0) become recipe entries.
        /// </summary>
        public ObjectList BuildTileEntries()
        {
            ObjectList entries = new ObjectList();
            int count = Events.hnx.GetCount();
            for (int i = 0; i < count; i++)
            {
                Item item = (Item)Events.hnx.GetAt(i);
                if (item.IsRotated)
                {
                    if (item.RowCount > 0 || item.Cols > 0)
                    {
                        int index = i;
                        entries.Add(new RecipeEntry(StringTable.Text042, new OpenRecipeAction(this, item), item, index));
                    }
                }
            }
            return entries;
        }

        /// <summary>
        /// Goods entries first, then bonus entries; BonusStockEntry relies on this order for its
        /// index offset.
        /// </summary>
        public ObjectList BuildStockEntries()
        {
            ObjectList entries = new ObjectList();
            int goodsCount = shopGoods.GetCount();
            for (int i = 0; i < goodsCount; i++)
            {
                int index = i;
                Template template = (Template)shopGoods.GetAt(index);
                entries.Add(new ShopGoodsEntry(StringTable.Text137, new SellPrompt(this, template), template, index));
            }
            int bonusCount = bonusStock.GetCount();
            for (int i = 0; i < bonusCount; i++)
            {
                int index = i;
                Template template = (Template)bonusStock.GetAt(index);
                Item item = FindItemDef(template.Id);
                entries.Add(new BonusStockEntry(StringTable.Text137, new SellBonusPrompt(this, item), item, index, template));
            }
            return entries;
        }

        /// <summary>
        /// Only in the player's own city and outside battle; opens the stock and owned tabs.
        /// </summary>
        public void ShowStockPanel()
        {
            if (TownScreen.isBattleMode)
            {
                return;
            }
            if (GameBootstrap.Connection.Team != TownScreen.activeCityId)
            {
                GameScreen.OpenDialog(StringTable.Text155);
                return;
            }
            ObjectList owned = new ObjectList();
            int ownedCount = TownScreen.inventory.GetCount();
            for (int i = 0; i < ownedCount; i++)
            {
                int index = i;
                owned.Add(new InventoryEntry(StringResources.GetString5(), new EmptyAction(), index));
            }
            int storedCount = TownScreen.storage.GetCount();
            for (int i = 0; i < storedCount; i++)
            {
                int index = i;
                owned.Add(new StorageEntry(StringResources.GetString5(), new EmptyAction(), index));
            }
            Gameplay.Hud.dnv().Show();
            int total = 0;
            int goodsCount = TownScreen.shopGoods.GetCount();
            for (int i = 0; i < goodsCount; i++)
            {
                Template template = (Template)TownScreen.shopGoods.GetAt(i);
                total += template.Value;
            }
            int bonusCount = TownScreen.bonusStock.GetCount();
            for (int i = 0; i < bonusCount; i++)
            {
                Template template2 = (Template)TownScreen.bonusStock.GetAt(i);
                total += template2.Value;
            }
            Gameplay.Hud.dnv().dnx(new string[]
            {
                StringTable.Text110,
                StringTable.Text156
            }, new ObjectList[]
            {
                this.BuildStockEntries(),
                owned
            }, (ObjectList)null, (sbyte[])null);
            Gameplay.Hud.dlc = true;
            Gameplay.Hud.dnv().dob();
        }

        /// <summary>
        /// Case 1 begins a build at pendingSlot; case 10 advances the care round like OnPointer 27
        /// but without wrapping unitCursor; case 13 picks between two requests by
        /// resourceState.dqp.
        /// </summary>
        public override void OnKeyUp(int key)
        {
            switch (key)
            {
                case 1:
                    this.BeginAction((sbyte)1, pendingSlot, pendingItemId);
                    return;
                case 10:
                    isWaveActive = true;
                    for (int i = unitCursor; i < units.GetCount(); i++)
                    {
                        CreatureUnit unit = (CreatureUnit)units.GetAt(i);
                        if (this.FocusUnitNeed(unit))
                        {
                            return;
                        }
                        unitCursor++;
                    }
                    this.OnPointer(29, -1);
                    GameScreen.ShowDialogCode(StringTable.Text353, 5);
                    break;
                case 11:
                    PacketSender3.GetInstance().SendOptionalPairCode90(0, 0);
                    break;
                case 12:
                    PacketSender3.GetInstance().NoOpMarkerW();
                    break;
                case 13:
                    if (TownScreen.resourceState.dqp > 0)
                    {
                        PacketSender3.GetInstance().NoOpMarkerS(0);
                        break;
                    }
                    PacketSender3.GetInstance().NoOpMarkerR(0);
                    break;
                case 14:
                    PacketSender3.GetInstance().NoOpMarkerV();
                    break;
            }
        }

        /// <summary>
        /// Turns on drag selection, so the cells touched next are queued in batchQueue. slot
        /// becomes previousSlot: 0 for batch jobs, an inventory index for planting. ItemUp gets a
        /// Text248 command with id 5, and the camera stops auto-centring.
        /// </summary>
        private void StartBatch(int slot)
        {
            selectedSlot = 0;
            ItemUp = new DrawCommand(StringTable.Text248, 5);
            ItemLeft = null;
            CameraViewport.SkipAutoCenter = true;
            ItemDown = null;
            isDragging = true;
            previousSlot = slot;
        }

        /// <summary>
        /// Lists the inventory with counts; choosing an entry starts planting selection through
        /// SelectSlotAction.
        /// </summary>
        private void ShowInventoryMenu()
        {
            ObjectList list = new ObjectList();
            int count = inventory.GetCount();
            for (int i = 0; i < count; i++)
            {
                int index = i;
                Template template = (Template)inventory.GetAt(index);
                list.Add(new InventoryItemCommand(template.Description + StringResources.ovt() + template.Value + StringResources.ovu(), new SelectSlotAction(index), template));
            }
            int offset = BaseScreen.Padding + 10;
            ItemMenu.GetInstance().Open(list, GameScreen.CenterX, GameScreen.ScreenHeight - offset - 10, offset, offset);
        }

        /// <summary>
        /// Dispatches screen commands; case 5 is the general reset used after most flows.
        /// </summary>
        public override void OnCommand(int command)
        {
            switch (command)
            {
                case 0:
                    HandleTap();
                    return;
                case 1:
                    // The main menu is blocked while a guard chases the player in another city on
                    // maps 24 or 53.
                    if (Guard.IsChasing && (GameState.MapId == 24 || GameState.MapId == 53) && activeCityId != GameBootstrap.Connection.Team)
                    {
                        return;
                    }
                    ScrollableListMenu.GetInstance().Open(this.menuCommands);
                    return;
                case 2:
                    ShowUnitItemMenu();
                    return;
                case 3:
                    ShowPurchaseMenu();
                    return;
                // Full reset of the side buttons, drag selection, batch flags, care round, badges,
                // main menu, selection and queued actions, followed by a hover update.
                case 5:
                    ItemUp = null;
                    ItemDown = null;
                    ItemLeft = null;
                    isDragging = false;
                    CameraViewport.SkipAutoCenter = false;
                    isBatchMode = false;
                    batchBuild = false;
                    batchUpgrade = false;
                    isWaveActive = false;
                    batchCollect = false;
                    batchQueue.Clear();
                    for (int i = 0; i < mapCells.GetCount(); i++)
                    {
                        ((TileOverlay)mapCells.GetAt(i)).ShowBadge = false;
                    }
                    TownScreen.selectedSlot = -1;
                    TownScreen.previousSlot = -1;
                    TownScreen.isSelecting = false;
                    this.menuCommands = new ObjectList();
                    this.BuildMenuItems();
                    GameState.inh = null;
                    this.queuedActions.Clear();
                    this.UpdateHover();
                    break;
                // Cases 51 and 52 send the same requests as OnPointer 1 and 2 but leave
                // lastTickTime unchanged.
                case 51:
                    PacketSender3.GetInstance().SendIntPairCode60(activeCityId, 1);
                    RequestCity(activeCityId, true);
                    break;
                case 52:
                    PacketSender3.GetInstance().SendIntPairCode60(activeCityId, 2);
                    RequestCity(activeCityId, true);
                    break;
                // Begins a clear with slot -1 so that EndAction applies the clear effect.
                case 53:
                    this.BeginAction((sbyte)0, -1, TownScreen.pendingItemId);
                    GameScreen.CloseOverlays();
                    break;
                case 54:
                    ExitBattle();
                    break;
            }
        }

        /// <summary>
        /// Checks needs in a fixed order: StatusIcons[1] (cure), StatusIcons[0] (treat), CanPursue
        /// (feed), then health below 80 when a category-6 item is stored (heal). The first match
        /// selects the unit, moves the camera to it, sets ItemDown to the matching action and the
        /// up and left buttons to upgradeButton (29) and demolishButton (28), and returns true.
        /// </summary>
        private bool FocusUnitNeed(CreatureUnit unit)
        {
            if (unit.StatusIcons[1])
            {
                GameState.inh = unit;
                CameraViewport.GetShared().BeginDrag((float)(unit.X * Main.hdtype), (float)(unit.Y * Main.hdtype));
                CameraViewport.SkipAutoCenter = true;
                this.ItemDown = new DrawCommand(StringTable.Text326, new CureAction(unit));
                ItemUp = upgradeButton;
                ItemLeft = demolishButton;
                return true;
            }
            if (unit.StatusIcons[0])
            {
                GameState.inh = unit;
                CameraViewport.GetShared().BeginDrag((float)(unit.X * Main.hdtype), (float)(unit.Y * Main.hdtype));
                CameraViewport.SkipAutoCenter = true;
                this.ItemDown = new DrawCommand(StringTable.Text327, new TreatAction(unit));
                ItemUp = upgradeButton;
                ItemLeft = demolishButton;
                return true;
            }
            if (unit.CanPursue)
            {
                GameState.inh = unit;
                CameraViewport.GetShared().BeginDrag((float)unit.X, (float)unit.Y);
                CameraViewport.SkipAutoCenter = true;
                this.ItemDown = new DrawCommand(StringTable.Text136, new FeedUnitAction(unit));
                ItemUp = upgradeButton;
                ItemLeft = demolishButton;
                return true;
            }
            Item[] healers = GetItemsByCategory((sbyte)6);
            // Equivalent to HealthPercent below 80: 79 qualifies, 80 does not. With no healer
            // stored, a Text361 notice floats and the unit is passed over.
            if (unit.HealthPercent < 100 && unit.HealthPercent + 20 < 100)
            {
                if (healers.Length != 0)
                {
                    GameState.inh = unit;
                    CameraViewport.GetShared().BeginDrag((float)(unit.X * Main.hdtype), (float)(unit.Y * Main.hdtype));
                    CameraViewport.SkipAutoCenter = true;
                    this.ItemDown = new DrawCommand(StringTable.Text332, new HealUnitAction(unit));
                    ItemUp = upgradeButton;
                    ItemLeft = demolishButton;
                    return true;
                }
                GameScreen.AddTextEffect(StringTable.Text361, (int)CameraViewport.GetShared().ViewX + GameScreen.ScreenWidth / 2, (int)CameraViewport.GetShared().ViewY + GameScreen.ViewHeight / 2, -1, 0, GameScreen.Effects.GetCount() * 10);
            }
            return false;
        }

        /// <summary>
        /// On maps 24 and 53, removes the overlay and shows Text157 with a button carrying command
        /// id 8.
        /// </summary>
        public void ConfirmLeave(int code)
        {
            if (GameState.MapId == 24 || GameState.MapId == 53)
            {
                GameScreen.OverlayScreen = null;
                GameScreen.MessageBox.Open(StringTable.Text157, new DrawCommand(StringTable.Text025, 8, (Controller)this));
            }
        }

        /// <summary>
        /// Sends the item for the unit only when storage holds that id.
        /// </summary>
        public bool UseStorageItem(short itemId, int unitId)
        {
            if (Template.FindById(TownScreen.storage, (int)itemId) == null)
            {
                return false;
            }
            PacketSender3.GetInstance().SendIntTripleCode65(activeCityId, unitId, (int)itemId);
            return false;
        }

        /// <summary>
        /// Lists stored items of the given category whose Tier equals tier or 101. Picking one sets
        /// Chaser.TargetId for tier 2 and Guard.TargetId for any other tier; ResetSelection and
        /// ExitBattle clear both.
        /// </summary>
        public void ShowTargetMenu(sbyte tier, sbyte category)
        {
            ObjectList list = new ObjectList();
            int count = storage.GetCount();
            for (int i = 0; i < count; i++)
            {
                Template template = (Template)storage.GetAt(i);
                Item item = FindItemDef(template.Id);
                if ((item.Tier == tier || item.Tier == 101) && item.Category == category)
                {
                    list.Add(new TargetCommand(item.Name + StringResources.ovt() + template.Value + StringResources.ovu(), new SetTargetAction(tier, template), item));
                }
            }
            int offset = BaseScreen.Padding + 10;
            ItemMenu.GetInstance().Open(list, GameScreen.CenterX, GameScreen.ScreenHeight - GameState.TileSize - 10, offset, offset);
        }

        /// <summary>
        /// In another city while being chased, shows Text268 at the marker and, with Guard.Level
        /// above 0, defers the collect request to ExitBattle. In every other case SendIntPairCode54
        /// is sent at once.
        /// </summary>
        private void CollectFromUnit(CreatureUnit unit, GridPoint marker)
        {
            if (Guard.IsChasing && GameBootstrap.Connection.Team != activeCityId)
            {
                GameScreen.AddTextEffect(StringTable.Text268, marker.X, marker.Y - 25, -1, 1, -1);
                if (Guard.Level > 0)
                {
                    deferredActions.Add(new CollectAction(unit));
                    return;
                }
                PacketSender3.GetInstance().SendIntPairCode54(activeCityId, unit.Team);
                return;
            }
            else
            {
                PacketSender3.GetInstance().SendIntPairCode54(activeCityId, unit.Team);
                return;
            }
        }

        /// <summary>
        /// Collects the rewards of every unit of the marker's type. Does nothing in battle without
        /// deploy, in a foreign city outside battle, or for an index out of range. A visit with an
        /// active guard starts the chase, and the deferred list is created before CollectFromUnit
        /// may add to it.
        /// </summary>
        public void CollectMarker(int renderFlags, int markerIndex, ObjectList markers)
        {
            if (isBattleMode && !isBattleDeploy)
            {
                return;
            }
            if (!TownScreen.isBattleMode && GameBootstrap.Connection.Team != activeCityId)
            {
                return;
            }
            if (markerIndex < 0 || markerIndex >= markers.GetCount())
            {
                return;
            }
            if (GameBootstrap.Connection.Team != activeCityId && Guard.Level > 0)
            {
                Guard.IsChasing = true;
            }
            if (Guard.IsChasing && deferredActions == null)
            {
                deferredActions = new ObjectList();
            }
            GridPoint marker = (GridPoint)markers.GetAt(markerIndex);
            int count = units.GetCount();
            for (int i = 0; i < count; i++)
            {
                CreatureUnit unit = (CreatureUnit)units.GetAt(i);
                UnitTypeData unitType = Events.hoe((int)unit.UnitType);
                // Reward is set to 0 locally before sending, so each unit is collected once; the
                // marker label is removed using the -50 or -51 id that PlaceUnitMarkers gave it.
                if (unit.Reward > 0 && marker.Z == unit.UnitType)
                {
                    unit.Reward = 0;
                    if (renderFlags == 1 && unitType.RenderFlags == renderFlags)
                    {
                        this.CollectFromUnit(unit, Wanderer2.Center);
                        TownScreen.RemovePendingItem(-50);
                    }
                    if (renderFlags == 2 && unitType.RenderFlags == renderFlags)
                    {
                        this.CollectFromUnit(unit, Chaser.ExitPoint);
                        TownScreen.RemovePendingItem(-51);
                    }
                }
            }
        }

        /// <summary>
        /// Sets coins, shows the gain, and subtracts amount from the goods entry or, when there is
        /// none, from the bonus entry; an entry that reaches exactly 0 is removed. If the stock HUD
        /// is the current scene, its lists are rebuilt for the map.
        /// </summary>
        public void OnItemSold(int gain, int coins, short itemId, int amount)
        {
            GameBootstrap.Connection.Stats[0] = coins;
            Gameplay.Hud.dlb = true;
            GameScreen.OpenDialog(StringTable.Text159 + gain + StringTable.Text028);
            Template template = Template.FindById(TownScreen.shopGoods, (int)itemId);
            if (template == null)
            {
                template = Template.FindById(TownScreen.bonusStock, (int)itemId);
                template.Value -= amount;
                if (template.Value == 0)
                {
                    TownScreen.bonusStock.Remove(template);
                }
            }
            else
            {
                template.Value -= amount;
                if (template.Value == 0)
                {
                    TownScreen.shopGoods.Remove(template);
                }
            }
            if ((object)GameScreen.CurrentScene == Gameplay.Hud.dnv())
            {
                Gameplay.Hud.dnv().OnListsChanged();
                if (GameState.MapId == 25)
                {
                    this.BuildEntries();
                    Gameplay.Hud.dnv().doj(2);
                }
                else
                {
                    this.ShowStockPanel();
                }
            }
            GameScreen.CloseOverlays();
            AudioManager.TriggerChannel(3);
        }

        /// <summary>
        /// Floats the new gold minus the current Stats[1], removes the unit from both lists, stores
        /// the new gold, then closes and reopens trade to rebuild the list.
        /// </summary>
        public void OnUnitRemoved(int cityId, int unitId, int gold)
        {
            CreatureUnit unit = TownScreen.FindUnitById(unitId);
            if (unit != null)
            {
                GameScreen.AddEffect(gold - GameBootstrap.Connection.Stats[1], unit.X, unit.Y - 30, -1, -1, -1, -1);
                GameState.inh = null;
                TownScreen.units.Remove(unit);
                GameState.imz.Remove(unit);
                AudioManager.TriggerChannel(3);
            }
            GameBootstrap.Connection.Stats[1] = gold;
            new CloseTradeAction().Execute();
            new OpenTradeAction().Execute();
        }

        /// <summary>
        /// The confirm button sends SendIntSByteCode53 with the active city and code.
        /// </summary>
        public void ShowConfirm(sbyte code, string text)
        {
            GameScreen.OpenDialogWith(text, new CityAction(code));
        }

        /// <summary>
        /// Leaves battle, runs the deferred actions in order, clears both target ids and sends
        /// SendLocation(25, 0).
        /// </summary>
        public void ExitBattle()
        {
            TownScreen.isBattleMode = (TownScreen.isBattleDeploy = false);
            if (this.deferredActions != null)
            {
                for (int i = 0; i < this.deferredActions.GetCount(); i++)
                {
                    ((IResettable)this.deferredActions.GetAt(i)).Execute();
                }
            }
            Chaser.TargetId = -1;
            Guard.TargetId = -1;
            this.deferredActions = null;
            this.ItemLeft = null;
            NetworkSender.GetInstance().SendLocation(25, 0);
        }

        public void OnEnterFrame()
        {
        }

        /// <summary>
        /// Drops the deferred actions before ExitBattle, so none of them are sent.
        /// </summary>
        public void ClearPending()
        {
            this.deferredActions = null;
            this.ExitBattle();
        }

        /// <summary>
        /// Units are identified by their Team value; returns the first match or null.
        /// </summary>
        public static CreatureUnit FindUnitById(int unitId)
        {
            int count = TownScreen.units.GetCount();
            for (int i = 0; i < count; i++)
            {
                CreatureUnit unit = (CreatureUnit)TownScreen.units.GetAt(i);
                if (unit.Team == unitId)
                {
                    return unit;
                }
            }
            return null;
        }

        /// <summary>
        /// In battle this only acts during deploy; in a foreign city outside battle it does
        /// nothing.
        /// </summary>
        public void ShowCostMenu()
        {
            if (TownScreen.isBattleMode)
            {
                if (!TownScreen.isBattleDeploy)
                {
                    return;
                }
                // In deploy with dqm above 0, sends the marker request, shows the wait box and
                // removes the entity with id -2.
                if (TownScreen.resourceState.dqm > 0)
                {
                    PacketSender3.GetInstance().NoOpMarkerW();
                    GameScreen.OpenWaitBox();
                    TownScreen.RemovePendingItem(-2);
                    return;
                }
            }
            else
            {
                if (GameBootstrap.Connection.Team != activeCityId)
                {
                    return;
                }
                ObjectList list = new ObjectList();
                // The own-city menu includes the dqm entry only when dqm is above 0; the second
                // entry's label and icon depend on dqp.
                if (TownScreen.resourceState.dqm > 0)
                {
                    list.Add(new CostCommand(StringTable.ExtraText7 + StringResources.ovt() + TownScreen.resourceState.dqm + StringResources.ovu(), 12, 62));
                }
                list.Add(new CostCommand((TownScreen.resourceState.dqp > 0) ? StringTable.Text406 : StringTable.Text407, 13, (TownScreen.resourceState.dqp > 0) ? 64 : 63));
                list.Add(new CostCommand(StringTable.Text230, 14, 61));
                this.ShowMenu(list);
            }
        }

        /// <summary>
        /// Opens the item menu at the shared bottom-centre placement.
        /// </summary>
        public void ShowMenu(ObjectList list)
        {
            int offset = BaseScreen.Padding + 10;
            ItemMenu.GetInstance().Open(list, GameScreen.CenterX, GameScreen.ScreenHeight - offset - 10, offset, offset);
        }

        /// <summary>
        /// Lists recipes from Events.hny. With levelId above 0, a second tab, a timer button and
        /// extra HUD setup are added; otherwise only the recipe tab is shown.
        /// </summary>
        public void ShowInventoryList()
        {
            ObjectList recipes = new ObjectList();
            int count = Events.hny.GetCount();
            for (int i = 0; i < count; i++)
            {
                ObjectData recipe = (ObjectData)Events.hny.GetAt(i);
                int index = i;
                recipes.Add(new RecipeCommand(StringTable.ExtraText8, new CheckRecipeAction(recipe), index, recipe));
            }
            ObjectList buttons = new ObjectList();
            if (levelId > 0)
            {
                buttons.Add(null);
                DrawCommand timer = new TimerButtonCommand((remainingSeconds == 0) ? StringTable.ExtraText5 : StringTable.Text405, 22, this);
                buttons.Add(timer);
            }
            Gameplay.Hud.dnv().Show();
            Gameplay.Hud.dlc = true;
            if (levelId > 0)
            {
                Gameplay.Hud.dnv().dnx(new string[]
                {
                    StringTable.ExtraText8,
                    StringTable.Text409
                }, new ObjectList[]
                {
                    recipes,
                    null
                }, buttons, (sbyte[])null);
                Gameplay.Hud.dnv().dnx(new DrawCommand(StringTable.Text215, 23, (Controller)this), 1);
                Gameplay.Hud.dkg = 1;
                Gameplay.Hud.dnv().doj(0);
                Gameplay.Hud.dnv().dob();
                Gameplay.Hud.dnv().dok();
                return;
            }
            Gameplay.Hud.dnv().dnx(new string[]
            {
                StringTable.ExtraText8
            }, new ObjectList[]
            {
                recipes
            }, (ObjectList)null, (sbyte[])null);
        }

        /// <summary>
        /// Plays one effect per resourceState offset pair (dqt, dqu), floats the amount over the
        /// player, sets dqm to 0 and merges the amount into bonusStock.
        /// </summary>
        public void OnBonusCollected(short itemId, short amount)
        {
            int count = TownScreen.resourceState.dqt.Length;
            for (int i = 0; i < count; i++)
            {
                GameScreen.AddEffect(0, TownScreen.resourceState.X + TownScreen.resourceState.dqt[i], TownScreen.resourceState.Y - 45 + TownScreen.resourceState.dqu[i], -1, 0, (int)TownScreen.resourceState.dql, -1);
            }
            GameScreen.AddEffect((int)amount, GameBootstrap.Connection.X, GameBootstrap.Connection.Y - GameBootstrap.Connection.PosX, -1, 10, -1, -1);
            TownScreen.resourceState.dqm = 0;
            Template template = TownScreen.FindStockById(itemId);
            if (template != null)
            {
                template.Value += amount;
            }
            else
            {
                template = new Template();
                template.Id = itemId;
                template.Value = amount;
                TownScreen.bonusStock.Add(template);
            }
            GameScreen.CloseOverlays();
        }

        /// <summary>
        /// Linear search of bonusStock by Id; null when absent.
        /// </summary>
        public static Template FindStockById(int id)
        {
            int count = TownScreen.bonusStock.GetCount();
            for (int i = 0; i < count; i++)
            {
                Template template = (Template)TownScreen.bonusStock.GetAt(i);
                if (template.Id == id)
                {
                    return template;
                }
            }
            return null;
        }

        /// <summary>
        /// Linear search of shopGoods by Id; null when absent.
        /// </summary>
        public static Template FindShopById(int id)
        {
            int count = TownScreen.shopGoods.GetCount();
            for (int i = 0; i < count; i++)
            {
                Template template = (Template)TownScreen.shopGoods.GetAt(i);
                if (template.Id == id)
                {
                    return template;
                }
            }
            return null;
        }

        /// <summary>
        /// Ids 16, 19 and 34 match OnPointer cases.
        /// </summary>
        public void ShowPauseMenu()
        {
            ObjectList list = new ObjectList();
            list.Add(new DrawCommand(StringTable.Text334, 16, (Controller)this));
            list.Add(new DrawCommand(StringTable.Text337, 19, (Controller)this));
            list.Add(new DrawCommand(StringTable.Text338, 34, (Controller)this));
            ScrollableListMenu.GetInstance().Open(list);
        }

        /// <summary>
        /// Removes only the first entity with Direction 9 whose drg equals objectId.
        /// </summary>
        public static void RemovePendingItem(int objectId)
        {
            int count = GameState.Entities.GetCount();
            for (int i = 0; i < count; i++)
            {
                MapObject mapObject = (MapObject)GameState.Entities.GetAt(i);
                if (mapObject.Direction == 9 && mapObject.drg == objectId)
                {
                    GameState.Entities.Remove(mapObject);
                    return;
                }
            }
        }

        /// <summary>
        /// Throws from the stored template on side 1, whatever unit is selected.
        /// </summary>
        private class UseStorageAction : IResettable
        {
            public UseStorageAction(TownScreen screen, Template template) : base()
            {
                this.screen = screen;
                this.template = template;
            }

            public void Execute()
            {
                this.screen.ThrowItems(this.template, 1);
            }

            private readonly TownScreen screen;

            private readonly Template template;
        }

        /// <summary>
        /// Setting tradeOffers to null makes DrawTradeList stop drawing rows.
        /// </summary>
        private class CloseTradeAction : IResettable
        {
            public CloseTradeAction()
            {
            }

            public void Execute()
            {
                TownScreen.GetInstance().tradeOffers = null;
                TownScreen.GetInstance().isTradeOpen = false;
            }
        }

        /// <summary>
        /// Opens the trade panel with a fresh list built from units and sets up its scrolling.
        /// </summary>
        public class OpenTradeAction : IResettable
        {
            public OpenTradeAction()
            {
            }

            public void Execute()
            {
                TownScreen.GetInstance().tradeOffers = new ObjectList();
                TownScreen.GetInstance().isTradeOpen = true;
                TownScreen.GetInstance().filteredOffers = new ObjectList();

                for (int i = 0; i < TownScreen.units.GetCount(); i++)
                {
                    CreatureUnit unit = TownScreen.FindUnitById(((CreatureUnit)TownScreen.units.GetAt(i)).Team);
                    TownScreen.GetInstance().tradeOffers.Add(unit);
                }
                ObjectList offers = TownScreen.GetInstance().tradeOffers;
                // Adjacent swaps across the whole list, repeated count - 1 times: a lower UnitType
                // moves first, and among equal types the lower ElapsedTime. Example: (type 2, 10),
                // (1, 50), (1, 20) ends as (1, 20), (1, 50), (2, 10).
                for (int i = 0; i <= offers.GetCount() - 2; i++)
                {
                    for (int j = 0; j <= offers.GetCount() - 2; j++)
                    {
                        CreatureUnit current = (CreatureUnit)offers.GetAt(j);
                        CreatureUnit next = (CreatureUnit)offers.GetAt(j + 1);
                        if (current.UnitType > next.UnitType)
                        {
                            offers.SetAt(current, j + 1);
                            offers.SetAt(next, j);
                        }
                        else if (current.UnitType == next.UnitType)
                        {
                            if (current.ElapsedTime > next.ElapsedTime)
                            {
                                offers.SetAt(current, j + 1);
                                offers.SetAt(next, j);
                            }
                        }
                        else if (current.ElapsedTime == next.ElapsedTime && current.StunStartSeconds > next.StunStartSeconds)
                        {
                            offers.SetAt(current, j + 1);
                            offers.SetAt(next, j);
                        }
                    }
                }
                // Sets up HUD scrolling for rows 55 pixels high, sized from the offer count.
                GameScreen.HudPanel.SetupAndLog(GameScreen.ScreenWidth / 2 - GameScreen.ScreenWidth / 4 + 11, GameScreen.ScreenHeight / 2 - GameScreen.ScreenHeight * 2 / 5 + Fonts.TitleFont.GetLineHeight() + 8 + 16 + 21 + 5, GameScreen.ScreenWidth / 2 - 22, 55, GameScreen.ScreenWidth / 2, 55 * offers.GetCount() * 2, Gameplay.Hud.djy, 55 * offers.GetCount(), offers.GetCount());
            }
        }

        public class TradeCommand : DrawCommand
        {
            public TradeCommand(string label, TownScreen.OpenTradeAction action) : base(label, action)
            {
            }
        }

        /// <summary>
        /// Menu entry that draws the item's own icon.
        /// </summary>
        private class ItemCommand : DrawCommand
        {
            public ItemCommand(string label, TownScreen.UseStorageAction action, Item item) : base(label, action)
            {
                this.item = item;
            }

            public override void Render(GuiPainter a, int x, int y)
            {
                this.item.Draw(a, x, y, 0, 3);
            }

            private readonly Item item;
        }

        /// <summary>
        /// Draws icon 65 through Events.hob.
        /// </summary>
        private class ExpandCommand : DrawCommand
        {
            public ExpandCommand(string label, int id) : base(label, id)
            {
            }

            public override void Render(GuiPainter a, int x, int y)
            {
                Events.hob(a, 65, x, y, 3);
            }
        }

        /// <summary>
        /// Reopens the inventory list through the singleton.
        /// </summary>
        private class OpenInventoryAction : IResettable
        {
            public void Execute()
            {
                TownScreen.GetInstance().OpenInventoryMenu();
            }
        }

        private class InventoryCommand : DrawCommand
        {
            public InventoryCommand(string label, IResettable action) : base(label, action)
            {
            }

            public override void Render(GuiPainter a, int x, int y)
            {
                TownScreen.fontSprites.DrawTileScaled(11, (float)x, (float)y, 0, 3, a);
            }
        }

        /// <summary>
        /// Plants later with an inventory index and slot fixed at creation.
        /// </summary>
        private class DeferredUseAction : IResettable
        {
            public DeferredUseAction(int inventoryIndex, int slot)
            {
                this.inventoryIndex = inventoryIndex;
                this.slot = slot;
            }

            public void Execute()
            {
                TownScreen.GetInstance().UseItemOnSlot(this.inventoryIndex, this.slot);
            }

            private int inventoryIndex;

            private int slot;
        }

        /// <summary>
        /// Draws the Events.hod sequence for the template's Id.
        /// </summary>
        private class ShopItemCommand : DrawCommand
        {
            public ShopItemCommand(string label, IResettable action, Template template) : base(label, action)
            {
                this.template = template;
            }

            public override void Render(GuiPainter a, int x, int y)
            {
                Events.hod((int)this.template.Id).Draw(a, 7, x, y, 3);
            }

            private Template template;
        }

        /// <summary>
        /// Resolves the slot from the cursor when it runs, not when it is created; past the last
        /// cell it does nothing.
        /// </summary>
        private class SlotItemAction : IResettable
        {
            public SlotItemAction(int inventoryIndex, TownScreen screen)
            {
                this.inventoryIndex = inventoryIndex;
                this.screen = screen;
            }

            public void Execute()
            {
                int slot = TownScreen.Instance.FindSlotAt(TownScreen.cursorCell.X, TownScreen.cursorCell.Y);
                if (slot >= TownScreen.mapCells.GetCount())
                {
                    return;
                }
                this.screen.UseItemOnSlot(this.inventoryIndex, slot);
            }

            private readonly TownScreen screen;

            private readonly int inventoryIndex;
        }

        /// <summary>
        /// Draws the sequence icon with count and description below it, positioned from ItemMenu
        /// height and Controller offsets.
        /// </summary>
        private class SlotItemCommand : DrawCommand
        {
            public SlotItemCommand(string label, TownScreen.SlotItemAction action, Template template) : base(label, action)
            {
                this.template = template;
            }

            public override void Render(GuiPainter a, int x, int y)
            {
                Events.hod((int)this.template.Id).Draw(a, 7, x, y - Controller.bpa / 2, 3);
                Fonts.FontRenderer.DrawText(a, StringResources.ovt() + this.template.Value + StringResources.ovu(), (float)x, (float)(y + ItemMenu.GetInstance().height / 2 - Controller.Lives - Controller.bpa * 2 + (Controller.Difficulty - 1) * 10), 2);
                Fonts.FontRenderer.DrawText(a, this.template.Description, (float)x, (float)(y + ItemMenu.GetInstance().height / 2 - Controller.Lives - Controller.bpa + (Controller.Difficulty - 1) * 10), 2);
            }

            private readonly Template template;
        }

        /// <summary>
        /// Entry that draws a fixed sprite.
        /// </summary>
        private class SpriteCommand : DrawCommand
        {
            public SpriteCommand(string label, IResettable action, TextureImage sprite) : base(label, action)
            {
                this.sprite = sprite;
            }

            public override void Render(GuiPainter a, int x, int y)
            {
                a.DrawImageAt(this.sprite, (float)x, (float)y, 3);
            }

            private TextureImage sprite;
        }

        /// <summary>
        /// Routes a command id to OnPointer with argument -1.
        /// </summary>
        private class PointerAction : IResettable
        {
            public PointerAction(int command)
            {
                this.command = command;
            }

            public void Execute()
            {
                ((Controller)TownScreen.GetInstance()).OnPointer(this.command, -1);
            }

            private int command;
        }

        /// <summary>
        /// Draws icon 65 through Events.hob, as ExpandCommand does.
        /// </summary>
        private class IconCommand : DrawCommand
        {
            public IconCommand(string label, int id) : base(label, id)
            {
            }

            public override void Render(GuiPainter a, int x, int y)
            {
                Events.hob(a, 65, x, y, 3);
            }
        }

        /// <summary>
        /// Begins a build with whatever pendingSlot and pendingItemId hold when it runs.
        /// </summary>
        private class BuildAction : IResettable
        {
            public void Execute()
            {
                TownScreen.GetInstance().BeginAction((sbyte)1, TownScreen.pendingSlot, TownScreen.pendingItemId);
            }
        }

        /// <summary>
        /// Defers ConfirmClear for a fixed cell.
        /// </summary>
        private class ClearCellAction : IResettable
        {
            public ClearCellAction(TileOverlay cell)
            {
                this.cell = cell;
            }

            public void Execute()
            {
                TownScreen.GetInstance().ConfirmClear(this.cell);
            }

            private TileOverlay cell;
        }

        /// <summary>
        /// Every constructor resets the menu's selected index to 0 and pendingItemId to -1, so
        /// building a cell menu discards the previous item choice.
        /// </summary>
        private class CellMenuCommand : DrawCommand
        {
            private int iconIndex;

            public CellMenuCommand(string label, IResettable action, int iconIndex) : base(label, action)
            {
                ItemMenu.GetInstance().selectedIndex = 0;
                this.iconIndex = iconIndex;
                TownScreen.pendingItemId = -1;
            }

            public CellMenuCommand(string label, int id, int iconIndex) : base(label, id)
            {
                ItemMenu.GetInstance().selectedIndex = 0;
                this.iconIndex = iconIndex;
                TownScreen.pendingItemId = -1;
            }

            public CellMenuCommand(string label, int id, Controller controller, int iconIndex) : base(label, id, controller)
            {
                ItemMenu.GetInstance().selectedIndex = 0;
                this.iconIndex = iconIndex;
                TownScreen.pendingItemId = -1;
            }

            /// <summary>
            /// The selected entry draws the next icon (index + 1) when its index is below 9. The
            /// cast throws when the selected menu item is not a CellMenuCommand, as with
            /// ToolCommand entries in the same menu, and the catch then draws the plain icon.
            /// </summary>
            public override void Render(GuiPainter a, int x, int y)
            {
                try
                {
                    if (((CellMenuCommand)ItemMenu.GetInstance().items.GetAt(ItemMenu.GetInstance().selectedIndex)).iconIndex == this.iconIndex && this.iconIndex < 9)
                    {
                        TownScreen.fontSprites.DrawTileScaled(this.iconIndex + 1, (float)x, (float)y, 0, 3, a);
                    }
                    else
                    {
                        TownScreen.fontSprites.DrawTileScaled(this.iconIndex, (float)x, (float)y, 0, 3, a);
                    }
                }
                catch
                {
                    TownScreen.fontSprites.DrawTileScaled(this.iconIndex, (float)x, (float)y, 0, 3, a);
                }
            }
        }

        /// <summary>
        /// For a growing cell (event set, Variant below 6) with storage present, applies the tools
        /// that its left and right icons call for.
        /// </summary>
        private class ApplyToolsAction : IResettable
        {
            private TileOverlay cell;

            public ApplyToolsAction(TileOverlay cell)
            {
                this.cell = cell;
            }

            public void Execute()
            {
                int slot = TownScreen.GetInstance().FindSlotAt(TownScreen.cursorCell.X, TownScreen.cursorCell.Y);
                if (this.cell.EventId != -1 && this.cell.Variant < 6 && slot < TownScreen.mapCells.GetCount() && TownScreen.storage.GetCount() > 0)
                {
                    if (this.cell.HasLeftIcon)
                    {
                        TownScreen.GetInstance().ApplyTool(this.cell, slot, 7);
                    }
                    if (this.cell.HasRightIcon)
                    {
                        TownScreen.GetInstance().ApplyTool(this.cell, slot, 3);
                    }
                }
            }
        }

        /// <summary>
        /// Services every growing cell (event set, Variant below 6) while storage is not empty:
        /// marks it animating, applies left and right icon tools, builds on selected cells that are
        /// not ripe, and plans repairs when batchRepair is on.
        /// </summary>
        public class ServiceAllAction : IResettable
        {
            public ServiceAllAction()
            {
            }

            public void Execute()
            {
                int count = TownScreen.mapCells.GetCount();
                for (int i = 0; i < count; i++)
                {
                    TileOverlay cell = (TileOverlay)TownScreen.mapCells.GetAt(i);
                    // The point keeps the pixel position with Z holding the slot, which AutoRepair
                    // passes to ApplyToolAction.
                    GridPoint point = new GridPoint(cell.X, cell.Y);
                    point.Z = i;
                    if (cell.EventId != -1 && cell.Variant < 6 && i < TownScreen.mapCells.GetCount() && TownScreen.storage.GetCount() > 0)
                    {
                        cell.IsAnimating = true;
                        if (cell.HasLeftIcon)
                        {
                            TownScreen.GetInstance().ApplyTool(cell, i, 7);
                        }
                        if (cell.HasRightIcon)
                        {
                            TownScreen.GetInstance().ApplyTool(cell, i, 3);
                        }
                        if (cell.IsSelected && cell.Variant != 5)
                        {
                            cell.IsPlayingBlink = true;
                            TownScreen.GetInstance().SetTileState(cell, 4);
                            cell.IsSelected = false;
                            GameState.TileMap[cell.TileY * GameState.MapColumns + cell.TileX] = cell.Level;
                            PacketSender3.GetInstance().SendIntTripleCode65(TownScreen.activeCityId, i, 100);
                        }
                        if (cell.BarFill < 100 && TownScreen.GetInstance().batchRepair)
                        {
                            TownScreen.GetInstance().AutoRepair(cell, point);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Entry for a storage tool; the five-argument form routes id and index to the given
        /// controller.
        /// </summary>
        private class ToolCommand : DrawCommand
        {
            public ToolCommand(string label, IResettable action, Item item) : base(label, action)
            {
                this.item = item;
            }

            public ToolCommand(string label, int id, int argument, Item item, Controller controller) : base(label, id, argument, controller)
            {
                this.item = item;
            }

            public override void Render(GuiPainter a, int x, int y)
            {
                this.item.Draw(a, x, y, 0, 3);
            }

            private Item item;
        }

        /// <summary>
        /// Defers ConfirmClear for a fixed screen and cell.
        /// </summary>
        private class ConfirmClearAction : IResettable
        {
            public ConfirmClearAction(TownScreen screen, TileOverlay cell)
            {
                this.screen = screen;
                this.cell = cell;
            }

            public void Execute()
            {
                this.screen.ConfirmClear(this.cell);
            }

            private readonly TownScreen screen;

            private readonly TileOverlay cell;
        }

        private class ClearCommand : DrawCommand
        {
            public ClearCommand(string label, TownScreen.ConfirmClearAction action) : base(label, action)
            {
            }

            public override void Render(GuiPainter a, int x, int y)
            {
                TownScreen.fontSprites.DrawTileScaled(1, (float)x, (float)y, 0, 3, a);
            }
        }

        /// <summary>
        /// Applies the template to the cursor cell when stock remains, otherwise shows Text135 with
        /// its Description.
        /// </summary>
        private class ApplyItemAction : IResettable
        {
            public ApplyItemAction(TownScreen screen, Template template)
            {
                this.screen = screen;
                this.template = template;
            }

            public void Execute()
            {
                if (this.template.Value > 0)
                {
                    this.screen.ApplyItemToSlot((int)this.template.Id, this.template);
                    return;
                }
                GameScreen.OpenDialog(StringTable.Text135 + this.template.Description);
            }

            private readonly TownScreen screen;

            private readonly Template template;
        }

        /// <summary>
        /// Entry that draws the item's icon for ApplyItemAction.
        /// </summary>
        private class ApplyItemCommand : DrawCommand
        {
            public ApplyItemCommand(string label, TownScreen.ApplyItemAction action, Item item) : base(label, action)
            {
                this.item = item;
            }

            public override void Render(GuiPainter a, int x, int y)
            {
                this.item.Draw(a, x, y, 0, 3);
            }

            private readonly Item item;
        }

        /// <summary>
        /// Throws only while a unit is selected; side 0 for RenderFlags 1, side 1 otherwise.
        /// </summary>
        private class ThrowItemAction : IResettable
        {
            public ThrowItemAction(Item item, UnitTypeData unitType, Template template)
            {
                this.item = item;
                this.unitType = unitType;
                this.template = template;
            }

            public void Execute()
            {
                if (GameState.inh != null)
                {
                    TownScreen.GetInstance().ThrowItems(this.template, (this.unitType.RenderFlags == 1) ? 0 : 1);
                }
            }

            private Item item;

            private UnitTypeData unitType;

            private Template template;
        }

        private class ThrowItemCommand : DrawCommand
        {
            public ThrowItemCommand(string label, IResettable action, Item item) : base(label, action)
            {
                this.item = item;
            }

            public override void Render(GuiPainter a, int x, int y)
            {
                this.item.Draw(a, x, y, 0, 3);
            }

            private Item item;
        }

        /// <summary>
        /// Category 4 items begin action 4 toward the selected unit and stun it, recording the
        /// start second; every item is then sent with the selected unit's Team.
        /// </summary>
        private class UnitItemAction : IResettable
        {
            public UnitItemAction(Item item, Template template)
            {
                this.item = item;
                this.template = template;
            }

            public void Execute()
            {
                if (GameState.inh != null)
                {
                    if (this.item.Category == 4)
                    {
                        TownScreen.GetInstance().BeginAction((sbyte)4, (int)this.template.Id, TownScreen.pendingItemId);
                        TownScreen.GetInstance().stunnedUnit = (CreatureUnit)GameState.inh;
                        TownScreen.GetInstance().stunnedUnit.IsStunned = true;
                        TownScreen.GetInstance().stunnedUnit.StunStartSeconds = (int)GameScreen.GetTicks() / 1000;
                    }
                    PacketSender3.GetInstance().SendIntTripleCode65(TownScreen.activeCityId, ((Walker)GameState.inh).Team, (int)this.template.Id);
                }
            }

            private Item item;

            private Template template;
        }

        private class UnitItemCommand : DrawCommand
        {
            public UnitItemCommand(string label, TownScreen.UnitItemAction action, Item item) : base(label, action)
            {
                this.item = item;
            }

            public override void Render(GuiPainter a, int x, int y)
            {
                this.item.Draw(a, x, y, 0, 3);
            }

            private Item item;
        }

        /// <summary>
        /// Like UnitItemAction, but the packet uses the unit fixed at creation, while the stun
        /// still goes to GameState.inh.
        /// </summary>
        private class QueuedUnitItemAction : IResettable
        {
            public QueuedUnitItemAction(Item item, short itemId, CreatureUnit unit)
            {
                this.item = item;
                this.itemId = itemId;
                this.unit = unit;
            }

            public void Execute()
            {
                if (this.item.Category == 4)
                {
                    TownScreen.Instance.BeginAction((sbyte)4, (int)this.itemId, TownScreen.pendingItemId);
                    TownScreen.Instance.stunnedUnit = (CreatureUnit)GameState.inh;
                    TownScreen.Instance.stunnedUnit.IsStunned = true;
                    TownScreen.Instance.stunnedUnit.StunStartSeconds = GameScreen.GetSeconds();
                }
                PacketSender3.GetInstance().SendIntTripleCode65(TownScreen.activeCityId, this.unit.Team, (int)this.itemId);
            }

            private Item item;

            private CreatureUnit unit;

            private short itemId;
        }

        /// <summary>
        /// Entry drawn with goldSprite.
        /// </summary>
        private class GoldCommand : DrawCommand
        {
            public GoldCommand(string label, int id, Controller controller) : base(label, id, controller)
            {
            }

            public override void Render(GuiPainter a, int x, int y)
            {
                a.DrawImageAt(TownScreen.goldSprite, (float)x, (float)y, 3);
            }
        }

        /// <summary>
        /// Throws for the type's side while a unit is selected: side 0 for RenderFlags 1, side 1
        /// otherwise.
        /// </summary>
        private class ThrowForUnitAction : IResettable
        {
            public ThrowForUnitAction(TownScreen screen, UnitTypeData unitType, Template template)
            {
                this.screen = screen;
                this.unitType = unitType;
                this.template = template;
            }

            public void Execute()
            {
                if (GameState.inh != null)
                {
                    this.screen.ThrowItems(this.template, (this.unitType.RenderFlags == 1) ? 0 : 1);
                }
            }

            private readonly TownScreen screen;

            private readonly UnitTypeData unitType;

            private readonly Template template;
        }

        private class ThrowForUnitCommand : DrawCommand
        {
            public ThrowForUnitCommand(string label, TownScreen.ThrowForUnitAction action, Item item) : base(label, action)
            {
                this.item = item;
            }

            public override void Render(GuiPainter a, int x, int y)
            {
                this.item.Draw(a, x, y, 0, 3);
            }

            private readonly Item item;
        }

        /// <summary>
        /// Same flow as UnitItemAction, with the stun start taken from Environment.TickCount in
        /// seconds.
        /// </summary>
        private class TimedUnitItemAction : IResettable
        {
            public TimedUnitItemAction(TownScreen screen, Template template, Item item)
            {
                this.screen = screen;
                this.template = template;
                this.item = item;
            }

            public void Execute()
            {
                if (GameState.inh != null)
                {
                    if (this.item.Category == 4)
                    {
                        this.screen.BeginAction((sbyte)4, (int)this.template.Id, TownScreen.pendingItemId);
                        this.screen.stunnedUnit = (CreatureUnit)GameState.inh;
                        this.screen.stunnedUnit.IsStunned = true;
                        this.screen.stunnedUnit.StunStartSeconds = System.Environment.TickCount / 1000;
                    }
                    PacketSender3.GetInstance().SendIntTripleCode65(TownScreen.activeCityId, ((Walker)GameState.inh).Team, (int)this.template.Id);
                }
            }

            private readonly TownScreen screen;

            private readonly Template template;

            private readonly Item item;
        }

        private class TimedUnitItemCommand : DrawCommand
        {
            public TimedUnitItemCommand(string label, TownScreen.TimedUnitItemAction action, Item item) : base(label, action)
            {
                this.item = item;
            }

            public override void Render(GuiPainter a, int x, int y)
            {
                this.item.Draw(a, x, y, 0, 3);
            }

            private readonly Item item;
        }

        /// <summary>
        /// Draws a thrown agent as a small filled rectangle of size Health2 × Ammo and moves it
        /// each update.
        /// </summary>
        private class ThrownItemRenderer : RenderableBase
        {
            public ThrownItemRenderer(MoveAgent agent)
            {
                this.agent = agent;
            }

            public override void Draw(GuiPainter a, int x, int y)
            {
                ListMenu.DrawRect(this.agent.X, this.agent.Y, this.agent.Health2, this.agent.Ammo, 5921542, a);
            }

            /// <summary>
            /// Moves the agent until Y reaches Bonus: X by Rank, Y by Lives, and Lives grows by 1
            /// each step, giving a rise then a fall. Example: Lives -5 moves Y by -5, -4, down to
            /// 0, then 1, 2 and so on; once Y reaches Bonus both speeds are set to 0.
            /// </summary>
            public override void Update()
            {
                if (this.agent.Y < this.agent.Bonus)
                {
                    this.agent.X += this.agent.Rank;
                    this.agent.Y += this.agent.Lives;
                    this.agent.Lives++;
                    return;
                }
                this.agent.Rank = 0;
                this.agent.Lives = 0;
            }

            private readonly MoveAgent agent;
        }

        /// <summary>
        /// Deferred form of CommitMove's request for a fixed slot; ExitBattle runs it.
        /// </summary>
        private class HarvestAction : IResettable
        {
            public HarvestAction(int slot)
            {
                this.slot = slot;
            }

            public void Execute()
            {
                PacketSender3.GetInstance().SendIntPairCode64(TownScreen.activeCityId, this.slot);
            }

            private readonly int slot;
        }

        /// <summary>
        /// Begins a clear with slot -1 so that EndAction applies the clear effect to the cursor
        /// target, and closes overlays.
        /// </summary>
        private class ClearSlotAction : IResettable
        {
            public ClearSlotAction(TownScreen screen)
            {
                this.screen = screen;
            }

            public void Execute()
            {
                this.screen.BeginAction((sbyte)0, -1, TownScreen.pendingItemId);
                GameScreen.CloseOverlays();
            }

            private readonly TownScreen screen;
        }

        /// <summary>
        /// Starts the tool action (category 7 runs as code 3), sends the item Level for the slot,
        /// floats the item icon over the cell, and starts the cell animation for categories 3, 7
        /// and 2.
        /// </summary>
        private class ApplyToolAction : IResettable
        {
            public ApplyToolAction(int slot, Item item)
            {
                this.slot = slot;
                this.item = item;
            }

            public void Execute()
            {
                TownScreen.Instance.BeginAction((this.item.Category == 7) ? (sbyte)3 : this.item.Category, (int)this.item.Level, TownScreen.pendingItemId);
                PacketSender3.GetInstance().SendIntTripleCode65(TownScreen.activeCityId, this.slot, (int)this.item.Level);
                TileOverlay cell = (TileOverlay)TownScreen.mapCells.GetAt(this.slot);
                GameScreen.Effects.Add(new FloatingText(cell.X, cell.Y, 0, -1, Events.hob(this.item.ImageId).Image, 1, -1, -1));
                if (this.item.Category == 3)
                {
                    cell.IsPlayingHold = true;
                }
                if (this.item.Category == 7)
                {
                    cell.IsPlayingIntro = true;
                }
                if (this.item.Category == 2)
                {
                    cell.IsPlayingOutro = true;
                }
            }

            private int slot;

            private Item item;
        }

        /// <summary>
        /// Plants the inventory entry at previousSlot (set by StartBatch) in this point's slot,
        /// then requests the next batch step.
        /// </summary>
        private class UseSlotAction : IResettable
        {
            public UseSlotAction(GridPoint point)
            {
                this.point = point;
            }

            public void Execute()
            {
                TownScreen.Instance.UseItemOnSlot(TownScreen.previousSlot, this.point.Z);
                TownScreen.Instance.ContinueBatch();
            }

            private GridPoint point;
        }

        /// <summary>
        /// Resets the player state, points the cursor at the cell and runs ConfirmClear.
        /// </summary>
        private class SelectCellAction : IResettable
        {
            public SelectCellAction(TileOverlay cell)
            {
                this.cell = cell;
            }

            public void Execute()
            {
                GameBootstrap.Connection.State = 0;
                TownScreen.cursorCell.X = this.cell.X / GameState.TileSize;
                TownScreen.cursorCell.Y = this.cell.Y / GameState.TileSize;
                TownScreen.Instance.ConfirmClear(this.cell);
            }

            private TileOverlay cell;
        }

        /// <summary>
        /// Moves the cursor to the cell and begins action 1 there; with pendingSlot at -1,
        /// EndAction then applies the build effect.
        /// </summary>
        private class RepairCellAction : IResettable
        {
            public RepairCellAction(TileOverlay cell)
            {
                this.cell = cell;
            }

            public void Execute()
            {
                TownScreen.cursorCell.X = this.cell.X / GameState.TileSize;
                TownScreen.cursorCell.Y = this.cell.Y / GameState.TileSize;
                TownScreen.Instance.BeginAction((sbyte)1, TownScreen.pendingSlot, TownScreen.pendingItemId);
            }

            private TileOverlay cell;
        }

        /// <summary>
        /// Sends the sale and shows the wait box; OnItemSold applies the result.
        /// </summary>
        private class SellAction : IResettable
        {
            public SellAction(short itemId, int amount)
            {
                this.itemId = itemId;
                this.amount = amount;
            }

            public void Execute()
            {
                PacketSender3.GetInstance().SendShortIntCode67(this.itemId, this.amount);
                GameScreen.OpenWaitBox();
            }

            private readonly short itemId;

            private readonly int amount;
        }

        /// <summary>
        /// BuyWithCoinsAction and BuyWithGoldAction send SendTimedRequest with 1 and 2
        /// respectively.
        /// </summary>
        private class BuyWithCoinsAction : IResettable
        {
            public BuyWithCoinsAction(UnitTypeData unitType)
            {
                this.unitType = unitType;
            }

            public void Execute()
            {
                PacketSender3.GetInstance().SendTimedRequest(this.unitType, 1);
            }

            private readonly UnitTypeData unitType;
        }

        private class BuyWithGoldAction : IResettable
        {
            public BuyWithGoldAction(UnitTypeData unitType)
            {
                this.unitType = unitType;
            }

            public void Execute()
            {
                PacketSender3.GetInstance().SendTimedRequest(this.unitType, 2);
            }

            private readonly UnitTypeData unitType;
        }

        /// <summary>
        /// Configures BuildPlacer for the sequence layer, first by kind and then from the recipe.
        /// </summary>
        private class OpenBuildAction : IResettable
        {
            public OpenBuildAction(int layer)
            {
                this.layer = layer;
            }

            public void Execute()
            {
                BuildPlacer.GetInstance().ConfigureKind((sbyte)0, this.layer, 99);
                BuildPlacer.GetInstance().ConfigureFromRecipe(this.layer);
            }

            private int layer;
        }

        /// <summary>
        /// Ignores empty or non-numeric text. Shows both totals as unit price × quantity; example:
        /// Bounds 20 and 2 with quantity 3 show 60 and 6.
        /// </summary>
        private class QuantityPrompt : IMessageSink
        {
            public QuantityPrompt(int sequenceId)
            {
                this.sequenceId = sequenceId;
            }

            public void Invoke(string text)
            {
                int quantity;
                if (text.Equals(StringResources.GetString5()) || !int.TryParse(text, out quantity))
                {
                    return;
                }
                int goldPrice = 0;
                FrameSequence sequence = Events.hof(this.sequenceId);
                short coinPrice = sequence.Bounds[0];
                goldPrice = (int)sequence.Bounds[1];
                int unitPrice = (int)coinPrice;
                GameScreen.ShowChoice((int)coinPrice * quantity, goldPrice * quantity, new BuyQuantityAction(this.sequenceId, quantity, unitPrice, 1), new BuyQuantityAction(this.sequenceId, quantity, unitPrice, 2), new NoOpAction(), 99, sequence.Name, StringResources.GetString5());
            }

            private int sequenceId;
        }

        private class NoOpAction : IResettable
        {
            public void Execute()
            {
            }
        }

        /// <summary>
        /// The quantity is cast to sbyte when sent, so only -128 to 127 arrive unchanged, while the
        /// total is computed from the full int.
        /// </summary>
        private class BuyQuantityAction : IResettable
        {
            public BuyQuantityAction(int itemId, int quantity, int unitPrice, int currency)
            {
                this.itemId = itemId;
                this.quantity = quantity;
                this.unitPrice = unitPrice;
                this.currency = currency;
            }

            public void Execute()
            {
                PacketSender3.GetInstance().SendCode68((short)this.itemId, (sbyte)this.quantity, this.currency, this.unitPrice * this.quantity);
            }

            private int itemId;

            private int quantity;

            private int unitPrice;

            private int currency;
        }

        /// <summary>
        /// Opens the numeric keyboard with a kind-0 purchase prompt for itemId.
        /// </summary>
        private class PromptAction : IResettable
        {
            public PromptAction(TownScreen screen, int itemId)
            {
                this.screen = screen;
                this.itemId = itemId;
            }

            public void Execute()
            {
                GameScreen.ModalScreen.Show(StringTable.Text093, new PurchaseQuantityPrompt(this.itemId, 0), TouchKeyboard.NumericMode, GameScreen.CurrentScene);
            }

            private readonly TownScreen screen;

            private readonly int itemId;
        }

        /// <summary>
        /// kind selects the price source: 0 uses the Events.hof sequence Bounds, 2 the Events.hoc
        /// Costs, 4 the item definition's Cols and RowCount (0 and an empty name when unknown).
        /// Other kinds do nothing.
        /// </summary>
        private class PurchaseQuantityPrompt : IMessageSink
        {
            public PurchaseQuantityPrompt(int itemId, int kind)
            {
                this.kind = kind;
                this.itemId = itemId;
            }

            public void Invoke(string text)
            {
                int quantity;
                if (text.Equals(StringResources.GetString5()) || !int.TryParse(text, out quantity))
                {
                    return;
                }
                int coinPrice = 0;
                int goldPrice = 0;
                if (this.kind == 0)
                {
                    FrameSequence sequence = Events.hof(this.itemId);
                    coinPrice = (int)sequence.Bounds[0];
                    goldPrice = (int)sequence.Bounds[1];
                    GameScreen.ShowChoice(coinPrice * quantity, goldPrice * quantity, new PayCoinsAction(this.itemId, coinPrice, quantity), new PayGoldAction(this.itemId, goldPrice, quantity), null, 99, sequence.Name, StringResources.GetString5());
                    return;
                }
                if (this.kind == 2)
                {
                    coinPrice = Events.hoc(this.itemId).Costs[0];
                    goldPrice = Events.hoc(this.itemId).Costs[1];
                    GameScreen.ShowChoice(coinPrice * quantity, goldPrice * quantity, new PayCoinsAction(this.itemId, coinPrice, quantity), new PayGoldAction(this.itemId, goldPrice, quantity), null, 99, StringResources.GetString5(), StringResources.GetString5());
                    return;
                }
                if (this.kind == 4)
                {
                    Item item = TownScreen.FindItemDef(this.itemId);
                    string name = StringResources.GetString5();
                    if (item != null)
                    {
                        coinPrice = item.Cols;
                        goldPrice = item.RowCount;
                        name = item.Name;
                    }
                    GameScreen.ShowChoice(coinPrice * quantity, goldPrice * quantity, new PayCoinsAction(this.itemId, coinPrice, quantity), new PayGoldAction(this.itemId, goldPrice, quantity), null, 99, name, StringResources.GetString5());
                }
            }

            private int kind;

            private int itemId;
        }

        /// <summary>
        /// Draws seed hnt[index]. Execute shows the details only when Hud.dlb is set and this
        /// entry's index equals Hud.dko.
        /// </summary>
        private class SeedEntry : DrawCommand
        {
            public SeedEntry(string label, IResettable action, int index) : base(label, action)
            {
                this.index = index;
            }

            public override void Render(GuiPainter a, int x, int y)
            {
                Events.hnt[this.index].Draw(a, 7, x + Gameplay.Hud.dka / 2, y + Gameplay.Hud.dka / 2, 3);
            }

            public override void Execute()
            {
                if (Gameplay.Hud.dlb && this.index == Gameplay.Hud.dko)
                {
                    Gameplay.Hud.doo();
                    Gameplay.Hud.doa(Events.hnt[this.index].Tag + StringResources.ovt() + Events.hnt[this.index].OffsetX + StringTable.Text151 + StringResources.ovu());
                    Gameplay.Hud.doa(StringTable.Text094 + GameScreen.FormatCountPair((int)Events.hnt[this.index].Bounds[0], (int)Events.hnt[this.index].Bounds[1], false));
                    Gameplay.Hud.doa(StringTable.Text586 + StringResources.GetString86() + Events.hnt[this.index].Scale);

                    if (Events.hnt[this.index].UseAlternate)
                    {
                        Item item = TownScreen.FindItemDef((int)Events.hnt[this.index].Height);
                        Gameplay.Hud.doa(StringTable.Text312 + StringResources.GetString86() + GameScreen.FormatNumber((int)Events.hnt[this.index].Width) + StringResources.GetString78() + item.Name);
                        return;
                    }
                    Gameplay.Hud.doa(StringTable.Text312 + StringResources.GetString86() + GameScreen.FormatNumber((int)Events.hnt[this.index].Width));
                }
            }

            private readonly int index;
        }

        /// <summary>
        /// Opens the two-price purchase for a unit type.
        /// </summary>
        private class UnitPurchaseAction : IResettable
        {
            public UnitPurchaseAction(TownScreen screen, UnitTypeData unitType, int index)
            {
                this.screen = screen;
                this.unitType = unitType;
            }

            public void Execute()
            {
                this.screen.ShowUnitPurchase(this.unitType);
            }

            private readonly TownScreen screen;

            private readonly UnitTypeData unitType;
        }

        /// <summary>
        /// Its index counts from 0 after the seeds, so it is compared with dko minus hnt.Length.
        /// </summary>
        private class UnitEntry : DrawCommand
        {
            public UnitEntry(string label, TownScreen.UnitPurchaseAction action, UnitTypeData unitType, int index) : base(label, action)
            {
                this.unitType = unitType;
                this.index = index;
            }

            public override void Render(GuiPainter a, int x, int y)
            {
                ItemCatalog.gcy(a, (int)this.unitType.Range, x + Gameplay.Hud.dka / 2, y + Gameplay.Hud.dka / 2, 3);
            }

            public override void Execute()
            {
                if (Gameplay.Hud.dlb && this.index == Gameplay.Hud.dko - Events.hnt.Length)
                {
                    Gameplay.Hud.doo();
                    Gameplay.Hud.doa(this.unitType.Texture + StringResources.ovt() + this.unitType.LifetimeMinutes + StringTable.Text151 + StringResources.ovu());
                    Gameplay.Hud.doa(StringTable.Text094 + GameScreen.FormatCountPair(this.unitType.Stats[0], this.unitType.Stats[1], true));
                    Gameplay.Hud.doa(this.unitType.Description);
                }
            }

            private readonly UnitTypeData unitType;

            private readonly int index;
        }

        /// <summary>
        /// Configures BuildPlacer for the item's Level and builds the layout.
        /// </summary>
        private class OpenRecipeAction : IResettable
        {
            public OpenRecipeAction(TownScreen screen, Item item)
            {
                this.screen = screen;
                this.item = item;
            }

            public void Execute()
            {
                BuildPlacer.GetInstance().ConfigureKind((sbyte)1, (int)this.item.Level, 99);
                BuildPlacer.GetInstance().ConfigureFromShop(this.item.Level, 4);
                BuildPlacer.GetInstance().BuildLayout();
            }

            private readonly TownScreen screen;

            private readonly Item item;
        }

        /// <summary>
        /// Entry in the tile tab; details show the name and both prices.
        /// </summary>
        private class RecipeEntry : DrawCommand
        {
            private readonly Item item;

            private readonly int index;

            public RecipeEntry(string label, TownScreen.OpenRecipeAction action, Item item, int index) : base(label, action)
            {
                this.item = item;
                this.index = index;
            }

            public override void Render(GuiPainter a, int x, int y)
            {
                this.item.Draw(a, x + Gameplay.Hud.dka / 2, y + Gameplay.Hud.dka / 2, 0, 3);
            }

            public override void Execute()
            {
                if (Gameplay.Hud.dlb && this.index == Gameplay.Hud.dko)
                {
                    Gameplay.Hud.doo();
                    Gameplay.Hud.doa(this.item.Name);
                    Gameplay.Hud.doa(StringTable.Text094 + GameScreen.FormatCountPair(this.item.Cols, this.item.RowCount, false));
                }
            }
        }

        /// <summary>
        /// Opens the numeric keyboard whose result goes to SellQuantityPrompt for this template's
        /// Id.
        /// </summary>
        private class SellPrompt : IResettable
        {
            public SellPrompt(TownScreen screen, Template template)
            {
                this.screen = screen;
                this.template = template;
            }

            public void Execute()
            {
                GameScreen.ModalScreen.Show(StringTable.Text313, new SellQuantityPrompt(this.screen, this.template.Id), TouchKeyboard.NumericMode, GameScreen.CurrentScene);
            }

            private readonly TownScreen screen;

            private readonly Template template;
        }

        /// <summary>
        /// Ignores empty, non-numeric and zero input; any other parsed value, negative included,
        /// goes to ConfirmSale.
        /// </summary>
        private class SellQuantityPrompt : IMessageSink
        {
            public SellQuantityPrompt(TownScreen screen, short itemId)
            {
                this.screen = screen;
                this.itemId = itemId;
            }

            public void Invoke(string text)
            {
                int quantity;
                if (text.Equals(StringResources.GetString5()) || !int.TryParse(text, out quantity))
                {
                    return;
                }
                if (quantity != 0)
                {
                    this.screen.ConfirmSale(this.itemId, quantity);
                }
            }

            private readonly TownScreen screen;

            private readonly short itemId;
        }

        /// <summary>
        /// Ids below 50 draw the Events.hod sequence, others the unit type's PrimaryTarget image.
        /// Details show Costs[0] × Value as the total; example 12 × 5 = 60.
        /// </summary>
        private class ShopGoodsEntry : DrawCommand
        {
            public ShopGoodsEntry(string label, TownScreen.SellPrompt action, Template template, int index) : base(label, action)
            {
                this.template = template;
                this.index = index;
            }

            public override void Render(GuiPainter a, int x, int y)
            {
                if (this.template.Id < 50)
                {
                    Events.hod((int)this.template.Id).Draw(a, 7, x + Gameplay.Hud.dka / 2, y + Gameplay.Hud.dka / 2, 3);
                }
                else
                {
                    UnitTypeData unitType = Events.hoe((int)this.template.Id);
                    ItemCatalog.gcy(a, (int)unitType.PrimaryTarget, x + Gameplay.Hud.dka / 2, y + Gameplay.Hud.dka / 2, 3);
                }
                Fonts.HighlightFont.DrawText(a, string.Concat(this.template.Value), (float)(x - 6 + Gameplay.Hud.dka), (float)(y + 3), 1);
            }

            public override void Execute()
            {
                if (Gameplay.Hud.dlb && this.index == Gameplay.Hud.dko)
                {
                    Gameplay.Hud.doo();
                    if (this.template.Id < 50)
                    {
                        Gameplay.Hud.doa(this.template.Description);
                    }
                    else
                    {
                        Gameplay.Hud.doa(Events.hoe((int)this.template.Id).Texture);
                    }
                    Gameplay.Hud.doa(StringTable.Text093 + this.template.Value);
                    Gameplay.Hud.doa(StringTable.Text107 + GameScreen.FormatNumber(this.template.Costs[0] * this.template.Value) + StringTable.Text028);
                    Gameplay.Hud.doa(MainScene.GetDefaultLabel());
                }
            }

            private readonly Template template;

            private readonly int index;
        }

        /// <summary>
        /// Sells bonus stock using the item definition's Level as the id.
        /// </summary>
        private class SellBonusPrompt : IResettable
        {
            public SellBonusPrompt(TownScreen screen, Item item)
            {
                this.screen = screen;
                this.item = item;
            }

            public void Execute()
            {
                GameScreen.ModalScreen.Show(StringTable.Text313, new TownScreen.SellQuantityPrompt(this.screen, this.item.Level), TouchKeyboard.NumericMode, GameScreen.CurrentScene);
            }

            private readonly TownScreen screen;

            private readonly Item item;
        }

        /// <summary>
        /// Its index counts after the goods entries, so it is compared with dko minus the shopGoods
        /// count. The total uses RowCount when above 0, else Cols.
        /// </summary>
        private class BonusStockEntry : DrawCommand
        {
            private readonly Item item;

            private readonly int index;

            private readonly Template template;

            public BonusStockEntry(string label, TownScreen.SellBonusPrompt action, Item item, int index, Template template) : base(label, action)
            {
                this.item = item;
                this.index = index;
                this.template = template;
            }

            public override void Render(GuiPainter a, int x, int y)
            {
                this.item.Draw(a, x + Gameplay.Hud.dka / 2, y + Gameplay.Hud.dka / 2, 0, 3);
                Fonts.HighlightFont.DrawText(a, string.Concat(this.template.Value), (float)(x - 6 + Gameplay.Hud.dka), (float)(y + 3), 1);
            }

            public override void Execute()
            {
                if (Gameplay.Hud.dlb && this.index == Gameplay.Hud.dko - TownScreen.shopGoods.GetCount())
                {
                    Gameplay.Hud.doo();
                    Gameplay.Hud.doa(this.item.Name);
                    if (this.item.RowCount > 0)
                    {
                        Gameplay.Hud.doa(StringTable.Text107 + GameScreen.FormatNumber(this.template.Value * this.item.RowCount) + StringTable.DefaultName + StringResources.ovt() + StringTable.Text030 + StringResources.ovu());
                    }
                    else if (this.item.Cols > 0)
                    {
                        Gameplay.Hud.doa(StringTable.Text107 + GameScreen.FormatNumber(this.template.Value * this.item.Cols) + StringTable.DefaultName);
                    }
                    Gameplay.Hud.doa(StringTable.Text093 + this.template.Value);
                    Gameplay.Hud.doa(MainScene.GetDefaultLabel());
                }
            }
        }

        /// <summary>
        /// Placeholder action for entries that only show details.
        /// </summary>
        private class EmptyAction : IResettable
        {
            public void Execute()
            {
            }
        }

        /// <summary>
        /// Captures the inventory template at index when built; later changes to the list do not
        /// move it.
        /// </summary>
        private class InventoryEntry : DrawCommand
        {
            public InventoryEntry(string label, TownScreen.EmptyAction action, int index) : base(label, action)
            {
                this.index = index;
                this.template = (Template)TownScreen.inventory.GetAt(index);
            }

            public override void Render(GuiPainter a, int x, int y)
            {
                Events.hod((int)this.template.Id).Draw(a, 7, x + Gameplay.Hud.dka / 2, y + Gameplay.Hud.dka / 2, 3);
                Fonts.HighlightFont.DrawText(a, string.Concat(this.template.Value), (float)(x - 6 + Gameplay.Hud.dka), (float)(y + 3), 1);
            }

            public override void Execute()
            {
                if (Gameplay.Hud.dlb && this.index == Gameplay.Hud.dko)
                {
                    Gameplay.Hud.doo();
                    Gameplay.Hud.doa(this.template.Description);
                    Gameplay.Hud.doa(StringTable.Text093 + this.template.Value);
                }
            }

            private readonly int index;

            private Template template;
        }

        /// <summary>
        /// Captures the storage template at index; Render skips items whose definition is missing.
        /// </summary>
        private class StorageEntry : DrawCommand
        {
            public StorageEntry(string label, TownScreen.EmptyAction action, int index) : base(label, action)
            {
                this.index = index;
                this.template = (Template)TownScreen.storage.GetAt(index);
            }

            public override void Render(GuiPainter a, int x, int y)
            {
                Item item = TownScreen.FindItemDef(this.template.Id);

                if (item != null)
                {
                    item.Draw(a, x + Gameplay.Hud.dka / 2, y + Gameplay.Hud.dka / 2, 0, 3);
                    Fonts.HighlightFont.DrawText(a, string.Concat(this.template.Value), (float)(x - 6 + Gameplay.Hud.dka), (float)(y + 3), 1);
                }
            }

            public override void Execute()
            {
                if (Gameplay.Hud.dlb && this.index == Gameplay.Hud.dko - TownScreen.inventory.GetCount())
                {
                    Gameplay.Hud.doo();
                    Gameplay.Hud.doa(TownScreen.FindItemDef(this.template.Id).Name);
                    Item item = TownScreen.FindItemDef(this.template.Id);
                    int amount = this.template.Value;
                    // The shown count leaves out agents in flight: tier 4 subtracts side 1, tier 1
                    // subtracts side 0.
                    if (item.Tier == 4)
                    {
                        amount -= TownScreen.launchedItems[1].GetCount();
                    }
                    else if (item.Tier == 1)
                    {
                        amount -= TownScreen.launchedItems[0].GetCount();
                    }
                    Gameplay.Hud.doa(StringTable.Text093 + amount);
                }
            }

            private readonly int index;

            private Template template;
        }

        /// <summary>
        /// PayCoinsAction and PayGoldAction send currency 1 and 2 with the total unit price ×
        /// quantity.
        /// </summary>
        private class PayCoinsAction : IResettable
        {
            public PayCoinsAction(int itemId, int unitPrice, int quantity)
            {
                this.itemId = itemId;
                this.unitPrice = unitPrice;
                this.quantity = quantity;
            }

            public void Execute()
            {
                PacketSender3.GetInstance().SendCode68((short)this.itemId, (sbyte)this.quantity, 1, this.unitPrice * this.quantity);
            }

            private readonly int itemId;

            private readonly int unitPrice;

            private readonly int quantity;
        }

        private class PayGoldAction : IResettable
        {
            public PayGoldAction(int itemId, int unitPrice, int quantity)
            {
                this.itemId = itemId;
                this.unitPrice = unitPrice;
                this.quantity = quantity;
            }

            public void Execute()
            {
                PacketSender3.GetInstance().SendCode68((short)this.itemId, (sbyte)this.quantity, 2, this.unitPrice * this.quantity);
            }

            private readonly int itemId;

            private readonly int unitPrice;

            private readonly int quantity;
        }

        /// <summary>
        /// Draws the Events.hod sequence for an inventory template.
        /// </summary>
        private class InventoryItemCommand : DrawCommand
        {
            public InventoryItemCommand(string label, TownScreen.SelectSlotAction action, Template template) : base(label, action)
            {
                this.template = template;
            }

            public override void Render(GuiPainter a, int x, int y)
            {
                Events.hod((int)this.template.Id).Draw(a, 7, x, y, 3);
            }

            private Template template;
        }

        /// <summary>
        /// slot is an inventory index here; StartBatch stores it in previousSlot for UseSlotAction.
        /// </summary>
        private class SelectSlotAction : IResettable
        {
            public SelectSlotAction(int slot)
            {
                this.slot = slot;
            }

            public void Execute()
            {
                TownScreen.Instance.StartBatch(this.slot);
            }

            private int slot;
        }

        /// <summary>
        /// Uses every stored feed stack (Category 5, Tier equal to RenderFlags, Value above 0),
        /// clears CanPursue and, while trade is closed, advances the care round once per stack.
        /// With none found it shows Text358 and calls OnCommand(8).
        /// </summary>
        private class FeedUnitAction : IResettable
        {
            public FeedUnitAction(CreatureUnit unit)
            {
                this.unit = unit;
            }

            public void Execute()
            {
                bool found = false;
                UnitTypeData unitType = Events.hoe((int)this.unit.UnitType);
                int count = TownScreen.storage.GetCount();
                for (int i = 0; i < count; i++)
                {
                    Template template = (Template)TownScreen.storage.GetAt(i);
                    Item item = TownScreen.FindItemDef(template.Id);
                    if (item.Tier == unitType.RenderFlags && item.Category == 5 && template.Value > 0)
                    {
                        found = true;
                        this.unit.CanPursue = false;
                        TownScreen.GetInstance().UseStorageItem(item.Level, this.unit.Team);
                        if (!TownScreen.GetInstance().isTradeOpen)
                        {
                            TownScreen.GetInstance().OnKeyUp(10);
                        }
                    }
                }
                if (!found)
                {
                    GameScreen.OpenDialog(StringTable.Text358);
                    TownScreen.GetInstance().OnCommand(8);
                }
            }

            private CreatureUnit unit;
        }

        /// <summary>
        /// Sends the first category-6 item for the unit; outside trade it advances the care round.
        /// With none found it shows Text362.
        /// </summary>
        private class HealUnitAction : IResettable
        {
            public HealUnitAction(CreatureUnit unit)
            {
                this.unit = unit;
            }

            public void Execute()
            {
                bool found = false;
                int count = TownScreen.storage.GetCount();
                for (int i = 0; i < count; i++)
                {
                    Template template = (Template)TownScreen.storage.GetAt(i);
                    Debug.LogError((object)(StringResources.ruv() + template.Name + template.Id));
                    if (TownScreen.FindItemDef(template.Id).Category == 6)
                    {
                        PacketSender3.GetInstance().SendIntTripleCode65(TownScreen.activeCityId, (int)this.unit.Team, (int)template.Id);
                        found = true;
                        if (TownScreen.GetInstance().isTradeOpen)
                        {
                            break;
                        }
                        TownScreen.GetInstance().OnKeyUp(10);
                        break;
                    }
                }
                if (!found)
                {
                    TownScreen.GetInstance().OnCommand(8);
                    GameScreen.OpenDialog(StringTable.Text362);
                }
            }

            private CreatureUnit unit;
        }

        /// <summary>
        /// Queues the stored item whose definition Level is 120 for the unit; shows Text359 when
        /// there is none. TreatAction does the same with Level 121 and Text360.
        /// </summary>
        private class CureAction : IResettable
        {
            public CureAction(CreatureUnit unit)
            {
                this.unit = unit;
            }

            public void Execute()
            {
                bool found = false;
                int count = TownScreen.storage.GetCount();
                for (int i = 0; i < count; i++)
                {
                    Template template = (Template)TownScreen.storage.GetAt(i);
                    Item item = TownScreen.FindItemDef(template.Id);
                    if (item.Level == 120)
                    {
                        TownScreen.GetInstance().QueueUnitItem(item, template.Id, this.unit);
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    GameScreen.OpenDialog(StringTable.Text359);
                    TownScreen.GetInstance().OnCommand(8);
                }
            }

            private CreatureUnit unit;
        }

        private class TreatAction : IResettable
        {
            public TreatAction(CreatureUnit unit)
            {
                this.unit = unit;
            }

            public void Execute()
            {
                bool found = false;
                int count = TownScreen.storage.GetCount();
                for (int i = 0; i < count; i++)
                {
                    Template template = (Template)TownScreen.storage.GetAt(i);
                    Debug.LogError((object)(StringResources.ruw() + template.Name + template.Id));
                    Item item = TownScreen.FindItemDef(template.Id);
                    if (item.Level == 121)
                    {
                        TownScreen.GetInstance().QueueUnitItem(item, template.Id, this.unit);
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    GameScreen.OpenDialog(StringTable.Text360);
                    TownScreen.GetInstance().OnCommand(8);
                }
            }

            private CreatureUnit unit;
        }

        /// <summary>
        /// Tier 2 sets Chaser.TargetId; any other tier sets Guard.TargetId.
        /// </summary>
        private class SetTargetAction : IResettable
        {
            public SetTargetAction(sbyte tier, Template template)
            {
                this.tier = tier;
                this.template = template;
            }

            public void Execute()
            {
                if (this.tier == 2)
                {
                    Chaser.TargetId = this.template.Id;
                    return;
                }
                Guard.TargetId = this.template.Id;
            }

            private readonly sbyte tier;

            private readonly Template template;
        }

        private class TargetCommand : DrawCommand
        {
            public TargetCommand(string label, TownScreen.SetTargetAction action, Item item) : base(label, action)
            {
                this.item = item;
            }

            public override void Render(GuiPainter a, int x, int y)
            {
                this.item.Draw(a, x, y, 0, 3);
            }

            private readonly Item item;
        }

        /// <summary>
        /// Deferred collect request that ExitBattle runs.
        /// </summary>
        private class CollectAction : IResettable
        {
            public CollectAction(CreatureUnit unit)
            {
                this.unit = unit;
            }

            public void Execute()
            {
                PacketSender3.GetInstance().SendIntPairCode54(TownScreen.activeCityId, this.unit.Team);
            }

            private readonly CreatureUnit unit;
        }

        /// <summary>
        /// Sends SendIntSByteCode53 with the active city and the stored code.
        /// </summary>
        private class CityAction : IResettable
        {
            public CityAction(sbyte code)
            {
                this.code = code;
            }

            public void Execute()
            {
                PacketSender3.GetInstance().SendIntSByteCode53(TownScreen.activeCityId, this.code);
            }

            private readonly sbyte code;
        }

        /// <summary>
        /// Draws the given icon id through Events.hob.
        /// </summary>
        private class CostCommand : DrawCommand
        {
            public CostCommand(string label, int id, int icon) : base(label, id)
            {
                this.icon = icon;
            }

            public override void Render(GuiPainter a, int x, int y)
            {
                Events.hob(a, this.icon, x, y, 3);
            }

            private int icon;
        }

        /// <summary>
        /// Row showing the result item's image. When this row is the selected one (dko) and the HUD
        /// is not paused, it also draws each ingredient with its required count, in Fonts.Default
        /// when the stock falls short.
        /// </summary>
        private class RecipeCommand : DrawCommand
        {
            public RecipeCommand(string label, TownScreen.CheckRecipeAction action, int index, ObjectData recipe) : base(label, action)
            {
                this.recipe = recipe;
                this.index = index;
            }

            public override void Render(GuiPainter a, int x, int y)
            {
                Item item = TownScreen.FindItemDef(this.recipe.Y);
                Events.hob(a, (int)item.ImageId, x + Gameplay.Hud.dka / 2, y + Gameplay.Hud.dka / 2, 3);
                // Translates by the scroller and clips before drawing ingredients; the SetClip and
                // negative Translate at the end restore the list's state.
                a.Translate(GridScroller.VerticalScroll, GridScroller.HorizontalScroll);
                a.SetClip(0, 0, 6 * Gameplay.Hud.dka, Gameplay.Hud.djz);
                if (this.index == Gameplay.Hud.dko && !Gameplay.Hud.dnv().IsPaused)
                {
                    for (int i = 0; i < this.recipe.Frames.Length; i++)
                    {
                        Template template = null;
                        Fonts font;
                        // Ingredient ids below 50 are goods sequences, 50 to 99 unit types, and
                        // 100 and up bonus-stock items.
                        if (this.recipe.Frames[i] < 50)
                        {
                            template = TownScreen.FindShopById((int)this.recipe.Frames[i]);
                            Events.hod((int)this.recipe.Frames[i]).Draw(a, 7, Gameplay.Hud.djy / 2 - this.recipe.Frames.Length * 50 / 2 + 50 * i + 25 * (Controller.Difficulty - 1) + ((Controller.Difficulty == 1) ? 15 : 0), Gameplay.Hud.dka * 2 + 10 + Controller.box * 4 + ((Controller.Difficulty == 1) ? 15 : 0) + 5 + this.offsetY, 3);
                        }
                        else if (this.recipe.Frames[i] < 100)
                        {
                            template = TownScreen.FindShopById((int)this.recipe.Frames[i]);
                            UnitTypeData unitType = Events.hoe((int)this.recipe.Frames[i]);
                            ItemCatalog.gcy(a, (int)unitType.PrimaryTarget, Gameplay.Hud.djy / 2 - this.recipe.Frames.Length * 50 / 2 + 50 * i + 25 * (Controller.Difficulty - 1) + ((Controller.Difficulty == 1) ? 15 : 0), Gameplay.Hud.dka * 2 + 10 + Controller.box * 4 + ((Controller.Difficulty == 1) ? 15 : 0) + this.offsetY, 3);
                        }
                        else
                        {
                            template = TownScreen.FindStockById((int)this.recipe.Frames[i]);
                            Item ingredient = TownScreen.FindItemDef((int)this.recipe.Frames[i]);
                            Events.hob(a, (int)ingredient.ImageId, Gameplay.Hud.djy / 2 - this.recipe.Frames.Length * 50 / 2 + 50 * i + 25 * (Controller.Difficulty - 1) + ((Controller.Difficulty == 1) ? 15 : 0), Gameplay.Hud.dka * 2 + 10 + Controller.box * 4 + ((Controller.Difficulty == 1) ? 15 : 0) + this.offsetY, 3);
                        }

                        font = Fonts.BodyFont;
                        // Short when no stock entry exists or its Value is below FrameTimes[i].
                        if (template == null || template.Value < this.recipe.FrameTimes[i])
                        {
                            font = Fonts.Default;
                        }
                        font.DrawText(a, string.Concat(this.recipe.FrameTimes[i]), (float)(Gameplay.Hud.djy / 2 - this.recipe.Frames.Length * 50 / 2 + 50 * i - 1 + 25 * (Controller.Difficulty - 1) + ((Controller.Difficulty == 1) ? 15 : 0)), (float)(Gameplay.Hud.dka * 2 + 10 + Controller.box * 4 + 8 + ((Controller.Difficulty == 1) ? 15 : 0) + this.offsetY), 2);
                        // A separator is drawn between ingredients, not after the last one.
                        if (i != this.recipe.Frames.Length - 1)
                        {
                            Fonts.BodyFont.DrawText(a, StringResources.GetString226(), (float)(Gameplay.Hud.djy / 2 - this.recipe.Frames.Length * 50 / 2 + 50 * i + 25 + 25 * (Controller.Difficulty - 1) + ((Controller.Difficulty == 1) ? 15 : 0)), (float)(Gameplay.Hud.dka * 2 + 10 + Controller.box * 4 + ((Controller.Difficulty == 1) ? 15 : 0) + this.offsetY), 2);
                        }
                    }
                }

                a.SetClip(0, 0, 6 * Gameplay.Hud.dka, Gameplay.Hud.dkd * Gameplay.Hud.dka - Gameplay.Hud.dkq);
                a.Translate(-GridScroller.VerticalScroll, -GridScroller.HorizontalScroll);
            }

            /// <summary>
            /// Details show Cols as the value when above 0, otherwise RowCount.
            /// </summary>
            public override void Execute()
            {
                if (this.index == Gameplay.Hud.dko)
                {
                    Gameplay.Hud.doo();
                    Gameplay.Hud.doa(this.recipe.Name);
                    Gameplay.Hud.doa(StringTable.ExtraText6 + this.recipe.Width + StringTable.Text333);
                    Item item = TownScreen.FindItemDef(this.recipe.Y);
                    if (item.Cols > 0)
                    {
                        Gameplay.Hud.doa(StringTable.ExtraText3 + GameScreen.FormatNumber(item.Cols) + StringTable.Text028);
                    }
                    else if (item.RowCount > 0)
                    {
                        Gameplay.Hud.doa(StringTable.ExtraText3 + GameScreen.FormatNumber(item.RowCount) + StringTable.Text028);
                    }
                    Gameplay.Hud.doa(StringTable.ExtraText4);
                }
            }

            private int index;

            private ObjectData recipe;

            private int offsetY = 45;
        }

        /// <summary>
        /// Checks each ingredient: ids below 100 against shopGoods, others against bonusStock. The
        /// first shortfall shows ExtraText2 with the ingredient's name; when all suffice, the HUD
        /// is left.
        /// </summary>
        private class CheckRecipeAction : IResettable
        {
            public CheckRecipeAction(ObjectData recipe)
            {
                this.recipe = recipe;
            }

            public void Execute()
            {
                for (int i = 0; i < this.recipe.Frames.Length; i++)
                {
                    Template template = null;
                    string name = StringResources.GetString5();
                    if (this.recipe.Frames[i] < 100)
                    {
                        template = TownScreen.FindShopById((int)this.recipe.Frames[i]);
                        if (this.recipe.Frames[i] < 50)
                        {
                            name = Events.hod((int)this.recipe.Frames[i]).Name;
                        }
                        else if (Events.hoe((int)this.recipe.Frames[i]).RenderFlags == 1)
                        {
                            name = StringTable.Text148 + StringResources.GetString78() + Events.hoe((int)this.recipe.Frames[i]).Texture;
                        }
                        else if (Events.hoe((int)this.recipe.Frames[i]).RenderFlags == 2)
                        {
                            name = StringTable.Text146 + StringResources.GetString78() + Events.hoe((int)this.recipe.Frames[i]).Texture;
                        }
                    }
                    else
                    {
                        template = TownScreen.FindStockById((int)this.recipe.Frames[i]);
                        name = TownScreen.FindItemDef((int)this.recipe.Frames[i]).Name;
                    }
                    if (template == null || template.Value < this.recipe.FrameTimes[i])
                    {
                        GameScreen.OpenDialog(StringTable.ExtraText2 + name);
                        return;
                    }
                }
                Gameplay.Hud.dnv().Leave();
            }

            private ObjectData recipe;
        }

        /// <summary>
        /// Formats remainingSeconds as hours, minutes and seconds joined by GetString224, leaving
        /// out leading zero parts: 3725 gives 1, 2, 5; 3605 gives 1, 0, 5; 65 gives 1, 5. Zero
        /// shows ExtraText5 in BodyFont.
        /// </summary>
        private class TimerCommand : DrawCommand
        {
            public TimerCommand()
            {
            }

            public override void Render(GuiPainter a, int x, int y)
            {
                ObjectData recipe = Events.hoc(TownScreen.levelId);
                Item item = TownScreen.FindItemDef((int)recipe.Y);
                Events.hob(a, (int)item.ImageId, GameScreen.HudPanel.ViewHeight / 2, Gameplay.Hud.djz / 2 - 30, 3);
                Fonts.BodyFont.DrawText(a, recipe.Name, (float)(GameScreen.HudPanel.ViewHeight / 2), (float)(Gameplay.Hud.djz / 2 - 30 + 5 + (Events.hob(item.ImageId).FrameHeight) / 2 + Controller.bpa + 2), 2);
                string text = StringResources.GetString5();
                int hours = TownScreen.remainingSeconds / 3600;
                Fonts font = Fonts.FontRenderer;
                if (hours > 0)
                {
                    text = string.Concat(hours) + StringResources.GetString224();
                }
                int minutes = (TownScreen.remainingSeconds - hours * 3600) / 60;
                if (minutes > 0 || hours > 0)
                {
                    text = text + minutes + StringResources.GetString224();
                }
                int seconds = TownScreen.remainingSeconds - hours * 3600 - minutes * 60;
                text += seconds;

                if (TownScreen.remainingSeconds == 0)
                {
                    text = StringTable.ExtraText5;
                    font = Fonts.BodyFont;
                }
                font.DrawText(a, text, (float)(GameScreen.HudPanel.ViewHeight / 2), (float)(Gameplay.Hud.djz / 2 - 30 + 5 + Events.hob(item.ImageId).FrameHeight / 2), 2);
            }
        }

        /// <summary>
        /// Timer button placed at a third of the HUD height, with the same time format as
        /// TimerCommand.
        /// </summary>
        private class TimerButtonCommand : DrawCommand
        {
            public TimerButtonCommand(string label, int id, Controller controller) : base(label, id, controller)
            {
            }

            /// <summary>
            /// Places ItemDown right of centre and ItemUp left of centre by reserveA, both reserveB
            /// above the HUD's bottom; with no ItemUp, ItemDown is centred instead.
            /// </summary>
            public override void Execute()
            {
                if ((Gameplay.Hud.dnv().ItemDown) != null)
                {
                    (Gameplay.Hud.dnv().ItemDown).OffsetX = GameScreen.ScreenWidth / 2 + ListMenu.reserveA;
                    (Gameplay.Hud.dnv().ItemDown).OffsetY = Gameplay.Hud.djx + Gameplay.Hud.djz - ListMenu.reserveB;
                }
                if ((Gameplay.Hud.dnv().ItemUp) != null)
                {
                    (Gameplay.Hud.dnv().ItemUp).OffsetX = GameScreen.ScreenWidth / 2 - ListMenu.reserveA;
                    (Gameplay.Hud.dnv().ItemUp).OffsetY = Gameplay.Hud.djx + Gameplay.Hud.djz - ListMenu.reserveB;
                    return;
                }
                if ((Gameplay.Hud.dnv().ItemDown) != null)
                {
                    (Gameplay.Hud.dnv().ItemDown).OffsetX = GameScreen.ScreenWidth / 2;
                    (Gameplay.Hud.dnv().ItemDown).OffsetY = Gameplay.Hud.djx + Gameplay.Hud.djz - ListMenu.reserveB;
                }
            }

            /// <summary>
            /// Draws the result item, recipe name and countdown for Events.hoc(levelId), the same
            /// way as TimerCommand but higher up.
            /// </summary>
            public override void Render(GuiPainter a, int x, int y)
            {
                ObjectData recipe = Events.hoc(TownScreen.levelId);
                Item item = TownScreen.FindItemDef((int)recipe.Y);
                Events.hob(a, (int)item.ImageId, GameScreen.HudPanel.ViewHeight / 2, Gameplay.Hud.djz / 3 - 25, 3);
                Fonts.BodyFont.DrawText(a, recipe.Name, (float)(GameScreen.HudPanel.ViewHeight / 2), (float)(Gameplay.Hud.djz / 3 - 15 + 5 + (Events.hob(item.ImageId).FrameHeight) / 2 + Controller.bpa + 2), 2);
                string text = StringResources.GetString5();
                int hours = TownScreen.remainingSeconds / 3600;
                Fonts font = Fonts.FontRenderer;
                if (hours > 0)
                {
                    text = string.Concat(hours) + StringResources.GetString224();
                }
                int minutes = (TownScreen.remainingSeconds - hours * 3600) / 60;
                if (minutes > 0 || hours > 0)
                {
                    text = text + minutes + StringResources.GetString224();
                }
                int seconds = TownScreen.remainingSeconds - hours * 3600 - minutes * 60;
                text += seconds;

                if (TownScreen.remainingSeconds == 0)
                {
                    text = StringTable.ExtraText5;
                    font = Fonts.BodyFont;
                }
                font.DrawText(a, text, (float)(GameScreen.HudPanel.ViewHeight / 2), (float)(Gameplay.Hud.djz / 3 - 20 + 5 + Events.hob(item.ImageId).FrameHeight / 2), 2);
            }
        }
    }
}
