/*
 * Plays a frame-by-frame texture animation. LoadCoroutine gets bytes either with WWW, when the
 * path starts with the remote prefix, or from Resources as a TextAsset, then passes them to
 * FrameDecoder.Decode. The decoder's callback stores the frames, repeat count and offsets and, if
 * asked, starts playback. AdvanceFrame must be called regularly to swap CurrentFrame once each
 * frame's duration has passed; callers draw CurrentFrame. Play, Stop, Pause and Resume move
 * between the PlaybackState values and log a warning instead of acting when called in the wrong
 * state.
 */
namespace Network {
    using App.Localization;
    using Core;
    using static Main;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class FrameAnimation {
        [SerializeField]
        public TextureImage CurrentFrame;
        [SerializeField]
        private FilterMode filterMode;
        [SerializeField]
        private TextureWrapMode wrapMode = TextureWrapMode.Clamp;
        [SerializeField]
        private bool autoLoad;
        [SerializeField]
        private string assetPath;
        [SerializeField]
        private bool decodeOption;
        /// <summary>
        /// Decoded frames, each with a texture and a duration; null until a decode succeeds and
        /// again after Unload.
        /// </summary>
        private List<FrameDecoder.AnimationFrame> frames;
        /// <summary>
        /// The Time.time at which the current frame's display ends.
        /// </summary>
        private float nextFrameTime;
        private int frameIndex;
        /// <summary>
        /// Completed loops, compared with RepeatCount.
        /// </summary>
        private int loopCount;
        private PlaybackState state;
        private int repeatCount;
        private int offsetX;
        private int offsetY;

        public PlaybackState State {
            get {
                return this.state;
            }
            private set {
                this.state = value;
            }
        }

        public int RepeatCount {
            get {
                return this.repeatCount;
            }
            private set {
                this.repeatCount = value;
            }
        }

        public int OffsetX {
            get {
                return this.offsetX;
            }
            private set {
                this.offsetX = value;
            }
        }

        public int OffsetY {
            get {
                return this.offsetY;
            }
            private set {
                this.offsetY = value;
            }
        }

        /// <summary>
        /// Makes sure CurrentFrame exists before anything reads its Texture, then, when autoLoad is
        /// set, loads assetPath and plays it.
        /// </summary>
        public void Initialize() {
            if (this.CurrentFrame == null) {
                this.CurrentFrame = new TextureImage();
            }
            if (this.autoLoad) {
                this.Load(this.assetPath, true);
            }
        }

        /// <summary>
        /// Acts only while Playing with more than one frame, and steps at most one frame per call
        /// even if several durations have passed. A RepeatCount of 0 loops forever. With
        /// RepeatCount 2 and three frames, the second wrap stops playback before reassigning
        /// CurrentFrame, so the last frame stays shown.
        /// </summary>
        public void AdvanceFrame() {
            switch (this.State) {
                case PlaybackState.Playing:
                    if ((this.CurrentFrame != null) && ((this.frames != null) && (this.frames.Count > 1))) {
                        if (this.nextFrameTime <= Time.time) {
                            this.frameIndex += 1;
                            if (this.frameIndex >= this.frames.Count) {
                                this.frameIndex = 0;
                                if (this.RepeatCount > 0) {
                                    this.loopCount += 1;
                                    if (this.loopCount >= this.RepeatCount) {
                                        this.Stop();
                                        return;
                                    }
                                }
                            }
                            this.CurrentFrame = TextureImage.FromTexture(this.frames[this.frameIndex].Texture);
                            this.nextFrameTime = Time.time + this.frames[this.frameIndex].Duration;
                        }
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Starts the load on MainBehaviour and returns at once; the frames arrive later through
        /// the decoder callback.
        /// </summary>
        public void Load(string a, bool b = true) {
            MainBehaviour.StartCoroutine(this.LoadCoroutine(a, b));
        }

        public IEnumerator LoadCoroutine(string a, bool b = true) {
            // Run by the decoder when it finishes: a null list leaves the player Empty; otherwise
            // it becomes Ready and plays if b is true.
            Action<List<FrameDecoder.AnimationFrame>, int, int, int> onFramesLoaded = (list, repeat, x, y) => {
                if (list != null) {
                    this.frames = list;
                    this.RepeatCount = repeat;
                    this.OffsetX = x;
                    this.OffsetY = y;
                    this.State = PlaybackState.Ready;
                    if (b) {
                        this.Play();
                    }
                } else {
                    this.State = PlaybackState.Empty;
                }
            };
            if (string.IsNullOrEmpty(a)) {
                yield break;
            }
            // A second load started while one is in flight is ignored.
            if (this.State == PlaybackState.Loading) {
                yield break;
            }
            this.State = PlaybackState.Loading;
            string path = a.StartsWith(StringResources.GetRemotePathPrefix()) ? a : System.IO.Path.Combine(Application.persistentDataPath, a);
            byte[] data = null;
            if (a.StartsWith(StringResources.GetRemotePathPrefix())) {
                using (WWW request = new WWW(path)) {
                    yield return request;
                    if (!string.IsNullOrEmpty(request.error)) {
                        this.State = PlaybackState.Empty;
                        yield break;
                    }
                    // Old frames are dropped only after a successful download; Unload sets Empty,
                    // so the state is put back to Loading.
                    this.Unload();
                    this.State = PlaybackState.Loading;
                    data = request.bytes;
                }
            } else {
                // A local path is a Resources path; a missing or empty asset leaves data null,
                // which ends in Empty.
                TextAsset asset = (TextAsset) Resources.Load(a, typeof(TextAsset));
                yield return asset;
                if (asset != null) {
                    byte[] bytes = asset.bytes;
                    if ((bytes != null) && (bytes.Length != 0)) {
                        data = bytes;
                    }
                }
            }
            if (data == null) {
                this.State = PlaybackState.Empty;
                yield break;
            }
            // Waits for decoding to finish; the state changes happen in onFramesLoaded.
            yield return MainBehaviour.StartCoroutine(FrameDecoder.Decode(data, onFramesLoaded, this.filterMode, this.wrapMode, this.decodeOption));
        }

        /// <summary>
        /// Drops the texture references held by CurrentFrame and by each frame, empties the list
        /// and returns to Empty.
        /// </summary>
        public void Unload() {
            if (this.CurrentFrame != null) {
                this.CurrentFrame.Texture = null;
            }
            if (this.frames != null) {
                for (int num = 0; num < this.frames.Count; num++) {
                    if (this.frames[num] != null) {
                        if (this.frames[num].Texture != null) {
                            this.frames[num].Texture = null;
                        }
                        this.frames[num] = null;
                    }
                }
                this.frames.Clear();
                this.frames = null;
            }
            this.State = PlaybackState.Empty;
        }

        public void Play() {
            // Playback always restarts from frame 0, with the loop count reset.
            if (this.State != PlaybackState.Ready) {
                Debug.LogWarning(StringResources.GetPlayNotReadyWarning());
                return;
            }
            if ((this.frames == null) || (this.frames.Count <= 0)) {
                return;
            }
            if (this.State != PlaybackState.Playing) {
                this.State = PlaybackState.Playing;
                this.CurrentFrame = TextureImage.FromTexture(this.frames[0].Texture);
                this.nextFrameTime = Time.time + this.frames[0].Duration;
                this.frameIndex = 0;
                this.loopCount = 0;
            }
        }

        /// <summary>
        /// Goes back to Ready from Playing or Paused, keeping the frames and the frame currently
        /// shown.
        /// </summary>
        public void Stop() {
            if ((this.State != PlaybackState.Playing) && (this.State != PlaybackState.Paused)) {
                Debug.LogWarning(StringResources.GetStopNotPlayingWarning());
                return;
            }
            this.State = PlaybackState.Ready;
        }

        public void Pause() {
            if (this.State != PlaybackState.Playing) {
                Debug.LogWarning(StringResources.GetPauseNotPlayingWarning());
                return;
            }
            this.State = PlaybackState.Paused;
        }

        public void Resume() {
            if (this.State != PlaybackState.Paused) {
                Debug.LogWarning(StringResources.GetResumeNotPausedWarning());
                return;
            }
            this.State = PlaybackState.Playing;
        }

        public enum PlaybackState {
            Empty = 0,
            Loading = 1,
            Ready = 2,
            /// <summary>
            /// Loaded shares the value 2 with Ready, so comparing against either one matches the
            /// same state.
            /// </summary>
            Loaded = 2,
            Playing = 3,
            Paused = 4
        }
    }
}
