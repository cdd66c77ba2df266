using UnityEngine;

/// <summary>
/// The level's score: shown on the in-game GUI, added up when the level ends, then counted up on
/// the reward screen, which it opens and drives through RewardAnimation.
/// </summary>
public class ScoreManager : MonoBehaviour
{
    public int m_EarnedRewardStars;
    public int m_HiScoreDelta;
    public int m_NotUsedBalls;
    // Star cubes hit in the level; like m_Score, only the level's hits raise it.
    public int m_ShootedStars;

    // Each unused ball is worth what SetTopStarScore's ceiling counts per ball beyond the 3-star count.
    private const int UNUSED_BALL_POINTS = 2500;

    private static ScoreManager m_Singleton = null;

    private int m_Score;
    private GameObject m_ScoreText;

    private GameObject m_RewardScreen;
    private Transform m_Shield;
    private RewardAnimation m_RewardAnimation;
    private int m_MaxScore;
    private bool m_ScoreReached;
    private bool m_GoToNextScreen;

    public static ScoreManager GetInstance()
    {
        if (m_Singleton == null)
        {
            m_Singleton = new GameObject("#ScoreManager").AddComponent<ScoreManager>();
        }
        return m_Singleton;
    }

    void Start()
    {
        m_ScoreText = TextManager.GetInstance().GetWord(m_Score.ToString(), TextManager.TextSkin.F_Yellow, TextManager.Align.ACenter);
        m_ScoreText.transform.localScale = Vector3.one * 0.5f;
        UpdateGuiPos();
    }

    public void UpdateGuiPos()
    {
        // Top centre of the GUI, 5 units in front of its camera.
        Camera cam = InfoManager.GetInstance().GetOrthoCam();
        m_ScoreText.transform.position = cam.ScreenToWorldPoint(new Vector3(InfoManager.GetInstance().GetScreenWidth() * 0.5f, InfoManager.GetInstance().GetScreenHeight() * 0.93f, 5f));
    }

    public int GetNotUsedBalls()
    {
        return InfoManager.GetInstance().GetBallCount(Application.loadedLevelName, 1) - BallManager.GetInstance().m_ShotBalls;
    }

    public void OldHiScore(int oldHiScore, int delta)
    {
        m_HiScoreDelta = delta;
    }

    /// <summary>
    /// Called when the last ball has flown: scores the level, stores the result and opens the
    /// reward screen.
    /// </summary>
    public void EndLevel()
    {
        m_NotUsedBalls = GetNotUsedBalls();
        int score = m_Score + m_NotUsedBalls * UNUSED_BALL_POINTS;
        int aliens = AlienManager.GetInstance().GetSumOfAliens();
        m_MaxScore = InfoManager.GetInstance().SetTopStarScore(Application.loadedLevelName, score, aliens);
        m_EarnedRewardStars = InfoManager.GetInstance().GetEarnedStars(score, m_MaxScore, aliens);
        Debug.Log("Level end: score " + score + " of " + m_MaxScore + ", stars " + m_EarnedRewardStars + ". At: " + Time.time);

        TouchManager.GetInstance().LevelEndClear();
        TouchManager.GetInstance().SetEnvironment(TouchManager.Environment.REWARD_SCREEN);
        m_ScoreText.active = false;

        m_RewardScreen = (GameObject)Instantiate(Resources.Load("Prefabs/Game_Logic/GUI/_GUI_REWARD/gui_rewardscreen", typeof(GameObject)));
        m_RewardScreen.transform.position = InfoManager.GetInstance().GetOrthoCam().ScreenToWorldPoint(new Vector3(InfoManager.GetInstance().GetScreenWidth() * 0.5f, InfoManager.GetInstance().GetScreenHeight() * 0.5f, 5f));
        m_Shield = m_RewardScreen.transform.Find("shield");

        m_RewardAnimation = gameObject.AddComponent<RewardAnimation>();
        m_RewardAnimation.Init();
        m_RewardAnimation.SetStarsCount(m_EarnedRewardStars);
        m_RewardAnimation.StartBuzz();
        m_RewardAnimation.AddTargetScore(score);
    }

    void Update()
    {
        if (m_RewardAnimation == null)
            return;

        if (m_ScoreReached)
            m_RewardAnimation.UpdateAlienHintAndAchievementShow();
        else
            CountUp();
    }

    /// <summary>
    /// One step of the count-up; once the score is reached, the hint is due in a second and the
    /// achievement popups start.
    /// </summary>
    private void CountUp()
    {
        m_ScoreReached = m_RewardAnimation.UpdateRewardScore(m_Shield, m_MaxScore);
        if (m_ScoreReached)
        {
            m_RewardAnimation.setHintDeltaTime(1f);
            m_RewardAnimation.CheckForNextAchPopup();
        }
    }

    /// <summary>
    /// A touch during the count-up finishes it at once and asks TouchManager to swallow its release.
    /// </summary>
    public bool TouchBegin(Vector2 position)
    {
        if (m_ScoreReached)
            return false;

        while (!m_ScoreReached)
            CountUp();
        return true;
    }

    public void castBuyFullButton()
    {
        InfoManager.GetInstance().SetVisibility(m_RewardScreen.transform.Find("gui_buttonstageclear_buy"), true);
    }

    public void EndRewardGoToNextScreen()
    {
        m_GoToNextScreen = true;
    }

    public bool IsRewardGoToNextScreen()
    {
        return m_GoToNextScreen;
    }

    public void HideRewardScreen()
    {
        m_RewardAnimation.HideElements();
        InfoManager.GetInstance().SetVisibility(m_RewardScreen.transform, false);
    }
}
