using System;
using Network;
using Game;
using Core;
using App.Core;
using Gameplay;
using App.Dialogs;
using App.Lobby;
using Game.Screens;
using App.Localization;

namespace Gameplay
{

/// <summary>
/// State codes as this class uses them: 0 is rest; 1 is set while stepping toward a target; 2, 4
/// and 13 are set by SetMode and TryEnterTile together with a VerticalOffset; 10 is a jump; 14
/// marks its grid cell and limits which items are drawn; -1 blocks CanMoveTo and ResetIdle.
/// </summary>
public class Actor : Walker
{
  /// <summary>
  /// Column into FrameTable, advanced and wrapped back to 0 after 9 by AdvanceAnimation; the
  /// constructor seeds it randomly, so separate actors start at different points of their cycles.
  /// </summary>
  public sbyte AnimFrame;
  /// <summary>
  /// Chooses the name-label effect sheet: 9 draws EffectSprites[0] and 8 draws EffectSprites[1] in
  /// DrawLabel; AdvanceAnimation sizes the effectFrame cycle from sheet 0 when it is 9 and from
  /// sheet 1 otherwise.
  /// </summary>
  public sbyte ExtraKind;
  public int SelectedSlot = -1;
  /// <summary>
  /// Index 0 is read and written as the score (GetScore, SetScore, SyncStats money) and index 2 as
  /// the level or fullness value; the bqm and Resources properties hand out this same array, so
  /// writes through them show up here.
  /// </summary>
  public int[] Stats = new int[4]
  {
    0,
    -1,
    0,
    0
  };
  /// <summary>
  /// Rebuilt by SetScoreLabel from the formatted Stats[0] followed by StringTable.DefaultName.
  /// </summary>
  public string Title = StringResources.GetString5();
  /// <summary>
  /// Compared with StartScreen's layoutMode to choose which set of sound channels plays; the random
  /// part of the StepCooldown reset is also divided by PowerLevel + 1.
  /// </summary>
  public sbyte PowerLevel;
  /// <summary>
  /// Last JumpTimer value at which repeated jumps still fire; the constructor seeds it as a random
  /// amount plus 10.
  /// </summary>
  public sbyte AttackWindow;
  /// <summary>
  /// Items drawn as stacked layers; Paint and DrawOverlay draw them in list order, so SortItems
  /// puts lower catalog scales first, and these end up underneath later ones.
  /// </summary>
  public ObjectList Inventory = new ObjectList();
  /// <summary>
  /// Optional schedule of SlotPosition entries: Activate applies an entry's X as FormId once
  /// CycleCount reaches its Y.
  /// </summary>
  public ObjectList Orders;
  /// <summary>
  /// Queue of GridPoint commands read from the front by MoveTowardTarget: a point with X and Y of
  /// -1 changes State to Z in place, and any other point becomes the next destination, with Z used
  /// as the facing.
  /// </summary>
  public ObjectList Commands = new ObjectList();
  /// <summary>
  /// Extra pixels added to Y when items are drawn; tile handling sets it to -6, -10 or 4 by tile
  /// code, and UpdateTick clears it whenever State is 0.
  /// </summary>
  public sbyte VerticalOffset;
  public int ReserveCount;
  /// <summary>
  /// Id of the other actor in a pairing, looked up through GameState.ird; a value of 2000000000 or
  /// more also switches speech bubbles to style 1.
  /// </summary>
  public int PartnerId;
  /// <summary>
  /// Third displayed amount: DrawScoreBoard shows it on its own on the Hud.dnv scene and adds it to
  /// Stats[2] elsewhere.
  /// </summary>
  public int BonusValue;
  /// <summary>
  /// Id of the pairing's target; only the actor whose Team equals PartnerId resolves the pairing's
  /// outcome in UpdatePairing.
  /// </summary>
  public int TargetId;
  public int LinkedId;
  public sbyte PendingAction = -1;
  /// <summary>
  /// Percent progress through the current step, written by SetScoreDisplay.
  /// </summary>
  public sbyte Fraction;
  public sbyte Phase;
  public sbyte SavedFacing;
  public short Lives = -1;
  /// <summary>
  /// Step reached when SetScoreDisplay spends money in increasing 100-point steps.
  /// </summary>
  public short Hundreds;
  /// <summary>
  /// Set by SortItems when an item's catalog entry has spriteId -1 or when sorting throws.
  /// </summary>
  public bool SortFailed;
  public bool CanPush;
  public string ShortName;
  public string Label2 = StringResources.GetString5();
  public int Score;
  public bool IsLocked;
  /// <summary>
  /// While set, Activate calls ReleaseIfIdle every tick.
  /// </summary>
  public bool NeedsRelease;
  public const sbyte OffsetNegSix = (sbyte) -6;
  public const sbyte OffsetNegFive = (sbyte) -5;
  public const sbyte OffsetNegFour = (sbyte) -4;
  public const sbyte OffsetNegThree = (sbyte) -3;
  public const sbyte OffsetNegTwo = (sbyte) -2;
  public const sbyte OffsetFive = (sbyte) 5;
  public const sbyte OffsetFour = (sbyte) 4;
  public const sbyte OffsetSix = (sbyte) 6;
  public const sbyte OffsetTen = (sbyte) 10;
  public const sbyte OffsetSeven = (sbyte) 7;
  public const sbyte OffsetNine = (sbyte) 9;
  public const sbyte OffsetEight = (sbyte) 8;
  public const sbyte OffsetEleven = (sbyte) 11;
  public const sbyte OffsetTwelve = (sbyte) 12;
  public const sbyte OffsetThirteen = (sbyte) 13;
  /// <summary>
  /// Pairing state, where 0 means none. UpdatePairing skips 0 and -5, MoveTowardTarget starts a
  /// 20-tick transition for -2 and a 30-tick one for 11, and UpdatePairing resolves -3, 9 and 12
  /// when the pair meets.
  /// </summary>
  public int State2;
  /// <summary>
  /// -1 when no jump series is running; otherwise it counts ticks spent at State 0 and retriggers
  /// StartJump every sixth one until it passes AttackWindow.
  /// </summary>
  public int JumpTimer = -1;
  private int idleTicks;
  public const sbyte SizeFour = (sbyte) 4;
  public const sbyte SizeFive = (sbyte) 5;
  public const sbyte SizeSix = (sbyte) 6;
  public const sbyte SizeSeven = (sbyte) 7;
  public const sbyte SizeEight = (sbyte) 8;
  public const sbyte SizeNine = (sbyte) 9;
  public const sbyte SizeTen = (sbyte) 10;
  public const sbyte SizeEleven = (sbyte) 11;
  public const sbyte SizeTwelve = (sbyte) 12;
  /// <summary>
  /// Catalog id drawn in place of scale-40 inventory elements unless it is the default 4; SetForm
  /// and the transition code change it, and PlayFormSound keys on it.
  /// </summary>
  public short FormId = 4;
  /// <summary>
  /// Tick counter of the form-flash cycle in UpdateTick; SavedForm holds the form shown on the
  /// non-flash ticks.
  /// </summary>
  public short FlashCounter;
  public short SavedForm;
  /// <summary>
  /// Pixel width of the full name, set by SetName and used to place icons on either side of the
  /// label.
  /// </summary>
  public short LabelWidth;
  /// <summary>
  /// Ticks left until AdvanceAnimation re-sorts the inventory; Paint also uses it to decide when
  /// the 606 badge shows.
  /// </summary>
  public short StepCooldown;
  public static int GlobalCounter;
  public short TargetItem = -1;
  public short Spacing;
  /// <summary>
  /// Item icon drawn left of the name label; -1 hides it and leaves the label unshifted.
  /// </summary>
  public short HeldItem = -1;
  /// <summary>
  /// Number of UpdatePairing calls to wait, one per call, before a met pair is resolved.
  /// </summary>
  public short CollisionCooldown;
  public short BackItem = -1;
  /// <summary>
  /// Direction of the last step toward StartX/StartY in degrees, from TrigMath.Atan2Degrees.
  /// </summary>
  private int moveAngle;
  /// <summary>
  /// Tile of DigitSprite drawn right of the name label; -1 hides it.
  /// </summary>
  public sbyte BadgeFrame = -1;
  public bool IsVisible;
  public bool IsMarked;
  public static TileSheet DigitSprite;
  public static TileSheet[] EffectSprites;
  public sbyte Pose;
  public sbyte Badge = -1;
  public short ScoreBase = 1000;
  public short TimeLimit = 300;
  public short Width;
  public short Height;
  public short ViewRange = 1000;
  public short WidthLimit = 1000;
  public short Depth2;
  public short Icon = -1;
  public short SecondaryItem = -1;
  public short OverlayItem = -1;
  /// <summary>
  /// Second actor of a -2 or 11 transition; UpdateTick dereferences it when TransitionTimer ends
  /// and then clears it.
  /// </summary>
  public Actor Partner;
  public static TileSheet ShieldSprite;
  public static TileSheet FlashSprite;
  /// <summary>
  /// Countdown of a partner transition. While it runs with State2 -2, Paint flashes ShieldSprite;
  /// when it reaches 0, UpdateTick applies the final forms.
  /// </summary>
  public sbyte TransitionTimer;
  /// <summary>
  /// Effect created for an 11 transition; Activate animates it, Paint draws it, and the end of the
  /// transition drops it.
  /// </summary>
  public BouncingSprites Burst;
  public bool CanDraw = true;
  /// <summary>
  /// Controls the GameState.inj image drawn under the actor in Paint; that image is also left out
  /// in State 14.
  /// </summary>
  public bool ShowTag = true;
  /// <summary>
  /// Set by SortItems; DrawOverlay sorts only while it is false.
  /// </summary>
  public bool HasSorted;
  /// <summary>
  /// Runs from 0 up to one less than the square of the chosen effect sheet's TileCount. DrawLabel
  /// divides it by TileCount, so each tile stays for TileCount ticks: with TileCount 4 the counter
  /// runs 0..15 and shows tiles 0,0,0,0,1,... up to 3.
  /// </summary>
  private int effectFrame;
  /// <summary>
  /// Horizontal label shift indexed by Layer, so Layer must be 0, 1 or 2.
  /// </summary>
  private static sbyte[] facingOffsets = new sbyte[3]{ (sbyte) -3, (sbyte) 0, (sbyte) 1 };
  public short CycleCount;
  /// <summary>
  /// Speech lines shown in turn as Bubble projectiles. MessageTime holds the last second in which a
  /// bubble was seen, or -1 just after one is created, and messageIndex holds the line last shown.
  /// </summary>
  public string[] Messages;
  public int MessageTime;
  public bool IsFrozen;
  private int messageIndex = -1;
  /// <summary>
  /// Items waiting for ReplaceItem; while hasPendingItems is set, Activate hands the head of this
  /// list over once per tick.
  /// </summary>
  private ObjectList pendingItems = new ObjectList();
  private int reservedA;
  private int reservedB;
  public sbyte[] Frames;
  public static sbyte ModeIdle;
  public static sbyte ModeWalk;
  public static sbyte ModeRun;
  public static sbyte ModeJump;
  public static sbyte ModeFall;
  private bool hasPendingItems;
  /// <summary>
  /// Set by SelectItem; Paint clears it the next time it skips a scale -1 item because the team's
  /// GameState.ire entry exists.
  /// </summary>
  private bool skipGroupOnce;
  /// <summary>
  /// Frame per State (row) and AnimFrame (column); the value is copied into Timer, which is passed
  /// to each element's Draw.
  /// </summary>
  public static sbyte[][] FrameTable;

