/*
 * Sets the UILabel on the same object to the localized text for localizeKey. In Start this happens
 * only when the UI system exists and reports localization ready, and any exception is logged as a
 * warning. BindText can be called later to fill the label.
 */
using System;
using GOLib.Tool;

public class UILabelLocalization : UnityEngine.MonoBehaviour
{
    public string localizeKey;

    static bool loaded = false;

    void Start()
    {
        try
        {
            if (UISystem.Instance != null && UISystem.Instance.IsLocalLizationInited)
            {
                BindText();
            }
        }
        catch (System.Exception e)
        {
            UnityEngine.Debug.LogWarning("UILabelLocalization error : " + e);
            return;
        }
    }

    public void BindText()
    {
        var label = GetComponent<UILabel>();
        label.text = LocalizationTool.GetText(localizeKey);
    }

    void Awake()
    {
        if (!loaded)
        {
            loaded = true;
        }
    }

    static void OnInit()
    {
        if (!loaded)
        {
            loaded = true;
        }
    }

    public static void Init()
    {
    }
}
