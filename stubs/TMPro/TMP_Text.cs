// Stand-in for TextMesh Pro (TMPro): TMP_Text, the text component's base.
// This is a stand-in written for the plain .NET build: it draws nothing and only holds what
// the game sets (text and alignment here; colour and rect from Graphic), for the host to show.
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : MaskableGraphic
    {
        public string text = "";
        public TextAlignmentOptions alignment = TextAlignmentOptions.TopLeft;
    }
}
