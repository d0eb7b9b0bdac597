/*
 * Extension methods for GameObject and Transform that toggle components, reset a transform under a
 * parent, walk a hierarchy depth-first or breadth-first, set layer or tag down a subtree, build a
 * slash-separated path from a root, and get a component or add it when absent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public static class IM_ObjectUtils
{
  /// <summary>
  /// When nonbehaviors is set, toggles the first Collider, ParticleEmitter and Renderer, and the
  /// emission of the first ParticleSystem; when behaviors is set, toggles every Behaviour. Children
  /// are visited only when recursive is true.
  /// </summary>
  public static void EnableAllComponents(this GameObject obj, bool state,
      bool recursive = false, bool nonbehaviors = true, bool behaviors = true)
  {
    if (nonbehaviors) {
      var c = obj.GetComponent<Collider>();
      if (c != null) {
        c.enabled = state;
      }
      var pe = obj.GetComponent<ParticleEmitter>();
      if (pe != null) {
        pe.enabled = state;
      }
      var ps = obj.GetComponent<ParticleSystem>();
      if (ps != null) {
        ps.enableEmission = state;
      }
      var r = obj.GetComponent<Renderer>();
      if (r != null) {
        r.enabled = state;
      }
    }
    if (behaviors) {
      var bhs = obj.GetComponents<Behaviour>();
      foreach (var bh in bhs) {
        if (bh == null) {
          continue;
        }
        bh.enabled = state;
      }
    }
    if (!recursive) {
      return;
    }
    foreach (Transform tfm in obj.transform) {
      EnableAllComponents(tfm.gameObject, state, recursive, nonbehaviors, behaviors);
    }
  }

  public static void ResetToParent(this Transform tfm, Transform parent)
  {
    if (tfm.parent != parent) {
      tfm.parent = parent;
    }
    tfm.localPosition = Vector3.zero;
    tfm.localRotation = Quaternion.identity;
    tfm.localScale = Vector3.one;
  }

  /// <summary>
  /// Stops the whole walk as soon as action returns true. Depth-first pushes children in reverse so
  /// they pop in their original order, visiting each parent before its children.
  /// </summary>
  public static void WalkHierarchy(this Transform tfm, System.Func<Transform, bool> action, bool depth_first = true)
  {
    if (depth_first) {
      var st = new Stack<Transform>();
      st.Push(tfm);
      while (st.Count != 0) {
        tfm = st.Pop();
        if (action(tfm)) {
          return;
        }
        for (int idx = tfm.childCount-1; idx != -1; --idx) {
          st.Push(tfm.GetChild(idx));
        }
      }
    } else {
      var q = new Queue<Transform>();
      q.Enqueue(tfm);
      while (q.Count != 0) {
        tfm = q.Dequeue();
        if (action(tfm)) {
          return;
        }
        for (int idx = 0; idx < tfm.childCount; ++idx) {
          q.Enqueue(tfm.GetChild(idx));
        }
      }
    }
  }

  /// <summary>
  /// Same visiting order as the overload above, but visits every node with no early stop.
  /// </summary>
  public static void WalkHierarchy(this Transform tfm, System.Action<Transform> action, bool depth_first = true)
  {
    if (depth_first) {
      var st = new Stack<Transform>();
      st.Push(tfm);
      while (st.Count != 0) {
        tfm = st.Pop();
        action(tfm);
        for (int idx = tfm.childCount-1; idx != -1; --idx) {
          st.Push(tfm.GetChild(idx));
        }
      }
    } else {
      var q = new Queue<Transform>();
      q.Enqueue(tfm);
      while (q.Count != 0) {
        tfm = q.Dequeue();
        action(tfm);
        for (int idx = 0; idx < tfm.childCount; ++idx) {
          q.Enqueue(tfm.GetChild(idx));
        }
      }
    }
  }

  public static void RecursiveSetLayer(this Transform tfm, string layer_name)
  {
    // An unknown layer name gives -1 from NameToLayer.
    RecursiveSetLayer(tfm, LayerMask.NameToLayer(layer_name));
  }

  public static void RecursiveSetLayer(this Transform tfm, int layer)
  {
    tfm.gameObject.layer = layer;
    foreach (Transform child in tfm) {
      RecursiveSetLayer(child, layer);
    }
  }

  public static void RecursiveSetTag(this Transform tfm, string tag)
  {
    tfm.tag = tag;
    foreach (Transform child in tfm) {
      RecursiveSetTag(child, tag);
    }
  }

  /// <summary>
  /// With A the parent of B and B the parent of C, C.HierarchyPath(A) is "B/C" and a null root
  /// gives "A/B/C". It returns an empty string when tfm is the root and null when root is not an
  /// ancestor.
  /// </summary>
  public static string HierarchyPath(this Transform tfm, Transform root = null)
  {
    if (tfm == root) {
      return string.Empty;
    }

    var name = tfm.name;
    while (true) {
      tfm = tfm.parent;
      if (tfm == root) {
        return name;
      }
      if (tfm == null) {
        // root is not an ancestor
        return null;
      }
      name = tfm.name + "/" + name;
    }
  }

  public static T EnsureComponent<T>(this Component c) where T : Component
  {
    return c.gameObject.EnsureComponent<T>();
  }

  /// <summary>
  /// Returns the existing component of type T, or adds one when none exists.
  /// </summary>
  public static T EnsureComponent<T>(this GameObject gameObj) where T : Component
  {
    var c = gameObj.GetComponent<T>();
    if (c == null) {
      c = gameObj.AddComponent<T>();
    }
    return c;
  }
}
