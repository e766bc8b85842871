/// <summary>
/// Opens the city screen first, then the family view inside it.
/// </summary>
public class FamilyJumper : BaseTaskJumper
{
    public override void Jump()
    {
        UISystem.Instance.mainUI.ButtonCityOnClick();
        UISystem.Instance.cityUI.ButtonFamilyOnClick();
    }
}
