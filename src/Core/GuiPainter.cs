/*
 * Draws 2D primitives, labels and texture regions through Unity's immediate-mode GUI, on top of a
 * small amount of per-painter state: a current fill colour, an accumulated translate offset and an
 * optional clip rectangle. Most draw methods multiply design coordinates by the static Scale and
 * then add the offset when it is enabled. Clipping works in one of two ways: the GUI.DrawTexture
 * paths wrap the draw in GUI.BeginGroup, while the Graphics.DrawTexture paths intersect the
 * destination with the clip rectangle and crop the source UVs to match. Solid colour comes from
 * 1x1 textures kept in a static cache keyed by colour, so a SetColor call must come before
 * DrawSolidRect, DrawOutline or DrawLine. SetClip captures the offset in force when it is called,
 * and ResetState turns both clip and offset off. Static helpers pack and unpack 0xRRGGBB integers
 * and blend colours or whole textures.
 */
using System.Collections;

using UnityEngine;

using UnityEngine.UI;

using App.Localization;

using Game;

namespace Core
{
	public class GuiPainter
	{
		/// <summary>
		/// Alignment bit flags that callers combine with |. The image draw paths act only on
		/// CenterX (1), CenterY (2), Right (8) and Bottom (32); Top and Left cause no shift, so
		/// top-left placement is the default.
		/// </summary>
		public static int AlignCenterX = 1;

    public static int AlignCenterY = 2;

    public static int AlignTop = 4;

    public static int AlignRight = 8;

    public static int AlignLeft = 16;

    public static int AlignBottom = 32;

//================================
		public static int Scale = 1;
//================================
		private float red;
		/// <summary>
		/// Current fill colour components, in the 0..1 range, written by the SetColor family and
		/// read by DrawSolidRect and DrawLine.
		/// </summary>
		private float green;
		private float blue;
		private float alpha;
		//==============================
		//記錄當前繪製起點位置
		public int ClipX;
		/// <summary>
		/// The clip rectangle is stored already multiplied by Scale. The draw methods add
		/// clipOffsetX and clipOffsetY to its position when the offset is enabled.
		/// </summary>
		public int ClipY;

		public int ClipWidth;
		public int ClipHeight;
		//對應 GUI.BeginGroup
		private bool clipEnabled;
		///座標錯位
		private float offsetX;
		/// <summary>
		/// Accumulated Translate amounts in scaled pixels; drawing adds them to positions only
		/// while offsetEnabled is true.
		/// </summary>
		private float offsetY;
		/// <summary>
		/// Starts out true while both offsets are zero, so the first draws add nothing. ResetState
		/// sets it false, and Translate sets it false again whenever the sum returns to exactly
		/// zero.
		/// </summary>
		private bool offsetEnabled = true;
		///----------------
    	public const int BaseSize = 64;

		//翻轉與選轉（Flip and Rotate）-----------
    	public const int OrientNone = 0;

    	/// <summary>
    	/// Transform codes passed as k to the image methods. In DrawImageRotated, 1 mirrors
    	/// vertically, 2 horizontally and 3 both ways; 5 rotates 90 degrees; 6 rotates 270; 4
    	/// rotates 270 and mirrors horizontally; 7 rotates 270 and mirrors vertically; 0 rotates by
    	/// the caller's angle. OrientVerticalMirror shares the value 1.
    	/// </summary>
    	public const int OrientFlipVertical = 1;

    	public const int OrientFlipHorizontal = 2;

    	public const int OrientVerticalMirror = 1;

    	public const int OrientRotatedFlipH = 4;

    	public const int OrientRotatedFlipV = 7;

    	public const int OrientDefault = 0;

    	public const int OrientFlipBoth = 3;

    	public const int OrientRotate270 = 6;

    	public const int OrientRotate90 = 5;

		/// <summary>
		/// Static, and read only by GetOffsetY; no draw method adds it to positions.
		/// </summary>
		public static int ScrollOffset;
		/// <summary>
		/// Snapshot of the offset taken at SetClip time, so later Translate calls do not move the
		/// clip rectangle.
		/// </summary>
		private float clipOffsetX;
		private float clipOffsetY;
		/// <summary>
		/// Shared by all painters. Keys are a StringResources prefix followed by the colour
		/// components, and values are Texture2D objects; CacheTexture limits its size.
		/// </summary>
		public static Hashtable TextureCache = new Hashtable();

		/// <summary>
		/// Memo for SetColorCached. Every other colour setter clears lastColorValid, so the next
		/// SetColorCached call always re-unpacks its value, even when it equals the previous one.
		/// </summary>
		private int lastColor;
		private bool lastColorValid;
		/// <summary>
		/// Scratch state for UpdateAnchor. The rotating draw methods overwrite ElementSize and
		/// BaseOffset on each call, so any values a caller assigns to these public fields are
		/// replaced.
		/// </summary>
		private Vector2 anchorPosition = new Vector2(0f, 0f);
		public Vector2 ElementSize = new Vector2(128f, 128f);
		public Vector2 BaseOffset = new Vector2(0f, 0f);
		private Rect anchorRect;
		/// <summary>
		/// A single slot: each rotating draw saves GUI.matrix here and restores it before
		/// returning.
		/// </summary>
		private Matrix4x4 savedMatrix;
		private Vector2 pivot;
		private int reservedValue;
		public Color CurrentColor;
		/// <summary>
		/// IsOpaqueColor counts this exact colour, and Color.clear, as transparent.
		/// </summary>
		public static Color TransparentWhite = new Color(1f, 1f, 1f, 0f);
		/// <summary>
		/// Created lazily by EnsureMaterial. DrawPrimitives calls SetPass on it without checking,
		/// so EnsureMaterial must run first.
		/// </summary>
		private Material lineMaterial;
		private static Rect UnitRect = new Rect(0f, 0f, 1f, 1f);
		public GuiPainter()
		{
		}

		/// <summary>
		/// When more than 400 entries are present, the whole table is cleared rather than single
		/// entries being evicted. A texture whose pixel count reaches the screen's pixel count is
		/// not cached at all. Hashtable.Add throws on a duplicate key, so callers add only after a
		/// lookup has missed.
		/// </summary>
		private void CacheTexture(string a, Texture b)
		{
			if (TextureCache.Count > 400)
			{
				TextureCache.Clear();
			}
			// For example, a 1x1 texture against a 1280x720 screen is cached.
			if (b.width * b.height < GameScreen.ScreenWidth * GameScreen.ScreenHeight)
			{
				TextureCache.Add(a, b);
			}
		}

		//a,b -- 移動量(字符串moveX和moveY)
		public void Translate(int a, int b)
		{

			// Offsets accumulate in scaled pixels. With Scale 2, two calls of Translate(10, 0)
			// give offsetX 40, and a later Translate(-20, 0) brings it back to 0, which disables
			// the offset.
			a *= Scale;
			b *= Scale;

			this.offsetX += a;
			this.offsetY += b;
			this.offsetEnabled = true;
			// The comparison is exact. After fractional moves a float sum may not land on exactly
			// zero, and in that case the offset stays enabled.
			bool flag = this.offsetX == 0f && this.offsetY == 0f;
			if (flag)
			{
				this.offsetEnabled = false;
			}
		}

