// Stand-in for UnityStandardAssets.CrossPlatformInput (Unity Standard Assets): the namespace the scripts import; nothing in it is called.
namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
    }
}
