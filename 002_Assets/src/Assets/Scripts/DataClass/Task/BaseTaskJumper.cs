/// <summary>
/// 所有任务跳转的基类
/// </summary>
public abstract class BaseTaskJumper
{
    public abstract void Jump();
}
