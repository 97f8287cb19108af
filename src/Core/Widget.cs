/*
 * Defines the base for screen actors kept in GameScreen.Actors, a part-based sprite animation that
 * composes each frame from atlas pieces, and an emitter that spawns Projectile objects at a timed
 * rate. ParticleEmitter.Tick builds each projectile and puts it in one of four GameState lists
 * chosen by Mode. Projectile.RemoveSelf uses the same Mode-to-list mapping, so the two switches
 * must stay in step.
 */
using System;
using System.Collections.Generic;
using Gameplay;
using Network;

namespace Core {
  public abstract class Widget {
    public bool IsActive;

    public short ZOrder = -1;

    public abstract void Update();

    public abstract void Draw(GuiPainter painter);

    public void Register () {
      GameScreen.Actors.Add(this);
    }

    public virtual void Unregister() {
      GameScreen.Actors.Remove(this);
    }

    public virtual void DrawOverlay(GuiPainter painter) {
    }
  }

  public class SpriteAnimation {
    public sbyte[] FrameIndices;

    public CardInfo[] Frames;

    public TextureImage Atlas;

    public LayerData[] Parts;

    public short Flags;

    /// <summary>
    /// Linear search over Frames by Id; returns null when no entry matches.
    /// </summary>
    public CardInfo FindFrame(sbyte id) {
      for (int i = 0; i < Frames.Length; i++) {
        if (Frames [i].Id == id) {
          return Frames [i];
        }
      }
      return null;
    }

    /// <summary>
    /// frame indexes FrameIndices, whose value picks the layer in Parts; for each part id in the
    /// layer's Flags, the matching atlas rectangle is drawn at x plus Offsets[i] and y plus
    /// Lengths[i].
    /// </summary>
    public void DrawParts(GuiPainter painter, int x, int y, int frame) {
      LayerData layer = Parts [FrameIndices [frame]];
      for (int i = 0; i < layer.Flags.Length; i++) {
        CardInfo part = FindFrame(layer.Flags [i]);
        painter.DrawImageAligned (Atlas, part.X, part.Y, part.FrameWidth, part.FrameHeight, 0, x + layer.Offsets [i], y + layer.Lengths [i], 0);
      }
    }
  }

  public class ParticleEmitter {
    public short SourceId;

    public short MaxCount;

    public short SpawnInterval;

    public short Radius;

    public short OriginX;

    public short OriginY;

    public short spawnTimer = 0;

    public short spawned;

    public short pathIndex;

    public int TargetId;

    public sbyte Mode;

    public sbyte Pattern;

    public short[] OffsetsX;

    public short[] OffsetsY;

    public void Tick() {
      // Without an animation for SourceId the tick returns before the timer advances, so spawning
      // pauses.
      if (ItemCatalog.gdf(SourceId) == null) {
        return;
      }
      // In Mode 0 the emitter follows its target actor and removes itself from GameState.ins once
      // the actor is gone.
      if (Mode == 0) {
        Actor target = GameState.ird(TargetId);
        if (target == null) {
          GameState.ins.Remove(this);
          return;
        }
        OriginX = (short) target.X ;
        OriginY = (short) target.Y ;
      }
      // The timer is compared before it is incremented, so with SpawnInterval 3 the first
      // projectile appears on the 4th tick and then on every 3rd tick.
      if (spawnTimer == SpawnInterval) {
        spawnTimer = 0;
        Projectile projectile = new Projectile();
        projectile.SpriteId = SourceId;
        projectile.TargetId = TargetId;
        projectile.Mode = Mode;
        switch (Pattern) {
          case 0:
            projectile.X = OriginX;
            projectile.Y = OriginY;
            break;

          case 1:
            int deg = TrigMath.RandomUpTo (Radius);
            int roundDeg = TrigMath.RandomUpTo(360);
            // Picks a random distance up to Radius at a random angle; each product is shifted
            // right by 10, dividing it by 1024, and the y part is negated.
            int vx = deg * TrigMath.CosDegrees(TrigMath.WrapAngle(roundDeg)) >> 10;
            int vy = -(deg * TrigMath.SinDegrees(TrigMath.WrapAngle(roundDeg))) >> 10;
            projectile.X = OriginX;
            projectile.Y = OriginY;
            projectile.OffsetX = (short) (vx);
            projectile.OffsetY = (short) (vy);
            break;

          case 2:
            projectile.X = OriginX;
            projectile.Y = OriginY;
            // Mode 0 stores the path offset relative to the target, and Projectile.Paint adds it
            // back each frame; other modes bake it into the spawn position.
            if (Mode == 0) {
              projectile.OffsetX = OffsetsX [pathIndex];
              projectile.OffsetY = OffsetsY [pathIndex];
            } else {
              projectile.X += OffsetsX [pathIndex];
              projectile.Y += OffsetsY [pathIndex];
            }
            break;
        }
        spawned = (short) (spawned + 1);
        pathIndex = (short) (pathIndex + 1);
        // pathIndex advances for every pattern and wraps to 0 at the end of OffsetsX. MaxCount -1
        // means no limit, and the last projectile is still queued after the emitter removes
        // itself.
        if (OffsetsX != null && pathIndex >= OffsetsX.Length) {
          pathIndex = 0;
        }
        if (MaxCount != -1 && spawned >= MaxCount) {
          GameState.ins.Remove(this);
        }
        switch (Mode) {
          case 0:
            GameState.imz.Add(projectile);
            GameState.imz = GameState.iqp (GameState.imz);
            break;

          case 1:
            GameState.Entities.Add(projectile);
            GameState.Entities = GameState.iqp (GameState.Entities);
            break;

          case 2:
            // The lists for modes 2 and 3 are created on first use.
            if (GameState.inq == null) {
              GameState.inq = new ObjectList ();
            }
            GameState.inq.Add(projectile);
            break;

          case 3:
            if (GameState.inr == null) {
              GameState.inr = new ObjectList ();
            }
            GameState.inr.Add(projectile);
            break;
        }
      }
      spawnTimer = (short) (spawnTimer + 1);
    }
  }
}
