// Stand-in for TextMesh Pro's UI text component: holds its text.
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProUGUI : MaskableGraphic
    {
        public string text = "";
    }
}
