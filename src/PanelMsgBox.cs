using UnityEngine;

/// <summary>
/// Message box panel with no members of its own.
/// </summary>
public class PanelMsgBox : PanelLogic
{
}
