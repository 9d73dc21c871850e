using UnityEngine;

/// <summary>
/// Message box panel; its MessageBox draws the dialog.
/// </summary>
public class PanelMsgBox : PanelLogic
{
    public MessageBox messageBox;
    // The toast that PopupMsg.Show uses lives in this global panel.
    public PopupMsg popupMsg;
}
