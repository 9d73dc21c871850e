/*
 * Runs the login panel. On start it hides help and sets the network server endpoint. It then
 * either waits for an SDK login event or logs in directly with a typed account, and the login
 * callback loads the Loading scene. It also swaps a contact form with the effects root and sends a
 * title and content through the contact module. All labels are filled from description ids in
 * Awake, which Unity runs before Start.
 */
using UnityEngine;
using System.Collections;

public class PanelLogin : PanelLogic
{
    public GameObject objHelp;
    public GameObject objLogin;

    public UIInput input;

    public GameObject objEffectRoot;
    public GameObject objContact;
    public UIInput inputContactTile;
    public UIInput inputContactContent;

    public UILabel labelContact;
    public UILabel labelContactTitle;
    public UILabel labelContactContent;
    public UILabel labelContactQQ;
    public UILabel labelContactBaidu;
    public UILabel labelContactSend;

    public UILabel labelTitleNum;
    public UILabel labelWordCount;

    /// <summary>
    /// Runs as a coroutine. The SDK login handler is attached before the one-frame yield, so it is
    /// already attached when AutoLogin is called afterwards.
    /// </summary>
    private IEnumerator Start()
    {
        OnClickOut();
        SDKWrapper.LoginEvent += OnSDKLogin;
        yield return null;

        if (SDKWrapper.IsThirdLogin())
        {
            SDKWrapper.AutoLogin();
        }

    }

    /// <summary>
    /// Detaches itself first, so a repeated SDK event cannot start a second login. The bindLogin
    /// flag is passed through to the main state.
    /// </summary>
    void OnSDKLogin(bool bindLogin = false)
    {
        SDKWrapper.LoginEvent -= OnSDKLogin;
        InstanceMng.instance.mainState.Login(OnLogin, bindLogin);
    }

    public void OnClickLogin()
    {
        if (SDKWrapper.IsThirdLogin())
        {
            SDKWrapper.Login(string.Empty);
        }
        else
        {
            // Symbols are stripped from the typed account. An empty result leaves any previously
            // stored account unchanged.
            string account = NGUIText.StripSymbols(input.value);
            if (string.IsNullOrEmpty(account) == false)
            {
                InstanceMng.instance.uiInfo.account = account;
            }

            // This path logs in directly, so the SDK handler is removed here; a later SDK event
            // would otherwise trigger another login.
            SDKWrapper.LoginEvent -= OnSDKLogin;
            InstanceMng.instance.mainState.Login(OnLogin, false);
        }
    }

    /// <summary>
    /// Each label text comes from the description table by id.
    /// </summary>
    void Awake()
    {
        labelContact.text = InstanceMng.instance.GetDesc(240004);
        labelContactTitle.text = InstanceMng.instance.GetDesc(310001);
        labelContactContent.text = InstanceMng.instance.GetDesc(310002);
        labelContactSend.text = InstanceMng.instance.GetDesc(310003);
        labelContactQQ.text = InstanceMng.instance.GetDesc(310004);
        labelContactBaidu.text = InstanceMng.instance.GetDesc(310005);
        labelTitleNum.text = InstanceMng.instance.GetDesc(310009);
        labelWordCount.text = InstanceMng.instance.GetDesc(310010);
    }

    /// <summary>
    /// The contact form and the effects root are shown alternately: opening the form hides the
    /// effects, and closing or submitting restores them.
    /// </summary>
    public void OnClickCloseContact()
    {
        objContact.SetActive(false);
        objEffectRoot.SetActive(true);
    }

    public void OnClickContact()
    {
        ShowContact();
    }

    void ShowContact()
    {
        objEffectRoot.SetActive(false);
        objContact.SetActive(true);
    }

    public void OnClickSubmit()
    {
        OnSubmit();
        objContact.SetActive(false);
        objEffectRoot.SetActive(true);
    }

    /// <summary>
    /// Checks that both fields are non-empty after symbol stripping. On the first empty field it
    /// shows a message and sends nothing. Otherwise it sends the contact request, shows a
    /// confirmation and pops the current UI state.
    /// </summary>
    void OnSubmit()
    {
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

        Contact c = new Contact();
        c.name = getTitle();
        c.value = getContent();
        c.version = 7.ToString();

        InstanceMng.instance.GetLogicModule<IContact>().Quest(c);
        PopupMsg.Show(InstanceMng.instance.GetDesc(310006));

        InstanceMng.instance.uiMng.PopState();
    }

    /// <summary>
    /// Reads the field afresh on each call, so OnSubmit strips the title once to validate it and
    /// again to fill the request.
    /// </summary>
    string getTitle()
    {
        return NGUIText.StripSymbols(inputContactTile.value);
    }

    string getContent()
    {
        return NGUIText.StripSymbols(inputContactContent.value);
    }



    /// <summary>
    /// Callback handed to mainState.Login on both login paths. Its argument is ignored.
    /// </summary>
    private void OnLogin(object obj)
    {
        Scene.LoadScene("Loading");
    }

    /// <summary>
    /// Starts the SDK login for this channel only when its app is installed. Otherwise it shows an
    /// alert, and no login event follows.
    /// </summary>
    public void OnClickQQ()
    {
        if (SDKWrapper.IsQQInstalled())
        {
            SDKWrapper.Login("QQ");
        }
        else
        {
            PopupMsgBox.Alert("", "您未安装QQ", PopupMsgBox.DefaultPriority);
        }

    }

    public void OnClickWX()
    {
        if (SDKWrapper.IsWXInstalled())
        {
            SDKWrapper.Login("WX");
        }
        else
        {
            PopupMsgBox.Alert("", "您未安装微信", PopupMsgBox.DefaultPriority);
        }

    }

    /// <summary>
    /// Start calls this before any login, so the endpoint is set before either login path runs.
    /// </summary>
    public void OnClickOut()
    {
        objHelp.SetActive(false);
        InstanceMng.instance.net.SetServerAddress("game-server.example", 3321);
    }
}
