// Stand-in for the Unity engine's UnityEngine.UI, not Unity itself: the values the scripts read and set.
// Layout and drawing are the renderer's part and are not done here.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class InputField : MonoBehaviour
    {
        public string text = "";
    }

    public class Text : MonoBehaviour
    {
        public string text = "";
    }

    public class Scrollbar : MonoBehaviour
    {
        public float value;
    }

    public class Dropdown : MonoBehaviour
    {
        public int value;
        public List<OptionData> options = new List<OptionData>();

        public class OptionData
        {
            public string text;
        }
    }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}
