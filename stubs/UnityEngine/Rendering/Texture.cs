// Stand-in for the Unity engine: textures. Texture2D holds its pixels and encodes real PNG and JPEG files;
// render textures hold their settings, and reading pixels from one reads blank pixels.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        ARGB4444 = 2,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        RGB565 = 7,
        BGRA32 = 14
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Depth = 1,
        ARGBHalf = 2,
        Default = 7,
        DefaultHDR = 9
    }

    public enum RenderTextureReadWrite
    {
        Default = 0,
        Linear = 1,
        sRGB = 2
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1
    }

    public class Texture : Object
    {
        internal int texWidth, texHeight;

        protected Texture()
        {
        }

        public virtual int width
        {
            get { return texWidth; }
            set { throw new NotSupportedException("Can't set the width of this texture."); }
        }

        public virtual int height
        {
            get { return texHeight; }
            set { throw new NotSupportedException("Can't set the height of this texture."); }
        }

        public TextureWrapMode wrapMode { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        Color[] pixels;
        TextureFormat textureFormat;

        Texture2D() : this(2, 2)
        {
        }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            texWidth = width;
            texHeight = height;
            textureFormat = format;
            pixels = new Color[width * height];
        }

        bool HasAlpha
        {
            get { return textureFormat != TextureFormat.RGB24 && textureFormat != TextureFormat.RGB565; }
        }

        Color Stored(Color c)
        {
            if (textureFormat == TextureFormat.Alpha8)
            {
                return new Color(0f, 0f, 0f, Byte(c.a));
            }
            return new Color(Byte(c.r), Byte(c.g), Byte(c.b), HasAlpha ? Byte(c.a) : 1f);
        }

        static float Byte(float v)
        {
            return (float)Math.Round(Mathf.Clamp01(v) * 255f) / 255f;
        }

        public Color[] GetPixels()
        {
            Color[] result = new Color[pixels.Length];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = Stored(pixels[i]);
            }
            return result;
        }

        /// <summary>Nothing is drawn, so the pixels read are blank (clear, or black where there is no alpha).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = Math.Max(destY, 0); y < Math.Min(destY + (int)source.height, texHeight); y++)
            {
                for (int x = Math.Max(destX, 0); x < Math.Min(destX + (int)source.width, texWidth); x++)
                {
                    pixels[y * texWidth + x] = Stored(Color.clear);
                }
            }
        }

        /// <summary>
        /// Empty here, unlike Unity, where Apply uploads the pixels to the GPU; this stub reads its
        /// pixel array directly, so GetPixels and encoding see every change without it.
        /// </summary>
        public void Apply()
        {
        }

        public byte[] EncodeToPNG()
        {
            return ImageEncoder.Png(GetPixels(), texWidth, texHeight, HasAlpha);
        }

        public byte[] EncodeToJPG()
        {
            return EncodeToJPG(75);
        }

        public byte[] EncodeToJPG(int quality)
        {
            return ImageEncoder.Jpeg(GetPixels(), texWidth, texHeight, quality);
        }
    }

    public class RenderTexture : Texture
    {
        static readonly List<RenderTexture> pool = new List<RenderTexture>();

        RenderTexture() : this(256, 256, 0)
        {
        }

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default)
        {
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            texWidth = width;
            texHeight = height;
            this.depth = depth;
            this.format = format;
        }

        /// <summary>The texture ReadPixels reads from; null is the screen.</summary>
        public static RenderTexture active { get; set; }

        public override int width
        {
            get { return texWidth; }
            set { texWidth = value; }
        }

        public override int height
        {
            get { return texHeight; }
            set { texHeight = value; }
        }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public int antiAliasing { get; set; } = 1;
        public bool useMipMap { get; set; }
        public bool generateMips { get; set; } = true;

        public bool Create()
        {
            return true;
        }

        public void Release()
        {
        }

        public void DiscardContents()
        {
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default, RenderTextureReadWrite readWrite = RenderTextureReadWrite.Default, int antiAliasing = 1)
        {
            // The readWrite argument is ignored when matching and creating, unlike Unity, where it
            // sets the texture's color space.
            RenderTexture rt = pool.Find(t => t && t.width == width && t.height == height && t.depth == depthBuffer && t.format == format && t.antiAliasing == antiAliasing);
            if (rt != null)
            {
                pool.Remove(rt);
                return rt;
            }
            rt = new RenderTexture(width, height, depthBuffer, format) { antiAliasing = antiAliasing, name = "TempBuffer" };
            rt.Create();
            return rt;
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp && !pool.Contains(temp))
            {
                pool.Add(temp);
            }
        }
    }
}
