// Stand-in for the Rewired input plug-in (not the real library): an action that maps bind
// controller elements to, made the first time the host's configuration names it.
using System.Collections.Generic;

namespace Rewired
{
    public class InputAction
    {
        public int id;
        public string name;
        public string descriptiveName;

        private static readonly List<InputAction> all = new List<InputAction>();

        internal static InputAction Get(string name)
        {
            foreach (InputAction a in all)
            {
                if (a.name == name) return a;
            }
            InputAction created = new InputAction { id = all.Count, name = name, descriptiveName = name };
            all.Add(created);
            return created;
        }
    }
}
