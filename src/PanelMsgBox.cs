using UnityEngine;

/// <summary>
/// Message box panel; its MessageBox draws the dialog and its PopupMsg the toasts.
/// </summary>
public class PanelMsgBox : PanelLogic
{
    public MessageBox messageBox;
    public PopupMsg popupMsg;
}
