/*
 * Collects integer helpers: table-based trigonometry in whole degrees, random values from the
 * shared Rng, rectangle tests, an integer square root, byte decoding, and a few image and
 * preference helpers. SinTable is filled when the class loads, but CosTable and TanTable exist
 * only after BuildTables has run, so CosDegrees, TanDegrees, FindAngleIndex and Atan2Degrees
 * depend on that call. Tangents are stored multiplied by 1024, and Atan2Degrees searches them to
 * turn a direction into an angle.
 */
namespace Core {
    using System;
    using App.Dialogs;
    using Network;
    using UnityEngine;

    public class TrigMath {
        public TrigMath() { }

        /// <summary>
        /// Each cosine entry mirrors the sine table as sin(90 - i), and each tangent is the sine
        /// shifted left 10 bits divided by the cosine. Index 90 has a zero cosine, so its tangent
        /// is stored as int.MaxValue. At 45 the sine and cosine entries are equal, so the tangent
        /// is exactly 1024.
        /// </summary>
        public static void BuildTables() {
            CosTable = new short[91];
            TanTable = new int[91];
            for (int i = 0; i <= 90; i++) {
                CosTable[i] = SinTable[90 - i];
                if (CosTable[i] == 0) {
                    TanTable[i] = int.MaxValue;
                } else {
                    TanTable[i] = (SinTable[i] << 10) / CosTable[i];
                }
            }
        }

        /// <summary>
        /// Folds the angle into the first-quadrant table by symmetry: 150 reads index 30, 200 reads
        /// index 20 negated, and 300 reads index 60 negated.
        /// </summary>
        public static int SinDegrees(int angle) {
            angle = WrapAngle(angle);
            if (angle >= 0 && angle < 90) {
                return SinTable[angle];
            }

            if (angle >= 90 && angle < 180) {
                return SinTable[180 - angle];
            }

            if (angle >= 180 && angle < 270) {
                return -SinTable[angle - 180];
            }

            return -SinTable[360 - angle];
        }

        /// <summary>
        /// Uses the same folding with cosine signs: 120 reads index 60 negated, and 300 reads index
        /// 60 as is.
        /// </summary>
        public static int CosDegrees(int angle) {
            angle = WrapAngle(angle);
            if (angle >= 0 && angle < 90) {
                return CosTable[angle];
            }

            if (angle >= 90 && angle < 180) {
                return -CosTable[180 - angle];
            }

            if (angle >= 180 && angle < 270) {
                return -CosTable[angle - 180];
            }

            return CosTable[360 - angle];
        }

        /// <summary>
        /// The tangent is positive in the first and third quadrants: 225 reads index 45 (1024), 135
        /// reads it negated, and 90 gives -int.MaxValue.
        /// </summary>
        public static int TanDegrees(int angle) {
            angle = WrapAngle(angle);
            if (angle >= 0 && angle < 90) {
                return TanTable[angle];
            }

            if (angle >= 90 && angle < 180) {
                return -TanTable[180 - angle];
            }

            if (angle >= 180 && angle < 270) {
                return TanTable[angle - 180];
            }

            return -TanTable[360 - angle];
        }

        /// <summary>
        /// Returns the smallest degree whose stored tangent reaches the value, compared on the same
        /// 1024 scale, so 1024 gives 45.
        /// </summary>
        public static int FindAngleIndex(int tangent) {
            for (int i = 0; i <= 90; i++) {
                if (TanTable[i] >= tangent) {
                    return i;
                }
            }

            return 0;
        }

        /// <summary>
        /// Finds the first-quadrant angle from |dy * 1024 / dx| and places it by the signs. dx -10
        /// with dy 10 gives 135, dx -10 with dy -10 gives 225, and dx 10 with dy -10 gives 315.
        /// When dx is 0 the result is 90 for positive dy and 270 otherwise, including when dy is 0.
        /// </summary>
        public static int Atan2Degrees(int dx, int dy) {
            int angle;
            if (dx != 0) {
                angle = FindAngleIndex(TrigMath.Abs((dy << 10) / dx));
                if (dy >= 0 && dx < 0) {
                    angle = 180 - angle;
                }

                if (dy < 0 && dx < 0) {
                    angle = 180 + angle;
                }

                if (dy < 0 && dx >= 0) {
                    angle = 360 - angle;
                }
            } else {
                angle = dy > 0 ? 90 : 270;
            }

            return angle;
        }

        /// <summary>
        /// The result is in degrees, since Atan2's radian value is multiplied by 180/π; the
        /// arguments are passed to Atan2 in the order y, x.
        /// </summary>
        public static float Atan2Radians(float x, float y) {
            return Mathf.Atan2(y, x) * 57.29578f;
        }