  public Actor()
  {
    this.Direction = 0;
    // PosX serves this class as a height: DrawLabel places the label PosX pixels above the given
    // Y, the shield is drawn at half of it, and khp and khq expose both values.
    this.PosX = 42;
    // AnimFrame and AttackWindow are randomised per instance, so copies made by CopyActor also get
    // fresh values.
    this.AnimFrame = (sbyte) TrigMath.RandomUpTo(9);
    this.AttackWindow = (sbyte) ((int) TrigMath.RandomUpTo(30) + 10);
  }

  public int GetScore() => this.Stats[0];

  public int GetTotalScore() => this.Stats[0];

  public void SetScore(int value) => this.Stats[0] = value;

  public void SetScoreLabel(int value)
  {
    this.Stats[0] = value;
    this.Title = GameScreen.FormatNumber(this.Stats[0]) + StringTable.DefaultName;
  }

  public void SetLevel(int value) => this.Stats[2] = value;

  public override void Paint(GuiPainter graphics)
  {
    // Draws only when CanDraw is set, X is within 15 px of the camera's horizontal span, the actor
    // is not paused and none of the four listed scenes is current; the vertical position is not
    // tested.
    if (!this.CanDraw || this.X + 15 < CameraViewport.GetShared().ViewX || this.X - 15 > CameraViewport.GetShared().ViewX + GameScreen.ScreenWidth || this.IsPaused || (object) GameScreen.CurrentScene == (object) FormationEditor.GetInstance() || (object) GameScreen.CurrentScene == (object) ItemGridScreen.GetInstance() || (object) GameScreen.CurrentScene == (object) App.Dialogs.Hud.jug || (object) GameScreen.CurrentScene == (object) Resources2.ifl)
      return;
    // The GameState.inj image sits 2 px toward the facing side and 1 px up, and is left out in
    // State 14.
    if (this.ShowTag && (int) this.State != 14)
      graphics.DrawImageAt(GameState.inj, (float) (this.X + ((int) this.Layer == Walker.BaseLayer ? 2 : -2)), (float) (this.Y - 1), 3);
    int count = this.Inventory.GetCount();
    bool drawBadge = false;
    for (int index = 0; index < count; ++index)
    {
      // count is read once before the loop, so the index is rechecked against the live count in
      // case the list has shrunk while drawing.
      if (index < this.Inventory.GetCount())
      {
        DrawableElement element = ItemCatalog.gdb(ItemCatalog.gdc(((Item) this.Inventory.GetAt(index)).SpriteId));
        if (element != null)
        {
          // In State 14 only elements of scale 30, 40 or 50 are drawn.
          if ((int) this.State != 14 || element.scale == (short) 30 || element.scale == (short) 40 || element.scale == (short) 50)
          {
            // Scale -1 elements are skipped while GameState.ire returns an entry for this team,
            // and skipGroupOnce is cleared on the way; otherwise ProcessItems runs and the element
            // goes on to be drawn like any other.
            if (element.scale == (short) -1)
            {
              if (GameState.ire((int) this.Team) != null)
              {
                if (!this.skipGroupOnce)
                  continue;
                this.skipGroupOnce = false;
                continue;
              }
              else
                this.ProcessItems();
            }
            // Scale 40 is replaced by the FormId element for any non-default form. With the
            // default form 4, the badge element 606 is drawn after it instead, while StepCooldown
            // < 1 + PowerLevel; at PowerLevel 2, for example, that means StepCooldown below 3.
            if (element.scale == (short) 40)
            {
              if ((int) this.FormId != 4)
              {
                element = ItemCatalog.gdb(this.FormId);
              }
              else
              {
                if ((int) this.FormId == 4 || (int) this.FormId == 6)
                {
                  if ((int) this.StepCooldown < 1 + (int) this.PowerLevel)
                    drawBadge = true;
                }
              }
            }
            // On maps 24 and 53, only elements whose scale IsKnownScale accepts, or scale 52, are
            // drawn; other maps draw every element.
            if (GameState.MapId != 24 && GameState.MapId != 53 || ItemCatalog.IsKnownScale((int) element.scale) || element.scale == (short) 52)
            {
              // Scale 3 elements are drawn 3 px toward the facing side and 6 px lower in States 2,
              // 13 and 4, ignoring Speed; other scales are drawn only when the actor's cell index
              // is valid.
              if (element.scale != (short) 3)
              {
                int tile = GameState.iqt(this.X, this.Y);
                if (tile >= 0)
                {
                  // Tiles 217/219 and 218/220 force the Layer before each element is drawn, so the
                  // tile under the actor decides the facing of these layers.
                  if ((int) GameState.TileMap[tile] == 217 || (int) GameState.TileMap[tile] == 219)
                    this.Layer = Walker.DefaultLayer;
                  else if ((int) GameState.TileMap[tile] == 218 || (int) GameState.TileMap[tile] == 220)
                    this.Layer = Walker.BaseLayer;
                  // Speed is the current bob or jump displacement, so these layers move with it.
                  element.Draw(graphics, this.Timer, this.X, this.Y + (int) this.Speed + (int) this.VerticalOffset, (int) this.Layer, 0);
                }
              }
              else
                element.Draw(graphics, this.Timer, this.X + ((int) this.Layer == Walker.BaseLayer ? 3 : -3), this.Y + (int) this.VerticalOffset + ((int) this.State == 2 || (int) this.State == 13 || (int) this.State == 4 ? 6 : 0), (int) this.Layer, 0);
              // The badge is drawn right after the scale-40 element, under the same map filter,
              // and the flag is then cleared.
              if (drawBadge)
              {
                drawBadge = false;
                DrawableElement badge = ItemCatalog.gdb((short) 606);
                if (GameState.MapId != 24 && GameState.MapId != 53 || ItemCatalog.IsKnownScale((int) badge.scale) || badge.scale == (short) 52)
                  badge.Draw(graphics, this.Timer, this.X, this.Y + (int) this.Speed + (int) this.VerticalOffset, (int) this.Layer, 0);
              }
            }
          }
        }
      }
    }
    // The label is drawn when option 0 is 0 or this actor is GameState.inh, except on map 24;
    // IsDead is passed as isDrawName, so the label follows Speed only in that case.
    if ((int) OptionsScreen.GetInstance().settings[0] == 0 || (object) this == (object) GameState.inh)
    {
      if (GameState.MapId != 24)
        this.DrawLabel(graphics, this.X, this.Y + (int) this.VerticalOffset - Controller.bpa, this.IsDead, true);
    }
    if (this.Burst != null)
      this.Burst.Draw(graphics);
    // During a -2 transition the shield shows tile 1 for three frames and tile 0 for the next
    // three, placed at half of PosX above Y.
    if ((int) this.TransitionTimer > 0 && this.State2 == -2)
      Actor.ShieldSprite.DrawTileScaled((int) GameScreen.FrameCounter % 6 >= 3 ? 0 : 1, (float) this.X, (float) (this.Y - this.PosX / 2), 0, 3, graphics);
    if ((object) GameScreen.CurrentScene != (object) FormationEditor.GetInstance())
      this.Render(graphics);
  }

  /// <summary>
  /// Preview drawing at a position the caller chooses. It does no culling and no State filtering,
  /// skips scale -1 items, makes no tile-based layer change, shifts scale 3 left by 2 px, and
  /// leaves VerticalOffset off the items.
  /// </summary>
  public override void DrawOverlay(GuiPainter graphics, int x, int tempPosy, bool isDrawName)
  {
    graphics.DrawImageAt(GameState.inj, (float) (x + ((int) this.Layer == Walker.BaseLayer ? 2 : -2)), (float) (tempPosy - 1), 3);
    if (this.Inventory != null)
    {
      int count = this.Inventory.GetCount();
      for (int index = 0; index < count; ++index)
      {
        DrawableElement element = ItemCatalog.gdb(ItemCatalog.gdc(((Item) this.Inventory.GetAt(index)).SpriteId));
        if (element != null && (int) element.scale != -1)
        {
          if ((int) element.scale == 40 && (int) this.FormId != 4)
            element = ItemCatalog.gdb(this.FormId);
          if (element.scale != (short) 3)
            element.Draw(graphics, this.Timer, x, tempPosy + (int) this.Speed, (int) this.Layer, 0);
          else
            element.Draw(graphics, this.Timer, x - 2, tempPosy, (int) this.Layer, 0);
        }
      }
    }
    if (isDrawName)
      this.DrawLabel(graphics, x, tempPosy + (int) this.VerticalOffset - Controller.bpa, true, true);
    // The one-time sort runs after drawing, so it orders the list for later calls, not this one.
    if (this.HasSorted)
      return;
    this.SortItems();
  }

