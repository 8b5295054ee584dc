// Stand-in for the Rewired input plug-in (not the real library): the kinds of controller.
namespace Rewired
{
    public enum ControllerType
    {
        Keyboard = 0,
        Mouse = 1,
        Joystick = 2
    }

    /// <summary>Which side of an axis an element drives (buttons drive the positive side).</summary>
    public enum Pole
    {
        Positive = 0,
        Negative = 1
    }
}
