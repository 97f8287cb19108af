/*
 * Shows a modal quantity panel for buying, producing or using an item, and defines the flying
 * reward drop. BuildPlacer is a shared singleton. ConfigureKind resets it; then ConfigureCounts,
 * ConfigureFromShop, ConfigureFromRecipe or ConfigureButtons sets the two per-unit costs (Columns
 * and Rows), picks Mode, builds the title and buttons, and calls RefreshLayout, which lays out the
 * panel and makes it GameScreen.ActiveModal. Tick edits Quantity through plus and minus taps, long
 * presses and the numeric keyboard. The nested actions read the panel back through GetInstance
 * when they call SendCode68. FlyingItem arcs a drop toward a point and sends its RewardId when
 * tapped.
 */
using System;
using App.Core;
using App.Dialogs;
using App.Localization;
using Core;
using Game.Screens;
using Network;

namespace Gameplay {
  public class BuildPlacer: PanelBase {
    public static BuildPlacer Instance = null;

    public static BaseScreen Style;

    /// <summary>
    /// Minus and plus button images, indexed by minusState and plusState, loaded once by
    /// RefreshLayout and shared by every instance.
    /// </summary>
    static TextureImage[] minusImages = null, plusImages = null;

    /// <summary>
    /// Recreated on every RefreshLayout and held statically, so OpenInputAction always reads the
    /// current field.
    /// </summary>
    static TextField quantityField;

    public const sbyte KindSingle = 0;

    public const sbyte KindDouble = 1;

    int panelX, panelY, panelWidth, panelHeight;

    public static TileSheet Spinner = null;

    sbyte kind;

    /// <summary>
    /// Upper bound for Quantity, set only by ConfigureKind.
    /// </summary>
    int maxQuantity;

    /// <summary>
    /// Per-unit amounts of the first and second cost; UpdateMode derives Mode from them.
    /// </summary>
    public int Columns, Rows;

    /// <summary>
    /// 0 is first cost only, 1 is second cost only, 2 is both, 3 is neither, as set by UpdateMode.
    /// </summary>
    public int Mode;

    public string ItemName;

    /// <summary>
    /// holdTicks counts the ticks of a held touch; minusState and plusState pick the pressed or
    /// normal button image.
    /// </summary>
    int holdTicks, minusState, plusState;

    string titleText = StringResources.GetString5();

    /// <summary>
    /// The last keyboard text applied. Unchanged text is not applied again each tick, so it cannot
    /// undo plus or minus taps.
    /// </summary>
    string keyboardText = StringResources.GetString5();

    public int Quantity = 1;

    /// <summary>
    /// Lazily creates the single instance; every nested action goes through this, so it acts on
    /// whatever was configured last.
    /// </summary>
    public static BuildPlacer GetInstance () {
      if (Instance != null) return Instance;
      return Instance = new BuildPlacer ();
    }

    /// <summary>
    /// Call this before the other Configure methods. It sets the kind and maxQuantity, puts
    /// Quantity back to 1, clears the costs and ItemName, and sets panelWidth, which RefreshLayout
    /// uses for centering. Clearing ActiveModal hides any panel until RefreshLayout sets it again.
    /// </summary>
    public void ConfigureKind (sbyte newKind, int count, int max) {
      ItemName = StringResources.GetString5();
      kind = newKind;
      Columns = 0;
      Rows = 0;
      Quantity = 1;
      maxQuantity = max;
      GameScreen.ActiveModal = null;
      panelWidth = 250;
    }