		//a,b -- 移動量(字符串moveX和moveY)
		public void Translate(float a, float b)
		{

			// Float overload with the same accumulation as the int version.
			a *= Scale;
			b *= Scale;

			this.offsetX += a;
			this.offsetY += b;
			this.offsetEnabled = true;
			bool flag = this.offsetX == 0f && this.offsetY == 0f;
			if (flag)
			{
				this.offsetEnabled = false;
			}
		}

		public float GetOffsetX()
		{
			// Converts back to design units: offsetX 40 with Scale 2 returns 20.
			return this.offsetX / Scale;
		}

		public float GetOffsetY()
		{
			// Adds the static ScrollOffset, which drawing itself never applies.
			return this.offsetY / Scale + (float)ScrollOffset;
		}

		public void SetClip(int a, int b, int g, int i)
		{
			// The clip lasts until ResetState. At Scale 1, Translate(5, 5) followed by SetClip(0,
			// 0, 100, 50) clips to (5, 5, 100, 50) while the offset stays enabled, even if later
			// Translate calls change the offset.
			a *= Scale;
			b *= Scale;
			g *= Scale;
			i *= Scale;

			this.clipOffsetX = this.offsetX;
			this.clipOffsetY = this.offsetY;
			this.ClipX = (int)a;
			this.ClipY = (int)b;
			this.ClipWidth = (int)g;
			this.ClipHeight = (int)i;
			this.clipEnabled = true;
		}

		public void DrawSolidRect(float a, float b, float g, float i)
		{
			// Fills a rectangle with the current colour by stretching a cached 1x1 texture. A
			// negative width or height returns before anything is drawn.
			a *= Scale;
			b *= Scale;
			g *= Scale;
			i *= Scale;

			//過濾負值
			if (g < 0f || i < 0f)
			{
				return;
			}
			//---
			if (this.offsetEnabled)//如果要偏移
			{
				// The offset is added after scaling because it is already held in scaled pixels.
				a += this.offsetX;
				b += this.offsetY;
			}
			//---
			int j = 1;
			int k = 1;
			
			// Alpha is part of this key, so the same RGB at two opacities gets two textures.
			// DrawLine uses a different prefix and leaves alpha out, so the two sets of keys stay
			// apart.
			string text = StringResources.GetString24()+ j + k + this.red + this.green + this.blue + this.alpha;
			Texture2D texture2D = (Texture2D)TextureCache[text];
			// On a miss, a 1x1 texture is built in the current colour; Apply uploads the pixel
			// before drawing.
			if (texture2D == null)
			{
				texture2D = new Texture2D(j, k);
				Color color = new Color(this.red, this.green, this.blue, this.alpha);
				texture2D.SetPixel(0, 0, color);
				//需要Apply否則不可見
				texture2D.Apply();
				this.CacheTexture(text, texture2D);
			}
			// Clip rectangle in screen pixels. It stays zero when clipping is off, so the later
			// subtractions change nothing.
			float num = 0f;
			float num2 = 0f;
			float num3 = 0f;
			float num4 = 0f;
			if (this.clipEnabled)
			{
				num = (float)this.ClipX;
				num2 = (float)this.ClipY;
				num3 = (float)this.ClipWidth;
				num4 = (float)this.ClipHeight; 
				if (this.offsetEnabled)
				{
					num += this.clipOffsetX;
					num2 += this.clipOffsetY;
				}
			}
			//開始遮罩
			if (this.clipEnabled)
			{
				// Inside a group, coordinates are relative to the group's origin and drawing is
				// cut at its bounds, which is why the draw below subtracts num and num2. With the
				// clip at (100, 50) and the rectangle at (120, 60), the texture lands at (20, 10)
				// inside the group.
				GUI.BeginGroup(new Rect(num, num2, num3, num4));
			}
			//為起點坐標偏移
			GUI.DrawTexture(new Rect((float)a - num, (float)b - num2, (float)g, (float)i), texture2D);
			//結束遮罩
			if (this.clipEnabled)
			{
				// Both BeginGroup and EndGroup are guarded by the same flag, which cannot change
				// in between, so they always pair.
				GUI.EndGroup();
			}
		}

		//k - 透明度 (0 表示 50%)
		public void DrawFadedRect(int a, int b, int g, int i, int j, int k)
		{
			// k is opacity in percent, with 0 meaning 50%; k = 25 gives alpha 0.25. j is a packed
			// RGB colour. The colour stays set after the call, so later solid draws keep this
			// alpha.
			float a2;
			if (k == 0)
			{
				a2 = 0.5f;
			}
			else
			{
				a2 = (float)k / 100f;
			}
			this.SetColorWithAlpha(j, a2);
			this.DrawSolidRect((float)a, (float)b, (float)g, (float)i);
		}

		//a,b -- 起始坐标点
		//g,i -- 目标坐标点
		public void DrawLine(float a, float b, float g, float i)
		{
			// Horizontal and vertical lines become 1-unit solid rectangles drawn under a temporary
			// Controller.Scale scale. Any other line is a stretched 1x1 texture, rotated to the
			// line's angle.
			this.savedMatrix = GUI.matrix;
			//当b == i的时候是水平线
			if (b == i)
			{
				// Scaling GUI.matrix around the origin enlarges everything DrawSolidRect draws by
				// Controller.Scale; the inverse call after the draw removes that scale again.
				GUIUtility.ScaleAroundPivot(new Vector2(Controller.Scale, Controller.Scale), Vector2.zero);

				// Swaps the ends so the width is positive, because DrawSolidRect drops negative
				// widths. For a = 50 and g = 10, the result is a rectangle from 10 with width 40.
				if (a > g)
				{
					float num = g;
					g = a;
					a = num;
				}
				// DrawSolidRect multiplies the thickness by Scale as well, so the line is Scale
				// units thick.
				this.DrawSolidRect((float)a, (float)b, (float)g - a, 1f);

				GUIUtility.ScaleAroundPivot(new Vector2(1f / Controller.Scale, 1f / Controller.Scale), Vector2.zero);
			}
			else
			{
				//当a == g的时候是垂直线
				if (a == g)
				{
					GUIUtility.ScaleAroundPivot(new Vector2(Controller.Scale, Controller.Scale), Vector2.zero);
					// Same swap for vertical lines, so that the height is positive.
					if (b > i)
					{
						float num2 = i;
						i = b;
						b = num2;
					}
					this.DrawSolidRect((float)a, (float)b, 1f, (float)i - b);
					GUIUtility.ScaleAroundPivot(new Vector2(1f / Controller.Scale, 1f / Controller.Scale), Vector2.zero);
				}
				else
				{
					// Diagonal case. The ScreenScaler scale is cancelled first, and the endpoints
					// are then mapped from design units to real screen pixels.
					if (ScreenScaler.Scale != 1f)
					{
						GUIUtility.ScaleAroundPivot(new Vector2(1f / ScreenScaler.Scale, 1f / ScreenScaler.Scale), Vector2.zero);
					}
					a *= Scale;
					b *= Scale;
					g *= Scale;
					i *= Scale;
					//-----------
					if (this.offsetEnabled)
					{
						a += this.offsetX;
						b += this.offsetY;
						g += this.offsetX;
						i += this.offsetY;
					}
					//-----------
					a = a * Screen.width / ScreenScaler.DesignWidth * Controller.Scale;
					b = b * Screen.height / ScreenScaler.DesignHeight * Controller.Scale;
					g = g * Screen.width / ScreenScaler.DesignWidth * Controller.Scale;
					i = i * Screen.height / ScreenScaler.DesignHeight * Controller.Scale;
					// The three-argument Color constructor sets alpha to 1, so diagonal lines are
					// opaque whatever the current alpha; that is also why alpha is left out of the
					// key.
					string text = StringResources.GetString25() + this.red + this.green + this.blue;
					Texture2D texture2D = (Texture2D)TextureCache[text];
					//判断纹理是否存在. 若不存在则创建
					if (texture2D == null)
					{
						texture2D = new Texture2D(1, 1);
						Color color = new Color(this.red, this.green, this.blue);
						texture2D.SetPixel(0, 0, color);
						texture2D.Apply();

						this.CacheTexture(text, texture2D);

					}
					//(a,b)--起点
					Vector2 vector = new Vector2((float)a, (float)b);
					//(g,i)--坐标差
					Vector2 vector2 = new Vector2((float)g, (float)i) - vector;
					//此算法是为了将直线旋转到指定的角度(用坐标差实现)
					float num3 = 57.29578f * Mathf.Atan(vector2.y / vector2.x);
					if (vector2.x < 0f)
					{
						num3 += 180f;
					}
					int num4 = (int)Mathf.Ceil(0f);
					// Rotation is around the start point, so a texture drawn from the start with
					// length equal to the line's length runs along the line.
					GUIUtility.RotateAroundPivot(num3, vector);
					float num5 = 0f;
					float num6 = 0f;
					// From (0, 0) to (30, 40), the texture is 50 long at about 53.13 degrees and
					// Scale pixels thick.
					GUI.DrawTexture(new Rect(vector.x - num5, vector.y - (float)num4 - num6, vector2.magnitude, Scale), texture2D);
					
					GUIUtility.RotateAroundPivot(-num3, vector);
					//--------
					if (ScreenScaler.Scale != 1f)
					{
						GUIUtility.ScaleAroundPivot(new Vector2(ScreenScaler.Scale, ScreenScaler.Scale), Vector2.zero);
					}
					// Restoring the saved matrix removes any leftover rounding from the paired
					// rotate and scale calls.
					GUI.matrix = this.savedMatrix;
				}
			}
		}

