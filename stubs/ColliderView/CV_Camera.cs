// Stand-in for CV_Camera (ColliderView add-on): the collider-drawing camera component, options kept, nothing drawn.
using System;
using UnityEngine;

public class CV_Camera : MonoBehaviour
{
    [Flags]
    public enum Flags
    {
        None = 0,
        NoGUI = 1
    }

    public Flags flags { get; private set; }

    // Clears the given options.
    public void Clear(Flags toClear) { flags &= ~toClear; }
}