    public void ConfigureLabel (string name, int firstCost, int secondCost) {
      // Rebuilds titleText from scratch on every call. The costs passed in are already multiplied
      // by Quantity; Columns 50 and Quantity 3 give 150.
      titleText = StringTable.Text233 + StringResources.GetString78() + Quantity + StringResources.GetString78() + StringTable.Text153.ToLower () + StringResources.GetString200() + name + StringResources.GetString78() + StringTable.Text429 + StringResources.GetString78();
      // Mode picks which cost part is appended: Mode 3 adds none, and Mode 2 joins both with
      // Text341.
      switch (Mode) {
        case 0:
          titleText = titleText + firstCost + StringResources.GetString78() + StringTable.Text028;
          break;

        case 1:
          titleText = titleText + secondCost + StringResources.GetString78() + StringTable.Text029;
          break;

        case 2:
          titleText = titleText + firstCost + StringResources.GetString78() + StringTable.Text028 + StringResources.GetString78() + StringTable.Text341 + StringResources.GetString78() + secondCost + StringResources.GetString78() + StringTable.Text029;
          break;
      }
      titleText = titleText + StringResources.rds();
    }

    /// <summary>
    /// Examples: (50, 20) gives 2, (0, 0) gives 3, (50, 0) gives 0, and (0, 20) gives 1. A negative
    /// Columns with zero Rows also falls through to 1.
    /// </summary>
    void UpdateMode () {
      if (Columns > 0 && Rows > 0) {
        Mode = 2;
        return;
      }
      if (Columns == 0 && Rows == 0) {
        Mode = 3;
        return;
      }
      if (Columns > 0) {
        Mode = 0;
        return;
      }
      Mode = 1;
    }

    public void ConfigureCounts (int first, int second, IResettable firstAction, IResettable secondAction, IResettable cancelAction) {
      Columns = first;
      Rows = second;
      UpdateMode ();
      ConfigureLabel (ItemName, Columns * Quantity, Rows * Quantity);
      string label = StringTable.Text062 + StringResources.GetString78() + StringTable.Text028;
      switch (Mode) {
        case 3:
          label = StringTable.Text232;
          break;

        case 1:
          label = StringTable.Text062 + StringResources.GetString78() + StringTable.Text029;
          break;
      }
      // In Mode 1 the only payable cost is the second one, so the main button runs secondAction;
      // otherwise it runs firstAction, and in Mode 3 it gets the Text232 label.
      ItemUp = new DrawCommand (label, (Mode == 1 ? secondAction : firstAction));
      // A second confirm button exists only when both costs apply.
      if (Mode == 2) {
        ItemDown = new DrawCommand (StringTable.Text062 + StringResources.GetString78() + StringTable.Text029, secondAction);
      } else {
        ItemDown = null;
      }
      ItemLeft = new DrawCommand (StringTable.Text215, cancelAction);
      RefreshLayout ();
    }

    public void ConfigureButtons (string text, DrawCommand up, DrawCommand down, DrawCommand left) {
      titleText = text;
      // Any of the three commands may be null. RefreshLayout positions only three combinations, Up
      // with Left, all three, or Down alone; any other combination keeps its previous offsets.
      this.ItemUp = this.ItemLeft = null;
      this.ItemDown = null;
      ItemUp = up;
      ItemDown = down;
      ItemLeft = left;
      RefreshLayout ();
    }

    public void ConfigureFromShop (int itemId, int source) {
      // Source 0 reads the costs and the name from Events.hof. Source 2 reads the costs from
      // Events.hoc and keeps the current ItemName. Source 4 reads an item definition and leaves
      // the costs unchanged if none is found. Any other source keeps the previous costs.
      switch (source) {
        case 0:
          FrameSequence sequence = Events.hof(itemId);
          Columns = sequence.Bounds[0];
          Rows = sequence.Bounds[1];
          ItemName = sequence.Name;
          break;

        case 2:
          Columns = Events.hoc(itemId).Costs[0];
          Rows = Events.hoc(itemId).Costs[1];
          break;

        case 4:
          Item item = TownScreen.FindItemDef(itemId);
          if (item != null) {
            Columns = item.Cols;
            Rows = item.RowCount;
          }
          break;
      }
      UpdateMode ();
      ConfigureLabel (ItemName, Columns * Quantity, Rows * Quantity);
      string label = StringTable.Text062 + StringResources.GetString78() + StringTable.Text028;
      switch (Mode) {
        case 3:
          label = StringTable.Text232;
          break;

        case 1:
          label = StringTable.Text062 + StringResources.GetString78() + StringTable.Text029;
          break;
      }
      // The down button carries the same action with the second-cost flag set, so UseItemAction
      // can tell which cost to send.
      ItemUp = new DrawCommand (label, new BuildPlacer.UseItemAction (itemId, source));
      if (Mode == 2) {
        ItemDown = new DrawCommand (StringTable.Text062 + StringResources.GetString78() + StringTable.Text029, new BuildPlacer.UseItemAction (itemId, source, true));
      } else {
        ItemDown = null;
      }
      ItemLeft = new DrawCommand (StringTable.Text215, new BuildPlacer.NoOpAction ());
      RefreshLayout ();
    }

