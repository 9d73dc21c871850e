/*
 * Shared scene root that holds the stage managers.
 */
using UnityEngine;

public class MainBase : MonoBehaviour
{
	public StageEffMng stageEffMng;
	public LobbyControl lobbyControl;
	public AnimalMng animalMng;

	public float UIPixel2Size
	{
		get
		{
			// Gives world units per UI pixel: the full vertical extent over the UI height. For
			// example, size 5 and height 720 give 10/720 ≈ 0.0139.
			return (lobbyControl.currentCamera.orthographicSize * 2) / UIUtility.instance.uiRoot.manualHeight;
		}
	}

	// Use this for initialization
	protected virtual void Awake()
	{
		UIUtility.Reset();
	}

	public virtual void EnterLobby(bool val)
	{

	}
}
