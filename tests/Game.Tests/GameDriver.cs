using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Drives the game as the Player does, against the server stand-in started in this process.
public static class GameDriver
{
    static StandInServer sServer;
    static string sDataDir = "";

    public static StandInServer Server => sServer;

    static int sSeen;

    // The server stand-in on the given data (null: the default) and the game at its Login scene. The game
    // is launched once per test run, as a player process is; later boots log out through the game's own
    // MainState.Logout, which goes back to the Login scene.
    public static void Boot(string dataDir = null)
    {
        if (sServer == null || sDataDir != dataDir)
        {
            sServer?.Dispose();
            sServer = StandInServer.Start(dataDir == null ? null : System.IO.Path.Combine(StandInServer.DefaultDataDir, dataDir));
            sDataDir = dataDir;
        }
        if (InstanceMng.instance == null) Player.Launch();
        else InstanceMng.instance.mainState.Logout();
        Do("wait 2");
        // A message box left open by the last run is answered, as a person would.
        for (int i = 0; i < 5 && Find<MessageBox>() != null; i++) Do("click MessageBox.OnClickBtn btnOK", "wait 1");
        sSeen = EngineHost.Exceptions.Count;
    }

    // Logs in with the account and waits for loading to finish and the lobby to come up.
    public static void LogIn(string account = "alice", string dataDir = null)
    {
        Boot(dataDir);
        Server.Calls.Clear();
        Do("type PanelLogin.input " + account, "click PanelLogin.OnClickLogin", "wait 10");
    }

    // Logs in and closes the notice and the check-in that come first, as a player reaching the lobby does.
    public static void Lobby(string account = "alice", string dataDir = null)
    {
        LogIn(account, dataDir);
        Do("click PanelNotice.OnClickBack", "wait 2", "click PanelCheckin.OnClickBack", "wait 2");
    }

    // Presses the open message box's OK button.
    public static void Ok() => Do("click MessageBox.OnClickBtn btnOK", "wait 2");

    // The text of the open message box (a long one is broken into lines), or null.
    public static string Alert()
    {
        MessageBox box = Find<MessageBox>();
        return box == null ? null : box.txtLable.gameObject.activeSelf ? box.txtLable.text : box.txtMultiLine.text.Replace("\n", "");
    }

    // Opens the n-th tile of the activity hub.
    public static void Tile(int n) => Do("click PanelLobby.OnClickActivity", "wait 2",
        "click _UIUtility/uiRoot/CommonScreen/PanelActivity(Clone)/actItems" + n, "wait 2");

    public static string Args(string method) => Server.Calls.Last(c => c.method == method).args;

    public static string Args(string service, string method) => Server.CallsOf(service).Last(c => c.method == method).args;

    public static string Desc(int id) => InstanceMng.instance.GetDesc(id);

    public static User Me => Module<IUser>().user;

    // A tap on each toggle that is to change, as a person switches tabs (the prefabs' tab groups are not known).
    public static void Switch(params (UIToggle toggle, bool on)[] toggles)
    {
        foreach (var (toggle, on) in toggles.Where(t => t.toggle.value != t.on))
        {
            string path = toggle.name;
            for (Transform t = toggle.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
            Do("click " + path);
        }
    }

    public static void Do(params string[] lines)
    {
        foreach (string line in lines) Player.Do(line);
    }

    public static T Find<T>(int n = 0) where T : Component
    {
        return EngineHost.Roots.Where(r => r != null && r.activeInHierarchy)
            .SelectMany(r => r.GetComponentsInChildren<T>(false)).Skip(n).FirstOrDefault();
    }

    public static T Module<T>() where T : class => InstanceMng.instance.GetLogicModule<T>();

    public static bool Called(string service, string method) => Server.Calls.Any(c => c.service == service && c.method == method);

    public static string Screen() => Player.Screen();

    public static void NoExceptions() => Assert.Empty(EngineHost.Exceptions.Skip(sSeen));
}