    public void ConfigureFromRecipe (int recipeId) {
      // Follows the same flow as ConfigureFromShop, but the confirm buttons run BuyItemAction,
      // which also checks the owned count.
      FrameSequence recipe = Events.hof(recipeId);
      Columns = recipe.Bounds[0];
      Rows = recipe.Bounds[1];
      UpdateMode ();
      ItemName = recipe.Name;
      ConfigureLabel (ItemName, Columns * Quantity, Rows * Quantity);
      string label = StringTable.Text062 + StringResources.GetString78() + StringTable.Text028;
      switch (Mode) {
        case 3:
          label = StringTable.Text232;
          break;

        case 1:
          label = StringTable.Text062 + StringResources.GetString78() + StringTable.Text029;
          break;
      }
      ItemUp = new DrawCommand (label, new BuildPlacer.BuyItemAction (recipeId));
      if (Mode == 2) {
        ItemDown = new DrawCommand (StringTable.Text062 + StringResources.GetString78() + StringTable.Text029, new BuildPlacer.BuyItemAction (recipeId, true));
      } else {
        ItemDown = null;
      }
      ItemLeft = new DrawCommand (StringTable.Text215, new BuildPlacer.NoOpAction ());
      RefreshLayout ();
    }

    public void RefreshLayout () {
      // The images and the spinner sheet are loaded only once and kept in static fields.
      if (minusImages == null) {
        minusImages = new TextureImage[2];
        plusImages = new TextureImage[2];
        for (int i = 0; i < 2; i++) {
          minusImages [i] = TextureImage.LoadResource (StringTable.GetDefaultLabel () + StringResources.rdt() + i);
          plusImages [i] = TextureImage.LoadResource (StringTable.GetDefaultLabel () + StringResources.rdu() + i);
        }
      }
      if (Spinner == null) {
        Spinner = new TileSheet (TextureImage.LoadResource (StringTable.GetDefaultLabel () + StringResources.par()), 25, 28);
      }
      // GameScreen.InputMode 0 becomes -1 while ReelGame.isReady is set.
      if (GameScreen.InputMode == 0 && ReelGame.isReady) {
        GameScreen.InputMode = -1;
      }
      panelHeight = 125;
      // Centers the panel. With panelWidth 250 and CenterX 240, panelX is 115 and panelX +
      // panelWidth / 2 lands back on 240. A ViewHeight of 320 gives panelY = 160 - 62 = 98.
      panelX = GameScreen.CenterX - panelWidth / 2;
      panelY = GameScreen.ViewHeight / 2 - panelHeight / 2;
      // Two buttons sit on either side of the center, SlotSize / 2 + 2 away. With three, Up and
      // Left move SlotSize + 20 out and Down takes the center. All buttons share one row near the
      // panel bottom.
      if ((ItemDown == null) && ItemUp != null && ItemLeft != null) {
        ItemUp.OffsetX = panelX + panelWidth / 2 - BaseScreen.SlotSize / 2 - 2;
        ItemUp.OffsetY = (ItemLeft.OffsetY = panelY + panelHeight - Controller.Stage / 2 - 5);
        ItemLeft.OffsetX = panelX + panelWidth / 2 + BaseScreen.SlotSize / 2 + 2;
      }
      if (ItemUp != null && ItemDown != null && ItemLeft != null) {
        ItemUp.OffsetX = panelX + panelWidth / 2 - BaseScreen.SlotSize - 20;
        ItemUp.OffsetY = panelY + panelHeight - Controller.Stage / 2 - 5;
        ItemLeft.OffsetX = panelX + panelWidth / 2 + BaseScreen.SlotSize + 20;
        ItemLeft.OffsetY = panelY + panelHeight - Controller.Stage / 2 - 5;
        ItemDown.OffsetX = GameScreen.CenterX;
        ItemDown.OffsetY = panelY + panelHeight - Controller.Stage / 2 - 5;
      }
      if ((ItemUp == null && ItemLeft == null) && ItemDown != null) {
        ItemDown.OffsetY = panelY + panelHeight - Controller.Stage / 2 - 5;
        ItemDown.OffsetX = GameScreen.CenterX;
      }
      // The field covers both spinner tiles and shows Quantity. It is locked and disabled for
      // direct typing, so numbers come from TouchKeyboard instead.
      quantityField = new TextField (StringTable.Text314, GameScreen.CurrentScene, new BuildPlacer.OpenInputAction ());
      quantityField.AllowSymbols = false;
      quantityField.IsEnabled = false;
      quantityField.IsLocked = true;
      quantityField.PosX = GameScreen.CenterX - Spinner.TileWidth;
      quantityField.PosY = panelY + 65;
      quantityField.Width = Spinner.TileWidth * 2;
      quantityField.Height = Spinner.TileHeight;
      quantityField.SetText ("" + Quantity);
      quantityField.SetMode (TouchKeyboard.NumericMode);
      // Becoming the active modal is the last step, so the panel appears fully laid out. While it
      // is set, Overlay windows stop ticking and drawing.
      GameScreen.ActiveModal = this;
    }

