// Stand-in for UnityEngine.ScriptableObject (Unity engine): a data object created in code.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)PlayerLoop.Create(type);
            Cloner.FillLoaded(so);
            PlayerLoop.Register(so);
            Messages.Send(so, "Awake");
            Messages.Send(so, "OnEnable");
            return so;
        }

        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
    }
}
