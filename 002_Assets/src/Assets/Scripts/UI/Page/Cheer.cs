// Whether the armies on the battle field are cheering (hopping) or standing still.
public enum Cheer
{
    /// <summary>
    /// Listed first, so it is zero and the default Cheer value.
    /// </summary>
    NoCheer,
    Cheering,
}
