/*
 * Main object of the loading scene; Start shows the loading panel.
 */
using UnityEngine;

public class LoadingMain : MainBase
{
	void Start()
	{
		UIUtility.ShowPanel(UIState.LOADING);
	}
}