        /// <summary>
        /// Angles of 315 and above fold back toward 0, so 350 becomes 10; angles from 0 to 314 pass
        /// through unchanged.
        /// </summary>
        public static int NormalizedAngle(int dx, int dy) {
            int angle = Atan2Degrees(dx, dy);
            if (angle >= 315) {
                angle = 360 - angle;
            }

            return angle;
        }

        /// <summary>
        /// Adds or subtracts 360 only once, so the table lookups expect inputs from -360 to 719.
        /// </summary>
        public static int WrapAngle(int angle) {
            if (angle >= 360) {
                angle -= 360;
            }

            if (angle < 0) {
                angle += 360;
            }

            return angle;
        }

        /// <summary>
        /// Gives the signed shortest turn from a to b for angles in 0..359: a 350 with b 10 gives
        /// +20, and a 10 with b 350 gives -20.
        /// </summary>
        public static int AngleDelta(int a, int b) {
            int delta = b - a;
            if (delta < -180) {
                return delta + 360;
            }

            if (delta > 180) {
                return delta - 360;
            }

            return delta;
        }

        public static int RandomBelow(int max) {
            return Rng.Next() % max;
        }

        public static int RandomUpTo(int max) {
            return Rng.Next(max);
        }

        public static int RandomPick(int first, int second) {
            if (Rng.Next(2) == 0) {
                return first;
            }

            return second;
        }

        public static int RandomRange(int from, int to) {
            return from + Rng.Next(to - from);
        }

        /// <summary>
        /// The magnitude and the sign come from two separate draws.
        /// </summary>
        public static int RandomSigned(int max) {
            int value = RandomBelow(max);
            if (RandomBelow(2) == 0) {
                value = -value;
            }

            return value;
        }

        public static int RandomSignedRange(int from, int to) {
            // The value is from plus Rng.Next(to - from), and a second draw decides whether it is
            // negated.
            int value = from + Rng.Next(to - from);
            if (RandomBelow(2) == 0) {
                value = -value;
            }

            return value;
        }

        public static int Abs(int value) {
            if (value < 0) {
                return -value;
            }

            return value;
        }

