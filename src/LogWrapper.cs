/*
 * Routes log calls: debug and info messages are dropped, errors go to the Unity console with a
 * timestamp, and LogErrorTest shows an alert popup.
 */
using UnityEngine;
using System;

public class LogWrapper
{
    public static void LogDebug(String info)
    {
    }
    public static void LogInfo(String info)
    {
    }
    public static void LogError(String info)
    {
        string format = string.Format("{0} Error - {1}", DateTime.Now.ToString(), info);
        UnityEngine.Debug.LogError(format);
    }
    public static void LogErrorTest(string info)
    {
        PopupMsgBox.Alert("错误", info, PopupMsgBox.DefaultPriority);
    }
}
