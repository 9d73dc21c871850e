/*
 * Runs the activity menu: it fills a fixed set of ActItem slots from the activity module and shows
 * an extra entry only to white-type users. Open and close animations play while UI input is
 * locked, and closing pops the UI state only after the close wait ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PanelActivity : PanelLogic
{
    /// <summary>
    /// Activity count for which only the first six slots are filled directly.
    /// </summary>
    public const int SixActivity = 6;
    public Animator anmActivity;
    public ActItem[] actItems;
	public UILabel labelActivity;
    public UILabel labelUnhold00;
    public UILabel labelHot00;
    public UILabel labelUnhold01;
    public UILabel labelHot01;
    public UILabel labelUnhold02;
    public UILabel labelHot02;
    public UILabel labelUnhold03;
    public UILabel labelHot03;
    public UILabel labelUnhold04;
    public UILabel labelHot04;
    public UILabel labelUnhold05;
    public UILabel labelHot05;
    public UILabel labelUnhold06;
    public UILabel labelHot06;
    public GameObject objSevenEnter;
    
    public void OnClickBack()
    {
        StartCoroutine(PlayEnd());
    }
    protected override void OnOpen()
    {
        WhiteList();
        UpdateInfo();
        StartCoroutine(PlayBegin());
    }
    protected override void OnClose()
    {
        for (int i = 0; i < actItems.Length; i++)
        {
            ActItem item = actItems[i];
            item.SetData(null);
        }
    }
    IEnumerator PlayBegin()
    {
        // Input stays locked for 0.75 s under the key "PlayBegin", and the unlock must use the
        // same key.
        UILocker.LockUI("PlayBegin");
        anmActivity.enabled = true;
        yield return new WaitForSeconds(0.75f);
        UILocker.UnlockUI("PlayBegin");
    }
    IEnumerator PlayEnd()
    {
        UILocker.LockUI("PlayEnd");
        // Jumps to the closing animation with zero blend time. The state is popped only after the
        // 0.75 s wait, so the animation can play out.
        anmActivity.CrossFade("Activity_02", 0f);
        yield return new WaitForSeconds(0.75f);
        UILocker.UnlockUI("PlayEnd");
        InstanceMng.instance.uiMng.PopState();
    }
    void Awake()
    {
        // Every slot's unhold and hot labels receive the same two description strings.
        labelActivity.text = InstanceMng.instance.GetDesc(210001);
        labelUnhold00.text = InstanceMng.instance.GetDesc(150004);
        labelHot00.text = InstanceMng.instance.GetDesc(150013);
        labelUnhold01.text = InstanceMng.instance.GetDesc(150004);
        labelHot01.text = InstanceMng.instance.GetDesc(150013);
        labelUnhold02.text = InstanceMng.instance.GetDesc(150004);
        labelHot02.text = InstanceMng.instance.GetDesc(150013);
        labelUnhold03.text = InstanceMng.instance.GetDesc(150004);
        labelHot03.text = InstanceMng.instance.GetDesc(150013);
        labelUnhold04.text = InstanceMng.instance.GetDesc(150004);
        labelHot04.text = InstanceMng.instance.GetDesc(150013);
        labelUnhold05.text = InstanceMng.instance.GetDesc(150004);
        labelHot05.text = InstanceMng.instance.GetDesc(150013);
        labelUnhold06.text = InstanceMng.instance.GetDesc(150004);
        labelHot06.text = InstanceMng.instance.GetDesc(150013);
    }
	public void WhiteList()
    {
        User user = InstanceMng.instance.GetLogicModule<IUser>().user;
        // The extra entry is shown only for white-type users and hidden for everyone else.
        if (user.type == User.TYPE_WHITE)
        {
            objSevenEnter.SetActive(true);
        }
        else
        {
            objSevenEnter.SetActive(false);
        }
    }
    private void UpdateInfo()
    {
        List<ActivityAccessItem> activitys = InstanceMng.instance.GetLogicModule<IActivity>().activitys;
        // With exactly six activities, only the first six slots are set and any further slot keeps
        // its data. Otherwise every slot is set, and slots past the end of the list get null,
        // which clears their picture.
        if (activitys.Count == PanelActivity.SixActivity)
        {
            for (int i = 0; i < PanelActivity.SixActivity; i++)
            {
                ActItem item = actItems[i];
                item.SetData(activitys[i]);
            }
        }
        else
        {
            for (int i = 0; i < actItems.Length; i++)
            {
                ActItem item = actItems[i];
                item.SetData(i < activitys.Count ? activitys[i] : null);
            }
        }
    }
}
