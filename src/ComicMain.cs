using UnityEngine;

public class ComicMain : MainBase
{
	void Start()
	{
		// Goes on to the lobby as the loading panel does for a user past the guide state.
		Scene.autoPanel = UIState.NOTICE;
		Scene.LoadScene("Lobby");
	}
}
