using UnityEngine;

/// <summary>
/// Plays the background music of the scene just loaded on an AudioSource of its own, looped, and
/// follows the music switch of the user config.
/// </summary>
public class BGMMng : MonoBehaviour
{
	AudioSource mSource;
	string mMusic;
	bool mPlaying = false;

	void Awake()
	{
		mSource = gameObject.AddComponent<AudioSource>();
		mSource.loop = true;
	}

	/// <summary>
	/// Scenes that share a music keep it playing across the load.
	/// </summary>
	public void SetState(string sceneName)
	{
		string music = GetMusic(sceneName);
		if (music == mMusic)
			return;

		mMusic = music;
		mSource.Stop();
		mSource.clip = Resources.Load(music, typeof(AudioClip)) as AudioClip;
		mPlaying = false;
		UpdatePlay();
	}

	/// <summary>
	/// PanelSet flips userCfg.Music directly, so the switch is checked every frame.
	/// </summary>
	void Update()
	{
		UpdatePlay();
	}

	void UpdatePlay()
	{
		bool play = InstanceMng.instance.userCfg.Music && mSource.clip != null;
		if (play == mPlaying)
			return;

		mPlaying = play;
		if (play)
			mSource.Play();
		else
			mSource.Stop();
	}

	static string GetMusic(string sceneName)
	{
		switch (sceneName)
		{
		case "Login":
		case "Loading":
			return "audio/music/login";
		case "Comic":
			return "audio/music/comic";
		default:
			return "audio/music/lobby";
		}
	}
}
