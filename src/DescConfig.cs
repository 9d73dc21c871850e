using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The desc text table, Resources/config/desc.txt: one "id<TAB>text" entry a line. Lines that do
/// not start with a number and a tab are skipped; a later line wins over an earlier one.
/// </summary>
public class DescConfig
{
	const string PATH = "config/desc";

	Dictionary<int, string> mDescs = new Dictionary<int, string>();

	public DescConfig()
	{
		TextAsset asset = Resources.Load(PATH, typeof(TextAsset)) as TextAsset;
		string[] lines = asset.text.Split('\n');
		for (int i = 0; i < lines.Length; ++i)
		{
			string line = lines[i].TrimEnd('\r');
			int tab = line.IndexOf('\t');
			int id;
			if (tab > 0 && int.TryParse(line.Substring(0, tab), out id))
			{
				mDescs[id] = line.Substring(tab + 1);
			}
		}
	}

	/// <summary>
	/// An id missing from the table gives an empty string.
	/// </summary>
	public string GetDesc(int id)
	{
		string desc;
		return mDescs.TryGetValue(id, out desc) ? desc : string.Empty;
	}
}
