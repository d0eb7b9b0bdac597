/*
 * Service factory: a class registered for the service type S is created once, on the first read
 * of instance.
 */
using System;

public static class MgSvcFactory<S> where S : class
{
	static Func<S> _create;
	static S _instance;

	public static void RegisterClass<C>() where C : S, new()
	{
		_create = () => new C();
		_instance = null;
	}

	public static S instance
	{
		get
		{
			if (_instance == null && _create != null) _instance = _create();
			return _instance;
		}
	}
}