		//a - 16进制颜色值
		public Color IntToColor(int a)
		{
			// Unpacks 0xRRGGBB, with blue in the low byte. Dividing by 256 maps 255 to about
			// 0.996, and bits above 24 are ignored. 0xFF8000 gives (0.996, 0.5, 0) with alpha 1.
			int k = a & 255;
			int j = (a >> 8) & 255;
			int r = (a >> 16) & 255;

			float r2 = (float)r / 256f;
			float j2 = (float)j / 256f;
			float k2 = (float)k / 256f;

			return new Color(r2, j2, k2);

		}

		//a - 颜色
		public float[] ColorToFloats(Color a)
		{
			// Multiplies by 256 to reverse IntToColor, so 0.5 becomes 128; alpha is dropped.
			float num = 256f * a.r;
			float num2 = 256f * a.g;
			float num3 = 256f * a.b;
			return new float[]
			{
				num,
				num2,
				num3
			};
		}

		//a,b,g,i - 起点坐标X, Y，和目标长度，高度
		public void DrawOutline(float a, float b, float g, float i)
		{
			// Builds the outline from four strips 1 unit thick: top, left, right and bottom. For
			// (0, 0, 10, 5) the strips are (0,0,10,1), (0,0,1,5), (10,0,1,6) and (0,5,11,1), so
			// the right and bottom strips meet and fill the corner.
			int num = 1;
			this.DrawSolidRect((float)a, (float)b, (float)g, (float)num);
			this.DrawSolidRect((float)a, (float)b, (float)num, (float)i);
			this.DrawSolidRect((float)(a + g), (float)b, (float)num, (float)(i + 1f));
			this.DrawSolidRect((float)a, (float)(b + i), (float)(g + 1f), (float)num);
		}

		//==============================
		public void SetColor(int a)
		{
			
			// Clears lastColorValid, so a following SetColorCached call reapplies its value.
			int j = a & 255;
			int k = (a >> 8) & 255;
			int l = (a >> 16) & 255;

			this.blue = (float)j / 256f;
			this.green = (float)k / 256f;
			this.red = (float)l / 256f;
			this.alpha = 255f;
			this.lastColorValid = false;
		}
		//---
		public void SetColor(Color a)
		{
			// Copies only RGB; the alpha from an earlier SetColor or SetColorWithAlpha call stays
			// in effect.
			this.blue = a.b;
			this.green = a.g;
			this.red = a.r;
			this.lastColorValid = false;
		}

		//--
		public void SetColorCached(int a)
		{
			// Skips unpacking when the value matches the last cached call and no other setter has
			// run in between. Alpha is never touched.
			if (a != this.lastColor || !this.lastColorValid)
			{
				this.lastColor = a;
				this.lastColorValid = true;
				this.blue = (float)(a & 255) / 256f;
				this.green = (float)((a >> 8) & 255) / 256f;
				this.red = (float)((a >> 16) & 255) / 256f;
			}
		}
		//==============================

		public void DrawLabel(string a, float b, float g, GUIStyle i)
		{
			// The position is scaled and offset, and clipping uses a group as in DrawSolidRect.
			// The label box is DesignWidth wide and 100 high and is not multiplied by Scale; the
			// GUIStyle alone decides the font size.
			b *= Scale;
			g *= Scale;

			if (this.offsetEnabled)
			{
				b += this.offsetX;
				g += this.offsetY;
			}
			float num = 0f;
			float num2 = 0f;
			float num3 = 0f;
			float num4 = 0f;
			if (this.clipEnabled)
			{
				num = (float)this.ClipX;
				num2 = (float)this.ClipY;
				num3 = (float)this.ClipWidth;
				num4 = (float)this.ClipHeight;
				if (this.offsetEnabled)
				{
					num += this.clipOffsetX;
					num2 += this.clipOffsetY;
				}
			}
			if (this.clipEnabled)
			{
				GUI.BeginGroup(new Rect(num, num2, num3, num4));
			}
			GUI.Label(new Rect(b - num, g - num2, ScreenScaler.DesignWidth, 100f), a, i);
			if (this.clipEnabled)
			{
				GUI.EndGroup();
			}
		}

		//j - 文字区域宽度
		public void DrawLabelWidth(string a, float b, float g, GUIStyle i, int j)
		{

			// Same as DrawLabel, except that the caller's width j is used and multiplied by Scale.
			b *= Scale;
			g *= Scale;

			if (this.offsetEnabled)
			{
				b += this.offsetX;
				g += this.offsetY;
			}
			float num = 0f;
			float num2 = 0f;
			float num3 = 0f;
			float num4 = 0f;
			if (this.clipEnabled)
			{
				num = (float)this.ClipX;
				num2 = (float)this.ClipY;
				num3 = (float)this.ClipWidth;
				num4 = (float)this.ClipHeight;
				if (this.offsetEnabled)
				{
					num += this.clipOffsetX;
					num2 += this.clipOffsetY;
				}
			}
			if (this.clipEnabled)
			{
				GUI.BeginGroup(new Rect(num, num2, num3, num4));
			}
			
			GUI.Label(new Rect((float)(b - num), (float)(g - num2), (float)(j * Scale), 100f), a, i);
			if (this.clipEnabled)
			{
				GUI.EndGroup();
			}
		}

