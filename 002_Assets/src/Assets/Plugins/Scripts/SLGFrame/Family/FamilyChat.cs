/// <summary>
/// One family chat line: who said it, when, and what.
/// </summary>
public class FamilyChat
{
    public string name;
    public long time;
    public string words;
}
