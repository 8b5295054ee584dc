// Stand-in for the Rewired input plug-in (not the real library): controllers and their elements.
// The keyboard's elements are the engine stand-in's keys (UnityEngine.Input, element id = the
// KeyCode's value); a joystick's elements are its buttons 0..19, which the host holds and
// releases through InputConfiguration.SetJoystickButton (the engine's KeyCode has no keys per
// joystick, only JoystickButton0.. for any joystick's).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public abstract class Controller
    {
        public int id { get; internal set; }
        public string name { get; internal set; }
        public ControllerType type { get; internal set; }

        /// <summary>The ids of this controller's button elements.</summary>
        internal abstract IList<int> Elements { get; }

        internal abstract bool Held(int element);

        internal abstract bool Down(int element);

        /// <summary>The element's name as a player would read it on screen.</summary>
        internal abstract string ElementName(int element);

        public bool GetAnyButtonDown()
        {
            foreach (int e in Elements)
            {
                if (Down(e)) return true;
            }
            return false;
        }

        internal bool GetAnyButton()
        {
            foreach (int e in Elements)
            {
                if (Held(e)) return true;
            }
            return false;
        }

        public override string ToString()
        {
            return name;
        }
    }

    public sealed class Keyboard : Controller
    {
        private static IList<int> keys;

        internal Keyboard()
        {
            id = 0;
            name = "Keyboard";
            type = ControllerType.Keyboard;
        }

        /// <summary>Every engine key that is not a mouse or joystick button.</summary>
        internal override IList<int> Elements
        {
            get
            {
                if (keys == null)
                {
                    List<int> list = new List<int>();
                    foreach (KeyCode k in Enum.GetValues(typeof(KeyCode)))
                    {
                        string n = k.ToString();
                        if (k == KeyCode.None || n.StartsWith("Mouse") || n.StartsWith("Joystick")) continue;
                        if (!list.Contains((int)k)) list.Add((int)k);
                    }
                    keys = list;
                }
                return keys;
            }
        }

        internal override bool Held(int element) { return Input.GetKey((KeyCode)element); }

        internal override bool Down(int element) { return Input.GetKeyDown((KeyCode)element); }

        internal override string ElementName(int element) { return ((KeyCode)element).ToString(); }
    }

    public sealed class Joystick : Controller
    {
        internal const int ButtonCount = 20;

        private readonly IList<int> buttons;
        private readonly bool[] set = new bool[ButtonCount];
        private readonly bool[] held = new bool[ButtonCount];
        private readonly bool[] heldLastFrame = new bool[ButtonCount];
        private int frame = -1;
        private readonly float[] levels;
        private readonly float[] ends;

        internal Joystick(int id, string name, int motors)
        {
            this.id = id;
            this.name = name;
            type = ControllerType.Joystick;
            levels = new float[motors];
            ends = new float[motors];
            List<int> list = new List<int>();
            for (int b = 0; b < ButtonCount; b++) list.Add(b);
            buttons = list;
        }

        internal override IList<int> Elements { get { return buttons; } }

        internal override bool Held(int element)
        {
            Sync();
            return element >= 0 && element < ButtonCount && held[element];
        }

        internal override bool Down(int element) { return Held(element) && !heldLastFrame[element]; }

        internal override string ElementName(int element) { return "Button " + element; }

        /// <summary>Read from the next frame on, as the engine's keys are. The engine also reads
        /// button n as its key JoystickButtonN, held while any joystick holds button n, as Unity's
        /// Input.anyKey counts it.</summary>
        internal void SetButton(int button, bool down)
        {
            Sync();
            if (button < 0 || button >= ButtonCount) return;
            set[button] = down;
            HostLoop.SetKey(KeyCode.JoystickButton0 + button, InputConfiguration.joysticks.Exists(j => j.set[button]));
        }

        /// <summary>At the first look in a new frame, the buttons set since become this frame's
        /// and the ones before them last frame's.</summary>
        private void Sync()
        {
            if (frame == Time.frameCount) return;
            frame = Time.frameCount;
            Array.Copy(held, heldLastFrame, ButtonCount);
            Array.Copy(set, held, ButtonCount);
        }

        public int vibrationMotorCount { get { return levels.Length; } }

        /// <summary>Sets a motor's level, which falls back to 0 after duration seconds (0: stays on).</summary>
        public void SetVibration(int motorIndex, float motorLevel, float duration)
        {
            if (motorIndex < 0 || motorIndex >= levels.Length) return;
            levels[motorIndex] = Mathf.Clamp01(motorLevel);
            ends[motorIndex] = duration > 0f ? Time.unscaledTime + duration : float.MaxValue;
        }

        public float GetVibration(int motorIndex)
        {
            if (motorIndex < 0 || motorIndex >= levels.Length) return 0f;
            return Time.unscaledTime < ends[motorIndex] ? levels[motorIndex] : 0f;
        }
    }
}
