using UnityEngine;

/// <summary>
/// The level's caption at its start. Once loaded it holds the touch environment at CUTSCENE, where
/// a touch skips it, and hands over to INGAME when it ends (or to a scene's Tutorial, which then does).
/// </summary>
public class EpisodeTitle : MonoBehaviour
{
    private const float SHOW_TIME = 4f;

    private GameObject m_Word;
    private float m_EndTime;

    void Start()
    {
        string caption = InfoManager.GetInstance().GetLevelCaption(InfoManager.GetInstance().GetLevelIndex(Application.loadedLevelName));
        m_Word = TextManager.GetInstance().GetWord(caption.ToUpper(), TextManager.TextSkin.F_Large, TextManager.Align.ACenter, ActionGUIManager.GetInstance().transform, 0.6f);
        m_Word.transform.localPosition = new Vector3(0f, 1f, 5f);
        InfoManager.GetInstance().SetLayer(m_Word.transform, LayerMask.NameToLayer("GUI_CutScene"));
        TouchManager.GetInstance().SetEpisodeTitleHandler(this);
        m_EndTime = Time.time + SHOW_TIME;
    }

    void Update()
    {
        if (Time.time > m_EndTime)
        {
            Skip();
        }
        else if (TouchManager.GetInstance().m_Environment == TouchManager.Environment.READY_FOR_CUTSCENE)
        {
            TouchManager.GetInstance().SetEnvironment(TouchManager.Environment.CUTSCENE);
        }
    }

    public void Skip()
    {
        Destroy(m_Word);
        TouchManager.GetInstance().SetEpisodeTitleHandler(null);
        if (TouchManager.GetInstance().m_Environment == TouchManager.Environment.CUTSCENE
            || TouchManager.GetInstance().m_Environment == TouchManager.Environment.READY_FOR_CUTSCENE)
        {
            // A tutorial in the scene keeps the cut-scene: its pages take the taps until its last.
            TouchManager.GetInstance().SetEnvironment(InfoManager.GetInstance().GetRootTransform("Tutorial", null) == null
                ? TouchManager.Environment.INGAME : TouchManager.Environment.CUTSCENE);
        }
        Destroy(gameObject);
    }
}