  /// <summary>
  /// Lays out the local connection's amounts, not this actor's, as icon-and-number groups ending at
  /// posx; nothing is drawn while ReelGame.isReady or IsFrozen is set.
  /// </summary>
  public void DrawScoreBoard(GuiPainter tempGraphics, int posx, int posy)
  {
    if (ReelGame.isReady || this.IsFrozen)
      return;
    byte margin = 5;
    // Each group starts at the previous start plus its text width, its icon width and a 5 px gap;
    // text of 20 px and an icon of 16 px give secondX = 5 + 20 + 16 + 5 = 46.
    int secondX = (int) margin + Fonts.atb.MeasureWidth(GameScreen.FormatNumber(GameBootstrap.Connection.Stats[0])) + BattlePreviewScreen.GetInstance().PartIcons[0].alz() + 5;
    int thirdX = secondX + Fonts.atb.MeasureWidth(GameScreen.FormatNumber(GameBootstrap.Connection.Stats[2] + ((object) GameScreen.CurrentScene == (object) Hud.dnv() ? 0 : GameBootstrap.Connection.BonusValue))) + BattlePreviewScreen.GetInstance().PartIcons[1].alz() + 5;
    int totalWidth = thirdX + Fonts.atb.MeasureWidth(GameScreen.FormatNumber(GameBootstrap.Connection.BonusValue)) + BattlePreviewScreen.GetInstance().PartIcons[4].alz() + 5;
    // On the Hud.dnv scene three groups are shown and the row ends at posx. Elsewhere two groups
    // are shown, with BonusValue folded into the second number, and thirdX is used as the row
    // width.
    int left = posx - ((object) GameScreen.CurrentScene == (object) Hud.dnv() ? totalWidth : thirdX);
    tempGraphics.DrawImageAt(BattlePreviewScreen.GetInstance().PartIcons[0], (float) (left + (int) margin), (float) posy, 3);
    tempGraphics.DrawImageAt(BattlePreviewScreen.GetInstance().PartIcons[1], (float) (left + secondX), (float) posy, 3);
    if ((object) GameScreen.CurrentScene == (object) Hud.dnv())
      tempGraphics.DrawImageAt(BattlePreviewScreen.GetInstance().PartIcons[4], (float) (left + thirdX), (float) posy, 3);
    // Each number starts at the middle of its icon and is raised by half a line height plus 2 px.
    Fonts.atb.DrawText(tempGraphics, GameScreen.FormatNumber(GameBootstrap.Connection.Stats[0]) ?? StringResources.GetString5(), (float) (left + (int) margin + BattlePreviewScreen.GetInstance().PartIcons[0].alz() / 2), (float) (posy - Fonts.atb.GetLineHeight() / 2 - 2), 0);
    Fonts.atb.DrawText(tempGraphics, GameScreen.FormatNumber(GameBootstrap.Connection.Stats[2] + ((object) GameScreen.CurrentScene == (object) Hud.dnv() ? 0 : GameBootstrap.Connection.BonusValue)), (float) (left + secondX + BattlePreviewScreen.GetInstance().PartIcons[1].alz() / 2), (float) (posy - Fonts.atb.GetLineHeight() / 2 - 2), 0);
    if (!((object) GameScreen.CurrentScene == (object) Hud.dnv()))
      return;
    Fonts.atb.DrawText(tempGraphics, GameScreen.FormatNumber(GameBootstrap.Connection.BonusValue), (float) (left + thirdX + BattlePreviewScreen.GetInstance().PartIcons[1].alz() / 2), (float) (posy - Fonts.atb.GetLineHeight() / 2 - 2), 0);
  }

  /// <summary>
  /// Builds the name row above the actor. An optional held-item icon and effect sit on the left,
  /// and an optional digit badge and secondary icon on the right; the overlay card and the name
  /// text are placed at facingOffsets[Layer] from x.
  /// </summary>
  public void DrawLabel(GuiPainter graphics, int x, int tempPosy, bool isDrawName, bool isDrawIcon)
  {
    int iconShift = 0;
    int lift = 0;
    // When isDrawName is false, Speed cancels out of top, so the label stays still while the actor
    // bobs; when it is true, the label moves with Speed.
    if (!isDrawName)
      lift = (int) this.Speed;
    int top = tempPosy - (int) this.PosX + ((int) this.Speed - lift);
    if ((int) this.HeldItem != -1)
    {
      // A held item moves the label 7 px to the right and is itself drawn LabelWidth/2 + 4 px left
      // of the label's x.
      iconShift = 7;
      ItemCatalog.gcy(graphics, (int) this.HeldItem, x + (int) Actor.facingOffsets[(int) this.Layer] - (int) this.LabelWidth / 2 - 4, top + Fonts.CountFont.GetLineHeight() / 2 + 1, 3);
      if ((sbyte) 9 == this.ExtraKind || (sbyte) 8 == this.ExtraKind)
      {
        int index = (sbyte) 9 == this.ExtraKind ? 0 : 1;
        EffectSprites[index].DrawTile(this.effectFrame / EffectSprites[index].TileCount, x + (int) Actor.facingOffsets[(int) this.Layer] - (int) this.LabelWidth / 2 - 4, top + Fonts.CountFont.GetLineHeight() / 2, 3, graphics);
      }
    }
    int left = x + ((int) Actor.facingOffsets[(int) this.Layer] + iconShift);
    // The badge sits right of the label and is pushed further right by the secondary item's image
    // width when there is one.
    if ((int) this.BadgeFrame != -1)
      DigitSprite.DrawTileScaled((int) this.BadgeFrame, (float) (left + (int) this.LabelWidth / 2 + 7 + ((int) this.SecondaryItem != -1 ? ItemCatalog.gde((int) this.SecondaryItem).Image.alz() : 0)), (float) (top + Fonts.CountFont.GetLineHeight() / 2) + 1.5f, 0, 3, graphics);
    if ((int) this.SecondaryItem != -1)
      ItemCatalog.gcy(graphics, (int) this.SecondaryItem, left + (int) this.LabelWidth / 2 + 7, top + Controller.bpa / 2 + 1, 3);
    if (isDrawIcon)
      this.DrawItemSprite(graphics, left, top);
    // Actors on the local connection's team use CountFont and others use FontRenderer, while
    // LabelWidth was measured with FontRenderer in both cases.
    if ((int) this.Team == (int) GameBootstrap.Connection.Team)
      Fonts.CountFont.DrawText(graphics, this.Label, (float) left, (float) top, 2);
    else
      Fonts.FontRenderer.DrawText(graphics, this.Label, (float) left, (float) top, 2);
  }

  public void DrawItemSprite(GuiPainter graphics, int x, int tempPosy)
  {
    // An OverlayItem of 0 or less, or an id with no CardInfo, draws nothing.
    if ((int) this.OverlayItem <= 0)
      return;
    CardInfo card = ItemCatalog.gcz((int) this.OverlayItem);
    if (card == null)
      return;
    graphics.DrawImageAt(card.ctb(-1), (float) x, (float) (tempPosy - Fonts.CountFont.GetLineHeight() / 2), 3);
  }

  /// <summary>
  /// Spends money in steps costing 100, 200, 300 and so on: Hundreds is the step reached and
  /// Fraction is the percent of the next step's cost already covered. For 450, 100 and 200 are
  /// paid, leaving 150 at step 3; 300 does not fit, so Fraction = 150*100/300 = 50.
  /// </summary>
  public void SetScoreDisplay(int money)
  {
    this.Score = money;
    int hundreds = 1;
    int rest = money;
    while (true)
    {
      int step = hundreds * 100;
      // money is reused to hold the remainder as of the last pass, and that remainder is what
      // Fraction reads after the loop.
      money = rest;
      int remainder = rest - step;
      if (remainder >= 0)
      {
        ++hundreds;
        rest = remainder;
      }
      else
        break;
    }
    this.Hundreds = (sbyte) hundreds;
    this.Fraction = (sbyte) (money * 100 / (hundreds * 100));
  }

  /// <summary>
  /// Appends without sorting or replacing an item of the same scale; ReplaceItem does both.
  /// </summary>
  public void AddItem(Item item)
  {
    if (this.Inventory == null)
      this.Inventory = new ObjectList();
    this.Inventory.Add((object) item);
  }

  /// <summary>
  /// Names longer than 7 characters keep their first 6 characters plus the pce() suffix in
  /// ShortName, while a 7-character name is kept whole; LabelWidth is always measured from the full
  /// name.
  /// </summary>
  public void SetName(string name)
  {
    this.Label = name;
    if (name.Length > 7)
      this.ShortName = name.Substring(0, 6) + StringResources.pce();
    else
      this.ShortName = name;
    this.LabelWidth = (short) Fonts.FontRenderer.MeasureWidth(name);
  }

  /// <summary>
  /// Plays a form sound on every call, including the repeated calls made by the flash cycle.
  /// </summary>
  public void SetForm(int type)
  {
    this.FormId = (short) type;
    this.PlayFormSound((sbyte)this.FormId);
  }

  /// <summary>
  /// One tick runs in this order: burst animation, the optional release, the whole UpdateTick pass,
  /// form orders, one pending item, and finally the attached effects through Deactivate.
  /// </summary>
  public override void Activate()
  {
    if (this.Burst != null)
      this.Burst.Animate();
    if (this.NeedsRelease)
      this.ReleaseIfIdle();
    this.UpdateTick();
    if (this.Orders != null)
    {
      // Only the first matching order is applied per tick. CycleCount restarts at 0 and is
      // incremented right after, so an order's Y counts ticks since the previous applied order.
      for (int index = 0; index < this.Orders.GetCount(); ++index)
      {
        SlotPosition slot = (SlotPosition) this.Orders.GetAt(index);
        if ((int) slot.Y == (int) this.CycleCount)
        {
          this.CycleCount = (short) 0;
          this.FormId = slot.X;
          this.Orders.Remove((object) slot);
          break;
        }
      }
      ++this.CycleCount;
    }
    // Only the head item is handed to ReplaceItem each tick; the flag drops once the queue is seen
    // empty.
    if (this.hasPendingItems)
    {
      if (this.pendingItems.GetCount() > 0)
      {
        Item item = (Item) this.pendingItems.GetAt(0);
        this.ReplaceItem(item);
      }
      else
        this.hasPendingItems = false;
    }
    this.Deactivate();
  }

  /// <summary>
  /// Releases the actor through GameState.iqr only when it is not one of the two units of a running
  /// battle, has no queued commands and stands exactly on StartX/StartY. If MainScene.iyh has the
  /// same Team, both it and GameState.inh are cleared too.
  /// </summary>
  private void ReleaseIfIdle()
  {
    if (MainScene.isBattleRunning && ((int) this.Team == MainScene.firstUnitId || (int) this.Team == MainScene.secondUnitId) || this.Commands.GetCount() != 0 || (int) this.StartX != this.X || (int) this.StartY != this.Y)
      return;
    GameState.iqr((EntityBase) this);
    if (MainScene.iyh == null || (int) MainScene.iyh.Team != (int) this.Team)
      return;
    MainScene.iyh = (Actor) null;
    GameState.inh = (Walker) null;
  }

  /// <summary>
  /// A negative target uses row 0; any other target must be below FrameTable.Length (15).
  /// </summary>
  public void SetAnimFrame(int target)
  {
    if (target < 0)
    {
      this.Timer = Actor.FrameTable[0][(int) this.AnimFrame];
    }
    else
    {
      this.Timer = Actor.FrameTable[target][(int) this.AnimFrame];
    }
  }

