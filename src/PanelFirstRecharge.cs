/*
 * Runs the first-recharge reward panel. The draw button's label and its action follow the same
 * test: the player has at least one entry in the charged set and the drawn bit of drawChargeState
 * is clear. When the test passes, the reward is claimed; otherwise the panel closes and the
 * recharge screen opens.
 */
using UnityEngine;

public class PanelFirstRecharge : PanelLogic
{
    //UILabel
    public UILabel labelDraw;

    private PrivilegeData mPrivilegeData;

    private PanelLobby mPanelLobby;

    public void OnClickBack()
    {
        UIUtility.HidePanelAdditive(UIState.FIRST_RECHARGE);
    }

    public void OnClickDraw()
    {
        mPrivilegeData = InstanceMng.instance
                .GetLogicModule<IPrivilege>().privilegeData;
        // Bit test example: if drawChargeState already has DRAWCHARGESTATE_DRAWED set, the AND is
        // non-zero and the player is sent to recharge.
        if (mPrivilegeData.chargedSet.Count > 0
            && (mPrivilegeData.drawChargeState & PrivilegeData.DRAWCHARGESTATE_DRAWED) == 0)
        {
            InstanceMng.instance
            .GetLogicModule<IPrivilege>().DrawChargeReward(OnDraw);
        }
        else
        {
            OnClickBack();
            PopupMng.Show(UIState.RECHARGE);
        }
    }

    private void OnDraw(int statusCode)
    {
        if (statusCode == 0)
        {
            OnClickBack();
            // The lobby panel may not be open on the default screen; in that case there is no
            // first-recharge button to hide.
            mPanelLobby = UIUtility.GetPanelScript<PanelLobby>(UIState.LOBBY, UIUtility.DEFAULT_SCREEN);
            if (mPanelLobby == null)
            {
                return;
            }
            mPanelLobby.objBtnFirstRecharge.SetActive(false);
        }
        else
        {
            // Codes other than these two show no message.
            switch (statusCode)
            {
                case StatusCode.ACTIVITY_REWARD_DRAWED:
                    PopupMsg.Show(InstanceMng.instance.GetDesc(350025));
                    break;

                case StatusCode.NOT_GET_TARGET:
                    PopupMsg.Show(InstanceMng.instance.GetDesc(370015));
                    break;
            }
        }
    }

    protected override void OnOpen()
    {
        UpdateInfo();
    }

    public void UpdateInfo()
    {
        mPrivilegeData = InstanceMng.instance
                .GetLogicModule<IPrivilege>().privilegeData;
        if (mPrivilegeData != null && mPrivilegeData.chargedSet.Count > 0
            && (mPrivilegeData.drawChargeState & PrivilegeData.DRAWCHARGESTATE_DRAWED) == 0)
        {
            labelDraw.text = InstanceMng.instance.GetDesc(200017);
        }
        else
        {
            labelDraw.text = InstanceMng.instance.GetDesc(260013);
        }
    }
}
