using UnityEngine;

/// <summary>
/// The object's outline state: outlineColor is the colour shown, highlighted whether it is lit.
/// </summary>
public class OutlineHighlighter : MonoBehaviour
{
    public Color outlineColor;
    public bool highlighted;

    [SerializeField]
    private Color baseColor;

    public void Initialise(Color color)
    {
        baseColor = color;
    }

    public void Highlight(Color color)
    {
        outlineColor = color;
        highlighted = true;
    }

    public void Unhighlight()
    {
        outlineColor = baseColor;
        highlighted = false;
    }
}