  public void AdvanceAnimation()
  {
    // When StepCooldown runs out, it is reset to 10 plus a random amount divided by PowerLevel + 1
    // (a random 40 at PowerLevel 1 gives 30), and the inventory is re-sorted.
    if ((int) this.StepCooldown < 1)
    {
      this.StepCooldown = (short) (10 + (int) TrigMath.RandomUpTo(70) / ((int) this.PowerLevel + 1));
      this.SortItems();
    }
    this.StepCooldown--;
    ++this.AnimFrame;
    if ((int) this.AnimFrame >= 10)
      this.AnimFrame = (sbyte) 0;
    // Negative States use row 0, and States of 15 or more keep the previous Timer.
    if ((int) this.State < 0)
    {
      this.Timer = Actor.FrameTable[0][(int) this.AnimFrame];
    }
    else if ((int) this.State < Actor.FrameTable.Length)
    {
      this.Timer = Actor.FrameTable[(int) this.State][(int) this.AnimFrame];
    }
    ++this.effectFrame;
    // effectFrame wraps at the square of the effect sheet's TileCount, so DrawLabel's division
    // stays within the sheet.
    if (this.effectFrame >= Actor.EffectSprites[(int) this.ExtraKind == 9 ? 0 : 1].TileCount * Actor.EffectSprites[(int) this.ExtraKind == 9 ? 0 : 1].TileCount)
      this.effectFrame = 0;
    this.UpdateJump();
  }

  /// <summary>
  /// Facing acts as the per-tick change and Speed as the vertical displacement; the closing Speed
  /// += Facing runs on every call.
  /// </summary>
  public void UpdateJump()
  {
    // While IsDead is set, at rest or walking, with no jump series and not on maps 24 or 53, Speed
    // bobs. Facing starts at -1, flips to +1 once Speed goes past -15, and flips back once Speed
    // is back at -10, so Speed swings between -10 and -16.
    if (this.IsDead && ((int) this.State == 0 || (int) this.State == 1) && ((int) this.JumpTimer == -1 && (int) this.State2 != -1 && GameState.MapId != 24 && GameState.MapId != 53))
    {
      if ((int) this.Speed <= 0 && (int) this.Facing == 0)
        this.Facing = (sbyte) -1;
      if ((int) TrigMath.Abs((int) this.Speed) > 15 || (int) TrigMath.Abs((int) this.Speed) <= 10 && (int) this.Facing == 1)
        this.Facing *= (sbyte) -1;
    }
    else if ((int) this.State != 10 && (int) this.JumpTimer == -1)
    {
      // Outside a jump or a jump series, Facing and Speed are held at 0 each tick.
      this.Facing = (sbyte) 0;
      this.Speed = (sbyte) 0;
    }
    this.Speed += this.Facing;
  }

  /// <summary>
  /// Order matters here. AdvanceAnimation applies Facing to Speed before the jump gravity below
  /// changes Facing, and StepX/StepY from MoveTowardTarget are added to X/Y and then cleared, so
  /// each step lasts one tick.
  /// </summary>
  public void UpdateTick()
  {
    this.AdvanceAnimation();
    // Flash cycle for forms 11, 7 and 9: counter values ending in 6..9 show form 4 and the others
    // show SavedForm. At 46, the first form-4 tick past 45, the counter resets and form 4 stays,
    // which ends the cycle because 4 does not restart it.
    if ((int) this.FlashCounter != 0 || (int) this.FormId == 11 || (int) this.FormId == 7 || (int) this.FormId == 9)
    {
      if ((int) this.FlashCounter == 0)
        this.SavedForm = this.FormId;
      ++this.FlashCounter;
      if ((int) this.FlashCounter % 10 > 5)
      {
        if ((int) this.FlashCounter > 45)
          this.FlashCounter = (short) 0;
        this.SetForm(4);
      }
      else
        this.SetForm((int) this.SavedForm);
    }
    if (OptionsScreen.soundEnabled && (int) this.Team == (int) GameBootstrap.Connection.Team)
      VirtualJoystick.GetInstance().Update();
    this.MoveTowardTarget();
    this.X += this.StepX;
    this.Y += this.StepY;
    // During a jump Facing grows by 1 per tick. If Depth were 5, StartJump's Facing of -5 would
    // give Speed -5, -9, -12, -14, -15, -15, -14, -12, -9, -5 before Facing reaches 5 and the
    // reset below zeroes it.
    if ((int) this.State == 10)
      ++this.Facing;
    if (TrigMath.Abs((int) this.Facing) >= (int) this.Depth || TrigMath.Abs((int) this.Speed) > 28)
    {
      // The reset is skipped for an IsDead actor with no jump series, so the bobbing from
      // UpdateJump keeps going.
      if (!this.IsDead || (int) this.JumpTimer != -1)
      {
        this.State = (sbyte) 0;
        this.Facing = (sbyte) 0;
        this.Speed = (sbyte) 0;
      }
    }
    // The series advances only on ticks at State 0; with AttackWindow 20 it retriggers at 6, 12
    // and 18 and ends at 21.
    if ((int) this.JumpTimer != -1 && (int) this.State == 0)
    {
      ++this.JumpTimer;
      if ((int) this.JumpTimer > (int) this.AttackWindow)
      {
        this.JumpTimer = -1;
      }
      else
      {
        if ((int) this.JumpTimer % 6 == 0)
          this.StartJump();
      }
    }
    if ((int) this.State == 0)
      this.VerticalOffset = (sbyte) 0;
    // Walking falls back to rest when this tick produced no step.
    if ((int) this.State == 1 && (int) this.StepX == 0 && (int) this.StepY == 0)
      this.State = (sbyte) 0;
    this.StepX = (sbyte) 0;
    this.StepY = (sbyte) 0;
    if ((int) this.TransitionTimer > 0)
    {
      --this.TransitionTimer;
      // When the countdown ends, -2 puts both actors into State 4 with form 20, and 11 gives both
      // form 12 and drops the burst. In every case both pairing states are cleared and Partner is
      // released.
      if ((int) this.TransitionTimer == 0)
      {
        if ((int) this.State2 == -2)
        {
          this.Partner.State = (sbyte) 4;
          this.Partner.FormId = (short) 20;
          this.State = (sbyte) 4;
          this.FormId = (short) 20;
          this.PlayFormSound((sbyte)this.FormId);
        }
        else if ((int) this.State2 == 11)
        {
          this.FormId = (short) 12;
          this.Partner.FormId = (short) 12;
          this.Burst = (BouncingSprites) null;
        }
        this.State2 = 0;
        this.Partner.State2 = 0;
        this.Partner = (Actor) null;
      }
    }
    if (this.Messages != null)
    {
      if (this.Projectile2 == null)
      {
        // A new bubble is created only after the previous one has been gone for more than a whole
        // second, counted in integer seconds from GetTicks. It is placed 45 px above the actor and
        // cycles through Messages.
        if ((int) this.MessageTime != -1 && GameScreen.GetTicks() / 1000L - (long) this.MessageTime > 1L)
        {
          ++this.messageIndex;
          if (this.messageIndex >= this.Messages.Length)
            this.messageIndex = 0;
          this.MessageTime = -1;
          this.Projectile2 = new Bubble(100, this.Messages[this.messageIndex], (int) this.PartnerId >= 2000000000 ? (sbyte) 1 : (sbyte) 0, -1);
          this.Projectile2.ghq(this.X, this.Y - 45);
        }
      }
      else
        this.MessageTime = (int) (GameScreen.GetTicks() / 1000L);
    }
    base.Update();
  }

  public void ResetIdle()
  {
    // Ignored while State is -1, while paused, or while paired; otherwise it cancels this tick's
    // step.
    if ((int) this.State == -1 || this.IsPaused || (int) this.State2 != 0)
      return;
    this.StepX = (sbyte) 0;
    this.StepY = (sbyte) 0;
    this.idleTicks = 0;
  }

  public void SetMode(short status)
  {
    // Ignored during a jump. States 2, 4 and 13 pick VerticalOffset from the tile 15 px above: 54,
    // 79, 81, 120 and 121 give -6 (81 gives 0 for status 4), 92 and 67 give -10, 122 and 123 give
    // 4, and any other tile leaves it unchanged.
    if ((int) this.State == 10)
      return;
    switch (status)
    {
      case 2:
      case 4:
      case 13:
        int tile = GameState.iqs(this.X, this.Y - 15);
        if (tile == 79 || tile == 81 || (tile == 54 || tile == 120) || tile == 121)
        {
          this.VerticalOffset = (sbyte) -6;
          if (tile == 81)
          {
            if ((int) status == 4)
              this.VerticalOffset = (sbyte) 0;
            else
              this.VerticalOffset = (sbyte) -6;
          }
        }
        else
        {
          if (tile == 92 || tile == 67)
            this.VerticalOffset = (sbyte) -10;
          else if (tile == 122 || tile == 123)
            this.VerticalOffset = (sbyte) 4;
        }
        this.State = (sbyte) status;
        break;
      default:
        // Any other status first drops to rest unless State 14 is current or requested; status 10
        // then starts a jump from that rest.
        if ((int) this.State != 14 && (int) status != 14)
          this.State = (sbyte) 0;
        else
          break;
        break;
    }
    if ((int) status == 10)
    {
      this.StartJump();
    }
    else
    {
      // Remote actors get the state as a (-1, -1, status) command, so it takes effect when
      // MoveTowardTarget reaches it; the local actor's State is set immediately.
      if ((int) this.Team != (int) GameBootstrap.Connection.Team)
        this.Commands.Add((object) new GridPoint(-1, -1, (int) status));
      else
        this.State = (sbyte) status;
    }
  }