		//a - 16进制颜色值
		public void SetColorWithAlpha(int a, float b)
		{
			// b is alpha in 0..1 and is used as given.
			this.blue = (float)(a & 255) / 256f;
			this.green = (float)((a >> 8) & 255) / 256f;
			this.red = (float)((a >> 16) & 255) / 256f;
			this.alpha = b;
			this.lastColorValid = false;
		}

		/// <summary>
		/// Picks a base point for the anchor code and adds BaseOffset, then centres a rectangle of
		/// ElementSize on that point; the pivot is the rectangle's centre, which equals the anchor
		/// point. Code 3 adds half the size, so with BaseOffset (100, 50) and size (40, 20) the
		/// pivot is (120, 60), the centre of an element whose top-left is (100, 50). The other
		/// codes anchor to screen edges, and unknown codes use (0, 0).
		/// </summary>
		private void UpdateAnchor(int a)
		{

			Vector2 vector = new Vector2(0f, 0f);
			switch (a)
			{
				case 3:
					vector = new Vector2(this.ElementSize.x / 2f, this.ElementSize.y / 2f);
					break;
				case 20:
					vector = new Vector2(0f, 0f);
					break;
				case 17:
					vector = new Vector2((float)(Screen.width / 2), 0f);
					break;
				case 24:
					vector = new Vector2((float)Screen.width, 0f);
					break;
				case 6:
					vector = new Vector2(0f, (float)(Screen.height / 2));
					break;
				case 10:
					vector = new Vector2((float)Screen.width, (float)(Screen.height / 2));
					break;
				case 36:
					vector = new Vector2(0f, (float)Screen.height);
					break;
				case 33:
					vector = new Vector2((float)(Screen.width / 2), (float)Screen.height);
					break;
				case 40:
					vector = new Vector2((float)Screen.width, (float)Screen.height);
					break;
			}
			this.anchorPosition = vector + this.BaseOffset;
			this.anchorRect = new Rect(this.anchorPosition.x - this.ElementSize.x * 0.5f, this.anchorPosition.y - this.ElementSize.y * 0.5f, this.ElementSize.x, this.ElementSize.y);
			this.pivot = new Vector2(this.anchorRect.xMin + this.anchorRect.width * 0.5f, this.anchorRect.yMin + this.anchorRect.height * 0.5f);
		}

		/*
		  a - 图片
		
b,g,i,j - 需要裁剪的图片区域 x,y,width,height

k - transform 翻转
			2: 水平翻转; 1: 垂直翻转

r,s - x,y坐标(实际绘制坐标) 
w - alignment 对齐方式
		 */
		public void DrawImageAligned(TextureImage a, int b, int g, int i, int j, int k, int r, int s, int w)
		{
			// Scales both the screen position and the source region by Scale. With Scale 2, the
			// source (10, 0, 16, 16) reads texels (20, 0, 32, 32).
			r *= Scale;
			s *= Scale;

			b *= Scale;
			g *= Scale;
			i *= Scale;
			j *= Scale;

			this.DrawImageRotated(a, (float)b, (float)g , (float)i, (float)j, k, (float)r, (float)s, w, 0);
		}

		//b,g,i,j - 裁切坐标X, Y和 宽度，高度
		//r,s - x,y坐标
		//w - alignment 对齐方式
		
		public void DrawImageScaled(TextureImage a, float b, float g, float i, float j, int k, float r, float s, int w, int x = 0)
		{
			// The float version of the same scaling; x is a rotation angle that takes effect only
			// when k is 0.
			r *= Scale;
			s *= Scale;
			b *= Scale;
			g *= Scale;
			i *= Scale;
			j *= Scale;

			this.DrawImageRotated(a, b, g, i, j, k, r, s, w,x);
		}

		public void DrawImageRegion(TextureImage a, float b, float g, float i, float j, int k, float r, float s, int w, int x = 0)
		{
			// Passes its arguments through unchanged.
			this.DrawImageScaled(a, b, g, i, j, k, r, s, w, x);
		}

		public void aoq(TextureImage a, float b, float g, float i, float j, int k, float r, float s, int w, int x = 0)
		{
			this.DrawImageScaled(a, b, g, i, j, k, r, s, w, x);
		}
		
		public void DrawImageAligned(TextureImage a, int b, int g, int i, int j, int k, int r, int s, int w, bool x)
		{
			// The bool argument is ignored.
			this.DrawImageAligned(a, b, g, i, j, k, r, s, w);
		}




		/// <summary>
		/// Follows the same alignment, clip-crop, mirror and rotation steps as DrawImageRotated
		/// (read that method for the details), with some differences. It applies no Scale, uses the
		/// raw position and size for the rotation pivot, handles no angle for k = 0, leaves the
		/// filter mode alone and creates no UI objects.
		/// </summary>
		public void DrawImageAlignedCore(TextureImage a, int b, int g, int i, int j, int k, float r, float s, int w)
		{

			if (a == null)
			{
				return;
			}
			if (this.offsetEnabled)
			{
				r += this.offsetX;
				s += this.offsetY;
			}
			float num = (float)i;
			float num2 = (float)j;
			float num3 = 0f;
			float num4 = 0f;
			float num5 = 0f;
			float num6 = 0f;
			float num7 = 1f;
			float num8 = 0f;
			int num9 = 1;
			if ((w & GuiPainter.AlignCenterX) == GuiPainter.AlignCenterX)
			{
				num5 -= num / 2f;
			}
			if ((w & GuiPainter.AlignCenterY) == GuiPainter.AlignCenterY)
			{
				num6 -= num2 / 2f;
			}
			if ((w & GuiPainter.AlignRight) == GuiPainter.AlignRight)
			{
				num5 -= num;
			}
			if ((w & GuiPainter.AlignBottom) == GuiPainter.AlignBottom)
			{
				num6 -= num2;
			}
			r += num5;
			s += num6;
			float num10 = 0f;
			float num11 = 0f;
			float num12 = 0f;
			float num13 = 0f;
			if (this.clipEnabled)
			{
				num10 = (float)this.ClipX;
				num11 = (float)this.ClipY;
				num12 = (float)this.ClipWidth;
				num13 = (float)this.ClipHeight;
				if (this.offsetEnabled)
				{
					num10 += this.clipOffsetX;
					num11 += this.clipOffsetY;
				}
				Rect rect = new Rect(r, s, (float)i, (float)j);
				Rect rect2 = new Rect(num10, num11, num12, num13);
				Rect rect3 = this.IntersectRects(rect, rect2);
				if (rect3.width <= 0f || rect3.height <= 0f)
				{
					return;
				}
				num = rect3.width;
				num2 = rect3.height;
				num3 = rect3.x - rect.x;
				num4 = rect3.y - rect.y;
			}
			float num14 = 0f;
			float num15 = 0f;
			bool flag = k == 2;
			if (flag)
			{
				num14 += num;
				num7 = -1f;
				if (this.clipEnabled)
				{
					bool flag2 = num10 > r;
					if (flag2)
					{
						num8 = -num3;
					}
					else
					{
						bool flag3 = num10 + num12 < r + (float)i;
						if (flag3)
						{
							num8 = -(num10 + num12 - r - (float)i);
						}
					}
				}
			}
			else
			{
				bool flag4 = k == 1;
				if (flag4)
				{
					num9 = -1;
					num15 += num2;
				}
				else
				{
					bool flag5 = k == 3;
					if (flag5)
					{
						num9 = -1;
						num15 += num2;
						num7 = -1f;
						num14 += num;
					}
				}
			}
			int num16 = 0;
			int num17 = 0;
			bool flag6 = k == 5 || k == 6 || k == 4 || k == 7;
			if (flag6)
			{
				this.savedMatrix = GUI.matrix;
				this.ElementSize = new Vector2((float)i, (float)j);
				this.BaseOffset = new Vector2(r, s);
				this.UpdateAnchor(3);
				bool flag7 = k == 6;
				if (flag7)
				{
					this.UpdateAnchor(3);
				}
				else
				{
					bool flag8 = k == 5;
					if (flag8)
					{
						this.ElementSize = new Vector2((float)i, (float)j);
						this.UpdateAnchor(3);
					}
				}
				bool flag9 = k == 5;
				if (flag9)
				{
					GUIUtility.RotateAroundPivot(90f, this.pivot);
				}
				else
				{
					bool flag10 = k == 6;
					if (flag10)
					{
						GUIUtility.RotateAroundPivot(270f, this.pivot);
					}
					else
					{
						bool flag11 = k == 4;
						if (flag11)
						{
							GUIUtility.RotateAroundPivot(270f, this.pivot);
							num14 += num;
							num7 = -1f;
							if (this.clipEnabled)
							{
								bool flag12 = num10 > r;
								if (flag12)
								{
									num8 = -num3;
								}
								else
								{
									bool flag13 = num10 + num12 < r + (float)i;
									if (flag13)
									{
										num8 = -(num10 + num12 - r - (float)i);
									}
								}
							}
						}
						else
						{
							bool flag14 = k == 7;
							if (flag14)
							{
								GUIUtility.RotateAroundPivot(270f, this.pivot);
								num9 = -1;
								num15 += num2;
							}
						}
					}
				}
			}
			Graphics.DrawTexture(new Rect(r + num3 + num14 + (float)num16, s + num4 + num15 + (float)num17, num * num7, num2 * (float)num9), a.Texture, new Rect((float)(b + num3 + num8) / a.Texture.width, (float)(a.Texture.height - num2 - (float)(g + num4)) / a.Texture.height, num / a.Texture.width, num2 / a.Texture.height), 0, 0, 0, 0);
			bool flag15 = k == 5 || k == 6 || k == 4 || k == 7;
			if (flag15)
			{
				GUI.matrix = this.savedMatrix;
			}
		}

