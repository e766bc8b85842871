using SimpleJson;

/// <summary>
/// Plain field holder for one mail. Nothing here checks that hasAttachment agrees with whether
/// mailRewards is set.
/// </summary>
public class MailData
{
    /// <summary>
    /// mailData的ID
    /// </summary>
    public int Id;
    /// <summary>
    /// 邮件的标题
    /// </summary>
    public string title;
    /// <summary>
    /// 邮件的内容
    /// </summary>
    public string content;
    /// <summary>
    /// 消息发送自哪里
    /// </summary>
    public string from;
    /// <summary>
    /// 消息类型
    /// </summary>
    public int type;
    /// <summary>
    /// 消息时间戳
    /// </summary>
    public long begin;
    /// <summary>
    /// 消息是否已经已近被阅读过
    /// </summary>
    public bool read;
    /// <summary>
    /// 消息是否有奖励
    /// </summary>
    public bool hasAttachment;
    /// <summary>
    /// 消息过期时间
    /// </summary>
    public long endTime;
    /// <summary>
    /// 消息奖励
    /// </summary>
    public JsonObject mailRewards;
    /// <summary>
    /// 消息对战回放需要的pkLogID
    /// </summary>
    public int pkLogId;
}
