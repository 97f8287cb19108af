/*
 * Runs a level editing screen: LoadLevel takes a tile array and builds a parallel occupancy grid
 * in GameState.imt, setting each cell from whether its tile index is below wallTileStart. It then
 * places the level's units and shows the screen. From there the player can repaint tiles from a
 * palette, drag a new catalog object into place, or select, drag, rotate and remove existing
 * units. Each frame, Tick sends touch input to one mode handler, picked by the static flags
 * isPlacingRecipe, isPlacingUnit and isPaletteOpen, and DrawContent draws the matching highlight
 * grid and handles. Edits go out through PacketSender calls, and results come back through public
 * methods such as LoadLevel, SetTileTypes, ShowLoadError, SaveLevelData and ApplyMenuResult. Menu
 * entries are numbered DrawCommands whose codes OnCommand and OnPointer handle.
 */
using App.Core;
using App.Localization;
using Core;
using Gameplay;
using Network;
using GameBootstrap = Game.GameBootstrap;
using SbyteReader = Game.SbyteReader;

namespace App.Dialogs {
  /// <summary>
  /// One shared screen object reached through Instance. Several mode flags further down are static,
  /// so the nested action classes and other screens can read or change the editing mode without
  /// holding a reference to it. Tick serves only one editing mode per frame.
  /// </summary>
  public class LevelScreen: BaseScreen, IGameScreen {
    /// <summary>
    /// Shared reference set by GetInstance. ShowTilePalette and ShowCategories write through
    /// Instance rather than this, so they assume the screen in use is the one GetInstance created.
    /// </summary>
    public static LevelScreen Instance;
    /// <summary>
    /// World pixel position of the edit cursor, copied from the player connection when editing
    /// starts. Cell lookups add 12 (half a 24-pixel cell) before dividing by 24.
    /// </summary>
    private int cursorX;
    private int cursorY;
    /// <summary>
    /// Bottom-bar commands built once in the constructor. finishPaletteCommand carries code 1,
    /// which OnCommand treats as committing palette edits.
    /// </summary>
    private DrawCommand applyTileCommand;
    private DrawCommand finishPaletteCommand;
    private DrawCommand cancelCommand;
    /// <summary>
    /// Carries code 16 with this screen as listener; OnPointer case 16 toggles the selected unit's
    /// Tint between 0 and 2, and ReleaseSelectedUnit invokes it when the rotate handle is released.
    /// </summary>
    private DrawCommand rotateCommand;
    private BaseScreen parentScreen;
    /// <summary>
    /// The level's MapObject list handed in by LoadLevel. selectedUnitIndex and hoverUnitIndex are
    /// indexes into it, so removing an entry shifts what they point at.
    /// </summary>
    private ObjectList units;
    /// <summary>
    /// Team that owns the loaded level. BuildLevelMenu shows its editing entries only when this
    /// equals the player's team.
    /// </summary>
    public int levelId;
    public static bool isPlacingUnit;
    public static bool isPaletteOpen;
    /// <summary>
    /// Tile descriptors indexed by tile number. An entry whose X and Y are both -1 counts as not
    /// repaintable: the palette leaves it out, and painting onto a cell holding such a tile is
    /// refused.
    /// </summary>
    private LabelInfo[] tileTypes;
    /// <summary>
    /// Cell column and row of a unit being moved by keys, with the unit's TypeId in Z.
    /// MoveUnitAction sends these as the move's origin.
    /// </summary>
    private GridPoint movingUnitOrigin;
    /// <summary>
    /// Computed by LoadLevel from the exit cells on the bottom row. ResetPlayerToSpawn and
    /// ShowLoadError move the player here.
    /// </summary>
    private GridPoint spawnPoint;
    /// <summary>
    /// Holds the level tile sheet image and a Height value. EnsureLevelData compares Height with
    /// the value the server sends to decide whether the cached sheet can be used.
    /// </summary>
    public FrameData levelData;
    /// <summary>
    /// 25x25 handle icons. Tile 0 is drawn and hit-tested to the left of an object as the confirm
    /// handle, tile 1 to the right as cancel, and tile 2 above as rotate.
    /// </summary>
    private TileSheet handleSheet;
    /// <summary>
    /// Copy of TileMap taken when the first palette tile is picked. Commit compares against it to
    /// see whether anything changed; discard and some load errors restore it.
    /// </summary>
    private short[] originalTiles;
    /// <summary>
    /// World position of a new object being dragged in unit-placement mode; it starts at the
    /// player's position.
    /// </summary>
    private int placeX;
    private int placeY;
    /// <summary>
    /// True from a touch that began on an active area (object, handle or map) until that touch is
    /// released.
    /// </summary>
    private bool isPressing;
    /// <summary>
    /// Second phase of unit editing. The first release after touching a unit sets this, and after
    /// that, touches are tested against the three handles as well as the sprite.
    /// </summary>
    private bool isUnitSelected;
    /// <summary>
    /// Selected unit's position plus 12 (the cell centre) when it was picked. Dividing by 24 gives
    /// the old cell sent to the server, and cancel snaps back to it.
    /// </summary>
    private int selectedOriginX;
    private int selectedOriginY;
    /// <summary>
    /// Object position at the start of a drag; dragStartX of -1 means no drag anchor, which
    /// UpdateUnitEditInput checks before moving a unit.
    /// </summary>
    private int dragStartY;
    /// <summary>
    /// 0/1 flags recording which handle the current press began on. They are acted on at release
    /// and reset there or in ReleaseSelectedUnit.
    /// </summary>
    private int confirmPressed;
    private int cancelPressed;
    private int rotatePressed;
    private int viewOffsetX;
    private int viewOffsetY;
    /// <summary>
    /// Counts 0 to 5 and wraps while isHovering is set.
    /// </summary>
    private int blinkCounter;
    public int scrollX;
    public int scrollY;
    /// <summary>
    /// Item lists of the swap dialog, kept together with its context and kind so RefreshSwapDialog
    /// can rebuild the same dialog after a move.
    /// </summary>
    private ObjectList rightList;
    private ObjectList leftList;
    private int swapContext;
    private sbyte swapKind;

    /// <summary>
    /// Creates the screen on the first call and returns that same object afterwards.
    /// </summary>
    public static LevelScreen GetInstance() {
      if (Instance == null) {
        Instance = new LevelScreen();
      }
      return Instance;
    }

    /// <summary>
    /// Uses base.Show directly, so the sound that this class's Show override plays is skipped here.
    /// </summary>
    public void SetParentScreen(BaseScreen screen) {
      parentScreen = screen;
      base.Show();
    }

    /// <summary>
    /// Camera bounds key is 70 + levelKind; before any level is loaded levelKind is -1, giving 69.
    /// </summary>
    public override void OnLoaded() {
      CameraViewport.GetShared().RecalculateBounds(70 + levelKind);
    }

    /// <summary>
    /// Plays sound 83 in addition to the base show; LoadLevel ends by calling this.
    /// </summary>
    public override void Show() {
      base.Show();
      AudioManager.PlaySound(83);
    }

    /// <summary>
    /// Catalog index of the object definition behind the current highlight, or -1. DrawUnitHandles
    /// only draws a highlight grid when it is set, and ApplyPaletteTile does nothing while it is
    /// -1.
    /// </summary>
    private int selectedDefinitionIndex = -1;
    /// <summary>
    /// Level kind from LoadLevel or SelectUnitType. Kind 4 widens the catalog filters to every
    /// nonzero Level and selects a different ScreenLimits layout.
    /// </summary>
    private sbyte levelKind = -1;
    /// <summary>
    /// -1 when no palette tile is active. In DrawUnitHandles, 0 highlights repaintable wall-class
    /// tiles and 1 highlights floor-class tiles.
    /// </summary>
    public int selectionMode = -1;
    public int hoverUnitIndex = -1;
    private int[] highlightColors = new int[]{1688583, 14744065};
    /// <summary>
    /// Category values that ApplyUnitTiles checks to choose the special marks 111 and 112. Removal
    /// through OnPointer case 17 is refused for units whose TypeId equals unitTypeA.
    /// </summary>
    public short unitTypeA = 69;
    public short unitTypeB = 68;
    /// <summary>
    /// Tile index chosen in the palette, or -1. It is compared with wallTileStart so a floor tile
    /// only replaces floor tiles and a wall tile only wall tiles.
    /// </summary>
    private int paletteTile = -1;
    private string currentCategory = StringResources.GetString5();
    private int placingDefinitionIndex = -1;
    private int selectedUnitIndex = -1;
    private int dragStartX = -1;

    /// <summary>
    /// Builds the bottom commands and loads the handle sheet, cut into 25x25 tiles, from a resource
    /// whose name is formed from two string lookups.
    /// </summary>
    public LevelScreen() {
      applyTileCommand = new DrawCommand(StringTable.Text275, 0);
      finishPaletteCommand = new DrawCommand(StringTable.Text248, 1);
      cancelCommand = new DrawCommand(StringTable.Text002, 2);
      handleSheet = new TileSheet(TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.rgd()), 25, 25);
      rotateCommand = new DrawCommand(StringTable.Text282, 16, this);
    }

    /// <summary>
    /// Moves the player connection and the camera drag start back to spawnPoint and sets the
    /// connection State to 0. GameState.iqq is called on the connection before the move.
    /// </summary>
    private void ResetPlayerToSpawn() {
      GameState.iqq(GameBootstrap.Connection);
      GameBootstrap.Connection.X = spawnPoint.X;
      GameBootstrap.Connection.Y = spawnPoint.Y;
      GameBootstrap.Connection.State = 0;
      CameraViewport.GetShared().BeginDrag(spawnPoint.X, spawnPoint.Y);
    }

    public override void OnIndexReset() {
      BuildLevelMenu();
    }

    /// <summary>
    /// Owners get codes 6, 7 and 9, plus 8 when more than one entity in GameState.imz has Direction
    /// 0; for example, three entities with two of them at Direction 0 add code 8. Everyone gets
    /// code 13. All of these codes go to OnPointer.
    /// </summary>
    protected void BuildLevelMenu() {
      ObjectList menu = new ObjectList();
      if (levelId == GameBootstrap.Connection.Team) {
        menu.Add(new DrawCommand(StringTable.Text218, 6, this));
        menu.Add(new DrawCommand(StringTable.Text276, 7, this));
        int freeWalkers = 0;
        for (int i = 0; i < GameState.imz.GetCount(); i++) {
          if (((EntityBase)GameState.imz.GetAt(i)).Direction == 0) {
            freeWalkers++;
          }
        }
        if (freeWalkers > 1) {
          menu.Add(new DrawCommand(StringTable.Text021, 8, this));
        }
        menu.Add(new DrawCommand(StringTable.Text019, 9, this));
      }
      menu.Add(new DrawCommand(StringTable.Text023, 13, this));
      ScrollableListMenu.GetInstance().Open(menu);
    }

    public override void OnClose() {
      MainScene.jaw().OnEnter();
    }

    /// <summary>
    /// Sets the bottom buttons for unit editing: code 9, which OnCommand uses to leave and restore
    /// the unit, and code 17, which OnPointer uses to remove the selected unit. The cursor starts
    /// at the player's position.
    /// </summary>
    private void EnterUnitEditMode() {
      ItemLeft = new DrawCommand(StringTable.Text248, 9);
      ItemUp = new DrawCommand(StringTable.Text137, 17, this);
      isHovering = true;
      cursorX = GameBootstrap.Connection.X;
      cursorY = GameBootstrap.Connection.Y;
      GameState.iqr(GameBootstrap.Connection);
    }

    /// <summary>
    /// Code 10 opens categories, 11 the tile palette, and 12 unit editing; code 12 is offered only
    /// when the level has at least one unit.
    /// </summary>
    protected void BuildUnitMenu() {
      ObjectList menu = new ObjectList();
      menu.Add(new DrawCommand(StringTable.Text277, 10, this));
      menu.Add(new DrawCommand(StringTable.Text278, 11, this));
      if (units.GetCount() > 0) {
        menu.Add(new DrawCommand(StringTable.Text279, 12, this));
      }
      ScrollableListMenu.GetInstance().Open(menu);
    }

    /// <summary>
    /// Registers the server packet handler before any edit is sent, then takes the cursor from the
    /// player's position; palette and placement actions both start with this.
    /// </summary>
    private void BeginEditing() {
      ServerPacketHandler.Register();
      cursorX = GameBootstrap.Connection.X;
      cursorY = GameBootstrap.Connection.Y;
      GameState.iqr(GameBootstrap.Connection);
    }

