/*
 * A short-lived animation spawned by ParticleEmitter. It plays its SpriteAnimation frames once,
 * then removes itself from the GameState list that matches its Mode.
 */
using System;
using System.Collections.Generic;
using App.Core;
using App.Dialogs;
using Core;
using Network;

namespace Gameplay {
  public class Projectile: Walker {
    public short SpriteId;

    public short OffsetX = 0, OffsetY = 0;

    public int TargetId;

    public sbyte Mode;
    public sbyte frame = 0;

    public Projectile () : base () {
      Direction = 6;
    }

    /// <summary>
    /// Exceptions while advancing are caught and discarded. The frame counts up once per tick, and
    /// the projectile is removed when it reaches FrameIndices.Length or has no animation.
    /// </summary>
    public override void Activate() {
      try {
        SpriteAnimation animation = ItemCatalog.gdf(SpriteId);
        if (animation != null) {
          frame = (sbyte) (frame + 1);
          if (frame >= animation.FrameIndices.Length) {
            RemoveSelf();
          }
        } else {
          RemoveSelf();
        }
      } catch (Exception) {
      }
    }

    public override void Paint(GuiPainter painter) {
      if ((object) GameScreen.CurrentScene == FormationEditor.GetInstance ()) {
        return;
      }
      SpriteAnimation animation = ItemCatalog.gdf(SpriteId);
      if (animation != null) {
        // Mode 0 follows the target actor plus the stored offset; if the actor is gone, the
        // projectile is removed instead of drawn.
        if (Mode == 0) {
          Actor target = GameState.ird(TargetId);
          if (target != null) {
            X = target.X + OffsetX;
            Y = target.Y + OffsetY;
          } else {
            RemoveSelf();
            return;
          }
        }
        animation.DrawParts(painter, X, Y, frame);
      }
    }

    void RemoveSelf () {
      switch (Mode) {
        case 0:
          GameState.imz.Remove(this);
          break;

        case 1:
          GameState.Entities.Remove(this);
          break;

        case 2:
          GameState.inq.Remove(this);
          break;

        case 3:
          GameState.inr.Remove(this);
          break;
      }
    }
  }
}
