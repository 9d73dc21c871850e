/*
 * Declares the callback delegate types that the interfaces use to hand back results. Several of
 * them take an int status code first, followed by the payload: display data, an icon string, a
 * gift flag, a name and icon pair, or a long value. LoadCallback and OnHeadImageLoaded carry Unity
 * types (WWW, Texture), and the List payloads need the generic collections namespace.
 */
using System.Collections.Generic;
using UnityEngine;

public delegate void BtnClickCallBack (object obj);

public delegate void DisplayDataCallback (int statusCode, DisplayData displayData);

public delegate void DisplayDataListCallback (int statusCode, List<DisplayData> displayDatas);

public delegate void LoadCallback (WWW www, object param);

public delegate void LogicCallback (int statusCode);

public delegate void LogicEmptyCallback ();

public delegate void LogicGiftCallback (int statusCode, bool gift);

public delegate void LogicIconCallback (int statusCode, string icon);

/// <summary>
/// Because val defaults to 0, an invoker may call cb(code) and the target still receives 0 as the
/// second argument.
/// </summary>
public delegate void LogicLongCallback (int statusCode, long val = 0);

public delegate void MixCallback (int statusCode, string name, string icon);

/// <summary>
/// suc is passed along with the texture, so a target can tell a failed load apart from one that
/// delivered a texture.
/// </summary>
public delegate void OnHeadImageLoaded (bool suc, Texture tex, object param);

public delegate void ReplyDelegate (object data, object param);

public delegate void ResCallback (string path, object obj, object param);

public delegate void SimpleCall (object obj);

public delegate void VoidBoolDelegate (bool val);

public delegate void VoidDelegate ();

public delegate void VoidIntDelegate (int val);

public delegate void VoidIntsDelegate (int val0, int val1);

public delegate void VoidLongDelegate (long val);

public delegate void VoidStringDelegate (string val);