  /// <summary>
  /// Only forms 5, 6, 8, 9, 10, 11 and 20 make a sound. Every form except 20 picks its channel set
  /// by whether PowerLevel equals StartScreen's layoutMode, and forms 6, 10 and 20 also vary with
  /// the random index.
  /// </summary>
  private void PlayFormSound(sbyte makeType)
  {
    int index = TrigMath.RandomUpTo(4);
    switch (makeType)
    {
      case 6:
      case 10:

          if ((sbyte) StartScreen.GetInstance().layoutMode != this.PowerLevel)
          {
              switch (index)
              {
                  case 1:
                      AudioManager.TriggerChannel(52);
                      break;
                  case 0:
                      AudioManager.TriggerChannel(51);
                      break;
                  default:
                      AudioManager.TriggerChannel(53);
                      break;
              }
          }
          else
          {

              switch (index)
              {
                  case 1:
                      AudioManager.TriggerChannel(49);
                      break;
                  case 0:
                      AudioManager.TriggerChannel(48);
                      break;
                  default:
                      AudioManager.TriggerChannel(50);
                      break;
              }
          }
          return;
      case 5:
        if ((sbyte) StartScreen.GetInstance().layoutMode != this.PowerLevel)
        {
          AudioManager.TriggerChannel(34);
          break;
        }
        AudioManager.TriggerChannel(32);
        break;
      case 8:
        if ((sbyte) StartScreen.GetInstance().layoutMode != this.PowerLevel)
        {
          AudioManager.TriggerChannel(31);
          break;
        }
        AudioManager.TriggerChannel(30);
        break;
      case 9:
        if ((sbyte) StartScreen.GetInstance().layoutMode != this.PowerLevel)
        {
          AudioManager.TriggerChannel(35);
          break;
        }
        AudioManager.TriggerChannel(33);
        break;
      case 11:
        if ((sbyte) StartScreen.GetInstance().layoutMode != this.PowerLevel)
        {
          AudioManager.TriggerChannel(56);
          break;
        }
        AudioManager.TriggerChannel(54);
        break;
      case 20:
        switch (index)
        {
          case 2:
            AudioManager.TriggerChannel(38);
            break;
          case 1:
            AudioManager.TriggerChannel(37);
            break;
          case 0:
            AudioManager.TriggerChannel(36);
            break;
          default:
            AudioManager.TriggerChannel(39);
            break;
        }
        break;
    }
  }

  /// <summary>
  /// Called when the actor arrives. It drops a pairing when either actor is gone; otherwise it
  /// turns the two to face each other, and the actor whose Team equals PartnerId resolves the
  /// outcome once CollisionCooldown has run down.
  /// </summary>
  private void UpdatePairing()
  {
    if ((int) this.State2 == 0 || (int) this.State2 == -5)
      return;
    // An actor whose own id is the target clears its pairing when the partner no longer exists.
    if ((int) this.Team == (int) this.TargetId && GameState.ird((int) this.PartnerId) == null)
    {
      this.State2 = 0;
      this.PartnerId = -1;
    }
    else
    {
      if ((int) this.PartnerId == -1 || (int) this.TargetId == -1)
        return;
      Actor partner = GameState.ird((int) this.PartnerId);
      Actor target = GameState.ird((int) this.TargetId);
      // If only one of the two actors still exists, that one is freed: its State2 is reset and it
      // is unpaused.
      if (target == null || partner == null)
      {
        if (partner != null)
        {
          partner.State2 = 0;
          partner.IsPaused = false;
        }
        if (target != null)
        {
          target.State2 = 0;
          target.IsPaused = false;
        }
      }
      else
      {
        // DefaultLayer faces right and BaseLayer faces left (see FaceToward), so the actor on the
        // right turns left and the two face each other; SavedFacing is set too, so the facing
        // survives arrival.
        if ((int) target.X > (int) partner.X)
        {
          target.Layer = target.SavedFacing = Walker.BaseLayer;
          partner.Layer = partner.SavedFacing = Walker.DefaultLayer;
        }
        else
        {
          target.Layer = target.SavedFacing = Walker.DefaultLayer;
          partner.Layer = partner.SavedFacing = Walker.BaseLayer;
        }
        if ((int) this.Team != (int) this.PartnerId)
          return;
        if ((int) this.CollisionCooldown > 0)
        {
          --this.CollisionCooldown;
        }
        else
        {
          int state = (int) this.State2;
          if (state != -3)
          {
            switch (state)
            {
              // State 9: the local connection sends action 9 itself. When a remote actor is paired
              // with the local one and the local one waits in state 8, the local side sends 8 and
              // leaves that state. jbg is then called with the target.
              case 9:
                if (object.ReferenceEquals((object) this, (object) GameBootstrap.Connection))
                  MainScene.SendAction((short) 9);
                else if ((int) GameBootstrap.Connection.State2 == 8 && (int) this.Team == (int) GameBootstrap.Connection.PartnerId)
                {
                  MainScene.SendAction((short) 8);
                  GameBootstrap.Connection.State2 = 0;
                }
                MainScene.jaw().jbg(target);
                this.State2 = 0;
                target.State2 = 0;
                break;
              case 12:
                target.SetState(0);
                this.SetState(0);
                break;
            }
          }
          else
          {
            // -3 registers a new EnemyWave only when GameState.imx is -1.
            if (GameState.imx == -1)
              new EnemyWave((sbyte) 2, true, 0).Register();
            this.State2 = 0;
            target.State2 = 0;
          }
          // The pair ids are cleared whenever the cooldown has passed, including for states with
          // no case here.
          this.LinkedId = -1;
          this.PartnerId = (sbyte) -1;
          this.TargetId = (sbyte) -1;
        }
      }
    }
  }

  public void SetTarget(int tx, int ty)
  {
    this.StartX = tx;
    this.StartY = ty;
    this.FaceToward(tx);
  }

  /// <summary>
  /// A target X equal to X leaves Layer unchanged.
  /// </summary>
  public void FaceToward(int targetx)
  {
    if (targetx > this.X)
    {
      this.Layer = Walker.DefaultLayer;
    }
    else
    {
      if (targetx >= this.X)
        return;
      this.Layer = Walker.BaseLayer;
    }
  }

  public void MoveTowardTarget()
  {
    // The local actor does not move by itself outside the lobby unless it is paired, and no actor
    // moves during a jump (State 10).
    if ((object) this == (object) GameBootstrap.Connection && (int) this.State2 == 0 && (object) GameScreen.CurrentScene != (object) LobbyScreen.Instance || (int) this.State == 10)
      return;
    // Arrival means being within one Step of the target; everything up to UpdatePairing runs only
    // then.
    if (TrigMath.Distance(this.X, this.Y, this.StartX, this.StartY) <= (int) this.Step)
    {
      // A partner transition starts on arrival: 20 ticks for -2, or for 11 30 ticks with both
      // actors on form 107 and a new burst at this spot.
      if (this.Partner != null && (int) this.TransitionTimer == 0)
      {
        if ((int) this.State2 == -2)
        {
          this.TransitionTimer = (sbyte) 20;
        }
        else
        {
          if ((int) this.State2 == 11)
          {
            this.TransitionTimer = (sbyte) 30;
            this.FormId = (short) 107;
            this.Partner.FormId = (short) 107;
            this.Burst = new BouncingSprites(this.X, this.Y);
          }
        }
      }
      // State2 -5 snaps onto the target and keeps the current facing. It ends once GameState.ipl
      // is 0 or less, and the position is reported when no modal is open.
      if ((int) this.State2 == -5)
      {
        this.SavedFacing = this.Layer;
        this.X = this.StartX;
        this.Y = this.StartY;
        if (GameState.ipl <= 0)
          this.State2 = 0;
        if (GameScreen.ActiveModal == null)
          MainScene.jaw().SendPosition(this.X, this.Y, (int) this.Layer);
      }
      else
      {
        // Remote actors take their current position as the target, so the next distance check
        // counts as arrived.
        if ((int) this.Team != (int) GameBootstrap.Connection.Team)
        {
          this.StartX = (short) this.X;
          this.StartY = (short) this.Y;
        }
        if (this.Commands.GetCount() == 0)
        {
          if ((int) this.State == 1)
            this.State = (sbyte) 0;
          this.Layer = this.SavedFacing;
        }
        else
        {
          GridPoint point = (GridPoint) this.Commands.GetAt(0);
          this.SetTarget((int) point.X, (int) point.Y);
          // A (-1, -1) command changes State in place. If State was 14 its cell is set to 112
          // first, and the cell is set to 90 if the new State is 14; UpdateClimbTile then handles
          // the new state.
          if ((int) this.StartX == -1 && (int) this.StartY == -1)
          {
            this.StartX = (short) this.X;
            this.StartY = (short) this.Y;
            if ((int) this.State == 14)
              GameState.imt[this.Y / GameState.TileSize * GameState.MapColumns + this.X / GameState.TileSize] = (sbyte) 112;
            this.State = (sbyte) point.Z;
            if ((int) this.State == 14)
              GameState.imt[this.Y / GameState.TileSize * GameState.MapColumns + this.X / GameState.TileSize] = (sbyte) 90;
            this.UpdateClimbTile();
          }
          else
          {
            // A normal point also sets SavedFacing from Z, and that facing is restored when the
            // queue empties.
            this.SavedFacing = (sbyte) point.Z;
            this.Layer = this.SavedFacing;
          }
          this.Commands.RemoveAt(0);
        }
      }
      // With the queue empty, a remote actor checks the tiles left and right of its target cell at
      // that cell's bottom pixel row. Codes 120 and 122 on the left, or 121 and 123 on the right,
      // put the actor, fetched again through GameState.ird(Team), into State 2.
      if (this.Commands.GetCount() == 0)
      {
        if ((int) this.Team != (int) GameBootstrap.Connection.Team)
        {
          int leftTile = GameState.iqs(((int) this.StartX / GameState.TileSize - 1) * GameState.TileSize, (int) this.StartY / GameState.TileSize * GameState.TileSize + GameState.TileSize - 1);
          int rightTile = GameState.iqs(((int) this.StartX / GameState.TileSize + 1) * GameState.TileSize, (int) this.StartY / GameState.TileSize * GameState.TileSize + GameState.TileSize - 1);
          if (rightTile != -2 || leftTile != -2)
          {
            if ((int) this.Team != (int) GameBootstrap.Connection.Team)
            {
              if (leftTile == 120)
              {
                GameState.ird((int) this.Team).VerticalOffset = (sbyte) -5;
                if ((int) GameState.ird((int) this.Team).State != 2)
                {
                  GameState.ird((int) this.Team).Layer = Walker.DefaultLayer;
                  GameState.ird((int) this.Team).State = (sbyte) 2;
                }
              }
              else if (leftTile == 122)
              {
                GameState.ird((int) this.Team).VerticalOffset = (sbyte) 4;
                if ((int) GameState.ird((int) this.Team).State != 2)
                {
                  GameState.ird((int) this.Team).Layer = Walker.DefaultLayer;
                  GameState.ird((int) this.Team).State = (sbyte) 2;
                }
              }
              else if (rightTile == 121)
              {
                // The right-hand tile counts only when StartX + 4 lies at most 5 px past that
                // tile's left edge. With TileSize 16 and StartX 30 the edge is 32, and 30 + 4 - 32
                // = 2 qualifies, so StartX is snapped to 32.
                if ((int) GameState.ird((int) this.Team).StartX + 4 - ((int) this.StartX / GameState.TileSize + 1) * GameState.TileSize <= 5)
                {
                  GameState.ird((int) this.Team).VerticalOffset = (sbyte) -6;
                  if ((int) GameState.ird((int) this.Team).State != 2)
                  {
                    GameState.ird((int) this.Team).Layer = Walker.BaseLayer;
                    GameState.ird((int) this.Team).StartX = (short) (((int) this.StartX / GameState.TileSize + 1) * GameState.TileSize);
                    GameState.ird((int) this.Team).State = (sbyte) 2;
                  }
                }
              }
              else if (rightTile == 123 && (int) GameState.ird((int) this.Team).StartX + 4 - ((int) this.StartX / GameState.TileSize + 1) * GameState.TileSize <= 5)
              {
                GameState.ird((int) this.Team).VerticalOffset = (sbyte) 4;
                if ((int) GameState.ird((int) this.Team).State != 2)
                {
                  GameState.ird((int) this.Team).Layer = Walker.BaseLayer;
                  GameState.ird((int) this.Team).StartX = (short) (((int) this.StartX / GameState.TileSize + 1) * GameState.TileSize);
                  GameState.ird((int) this.Team).State = (sbyte) 2;
                }
              }
            }
          }
        }
      }
      else
        this.RestoreTile();
      this.UpdatePairing();
    }
    else
    {
      // The Y difference is negated for the angle and the sine result is negated again, so the
      // step still points at targets lower on screen. The >> 10 divides out the 1024 scale of the
      // trig values and rounds down: with Step 4 and a sine of 100, +400 >> 10 is 0 but -400 >> 10
      // is -1.
      this.moveAngle = TrigMath.Atan2Degrees((int) this.StartX - this.X, -((int) this.StartY - this.Y));
      int stepX = (int) this.Step * TrigMath.CosDegrees(this.moveAngle) >> 10;
      int stepY = -((int) this.Step * TrigMath.SinDegrees(this.moveAngle)) >> 10;
      // When this actor has CanPush and State2 -5 and the local connection can enter a special
      // tile at this actor's next position, GameState.iqy runs and the actor stands still this
      // tick.
      if (this.CanPush && (int) this.State2 == -5 && GameBootstrap.Connection.TryEnterTile(this.X + stepX, this.Y + stepY))
      {
        GameState.iqy();
        this.StepY = (sbyte) (this.StepX = (sbyte) 0);
      }
      else
      {
        this.StepX = stepX;
        this.StepY = stepY;
        // Walking cancels the bob and the tile offset, turns toward the step, and leaves any tile
        // state while the actor is off target on either axis.
        if (!this.IsDead)
        {
          this.Facing = (sbyte) 0;
          this.Speed = (sbyte) 0;
        }
        this.VerticalOffset = (sbyte) 0;
        this.FaceToward(this.X + stepX);
        if (this.X != (int) this.StartX)
          this.RestoreTile();
        if (this.Y != (int) this.StartY)
          this.RestoreTile();
        this.State = (sbyte) 1;
      }
    }
  }

