namespace Network {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    // Decodes an animated GIF (the emoticons FrameAnimation plays) into its frames: each a texture and how long it shows.
    public static class FrameDecoder {
        public class AnimationFrame {
            public Texture2D Texture;
            public float Duration;
        }

        // hands the frames (null if the data is no GIF), the loop count (0: for ever) and the picture's width and height to onDecoded
        public static IEnumerator Decode(byte[] data, Action<List<AnimationFrame>, int, int, int> onDecoded, FilterMode filterMode, TextureWrapMode wrapMode, bool logErrors) {
            List<AnimationFrame> frames = null;
            int loops = 0;
            int width = 0;
            int height = 0;
            try {
                frames = ReadFrames(data, filterMode, wrapMode, out loops, out width, out height);
            } catch (Exception exception) {
                if (logErrors) {
                    Debug.LogError(exception);
                }
                frames = null;
            }
            yield return null;
            onDecoded(frames, loops, width, height);
        }

        private static int ReadShort(byte[] data, ref int pos) {
            int value = data[pos] | (data[pos + 1] << 8);
            pos += 2;
            return value;
        }

        private static Color32[] ReadColors(byte[] data, ref int pos, int count) {
            Color32[] colors = new Color32[count];
            for (int i = 0; i < count; i++) {
                colors[i] = new Color32(data[pos], data[pos + 1], data[pos + 2], 255);
                pos += 3;
            }
            return colors;
        }

        // the data sub-blocks from pos, joined
        private static byte[] ReadBlocks(byte[] data, ref int pos) {
            List<byte> bytes = new List<byte>();
            int size = data[pos++];
            while (size > 0) {
                for (int i = 0; i < size; i++) {
                    bytes.Add(data[pos + i]);
                }
                pos += size;
                size = data[pos++];
            }
            return bytes.ToArray();
        }

        private static List<AnimationFrame> ReadFrames(byte[] data, FilterMode filterMode, TextureWrapMode wrapMode, out int loops, out int width, out int height) {
            loops = 0;
            if (data == null || data.Length < 13 || data[0] != 'G' || data[1] != 'I' || data[2] != 'F') {
                throw new FormatException("not a GIF");
            }
            int pos = 6;
            width = ReadShort(data, ref pos);
            height = ReadShort(data, ref pos);
            int flags = data[pos];
            pos += 3;
            Color32[] globalColors = ((flags & 0x80) != 0) ? ReadColors(data, ref pos, 2 << (flags & 7)) : null;
            Color32[] canvas = new Color32[width * height];
            List<AnimationFrame> frames = new List<AnimationFrame>();
            int delay = 0;
            int disposal = 0;
            int transparent = -1;
            while (pos < data.Length) {
                int block = data[pos++];
                if (block == 0x3B) {
                    break;
                }
                if (block == 0x21) {
                    int label = data[pos++];
                    byte[] body = ReadBlocks(data, ref pos);
                    if (label == 0xF9 && body.Length >= 4) {
                        disposal = (body[0] >> 2) & 7;
                        delay = body[1] | (body[2] << 8);
                        transparent = ((body[0] & 1) != 0) ? body[3] : -1;
                    } else if (label == 0xFF && body.Length >= 14 && body[11] == 1) {
                        loops = body[12] | (body[13] << 8);
                    }
                    continue;
                }
                if (block != 0x2C) {
                    throw new FormatException("bad GIF block");
                }
                int left = ReadShort(data, ref pos);
                int top = ReadShort(data, ref pos);
                int w = ReadShort(data, ref pos);
                int h = ReadShort(data, ref pos);
                int imageFlags = data[pos++];
                Color32[] colors = ((imageFlags & 0x80) != 0) ? ReadColors(data, ref pos, 2 << (imageFlags & 7)) : globalColors;
                int codeSize = data[pos++];
                byte[] indices = Decompress(ReadBlocks(data, ref pos), codeSize, w * h);
                Color32[] previous = (disposal == 3) ? (Color32[])canvas.Clone() : null;
                for (int row = 0; row < h; row++) {
                    int y = top + (((imageFlags & 0x40) != 0) ? InterlacedRow(row, h) : row);
                    for (int x = 0; x < w; x++) {
                        int index = indices[row * w + x];
                        if (index == transparent || left + x >= width || y >= height) {
                            continue;
                        }
                        canvas[y * width + left + x] = colors[index];
                    }
                }
                frames.Add(ToFrame(canvas, width, height, delay, filterMode, wrapMode));
                if (disposal == 2) {
                    for (int row = top; row < top + h && row < height; row++) {
                        for (int x = left; x < left + w && x < width; x++) {
                            canvas[row * width + x] = new Color32(0, 0, 0, 0);
                        }
                    }
                } else if (disposal == 3) {
                    canvas = previous;
                }
                delay = 0;
                disposal = 0;
                transparent = -1;
            }
            return frames;
        }

