/// <summary>
/// Jumps straight to the workshop screen through the main UI button.
/// </summary>
public class WorkshopJumper : BaseTaskJumper
{
    public override void Jump()
    {
        UISystem.Instance.mainUI.ButtonWorkshopOnClick();
    }
}
