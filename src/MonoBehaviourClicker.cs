/*
 * Base for clickable components: a click is ignored while UILocker holds any lock, and otherwise
 * plays a sound and then calls the subclass hook.
 */
using UnityEngine;

public abstract class MonoBehaviourClicker : MonoBehaviour 
{
    protected virtual void OnClick_Lock() { }
    /// <summary>
    /// Subclasses override PlayAudio to return false for a silent click, or AudioName to use
    /// another clip.
    /// </summary>
    protected virtual bool PlayAudio() { return true; }
    protected virtual string AudioName() { return "audio/sound/button"; }

    private void OnClick()
    {
        if (!UILocker.IsLocked())
        {
            if (PlayAudio())
            {
                SoundMng.Play(AudioName());
            }

            OnClick_Lock();
        }
    }
}
