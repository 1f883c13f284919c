// Part of the UnityEngine stand-in (Unity engine): finds and calls message methods of any visibility.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string), MethodInfo> sCache = new Dictionary<(Type, string), MethodInfo>();

        // The parameterless method of that name, inherited ones included (cached per type).
        internal static MethodInfo Find(Type type, string name)
        {
            MethodInfo m;
            if (sCache.TryGetValue((type, name), out m)) return m;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo mi in t.GetMethods(Flags))
                {
                    if (mi.Name == name && mi.GetParameters().Length == 0 && !mi.IsGenericMethodDefinition)
                    {
                        m = mi;
                        break;
                    }
                }
                if (m != null) break;
            }
            sCache[(type, name)] = m;
            return m;
        }

        // A method taking the value (or nothing); a one-argument form wins when a value is given.
        internal static MethodInfo FindWithArg(Type type, string name, object value)
        {
            MethodInfo none = null;
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo mi in t.GetMethods(Flags))
                {
                    if (mi.Name != name || mi.IsGenericMethodDefinition) continue;
                    ParameterInfo[] ps = mi.GetParameters();
                    if (ps.Length == 1 && (value == null || ps[0].ParameterType.IsInstanceOfType(value)))
                    {
                        if (value != null) return mi;
                        if (none == null) none = mi;
                    }
                    if (ps.Length == 0)
                    {
                        if (value == null) return mi;
                        if (none == null) none = mi;
                    }
                }
            }
            return none;
        }

        internal static object Default(Type t)
        {
            return t.IsValueType ? Activator.CreateInstance(t) : null;
        }

        // Calls the method, logging what it throws as Unity does.
        internal static object Call(object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        internal static void Send(object target, string name)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m != null) Call(target, m, null);
        }
    }
}
