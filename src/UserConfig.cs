using UnityEngine;

/// <summary>
/// The player's music and sound switches, kept in PlayerPrefs; both are on until turned off.
/// </summary>
public class UserConfig
{
	const string KEY_MUSIC = "cfg_music";
	const string KEY_SOUND = "cfg_sound";

	bool mMusic;
	bool mSound;

	public UserConfig()
	{
		mMusic = GameTool.GetIntPrefs(KEY_MUSIC, 1) != 0;
		mSound = GameTool.GetIntPrefs(KEY_SOUND, 1) != 0;
	}

	public bool Music
	{
		get { return mMusic; }
		set
		{
			mMusic = value;
			GameTool.SetPrefs(KEY_MUSIC, value ? 1 : 0);
		}
	}

	public bool Sound
	{
		get { return mSound; }
		set
		{
			mSound = value;
			GameTool.SetPrefs(KEY_SOUND, value ? 1 : 0);
		}
	}
}
