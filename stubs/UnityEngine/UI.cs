// Stand-in for Unity's UI holders (host stand-in, see README.md): nothing is drawn.
namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text { get; set; } = "";
    }

    public class Slider : MonoBehaviour
    {
        public float value { get; set; }
    }
}
