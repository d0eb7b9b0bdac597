/*
 * Wraps reflection lookups: building delegates from methods by name, listing an enum's named
 * values, formatting generic type names in C# style, and searching every loaded assembly for
 * types. The assembly list and each assembly's types are captured once, on first use, and reused
 * after that.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Reflection;

namespace Beldero.Utils
{
	public static class ReflectionUtils
	{
		/// <summary>
		/// Passing false for throwOnBindFailure makes a mismatched signature yield null instead of
		/// an exception.
		/// </summary>
		public static T CreateDelegate<T>(MethodInfo method) where T : class
		{
			if (method == null) return null;

			return Delegate.CreateDelegate(typeof(T), method, false) as T;
		}

		/// <summary>
		/// ローカルな delegate を検索して返します
		/// </summary>
		/// <returns>The delegate.</returns>
		/// <param name="obj">メソッドを検索するインスタンス</param>
		/// <param name="name">メソッド名</param>
		/// <param name="case_sensitive">true を指定した場合はメソッド名の大文字小文字を区別して検索します</param>
		/// <param name="public_only">public メソッドのみを対象とします</param>
		/// <typeparam name="T">メソッドの型</typeparam>
		public static T GetDelegate<T>(object obj, string name, bool case_sensitive = false, bool public_only = false) where T : class
        {
            // Throws on a null obj. Because Static is included in the flags, static methods on the
            // object's type are found as well.
            Type type       = obj.GetType();
			BindingFlags bf = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public;
			if (!public_only)   bf |= BindingFlags.NonPublic;
			if (!case_sensitive)bf |= BindingFlags.IgnoreCase;

			T d = null;
            // GetMethod throws AmbiguousMatchException if the name matches several overloads.
            MethodInfo mi = type.GetMethod(name, bf);
            if (mi!=null)
            {
                try
                {
					// Static methods are bound without a target, and instance methods are bound to
					// obj.
					if (mi.IsStatic)	d = Delegate.CreateDelegate(typeof(T), mi) as T;
					else				d = Delegate.CreateDelegate(typeof(T), obj, mi) as T;
                }
                catch (ArgumentException){}
            }
            return d;
        }

		// http://stackoverflow.com/questions/388907/how-can-you-loop-over-the-enum-values-of-a-c-sharp-enum
		public static IEnumerable<KeyValuePair<string, int>> IterEnumFields(Type et)
		{
			// On an enum type, the instance field value__ is skipped because its type is the
			// underlying integer. The cast to int requires the enum's underlying type to be int.
			foreach (var field in et.GetFields())
			{
				if (!field.FieldType.IsEnum) continue;
				yield return new KeyValuePair<string, int>(field.Name, (int)field.GetRawConstantValue());
			}
		}

		public static IEnumerable<KeyValuePair<string, T>> IterEnumFields<T>()
		{
			foreach (var field in typeof(T).GetFields())
			{
				if (!field.FieldType.IsEnum) continue;
				// T must be the enum type itself, so that the boxed raw constant can be unboxed to
				// it.
				yield return new KeyValuePair<string, T>(field.Name, (T)field.GetRawConstantValue());
			}
		}

		public static string CSharpName(Type type)
		{
		    string name = type.Name;
		    if(!type.IsGenericType) return name;

		    StringBuilder sb = new StringBuilder();
		    // Strips the arity suffix and recurses into the type arguments. Dictionary<string,
		    // List<int>> becomes "Dictionary<String, List<Int32>>".
		    sb.Append(name.IndexOf('`') < 0 ? name : name.Substring(0, name.IndexOf('`')));
		    sb.Append("<");
		    Type[] arguments = type.GetGenericArguments();
		    for(int i = 0; i < arguments.Length; i++) {
			    if(i > 0) sb.Append(", ");
			    sb.Append(CSharpName(arguments[i]));
		    }
		    sb.Append(">");
		    return sb.ToString();
		}

		/// <summary>
		/// These fill once on the first search, so assemblies loaded afterwards are never searched.
		/// </summary>
		static Assembly[] assemblies = null;
		static Type[][] assembly_types;

		static Assembly[] GetAssemblies()
		{
			if (assemblies == null)
			{
				assemblies = AppDomain.CurrentDomain.GetAssemblies();
				assembly_types = new Type[assemblies.Length][];
				for (var i = 0; i < assemblies.Length; i++)
				{
					try { assembly_types[i] = assemblies[i].GetTypes(); }
					catch (ReflectionTypeLoadException e) { assembly_types[i] = Array.FindAll(e.Types, t => t != null); }
				}
			}

			return assemblies;
		}

		public static Type FindType(string name, bool ignoreCase)
		{
			return FindType(name, null, ignoreCase);
		}

		// http://stackoverflow.com/questions/3877130/how-to-use-reflection-to-guess-the-type-from-a-string
		public static Type FindType(string name, Func<Type, bool> predicate = null, bool ignoreCase = false)
		{
			GetAssemblies();

			for (var i = 0; i < assemblies.Length; i++)
			{
				// The name must be namespace-qualified. The first match in assembly order that
				// passes the predicate wins.
				var type = assemblies[i].GetType(name, false, ignoreCase);
				if (type == null) continue;
				if (predicate == null || predicate(type)) return type;
			}
			return null;
		}

		/// <summary>
		/// Runs lazily, calling predicate on each cached type as the caller enumerates.
		/// </summary>
		public static IEnumerable<Type> FindTypes(Func<Type, bool> predicate)
		{
			GetAssemblies();

			for (var i = 0; i < assemblies.Length; i++)
			{
				var types = assembly_types[i];
				for (var j = 0; j < types.Length; j++)
				{
					if (predicate(types[j])) yield return types[j];
				}
			}
		}

		public static IEnumerable<Type> Subclasses(Type base_type)
		{
			// IsSubclassOf excludes base_type itself and does not match implemented interfaces.
			return FindTypes(t => t.IsSubclassOf(base_type));
		}
		public static IEnumerable<Type> Subclasses<T>()
		{
			return FindTypes(t => t.IsSubclassOf(typeof(T)));
		}
	}
}
