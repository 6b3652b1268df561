// Stand-in for UnityEngine.Texture2D (engine): a texture whose size comes from a PNG or JPEG header (no pixels are kept).
namespace UnityEngine
{
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
		}

		/// <summary>
		/// Takes the size of a PNG or JPEG image and returns true; other data gives false and, as in
		/// the engine, the small 8x8 "missing" image.
		/// </summary>
		public bool LoadImage(byte[] data)
		{
			int w, h;
			if (data != null && (ReadPngSize(data, out w, out h) || ReadJpegSize(data, out w, out h)))
			{
				width = w;
				height = h;
				return true;
			}
			width = 8;
			height = 8;
			return false;
		}

		private static bool ReadPngSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			byte[] sig = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
			if (d.Length < 24)
			{
				return false;
			}
			for (int i = 0; i < sig.Length; i++)
			{
				if (d[i] != sig[i])
				{
					return false;
				}
			}
			w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
			h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
			return w > 0 && h > 0;
		}

		private static bool ReadJpegSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8)
			{
				return false;
			}
			int p = 2;
			while (p + 9 < d.Length)
			{
				if (d[p] != 0xFF)
				{
					return false;
				}
				byte marker = d[p + 1];
				if (marker == 0xFF)
				{
					p++;
					continue;
				}
				int length = (d[p + 2] << 8) | d[p + 3];
				bool startOfFrame = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
				if (startOfFrame)
				{
					h = (d[p + 5] << 8) | d[p + 6];
					w = (d[p + 7] << 8) | d[p + 8];
					return w > 0 && h > 0;
				}
				p += 2 + length;
			}
			return false;
		}
	}
}
