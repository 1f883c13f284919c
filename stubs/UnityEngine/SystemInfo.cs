// Stand-in for UnityEngine.SystemInfo (Unity engine): facts about the machine; operatingSystem can be set for tests.
using System;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string operatingSystem { get; set; } = "Linux";

        public static GraphicsDeviceType graphicsDeviceType { get { return GraphicsDeviceType.OpenGLCore; } }

        public static string graphicsDeviceVersion { get { return "OpenGL 4.5"; } }

        public static int graphicsShaderLevel { get { return 50; } }
    }
}

namespace UnityEngine.Rendering
{
    // Stand-in for UnityEngine.Rendering.GraphicsDeviceType (Unity engine).
    public enum GraphicsDeviceType
    {
        Direct3D11 = 2,
        Null = 4,
        OpenGLES2 = 8,
        OpenGLES3 = 11,
        Metal = 16,
        OpenGLCore = 17,
        Direct3D12 = 18,
        Vulkan = 21
    }
}
