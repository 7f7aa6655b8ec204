// Part of the Unity engine stand-in: Unity's serialization rules, Instantiate's cloning, placeholders, JsonUtility.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    internal static class Serial
    {
        static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();

        // the stand-in's own types (by namespace, so it holds when everything is compiled as one assembly)
        static bool IsEngine(Type t) { return t.Namespace != null && (t.Namespace == "UnityEngine" || t.Namespace.StartsWith("UnityEngine.")); }

        static bool IsEngineBase(Type t)
        {
            return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
                || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(RectTransform);
        }

        // a private field of the stand-in's own classes: copied by Instantiate, never written to JSON
        static bool IsEngineState(FieldInfo f) { return IsEngine(f.DeclaringType) && !f.DeclaringType.IsValueType && !f.IsPublic; }

        internal static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        /// <summary>Whether Unity serializes a field of this type.</summary>
        internal static bool IsSerializable(Type t, bool collection = true)
        {
            if (t.IsPrimitive || t == typeof(string) || t.IsEnum) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return collection && t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), false);
            if (IsList(t)) return collection && IsSerializable(t.GetGenericArguments()[0], false);
            if (t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t) || t.IsPointer) return false;
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            if (IsEngine(t) && t.IsValueType) return true;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        /// <summary>The serialized fields of a type, base class first: public or [SerializeField], not static, const, readonly or
        /// [NonSerialized]. The stand-in's own component types keep all their state.</summary>
        internal static FieldInfo[] Fields(Type type)
        {
            FieldInfo[] result;
            if (s_fields.TryGetValue(type, out result)) return result;
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType) chain.Insert(0, t);
            List<FieldInfo> list = new List<FieldInfo>();
            foreach (Type t in chain)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    bool engineState = IsEngine(t) && !t.IsValueType && !typeof(Delegate).IsAssignableFrom(f.FieldType);
                    if (!engineState && !((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType))) continue;
                    list.Add(f);
                }
            result = list.ToArray();
            s_fields[type] = result;
            return result;
        }

        internal static Type FindType(string name)
        {
            Type found;
            if (s_types.TryGetValue(name, out found)) return found;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
                foreach (Type t in types)
                    if (t != null && (t.FullName == name || t.Name == name) && typeof(Object).IsAssignableFrom(t)) found = t;
                if (found != null) break;
            }
            s_types[name] = found;
            return found;
        }

        internal static object NewInstance(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
        }

        /// <summary>What Unity's deserialization leaves in a field the data did not set: "" for strings, empty arrays and
        /// lists, a new instance of a [Serializable] class, and (on a component waking with an owner) a blank placeholder
        /// child for a GameObject or concrete Component reference.</summary>
        internal static void FillDefaults(object target, GameObject owner, int depth)
        {
            if (depth > 6) return;
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                if (IsEngine(f.DeclaringType)) continue;
                Type ft = f.FieldType;
                object cur = f.GetValue(target);
                if (cur != null)
                {
                    // a [Serializable] class the field initializer made is filled like a new one
                    if (!ft.IsValueType && ft != typeof(string) && !ft.IsArray && !IsList(ft) && !typeof(Object).IsAssignableFrom(ft))
                        FillDefaults(cur, owner, depth + 1);
                    continue;
                }
                object v = null;
                if (ft == typeof(string)) v = "";
                else if (ft.IsArray) v = Array.CreateInstance(ft.GetElementType(), 0);
                else if (IsList(ft)) v = Activator.CreateInstance(ft);
                else if (typeof(Object).IsAssignableFrom(ft))
                {
                    // Unity leaves an unassigned GameObject or Component reference null after
                    // loading. This stub instead hangs a new, empty child GameObject, named after
                    // the field, under the owner. It then fills the field with that child, or with
                    // a component of the field's type added to it. So code that reads such a field
                    // before anything assigns it gets an object here rather than null.
                    if ((object)owner != null && !ft.IsAbstract && (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft)))
                        v = Placeholder(owner, f.Name, ft, depth);
                }
                else if (!ft.IsValueType)
                {
                    v = NewInstance(ft);
                    FillDefaults(v, owner, depth + 1);
                }
                if (v != null) f.SetValue(target, v);
            }
        }

        static object Placeholder(GameObject owner, string fieldName, Type type, int depth)
        {
            // a placeholder's own references get placeholders too, down to a few levels (then they stay null)
            if (owner.m_placeholderDepth >= 3) return null;
            GameObject go = new GameObject(fieldName);
            go.m_placeholderDepth = owner.m_placeholderDepth + 1;
            go.m_transform.SetParent(owner.m_transform, false);
            if (type == typeof(GameObject)) return go;
            if (type == typeof(RectTransform)) return go.AddComponent<RectTransform>();
            if (type == typeof(Transform)) return go.m_transform;
            return go.AddComponent(type);
        }

        /// <summary>A copy of a serialized value: Object references through remap, [Serializable] classes, lists and arrays deep.</summary>
        internal static object Copy(object v, Func<Object, Object> remap, int depth)
        {
            if (v == null) return null;
            Object o = v as Object;
            if ((object)o != null) return remap(o);
            Type t = v.GetType();
            if (t.IsPrimitive || v is string || t.IsEnum || t.IsValueType) return v;
            if (depth > 10) return null;
            Array a = v as Array;
            if (a != null)
            {
                Array n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(Copy(a.GetValue(i), remap, depth + 1), i);
                return n;
            }
            if (IsList(t))
            {
                IList n = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) n.Add(Copy(e, remap, depth + 1));
                return n;
            }
            if (!IsSerializable(t) && !IsEngine(t)) return v;
            object c = NewInstance(t);
            CopyFields(v, c, remap, depth + 1);
            if (v is Events.UnityEventBase) ((Events.UnityEventBase)c).CopyPersistent((Events.UnityEventBase)v, remap);
            return c;
        }

        internal static void CopyFields(object from, object to, Func<Object, Object> remap, int depth)
        {
            foreach (FieldInfo f in Fields(from.GetType()))
                f.SetValue(to, Copy(f.GetValue(from), remap, depth));
        }

        // ---- JSON by Unity's rules ----
        internal static JToken ToToken(object v, Type t, int depth)
        {
            if (t == typeof(string)) return new JValue((string)v ?? "");
            if (t.IsEnum) return new JValue(Convert.ToInt64(v));
            if (t.IsPrimitive) return new JValue(v);
            if (typeof(Object).IsAssignableFrom(t))
            {
                Object o = v as Object;
                // Unity's JsonUtility writes an Object reference as an object holding its instance
                // ID. This stub writes the asset path as a string, or null when the reference is
                // null or has no asset path, so JSON written by the two is not interchangeable.
                return o == null || o.m_assetPath == null ? JValue.CreateNull() : new JValue(o.m_assetPath);
            }
            if (t.IsArray || IsList(t))
            {
                Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                JArray arr = new JArray();
                if (v != null) foreach (object e in (IList)v) arr.Add(ToToken(e, et, depth + 1));
                return arr;
            }
            return ToObjectToken(v ?? NewInstance(t), depth);
        }

        internal static JObject ToObjectToken(object v, int depth)
        {
            JObject obj = new JObject();
            if (depth > 10) return obj;
            foreach (FieldInfo f in Fields(v.GetType()))
                if (!IsEngineState(f)) obj[f.Name] = ToToken(f.GetValue(v), f.FieldType, depth + 1);
            return obj;
        }

        internal static object FromToken(JToken tok, Type t, object existing)
        {
            if (tok == null || tok.Type == JTokenType.Null) return typeof(Object).IsAssignableFrom(t) ? null : existing;
            if (t == typeof(string)) return tok.Type == JTokenType.Object || tok.Type == JTokenType.Array ? existing : (string)tok;
            if (t.IsEnum)
                return tok.Type == JTokenType.String ? Enum.Parse(t, (string)tok, true) : Enum.ToObject(t, (long)tok);
            if (t.IsPrimitive) return tok.ToObject(t);
            if (typeof(Object).IsAssignableFrom(t))
                return tok.Type == JTokenType.String && ((string)tok).Length > 0 ? Assets.LoadReference((string)tok, t) : null;
            if (t.IsArray || IsList(t))
            {
                JArray arr = tok as JArray;
                if (arr == null) return existing;
                Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                IList list = t.IsArray ? (IList)Array.CreateInstance(et, arr.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < arr.Count; i++)
                {
                    object e = FromToken(arr[i], et, et.IsValueType ? Activator.CreateInstance(et) : null);
                    if (t.IsArray) list[i] = e; else list.Add(e);
                }
                return list;
            }
            JObject jo = tok as JObject;
            if (jo == null) return existing;
            object target = existing ?? NewInstance(t);
            Populate(target, jo);
            return target;
        }

        internal static void Populate(object target, JObject jo)
        {
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                JToken tok;
                if (IsEngineState(f)) continue;
                if (!jo.TryGetValue(f.Name, out tok)) continue;
                object cur = f.GetValue(target);
                f.SetValue(target, FromToken(tok, f.FieldType, f.FieldType.IsValueType || !(cur is IList) ? cur : null));
            }
        }
    }

    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if ((object)original == null || original.m_destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject go = original as GameObject;
            Component comp = original as Component;
            if ((object)go == null && (object)comp == null)
            {
                Object copy = (Object)Serial.NewInstance(original.GetType());
                Serial.CopyFields(original, copy, o => o, 0);
                copy.name = original.name + "(Clone)";
                ScriptableObject so = copy as ScriptableObject;
                if ((object)so != null) { Engine.s_scriptables.Add(so); Engine.WakeScriptable(so); }
                return copy;
            }
            GameObject src = (object)go != null ? go : comp.m_gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            Engine.BeginBatch();
            GameObject clone;
            try
            {
                clone = CloneTree(src, map);
                clone.m_name = src.m_name + "(Clone)";
                foreach (KeyValuePair<Object, Object> p in new List<KeyValuePair<Object, Object>>(map))
                {
                    Component from = p.Key as Component;
                    if ((object)from == null) continue;
                    Serial.CopyFields(from, p.Value, o => { Object m; return (object)o != null && map.TryGetValue(o, out m) ? m : o; }, 0);
                    Behaviour b = from as Behaviour;
                    if ((object)b != null) ((Behaviour)p.Value).m_enabled = b.m_enabled;
                }
                Transform ct = clone.m_transform;
                if ((object)parent != null) ct.SetParent(parent, worldSpace && !position.HasValue);
                if (position.HasValue) { ct.position = position.Value; ct.rotation = rotation.Value; }
            }
            finally { Engine.EndBatch(); }
            return (object)go != null ? (Object)clone : map[comp];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(src.m_name, src.m_transform is RectTransform ? new[] { typeof(RectTransform) } : null);
            go.m_activeSelf = src.m_activeSelf;
            go.tag = src.tag;
            go.layer = src.layer;
            go.m_placeholderDepth = src.m_placeholderDepth;
            map[src] = go;
            Transform st = src.m_transform, ct = go.m_transform;
            map[st] = ct;
            ct.m_localPosition = st.m_localPosition; ct.m_localRotation = st.m_localRotation; ct.m_localScale = st.m_localScale;
            RectTransform sr = st as RectTransform;
            if ((object)sr != null)
            {
                RectTransform cr = (RectTransform)ct;
                cr.anchorMin = sr.anchorMin; cr.anchorMax = sr.anchorMax; cr.anchoredPosition = sr.anchoredPosition;
                cr.sizeDelta = sr.sizeDelta; cr.pivot = sr.pivot;
            }
            foreach (Component c in src.m_components)
            {
                if (c is Transform || c.m_destroyed) continue;
                Component n = (Component)Serial.NewInstance(c.GetType());
                n.m_gameObject = go;
                go.m_components.Add(n);
                Engine.Register(n);
                map[c] = n;
            }
            foreach (Transform child in st.m_children)
            {
                GameObject cc = CloneTree(child.m_gameObject, map);
                Engine.s_roots.Remove(cc);
                cc.m_transform.m_parent = ct;
                ct.m_children.Add(cc.m_transform);
            }
            return go;
        }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            JToken tok = Serial.ToObjectToken(obj, 0);
            StringWriter sw = new StringWriter(System.Globalization.CultureInfo.InvariantCulture);
            using (JsonTextWriter w = new JsonTextWriter(sw))
            {
                w.Formatting = prettyPrint ? Formatting.Indented : Formatting.None;
                w.Indentation = 4;
                tok.WriteTo(w);
            }
            return sw.ToString();
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrWhiteSpace(json)) return null;
            if (typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            object target = Serial.NewInstance(type);
            Populate(json, target);
            return target;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrWhiteSpace(json)) return;
            if (objectToOverwrite == null) throw new ArgumentNullException("objectToOverwrite");
            Populate(json, objectToOverwrite);
        }

        static void Populate(string json, object target)
        {
            JObject jo;
            try { jo = JObject.Parse(json); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
            Serial.Populate(target, jo);
        }
    }
}
