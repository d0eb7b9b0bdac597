/*
 * Stand-in for the JSONObject asset: a JSON tree with the members the game calls. Parsing is
 * handed on to Newtonsoft.Json; malformed text yields an empty object of type NULL instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class JSONObject
{
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL, BAKED }

	public Type type = Type.NULL;
	public List<JSONObject> list = new List<JSONObject>();
	public List<string> keys = new List<string>();
	public string str;
	public float n;
	public long i;
	public bool b;
	public bool useInt;

	public JSONObject() { }
	public JSONObject(Type t) { type = t; }
	/// <summary>
	/// maxDepth, storeExcessLevels and strict are ignored in this stub, while JSONObject uses them
	/// to limit and control parsing.
	/// </summary>
	public JSONObject(string text, int maxDepth = -2, bool storeExcessLevels = false, bool strict = false)
	{
		JToken token;
		try { token = string.IsNullOrWhiteSpace(text) ? null : JToken.Parse(text); }
		catch (JsonException) { token = null; }
		if (token == null) { type = Type.NULL; return; }
		Fill(this, token);
	}

	static void Fill(JSONObject o, JToken t)
	{
		switch (t.Type)
		{
			case JTokenType.Object:
				o.type = Type.OBJECT;
				foreach (var p in ((JObject)t).Properties()) { var c = new JSONObject(); Fill(c, p.Value); o.keys.Add(p.Name); o.list.Add(c); }
				break;
			case JTokenType.Array:
				o.type = Type.ARRAY;
				foreach (var e in (JArray)t) { var c = new JSONObject(); Fill(c, e); o.list.Add(c); }
				break;
			case JTokenType.Integer: o.type = Type.NUMBER; o.i = (long)t; o.n = o.i; o.useInt = true; break;
			case JTokenType.Float: o.type = Type.NUMBER; o.n = (float)t; o.i = (long)o.n; break;
			case JTokenType.Boolean: o.type = Type.BOOL; o.b = (bool)t; break;
			case JTokenType.Null: case JTokenType.Undefined: o.type = Type.NULL; break;
			default: o.type = Type.STRING; o.str = (string)t; break;
		}
	}

	public static JSONObject obj { get { return new JSONObject(Type.OBJECT); } }
	public static JSONObject arr { get { return new JSONObject(Type.ARRAY); } }
	public static JSONObject nullJO { get { return new JSONObject(Type.NULL); } }
	public static JSONObject Create() { return new JSONObject(); }
	public static JSONObject StringObject(string s) { return new JSONObject(Type.STRING) { str = s }; }
	public static JSONObject Create(float v) { return new JSONObject(Type.NUMBER) { n = v, i = (long)v }; }
	public static JSONObject Create(long v) { return new JSONObject(Type.NUMBER) { n = v, i = v, useInt = true }; }
	public static JSONObject Create(bool v) { return new JSONObject(Type.BOOL) { b = v }; }

	public bool IsNull { get { return type == Type.NULL; } }
	public bool IsObject { get { return type == Type.OBJECT; } }
	public bool IsArray { get { return type == Type.ARRAY; } }
	public bool IsString { get { return type == Type.STRING; } }
	public bool IsNumber { get { return type == Type.NUMBER; } }
	public bool IsBool { get { return type == Type.BOOL; } }
	public int Count { get { return list.Count; } }

	public JSONObject this[int index] { get { return index < list.Count ? list[index] : null; } set { list[index] = value; } }
	public JSONObject this[string key] { get { return GetField(key); } set { SetField(key, value); } }

	public bool HasField(string key) { return type == Type.OBJECT && keys.Contains(key); }
	public JSONObject GetField(string key)
	{
		if (type != Type.OBJECT) return null;
		int idx = keys.IndexOf(key);
		return idx >= 0 ? list[idx] : null;
	}
	public void SetField(string key, JSONObject value)
	{
		int idx = keys.IndexOf(key);
		if (idx >= 0) list[idx] = value; else AddField(key, value);
	}
	public void AddField(string key, JSONObject value)
	{
		if (value == null) value = nullJO;
		if (type != Type.OBJECT && type != Type.ARRAY) { type = Type.OBJECT; list.Clear(); keys.Clear(); }
		if (type == Type.OBJECT) keys.Add(key);
		list.Add(value);
	}
	public void AddField(string key, string value) { AddField(key, StringObject(value)); }
	public void AddField(string key, int value) { AddField(key, Create((long)value)); }
	public void AddField(string key, long value) { AddField(key, Create(value)); }
	public void AddField(string key, float value) { AddField(key, Create(value)); }
	public void AddField(string key, bool value) { AddField(key, Create(value)); }
	public void Add(JSONObject value) { if (type != Type.ARRAY && type != Type.OBJECT) type = Type.ARRAY; list.Add(value ?? nullJO); }
	public void Clear() { list.Clear(); keys.Clear(); type = Type.NULL; str = null; n = 0; i = 0; b = false; }
	public void RemoveField(string key) { int idx = keys.IndexOf(key); if (idx >= 0) { keys.RemoveAt(idx); list.RemoveAt(idx); } }

	public override string ToString() { return Print(); }
	/// <summary>
	/// pretty is ignored here, so output is always compact, unlike JSONObject, which adds line
	/// breaks and tabs when pretty is true.
	/// </summary>
	public string Print(bool pretty = false) { var sb = new StringBuilder(); Write(sb); return sb.ToString(); }
	void Write(StringBuilder sb)
	{
		switch (type)
		{
			case Type.OBJECT:
				sb.Append('{');
				for (int k = 0; k < list.Count; k++) { if (k > 0) sb.Append(','); sb.Append(JsonConvert.ToString(keys[k])).Append(':'); list[k].Write(sb); }
				sb.Append('}');
				break;
			case Type.ARRAY:
				sb.Append('[');
				for (int k = 0; k < list.Count; k++) { if (k > 0) sb.Append(','); list[k].Write(sb); }
				sb.Append(']');
				break;
			case Type.STRING: sb.Append(JsonConvert.ToString(str ?? "")); break;
			case Type.NUMBER: sb.Append(useInt ? i.ToString(CultureInfo.InvariantCulture) : n.ToString("R", CultureInfo.InvariantCulture)); break;
			case Type.BOOL: sb.Append(b ? "true" : "false"); break;
			// A BAKED object prints as null in this stub, whereas JSONObject writes its str text
			// as it stands.
			default: sb.Append("null"); break;
		}
	}
}

public static class JSONTemplates
{
	public static JSONObject FromVector3(Vector3 v)
	{
		var o = JSONObject.obj;
		o.AddField("x", v.x); o.AddField("y", v.y); o.AddField("z", v.z);
		return o;
	}
	public static Vector3 ToVector3(JSONObject o)
	{
		if (o == null) return Vector3.zero;
		float Get(string k) { var f = o.GetField(k); return f != null ? f.n : 0; }
		return new Vector3(Get("x"), Get("y"), Get("z"));
	}
}