    public override void BuildLayout () {
    }

    public override void Tick () {
      if (GameScreen.IsTouchBegan) {
        // The minus hit box lies left of center by 30 plus the image width, at panelY + 67. The
        // plus box starts 30 right of center and reuses the minus image size.
        if (GameScreen.PointInRectInt (GameScreen.CenterX - 30 - minusImages [0].TileWidth (), panelY + 67, minusImages [0].TileWidth (), minusImages [0].TileHeight ())) {
          GameScreen.IsTouchBegan = false;
          minusState = 1;
          Quantity--;
          // Going below 0 wraps to maxQuantity and going above maxQuantity wraps to 0, so taps
          // cycle through the range, and 0 can be reached this way.
          if (Quantity < 0) {
            Quantity = maxQuantity;
          }
          ConfigureLabel (ItemName, Columns * Quantity, Rows * Quantity);
        }
        if (GameScreen.PointInRectInt (GameScreen.CenterX + 30, panelY + 67, minusImages [0].TileWidth (), minusImages [0].TileHeight ())) {
          GameScreen.IsTouchBegan = false;
          plusState = 1;
          Quantity++;
          if (Quantity > maxQuantity) {
            Quantity = 0;
          }
          ConfigureLabel (ItemName, Columns * Quantity, Rows * Quantity);
        }
        // A tap on the number opens the numeric keyboard, with QuantityInputHandler as the
        // receiver.
        if (GameScreen.PointInRectInt (GameScreen.CenterX - Spinner.TileWidth, panelY + 65, Spinner.TileWidth * 2, Spinner.TileHeight)) {
          quantityField.SetFocus (true);
          TouchKeyboard.Open (StringTable.Text314, TouchKeyboard.NumericMode, StringResources.GetString5(), new BuildPlacer.QuantityInputHandler (), false);
        }
      } else if (GameScreen.IsTouchActive) {
        holdTicks++;
        int step = 1;
        // Repeats start after 10 held ticks and fire on every 5th tick. The step grows to 5 after
        // 40 ticks and to 10 after 100. At holdTicks 45, with Quantity 3 and maxQuantity 20, minus
        // gives -2, which wraps to 20.
        if (holdTicks > 40) {
          step = 5;
        }
        if (holdTicks > 100) {
          step = 10;
        }
        if (holdTicks > 10 && holdTicks % 5 == 0) {
          if (GameScreen.PointInRectInt (GameScreen.CenterX - 30 - minusImages [0].TileWidth (), panelY + 67, minusImages [0].TileWidth (), minusImages [0].TileHeight ())) {
            Quantity -= step;
            if (Quantity < 0) {
              Quantity = maxQuantity;
            }
            ConfigureLabel (ItemName, Columns * Quantity, Rows * Quantity);
          }
          if (GameScreen.PointInRectInt (GameScreen.CenterX + 30, panelY + 67, minusImages [0].TileWidth (), minusImages [0].TileHeight ())) {
            Quantity += step;
            if (Quantity > maxQuantity) {
              Quantity = 0;
            }
            ConfigureLabel (ItemName, Columns * Quantity, Rows * Quantity);
          }
        }
      }
      // Dragging ends a press: the repeat counter and both pressed images reset.
      if (GameScreen.IsDragging) {
        holdTicks = 0;
        minusState = 0;
        plusState = 0;
      }
      quantityField.Update ();
      // Only changed keyboard text is applied, clamped into 1 to maxQuantity. With maxQuantity 20,
      // 35 becomes 20 and 0 becomes 1; text that is not a number leaves Quantity as it was.
      if ((object) TouchKeyboard.Keyboard != null && !TouchKeyboard.Keyboard.text.Equals(keyboardText)) {
        keyboardText = TouchKeyboard.Keyboard.text;
        int typed;
        if (int.TryParse(keyboardText, out typed)) {
          Quantity = typed > maxQuantity ? maxQuantity : (typed < 1 ? 1 : typed);
        }
      }
      // The title is rebuilt on every tick, so it always shows the current totals.
      ConfigureLabel (ItemName, Columns * Quantity, Rows * Quantity);
      base.Tick ();
    }

