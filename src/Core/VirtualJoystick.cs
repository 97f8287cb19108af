/*
 * Turns touch input into on-screen controls, effects, notifications and location data for the
 * game. VirtualJoystick is a lazily created singleton: each frame Update reads the pointer, floats
 * the stick center to the first touch inside its zone, and turns the stick angle into a move
 * target for Game.GameBootstrap.Connection; Draw renders it from that state. LocationTracker is
 * driven by repeated UpdateLocation or PollStatus calls that move it through static flags
 * (IsRequesting, IsPending, IsComplete) from starting the device service to a reverse lookup and a
 * position log. AndroidNotifier schedules notifications through Unity's notification center or a
 * Java plugin class. The remaining types are small drawables and data records.
 */
using System;

namespace Core {
  public class VirtualJoystick {
    /// <summary>
    /// Shared singleton slot that GetInstance fills on first use; it is public, so other code can
    /// also replace it.
    /// </summary>
    public static VirtualJoystick Instance;
    TextureImage baseImage;
    TextureImage knobImage;
    TextureImage knobPressedImage;
    public int ZoneX;
    public int ZoneY;
    public int ZoneWidth;
    public int ZoneHeight;
    /// <summary>
    /// Fields are grouped as stick geometry (center, radius, knob), the latest pointer sample and
    /// per-press flags; the release branch of Update clears the flags.
    /// </summary>
    int restX;
    int restY;
    int knobX;
    int knobY;
    int touchX;
    int touchY;
    bool isMoving;
    int angle;
    int distance;
    int radius;
    int centerX;
    int centerY;
    int deltaX;
    int deltaY;
    /// <summary>
    /// Last knob position accepted by the edge clamp in Update, restored when a projected position
    /// is rejected.
    /// </summary>
    int lastKnobX;
    int lastKnobY;
    /// <summary>
    /// Kept after release, so the tap test in Update reads the value from the last frame of the
    /// press.
    /// </summary>
    int distanceSquared;
    bool isAnchored;
    /// <summary>
    /// Set once a press starts inside the zone, so the stick keeps following the finger after it
    /// leaves the zone until release.
    /// </summary>
    bool isCaptured;
    bool blockedReported;
    bool isPressed;
    long pressStartTime;

    /// <summary>
    /// Counts accepted moves so the main scene cursor is refreshed only on every sixth one.
    /// </summary>
    long moveCount;

    public static VirtualJoystick GetInstance() {
      if (Instance == null) Instance = new VirtualJoystick();
      return Instance;
    }

    /// <summary>
    /// Zone is the bottom-left third of the screen width by the lower third of the view height. At
    /// rest the base center sits 20 pixels in from the left and bottom edges; with a 100-pixel base
    /// and ViewHeight 600 that is (70, 530), radius 50.
    /// </summary>
    public VirtualJoystick() {
      baseImage = TextureImage.LoadResource(Network.StringTable.GetDefaultLabel() + App.Localization.StringResources.GetString258());
      knobImage = TextureImage.LoadResource(Network.StringTable.GetDefaultLabel() + App.Localization.StringResources.GetString259());
      knobPressedImage = TextureImage.LoadResource(Network.StringTable.GetDefaultLabel() + App.Localization.StringResources.GetString260());
      ZoneWidth = GameScreen.ScreenWidth / 3;
      ZoneHeight = GameScreen.ViewHeight / 3;
      ZoneX = 0;
      ZoneY = GameScreen.ViewHeight - ZoneHeight;
      centerX = knobX = (20 + baseImage.TileWidth() / 2);
      centerY = knobY = (GameScreen.ViewHeight - 20 - baseImage.TileHeight() / 2);
      radius = baseImage.TileWidth() / 2;
    }

    public void Draw(GuiPainter painter) {
      // Nothing is drawn while IsActive reports that a menu, dialog or overlay owns the screen.
      if (!IsActive()) return;
      painter.DrawImageAt(baseImage, centerX, centerY, 3);
      // While touched the knob uses the pressed image, so the player sees that the stick is held.
      if (!isPressed) painter.DrawImageAt(knobImage, knobX, knobY, 3);
      else painter.DrawImageAt(knobPressedImage, knobX, knobY, 3);
    }

