/*
 * Keeps a shared 2D scroll position for the map view. ViewX/ViewY is where the view is now,
 * TargetX/TargetY is where it should go, and MaxX/MaxY are the scroll limits. Each frame, Tick
 * skips while pinching, lets fling momentum move the view when present, and otherwise eases View
 * toward Target, re-aims Target at FocusTarget and clamps. Drag, pinch, focus and most Set methods
 * change Target, and the easing in Step or AnimateView closes the gap over later calls.
 * RecalculateBounds sets the zoom, tile size and limits the others read.
 */
using System;

using UnityEngine;

using App.Dialogs;
using App.Core;
using Core;
using Gameplay;

namespace Network{

public class CameraViewport
{
	public static CameraViewport Shared;
    public float ZoomScale = 1f;
	/// <summary>
	/// Horizontal lead added to or subtracted from the focus target's X. RecalculateBounds resets
	/// it to ScreenWidth / 20, with a floor of 20.
	/// </summary>
	public static int EdgeMargin;
	/// <summary>
	/// Tile size in pixels after zoom. It is set by RecalculateBounds and read by the drag, focus,
	/// clamp and fling code.
	/// </summary>
	public static int ScaledTileSize;

    /// <summary>
    /// When set, Step stops easing X and only keeps it within the map's scaled width.
    /// </summary>
    public static bool IsLocked;
    public static bool SkipAutoCenter;


	/// <summary>
	/// Tick clears this once the fling has slowed to at most 1 on both axes.
	/// </summary>
	public static bool WasReleased = false;

	public Walker FocusTarget;
	public bool IsPinching;
	/// <summary>
	/// The world point under the pinch midpoint, captured when the pinch starts; -1 before any
	/// pinch.
	/// </summary>
	public float PinchAnchorX = -1, PinchAnchorY = -1;
	Vector2 pinchCenter = Vector2.zero;

