/*
 * Turns touch input into press, release and click messages for 2D colliders. It also pans and
 * pinch-zooms the orthographic camera inside a fixed world area, and drops food at the finger in
 * feed mode. Each frame Update runs ProcessTouch, which updates the shared TouchInfo; Raycast sets
 * hoveredObj only on the press frame. Update then consumes that hover or applies zoom or pan,
 * calling UpdateRect to refresh the pixel scale and clamp the camera. A UI hit ends the frame's
 * world handling, and a locked UI releases the current press.
 */
using UnityEngine;

public class TouchInfo
{
  /// <summary>
  /// Thresholds are in screen pixels; Awake squares the drag and click values for the chosen input.
  /// </summary>
  public static float sMouseDragThreshold = 4.0f;
  public static float sMouseClickThreshold = 10.0f;
  public static float sTouchDragThreshold = 40.0f;
  public static float sTouchClickThreshold = 40.0f;

  public bool pressed = false;
  public bool dragStarted = false;
  public bool scaleStarted = false;
  public GameObject hoveredObj = null;
  public bool touchUI = false;
  public float totalDelta = 0.0f;
  public GameObject pressedObj = null;
  public Vector2 lastTouchPos = Vector2.zero;
  public Vector2 delta = Vector2.zero;
  public bool scale = true;
}

public class LobbyControl : MonoBehaviour
{
  public LobbyMain lobbyMain;
  public Camera currentCamera;
  public float pixel2Size { get { return mPixel2Size; }}

  public static float sCameraSizeDefault = 2.56f;
  public static float sFoodDelta = 0.32f;
  private static float sCameraSizeMax = 5.12f;
  private static float sCameraSizeMin = 2.0f;
  private static Plane s2DPlane = new Plane(Vector3.back, 0.0f);
  private static float sDrag = 0.0f;
  private static float sClick = 0.0f;
  private static float sScaleFactor = 0.096f;
  
  private bool mUseTouch = true;
  private bool mUseMouse = false;
  private TouchInfo mTouchInfo = new TouchInfo();
  private ControlState mControlState = ControlState.CS_VIEW;
  private FoodInfo mFoodInfo = null;
  private float mPixel2Size = 0.0f;
  private Rect mRect = new Rect();
  
  void Awake()
  {
    UpdateRect();

    mUseTouch = true;
    mUseMouse = false;
    sDrag = mUseMouse ? TouchInfo.sMouseDragThreshold : TouchInfo.sTouchDragThreshold;
    sClick = mUseMouse ? TouchInfo.sMouseClickThreshold : TouchInfo.sTouchClickThreshold;
    // Squared because drag detection sums squared per-frame movement, so a touch drag needs that
    // sum above 1600.
    sDrag *= sDrag;
    sClick *= sClick;
    
    mTouchInfo.lastTouchPos = Input.mousePosition;
  }

  void OnEnable()
  {
    UpdateRect();
  }

  void OnDisable()
  {
    mTouchInfo.pressed = false;
    mTouchInfo.dragStarted = false;
    mTouchInfo.pressedObj = null;
  }

  public void SetFeedState(bool val, FoodInfo foodInfo = null)
  {
    mControlState = val ? ControlState.CS_FEED : ControlState.CS_VIEW;
    mFoodInfo = foodInfo;
  }
  
  void UpdateRect()
  {
    // World units per screen pixel; orthographic size 2.56 on a 1080-pixel-high screen gives about
    // 0.00474.
    mPixel2Size = currentCamera.orthographicSize * 2.0f / Screen.height;

    float fixdelta = 1.0f;
    if (GameHelper.IsIPadResolutionMode())
    {
      fixdelta /= 0.8f;
    }
    // The camera centre stays within the 20.48 by 10.24 world minus half the view. On a 1920 by
    // 1080 screen at size 2.56, x stays within about ±5.69 and y within ±2.56; at size 5.12, y is
    // pinned to 0. iPad mode scales the half view by 1.25, narrowing the x range.
    float width = 10.24f - Screen.width * mPixel2Size / 2.0f * fixdelta;
    float height = 5.12f - currentCamera.orthographicSize;
    mRect.Set(-width, -height, 2 * width, 2 * height);
    
    Vector3 pos = currentCamera.transform.position;
    pos.x = pos.x > mRect.xMax ? mRect.xMax : pos.x;
    pos.x = pos.x < mRect.xMin ? mRect.xMin : pos.x;
    pos.y = pos.y > mRect.yMax ? mRect.yMax : pos.y;
    pos.y = pos.y < mRect.yMin ? mRect.yMin : pos.y;
    currentCamera.transform.position = pos;
  }