		/// <summary>
		/// Draws a source region (b, g, i, j), in texels measured from the top, at 1:1 size with
		/// its top-left corner at (r, s). The steps run in order: offset, alignment, clipping by
		/// rectangle intersection, mirroring through negative sizes, then an optional rotation of
		/// GUI.matrix around the element's centre. Graphics.DrawTexture then renders the cropped UV
		/// rectangle.
		/// </summary>
		public void DrawImageRotated(TextureImage a, float b, float g, float i, float j, int k, float r, float s, int w, int x = 0)
		{
			if (a == null)
			{
				return;
			}
			if (this.offsetEnabled)
			{
				r += this.offsetX;
				s += this.offsetY;
			}
			// num and num2 are the drawn size. num3 and num4 are the amounts cut off at the left
			// and top; num7 and num9 are the mirror signs; num8 is a source-x correction used when
			// a mirrored image is clipped.
			float num = i;
			float num2 = j;
			float num3 = 0f;
			float num4 = 0f;
			float num5 = 0f;
			float num6 = 0f;
			float num7 = 1f;
			float num8 = 0f;
			int num9 = 1;
			// Both CenterX and Right shift left, so setting both shifts by 1.5 widths. A 32x16
			// region at (100, 100) with CenterX|CenterY drawn gets its top-left at (84, 92).
			if ((w & GuiPainter.AlignCenterX) == GuiPainter.AlignCenterX)
			{
				num5 -= num / 2f;
			}
			if ((w & GuiPainter.AlignCenterY) == GuiPainter.AlignCenterY)
			{
				num6 -= num2 / 2f;
			}
			if ((w & GuiPainter.AlignRight) == GuiPainter.AlignRight)
			{
				num5 -= num;
			}
			if ((w & GuiPainter.AlignBottom) == GuiPainter.AlignBottom)
			{
				num6 -= num2;
			}
			r += num5;
			s += num6;
			float num10 = 0f;
			float num11 = 0f;
			float num12 = 0f;
			float num13 = 0f;
			// Clipping shrinks the drawn size to the intersection, and the amounts cut from the
			// left and top also move the source start. An image at x = 90, 40 wide, with a clip
			// starting at 100, gives a visible part at 100 that is 30 wide, with num3 = 10. An
			// empty intersection returns before drawing.
			if (this.clipEnabled)
			{
				num10 = (float)this.ClipX;
				num11 = (float)this.ClipY;
				num12 = (float)this.ClipWidth;
				num13 = (float)this.ClipHeight;
				if (this.offsetEnabled)
				{
					num10 += this.clipOffsetX;
					num11 += this.clipOffsetY;
				}
				Rect rect = new Rect(r, s, i, j);
				Rect rect2 = new Rect(num10, num11, num12, num13);
				Rect rect3 = this.IntersectRects(rect, rect2);
				if (rect3.width <= 0f || rect3.height <= 0f)
				{
					return;
				}
				num = rect3.width;
				num2 = rect3.height;
				num3 = rect3.x - rect.x;
				num4 = rect3.y - rect.y;
			}
			float num14 = 0f;
			float num15 = 0f;
			// A negative width with x moved right by the width draws the region mirrored inside
			// the same box. After clipping, the visible strip maps to the opposite end of the
			// source. With x 90 and width 40, a clip starting at 100 gives num8 = −10, so the
			// source starts at b; a clip ending at 120 gives num8 = 10, so the source starts at b
			// + 10.
			bool flag = k == 2;
			if (flag)
			{
				num14 += num;
				num7 = -1f;
				if (this.clipEnabled)
				{
					bool flag2 = num10 > r;
					if (flag2)
					{
						num8 = -num3;
					}
					else
					{
						bool flag3 = num10 + num12 < r + i;
						if (flag3)
						{
							num8 = -(num10 + num12 - r - i);
						}
					}
				}
			}
			else
			{
				// Vertical mirroring works the same way with height: a negative height, with y
				// moved down by the height.
				bool flag4 = k == 1;
				if (flag4)
				{
					num9 = -1;
					num15 += num2;
				}
				else
				{
					bool flag5 = k == 3;
					if (flag5)
					{
						num9 = -1;
						num15 += num2;
						num7 = -1f;
						num14 += num;
					}
				}
			}
			int num16 = 0;
			int num17 = 0;

			// k = 0 also takes this path so that the caller's angle x can rotate the image; with x
			// = 0 the matrix is rotated by zero and then restored.
			bool flag6 = k == 5 || k == 6 || k == 4 || k == 7 || k == 0 ;
			if (flag6)
			{
				this.savedMatrix = GUI.matrix;
				// The pivot is worked out from position and size multiplied by ScreenScaler.Scale.
				// The −1 on the height moves the pivot up by half a unit.
				this.ElementSize = new Vector2((float)i * ScreenScaler.Scale, (float)j * ScreenScaler.Scale - 1f);
				this.BaseOffset = new Vector2(r * ScreenScaler.Scale, s * ScreenScaler.Scale);
				this.UpdateAnchor(3);

				bool flag7 = k == 5;
				if (flag7)
				{
					GUIUtility.RotateAroundPivot(90f, this.pivot);
				}
				else
				{
					bool flag8 = k == 6;
					if (flag8)
					{
						GUIUtility.RotateAroundPivot(270f, this.pivot);
					}
					else
					{
						bool flag9 = k == 4;
						if (flag9)
						{
							GUIUtility.RotateAroundPivot(270f, this.pivot);
							num14 += num;
							num7 = -1f;
							if (this.clipEnabled)
							{
								bool flag10 = num10 > r;
								if (flag10)
								{
									num8 = -num3;
								}
								else
								{
									bool flag11 = num10 + num12 < r + i;
									if (flag11)
									{
										num8 = -(num10 + num12 - r - i);
									}
								}
							}
						}
						else
						{
							bool flag12 = k == 7;
							if (flag12)
							{
								GUIUtility.RotateAroundPivot(270f, this.pivot);
								num9 = -1;
								num15 += num2;
							}
							else
							{
								if (k == 0)
								{
									// Rotates by the caller's angle x in degrees.
									GUIUtility.RotateAroundPivot(x, this.pivot);
								}
							}
						}
					}
				}
			}
			// The filter mode is set on the shared texture itself, so it persists for every later
			// user of that texture.
			a.Texture.filterMode = FilterMode.Bilinear;
			// The source rectangle is in normalised UVs with the origin at the bottom, so the
			// top-based row g is flipped. For a texture 256 tall with g = 0 and a region 32 high,
			// v = 224/256 = 0.875 and the height is 0.125, which selects the top 32 rows.
			Graphics.DrawTexture(new Rect(r + num3 + num14 + (float)num16, s + num4 + num15 + (float)num17, num * num7, num2 * (float)num9), a.Texture, 
	         new Rect((float)(b + num3 + num8) / a.Texture.width, (float)(a.Texture.height - num2 - (float)(g + num4)) / a.Texture.height, (float)num / a.Texture.width, (float)num2 / a.Texture.height), 0, 0, 0, 0);
			//---------
			bool flag15 = k == 5 || k == 6 || k == 4 || k == 7 || k == 0;
			if (flag15)
			{
				GUI.matrix = this.savedMatrix;
			}
			// Only when GameBootstrap.IsMuted is set, each call also adds a new Image object under
			// the main canvas. Its sprite covers the whole texture, and its position is the drawn
			// one shifted by the screen width and view height.
			if (GameBootstrap.IsMuted)
			{
				//游戏物体节点 
				GameObject myobject = new GameObject();
				myobject.name = StringResources.GetString26();
				RectTransform scripttingTrasform = myobject.AddComponent<RectTransform>();

				myobject.transform.SetParent(Main.MainBehaviour.rCanvas.transform);
				Image imagescritp = myobject.AddComponent<Image>();

				imagescritp.sprite = Sprite.Create(a.Texture, new Rect(0f, 0f, a.Texture.width, a.Texture.height), new Vector2(0.5f, 0.5f));
				myobject.transform.localPosition = new Vector3(r + num3 + num14 + (float)num16 - GameScreen.ScreenWidth, s + num4 + num15 + (float)num17 - GameScreen.ViewHeight);
				scripttingTrasform.sizeDelta = new Vector2(num * num7, num2 * (float)num9);
				scripttingTrasform.localScale = Vector3.one;
				scripttingTrasform.pivot = Vector2.zero;

			}
		}

