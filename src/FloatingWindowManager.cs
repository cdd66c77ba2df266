using UnityEngine;

public class FloatingWindowManager : MonoBehaviour
{
    static FloatingWindowManager m_Singleton;

    public static FloatingWindowManager GetInstance()
    {
        if (m_Singleton == null)
        {
            m_Singleton = new GameObject("#FloatingWindowManager").AddComponent<FloatingWindowManager>();

            // The GUI camera: the menus and popups are laid out on its 15 x 10 unit view.
            GameObject guiCamera = new GameObject("_gui_camera");
            guiCamera.tag = "GUI_Camera";
            guiCamera.transform.parent = m_Singleton.transform;
            Camera camera = guiCamera.AddComponent<Camera>();
            camera.orthographic = true;
            camera.orthographicSize = 5;
            // High above the scenes, out of their cameras' sight.
            m_Singleton.transform.position = Vector3.up * 100;

            DontDestroyOnLoad(m_Singleton.gameObject);
        }
        return m_Singleton;
    }
}