    /// <summary>
    /// These commands have no listener passed, unlike most menus built in this class.
    /// </summary>
    protected void BuildToolMenu() {
      ObjectList menu = new ObjectList();
      menu.Add(new DrawCommand(StringTable.Text281, 11));
      menu.Add(new DrawCommand(StringTable.Text282, 12));
      menu.Add(new DrawCommand(StringTable.Text137, 13));
      ScrollableListMenu.GetInstance().Open(menu);
    }

    /// <summary>
    /// Lists entities in imz with Direction 0 that are on another team. Choosing one sends that
    /// entity's team through SendCommand.
    /// </summary>
    protected void BuildUnitTypeMenu() {
      ObjectList menu = new ObjectList();
      for (int i = 0; i < GameState.imz.GetCount(); i++) {
        Walker walker = (Walker)GameState.imz.GetAt(i);
        if (walker.Direction == 0 && walker.Team != GameBootstrap.Connection.Team) {
          menu.Add(new DrawCommand(walker.Label, new ItemInfoAction(walker)));
        }
      }
      ScrollableListMenu.GetInstance().Open(menu);
    }

    /// <summary>
    /// When the tile descriptors have not arrived, requests them and opens a wait box. The reply is
    /// expected through SetTileTypes, which then opens the palette.
    /// </summary>
    protected void EnsureTileTypes() {
      if (tileTypes == null) {
        ServerPacketHandler.Register();
        PacketSender.GetInstance().SendRefresh();
        GameScreen.OpenWaitBox();
      }
    }

    /// <summary>
    /// Turns off palette mode and clears the active tile first, so nothing is painted while a new
    /// tile is being chosen. Each listed button keeps its own copy of the loop index for its
    /// action.
    /// </summary>
    private void ShowTilePalette() {
      isPaletteOpen = false;
      Instance.paletteTile = -1;
      ObjectList palette = new ObjectList();
      for (int i = 0; i < tileTypes.Length; i++) {
        int tileIndex = i;
        if (tileTypes[i].X != -1 || tileTypes[i].Y != -1) {
          palette.Add(new PaletteButton(tileTypes[i].Text + StringResources.ovt() + GameScreen.FormatCountPair(tileTypes[i].X, tileTypes[i].Y, true) + StringResources.ovu(), new PaletteSelectAction(this, tileIndex), tileIndex));
        }
      }
      // The strip is opened only when at least one tile is repaintable, with 70x70 cells whose top
      // is at ScreenHeight - 80.
      if (palette.GetCount() > 0) {
        ItemMenu.GetInstance().Open(palette, GameScreen.CenterX, GameScreen.ScreenHeight - 70 - 10, 70, 70);
      }
    }

    /// <summary>
    /// Clears hover and selection state and the three bottom buttons. If GameState.ird returns null
    /// for the player's team, the player is also sent back to spawn.
    /// </summary>
    private void ClearSelection() {
      hoverUnitIndex = -1;
      selectedDefinitionIndex = -1;
      isHovering = false;
      isLevelLocked = false;
      ItemUp = null;
      ItemDown = null;
      ItemLeft = null;
      if (GameState.ird(GameBootstrap.Connection.Team) == null) {
        ResetPlayerToSpawn();
      }
    }

    /// <summary>
    /// Builds one menu entry per category, where the category is the part of a definition's Label
    /// before the separator string from GetString224. Labels without the separator are skipped, and
    /// a category already in the menu is not added again, so two labels sharing prefix A give a
    /// single A entry.
    /// </summary>
    private void ShowCategories() {
      ObjectList menu = new ObjectList();
      for (int i = 0; i < ItemCatalog.gcj.GetCount(); i++) {
        ObjectDefinition definition = (ObjectDefinition)ItemCatalog.gcj.GetAt(i);
        if (definition.Level != 0) {
          // Outside kind 4, only definitions with Level 1 or 2 count; in kind 4, any nonzero Level
          // does.
          if (levelKind != 4 && (definition.Level == 1 || definition.Level == 2) || levelKind == 4) {
            int separator = definition.Label.IndexOf(StringResources.GetString224());
            if (separator != -1) {
              int found = 0;
              string category = definition.Label.Substring(0, separator);
              for (int j = 0; j < menu.GetCount(); j++) {
                if (((DrawCommand)menu.GetAt(j)).Label.Equals(category)) {
                  found = 1;
                }
              }
              if (found == 0 || menu.GetCount() == 0) {
                menu.Add(new DrawCommand(category, new CategorySearchAction(Instance, category)));
              }
            }
          }
        }
      }
      ScrollableListMenu.GetInstance().Open(menu);
    }

    /// <summary>
    /// Lists the definitions whose Label contains the category anywhere (IndexOf, not a prefix
    /// test), showing the text after the first separator as the name. Both the name and the
    /// category are stored in each row's action.
    /// </summary>
    private void ShowRecipes(string category) {
      ClearSelection();
      currentCategory = category;
      ObjectList recipes = new ObjectList();
      int height = 90;
      for (int i = 0; i < ItemCatalog.gcj.GetCount(); i++) {
        ObjectDefinition definition = (ObjectDefinition)ItemCatalog.gcj.GetAt(i);
        int position = definition.Label.IndexOf(category);
        if (definition.Level != 0 && position != -1) {
          if (levelKind != 4 && (definition.Level == 1 || definition.Level == 2) || levelKind == 4) {
            string name = definition.Label.Substring(definition.Label.IndexOf(StringResources.GetString224()) + 1);
            // Cost text starts from GetString5. Value is formatted with Text028 and Height with
            // rsp(), and the GetString196 joiner goes between them only when both are positive.
            string cost = StringResources.GetString5();
            if (definition.Value > 0) {
              cost = cost + GameScreen.FormatNumber(definition.Value) + StringTable.Text028;
            }
            if (definition.Height > 0) {
              if (definition.Value > 0) {
                cost += StringResources.GetString196();
              }
              cost = cost + GameScreen.FormatNumber(definition.Height) + StringResources.rsp();
            }
            int definitionIndex = i;
            int rowHeight = height;
            recipes.Add(new RecipeButton(StringResources.GetString5(), new PlaceStartAction(this, definitionIndex, name), definition, name, cost, rowHeight));
          }
        }
      }
      // Rows are 90 high and the menu sits 100 above the screen bottom. The overlay action reopens
      // the category list, so backing out returns to categories.
      if (recipes.GetCount() > 0) {
        ItemMenu.GetInstance().Open(recipes, GameScreen.CenterX, GameScreen.ScreenHeight - height - 10, 120, height);
        ItemMenu.GetInstance().activeOverlay = new RefreshListAction(this);
      }
    }

