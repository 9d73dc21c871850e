/*
 * Shows the check-in calendar. PanelCheckin reuses or creates one CheckinItem per reward from the
 * ICheckin module and passes each its zero-based index. Each item places itself in a five-column
 * grid, sizes its icon by the reward's limit, draws its privilege badge and marks itself as
 * checked or as today's slot from the shared CheckinInfo count. Check-in and make-up both report
 * to OnCheckin. That callback stamps the latest item, locks the UI for 0.35 s and then shows any
 * gift popup. OnClose clears the items but keeps them for the next open.
 */
using UnityEngine;
using System.Collections.Generic;

public class CheckinItem : MonoBehaviour
{
    /// <summary>
    /// Icon sizes for reward limit 0, limit 1 and any other limit.
    /// </summary>
    private const int MIN_SIZE = 65;
    private const int MIDDLE_SIZE = 87;
    private const int MAX_SIZE = 104;

    /// <summary>
    /// Privilege levels shown as badges on days 3, 6 and 9.
    /// </summary>
    public const int PRIVILEGE_LEVEL_ONE = 1;
    public const int PRIVILEGE_LEVEL_FOUR = 4;
    public const int PRIVILEGE_LEVEL_SEVEN = 7;

    public GameObject objCheckin;
    public GameObject objBlack;
    public GameObject effCur;
    public TweenScale tsCheckin;
    public UICommonIcon texReward;
    public UILabel labelDay;
    public GameObject objPrivilege;
    public UILabel labelIncrement;
    public UILabel labelPLevel;
    public UI2DSprite[] renderExps;
    public Sprite[] spriteExps;

    /// <summary>
    /// Set to null by OnClose through SetData(null), which only clears the icon.
    /// </summary>
    private ActivitySub mData;


    //VIP加成
    private int mPrivilegeLevel;
    /// <summary>
    /// Re-read from the IPrivilege module on every PrivilegeAdd call.
    /// </summary>
    private PrivilegeData mPrivilegeData;

    //设置的公告数据和这是位置
    public void SetData(ActivitySub data, int index = 0)
    {

        mData = data;
        if (mData == null)
        {
            texReward.SetIcon(null, -1);
            return;
        }

        //获取特权数据
        mPrivilegeLevel = InstanceMng.instance.GetLogicModule<IPrivilege>().privilegeLevel;

        objPrivilege.SetActive(false);
        //签到 
        PrivilegeLevel(mPrivilegeLevel);
        //特权加成
        PrivilegeAdd(index + 1);
        //标签7,14,21
        labelDay.gameObject.SetActive(true);
        labelDay.text = mData.target.ToString();

        //设置位置
        float _pos=0;
        // Five items per row, 170 apart across and 135 down. Index 7 lands at x = 2*170 = 340, y =
        // -135.
        _pos = (index % 5)* 170f;
        transform.localPosition = new Vector3(_pos, (index / 5) * -135, 0);

        //设置大小

        if (mData.limit == 0)
        {
            texReward.size = MIN_SIZE;
        }
        else if (mData.limit == 1)
        {
            texReward.size = MIDDLE_SIZE;
        }
        else
        {
            texReward.size = MAX_SIZE;
        }

        // Only index 14 hides the day label, since 15 is a multiple of 3.
        if ((index + 1) % 3 == 0)
        {
            if (index == 14)
            {
                labelDay.gameObject.SetActive(false);
            }

        }

        texReward.SetCommonIcon(data.displayData);


        CheckinInfo info = InstanceMng.instance.GetLogicModule<ICheckin>().checkinInfo;

        // With checkinCount 4 and today not yet checked in, items 0 to 3 are stamped and item 4
        // shows the current-day effect.
        SetCheckin(index < info.checkinCount);
        effCur.SetActive(index == info.checkinCount && !info.checkin);
    }

