// Stand-in for the Unity engine's rendering types (Shader, Material, Renderer, TextMesh, textures, Sprite, Canvas, Graphics): state only, nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>
        /// Unity returns null for a shader name it cannot find; this stub always returns a new
        /// Shader bearing that name.
        /// </summary>
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }
    }

    public class Material : Object
    {
        public Shader shader;
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "Material";
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
        }

        public void SetColor(string propertyName, Color value)
        {
            colors[propertyName] = value;
        }

        public Color GetColor(string propertyName)
        {
            Color c;
            return colors.TryGetValue(propertyName, out c) ? c : Color.white;
        }

        /// <summary>
        /// The value is ignored in this stub, while Unity stores it on the material for its shader
        /// to use.
        /// </summary>
        public void SetFloat(string propertyName, float value)
        {
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] sharedMaterials = new Material[1];
        [NonSerialized] private bool[] owned;

        public Material sharedMaterial
        {
            get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; }
            set
            {
                if (sharedMaterials.Length == 0)
                {
                    sharedMaterials = new Material[1];
                }
                sharedMaterials[0] = value;
                owned = null;
            }
        }

        /// <summary>This renderer's own copy of its first material (made on first access).</summary>
        public Material material
        {
            get
            {
                if (sharedMaterials.Length == 0)
                {
                    sharedMaterials = new Material[1];
                }
                return Own(0);
            }
            set
            {
                sharedMaterial = value;
                owned = new bool[sharedMaterials.Length];
                owned[0] = true;
            }
        }

        public Material[] materials
        {
            get
            {
                Material[] result = new Material[sharedMaterials.Length];
                for (int i = 0; i < result.Length; i++)
                {
                    result[i] = Own(i);
                }
                return result;
            }
            set
            {
                sharedMaterials = (Material[])value.Clone();
                owned = new bool[sharedMaterials.Length];
                for (int i = 0; i < owned.Length; i++)
                {
                    owned[i] = true;
                }
            }
        }

        private Material Own(int index)
        {
            if (owned == null || owned.Length != sharedMaterials.Length)
            {
                owned = new bool[sharedMaterials.Length];
            }
            if (!owned[index])
            {
                Material source = sharedMaterials[index];
                sharedMaterials[index] = source != null ? new Material(source) : new Material((Shader)null);
                owned[index] = true;
            }
            return sharedMaterials[index];
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class TextMesh : Component
    {
        public string text = "";
    }

    public class Canvas : Behaviour
    {
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class RenderTexture : Texture
    {
    }

    public class Texture2D : Texture
    {
        private readonly byte[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new byte[width * height * 4];
        }

        /// <summary>No frame buffer here: the read region is filled with a plain grey.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            int w = (int)source.width;
            int h = (int)source.height;
            for (int y = destY; y < destY + h && y < height; y++)
            {
                for (int x = destX; x < destX + w && x < width; x++)
                {
                    if (x < 0 || y < 0)
                    {
                        continue;
                    }
                    int i = (y * width + x) * 4;
                    pixels[i] = 128;
                    pixels[i + 1] = 128;
                    pixels[i + 2] = 128;
                    pixels[i + 3] = 255;
                }
            }
        }

        public void Apply()
        {
        }

        /// <summary>A real RGBA PNG (rows written top-down from the texture's top row).</summary>
        public byte[] EncodeToPNG()
        {
            MemoryStream raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                raw.Write(pixels, y * width * 4, width * 4);
            }
            MemoryStream compressed = new MemoryStream();
            using (ZLibStream z = new ZLibStream(compressed, CompressionLevel.Optimal, true))
            {
                raw.Position = 0;
                raw.CopyTo(z);
            }
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] header = new byte[13];
            WriteBigEndian(header, 0, (uint)width);
            WriteBigEndian(header, 4, (uint)height);
            header[8] = 8;
            header[9] = 6;
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", compressed.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void WriteChunk(Stream s, string type, byte[] data)
        {
            byte[] len = new byte[4];
            WriteBigEndian(len, 0, (uint)data.Length);
            s.Write(len, 0, 4);
            byte[] typeAndData = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++)
            {
                typeAndData[i] = (byte)type[i];
            }
            Buffer.BlockCopy(data, 0, typeAndData, 4, data.Length);
            s.Write(typeAndData, 0, typeAndData.Length);
            byte[] crc = new byte[4];
            WriteBigEndian(crc, 0, Crc32(typeAndData));
            s.Write(crc, 0, 4);
        }

        private static void WriteBigEndian(byte[] buffer, int offset, uint value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        private static uint Crc32(byte[] data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in data)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            }
            return ~crc;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        /// <summary>
        /// Unity keeps the rect and pivot on the sprite it makes; this stub ignores both and keeps
        /// only the texture.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture };
        }
    }

    /// <summary>
    /// Both Blit overloads do nothing here, so dest keeps its contents; Unity copies source into
    /// dest, through the material's shader in the second overload.
    /// </summary>
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest)
        {
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
        }
    }
}
