/*
 * Wandering town creature that places itself on a 24-pixel grid, picks random grid targets and
 * agents, and adds an occasional hop and, for variant 2, a trail point. Activate updates the trail
 * and the animation frame before handing over to the base class.
 */
using App.Core;
using App.Dialogs;
using Core;
using Network;

namespace Game.Screens {
  public class Wanderer: HunterCreature {
    public static int DefaultSpeed = 4;

    public sbyte Variant;

    GridPoint trail;

    public sbyte flashTicks;

    public Wanderer (int kind, sbyte variant, sbyte group) : base (0, 0, kind, variant) {
      GroupId = group;
      SpawnType = 1;
      Direction = 7;
      trail = new GridPoint (-10, 0, TrigMath.RandomUpTo (8));
    }

    public override void Activate() {
      if (VariantIndex == 2) {
        // trail.X of -10 marks a trail not yet placed. Z cycles 6 to 17 and wraps back to 6, so
        // the point is moved beside the creature once every 12 ticks.
        if (trail.Z == 6 || trail.X == -10) {
          trail.X = X + (Layer == Walker.DefaultLayer ? 3 : -3);
          trail.Y = Y + 2;
        }
        trail.Z = (sbyte) (trail.Z + 1);
        if (trail.Z > 17) {
          trail.Z = 6;
        }
      }
      UnitTypeData data = Events.hoe((int)UnitType);
      this.AnimationFrame = data.FrameTable[(int)State][Timer];
      // A hop starts only while State is 0 and no hop is running, when RandomUpTo(100) returns 2.
      // From flashTicks 8 it overrides the table frame with 2, 2, 2, 3, 3, 3, 4, 4 and sets
      // OffsetY to -6, -7, -8, -9, -8, -7, -6, -5 before returning to 0.
      if (TrigMath.RandomUpTo (100) == 2 && flashTicks <= 0 && State == 0) {
        flashTicks = 8;
      }
      if (flashTicks > 0) {
        this.AnimationFrame = (sbyte) (2 - flashTicks / 3 + 2);
        flashTicks--;
        this.OffsetY = flashTicks;
        if (this.OffsetY >= 4) {
          this.OffsetY = (sbyte) (4 - flashTicks % 4);
        }
        this.OffsetY += 5;
        this.OffsetY *= -1;
      } else {
        this.OffsetY = 0;
      }
      base.Activate();
    }

    public override void Paint(GuiPainter painter) {
      base.Paint(painter);
      if (VariantIndex == 2 && trail.Z < 16) {
        painter.SetColor (SegmentChain.Palette [(int)GameState.imw]);
      }
    }

    public override void PlaceAtStart() {
      Target2 = new GridPoint ();
      // Cells are 24 pixels apart; the start, the current position and Target2 all get the same
      // random point.
      X = StartX = Target2.X = TownScreen.upperBound.X + TrigMath.RandomUpTo (TownScreen.levelOffset - 1) * 24;
      Y = StartY = Target2.Y = TownScreen.upperBound.Y + 12 + TrigMath.RandomUpTo (3) * 24;
    }

    public override void PickRandomTarget() {
      SetTarget (new GridPoint (TownScreen.upperBound.X + TrigMath.RandomUpTo (TownScreen.levelOffset - 1) * 24, TownScreen.upperBound.Y + 12 + TrigMath.RandomUpTo (3) * 24));
    }

    public override void MoveToTarget(GridPoint target) {
      SetTarget (new GridPoint (target.X - 10 + TrigMath.RandomUpTo (20), target.Y - 10 + TrigMath.RandomUpTo (20)));
    }

    /// <summary>
    /// Returns true when the creature does not move, after zeroing its step: in any state other
    /// than 0 and 1, or when GameState.iqr accepts the next cell. Otherwise it enters State 1 and
    /// sets StepX and StepY to plus or minus Step by the sign of dx and dy. The next cell is
    /// measured from StartX and StartY, not X and Y.
    /// </summary>
    public override bool TryMove(int dx, int dy) {
      if (this.State == -1) {
        this.StepX = 0;
        this.StepY = 0;
        return true;
      }
      if (this.State != 0 && this.State != 1) {
        this.StepX = 0;
        this.StepY = 0;
        return true;
      }
      this.State = 1;
      int nextX = this.StartX + dx;
      int nextY = this.StartY + dy;
      if (!GameState.iqr(nextX, nextY)) {
        if (dx != 0) {
          if (dx > 0) {
            this.StepX = this.Step;
          } else {
            this.StepX = -this.Step;
          }
        }
        if (dy != 0) {
          if (dy > 0) {
            StepY = Step;
          } else {
            this.StepY = -this.Step;
          }
        }
        return false;
      }
      this.StepX = 0;
      this.StepY = 0;
      return true;
    }

    public override MoveAgent PickItem() {
      MoveAgent agent = (MoveAgent)TownScreen.hot[(int)this.SpawnType].GetAt(TrigMath.RandomUpTo(TownScreen.hot[(int)this.SpawnType].GetCount()));
      // Returns null when GameState.iqr accepts the agent's position or the agent's Lives is not
      // 0.
      if (GameState.iqr(agent.X, agent.Y) || agent.Lives != 0) {
        return null;
      }
      return agent;
    }
  }
}
