/*
 * Keeps one instance that owns a hidden orthographic camera drawing into a 32x32 offscreen
 * texture; Load aims that camera at an object and renders a single frame on demand.
 */
using UnityEngine;

public class AssetGPULoader : MonoBehaviour
{
    public LayerMask m_cullingMask;
    private Camera m_camera;
    private RenderTexture m_renderTexture;
    private static AssetGPULoader m_instance = null;

    public static AssetGPULoader Instance
    {
        get
        {
            return m_instance;        
        }
    }

    public void Awake()
    {
        if (m_instance != null)
        {
            Destroy(gameObject);
            return;
        }

        m_camera = gameObject.AddComponent<Camera>();       
        m_camera.orthographic = true;
        m_camera.orthographicSize = 2.0f;
        m_camera.farClipPlane = 20.0f;
        m_camera.depth = -99.0f;
        // The mask is copied once here, so later edits to m_cullingMask do not reach the camera.
        m_camera.cullingMask = m_cullingMask;

        m_renderTexture = new RenderTexture(32, 32, 24);
        m_renderTexture.Create();
        m_camera.targetTexture = m_renderTexture;

        m_instance = this;
    }

    public void Load(GameObject obj)
    {
        if (obj == null || m_renderTexture == null || m_camera == null)
        {
            return;
        }

        m_camera.enabled = true;
        // Placed one unit toward -z of the object and turned to face it.
        m_camera.transform.position = obj.transform.position + new Vector3(0.0f, 0.0f, -1.0f);
        m_camera.transform.LookAt(obj.transform.position);

        m_camera.Render();
        // Left disabled between calls so the camera does not draw on its own each frame.
        m_camera.enabled = false;
    }
}
