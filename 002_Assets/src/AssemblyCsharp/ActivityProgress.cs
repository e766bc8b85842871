/// <summary>
/// Tracks one activity entry's progress count, its target total and state.
/// </summary>
public enum ActivityState
{
	Begin,
	UnFinish,
	Finish,
	Received,
}

public class ActivityProgress
{
	public int jobId;
	public int num;
	public int total;
	public ActivityState state;
}
