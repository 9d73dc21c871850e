/*
 * Provides one scene-wide modal message box driven through static methods. Awake records the
 * single instance and the buttons' starting positions, then hides the box, so Awake must run
 * before any static call. Each Alert overload splits the text into lines, fills the labels and
 * lays out one or two buttons. It also stores that box's callbacks and parameters in static fields
 * and shows the box. OnClickBtn, wired to the buttons, hides the box and then runs the callback
 * stored for the pressed button. IsInvoke reports whether a box is currently shown.
 */
using UnityEngine;

public class MessageBox : MonoBehaviour
{
    public Transform btnOK;
    public Transform btnCancle;
    public Transform btnClose;
    public UILabel btnOkText;
    public UILabel btnCancleText;
    public UILabel txtLable;
    public UILabel txtTitle;
    public UILabel txtMultiLine;
    

    /// <summary>
    /// Line-length limit passed to GameTool.BreakLines; text split into more than one line goes to
    /// txtMultiLine instead of txtLable.
    /// </summary>
    public const int COUNT_PER_LINE = 34;

    /// <summary>
    /// Captured once in Awake from the prefab layout; two-button alerts restore these, and
    /// one-button alerts place OK at their midpoint.
    /// </summary>
    private static Vector3 okOrgPos;
    private static Vector3 cancleOrgPos;

    /// <summary>
    /// Every Alert and SetShow call sets this flag, so it mirrors the last show or hide.
    /// </summary>
    private static bool _isInvoke = false;
    /// <summary>
    /// Callbacks and parameters for the box currently shown. Each Alert overwrites all six, nulling
    /// those it does not take, so a button never runs a callback left from an earlier box.
    /// </summary>
    private static BtnClickCallBack m_OkCallBack;
    private static BtnClickCallBack m_CancleCallBack;
    private static BtnClickCallBack m_CloseCallBack;
    private static object m_OKParam;
    private static object m_CancelParam;
    private static object m_CloseParam;


    private static MessageBox instance = null;

    void Awake()
    {
        instance = this;
        // The positions are read before SetShow(false) hides the object.
        okOrgPos = btnOK.transform.localPosition;
        cancleOrgPos = btnCancle.transform.localPosition;
        SetShow(false);
    }

    void OnEnable()
    {
        UILocker.UnlockAll();
        
    }
    void OnDisable()
    {
    }
    static public bool IsInvoke
    {
        get { return _isInvoke; }
    }
    private static void SetText(string[] lines)
    {
        // On empty text both labels keep the previous box's contents, and the calling Alert still
        // shows the box.
        if (lines == null || lines.Length == 0)
        {
            LogWrapper.LogError("NoText but called MessageBox!");
            return;
        }
        // A single line uses the one-line label and two or more use the multi-line label; the
        // other label is hidden so only one shows.
        if (lines.Length == 1)
        {
            instance.txtMultiLine.gameObject.SetActive(false);
            instance.txtLable.text = GameTool.Concat(lines);
            instance.txtLable.gameObject.SetActive(true);
        }
        else
        {
            instance.txtLable.gameObject.SetActive(false);
            instance.txtMultiLine.text = GameTool.Concat(lines);
            instance.txtMultiLine.gameObject.SetActive(true);
        }
    }

