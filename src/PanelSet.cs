/*
 * A settings panel that toggles the music and sound flags on the shared user config and switches
 * between a main view and three sub-views: a help list, a timed credits display and a contact
 * form. Awake caches the config, fills every label from the description lookup and lays out the
 * help items once. OnOpen then syncs the two check boxes with the stored flags. Each sub-view is
 * opened by hiding objMain and activating its own root, and its close handler reverses that. The
 * contact form rejects an empty title or body with a popup; otherwise it sends a Contact request
 * and pops the panel's UI state.
 */
using UnityEngine;

public class PanelSet : PanelLogic
{
    public GameObject objMain;
    public UICheckBoxButton checkMusic;
    public UICheckBoxButton checkSound;
    public UILabel labelMainHelp;
    public UILabel labelMainProducer;
    public UILabel labelMainContact;
    public UILabel labelSet;

    public GameObject objHelp;
    public UILabel labelHelp;
    public UILabel labelHelpContact;

    public GameObject objProducer;
    public GameObject objLeft;
    public GameObject objRight;
    public TweenPosition tpContext;
    public UILabel labelProducer;

    public GameObject objContact;
    public UILabel labelContact;
    public UILabel labelContactTitle;
    public UILabel labelContactContent;
    public UILabel labelContactQQ;
    public UILabel labelContactBaidu;
    public UILabel labelContactSend;
    public UIInput inputContactTile;
    public UIInput inputContactContent;

    public UILabel labelHelpTitle01;
    public UILabel labelHelpDesc01;
    public UILabel labelHelpTitle02;
    public UILabel labelHelpDesc02;
    public UILabel labelHelpTitle03;
    public UILabel labelHelpDesc03;
    public UILabel labelHelpTitle04;
    public UILabel labelHelpDesc04;
    public UILabel labelHelpTitle05;
    public UILabel labelHelpDesc05;
    public UILabel labelHelpTitle06;
    public UILabel labelHelpDesc06;
    public UILabel labelHelpTitle07;
    public UILabel labelHelpDesc07;
    public UILabel labelHelpTitle08;
    public UILabel labelHelpDesc08;
    public UILabel labelHelpTitle09;
    public UILabel labelHelpDesc09;
    public UILabel labelHelpTitle10;
    public UILabel labelHelpDesc10;
    public UILabel labelHelpTitle11;
    public UILabel labelHelpDesc11;
    public UILabel labelHelpTitle12;
    public UILabel labelHelpDesc12;
    public UILabel labelHelpTitle13;
    public UILabel labelHelpDesc13;
    public UILabel labelHelpTitle14;
    public UILabel labelHelpDesc14;
    public UILabel labelContactUs;

    public UILabel labelTitleNum;
    public UILabel labelWordCount;

    /// <summary>
    /// Help item roots, positioned by EnterHelp in array order; index i is paired with the height
    /// of description label i+1.
    /// </summary>
    public Transform[] tfHelpItems;

    /// <summary>
    /// Stays null until Awake runs, so the toggle handlers and UpdateInfo depend on Awake having
    /// run first.
    /// </summary>
    private UserConfig mCfg = null;
	public PanelSet()
    {

    }

    public void OnClickBack()
    {
        InstanceMng.instance.uiMng.PopState();
    }

    public void OnClickMusic()
    {
        // The stored flag is flipped first and then copied onto the check box, so the box always
        // ends up showing the config value rather than its own toggled state.
        mCfg.Music = !mCfg.Music;
        checkMusic.isOn = mCfg.Music;
    }

    public void OnClickSound()
    {
        mCfg.Sound = !mCfg.Sound;
        checkSound.isOn = mCfg.Sound;
    }

    public void OnClickHelp()
    {
        ShowHelp();
    }

    public void OnClickProducer()
    {
        ShowProducer();
    }

    public void OnClickContact()
    {
        ShowContact();        
    }

    public void OnClickSubmit()
    {
        OnSubmit();
    }

    public void OnClickCloseContact()
    {
        objContact.SetActive(false);
        objMain.SetActive(true);
    }

    public void OnClickCloseHelp()
    {
        objHelp.SetActive(false);
        objMain.SetActive(true);
    }

