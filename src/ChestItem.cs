/*
 * Plays a chest-reward visual in stages. Clear hides the icon, bubble and all three effects and
 * rewinds every tween. Play starts the transform tween with its trail. OnTransformEnd starts the
 * scale tween and the explode effect. Finish plays the blast and starts the position tween 0.3 s
 * later.
 */
using UnityEngine;


public class ChestItem : MonoBehaviour
{
    public UICommonIcon texOut;
    public GameObject objBubble;
    public TweenTransform ttProp;
    public TweenScale tsProp;
    public TweenPosition tpProp;
    public GameObject effTrail;
    public GameObject effBlast;
    public GameObject effExplode;

    public void Clear()
    {
        texOut.SetIcon(null, -1);
        texOut.gameObject.SetActive(false);
        objBubble.SetActive(false);
        tsProp.ResetToBeginning();
        tpProp.ResetToBeginning();
        ttProp.ResetToBeginning();
        effTrail.SetActive(false);
        effBlast.SetActive(false);
        effExplode.SetActive(false);
    }

    public void Play()
    {
        texOut.gameObject.SetActive(true);
        objBubble.SetActive(true);
        ttProp.PlayForward();
        effTrail.SetActive(true);
    }

    public void OnTransformEnd()
    {
        tsProp.PlayForward();
        // Turning the effect off before turning it on restarts it even when it is still active
        // from an earlier run.
        effExplode.SetActive(false);
        effExplode.SetActive(true);
        effTrail.GetComponent<ParticleSystem>().Stop();
    }

    public void Finish()
    {
        objBubble.SetActive(false);
        effBlast.SetActive(false);
        effBlast.SetActive(true);
        // The string must match the PlayPos method name, because Invoke finds the method by name.
        Invoke("PlayPos", 0.3f);
    }

    private void PlayPos()
    {
        tpProp.PlayForward();
    }
}
