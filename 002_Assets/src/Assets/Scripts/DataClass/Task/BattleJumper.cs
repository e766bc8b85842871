/// <summary>
/// Jumps to the army screen through the main UI's army button.
/// </summary>
public class BattleJumper : BaseTaskJumper
{
    public override void Jump()
    {
        UISystem.Instance.mainUI.ButtonArmyOnClick();
    }
}
