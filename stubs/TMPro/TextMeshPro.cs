// Stand-in for TextMeshPro (TMPro): world-space text.
namespace TMPro
{
    public class TextMeshPro : TMP_Text
    {
    }
}
