// Stand-in for the Rewired input plug-in (not the real library): a player's bindings for one
// controller in one map category ("Default" gameplay, "Menu") and layout.
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

namespace Rewired
{
    public class ActionElementMap
    {
        internal ControllerMap map;
        internal InputAction action;
        internal Pole pole;
        internal int element;

        public string elementIdentifierName
        {
            get { return map.controller.ElementName(element); }
        }

        public KeyCode keyboardKeyCode
        {
            get { return map.controllerType == ControllerType.Keyboard ? (KeyCode)element : KeyCode.None; }
        }
    }

    public class ControllerMap
    {
        internal string categoryName;
        internal string layoutName;
        internal bool enabled = true;
        internal ControllerType controllerType;
        internal Controller controller;
        internal readonly List<ActionElementMap> elements = new List<ActionElementMap>();

        internal ControllerMap(Controller controller, string category, string layout)
        {
            this.controller = controller;
            controllerType = controller.type;
            categoryName = category;
            layoutName = layout;
        }

        internal ActionElementMap Add(string action, Pole pole, int element)
        {
            ActionElementMap m = new ActionElementMap { map = this, action = InputAction.Get(action), pole = pole, element = element };
            elements.Add(m);
            return m;
        }

        /// <summary>The first positive binding of the action, or null.</summary>
        public ActionElementMap GetFirstButtonMapWithAction(string actionName)
        {
            foreach (ActionElementMap m in elements)
            {
                if (m.action.name == actionName && m.pole == Pole.Positive) return m;
            }
            return null;
        }

        /// <summary>Replaces the bindings with those of XML written by ToXmlString.</summary>
        internal void ReadXml(XElement root)
        {
            elements.Clear();
            foreach (XElement e in root.Elements("ActionElementMap"))
            {
                Pole pole = (Pole)System.Enum.Parse(typeof(Pole), (string)e.Attribute("axisContribution"));
                int element;
                KeyCode key;
                if (controller is Joystick)
                {
                    element = (int)e.Attribute("button");
                }
                else if (System.Enum.TryParse((string)e.Attribute("key"), out key))
                {
                    element = (int)key;
                }
                else
                {
                    continue;
                }
                Add((string)e.Attribute("actionName"), pole, element);
            }
        }

        /// <summary>The map's category, layout and bindings as XML (actions by name, keys by engine key name).</summary>
        public string ToXmlString()
        {
            // The XML here carries only category, layout and, per binding, the action name, pole
            // and a button number or key name, and ReadXml reads back just that; Rewired's own map
            // XML holds more fields, such as element identifier ids, so its maps and this stub's
            // do not load in each other.
            XElement root = new XElement("ControllerMap",
                new XAttribute("categoryName", categoryName),
                new XAttribute("layoutName", layoutName));
            foreach (ActionElementMap m in elements)
            {
                XElement e = new XElement("ActionElementMap",
                    new XAttribute("actionName", m.action.name),
                    new XAttribute("axisContribution", m.pole.ToString()));
                if (controller is Joystick) e.Add(new XAttribute("button", m.element));
                else e.Add(new XAttribute("key", ((KeyCode)m.element).ToString()));
                root.Add(e);
            }
            return root.ToString(SaveOptions.DisableFormatting);
        }
    }
}
