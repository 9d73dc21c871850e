/*
 * Builds modal message boxes and hands them to the popup manager. Each static Alert overload fills
 * a new PopupMsgBox with a title, text, optional button labels, callbacks and callback parameters,
 * picks a PopupMsgBoxType and calls popupMng.OpenPopup. Open, the PopupBase override, forwards
 * those values to MessageBox.Alert. It registers the static OnOkClicked, OnCancelClicked and
 * OnCloseClicked handlers with the box itself as their parameter. Each handler casts that
 * parameter back, runs the stored callback with its stored parameter and then asks the popup
 * manager to close the box; Close hides the shared MessageBox.
 */
using UnityEngine;

public class PopupMsgBox : PopupBase
{
    /// <summary>
    /// Priority given to every Alert overload when the caller passes none.
    /// </summary>
    public const int DefaultPriority = 10;
    #region 变量
    /// <summary>
    /// Chooses which MessageBox.Alert call Open makes; every Alert overload sets it.
    /// </summary>
    private PopupMsgBoxType msgBoxType;
    private string title = string.Empty;
    private string text = string.Empty;

    private string okText;
    /// <summary>
    /// Callbacks default to null; the click handlers then just close the box.
    /// </summary>
    private BtnClickCallBack okCallback = null;
    private object okParam = null;
    private string cancelText;
    private BtnClickCallBack cancelCallback = null;
    private object cancelParam = null;
    private BtnClickCallBack closeCallback = null;
    private object closeParam = null;

    #endregion

    #region initial

    /// <summary>
    /// Button labels start as description texts 10001 and 10002, so overloads without okText or
    /// cancelText keep these defaults.
    /// </summary>
    public PopupMsgBox(int priority)
        : base(priority)
    {
        okText = InstanceMng.instance.GetDesc(10001);
        cancelText = InstanceMng.instance.GetDesc(10002);
    }

    #endregion
    #region getter/setter
    public PopupMsgBoxType MsgBoxType
    {
        get { return msgBoxType; }
        set { msgBoxType = value; }
    }
    public string Title
    {
        get
        {
            return title;
        }

        set
        {
            title = value;
        }
    }
    public string Text
    {
        get
        {
            return text;
        }

        set
        {
            text = value;
        }
    }
    public string OkText
    {
        get
        {
            return okText;
        }

        set
        {
            okText = value;
        }
    }
    public BtnClickCallBack OkCallback
    {
        get
        {
            return okCallback;
        }

        set
        {
            okCallback = value;
        }
    }
    public object OkParam
    {
        get
        {
            return okParam;
        }

        set
        {
            okParam = value;
        }
    }
    public string CancelText
    {
        get
        {
            return cancelText;
        }

        set
        {
            cancelText = value;
        }
    }
    public BtnClickCallBack CancelCallback
    {
        get
        {
            return cancelCallback;
        }

        set
        {
            cancelCallback = value;
        }
    }
    public object CancelParam
    {
        get
        {
            return cancelParam;
        }

        set
        {
            cancelParam = value;
        }
    }
    public BtnClickCallBack CloseCallback
    {
        get
        {
            return closeCallback;
        }

        set
        {
            closeCallback = value;
        }
    }
    public object CloseParam
    {
        get
        {
            return closeParam;
        }

        set
        {
            closeParam = value;
        }
    }
    #endregion


    #region PopupBase implementation
    public override void Open()
    {
        // Ok and OkClose make the same call with OK and close handlers. OkCancel and OkCancelClose
        // make the same call, which adds a cancel button. A type outside these four shows nothing.
        switch (msgBoxType)
        {
            case PopupMsgBoxType.Ok:
                // The box passes itself as every handler parameter so the static handlers can
                // reach its callbacks and parameters.
                MessageBox.Alert(Title, Text, OkText, OnOkClicked, this, OnCloseClicked, this);
                break;
            case PopupMsgBoxType.OkCancel:
                MessageBox.Alert(Title, Text, OkText, OnOkClicked, this, CancelText, OnCancelClicked, this, OnCloseClicked, this);
                break;
            case PopupMsgBoxType.OkCancelClose:
                MessageBox.Alert(Title, Text, OkText, OnOkClicked, this, CancelText, OnCancelClicked, this, OnCloseClicked, this);
                break;
            case PopupMsgBoxType.OkClose:
                MessageBox.Alert(Title, Text, OkText, OnOkClicked, this, OnCloseClicked, this);
                break;
        }
    }

