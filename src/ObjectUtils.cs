/*
 * Whether a component counts as on: enabled (behaviours, renderers, colliders) and, when asked,
 * on an active object.
 */
using UnityEngine;

public static class ObjectUtils
{
	public static bool IsComponentEnabled(Component c, bool checkActive)
	{
		if (c == null) return false;
		if (checkActive && !c.gameObject.activeInHierarchy) return false;
		if (c is Behaviour) return ((Behaviour)c).enabled;
		if (c is Renderer) return ((Renderer)c).enabled;
		if (c is Collider) return ((Collider)c).enabled;
		return true;
	}
}