    public void Update() {
      // && binds tighter than ||, so this returns when the pointer is outside the zone and no
      // press is captured, or whenever the joystick is inactive.
      if (!GameScreen.IsPointInRectInt(ZoneX, ZoneY, ZoneWidth, ZoneHeight) && !isCaptured || !IsActive()) return;
      if (GameScreen.IsTouchActive) {
        isPressed = true;
        touchX = GameScreen.PointerX;
        touchY = GameScreen.PointerY;
        // Capture only begins on a touch inside the zone; later frames skip this test because
        // isCaptured stays set.
        if (touchX >= ZoneX && touchX <= ZoneWidth && touchY >= ZoneY && touchY <= GameScreen.ViewHeight) isCaptured = true;
        if (isCaptured) {
          int targetX = 0;
          int targetY = 0;
          // First captured frame moves the base and knob under the finger, so the stick floats to
          // where the press started, and records the press time used by the tap test.
          if (!isAnchored) {
            centerX = knobX = touchX;
            centerY = knobY = touchY;
            isAnchored = true;
            pressStartTime = GameScreen.GetTicks();
          }
          deltaX = GameScreen.PointerX - centerX;
          deltaY = GameScreen.PointerY - centerY;
          // Squared length feeds the tap test on release; its integer square root is the distance
          // used for clamping.
          distanceSquared = (int)(Math.Pow(deltaX, 2) + Math.Pow(deltaY, 2));
          distance = TrigMath.Sqrt(distanceSquared);
          // Dead zone: offsets of 2 pixels or less on both axes cause no movement, which leaves
          // room for taps.
          if (TrigMath.Abs(deltaX) > 2 || TrigMath.Abs(deltaY) > 2) {
            isMoving = true;
            angle = TrigMath.Atan2Degrees(deltaX, deltaY);
            // When the pointer leaves the square around the center, the knob is projected onto the
            // rim: offset times radius over distance. For radius 40 and offset (60, 80), distance
            // 100 gives a knob offset of (24, 32).
            if (!GameScreen.IsPointInRectInt(centerX - radius, centerY - radius, 2 * radius, 2 * radius)) {
              // A zero distance would divide by zero, so the last accepted knob position is
              // reused.
              if (distance != 0) {
                knobY = deltaY * radius / distance;
                knobX = deltaX * radius / distance;
                knobX += centerX;
                knobY += centerY;
                // Integer rounding can place the projected point outside the square; then the
                // previous knob position is restored instead of the new one.
                if (!TrigMath.PointInRect(centerX - radius, centerY - radius, 2 * radius, 2 * radius, knobX, knobY)) {
                  knobX = lastKnobX;
                  knobY = lastKnobY;
                } else {
                  lastKnobX = knobX;
                  lastKnobY = knobY;
                }
              } else {
                knobX = lastKnobX;
                knobY = lastKnobY;
              }
            } else {
              // Inside the square the knob simply follows the pointer.
              knobX = GameScreen.PointerX;
              knobY = GameScreen.PointerY;
            }
            TrigMath.Distance(knobX, knobY, centerX, centerY);
            // Eight angle sectors pick a target two steps away from the current position: about 40
            // degrees around 0, 90, 180 and 270 give a straight step on one axis, and the
            // 50-degree gaps between them give diagonals. An angle of 45 adds two steps to both X
            // and Y.
            if ((angle <= 360 && angle >= 340) || (angle >= 0 && angle <= 20)) {
              targetX = Game.GameBootstrap.Connection.X + Game.GameBootstrap.Connection.Step * 2;
              targetY = Game.GameBootstrap.Connection.Y;
            } else if (angle > 20 && angle < 70) {
              targetX = Game.GameBootstrap.Connection.X + Game.GameBootstrap.Connection.Step * 2;
              targetY = Game.GameBootstrap.Connection.Y + Game.GameBootstrap.Connection.Step * 2;
            } else if (angle >= 70 && angle <= 110) {
              targetX = Game.GameBootstrap.Connection.X;
              targetY = Game.GameBootstrap.Connection.Y + Game.GameBootstrap.Connection.Step * 2;
            } else if (angle > 110 && angle < 160) {
              targetX = Game.GameBootstrap.Connection.X - Game.GameBootstrap.Connection.Step * 2;
              targetY = Game.GameBootstrap.Connection.Y + Game.GameBootstrap.Connection.Step * 2;
            } else if (angle >= 160 && angle <= 200) {
              targetX = Game.GameBootstrap.Connection.X - Game.GameBootstrap.Connection.Step * 2;
              targetY = Game.GameBootstrap.Connection.Y;
            } else if (angle > 200 && angle < 250) {
              targetX = Game.GameBootstrap.Connection.X - Game.GameBootstrap.Connection.Step * 2;
              targetY = Game.GameBootstrap.Connection.Y - Game.GameBootstrap.Connection.Step * 2;
            } else if (angle >= 250 && angle <= 290) {
              targetX = Game.GameBootstrap.Connection.X;
              targetY = Game.GameBootstrap.Connection.Y - Game.GameBootstrap.Connection.Step * 2;
            } else if (angle > 290 && angle < 340) {
              targetX = Game.GameBootstrap.Connection.X + Game.GameBootstrap.Connection.Step * 2;
              targetY = Game.GameBootstrap.Connection.Y - Game.GameBootstrap.Connection.Step * 2;
            }
            // The offset from the current position is passed to TryMoveTo; when it returns false,
            // the target is set, State becomes 1 and the idle counter resets.
            if (!Game.GameBootstrap.Connection.TryMoveTo(targetX - Game.GameBootstrap.Connection.X, targetY - Game.GameBootstrap.Connection.Y)) {
              Game.GameBootstrap.Connection.SetTarget(targetX, targetY);
              Game.GameBootstrap.Connection.State = 1;
              Network.GameState.IdleCounter = 0;
              moveCount++;
              // Example: moveCount reaches 6 on the sixth accepted move, so the cursor refresh
              // runs and the count restarts at 0.
              if (moveCount > 5) {
                App.Dialogs.MainScene.GetInstance().RefreshCursor();
                moveCount = 0;
              }
            } else {
              // When TryMoveTo returns true, the target and four points 24 pixels around it are
              // checked for blocking, and the result is recorded once per press.
              if (!blockedReported && (GameScreen.ScreenLimits.IsBlocked(targetX, targetY) || GameScreen.ScreenLimits.IsBlocked(targetX + 24, targetY) || GameScreen.ScreenLimits.IsBlocked(targetX - 24, targetY) || GameScreen.ScreenLimits.IsBlocked(targetX, targetY + 24) || GameScreen.ScreenLimits.IsBlocked(targetX, targetY - 24))) blockedReported = true;
            }
          }
        }
      } else {
        // Release resets every per-press flag so the next touch anchors afresh.
        isAnchored = false;
        isMoving = false;
        blockedReported = false;
        isPressed = false;
        isCaptured = false;
        // A tap is reported when the press lasted under 500 ticks and the last squared offset was
        // 0 or 1, meaning the finger barely moved from the anchor.
        if (GameScreen.GetTicks() - pressStartTime < 500 && distanceSquared < 2) GameScreen.ScreenLimits.HandleTap();
        // Base and knob return to their home position in the bottom-left corner, the same spot the
        // constructor computes.
        centerX = knobX = (20 + baseImage.TileWidth() / 2);
        centerY = knobY = (GameScreen.ViewHeight - 20 - baseImage.TileHeight() / 2);
      }
    }

