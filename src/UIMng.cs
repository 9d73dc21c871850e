/*
 * Tracks the current UI state and a stack of earlier states, and switches panels through
 * UIUtility. A switch locks the UI under "SwitchUI", stores the completion method in mSwitchCb,
 * and lets SwitchState have the matching logic module load its data first. The completion method
 * then shows the panel, updates the stack and unlocks. Lobby and friend lobby targets in another
 * scene load that scene instead and leave the panel in Scene.autoPanel. The checked variants first
 * test whether the feature is unlocked for the user.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIMng
{
    public UIMng()
    {
        mUIInfo = new UIInfo();
    }

    public UIInfo uiInfo {
        get {
            return mUIInfo;
        }
    }

    /// <summary>
    /// Top of the back stack without removing it, or INVALID when the stack is empty.
    /// </summary>
    public UIState lastState{
        get{
            if(mStateStack.Count > 0){
                return mStateStack.Peek();
            }
            return UIState.INVALID;
        }
    }

    /// <summary>
    /// Resets only the current state and leaves the stack alone; afterwards a SetState to any valid
    /// state passes the "already current" check.
    /// </summary>
    public void Clear()
    {
        mCurState = UIState.INVALID;
    }

    /// <summary>
    /// On failure the feature's description text is used as a format string, filled with the level
    /// at which the feature unlocks.
    /// </summary>
    public void SetStateWithCheck(UIState dest){
        if(InstanceMng.instance.GetLogicModule<IUser>().CheckFunction(FuncData(dest))){
            SetState(dest);
        }
        else{
            PopupMsg.Show(string.Format(DescCode(dest),InstanceMng.instance.GetLogicModule<IUser>().GetFunctionLevel(FuncData(dest))));
        }
    }

    public void SetStateAndPushOldWithCheck(UIState dest){
        if(InstanceMng.instance.GetLogicModule<IUser>().CheckFunction(FuncData(dest))){
            SetStateAndPushOld(dest);
        }
        else{
            PopupMsg.Show(string.Format(DescCode(dest),InstanceMng.instance.GetLogicModule<IUser>().GetFunctionLevel(FuncData(dest))));
        }
    }

    /// <summary>
    /// BOOTH and FRIEND_BOOTH share one feature type; any state not listed maps to 0.
    /// </summary>
    static int FuncData(UIState state){
        if(state == UIState.CHEST)
            return FunctionLevelData.TYPE_CHEST;
        if(state == UIState.ADVERT)
            return FunctionLevelData.TYPE_ADVERT;
        if(state == UIState.BOOTH)
            return FunctionLevelData.TYPE_BOOTH;
        if(state == UIState.FRIEND_BOOTH)
            return FunctionLevelData.TYPE_BOOTH;
        if(state == UIState.MIX)
            return FunctionLevelData.TYPE_MIX;
        if(state == UIState.BOOK)
            return FunctionLevelData.TYPE_BOOK;
        if(state == UIState.RANK)
            return FunctionLevelData.TYPE_RANK;
        if(state == UIState.QUEST)
            return FunctionLevelData.TYPE_QUEST;
        if(state == UIState.ACTIVITY)
            return FunctionLevelData.TYPE_ACTIVITY;
        if(state == UIState.DAILY)
            return FunctionLevelData.TYPE_DAILY;
        if(state == UIState.SHIPPING)
            return FunctionLevelData.TYPE_SHIPPING;
        if(state == UIState.FUSION)
            return FunctionLevelData.TYPE_FUSION;
        if(state == UIState.BUYER)
            return FunctionLevelData.TYPE_BUYER;
        if(state == UIState.DECORATE)
            return FunctionLevelData.TYPE_DECORATE;
        return 0;  
    }

    /// <summary>
    /// Mirrors FuncData state for state; unlisted states yield an empty format string.
    /// </summary>
    static string DescCode(UIState state){
        if(state == UIState.CHEST)
            return InstanceMng.instance.GetDesc(30006);
        if(state == UIState.ADVERT)
            return InstanceMng.instance.GetDesc(30005);
        if(state == UIState.BOOTH)
            return InstanceMng.instance.GetDesc(30004);
        if(state == UIState.FRIEND_BOOTH)
            return InstanceMng.instance.GetDesc(30004);
        if(state == UIState.MIX)
            return InstanceMng.instance.GetDesc(30003);
        if(state == UIState.BOOK)
            return InstanceMng.instance.GetDesc(30007);
        if(state == UIState.RANK)
            return InstanceMng.instance.GetDesc(30002);
        if(state == UIState.QUEST)
            return InstanceMng.instance.GetDesc(30008);
        if(state == UIState.ACTIVITY)
            return InstanceMng.instance.GetDesc(30009);
        if(state == UIState.DAILY)
            return InstanceMng.instance.GetDesc(30010);
        if(state == UIState.SHIPPING)
            return InstanceMng.instance.GetDesc(30011);
        if(state == UIState.FUSION)
            return InstanceMng.instance.GetDesc(30012);
        if(state == UIState.BUYER)
            return InstanceMng.instance.GetDesc(30013);
        if(state == UIState.DECORATE)
            return InstanceMng.instance.GetDesc(30014);
        return string.Empty;
    }

    /// <summary>
    /// Does nothing when dest is already current, or when CheckSameScene has started a scene load.
    /// The lock taken here is released in DoSwitchState or in a failure branch of SwitchState.
    /// </summary>
    public void SetState(UIState dest)
    {
        if (mCurState == dest)
            return;
        if(!CheckSameScene(dest))
            return;
        
        UILocker.LockUI("SwitchUI");
        mSwitchCb = DoSetState;
        SwitchState(dest);
    }

    public void SetStateAndPushOld(UIState dest)
    {
        if (mCurState == dest)
            return;
        if(!CheckSameScene(dest))
            return;
        
        UILocker.LockUI("SwitchUI");
        mSwitchCb = DoSetStateAndPushOld;
        SwitchState(dest);
    }

    /// <summary>
    /// Compares against the scene loaded now. For example, asking for LOBBY while "Friend" is
    /// loaded stores LOBBY in Scene.autoPanel, starts loading "Lobby" and returns false.
    /// </summary>
    bool CheckSameScene(UIState dest){
        if(dest == UIState.LOBBY && !Application.loadedLevelName.Equals("Lobby")){
            Scene.autoPanel = dest;
            Scene.LoadScene("Lobby");
            return false;
        }

        if(dest == UIState.FRIEND_LOBBY && !Application.loadedLevelName.Equals("Friend")){
            Scene.autoPanel = dest;
            Scene.LoadScene("Friend");
            return false;
        }

        return true;
    }

    /// <summary>
    /// mWantedState is set before the data request because the completion method reads it.
    /// mSwitchCb and mWantedState are single fields, so they hold only the latest request.
    /// Restaurant and shipping failures just unlock. Forenotice, hatch and fishing with no data
    /// unlock and show an alert whose confirm pops the state. Unlisted states complete at once.
    /// </summary>
    void SwitchState(UIState dest, MainPanelData data = null)
    {
        mWantedState = dest;
        switch (dest)
        {
            case UIState.QUEST:
                InstanceMng.instance.GetLogicModule<IQuest>().List(delegate()
                {
                    mSwitchCb();
                });
                break;
            case UIState.MIX:
                InstanceMng.instance.GetLogicModule<IMix>().List(delegate()
                {
                    mSwitchCb();
                });
                break;
            case UIState.MARKET:
                InstanceMng.instance.GetLogicModule<IMarket>().List(delegate()
                {
                    mSwitchCb();
                });
                break;
            case UIState.MAIL:
                InstanceMng.instance.GetLogicModule<IMail>().List(delegate()
                {
                    mSwitchCb();
                });
                break;
            case UIState.BOOTH:
                InstanceMng.instance.GetLogicModule<IBooth>().List(User.mainUser.id, delegate() { mSwitchCb(); });
                break;
            case UIState.BOOK:
                InstanceMng.instance.GetLogicModule<IAnimalCategory>().List(delegate()
                {
                    mSwitchCb();
                });
                break;
            case UIState.RANK:
                InstanceMng.instance.GetLogicModule<IRank>().List(delegate()
                {
                    mSwitchCb();
                });
                break;
            case UIState.CHEST:
                InstanceMng.instance.GetLogicModule<IChest>().GetPanelData(delegate() { mSwitchCb(); });
                break;
            case UIState.NOTICE:
                InstanceMng.instance.GetLogicModule<INotice>().List(delegate() { mSwitchCb(); }); 
                break;
            case UIState.ADVERT:
                InstanceMng.instance.GetLogicModule<IAdvert>().List(delegate() { mSwitchCb(); }); 
                break;
            case UIState.ACTIVITY:
                InstanceMng.instance.GetLogicModule<IActivity>().ListAccess(delegate(){mSwitchCb();}); 
                break;
            case UIState.CHECKIN:
                InstanceMng.instance.GetLogicModule<ICheckin>().GetData(delegate(){mSwitchCb();}); 
                break;
            case UIState.GROUP_BUY:
                InstanceMng.instance.GetLogicModule<IGroupBuy>().List(delegate(){mSwitchCb();}); 
                break;
            case UIState.LOBBY_FRIENDS:
                InstanceMng.instance.GetLogicModule<IUserLink>().GetData(delegate(){mSwitchCb();}); 
                break;
            case UIState.STEAL:
                InstanceMng.instance.GetLogicModule<IUserLink>().ListStealer(delegate(){mSwitchCb();}); 
                break;
            case UIState.COLLECT:
                InstanceMng.instance.GetLogicModule<ICollect>().Get(delegate(){mSwitchCb();}); 
                break;
            case UIState.GLOBAL_BUY:
                InstanceMng.instance.GetLogicModule<IGlobalBuy>().Get(delegate(){mSwitchCb();});
                break;
            case UIState.GENERAL_ACTIVITY:
                InstanceMng.instance.GetLogicModule<IGeneralActivity>().Get(mUIInfo.activityType,delegate(){mSwitchCb();});
                break;
            case UIState.DAILY:
                InstanceMng.instance.GetLogicModule<IDaily>().Get(delegate(){mSwitchCb();});
                break;
            case UIState.RESTAURANT:
                InstanceMng.instance.GetLogicModule<IRestaurant>().InitData((int code)=>{
                    if(code == 0)
                        mSwitchCb();
                    else
                        UILocker.UnlockUI("SwitchUI");
                });
                break;
            case UIState.LEVEL_REWAD:
                InstanceMng.instance.GetLogicModule<ILevelReward>().List(delegate(){mSwitchCb();});
                break;
            case UIState.FORENOTICE:
                InstanceMng.instance.GetLogicModule<IForenotice>().Get(delegate(){   
                    if(InstanceMng.instance.GetLogicModule<IForenotice>().forenotice != null){
                        mSwitchCb();
                    }
                    else{
                        UILocker.UnlockUI("SwitchUI");
                        PopupMsgBox.Alert(null,InstanceMng.instance.GetDesc(340032),InstanceMng.instance.GetDesc(10001),delegate(System.Object obj) {
                            InstanceMng.instance.uiMng.PopState();
                        });
                    }
                });
                break;
            case UIState.CLIMBTOWER:
                InstanceMng.instance.GetLogicModule<IClimbTower>().List(false,delegate(){mSwitchCb();});
                break;
            case UIState.ACHIEVE:
                InstanceMng.instance.GetLogicModule<IAchieve>().List(delegate(){mSwitchCb();});
                break;
            case UIState.FRIEND_LOBBY:
                InstanceMng.instance.GetLogicModule<IUserLink>().Visit(mUIInfo.targetUserId,delegate(){mSwitchCb();});
                break;
            case UIState.FRIEND_BOOTH:
                InstanceMng.instance.GetLogicModule<IBooth>().List(mUIInfo.targetUserId, delegate() { mSwitchCb(); });
                break;
            case UIState.SHIPPING:
                InstanceMng.instance.GetLogicModule<IShipping>().GetShippingRecord(mUIInfo.shippingUserId, (int statusCode) => {
                    if (0 == statusCode)
                    {
                        mSwitchCb();
                    }
                    else
                    {
                        UILocker.UnlockUI("SwitchUI");
                    }
                });
                break;
            case UIState.FUSION:
                InstanceMng.instance.GetLogicModule<IFusion>().InitData(delegate() { mSwitchCb();});
                break;
            case UIState.BUYER:
                InstanceMng.instance.GetLogicModule<IBuyer>().GetState(delegate(){mSwitchCb();});
                break;
            case UIState.HATCH:
                InstanceMng.instance.GetLogicModule<IHatch>().Get(delegate(){
                    if(InstanceMng.instance.GetLogicModule<IHatch>().hatchData != null){
                        mSwitchCb();
                    }
                    else{
                        UILocker.UnlockUI("SwitchUI");
                        PopupMsgBox.Alert(null,InstanceMng.instance.GetDesc(340032),InstanceMng.instance.GetDesc(10001),delegate(System.Object obj) {
                            InstanceMng.instance.uiMng.PopState();
                        });
                    }
                });
                break;
            case UIState.FISHING:
                InstanceMng.instance.GetLogicModule<IFishing>().ListBuff(delegate(){
                    if(InstanceMng.instance.GetLogicModule<IFishing>().buffData != null){
                        mSwitchCb();
                    }
                    else{
                        UILocker.UnlockUI("SwitchUI");
                        PopupMsgBox.Alert(null,InstanceMng.instance.GetDesc(340032),InstanceMng.instance.GetDesc(10001),delegate(System.Object obj) {
                            InstanceMng.instance.uiMng.PopState();
                        });
                    }
                });
                break;
            default :
                mSwitchCb();
                break;
        }

    }


    /// <summary>
    /// If the target is already on top of the stack, that entry is consumed. For example, with
    /// stack [LOBBY] and current STORE, SetState(LOBBY) pops LOBBY, so going back later does not
    /// return to it a second time.
    /// </summary>
    void DoSetState()
    {
        if (mStateStack.Count > 0 && mStateStack.Peek() == mWantedState)
        {
            mStateStack.Pop();
        }
        UIUtility.ShowPanel(mWantedState);
        DoSwitchState();
    }

    /// <summary>
    /// Pushes the current state unless it is already on top. With current LOBBY and stack [LOBBY],
    /// nothing is pushed, so repeated opens do not stack duplicates.
    /// </summary>
    void DoSetStateAndPushOld()
    {
        if (mStateStack.Count == 0 || mStateStack.Peek() != mCurState)
        {
            mStateStack.Push(mCurState);
        }
        UIUtility.ShowPanelAndPushOld(mWantedState);
        DoSwitchState();
    }

    /// <summary>
    /// Commits the switch: the wanted state becomes current, the pending target is cleared and the
    /// lock is released.
    /// </summary>
    void DoSwitchState()
    {
        mCurState = mWantedState;
        mWantedState = UIState.INVALID;
        UILocker.UnlockUI("SwitchUI");
    }

    /// <summary>
    /// Goes back without asking any logic module to load data. With an empty stack nothing happens,
    /// and the lock is not touched.
    /// </summary>
    public void PopState()
    {
        if (mStateStack.Count > 0)
        {
            mWantedState = mStateStack.Pop();
            UIUtility.PopPanel();
            DoSwitchState();
        }
    }

    UIInfo mUIInfo;
    UIState mCurState;
    UIState mWantedState;

    /// <summary>
    /// Back stack of states to return to; pushed by DoSetStateAndPushOld and popped by DoSetState
    /// and PopState.
    /// </summary>
    Stack<UIState> mStateStack = new Stack<UIState>();

    delegate void SwitchCallback();
    SwitchCallback mSwitchCb;
    static BtnClickCallBack ConfirmBuyCb;
    static BtnClickCallBack ConfirmleaveCb;
    static BtnClickCallBack ConfirmPassCb;
}
