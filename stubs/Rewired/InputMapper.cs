// Stand-in for the Rewired input plug-in (not the real library): listens for the next button
// pressed on the controller of the context's map and binds it to the context's action.
using System;
using System.Collections.Generic;

namespace Rewired
{
    public class InputMapper
    {
        public class Context
        {
            public string actionName;
            public ControllerMap controllerMap;
            public ActionElementMap actionElementMapToReplace;
        }

        public class Options
        {
            /// <summary>Seconds to wait for a press; 0 waits for ever.</summary>
            public float timeout = 5f;
            /// <summary>
            /// This stub never reads checkForConflicts, so no binding is refused or reported;
            /// Rewired's mapper checks for conflicts when it is set and raises ConflictFoundEvent.
            /// </summary>
            public bool checkForConflicts = true;
        }

        public class InputMappedEventData
        {
            public ActionElementMap actionElementMap;
        }

        public class TimedOutEventData
        {
        }

        private static readonly List<InputMapper> listening = new List<InputMapper>();

        public Options options = new Options();
        public event Action<InputMappedEventData> InputMappedEvent;
        public event Action<TimedOutEventData> TimedOutEvent;

        private Context context;
        private float remaining;
        private readonly HashSet<int> heldAtStart = new HashSet<int>();

        public float timeRemaining { get { return context == null ? 0f : remaining; } }

        /// <summary>Starts listening from the next frame on; keys held now count only once they
        /// have been let go and pressed again.</summary>
        public bool Start(Context context)
        {
            if (context == null || context.controllerMap == null || string.IsNullOrEmpty(context.actionName)) return false;
            this.context = context;
            remaining = options.timeout;
            heldAtStart.Clear();
            Controller c = context.controllerMap.controller;
            foreach (int e in c.Elements)
            {
                if (c.Held(e)) heldAtStart.Add(e);
            }
            if (!listening.Contains(this)) listening.Add(this);
            FrameHook.Ensure();
            return true;
        }

        internal void Stop()
        {
            context = null;
            listening.Remove(this);
        }

        internal static void StopAll()
        {
            foreach (InputMapper m in listening.ToArray()) m.Stop();
        }

        /// <summary>One frame of listening for every mapper started before this frame.</summary>
        internal static void UpdateAll(float deltaTime)
        {
            foreach (InputMapper m in listening.ToArray())
            {
                m.Update(deltaTime);
            }
        }

        private void Update(float deltaTime)
        {
            if (context == null) return;
            Controller c = context.controllerMap.controller;
            foreach (int e in c.Elements)
            {
                if (heldAtStart.Contains(e))
                {
                    if (!c.Held(e)) heldAtStart.Remove(e);
                    continue;
                }
                if (c.Down(e))
                {
                    Map(e);
                    return;
                }
            }
            if (options.timeout > 0f)
            {
                remaining -= deltaTime;
                if (remaining <= 0f)
                {
                    remaining = 0f;
                    Stop();
                    if (TimedOutEvent != null) TimedOutEvent(new TimedOutEventData());
                }
            }
        }

        private void Map(int element)
        {
            Context c = context;
            Stop();
            ActionElementMap m = c.actionElementMapToReplace;
            if (m != null && c.controllerMap.elements.Contains(m))
            {
                m.element = element;
            }
            else
            {
                // New bindings are always positive in this stub; Rewired's mapper takes the pole
                // from the context's action range and can map axes as well as buttons.
                m = c.controllerMap.Add(c.actionName, Pole.Positive, element);
            }
            if (InputMappedEvent != null) InputMappedEvent(new InputMappedEventData { actionElementMap = m });
        }
    }
}