    /// <summary>
    /// Joystick works only when none of the listed scenes is current, no overlay, modal or window
    /// is open, the event bus is closed and the reel game is not ready.
    /// </summary>
    bool IsActive() => !(GameScreen.CurrentScene == Gameplay.ConfigScreen.GetInstance() || GameScreen.CurrentScene == Gameplay.ShopScreen.GetInstance() || GameScreen.CurrentScene == Game.Screens.TrainingScreen.Instance() || GameScreen.CurrentScene == App.Dialogs.EffectManager.GetInstance() || GameScreen.CurrentScene == App.Dialogs.LoginScreen.GetInstance() || Game.Screens.ReelGame.isReady || GameScreen.CurrentScene == Gameplay.Hud.GetInstance() || GameScreen.CurrentScene == App.Dialogs.BattleScreen.GetInstance() || GameScreen.CurrentScene == App.Dialogs.StartScreen.GetInstance() || GameScreen.CurrentScene == Game.Screens.MatchBoard.GetInstance3() || GameScreen.CurrentScene == Game.Screens.BoardScreen.Instance() || GameScreen.CurrentScene == Gameplay.FortuneWheelScreen.Get() || GameScreen.CurrentScene == App.Dialogs.FormationEditor.GetInstance() || GameScreen.OverlayScreen != null || GameScreen.CurrentScene == App.Dialogs.Resources2.GetInstance() || GameScreen.CurrentScene == App.Dialogs.Hud.GetInstance() || App.Core.EventBus.IsOpen || GameScreen.CurrentScene == App.Dialogs.ItemGridScreen.GetInstance() || GameScreen.CurrentScene == App.Dialogs.ScrollScreen.GetInstance() || GameScreen.CurrentScene == App.Dialogs.LoadingScreen.GetInstance() || GameScreen.ActiveModal != null || GameScreen.CurrentScene == App.Dialogs.OptionsScreen.GetInstance() || GameScreen.CurrentScene == Gameplay.PlayerStore.GetInstance() || GameScreen.ActiveWindow != null);
  }

  /// <summary>
  /// Three small sprites drift upward from (x, y) while swaying sideways in a narrowing band.
  /// Creating one also plays one of four sound channels, chosen at random.
  /// </summary>
  public class BouncingSprites {
    int x;
    int y;
    int[] offsetsX;
    int[] offsetsY;
    sbyte[] frames;
    sbyte[] directions;
    /// <summary>
    /// Per-sprite counter that starts at 6, is lowered as the sprite sways, and is reset when the
    /// sprite wraps back to the bottom.
    /// </summary>
    sbyte[] bounceLife;
    public BouncingSprites(int x, int y) {
      this.x = x;
      this.y = y;
      offsetsX = new int[3];
      offsetsY = new int[3];
      frames = new sbyte[3];
      directions = new sbyte[3];
      bounceLife = new sbyte[3];
      for (int i = 0; i < 3; i++) {
        frames[i] = (sbyte) TrigMath.RandomUpTo(8);
        // Starting heights 0, -20 and -40 spread the three sprites out vertically.
        offsetsY[i] = -i * 20;
        directions[i] = (sbyte) (TrigMath.RandomUpTo(2) == 0 ? 1 : -1);
        bounceLife[i] = 6;
      }
      switch (TrigMath.RandomUpTo(4)) {
      case 0:
        AudioManager.TriggerChannel(44);
        break;
      case 1:
        AudioManager.TriggerChannel(45);
        break;
      case 2:
        AudioManager.TriggerChannel(46);
        break;

      default:
        AudioManager.TriggerChannel(47);
        break;
      }
    }

    public void Animate() {
      for (int i = 0; i < 3; i++) {
        offsetsY[i]--;
        // Each sprite rises one pixel per call; past 60 pixels up it wraps to the start height.
        if (offsetsY[i] < -60) {
          offsetsY[i] = 0;
          bounceLife[i] = 6;
        }
        frames[i]++;
        // Frame counter cycles 0 to 5, so Draw's frames/3 alternates between two tiles, each shown
        // for three calls.
        if (frames[i] >= 6) frames[i] = 0;
        offsetsX[i] += directions[i] * 2;
        if (directions[i] == 1) {
          // Sway limit is 10 minus a tenth of the height: at offset -40 the sprite turns at about
          // 6 pixels, at -60 at 4, so the sway narrows as it rises.
          if (offsetsX[i] > 10 - TrigMath.Abs(offsetsY[i] / 10)) {
            directions[i] = -1;
            if (bounceLife[i] > 0) bounceLife[i] -= 1;
          }
        } else {
          // Same narrowing bound on the left side, mirrored.
          if (offsetsX[i] < -(10 - TrigMath.Abs(offsetsY[i] / 10))) {
            directions[i] = 1;
          }
          if (bounceLife[i] > 0) bounceLife[i] -= 1;
        }
      }
    }

