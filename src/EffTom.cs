/*
 * Drives a Spine character supplied by DecorateSpine. Assigning state picks a clip for the panel
 * state. Play walks the character with the Animator for 5.1 seconds ("walk", then "walk2"),
 * settles on "shouhuo" and fires a one-shot callback. BuildHandler.sLockBuyer is set during the
 * walk and is cleared when the walk ends or when Clear stops it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EffTom : MonoBehaviour
{
  public Animator anm;
  public DecorateSpine decorateTom;
  public int state
  {
    set
    {
      // Only a change calls UpdateState; the initial -1, which Clear restores, makes the next
      // assignment always apply.
      if (mState != value)
      {
        mState = value;
        UpdateState();
      }
    }
  }
  
  private Action mCallback;  
  private SkeletonAnimation mSkeAnm;
  private int mState = -1;
  
  void Start()
  {
    decorateTom.SetCallback(new DecorateSpine.DecorateSpineDelegate(OnSpineChange));
  }
  
  void OnSpineChange(SkeletonAnimation ske)
  {
    if (null != mSkeAnm)
    {
      GameObject.Destroy(mSkeAnm.gameObject);
    }
    
    mSkeAnm = ske;
    
    mSkeAnm.gameObject.name = "npc_tom";
    mSkeAnm.transform.parent = transform;
    
    mSkeAnm.transform.localPosition = new Vector3(2.12f, -3.64f, 0.0f);
    mSkeAnm.transform.localRotation = Quaternion.identity;
    mSkeAnm.transform.localScale = Vector3.one;

    mSkeAnm.state.SetAnimation(0, "idle", true);
  }
  
  void UpdateState()
  {
    Show(true);
    switch (mState)
    {
      case MainPanelData.STATE_NULL:
      case MainPanelData.STATE_CD:
        mSkeAnm.state.SetAnimation(0, "lengque", true);
        break;
      case MainPanelData.STATE_READY:
        mSkeAnm.state.SetAnimation(0, "idle", true);
        break;
      case MainPanelData.STATE_BACK:
        UIInfo uiInfo = InstanceMng.instance.uiInfo;
        if (!uiInfo.tomLeave)
        {
          mSkeAnm.state.SetAnimation(0, "shouhuo", true);
        }
        break;
    }
  }

  public void Show(bool val)
  {
    mSkeAnm.renderer.enabled = val;
  }

  public void Play(Action cb)
  {
    mCallback = cb;
    gameObject.SetActive(false);
    // Toggling the object stops a running PlayAnm before the new one starts.
    gameObject.SetActive(true);
    StartCoroutine("PlayAnm");
  }
  
  public void Clear()
  {
    mState = -1;
    // Also cleared here, because stopping PlayAnm midway skips the line that unlocks it.
    BuildHandler.sLockBuyer = false;
    Show(false);

    anm.enabled = false;
    mSkeAnm.transform.localPosition = new Vector3(2.12f, -3.64f, 0.0f);
    mSkeAnm.transform.localRotation = Quaternion.identity;
    mSkeAnm.transform.localScale = Vector3.one;
    mSkeAnm.state.SetAnimation(0, "lengque", true);
    StopCoroutine("PlayAnm");
  }

  IEnumerator PlayAnm()
  {
    BuildHandler.sLockBuyer = true;
    anm.enabled = true;
    mSkeAnm.state.SetAnimation(0, "walk", true);

    yield return new WaitForSeconds(2.5f);

    mSkeAnm.state.SetAnimation(0, "walk2", true);

    yield return new WaitForSeconds(2.6f);

    mSkeAnm.transform.localRotation = Quaternion.identity;
    mSkeAnm.transform.localScale = Vector3.one;
    mSkeAnm.state.SetAnimation(0, "shouhuo", true);

    BuildHandler.sLockBuyer = false;

    if (null != mCallback)
    {
      mCallback();
      // Cleared after the call so the callback fires once per Play.
      mCallback = null;
    }
  }
}
