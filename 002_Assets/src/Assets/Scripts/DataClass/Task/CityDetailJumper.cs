/// <summary>
/// Opens the city screen, then the hometown detail view within it.
/// </summary>
public class CityDetailJumper : BaseTaskJumper
{
    public override void Jump()
    {
        UISystem.Instance.mainUI.ButtonCityOnClick();
        UISystem.Instance.cityUI.CityComponentHomeTownOnClick();
    }
}