    public override void OnKey(int key) {
      if (quantityField.IsFocused ()) {
        quantityField.HandleKey (key);
        // Key code -5 also runs the field's OnChanged action after the key has been handled.
        if (key == -5) {
          quantityField.OnChanged.Execute();
        }
      }
      base.OnKey(key);
    }

    public override void Draw(GuiPainter painter) {
      GameScreen.BeginCameraTransform (painter);
      GameScreen.Backdrop.DrawTitleBar(painter, panelX, panelY, panelWidth, panelHeight, -1, false);
      Fonts.TitleFont.DrawText(painter, titleText, (float)GameScreen.CenterX, (float)(panelY + 20), 2);
      // minusState and plusState pick the pressed images; spinner tiles 0 and 1 form the box
      // behind the number.
      painter.DrawImageAt (minusImages [minusState], GameScreen.CenterX - 30 - minusImages [0].TileWidth (), panelY + 67, 0);
      painter.DrawImageAt (plusImages [plusState], GameScreen.CenterX + 30, panelY + 67, 0);
      Spinner.DrawTile (0, GameScreen.CenterX - Spinner.TileWidth, panelY + 65, 0, painter);
      Spinner.DrawTile (1, GameScreen.CenterX, panelY + 65, 0, painter);
      Fonts.atb.DrawText(painter, "" + Quantity, (float)GameScreen.CenterX, (float)(panelY + 70), 2);
      base.Draw(painter);
    }

    public class NoOpAction: IResettable {
      public void Execute () {
      }
    }

