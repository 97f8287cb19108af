// Stand-in for the Unity engine (UnityEngine): textures, sprites, materials and the immediate-mode GUI.
// Nothing is rendered: textures keep their pixels in memory; during a Repaint the GUI/Graphics draw calls are recorded
// (each label's text and place on the screen, each image's texture) so the host can print what a frame shows.
using System;

namespace UnityEngine
{
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
    public enum TextureFormat { ARGB32 = 5, RGB24 = 3, RGBA32 = 4 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode;
        public TextureWrapMode wrapMode;
        public int anisoLevel;
        public float mipMapBias;
    }

    public class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            format = textureFormat;
            Resize(width, height);
        }

        public TextureFormat format { get; private set; }

        internal void Resize(int w, int h)
        {
            width = w;
            height = h;
            pixels = new Color[w * h];
        }

        public Color GetPixel(int x, int y)
        {
            if (width == 0 || height == 0) return Color.clear;
            x = Math.Clamp(x, 0, width - 1);
            y = Math.Clamp(y, 0, height - 1);
            return pixels[y * width + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color;
        }

        public Color GetPixelBilinear(float u, float v)
        {
            float fx = u * width - 0.5f, fy = v * height - 0.5f;
            int x0 = (int)Math.Floor(fx), y0 = (int)Math.Floor(fy);
            float tx = fx - x0, ty = fy - y0;
            Color a = GetPixel(x0, y0), b = GetPixel(x0 + 1, y0), c = GetPixel(x0, y0 + 1), d = GetPixel(x0 + 1, y0 + 1);
            Color Lerp(Color p, Color q, float t) => new Color(p.r + (q.r - p.r) * t, p.g + (q.g - p.g) * t, p.b + (q.b - p.b) * t, p.a + (q.a - p.a) * t);
            return Lerp(Lerp(a, b, tx), Lerp(c, d, tx), ty);
        }

        public Color[] GetPixels() => (Color[])pixels.Clone();
        public Color[] GetPixels(int miplevel) => GetPixels();

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var block = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    block[j * blockWidth + i] = GetPixel(x + i, y + j);
            return block;
        }

        public void SetPixels(Color[] colors)
        {
            Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length));
        }

        public void SetPixels(Color[] colors, int miplevel) { SetPixels(colors); }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    SetPixel(x + i, y + j, colors[j * blockWidth + i]);
        }

        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
    }

    public static class ImageConversion
    {
        /// <summary>Reads the size from a PNG header; the pixels stay blank (nothing is decoded or drawn).</summary>
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            if (data == null || data.Length < 24 || data[0] != 0x89 || data[1] != (byte)'P') return false;
            int w = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            int h = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            tex.Resize(w, h);
            return true;
        }
    }

    public class Shader : Object
    {
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Shader shader;
        public Material(string contents) { shader = new Shader { name = contents }; }
        public Material(Shader shader) { this.shader = shader; }
        public bool SetPass(int pass) => true;
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect };
    }

    public enum FontStyle { Normal = 0, Bold = 1 }
    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5 }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public int fontSize;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public bool wordWrap;
        public bool richText;
        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            normal.textColor = other.normal.textColor;
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            alignment = other.alignment;
            wordWrap = other.wordWrap;
            richText = other.richText;
        }
    }

    public static class GUI
    {
        public static Matrix4x4 matrix = Matrix4x4.identity;
        public static Color color = Color.white;

        public static void Label(Rect position, string text, GUIStyle style) { Host.PlayerLoop.RecordLabel(position, text); }
        public static void Label(Rect position, string text) { Host.PlayerLoop.RecordLabel(position, text); }
        public static void DrawTexture(Rect position, Texture image) { Host.PlayerLoop.RecordImage(image); }
        public static void BeginGroup(Rect position) { Host.PlayerLoop.BeginGroup(position); }
        public static void EndGroup() { Host.PlayerLoop.EndGroup(); }
    }

    public static class GUIUtility
    {
        public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint)
        {
            Matrix4x4 m = Matrix4x4.TRS(new Vector3(pivotPoint.x, pivotPoint.y), Quaternion.identity, new Vector3(scale.x, scale.y, 1f));
            Matrix4x4 back = Matrix4x4.TRS(new Vector3(-pivotPoint.x, -pivotPoint.y), Quaternion.identity, Vector3.one);
            GUI.matrix = m * back * GUI.matrix;
        }

        public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
        {
            float rad = angle * Mathf.PI / 180f;
            var q = new Quaternion(0f, 0f, (float)Math.Sin(rad / 2), (float)Math.Cos(rad / 2));
            Matrix4x4 m = Matrix4x4.TRS(new Vector3(pivotPoint.x, pivotPoint.y), q, Vector3.one);
            Matrix4x4 back = Matrix4x4.TRS(new Vector3(-pivotPoint.x, -pivotPoint.y), Quaternion.identity, Vector3.one);
            GUI.matrix = m * back * GUI.matrix;
        }
    }

    public static class Graphics
    {
        public static void DrawTexture(Rect screenRect, Texture texture) { Host.PlayerLoop.RecordImage(texture); }
        public static void DrawTexture(Rect screenRect, Texture texture, Rect sourceRect, int leftBorder, int rightBorder, int topBorder, int bottomBorder) { Host.PlayerLoop.RecordImage(texture); }
    }

    public static class GL
    {
        public const int LINES = 1;
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Color(Color c) { }
        public static void Vertex(Vector3 v) { }
    }

    public class Canvas : Behaviour { }
}

namespace UnityEngine.UI
{
    public class Graphic : UnityEngine.Behaviour
    {
        public UnityEngine.Color color = UnityEngine.Color.white;
    }

    public class Text : Graphic
    {
        public string text;
    }

    public class Image : Graphic
    {
        public UnityEngine.Sprite sprite;
    }
}
