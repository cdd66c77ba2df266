using UnityEngine;

/// <summary>
/// The in-game GUI: its own orthographic camera (the level's ortho cam for GUI raycasts) with the
/// retry and menu buttons. Belongs to the level scene.
/// </summary>
public class ActionGUIManager : MonoBehaviour
{
    private static ActionGUIManager m_Singleton = null;
    private static readonly string[] m_Buttons = { "gui_retry", "gui_menu" };

    private bool m_Active;
    private bool m_Frozen;
    private float m_ActivateTime = -1f;

    public static ActionGUIManager GetInstance()
    {
        if (m_Singleton == null)
        {
            GameObject go = (GameObject)Instantiate(Resources.Load("Prefabs/Game_Logic/_ActionGUI", typeof(GameObject)));
            go.name = "#ActionGUIManager";
            m_Singleton = go.GetComponent<ActionGUIManager>();
            m_Singleton.camera.cullingMask = 1 << LayerMask.NameToLayer("GUI") | 1 << LayerMask.NameToLayer("GUI_CutScene");
            m_Singleton.UpdateGuiPos();
        }
        return m_Singleton;
    }

    // The buttons show or hide in the first Update after the delay.
    public void ActivateGui(bool state, float delay = 0f)
    {
        m_Active = state;
        m_ActivateTime = Time.time + delay;
    }

    void Update()
    {
        if (m_ActivateTime < 0f || Time.time < m_ActivateTime) return;
        m_ActivateTime = -1f;
        ShowButtons();
    }

    void ShowButtons()
    {
        foreach (string button in m_Buttons)
        {
            InfoManager.GetInstance().SetVisibility(transform.Find(button), m_Active && !m_Frozen);
        }
    }

    public void DecreaseActionButtonVisibility(bool state)
    {
        foreach (string button in m_Buttons)
        {
            transform.Find(button).renderer.material.color = new Color(1f, 1f, 1f, state ? 0.3f : 1f);
        }
    }

    // A frozen GUI hides its buttons until it is unfrozen.
    public void Freeze(bool state)
    {
        m_Frozen = state;
        ShowButtons();
    }

    public void UpdateGuiPos()
    {
        float width = InfoManager.GetInstance().GetScreenWidth();
        float height = InfoManager.GetInstance().GetScreenHeight();
        transform.Find("gui_retry").position = camera.ScreenToWorldPoint(new Vector3(0f, height, 5f)) + new Vector3(0.8f, -0.8f, 0f);
        transform.Find("gui_menu").position = camera.ScreenToWorldPoint(new Vector3(width, height, 5f)) + new Vector3(-0.8f, -0.8f, 0f);
    }
}