    public void Draw(GuiPainter painter) {
      for (int i = 0; i < 3; i++) {
        Gameplay.Actor.FlashSprite.DrawTileScaled(frames[i] / 3, x + (int) offsetsX[i], y + (int) offsetsY[i], 0, 3, painter);
      }
    }
  }

  public class MultiLineText {
    public int PosX;
    public int PosY;
    public string[] Lines;

    public MultiLineText(string text, int width, int x, int y) {
      this.Lines = Fonts.Main.SplitLines(text, width);
      this.PosX = x;
      this.PosY = y;
    }

    public void Draw(GuiPainter painter) {
      for (int i = 0; (i < Lines.Length); i++) {
        Fonts.Main.DrawText(painter, Lines[i], this.PosX, this.PosY + 14 * i, 0);
      }
    }
  }

  /// <summary>
  /// Base for drawables that are given a position at draw time; both members do nothing unless
  /// overridden.
  /// </summary>
  public class RenderableBase {
    public virtual void Update() { }

    public virtual void Draw(GuiPainter painter, int x, int y) {
    }
  }

  /// <summary>
  /// Moving rectangle stored as its four edges plus a per-step velocity; Layer, Slot, Kind,
  /// Drawable and Frames are only carried as data here.
  /// </summary>
  public class Particle {
    public int Left;
    public int Top;
    public int Right;
    public int Bottom;
    public int DeltaX;
    public int DeltaY;
    public int FrameCount;
    public int Kind;
    public int Slot;
    public int Layer;
    public bool Looping;
    public TileSheet Drawable = null;
    public int[] Frames;

    public Particle() {
    }

    public void Initialize(int left, int top, int right, int bottom, int deltaX, int deltaY, bool looping) {
      this.Left = left;
      this.Top = top;
      this.Right = right;
      this.Bottom = bottom;
      this.DeltaX = deltaX;
      this.DeltaY = deltaY;
      this.Looping = looping;
    }

    /// <summary>
    /// Moves all four edges by the velocity so the size stays the same, and counts the step in
    /// FrameCount.
    /// </summary>
    public void Step() {
      Left += DeltaX;
      this.Right += DeltaX;
      Top += DeltaY;
      this.Bottom += DeltaY;
      this.FrameCount++;
    }

    /// <summary>
    /// Same move as Step but leaves FrameCount unchanged.
    /// </summary>
    public void Advance() {
      Left += DeltaX;
      this.Right += DeltaX;
      Top += DeltaY;
      this.Bottom += DeltaY;
    }
  }
  public class AndroidNotifier {
    /// <summary>
    /// Describes one action button for the Java plugin; when a handler object is given, its game
    /// object name and a callback method name are recorded for the Java side.
    /// </summary>
    public class NotificationAction {
      public string ActionId;
      public string Label;
      public bool LaunchesApp = true;
      public string Icon;
      public string SourceObjectName;
      public string CallbackMethod;

      public NotificationAction(string actionId, string label, UnityEngine.MonoBehaviour handler) {
        this.ActionId = actionId;
        this.Label = label;
        if (handler != null) {
          SourceObjectName = handler.gameObject.name;
          CallbackMethod = App.Localization.StringResources.GetNotificationCallbackName();
        }
      }
    }
    /// <summary>
    /// Numeric values are passed to the plugin as ints; note Min through Max run 1 to 5 regardless
    /// of declaration order.
    /// </summary>
    public enum NotificationImportance {
      None = 0, Min = 1, Max = 5, Low = 2, High = 4, Default = 3
    }

    static string GetBundleIdentifier() => UnityEngine.Application.identifier;

    static string pluginClassName = App.Localization.StringResources.GetString277();
    static string actionClassName = App.Localization.StringResources.GetString278();

    /// <summary>
    /// Uses a random id, and the delay is truncated to whole seconds before becoming milliseconds:
    /// 1.9 seconds becomes 1000 ms.
    /// </summary>
    public static int Schedule(TimeSpan delay, string title, string message, UnityEngine.Color32 color, bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "", string soundName = null, string channel = "default", params NotificationAction[] actions) => ScheduleWithIdMillis(new System.Random().Next(), (long)delay.TotalSeconds * 1000, title, message, color, sound, vibrate, lights, bigIcon, soundName, channel, actions);

    public static int ScheduleWithId(int id, TimeSpan delay, string title, string message, UnityEngine.Color32 color, bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "", string soundName = null, string channel = "default", params NotificationAction[] actions) => ScheduleWithIdMillis(id, (long)delay.TotalSeconds * 1000, title, message, color, sound, vibrate, lights, bigIcon, soundName, channel, actions);

    public static int ScheduleWithIdMillis(int id, long delayMillis, string title, string message, UnityEngine.Color32 color, bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "", string soundName = null, string channel = "default", params NotificationAction[] actions) {
      // Every call first cancels all notifications already scheduled through the notification
      // center, so only the newest one remains pending.
      Unity.Notifications.Android.AndroidNotificationCenter.CancelAllScheduledNotifications();
      // Channel is registered each time with High importance, then the notification is sent on
      // that same channel with the caller's id; fire time is local now plus the delay.
      Unity.Notifications.Android.AndroidNotificationCenter.RegisterNotificationChannel(new Unity.Notifications.Android.AndroidNotificationChannel { Id = App.Localization.StringResources.GetString261(), Name = App.Localization.StringResources.GetString262(),
        Importance = Unity.Notifications.Android.Importance.High, Description = App.Localization.StringResources.GetString263() });
      Unity.Notifications.Android.AndroidNotificationCenter.SendNotificationWithExplicitID(new Unity.Notifications.Android.AndroidNotification { Title = title, Text = message, FireTime = DateTime.Now.AddMilliseconds(delayMillis), }, App.Localization.StringResources.GetString261(), id);
      return id;
    }