	public float ViewX, ViewY, TargetX, TargetY;
	public float MaxX, MaxY;
	public long LastTouchTick;
	public static CameraViewport GetShared()
	{
        if (Shared == null)
        {
            Shared = new CameraViewport();
        }
        return Shared;
	}
	public static void SetEdgeMargin(int margin)
	{
		EdgeMargin = margin;
	}
	/// <summary>
	/// Returns without change when there is no FocusTarget. The limits are in unzoomed units: 100
	/// columns of 24-pixel tiles at scale 2 give ScaledTileSize 48 and MaxX = (4800 - 1280) / 2 =
	/// 1760 on a 1280-wide screen. A pinch in progress may move Target before View is snapped to
	/// it, so the pinch applies instantly here without easing.
	/// </summary>
	public void RecalculateBounds(int value)
	{
        if (FocusTarget == null)
        {
            return;
        }


		ZoomScale = 1f; ZoomScale = Controller.Scale;


		ScaledTileSize = (int)(GameState.TileSize * ZoomScale);
		EdgeMargin = GameScreen.ScreenWidth / 20;
		// On a 320-wide screen, ScreenWidth / 20 is 16, so the floor raises it to 20.
		if (EdgeMargin < 20)EdgeMargin = 20;
		int height = GameScreen.ViewHeight;

		this.MaxX = (int)((GameState.Columns * ScaledTileSize - GameScreen.ScreenWidth) / ZoomScale);
		this.MaxY = (int)((GameState.Rows * ScaledTileSize - height) / ZoomScale);

		this.ViewX = this.TargetX;

		if (TargetY > this.MaxY)
			this.TargetY = this.MaxY;
        HandlePinch();
        ViewX = TargetX;
		ViewY = TargetY;

		if (ViewX < 0)this.ViewX = 0;
		if (ViewX > this.MaxX)this.ViewX = this.MaxX;
		if (ViewY > this.MaxY)this.ViewY = this.MaxY;
	}
	public void SnapToTarget()
	{
		this.ViewX = this.TargetX;
		this.ViewY = this.TargetY;
	}
	/// <summary>
	/// Eases View toward Target by about one eighth of the gap per call. Twice the gap is added to
	/// an accumulator counted in sixteenths, whole units (accum &gt;&gt; 4) are applied, and the
	/// remainder (accum &amp; 15) carries over. From 0 toward 100, the first call moves 12 and
	/// keeps 8; the next moves 11, reaching 23. Shifting floors negative sums, so -200 moves -13
	/// and carries 8.
	/// </summary>
	public void Step()
	{
		float scale = Controller.Scale;
		if (!IsLocked)
		{
			if (ViewX != TargetX)
			{
				this.stepX = (int)(TargetX - ViewX) << 1;
				this.accumX += this.stepX;
				this.ViewX += (int)this.accumX >> 4;
				this.accumX = (int)this.accumX & 15;
				if (ViewX < 0)
					this.ViewX = 0;
				if (ViewX > this.MaxX)
					this.ViewX = this.MaxX;
			}
		}
		else
		{
			if (this.ViewX < 0)
				this.ViewX = 0;
			if (this.ViewX > GameState.Columns * GameState.TileSize * scale - GameScreen.ScreenWidth)
			{
				this.ViewX = (int)(GameState.Columns * GameState.TileSize * scale - GameScreen.ScreenWidth);
			}
		}
		// Y gets only an upper clamp here.
		if (ViewY != this.TargetY)
		{
			this.stepY = (int)(this. TargetY - this.ViewY) << 1;
			this.accumY += this.stepY;
			this.ViewY += (int)this.accumY >> 4;
			this.accumY = (int)this.accumY & 15;
			if (ViewY > this.MaxY)
				this.ViewY = this.MaxY;
		}
	}
	/// <summary>
	/// Scratch values for the easing; accumX and accumY carry the leftover sixteenths between
	/// calls.
	/// </summary>
	float stepX, accumX, stepY, accumY;
	/// <summary>
	/// Centres Target on the given point and keeps it within the scaled map. Horizontally the range
	/// is 0 to map width minus screen width. Vertically it is 0 to map height minus visible height,
	/// and the visible height shrinks to ScreenHeight - TopBarHeight - 17 while the on-screen
	/// keyboard is up.
	/// </summary>
	public void BeginDrag(float x, float y)
	{
        this.LastTouchTick = 0;
		this.TargetX = x - GameScreen.CenterX;
		this.TargetY = y - GameScreen.ViewHeight / 2;
		if (this.TargetX < 0)
			this.TargetX = 0;
		if (this.TargetX > GameState.Columns * ScaledTileSize - GameScreen.ScreenWidth)
			this.TargetX = GameState.Columns * ScaledTileSize - GameScreen.ScreenWidth;
		if (this.TargetY < 0)
			this.TargetY = 0;
		int visibleHeight = GameScreen.ViewHeight;
        if(TouchScreenKeyboard.visible)
        {
            visibleHeight = GameScreen.ScreenHeight - BaseScreen.TopBarHeight - 17;
        }

		if (this.TargetY > GameState.Rows * ScaledTileSize- visibleHeight)
			this.TargetY = GameState.Rows * ScaledTileSize- visibleHeight;
		ClampPosition();
	}
	/// <summary>
	/// Works like BeginDrag, except the caller supplies the height, and the top bar and 17 pixels
	/// are always taken off it.
	/// </summary>
	public void DragTo(float x, float y, int height)
    {
        this.LastTouchTick = 0;
        this.TargetX = x - GameScreen.CenterX;
        this.TargetY = y - GameScreen.ViewHeight / 2;
        if (this.TargetX < 0)
            this.TargetX = 0;
        if (this.TargetX > GameState.Columns * ScaledTileSize - GameScreen.ScreenWidth)
            this.TargetX = GameState.Columns * ScaledTileSize - GameScreen.ScreenWidth;
        if (this.TargetY < 0)
            this.TargetY = 0;
        int visibleHeight = height- BaseScreen.TopBarHeight - 17;
        

        if (this.TargetY > GameState.Rows * ScaledTileSize- visibleHeight)
            this.TargetY = GameState.Rows * ScaledTileSize- visibleHeight;
        ClampPosition();
    }
	/// <summary>
	/// Moves View and Target together without clamping, so no easing follows.
	/// </summary>
	public void JumpTo(int x, int y)
	{
		this.ViewX = this.TargetX = x;
		this.ViewY = this.TargetY = y;
	}
	/// <summary>
	/// When a released fling has died down, LastTouchTick gets the time in tenths of a second
	/// (TickCount / 100). While momentum remains, Tick returns right after ApplyFling, so easing
	/// and auto-centring do not fight it. If OptionsScreen.soundEnabled is false, SkipAutoCenter is
	/// set, which stops FocusOnTarget from running here.
	/// </summary>
	public void Tick()
	{
		if(GameScreen.IsPinching)return;
		if (!OptionsScreen.soundEnabled) SkipAutoCenter=true;
		if (WasReleased && TrigMath.Abs((int)FlingVelocityX) <= 1 && TrigMath.Abs((int)FlingVelocityY) <= 1)
		{
			WasReleased = false;
			LastTouchTick = (long)(Environment.TickCount / 100);
            FlingVelocityX = FlingVelocityY = 0;
		}

        ApplyFling();

        if(FlingVelocityX!=0||FlingVelocityY!=0)
            return;

        Step();
        if (!SkipAutoCenter)
        {
            FocusOnTarget();
        }
        
		ClampPosition();
	}

