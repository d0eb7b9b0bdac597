/*
 * A plain w x h grid of pixels, row by row from the bottom (index y * w + x).
 */
using System;

namespace Beldero.Utils
{
	public class Pixmap<T>
	{
		public readonly int w, h;
		public readonly T[] pixels;
		public int count { get { return pixels.Length; } }

		public Pixmap(int w, int h)
		{
			this.w = w; this.h = h;
			pixels = new T[w * h];
		}

		/// <summary>
		/// Calls fn(x, y, pixel, f) for every pixel and stores its result, where f is the circle's cover
		/// of that pixel: 1 inside, 0 outside, a linear ramp feather pixels wide across the edge.
		/// </summary>
		public void ApplyCircle(float cx, float cy, float radius, float feather, Func<int, int, T, float, T> fn)
		{
			float ramp = Math.Max(feather, 1e-3f);
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++)
				{
					float dx = x - cx, dy = y - cy;
					float d = (float)Math.Sqrt(dx * dx + dy * dy);
					float f = Math.Min(1f, Math.Max(0f, (radius - d) / ramp + 0.5f));
					pixels[y * w + x] = fn(x, y, pixels[y * w + x], f);
				}
		}
	}
}
