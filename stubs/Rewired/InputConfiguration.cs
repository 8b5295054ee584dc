// Stand-in for the Rewired input plug-in (not the real library). Not a Rewired name: the host's
// side of the input configuration that the Rewired editor would hold (default maps per player,
// connected joysticks). Nothing in the game calls it.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public static class InputConfiguration
    {
        internal struct Binding
        {
            public string category;
            public string action;
            public Pole pole;
            public int element;
        }

        private static readonly Dictionary<int, List<Binding>> keyboardDefaults = new Dictionary<int, List<Binding>>();
        private static readonly List<Binding> joystickDefaults = new List<Binding>();
        internal static readonly List<Joystick> joysticks = new List<Joystick>();

        /// <summary>Binds a keyboard key to an action in the player's default map of the
        /// category ("Default" for gameplay, "Menu"). An axis takes the positive key and the
        /// negative key (-1/0/1); a button only the positive key. Adds to the bindings already
        /// set, and puts the player's keyboard maps back to the defaults.</summary>
        public static void SetDefaultMap(int playerId, string category, string action, KeyCode positive, KeyCode negative = KeyCode.None)
        {
            List<Binding> list;
            if (!keyboardDefaults.TryGetValue(playerId, out list))
            {
                list = new List<Binding>();
                keyboardDefaults[playerId] = list;
            }
            list.Add(new Binding { category = category, action = action, pole = Pole.Positive, element = (int)positive });
            if (negative != KeyCode.None)
            {
                list.Add(new Binding { category = category, action = action, pole = Pole.Negative, element = (int)negative });
            }
            Player p = ReInput.players.GetPlayer(playerId);
            if (p != null) p.controllers.maps.LoadDefaultMaps(ControllerType.Keyboard);
        }

        /// <summary>Binds a joystick button (0..19) to an action in every player's default joystick map of the
        /// category; an axis takes a positive and a negative button.</summary>
        public static void SetDefaultJoystickMap(string category, string action, int positiveButton, int negativeButton = -1)
        {
            joystickDefaults.Add(new Binding { category = category, action = action, pole = Pole.Positive, element = positiveButton });
            if (negativeButton >= 0)
            {
                joystickDefaults.Add(new Binding { category = category, action = action, pole = Pole.Negative, element = negativeButton });
            }
            foreach (Player p in ReInput.players.GetPlayers(true))
            {
                p.controllers.maps.LoadDefaultMaps(ControllerType.Joystick);
            }
        }

        /// <summary>Plugs in a joystick (id 0, 1, ... in order), given to the first player with no
        /// joystick, as Rewired assigns joysticks on connection.</summary>
        public static Joystick ConnectJoystick(string name, int vibrationMotorCount = 2)
        {
            Joystick j = new Joystick(joysticks.Count, name, vibrationMotorCount);
            joysticks.Add(j);
            ReInput.controllers.AutoAssignJoysticks();
            return j;
        }

        /// <summary>Holds or releases a joystick's button (0..19) from the next frame on, like
        /// HostLoop.SetKey for keys.</summary>
        public static void SetJoystickButton(int joystickId, int button, bool down)
        {
            if (joystickId >= 0 && joystickId < joysticks.Count) joysticks[joystickId].SetButton(button, down);
        }

        /// <summary>Forgets every default binding and joystick, and starts the players over
        /// (for tests).</summary>
        public static void ResetToDefaults()
        {
            keyboardDefaults.Clear();
            joystickDefaults.Clear();
            joysticks.Clear();
            ReInput.Reset();
        }

        internal static IList<Binding> DefaultsFor(int playerId, ControllerType type)
        {
            if (type == ControllerType.Joystick) return joystickDefaults;
            List<Binding> list;
            if (type == ControllerType.Keyboard && keyboardDefaults.TryGetValue(playerId, out list)) return list;
            return new List<Binding>();
        }
    }
}
