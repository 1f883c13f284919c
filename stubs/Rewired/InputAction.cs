// Stand-in for Rewired.InputAction (Rewired input plug-in): one action of the game's input data.
namespace Rewired
{
    public class InputAction
    {
        internal InputAction(int id, string name, InputActionType type, int categoryId, bool userAssignable, string descriptiveName)
        {
            this.id = id;
            this.name = name;
            this.type = type;
            this.categoryId = categoryId;
            this.userAssignable = userAssignable;
            this.descriptiveName = string.IsNullOrEmpty(descriptiveName) ? name : descriptiveName;
        }

        public int id { get; }
        public string name { get; }
        public string descriptiveName { get; }
        public InputActionType type { get; }
        public int categoryId { get; }
        public bool userAssignable { get; }
    }
}
