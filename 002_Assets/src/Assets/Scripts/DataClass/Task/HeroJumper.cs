/// <summary>
/// Jumps straight to the hero screen through the main UI button.
/// </summary>
public class HeroJumper : BaseTaskJumper
{
    public override void Jump()
    {
        UISystem.Instance.mainUI.ButtonHeroOnClick();
    }
}
