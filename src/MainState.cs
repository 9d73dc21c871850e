/*
 * Drives login and logout and also serves as the network callback. Login stores the caller's
 * callback and fetches the channel config. OnSystemConfig then uses two version fields to block,
 * offer an optional update, or go straight to the startup-data request. OnLogin hooks the user's
 * level-change event and reports success. Logout removes that hook and resets UI, logic, network
 * session and guides before returning to the Login scene. The INetCallback methods show the wait
 * panel around requests and, on failure, offer either a retry of the same request or a logout.
 */
using UnityEngine;
using System;

public class MainState : INetCallback
{
    /// <summary>
    /// Kept from Login until the server answers; OnLogin calls it with null on success.
    /// </summary>
    private SimpleCall mLoginCb;
    /// <summary>
    /// Chooses between the bind-id and the plain startup-data request in Login().
    /// </summary>
    private bool mBindLogin;

    public void Login(SimpleCall call, bool bindLogin = false)
    {
        mLoginCb = call;
        mBindLogin = bindLogin;
        InstanceMng.instance.GetLogicModule<ISystem>().GetConfigByChannel(OnSystemConfig);
    }

    void OnSystemConfig(SystemConfig cfg)
    {
        // When the required client version exceeds 7, the alert's only button opens cfg.sourceUrl,
        // so login does not continue from here.
        if (7 < cfg.minRequiedClientVersion)
        {
            PopupMsgBox.Alert(InstanceMng.instance.GetDesc(10004),
                InstanceMng.instance.GetDesc(20004),
                    delegate(object obj)
                    {
                        Application.OpenURL(cfg.sourceUrl);
                    },
                    null);
        }
        else if (7 < cfg.serverVersion)
        {
            // A server version above 7 still lets the user go on: the second button proceeds to
            // Login().
            PopupMsgBox.Alert(InstanceMng.instance.GetDesc(10004),
                InstanceMng.instance.GetDesc(20003),
                    delegate(object obj)
                    {
                        Application.OpenURL(cfg.sourceUrl);
                    },
                    null,
                    delegate(object obj)
                    {
                        Login();
                    },
                    null);
        }
        else
        {
            Login();
        }
    }

    void Login()
    {
        if (mBindLogin)
        {
            InstanceMng.instance.GetLogicModule<ISystem>().GetSimpleStartupDataByBindId(
                InstanceMng.instance.uiInfo.account, InstanceMng.instance.uiInfo.bingId,
                SDKWrapper.GetToken(), (int)InstanceMng.instance.platform, GameTool.sLanguage,
                new LogicCallback(OnLogin));
        }
        else
        {
            InstanceMng.instance.GetLogicModule<ISystem>().GetSimpleStartupData(
                InstanceMng.instance.uiInfo.account, SDKWrapper.GetToken(),
                (int)InstanceMng.instance.platform, GameTool.sLanguage,
                new LogicCallback(OnLogin));
        }
    }

    void OnLogin(int statusCode)
    {
        // Status 0 is success; any other code is looked up with GetDesc and shown, and mLoginCb is
        // not called.
        if (statusCode == 0)
        {
            InstanceMng.instance.uiInfo.ResetUserLink();
            User user = InstanceMng.instance.GetLogicModule<IUser>().user;
            // Paired with the removal in Logout; each successful login adds one subscription.
            user.LevelChangeEvent += OnLevelChange;
            if (mLoginCb != null)
            {
                mLoginCb(null);
            }
        }
        else
        {
            PopupMsgBox.Alert(string.Empty, InstanceMng.instance.GetDesc(statusCode));
        }
    }

    public void Logout()
    {
        User user = InstanceMng.instance.GetLogicModule<IUser>().user;
        // The user object is checked for null before unsubscribing.
        if (user != null)
        {
            user.LevelChangeEvent -= OnLevelChange;
        }
        InstanceMng.instance.uiMng.Clear();
        InstanceMng.instance.logic.Reset();
        InstanceMng.instance.net.SetSession(string.Empty);
        GuideHandlerBase.DestroyGuide();
        PanelGuide.instance.CloseGuide();

        // Skips the reload when the Login scene is already loaded.
        if (!Application.loadedLevelName.Equals("Login"))
        {
            Scene.LoadScene("Login");
        }
    }

    void OnLevelChange(int val)
    {
        PopupMng.Show(UIState.LEVEL_UP);
    }

    public void OnBegin()
    {
        SetLoading(true);
    }

    public void OnFail(RequestInfo req)
    {
        bool logout = false;
        // This default tip covers any result other than CLOSED and ERROR, which replace it below.
        string tip = InstanceMng.instance.GetDesc(20002);
        if (req.res == ResultType.CLOSED)
        {
            // A closed connection gets a different tip depending on whether the device has any
            // network access.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                tip = InstanceMng.instance.GetDesc(20001);
            }
            else
            {
                tip = InstanceMng.instance.GetDesc(20005);
            }
        }
        else if (req.res == ResultType.ERROR)
        {
            tip = InstanceMng.instance.GetDesc(20006);
            // Only ERROR results end in logout; every other failure offers to resend the same
            // RequestInfo.
            logout = true;
        }

        // The button label follows the same flag, 10001 for logout and 10003 for retry.
        PopupMsgBox.Alert(string.Empty, tip,
            InstanceMng.instance.GetDesc(logout ? 10001 : 10003),
            delegate(object obj)
            {
                if (logout)
                {
                    Logout();
                }
                else
                {
                    InstanceMng.instance.net.SendRequest(req);
                }
            }, null);
    }
    public void OnComplete()
    {
        SetLoading(false);
    }

    protected void SetLoading(bool val)
    {
        PanelWait.instance.Show(val);
    }
}
