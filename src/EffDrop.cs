/*
 * Shows a dropped item with its image, an optional material image, a digit row and a count, then
 * plays its animator. OnAnmStop pauses the animator for up to two seconds, and a press resumes it
 * early. OnAnmEnd starts a glide in which Update moves each tfObjs entry to a camera-relative
 * target, then Release hides the parent and reports to the StageEffMng that Init supplied.
 */
using System.Collections.Generic;
using UnityEngine;

public class EffDrop : MonoBehaviourClicker
{
  public Animator anm;
  public SpriteRenderer spriteProp;
  public SpriteRenderer spriteMaterial;
  public SpriteRenderer spritePropNum;
  public SpriteRenderer spriteAdd;
  public Transform[] tfObjs;
  public SpriteRenderer[] renderExps;
  public Sprite[] spriteExps;
  /// <summary>
  /// One glide target per tfObjs entry, so tfObjs may hold at most three objects.
  /// </summary>
  public static Vector3[] sTos = new Vector3[3];
  public static float sAnmLength = 0.8f;

  private StageEffMng mEffMng;
  private bool mFlow;
  private bool mCanPress;
  private float mTimer;
  
  public void Init(StageEffMng effMng)
  {
    mEffMng = effMng;
  }
  
  public void Play(Texture2D tex, int exp, string material, int propNum)
  {
    if (null == spriteProp)
    {
      return;
    }
    
    gameObject.SetActive(true);
    SetExp(exp);
    spriteProp.sprite = Sprite.Create(tex, new Rect(0.0f, 0.0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
    // spriteExps is indexed by digit and by propNum, so it needs at least ten entries; a propNum
    // above 1 is tinted red.
    spritePropNum.sprite = spriteExps[propNum];
    if (propNum > 1)
    {
      spritePropNum.color = new Color(1.0f, 0.0f, 0.0f);
      spriteAdd.color = new Color(1.0f, 0.0f, 0.0f);
    }
    else
    {
      spritePropNum.color = Color.white;
      spriteAdd.color = Color.white;
    }

    if (string.IsNullOrEmpty(material))
    {
      spriteMaterial.gameObject.SetActive(false);
    }
    else
    {
      spriteMaterial.gameObject.SetActive(true);
      Texture2D t = Resources.Load(material, typeof(Texture2D)) as Texture2D;
      spriteMaterial.sprite = Sprite.Create(t, new Rect(0.0f, 0.0f, t.width, t.height), new Vector2(0.5f, 0.5f));
    }

    anm.enabled = true;
    anm.Play("ef_main_diaoluowu");
  }
  
  void SetExp(int num)
  {
    List<int> list = new List<int>();
    while (num > 0)
    {
      list.Add(num % 10);
      num /= 10;
    }

    list.Reverse();
    for (int i = 0; i < renderExps.Length; ++i)
    {
      SpriteRenderer renderer = renderExps[i];
      if (i < list.Count)
      {
        renderer.sprite = spriteExps[list[i]];
        renderer.gameObject.SetActive(true);
      }
      else
      {
        renderer.gameObject.SetActive(false);
      }
    }
  }

  void OnAnmStop()
  {
    anm.enabled = false;
    mCanPress = true;
    // Resume re-enables the animator after two seconds unless OnPress or Release cancels it first.
    Invoke("Resume", 2.0f);
  }
  
  void OnAnmEnd()
  {
    anm.enabled = false;
    Flow();
  }
  
  void Resume()
  {
    anm.enabled = true;
    mCanPress = false;
  }
  
  void Flow()
  {
    mCanPress = false;
    mFlow = true;
    mTimer = 0.0f;
  }
  
  void Update()
  {
    if (!mFlow)
    {
      return;
    }
    
    mTimer += Time.deltaTime;
    if (mTimer >= sAnmLength)
    {
      Release();
      mEffMng.OnDropAnmEnd(transform.parent.gameObject);
    }
    else
    {
      for (int i = 0; i < tfObjs.Length; ++i)
      {
        Vector3 delta = sTos[i] * mEffMng.mainBase.UIPixel2Size + mEffMng.currentCamera.transform.position - tfObjs[i].position;
        // Moves by the same share of the remaining distance as this frame's share of the remaining
        // time. With 0.4 s left and a 0.1 s frame it covers a quarter, so it reaches the target as
        // mTimer hits sAnmLength while still following the camera.
        tfObjs[i].position += delta * (Time.deltaTime / (sAnmLength - mTimer));
      }
    }
  }
  
  public void Release()
  {
    // Cancels a pending Resume so it cannot re-enable the animator after hiding.
    CancelInvoke();
    
    transform.parent.gameObject.SetActive(false);

    mFlow = false;
    mCanPress = false;
    anm.enabled = false;
    spriteProp.sprite = null;
    spriteMaterial.sprite = null;

    for (int i = 0; i < tfObjs.Length; ++i)
    {
      // Resetting to the origin lets the next Play start from the unmoved layout.
      tfObjs[i].localPosition = Vector3.zero;
    }
  }

  void OnPress()
  {
    if (mCanPress)
    {
      CancelInvoke();
      Resume();
    }
  }
}
