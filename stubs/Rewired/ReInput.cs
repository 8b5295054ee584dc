// Stand-in for the Rewired input plug-in (not the real library): the entry point to players,
// controllers and the user data store.
using System.Collections.Generic;
using Rewired.Data;

namespace Rewired
{
    public static class ReInput
    {
        private static PlayerHelper playerHelper;
        private static ControllerHelper controllerHelper;
        private static UserDataStore store;

        public static PlayerHelper players
        {
            get
            {
                if (playerHelper == null) Reset();
                return playerHelper;
            }
        }

        public static ControllerHelper controllers
        {
            get
            {
                if (controllerHelper == null) Reset();
                return controllerHelper;
            }
        }

        /// <summary>The UserDataStore component in the scene (on the input manager object), as the
        /// input manager finds it; looked up again once the one found is destroyed.</summary>
        public static UserDataStore userDataStore
        {
            get
            {
                if (store == null)
                {
                    store = UnityEngine.Object.FindObjectOfType<UserDataStore>();
                }
                return store;
            }
        }

        /// <summary>Starts over: players 0..3 and the system player, player 0 holding the keyboard,
        /// the host's joysticks handed out again.</summary>
        internal static void Reset()
        {
            controllerHelper = new ControllerHelper();
            playerHelper = new PlayerHelper();
            store = null;
            InputMapper.StopAll();
            playerHelper.players[0].controllers.hasKeyboard = true;
            controllerHelper.AutoAssignJoysticks();
        }

        public sealed class PlayerHelper
        {
            internal readonly List<Player> players = new List<Player>();
            internal readonly Player system = new Player(9999999, "SYSTEM");

            internal PlayerHelper()
            {
                for (int i = 0; i < 4; i++)
                {
                    players.Add(new Player(i, "Player" + i));
                }
            }

            /// <summary>Players 0..3, without the system player.</summary>
            public IList<Player> Players { get { return players.AsReadOnly(); } }

            public Player GetPlayer(int playerId)
            {
                if (playerId == system.id) return system;
                return playerId >= 0 && playerId < players.Count ? players[playerId] : null;
            }

            public IList<Player> GetPlayers()
            {
                return GetPlayers(false);
            }

            public IList<Player> GetPlayers(bool includeSystemPlayer)
            {
                List<Player> list = new List<Player>(players);
                if (includeSystemPlayer) list.Add(system);
                return list;
            }
        }

        public sealed class ControllerHelper
        {
            internal readonly Keyboard keyboard = new Keyboard();

            internal Keyboard Keyboard { get { return keyboard; } }

            /// <summary>The keyboard and every connected joystick.</summary>
            public IList<Controller> Controllers
            {
                get
                {
                    List<Controller> list = new List<Controller>();
                    list.Add(keyboard);
                    list.AddRange(InputConfiguration.joysticks);
                    return list;
                }
            }

            public bool IsControllerAssigned(ControllerType controllerType, int controllerId)
            {
                foreach (Player p in players.GetPlayers(true))
                {
                    foreach (Controller c in p.controllers.Controllers)
                    {
                        if (c.type == controllerType && c.id == controllerId) return true;
                    }
                }
                return false;
            }

            /// <summary>Gives each joystick no player holds to the first player with no joystick.</summary>
            public void AutoAssignJoysticks()
            {
                foreach (Joystick j in InputConfiguration.joysticks)
                {
                    if (IsControllerAssigned(ControllerType.Joystick, j.id)) continue;
                    foreach (Player p in players.Players)
                    {
                        if (p.controllers.joystickCount == 0)
                        {
                            p.controllers.AddController(j, false);
                            break;
                        }
                    }
                }
            }
        }
    }
}
