using UnityEngine;

/// <summary>
/// The balls left, as a word at the bottom left of the in-game GUI.
/// </summary>
public class GUI_BallCounter : MonoBehaviour
{
    private static GUI_BallCounter m_Singleton = null;
    private GameObject m_Word;
    private int m_ShownBalls = -1;

    public static GUI_BallCounter GetInstance()
    {
        if (m_Singleton == null)
        {
            m_Singleton = new GameObject("#GUI_BallCounter").AddComponent<GUI_BallCounter>();
            m_Singleton.transform.parent = ActionGUIManager.GetInstance().transform;
        }
        return m_Singleton;
    }

    // The word is rebuilt when the count changes.
    void Update()
    {
        int balls = ScoreManager.GetInstance().GetNotUsedBalls();
        if (balls == m_ShownBalls) return;
        m_ShownBalls = balls;
        Destroy(m_Word);
        m_Word = TextManager.GetInstance().GetWord(TextsFile.GetText(StringConst.STR_KEY.BALL) + " " + balls, TextManager.TextSkin.F_White, TextManager.Align.ALeft, transform, 0.5f);
        UpdateGuiPos();
    }

    public void UpdateGuiPos()
    {
        transform.position = ActionGUIManager.GetInstance().camera.ScreenToWorldPoint(new Vector3(0f, 0f, 5f)) + new Vector3(0.5f, 0.5f, 0f);
    }
}
