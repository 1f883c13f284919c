// Stand-in for Rewired.InputManager (Rewired input plug-in): the component that sets up ReInput and lives across scenes.
using UnityEngine;

namespace Rewired
{
    public class InputManager : MonoBehaviour
    {
        static InputManager sInstance;

        // The first one initialises ReInput from the game's data and stays; a later one removes itself.
        void Awake()
        {
            if (sInstance != null && sInstance != this)
            {
                Destroy(gameObject);
                return;
            }
            sInstance = this;
            DontDestroyOnLoad(gameObject);
            ReInput.Initialize();
        }

        void OnDestroy()
        {
            if (sInstance == this) sInstance = null;
        }
    }
}
