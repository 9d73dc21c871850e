using UnityEngine;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Device helpers: the writable storage folder, file access, MD5 and the iPad layout check.
/// </summary>
public static class GameHelper
{
	/// <summary>
	/// Ends with a slash, so callers append a resource name directly.
	/// </summary>
	public static string GetStoragePath()
	{
		return Application.persistentDataPath + "/";
	}

	public static bool IsFileExist(string path)
	{
		return File.Exists(path);
	}

	/// <summary>
	/// Copies a file shipped with the game (StreamingAssets) to path; false when none is shipped.
	/// </summary>
	public static bool CopyAssetFile(string res, string path)
	{
		string src = Path.Combine(Application.streamingAssetsPath, res);
		if (!File.Exists(src))
			return false;

		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.Copy(src, path, true);
		return true;
	}

	/// <summary>
	/// Reads a resource saved in the storage folder.
	/// </summary>
	public static byte[] LoadBinaryFromFile(string res)
	{
		return File.ReadAllBytes(GetStoragePath() + res);
	}

	public static void SaveFile(string path, byte[] data)
	{
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllBytes(path, data);
	}

	/// <summary>
	/// Lower-case hex, 32 characters.
	/// </summary>
	public static string GetMD5(byte[] data)
	{
		byte[] hash = MD5.Create().ComputeHash(data);
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < hash.Length; ++i)
			sb.Append(hash[i].ToString("x2"));
		return sb.ToString();
	}

	/// <summary>
	/// True on a screen narrower than 3:2 (an iPad's 4:3), where the UI is shrunk to 0.8.
	/// </summary>
	public static bool IsIPadResolutionMode()
	{
		return Screen.width * 2 < Screen.height * 3;
	}
}
