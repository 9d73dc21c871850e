// Stand-in for the TalkingData Game Analytics SDK (TalkingDataGA, TDGAAccount): no analytics are sent.
using UnityEngine;

public static class TalkingDataGA
{
	// The device's stable id, as the engine reports it for this machine.
	public static string GetDeviceId()
	{
		return SystemInfo.deviceUniqueIdentifier;
	}

	public static void OnStart(string appId, string channelId) { }

	public static void OnEnd() { }
}

public class TDGAAccount
{
	public static TDGAAccount SetAccount(string accountId)
	{
		return new TDGAAccount();
	}

	public void SetAccountName(string accountName) { }

	public void SetLevel(int level) { }
}
