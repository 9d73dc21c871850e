/*
 * Reads the "game" entry once, on construction; GetGameAddr returns that same object every time.
 */
using UnityEngine;
using LitJson;

/// <summary>
/// Server addresses read from the setting Resources/config/address.txt (JSON).
/// </summary>
public class AddressConfig
{
	const string PATH = "config/address";

	AddressInfo mGameAddr = new AddressInfo();

	public AddressConfig()
	{
		TextAsset asset = Resources.Load(PATH, typeof(TextAsset)) as TextAsset;
		JsonData game = JsonMapper.ToObject(asset.text)["game"];
		mGameAddr.address = (string)game["address"];
		// LitJson's JsonData casts to int but not to ushort, hence the int step.
		mGameAddr.port = (ushort)(int)game["port"];
	}

	public AddressInfo GetGameAddr()
	{
		return mGameAddr;
	}
}
