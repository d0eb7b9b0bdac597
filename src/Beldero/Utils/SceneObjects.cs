/*
 * Lists components and GameObjects loaded in the current scenes, optionally including inactive
 * ones. Components and Objects are the two search paths. With include_inactive, they scan
 * everything loaded through Resources.FindObjectsOfTypeAll and drop objects carrying
 * NonSceneHideFlags bits. Otherwise they use Object.FindObjectsOfType, which returns only active
 * objects. The other methods build on these two, and FirstComponent prefers an active or enabled
 * match. The enumerators are lazy, so every pass runs the search again.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Beldero.Utils
{
    public static class SceneObjects
    {
        /// <summary>
        /// An object with any one of these bits is skipped in the include-inactive scans.
        /// HideAndDontSave already combines several flags, so the mask is their union.
        /// </summary>
        private static HideFlags NonSceneHideFlags = HideFlags.NotEditable | HideFlags.DontSave | HideFlags.HideAndDontSave;

        public static IEnumerable<T> Components<T>(bool include_inactive = true) where T : Component
        {
            if (include_inactive)
            {
                // FindObjectsOfTypeAll also returns inactive and hidden objects, which is why the
                // hideFlags test follows.
                Object[] array = Resources.FindObjectsOfTypeAll(typeof(T));
                foreach (Object obj in array)
                {
                    T t = obj as T;
                    if (t != null && (t.hideFlags & NonSceneHideFlags) == 0)
                    {
                        yield return t;
                    }
                }
            }
            else
            {
                // This call returns only active objects, so no hideFlags filter is applied here.
                Object[] array = Object.FindObjectsOfType(typeof(T));
                foreach (Object obj in array)
                {
                    T t = obj as T;
                    if (t != null)
                    {
                        yield return t;
                    }
                }
            }
        }

        public static IEnumerable<GameObject> Objects(bool include_inactive = true)
        {
            if (include_inactive)
            {
                object[] array = Resources.FindObjectsOfTypeAll(typeof(GameObject));
                foreach (object obj in array)
                {
                    GameObject gameObject = obj as GameObject;
                    if ((gameObject.hideFlags & NonSceneHideFlags) == 0)
                    {
                        yield return gameObject;
                    }
                }
            }
            else
            {
                object[] array = Object.FindObjectsOfType(typeof(GameObject));
                foreach (object obj in array)
                {
                    GameObject gameObject = obj as GameObject;
                    yield return gameObject;
                }
            }
        }

        public static IEnumerable<Transform> Transforms(bool include_inactive = true)
        {
            return Components<Transform>(include_inactive);
        }

        public static HashSet<Transform> Roots(bool include_inactive = true)
        {
            HashSet<Transform> hashSet = new HashSet<Transform>();
            // Each transform maps to its root, and the set drops duplicates: a root with two
            // children gives three transforms but one entry.
            foreach (Transform transform in Components<Transform>(include_inactive))
            {
                hashSet.Add(transform.root);
            }

            return hashSet;
        }

        public static IEnumerable<GameObject> ByName(string name, bool include_inactive = true)
        {
            foreach (GameObject go in Objects(include_inactive))
            {
                // The match is exact and case-sensitive.
                if (go.name == name)
                {
                    yield return go;
                }
            }
        }

        public static IEnumerable<GameObject> ByTag(string tag, bool include_inactive = true)
        {
            foreach (GameObject go in Objects(include_inactive))
            {
                if (go.tag == tag)
                {
                    yield return go;
                }
            }
        }

        public static T FirstComponent<T>(bool include_inactive = true, bool checkOnlyGameObj = true) where T : Component
        {
            if (checkOnlyGameObj)
            {
                if (!include_inactive)
                {
                    // With inactive objects excluded, Unity's single-object search is used and the
                    // scan below is skipped.
                    return Object.FindObjectOfType<T>();
                }

                T t = null;
                foreach (T comp in Components<T>(include_inactive))
                {
                    // An active match is returned at once. Otherwise the first inactive one seen
                    // is kept as a fallback, so the result is null only when no component of type
                    // T was found.
                    if (comp.gameObject.activeInHierarchy)
                    {
                        return comp;
                    }

                    if (t == null)
                    {
                        t = comp;
                    }
                }

                return t;
            }
            else
            {
                T t = null;
                foreach (T comp in Components<T>(include_inactive))
                {
                    // Whether the component counts as enabled is decided by
                    // ObjectUtils.IsComponentEnabled. The fallback works as in the branch above.
                    if (ObjectUtils.IsComponentEnabled(comp, true))
                    {
                        return comp;
                    }

                    if (t == null)
                    {
                        t = comp;
                    }
                }

                return t;
            }
        }
    }
}
