// Stand-in for Unity's uGUI Image (UnityEngine.UI): its sprite and RectTransform; nothing is drawn.
namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Sprite sprite { get; set; }
        public RectTransform rectTransform { get; } = new();
    }
}