    /// <summary>
    /// Interval is cut to whole seconds through an int before being converted, so 2.5 seconds
    /// becomes 2000 ms.
    /// </summary>
    public static int ScheduleRepeating(TimeSpan delay, TimeSpan interval, string title, string message, UnityEngine.Color32 color, bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "", string soundName = null, string channel = "default", params NotificationAction[] actions) => ScheduleRepeatingWithIdMillis(new System.Random().Next(), (long)delay.TotalSeconds * 1000, (long)((int)interval.TotalSeconds * 1000), title, message, color, sound, vibrate, lights, bigIcon, soundName, channel, actions);

    public static int ScheduleRepeatingWithId(int id, TimeSpan delay, TimeSpan interval, string title, string message, UnityEngine.Color32 color, bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "", string soundName = null, string channel = "default", params NotificationAction[] actions) => ScheduleRepeatingWithIdMillis(id, (long)delay.TotalSeconds * 1000, (long)((int)interval.TotalSeconds * 1000), title, message, color, sound, vibrate, lights, bigIcon, soundName, channel, actions);

    /// <summary>
    /// Repeating notifications go through the Java plugin class instead of the notification center,
    /// passing the arguments in the order the plugin's static method expects.
    /// </summary>
    public static int ScheduleRepeatingWithIdMillis(int id, long delayMillis, long intervalMillis, string title, string message, UnityEngine.Color32 color, bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "", string soundName = null, string channel = "default", params NotificationAction[] actions) {
      UnityEngine.AndroidJavaClass x = new UnityEngine.AndroidJavaClass(pluginClassName);
      if (x != null) x.CallStatic(App.Localization.StringResources.GetString264(), new object[] { id, delayMillis, title, message, message, intervalMillis, sound ? 1 : 0, soundName, vibrate ? 1 : 0, lights ? 1 : 0, bigIcon, App.Localization.StringResources.GetString265(), ToColorInt(color), GetBundleIdentifier(), channel, BuildActionList(actions) });
      return id;
    }

    /// <summary>
    /// Cancel, CancelAll and ShowNotification each open the plugin class and call one static method
    /// on it.
    /// </summary>
    public static void Cancel(int id) {
      UnityEngine.AndroidJavaClass x = new UnityEngine.AndroidJavaClass(pluginClassName);
      if (x != null) x.CallStatic(App.Localization.StringResources.GetString266(), new object[] { id });
    }

    public static void CancelAll() {
      UnityEngine.AndroidJavaClass x = new UnityEngine.AndroidJavaClass(pluginClassName);
      if (x != null) x.CallStatic(App.Localization.StringResources.GetString267(), new object[] { });
    }

    public static void ShowNotification(string identifier, string name, string description, UnityEngine.Color32 lightColor, bool lights = true, string soundName = null, NotificationImportance importance = NotificationImportance.Default, bool vibrate = true, long[] vibrationPattern = null) {
      UnityEngine.AndroidJavaClass x = new UnityEngine.AndroidJavaClass(pluginClassName);
      if (x != null) x.CallStatic(App.Localization.StringResources.GetString268(), new object[] { identifier, name, description, ((int)importance), soundName, lights ? 1 : 0, ToColorInt(lightColor), vibrate ? 1 : 0, vibrationPattern, GetBundleIdentifier() });
    }

    /// <summary>
    /// Packs RGB into one int as 0xRRGGBB and drops alpha: (255, 128, 0) gives 16744448.
    /// </summary>
    static int ToColorInt(UnityEngine.Color32 color) => color.r * 65536 + color.g * 256 + color.b;

    /// <summary>
    /// Returns null when there are no actions; otherwise builds a Java list and adds one configured
    /// Java action object per entry, in array order.
    /// </summary>
    static UnityEngine.AndroidJavaObject BuildActionList(NotificationAction[] actions) {
      var list = (UnityEngine.AndroidJavaObject)null;
      if (actions.Length > 0) {
        list = new UnityEngine.AndroidJavaObject(App.Localization.StringResources.GetString269());
        for (int i = 0; i < actions.Length; i++) {
          var action = actions[i];
          // Each action's fields are set on the Java object by six method calls before it is added
          // to the list.
          using (var javaAction = new UnityEngine.AndroidJavaObject(actionClassName))
          {
            javaAction.Call(App.Localization.StringResources.GetString270(), new object[] { action.ActionId });
            javaAction.Call(App.Localization.StringResources.GetString271(), new object[] { action.Label });
            javaAction.Call(App.Localization.StringResources.GetString272(), new object[] { action.Icon });
            javaAction.Call(App.Localization.StringResources.GetString273(), new object[] { action.LaunchesApp });
            javaAction.Call(App.Localization.StringResources.GetString274(), new object[] { action.SourceObjectName });
            javaAction.Call(App.Localization.StringResources.GetString275(), new object[] { action.CallbackMethod });
            list.Call<bool>(App.Localization.StringResources.GetString276(), new object[] { javaAction });
          }
        }
      }
      return list;
    }
  }
}