  void Update()
  {
    if (UILocker.IsLocked())
    {
      if (mTouchInfo.pressed)
      {
        // Sends OnRelease and OnClick to a held object before the lock stops input handling.
        ResumeUnpressed();
      }

      return;
    }

    mTouchInfo.touchUI = false;
    if (mUseTouch)
    {
      ProcessTouch();
    }
    else if (mUseMouse)
    {
      ProcessMouse();
    }
    
    if (mTouchInfo.touchUI)
    {
      return;
    }

    if (ControlState.CS_FEED == mControlState)
    {
      return;
    }

    // A press on a collider blocks panning and zooming for that frame only, because hoveredObj is
    // set on the press frame and cleared here.
    if (mTouchInfo.hoveredObj)
    {
      mTouchInfo.hoveredObj = null;
    }
    else if (mTouchInfo.scaleStarted)
    {
      // Zoom changes by a fixed 0.096 per frame, and spreading the fingers shrinks the size to
      // zoom in; the result is clamped to 2.0 to 5.12.
      currentCamera.orthographicSize += sScaleFactor * (mTouchInfo.scale? -1.0f : 1.0f);
      currentCamera.orthographicSize = currentCamera.orthographicSize > sCameraSizeMax? sCameraSizeMax : currentCamera.orthographicSize;
      currentCamera.orthographicSize = currentCamera.orthographicSize < sCameraSizeMin? sCameraSizeMin : currentCamera.orthographicSize;
      UpdateRect();
    }
    else if (mTouchInfo.dragStarted)
    {
      Vector3 pos = currentCamera.transform.position;
      // Subtracting the scaled delta moves the camera against the finger, so the scene follows it.
      pos.x -= mTouchInfo.delta.x * mPixel2Size;
      pos.y -= mTouchInfo.delta.y * mPixel2Size;
      currentCamera.transform.position = pos;
      UpdateRect();
    }
  }

  void ProcessTouch()
  {
    mTouchInfo.scaleStarted = false;
    if (Input.touchCount == 1)
    {
      Touch touch = Input.GetTouch(0);
      Vector2 curPos = touch.position;
      // The delta is taken on every frame, including the press frame, but drag detection skips
      // that frame, so a jump from the previous touch is not counted.
      mTouchInfo.delta = curPos - mTouchInfo.lastTouchPos;
      mTouchInfo.lastTouchPos = curPos;
      
      bool pressed = touch.phase == TouchPhase.Began;
      bool unpressed = touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended;
      if (pressed)
      {
        Raycast(touch.position);
      }

      if (mTouchInfo.touchUI)
      {
        return;
      }

      ProcessTouch(pressed, unpressed);
    }
    else if (Input.touchCount > 1)
    {
      // A second finger cancels the single press without sending OnRelease or OnClick.
      mTouchInfo.pressed = false;
      mTouchInfo.dragStarted = false;
      mTouchInfo.pressedObj = null;

      Touch t0 = Input.GetTouch(0);
      Touch t1 = Input.GetTouch(1);
      
      if (UICamera.Raycast(t0.position))
      {
        mTouchInfo.touchUI = true;
        return;
      }
      
      if (t0.phase == TouchPhase.Moved || t1.phase == TouchPhase.Moved)
      {
        mTouchInfo.scaleStarted = true;
        Vector2 prePos0 = t0.position - t0.deltaPosition;
        Vector2 prePos1 = t1.position - t1.deltaPosition;
        Vector2 preDelta = prePos1 - prePos0;
        Vector2 curDelta = t1.position - t0.position;
        // If the fingers are farther apart than last frame, scale is true, which zooms in.
        mTouchInfo.scale = preDelta.magnitude < curDelta.magnitude;
      }
    }
  }

  void ProcessMouse()
  {
    Vector2 curPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
    mTouchInfo.delta = curPos - mTouchInfo.lastTouchPos;
    mTouchInfo.lastTouchPos = curPos;
      
    bool pressed = Input.GetMouseButtonDown(0);
    bool unpressed = Input.GetMouseButtonUp(0);
    if (pressed)
    {
      Raycast(Input.mousePosition);
    }
    
    if (mTouchInfo.touchUI)
    {
      return;
    }

    ProcessTouch(pressed, unpressed);
  }
  
