// Stand-in for the TextMeshPro text components (not TextMeshPro): text, colour and font size are kept; nothing is
// drawn. The console prints world-space texts (not TextMeshProUGUI) with `screen`.
using System.Globalization;
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : MonoBehaviour
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
        public float fontSize { get; set; } = 36f;

        // Stand-in only: the text colour's alpha, for the console's `objects`.
        public override string StandInState() => "alpha=" + color.a.ToString("0.##", CultureInfo.InvariantCulture);
    }

    public class TextMeshProUGUI : TMP_Text { }
}
