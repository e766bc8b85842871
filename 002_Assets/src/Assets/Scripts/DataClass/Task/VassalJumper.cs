/// <summary>
/// Opens the city screen, then its vassals view, in that order.
/// </summary>
public class VassalJumper : BaseTaskJumper
{
    public override void Jump()
    {
        UISystem.Instance.mainUI.ButtonCityOnClick();
        UISystem.Instance.cityUI.ButtonVassalsOnClick();
    }
}
