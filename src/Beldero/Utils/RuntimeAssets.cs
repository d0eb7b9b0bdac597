/*
 * Collects every Unity object whose name equals GC_NAME and destroys it in one pass. MarkGC tags
 * objects by renaming them, and GCCollect finds tagged objects by scanning everything Unity has
 * loaded. Materials are moved to the front of the list so they are destroyed before the other
 * marked objects.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace Beldero.Utils
{
	public static class RuntimeAssets 
	{
		public const string GC_NAME = "\a DELETE ME \a";
		static HashSet<Object> to_destroy_set = new HashSet<Object>();
	
		public static void GCCollect()
		{
			// evacuate Objects to destroy, without breaking order of Destroy()
			// (dependencies),
			
			List<Object> to_destroy = null;
			// FindObjectsOfTypeAll also returns assets and inactive objects, so marked objects
			// anywhere are found.
			foreach (var x in Resources.FindObjectsOfTypeAll(typeof(Object)))
			{
				// Unity's overloaded == also treats destroyed objects as null.
				if (x == null) continue;
				if (x.name == GC_NAME) {
					if (to_destroy == null) to_destroy = new List<Object> ();
					to_destroy.Add(x);
				}
			}
			
			if (to_destroy != null)
			{
				// Materials are moved to the front in their original order, but the other objects
				// may be reordered. For example, [A, M1, B, M2] becomes [M1, M2, B, A].
				Order<Material>(to_destroy);
				
				// destroying
				var n = 0;
				for (int i = 0; i < to_destroy.Count; i++)
				{
					var obj = to_destroy[i];
					try {
						if (obj != null)
						{
							// Exceptions from a single Destroy are swallowed, so one failure does
							// not stop the rest of the list.
							Object.Destroy(obj);
							n++;
						}
					} catch {
					}
				}
			}
			
			to_destroy_set.Clear();
		}
	
		
		// order of destroying
		private static void Order<T>(List<Object> to_destroy) where T : Object
		{
			var write = 0;
			for (int i = 0; i < to_destroy.Count; i++)
			{
				var obj = to_destroy[i] as T;
				if (obj != null)
				{
					if (i > write)
					{
						to_destroy[i] = to_destroy[write];
						to_destroy[write] = obj;
					}
					write++;
				}
			}
		}
		
		
		public static T MarkGC<T>(this T obj, bool mark = true) where T : Object
		{
			if (obj == null) return null;
			// Objects with a non-negative instance ID, or with mark false, are returned unchanged and are not marked.
			if (!mark || obj.GetInstanceID() >= 0) return obj;
			obj.name = GC_NAME;
			return obj;
		}
	
	}
}
