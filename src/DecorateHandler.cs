using UnityEngine;

/// <summary>
/// A slot frame of the lobby stage, shown while decorating (StageMng.objDecorate): a tap lists the
/// market's and the owned decorations for the frame's position in the decorate panel.
/// </summary>
public class DecorateHandler : MonoBehaviour
{
	public int position;

	void OnClick()
	{
		if (UILocker.IsLocked())
			return;

		InstanceMng.instance.GetLogicModule<IMarket>().GetDecorate(position);
		PanelDecorate panel = UIUtility.GetPanelScript<PanelDecorate>(UIState.DECORATE);
		panel.ShowMarket(true);
		panel.UpdateDecorateList();
	}
}
