/// <summary>
/// Opens the city screen, then its army training view, in that order.
/// </summary>
public class ArmyTrainJumper : BaseTaskJumper
{
    public override void Jump()
    {
        UISystem.Instance.mainUI.ButtonCityOnClick();
        UISystem.Instance.cityUI.ButtonArmyTrainOnClick();
    }
}
