// Stand-in for Rewired.Integration.UnityUI (Rewired input plug-in): the UI input module; src only imports the namespace.
using UnityEngine;

namespace Rewired.Integration.UnityUI
{
    public class RewiredStandaloneInputModule : MonoBehaviour
    {
    }
}