    public class OpenInputAction: IResettable {
      public void Execute () {
        // Passes the field's current text through the same parse-and-clamp path as the keyboard.
        new BuildPlacer.QuantityInputHandler ().Invoke (BuildPlacer.quantityField.GetText ());
      }
    }

    public class QuantityInputHandler: IMessageSink {
      public void Invoke(string text) {
        int typed;
        // Text equal to StringResources.GetString5(), or text that is not an integer, is ignored.
        if (text.Equals(StringResources.GetString5()) || !int.TryParse(text, out typed)) {
          return;
        }
        BuildPlacer.GetInstance().Quantity = typed;
        // Clamps to maxQuantity first, then to at least 1, then refreshes the title. With
        // maxQuantity 20, 0 becomes 1 and 25 becomes 20.
        BuildPlacer.GetInstance().Quantity = BuildPlacer.GetInstance().Quantity > BuildPlacer.GetInstance().maxQuantity ? BuildPlacer.GetInstance().maxQuantity : typed;
        BuildPlacer.GetInstance().Quantity = BuildPlacer.GetInstance().Quantity < 1 ? 1 : BuildPlacer.GetInstance().Quantity;
        BuildPlacer.GetInstance().ConfigureLabel(BuildPlacer.GetInstance().ItemName, BuildPlacer.GetInstance().Columns * BuildPlacer.GetInstance().Quantity, BuildPlacer.GetInstance().Rows * BuildPlacer.GetInstance().Quantity);
      }
    }

    private class BuyItemAction: IResettable {
      private int itemId;
      public BuyItemAction (int id) {
        itemId = id;
      }

      private bool secondCost;
      public BuyItemAction (int id, bool second) : this (id) {
        secondCost = second;
      }

      public void Execute() {
        Template owned = TownScreen.FindOwnedById(itemId);
        // When the owned Value is 99 or more, a dialog opens and nothing is sent.
        if (owned != null && owned.Value >= 99) {
          GameScreen.OpenDialog (owned.Description + StringTable.Text576);
        } else if (BuildPlacer.GetInstance().ItemDown == null) {
          if (BuildPlacer.GetInstance().Mode == 0) {
            PacketSender3.GetInstance().SendCode68((short)itemId, (sbyte)BuildPlacer.GetInstance().Quantity, 1, BuildPlacer.GetInstance().Columns * BuildPlacer.GetInstance().Quantity);
          } else {
            PacketSender3.GetInstance().SendCode68((short)itemId, (sbyte)BuildPlacer.GetInstance().Quantity, 2, BuildPlacer.GetInstance().Rows * BuildPlacer.GetInstance().Quantity);
          }
        } else {
          PacketSender3.GetInstance().SendCode68((short)itemId, (sbyte)BuildPlacer.GetInstance().Quantity, secondCost ? 2 : 1, secondCost ? BuildPlacer.GetInstance().Rows * BuildPlacer.GetInstance().Quantity : BuildPlacer.GetInstance().Columns * BuildPlacer.GetInstance().Quantity);
        }
      }
    }

    private class EmptyAction: IResettable {
      public void Execute() {
      }
    }

    private class ProduceAction: IResettable {
      private int itemId;
      private int count;
      private int unitCost;
      private int costType;
      public ProduceAction (int id, int amount, int cost, int type) {
        itemId = id;
        count = amount;
        unitCost = cost;
        costType = type;
      }

      public void Execute () {
        // Sends count and the total unitCost * count under costType; count is cast to sbyte.
        PacketSender3.GetInstance().SendCode68((short)itemId, (sbyte)count, costType, unitCost * count);
      }
    }

    private class UseItemAction: IResettable {
      private int source;
      private int itemId;
      public UseItemAction (int id, int kind) {
        source = kind;
        itemId = id;
      }

      private bool secondCost;
      public UseItemAction (int id, int kind, bool second) : this (id, kind) {
        secondCost = second;
      }