    public void PrivilegeAdd(int index)
    {

        // index here is the 1-based day.
        mPrivilegeData = InstanceMng.instance.GetLogicModule<IPrivilege>().privilegeData;

        //特权签到
        if (mPrivilegeLevel == 0)
        {
            if (index == 3)
            {
                objPrivilege.SetActive(true);
                PrivilegeLevel(PRIVILEGE_LEVEL_ONE);
            }

            if (index == 6)
            {
                objPrivilege.SetActive(true);
                PrivilegeLevel(PRIVILEGE_LEVEL_FOUR);
            }

            if (index == 9)
            {
                objPrivilege.SetActive(true);
                PrivilegeLevel(PRIVILEGE_LEVEL_SEVEN);
            }
        }
        else
        {
            if (mPrivilegeLevel < PRIVILEGE_LEVEL_FOUR)
            {
                if (index == 6)
                {
                    objPrivilege.SetActive(true);
                    PrivilegeLevel(PRIVILEGE_LEVEL_FOUR);
                }
            }

            if (mPrivilegeLevel < PRIVILEGE_LEVEL_SEVEN)
            {
                if (index == 9)
                {
                    objPrivilege.SetActive(true);
                    PrivilegeLevel(PRIVILEGE_LEVEL_SEVEN);
                }
            }

            for (int i = 0; i < mPrivilegeData.privileges.Count; i++)
            {
                if (mPrivilegeLevel == mPrivilegeData.privileges[i].level)
                {
                    for (int j = 0; j < mPrivilegeData.privileges[i].items.Count; j++)
                    {
                        if (mPrivilegeData.privileges[i].items[j].type == PrivilegeItem.TYPE_CHECKIN)
                        {
                            if (index == mPrivilegeData.privileges[i].items[j].target)
                            {
                                int _increment = mPrivilegeData.privileges[i].items[j].increment;
                                if (_increment == 0)
                                {
                                    objPrivilege.SetActive(false);
                                }
                                else if (_increment != 0)
                                {
                                    objPrivilege.SetActive(true);
                                    labelIncrement.text = string.Format(InstanceMng.instance.GetDesc(370014), _increment);
                                    labelPLevel.text = mPrivilegeLevel.ToString();
                                }
                            }
                        }
                    }
                }

            }
        }
    }

    //签到 
    private void PrivilegeLevel(int num)
    {
        // The number is split into decimal digits, most significant first, so 12 becomes [1, 2].
        // Each renderer shows the sprite at its digit's position in spriteExps. Spare renderers
        // are hidden, and digits beyond renderExps.Length are dropped. A 0 gives no digits, so
        // every renderer hides.
        List<int> digits = new List<int>();

        digits.Clear();
        while (num > 0)
        {
            digits.Add(num % 10);
            num /= 10;
        }

        digits.Reverse();

        for (int i = 0; i < renderExps.Length; i++)
        {
            UI2DSprite render = renderExps[i];

            if (i < digits.Count)
            {
                render.sprite2D = spriteExps[digits[i]];
                render.gameObject.SetActive(true);
            }
            else
            {
                render.gameObject.SetActive(false);
            }
        }
    }

    public void SetCheckin(bool val)
    {
        if (val)
        {
            objCheckin.SetActive(true);
            objBlack.SetActive(true);
            // The checked-in tint is gray at 146/255, about 0.573 on each channel.
            texReward.color = new Color(1f / 255 * 146, 1f / 255 * 146, 1f / 255 * 146);
        }
        else
        {
            objCheckin.SetActive(false);
            objBlack.SetActive(false);
            texReward.color = Color.white;
        }
    }

    public void PlayerCheckin()
    {
        SetCheckin(true);
        effCur.SetActive(false);
        // Rewinding first lets the stamp animation play again on an item that is already checked.
        tsCheckin.ResetToBeginning();
        tsCheckin.PlayForward();
    }
}

public class PanelCheckin : PanelLogic
{
    public GameObject pfCheckinItem;
    public Transform tfCheckinGroup;
    public UIButton btnCheckin;
    public UIButton btnComplete;

    public UILabel labelComplete;
    public UILabel labelCheckinCount;

    //今日奖励
    public UILabel labelReward;
    //签到
    public UILabel labelCheckin;
    //补签
    public UILabel labelAddCheck;
    //七天
    public UILabel labelDay;
    //连续签到
    public UILabel labelEndCheckin;

    /// <summary>
    /// Cached once in Awake and never fetched again. UpdateInfo and OnCheckin read its fields after
    /// each request.
    /// </summary>
    private CheckinInfo mCheckinInfo;
    /// <summary>
    /// Holds OnCheckin's gift flag until UnlockCheckin reads it.
    /// </summary>
    private bool mViewGift;

    private List<CheckinItem> mItems = new List<CheckinItem>();

    public PanelCheckin()
    {
    }

    public void OnClickBack()
    {
        InstanceMng.instance.uiMng.SetState(UIState.LOBBY);
    }

    public void OnClickCheckin()
    {
        InstanceMng.instance.GetLogicModule<ICheckin>().Checkin(new LogicGiftCallback(OnCheckin));
    }

