// Stand-in for TextMeshProUGUI (TMPro): UI text.
namespace TMPro
{
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