		public void DrawImageTinted(TextureImage a, float b, float g, int i, int j, int k, float r, float s, int w)
		{
			GUI.color = this.IntToColor(807956);
			r *= Scale;
			s *= Scale;
			b *= Scale;
			g *= Scale;
			i *= Scale;
			j *= Scale;
		}

		/// <summary>
		/// Draws the full texture at its own size without clipping. The offset is added
		/// unconditionally; that matches the guarded paths because the offset is zero whenever it
		/// is disabled.
		/// </summary>
		public void DrawImage(TextureImage a, float b, float g)
		{
			b *= Scale;
			g *= Scale;
			GUI.DrawTexture(new Rect(b + this.offsetX, g + this.offsetY, (float)a.GetWidth(), (float)a.GetHeight()), a.Texture);
		}

		/*
a - 图片
b, g - 坐标 X, Y
i -	对齐方式(锚点)
         */
		public void DrawImageAt(TextureImage a, float b, float g, int i)
		{
			// Draws the whole tile with alignment i and no transform.
			if (a == null)
			{
				return;
			}
			this.DrawImageScaled(a, 0f, 0f, (float)TextureWidth(a), (float)TextureHeight(a), 0, b, g, i, 0);
		}

		//j - 旋转角度
		public void DrawImageAtFlags(TextureImage a, float b, float g, int i, int j = 0)
		{
			// j is the rotation angle, applied through the k = 0 path.
			if (a == null)
			{
				return;
			}
			this.DrawImageScaled(a, 0f, 0f, (float)TextureWidth(a), (float)TextureHeight(a), 0, b, g, i, j);
		}

		/// <summary>
		/// Note the argument order: i is the transform code and j is the alignment.
		/// </summary>
		public void DrawImageAtRotated(TextureImage a, float b, float g, int i, int j)
		{
			if (a == null)
			{
				return;
			}
			//----坐标x,坐标y,变换,对齐方式
			this.DrawImageScaled(a, 0f, 0f, (float)TextureWidth(a), (float)TextureHeight(a), i, b, g, j, 0);
		}

		public void DrawImageTopLeft(TextureImage a, int b, int g)
		{
			if (a == null)
			{
				return;
			}

			// AlignLeft|AlignTop (20) causes no shift, so (b, g) is the top-left corner.
			this.DrawImageAligned(a, 0, 0, TextureWidth(a), TextureHeight(a), 0, b, g, AlignLeft | AlignTop);
		}

		//-----------
		public void DrawOutlineInt(int a, int b, int g, int i, int j, int k)
		{

			// The last two arguments are ignored.
			this.DrawOutline((float)a, (float)b, (float)g, (float)i);
		}

	public void DrawSolidRectInt(int a, int b, int g, int i, int j, int k)
	{
			this.DrawSolidRect((float)a, (float)b, (float)g, (float)i);
		}

		//=====================================
		public void ResetState()
		{
			// Only clip and offset are reset; colour, Scale and the stored clip values are kept,
			// but are unused while the clip is off.
			this.clipEnabled = false;
			this.offsetEnabled = false;
			this.offsetX = 0f;
			this.offsetY = 0f;
		}
		//==================================================
		public Rect IntersectRects(Rect a, Rect b)
		{
			//---
			float x = a.x;
			float y = a.y;
			float x2 = b.x;
			float y2 = b.y;
			//------
			float num5 = x;
			num5 += a.width;
			float num6 = y;
			num6 += a.height;
			float num7 = x2;
			num7 += b.width;
			float num8 = y2;
			num8 += b.height;
			//求交集
			if (x < x2)
			{
				x = x2;
			}
			if (y < y2)
			{
				y = y2;
			}
			if (num5 > num7)
			{
				num5 = num7;
			}
			if (num6 > num8)
			{
				num6 = num8;
			}
			num5 -= x;
			num6 -= y;

			// Negative sizes are floored at −30000 before the int cast.
			if (num5 < -30000f)
			{
				num5 = -30000f;
			}
			if (num6 < -30000f)
			{
				num6 = -30000f;
			}
			// Truncation to int means an overlap narrower than one pixel, such as 0.6, counts as
			// empty.
			return new Rect(x, y, (float)((int)num5), (float)((int)num6));
		}

