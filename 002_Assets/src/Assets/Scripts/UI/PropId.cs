/// <summary>
/// Prop ids with explicit values; Empty is 0, meaning no prop.
/// </summary>
public enum PropId
{
    Empty = 0,
    RenamingProp = 1,
    MovingAccelerationProp = 1006,
}