    public void OnClickCloseProducer()
    {
        // CancelInvoke drops any pending ViewLeft, ViewRight or ViewContext step, so closing
        // mid-sequence cannot reactivate objLeft or objRight after the view is hidden. Resetting
        // the tween makes the next open play it from its start.
        CancelInvoke();
        objProducer.SetActive(false);
        objLeft.SetActive(false);
        objRight.SetActive(false);
        tpContext.ResetToBeginning();
        objMain.SetActive(true);
    }

	void Awake()
	{
        mCfg = InstanceMng.instance.userCfg;
        // ContextEnd removes itself when it runs, so this registration is served only by the first
        // completed play of the tween.
        EventDelegate.Add(tpContext.onFinished, ContextEnd);
        labelSet.text = InstanceMng.instance.GetDesc(240001);
        labelMainHelp.text = InstanceMng.instance.GetDesc(240002);
        labelMainProducer.text = InstanceMng.instance.GetDesc(240003);
        labelMainContact.text = InstanceMng.instance.GetDesc(240004);

        labelContact.text = InstanceMng.instance.GetDesc(240004);
        labelContactTitle.text = InstanceMng.instance.GetDesc(310001);
        labelContactContent.text = InstanceMng.instance.GetDesc(310002);
        labelContactSend.text = InstanceMng.instance.GetDesc(310003);
        labelContactQQ.text = InstanceMng.instance.GetDesc(310004);
        labelContactBaidu.text = InstanceMng.instance.GetDesc(310005);

        labelHelp.text = InstanceMng.instance.GetDesc(240002);
        labelHelpContact.text = InstanceMng.instance.GetDesc(240004);
        labelHelpTitle01.text = InstanceMng.instance.GetDesc(270001);
        labelHelpDesc01.text = InstanceMng.instance.GetDesc(270002);
        labelHelpTitle02.text = InstanceMng.instance.GetDesc(270003);
        labelHelpDesc02.text = InstanceMng.instance.GetDesc(270004);
        labelHelpTitle03.text = InstanceMng.instance.GetDesc(270005);
        labelHelpDesc03.text = InstanceMng.instance.GetDesc(270006);
        labelHelpTitle04.text = InstanceMng.instance.GetDesc(270007);
        labelHelpDesc04.text = InstanceMng.instance.GetDesc(270008);
        labelHelpTitle05.text = InstanceMng.instance.GetDesc(270009);
        labelHelpDesc05.text = InstanceMng.instance.GetDesc(270010);
        labelHelpTitle06.text = InstanceMng.instance.GetDesc(270011);
        labelHelpDesc06.text = InstanceMng.instance.GetDesc(270012);
        labelHelpTitle07.text = InstanceMng.instance.GetDesc(270013);
        labelHelpDesc07.text = InstanceMng.instance.GetDesc(270014);
        labelHelpTitle08.text = InstanceMng.instance.GetDesc(270015);
        labelHelpDesc08.text = InstanceMng.instance.GetDesc(270016);
        labelHelpTitle09.text = InstanceMng.instance.GetDesc(270017);
        labelHelpDesc09.text = InstanceMng.instance.GetDesc(270018);
        labelHelpTitle10.text = InstanceMng.instance.GetDesc(270019);
        labelHelpDesc10.text = InstanceMng.instance.GetDesc(270020);
        labelHelpTitle11.text = InstanceMng.instance.GetDesc(270021);
        labelHelpDesc11.text = InstanceMng.instance.GetDesc(270022);
        labelHelpTitle12.text = InstanceMng.instance.GetDesc(270023);
        labelHelpDesc12.text = InstanceMng.instance.GetDesc(270024);
        labelHelpTitle13.text = InstanceMng.instance.GetDesc(270025);
        labelHelpDesc13.text = InstanceMng.instance.GetDesc(270026);
        labelHelpTitle14.text = InstanceMng.instance.GetDesc(270027);
        labelHelpDesc14.text = InstanceMng.instance.GetDesc(270028);
        labelContactUs.text = InstanceMng.instance.GetDesc(270029);
        // Called after the help descriptions get their text, since the layout reads the heights of
        // those labels.
        EnterHelp();

        labelTitleNum.text = InstanceMng.instance.GetDesc(310009);
        labelWordCount.text = InstanceMng.instance.GetDesc(310010);
    }

