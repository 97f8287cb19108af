/*
 * Wraps a Unity Texture2D with cached Width and Height and builds instances from resources,
 * encoded bytes, URLs, pixel arrays, crops of other images or blank RGBA32 textures. Most of these
 * builders apply the same bilinear, clamped sampling settings. The public static Pending fields
 * and loadState let a caller queue one operation, which ProcessPendingLoad later runs, storing the
 * result in LoadedImage. Pixel reads and crops convert between Unity's bottom-left origin and the
 * top-left coordinates callers pass in. Tile sizes divide pixel sizes by GuiPainter.Scale.
 */
using System;
using UnityEngine;
using App.Localization;

namespace Core
{
    public class TextureImage
	{
		/** Temporary image holder. */
		public static TextureImage LoadedImage;

		/** Temporary data holder. */
		public static string PendingPath;

		/** Temporary data holder. */
		public static byte[] pendingBytes;

		/** Temporary image holder. */
		public static TextureImage pendingSource;

		/** Image Source X */
		public static int PendingX;

		/** Image Source Y */
		public static int PendingY;

		/** Image Source Width */
		public static int PendingWidth;

		/** Image Source Height */
		public static int PendingHeight;

		/** Image Transform Type */
		public static int PendingMode;

		public int Width;
		public int Height;

		/** Temporary thread processing flag. */
		public static int loadState;

		public int Flags;

		/// <summary>
		/// Every instance starts with a 1x1 texture, which ImageConversion.LoadImage resizes when
		/// encoded bytes are decoded into it.
		/// </summary>
		public Texture2D Texture = new Texture2D(1, 1);

		/** Transparent color. */
		public Color TintColor = Color.black;
		/// <summary>
		/// Starts at -1 and is set to 0 only by the copy constructor; nothing else here changes it.
		/// </summary>
		public long Timestamp = -1L;

		public TextureImage()
		{
		}

		public TextureImage(TextureImage source)
		{
			// The copy constructor only stores source in the static LoadedImage. It leaves this
			// instance with the default 1x1 texture and zero Width and Height.
			LoadedImage = source;
            Timestamp = 0;
		}

		public static TextureImage CreateEmpty()
		{
            return NewImage();
		}

		public static TextureImage FromAsset(string path)
		{
            return LoadFromBytesAsset(path);
		}

		public static TextureImage FromBytes(byte[] data)
		{
            return DecodeBytes(data);
		}

		/** Create an image with Transform */
		public static TextureImage Crop(TextureImage source, int x, int y, int width, int height, int mode) {
            return CropRegion(source, x, y, width, height, mode);
		}

		public static TextureImage CreateBlank(int width, int height) {
            return CreateBlankTexture(width, height);
		}

		public static TextureImage Copy(TextureImage source) {
			TextureImage image = CreateBlank(source.Width, source.Height);
			// The Texture2D reference is shared with source rather than duplicated, so pixel edits
			// through either image affect both.
			image.Texture = source.Texture;
            image.Texture.Apply();
			return image;
		}

        /** Create an image from the original data */
        public static TextureImage FromTexture(Texture2D texture) {
            TextureImage image = CreateBlank(texture.width, texture.height);
            image.Texture = texture;
            image.Texture.Apply();
            image.Width = texture.width;
            image.Height = texture.height;
            // CreateBlank applied the defaults to a texture that was then replaced, so they are
            // applied again to the adopted texture.
            SetTextureDefaults(image.Texture);
            return image;
        }

		/** Create an image */
		public static TextureImage LoadResource(string path) {
            return LoadTexture(path);
		}

		/** Created an image (in Reading Method) */
		private static TextureImage LoadTexture(string path) {
			TextureImage image = new TextureImage();
            // A missing resource path gives a null texture, which is returned to the caller as
            // null rather than thrown.
            image.Texture = (Texture2D)Resources.Load(path);
			if (image.Texture == null) {
				return null;
			}
            image.Width = image.Texture.width;
            image.Height = image.Texture.height;
            ApplyDefaults(image);
            return image;
		}

        /** Create an image (in Loading Method) */
        public static TextureImage LoadFromUrl(string var) {
            WWW request = new WWW(var);
            // Spins until the request completes, so the call does not return before the download
            // ends.
            while (!request.isDone) {
            }
            TextureImage image = new TextureImage();
            Texture2D texture = request.texture;
            if (texture == null) {
                throw new Exception(StringResources.GetString13() + var);
            }
            image.Texture = texture;
            image.Width = image.Texture.width;
            image.Height = image.Texture.height;
            ApplyDefaults(image);
            return image;
        }

