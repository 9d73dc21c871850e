/*
 * Sets up and tears down the lobby and runs guided camera moves. EnterLobby(true) places
 * decoration icons, enables input, resets the managers and starts the quest and shipping effects
 * from UIInfo flags; EnterLobby(false) disables input and clears them. EnterGuide locks the UI.
 * Update then moves the camera in a straight line to the target at sMoveStep units per second
 * while easing its size to the default, then runs the callback and unlocks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LobbyMain : MainBase
{
  public static Vector3 sQuestPos = new Vector3(-4.2f, 0.5f, -10.0f);
  public static Vector3 sBoothPos = new Vector3(-3.8f, -2.1f, -10.0f);
  public static Vector3 sChestPos = new Vector3(5.2f, -0.7f, -10.0f);
  public static Vector3 sShippingPos = new Vector3(5.3f, 2.0f, -10.0f);
  public static Vector3 sAdvertPos = new Vector3(0.0f, -2.3f, -10.0f);
  public static Vector3 sBuyerPos = new Vector3(0.0f, -2.3f, -10.0f);
  public static Vector3 sCenterPos = new Vector3(0.0f, 0.0f, -10.0f);
  
  public static LobbyMain instance { get; private set; }
  
  public FoodMng foodMng;
  public StageMng stageMng;
  public PanelLobby panelLobby;
  public Camera cameraIdleAnimal;
  
  public static float sMoveStep = 4.0f;
  
  private bool mGuidePlay = false;
  private bool mGuideStart = false;
  private float mSrcSize = 0.0f;
  private Vector3 mTargetPos = Vector3.zero;
  private Vector3 mSrcPos = Vector3.zero;
  private float mGuideDuration = 0.0f;
  private float mDeltaTime = 0.0f;
  private VoidDelegate mGuideEndCb;

  protected virtual void Awake()
  {
    // instance is set before base.Awake and reset to null in OnDestroy.
    instance = this;
    base.Awake();
  }
  
  void OnDestroy()
  {
    instance = null;
  }

  public override void EnterLobby(bool val)
  {
    if (val)
    {
      User user = InstanceMng.instance.GetLogicModule<IUser>().user;
      // Falls back to the default decoration ids when the user has none.
      List<long> ids = null != user.decorationIds ? user.decorationIds : InstanceMng.instance.GetLogicModule<IDecorate>().defaultDecorationIds;
      for (int i = 0; i < ids.Count; ++i)
      {
        UserProp data = InstanceMng.instance.GetLogicModule<IProp>().GetProp(ids[i], Prop.TYPE_DECORATION);
        if (null != data)
        {
          stageMng.SetBuildIcon(data.prop.position, data.prop.dropIcon);
        }
      }

      lobbyControl.enabled = true;
      
      stageEffMng.Reset();
      animalMng.Reset();
      foodMng.Reset();

      UIInfo uiInfo = InstanceMng.instance.uiInfo;
      stageEffMng.effQuest.Play(uiInfo.questFinished);
      // Consuming the flag makes the quest animation play once per completion.
      uiInfo.questFinished = false;
      if (uiInfo.shippingLeave)
      {
        stageEffMng.effShipping.Play();
      }
    }
    else
    {
      lobbyControl.enabled = false;
      
      animalMng.Clear();
      foodMng.Clear();
      stageMng.Clear();
      stageEffMng.Clear();
    }
  }

  public void EnterProduce(AnimalBrain animalBrain)
  {
    if (panelLobby)
    {
      panelLobby.EnterProduce(animalBrain, true);
    }
  }
  
  public void ShowFeed()
  {
    if (panelLobby)
    {
      panelLobby.CheckAndShowFeed();
    }
  }
  
  public void EnterGuide(Vector3 pos, VoidDelegate cb)
  {
    mGuideEndCb = cb;
    mTargetPos = pos;
    mDeltaTime = 0.0f;
    mGuidePlay = true;
    mGuideStart = true;
    UILocker.LockUI("LobbyMain::EnterGuide");
  }

  void LeaveGuide()
  {
    if (null != mGuideEndCb)
    {
      mGuideEndCb();
      mGuideEndCb = null;
    }

    mGuidePlay = false;
    // Uses the same key as EnterGuide, so this releases that lock.
    UILocker.UnlockUI("LobbyMain::EnterGuide");
  }

  IEnumerator Start()
  {
    // Waits one frame before checking login. When logged in, the UI state is set only after the
    // camera effect calls back; otherwise it is set at once.
    yield return null;
    
    bool login = InstanceMng.instance.GetLogicModule<ISystem>().CheckLogin();
    UIState curPanel = Scene.autoPanel;
    if (login)
    {
      stageEffMng.effCamera.Play(true, delegate() {
        InstanceMng.instance.uiMng.SetState(curPanel);
      });
    }
    else
    {
      stageEffMng.effCamera.Play(false, null);
      InstanceMng.instance.uiMng.SetState(curPanel);
    }
  }

  void Update()
  {
    if (!mGuidePlay)
    {
      return;
    }

    if (mGuideStart)
    {
      // Duration is distance over sMoveStep, measured on the first guided frame. From (0, 0, -10)
      // to sQuestPos it is about 4.23 / 4, roughly 1.06 s; a camera already at the target gives 0
      // and finishes that frame.
      mGuideDuration = (mTargetPos - lobbyControl.currentCamera.transform.position).magnitude / sMoveStep;
      mSrcPos = lobbyControl.currentCamera.transform.position;
      mSrcSize = lobbyControl.currentCamera.orthographicSize;
      mGuideStart = false;
    }
    
    mDeltaTime += Time.deltaTime;
    if (mDeltaTime >= mGuideDuration)
    {
      lobbyControl.currentCamera.transform.position = mTargetPos;
      lobbyControl.currentCamera.orthographicSize = LobbyControl.sCameraSizeDefault;
      LeaveGuide();
    }
    else
    {
      // Position and size both follow the elapsed fraction linearly, so the size reaches
      // sCameraSizeDefault exactly on arrival.
      lobbyControl.currentCamera.transform.position = Vector3.Lerp(mSrcPos, mTargetPos, mDeltaTime / mGuideDuration);
      lobbyControl.currentCamera.orthographicSize = mSrcSize + (LobbyControl.sCameraSizeDefault - mSrcSize) * (mDeltaTime / mGuideDuration);
    }
  }
}