    static public void Alert(string strTitle, string strTxt, string okText)
    {
        string[] lines = GameTool.BreakLines(strTxt, COUNT_PER_LINE);
        
        #region 设置文本

        SetText(lines);
        #endregion
        instance.txtTitle.text = strTitle;
        instance.btnOkText.text = okText;
        // One-button layout: OK sits halfway between the two original spots, e.g. OK at (-120,0,0)
        // and Cancel at (120,0,0) put it at (0,0,0).
        instance.btnOK.localPosition = (okOrgPos + cancleOrgPos) / 2;
        // With no callback stored, pressing OK only hides the box.
        m_OkCallBack = null;
        m_OKParam = null;
        GameTool.SetActive(true, instance.btnOK);

        m_CancleCallBack = null;
        m_CancelParam = null;
        m_CloseCallBack = null;
        m_CloseParam = null;
        GameTool.SetActive(false, instance.btnCancle);
        instance.btnClose.gameObject.SetActive(false);
        _isInvoke = true;
        SetShow(true);

    }
    static public void Alert(string strTitle, string strTxt, string okText, BtnClickCallBack callBack, object param)
    {
        string[] lines = GameTool.BreakLines(strTxt, COUNT_PER_LINE);


        #region 设置文本
        SetText(lines);
        #endregion

        instance.txtTitle.text = strTitle;
        instance.btnOkText.text = okText;
        instance.btnOK.localPosition = (okOrgPos + cancleOrgPos) / 2;
        m_OkCallBack = callBack;
        m_OKParam = param;
        GameTool.SetActive(true, instance.btnOK);
        m_CancleCallBack = null;
        m_CancelParam = null;
        m_CloseCallBack = null;
        m_CloseParam = null;
        GameTool.SetActive(false, instance.btnCancle);
        instance.btnClose.gameObject.SetActive(false);
        _isInvoke = true;
        SetShow(true);

    }
    static public void Alert(string strTitle, string strTxt, string okText, BtnClickCallBack OKCallBack, object OKparam, string cancleText, BtnClickCallBack cancleCallBack, object cancleParam)
    {
        string[] lines = GameTool.BreakLines(strTxt, COUNT_PER_LINE);
        #region 设置文本
        SetText(lines);
        #endregion

        instance.txtTitle.text = strTitle;
        instance.btnOkText.text = okText;
        instance.btnCancleText.text = cancleText;
        // Two-button layout restores both cached positions, undoing any centering left by a
        // one-button alert.
        instance.btnOK.localPosition = okOrgPos;
        instance.btnCancle.localPosition = cancleOrgPos;
        m_OkCallBack = OKCallBack;
        m_OKParam = OKparam;
        m_CancleCallBack = cancleCallBack;
        m_CancelParam = cancleParam;

        m_CloseCallBack = null;
        m_CloseParam = null;
        GameTool.SetActive(true, instance.btnCancle, instance.btnOK);
        instance.btnClose.gameObject.SetActive(false);
        _isInvoke = true;
        SetShow(true);

    }
    static public void Alert(string strTitle, string strTxt, string okText, BtnClickCallBack OKCallBack, object OKparam, string cancleText, BtnClickCallBack cancleCallBack, object cancleParam, BtnClickCallBack CloseCallBack, object CloseParam)
    {
        string[] lines = GameTool.BreakLines(strTxt, COUNT_PER_LINE);

        #region 设置文本
        SetText(lines);
        #endregion

        instance.txtTitle.text = strTitle;
        instance.btnOkText.text = okText;
        instance.btnCancleText.text = cancleText;
        instance.btnOK.localPosition = okOrgPos;
        instance.btnCancle.localPosition = cancleOrgPos;
        m_OkCallBack = OKCallBack;
        m_OKParam = OKparam;
        m_CancleCallBack = cancleCallBack;
        m_CancelParam = cancleParam;
        // A close callback is stored here, though every overload shown hides btnClose.
        m_CloseCallBack = CloseCallBack;
        m_CloseParam = CloseParam;
        GameTool.SetActive(true, instance.btnCancle, instance.btnOK);
        instance.btnClose.gameObject.SetActive(false);
        _isInvoke = true;
        SetShow(true);

    }
    static public void Alert(string strTitle, string strTxt, string okText, BtnClickCallBack OKCallBack, object OKparam, BtnClickCallBack CloseCallBack, object closeParam)
    {
        string[] lines = GameTool.BreakLines(strTxt, COUNT_PER_LINE);
        #region 设置文本
        SetText(lines);
        #endregion

        instance.txtTitle.text = strTitle;
        instance.btnOkText.text = okText;
        instance.btnOK.localPosition = (okOrgPos + cancleOrgPos) / 2;
        m_OkCallBack = OKCallBack;
        m_OKParam = OKparam;
        m_CancleCallBack = null;
        m_CancelParam = null;
        m_CloseCallBack = CloseCallBack;
        m_CloseParam = closeParam;
        GameTool.SetActive(true, instance.btnOK);
        GameTool.SetActive(false, instance.btnCancle);
        instance.btnClose.gameObject.SetActive(false);
        _isInvoke = true;
        SetShow(true);
    }
    public static void SetShow(bool bShow)
    {
        // Re-showing a box that is already active unlocks all UI locks, the same unlock OnEnable
        // does when the box becomes active.
        if (instance.gameObject.activeInHierarchy && bShow)
        {
            UILocker.UnlockAll();
        }
        GameTool.SetActive(bShow, instance.gameObject);
        _isInvoke = bShow;
    }
    public void OnClickBtn(GameObject obj)
    {
        if (obj == instance.btnOK.gameObject)
        {
            // The box is hidden before the callback runs, so a callback that opens another alert
            // leaves that new box visible with its own callbacks stored.
            MessageBox.SetShow(false);
            if (m_OkCallBack != null)
            {
                m_OkCallBack(m_OKParam);
            }
        }
        if (obj == instance.btnCancle.gameObject)
        {
            MessageBox.SetShow(false);
            if (m_CancleCallBack != null)
            {
                m_CancleCallBack(m_CancelParam);
            }
        }
        else if (obj == instance.btnClose.gameObject)
        {

            MessageBox.SetShow(false);
            if (m_CloseCallBack != null)
            {
                m_CloseCallBack(m_CloseParam);
            }
        }
    }
}