		/** Create an image from a sub-region. */
		public static TextureImage FromSbyteRange(sbyte[] data, int offset,
				int length) {
			// Returns null when the range runs past the end: offset 10 and length 5 on a 12-byte
			// array give 15 > 12.
			if (offset + length > data.Length) {
				return null;
			}
			byte[] bytes = new byte[length];
			for (int i = 0; i < length; i++) {
				bytes[i] = ToByte(data[i + offset]);
			}
            return FromBytes(bytes);
		}

		/** Convert to byte. */
		public static byte ToByte(sbyte value) {
			// Positive values are cast directly; zero and negatives get 256 added, so -1 becomes
			// 255, and 0 becomes 256, which the byte cast wraps to 0.
			if (value > 0) {
				return (byte)value;
			}
            return (byte)(value + 256);
		}

		/** Convert to byte array (Only greater than zero) */
		public static byte[] ToByteArray(sbyte[] data) {
			byte[] result = new byte[data.Length];
			for (int i = 0; i < data.Length; i++) {
				// Applies the same mapping as ToByte to each element, so each result byte carries
				// the same bits as the signed input.
				if (data[i] > 0) {
					result[i] = (byte)data[i];
				} else {
					result[i] = (byte)(data[i] + 256);
				}
			}
			return result;
		}

		/** Create an image from an array of color */
		public static TextureImage FromPixels(int[] pixels,
				int width, int height, bool hasTransparency) {
			// pixels needs width*height entries laid out row by row starting at the texture's
			// bottom row, because SetPixels fills upward from (0,0).
			TextureImage image = CreateBlank(width, height);
			Color[] colors = new Color[pixels.Length];
			for (int i = 0; i < colors.Length; i++) {
				colors[i] = ColorFromArgb(pixels[i]);
				if (hasTransparency) {
					// Alpha comes from bits 24-31 only when hasTransparency is set; otherwise it
					// stays at the 1 that ColorFromArgb sets.
					colors[i].a = ((float)((pixels[i] >> 24) & 0xff)) / 255;
				}
			}
            image.Texture.SetPixels(0, 0, width, height, colors);
            image.Texture.Apply();
			return image;
		}

		/** Converts integer colors to Java color. */
		public static Color ColorFromArgb(int a) {
			// Extracts the 8-bit channels of 0xAARRGGBB: 0xFF336699 gives r=0x33/255, g=0x66/255,
			// b=0x99/255. The alpha byte is ignored and the color is opaque.
			int blue = (a & 0xff);
			int green = ((a >> 8) & 0xff);
			int red = ((a >> 16) & 0xff);
			float b = ((float)blue) / 255;
			float g = ((float)green) / 255;
			float r = ((float)red) / 255;
			return new Color(r,g,b);
		}

		public static void ProcessPendingLoad() {
            // Each queued state number selects one builder, fed by the matching Pending fields.
            // State 1 marks work in progress and 0 marks idle; any other value does nothing.
            if (loadState == 2) {	// image
                loadState = 1;	// doing
                LoadedImage = NewImage();
                loadState = 0;	// finished!
            } else if (loadState == 3) { // image
                loadState = 1;	// doing
                LoadedImage = LoadFromBytesAsset(PendingPath);
                loadState = 0;	// finished!
            } else if (loadState == 4) { // image
                loadState = 1;	// doing
                LoadedImage = DecodeBytes(pendingBytes);
                loadState = 0;	// finished!
            } else if (loadState == 5) { // image
                loadState = 1;	// doing
                LoadedImage = CropRegion(pendingSource, PendingX,
                        PendingY, PendingWidth, PendingHeight, PendingMode);
                loadState = 0;	// finished!
            } else if (loadState == 6) { // empty
                loadState = 1;  // doing
                LoadedImage = CreateBlankTexture(PendingWidth, PendingHeight);
                loadState = 0;  // finished!
            }
		}

        /** Converts to a byte array. */
        public static byte[] ReadAssetBytes(string var) {
            new TextureImage();

            TextAsset asset = (TextAsset)Resources.Load(var, typeof(TextAsset));

            // A missing asset and empty byte content both throw, with the path appended to the
            // message.
            if (asset == null || asset.bytes == null || 0 == asset.bytes.Length) {
                throw new Exception(StringResources.GetString13() + var);
            }

            sbyte[] imgbyte = ByteConverter.ToSbytes(asset.bytes);
            Debug.LogError(StringResources.GetString14() + imgbyte.Length);

            return asset.bytes;
        }