	/// <summary>
	/// Keeps the world point under the pinch's starting midpoint fixed while Controller.Scale
	/// changes. The anchor is View + midpoint / scale, and Target becomes anchor - midpoint /
	/// scale: View 100, midpoint 300 and scale 2 give anchor 250, and at scale 3 Target becomes
	/// 150. Touch y is flipped against Screen.height because Unity reports touch positions from the
	/// bottom-left.
	/// </summary>
	public void HandlePinch()
	{
        if (Input.touchCount > 1)
		{
			Touch touch1 = Input.GetTouch(0);
			Touch touch2 = Input.GetTouch(1);
			if (!this.IsPinching)
			{
				Vector2 point1 = new Vector2(ScreenScaler.ToScaledX(touch1.position.x), ScreenScaler.ToScaledY(Screen.height - touch1.position.y));
				Vector2 point2 = new Vector2(ScreenScaler.ToScaledX(touch2.position.x), ScreenScaler.ToScaledY(Screen.height - touch2.position.y));

				pinchCenter = new Vector2((point1.x + point2.x) / 2f, (point1.y + point2.y) / 2f);
				this.PinchAnchorX = (float)(this.ViewX + pinchCenter.x / Controller.Scale);
				this.PinchAnchorY = (float)(this.ViewY + pinchCenter.y / Controller.Scale);
				this.IsPinching = true;
			}
			
			if (touch1.phase == TouchPhase.Moved || touch2.phase == TouchPhase.Moved)
			{
                this.TargetX = PinchAnchorX - pinchCenter.x / Controller.Scale;
                this.TargetY = PinchAnchorY - pinchCenter.y / Controller.Scale;
			}	
		}
		else 
		{
			this.IsPinching = false;
		}
	}
	/// <summary>
	/// Needs a non-null FocusTarget. X leads by EdgeMargin to the right on DefaultLayer and to the
	/// left otherwise, then half an unzoomed screen is subtracted. With ViewHeight 720, zoom 2 and
	/// ScaledTileSize 48, TargetY = Y - (360 - (180 - 16)) = Y - 196.
	/// </summary>
	public void FocusOnTarget()
	{
        int x = 0;
        if (FocusTarget.Layer == Walker.DefaultLayer)
        {
            x = FocusTarget.X + EdgeMargin;
        }
        else
        {
            x = FocusTarget.X -EdgeMargin;

        }
        TargetX = (int)(x - GameScreen.CenterX / ZoomScale);
        int y = GameScreen.ViewHeight;
        TargetY = (int)(FocusTarget.Y - (y / ZoomScale - (y/2/ZoomScale - ScaledTileSize/3)));

        // On BaseLayer, a target within half a screen of the left edge pins TargetX to 0; other
        // layers are capped at MaxX instead.
        if (FocusTarget.Layer == Walker.BaseLayer)
        {
            if (FocusTarget.X < GameScreen.CenterX/ZoomScale)
            {
                TargetX = 0;
            }
        }
        else
        {
            if (TargetX > MaxX)
                TargetX = MaxX;
        }
    }
	/// <summary>
	/// For a map of kind -1 with no interior, a map shorter than the view is centred with a
	/// negative offset: view 720 and map 600 give -60. Otherwise ViewY is capped at MaxY and
	/// bounded from above, and a non-scrollable interior is pinned to MaxY. Horizontally, a map
	/// narrower than the screen is centred the same way; otherwise X only gets a floor of 0.
	/// </summary>
	public void ClampPosition()
	{
		int f = GameScreen.ViewHeight;
		if (GameState.MapIndex >= 0 && GameState.MapIndex < GameState.MapKinds.Length && GameState.MapKinds[GameState.MapIndex] == -1 && GameState.Interior == null)
		{
			if (f >  GameState.Rows * ScaledTileSize)
				ViewY = TargetY = -(f - (int)(GameState.Rows * ScaledTileSize)) / 2;
		}
		else
		{
			if (this.ViewY > this.MaxY)
				this.ViewY = this.TargetY = this.MaxY;

            if (this.ViewY < this.MaxY)
            {
                // The login screen is exempt from this half-map limit.
                if (f > GameState.Rows * ScaledTileSize && this.ViewY < this.MaxY - GameState.Rows * ScaledTileSize / 2 && (GameScreen.CurrentScene != LoginScreen.GetInstance()))
                {
                    ViewY = MaxY - GameState.Rows * ScaledTileSize / 2;
                }
                if (GameState.Interior == null)
				{
					// With no vertical room the view sits at MaxY. Otherwise it may not go more
					// than one unscaled map height above MaxY.
					if (this.MaxY <= 0)
					{
						this.ViewY = this.MaxY;
					}
					else if (this.ViewY < this.MaxY - GameState.Rows * GameState.TileSize)
					{
						this.ViewY = this.MaxY - GameState.Rows * GameState.TileSize;
					}
				}
			}
			if (!GameState.InteriorScrollable && (GameState.Interior != null))
			{
				this.ViewY = this.MaxY;
			}

		}
        if (GameScreen.ScreenWidth > GameState.Columns * ScaledTileSize)
		{
			ViewX = TargetX = - (GameScreen.ScreenWidth - GameState.Columns * ScaledTileSize) / 2;
			return;
		}

		if (this.ViewX < 0)
			ViewX = TargetX = 0;

	}
	public float FlingVelocityX, FlingVelocityY;
	/// <summary>
	/// Moves the view by velocity / 15 per call and then decays velocity by 1/20, so 300 moves 20
	/// and leaves 285. Near MaxY vertically, or near 0 or MaxX horizontally, an extra 1/20 is taken
	/// off. Reaching that edge snaps to it and reverses at one sixth, so 600 bounces back as -100.
	/// Vertical momentum stops once ViewY is more than half a map height above MaxY.
	/// </summary>
	public void ApplyFling()
	{
        if(GameScreen.OverlayScreen!=null || GameScreen.ActiveModal!=null)
        {
			return;
		} 
		if (FlingVelocityY != 0)
		{
			if (ViewY + FlingVelocityY/15 > MaxY - 100)
			{
				if (ViewY + FlingVelocityY/15 >= MaxY)
				{
					ViewY = TargetY = MaxY;
					FlingVelocityY = FlingVelocityY / 6;
					FlingVelocityY *= -1;
				}
				else
				{
					FlingVelocityY -= FlingVelocityY/20;
				}
			}
			ViewY += FlingVelocityY/15;
			TargetY = ViewY;
			FlingVelocityY -= FlingVelocityY / 20;
			if (ViewY < MaxY - GameState.Rows * ScaledTileSize / 2)
				FlingVelocityY = 0;

		}
		if (FlingVelocityX != 0)
		{
			if (ViewX + FlingVelocityX/15 < 100)
			{
				if (ViewX + FlingVelocityX/15 < 0)
				{
					ViewX = TargetX = 0;
					FlingVelocityX = FlingVelocityX / 6;
					FlingVelocityX *= -1;
				}
				else
				{
					FlingVelocityX -= FlingVelocityX/20;
				}
			}
			if (ViewX + FlingVelocityX/15 > MaxX - 100)
			{
				if (ViewX + FlingVelocityX/15 >= MaxX)
				{
					ViewX = TargetX = MaxX;
					FlingVelocityX = FlingVelocityX / 6;
					FlingVelocityX *= -1;
				}
				else
				{
					FlingVelocityX -= FlingVelocityX/20;
				}
			}
			ViewX += FlingVelocityX/15;
			TargetX = ViewX;
			FlingVelocityX -= FlingVelocityX / 20;
		}

		ClampPosition();
	}
	/// <summary>
	/// Sets the limits, raising negative ones to 0, and places View and Target together inside
	/// them. The point is checked against the raw arguments, so maxX = -5 with x = 10 gives x = -5
	/// and then 0.
	/// </summary>
	public void SetBounds(int maxX, int maxY, int x, int y)
	{
		this.MaxX = maxX;
		this.MaxY = maxY;
		
		if (this.MaxY < 0)
			this.MaxY = 0;
		if (this.MaxX < 0)
			this.MaxX = 0;
		if (x > maxX)
			x = maxX;
		if (x < 0)
			x = 0;
		if (y > maxY)
			y = maxY;
		if (y < 0)
			y = 0;
		this.ViewX = x;
		this.ViewY = y;
		this.TargetX = x;
		this.TargetY = y;
	}
	/// <summary>
	/// Only Target moves, so the view glides there over later Step or AnimateView calls; the target
	/// itself is not clamped.
	/// </summary>
	public void SetBoundsKeepPosition(int maxX, int maxY, int x, int y)
	{
		this.MaxX = maxX;
		this.MaxY = maxY;
		
		if (this.MaxY < 0)
			this.MaxY = 0;
		if (this.MaxX < 0)
			this.MaxX = 0;
		this.TargetX = x;
		this.TargetY = y;
	}
	public void SetPosition(int x, int y)
	{
		this.ViewX = x;
		this.ViewY = y;
		this.TargetX = x;
		this.TargetY = y;
	}
	/// <summary>
	/// Clamps to the current MaxX and MaxY before moving View and Target together.
	/// </summary>
	public void SetClampedPosition(int x,int y)
	{
		if (x < 0)
			x = 0;
		if (x > MaxX)
			x = (int)MaxX;
		if (y < 0)
			y = 0;
		if (y > MaxY)
			y = (int)MaxY;
		this.ViewX = x;
		this.ViewY = y;
		this.TargetX = x;
		this.TargetY = y;
	}
	/// <summary>
	/// Moves Target only; the view follows through the easing methods.
	/// </summary>
	public void SetTarget(int x,int y)
	{
		this.TargetX = x;
		this.TargetY = y;
	}

