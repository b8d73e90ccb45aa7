using UnityEngine;

namespace Belmera.Utils
{
    public static class GUIExtend
    {
        /// <summary>
        /// A label drawn in the current colour over a black outline.
        /// </summary>
        public static void LabelOutlined(Rect position, string text)
        {
            Color color = GUI.color;
            GUI.color = Color.black;
            GUI.Label(new Rect(position.x - 1, position.y - 1, position.width, position.height), text);
            GUI.Label(new Rect(position.x + 1, position.y + 1, position.width, position.height), text);
            GUI.color = color;
            GUI.Label(position, text);
        }
    }
}