namespace Game {
  /// <summary>
  /// Gets a device location fix, turns it into a place name through a web lookup and logs it; all
  /// progress lives in static flags shared by the methods below.
  /// </summary>
  public class LocationTracker : Core.GameScript {
    UnityEngine.WWW request;
    public static LocationTracker Instance = null;
    public static int RetryTick;
    public static int RetryCycle;
    static float refreshTimer;
    /// <summary>
    /// Seconds after which a fix that is still initializing counts as timed out.
    /// </summary>
    float timeout = 30f;
    static float elapsed = 0f;
    public static UnityEngine.LocationInfo LastLocation;
    /// <summary>
    /// Holds the default label until a lookup succeeds; UpdateLocation compares against that
    /// default to decide whether to restart.
    /// </summary>
    public static string LocationName = App.Localization.StringResources.GetString58();
    public static bool IsRequesting = false;
    /// <summary>
    /// Starts true; StartLocationService clears it, and it is set again when a result, failure or
    /// timeout is ready to process.
    /// </summary>
    public static bool IsPending = true;
    public static bool HasLocationName = false;
    public static bool IsComplete = false;
    public static bool ZeroFixReported = false;
    public static sbyte StatusCode = 0;
    public static int RetryAttempts = 0;

    public static LocationTracker GetInstance() {
      if (Instance != null) return Instance;
      return Instance = new LocationTracker();
    }
    public void RestartService() => StartLocationService();

    public static void CheckPlatform() {
      VerifyPlatform();
      VerifyPlatformSupport();
    }

    public static void ResetAndStart() {
      // Does nothing when the user has disabled location; otherwise clears the running and
      // reported flags so StartLocationService will start again.
      if (!UnityEngine.Input.location.isEnabledByUser) return;
      IsRequesting = false;
      ZeroFixReported = false;
      StartLocationService();
    }

    public static void StartLocationService() {
      // Guard keeps a running request from being restarted; starting with 1-unit accuracy and
      // distance values also resets the timer and all progress flags.
      if (IsRequesting || !UnityEngine.Input.location.isEnabledByUser) return;
      CheckPlatform();
      UnityEngine.Input.location.Start(1f, 1f);
      elapsed = 0f;
      IsPending = false;
      IsRequesting = true;
      IsComplete = false;
      HasLocationName = false;
    }

    public void UpdateLocation() {
      // Once complete, the service is stopped if it is still running and no retries are pending.
      if (IsComplete && UnityEngine.Input.location.isEnabledByUser) {
        if (RetryAttempts == 0 && IsRequesting && UnityEngine.Input.location.isEnabledByUser) {
          StopLocationService();
        }
        return;
      }
      // Disabled location shows the dialog only once, because IsComplete is set right after it.
      if (!UnityEngine.Input.location.isEnabledByUser) {
        if (!IsComplete) {
          Core.GameScreen.OpenDialog(App.Localization.StringResources.GetLocationDisabledText());
          IsComplete = true;
        }
        return;
      }
      // Pending results are handled once, outside the login, loading and scroll screens: a default
      // name triggers a fresh start; otherwise the position and name are logged.
      if (IsPending) {
        if (!IsComplete && Core.GameScreen.CurrentScene != App.Dialogs.LoginScreen.GetInstance() && Core.GameScreen.CurrentScene != App.Dialogs.LoadingScreen.GetInstance() && Core.GameScreen.CurrentScene != App.Dialogs.ScrollScreen.GetInstance()) {
          IsComplete = true;
          if (LocationName.Equals(App.Localization.StringResources.GetString58())) {
            ResetAndStart();
            return;
          }
          Network.PacketSender4.GetInstance().SendPositionLog(LastLocation.latitude, LastLocation.longitude, LocationName);
          // A (0, 0) fix is treated as no fix; the service is stopped once and the flag keeps this
          // from repeating.
          if (!ZeroFixReported && LastLocation.latitude == 0f && LastLocation.longitude == 0f) {
            if (RetryAttempts == 0 && IsRequesting) StopLocationService();
            ZeroFixReported = true;
          }
        }
        return;
      }
      elapsed += UnityEngine.Time.deltaTime;
      if (!IsRequesting) return;
      // Waits at least 10 seconds, then keeps waiting while the service is still initializing and
      // under the 30-second timeout.
      if (elapsed < 10f) return;
      if (UnityEngine.Input.location.status == UnityEngine.LocationServiceStatus.Initializing && timeout > elapsed) return;
      IsRequesting = false;
      // Past the timeout the request ends as pending without reading any data.
      if (timeout < elapsed) {
        IsPending = true;
        return;
      }
      elapsed = 0f;
      if (UnityEngine.Input.location.status == UnityEngine.LocationServiceStatus.Failed) {
        IsPending = true;
        if (Core.GameScreen.CurrentScene != App.Dialogs.LoadingScreen.GetInstance()) {
          IsComplete = true;
        }
      } else {
        LastLocation = UnityEngine.Input.location.lastData;
        // Either coordinate being exactly zero is taken as no fix; otherwise the coordinates go to
        // the reverse lookup.
        if (UnityEngine.Input.location.lastData.latitude == 0f || UnityEngine.Input.location.lastData.longitude == 0f) {
          IsPending = true;
          IsComplete = true;
        } else {
          SendLocation(LastLocation.latitude, LastLocation.longitude);
        }
      }
      // Device service is stopped after each attempt except on the login screen.
      if (Core.GameScreen.CurrentScene != App.Dialogs.LoginScreen.GetInstance()) UnityEngine.Input.location.Stop();
    }
    /// <summary>
    /// Starts the service only if location is enabled, but marks the request running either way, so
    /// later calls return early.
    /// </summary>
    public static void EnsureStarted() {
      if (IsRequesting) return;
      CheckPlatform();
      if (UnityEngine.Input.location.isEnabledByUser) {
        UnityEngine.Input.location.Start(1f, 1f);
      }
      IsRequesting = true;
    }
    public static void StopLocationService() {
      UnityEngine.Input.location.Stop();
      IsRequesting = false;
    }

