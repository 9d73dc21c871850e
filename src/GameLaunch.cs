/*
 * Boots the client: Awake keeps the screen awake, targets 24 frames per second, makes LitJson
 * import ints as longs and instantiates the global and UI utility prefabs. Start then frees unused
 * assets, runs UIUtility.Init, loads the Login scene and destroys this launcher.
 */
using UnityEngine;
using System.Collections;
using System;

public class GameLaunch : MonoBehaviour
{
    public GameObject pfGlobalObject;
    public GameObject pfUIUtility;
    public GameObject logoRoot;

    void Awake()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Application.targetFrameRate = 24;
        //json int to long
        LitJson.JsonMapper.RegisterImporter<int, long>(JsonHelper.Int32toInt64);
        GameObject _GlobalObject = Instantiate(pfGlobalObject) as GameObject;
        _GlobalObject.name = "_GlobalObject";
        Camera cam = _GlobalObject.AddComponent<Camera>();
        // Culling mask 0 draws no layers, so this camera only clears to black beneath cameras of
        // higher depth.
        cam.cullingMask = 0;
        cam.backgroundColor = Color.black;
        cam.depth = -10;
        _GlobalObject.AddComponent<AudioListener>();

        GameObject _UIUtility = Instantiate(pfUIUtility) as GameObject;
        _UIUtility.name = "_UIUtility";
    }

	// Use this for initialization
	IEnumerator Start () {
		Resources.UnloadUnusedAssets();
		GC.Collect();
        UIUtility.Init();
        if (IsShowLogo())
        {
            GameTool.Inst(logoRoot);
            yield return new WaitForSeconds(1f);
        }
		yield return null;
		Scene.LoadScene("Login");
		DestroyObject(gameObject);
	}

    bool IsShowLogo()
    {
        return false;
    }


}
