// Stand-in for TextMeshPro (TMPro): text components that only hold their text.
namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.MaskableGraphic
    {
        public string text;
    }

    public class TextMeshPro : TMP_Text
    {
    }
}
