using UnityEngine;
using Rewired;

/// <summary>
/// A button prompt that shows the glyph for the kind of controller in use: the keyboard display
/// for a keyboard (or mouse), the joystick display for a joystick.
/// </summary>
public class ControllerInputDisplay : MonoBehaviour
{
    public GameObject keyboardDisplay;
    public GameObject joystickDisplay;

    public void SetCurrentController(ControllerType type, string controllerName = "")
    {
        bool keyboard = type != ControllerType.Joystick;
        if (keyboardDisplay != null)
        {
            keyboardDisplay.SetActive(keyboard);
        }
        if (joystickDisplay != null)
        {
            joystickDisplay.SetActive(!keyboard);
        }
    }
}
