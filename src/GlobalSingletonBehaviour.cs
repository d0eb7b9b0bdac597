/*
 * A behaviour with one instance for the whole app: instance finds it or creates it on first use,
 * on its own object named with AppConfig.prefixAutoGlobalSingleton and kept across scene loads.
 * A second copy destroys itself. Subclasses put their set-up in DoAwake and clean-up in DoDestroy.
 */
using UnityEngine;

public abstract class GlobalSingletonBehaviour<T> : MonoBehaviour where T : GlobalSingletonBehaviour<T>
{
	protected static T _instance;

	public static T instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<T>();
				if (_instance == null)
				{
					var go = new GameObject(AppConfig.prefixAutoGlobalSingleton + typeof(T).Name);
					DontDestroyOnLoad(go);
					_instance = go.AddComponent<T>();
				}
			}
			return _instance;
		}
	}

	/// <summary>Starts the singleton; with restart an existing one is released first.</summary>
	public static void Run(bool restart)
	{
		if (restart) Release(true);
		var i = instance;
	}

	/// <summary>Destroys the singleton's object, at once when immediate.</summary>
	public static void Release(bool immediate)
	{
		if (_instance == null) return;
		var go = _instance.gameObject;
		_instance = null;
		if (immediate) DestroyImmediate(go); else Destroy(go);
	}

	void Awake()
	{
		if (_instance != null && _instance != this)
		{
			Destroy(gameObject);
			return;
		}
		_instance = (T)this;
		DontDestroyOnLoad(gameObject);
		DoAwake();
	}

	void OnDestroy()
	{
		if (_instance != this && _instance != null) return;
		DoDestroy();
		if (_instance == this) _instance = null;
	}

	protected virtual void DoAwake() { }
	protected virtual void DoDestroy() { }
}