  void ProcessTouch(bool pressed, bool unpressed)
  {
    if (pressed)
    {
      mTouchInfo.pressed = true;
      mTouchInfo.totalDelta = 0.0f;
      // In feed mode a press on empty ground drops food at once; otherwise the hovered object,
      // possibly null, becomes the pressed one.
      if (mTouchInfo.hoveredObj == null && ControlState.CS_FEED == mControlState)
      {
        ProcessFeed();
      }
      else
      {
        mTouchInfo.pressedObj = mTouchInfo.hoveredObj;
        Notify(mTouchInfo.pressedObj, "OnPress");
      }
    }
    else if (mTouchInfo.pressed && !mTouchInfo.dragStarted)
    {
      // Sums squared per-frame moves rather than total distance; ten frames of 13 pixels give
      // 1690, which passes 1600 and starts a drag.
      mTouchInfo.totalDelta += mTouchInfo.delta.sqrMagnitude;
      if (mTouchInfo.totalDelta > sDrag)
      {
        mTouchInfo.dragStarted = true;
        mTouchInfo.totalDelta = 0;
      }
    }

    if (mTouchInfo.dragStarted)
    {
      if (ControlState.CS_FEED == mControlState)
      {
        // While dragging in feed mode, food drops each time the path covers 0.32 world units,
        // about 68 pixels at 0.00474 units per pixel.
        mTouchInfo.totalDelta += mTouchInfo.delta.magnitude;
        if (mTouchInfo.totalDelta * mPixel2Size > sFoodDelta)
        {
          mTouchInfo.totalDelta = 0;
          ProcessFeed();
        }
      }
      else if (mTouchInfo.pressedObj)
      {
        // Dragging off a pressed object releases and forgets it, so no OnClick follows.
        Notify(mTouchInfo.pressedObj, "OnRelease");
        mTouchInfo.pressedObj = null;
      }
    }

    if (unpressed)
    {
      ResumeUnpressed();
    }
  }
  
  void ResumeUnpressed()
  {
    if (mTouchInfo.pressedObj)
    {
      Notify(mTouchInfo.pressedObj, "OnRelease");
      Notify(mTouchInfo.pressedObj, "OnClick");
    }

    mTouchInfo.pressed = false;
    mTouchInfo.dragStarted = false;
    mTouchInfo.pressedObj = null;
  }

  void Raycast(Vector3 inPos)
  {
    Vector3 pos = currentCamera.ScreenToViewportPoint(inPos);
    if (float.IsNaN(pos.x) || float.IsNaN(pos.y) || pos.x < 0.0f || pos.x > 1.0f || pos.y < 0.0f || pos.y > 1.0f)
    {
      mTouchInfo.hoveredObj = null;
      return;
    }
    
    Ray ray = currentCamera.ScreenPointToRay(inPos);
    int mask = currentCamera.cullingMask;
    float dist = currentCamera.farClipPlane - currentCamera.nearClipPlane;
    
    // Intersects the ray with the z = 0 plane. UI hits take priority, then the 2D collider found
    // at that point on the camera's culling-mask layers.
    if (s2DPlane.Raycast(ray, out dist))
    {
      Vector3 currentPos = ray.GetPoint(dist);
      
      if (UICamera.Raycast(inPos))
      {
        mTouchInfo.touchUI = true;
        mTouchInfo.hoveredObj = null;
        return;
      }

      Collider2D hoveredCollider = Physics2D.OverlapPoint(currentPos, mask);
      if (hoveredCollider)
      {
        mTouchInfo.hoveredObj = hoveredCollider.gameObject;
        return;
      }
    }

    mTouchInfo.hoveredObj = null;
  }

  public void GuideFeed()
  {
    if (mUseTouch)
    {
      // Reads touch 0, so a finger must be down in touch mode.
      mTouchInfo.lastTouchPos = Input.GetTouch(0).position;
    }
    else if (mUseMouse)
    {
      mTouchInfo.lastTouchPos.Set(Input.mousePosition.x, Input.mousePosition.y);
    }

    ProcessFeed();
  }

  void ProcessFeed()
  {
    // Does nothing without selected food or once dropCount reaches the prop's count.
    if (null == mFoodInfo || mFoodInfo.dropCount >= mFoodInfo.userProp.count)
    {
      return;
    }

    Vector3 touchedPos = currentCamera.ScreenToWorldPoint(mTouchInfo.lastTouchPos);
    // Food drops only strictly inside AnimalStrategyNormal.sRect and is placed at z = 0.
    if (touchedPos.x < AnimalStrategyNormal.sRect.xMax &&
      touchedPos.x > AnimalStrategyNormal.sRect.xMin && 
      touchedPos.y < AnimalStrategyNormal.sRect.yMax &&
      touchedPos.y > AnimalStrategyNormal.sRect.yMin)
    {
      touchedPos.z = 0.0f;
      lobbyMain.foodMng.CreateFood(mFoodInfo, touchedPos);
    }
  }
  
  void Notify(GameObject obj, string funcName)
  {
    if (obj)
    {
      // DontRequireReceiver lets objects without the handler ignore the message.
      obj.SendMessage(funcName, SendMessageOptions.DontRequireReceiver);
    }
  }
}
