using UnityEngine;

public static class NGUIToolsAddon
{
    // Sets the alpha of every widget of the object and its children, inactive ones included.
    public static void SetAlphaRecursively(GameObject go, float alpha)
    {
        foreach (UIWidget widget in go.GetComponentsInChildren<UIWidget>(true))
        {
            widget.alpha = alpha;
        }
    }
}
