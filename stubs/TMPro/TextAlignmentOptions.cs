// Stand-in for TextMesh Pro (TMPro): TextAlignmentOptions.
// This is a stand-in written for the plain .NET build.
namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft,
        Top,
        TopRight,
        Left,
        Center,
        Right,
        BottomLeft,
        Bottom,
        BottomRight
    }
}
