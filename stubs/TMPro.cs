// Stand-in for TextMesh Pro's text component (TMPro): its text and rich-text switch; nothing is drawn.
namespace TMPro
{
    public class TMP_Text : UnityEngine.MonoBehaviour
    {
        public string text { get; set; } = "";
        public bool richText { get; set; } = true;
    }
}