    /// <summary>
    /// Returns true and shows a message when the object cannot go at pixel position x,y. The
    /// coordinates are first shifted by 12 so integer division by 24 picks the cell under the
    /// object's centre; for example, x = 30 becomes 42, which is column 1.
    /// </summary>
    private bool IsPlacementBlocked(ObjectDefinition definition, int x, int y) {
      x += 12;
      y += 12;
      // Objects that are not Level 2 or 4 need their anchor cell and every cell in their Effect
      // offsets to hold the free mark 80.
      if (definition.Level != 2 && definition.Level != 4) {
        if (GameState.imt[y / 24 * GameState.MapColumns + x / 24] != 80) {
          GameScreen.OpenDialog(StringTable.Text285);
          return true;
        }
        for (int i = 0; i < definition.Effect.GetCount(); i++) {
          GridPoint offset = (GridPoint)definition.Effect.GetAt(i);
          if (GameState.imt[((y + 12) / 24 + offset.Y) * GameState.MapColumns + ((x + 12) / 24 + offset.X)] != 80) {
            GameScreen.OpenDialog(StringTable.Text285);
            return true;
          }
        }
      } else {
        // Level 2 and 4 objects clash with another unit whose TypeId equals this definition's
        // Category in the same cell; the unit being moved (selectedUnitIndex) is excluded. message
        // keeps its GetString5 value unless a clash is found.
        string message = StringResources.GetString5();
        for (int j = 0; j < units.GetCount(); j++) {
          MapObject unit = (MapObject)units.GetAt(j);
          if (unit.TypeId == definition.Category && j != selectedUnitIndex && x / 24 == unit.X / 24 && y / 24 == unit.Y / 24) {
            message = StringTable.Text286;
            break;
          }
        }
        if (!message.Equals(StringResources.GetString5())) {
          GameScreen.OpenDialog(message);
          return true;
        }
        if (definition.Level == 2 || definition.Level == 4) {
          // Level 2 and 4 objects also need a free floor cell (80) whose cell directly above is
          // marked 88, the value LoadLevel gives wall-class tiles.
          if (GameState.imt[y / 24 * GameState.MapColumns + x / 24] != 80 || GameState.imt[(y / 24 - 1) * GameState.MapColumns + x / 24] != 88) {
            GameScreen.OpenDialog(StringTable.Text287);
            return true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Runs the placement check at placeX/placeY first. If that passes, it offers a choice whose
    /// two accept actions create the object with variant 1 or 2, and a third action cancels.
    /// </summary>
    private void ConfirmPlacement(int definitionIndex, string category) {
      ObjectDefinition definition = (ObjectDefinition)ItemCatalog.gcj.GetAt(definitionIndex);
      if (IsPlacementBlocked(definition, placeX, placeY)) {
        return;
      }
      GameScreen.ShowChoice(definition.Value, definition.Height, new PlaceNewAction(this, definition, 1, category), new PlaceNewAction(this, definition, 2, category), new CancelPlacementAction(this), -1, category, StringResources.GetString5());
    }

    /// <summary>
    /// Units whose cell is floor under a wall are moved down by one pixel before their cells are
    /// marked. The new unit joins both the level list and the global entity list, which is then
    /// passed to GameState.iqp.
    /// </summary>
    public void AddUnit(MapObject unit) {
      if (IsBelowWall(unit)) {
        unit.Y++;
      }
      units.Add(unit);
      GameState.Entities.Add(unit);
      ApplyUnitTiles(unit);
      GameState.iqp(GameState.Entities);
    }

    /// <summary>
    /// Paints paletteTile into the cell under the cursor centre. It refuses cells whose tile is not
    /// repaintable and cells of the other class; for example, with wallTileStart 10, paletteTile 3
    /// cannot replace tile 12.
    /// </summary>
    protected void ApplyPaletteTile() {
      if (selectedDefinitionIndex == -1) {
        return;
      }
      int cell = (cursorY + 12) / 24 * GameState.MapColumns + (cursorX + 12) / 24;
      if (tileTypes[GameState.TileMap[cell]].Y == -1 && tileTypes[GameState.TileMap[cell]].X == -1) {
        GameScreen.OpenDialog(StringTable.Text285);
        return;
      }
      if (paletteTile < wallTileStart && GameState.TileMap[cell] >= wallTileStart || paletteTile >= wallTileStart && GameState.TileMap[cell] < wallTileStart) {
        GameScreen.OpenDialog(StringTable.Text285);
        return;
      }
      lastPlacedX = cursorX;
      lastPlacedY = cursorY;
      GameState.TileMap[(cursorY + 12) / 24 * GameState.MapColumns + (cursorX + 12) / 24] = (short)paletteTile;
    }

    /// <summary>
    /// When no editing mode is active, pointer input goes to ScreenLimits.iqt only if EventBus.gie
    /// is false, the Hud is not the current scene, and there is at most one touch and no pinch. The
    /// player's idle state is reset as well.
    /// </summary>
    public override void Tick() {
      base.Tick();
      if (!isPlacingRecipe && !isPlacingUnit && !isPaletteOpen) {
        if (!EventBus.gie && Gameplay.Hud.dnv() != GameScreen.CurrentScene && UnityEngine.Input.touchCount <= 1 && !GameScreen.IsPinching) {
          GameScreen.ScreenLimits.iqt();
        }
        GameBootstrap.Connection.ResetIdle();
        return;
      }
      // The order gives recipe/unit editing priority over new-object placement, and placement
      // priority over palette painting, if more than one flag is set.
      if (isPlacingRecipe) {
        UpdateUnitEditInput();
        return;
      }
      if (isPlacingUnit) {
        UpdatePlacementInput();
        return;
      }
      if (isPaletteOpen) {
        UpdatePaletteInput();
      }
    }

    /// <summary>
    /// Treats a touch as a tap only if it stays within 10 pixels on both axes. Moving further ends
    /// the press and raises IsTouchBegan again, so the gesture is then handled as a fresh touch
    /// instead of painting.
    /// </summary>
    private void UpdatePaletteInput() {
      if (GameScreen.IsTouchBegan) {
        GameScreen.IsTouchBegan = false;
        isPressing = true;
      }
      if (isPressing) {
        if (GameScreen.IsTouchActive) {
          if (TrigMath.Abs(GameScreen.GetDragDeltaX()) > 10 || TrigMath.Abs(GameScreen.GetDragDeltaY()) > 10) {
            isPressing = false;
            GameScreen.IsTouchBegan = true;
          }
        }
        if (GameScreen.IsDragging) {
          GameScreen.IsDragging = false;
          isPressing = false;
          if (TrigMath.Abs(GameScreen.GetDragDeltaX()) < 10 && TrigMath.Abs(GameScreen.GetDragDeltaY()) < 10) {
            // Screen pointer to world cell: divide by the scale, add the camera offset, then
            // divide by 24. For example, PointerX 300, Scale 2 and ViewX 40 give 190, which is
            // column 7.
            int column = (int)(GameScreen.PointerX / Controller.Scale + CameraViewport.GetShared().ViewX) / 24;
            int row = (int)(GameScreen.PointerY / Controller.Scale + CameraViewport.GetShared().ViewY) / 24;
            int cell = row * GameState.MapColumns + column;
            // Painting requires the cell to be inside the map, not -1, in the same floor/wall
            // class as paletteTile, and repaintable according to tileTypes.
            if (column >= 0 && column < GameState.MapColumns && row >= 0 && row < GameState.MapRows && GameState.TileMap[cell] != -1 && (paletteTile < wallTileStart && GameState.TileMap[cell] < wallTileStart || paletteTile >= wallTileStart && GameState.TileMap[cell] >= wallTileStart)) {
              if (tileTypes[GameState.TileMap[cell]].Y != -1 || tileTypes[GameState.TileMap[cell]].X != -1) {
                GameState.TileMap[row * GameState.MapColumns + column] = (short)paletteTile;
              }
            }
          }
        }
      }
      GameScreen.ScreenLimits.iqq();
    }

    /// <summary>
    /// When a touch begins, it is tested against the object's sprite box (start a drag), then the
    /// confirm handle, then the cancel handle; only the first hit counts.
    /// </summary>
    private void UpdatePlacementInput() {
      if (GameScreen.IsTouchBegan) {
        int worldX = (int)(GameScreen.PointerX / Controller.Scale + CameraViewport.GetShared().ViewX);
        int worldY = (int)(GameScreen.PointerY / Controller.Scale + CameraViewport.GetShared().ViewY);
        ObjectDefinition definition = (ObjectDefinition)ItemCatalog.gcj.GetAt(placingDefinitionIndex);
        TextureImage image = ItemCatalog.gde(definition.SpriteId).Image;
        if (worldX > placeX + definition.OffsetX && worldX < placeX + definition.OffsetX + image.TileWidth() && worldY > placeY + definition.OffsetY && worldY < placeY + definition.OffsetY + image.TileHeight()) {
          isPressing = true;
          dragStartX = placeX;
          dragStartY = placeY;
          GameScreen.IsTouchBegan = false;
        } else if (GameScreen.PointInRectInt((int)((placeX + definition.OffsetX - handleSheet.TileWidth - handleSheet.TileWidth / 2 - 3 - (int)CameraViewport.GetShared().ViewX) * Controller.Scale), (int)((placeY + definition.OffsetY - handleSheet.TileHeight - handleSheet.TileHeight / 2 - 3 - (int)CameraViewport.GetShared().ViewY) * Controller.Scale), (int)(32f * Controller.Scale), (int)(32f * Controller.Scale))) {
          GameScreen.IsTouchBegan = false;
          isPressing = true;
          confirmPressed = 1;
        } else if (GameScreen.PointInRectInt((int)((placeX + definition.OffsetX + image.Width + handleSheet.TileWidth - handleSheet.TileWidth / 2 - 3 - (int)CameraViewport.GetShared().ViewX) * Controller.Scale), (int)((placeY + definition.OffsetY - handleSheet.TileHeight - handleSheet.TileHeight / 2 - 3 - (int)CameraViewport.GetShared().ViewY) * Controller.Scale), (int)(32f * Controller.Scale), (int)(32f * Controller.Scale))) {
          GameScreen.IsTouchBegan = false;
          isPressing = true;
          cancelPressed = 1;
        }
      }
      if (isPressing) {
        if (GameScreen.IsTouchActive) {
          // Once the press moves more than 10 pixels, sliding off a pressed handle cancels that
          // handle's press. Otherwise the object follows the drag, with the delta divided by Scale
          // to turn screen pixels into world pixels.
          if (TrigMath.Abs(GameScreen.GetDragDeltaX()) > 10 || TrigMath.Abs(GameScreen.GetDragDeltaY()) > 10) {
            ObjectDefinition dragged = (ObjectDefinition)ItemCatalog.gcj.GetAt(placingDefinitionIndex);
            TextureImage draggedImage = ItemCatalog.gde(dragged.SpriteId).Image;
            if (confirmPressed == 1 && !GameScreen.PointInRectInt(placeX + dragged.OffsetX - handleSheet.TileWidth - handleSheet.TileWidth / 2 - 3 - (int)CameraViewport.GetShared().ViewX, placeY + dragged.OffsetY - handleSheet.TileHeight - handleSheet.TileHeight / 2 - 3 - (int)CameraViewport.GetShared().ViewY, 32, 32)) {
              confirmPressed = 0;
            } else if (cancelPressed == 1 && !GameScreen.PointInRectInt(placeX + dragged.OffsetX + draggedImage.TileWidth() + handleSheet.TileWidth - handleSheet.TileWidth / 2 - 3 - (int)CameraViewport.GetShared().ViewX, placeY + dragged.OffsetY - handleSheet.TileHeight - handleSheet.TileHeight / 2 - 3 - (int)CameraViewport.GetShared().ViewY, 32, 32)) {
              cancelPressed = 0;
            } else {
              placeX = (int)(dragStartX - GameScreen.GetDragDeltaX() / Controller.Scale);
              placeY = (int)(dragStartY - GameScreen.GetDragDeltaY() / Controller.Scale);
            }
          }
        }
        if (GameScreen.IsDragging) {
          GameScreen.IsDragging = false;
          isPressing = false;
          // On release, confirm takes the text after the label's separator and runs the placement
          // check and choice. Cancel drops placement mode and reopens the recipe list of the
          // current category. Both handle flags are then cleared.
          if (confirmPressed == 1) {
            ObjectDefinition placed = (ObjectDefinition)ItemCatalog.gcj.GetAt(placingDefinitionIndex);
            string category = placed.Label.Substring(placed.Label.IndexOf(StringResources.GetString224()) + 1);
            ConfirmPlacement(placingDefinitionIndex, category);
          } else if (cancelPressed == 1) {
            Instance.ClearSelection();
            GameScreen.CloseOverlays();
            placingDefinitionIndex = -1;
            isPlacingUnit = false;
            ShowRecipes(currentCategory);
          }
          cancelPressed = confirmPressed = 0;
        }
      }
      GameScreen.ScreenLimits.iqq();
    }

    /// <summary>
    /// Two-phase unit editing. With nothing selected, the first unit whose sprite box contains the
    /// touch is picked: its cells are freed and its centre position is recorded. Once
    /// isUnitSelected is set, touches are tested against the unit's sprite (drag), the left handle
    /// (confirm), the right handle (cancel) and the top handle (rotate).
    /// </summary>
    private void UpdateUnitEditInput() {
      if (GameScreen.IsTouchBegan) {
        if (!isUnitSelected) {
          for (int i = 0; i < units.GetCount(); i++) {
            MapObject unit = (MapObject)units.GetAt(i);
            ObjectDefinition definition = null;
            // Units flagged UseAltTable take their definition from GameState.irb instead of the
            // item catalog. Sprites whose frame LastUsed is -1 cannot be hit.
            if (unit.UseAltTable) {
              definition = GameState.irb(unit.TypeId);
            } else {
              definition = ItemCatalog.GetDefinition(unit.TypeId);
            }
            SpriteFrame frame = ItemCatalog.gde(definition.SpriteId);
            if (frame.LastUsed != -1 && GameScreen.PointInRectInt((int)((unit.X + definition.OffsetX - CameraViewport.GetShared().ViewX) * Controller.Scale), (int)((unit.Y + definition.OffsetY - CameraViewport.GetShared().ViewY) * Controller.Scale), (int)(frame.Image.TileWidth() * Controller.Scale), (int)(frame.Image.TileHeight() * Controller.Scale))) {
              GameScreen.IsTouchBegan = false;
              isPressing = true;
              selectedUnitIndex = i;
              selectedOriginX = dragStartX = unit.X + 12;
              selectedOriginY = dragStartY = unit.Y + 12;
              ClearUnitTiles(unit);
              break;
            }
          }
        } else {
          MapObject selected = (MapObject)units.GetAt(selectedUnitIndex);
          ObjectDefinition definition = null;
          if (selected.UseAltTable) {
            definition = GameState.irb(selected.TypeId);
          } else {
            definition = ItemCatalog.GetDefinition(selected.TypeId);
          }
          SpriteFrame frame = ItemCatalog.gde(definition.SpriteId);
          if (frame.LastUsed == -1) {
            return;
          }
          if (GameScreen.PointInRectInt((int)((selected.X + definition.OffsetX - CameraViewport.GetShared().ViewX) * Controller.Scale), (int)((selected.Y + definition.OffsetY - CameraViewport.GetShared().ViewY) * Controller.Scale), (int)(frame.Image.TileWidth() * Controller.Scale), (int)(frame.Image.TileHeight() * Controller.Scale))) {
            dragStartX = selected.X;
            dragStartY = selected.Y;
            isPressing = true;
            GameScreen.IsTouchBegan = false;
          } else if (GameScreen.PointInRectInt((int)((selected.ScreenX() - handleSheet.TileWidth - handleSheet.TileWidth / 2 - 3 - (int)CameraViewport.GetShared().ViewX) * Controller.Scale), (int)((selected.ScreenY() - handleSheet.TileHeight - handleSheet.TileHeight / 2 - 3 - (int)CameraViewport.GetShared().ViewY) * Controller.Scale), (int)(32f * Controller.Scale), (int)(32f * Controller.Scale))) {
            confirmPressed = 1;
            isPressing = true;
            GameScreen.IsTouchBegan = false;
          } else if (GameScreen.PointInRectInt((int)((selected.ScreenX() + selected.CachedWidth + handleSheet.TileWidth - handleSheet.TileWidth / 2 - 3 - (int)CameraViewport.GetShared().ViewX) * Controller.Scale), (int)((selected.ScreenY() - handleSheet.TileHeight - handleSheet.TileHeight / 2 - 3 - (int)CameraViewport.GetShared().ViewY) * Controller.Scale), (int)(32f * Controller.Scale), (int)(32f * Controller.Scale))) {
            cancelPressed = 1;
            isPressing = true;
            GameScreen.IsTouchBegan = false;
          } else if (GameScreen.PointInRectInt((int)((selected.ScreenX() + selected.CachedWidth / 2 - handleSheet.TileWidth / 2 - 3 - (int)CameraViewport.GetShared().ViewX) * Controller.Scale), (int)((selected.ScreenY() - handleSheet.TileHeight * 2 - handleSheet.TileHeight / 2 - 3 - (int)CameraViewport.GetShared().ViewY) * Controller.Scale), (int)(32f * Controller.Scale), (int)(32f * Controller.Scale))) {
            rotatePressed = 1;
            isPressing = true;
            GameScreen.IsTouchBegan = false;
          }
        }
      }
      if (isPressing) {
        // A unit only moves while it is already selected and a drag anchor exists. X and OriginX
        // are set together so the easing in Update2 does not pull it back toward its old origin.
        if (GameScreen.IsTouchActive && selectedUnitIndex != -1 && isUnitSelected && dragStartX != -1) {
          if (TrigMath.Abs(GameScreen.GetDragDeltaX()) > 10 || TrigMath.Abs(GameScreen.GetDragDeltaY()) > 10) {
            MapObject dragged = (MapObject)units.GetAt(selectedUnitIndex);
            dragged.X = dragged.OriginX = (int)(dragStartX - GameScreen.GetDragDeltaX() / Controller.Scale);
            dragged.Y = dragged.OriginY = (int)(dragStartY - GameScreen.GetDragDeltaY() / Controller.Scale);
          }
        }
        // On release, a short tap (within 10 pixels) on an already-selected unit goes to
        // ReleaseSelectedUnit, which acts on any pressed handle flag. Any other release of a
        // picked unit marks it selected.
        if (GameScreen.IsDragging) {
          GameScreen.IsDragging = false;
          isPressing = false;
          dragStartX = dragStartY = -1;
          if (selectedUnitIndex != -1) {
            if (isUnitSelected && TrigMath.Abs(GameScreen.GetDragDeltaX()) <= 10 && TrigMath.Abs(GameScreen.GetDragDeltaY()) <= 10) {
              ReleaseSelectedUnit();
            } else {
              isUnitSelected = true;
            }
          }
        }
      }
      GameScreen.ScreenLimits.iqq();
    }

    /// <summary>
    /// Completes a handle tap. confirmPressed is cleared before the placement check, so after a
    /// blocked confirm the unit stays selected and the handle has to be tapped again.
    /// </summary>
    private void ReleaseSelectedUnit() {
      MapObject unit = (MapObject)units.GetAt(selectedUnitIndex);
      ItemDown = null;
      if (confirmPressed == 1) {
        confirmPressed = 0;
        if (!IsPlacementBlocked(ItemCatalog.GetDefinition(unit.TypeId), unit.X, unit.Y)) {
          // Sends the old cell (origin centre / 24) and the new cell under the unit's centre
          // together with its Tint, before the position is snapped locally.
          PacketSender.GetInstance().SendPartyOrder(unit.TypeId, selectedOriginX / 24, selectedOriginY / 24, (unit.X + 12) / 24, (unit.Y + 12) / 24, unit.Tint);
          hoverUnitIndex = -1;
          selectedDefinitionIndex = -1;
          // Snaps to the cell under the centre; for example, X = 35 gives (35 + 12) / 24 * 24 =
          // 24.
          unit.X = unit.OriginX = (unit.X + 12) / 24 * 24;
          unit.Y = unit.OriginY = (unit.Y + 12) / 24 * 24;
          // The cell the unit left is set back to free (80) before the unit's cells are marked at
          // the new origin.
          int previousCell = selectedOriginY / 24 * GameState.MapColumns + selectedOriginX / 24;
          GameState.imt[previousCell] = 80;
          ApplyUnitTiles(unit);
          GameState.iqp(GameState.Entities);
          EnterUnitEditMode();
          isUnitSelected = false;
          selectedUnitIndex = -1;
          return;
        }
      } else {
        if (cancelPressed == 1) {
          // Cancel only resets the origin, snapped to the old cell; Update2 then eases X and Y
          // back toward it.
          unit.OriginX = selectedOriginX / 24 * 24;
          unit.OriginY = selectedOriginY / 24 * 24;
          cancelPressed = 0;
          selectedUnitIndex = -1;
          isUnitSelected = false;
          ApplyUnitTiles(unit);
          return;
        }
        if (rotatePressed == 1) {
          rotatePressed = 0;
          rotateCommand.Invoke();
        }
      }
    }

    /// <summary>
    /// Applies fling momentum to the shared camera unless an overlay or modal is open. Each frame
    /// the view moves by velocity / 15 and the velocity loses one twentieth; for example, 300 moves
    /// 20 pixels and leaves 285.
    /// </summary>
    public void UpdateCameraBounds() {
      if (GameScreen.OverlayScreen != null || GameScreen.ActiveModal != null) {
        return;
      }
      if (CameraViewport.GetShared().FlingVelocityY != 0f) {
        // A 100-pixel soft zone before each limit adds extra decay. Passing the limit clamps the
        // view there and reverses the velocity at one sixth, which gives a small bounce.
        if (CameraViewport.GetShared().ViewY + CameraViewport.GetShared().FlingVelocityY / 15f < -(GameScreen.ViewHeight / 3 - 100)) {
          if (CameraViewport.GetShared().ViewY + CameraViewport.GetShared().FlingVelocityY / 15f < -(GameScreen.ViewHeight / 3)) {
            CameraViewport.GetShared().ViewY = CameraViewport.GetShared().TargetY = -(GameScreen.ViewHeight / 3);
            CameraViewport.GetShared().FlingVelocityY /= 6f;
            CameraViewport.GetShared().FlingVelocityY *= -1f;
          } else {
            CameraViewport.GetShared().FlingVelocityY -= CameraViewport.GetShared().FlingVelocityY / 20f;
          }
        }
        if (CameraViewport.GetShared().ViewY + CameraViewport.GetShared().FlingVelocityY / 15f > CameraViewport.GetShared().MaxY + GameState.TileSize - 100f) {
          if (CameraViewport.GetShared().ViewY + CameraViewport.GetShared().FlingVelocityY / 15f >= CameraViewport.GetShared().MaxY + GameState.TileSize) {
            CameraViewport.GetShared().ViewY = CameraViewport.GetShared().TargetY = CameraViewport.GetShared().MaxY + GameState.TileSize;
            CameraViewport.GetShared().FlingVelocityY /= 6f;
            CameraViewport.GetShared().FlingVelocityY *= -1f;
          } else {
            CameraViewport.GetShared().FlingVelocityY -= CameraViewport.GetShared().FlingVelocityY / 20f;
          }
        }
        CameraViewport.GetShared().ViewY += CameraViewport.GetShared().FlingVelocityY / 15f;
        CameraViewport.GetShared().TargetY = CameraViewport.GetShared().ViewY;
        CameraViewport.GetShared().FlingVelocityY -= CameraViewport.GetShared().FlingVelocityY / 20f;
      }
      if (CameraViewport.GetShared().FlingVelocityX != 0f) {
        // Horizontal limits are one tile beyond either edge, from -TileSize to MaxX + TileSize.
        // The vertical top limit is -(ViewHeight / 3).
        if (CameraViewport.GetShared().ViewX + CameraViewport.GetShared().FlingVelocityX / 15f < -GameState.TileSize + 100) {
          if (CameraViewport.GetShared().ViewX + CameraViewport.GetShared().FlingVelocityX / 15f < -GameState.TileSize) {
            CameraViewport.GetShared().ViewX = CameraViewport.GetShared().TargetX = -GameState.TileSize;
            CameraViewport.GetShared().FlingVelocityX /= 6f;
            CameraViewport.GetShared().FlingVelocityX *= -1f;
          } else {
            CameraViewport.GetShared().FlingVelocityX -= CameraViewport.GetShared().FlingVelocityX / 20f;
          }
        }
        if (CameraViewport.GetShared().ViewX + CameraViewport.GetShared().FlingVelocityX / 15f > CameraViewport.GetShared().MaxX + GameState.TileSize - 100f) {
          if (CameraViewport.GetShared().ViewX + CameraViewport.GetShared().FlingVelocityX / 15f >= CameraViewport.GetShared().MaxX + GameState.TileSize) {
            CameraViewport.GetShared().ViewX = CameraViewport.GetShared().TargetX = CameraViewport.GetShared().MaxX + GameState.TileSize;
            CameraViewport.GetShared().FlingVelocityX /= 6f;
            CameraViewport.GetShared().FlingVelocityX *= -1f;
          } else {
            CameraViewport.GetShared().FlingVelocityX -= CameraViewport.GetShared().FlingVelocityX / 20f;
          }
        }
        CameraViewport.GetShared().ViewX += CameraViewport.GetShared().FlingVelocityX / 15f;
        CameraViewport.GetShared().TargetX = CameraViewport.GetShared().ViewX;
        CameraViewport.GetShared().FlingVelocityX -= CameraViewport.GetShared().FlingVelocityX / 20f;
      }
    }

    /// <summary>
    /// Unless a unit is being moved by keys, every unit eases toward its origin by half the
    /// remaining distance (integer division) and snaps once within 1 pixel. For example, X 0 toward
    /// 48 goes 24, 36, 42, 45, 46, 47, then 48.
    /// </summary>
    public override void Update2() {
      UpdateCameraBounds();
      MainScene.jaw().Update2();
      if (hoverUnitIndex == -1) {
        for (int i = 0; i < units.GetCount(); i++) {
          MapObject unit = (MapObject)units.GetAt(i);
          if (TrigMath.Abs(unit.X - unit.OriginX) > 1 || TrigMath.Abs(unit.Y - unit.OriginY) > 1) {
            unit.X += (unit.OriginX - unit.X) / 2;
            unit.Y += (unit.OriginY - unit.Y) / 2;
          } else {
            unit.X = unit.OriginX;
            unit.Y = unit.OriginY;
          }
        }
      }
      // When nothing is hovered or locked and the bar has no left button, it takes GameState.ini
      // while the main scene has one.
      if (!isHovering && !isLevelLocked && ItemLeft == null && MainScene.jaw().ItemLeft != null) {
        ItemLeft = GameState.ini;
      }
      if (isHovering) {
        blinkCounter++;
        if (blinkCounter > 5) {
          blinkCounter = 0;
        }
      }
    }

    public override void Draw(GuiPainter painter) {
      DrawContent(painter);
      base.Draw(painter);
      GameScreen.FlushCanvas(painter);
    }

    /// <summary>
    /// Works out the visible cell range from the camera, clamped to the map, then outlines free
    /// (80) cells. Level 2 and 4 objects get only free floor cells that sit directly under a wall
    /// tile, and row 0 is skipped so the cell above always exists.
    /// </summary>
    private void DrawPlacementGrid(GuiPainter painter, ObjectDefinition definition) {
      float lastColumn = (CameraViewport.GetShared().ViewX + GameScreen.ScreenWidth) / GameState.TileSize + 1f;
      if (lastColumn > GameState.MapColumns) {
        lastColumn = GameState.MapColumns;
      }
      float lastRow = (CameraViewport.GetShared().ViewY + GameScreen.ViewHeight) / GameState.TileSize + 1f;
      if (lastRow > GameState.MapRows) {
        lastRow = GameState.MapRows;
      }
      int firstColumn = (int)(CameraViewport.GetShared().ViewX / GameState.TileSize);
      if (firstColumn < 0) {
        firstColumn = 0;
      }
      int firstRow = (int)(CameraViewport.GetShared().ViewY / GameState.TileSize);
      if (firstRow < 0) {
        firstRow = 0;
      }
      if (definition.Level == 2 || definition.Level == 4) {
        for (int row = firstRow; row < lastRow; row++) {
          for (int column = firstColumn; column < lastColumn; column++) {
            if (row > 0 && GameState.TileMap[row * GameState.MapColumns + column] != -1 && GameState.imt[row * GameState.MapColumns + column] == 80 && GameState.TileMap[row * GameState.MapColumns + column] < wallTileStart && GameState.TileMap[row * GameState.MapColumns + column - GameState.MapColumns] >= wallTileStart) {
              DrawCell(painter, 2 + column * 24, 2 + row * 24, 0, 20);
            }
          }
        }
        return;
      }
      for (int row = firstRow; row < lastRow; row++) {
        for (int column = firstColumn; column < lastColumn; column++) {
          if (GameState.TileMap[row * GameState.MapColumns + column] != -1 && GameState.imt[row * GameState.MapColumns + column] == 80) {
            DrawCell(painter, 2 + column * 24, 2 + row * 24, 0, 20);
          }
        }
      }
    }

    /// <summary>
    /// Scales the GUI by Controller.Scale around the origin and undoes it at the end with 1 /
    /// Scale. The two calls must stay paired, or later drawing keeps the scaled matrix.
    /// </summary>
    public override void DrawContent(GuiPainter painter) {
      UnityEngine.GUIUtility.ScaleAroundPivot(new UnityEngine.Vector2(Controller.Scale, Controller.Scale), UnityEngine.Vector2.zero);
      GameScreen.ScreenLimits.iqq(painter);
      // While a palette tile is active, outlines each visible cell it could repaint: same
      // floor/wall class and a repaintable tile type.
      if (isPaletteOpen && paletteTile != -1) {
        float lastColumn = (CameraViewport.GetShared().ViewX + GameScreen.ScreenWidth) / GameState.TileSize + 1f;
        if (lastColumn > GameState.MapColumns) {
          lastColumn = GameState.MapColumns;
        }
        int firstRow = (int)(CameraViewport.GetShared().ViewY / GameState.TileSize);
        float lastRow = (CameraViewport.GetShared().ViewY + GameScreen.ViewHeight) / GameState.TileSize + 1f;
        if (lastRow > GameState.MapRows) {
          lastRow = GameState.MapRows;
        }
        int firstColumn = (int)(CameraViewport.GetShared().ViewX / GameState.TileSize);
        if (firstColumn < 0) {
          firstColumn = 0;
        }
        if (firstRow < 0) {
          firstRow = 0;
        }
        for (int row = firstRow; row < lastRow; row++) {
          for (int column = firstColumn; column < lastColumn; column++) {
            if (GameState.TileMap[row * GameState.MapColumns + column] != -1) {
              if (paletteTile < wallTileStart && GameState.TileMap[row * GameState.MapColumns + column] < wallTileStart || paletteTile >= wallTileStart && GameState.TileMap[row * GameState.MapColumns + column] >= wallTileStart) {
                if (tileTypes[GameState.TileMap[row * GameState.MapColumns + column]].Y != -1 || tileTypes[GameState.TileMap[row * GameState.MapColumns + column]].X != -1) {
                  DrawCell(painter, 2 + column * 24, 2 + row * 24, 0, 20);
                }
              }
            }
          }
        }
      }
      // A selected unit gets the placement grid of its definition; a new object being placed gets
      // the grid of the dragged definition.
      if (selectedUnitIndex != -1 && isUnitSelected) {
        MapObject unit = (MapObject)units.GetAt(selectedUnitIndex);
        DrawPlacementGrid(painter, ItemCatalog.GetDefinition(unit.TypeId));
      } else if (isPlacingUnit && placingDefinitionIndex != -1) {
        ObjectDefinition definition = (ObjectDefinition)ItemCatalog.gcj.GetAt(placingDefinitionIndex);
        DrawPlacementGrid(painter, definition);
      }
      GameScreen.ScreenLimits.iqv(painter);
      if (selectedUnitIndex != -1 && isUnitSelected) {
        MapObject unit = (MapObject)units.GetAt(selectedUnitIndex);
        // Draws confirm (left), cancel (right) and rotate (above) at positions matching the hit
        // boxes in UpdateUnitEditInput.
        handleSheet.DrawTileScaled(0, unit.ScreenX() - handleSheet.TileWidth, unit.ScreenY() - handleSheet.TileHeight, 0, 3, painter);
        handleSheet.DrawTileScaled(1, unit.ScreenX() + unit.CachedWidth + handleSheet.TileWidth, unit.ScreenY() - handleSheet.TileHeight, 0, 3, painter);
        handleSheet.DrawTileScaled(2, unit.ScreenX() + unit.CachedWidth / 2, unit.ScreenY() - handleSheet.TileHeight * 2, 0, 3, painter);
        // The centre marker alternates between two colour pairs every 10 frames of a 20-frame
        // cycle: a 5x5 outer square with a 3x3 inner square.
        if (GameScreen.FrameCounter % 20 >= 10) {
          painter.SetColor(458496);
        } else {
          painter.SetColor(2662437);
        }
        painter.DrawOutline(unit.X + 12 - 2, unit.Y + 12 - 2, 5f, 5f);
        if (GameScreen.FrameCounter % 20 >= 10) {
          painter.SetColor(9239945);
        } else {
          painter.SetColor(6804068);
        }
        painter.DrawOutline(unit.X + 12 - 2 + 1, unit.Y + 12 - 2 + 1, 3f, 3f);
      } else if (isPlacingUnit && placingDefinitionIndex != -1) {
        // A new object is drawn at its offset sprite position with only confirm and cancel
        // handles; there is no rotate before it is placed.
        ObjectDefinition definition = (ObjectDefinition)ItemCatalog.gcj.GetAt(placingDefinitionIndex);
        TextureImage image = ItemCatalog.gde(definition.SpriteId).Image;
        painter.DrawImageAt(image, placeX + definition.OffsetX, placeY + definition.OffsetY, 0);
        handleSheet.DrawTileScaled(0, placeX + definition.OffsetX - handleSheet.TileWidth, placeY + definition.OffsetY - handleSheet.TileHeight, 0, 3, painter);
        handleSheet.DrawTileScaled(1, placeX + definition.OffsetX + image.TileWidth() + handleSheet.TileWidth, placeY + definition.OffsetY - handleSheet.TileHeight, 0, 3, painter);
        if (GameScreen.FrameCounter % 20 >= 10) {
          painter.SetColor(458496);
        } else {
          painter.SetColor(2662437);
        }
        painter.DrawOutline(placeX + 12 - 2, placeY + 12 - 2, 5f, 5f);
        if (GameScreen.FrameCounter % 20 >= 10) {
          painter.SetColor(9239945);
        } else {
          painter.SetColor(6804068);
        }
        painter.DrawOutline(placeX + 12 + 1 - 2, placeY + 12 + 1 - 2, 3f, 3f);
      }
      UnityEngine.GUIUtility.ScaleAroundPivot(new UnityEngine.Vector2(1f / Controller.Scale, 1f / Controller.Scale), UnityEngine.Vector2.zero);
    }

    /// <summary>
    /// Draws an outline one pixel smaller than size; the grid callers pass 20 with a 2-pixel inset
    /// inside each 24-pixel cell.
    /// </summary>
    private void DrawCell(GuiPainter painter, int x, int y, int colorIndex, int size) {
      painter.SetColor(highlightColors[colorIndex]);
      painter.DrawOutline(x, y, size - 1, size - 1);
    }

    /// <summary>
    /// When locked or hovering with a definition, outlines the valid cells for that definition:
    /// floor under wall for Level 2 and 4, free cells otherwise. Without that, selectionMode 0
    /// outlines repaintable wall-class tiles and mode 1 floor-class tiles, and the chosen tile is
    /// drawn at the cursor. A cursor frame in colour 1 follows when selectionMode is set.
    /// </summary>
    public void DrawUnitHandles(GuiPainter painter) {
      if (isLevelLocked || hoverUnitIndex != -1) {
        if (selectedDefinitionIndex != -1) {
          ObjectDefinition definition = (ObjectDefinition)ItemCatalog.gcj.GetAt(selectedDefinitionIndex);
          if (definition.Level == 2 || definition.Level == 4) {
            for (int i = 0; i < GameState.TileMap.Length; i++) {
              if (i >= GameState.MapColumns && GameState.TileMap[i] < wallTileStart && GameState.TileMap[i - GameState.MapColumns] >= wallTileStart) {
                DrawCell(painter, 2 + i % GameState.MapColumns * 24, 2 + i / GameState.MapColumns * 24, 0, 20);
              }
            }
          } else {
            for (int i = 0; i < GameState.imt.Length; i++) {
              if (GameState.imt[i] == 80) {
                if (i % GameState.MapColumns != cursorX || i / GameState.MapColumns != cursorY) {
                  DrawCell(painter, 2 + i % GameState.MapColumns * 24, 2 + i / GameState.MapColumns * 24, 0, 20);
                }
              }
            }
          }
        }
      } else if (selectedDefinitionIndex != -1) {
        for (int i = 0; i < GameState.imt.Length; i++) {
          // The tileTypes.Length bound keeps wall-class tile numbers from indexing past the
          // descriptor array.
          if (selectionMode == 0 && GameState.TileMap[i] >= wallTileStart && GameState.TileMap[i] < tileTypes.Length && (tileTypes[GameState.TileMap[i]].Y != -1 || tileTypes[GameState.TileMap[i]].X != -1) || selectionMode == 1 && GameState.TileMap[i] < wallTileStart) {
            DrawCell(painter, 2 + i % GameState.MapColumns * 24, 2 + i / GameState.MapColumns * 24, 0, 20);
          }
        }
        GameState.imp.DrawTileScaled(selectedDefinitionIndex, cursorX - viewOffsetX, cursorY - viewOffsetY, 0, 0, painter);
      }
      if (selectionMode != -1) {
        DrawCell(painter, cursorX - viewOffsetX, cursorY - viewOffsetY, 1, 24);
      }
    }

    /// <summary>
    /// Needs levelData already loaded, since its image decides exit tiles and the tile sheet. Rows
    /// come from tiles.Length / columns; for example, 120 tiles in 12 columns make 10 rows, and any
    /// remainder is dropped.
    /// </summary>
    public void LoadLevel(sbyte kind, int owner, short[] tiles, sbyte columns, ObjectList levelUnits, ObjectList actors) {
      levelKind = kind;
      levelId = owner;
      units = levelUnits;
      GameState.MapColumns = columns;
      GameState.MapRows = (short)(tiles.Length / columns);
      GameState.TileMap = tiles;
      if (levelKind == 4) {
        GameScreen.ScreenLimits.iqp(111, false);
      } else {
        GameScreen.ScreenLimits.iqp(68 + levelKind, false);
      }
      GameState.inn = -1;
      int exitX = -1;
      int exitCount = 0;
      // Walks column by column: tiles below wallTileStart are marked 80 and the rest 88.
      for (int column = 0; column < columns; column++) {
        for (int row = 0; row < GameState.MapRows; row++) {
          if (GameState.TileMap[row * columns + column] < wallTileStart) {
            GameState.imt[row * columns + column] = 80;
          } else {
            GameState.imt[row * columns + column] = 88;
          }
        }
        // Bottom-row cells holding the last tile of the sheet (image height / 24 - 1) count as
        // exits: they take the tile from the row above and are marked 21.
        if (GameState.TileMap[(GameState.MapRows - 1) * columns + column] == levelData.Image.TileHeight() / 24 - 1) {
          GameState.TileMap[(GameState.MapRows - 1) * columns + column] = GameState.TileMap[(GameState.MapRows - 2) * columns + column];
          GameState.imt[(GameState.MapRows - 1) * columns + column] = 21;
          exitCount++;
          if (exitX == -1) {
            exitX = column * 24;
          }
        }
      }
      // Spawn x is the first exit column plus half the exit run; for example, exits in columns 5
      // and 6 give 120 + 24 = 144. Spawn y is 30 above the map bottom; with 10 rows that is 210.
      spawnPoint = new GridPoint(exitX + exitCount * 24 / 2, GameState.MapRows * 24 - 30);
      GameBootstrap.Connection.X = spawnPoint.X;
      GameBootstrap.Connection.Y = spawnPoint.Y;
      Enemy enemy = GameState.ire(GameBootstrap.Connection.Team);
      if (enemy != null) {
        enemy.SetPosition(GameBootstrap.Connection.X, GameBootstrap.Connection.Y);
        enemy.ResetMovement();
      }
      CameraViewport.GetShared().RecalculateBounds(70 + levelKind);
      GameState.imp = new TileSheet(levelData.Image, 24, 24);
      // Each actor remembers its start position, and actors of other teams are passed to
      // GameState.iqq.
      for (int i = 0; i < actors.GetCount(); i++) {
        Actor actor = (Actor)actors.GetAt(i);
        actor.StartX = actor.X;
        actor.StartY = actor.Y;
        if (actor.Team != GameBootstrap.Connection.Team) {
          GameState.iqq(actor);
        }
      }
      int lastX = 0;
      int lastY = 0;
      for (int i = 0; i < units.GetCount(); i++) {
        MapObject unit = (MapObject)units.GetAt(i);
        // A unit at (0,0) has no position yet. It takes the first free cell, which is marked at
        // once so the next such unit finds another cell, and the placement is reported with old
        // cell 0,0. If no free cell is left, it reuses the last assigned position.
        if (unit.X == 0 && unit.Y == 0) {
          int placed = 0;
          for (int cell = 0; cell < GameState.TileMap.Length; cell++) {
            if (GameState.imt[cell] == 80) {
              unit.X = unit.OriginX = cell % GameState.MapColumns * 24;
              unit.Y = unit.OriginY = cell / GameState.MapColumns * 24;
              lastX = unit.X;
              lastY = unit.Y;
              placed = 1;
              ApplyUnitTiles(unit);
              PacketSender.GetInstance().SendPartyOrder(unit.TypeId, 0, 0, unit.X / 24, unit.Y / 24, unit.Tint);
              break;
            }
          }
          if (placed == 0) {
            unit.X = lastX;
            unit.Y = lastY;
            PacketSender.GetInstance().SendPartyOrder(unit.TypeId, 0, 0, unit.X / 24, unit.Y / 24, unit.Tint);
          }
        }
        if (IsBelowWall(unit)) {
          unit.Y++;
        }
      }
      MainScene.jaw().RefreshCursor();
      // Despite the name, this adds every unit to the entity list and marks its cells.
      RemoveUnits(units);
      Show();
      GameScreen.CloseOverlays();
      // When the whole map is narrower than the screen, the camera is shifted so the map is
      // centred. For example, screen 800 and a map width of 480 after scaling gives ViewX -160.
      if (GameScreen.ScreenWidth >= GameState.MapColumns * GameState.TileSize * Controller.Scale) {
        CameraViewport.GetShared().TargetX = CameraViewport.GetShared().ViewX = -(GameScreen.ScreenWidth - GameState.MapColumns * GameState.TileSize * Controller.Scale) / 2f;
      }
    }

    /// <summary>
    /// True for ordinary (not Level 2 or 4) units whose own cell is floor-class while the cell
    /// above is wall-class; callers then move the unit down one pixel.
    /// </summary>
    private bool IsBelowWall(MapObject unit) {
      if (ItemCatalog.GetDefinition(unit.TypeId).Level != 2 && ItemCatalog.GetDefinition(unit.TypeId).Level != 4) {
        int above = (unit.Y / 24 - 1) * GameState.MapColumns + unit.X / 24;
        if (GameState.TileMap[above] >= wallTileStart && GameState.TileMap[unit.Y / 24 * GameState.MapColumns + unit.X / 24] < wallTileStart) {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Returns true when a sheet is in memory or the cached one matches the requested height.
    /// Otherwise it keeps, or creates, a placeholder with that height, sends SendClose and returns
    /// false. SaveLevelData later fills the image.
    /// </summary>
    private bool EnsureLevelData(short height) {
      if (levelData == null) {
        LoadCachedLevelData();
        if (levelData == null || height != levelData.Height) {
          if (levelData == null) {
            levelData = new FrameData();
            levelData.Height = height;
          }
          PacketSender.GetInstance().SendClose();
          return false;
        }
        return true;
      }
      return true;
    }

    /// <summary>
    /// Reads the cached record in the same order SaveLevelData writes it: height, wallTileStart,
    /// byte length, image bytes. Exceptions are swallowed, so a partly read record leaves whatever
    /// fields were set before the failure.
    /// </summary>
    private FrameData LoadCachedLevelData() {
      ResourceReader reader = ItemCatalog.gcy(StringResources.rsq());
      if (reader == null) {
        return null;
      }
      levelData = new FrameData();
      try {
        levelData.Height = reader.ReadShort();
        wallTileStart = reader.ReadShort();
        sbyte[] image = new sbyte[reader.ReadUInt()];
        reader.ReadBytes(ref image);
        levelData.Image = TrigMath.ToAd(ByteConverter.ToBytes(image));
        reader.ResetPosition();
      } catch (System.Exception) {
      }
      return levelData;
    }

    /// <summary>
    /// Updates wallTileStart and the image, then stores height, split index and image bytes under
    /// the same key LoadCachedLevelData reads. It relies on levelData already existing, as
    /// EnsureLevelData's placeholder does.
    /// </summary>
    public void SaveLevelData(sbyte[] image, int splitIndex) {
      wallTileStart = (short)splitIndex;
      levelData.Image = TrigMath.ToAd(ByteConverter.ToBytes(image));
      SbyteReader writer = new SbyteReader();
      try {
        writer.WriteInt16(levelData.Height);
        writer.WriteInt16((short)splitIndex);
        writer.AppendSByteArray(image);
        PrefsStorage.Save(StringResources.rsq(), writer.ReadSbytes());
        writer.ClearBuffer();
      } catch (System.Exception) {
      }
      // A pending slot chosen earlier is equipped and cleared; otherwise overlays just close.
      if (MainScene.lastSelectedSlot != -1) {
        PacketSender.GetInstance().SendEquip(MainScene.lastSelectedSlot);
        MainScene.lastSelectedSlot = -1;
        return;
      }
      GameScreen.CloseOverlays();
    }

    public override void OnCommand(int command) {
      switch (command) {
        case 0:
          ApplyPaletteTile();
          break;
        case 1:
          selectionMode = -1;
          // Commit of palette edits relies on originalTiles from the first palette selection. The
          // formation is sent with flag 0 only if some tile differs, then the player returns to
          // spawn and the palette state and bottom buttons are cleared.
          int changed = 0;
          for (int i = 0; i < originalTiles.Length; i++) {
            if (originalTiles[i] != GameState.TileMap[i]) {
              changed = 1;
              break;
            }
          }
          if (changed == 1) {
            PacketSender.GetInstance().SendFormation(GameState.TileMap, 0);
            GameScreen.OpenWaitBox();
          }
          ResetPlayerToSpawn();
          isPaletteOpen = false;
          paletteTile = -1;
          isHovering = false;
          ItemDown = null;
          ItemUp = null;
          ItemLeft = null;
          break;
        case 3:
          BuildToolMenu();
          break;
        case 4:
          ClearSelection();
          isPlacingRecipe = false;
          CameraViewport.SkipAutoCenter = false;
          break;
        case 5:
          ShowTilePalette();
          break;
        case 8:
          Gameplay.ChoiceDialog.GetInstance().Hide();
          break;
        // Leaves unit editing: any selected unit's origin goes back to its recorded centre and
        // easing moves it there.
        case 9:
          ClearSelection();
          cancelPressed = 0;
          if (selectedUnitIndex != -1) {
            MapObject unit = (MapObject)units.GetAt(selectedUnitIndex);
            unit.OriginX = selectedOriginX;
            unit.OriginY = selectedOriginY;
          }
          selectedUnitIndex = -1;
          isUnitSelected = false;
          isPlacingRecipe = false;
          break;
        // Codes 50 and 51 come from the ShowLoadError box: 50 resends the formation with flag 1,
        // and 51 restores the snapshot and drops it.
        case 50:
          PacketSender.GetInstance().SendFormation(GameState.TileMap, 1);
          GameScreen.OpenWaitBox();
          break;
        case 51:
          GameState.TileMap = originalTiles;
          originalTiles = null;
          SceneUpdateHandler.Register();
          break;
        case 53:
          PacketSender4.GetInstance().SendIntZ(0);
          GameScreen.OpenWaitBox();
          break;
        // Codes 100 and 101 send the text typed into the current modal screen.
        case 100:
          PacketSender.GetInstance().SendTextCommand(GameScreen.ModalScreen.GetText(), 0, 0);
          GameScreen.CloseOverlays();
          break;
        case 101:
          PacketSender4.GetInstance().SendStringSbyte(GameScreen.ModalScreen.GetText(), 0);
          break;
      }
    }

    /// <summary>
    /// Code 0 asks whether to resend (50) or discard (51). Any other code shows the message,
    /// restores the snapshot for code 2, drops the snapshot, returns the player to spawn and
    /// recomputes camera bounds.
    /// </summary>
    public void ShowLoadError(short code, string message) {
      GameScreen.CloseOverlays();
      if (code == 0) {
        GameScreen.MessageBox.Open(message, new DrawCommand(StringTable.Text014, 50), new DrawCommand(StringTable.Text015, 51));
        return;
      }
      GameScreen.OpenDialog(message);
      if (code == 2) {
        GameState.TileMap = originalTiles;
      }
      originalTiles = null;
      SceneUpdateHandler.Register();
      GameBootstrap.Connection.X = spawnPoint.X;
      GameBootstrap.Connection.Y = spawnPoint.Y;
      CameraViewport.GetShared().RecalculateBounds(70 + levelKind);
    }

    /// <summary>
    /// Second half of EnsureTileTypes: stores the descriptors, closes the wait box and opens the
    /// palette.
    /// </summary>
    public void SetTileTypes(LabelInfo[] types) {
      tileTypes = types;
      GameScreen.CloseOverlays();
      ShowTilePalette();
    }

    /// <summary>
    /// Counts the units whose cell matches this unit's, itself included, and frees the Effect cells
    /// only when it is alone. For example, with two units stacked in one cell the count is 2 and
    /// the marks stay for the other unit.
    /// </summary>
    private void ClearUnitTiles(MapObject unit) {
      int sharing = 0;
      for (int i = 0; i < units.GetCount(); i++) {
        MapObject other = (MapObject)units.GetAt(i);
        if (other.X / 24 == unit.X / 24 && other.Y / 24 == unit.Y / 24) {
          sharing++;
        }
      }
      if (sharing == 1) {
        ObjectDefinition definition = ItemCatalog.GetDefinition(unit.TypeId);
        for (int i = 0; i < definition.Effect.GetCount(); i++) {
          GridPoint offset = (GridPoint)definition.Effect.GetAt(i);
          GameState.imt[(unit.Y / 24 + offset.Y) * GameState.MapColumns + (unit.X / 24 + offset.X)] = 80;
        }
      }
    }

    /// <summary>
    /// Candidate positions are divided by 24 but the argument's are not, so the argument must carry
    /// cell coordinates. The first unit with that cell and the same TypeId is returned, or null.
    /// </summary>
    private MapObject FindUnit(MapObject unit) {
      for (int i = 0; i < units.GetCount(); i++) {
        MapObject candidate = (MapObject)units.GetAt(i);
        if (candidate.X / 24 == unit.X && candidate.Y / 24 == unit.Y && candidate.TypeId == unit.TypeId) {
          return candidate;
        }
      }
      return null;
    }

    /// <summary>
    /// Removes the matched unit from the global and level lists, frees its cells, re-registers the
    /// scene update handler and closes overlays.
    /// </summary>
    public void RemoveUnit(MapObject unit) {
      MapObject found = FindUnit(unit);
      GameState.Entities.Remove(found);
      units.Remove(found);
      ClearUnitTiles(found);
      SceneUpdateHandler.Register();
      GameScreen.CloseOverlays();
    }

    protected void RemoveUnits(ObjectList list) {
      for (int i = 0; i < list.GetCount(); i++) {
        MapObject unit = (MapObject)list.GetAt(i);
        GameState.Entities.Add(unit);
        ApplyUnitTiles(unit);
      }
      GameState.iqp(GameState.Entities);
    }

    /// <summary>
    /// Marks the unit's Effect cells relative to its origin cell. The mark is 112 or 111 for the
    /// two special categories, otherwise 79 for Width 1, 67 for Width 2, and 88 for anything else.
    /// For example, origin (48,72) with offsets (0,0) and (1,0) marks cells (2,3) and (3,3).
    /// </summary>
    public void ApplyUnitTiles(MapObject unit) {
      ObjectDefinition definition = ItemCatalog.GetDefinition(unit.TypeId);
      sbyte mark = 88;
      if (definition.Category == unitTypeB) {
        mark = 112;
      } else if (definition.Category == unitTypeA) {
        mark = 111;
      } else if (definition.Width == 1) {
        mark = 79;
      } else if (definition.Width == 2) {
        mark = 67;
      }
      for (int i = 0; i < definition.Effect.GetCount(); i++) {
        GridPoint offset = (GridPoint)definition.Effect.GetAt(i);
        GameState.imt[(unit.OriginY / 24 + offset.Y) * GameState.MapColumns + (unit.OriginX / 24 + offset.X)] = mark;
      }
    }

    /// <summary>
    /// Mode 0 stores the pending action and shows the main scene. With level data ready, it equips
    /// any pending slot or switches to input mode 1 and closes overlays; without it, overlays stay
    /// open until SaveLevelData. Other modes copy each returned actor's PendingAction onto the
    /// waiting actor of the same team, then show the list.
    /// </summary>
    public void ApplyMenuResult(int mode, int action, short height, ObjectList actors) {
      if (mode == 0) {
        GameBootstrap.Connection.PendingAction = (sbyte)action;
        MainScene.jaw().Show();
        if (EnsureLevelData(height)) {
          if (MainScene.lastSelectedSlot != -1) {
            PacketSender.GetInstance().SendEquip(MainScene.lastSelectedSlot);
            MainScene.lastSelectedSlot = -1;
            return;
          }
          GameScreen.InputMode = 1;
          GameScreen.CloseOverlays();
          return;
        }
        GameScreen.InputMode = 1;
        return;
      }
      for (int i = 0; i < actors.GetCount(); i++) {
        Actor actor = (Actor)actors.GetAt(i);
        Actor waiting = Resources2.ihs(actor.Team);
        if (actor != null && waiting != null) {
          waiting.PendingAction = actor.PendingAction;
        }
      }
      GameScreen.CloseOverlays();
      ReturnToLevelList();
    }

    /// <summary>
    /// Passes the key to the event bus before normal key handling.
    /// </summary>
    public override void OnKey(int index) {
      EventBus.gio().gip(index, this);
      base.OnKey(index);
    }

    public void Say(string message) { ShowMessage(message); }

    public void ShowMessage(string message) {
      MainScene.jaw().jbf(message);
    }

    /// <summary>
    /// Asks for the actor list when it is missing (setting ifu to 2), or sends SendSkillUse(1) once
    /// when ifw is set. Otherwise it shows the actors whose PendingAction equals levelKind, with a
    /// button of code 2 that equips the highlighted one.
    /// </summary>
    public void ReturnToLevelList() {
      if (Resources2.ifs == null) {
        GameScreen.OpenWaitBox();
        PacketSender2.GetInstance().SendNegativeCommand();
        Resources2.ifu = 2;
        return;
      }
      if (Resources2.ifw) {
        Resources2.ifw = false;
        GameScreen.OpenWaitBox();
        PacketSender.GetInstance().SendSkillUse(1);
        return;
      }
      ObjectList matching = new ObjectList();
      for (int i = 0; i < Resources2.ifs.GetCount(); i++) {
        Actor actor = (Actor)Resources2.ifs.GetAt(i);
        if (actor.PendingAction == levelKind) {
          matching.Add(actor);
        }
      }
      if (matching.GetCount() == 0) {
        if (GameScreen.CurrentScene == Resources2.ihl()) {
          Resources2.ihl().ifm.Show();
        }
        GameScreen.OpenDialog(StringTable.Text288);
        return;
      }
      Resources2.ihl().Show();
      Resources2.ihl().igc = true;
      Resources2.WaitingList = matching;
      Resources2.ihl().ihm();
      Resources2.ihl().ItemDown = new DrawCommand(StringTable.Text042, 2, this);
    }

    /// <summary>
    /// When the player's pending action is this kind or -1, offers codes 0 and 1 (edit own level or
    /// browse others); otherwise it goes straight to the list.
    /// </summary>
    public void SelectUnitType(int kind) {
      levelKind = (sbyte)kind;
      if (GameBootstrap.Connection.PendingAction == kind || GameBootstrap.Connection.PendingAction == -1) {
        ObjectList menu = new ObjectList();
        menu.Add(new DrawCommand(StringTable.Text290, 0, this));
        menu.Add(new DrawCommand(StringTable.Text291, 1, this));
        ScrollableListMenu.GetInstance().Open(menu);
        return;
      }
      ReturnToLevelList();
    }

    public override void OnPointer(int choice, int value) {
      Actor actor;
      ObjectList menu;
      TextField[] fields;
      DrawCommand confirm;
      switch (choice) {
        case 0:
          PacketSender.GetInstance().SendEquip(GameBootstrap.Connection.Team);
          GameScreen.OpenWaitBox();
          break;
        case 1:
          ReturnToLevelList();
          break;
        case 2:
          // Equips the team of the actor at the list screen's selected index.
          actor = (Actor)Resources2.WaitingList.GetAt(Resources2.ihl().ifx);
          PacketSender.GetInstance().SendEquip(actor.Team);
          GameScreen.OpenWaitBox();
          break;
        case 4:
          menu = new ObjectList();
          menu.Add(new DrawCommand(StringTable.Text300, 14, this));
          menu.Add(new DrawCommand(StringTable.Text019, 15, this));
          ScrollableListMenu.GetInstance().Open(menu);
          break;
        case 6:
          PacketSender4.GetInstance().SendEmptyTa();
          break;
        case 7:
          BuildUnitMenu();
          break;
        case 8:
          BuildUnitTypeMenu();
          break;
        case 9:
          TouchKeyboard.Open(StringTable.Text177 + StringResources.GetString224(), TouchKeyboard.MultilineMode, StringResources.GetString5(), new SaveNameAction(), false);
          break;
        case 10:
          ShowCategories();
          break;
        case 11:
          if (tileTypes == null) {
            EnsureTileTypes();
          } else {
            ShowTilePalette();
          }
          break;
        case 12:
          isPlacingRecipe = true;
          EnterUnitEditMode();
          break;
        case 13:
          MainScene.jaw().OnEnter();
          break;
        case 14:
          Gameplay.Hud.dnv().Leave();
          GameScreen.OpenDialogWith(StringTable.Text262, new ResetGameAction());
          break;
        case 15:
          // Three text fields share one ConfirmAction; the first field gets focus, and the
          // dialog's up button (code 8) hides it.
          fields = new TextField[3];
          for (int i = 0; i < 3; i++) {
            fields[i] = new TextField(StringResources.GetString5(), this, new ConfirmAction(fields));
            fields[i].SetMode(TouchKeyboard.MultilineMode);
          }
          fields[0].SetFocus(true);
          confirm = new DrawCommand(StringTable.Text248, new ConfirmAction(fields));
          Gameplay.Hud.dnv().Leave();
          Gameplay.ChoiceDialog.GetInstance().ShowOptions(fields, StringTable.Text247, StringTable.TripleGroups, confirm, GameScreen.ViewHeight);
          Gameplay.ChoiceDialog.GetInstance().Show();
          Gameplay.ChoiceDialog.GetInstance().ItemUp = new DrawCommand(StringTable.Text003, 8);
          break;
        // Flipping between Tint 0 and 2 is sent as a move whose old and new cells are both the
        // unit's recorded cell.
        case 16: {
          if (selectedUnitIndex == -1) {
            break;
          }
          MapObject unit = (MapObject)units.GetAt(selectedUnitIndex);
          if (unit.Tint == 0) {
            unit.Tint = 2;
          } else {
            unit.Tint = 0;
          }
          PacketSender.GetInstance().SendPartyOrder(unit.TypeId, selectedOriginX / 24, selectedOriginY / 24, selectedOriginX / 24, selectedOriginY / 24, unit.Tint);
          break;
        }
        // Units of type unitTypeA cannot be removed here. Other units get a confirmation, and the
        // selection is dropped at once.
        case 17: {
          if (selectedUnitIndex == -1) {
            break;
          }
          MapObject unit = (MapObject)units.GetAt(selectedUnitIndex);
          if (unit.TypeId != unitTypeA) {
            GameScreen.OpenDialogWith(StringTable.Text284, new UnitMenuAction(unit));
            cancelPressed = 0;
            selectedUnitIndex = -1;
            isUnitSelected = false;
          }
          break;
        }
        case 3:
        case 5:
          break;
      }
    }

    /// <summary>
    /// Finds the first unit in the cursor's cell, then handles key actions: 11 starts a key move
    /// (the unit's cells are freed and its origin is kept in movingUnitOrigin), 12 flips Tint, 13
    /// asks to remove it. Actions 11 to 13 show Text280 when no unit is there.
    /// </summary>
    public override void OnKeyUp(int action) {
      int unitIndex = -1;
      for (int i = 0; i < units.GetCount(); i++) {
        MapObject candidate = (MapObject)units.GetAt(i);
        if (candidate.X / 24 == cursorX / 24 && candidate.Y / 24 == cursorY / 24) {
          unitIndex = i;
          break;
        }
      }
      MapObject unit = null;
      if (unitIndex != -1) {
        unit = (MapObject)units.GetAt(unitIndex);
      }
      switch (action) {
        case 5:
          MainScene.jaw().OnEnter();
          break;
        case 11: {
          if (unitIndex == -1) {
            GameScreen.OpenDialog(StringTable.Text280);
            break;
          }
          hoverUnitIndex = unitIndex;
          // Picks the first catalog definition whose Category equals the unit's TypeId; that
          // definition drives the highlight grid.
          for (int j = 0; j < ItemCatalog.gcj.GetCount(); j++) {
            if (((ObjectDefinition)ItemCatalog.gcj.GetAt(j)).Category == unit.TypeId) {
              selectedDefinitionIndex = j;
              break;
            }
          }
          ItemUp = null;
          ItemLeft = null;
          ItemDown = null;
          ClearUnitTiles(unit);
          movingUnitOrigin = new GridPoint(cursorX / 24, cursorY / 24, unit.TypeId);
          break;
        }
        case 12:
          if (unitIndex == -1) {
            GameScreen.OpenDialog(StringTable.Text280);
            break;
          }
          if (unit.Tint == 0) {
            unit.Tint = 2;
          } else {
            unit.Tint = 0;
          }
          PacketSender.GetInstance().SendPartyOrder(unit.TypeId, cursorX / 24, cursorY / 24, cursorX / 24, cursorY / 24, unit.Tint);
          break;
        case 13:
          if (unitIndex == -1) {
            GameScreen.OpenDialog(StringTable.Text280);
            break;
          }
          GameScreen.OpenDialogWith(StringTable.Text284, new UnitMenuAction(unit));
          break;
      }
    }

    /// <summary>
    /// Drops both swap lists, sends location 21 with 0 and resets GameState.inn.
    /// </summary>
    public void ClearSwapLists() {
      rightList = null;
      leftList = null;
      NetworkSender.GetInstance().SendLocation(21, 0);
      GameState.inn = -1;
    }

    /// <summary>
    /// Always keeps the lists for later refreshes, but builds the dialog only when the formation
    /// editor is not the current scene. The left list is the first tab and the right list the
    /// second.
    /// </summary>
    public void ShowSwapDialog(ObjectList left, ObjectList right, int context, sbyte kind) {
      leftList = left;
      rightList = right;
      swapContext = context;
      swapKind = kind;
      ObjectList leftItems = MainScene.jaw().ItemCells(left, GameBootstrap.Connection.Team, 3, StringTable.Text224, true, false, (IResettable)null);
      ObjectList rightItems = MainScene.jaw().ItemCells(right, GameBootstrap.Connection.Team, 2, StringTable.Text224, true, false, (IResettable)null);
      if (GameScreen.CurrentScene == FormationEditor.instance) {
        return;
      }
      Gameplay.Hud.dlc = true;
      Gameplay.Hud.dnv().dnx(new string[]{StringTable.Text320, StringTable.Text218}, new ObjectList[]{leftItems, rightItems}, (ObjectList)null, (sbyte[])null);
      DrawCommand moveCommand = MainScene.jaw().UseItemCommand(left, 1, 1, false);
      DrawCommand closeCommand = new DrawCommand(StringTable.Text002, 4, this);
      Gameplay.Hud.dnv().dnx(moveCommand, 0);
      Gameplay.Hud.dnv().dnx(closeCommand, 1);
      if (GameScreen.CurrentScene != Gameplay.Hud.dnv()) {
        Gameplay.Hud.dnv().Show();
        Gameplay.Hud.dlc = true;
      }
    }

    public void PromptLevelName() {
      TouchKeyboard.Open(StringTable.Text177, TouchKeyboard.MultilineMode, StringResources.GetString5(), new LoadNameAction(), false);
    }

    /// <summary>
    /// On success, moves the item at the Hud's selected index from the active tab's list to the
    /// other list, then rebuilds the dialog.
    /// </summary>
    public void OnSwapConfirmed(bool accepted, string message) {
      if (!accepted) {
        GameScreen.OpenDialog(message);
        return;
      }
      int tab = Gameplay.Hud.dkg;
      int index = Gameplay.Hud.dko;
      if (tab == 0) {
        Item item = (Item)leftList.GetAt(index);
        rightList.Add(item);
        leftList.Remove(item);
      } else {
        Item item = (Item)rightList.GetAt(index);
        leftList.Add(item);
        rightList.Remove(item);
      }
      RefreshSwapDialog();
      GameScreen.CloseOverlays();
    }

    /// <summary>
    /// Rebuilds the dialog while keeping the active tab and selection. The index falls back to 0 if
    /// it now points past the end; for example, index 4 in a tab left with 4 items becomes 0.
    /// </summary>
    public void RefreshSwapDialog() {
      int tab = Gameplay.Hud.dkg;
      int index = Gameplay.Hud.dko;
      Gameplay.Hud.dnv().Leave();
      ShowSwapDialog(leftList, rightList, swapContext, swapKind);
      Gameplay.Hud.dkg = tab;
      Gameplay.Hud.dnv().dob();
      if (index >= Gameplay.Hud.dnv().dkh[tab].GetCount()) {
        index = 0;
      }
      Gameplay.Hud.dko = index;
      Gameplay.Hud.dnv().dok();
      GameScreen.HudPanel.SetTarget(Gameplay.Hud.dko);
    }

    /// <summary>
    /// All arrays are parallel and read up to names.Length, so each must be at least that long. A
    /// null costs array gives -1, which UnitButton treats as no price line.
    /// </summary>
    public void ShowUnitList(sbyte kind, string title, string[] names, short[] spritesA, short[] levels, string[] descriptions, string[] levelNames, int[] costs, short[] spritesB) {
      ObjectList list = new ObjectList();
      for (int i = 0; i < names.Length; i++) {
        list.Add(new UnitButton(StringTable.Text042, new ShowLevelAction(kind, levels[i], levelNames[i]), i, names[i], spritesA[i], levels[i], descriptions[i], costs == null ? -1 : costs[i], levelNames[i], spritesB[i]));
      }
      if (list.GetCount() > 0) {
        Gameplay.Hud.dnv().Show();
        Gameplay.Hud.dlc = true;
        Gameplay.Hud.dnv().dnx(new string[]{title}, new ObjectList[]{list}, (ObjectList)null, (sbyte[])null);
      }
    }

    /// <summary>
    /// First tile index of the wall class; smaller indexes count as floor. It is read from the
    /// cache and set again by SaveLevelData.
    /// </summary>
    private static short wallTileStart = 0;
    public static bool isLevelLocked = false;
    public static bool isHovering = false;
    public static bool isPlacingRecipe = false;
    private static int lastPlacedX = -1;
    private static int lastPlacedY = -1;

    private class ItemInfoAction : IResettable {
      private Walker walker;

      public ItemInfoAction(Walker target) {
        walker = target;
      }

      public void Execute() {
        PacketSender.GetInstance().SendCommand(walker.Team);
      }
    }

    private class PaletteButton : DrawCommand {
      private int tileIndex;

      public PaletteButton(string label, PaletteSelectAction action, int index) : base(label, action) {
        tileIndex = index;
      }

      /// <summary>
      /// Draws the button's tile from the level sheet, offset by one pixel.
      /// </summary>
      public override void Render(GuiPainter painter, int x, int y) {
        GameState.imp.DrawTileScaled(tileIndex, x + 1, y + 1, 0, 3, painter);
      }
    }

    private class PaletteSelectAction : IResettable {
      public readonly int tileIndex;
      private LevelScreen owner;

      public PaletteSelectAction(LevelScreen screen, int index) {
        owner = screen;
        tileIndex = index;
      }

      /// <summary>
      /// Takes the tile snapshot only on the first pick, so later picks keep the pre-edit tiles for
      /// comparison. The bottom bar gets finish (code 1) and code 5 to reopen the palette, and
      /// palette mode is turned on last, after paletteTile is set.
      /// </summary>
      public void Execute() {
        isPaletteOpen = false;
        owner.paletteTile = -1;
        owner.BeginEditing();
        if (owner.originalTiles == null) {
          owner.originalTiles = new short[GameState.TileMap.Length];
          for (int i = 0; i < GameState.TileMap.Length; i++) {
            owner.originalTiles[i] = GameState.TileMap[i];
          }
        }
        owner.ItemLeft = owner.finishPaletteCommand;
        owner.ItemUp = new DrawCommand(StringTable.Text042, 5);
        owner.ItemDown = null;
        if (owner.selectedDefinitionIndex < wallTileStart) {
          owner.selectionMode = 1;
        } else {
          owner.selectionMode = 0;
        }
        owner.paletteTile = tileIndex;
        isPaletteOpen = true;
      }
    }

    private class CategorySearchAction : IResettable {
      private readonly string category;
      private readonly LevelScreen owner;

      public CategorySearchAction(LevelScreen screen, string name) {
        category = name;
        owner = screen;
      }

      public void Execute() {
        owner.ShowRecipes(category);
      }
    }

    private class RefreshListAction : IResettable {
      private readonly LevelScreen owner;

      public RefreshListAction(LevelScreen screen) {
        owner = screen;
      }

      public void Execute() {
        owner.ShowCategories();
      }
    }

    private class RecipeButton : DrawCommand {
      public readonly ObjectDefinition definition;
      public readonly string cost;
      public readonly string name;
      private int rowHeight;

      public RecipeButton(string label, PlaceStartAction action, ObjectDefinition recipe, string recipeName, string recipeCost, int height) : base(label, action) {
        definition = recipe;
        name = recipeName;
        cost = recipeCost;
        rowHeight = height;
      }

      /// <summary>
      /// Draws the sprite, name and cost stacked around the middle of the row, spaced by font
      /// height values from Controller.
      /// </summary>
      public override void Render(GuiPainter painter, int x, int y) {
        ItemCatalog.gcy(painter, definition.SpriteId, x, y + rowHeight / 2 - Controller.box - Controller.boz - 5, 33);
        Fonts.BodyFont.DrawText(painter, name, x, y + rowHeight / 2 - Controller.box, 2);
        Fonts.ValueFont.DrawText(painter, cost, x, y + rowHeight / 2 - Controller.box - Controller.boz, 2);
      }
    }

    private class PlaceStartAction : IResettable {
      public readonly int definitionIndex;
      private string category;
      private readonly LevelScreen owner;

      public PlaceStartAction(LevelScreen screen, int index, string name) {
        category = name;
        owner = screen;
        definitionIndex = index;
      }

      /// <summary>
      /// A new object starts at the player's position, and placement mode is turned on for that
      /// definition.
      /// </summary>
      public void Execute() {
        owner.BeginEditing();
        owner.placeX = GameBootstrap.Connection.X;
        owner.placeY = GameBootstrap.Connection.Y;
        isPlacingUnit = true;
        owner.placingDefinitionIndex = definitionIndex;
      }
    }

    private class PlaceRequestAction : IResettable {
      private readonly int definitionIndex;
      private readonly string category;
      private readonly LevelScreen owner;

      public PlaceRequestAction(LevelScreen screen, int index, string name) {
        definitionIndex = index;
        category = name;
        owner = screen;
      }

      /// <summary>
      /// Records the cursor as the last placed point before running the placement check and choice.
      /// </summary>
      public void Execute() {
        lastPlacedX = owner.cursorX;
        lastPlacedY = owner.cursorY;
        owner.ConfirmPlacement(definitionIndex, category);
      }
    }

    private class CancelPlacementAction : IResettable {
      private LevelScreen owner;

      public CancelPlacementAction(LevelScreen screen) {
        owner = screen;
      }

      public void Execute() {
        owner.ClearSelection();
        GameScreen.CloseOverlays();
        owner.placingDefinitionIndex = -1;
        isPlacingUnit = false;
      }
    }

    private class PlaceNewAction : IResettable {
      private readonly ObjectDefinition definition;
      private readonly int variant;
      private LevelScreen owner;
      private string category;

      public PlaceNewAction(LevelScreen screen, ObjectDefinition recipe, int kind, string name) {
        category = name;
        owner = screen;
        definition = recipe;
        variant = kind;
      }

      /// <summary>
      /// Sends a new unit of the chosen variant at placeX/placeY. It then leaves placement mode and
      /// reopens the recipe list filtered by the string it was given.
      /// </summary>
      public void Execute() {
        MapObject unit = new MapObject(variant, owner.placeX, owner.placeY, 1, definition.Category);
        PacketSender.GetInstance().SendUnitPlacement(unit);
        owner.ClearSelection();
        GameScreen.CloseOverlays();
        owner.placingDefinitionIndex = -1;
        isPlacingUnit = false;
        owner.ShowRecipes(category);
      }
    }

    private class ResetGameAction : IResettable {
      public void Execute() {
        PacketSender4.GetInstance().SendIntZ(0);
        GameScreen.OpenWaitBox();
      }
    }

    private class SaveNameAction : IMessageSink {
      public void Invoke(string text) {
        PacketSender.GetInstance().SendTextCommand(text, 0, 0);
        GameScreen.CloseOverlays();
      }
    }

    private class ConfirmAction : IResettable {
      private readonly TextField[] fields;

      public ConfirmAction(TextField[] inputs) {
        fields = inputs;
      }

      /// <summary>
      /// Acts only when all three fields are filled, and sends the text of the first two.
      /// </summary>
      public void Execute() {
        if (MainScene.AllFilled(fields)) {
          PacketSender4.GetInstance().SendStringPairT(fields[0].GetText(), fields[1].GetText());
          GameScreen.OpenWaitBox();
          Gameplay.ChoiceDialog.GetInstance().Hide();
        }
      }
    }

    private class MoveUnitAction : IResettable {
      private readonly MapObject unit;
      private LevelScreen owner;

      public MoveUnitAction(LevelScreen screen, MapObject target) {
        owner = screen;
        unit = target;
      }

      /// <summary>
      /// Finishes a key move: the cursor cell is checked, then the stored origin and TypeId are
      /// sent with the new cell. The unit's cells are marked and it is moved down a pixel when it
      /// sits under a wall, and edit mode resumes.
      /// </summary>
      public void Execute() {
        if (owner.IsPlacementBlocked(ItemCatalog.GetDefinition(unit.TypeId), owner.cursorX, owner.cursorY)) {
          return;
        }
        PacketSender.GetInstance().SendPartyOrder(owner.movingUnitOrigin.Z, owner.movingUnitOrigin.X, owner.movingUnitOrigin.Y, owner.cursorX / 24, owner.cursorY / 24, unit.Tint);
        isLevelLocked = false;
        owner.hoverUnitIndex = -1;
        owner.selectedDefinitionIndex = -1;
        isHovering = false;
        owner.ApplyUnitTiles(unit);
        if (owner.IsBelowWall(unit)) {
          unit.Y++;
        }
        GameState.iqp(GameState.Entities);
        owner.EnterUnitEditMode();
      }
    }

    private class UnitMenuAction : IResettable {
      private MapObject unit;

      public UnitMenuAction(MapObject target) {
        unit = target;
      }

      /// <summary>
      /// Registers the server packet handler, sends the unit for removal and waits for the reply.
      /// </summary>
      public void Execute() {
        ServerPacketHandler.Register();
        PacketSender.GetInstance().SendMoveTile(unit);
        GameScreen.OpenWaitBox();
      }
    }

    private class LoadNameAction : IMessageSink {
      public void Invoke(string text) {
        PacketSender4.GetInstance().SendStringSbyte(text, 0);
      }
    }

    private class UnitButton : DrawCommand {
      private int index;
      private string name;
      private string description;
      private string levelName;
      private short spriteA, level, spriteB;
      private int cost;

      public UnitButton(string label, IResettable action, int position, string unitName, short primarySprite, short unitLevel, string unitDescription, int unitCost, string unitLevelName, short secondarySprite) : base(label, action) {
        index = position;
        name = unitName;
        spriteA = primarySprite;
        level = unitLevel;
        description = unitDescription;
        cost = unitCost;
        levelName = unitLevelName;
        spriteB = secondarySprite;
      }

      /// <summary>
      /// Acts only when Hud.dlb is set and this row is the Hud's selected index. It shows sprite A
      /// at power level 1 and sprite B otherwise as a preview when the sprite id is not -1, then
      /// adds name, description and, when cost is 0 or more, a price line.
      /// </summary>
      public override void Execute() {
        if (Gameplay.Hud.dlb && index == Gameplay.Hud.dko) {
          Gameplay.Hud.doo();
          DrawableElement element = null;
          if (GameBootstrap.Connection.PowerLevel == 1) {
            element = ItemCatalog.gdb(spriteA);
          } else {
            element = ItemCatalog.gdb(spriteB);
          }
          if (element.spriteId != -1) {
            if (GameBootstrap.Connection.PowerLevel == 1) {
              MainScene.SetPreviewItem(element);
            } else {
              MainScene.SetPreviewItem(element);
            }
          }
          Gameplay.Hud.doa(name);
          if (description != null) {
            Gameplay.Hud.doa(description);
          }
          if (cost >= 0) {
            Gameplay.Hud.doa(StringTable.Text094 + GameScreen.FormatNumber(cost) + StringResources.rvg());
          }
        }
      }

      public override void Render(GuiPainter painter, int x, int y) {
        ItemCatalog.gdb(spriteA).Draw(painter, x + Gameplay.Hud.dka / 2, y + Gameplay.Hud.dka / 2, 0, 3);
      }
    }

    private class ShowLevelAction : IResettable {
      private short level;
      private string levelName;
      private sbyte kind;

      public ShowLevelAction(sbyte unitKind, short unitLevel, string name) {
        kind = unitKind;
        level = unitLevel;
        levelName = name;
      }

      /// <summary>
      /// Asks for confirmation with the level name, then sends the kind and level pair.
      /// </summary>
      public void Execute() {
        GameScreen.OpenDialogWith(levelName, new LoadLevelAction(kind, level));
      }
    }

    private class LoadLevelAction : IResettable {
      private sbyte kind;
      private short level;

      public LoadLevelAction(sbyte unitKind, short unitLevel) {
        kind = unitKind;
        level = unitLevel;
      }

      public void Execute() {
        PacketSender4.GetInstance().SendSbyteShortPair(kind, level);
      }
    }
  }
}
