/*
 * Static front end for the UI layers. Each screen is a UIScreen cloned from a prefab under the UI
 * root and keyed by an int handle: a global screen holds the wait, message box and guide panels,
 * an additive screen holds overlays, and a default screen holds full panels. Init must run after
 * Awake has set instance, because screen creation reads its prefab and root. The default screen
 * shows one current panel, tracked in curState, and stateStack keeps the panels to return to. Each
 * switch passes a callback that hides the previous panel just before the new one opens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIUtility : MonoBehaviour
{
    public static UIUtility instance{get;private set;}
    
    public UIScreen pfUIScreen;
    public UIRoot uiRoot;
    
    /// <summary>
    /// Sets the singleton read by the static screen methods and keeps this object across scene
    /// loads.
    /// </summary>
    private void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    #region Public
    public const int GLOBAL_SCREEN = 1;
    public const int ADDITIVE_SCREEN = 2;
    public const int DEFAULT_SCREEN = 3;

    /// <summary>
    /// Meant to run once: a second call adds GLOBAL_SCREEN to screens again, and Dictionary.Add
    /// throws on a duplicate key.
    /// </summary>
    public static void Init()
    {
        InitUIPath();

        //GlobalScreen
        CreateScreenInternal("GlobalScreen", GLOBAL_SCREEN);
        ShowPanel(GLOBAL_SCREEN, UIState.WAIT);
        ShowPanel(GLOBAL_SCREEN, UIState.MSG_BOX);
        ShowPanel(GLOBAL_SCREEN, UIState.GUIDE);
  
        Reset();
    }
    #endregion

    /// <summary>
    /// Maps each state to its prefab path under Resources. It is filled by InitUIPath, so no panel
    /// can load before that call.
    /// </summary>
    static Dictionary<UIState, string> sUIPaths = new Dictionary<UIState, string>();

    public static void InitUIPath()
    {
        sUIPaths[UIState.WAIT] = "art/ui/global/PanelWait";
        sUIPaths[UIState.MSG_BOX] = "art/ui/global/PanelMsgBox";
        sUIPaths[UIState.GUIDE] = "art/ui/global/PanelGuide";

        sUIPaths[UIState.STORAGE_UPGRADE] = "art/ui/popup/PanelStorageUpgrade";
        sUIPaths[UIState.STORAGE_FULL] = "art/ui/popup/PanelStorageFull";
        sUIPaths[UIState.NO_MONEY] = "art/ui/popup/PanelNoMoney";
        sUIPaths[UIState.RECHARGE] = "art/ui/popup/PanelRecharge";
        sUIPaths[UIState.GIFT] = "art/ui/popup/PanelGift";
        sUIPaths[UIState.LEVEL_UP] = "art/ui/popup/PanelLevelUp";
        sUIPaths[UIState.SHARE] = "art/ui/popup/PanelShare";

        sUIPaths[UIState.LOGIN] = "art/ui/panels/login/PanelLogin";
        sUIPaths[UIState.LOADING] = "art/ui/panels/loading/PanelLoading";
        sUIPaths[UIState.LOBBY] = "art/ui/panels/lobby/PanelLobby";
        sUIPaths[UIState.STORE] = "art/ui/panels/store/PanelStore";
        sUIPaths[UIState.CARD] = "art/ui/panels/card/PanelCard";
        sUIPaths[UIState.QUEST] = "art/ui/panels/quest/PanelQuest";
        sUIPaths[UIState.MIX] = "art/ui/panels/mix/PanelMix";
        sUIPaths[UIState.MARKET] = "art/ui/panels/market/PanelMarket";
        sUIPaths[UIState.MAIL] = "art/ui/panels/mail/PanelMail";
        sUIPaths[UIState.BOOTH] = "art/ui/panels/booth/PanelBooth";
        sUIPaths[UIState.BOOK] = "art/ui/panels/book/PanelBook";
        sUIPaths[UIState.RANK] = "art/ui/panels/rank/PanelRank";
        sUIPaths[UIState.ISLAND] = "art/ui/panels/island/PanelIsland";
        sUIPaths[UIState.SET] = "art/ui/panels/set/PanelSet";
        sUIPaths[UIState.CHEST] = "art/ui/panels/chest/PanelChest";
        sUIPaths[UIState.NOTICE] = "art/ui/panels/notice/PanelNotice";
        sUIPaths[UIState.ADVERT] = "art/ui/panels/advert/PanelAdvert";
        sUIPaths[UIState.ACTIVITY] = "art/ui/panels/activity/PanelActivity";
        sUIPaths[UIState.CHECKIN] = "art/ui/panels/checkin/PanelCheckin";
        sUIPaths[UIState.GROUP_BUY] = "art/ui/panels/group_buy/PanelGroupBuy";
        sUIPaths[UIState.LOBBY_FRIENDS] = "art/ui/panels/friend/PanelFriend";
        sUIPaths[UIState.STEAL] = "art/ui/panels/steal/PanelSteal";
        sUIPaths[UIState.COLLECT] = "art/ui/panels/collect/PanelCollect";
        sUIPaths[UIState.GLOBAL_BUY] = "art/ui/panels/global_buy/PanelGlobalBuy";
        sUIPaths[UIState.GENERAL_ACTIVITY] = "art/ui/panels/general_activity/PanelGeneralActivity";
        sUIPaths[UIState.RESTAURANT] = "art/ui/panels/restaurant/PanelRestaurant";
        sUIPaths[UIState.DAILY] = "art/ui/panels/daily/PanelDaily";
        sUIPaths[UIState.FORENOTICE] = "art/ui/panels/forenotice/PanelForenotice";
        sUIPaths[UIState.SHIPPING] = "art/ui/panels/shipping/PanelShipping";
        sUIPaths[UIState.LEVEL_REWAD] = "art/ui/panels/level_reward/PanelLevelReward";
        sUIPaths[UIState.CLIMBTOWER] = "art/ui/panels/climb_tower/PanelClimbTower";
        sUIPaths[UIState.ACHIEVE] = "art/ui/panels/achieve/PanelAchieve";
        sUIPaths[UIState.FUSION] = "art/ui/panels/fusion/PanelFusion";
        sUIPaths[UIState.PRIVILEGE] = "art/ui/panels/privilege/PanelPrivilege";
        sUIPaths[UIState.HATCH] = "art/ui/panels/hatch/PanelHatch";
        sUIPaths[UIState.BUYER] = "art/ui/panels/buyer/PanelBuyer";
        sUIPaths[UIState.DECORATE] = "art/ui/panels/Decorate/PanelDecorate";
        sUIPaths[UIState.FIRST_RECHARGE] = "art/ui/panels/first_recharge/PanelFirstRecharge";
        sUIPaths[UIState.FISHING] = "art/ui/panels/fishing/PanelFishing";
        sUIPaths[UIState.FRIEND_LOBBY] = "art/ui/panels/friend_lobby/PanelFriendLobby";
        sUIPaths[UIState.FRIEND_BOOTH] = "art/ui/panels/friend_booth/PanelFriendBooth";
    }

    /// <summary>
    /// An unmapped state gives an empty string, which UIScreen treats as nothing to load.
    /// </summary>
    public static string GetUIPath(UIState state)
    {
        string path = string.Empty;
        if (sUIPaths.TryGetValue(state, out path))
        {
            return path;
        }
        return string.Empty;
    }

    static Dictionary<int, UIScreen> screens = new Dictionary<int, UIScreen>();

    #region  Screen
    /// <summary>
    /// The handle is also the key in screens, and Add throws if it is already present, so an
    /// existing screen must be removed first, as Reset does.
    /// </summary>
    static int CreateScreenInternal(string name, int handle)
    {
        UIScreen uiScreen = GameObject.Instantiate(instance.pfUIScreen) as UIScreen;
        uiScreen.handle = handle;
        uiScreen.name = name;
        uiScreen.transform.parent = instance.uiRoot.transform;
        uiScreen.transform.ClearPRS();
        screens.Add(handle, uiScreen);
        return handle;
    }

    /// <summary>
    /// Clears navigation state and destroys every screen except the global one, together with its
    /// panels. It then recreates the additive and default screens empty, while global panels stay.
    /// </summary>
    public static void Reset()
    {
        stateStack.Clear();
        curState = UIState.INVALID;
        // The keys are copied to a list because RemoveScreen edits screens during the loop.
        List<int> keys = screens.Keys.ToList();
        keys.Remove(GLOBAL_SCREEN);
        keys.ForEach(delegate(int handle)
        {
            RemoveScreen(handle);
        });

        //AdditiveScreen
        CreateScreenInternal("AdditiveScreen", ADDITIVE_SCREEN);

        //CommonScreen
        CreateScreenInternal("CommonScreen", DEFAULT_SCREEN);
    }

    public static void RemoveScreen(int handle)
    {
        UIScreen uiScreen = null;
        if(screens.TryGetValue(handle, out uiScreen))
        {
            GameObject.Destroy(uiScreen.gameObject);
            screens.Remove(handle);
        }
    }
    #endregion

    #region DefaultPanel
    static Stack<UIState> stateStack = new Stack<UIState>();
    static UIState curState = UIState.INVALID;
    /// <summary>
    /// Switches the default screen without recording history. For example, with curState LOBBY,
    /// ShowPanel(STORE) sets curState to STORE and requests STORE, and when STORE opens the
    /// callback hides LOBBY. Showing the current state again does nothing.
    /// </summary>
    public static void ShowPanel(UIState state)
    {
        if(curState == state ){
            return;
        }

        Action cb = null;
        if(curState != UIState.INVALID){
            // The previous state is copied into a local so the callback hides it, not whatever
            // curState holds when the callback runs.
            UIState lastState = curState;
            cb = delegate(){
                HidePanel(DEFAULT_SCREEN, lastState);
            };
        }
        curState = state;
        ShowPanel(DEFAULT_SCREEN, state, cb);

    }

    /// <summary>
    /// Works like ShowPanel but first pushes the outgoing state for PopPanel, skipping the push
    /// when that state is already on top. For example, with curState LOBBY, calling this with STORE
    /// leaves the stack as [LOBBY] and curState as STORE.
    /// </summary>
    public static void ShowPanelAndPushOld(UIState state)
    {
        if(curState == state ){
            return;
        }

        Action cb = null;
        if(curState != UIState.INVALID){
            UIState lastState = curState;
            cb = delegate(){
                HidePanel(DEFAULT_SCREEN, lastState);
            };

            if(stateStack.Count == 0 || stateStack.Peek() != curState){
                stateStack.Push(curState);
            }
        }
        curState = state;
        ShowPanel(DEFAULT_SCREEN, state, cb);
    }

    /// <summary>
    /// Returns to the last pushed state and does nothing on an empty stack. For example, with stack
    /// [LOBBY] and curState STORE, it pops LOBBY, shows it, and hides STORE through the callback.
    /// </summary>
    public static void PopPanel(){
        if(stateStack.Count == 0){
            return;
        }

        UIState lastState = curState;
        Action cb = delegate(){
            HidePanel(DEFAULT_SCREEN, lastState);
        };

        curState = stateStack.Pop();
        // If the popped state is already current, the entry is only discarded and nothing is shown
        // or hidden.
        if(curState == lastState){
            return;
        }

        ShowPanel(DEFAULT_SCREEN, curState, cb);
    }
    #endregion
    #region TopPanel
    static System.Action<int> _onPopupChange;


    /// <summary>
    /// Unknown handles are ignored, and the callback is passed on to UIScreen unchanged.
    /// </summary>
    static void ShowPanel(int screenHandle, UIState state, Action cb = null)
    {
        UIScreen uiScreen = null;
        if (screens.TryGetValue(screenHandle, out uiScreen))
        {
            uiScreen.ShowPanel(state, cb);
        }
    }
    #endregion


    #region Additive
    /// <summary>
    /// Additive panels bypass curState and stateStack and pass no callback, so several can be open
    /// at once and each must be hidden explicitly.
    /// </summary>
    public static void ShowPanelAdditive(UIState state)
    {
        ShowPanel(ADDITIVE_SCREEN, state);
    }

    public static void HidePanelAdditive(UIState state)
    {
        HidePanel(ADDITIVE_SCREEN, state);
    }
    #endregion

    #region Utility
    /// <summary>
    /// Returns null when the screen is missing, when the state is not open on it, or when the panel
    /// is not a T.
    /// </summary>
    public static T GetPanelScript<T>(UIState state, int screenKey = DEFAULT_SCREEN) where T : PanelLogic
    {
        UIScreen uiScreen = null;
        if (!screens.TryGetValue(screenKey, out uiScreen))
        {
            return null;
        }
        return uiScreen.GetPanelScript<T>(state);
    }

    /// <summary>
    /// Counts only panels that have finished loading and been kept, and returns false before Reset
    /// has created the additive screen.
    /// </summary>
    public static bool IsAdditiveShow()
    {
        UIScreen uiScreen = null;
        if (!screens.TryGetValue(ADDITIVE_SCREEN, out uiScreen))
        {
            return false;
        }
        return uiScreen.panelCount > 0;
    }
    #endregion

    #region Private
    /// <summary>
    /// Counterpart of the handle-based ShowPanel; unknown handles are ignored.
    /// </summary>
    static void HidePanel(int screenHandle, UIState state)
    {
        UIScreen uiScreen = null;
        if (screens.TryGetValue(screenHandle, out uiScreen))
        {
            uiScreen.HidePanel(state);
        }

    }
    #endregion
}
