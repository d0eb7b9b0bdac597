/*
 * Precomputes, for a brush image, one map per small movement offset (dx, dy) that tells a painter
 * which brush pixels can be skipped and how far to jump to the next pixel that must be painted. A
 * pixel counts as skippable when it is fully transparent, or when the brush pixel offset by (dx,
 * dy) is opaque and has the same colour, so the previous stamp has already covered it. Update
 * allocates the maps only when the pixel count or a radius changes, but it always recomputes their
 * contents.
 */
using UnityEngine;


namespace Beldero.Utils
{
	public class SkipmapCache
	{
		private int datasize;
		public uint[][] skipmaps;
		private int radiusX, radiusY;
		private int windowW, windowH;
		private int windowArea;

		public SkipmapCache(Pixmap<Color32> pixmap = null, int rX = -1, int rY = -1)
		{
			Update(pixmap, rX, rY);
		}
		
		/// <summary>
		/// Maps an offset to its slot in a row-major window. Offsets outside the radius fall back
		/// to the (0,0) slot. With radius 1, windowW is 3, so ID(0,0)=4 and ID(1,-1)=2.
		/// </summary>
		public int ID(int dx, int dy)
		{
			if (Mathf.Abs(dx) > radiusX || Mathf.Abs(dy) > radiusY) { dx = 0; dy = 0; }
			return dx + radiusX + (dy + radiusY) * windowW;
		}

		public uint[] this[int dx, int dy]
		{
			get
			{
				// Returns null until an Update with a non-null pixmap has allocated the maps.
				if (skipmaps == null) return null;
				return skipmaps[ID(dx, dy)];
			}
		}

		public void Update(Pixmap<Color32> pixmap, int rX = -1, int rY = -1)
		{
			if (pixmap == null) return;

			var pixels = pixmap.pixels;
			var datasize = pixmap.count;
			var w = pixmap.w;
			var h = pixmap.h;
			// A radius of -1 keeps the current radius. The radii start at 0, so the first Update
			// without radii builds only the single (0,0) map.
			var force_update = (skipmaps == null);
			force_update |= (datasize != this.datasize);
			force_update |= (rX >= 0 && rX != this.radiusX);
			force_update |= (rY >= 0 && rY != this.radiusY);

			if (force_update)
			{
				if (rX >= 0) this.radiusX = rX;
				if (rY >= 0) this.radiusY = rY;
				this.windowW = 1 + this.radiusX * 2;
				this.windowH = 1 + this.radiusY * 2;
				this.windowArea = this.windowW * this.windowH;
				this.datasize = datasize;

				// Existing arrays are reused when they are large enough, so a map can be longer
				// than the pixel count. Only the first datasize entries are meaningful.
				if (this.skipmaps == null || this.skipmaps.Length < windowArea) this.skipmaps = new uint[windowArea][];
				for (int a = 0; a < windowArea; a++)
				{
					var skipmap = this.skipmaps[a];
					if (skipmap == null || skipmap.Length < datasize) this.skipmaps[a] = new uint[datasize];
				}
			}

			var clear = (Color32)Color.clear;
			var nearest_x = new int[windowArea];
			// For each offset, this holds the packed x | (y << 16) coordinate of the nearest
			// painted pixel found so far, with -1 meaning none yet.
			for (int a = 0; a < windowArea; a++) nearest_x[a] = -1;

			// Scanning from the last pixel backwards means nearest_x always points to the next
			// painted pixel later in row-major order.
			for (int a = datasize - 1; a >= 0; a--)
			{
				var color = pixels[a];
				int x = a % w;
				int l = (a - x) / w;

				for (int dy = -radiusY; dy <= radiusY; dy++)
				{
					int y = l + dy;
					int offset_y = y * w;
					int dyID = radiusX + (dy + radiusY) * windowW;
					bool a_y = (y >= 0 && y < h);

					for (int dx = -radiusX; dx <= radiusX; dx++)
					{
						int ox = x + dx;
						bool a_x = (ox >= 0 && ox < w);
						int dxID = dx + dyID;

						var c2 = (a_x && a_y) ? pixels[ox + offset_y] : clear;

						bool shoud_skip = (color.a == 0);
						// At offset (0,0) only transparent pixels are skipped. At other offsets, a
						// pixel whose shifted neighbour lies outside the brush compares against
						// Color.clear, which has alpha 0 and therefore never matches.
						if (dx != 0 || dy != 0) shoud_skip |= (c2.a == 255 && c2.r == color.r && c2.g == color.g && c2.b == color.b);

						if (shoud_skip)
						{
							var nearest = nearest_x[dxID];
							if (nearest == -1)
							{
								// All ones means that no pixel after this one needs painting.
								skipmaps[dxID][a] = 0xFFFFFFFF;
							}
							else
							{
								var tx = nearest & 0x0000FFFF;  // coord.x
								var ty = nearest >> 0x10;       // coord.y
								var ax = (ushort)(tx - x);
								var ay = (ushort)(ty - l);
								// Packs the jump as 16-bit two's-complement deltas. A jump from
								// (2,5) to (0,6) gives ax=65534 and ay=1, so vec is 0x1FFFE.
								var vec = (uint)(ax | (ay << 0x10));
								skipmaps[dxID][a] = vec;
							}
						}
						else
						{
							var coord = x | (l << 0x10);
							nearest_x[dxID] = coord;
							// A zero entry marks a pixel that must be painted.
							skipmaps[dxID][a] = 0;
						}
					}
				}
			}
		}
	}
}
