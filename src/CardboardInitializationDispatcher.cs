/*
 * When enabled, raises the static initialization event if it has subscribers, then removes this
 * component so it fires once.
 */
using UnityEngine;

public class CardboardInitializationDispatcher : MonoBehaviour
{

    public delegate void CardboardObjectInitialized();
    public static event CardboardObjectInitialized OnCardboardObjectInitialized;

    private void OnEnable()
    {
        if (OnCardboardObjectInitialized != null)
        {
            OnCardboardObjectInitialized();
        }
        Destroy(this);
    }

}