        /// <summary>
        /// Edges are inclusive, so rectangles that only touch count as overlapping: x 0, w 10 and
        /// rx 10 returns true.
        /// </summary>
        public static bool RectsOverlap(int x, int y, int w, int h, int rx, int ry, int rw, int rh) {
            if (x + w < rx || x > rx + rw) {
                return false;
            }

            if (y + h < ry || y > ry + rh) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// All four edges are inclusive, so a point at x + w counts as inside.
        /// </summary>
        public static bool PointInRect(int x, int y, int w, int h, int nx, int ny) {
            if (nx < x || nx > x + w) {
                return false;
            }

            if (ny < y || ny > y + h) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs an integer Newton iteration from (a + 1) / 2 and stops when two estimates differ by
        /// at most 1, so the result is approximate. For 100 the estimates are 50, 26, 14, 10, 10.
        /// Non-positive input returns 0.
        /// </summary>
        public static int Sqrt(int a) {
            if (a <= 0) {
                return 0;
            }

            int estimate = (a + 1) / 2;
            int previous;
            do {
                previous = estimate;
                estimate = estimate / 2 + a / (2 * estimate);
            } while (TrigMath.Abs(previous - estimate) > 1);

            return estimate;
        }

        public static int Hypot(int x, int y) {
            return Sqrt((x * x) + (y * y));
        }

        public static int Distance(int x1, int y1, int x2, int y2) {
            return Sqrt(((x1 - x2) * (x1 - x2)) + ((y1 - y2) * (y1 - y2)));
        }

        public static float DistanceFloat(float x1, float y1, float x2, float y2) {
            return Mathf.Sqrt(((x1 - x2) * (x1 - x2)) + ((y1 - y2) * (y1 - y2)));
        }

        public static int ToUnsigned(sbyte b) {
            // Reinterprets a signed byte as 0..255, so -1 becomes 255.
            return b & 255;
        }

        public static int ReadUShort(int i, sbyte[] b) {
            // Big-endian: b[i] is the high byte, so the bytes 1 and 2 give 258.
            return (ToUnsigned(b[i]) << 8) | ToUnsigned(b[i + 1]);
        }

        public static void TrySendByte(string key, int value) {
            // Stores value as a one-byte array under key, and only its low 8 bits survive the
            // cast. Any exception from the save is discarded, so the caller gets no failure
            // signal.
            try {
                PrefsStorage.Save(key, new sbyte[] { (sbyte)value });
            } catch (Exception) { }
        }

        public static short ReadShort(sbyte[] a) {
            // Little-endian and signed: a[0] is the low byte read as unsigned, and a[1] is the
            // high byte with its sign. So {0, -1} gives -256 and {-1, 0} gives 255.
            return (short)((a[1] << 8) | (byte)a[0]);
        }

        /// <summary>
        /// Flips every bit in place and returns the same array, so applying it twice restores the
        /// data; null passes through.
        /// </summary>
        public static sbyte[] InvertBytes(sbyte[] a) {
            if (a != null) {
                for (int i = 0; i < a.Length; i++) {
                    a[i] = (sbyte)~a[i];
                }
            }

            return a;
        }

        /// <summary>
        /// Returns the first stored byte as a signed value, or -1 when nothing loads, so a stored
        /// first byte of -1 reads the same as a missing entry.
        /// </summary>
        public static int FirstByteOf(string key) {
            sbyte[] b = ItemCatalog.LoadBytes(key);
            if (b != null) {
                return b[0];
            }

            return -1;
        }

        public static TextureImage ToAd(byte[] buffer) {
            return TextureImage.FromBytes(buffer);
        }

        /// <summary>
        /// Rebuilds LoginScreen.savedLevel as 1 plus the sum of the label hash codes of every entry
        /// in TownScreen's command list. The sum wraps on int overflow, and each entry must be a
        /// DrawCommand for the cast to succeed.
        /// </summary>
        public static void UpdateHash() {
            LoginScreen.savedLevel = 1;
            for (int i = 0; i < TownScreen.GetInstance().Commands.GetCount(); i++) {
                DrawCommand command = (DrawCommand)TownScreen.GetInstance().Commands.GetAt(i);
                LoginScreen.savedLevel += command.Label.GetHashCode();
            }
        }

        /// <summary>
        /// Joins a1 and a2 into one new array, a1 first, and decodes the result as an image.
        /// </summary>
        public static TextureImage ConcatBytes(sbyte[] a1, sbyte[] a2) {
            sbyte[] array = new sbyte[a1.Length + a2.Length];
            Array.Copy(a1, 0, array, 0, a1.Length);
            Array.Copy(a2, 0, array, a1.Length, a2.Length);
            return ToAd(ByteConverter.ToBytes(array));
        }

        public static TextureImage ExtractRegion(int width, int height, int imageWidth, int imageHeight, TextureImage source) {
            return TextureImage.Crop(source, width, height, imageWidth, imageHeight, 0);
        }

        /// <summary>
        /// Builds a mipmapped texture of the target size and fills every pixel by bilinear sampling
        /// of source at normalised coordinates. Since u reduces to 1 / targetWidth, pixel j samples
        /// column j % targetWidth and row j / targetWidth; with targetWidth 4, j 5 samples (0.25,
        /// v). Apply then uploads the result.
        /// </summary>
        public static Texture2D ResizeTexture(Texture2D source, int targetWidth, int targetHeight) {
            Texture2D texture2D = new(targetWidth, targetHeight, source.format, true);
            Color[] pixels = texture2D.GetPixels(0);
            float u = 1f / source.width * ((float)source.width / targetWidth);
            float v = 1f / source.height * ((float)source.height / targetHeight);
            for (int j = 0; j < pixels.Length; j++) {
                pixels[j] = source.GetPixelBilinear(u * (j % targetWidth), v * Mathf.Floor(j / targetWidth));
            }

            texture2D.SetPixels(pixels, 0);
            texture2D.Apply();
            return texture2D;
        }

        /// <summary>
        /// One random source shared by every random helper above.
        /// </summary>
        public static RandomSource Rng = new();
        private static short[] SinTable = new short[] { 0, 18, 36, 54, 71, 89, 107, 125, 143, 160, 178, 195,  213, 230, 248, 265, 282, 299, 316, 333, 350, 367, 384, 400,  416, 433, 449, 465, 481, 496, 512, 527, 543, 558, 573, 587, 602,  616, 630, 644, 658, 672, 685, 698, 711, 724, 737, 749, 761, 773, 784, 796,  807, 818, 828, 839, 849, 859, 868, 878, 887, 896, 904, 912, 920, 928, 935, 943,  949, 956, 962, 968, 974, 979, 984, 989, 994, 998, 1002, 1005, 1008, 1011, 1014, 1016,  1018, 1020, 1022, 1023, 1023, 1024, 1024 };

        private static short[] CosTable;
        private static int[] TanTable;
    }
}