    /// <summary>
    /// Meant for repeated calls: shows a status message for each service state and, while the
    /// service is running, refreshes LastLocation every 3 seconds of frame time.
    /// </summary>
    public static void PollStatus() {
      if (!UnityEngine.Input.location.isEnabledByUser) {
        Core.GameScreen.OpenDialog(App.Localization.StringResources.GetLocationDisabledText());
        IsPending = false;
        return;
      }
      if (UnityEngine.Input.location.status == UnityEngine.LocationServiceStatus.Stopped) {
        Core.GameScreen.OpenWaitMessage(App.Localization.StringResources.GetLocationWaitingText());
        // Stopped: RetryTick wraps every 30 calls and each wrap advances RetryCycle modulo 5, so a
        // restart is attempted on every call while RetryCycle is 0, that is, during one of every
        // five 30-call cycles.
        RetryTick = (RetryTick + 1) % 30;
        if (RetryTick == 0) RetryCycle = (RetryCycle + 1) % 5;
        if (RetryCycle == 0) {
          IsRequesting = false;
          EnsureStarted();
        }
      } else if (UnityEngine.Input.location.status == UnityEngine.LocationServiceStatus.Failed) {
        Core.GameScreen.OpenWaitMessage(App.Localization.StringResources.GetLocationFailedText());
        // Failed: ticks wrap every 10 calls and cycles modulo 30; IsRequesting is not cleared
        // here, so EnsureStarted only acts if no request is already marked running.
        RetryTick = (RetryTick + 1) % 10;
        if (RetryTick == 0) RetryCycle = (RetryCycle + 1) % 30;
        if (RetryCycle == 0) EnsureStarted();
      } else if (UnityEngine.Input.location.status == UnityEngine.LocationServiceStatus.Initializing) {
        Core.GameScreen.OpenWaitMessage(App.Localization.StringResources.GetLocationWaitingText());
      } else {
        Core.GameScreen.CloseOverlays();
        refreshTimer += UnityEngine.Time.deltaTime;
        if (refreshTimer >= 3f) {
          refreshTimer = 0f;
          LastLocation = UnityEngine.Input.location.lastData;
        }
      }
    }
    public void SendLocation(float latitude, float longitude) {
      string url = App.Localization.StringResources.GetLocationUrlPrefix();
      // Invariant culture keeps a '.' decimal point in the URL whatever the device locale.
      url += latitude.ToString(System.Globalization.CultureInfo.InvariantCulture) + App.Localization.StringResources.GetString250() + longitude.ToString(System.Globalization.CultureInfo.InvariantCulture) + App.Localization.StringResources.GetLocationUrlSuffix();
      Core.WebDownloader.BeginDownload(url, this);
    }

    public void ParseResponse(string response) {
      Core.JsonValue b = new Core.JsonValue(response, -2);
      // Accepts the reply only when it parses, its second child contains the expected marker, and
      // the nested first entry has at least two children; the second of those is the name.
      if (Core.JsonValue.TryParse(b) && b.Children.Count > 1 && b.Children[1].ToString().Contains(App.Localization.StringResources.GetString490()) && b.Children[0].ChildCount() > 1 && b.Children[0].Children[0].ChildCount() > 1) {
        LocationTracker.LocationName = b.Children[0].Children[0].GetChild(1).ToString();
        // Removes the first and last characters, the quotes of the JSON string form: "abc" with
        // quotes becomes abc.
        LocationTracker.LocationName = LocationTracker.LocationName.Substring(1, LocationTracker.LocationName.Length - 2);
        LocationTracker.HasLocationName = true;
      }
    }

    public void OnResponse(string response) { HandleResponse(response); }

    public void HandleResponse(string response) {
      ParseResponse(response);
      // Pending is set whether or not parsing found a name, so the next UpdateLocation logs the
      // position either way.
      IsPending = true;
    }

    /// <summary>
    /// Returns 0 until a fix with both coordinates non-zero exists.
    /// </summary>
    public static float DistanceFromHere(float lat, float lng) => LastLocation.latitude != 0 && LastLocation.longitude != 0 ? HaversineDistance(LastLocation.latitude, LastLocation.longitude, lat, lng) : 0;

    /// <summary>
    /// Great-circle distance with an earth radius of 6371 km, returned in meters truncated to one
    /// decimal; points 0.01 degrees of latitude apart give about 1111.9.
    /// </summary>
    public static float HaversineDistance(float lat1, float lon1, float lat2, float lon2) {
      int R = 6371;
      double dLat = ToRadians(lat2 - lat1);
      double dLon = ToRadians(lon2 - lon1);

      double a = UnityEngine.Mathf.Sin((float)dLat / 2) * UnityEngine.Mathf.Sin((float)dLat / 2) + UnityEngine.Mathf.Cos((float)ToRadians(lat1)) * UnityEngine.Mathf.Cos((float)ToRadians(lat2)) * UnityEngine.Mathf.Sin((float)dLon / 2) * UnityEngine.Mathf.Sin((float)dLon / 2);
      double c = 2 * UnityEngine.Mathf.Atan2(UnityEngine.Mathf.Sqrt((float)a), UnityEngine.Mathf.Sqrt(1 - (float)a));
      return (int)(R * c * 1000 * 10) / 10f;
    }

