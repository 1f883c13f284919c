// Part of the UnityEngine stand-in (Unity engine): ties the renderer, audio and video state to the engine's frame and reset.
using System.Runtime.CompilerServices;
using UnityEngine.Audio;
using UnityEngine.Video;

namespace UnityEngine
{
    internal static class RenderHooks
    {
#pragma warning disable CA2255 // the stand-in hooks itself to the engine when the assembly loads
        [ModuleInitializer]
        internal static void Init()
        {
            EngineDriver.AfterUpdate += AfterUpdate;
            EngineDriver.OnReset += Reset;
            RegisterMixer();
        }

        static void AfterUpdate()
        {
            Camera.PreCullAll();
            VideoPlayer.StepAll();
        }

        static void Reset()
        {
            Cursor.Reset();
            QualitySettings.Reset();
            RenderSettings.Reset();
            VideoPlayer.ResetAll();
            lock (Analytics.Analytics.sentEvents) Analytics.Analytics.sentEvents.Clear();
            RegisterMixer();
        }

        // Resources.Load("Main") gives the audio mixer built from Resources/Main.mixer.json.
        static void RegisterMixer()
        {
            EngineDriver.RegisterResource("Main", () =>
            {
                string file = ResourceFile("Main.mixer.json");
                return file == null ? null : AudioMixer.FromJson(System.IO.File.ReadAllText(file));
            });
        }

        static string ResourceFile(string name)
        {
            foreach (string root in new[] { System.AppContext.BaseDirectory, System.IO.Directory.GetCurrentDirectory() })
            {
                string path = System.IO.Path.Combine(root, "Resources", name);
                if (System.IO.File.Exists(path)) return path;
            }
            return null;
        }
    }
}
