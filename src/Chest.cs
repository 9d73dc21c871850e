/*
 * When pressed, asks the user-link module to open; on reply it hides itself and passes status and
 * data to OpenEvent.
 */
using UnityEngine;

public class Chest : MonoBehaviour
{
    public event DisplayDataCallback OpenEvent;

    void OnPress()
    {
        InstanceMng.instance.GetLogicModule<IUserLink>().Open(OnOpen);
    }

    void OnOpen(int statusCode, DisplayData displayData)
    {
        gameObject.SetActive(false);

        if (OpenEvent != null) OpenEvent(statusCode, displayData);
    }
}