    protected override void OnOpen()
    {
        // The check boxes are refreshed on every open, not just once in Awake, so they show the
        // current config flags each time.
        UpdateInfo(); 
    }

    protected override void OnClose()
    {

    }

    void UpdateInfo()
    {
        checkMusic.isOn = mCfg.Music;
        checkSound.isOn = mCfg.Sound;
    }

    /// <summary>
    /// Stacks the help items downward: each item is placed at yPos, then yPos drops by its
    /// description height plus 67. With heights 40 and 100, the items land at 0, -107 and -274. The
    /// loop stops at the shorter of tfHelpItems and the fourteen heights, so any extra transforms
    /// keep their positions.
    /// </summary>
    void EnterHelp()
    {
        int[] descHeights = new int[] { 
            labelHelpDesc01.height,
            labelHelpDesc02.height,
            labelHelpDesc03.height,
            labelHelpDesc04.height,
            labelHelpDesc05.height,
            labelHelpDesc06.height,
            labelHelpDesc07.height,
            labelHelpDesc08.height,
            labelHelpDesc09.height,
            labelHelpDesc10.height,
            labelHelpDesc11.height,
            labelHelpDesc12.height,
            labelHelpDesc13.height,
            labelHelpDesc14.height,
        };
        int yPos = 0;
        for (int i = 0; i < tfHelpItems.Length && i < descHeights.Length; ++i)
        {
            tfHelpItems[i].localPosition = new Vector3(0, yPos, 0);
            yPos -= (descHeights[i] + 67);
        }        
    }

    void ShowHelp()
    {
        objMain.SetActive(false);
        objHelp.SetActive(true);
    }

    void ShowContact()
    {
        objMain.SetActive(false);
        objContact.SetActive(true);
    }

    void OnSubmit()
    {
        // Both checks use the stripped text, so an input made only of NGUI markup counts as empty
        // and is rejected with its own message.
        if (string.IsNullOrEmpty(getTitle()))
        {
            PopupMsg.Show(InstanceMng.instance.GetDesc(310007));
            return;
        }
        if (string.IsNullOrEmpty(getContent()))
        {
            PopupMsg.Show(InstanceMng.instance.GetDesc(310008));
            return;
        }

        // getTitle and getContent are evaluated again here, so the request carries the same
        // stripped text that passed the checks.
        Contact ct = new Contact();
        ct.name = getTitle();
        ct.value = getContent();
        // The version field is sent as the fixed string "7".
        ct.version = 7.ToString();
        // The request goes to the IContact logic module. The confirmation popup and the state pop
        // follow immediately, without waiting on any result from Quest.
        InstanceMng.instance.GetLogicModule<IContact>().Quest(ct);
        PopupMsg.Show(InstanceMng.instance.GetDesc(310006));
        InstanceMng.instance.uiMng.PopState();
    }

    string getTitle()
    {
        return NGUIText.StripSymbols(inputContactTile.value);
    }

    string getContent()
    {
        return NGUIText.StripSymbols(inputContactContent.value);
    }

    /// <summary>
    /// Starts a chain of one-second Invoke steps: ViewLeft shows objLeft, ViewRight shows objRight,
    /// and ViewContext plays tpContext, so the tween starts about three seconds after opening.
    /// Invoke looks methods up by their name strings, so renaming any of these three methods breaks
    /// the chain without a compile error.
    /// </summary>
    void ShowProducer()
    {
        objMain.SetActive(false);
        objProducer.SetActive(true);
        Invoke("ViewLeft", 1);
        labelProducer.text = InstanceMng.instance.GetDesc(240003);
    }

    void ViewLeft()
    {
        objLeft.SetActive(true);
        Invoke("ViewRight", 1);
    }

    void ViewRight()
    {
        objRight.SetActive(true);
        Invoke("ViewContext", 1.0f);
    }

    void ViewContext()
    {
        tpContext.PlayForward();
    }

    void ContextEnd()
    {
        // Unhooks itself from onFinished, so later plays of tpContext finish without calling this
        // method.
        EventDelegate.Remove(tpContext.onFinished, ContextEnd);
    }
}
