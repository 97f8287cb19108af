/*
 * Holds one shared FrameAnimation, created lazily by GetInstance. LoadPath loads without auto-play
 * by default, Draw paints the current frame only when it has a texture, and Advance, Play and Stop
 * forward to the player. Advance has to be called regularly for the frames to change.
 */
namespace Network {
    using Core;
    using static Main;

    public class FrameAnimationController {
        public static FrameAnimationController Instance;
        public FrameAnimation Player = new FrameAnimation();

        public static FrameAnimationController GetInstance() {
            if (Instance != null) {
                return Instance;
            }
            return Instance = new FrameAnimationController();
        }

        public void LoadPath(string a, bool b = false) {
            MainBehaviour.StartCoroutine(this.Player.LoadCoroutine(a, b));
        }

        public void Draw(GuiPainter a, int b, int g, int i) {
            // CurrentFrame must already be set, by Initialize or Play, before this reads its
            // Texture.
            if (this.Player.CurrentFrame.Texture != null) {
                a.DrawImageAt(this.Player.CurrentFrame, (float) b, (float) g, i);
            }
        }

        public void Advance() {
            this.Player.AdvanceFrame();
        }

        public void Play() {
            this.Player.Play();
        }

        public void Stop() {
            this.Player.Stop();
        }
    }
}
