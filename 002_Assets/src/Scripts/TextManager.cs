using SLGSanGuo.DataClass;

/// <summary>
/// The localized texts; null while no texts are loaded or for a missing key.
/// </summary>
public static class TextManager
{
    public static string GetText(string key)
    {
        TextDatas textDatas = DataManager.TextDatas;
        string text;
        if (textDatas != null && textDatas.dict != null && key != null && textDatas.dict.TryGetValue(key, out text))
        {
            return text;
        }
        return null;
    }
}
