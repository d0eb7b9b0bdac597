/*
 * Global event hub: handlers are kept per event name, and a broadcast calls every handler of that
 * name with the same argument types. A broadcast that nobody listens to does nothing; removing a
 * handler that was never added is harmless; a name with no handlers left is removed, so callers
 * can test eventTable.ContainsKey before broadcasting. One name holds one signature: adding or
 * broadcasting with other argument types is refused with an exception.
 */
using System;
using System.Collections.Generic;

public delegate void Callback();
public delegate void Callback<T>(T arg1);
public delegate void Callback<T, U>(T arg1, U arg2);
public delegate void Callback<T, U, V>(T arg1, U arg2, V arg3);
public delegate void Callback<T, U, V, X>(T arg1, U arg2, V arg3, X arg4);

public static class Messenger
{
	public static Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();

	static void Add(string eventType, Delegate handler)
	{
		Delegate d;
		if (eventTable.TryGetValue(eventType, out d) && d != null && d.GetType() != handler.GetType())
			throw new InvalidOperationException("Messenger: event " + eventType + " has handlers of type " + d.GetType().Name + ", not " + handler.GetType().Name);
		eventTable[eventType] = Delegate.Combine(d, handler);
	}

	static void Remove(string eventType, Delegate handler)
	{
		Delegate d;
		if (!eventTable.TryGetValue(eventType, out d) || d == null || d.GetType() != handler.GetType()) return;
		d = Delegate.Remove(d, handler);
		if (d == null) eventTable.Remove(eventType);
		else eventTable[eventType] = d;
	}

	static T Get<T>(string eventType) where T : class
	{
		Delegate d;
		if (!eventTable.TryGetValue(eventType, out d) || d == null) return null;
		var t = d as T;
		if (t == null) throw new InvalidOperationException("Messenger: event " + eventType + " is broadcast as " + typeof(T).Name + " but its handlers are " + d.GetType().Name);
		return t;
	}

	public static void AddListener(string eventType, Callback handler) { Add(eventType, handler); }
	public static void AddListener<T>(string eventType, Callback<T> handler) { Add(eventType, handler); }
	public static void AddListener<T, U>(string eventType, Callback<T, U> handler) { Add(eventType, handler); }
	public static void AddListener<T, U, V>(string eventType, Callback<T, U, V> handler) { Add(eventType, handler); }
	public static void AddListener<T, U, V, X>(string eventType, Callback<T, U, V, X> handler) { Add(eventType, handler); }

	public static void RemoveListener(string eventType, Callback handler) { Remove(eventType, handler); }
	public static void RemoveListener<T>(string eventType, Callback<T> handler) { Remove(eventType, handler); }
	public static void RemoveListener<T, U>(string eventType, Callback<T, U> handler) { Remove(eventType, handler); }
	public static void RemoveListener<T, U, V>(string eventType, Callback<T, U, V> handler) { Remove(eventType, handler); }
	public static void RemoveListener<T, U, V, X>(string eventType, Callback<T, U, V, X> handler) { Remove(eventType, handler); }

	public static void Broadcast(string eventType) { Get<Callback>(eventType)?.Invoke(); }
	public static void Broadcast<T>(string eventType, T arg1) { Get<Callback<T>>(eventType)?.Invoke(arg1); }
	public static void Broadcast<T, U>(string eventType, T arg1, U arg2) { Get<Callback<T, U>>(eventType)?.Invoke(arg1, arg2); }
	public static void Broadcast<T, U, V>(string eventType, T arg1, U arg2, V arg3) { Get<Callback<T, U, V>>(eventType)?.Invoke(arg1, arg2, arg3); }
	public static void Broadcast<T, U, V, X>(string eventType, T arg1, U arg2, V arg3, X arg4) { Get<Callback<T, U, V, X>>(eventType)?.Invoke(arg1, arg2, arg3, arg4); }
}