  /// <summary>
  /// For States 2, 13 and 4, marks the occupied special cell as 90 so that RestoreTile can later
  /// rebuild its code; StartY is pinned to the current Y.
  /// </summary>
  private void UpdateClimbTile()
  {
    if ((int) this.State != 2 && (int) this.State != 13 && (int) this.State != 4)
      return;
    // cell is the grid cell one tile above the actor's row; it comes out negative on the top row,
    // hence the range check.
    int cell = (this.Y - GameState.TileSize) / GameState.TileSize * GameState.MapColumns + this.X / GameState.TileSize;
    if (cell < 0 || cell >= GameState.imt.Length)
      return;
    if ((int) this.State == 4 && (int) GameState.imt[cell] == 67)
      this.VerticalOffset = (sbyte) -10;
    int index = GameState.iqt(this.X, this.Y - 10);
    this.StartY = (short) this.Y;
    if (index == -1)
      return;
    if ((int) GameState.imt[index] == 92)
      this.VerticalOffset = (sbyte) -10;
    // Codes 54, 79, 90, 92 and 120 to 123 become 90; other cells keep their code.
    switch (GameState.imt[index])
    {
      case 54:
      case 79:
      case 90:
      case 92:
      case 120:
      case 121:
      case 122:
      case 123:
        GameState.imt[index] = (sbyte) 90;
        break;
    }
  }

  public void RestoreTile()
  {
    // Leaves States 2 and 13 when a cell exists 18 px above. If that cell carries the 90 marker,
    // its code is rebuilt from TileMap: 80 gives 92, 97 gives 54, 217 gives 120, 218 gives 121,
    // 220 gives 122, 221 gives 123, and anything else gives 79.
    if ((int) this.State != 2 && (int) this.State != 13)
      return;
    int index = GameState.iqt(this.X, this.Y - 18);
    if (index == -1)
      return;
    this.State = (sbyte) 0;
    this.VerticalOffset = (sbyte) 0;
    if ((int) GameState.imt[index] != 90)
      return;
    if ((int) GameState.TileMap[index] == 80)
      GameState.imt[index] = (sbyte) 92;
    else if ((int) GameState.TileMap[index] == 97)
      GameState.imt[index] = (sbyte) 54;
    else if ((int) GameState.TileMap[index] == 217)
      GameState.imt[index] = (sbyte) 120;
    else if ((int) GameState.TileMap[index] == 218)
      GameState.imt[index] = (sbyte) 121;
    else if ((int) GameState.TileMap[index] == 220)
      GameState.imt[index] = (sbyte) 122;
    else if ((int) GameState.TileMap[index] == 221)
      GameState.imt[index] = (sbyte) 123;
    else
      GameState.imt[index] = (sbyte) 79;
  }

  public void CheckBelowSwitch(int tx, int ty)
  {
    // In State 4, drops to rest when the tile 12 px per unit of (tx, ty) away and 10 px up has
    // code 80.
    if ((int) this.State != 4 || GameState.iqt(this.X, this.Y - 18) == -1 || (int) GameState.iqs(this.X + tx * 12, this.Y + ty * 12 - 10) != 80)
      return;
    this.State = (sbyte) 0;
    this.VerticalOffset = (sbyte) 0;
  }

  public bool CanMoveTo(int movex, int movey)
  {
    // Blocked in State -1 or under a modal; an allowed move also drops a walking actor to rest.
    if ((int) this.State == -1 || GameScreen.ActiveModal != null)
      return false;
    bool canMove = GameScreen.ScreenLimits.iqp(this.X + movex, this.Y + movey);
    if (canMove && (int) this.State == 1)
      this.State = (sbyte) 0;
    return canMove;
  }

  public bool TryMoveTo(int movex, int movey)
  {
    bool moved = this.TryMove(movex, movey);
    // TryTurn runs only after TryMove succeeds.
    if (moved)
      this.TryTurn(movex, movey);
    return moved;
  }

  public bool TryEnterTile(int x, int y)
  {
    // Only from rest or walking, with State2 0 or -5. A recognised code sets State and
    // VerticalOffset, snaps X (and usually Y, to the tile's bottom pixel row), reports through
    // MainScene and returns true. With TileSize 16, (37, 50) on code 79 gives X = 2*16 + 8 = 40
    // and Y = 3*16 + 15 = 63.
    if ((int) this.State != 0 && (int) this.State != 1 || (int) this.State2 != 0 && (int) this.State2 != -5)
      return false;
    switch (GameState.iqs(x, y))
    {
      case 54:
      case 79:
      case 81:
        this.State = (sbyte) 2;
        this.VerticalOffset = (sbyte) -6;
        this.X = x / GameState.TileSize * GameState.TileSize + GameState.TileSize / 2;
        this.Y = y / GameState.TileSize * GameState.TileSize + GameState.TileSize - 1;
        MainScene.jaw().SendPosition(this.X, this.Y, (int) this.Layer);
        MainScene.SendAction(this.State);
        return true;
      // Code 92 reports the requested y rather than the snapped Y.
      case 92:
        this.State = (sbyte) 2;
        this.VerticalOffset = (sbyte) -10;
        this.X = x / GameState.TileSize * GameState.TileSize + GameState.TileSize / 2;
        this.Y = y / GameState.TileSize * GameState.TileSize + GameState.TileSize - 1;
        MainScene.jaw().SendPosition(this.X, y, (int) this.Layer);
        MainScene.SendAction((short) 2);
        return true;
      // 120 and 122 place X 4 px into the next column to the right.
      case 120:
        this.State = (sbyte) 2;
        this.VerticalOffset = (sbyte) -6;
        this.X = (x / GameState.TileSize + 1) * GameState.TileSize + 4;
        this.Y = y / GameState.TileSize * GameState.TileSize + GameState.TileSize - 1;
        MainScene.jaw().SendPosition(this.X, this.Y, (int) this.Layer);
        MainScene.SendAction(this.State);
        return true;
      // 121 and 123 place X at column*TileSize - 4, which is 4 px inside the previous column.
      case 121:
        this.State = (sbyte) 2;
        this.VerticalOffset = (sbyte) -6;
        this.X = (x / GameState.TileSize - 1) * GameState.TileSize + GameState.TileSize - 4;
        this.Y = y / GameState.TileSize * GameState.TileSize + GameState.TileSize - 1;
        MainScene.jaw().SendPosition(this.X, this.Y, (int) this.Layer);
        MainScene.SendAction(this.State);
        return true;
      case 122:
        this.State = (sbyte) 2;
        this.VerticalOffset = (sbyte) 4;
        this.X = (x / GameState.TileSize + 1) * GameState.TileSize + 4;
        this.Y = y / GameState.TileSize * GameState.TileSize + GameState.TileSize - 1;
        MainScene.jaw().SendPosition(this.X, this.Y, (int) this.Layer);
        MainScene.SendAction(this.State);
        return true;
      case 123:
        this.State = (sbyte) 2;
        this.VerticalOffset = (sbyte) 4;
        this.X = (x / GameState.TileSize - 1) * GameState.TileSize + GameState.TileSize - 4;
        this.Y = y / GameState.TileSize * GameState.TileSize + GameState.TileSize - 1;
        MainScene.jaw().SendPosition(this.X, this.Y, (int) this.Layer);
        MainScene.SendAction(this.State);
        return true;
      // Code 67 enters State 4 and keeps Y.
      case 67:
        this.State = (sbyte) 4;
        this.VerticalOffset = (sbyte) -10;
        this.X = x / GameState.TileSize * GameState.TileSize + GameState.TileSize / 2;
        MainScene.jaw().SendPosition(this.X, y, (int) this.Layer);
        MainScene.SendAction((short) 4);
        return true;
      default:
        return false;
    }
  }