      /// <summary>
      /// Uses the same cost selection as BuyItemAction, without the owned-count check.
      /// </summary>
      public void Execute() {
        TownScreen.FindStorageById(itemId);
        if (BuildPlacer.GetInstance().ItemDown == null) {
          if (BuildPlacer.GetInstance().Mode == 0) {
            PacketSender3.GetInstance().SendCode68((short)itemId, (sbyte)BuildPlacer.GetInstance().Quantity, 1, BuildPlacer.GetInstance().Columns * BuildPlacer.GetInstance().Quantity);
          } else {
            PacketSender3.GetInstance().SendCode68((short)itemId, (sbyte)BuildPlacer.GetInstance().Quantity, 2, BuildPlacer.GetInstance().Rows * BuildPlacer.GetInstance().Quantity);
          }
        } else {
          PacketSender3.GetInstance().SendCode68((short)itemId, (sbyte)BuildPlacer.GetInstance().Quantity, secondCost ? 2 : 1, secondCost ? BuildPlacer.GetInstance().Rows * BuildPlacer.GetInstance().Quantity : BuildPlacer.GetInstance().Columns * BuildPlacer.GetInstance().Quantity);
        }
      }
    }
  }

  /// <summary>
  /// A drop that arcs from an actor to a point, rests there, and can be tapped to claim RewardId.
  /// </summary>
  public class FlyingItem: Walker {
    public short ItemId;
    public short Height;

    public int TargetX, TargetY, RewardId;

    /// <summary>
    /// Seconds the drop may rest before CheckPickup passes it to GameState.iqp; -1 means no limit.
    /// </summary>
    public int Lifetime = -1;

    public int StartTime;

    sbyte velocity;

    sbyte variant;
    sbyte spare;

    /// <summary>
    /// Counts down by 2 on each paint from 0 to -20 and then wraps. Divided by 20, it moves the
    /// drawn y by -1 on one paint in eleven.
    /// </summary>
    sbyte bobOffset;
    public sbyte Source;

    /// <summary>
    /// 0 and 1 are flying (1 also calls GameState.iqp on landing), 2 is resting, 3 is rising away,
    /// and 4 is falling from above.
    /// </summary>
    public sbyte State3;

    public const sbyte KindItem = 0;

    public const sbyte KindBuilding = 1;

    public const sbyte KindOther = 2;

    public const sbyte KindSpecial = 3;

    public const sbyte KindBonus = 4;

    public const sbyte KindRare = 6;

    public FlyingItem () : base () {
      Direction = 5;
    }

    public FlyingItem (sbyte source, short itemId, int rewardId) : base () {
      RewardId = rewardId;
      Direction = 5;
      Source = source;
      ItemId = itemId;
      variant = 0;
    }

    public FlyingItem (sbyte source, short itemId, int rewardId, int lifetime) : base () {
      RewardId = rewardId;
      Direction = 5;
      Source = source;
      ItemId = itemId;
      variant = 0;
      Lifetime = lifetime;
      StartTime = GameScreen.GetSeconds ();
    }

