/*
 * Animates one sprite that starts to the right of Player, moves left while slowing to a stop, then
 * speeds up leftward again until it leaves the view. Launch places it 300 px right of Player,
 * locks the camera and sets speed 15. Tick, run per frame, moves it left by speed and changes
 * speed by one whenever counter reaches 20, and Draw renders it. busy, direction, inputDirection,
 * penaltyApplied, Player and the texture are static, so all instances share them.
 */
namespace Core {
    using App.Core;
    using App.Dialogs;
    using Game;
    using Gameplay;
    using Network;

    public class Slider {
        public Slider() { }

        /// <summary>
        /// Ignored while a slide is running or when the connection actor's State is -1. With dir 1
        /// it also recentres the camera on Player, raises the actor so Y and StartY both end one
        /// tile above the old StartY, and pauses it.
        /// </summary>
        public void Launch(sbyte dir) {
            if (busy || GameBootstrap.Connection.State == -1) {
                return;
            }

            inputDirection = dir;
            // The texture is fetched once from catalog template 839 and then kept in the static
            // field.
            if (Texture == null && ItemCatalog.GetTemplate(839).Icon != null) {
                Texture = ItemCatalog.GetTemplate(839).Icon;
            }

            if (Texture != null) {
                positionY = GameState.MapRows * GameState.TileSize - Texture.TileHeight() / Controller.Difficulty + 10 + 20;
            }

            positionX = Player.X + 300;

            if (inputDirection == 1) {
                CameraViewport.GetShared().BeginDrag((float)Player.X, CameraViewport.GetShared().ViewY + GameScreen.ViewHeight / 2);
                CameraViewport.GetShared().ViewX = CameraViewport.GetShared().TargetX;
                Actor actor = GameBootstrap.Connection;
                Actor walker = GameBootstrap.Connection;
                actor.Y = walker.StartY = walker.StartY - GameState.TileSize;
            }

            // Speed and rate start at 15, and direction 1 marks the slowing phase.
            speed = rate = 15;
            counter = 0;
            direction = 1;
            busy = true;
            GameBootstrap.Connection.SetAction(-1);
            CameraViewport.IsLocked = true;
            penaltyApplied = false;
            if (inputDirection == 1) {
                GameBootstrap.Connection.IsPaused = true;
            }
        }

        public void Tick() {
            // Only a launch with dir -1 reaches this, and only after the slide reverses; it sends
            // one packet per launch and pauses the actor.
            if (direction == 1 && inputDirection == 1 || direction == -1 && inputDirection == -1) {
                if (inputDirection == -1 && !penaltyApplied) {
                    PacketSender4.GetInstance().SendIntR(8);
                    penaltyApplied = true;
                    GameBootstrap.Connection.IsPaused = true;
                }
            }

            positionX -= speed;
            // counter grows by |rate - speed / 2|. At speed 15 and rate 15 that is 8 per frame, so
            // speed drops every third frame, and any excess over 20 is lost on reset.
            counter += TrigMath.Abs(rate - speed / 2);
            if (counter >= 20) {
                counter = 0;
                speed -= direction;
                // At zero speed the slide reverses: direction -1 makes speed grow again, rate 8
                // sets a new pace, and the camera and actor are released. With sound on and both
                // sessions ready, certain tutorial steps then open an IntroScreen.
                if (speed == 0) {
                    direction = -1;
                    rate = 8;
                    GameBootstrap.Connection.SetAction(0);
                    CameraViewport.IsLocked = false;
                    GameBootstrap.Connection.IsPaused = false;
                    CameraViewport.GetShared().FocusOnTarget();
                    if (GameScreen.IsSoundOn && Main.sessionGame.IsReady() && Main.sessionData.IsReady()) {
                        if (GameState.TutorialStep == 9) {
                            GameScreen.Tutorial = new IntroScreen();
                            GameScreen.Tutorial.StartBattle();
                        } else if (inputDirection == 1 && GameState.TutorialStep == 25) {
                            GameScreen.Tutorial = new IntroScreen();
                            GameScreen.Tutorial.StartScene((BaseScreen)MainScene.Instance);
                        } else if (GameState.TutorialStep == 13 && IntroScreen.MenuIndex < 8) {
                            GameScreen.Tutorial = new IntroScreen();
                            GameScreen.Tutorial.ShowMenu();
                        } else if (inputDirection == 1 && GameState.TutorialStep == 23) {
                            GameScreen.Tutorial = new IntroScreen();
                            GameScreen.Tutorial.StartVictory();
                        }
                    }
                } else if (inputDirection == 1 && direction == 1) {
                    CameraViewport.GetShared().Tick();
                }
            }

            // The slide ends once positionX + 58 passes the camera's left edge; for dir -1 a wait
            // box opens.
            if (positionX + 58 < CameraViewport.GetShared().ViewX) {
                busy = false;
                if (inputDirection == -1) {
                    GameScreen.OpenWaitBox();
                }
            }
        }

        public void Draw(GuiPainter painter) {
            int offset = 0;
            // While speed is above 1, the sprite bobs 1 px: FrameCounter mod 6 of 0 to 2 gives
            // offset 1, and 3 to 5 gives 0.
            if (speed > 1) {
                offset = GameScreen.FrameCounter % 6 < 3 ? 1 : 0;
            }

            painter.DrawImageAt(Texture, positionX, positionY + offset, GuiPainter.AlignLeft | GuiPainter.AlignCenterX);
        }

        public static TextureImage Texture;
        private int positionX;
        private int positionY;
        private int speed;
        private int rate;
        private int counter;
        public static sbyte direction;
        public static sbyte inputDirection;
        public static GridPoint Player;
        public static bool busy;
        public static bool penaltyApplied;
    }
}
