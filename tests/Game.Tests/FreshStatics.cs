using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

// Each test starts the game as a new run does: EngineDriver.Reset also puts the game's static fields
// back to the values their initializers gave them when this assembly loaded (but the online plug-in's).
static class FreshStatics
{
    private static readonly List<KeyValuePair<FieldInfo, object>> sFresh = new List<KeyValuePair<FieldInfo, object>>();

    [ModuleInitializer]
    internal static void Init()
    {
        foreach (Type type in typeof(GameManager).Assembly.GetTypes())
        {
            // The online plug-in's C# state mirrors its native library, which lives as long as the process.
            if (type.ContainsGenericParameters || type.Name.StartsWith("WUN") || type.Name.StartsWith("WiiUNex"))
            {
                continue;
            }
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (field.IsLiteral || field.IsInitOnly)
                {
                    continue;
                }
                sFresh.Add(new KeyValuePair<FieldInfo, object>(field, Copy(field.GetValue(null))));
            }
        }
        EngineDriver.OnReset += Restore;
    }

    private static void Restore()
    {
        foreach (KeyValuePair<FieldInfo, object> entry in sFresh)
        {
            entry.Key.SetValue(null, Copy(entry.Value));
        }
    }

    // Values and immutable objects are kept; arrays and collections are copied so no run changes the fresh one.
    private static object Copy(object value)
    {
        if (value is Array array)
        {
            return array.Clone();
        }
        if (value is ICollection && !(value is UnityEngine.Object))
        {
            try
            {
                return Activator.CreateInstance(value.GetType(), value);
            }
            catch (MissingMethodException)
            {
                return Activator.CreateInstance(value.GetType());
            }
        }
        return value;
    }
}
