// Stand-in for TextMeshPro (TMPro: TMP_Text, TextMeshPro, TextMeshProUGUI, TMP_TextInfo): text holders; line count from explicit line breaks (no font metrics).
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_TextInfo
    {
        public int lineCount;
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        public string text { get => m_text; set => m_text = value ?? ""; }

        public TMP_TextInfo GetTextInfo(string text)
        {
            if (string.IsNullOrEmpty(text)) return new TMP_TextInfo();
            string normalized = text.Replace("\r\n", "\n").Replace("<br>", "\n");
            return new TMP_TextInfo { lineCount = normalized.Split('\n').Length };
        }
    }

    public class TextMeshPro : TMP_Text { }

    public class TextMeshProUGUI : TMP_Text { }
}
