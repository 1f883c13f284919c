using System;
using System.IO;
using System.Reflection;
using UnityEngine;

// What the settings, platform and profile tests share: a fresh engine and data folder, and the game's static state as a new run finds it.
static class SavesFixture
{
    public static string FreshEngine(params Type[] freshStatics)
    {
        EngineDriver.Reset();
        string dir = Path.Combine(Path.GetTempPath(), "saves_" + Guid.NewGuid().ToString("N"));
        EngineDriver.SetDataFolder(dir);
        foreach (Type type in freshStatics)
        {
            // Plain objects the type made for itself are made anew; engine objects, delegates and values start empty.
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (field.IsLiteral || field.IsInitOnly)
                {
                    continue;
                }
                Type t = field.FieldType;
                bool renew = field.GetValue(null) != null && t.IsClass && !typeof(UnityEngine.Object).IsAssignableFrom(t)
                    && !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null;
                field.SetValue(null, renew ? Activator.CreateInstance(t) : null);
            }
        }
        return dir;
    }

    // The profile manager, once it has read every slot.
    public static ProfileDataManager LoadSlots()
    {
        ProfileDataManager manager = ProfileDataManager.Instance;
        int slots = 0;
        manager.NotifyMeOfSlotLoading((slot, exists) => slots++);
        RunUntil(() => slots >= ProfileDataManager.NumberOfProfiles);
        return manager;
    }

    // Runs frames until the condition holds, at most a few seconds of game time.
    public static void RunUntil(Func<bool> done)
    {
        for (int i = 0; i < 300 && !done(); i++)
        {
            U3D.Threading.Tasks.Task.WaitForWorkers();
            EngineDriver.RunFrame();
        }
    }
}