	/// <summary>
	/// Same easing as Step, without the lock check, and with both axes clamped to 0..Max.
	/// </summary>
	public void AnimateView()
	{
		if (this.ViewX != this.TargetX)
		{
			this.stepX = (int)(TargetX - ViewX) << 1;
			this.accumX += this.stepX;
			ViewX += (int)this.accumX >> 4;
			this.accumX = (int)this.accumX & 15;

			if (ViewX < 0)
				this.ViewX = 0;
			if (this.ViewX > this.MaxX)
				this.ViewX = this.MaxX;
		}
		if (this.ViewY != this.TargetY)
		{
			this.stepY = (int)(this.TargetY - this.ViewY) << 1;
			this.accumY += this.stepY;
			this.ViewY += (int)this.accumY >> 4;
			this.accumY = (int)this.accumY & 15;

			if (this.ViewY < 0)
				this.ViewY = 0;
			if (this.ViewY > this.MaxY)
				this.ViewY = this.MaxY;
		}
	}
	/// <summary>
	/// X is eased with no bounds, while Y is still clamped to 0..MaxY.
	/// </summary>
	public void AnimateViewNoClamp()
	{
		if (this.ViewX != this.TargetX)
		{
			this.stepX = (int)(TargetX - ViewX) << 1;
			this.accumX += this.stepX;
			ViewX += (int)this.accumX >> 4;
			this.accumX = (int)this.accumX & 15;
		}
		if (this.ViewY != this.TargetY)
		{
			this.stepY =  (int)(TargetY - ViewY) << 1;
			this.accumY += this.stepY;
			ViewY += (int)this.accumY >> 4;
			this.accumY = (int)accumY & 15;

			if (ViewY < 0)
				ViewY = 0;
			if (ViewY > MaxY)
				ViewY = MaxY;
		}
	}
}

}