        /** Create an image from image bytes stored as a resource. */
        private static TextureImage LoadFromBytesAsset(string path) {
            TextureImage image = new TextureImage();
            TextAsset asset = (TextAsset)Resources.Load(path, typeof(TextAsset));
            // Unlike ReadAssetBytes, a missing or empty asset here is logged and yields null
            // instead of an exception.
            if (asset == null || asset.bytes == null || asset.bytes.Length == 0) {
                Debug.LogError(StringResources.GetString15() + path + StringResources.GetString16());
                return null;
            }
            ImageConversion.LoadImage(image.Texture, asset.bytes);
            // Width and Height are read after decoding, so they reflect the decoded image size
            // rather than 1x1.
            image.Width = image.Texture.width;
            image.Height = image.Texture.height;
            ApplyDefaults(image);
            return image;
        }

        /** Create an image from encoded image bytes. */
        private static TextureImage DecodeBytes(byte[] data) {
            if (data == null || data.Length == 0) {
                return null;
            }
            TextureImage image = new TextureImage();
            // Exceptions from decoding are swallowed, so the caller still receives an image,
            // possibly with zero Width and Height and the 1x1 texture.
            try {
                ImageConversion.LoadImage(image.Texture, data);
                image.Width = image.Texture.width;
                image.Height = image.Texture.height;
                ApplyDefaults(image);
            } catch (Exception) {
            }
            return image;
        }

        /** Create an image from a sub-region. */
        private static TextureImage CropRegion(TextureImage source, int x, int y, int width, int height, int mode) {
            TextureImage image = new TextureImage();
			image.Texture = new Texture2D(width, height);
            // Converts a top-origin y into Unity's bottom-origin row. On a 100-high source, y=10
            // and height=20 give 70, the bottom row of the region.
            y = source.Texture.height - y - height;

            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    int ii = i;
                    // Mode 2 mirrors horizontally by reading columns from the right edge of the
                    // region; every other mode copies without flipping.
                    if (mode == 2)
                    {
                        ii = width - 1 - i;
                    }

                    int jj = j;

                    // Coordinates outside the source go straight to GetPixel, so how they are
                    // handled depends on the source texture's wrap mode.
                    image.Texture.SetPixel(i, j, source.Texture.GetPixel(x + ii, y + jj));
                }
            }

			image.Texture.Apply();

            image.Width = image.Texture.width;
            image.Height = image.Texture.height;
            ApplyDefaults(image);
            return image;
        }

        /** Create an image */
        private static TextureImage NewImage() {
            return new TextureImage();
        }

        /** Create a blank image. */
        public static TextureImage CreateBlankTexture(int width, int height) {
            TextureImage image = new TextureImage();
            // The texture is created without mipmaps, so Apply and SetPixels work on a single
            // level.
            image.Texture = new Texture2D(width, height, TextureFormat.RGBA32, false);
            ApplyDefaults(image);
            image.Width = width;
            image.Height = height;
            image.Texture.Apply();
            return image;
        }

        /** To get width from an image */
        public static int GetTileWidth(TextureImage image) {
            return image.TileWidth();
        }

        /** To get height from an image */
        public static int GetTileHeight(TextureImage image) {
            return image.TileHeight();
        }

        /** Get the image width. */
        public int TileWidth() {
            // Integer division truncates, so a width of 101 at scale 2 gives 50.
            return this.Width / GuiPainter.Scale;
        }

        public int alz() {
            return this.TileWidth();
        }

        /** Get the image height. */
        public int TileHeight() {
            return this.Height / GuiPainter.Scale;
        }

		private static void ApplyDefaults(TextureImage image) {
            SetTextureDefaults(image.Texture);
		}

		public static void SetTextureDefaults(Texture2D tex) {
            tex.anisoLevel = 0;
            // The builders call this so that sampling is bilinear without anisotropy and edges
            // clamp instead of repeating.
            tex.filterMode = FilterMode.Bilinear;
            tex.mipMapBias = 0f;
            tex.wrapMode = TextureWrapMode.Clamp;
		}

		/** To an array */
		public Color[] GetPixels() {
			return this.Texture.GetPixels();
		}

		/** Get the width of the image. */
		public int GetWidth() {
			return this.Width;
		}

		/** Get the height of the image. */
		public int GetHeight() {
			return this.Height;
		}

		/** Get some of the pixels of the image. */
		public void ReadPixels(ref int[] pixels, int offset,
				int scanLength, int x, int y,
				int width, int height) {
            // Requests the block in bottom-origin coordinates: since y is measured from the top,
            // the block's bottom row is Height - y - height.
            Color[] colors = Texture.GetPixels(x, Height - y - height, width, height);

			for(int r = 0;r<height;r++)
			{
				for(int c = 0;c<width;c++)
				{
                    // GetPixels returns rows bottom first, so output row r reads block row
                    // height-1-r. Each output row starts at offset + r*scanLength.
                    pixels[offset + r * scanLength + c] = GuiPainter.ColorToInt(colors[(height - 1 - r) * width + c]);
				}
			}
		}
    }
}