    static double ToRadians(float deg) => deg * (UnityEngine.Mathf.PI / 180);

    public static void VerifyPlatform() {
    }

    public static void VerifyPlatformSupport() {
    }
  }
}

namespace Gameplay {
  /// <summary>
  /// Placed map object whose look and offsets come from a definition found by TypeId in one of two
  /// tables, chosen by UseAltTable.
  /// </summary>
  public class MapObject : Game.MapObject {
    public short Frame;
    public short TypeId;
    /// <summary>
    /// Sprite size stored on the first draw; 0 means not yet set.
    /// </summary>
    public short CachedWidth;
    public short CachedHeight;
    public sbyte Tint;
    /// <summary>
    /// Shares storage with Tint, so setting either changes the tint passed to the draw calls.
    /// </summary>
    public sbyte Facing { get { return Tint; } set { Tint = value; } }
    public bool UseAltTable;
    public int OriginX, OriginY;
    public MapObject() { }
    public MapObject(int variant, int x, int y, int frame, short typeId) {
      this.Variant = (sbyte)variant;
      this.X = x;
      Y = y;
      Frame = (short)frame;
      this.TypeId = typeId;
    }

    /// <summary>
    /// Sets both the current position and the origin to the same point.
    /// </summary>
    public void ResetPosition(int x, int y) {
      this.X = this.OriginX = x;
      Y = OriginY = y;
    }

    /// <summary>
    /// Draw position is the stored position plus the definition's offset; ScreenY does the same for
    /// Y.
    /// </summary>
    public int ScreenX() {
      Core.ObjectDefinition b = null;
      if (UseAltTable) {
        b = Network.GameState.GetObjectDefinition(TypeId);
      } else {
        b = Network.ItemCatalog.GetDefinition(TypeId);
      }
      return X + b.OffsetX;
    }

    public int ScreenY() {
      Core.ObjectDefinition b = null;
      if (UseAltTable) {
        b = Network.GameState.GetObjectDefinition(TypeId);
      } else {
        b = Network.ItemCatalog.GetDefinition(TypeId);
      }
      return Y + b.OffsetY;
    }

    public override void Draw(Core.GuiPainter a) {
      Core.ObjectDefinition b = null;
      if (UseAltTable) {
        b = Network.GameState.GetObjectDefinition(TypeId);
      } else {
        b = Network.ItemCatalog.GetDefinition(TypeId);
      }

      // Catalog objects on maps other than 68, 69, 70 and 110 are drawn from the catalog's sprite
      // frame table; all others go through DrawSprite.
      if (!UseAltTable && Network.GameState.MapId != 68 && Network.GameState.MapId != 69 && Network.GameState.MapId != 70 && Network.GameState.MapId != 110) {
        Core.CardInfo d = Network.ItemCatalog.SpriteFrames[b.SpriteId];
        if (CachedWidth == 0) {
          CachedWidth = d.Width;
          CachedHeight = d.Height;
        }
        // Skips drawing when the sprite lies entirely outside the camera view widened by its own
        // size.
        if (X + b.OffsetX + d.Width < Network.CameraViewport.GetShared().ViewX || X + b.OffsetX - d.Width > Network.CameraViewport.GetShared().ViewX + Core.GameScreen.ScreenWidth || Y + d.Height < Network.CameraViewport.GetShared().ViewY || Y + b.OffsetY - d.Height > Network.CameraViewport.GetShared().ViewY + Core.GameScreen.ScreenHeight) {
          return;
        }

        d.Draw(a, X + b.OffsetX, Y + b.OffsetY, Tint, 0);
      } else {
        DrawSprite(a, b.SpriteId, X + b.OffsetX, Y + b.OffsetY, 0);
      }
    }
    /// <summary>
    /// Draws the whole frame region with Tint at the given anchor; returns early when the frame has
    /// no image, lies outside the view, or has index -1.
    /// </summary>
    public void DrawSprite(Core.GuiPainter a, short spriteId, int x, int y, int anchor) {
      Core.SpriteFrame i = Network.ItemCatalog.GetFrame(spriteId);
      if (i.Image == null) return;
      if (x + i.Image.TileWidth() < Network.CameraViewport.GetShared().ViewX || x > Network.CameraViewport.GetShared().ViewX + Core.GameScreen.ScreenWidth || y + i.Height < Network.CameraViewport.GetShared().ViewY || y > Network.CameraViewport.GetShared().ViewY + Core.GameScreen.ScreenHeight) {
        return;
      }
      if (i.Index == -1) return;
      if (CachedWidth == 0) {
        CachedWidth = i.Width;
        CachedHeight = i.Height;
      }
      a.DrawImageAligned(i.Image, 0, 0, i.Width, i.Height, Tint, x, y, anchor);
    }

    public override void Update() {
    }
  }
}

namespace Core {
  /// <summary>
  /// Definition record looked up by TypeId; MapObject reads SpriteId and the two offsets from it to
  /// place and draw objects.
  /// </summary>
  public class ObjectDefinition {
    public short Category;
    public short SpriteId;
    public short Width;
    public short Height;
    public short OffsetX;
    public short OffsetY;
    public string Label;
    public string Tooltip;
    public int Value;
    public sbyte Level;
    public sbyte Rarity;
    public ObjectList Effect;
    public ObjectDefinition() {
    }
  }
}
