/*
 * Play(true) shows objRoot and runs the "start" camera animation under a UI lock, then calls the
 * callback. Play(false) hides the root and stops the animator without a callback.
 */
using UnityEngine;
using System.Collections;

public class EffCamera : MonoBehaviour {
	public Animator anmCamera;
	public GameObject objRoot;
	VoidDelegate mCallback;
	
	public void Play(bool val, VoidDelegate cb = null)
	{
		mCallback = cb;
		objRoot.SetActive(val);
		
		if (val)
			StartCoroutine(PlayAnm());
		else
			anmCamera.enabled = false;
	}
	
	IEnumerator PlayAnm()
	{
		UILocker.LockUI("EffCamera::Play");
		
		anmCamera.enabled = true;
		anmCamera.Play("start");
		
		SoundMng.Play("audio/sound/login");
		
		// Waiting one frame lets the animator switch to "start", so the length read next belongs
		// to that state.
		yield return null;
		
		float anmTime = anmCamera.GetCurrentAnimatorStateInfo(0).length;
		yield return new WaitForSeconds(anmTime);
		
		anmCamera.enabled = false;
		
		if (mCallback != null)
			mCallback();
		
		// The unlock comes after the callback, so the UI stays locked while the callback runs.
		UILocker.UnlockUI("EffCamera::Play");
	}
}
