/*
 * Keeps a Spine skeleton supplied by DecorateSpine under this object and plays a departure. The
 * skeleton runs "qidong" and then loops "walk" while the Animator runs. Six seconds later Clear
 * hides it and returns it to idle at its start position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EffShipping : MonoBehaviour
{
  public Animator anmShipping;
  public DecorateSpine decorateShipping;

  private SkeletonAnimation mSkeAnm;

  void Start()
  {
    decorateShipping.SetCallback(new DecorateSpine.DecorateSpineDelegate(OnSpineChange));
  }
  
  void OnSpineChange(SkeletonAnimation ske)
  {
    if (null != mSkeAnm)
    {
      GameObject.Destroy(mSkeAnm.gameObject);
    }
    
    mSkeAnm = ske;
    
    mSkeAnm.gameObject.name = "xj_shipping";
    mSkeAnm.transform.parent = transform;
    
    mSkeAnm.transform.localPosition = new Vector3(7.55f, 2.83f, 0.0f);
    mSkeAnm.state.SetAnimation(0, "idle", true);
  }

  public void Show(bool val)
  {
    mSkeAnm.renderer.enabled = val;
  }

  public void Play()
  {
    Show(true);
    // Deactivating stops any running PlayAnm, and reactivating restarts the Animator from its
    // default state.
    gameObject.SetActive(false);
    gameObject.SetActive(true);
    StartCoroutine("PlayAnm");
  }
  
  public void Clear()
  {
    Show(false);

    anmShipping.enabled = false;
    mSkeAnm.transform.localPosition = new Vector3(7.55f, 2.83f, 0.0f);
    mSkeAnm.state.SetAnimation(0, "idle", true);
  
    StopCoroutine("PlayAnm");
  }
  
  IEnumerator PlayAnm()
  {
    anmShipping.enabled = true;
    mSkeAnm.state.SetAnimation(0, "qidong", false);
    mSkeAnm.state.AddAnimation(0, "walk", true, 0.0f);

    yield return new WaitForSeconds(6.0f);
    
    Clear();
  }
}
