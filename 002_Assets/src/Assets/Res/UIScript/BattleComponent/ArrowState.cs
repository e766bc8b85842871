/// <summary>
/// The arrow's display states, hidding, showing and loop, numbered from zero.
/// </summary>
public enum ArrowState
{
    hidding,
    showing,
    loop,
}
