// Stand-in for UnityEngine.Event (Unity engine, immediate-mode GUI): the current event's mouse position in GUI coordinates.
namespace UnityEngine
{
    public sealed class Event
    {
        static readonly Event sCurrent = new Event();

        public static Event current { get { return sCurrent; } }

        // GUI coordinates start at the top left; the mouse position at the bottom left.
        public Vector2 mousePosition { get { return new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y); } }
    }
}