    public override void Close()
    {
        // Hides the shared MessageBox; this object keeps its settings.
        MessageBox.SetShow(false);
    }

    #endregion popupBase implementation

    #region static Param Assignment

    /// <summary>
    /// Only title and text are set, so the OK button has the default label and no callback, and
    /// clicking it only closes the box.
    /// </summary>
    public static void Alert(string strTitle, string strTxt, int priority = DefaultPriority)
    {
        PopupMsgBox popupMsg = new PopupMsgBox(priority);
        popupMsg.Title = strTitle;
        popupMsg.Text = strTxt;
        popupMsg.MsgBoxType = PopupMsgBoxType.Ok;

        InstanceMng.instance.popupMng.OpenPopup(popupMsg);
    }

    /// <summary>
    /// Same as the two-string form but with a caller-chosen OK label.
    /// </summary>
    public static void Alert(string strTitle, string strTxt, string okText, int priority = DefaultPriority)
    {
        PopupMsgBox popupMsg = new PopupMsgBox(priority);
        popupMsg.Title = strTitle;
        popupMsg.Text = strTxt;
        popupMsg.OkText = okText;
        popupMsg.MsgBoxType = PopupMsgBoxType.Ok;

        InstanceMng.instance.popupMng.OpenPopup(popupMsg);

    }

    /// <summary>
    /// param defaults to null and is handed to callBack when OK is clicked.
    /// </summary>
    public static void Alert(string strTitle, string strTxt, string okText, BtnClickCallBack callBack, object param = null, int priority = DefaultPriority)
    {
        PopupMsgBox popupMsg = new PopupMsgBox(priority);
        popupMsg.Title = strTitle;
        popupMsg.Text = strTxt;
        popupMsg.OkText = okText;
        popupMsg.OkCallback = callBack;
        popupMsg.OkParam = param;
        popupMsg.MsgBoxType = PopupMsgBoxType.Ok;

        InstanceMng.instance.popupMng.OpenPopup(popupMsg);
    }

    /// <summary>
    /// Keeps the default OK label while attaching an OK callback and its parameter.
    /// </summary>
    public static void Alert(string strTitle, string strText, BtnClickCallBack callBack, object param = null, int priority = DefaultPriority)
    {
        PopupMsgBox popupMsg = new PopupMsgBox(priority);
        popupMsg.Title = strTitle;
        popupMsg.Text = strText;
        popupMsg.OkCallback = callBack;
        popupMsg.OkParam = param;
        popupMsg.MsgBoxType = PopupMsgBoxType.Ok;

        InstanceMng.instance.popupMng.OpenPopup(popupMsg);

    }

    /// <summary>
    /// Sets the field cancelCallback directly, which the CancelCallback property also reads, so the
    /// cancel handler still finds it; labels stay at their defaults.
    /// </summary>
    public static void Alert(string strTitle, string strTxt, BtnClickCallBack OKCallBack, object OKparam, BtnClickCallBack cancleCallBack, object cancleParam, int priority = DefaultPriority)
    {
        PopupMsgBox popupMsg = new PopupMsgBox(priority);
        popupMsg.Title = strTitle;
        popupMsg.Text = strTxt;
        popupMsg.OkCallback = OKCallBack;
        popupMsg.OkParam = OKparam;
        popupMsg.cancelCallback = cancleCallBack;
        popupMsg.CancelParam = cancleParam;
        popupMsg.MsgBoxType = PopupMsgBoxType.OkCancel;
        InstanceMng.instance.popupMng.OpenPopup(popupMsg);

    }

    /// <summary>
    /// Custom OK and Cancel labels with both callbacks; the box type is OkCancel, so no close
    /// callback is stored and the close handler only closes.
    /// </summary>
    public static void Alert(string strTitle, string strTxt, string okText, BtnClickCallBack OKCallBack, object OKparam, string cancleText, BtnClickCallBack cancleCallBack, object cancleParam, int priority = DefaultPriority)
    {
        PopupMsgBox popupMsg = new PopupMsgBox(priority);
        popupMsg.Title = strTitle;
        popupMsg.Text = strTxt;
        popupMsg.OkText = okText;
        popupMsg.OkCallback = OKCallBack;
        popupMsg.OkParam = OKparam;
        popupMsg.CancelText = cancleText;
        popupMsg.cancelCallback = cancleCallBack;
        popupMsg.CancelParam = cancleParam;
        popupMsg.MsgBoxType = PopupMsgBoxType.OkCancel;
        InstanceMng.instance.popupMng.OpenPopup(popupMsg);

    }

