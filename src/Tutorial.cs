using UnityEngine;

/// <summary>
/// A level's tutorial (scene root "Tutorial"): its children are pages shown one at a time; touching
/// the shown page's button turns to the next, and the root goes after the last, handing the level to INGAME.
/// </summary>
public class Tutorial : MonoBehaviour
{
    private int m_Page;

    void Start()
    {
        for (int i = 1; i < transform.childCount; i++)
        {
            InfoManager.GetInstance().SetVisibility(transform.GetChild(i), false);
        }
    }

    public void TouchBegin(string name)
    {
        Transform page = transform.GetChild(m_Page);
        if (name == string.Empty || page.Find(name) == null) return;
        InfoManager.GetInstance().SetVisibility(page, false);
        m_Page++;
        if (m_Page < transform.childCount)
        {
            InfoManager.GetInstance().SetVisibility(transform.GetChild(m_Page), true);
        }
        else
        {
            Destroy(gameObject);
            // As a cut-scene's dismiss button: the level goes on with the in-game GUI.
            ActionGUIManager.GetInstance().camera.cullingMask = 1 << LayerMask.NameToLayer("GUI_CutScene") | 1 << LayerMask.NameToLayer("GUI");
            TouchManager.GetInstance().SetEnvironment(TouchManager.Environment.INGAME);
            ActionGUIManager.GetInstance().ActivateGui(true, 0f);
        }
    }
}