        // the picture row of the n-th row sent, in the interlaced order (every 8th from 0, every 8th from 4, every 4th from 2, every 2nd from 1)
        private static int InterlacedRow(int n, int height) {
            int[] starts = { 0, 4, 2, 1 };
            int[] steps = { 8, 8, 4, 2 };
            for (int pass = 0; pass < 4; pass++) {
                int rows = (height - starts[pass] + steps[pass] - 1) / steps[pass];
                if (n < rows) {
                    return starts[pass] + n * steps[pass];
                }
                n -= rows;
            }
            return 0;
        }

        // GIF's LZW: colour indices from the codes, up to count of them
        private static byte[] Decompress(byte[] data, int minCodeSize, int count) {
            byte[] output = new byte[count];
            int clear = 1 << minCodeSize;
            int end = clear + 1;
            int codeSize = minCodeSize + 1;
            int next = clear + 2;
            int[] prefix = new int[4096];
            byte[] suffix = new byte[4096];
            byte[] stack = new byte[4097];
            for (int i = 0; i < clear; i++) {
                suffix[i] = (byte)i;
            }
            int old = -1;
            byte first = 0;
            int written = 0;
            int bits = 0;
            int bitCount = 0;
            int pos = 0;
            while (written < count) {
                while (bitCount < codeSize && pos < data.Length) {
                    bits |= data[pos++] << bitCount;
                    bitCount += 8;
                }
                if (bitCount < codeSize) {
                    break;
                }
                int code = bits & ((1 << codeSize) - 1);
                bits >>= codeSize;
                bitCount -= codeSize;
                if (code == clear) {
                    codeSize = minCodeSize + 1;
                    next = clear + 2;
                    old = -1;
                    continue;
                }
                if (code == end) {
                    break;
                }
                if (old == -1) {
                    output[written++] = suffix[code];
                    old = code;
                    first = (byte)code;
                    continue;
                }
                int inCode = code;
                int top = 0;
                if (code >= next) {
                    stack[top++] = first;
                    code = old;
                }
                while (code >= clear) {
                    stack[top++] = suffix[code];
                    code = prefix[code];
                }
                first = suffix[code];
                stack[top++] = first;
                while (top > 0 && written < count) {
                    output[written++] = stack[--top];
                }
                if (next < 4096) {
                    prefix[next] = old;
                    suffix[next] = first;
                    next++;
                    if (next == (1 << codeSize) && codeSize < 12) {
                        codeSize++;
                    }
                }
                old = inCode;
            }
            return output;
        }

        // the canvas as a texture (Unity's rows go bottom up); delay in hundredths of a second
        private static AnimationFrame ToFrame(Color32[] canvas, int width, int height, int delay, FilterMode filterMode, TextureWrapMode wrapMode) {
            Texture2D texture = new Texture2D(width, height, TextureFormat.RGBA32, false);
            Color[] pixels = new Color[width * height];
            for (int y = 0; y < height; y++) {
                for (int x = 0; x < width; x++) {
                    pixels[(height - 1 - y) * width + x] = canvas[y * width + x];
                }
            }
            texture.SetPixels(pixels);
            texture.filterMode = filterMode;
            texture.wrapMode = wrapMode;
            texture.Apply();
            AnimationFrame frame = new AnimationFrame();
            frame.Texture = texture;
            frame.Duration = (delay > 0) ? delay / 100f : 0.1f;
            return frame;
        }
    }
}