    public override void Activate() {
      switch (State3) {
        case 0:
        case 1:
          // Each tick covers a quarter of the remaining distance: an X of 100 heading for 180
          // moves to 120, then to 135.
          X += (short) (TargetX - X >> 2);
          Y += (short) (TargetY - Y >> 2);
          // From velocity 6 the height runs 6, 11, 15, 18, 20, 21, 21, 20, 18, 15, 11, 6, 0, then
          // stops changing once velocity falls below -6.
          if (velocity >= -6) {
            Height += velocity;
            velocity--;
          }
          // Landing needs only one axis within 4 pixels plus a height of at most 1; the drop then
          // snaps to the target.
          if (TrigMath.Abs (X - TargetX) < 4 || TrigMath.Abs (Y - TargetY) < 4) {
            if (Height <= 1) {
              X = TargetX;
              Y = TargetY;
              Height = 0;
              velocity = 0;
              if (State3 == 1) {
                GameState.iqp (this);
              }
              State3 = 2;
            }
          }
          // StartTime is refreshed while the drop flies, so Lifetime counts from landing.
          if (Lifetime != -1) {
            StartTime = GameScreen.GetSeconds ();
          }
          break;

        case 3:
          // Rises 3 per tick and is handed to GameState.iqp once above 50.
          Height += 3;
          if (Height > 50) {
            GameState.iqp (this);
          }
          break;

        case 4:
          // Falls with growing speed, 100, 99, 97, 94 and so on, then rests at 0 in state 2.
          if (Height > 0) {
            Height = (short) (Height - velocity);
            velocity = (sbyte) (velocity + 1);
          } else {
            Height = 0;
            State3 = 2;
          }
          break;
      }
      CheckPickup ();
    }

    public override void Paint(GuiPainter painter) {
      // The shadow is drawn first at ground level, then the item raised by Height. Source 0 draws
      // through ItemCatalog.gdb, any other source through ItemCatalog.gcy.
      painter.DrawImageAt (GameState.inj, X, Y + 1, GuiPainter.AlignBottom | GuiPainter.AlignCenterX);
      if (Source == 0) {
        ItemCatalog.gdb (ItemId).Draw (painter, X, Y + bobOffset / 20 - Height, 0, GuiPainter.AlignBottom | GuiPainter.AlignCenterX);
      } else {
        ItemCatalog.gcy (painter, (int)ItemId, X, Y + bobOffset / 20 - Height, GuiPainter.AlignBottom | GuiPainter.AlignCenterX);
      }
      bobOffset -= 2;
      if (bobOffset < -20) {
        bobOffset = 0;
      }
    }

    /// <summary>
    /// Sends the drop toward an actor (state 1), or up and away (state 3) when the actor is
    /// missing; both start with velocity 6.
    /// </summary>
    public void RemoveMatching(int actorId) {
      Actor target = GameState.ird (actorId);
      if (target != null) {
        TargetX = target.X ;
        TargetY = target.Y ;
        State3 = 1;
        Height = 0;
      } else {
        Height = 0;
        State3 = 3;
      }
      velocity = 6;
    }

    /// <summary>
    /// actorId -2 places the drop at rest at x, y. A found actor launches it on an arc from the
    /// actor's position, and a missing actor drops it from height 100. In every case x, y becomes
    /// the target.
    /// </summary>
    public void Launch(int actorId, short x, short y) {
      if (actorId == -2) {
        X = x;
        Y = y;
        State3 = 2;
      } else {
        Actor origin = GameState.ird(actorId);
        if (origin != null) {
          X = origin.X ;
          Y = origin.Y ;
          State3 = 0;
          velocity = 6;
          Height = 0;
        } else {
          State3 = 4;
          X = x;
          Y = y;
          Height = 100;
          velocity = 0;
        }
      }
      TargetX = x;
      TargetY = y;
    }

    void CheckPickup () {
      // The 48 by 48 hit box sits above the drawn item in screen space, so the camera view
      // position is subtracted. A hit consumes the touch and sends RewardId.
      if (GameScreen.IsTouchBegan && GameScreen.IsPointInRectInt (X - 24 - (int)CameraViewport.GetShared().ViewX, Y + bobOffset / 20 - Height - 48 - (int)CameraViewport.GetShared().ViewY, 48, 48)) {
        GameScreen.IsTouchBegan = false;
        NetworkSender.GetInstance ().SendTarget (RewardId);
        GameState.iqp (this);
      }
      // Lifetime and StartTime are in seconds: with Lifetime 30 and StartTime 100, the drop goes
      // at second 131.
      if (Lifetime != -1 && GameScreen.GetSeconds () - StartTime > Lifetime) {
        GameState.iqp (this);
      }
    }
  }
}
