/*
 * Base panel whose Open activates the object before OnOpen runs, and whose Close runs OnClose
 * before deactivating, so both hooks run while the object is active.
 */
using UnityEngine;

public class PanelLogic : MonoBehaviour
{
    public void Open()
    {
        gameObject.SetActive(true);

        OnOpen();
    }

    public virtual void Close()
    {
        OnClose();

        gameObject.SetActive(false);
    }

    protected virtual void OnOpen()
    {
    }

    protected virtual void OnClose()
    {
    }
}
