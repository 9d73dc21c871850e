/*
 * Abstract base that applies a decoration given as one resource string.
 */
using UnityEngine;

public abstract class DecorateBase : MonoBehaviour
{
	public abstract void SetData(string icon);
}
