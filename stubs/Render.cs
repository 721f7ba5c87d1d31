// Stand-in for Unity's rendering side (Renderer, Material, Texture2D, Sprite, Font, Light, LightmapSettings,
// RenderSettings, QualitySettings, Screen): nothing is drawn; each keeps the values set on it.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material instanced;

		public bool enabled { get; set; } = true;

		// The renderer's own material, made on first use as Unity makes its instance; a blank one, as there is no art.
		public Material material { get { return instanced ?? (instanced = new Material()); } }
	}

	public class MeshRenderer : Renderer { }

	public class Material : Object
	{
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

		public Color color { get; set; } = Color.white;

		public void SetFloat(string name, float value) { floats[name] = value; }
		public float GetFloat(string name) { float value; floats.TryGetValue(name, out value); return value; }
		public void SetTexture(string name, Texture value) { textures[name] = value; }
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		Color[] pixels = new Color[0];

		internal Texture2D() { }

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
		}

		// Row by row from the bottom row, as Unity orders them; always a copy.
		public Color[] GetPixels() { return (Color[])pixels.Clone(); }

		public void SetPixels(Color[] colors) { pixels = (Color[])colors.Clone(); }

		// Compression changes only the GPU format; the pixels are kept.
		public void Compress(bool highQuality) { }

		// Uploads to the GPU in Unity; there is none here.
		public void Apply() { }

		// A PNG (8-bit RGBA, no interlace) of the pixels, top row first.
		public byte[] EncodeToPNG()
		{
			var raw = new MemoryStream();
			for (int y = height - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < width; x++)
				{
					Color c = pixels[y * width + x];
					raw.WriteByte(ToByte(c.r));
					raw.WriteByte(ToByte(c.g));
					raw.WriteByte(ToByte(c.b));
					raw.WriteByte(ToByte(c.a));
				}
			}
			var zipped = new MemoryStream();
			using (var zlib = new ZLibStream(zipped, CompressionLevel.Optimal, true))
				raw.WriteTo(zlib);

			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			var header = new byte[13];
			WriteBigEndian(header, 0, (uint)width);
			WriteBigEndian(header, 4, (uint)height);
			header[8] = 8;
			header[9] = 6;
			WriteChunk(png, "IHDR", header);
			WriteChunk(png, "IDAT", zipped.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static byte ToByte(float value) { return (byte)Mathf.RoundToInt(Mathf.Clamp01(value) * 255f); }

		static void WriteBigEndian(byte[] buffer, int offset, uint value)
		{
			buffer[offset] = (byte)(value >> 24);
			buffer[offset + 1] = (byte)(value >> 16);
			buffer[offset + 2] = (byte)(value >> 8);
			buffer[offset + 3] = (byte)value;
		}

		static void WriteChunk(Stream png, string type, byte[] data)
		{
			var chunk = new byte[8 + data.Length];
			WriteBigEndian(chunk, 0, (uint)data.Length);
			for (int i = 0; i < 4; i++)
				chunk[4 + i] = (byte)type[i];
			Array.Copy(data, 0, chunk, 8, data.Length);
			var crc = new byte[4];
			WriteBigEndian(crc, 0, Crc32.Compute(chunk, 4, chunk.Length - 4));
			png.Write(chunk, 0, chunk.Length);
			png.Write(crc, 0, 4);
		}
	}

	// CRC-32 (IEEE), as PNG chunks and Animator.StringToHash use it.
	static class Crc32
	{
		static readonly uint[] table = MakeTable();

		static uint[] MakeTable()
		{
			var t = new uint[256];
			for (uint n = 0; n < 256; n++)
			{
				uint c = n;
				for (int k = 0; k < 8; k++)
					c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
				t[n] = c;
			}
			return t;
		}

		public static uint Compute(byte[] data, int offset, int count)
		{
			uint c = 0xFFFFFFFFu;
			for (int i = offset; i < offset + count; i++)
				c = table[(c ^ data[i]) & 0xFF] ^ (c >> 8);
			return c ^ 0xFFFFFFFFu;
		}
	}

	public class Sprite : Object { }

	public class Font : Object { }

	public class Light : Behaviour { }

	public class LightmapData
	{
		public Texture2D lightmapFar { get; set; }
	}

	public static class LightmapSettings
	{
		public static LightmapData[] lightmaps { get; set; } = new LightmapData[0];
	}

	public static class RenderSettings
	{
		public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
		public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);
		public static float fogStartDistance { get; set; } = 0f;
		public static float fogEndDistance { get; set; } = 300f;
		public static Material skybox { get; set; }
	}

	public static class QualitySettings
	{
		public static float lodBias { get; set; } = 1f;
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1280;
		public static int height { get; private set; } = 720;

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
		}
	}
}