  public void StartJump()
  {
    // Only from rest or walking. It starts a jump series if none is running, gives Facing an
    // upward -Depth, and plays one of two sounds from the pair chosen by PowerLevel.
    if ((int) this.State != 0 && (int) this.State != 1)
      return;
    this.State = (sbyte) 10;
    if ((int) this.JumpTimer == -1)
      this.JumpTimer = 0;
    this.Facing = (sbyte) -this.Depth;
    int index = TrigMath.RandomUpTo(4);
    if ((int) this.PowerLevel != (int) StartScreen.GetInstance().layoutMode)
      AudioManager.TriggerChannel(index % 2 == 0 ? 42 : 43);
    else
      AudioManager.TriggerChannel(index % 2 == 0 ? 40 : 41);
  }

  public bool TryPushTo(int x, int y)
  {
    // Acts on the local connection, not on this actor: it faces that actor by the tile's TileMap
    // code, tries to enter the tile, clears the held key, and returns true whatever TryEnterTile
    // returned.
    int tile = GameState.iqt(x, y);
    if ((int) GameState.TileMap[tile] == 217 || (int) GameState.TileMap[tile] == 219)
      GameBootstrap.Connection.Layer = Walker.DefaultLayer;
    else if ((int) GameState.TileMap[tile] == 218 || (int) GameState.TileMap[tile] == 220)
      GameBootstrap.Connection.Layer = Walker.BaseLayer;
    GameBootstrap.Connection.TryEnterTile(x, y);
    GameScreen.ClearKeyHeld();
    return true;
  }

  public void SortItems()
  {
    // Exchange sort by catalog scale, ascending: position i is compared with every later j and
    // swapped whenever its scale is larger. Scales 40, 3, 30 become 3, 40, 30 and then 3, 30, 40;
    // positions whose own entry is missing are passed over.
    this.HasSorted = true;
    this.SortFailed = false;
    try
    {
      for (int i = 0; i < this.Inventory.GetCount() - 1; ++i)
      {
        Item first = (Item) this.Inventory.GetAt(i);
        if (ItemCatalog.gdb(first.SpriteId) != null)
        {
          for (int j = i + 1; j < this.Inventory.GetCount(); ++j)
          {
            Item second = (Item) this.Inventory.GetAt(j);
            // An entry with spriteId -1 sets SortFailed but is still sorted.
            if (ItemCatalog.gdb(second.SpriteId).spriteId == (short) -1)
              this.SortFailed = true;
            if (ItemCatalog.gdb(second.SpriteId) != null && ItemCatalog.gdb(first.SpriteId).scale > ItemCatalog.gdb(second.SpriteId).scale)
            {
              this.Inventory.SetAt((object) first, j);
              this.Inventory.SetAt((object) second, i);
              first = second;
            }
          }
        }
      }
    }
    catch (Exception)
    {
      // Any exception ends the sort with the list partly ordered and SortFailed set.
      this.SortFailed = true;
    }
  }

  public void SetAction(sbyte status) => this.State = status;

  public void SetState(int value) => this.State2 = value;

  public void QueueItem(Item it)
  {
    this.pendingItems.Add((object) it);
    this.hasPendingItems = true;
  }

  public void ReplaceItem(Item it)
  {
    // Keeps one item per scale. Items with no catalog entry, tileId -2 or spriteId -1 are ignored;
    // otherwise the item of the same scale found by gcy is removed, the new one is added, the list
    // is re-sorted, and the item leaves the pending queue.
    DrawableElement element = ItemCatalog.gdb(it.SpriteId);
    if (element == null || (int) element.tileId == -2 || (int) element.spriteId == -1)
      return;
    Item existing = ItemCatalog.gcy((int) element.scale, this.Inventory);
    if (existing != null)
      this.Inventory.Remove((object) existing);
    this.Inventory.Add((object) it);
    this.SortItems();
    this.pendingItems.Remove((object) it);
  }

  public void FindMatchingItem()
  {
    // Sets TargetItem to the last scale -1 item whose gdc value equals its own SpriteId, stopping
    // at the first item without a catalog entry; TargetItem keeps its old value if none match.
    for (int index = 0; index < this.Inventory.GetCount(); ++index)
    {
      Item item = (Item) this.Inventory.GetAt(index);
      if (ItemCatalog.gdb(item.SpriteId) == null)
        break;
      if ((int) ItemCatalog.gdb(item.SpriteId).scale == -1 && (int) ItemCatalog.gdc(item.SpriteId) == (int) item.SpriteId)
        this.TargetItem = item.SpriteId;
    }
  }

  public void ProcessItems()
  {
    this.FindMatchingItem();
    GameState.iqp((EntityBase) this);
  }

  public void SelectItem(short skitType)
  {
    // Accepts only ids that gdc maps to themselves. It refreshes any existing team entry, reruns
    // ProcessItems and arms skipGroupOnce.
    if ((int) ItemCatalog.gdc(skitType) != (int) skitType)
      return;
    this.TargetItem = skitType;
    Enemy selected = GameState.ire((int) this.Team);
    if (selected != null)
      GameState.iqp((EntityBase) selected);
    this.ProcessItems();
    this.skipGroupOnce = true;
  }

  public void ClearSelection()
  {
    Enemy selected = GameState.ire((int) this.Team);
    if (selected == null)
      return;
    GameState.iqp((EntityBase) selected);
  }

  public void ResetMotion()
  {
    if (!this.IsDead)
    {
      this.Facing = (sbyte) 0;
      this.Speed = (sbyte) 0;
    }
    this.State = (sbyte) 0;
  }

  public void ConsumeItem(int beforeType, int newType)
  {
    // Removes the first item whose element scale equals newType, looking at every item except the
    // last, and then always adds a new item of beforeType.
    for (int index = 0; index < this.Inventory.GetCount() - 1; ++index)
    {
      Item item = (Item) this.Inventory.GetAt(index);
      if (newType == (int) ItemCatalog.gdb(item.SpriteId).scale)
      {
        this.Inventory.Remove((object) item);
        break;
      }
    }
    this.AddItem(new Item((short) beforeType));
  }

  public void SyncStats(int money, int fullness, int move)
  {
    // For each amount that changed, queues a floating text at the actor showing the signed
    // difference; each text gets the next index after the current effect count. Stats[0] 100 and
    // money 130 shows 30 followed by the two suffix strings, and Title is rebuilt even when
    // nothing changed.
    int order = 0;
    if (this.Stats[0] != money)
    {
      ++order;
      GameScreen.AddTextEffect(money - this.Stats[0] + StringResources.GetString78() + StringTable.Text028, this.X, this.Y, -1, 0, GameScreen.Effects.GetCount() + order);
      this.Stats[0] = money;
    }
    if (this.Stats[2] != fullness)
    {
      ++order;
      GameScreen.AddTextEffect(fullness - this.Stats[2] + StringResources.GetString78() + StringTable.Text029, this.X, this.Y, -1, 0, GameScreen.Effects.GetCount() + order);
      this.Stats[2] = fullness;
    }
    if (this.BonusValue != move)
    {
      ++order;
      GameScreen.AddTextEffect(move - this.BonusValue + StringResources.GetString78() + StringTable.Text030, this.X, this.Y, -1, 0, GameScreen.Effects.GetCount() + order);
      this.BonusValue = move;
    }
    this.SetScoreLabel(money);
  }

  public static Actor CopyActor(Actor source)
  {
    // Copies only Layer, PowerLevel, Hundreds and fresh Items with the same SpriteIds; everything
    // else starts from the constructor, including a new random AnimFrame. source.Inventory must
    // not be null.
    if (source == null)
      return (Actor) null;
    Actor copy = new Actor();
    copy.Inventory = new ObjectList();
    copy.Layer = source.Layer;
    copy.PowerLevel = source.PowerLevel;
    copy.Hundreds = source.Hundreds;
    for (int index = 0; index < source.Inventory.GetCount(); ++index)
    {
      Item item = new Item();
      item.SpriteId = ((Item) source.Inventory.GetAt(index)).SpriteId;
      copy.AddItem(item);
    }
    return copy;
  }

  public static Actor CopyActorNoPosition(Actor source)
  {
    // Same as CopyActor except that Layer is not copied.
    if (source == null)
      return (Actor) null;
    Actor copy = new Actor();
    copy.Inventory = new ObjectList();
    copy.PowerLevel = source.PowerLevel;
    copy.Hundreds = source.Hundreds;
    for (int index = 0; index < source.Inventory.GetCount(); ++index)
    {
      Item item = new Item();
      item.SpriteId = ((Item) source.Inventory.GetAt(index)).SpriteId;
      copy.AddItem(item);
    }
    return copy;
  }

  /// <summary>
  /// Attaches a StageController bound to this actor; Deactivate updates it, and Erase and Animate
  /// draw it.
  /// </summary>
  public override void Place(short particleid, short sectionid, int x, int y) => this.Items.Add((object) new StageController(particleid, sectionid, this, (int) x, (int) y));

  public override void Deactivate()
  {
    // A finished controller (cij set) is removed and the index stepped back, so the element that
    // slides into its slot is not skipped; the removed controller still gets this last Update.
    for (int index = 0; index < this.Items.GetCount(); ++index)
    {
      StageController effect = (StageController) this.Items.GetAt(index);
      if (effect.cij)
      {
        this.Items.Remove((object) effect);
        --index;
      }
      if (effect != null)
        effect.Update();
    }
  }

  public override void Erase(GuiPainter graphics)
  {
    // Same visibility test as Paint but without CanDraw. Controllers whose cia is not 0 are drawn
    // here, and Animate draws those whose cia is not 1, so 0 draws only in Animate, 1 only here,
    // and other values in both.
    if (this.X + 15 < CameraViewport.GetShared().ViewX || this.X - 15 > CameraViewport.GetShared().ViewX + GameScreen.ScreenWidth || (this.IsPaused || (object) GameScreen.CurrentScene == (object) FormationEditor.GetInstance()) || ((object) GameScreen.CurrentScene == (object) ItemGridScreen.GetInstance() || (object) GameScreen.CurrentScene == (object) App.Dialogs.Hud.jug || (object) GameScreen.CurrentScene == (object) Resources2.ifl))
      return;
    for (int index = 0; index < this.Items.GetCount(); ++index)
    {
      StageController effect = (StageController) this.Items.GetAt(index);
      if (effect != null && effect.cia != (short) 0)
        effect.Draw(graphics);
    }
  }

  public override void Animate(GuiPainter graphics)
  {
    if (this.X + 15 < CameraViewport.GetShared().ViewX || this.X - 15 > CameraViewport.GetShared().ViewX + GameScreen.ScreenWidth || (this.IsPaused || (object) GameScreen.CurrentScene == (object) FormationEditor.GetInstance()) || ((object) GameScreen.CurrentScene == (object) ItemGridScreen.GetInstance() || (object) GameScreen.CurrentScene == (object) App.Dialogs.Hud.jug || (object) GameScreen.CurrentScene == (object) Resources2.ifl))
      return;
    for (int index = 0; index < this.Items.GetCount(); ++index)
    {
      StageController effect = (StageController) this.Items.GetAt(index);
      if (effect != null && (int) effect.cia != 1)
        effect.Draw(graphics);
    }
  }