    private void OnCheckin(int statusCode, bool gift)
    {
        if (statusCode == 0)
        {
            btnCheckin.isEnabled = !mCheckinInfo.checkin;
            btnComplete.isEnabled = mCheckinInfo.diamondNeeded != 0;
            labelCheckinCount.text = mCheckinInfo.checkinCount.ToString();
            labelComplete.text = string.Format(InstanceMng.instance.GetDesc(160001), mCheckinInfo.makeupCount);

            // checkinCount - 1 is the day that was just filled, so a count of 5 stamps item 4.
            // After a make-up while today is still open, the next item gets the current-day
            // effect, guarded against running past the last item.
            CheckinItem item = mItems[mCheckinInfo.checkinCount - 1];
            item.PlayerCheckin();
            if (mCheckinInfo.checkin == false && mCheckinInfo.checkinCount < mItems.Count)
            {
                mItems[mCheckinInfo.checkinCount].effCur.SetActive(true);
            }
            // The lock key must match the one in UnlockCheckin. Input stays blocked for 0.35 s
            // while the stamp plays, then the gift popup opens if the request granted one.
            UILocker.LockUI("PanelCheckin::OnCheckin");
            mViewGift = gift;
            Invoke("UnlockCheckin", 0.35f);
        }
    }

    private void UnlockCheckin()
    {
        if (mViewGift)
        {
            mViewGift = false;
            PopupMng.Show(UIState.GIFT);
        }
        UILocker.UnlockUI("PanelCheckin::OnCheckin");
    }

    public void OnClickComplete()
    {
        // Make-up confirms the diamond cost, checks the balance locally and sends its result to
        // the same OnCheckin.
        PopupMsgBox.Alert(string.Empty, string.Format(InstanceMng.instance.GetDesc(40005), mCheckinInfo.diamondNeeded), (obj) =>
        {
            User user = InstanceMng.instance.GetLogicModule<IUser>().user;
            if (user.diamondValue >= mCheckinInfo.diamondNeeded)
                InstanceMng.instance.GetLogicModule<ICheckin>().Makeup(new LogicGiftCallback(OnCheckin));
            else
                PopupMng.Show(UIState.RECHARGE);
        });
    }

    void Awake()
    {
        mCheckinInfo = InstanceMng.instance.GetLogicModule<ICheckin>().checkinInfo;

        //今日奖励
        labelReward.text = InstanceMng.instance.GetDesc(160002);// "今日奖励： ";
        //连续签到
        labelEndCheckin.text = InstanceMng.instance.GetDesc(160003);//连续签到：
        //签到
        labelCheckin.text = InstanceMng.instance.GetDesc(160004);//签到
        //补签
        labelAddCheck.text = InstanceMng.instance.GetDesc(160005); //补签
        //七天
        labelDay.text = InstanceMng.instance.GetDesc(160006);

    }

    protected override void OnOpen()
    {
        UpdateInfo();
    }

    protected override void OnClose()
    {
        // Items are kept in mItems for reuse and are only cleared, not destroyed.
        for (int i = 0; i < mItems.Count; i++)
            mItems[i].SetData(null);
    }

    private void UpdateInfo()
    {
        btnCheckin.isEnabled = !mCheckinInfo.checkin;
        btnComplete.isEnabled = mCheckinInfo.diamondNeeded != 0;
        labelCheckinCount.text = mCheckinInfo.checkinCount.ToString();
        labelComplete.text = string.Format(InstanceMng.instance.GetDesc(160001), mCheckinInfo.makeupCount);

        List<ActivitySub> rewards = InstanceMng.instance.GetLogicModule<ICheckin>().rewards;
        for (int i = 0; i < rewards.Count; i++)
        {
            CheckinItem item = null;
            // Existing items are reused by position, and new ones are instantiated only for
            // rewards beyond the pool. Each is named with a three-digit index, such as
            // CheckinItem007. Pooled items past rewards.Count are left unchanged.
            if (i < mItems.Count)
            {
                item = mItems[i];
                item.gameObject.SetActive(true);
            }
            else
            {
                GameObject go = GameTool.Inst(pfCheckinItem, tfCheckinGroup);
                item = go.GetComponent<CheckinItem>();
                item.name = string.Format("CheckinItem{0:000}", i);
                mItems.Add(item);
            }
            item.SetData(rewards[i], i);
        }
    }
}
