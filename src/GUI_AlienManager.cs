/*
 * Shows the level's alien count as a number in the bottom-right corner of the in-game GUI. The
 * first GetInstance call creates the object under ActionGUIManager's transform, builds the number
 * from AlienManager's count and places it. The count is read only then, so later changes do not
 * show.
 */
using UnityEngine;

/// <summary>
/// The level's number of aliens, as a word at the bottom right of the in-game GUI.
/// </summary>
public class GUI_AlienManager : MonoBehaviour
{
    private static GUI_AlienManager m_Singleton = null;

    public static GUI_AlienManager GetInstance()
    {
        if (m_Singleton == null)
        {
            m_Singleton = new GameObject("#GUI_AlienManager").AddComponent<GUI_AlienManager>();
            m_Singleton.transform.parent = ActionGUIManager.GetInstance().transform;
            GameObject word = TextManager.GetInstance().GetNumber(AlienManager.GetInstance().GetSumOfAliens(), TextManager.TextSkin.F_White, 1);
            word.transform.parent = m_Singleton.transform;
            word.transform.localScale = Vector3.one * 0.5f;
            m_Singleton.UpdateGuiPos();
        }
        return m_Singleton;
    }

    public void UpdateGuiPos()
    {
        // Projects the screen corner (width, 0) at depth 5 through the GUI camera, then moves 0.5
        // units left and up, inward from the corner; after a resize this must run again.
        transform.position = ActionGUIManager.GetInstance().camera.ScreenToWorldPoint(new Vector3(InfoManager.GetInstance().GetScreenWidth(), 0f, 5f)) + new Vector3(-0.5f, 0.5f, 0f);
    }

    public void SetVisibility(bool state)
    {
        InfoManager.GetInstance().SetVisibility(transform, state);
    }
}
