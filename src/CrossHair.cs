/*
 * Creates a crosshair in front of the main camera once CardboardInitializationDispatcher reports
 * initialization, then spins it every frame. Awake only subscribes. The handler unsubscribes
 * itself, so the prefab is loaded from Resources once and parented to Camera.main at
 * m_crosshairDistance along the camera's local forward axis.
 */
using UnityEngine;

public class CrossHair : MonoBehaviour
{
    private const string PATH = "Prefabs/CrossHair";
    [SerializeField]
    private float m_crosshairDistance;
    [SerializeField]
    private float m_rotateRate;

    private GameObject m_activeCrossHair;
    private Transform m_parent;

    private float m_timer = 0;

    public void Awake()
    {
        CardboardInitializationDispatcher.OnCardboardObjectInitialized += OnCardboardObjectInitialized;
    }

    private void OnCardboardObjectInitialized()
    {
        CardboardInitializationDispatcher.OnCardboardObjectInitialized -= OnCardboardObjectInitialized;

        m_activeCrossHair = Instantiate(Resources.Load(PATH)) as GameObject;
        m_activeCrossHair.transform.parent = Camera.main.transform;
        m_activeCrossHair.transform.localPosition = new Vector3(0.0f, 0.0f, m_crosshairDistance);
        m_activeCrossHair.transform.localRotation = Quaternion.identity;

    }

    private void Update()
    {
        if (m_activeCrossHair != null)
        {
            m_timer += Time.unscaledTime;

            // Unscaled time keeps the crosshair spinning while Time.timeScale is 0; m_rotateRate
            // is degrees per second about the view axis.
            m_activeCrossHair.transform.Rotate(Vector3.forward, m_rotateRate * Time.unscaledDeltaTime, Space.Self);
        }
    }
}
