// Stand-in for the Rewired input plug-in (not the real library): a player reads its actions
// through the enabled maps of the controllers it holds.
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

namespace Rewired
{
    public class Player
    {
        public int id { get; private set; }
        public string name { get; private set; }
        public ControllerHelper controllers { get; private set; }

        internal Player(int id, string name)
        {
            this.id = id;
            this.name = name;
            controllers = new ControllerHelper(this);
        }

        /// <summary>Every enabled binding of the action on this player's controllers.</summary>
        private IEnumerable<ActionElementMap> Bindings(string actionName)
        {
            foreach (Controller c in controllers.Controllers)
            {
                foreach (ControllerMap map in controllers.maps.MapsOf(c))
                {
                    if (!map.enabled) continue;
                    foreach (ActionElementMap m in map.elements)
                    {
                        if (m.action.name == actionName) yield return m;
                    }
                }
            }
        }

        public bool GetButton(string actionName)
        {
            foreach (ActionElementMap m in Bindings(actionName))
            {
                if (m.pole == Pole.Positive && m.map.controller.Held(m.element)) return Used(m, true);
            }
            return false;
        }

        public bool GetButtonDown(string actionName)
        {
            foreach (ActionElementMap m in Bindings(actionName))
            {
                if (m.pole == Pole.Positive && m.map.controller.Down(m.element)) return Used(m, true);
            }
            return false;
        }

        /// <summary>+1 while a positive binding is held, -1 for a negative one, 0 for both or none.</summary>
        public float GetAxis(string actionName)
        {
            // This stub can only give -1, 0 or +1, because it reads each binding as held or not;
            // Rewired's GetAxis also returns analog values from sticks and triggers.
            float value = 0f;
            bool positive = false;
            bool negative = false;
            foreach (ActionElementMap m in Bindings(actionName))
            {
                if (!m.map.controller.Held(m.element)) continue;
                Used(m, true);
                if (m.pole == Pole.Positive) positive = true;
                else negative = true;
            }
            if (positive) value += 1f;
            if (negative) value -= 1f;
            return value;
        }

        private bool Used(ActionElementMap m, bool result)
        {
            // Rewired updates the last active controller from any input each frame; in this stub
            // it changes only when an action read through this player finds a binding held or
            // pressed, or when LastActive sees a button held.
            controllers.lastActive = m.map.controller;
            return result;
        }

        public sealed class ControllerHelper
        {
            private readonly Player player;
            private bool keyboard;
            internal readonly List<Joystick> joysticks = new List<Joystick>();
            internal Controller lastActive;

            public MapHelper maps { get; private set; }

            internal ControllerHelper(Player player)
            {
                this.player = player;
                maps = new MapHelper(player);
            }

            /// <summary>The keyboard (if held) and then the joysticks.</summary>
            public IEnumerable<Controller> Controllers
            {
                get
                {
                    // This stub never lists a mouse; Rewired's player also holds the mouse when
                    // its hasMouse flag is set.
                    List<Controller> list = new List<Controller>();
                    if (keyboard) list.Add(ReInput.controllers.Keyboard);
                    list.AddRange(joysticks);
                    return list;
                }
            }

            public IList<Joystick> Joysticks { get { return joysticks.AsReadOnly(); } }

            public int joystickCount { get { return joysticks.Count; } }

            public bool hasKeyboard
            {
                get { return keyboard; }
                set { keyboard = value; }
            }

            public void AddController(Controller controller, bool removeFromOtherPlayers)
            {
                if (controller == null) return;
                if (removeFromOtherPlayers)
                {
                    foreach (Player p in ReInput.players.GetPlayers(true))
                    {
                        if (p != player) p.controllers.Remove(controller);
                    }
                }
                if (controller.type == ControllerType.Keyboard)
                {
                    keyboard = true;
                }
                else if (controller is Joystick && !joysticks.Contains((Joystick)controller))
                {
                    joysticks.Add((Joystick)controller);
                    maps.LoadDefaultMaps(controller);
                }
            }

            internal void Remove(Controller controller)
            {
                if (controller.type == ControllerType.Keyboard)
                {
                    keyboard = false;
                }
                else if (controller is Joystick && joysticks.Remove((Joystick)controller))
                {
                    maps.Drop(controller);
                }
                if (lastActive == controller) lastActive = null;
            }

            public void ClearAllControllers()
            {
                foreach (Controller c in Controllers)
                {
                    Remove(c);
                }
            }

            public Controller GetLastActiveController()
            {
                return LastActive(null);
            }