		//==================================================
		//k - 0 正常, 其他水平翻转
		public void DrawTextureFlippedInt(TextureImage a, int b, int g, int i, int j, int k)
		{

			// Stretches the whole texture to i×j. A nonzero k negates the width to mirror the
			// image; unlike DrawImageRotated, x is not shifted by the width.
			b *= Scale;
			g *= Scale;
			i *= Scale;
			j *= Scale;

			//判断偏移
			if (this.offsetEnabled)
			{
				// In this int overload the offsets are truncated to whole pixels.
				b += (int)this.offsetX;
				g += (int)this.offsetY;
			}
			float num = 0f;
			float num2 = 0f;
			float num3 = 0f;
			float num4 = 0f;
			if (this.clipEnabled)
			{
				num = (float)this.ClipX;
				num2 = (float)this.ClipY;
				num3 = (float)this.ClipWidth;
				num4 = (float)this.ClipHeight;
				if (this.offsetEnabled)
				{
					num += this.clipOffsetX;
					num2 += this.clipOffsetY;
				}
			}
			//開始遮罩
			if (this.clipEnabled)
			{
				GUI.BeginGroup(new Rect(num, num2, num3, num4));
			}
			// With a null image the group is still opened and closed, so the GUI group stack stays
			// balanced.
			if (a != null)
			{
				GUI.DrawTexture(new Rect((float)(b - num), (float)(g - num2), (float)((k == 0) ? i : (-i)), (float)j), a.Texture);
			}
			//结束遮罩
			if (this.clipEnabled)
			{
				GUI.EndGroup();
			}
		}


		public void DrawTextureFlipped(TextureImage a, float b, float g, float i, float j, int k)
		{
			// Float version of DrawTextureFlippedInt, with no truncation of the offsets.
			b *= Scale;
			g *= Scale;
			i *= Scale;
			j *= Scale;

			//判断偏移
			if (this.offsetEnabled)
			{
				b += this.offsetX;
				g += this.offsetY;
			}
			float num = 0f;
			float num2 = 0f;
			float num3 = 0f;
			float num4 = 0f;
			if (this.clipEnabled)
			{
				num = (float)this.ClipX;
				num2 = (float)this.ClipY;
				num3 = (float)this.ClipWidth;
				num4 = (float)this.ClipHeight;
				if (this.offsetEnabled)
				{
					num += this.clipOffsetX;
					num2 += this.clipOffsetY;
				}
			}
			//开始遮罩
			if (this.clipEnabled)
			{
				GUI.BeginGroup(new Rect(num, num2, num3, num4));
			}
			if (a != null)
			{
				GUI.DrawTexture(new Rect(b - num, g - num2, (k == 0) ? i : (-i), j), a.Texture);
			}
			//结束遮罩
			if (this.clipEnabled)
			{
				GUI.EndGroup();
			}
		}

		//a,b,g,i,j - 图片对象，起始坐标X, Y 和 宽度，高度
		//r - 角度
		public void DrawTextureRotated(TextureImage a, float b, float g, float i, float j, int k, int r)
		{

			// Rotates by r degrees around the centre of the destination rectangle (after the
			// offset is added), draws inside the clip group, then restores the matrix. A nonzero k
			// mirrors the width.
			b *= Scale;
			g *= Scale;
			i *= Scale;
			j *= Scale;

			//判断偏移
			if (this.offsetEnabled)
			{
				b += this.offsetX;
				g += this.offsetY;
			}
			float num = 0f;
			float num2 = 0f;
			float num3 = 0f;
			float num4 = 0f;
			if (this.clipEnabled)
			{
				num = (float)this.ClipX;
				num2 = (float)this.ClipY;
				num3 = (float)this.ClipWidth;
				num4 = (float)this.ClipHeight;
				if (this.offsetEnabled)
				{
					num += this.clipOffsetX;
					num2 += this.clipOffsetY;
				}
			}
			//-----
			this.savedMatrix = GUI.matrix;
			// UpdateAnchor(3) turns this size and position into the centre pivot.
			this.ElementSize = new Vector2(i, j);
			this.BaseOffset = new Vector2(b, g);
			this.UpdateAnchor(3);
			if (k == 6)
			{
				this.UpdateAnchor(3);
			}
			else
			{
				if (k == 5)
				{

					this.ElementSize = new Vector2(i, j);
					this.UpdateAnchor(3);
				}
			}
			
			// The rotation is applied before BeginGroup, so the group's clip rectangle is rotated
			// as well.
			GUIUtility.RotateAroundPivot((float)r, this.pivot);
			//------
			if (this.clipEnabled)
			{
				GUI.BeginGroup(new Rect(num, num2, num3, num4));
			}
			if (a != null)
			{
				GUI.DrawTexture(new Rect(b - num, g - num2, (k == 0) ? i : (-i), j), a.Texture);

			}
			if (this.clipEnabled)
			{
				GUI.EndGroup();
			}
			// Restoring after EndGroup undoes the rotation for later draws.
			GUI.matrix = this.savedMatrix;
		}

		//a - 对象
		//b,g - X, Y
		public void DrawTextureSized(TextureImage a, int b, int g)
		{

			// Draws at the scaled position and tile size, without offset or clipping.
			b *= Scale;
			g *= Scale;

			if (a != null)
			{
				Graphics.DrawTexture(new Rect((float)b, (float)g, (float)a.TileWidth(), (float)a.TileHeight()), a.Texture);
			}
		}

		/// <summary>
		/// Sizes come from the tile dimensions, which the DrawImageAt family uses as the full
		/// source region.
		/// </summary>
		public static int TextureWidth(TextureImage a)
		{
			return a.TileWidth();
		}

		public static int TextureHeight(TextureImage a)
		{
			return a.TileHeight();
		}

