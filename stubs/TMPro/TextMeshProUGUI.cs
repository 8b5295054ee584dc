// Stand-in for TextMesh Pro (TMPro): TextMeshProUGUI, the text shown on a UI canvas.
// This is a stand-in written for the plain .NET build.
namespace TMPro
{
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
