/*
 * Tests boot and log-in end to end through GameDriver, then check the result by the loaded scene,
 * the panels found, the alert text and the calls recorded on GameDriver.Server. The second
 * argument to LogIn selects a case: a forced update stops before getSimpleStartupData, while an
 * optional update can be declined to reach the Lobby.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The start chain and log-in.
public class StartTests
{
    [Fact]
    public void LaunchGoesThroughTheGameToTheLoginScene()
    {
        GameDriver.Boot();
        // Checked both right after boot and again at the end, so a throw from either stage fails
        // the test.
        GameDriver.NoExceptions();
        Assert.Equal("Login", EngineHost.LoadedLevels[0]);
        Assert.NotNull(InstanceMng.instance.net);
        Assert.NotNull(GameDriver.Find<PanelLogin>());
        GameDriver.NoExceptions();
    }

    [Fact]
    public void LogInSendsTheSessionAndReachesTheLobby()
    {
        GameDriver.LogIn("alice");
        var login = GameDriver.Server.Calls.First(c => c.method == "getSimpleStartupData");
        // The args hold the account name in quotes, so the check matches the quoted form.
        Assert.Contains("\"alice\"", login.args);
        // Later calls must carry the session id issued for this account.
        Assert.Equal("sid-alice", GameDriver.Server.CallsOf("noticeService").Last().sid);
        Assert.Equal("Lobby", Application.loadedLevelName);
        Assert.Equal("Alice", GameDriver.Module<IUser>().user.name);
        GameDriver.NoExceptions();
    }

    [Fact]
    public void AConfigAboveVersionSevenShowsTheUpdateAlert()
    {
        GameDriver.LogIn("alice", "update");
        Assert.False(GameDriver.Called("systemService", "getSimpleStartupData"));
        MessageBox box = GameDriver.Find<MessageBox>();
        // Line breaks are stripped from the box text before it is compared with description 20004.
        Assert.Equal(InstanceMng.instance.GetDesc(20004), box.txtMultiLine.text.Replace("\n", ""));
    }

    [Fact]
    public void AnOptionalUpdateCanBeDeclinedToLogIn()
    {
        GameDriver.LogIn("alice", "optional");
        Assert.False(GameDriver.Called("systemService", "getSimpleStartupData"));
        Assert.Equal(InstanceMng.instance.GetDesc(20003), GameDriver.Alert());
        // The cancel button is named btnCancle, as the click command spells it; the wait lets
        // log-in finish before the scene is checked.
        GameDriver.Do("click MessageBox.OnClickBtn btnCancle", "wait 10");
        Assert.Equal("Lobby", Application.loadedLevelName);
        Assert.Equal("Alice", GameDriver.Module<IUser>().user.name);
    }

    [Fact]
    public void ABannedAccountGetsTheLockedCodesText()
    {
        GameDriver.LogIn("banned");
        Assert.Equal("This account is locked.", GameDriver.Alert());
        Assert.Equal("Login", Application.loadedLevelName);
    }

    [Fact]
    public void AServerErrorLogsOutToTheLoginScene()
    {
        GameDriver.LogIn("broken");
        Assert.Equal("Login", Application.loadedLevelName);
        // After logging out, the user module holds no user.
        Assert.Null(GameDriver.Module<IUser>().user);
    }
}