  public int Rank;
  public bool IsEmpowered;

  public int PositionX { get { return this.X; } set { this.X = value; } }

  public int PositionY { get { return this.Y; } set { this.Y = value; } }

  public sbyte CurrentId { get { return this.PowerLevel; } set { this.PowerLevel = value; } }

  /// <summary>
  /// bqm and Resources return the Stats array itself, so assigning through either replaces the
  /// array for all of them.
  /// </summary>
  public int[] bqm { get { return this.Stats; } set { this.Stats = value; } }

  public int[] Resources { get { return this.Stats; } set { this.Stats = value; } }

  /// <summary>
  /// PosX and half of it, matching the label and shield offsets used in drawing.
  /// </summary>
  public int khp { get { return (int) this.PosX; } }

  public int khq { get { return (int) this.PosX / 2; } }

  /// <summary>
  /// Overload for callers without a painter; it only advances the animation.
  /// </summary>
  public void Animate() => this.AdvanceAnimation();

  public void DrawPreview(GuiPainter graphics, int x, int y, bool isDrawName) => this.DrawOverlay(graphics, x, y, isDrawName);

  public void SetResources(int money, int fullness, int move) => this.SyncStats(money, fullness, move);

  public void SetGold(int gold) => this.SetScoreDisplay(gold);

  static Actor()
  {
    Actor.GlobalCounter = 0;
    Actor.ModeIdle = (sbyte) 0;
    Actor.ModeWalk = (sbyte) 1;
    Actor.ModeRun = (sbyte) 2;
    Actor.ModeJump = (sbyte) 3;
    Actor.ModeFall = (sbyte) 4;
    // FrameTable has one row per State. Rows 0 and 14 alternate frames 0 and 1, five ticks each,
    // row 1 alternates 0 and 2, and rows 2 to 13 hold a single frame equal to the row plus 1.
    Actor.FrameTable = new sbyte[15][];
    int[] pattern1 = new int[10]{ 0, 0, 0, 0, 0, 1, 1, 1, 1, 1 };
    Actor.FrameTable[0] = new sbyte[10]
    {
      (sbyte) pattern1[0],
      (sbyte) pattern1[1],
      (sbyte) pattern1[2],
      (sbyte) pattern1[3],
      (sbyte) pattern1[4],
      (sbyte) pattern1[5],
      (sbyte) pattern1[6],
      (sbyte) pattern1[7],
      (sbyte) pattern1[8],
      (sbyte) pattern1[9]
    };
    int[] pattern2 = new int[10]{ 0, 0, 0, 0, 0, 2, 2, 2, 2, 2 };
    Actor.FrameTable[1] = new sbyte[10]
    {
      (sbyte) pattern2[0],
      (sbyte) pattern2[1],
      (sbyte) pattern2[2],
      (sbyte) pattern2[3],
      (sbyte) pattern2[4],
      (sbyte) pattern2[5],
      (sbyte) pattern2[6],
      (sbyte) pattern2[7],
      (sbyte) pattern2[8],
      (sbyte) pattern2[9]
    };
    int[] pattern3 = new int[10]{ 3, 3, 3, 3, 3, 3, 3, 3, 3, 3 };
    Actor.FrameTable[2] = new sbyte[10]
    {
      (sbyte) pattern3[0],
      (sbyte) pattern3[1],
      (sbyte) pattern3[2],
      (sbyte) pattern3[3],
      (sbyte) pattern3[4],
      (sbyte) pattern3[5],
      (sbyte) pattern3[6],
      (sbyte) pattern3[7],
      (sbyte) pattern3[8],
      (sbyte) pattern3[9]
    };
    int[] pattern4 = new int[10]{ 4, 4, 4, 4, 4, 4, 4, 4, 4, 4 };
    Actor.FrameTable[3] = new sbyte[10]
    {
      (sbyte) pattern4[0],
      (sbyte) pattern4[1],
      (sbyte) pattern4[2],
      (sbyte) pattern4[3],
      (sbyte) pattern4[4],
      (sbyte) pattern4[5],
      (sbyte) pattern4[6],
      (sbyte) pattern4[7],
      (sbyte) pattern4[8],
      (sbyte) pattern4[9]
    };
    int[] pattern5 = new int[10]{ 5, 5, 5, 5, 5, 5, 5, 5, 5, 5 };
    Actor.FrameTable[4] = new sbyte[10]
    {
      (sbyte) pattern5[0],
      (sbyte) pattern5[1],
      (sbyte) pattern5[2],
      (sbyte) pattern5[3],
      (sbyte) pattern5[4],
      (sbyte) pattern5[5],
      (sbyte) pattern5[6],
      (sbyte) pattern5[7],
      (sbyte) pattern5[8],
      (sbyte) pattern5[9]
    };
    int[] pattern6 = new int[10]{ 6, 6, 6, 6, 6, 6, 6, 6, 6, 6 };
    Actor.FrameTable[5] = new sbyte[10]
    {
      (sbyte) pattern6[0],
      (sbyte) pattern6[1],
      (sbyte) pattern6[2],
      (sbyte) pattern6[3],
      (sbyte) pattern6[4],
      (sbyte) pattern6[5],
      (sbyte) pattern6[6],
      (sbyte) pattern6[7],
      (sbyte) pattern6[8],
      (sbyte) pattern6[9]
    };
    int[] pattern7 = new int[10]{ 7, 7, 7, 7, 7, 7, 7, 7, 7, 7 };
    Actor.FrameTable[6] = new sbyte[10]
    {
      (sbyte) pattern7[0],
      (sbyte) pattern7[1],
      (sbyte) pattern7[2],
      (sbyte) pattern7[3],
      (sbyte) pattern7[4],
      (sbyte) pattern7[5],
      (sbyte) pattern7[6],
      (sbyte) pattern7[7],
      (sbyte) pattern7[8],
      (sbyte) pattern7[9]
    };
    int[] pattern8 = new int[10]{ 8, 8, 8, 8, 8, 8, 8, 8, 8, 8 };
    Actor.FrameTable[7] = new sbyte[10]
    {
      (sbyte) pattern8[0],
      (sbyte) pattern8[1],
      (sbyte) pattern8[2],
      (sbyte) pattern8[3],
      (sbyte) pattern8[4],
      (sbyte) pattern8[5],
      (sbyte) pattern8[6],
      (sbyte) pattern8[7],
      (sbyte) pattern8[8],
      (sbyte) pattern8[9]
    };
    int[] pattern9 = new int[10]{ 9, 9, 9, 9, 9, 9, 9, 9, 9, 9 };
    Actor.FrameTable[8] = new sbyte[10]
    {
      (sbyte) pattern9[0],
      (sbyte) pattern9[1],
      (sbyte) pattern9[2],
      (sbyte) pattern9[3],
      (sbyte) pattern9[4],
      (sbyte) pattern9[5],
      (sbyte) pattern9[6],
      (sbyte) pattern9[7],
      (sbyte) pattern9[8],
      (sbyte) pattern9[9]
    };
    int[] pattern10 = new int[10]{ 10, 10, 10, 10, 10, 10, 10, 10, 10, 10 };
    Actor.FrameTable[9] = new sbyte[10]
    {
      (sbyte) pattern10[0],
      (sbyte) pattern10[1],
      (sbyte) pattern10[2],
      (sbyte) pattern10[3],
      (sbyte) pattern10[4],
      (sbyte) pattern10[5],
      (sbyte) pattern10[6],
      (sbyte) pattern10[7],
      (sbyte) pattern10[8],
      (sbyte) pattern10[9]
    };
    int[] pattern11 = new int[10]{ 11, 11, 11, 11, 11, 11, 11, 11, 11, 11 };
    Actor.FrameTable[10] = new sbyte[10]
    {
      (sbyte) pattern11[0],
      (sbyte) pattern11[1],
      (sbyte) pattern11[2],
      (sbyte) pattern11[3],
      (sbyte) pattern11[4],
      (sbyte) pattern11[5],
      (sbyte) pattern11[6],
      (sbyte) pattern11[7],
      (sbyte) pattern11[8],
      (sbyte) pattern11[9]
    };
    int[] pattern12 = new int[10]{ 12, 12, 12, 12, 12, 12, 12, 12, 12, 12 };
    Actor.FrameTable[11] = new sbyte[10]
    {
      (sbyte) pattern12[0],
      (sbyte) pattern12[1],
      (sbyte) pattern12[2],
      (sbyte) pattern12[3],
      (sbyte) pattern12[4],
      (sbyte) pattern12[5],
      (sbyte) pattern12[6],
      (sbyte) pattern12[7],
      (sbyte) pattern12[8],
      (sbyte) pattern12[9]
    };
    int[] pattern13 = new int[10]{ 13, 13, 13, 13, 13, 13, 13, 13, 13, 13 };
    Actor.FrameTable[12] = new sbyte[10]
    {
      (sbyte) pattern13[0],
      (sbyte) pattern13[1],
      (sbyte) pattern13[2],
      (sbyte) pattern13[3],
      (sbyte) pattern13[4],
      (sbyte) pattern13[5],
      (sbyte) pattern13[6],
      (sbyte) pattern13[7],
      (sbyte) pattern13[8],
      (sbyte) pattern13[9]
    };
    int[] pattern14 = new int[10]{ 14, 14, 14, 14, 14, 14, 14, 14, 14, 14 };
    Actor.FrameTable[13] = new sbyte[10]
    {
      (sbyte) pattern14[0],
      (sbyte) pattern14[1],
      (sbyte) pattern14[2],
      (sbyte) pattern14[3],
      (sbyte) pattern14[4],
      (sbyte) pattern14[5],
      (sbyte) pattern14[6],
      (sbyte) pattern14[7],
      (sbyte) pattern14[8],
      (sbyte) pattern14[9]
    };
    int[] pattern15 = new int[10]{ 0, 0, 0, 0, 0, 1, 1, 1, 1, 1 };
    Actor.FrameTable[14] = new sbyte[10]
    {
      (sbyte) pattern15[0],
      (sbyte) pattern15[1],
      (sbyte) pattern15[2],
      (sbyte) pattern15[3],
      (sbyte) pattern15[4],
      (sbyte) pattern15[5],
      (sbyte) pattern15[6],
      (sbyte) pattern15[7],
      (sbyte) pattern15[8],
      (sbyte) pattern15[9]
    };
  }
}
}
