/// <summary>
/// UI texts; a missing key shows as the key itself.
/// </summary>
public static class LocalizationTool
{
	public static string GetText(string key)
	{
		string text = TextManager.GetText(key);
		return text != null ? text : key;
	}

	public static bool HasKey(string key)
	{
		return TextManager.GetText(key) != null;
	}
}
