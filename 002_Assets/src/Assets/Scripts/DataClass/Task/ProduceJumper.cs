/// <summary>
/// Jumps to the population screen through the main UI's button.
/// </summary>
public class ProduceJumper : BaseTaskJumper
{
    public override void Jump()
    {
        UISystem.Instance.mainUI.ButtonPopulationOnClick();
    }
}
