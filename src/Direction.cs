namespace Muffin.DevTools
{
    /// <summary>
    /// The four ways to move on a grid, as the screen shows them: UP is the next row up.
    /// </summary>
    public enum Direction
    {
        UP,
        DOWN,
        LEFT,
        RIGHT
    }
}
