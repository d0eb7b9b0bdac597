/*
 * Tracks a brush stroke's last position and exposes the skip map that matches the latest step, so
 * a caller can avoid repainting brush pixels the previous stamp already covered. SetBrush builds a
 * radius-1 SkipmapCache for the brush and ends any stroke in progress. Each Move then selects the
 * map for the step taken since the previous point.
 */
using UnityEngine;
using Beldero.Utils;

namespace Beldero.Utils
{
	public class PixmapPainter
	{
		private bool is_stroke;
		private int prev_x, prev_y;

		private SkipmapCache skipmap_cache = new SkipmapCache(null, -1, -1);

		public PixmapPainter()
		{
		}

		public uint[] Skipmap { get; private set; }
		
		private void SetSkipmap(int dx, int dy)
		{
			// Steps longer than one pixel in either axis get the (0,0) map, because the cache
			// built in SetBrush has radius 1.
			Skipmap = skipmap_cache == null ? null : skipmap_cache[dx, dy];
		}

		public Pixmap<Color32> Brush { get; private set; }

		public bool IsStroke
		{
			get { return is_stroke; }
		}

		public static Pixmap<Color32> CircleBrush(float size, float feather = 1)
		{
			return CircleBrush(size, feather, Color.white);
		}

		public static Pixmap<Color32> CircleBrush(float size, float feather, Color32 color)
		{
			// Builds a square of side ceil(size) pixels, with the circle centred at (r-1)/2. Every
			// pixel takes the given RGB, and its alpha is the callback's f scaled by 255.
			var r = Mathf.CeilToInt(size);
			var brush = new Pixmap<Color32>(r, r);
			brush.ApplyCircle((r - 1) * 0.5f, (r - 1) * 0.5f, (r - feather) * 0.5f, feather,
				(x, y, c, f) => { color.a = (byte)(f * 0xFF); return color; }
			);
			return brush;
		}

		public void SetBrush(Pixmap<Color32> brush)
		{
			SkipmapCache skipmap_cache = null;
			if (brush != null)
			{
				skipmap_cache = new SkipmapCache(brush, 1, 1);
			}
			this.SetBrush(brush, skipmap_cache);
		}

		public void SetBrush(Pixmap<Color32> brush, SkipmapCache skipmap_cache)
		{
			this.Brush = brush;
			this.skipmap_cache = skipmap_cache;
			// Ending the stroke here resets the selected map to the (0,0) one for the new brush.
			this.EndStroke();
		}

		public void Move(int x, int y, bool end_stroke = false)
		{
			if (end_stroke) this.EndStroke();

			if (is_stroke)
			{
				// Repeating the same point keeps the previous step's map and position unchanged.
				if (x == prev_x && y == prev_y) return;
				this.SetSkipmap(x - prev_x, y - prev_y);
			}
			else
			{
				// first point
				is_stroke = true;
			}

			prev_x = x;
			prev_y = y;
		}

		public void EndStroke()
		{
			is_stroke = false;

			this.SetSkipmap(0, 0);
		}
	}
}