            public Controller GetLastActiveController(ControllerType type)
            {
                return LastActive(type);
            }

            /// <summary>The held controller of the type that was last pressed; one with a button
            /// held now counts as pressed, and with no input yet the first one held.</summary>
            private Controller LastActive(ControllerType? type)
            {
                List<Controller> held = new List<Controller>();
                foreach (Controller c in Controllers)
                {
                    if (type == null || c.type == type.Value) held.Add(c);
                }
                foreach (Controller c in held)
                {
                    if (c.GetAnyButton())
                    {
                        lastActive = c;
                        return c;
                    }
                }
                if (lastActive != null && held.Contains(lastActive)) return lastActive;
                return held.Count > 0 ? held[0] : null;
            }

            public sealed class MapHelper
            {
                private readonly Player player;
                private readonly Dictionary<Controller, List<ControllerMap>> byController = new Dictionary<Controller, List<ControllerMap>>();
                private readonly Dictionary<string, bool> categoryEnabled = new Dictionary<string, bool>();

                internal MapHelper(Player player)
                {
                    this.player = player;
                }

                internal List<ControllerMap> MapsOf(Controller c)
                {
                    List<ControllerMap> list;
                    if (!byController.TryGetValue(c, out list))
                    {
                        list = new List<ControllerMap>();
                        byController[c] = list;
                        if (c.type == ControllerType.Keyboard) LoadDefaultMaps(c);
                    }
                    return list;
                }

                internal void Drop(Controller c)
                {
                    byController.Remove(c);
                }

                private ControllerMap MapFor(Controller c, string category, string layout)
                {
                    List<ControllerMap> list = MapsOf(c);
                    foreach (ControllerMap m in list)
                    {
                        if (m.categoryName == category && m.layoutName == layout) return m;
                    }
                    ControllerMap created = new ControllerMap(c, category, layout);
                    bool on;
                    created.enabled = !categoryEnabled.TryGetValue(category, out on) || on;
                    list.Add(created);
                    return created;
                }

                public ControllerMap GetMap(Controller controller, string categoryName, string layoutName)
                {
                    if (controller == null) return null;
                    foreach (ControllerMap m in MapsOf(controller))
                    {
                        if (m.categoryName == categoryName && m.layoutName == layoutName) return m;
                    }
                    return null;
                }

                public IList<ControllerMap> GetMaps(ControllerType controllerType, int controllerId)
                {
                    Controller c = Find(controllerType, controllerId);
                    return c == null ? new List<ControllerMap>() : new List<ControllerMap>(MapsOf(c));
                }

                private static Controller Find(ControllerType type, int controllerId)
                {
                    foreach (Controller c in ReInput.controllers.Controllers)
                    {
                        if (c.type == type && c.id == controllerId) return c;
                    }
                    return null;
                }

                /// <summary>Puts back the host's default bindings for this player on every
                /// controller of the type (the keyboard's even while not held).</summary>
                public void LoadDefaultMaps(ControllerType controllerType)
                {
                    if (controllerType == ControllerType.Keyboard)
                    {
                        LoadDefaultMaps(ReInput.controllers.Keyboard);
                    }
                    else
                    {
                        foreach (Controller c in player.controllers.Controllers)
                        {
                            if (c.type == controllerType) LoadDefaultMaps(c);
                        }
                    }
                }

                internal void LoadDefaultMaps(Controller c)
                {
                    foreach (ControllerMap m in MapsOf(c))
                    {
                        m.elements.Clear();
                    }
                    foreach (InputConfiguration.Binding b in InputConfiguration.DefaultsFor(player.id, c.type))
                    {
                        MapFor(c, b.category, "Default").Add(b.action, b.pole, b.element);
                    }
                }

                /// <summary>Replaces the controller's map of the same category and layout with
                /// one written by ControllerMap.ToXmlString.</summary>
                public void AddMapFromXml(ControllerType controllerType, int controllerId, string xml)
                {
                    Controller c = Find(controllerType, controllerId);
                    if (c == null || string.IsNullOrEmpty(xml)) return;
                    XElement root = XElement.Parse(xml);
                    MapFor(c, (string)root.Attribute("categoryName"), (string)root.Attribute("layoutName")).ReadXml(root);
                }

                public void SetMapsEnabled(bool state, string categoryName)
                {
                    categoryEnabled[categoryName] = state;
                    foreach (List<ControllerMap> list in byController.Values)
                    {
                        foreach (ControllerMap m in list)
                        {
                            if (m.categoryName == categoryName) m.enabled = state;
                        }
                    }
                }
            }
        }
    }
}
