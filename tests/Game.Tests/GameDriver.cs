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
        for (int i = 0; i < 5 && Find<MessageBox>() is MessageBox box; i++)
        {
            box.OnClickBtn(box.btnOK.gameObject);
            Do("wait 1");
        }
        sSeen = EngineHost.Exceptions.Count;
    }

    // Logs in with the account and waits for loading to finish and the lobby to come up.
    public static void LogIn(string account = "alice", string dataDir = null)
    {
        Boot(dataDir);
        Server.Calls.Clear();
        Do("type PanelLogin.input " + account, "click PanelLogin.OnClickLogin", "wait 10");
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
