/*
 * A behaviour with one instance, created on demand by Instance as the attribute on the class says:
 * kept across scene loads, created when missing, hidden in the hierarchy.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Class)]
public class MonoBehaviourSingletonAttribute : Attribute
{
	public readonly bool dontDestroyOnLoad, createOnDemand, hideInHierarchy;
	public MonoBehaviourSingletonAttribute(bool dontDestroyOnLoad, bool createOnDemand, bool hideInHierarchy)
	{
		this.dontDestroyOnLoad = dontDestroyOnLoad;
		this.createOnDemand = createOnDemand;
		this.hideInHierarchy = hideInHierarchy;
	}
}

public abstract class MonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	static T _instance;

	public static T Instance
	{
		get
		{
			if (_instance != null) return _instance;
			_instance = FindObjectOfType<T>();
			var attr = (MonoBehaviourSingletonAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(MonoBehaviourSingletonAttribute));
			if (_instance == null && (attr == null || attr.createOnDemand))
			{
				var go = new GameObject(typeof(T).Name);
				if (attr == null || attr.dontDestroyOnLoad) DontDestroyOnLoad(go);
				if (attr != null && attr.hideInHierarchy) go.hideFlags = HideFlags.HideInHierarchy;
				_instance = go.AddComponent<T>();
			}
			return _instance;
		}
	}
}
