/*
 * Packs rectangles of given sizes into one area using a binary tree of regions. Pack sorts sizes
 * by largest side descending, then places each in the first empty leaf that fits, splitting that
 * leaf until a piece matches the size exactly. When nothing fits, grow mode enlarges the root by a
 * strip on one side and fixed mode throws PackerException. The static grow_mode field only chooses
 * the growth direction, while Pack's bool parameter of the same name selects growing at all.
 * Results come back indexed in the caller's original order.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Beldero.Utils {

public static class TreeBinPacker
{
	public class PackerException : Exception {
		public PackerException(string message) : base( "Rectangle packer: " + message) { }
	}

	public enum GrowMode { Side, Area }

	// use GrowMode.Area to better pack things when width/heights are
	// very different in the images
	public static GrowMode grow_mode = GrowMode.Side;

	// sett grow_mode and call this function
	public static Rect[] Pack(IEnumerable<Vector2> sizes, out int w, out int h) {
		w = 0;
		h = 0;
		return Pack(sizes, ref w, ref h, true);
	}



	// pass values for w and h and call this function
	public static Rect[] Pack(IEnumerable<Vector2> sizes, int w, int h) {
		return Pack(sizes, ref w, ref h, false);
	}

	static int SizeAreaCmp( Vector2 vA, Vector2 vB ) {
		return ( vA.x * vA.y ).CompareTo( vB.x * vB.y );
	}

	static int SizeMaxCmp(Vector2 vA, Vector2 vB) {
		return Mathf.Max(vA.x, vA.y).CompareTo(Mathf.Max(vB.x, vB.y));
	}

	public static Rect[] Pack(IEnumerable<Vector2> sizes, ref int w, ref int h, bool grow_mode)
	{
		// Keys keep each size's input index so results land in caller order after sorting.
		List<KeyValuePair<int, Vector2>> sizes_list = new List<KeyValuePair<int, Vector2>>();
		foreach ( var v in sizes ) {
			sizes_list.Add(new KeyValuePair<int, Vector2>(sizes_list.Count, v));
		}
		sizes_list.Sort( (itemA, itemB) => { return -SizeAreaCmp(itemA.Value, itemB.Value); } );
		// This second sort, by largest side descending, sets the placement order.
		sizes_list.Sort( (itemA, itemB) => { return -SizeMaxCmp(itemA.Value, itemB.Value); } );

		if ( sizes_list.Count == 0 )
			return new Rect[0];
		rect_node root = null;
		foreach (KeyValuePair<int, Vector2> item in sizes_list)
		{
			int img_id = item.Key;
			int img_w = Mathf.RoundToInt(item.Value.x);
			int img_h = Mathf.RoundToInt(item.Value.y);
			if ( root == null ) {
				if ( grow_mode )
					root = new rect_node(-1, new rectangle(0, 0, img_w, img_h) );
				else
					root = new rect_node(-1, new rectangle(0, 0, w, h) );
				root.split_node(img_w, img_h, img_id);
			} else {
				var node = root.find_empty_leaf(img_w, img_h);
				if ( node != null )
					node.split_node(img_w, img_h, img_id);
				else {
					if ( grow_mode )
						root.grow_node(img_w, img_h, img_id);
					else
						throw new PackerException("Images do not fit into a " + w + "x" + h + " rectangle");
				}
			}
		}

		if ( grow_mode ) {
			w = root.rect.w;
			h = root.rect.h;
		}

		Rect[] results = new Rect[sizes_list.Count];
		root.walk( (i,r) => { results[i] = new Rect(r.x, r.y, r.w, r.h); } );
		return results;
	}



	struct rectangle {

		public int x, y, w, h;
		public rectangle(int x = 0, int y = 0, int w = 0, int h = 0) {
			this.x = x;
			this.y = y;
			this.w = w;
			this.h = h;
		}

		/// <summary>
		/// y here is a height from the top edge, not an absolute coordinate.
		/// </summary>
		public void split_vert(int y, out rectangle top, out rectangle bottom ) {
			top = new rectangle(x, this.y, w, y);
			bottom = new rectangle(x, this.y + y, w, h - y);
		}

		public void split_horz(int x, out rectangle left, out rectangle right) {
			left = new rectangle(this.x, y, x, h);
			right = new rectangle(this.x + x, y, w - x, h);
		}


		public int area() {
			return w * h;
		}

		public int max_side() {
			return Mathf.Max(w, h);
		}

		public bool can_contain(int w, int h) {
			return this.w >= w && this.h >= h;
		}

		public bool is_congruent_with(int w, int h) {
			return this.w == w && this.h == h;
		}

		/// <summary>
		/// Trace 100x50 with image 30x20: bottom remainder 100x30 is 3000, right remainder 70x50 is
		/// 3500, so 3000 &gt; 3500 is false and the cut is horizontal.
		/// </summary>
		public bool should_split_vertically(int w, int h) {
			if ( this.w == w )
				return true;
			if ( this.h == h )
				return false;

			// otherwise we split to make the smaller area,
			// doesn't really matter which way
			rectangle tA, tB, LA, LB;
			split_vert(h, out tA, out tB);
			split_horz(w, out LA, out LB);
			return tB.area() > LB.area();
		}

		/// <summary>
		/// vok means the current width holds the image, so growing downward works. Side trace for
		/// 64x32 and image 32x32: 64 &lt; 96, grow down to 64x64; Area compares 4096 with 3072 and
		/// grows right to 96x32.
		/// </summary>
		public bool should_grow_vertically(int w, int h) {
			bool vok = this.w >= w, hok = this.h >= h;
			if (!vok && !hok)
				throw new PackerException("Unable to grow!");
			else if (vok && !hok)
				return true;
			else if (hok && !vok)
				return false;

			// we want to grow the rectangle in its shortest dimension so we minimize wasted area,
			// we can try to move in either growth direction as long as it contains the target width/height
			if ( grow_mode == GrowMode.Area ) {
				return (this.h + h) * this.w < (this.w+w) * this.h;
			} else {
				return this.h + h < this.w + w;
			}
		}

		public rectangle copy() {
			return new rectangle(x, y, w, h);
		}

		public void grow(int w, int h) {
			this.w += w;
			this.h += h;
		}
	}


	class rect_node
	{
		public int img_id = -1;
		public rectangle rect;
		public rect_node child0, child1;

		public rect_node(int img_id, rectangle rect, rect_node child0 = null, rect_node child1 = null ) {
			this.img_id = img_id;
			this.rect = rect;
			this.child0 = child0;
			this.child1 = child1;
		}

		public rect_node clone() {
			rect_node nC0 = child0 != null ? child0.clone() : null;
			rect_node nC1 = child1 != null ? child1.clone() : null;
			return new rect_node(img_id, rect.copy(), nC0, nC1);
		}

		public bool is_leaf() {
			return child0 == null && child1 == null;
		}

		public bool is_empty_leaf() {
			return is_leaf() && img_id < 0;
		}

		/// <summary>
		/// Child0 takes the image-sized slice and is split again along the other axis until an
		/// exact fit; child1 stays empty for later items.
		/// </summary>
		public void split_node(int img_w, int img_h, int img_id) {
			if ( !is_leaf() )
				throw new PackerException("Attempted to split non-leaf");
			if ( !rect.can_contain(img_w, img_h) )
				throw new PackerException("Attempted to place an img in a node it doesn't fit");

			// leaf could be exact fit
			if ( rect.is_congruent_with(img_w, img_h) ) {
				this.img_id = img_id;
				return;
			}

			rectangle Ra, Rb;
			if ( rect.should_split_vertically(img_w, img_h) ) {
				rect.split_vert(img_h, out Ra, out Rb);
			} else {
				rect.split_horz(img_w, out Ra, out Rb);
			}
			child0 = new rect_node(-1, Ra);
			child1 = new rect_node(-1, Rb);
			child0.split_node(img_w, img_h, img_id);
			return;
		}

		public void grow_node(int img_w, int img_h, int img_id) {
			if ( is_empty_leaf() )
				throw new PackerException("Attempted to grow an empty leaf");

			// The old tree is cloned into child0 with unchanged coordinates, because this node
			// becomes the parent of the old content and the new strip.
			rect_node C0 = this.clone();
			rect_node C1;
			if ( rect.should_grow_vertically(img_w, img_h) ) {
				C1 = new rect_node(-1, new rectangle(rect.x, rect.y + rect.h, rect.w, img_h));
				rect.grow(0, img_h);
			} else {
				C1 = new rect_node(-1, new rectangle(rect.x + rect.w, rect.y, img_w, rect.h));
				rect.grow(img_w, 0);
			}
			this.img_id = -1;
			child0 = C0;
			child1 = C1;
			child1.split_node(img_w, img_h, img_id);
		}


		/// <summary>
		/// Depth-first, child0 before child1, so earlier regions fill first.
		/// </summary>
		public rect_node find_empty_leaf(int img_w, int img_h) {
			if ( is_empty_leaf() )
				return rect.can_contain(img_w, img_h) ? this : null;
			else if ( is_leaf() ) // occupied
				return null;

			rect_node test = child0.find_empty_leaf(img_w, img_h);
			if ( test != null )
				return test;
			return child1.find_empty_leaf(img_w, img_h);
		}

		/// <summary>
		/// Only occupied leaves report, so each placed image reaches its original index.
		/// </summary>
		public void walk(Action<int, rectangle> callback) {
			if ( is_leaf() ) {
				if ( img_id >= 0 )
					callback(img_id, rect);
			} else {
				child0.walk(callback);
				child1.walk(callback);
			}
		}
	} // rect_node

}

}
