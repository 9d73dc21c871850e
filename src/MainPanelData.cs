/// <summary>
/// Flags and counts for the main panel, with STATE_ codes for hunterState.
/// </summary>
public class MainPanelData
{
    /// <summary>
    /// 空
    /// </summary>
    public const int STATE_NULL = 0;

    /// <summary>
    /// 未领取
    /// </summary>
    public const int STATE_READY = 1;

    /// <summary>
    /// 还没到时间
    /// </summary>
    public const int STATE_BACK = 2;

    /// <summary>
    /// cd中
    /// </summary>
    public const int STATE_CD = 3;
    public int mailCount;

    public bool hasBooth;

    public bool checkin;

    public long animalIdLighted;

    public int activityType;

    public bool haveDiaryGift;

    public bool shipping;

    public bool achieve;

    public bool hasInvitation;

    public bool hasFusionResult;

    /// <summary>
    /// STATE_NULL:未生成, STATE_READY:还没领取,STATE_BACK:已领取但没到下个时间,STATE_CD:cd中
    /// </summary>
    public int hunterState;

    /// <summary>
    /// These level-reward states are instance fields, not const like the STATE_ codes above, so
    /// each object holds its own copy and they are read through an instance.
    /// </summary>
    public int STATE_NO_LEVEL_REWARD = 0;
    public int STATE_HAVE_LEVEL_REWARD = 1;
    public int STATE_HAVE_DRAW_LEVEL_REWARD = 2;


}
