/*
 * Shows the quest effect, running the "quest" animator only when Play gets true. State0 to State3
 * step effAppear and the two Spine characters through their clips, and State3 also stops the
 * animator. Clear hides everything and returns the characters to the sleeping idle.
 */
using UnityEngine;

public class EffQuest : MonoBehaviour
{
  public Animator anmQuest;
  public SkeletonAnimation skeAnmLei;
  public SkeletonAnimation skeAnmFeng;
  public GameObject effAppear;

  public void Play(bool val)
  {
    gameObject.SetActive(true);
    
    if (val)
    {
      anmQuest.enabled = true;
      anmQuest.Play("quest");
    }
  }
  
  void State0()
  {
    effAppear.SetActive(true);
  }
  
  void State1()
  {
    skeAnmLei.state.SetAnimation(0, "jingxingchuishao", false);
    SoundMng.Play("audio/sound/xiaofeng_zhuaqu");
    skeAnmFeng.gameObject.SetActive(true);
    skeAnmFeng.state.SetAnimation(0, "zhuaqu", false);
    // Updates the skeleton at once after activating it and setting its clip.
    skeAnmFeng.Update();
  }
  
  void State2()
  {
    skeAnmLei.state.SetAnimation(0, "daiji_jingli", true);
    skeAnmFeng.state.SetAnimation(0, "feixing_2", true);
  }
  
  void State3()
  {
    skeAnmLei.state.SetAnimation(0, "daiji_shuijiao", true);
    anmQuest.enabled = false;
  }

  public void Clear()
  {
    gameObject.SetActive(false);

    anmQuest.enabled = false;
    skeAnmFeng.gameObject.SetActive(false);
    effAppear.SetActive(false);
    skeAnmLei.state.SetAnimation(0, "daiji_shuijiao", true);
  }
}
