using UnityEngine;

/// <summary>
/// Lives on the global object and runs the coroutines of classes that are not MonoBehaviours
/// (ResLoader, DownLoader, UILocker); everything it needs is inherited.
/// </summary>
public class CoroutineMng : MonoBehaviour
{
}
