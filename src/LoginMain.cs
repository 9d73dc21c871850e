using UnityEngine;

public class LoginMain : MainBase
{
	void Start()
	{
		// This scene only shows the login panel.
		UIUtility.ShowPanel(UIState.LOGIN);
	}
}
