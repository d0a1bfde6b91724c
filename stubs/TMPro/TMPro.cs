// Stand-in for TextMeshPro's TMPro namespace (no Unity here): text components hold their text; no layout, so no link is ever under the pointer.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public struct TMP_LinkInfo
    {
        public string linkId;
        public string GetLinkID() { return linkId; }
    }

    public class TMP_TextInfo
    {
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        [System.NonSerialized] private TMP_TextInfo m_textInfo = new TMP_TextInfo();
        public virtual string text { get { return m_text; } set { m_text = value ?? ""; } }
        public TMP_TextInfo textInfo { get { return m_textInfo; } }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public static class TMP_TextUtilities
    {
        /// <summary>Index of the link at <paramref name="position"/>; nothing is laid out here, so always -1.</summary>
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera) { return -1; }
    }
}
