// Part of the UnityEngine stand-in (Unity engine): what loading gives a component, and Instantiate's deep copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        /// <summary>
        /// Nested [Serializable] classes are built and copied to 7 levels in this stub, unlike
        /// Unity, whose serializer stops at 10.
        /// </summary>
        const int MaxDepth = 7;
        static readonly Dictionary<Type, FieldInfo[]> sFields = new Dictionary<Type, FieldInfo[]>();
        static readonly MethodInfo sMemberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        static bool IsStandIn(Type t) { return t.Assembly == typeof(Object).Assembly; }

        static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
                && t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericTypeDefinition;
        }

        static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        static bool IsSerializableType(Type t)
        {
            // Game structs serialize only when marked [Serializable], as Unity's do.
            if (t.IsPrimitive || t.IsEnum || (t.IsValueType && (IsStandIn(t) || t.IsDefined(typeof(SerializableAttribute), false))) || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t)) return true;
            // In this stub, arrays or lists whose elements are themselves arrays or lists pass
            // this check. Unity does not serialize nested collections.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (IsList(t)) return IsSerializableType(t.GetGenericArguments()[0]);
            return IsSerializableClass(t);
        }

        // Serialized fields of game types (public or [SerializeField]); every field but [NonSerialized] ones of stand-in types.
        static FieldInfo[] Fields(Type type)
        {
            FieldInfo[] result;
            if (sFields.TryGetValue(type, out result)) return result;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool standIn = IsStandIn(t);
                foreach (FieldInfo f in t.GetFields(Flags))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsLiteral) continue;
                    if (standIn || (!f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializableType(f.FieldType))) list.Add(f);
                }
            }
            result = list.ToArray();
            sFields[type] = result;
            return result;
        }

        static object NewDefault(Type t, int depth)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (IsList(t) || typeof(UnityEventBase).IsAssignableFrom(t)) return PlayerLoop.Create(t);
            if (IsSerializableClass(t) && depth < MaxDepth)
            {
                object o = PlayerLoop.Create(t);
                Fill(o, depth + 1);
                return o;
            }
            return null;
        }

        // Loading's gift: null arrays, lists, strings, [Serializable] classes and UnityEvents become empty ones.
        internal static void FillLoaded(object o) { Fill(o, 0); }

        static void Fill(object o, int depth)
        {
            foreach (FieldInfo f in Fields(o.GetType()))
            {
                if (IsStandIn(f.DeclaringType) || f.FieldType.IsValueType || typeof(Object).IsAssignableFrom(f.FieldType)) continue;
                if (f.GetValue(o) == null)
                {
                    object v = NewDefault(f.FieldType, depth);
                    if (v != null) f.SetValue(o, v);
                }
            }
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map, int depth)
        {
            if (from is ISerializationCallbackReceiver) ((ISerializationCallbackReceiver)from).OnBeforeSerialize();
            foreach (FieldInfo f in Fields(from.GetType()))
            {
                bool standIn = IsStandIn(f.DeclaringType);
                f.SetValue(to, Copy(f.GetValue(from), f.FieldType, map, !standIn, depth));
            }
            if (to is ISerializationCallbackReceiver) ((ISerializationCallbackReceiver)to).OnAfterDeserialize();
        }

        static object Copy(object v, Type declared, Dictionary<object, object> map, bool serialized, int depth)
        {
            if (v == null) return serialized ? NewDefault(declared, depth) : null;
            Object uo = v as Object;
            if ((object)uo != null)
            {
                object mapped;
                return map.TryGetValue(uo, out mapped) ? mapped : v;
            }
            Type t = v.GetType();
            // A game's [Serializable] struct is copied field by field, so its references follow the copied tree too.
            if (t.IsValueType && !t.IsPrimitive && !t.IsEnum && !IsStandIn(t) && t.IsDefined(typeof(SerializableAttribute), false) && depth < MaxDepth)
            {
                object o = Activator.CreateInstance(t);
                CopyFields(v, o, map, depth + 1);
                return o;
            }
            if (t.IsValueType || t == typeof(string)) return v;
            if (t.IsArray && t.GetArrayRank() == 1)
            {
                Array src = (Array)v;
                Type et = t.GetElementType();
                Array dst = Array.CreateInstance(et, src.Length);
                // Null elements stay null in this stub, in lists too. Unity gives a null element
                // of a [Serializable] class type a new instance.
                for (int i = 0; i < src.Length; i++) dst.SetValue(Copy(src.GetValue(i), et, map, false, depth), i);
                return dst;
            }
            if (IsList(t))
            {
                IList src = (IList)v;
                IList dst = (IList)Activator.CreateInstance(t);
                Type et = t.GetGenericArguments()[0];
                foreach (object e in src) dst.Add(Copy(e, et, map, false, depth));
                return dst;
            }
            if (v is UnityEventBase)
            {
                // This stub carries AddListener listeners over to the copy. Unity copies only
                // persistent calls, so runtime listeners are not cloned.
                UnityEventBase ev = (UnityEventBase)PlayerLoop.Create(t);
                // Calls on objects of the copied tree go to their copies, as persistent calls do.
                foreach (Delegate d in ((UnityEventBase)v).mListeners)
                {
                    object target;
                    ev.mListeners.Add(d.Target is Object && map.TryGetValue(d.Target, out target) ? Delegate.CreateDelegate(d.GetType(), target, d.Method) : d);
                }
                return ev;
            }
            if (IsSerializableClass(t) && depth < MaxDepth)
            {
                object o = PlayerLoop.Create(t);
                CopyFields(v, o, map, depth + 1);
                return o;
            }
            return v;
        }

        internal static Object Instantiate(Object original, Transform parent, bool worldStays, bool setPose, Vector3 pos, Quaternion rot)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject;
            if ((object)srcGo == null && original is Component) srcGo = ((Component)original).gameObject;
            if ((object)srcGo != null) return CloneTree(original, srcGo, parent, worldStays, setPose, pos, rot);
            if (original is ScriptableObject)
            {
                ScriptableObject so = (ScriptableObject)PlayerLoop.Create(original.GetType());
                CopyFields(original, so, new Dictionary<object, object>(), 0);
                so.name = original.name + "(Clone)";
                PlayerLoop.Register(so);
                Messages.Send(so, "Awake");
                Messages.Send(so, "OnEnable");
                return so;
            }
            Object copy = (Object)sMemberwise.Invoke(original, null);
            copy.mId = new Object().mId;
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static Object CloneTree(Object original, GameObject srcGo, Transform parent, bool worldStays, bool setPose, Vector3 pos, Quaternion rot)
        {
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject clone = Shell(srcGo, null, map, pairs);
            clone.name = srcGo.name + "(Clone)";
            foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, map, 0);
            Transform t = clone.mTransform, st = srcGo.mTransform;
            if (parent != null)
            {
                t.mParent = parent;
                parent.mChildren.Add(t);
            }
            if (setPose)
            {
                t.position = pos;
                t.rotation = rot;
            }
            else if (parent == null || worldStays)
            {
                t.position = st.position;
                t.rotation = st.rotation;
            }
            if (clone.activeInHierarchy) PlayerLoop.ActivateTree(clone);
            return original is GameObject ? clone : (Object)map[original];
        }

        static GameObject Shell(GameObject src, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            Transform t = src.mTransform is RectTransform ? new RectTransform() : new Transform();
            GameObject go = new GameObject(src.name, t, src.mActiveSelf);
            go.tag = src.tag;
            go.layer = src.layer;
            map[src] = go;
            map[src.mTransform] = t;
            pairs.Add(new KeyValuePair<Component, Component>(src.mTransform, t));
            if (parent != null)
            {
                t.mParent = parent;
                parent.mChildren.Add(t);
            }
            foreach (Component c in src.mComponents)
            {
                if (c is Transform || c.mDestroyed) continue;
                Component copy = (Component)PlayerLoop.Create(c.GetType());
                copy.mGameObject = go;
                if (c is Behaviour) ((Behaviour)copy).mEnabled = ((Behaviour)c).mEnabled;
                go.mComponents.Add(copy);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in src.mTransform.mChildren) Shell(child.mGameObject, t, map, pairs);
            return go;
        }
    }
}
