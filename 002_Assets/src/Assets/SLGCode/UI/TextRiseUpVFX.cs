using UnityEngine;

// Shows a text rising up (a TextRiseUpSubVFX), coloured as good or bad news.
public class TextRiseUpVFX : MonoBehaviour
{
    public static readonly Color PositiveColor = Color.green;
    public static readonly Color NegativeColor = Color.red;

    public TextRiseUpSubVFX subVFX;

    public void PlayTextAnimation(string text, Color color)
    {
        gameObject.SetActive(true);
        subVFX.Init();
        subVFX.SetText(text);
        subVFX.SetTextColor(color);
        subVFX.PlayAnimation();
    }
}
