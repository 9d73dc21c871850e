/*
 * Holds the game's single long-lived root object and wires its subsystems together. Awake creates
 * the managers in a fixed order, picks the logical platform from the runtime, and points the
 * network wrapper at the configured game server. The static instance, set in the constructor, is
 * how DownLoader and ResLoader reach the shared coroutine manager, downloader and resource
 * manager. Each frame it advances the game logic and handles the Escape key. Pause and resume
 * events end and start the analytics session and, once the logic is initialised, stop and restart
 * it under a UI lock.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using cn.sharesdk.unity3d;

public class InstanceMng : MonoBehaviour {

	/// <summary>
	/// The reference is taken in the constructor, so instance is set before Awake runs; a later
	/// instance replaces an earlier one.
	/// </summary>
	public InstanceMng()
	{
        sInstance = this;
	}
    static private InstanceMng sInstance = null;
    static public InstanceMng instance
    {
        get { return sInstance; }
    }

    public ShareSDKWrapper shareSDKWrapper;
    public PopupMng popupMng;
    public DownLoader downLoader;
    public CoroutineMng coroutineMng;
    public BGMMng bgmMng;
    public SoundMng soundMng;
    public NetWrapper net;
    public GameObject logoRoot;

    private ResLoader mResLoader;
    public ResLoader resLoader { get { return mResLoader; } }

    private MainState mMainState;
    public MainState mainState { get { return mMainState; } }

    private LogicMain mLogic;
    public LogicMain logic { get { return mLogic; } }

    private UIMng mUIMng;
    public UIMng uiMng { get { return mUIMng; } }

    public UIInfo uiInfo { get { return mUIMng.uiInfo; } }

    private UserConfig mUserConfig;
    public UserConfig userCfg { get { return mUserConfig; } }

    private ResMng mResMng;
    public ResMng resMng { get { return mResMng; } }

    private AddressConfig mAddrCfg;

    private DescConfig mDescCfg;

    private LogicPlatform mPlatform;
    public LogicPlatform platform { get { return mPlatform; } }

	void Awake()
	{
        // Keeps this object, and so every manager it owns, alive across scene loads.
        DontDestroyOnLoad(this.gameObject);
        this.gameObject.AddComponent<ShareSDK>();
        shareSDKWrapper = this.gameObject.AddComponent<ShareSDKWrapper>();
        this.gameObject.AddComponent<SDKWrapper>();

        GameTool.InitLanguage();
        // UIMng must exist before uiInfo is read, because that property goes through mUIMng.
        mUIMng = new UIMng();
        uiInfo.UserChannel();
        uiInfo.account = TalkingDataGA.GetDeviceId();

        mAddrCfg = new AddressConfig();
        mDescCfg = new DescConfig();
        mUserConfig = new UserConfig();
        mResMng = new ResMng();
        mResLoader = new ResLoader();
        mMainState = new MainState();
        // The network callback target is set before LogicMain receives net.
        net.SetCallback(mMainState);
        mLogic = new LogicMain(net);
        // The Windows editor is treated as Android and the OSX editor as iOS; any other runtime
        // leaves mPlatform at its default value.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor)
        {
            mPlatform = LogicPlatform.LP_ANDROID;
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXEditor)
        {
            mPlatform = LogicPlatform.LP_IOS;
        }

        AddressInfo addrInfo = mAddrCfg.GetGameAddr();
		net.SetServerAddress(addrInfo.address, addrInfo.port);
	}

	void Start()
    {
        TDStart();
    }

    /// <summary>
    /// Serializes the SDK parameters to JSON and passes that string to SDKUnityCore.init.
    /// </summary>
    void Init9GameSDK()
    {
    // Tag - 9game
        Dictionary<string, string> sdkParams = new Dictionary<string, string> ();
        sdkParams.Add (SDKUnityProtocolKeys.APP_ID, "YOUR_APP_ID");
        sdkParams.Add (SDKUnityProtocolKeys.PRI_KEY, "YOUR_PRIVATE_KEY");
        sdkParams.Add (SDKUnityProtocolKeys.PUB_KEY, "MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQCXmJHViSy/gV88zNeibHlZSCVMZVratrQ6iu46fs+mT9kSf0YT4mcYP6io8VEGwz2+EDpqpz4NzjDcBc5lzzKzuL0g7AQ9wJIsLuX0sTaxHcCCDNS1Du1ehj5mVGp41gRm2FrEelk38qQt3PxBzFsPf4kWsep0DvuzPuCmOCnr2QIDAQAB");
        
        string json = MiniJSON.Json.Serialize (sdkParams);
        SDKUnityCore.init (json);
    }

    /// <summary>
    /// Allows auto-rotation between the two landscape orientations only.
    /// </summary>
    private void AutoRotation()
    {
        Screen.orientation = ScreenOrientation.AutoRotation;
       
        Screen.autorotateToPortrait = false;

        Screen.autorotateToPortraitUpsideDown = false;
        
        Screen.autorotateToLandscapeLeft = true;

        Screen.autorotateToLandscapeRight = true;
    }

    private void OnDestroy()
    {
        TDEnd();
    }

    void Exit9GameSDK()
    {
        SDKUnityCore.exitSDK ();	
    }


	// Update is called once per frame
	void Update ()
    {
        // The logic update runs before input is read. Escape shows an alert with description 20010
        // whose confirm callback kills the process, but only when the popup manager reports a
        // priority other than int.MaxValue.
        mLogic.Update();

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (popupMng.GetCurShowingPriority() != int.MaxValue)
            {
                PopupMsgBox.Alert(string.Empty, instance.GetDesc(20010), (object obj) =>
                {
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                });
            }

        }
    }

    public T GetLogicModule<T>() where T : class
    {
        return mLogic.moduleMng.GetModule<T>();
    }

    public string GetDesc(int id)
    {
        // Stored descriptions hold the two characters backslash and n, which are turned into real
        // line breaks, so "a\nb" written that way shows on two lines.
        return mDescCfg.GetDesc(id).Replace("\\n", "\n");
    }

    private void OnApplicationPause(bool pause)
    {
        // The analytics session follows every pause and resume, even before the logic is
        // initialised.
        if (pause)
        {
            TDEnd();
        }
        else
        {
            TDStart();
        }

        if (!mLogic.init)
        {
            return;
        }

        if (pause)
        {
            // The "pause" key locked here is the same one Resume unlocks.
            UILocker.LockUI("pause");
            instance.logic.Stop();
        }
        else
        {
            instance.logic.Play();
            StartCoroutine(Resume());
        }
    }
  
    private IEnumerator Resume()
    {
        // Input stays locked for one second after resuming.
        yield return new WaitForSeconds(1.0f);
        UILocker.UnlockUI("pause");
    }

    private void OnGetSystemTime()
    {
        instance.logic.Play();
    }

    private void TDStart()
    {
        // Starts the analytics session with the TD id and a fixed channel name, and only when
        // SDKWrapper enables it.
        if (SDKWrapper.TDEnable())
        {
            string channel = PayChannel.CHANNEL_BAIDU.ToString();
            TalkingDataGA.OnStart(SDKWrapper.GetTD_ID(), channel);
        }
    }

    private void TDEnd()
    {
        if (SDKWrapper.TDEnable())
        {
            TalkingDataGA.OnEnd();
        }
    }
}
