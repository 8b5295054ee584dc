/// <summary>
/// A pair of whole numbers, such as a cell's column and row, set in the inspector.
/// </summary>
[System.Serializable]
public struct IntVector2
{
    public int x;
    public int y;

    public IntVector2(int x, int y)
    {
        this.x = x;
        this.y = y;
    }
}