    /// <summary>
    /// The only overload that stores cancel and close callbacks together; Open shows OkCancelClose
    /// exactly like OkCancel.
    /// </summary>
    public static void Alert(string strTitle, string strTxt, string okText, BtnClickCallBack OKCallBack, object OKparam, string cancleText, BtnClickCallBack cancleCallBack, object cancleParam, BtnClickCallBack CloseCallBack, object CloseParam, int priority = DefaultPriority)
    {
        PopupMsgBox popupMsg = new PopupMsgBox(priority);
        popupMsg.Title = strTitle;
        popupMsg.Text = strTxt;
        popupMsg.OkText = okText;
        popupMsg.OkCallback = OKCallBack;
        popupMsg.OkParam = OKparam;
        popupMsg.CancelText = cancleText;
        popupMsg.cancelCallback = cancleCallBack;
        popupMsg.CancelParam = cancleParam;
        popupMsg.CloseCallback = CloseCallBack;
        popupMsg.CloseParam = CloseParam;
        popupMsg.MsgBoxType = PopupMsgBoxType.OkCancelClose;
        InstanceMng.instance.popupMng.OpenPopup(popupMsg);
    }

    /// <summary>
    /// OK plus a close callback; OkClose opens the same MessageBox call as Ok.
    /// </summary>
    public static void Alert(string strTitle, string strTxt, string okText, BtnClickCallBack OKCallBack, object OKparam, BtnClickCallBack CloseCallBack, object closeKparam, int priority = DefaultPriority)
    {
        PopupMsgBox popupMsg = new PopupMsgBox(priority);
        popupMsg.Title = strTitle;
        popupMsg.Text = strTxt;
        popupMsg.OkText = okText;
        popupMsg.OkCallback = OKCallBack;
        popupMsg.OkParam = OKparam;
        popupMsg.CloseCallback = CloseCallBack;
        popupMsg.CloseParam = closeKparam;
        popupMsg.MsgBoxType = PopupMsgBoxType.OkClose;
        InstanceMng.instance.popupMng.OpenPopup(popupMsg);
    }
    #endregion

    #region callBack
    /// <summary>
    /// A parameter that is not a PopupMsgBox returns without running a callback or closing
    /// anything.
    /// </summary>
    public static void OnOkClicked(object param)
    {
        LogWrapper.LogDebug("PopupMsgBox OnOkClicked");
        PopupMsgBox pMsgBox = param as PopupMsgBox;
        if (pMsgBox == null)
        {
            return;
        }

        if (pMsgBox.OkCallback != null)
        {
            // The user callback runs first, then the box is closed, even when the callback is
            // null.
            pMsgBox.OkCallback(pMsgBox.OkParam);
        }

        InstanceMng.instance.popupMng.ClosePopup(pMsgBox);

    }

    public static void OnCancelClicked(object param)
    {
        LogWrapper.LogDebug("PopupMsgBox OnCancelClicked");

        PopupMsgBox pMsgBox = param as PopupMsgBox;
        if (pMsgBox == null)
        {
            return;
        }

        if (pMsgBox.CancelCallback != null)
        {
            // Same order as OK: cancel callback with CancelParam first, then ClosePopup.
            pMsgBox.CancelCallback(pMsgBox.CancelParam);
        }

        InstanceMng.instance.popupMng.ClosePopup(pMsgBox);
    }

    public static void OnCloseClicked(object param)
    {
        LogWrapper.LogDebug("PopupMsgBox OnCloseClicked");

        PopupMsgBox pMsgBox = param as PopupMsgBox;
        if (pMsgBox == null)
        {
            return;
        }

        if (pMsgBox.CloseCallback != null)
        {
            // Close callback with CloseParam, then ClosePopup, matching the other two handlers.
            pMsgBox.CloseCallback(pMsgBox.CloseParam);
        }

        InstanceMng.instance.popupMng.ClosePopup(pMsgBox);
    }
    #endregion
}
