/*
 * Loads ShaderInfo assets from Resources into a static cache keyed by shader name on first use,
 * keeps only those whose shader can be found, and hands them out through Find, All and the Shader
 * conversions. Each asset stores its shader's properties as serialized PropertyInfo records of
 * text. The first indexer or enumeration call passes them to LoadProperties, which builds a typed
 * Property subclass for each record, chosen by its Context, and indexes them by shader property
 * ID. Each typed property then reads, writes and resets its value on a Material or
 * MaterialPropertyBlock through that cached ID, clamping ranges and switching shader keywords
 * where its kind needs it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Beldero.Utils
{
    /// <summary>
    /// Serialized asset for one shader; enumerating it yields the typed properties in the order
    /// they were stored.
    /// </summary>
    public class ShaderInfo : ScriptableObject, IEnumerable<ShaderInfo.Property>
    {
        /// <summary>
        /// Storage type of the shader property; it is copied onto each Property, but LoadProperties
        /// picks the Property subclass by Context, not by this.
        /// </summary>
        public enum ValueType
        {
            Float   = 0,
            Int     = 1,
            Vector  = 2,
            Color   = 3,
            Matrix  = 4,
            Texture = 5,
        }

        /// <summary>
        /// Picks the Property subclass in LoadProperties: Int gives IntProperty; Float, Range and
        /// PowerSlider give FloatProperty; Vector, Color and Toggle give their own classes; Enum
        /// and KeywordEnum give EnumProperty; every texture context and any other value falls to
        /// TextureProperty.
        /// </summary>
        public enum Context
        {
            Float       = 0,
            Int         = 1,
            Toggle      = 2,
            Enum        = 3,
            KeywordEnum = 4,
            Range       = 5,
            PowerSlider = 6,
            Vector      = 7,
            Color       = 8,
            Tex2D       = 9,
            Tex3D       = 10,
            TexCube     = 11,
            TexRect     = 12,
            TexAny      = 13,
            TexUnknown  = 14,
        }

        /// <summary>
        /// Single-bit values, so several can be combined with |, e.g. Hidden | HDR is 1 + 16 = 17;
        /// they are carried onto Property unchanged and nothing here tests them.
        /// </summary>
        public enum Flags
        {
            None          = 0,
            Hidden        = 1 << 0,
            PerRenderer   = 1 << 1,
            NoScaleOffset = 1 << 2,
            NormalMap     = 1 << 3,
            HDR           = 1 << 4,
            Gamma         = 1 << 5,
        }

        /// <summary>
        /// Raw serialized form of one property; value and meta are text that the typed constructor
        /// parses, with meta holding a drawer name, a "min,max,power" range, a toggle keyword or an
        /// enum item list, depending on context.
        /// </summary>
        [Serializable]
        class PropertyInfo
        {
            public string   name;
            public string   description;
            public string   value;
            public string   meta;
            public ValueType valueType;
            public Context  context;
            public Flags    flags;
        }

        /// <summary>
        /// Key in the static cache and the name passed to Shader.Find.
        /// </summary>
        [SerializeField]
        string shader_name;

        /// <summary>
        /// Not serialized; filled lazily by the shader getter.
        /// </summary>
        Shader _shader;

        /// <summary>
        /// Consumed once by LoadProperties, which then sets it to null outside the editor.
        /// </summary>
        [SerializeField]
        PropertyInfo[] prop_infos;

        /// <summary>
        /// Keeps stored order for enumeration; null until LoadProperties runs.
        /// </summary>
        List<Property> properties_list;
        /// <summary>
        /// Keyed by Shader.PropertyToID of each name so the indexers need no string comparison;
        /// null until LoadProperties runs.
        /// </summary>
        Dictionary<int, Property> properties_dict;

        /// <summary>
        /// Folder under Resources that LoadShaderInfos scans.
        /// </summary>
        public const string ResourcesPath = "ShaderInfos/";

        public string ShaderName
        {
            get { return shader_name; }
            private set { shader_name = value; }
        }

        public Shader shader
        {
            get
            {
                // Shader.Find is retried on every access while it returns null; once a shader is
                // found it is cached.
                if(_shader == null)
                {
                    _shader = Shader.Find(shader_name);
                }
                return _shader;
            }
        }

        /// <summary>
        /// Base of all typed properties; its values are set only by subclass constructors, and id
        /// caches Shader.PropertyToID(name) so every Get, Set and Reset works on the integer ID.
        /// </summary>
        public abstract class Property
        {
            protected Property()
            {
            }

            public int      id          { get; protected set; }
            public string   name        { get; protected set; }
            public string   description { get; protected set; }
            /// <summary>
            /// Filled from meta only by the subclasses that treat meta as a drawer name, and only
            /// in their plain context; otherwise it stays null.
            /// </summary>
            public string   drawer      { get; protected set; }
            public ValueType valueType   { get; protected set; }
            public Context  context     { get; protected set; }
            public Flags    flags       { get; protected set; }
        }

        public class IntProperty : Property
        {
            public IntProperty(string n, string d, string v, string m, ValueType t, Context c, Flags f)
            {
                name        = n;
                description = d;
                valueType   = t;
                context     = c;
                flags       = f;
                id = Shader.PropertyToID(n);
                // value
                value = StringUtils.ParseInt(v);
                // drawer
                switch(context)
                {
                    case Context.Int:
                        drawer = m;
                        break;
                }
            }

            public int value { get; private set; }

            public int Get(Material mat)
            {
                return mat.GetInt(id);
            }

            public void Set(Material mat, int v)
            {
                mat.SetInt(id, v);
            }

            public void Reset(Material mat)
            {
                mat.SetInt(id, value);
            }

            /// <summary>
            /// A property block holds the value as a float, and the cast truncates toward zero, so
            /// 2.7 reads back as 2.
            /// </summary>
            public int Get(MaterialPropertyBlock block)
            {
                return (int)block.GetFloat(id);
            }

            public void Set(MaterialPropertyBlock block, int v)
            {
                block.SetFloat(id, v);
            }

            public void Reset(MaterialPropertyBlock block)
            {
                block.SetFloat(id, value);
            }
        }

        public class FloatProperty : Property
        {
            /// <summary>
            /// In Float context meta is the drawer name. In any other context meta is
            /// "min,max,power": "0,10,2" gives min 0, max 10 and power 2, and "0,10" keeps power at
            /// 1. Parts that are not there keep the unbounded defaults set just above.
            /// </summary>
            public FloatProperty(string n, string d, string v, string m, ValueType t, Context c, Flags f)
            {
                name        = n;
                description = d;
                valueType    = t;
                context     = c;
                flags       = f;
                id = Shader.PropertyToID(n);
                // value
                value = StringUtils.ParseFloat(v);
                // range
                min = float.MinValue;
                max = float.MaxValue;
                power = 1.0f;
                // drawer
                switch(context)
                {
                    case Context.Float:
                        drawer = m;
                        break;
                    default:
                        if(!string.IsNullOrEmpty(m))
                        {
                            string[] r = m.Split(',');
                            if(r.Length > 0)
                            {
                                min = StringUtils.ParseFloat(r[0], min);
                            }
                            if(r.Length > 1)
                            {
                                max = StringUtils.ParseFloat(r[1], max);
                            }
                            if(r.Length > 2)
                            {
                                power = StringUtils.ParseFloat(r[2], power);
                            }
                        }
                        break;
                }
            }

            /// <summary>
            /// Default used by Reset; it is written without going through Clamp.
            /// </summary>
            public float value { get; private set; }
            public float min   { get; private set; }
            public float max   { get; private set; }
            public float power { get; private set; }

            /// <summary>
            /// Only Range and PowerSlider limit the value: with min 0 and max 1, Set(1.5f) stores
            /// 1; Float context passes any value through.
            /// </summary>
            float Clamp(float v)
            {
                switch(context)
                {
                    case Context.Range:
                    case Context.PowerSlider:
                        return Mathf.Clamp(v, min, max);
                    default:
                        return v;
                }
            }

            public float Get(Material mat)
            {
                return mat.GetFloat(id);
            }

            public void Set(Material mat, float v)
            {
                mat.SetFloat(id, Clamp(v));
            }

            public void Reset(Material mat)
            {
                mat.SetFloat(id, value);
            }

            public float Get(MaterialPropertyBlock block)
            {
                return block.GetFloat(id);
            }

            public void Set(MaterialPropertyBlock block, float v)
            {
                block.SetFloat(id, Clamp(v));
            }

            public void Reset(MaterialPropertyBlock block)
            {
                block.SetFloat(id, value);
            }
        }

        public class VectorProperty : Property
        {
            public VectorProperty(string n, string d, string v, string m, ValueType t, Context c, Flags f)
            {
                name        = n;
                description = d;
                valueType   = t;
                context     = c;
                flags       = f;
                id = Shader.PropertyToID(n);
                // value
                value = new Vector4(0, 0, 0, 1);
                if(!string.IsNullOrEmpty(v))
                {
                    string[] r  = v.Split(',');
                    Vector4  vv = value;
                    if(r.Length > 0)
                    {
                        vv.x = StringUtils.ParseFloat(r[0]);
                    }
                    if(r.Length > 1)
                    {
                        vv.y = StringUtils.ParseFloat(r[1]);
                    }
                    if(r.Length > 2)
                    {
                        vv.z = StringUtils.ParseFloat(r[2]);
                    }
                    if(r.Length > 3)
                    {
                        vv.w = StringUtils.ParseFloat(r[3]);
                    }
                    value = vv;
                }
                // drawer
                switch(context)
                {
                    case Context.Vector:
                        drawer = m;
                        break;
                }
            }

            /// <summary>
            /// Default used by Reset.
            /// </summary>
            public Vector4 value { get; private set; }

            public Vector4 Get(Material mat)
            {
                return mat.GetVector(id);
            }

            public void Set(Material mat, Vector4 v)
            {
                mat.SetVector(id, v);
            }

            public void Reset(Material mat)
            {
                mat.SetVector(id, value);
            }

            public Vector4 Get(MaterialPropertyBlock block)
            {
                return block.GetVector(id);
            }

            public void Set(MaterialPropertyBlock block, Vector4 v)
            {
                block.SetVector(id, v);
            }

            public void Reset(MaterialPropertyBlock block)
            {
                block.SetVector(id, value);
            }
        }

        public class ColorProperty : Property
        {
            public ColorProperty(string n, string d, string v, string m, ValueType t, Context c, Flags f)
            {
                name        = n;
                description = d;
                valueType   = t;
                context     = c;
                flags       = f;
                id = Shader.PropertyToID(n);
                // value
                value = new Color(0, 0, 0, 1);
                if(!string.IsNullOrEmpty(v))
                {
                    string[] r   = v.Split(',');
                    Color    col = value;
                    if(r.Length > 0)
                    {
                        col.r = StringUtils.ParseFloat(r[0]);
                    }
                    if(r.Length > 1)
                    {
                        col.g = StringUtils.ParseFloat(r[1]);
                    }
                    if(r.Length > 2)
                    {
                        col.b = StringUtils.ParseFloat(r[2]);
                    }
                    if(r.Length > 3)
                    {
                        col.a = StringUtils.ParseFloat(r[3]);
                    }
                    value = col;
                }
                // drawer
                switch(context)
                {
                    case Context.Color:
                        drawer = m;
                        break;
                }
            }

            public Color value { get; private set; }

            public Color Get(Material mat)
            {
                return mat.GetColor(id);
            }

            public void Set(Material mat, Color v)
            {
                mat.SetColor(id, v);
            }

            public void Reset(Material mat)
            {
                mat.SetColor(id, value);
            }

            public Color Get(MaterialPropertyBlock block)
            {
                // Read as the colour it was written, so no colour-space conversion lies between.
                return block.GetColor(id);
            }

            public void Set(MaterialPropertyBlock block, Color v)
            {
                block.SetColor(id, v);
            }

            public void Reset(MaterialPropertyBlock block)
            {
                block.SetColor(id, value);
            }
        }

        public class TextureProperty : Property
        {
            public TextureProperty(string n, string d, string v, string m, ValueType t, Context c, Flags f)
            {
                name        = n;
                description = d;
                valueType   = t;
                context     = c;
                flags       = f;
                id = Shader.PropertyToID(n);
                // value
                value = v;
                // drawer
                drawer = m;
            }

            public string value { get; private set; }

            public Texture Get(Material mat)
            {
                return mat.GetTexture(id);
            }

            public void Set(Material mat, Texture v)
            {
                mat.SetTexture(id, v);
            }

            /// <summary>
            /// Clears the slot to null instead of using the stored default text.
            /// </summary>
            public void Reset(Material mat)
            {
                mat.SetTexture(id, null);
            }

            public Texture Get(MaterialPropertyBlock block)
            {
                return block.GetTexture(id);
            }

            public void Set(MaterialPropertyBlock block, Texture v)
            {
                block.SetTexture(id, v);
            }

            public void Reset(MaterialPropertyBlock block)
            {
                block.SetTexture(id, null);
            }
        }

        public class BoolProperty : Property
        {
            public BoolProperty(string n, string d, string v, string m, ValueType t, Context c, Flags f)
            {
                name        = n;
                description = d;
                valueType   = t;
                context     = c;
                flags       = f;
                id = Shader.PropertyToID(n);
                // value
                value = (StringUtils.ParseFloat(v) > 0.001f);
                // keyword
                keyword = string.IsNullOrEmpty(m) ? name.ToUpper()+"_ON" : m;
            }

            public bool value   { get; private set; }
            public string keyword { get; private set; }

            /// <summary>
            /// Keeps the shader keyword in step with the stored float, so the material's active
            /// variant matches the toggle.
            /// </summary>
            void SetKeyword(Material mat, bool v)
            {
                if(v)
                {
                    mat.EnableKeyword(keyword);
                }
                else
                {
                    mat.DisableKeyword(keyword);
                }
            }

            public bool Get(Material mat)
            {
                // Uses the same 0.001 threshold as the constructor, so the 1 and 0 written by Set
                // read back as true and false.
                return (mat.GetFloat(id) > 0.001f);
            }

            public void Set(Material mat, bool v)
            {
                mat.SetFloat(id, (v) ? 1.0f : 0.0f);
                SetKeyword(mat, v);
            }

            public void Reset(Material mat)
            {
                mat.SetFloat(id, (value) ? 1.0f : 0.0f);
                SetKeyword(mat, value);
            }

            public bool Get(MaterialPropertyBlock block)
            {
                return (block.GetFloat(id) > 0.001f);
            }

            /// <summary>
            /// A MaterialPropertyBlock carries no keyword state, so the block overloads write only
            /// the float.
            /// </summary>
            public void Set(MaterialPropertyBlock block, bool v)
            {
                block.SetFloat(id, (v) ? 1.0f : 0.0f);
            }

            public void Reset(MaterialPropertyBlock block)
            {
                block.SetFloat(id, (value) ? 1.0f : 0.0f);
            }
        }

        /// <summary>
        /// One choice of an EnumProperty; keyword is filled only for KeywordEnum items, and value
        /// is the number stored in the shader's float.
        /// </summary>
        public struct EnumItem
        {
            public string name;
            public string keyword;
            public int    value;
        }

        public class EnumProperty : Property
        {
            public EnumProperty(string n, string d, string v, string m, ValueType t, Context c, Flags f)
            {
                name        = n;
                description = d;
                valueType   = t;
                context     = c;
                flags       = f;
                id = Shader.PropertyToID(n);
                // enum values
                value = (int)StringUtils.ParseFloat(v);
                // enum items
                string[]       values = m.Split(',');
                List<EnumItem> items  = new List<EnumItem>();
                switch(context)
                {
                    case Context.Enum:
                        // A single meta entry is the name of a C# enum type found through
                        // ReflectionUtils; its fields become items sorted by numeric value. If no
                        // such type is found, the list stays empty.
                        if(values.Length < 2)
                        {
                            Type et = ReflectionUtils.FindType(values[0], wt => wt.IsEnum);
                            if(et != null)
                            {
                                var enums = new List<KeyValuePair<string, int>>(ReflectionUtils.IterEnumFields(et));
                                enums.Sort((kvA, kvB) => kvA.Value.CompareTo(kvB.Value));
                                foreach(var kv in enums)
                                {
                                    items.Add(new EnumItem() { name = kv.Key, value = kv.Value });
                                }
                            }
                        }
                        else
                        {
                            // Two or more entries are name,value pairs. The count is rounded down
                            // to even, so 5 entries become 4 and values[ei+1] stays in range;
                            // "Low,0,High,2" gives Low=0 and High=2.
                            var e = values.Length - (values.Length % 2);
                            for(int ei = 0; ei < e; ei+=2)
                            {
                                items.Add(new EnumItem() { name = values[ei], value = (int)StringUtils.ParseFloat(values[ei+1]) });
                            }
                        }
                        break;
                    default:
                    {
                        // KeywordEnum items are numbered by position, and each keyword is the
                        // upper-cased property name, "_" and the upper-cased entry, so name
                        // "_Mode" with meta "a,b" gives _MODE_A as 0 and _MODE_B as 1.
                        string p = name.ToUpper()+"_";
                        for(int vi = 0; vi < values.Length; ++vi)
                        {
                            items.Add(new EnumItem() { name = values[vi], value = vi, keyword = p+values[vi].ToUpper() });
                        }
                        break;
                    }
                }
                // valueName takes the first item whose value equals the default; it stays null
                // when none matches.
                for(int i = 0; i < items.Count; ++i)
                {
                    if(value == items[i].value)
                    {
                        valueName = items[i].name;
                        break;
                    }
                }
                this.items = items.AsReadOnly();
            }

            public int value       { get; private set; }
            public string valueName { get; private set; }

            public IList<EnumItem> items { get; private set; }

            /// <summary>
            /// Linear search by name that returns the first match, or -1 when no item has that
            /// name.
            /// </summary>
            public int this[string item_name]
            {
                get
                {
                    for(int i = 0; i < items.Count; i++)
                    {
                        var item = items[i];
                        if(item.name == item_name)
                        {
                            return item.value;
                        }
                    }
                    return -1;
                }
            }

            /// <summary>
            /// Linear search by value that returns the first matching name, or null when no item
            /// has that value.
            /// </summary>
            public string this[int item_value]
            {
                get
                {
                    for(int i = 0; i < items.Count; i++)
                    {
                        var item = items[i];
                        if(item.value == item_value)
                        {
                            return item.name;
                        }
                    }
                    return null;
                }
            }

            /// <summary>
            /// For KeywordEnum only, it enables the keyword of each item whose value equals v and
            /// disables every other item's keyword, so a v matching no item leaves them all off.
            /// </summary>
            void SetKeyword(Material mat, int v)
            {
                if(context != Context.KeywordEnum)
                {
                    return;
                }
                for(int i = 0; i < items.Count; ++i)
                {
                    var item = items[i];
                    if(item.value == v)
                    {
                        mat.EnableKeyword(item.keyword);
                    }
                    else
                    {
                        mat.DisableKeyword(item.keyword);
                    }
                }
            }

            public int Get(Material mat)
            {
                return (int)mat.GetFloat(id);
            }

            public void Set(Material mat, int v)
            {
                mat.SetFloat(id, v);
                SetKeyword(mat, v);
            }

            public void Reset(Material mat)
            {
                mat.SetFloat(id, value);
                SetKeyword(mat, value);
            }

            public int Get(MaterialPropertyBlock block)
            {
                return (int)block.GetFloat(id);
            }

            public void Set(MaterialPropertyBlock block, int v)
            {
                block.SetFloat(id, v);
            }

            public void Reset(MaterialPropertyBlock block)
            {
                block.SetFloat(id, value);
            }

            public string GetName(Material mat)
            {
                return this[(int)mat.GetFloat(id)];
            }

            public void SetName(Material mat, string n)
            {
                // A name that matches no item maps to -1, which is written as is and turns off
                // every item keyword.
                int v = this[n];
                mat.SetFloat(id, v);
                SetKeyword(mat, v);
            }

            public string GetName(MaterialPropertyBlock block)
            {
                return this[(int)block.GetFloat(id)];
            }

            public void SetName(MaterialPropertyBlock block, string n)
            {
                int v = this[n];
                block.SetFloat(id, v);
            }
        }

        /// <summary>
        /// Builds the list and the dictionary in one pass over prop_infos, choosing the subclass by
        /// context, then drops prop_infos. The indexer and GetEnumerator call it lazily when their
        /// collection is still null.
        /// </summary>
        void LoadProperties()
        {
            properties_list = new List<Property>();
            properties_dict = new Dictionary<int, Property>();
            for(int i = 0; i < prop_infos.Length; i++)
            {
                PropertyInfo info = prop_infos[i];
                string         name        = info.name;
                string         description = info.description;
                string         value       = info.value;
                string         meta        = info.meta;
                ValueType      valueType    = info.valueType;
                Context        context     = info.context;
                Flags          flags       = info.flags;
                Property       property    = null;
                switch(info.context)
                {
                    case Context.Int:
                        property = new IntProperty(name, description, value, meta, valueType, context, flags);
                        break;
                    case Context.Float:
                    case Context.Range:
                    case Context.PowerSlider:
                        property = new FloatProperty(name, description, value, meta, valueType, context, flags);
                        break;
                    case Context.Vector:
                        property = new VectorProperty(name, description, value, meta, valueType, context, flags);
                        break;
                    case Context.Color:
                        property = new ColorProperty(name, description, value, meta, valueType, context, flags);
                        break;
                    case Context.Toggle:
                        property = new BoolProperty(name, description, value, meta, valueType, context, flags);
                        break;
                    case Context.Enum:
                    case Context.KeywordEnum:
                        property = new EnumProperty(name, description, value, meta, valueType, context, flags);
                        break;
                    default:
                        property = new TextureProperty(name, description, value, meta, valueType, context, flags);
                        break;
                }
                properties_list.Add(property);
                // If two records share a name, the later one replaces the earlier in the
                // dictionary, while both stay in the list.
                properties_dict[Shader.PropertyToID(property.name)] = property;
            }
            // From here on, the typed collections are the only source of property data for this
            // asset. The editor keeps the records, as it serializes the asset again.
#if !UNITY_EDITOR
            prop_infos = null;
#endif
        }

        /// <summary>
        /// Shared by every caller; null until the first static lookup fills it.
        /// </summary>
        static Dictionary<string, ShaderInfo> _shader_infos = null;

        static Dictionary<string, ShaderInfo> shader_infos
        {
            get
            {
                if(_shader_infos == null)
                {
                    LoadShaderInfos();
                }
                return _shader_infos;
            }
        }

        /// <summary>
        /// Loads every ShaderInfo under Resources/ShaderInfos/ and keeps only those whose
        /// ShaderName resolves through Shader.Find. When two assets name the same shader, the one
        /// loaded later replaces the earlier.
        /// </summary>
        static void LoadShaderInfos()
        {
            _shader_infos = new Dictionary<string, ShaderInfo>();
            var infos = Resources.LoadAll<ShaderInfo>(ResourcesPath);
            foreach(var info in infos)
            {
                Shader shader = Shader.Find(info.ShaderName);
                // Unity's bool conversion on Object treats both a null and a destroyed shader as
                // false.
                if(!shader)
                {
                    continue;
                }
                _shader_infos[info.ShaderName] = info;
            }
        }

        /// <summary>
        /// Exact, case-sensitive name lookup that returns null when absent; the first call on the
        /// domain triggers LoadShaderInfos.
        /// </summary>
        public static ShaderInfo Find(string name)
        {
            ShaderInfo info;
            return shader_infos.TryGetValue(name, out info) ? info : null;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public Property this[string name]
        {
            // Converts the name to its shader property ID and uses the same dictionary as the
            // integer indexer.
            get { return this[Shader.PropertyToID(name)]; }
        }

        /// <summary>
        /// Loads the typed properties on first use and returns null for an ID this shader does not
        /// declare.
        /// </summary>
        public Property this[int nameID]
        {
            get
            {
                if(properties_dict == null)
                {
                    LoadProperties();
                }
                Property p;
                return properties_dict.TryGetValue(nameID, out p) ? p : null;
            }
        }

        /// <summary>
        /// Yields the cached assets lazily, in the dictionary's order rather than any sorted order.
        /// </summary>
        public static IEnumerable<ShaderInfo> All()
        {
            foreach(var e in shader_infos.Values)
            {
                yield return e;
            }
        }

        public static int Count
        {
            get { return shader_infos.Count; }
        }

        public static string LastUpdated { get; private set; }

        /// <summary>
        /// Yields properties in the order the serialized records were stored.
        /// </summary>
        public IEnumerator<Property> GetEnumerator()
        {
            if(properties_list == null)
            {
                LoadProperties();
            }
            return properties_list.GetEnumerator();
        }


        public static explicit operator Shader(ShaderInfo shader_info)
        {
            // A null ShaderInfo converts to a null Shader instead of throwing.
            return (shader_info != null) ? shader_info.shader : null;
        }

        public static explicit operator ShaderInfo(Shader shader)
        {
            // Looks the asset up by shader.name, so the result is null for a null shader or one
            // with no ShaderInfo asset under the Resources folder.
            return shader ? ShaderInfo.Find(shader.name) : null;
        }
    }
}