		/// <summary>
		/// Only exact equality counts as transparent; any other colour with alpha 0 returns true.
		/// </summary>
		public static bool IsOpaqueColor(Color a)
		{
			//判断颜色清空或者为透明则返回false
			if (a == Color.clear || a == TransparentWhite)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns a new texture in which each non-transparent pixel is moved toward colour g by
		/// factor b: 0 keeps the pixel and 1 replaces it. A red value of 0.2 with a target of 0.6
		/// and b = 0.5 becomes 0.4. Alpha is kept. GetPixels needs a readable source texture.
		/// </summary>
		public static TextureImage BlendTexture(TextureImage a, float b, int g)
		{
			int i = g & 255;
			int j = (g >> 8) & 255;
			int by = (g >> 16) & 255;

			float k = (float)i / 256f;
			float r = (float)j / 256f;
			float s = (float)by / 256f;
			Color color = new Color(s, r, k);
			Color[] pixels = a.Texture.GetPixels();
			float num = (float)color.r;
			float num2 = (float)color.g;
			float num3 = (float)color.b;
			for (int ii = 0; ii < pixels.Length; ii++)
			{
				Color color2 = pixels[ii];
				if (GuiPainter.IsOpaqueColor(color2))
				{
					// Linear interpolation per channel; a b outside 0..1 extrapolates.
					float num4 = (num - color2.r) * b + color2.r;
					float num5 = (num2 - color2.g) * b + color2.g;
					float num6 = (num3 - color2.b) * b + color2.b;
					if (num4 > 255f)
					{
						num4 = 255f;
					}
					if (num4 < 0f)
					{
						num4 = 0f;
					}
					if (num5 > 255f)
					{
						num5 = 255f;
					}
					if (num5 < 0f)
					{
						num5 = 0f;
					}
					if (num6 < 0f)
					{
						num6 = 0f;
					}
					if (num6 > 255f)
					{
						num6 = 255f;
					}
					pixels[ii].r = num4;
					pixels[ii].g = num5;
					pixels[ii].b = num6;
				}
			}
			// SetPixels needs the array length to match, so the blank texture uses the source's
			// dimensions.
			TextureImage oi = TextureImage.CreateBlank(a.GetWidth(), a.GetHeight());
			oi.Texture.SetPixels(pixels);
			TextureImage.SetTextureDefaults(oi.Texture);
			oi.Texture.Apply();
			return oi;
		}





		/// <summary>
		/// Static twin of IntToColor.
		/// </summary>
		public static Color ColorFromInt(int a)
		{
			int j = a & 255;
			int k = (a >> 8) & 255;
			int l = (a >> 16) & 255;

			float k2 = (float)j / 256f;
			float j2 = (float)k / 256f;
			float r2 = (float)l / 256f;


			return new Color(r2, j2, k2);

		}

		/// <summary>
		/// The image argument is ignored. The current colour is replaced with black at half opacity
		/// and stays that way after the call.
		/// </summary>
		public void DrawTextureBox(TextureImage a, int b, int g, int i, int j)
		{
			this.SetColorWithAlpha(0, 0.5f);
			this.DrawSolidRect((float)(b * Scale), (float)(g * Scale), (float)(i * Scale), (float)(j * Scale));
		}

		/// <summary>
		/// Interpolates from packed colour b toward packed colour g by factor a, clamps each
		/// channel and repacks. Blending 0x000000 toward 0x0000FF at 0.5 gives blue 255/256·255·0.5
		/// ≈ 127, which is 0x00007F.
		/// </summary>
		public static int BlendColors(float a, int b, int g)
		{



			Color x = ColorFromInt(g);
			float i = ((float)x.r) * 255;
			float j = ((float)x.g) * 255;
			float y = ((float)x.b) * 255;

			Color k = ColorFromInt(b);
			float r = (i - k.r * 255) * a + k.r * 255;
			float s = (j - k.g * 255) * a + k.g * 255;
			float w = (y - k.b * 255) * a + k.b * 255;

            if (r > 255f)
                r = 255f;
            if (r < 0f)
			{
				r = 0f;
            }
            if (s > 255f)
				s = 255f;
			if (s < 0f)
				s = 0f;
			if (w < 0f)
				w = 0f;
			if (w > 255f)
				w = 255f;
			// Each channel is truncated to int and masked to a single byte before packing.
			return (((int)r & 255) << 16) | (((int)s & 255) << 8) | ((int)w & 255);
		}

		/// <summary>
		/// Multiplies by 255 and truncates, so Color(1, 0.5, 0) gives 0xFF7F00; alpha is dropped.
		/// </summary>
		public static int ColorToInt(Color a)
		{

			float i = ((float)a.r) * 255;
			float b = ((float)a.b) * 255;
			float g = ((float)a.g) * 255;

			return (((int)(i) & 255) << 16) |
				   (((int)(g) & 255) << 8) |
				  (((int)(b) & 255));
		}

		public static int TextureOffsetX(TextureImage a)
		{
			return a.Width;
		}

		public static int TextureOffsetY(TextureImage a)
		{
			return a.Height;
		}

		public void DrawSolidRectPacked(int a, int b, int g, int i, int j, int k)
		{
			this.DrawSolidRect((float)(a * Scale), (float)(b * Scale), (float)(g * Scale), (float)(i * Scale));
		}

		

		/// <summary>
		/// Unity's overloaded bool test also treats a destroyed material as missing, so the
		/// material is rebuilt in that case. HideAndDontSave keeps it out of the hierarchy and out
		/// of saved scenes.
		/// </summary>
		public void EnsureMaterial()
		{
			if (!this.lineMaterial)
			{
				this.lineMaterial = new Material(StringResources.GetString27());
				this.lineMaterial.hideFlags = HideFlags.HideAndDontSave;
				this.lineMaterial.shader.hideFlags = HideFlags.HideAndDontSave;
			}
		}

		/// <summary>
		/// Draws each ColorQuad in the list as a GL line segment in its own colour, then empties
		/// the list, so the list passed in is consumed.
		/// </summary>
		public void DrawPrimitives(ObjectList a)
		{

			this.lineMaterial.SetPass(0);
			GL.PushMatrix();
			GL.Begin(GL.LINES);
			for (int i = 0; i < a.GetCount(); i++)
			{
				ColorQuad quad = (ColorQuad)a.GetAt(i);
				// The avs, avu, avt and avv fields are passed in that order as red, green, blue
				// and alpha.
				GL.Color(new Color(quad.avs, quad.avu, quad.avt, quad.avv));
				float num = (float)quad.avo * Scale;
				float num2 = (float)quad.avq * Scale;
				float num3 = (float)quad.avp * Scale;
				float num4 = (float)quad.avr * Scale;
				if (this.offsetEnabled)
				{
					num += this.offsetX;
					num2 += this.offsetY;
					num3 += this.offsetX;
					num4 += this.offsetY;
				}
				// Lines are thickened to Scale by redrawing shifted copies. With Scale 2, pass 0
				// draws the line once and pass 1 adds copies shifted by (+1, +1), (+1, 0) and (0,
				// +1).
				for (int j = 0; j < Scale; j++)
				{
					GL.Vertex(new Vector2(num + (float)j, num2 + (float)j));
					GL.Vertex(new Vector2(num3 + (float)j, num4 + (float)j));
					if (j > 0)
					{
						GL.Vertex(new Vector2(num + (float)j, num2));
						GL.Vertex(new Vector2(num3 + (float)j, num4));
						GL.Vertex(new Vector2(num, num2 + (float)j));
						GL.Vertex(new Vector2(num3, num4 + (float)j));
					}
				}
			}
			GL.End();
			GL.PopMatrix();
			a.Clear();
		}

		//k - 线条数量

		public void BuildPrimitiveList(GuiPainter a, int b, int g, int i, int j, int k, int r)
		{
			// Builds k quads whose third and fourth arguments grow by one with each index; when k
			// is 0 or less the list is empty.
			ObjectList list = new ObjectList();
			for (int ii = 0; ii < k; ii++)
			{
				list.Add(new ColorQuad(b, g, i + ii, j + ii, r));
			}
			// Draws with painter a, not this one, so a's material and offset apply, and a must
			// already have run EnsureMaterial.
			a.DrawPrimitives(list);
		}



	}
}
