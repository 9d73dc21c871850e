using UnityEngine;
using Boomlagoon.JSON;
using Gif2Textures;

/// <summary>
/// Message box panel with no members of its own.
/// </summary>
public class PanelMsgBox : PanelLogic
{
}
