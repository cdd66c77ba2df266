using UnityEngine;

/// <summary>
/// The scenes' own object: the menu scene opens analytics and the level selection, a level scene
/// starts the level's managers.
/// </summary>
public class Main : MonoBehaviour
{
    public enum WEB { GAME_FULL_VERSION, CYTERA_GAMES, CYTERA_TERMS, CYTERA_PRIVACY, CYTERA_CUSTOMER_SUPPORT, CYTERA_VISIT_US }

    // The real pages are not known; these are placeholders.
    private const string URL_GAME_FULL_VERSION = "https://example.com/full-version";
    private const string URL_GAMES = "https://example.com/games";
    private const string URL_TERMS = "https://example.com/terms";
    private const string URL_PRIVACY = "https://example.com/privacy";
    private const string URL_CUSTOMER_SUPPORT = "https://example.com/support";
    private const string URL_VISIT_US = "https://example.com/";

    /// <summary>
    /// What a loaded scene holds besides its camera: the one object with Main.
    /// </summary>
    public static void LoadScene(string sceneName)
    {
        new GameObject("Main").AddComponent<Main>();
    }

    void Start()
    {
        if (Application.loadedLevelName == LoadingScreenManager.SceneMainMenu)
        {
            AnalyticsInterface.InitWithAppKey();
            LevelSelectionManager.GetInstance();
        }
        else
        {
            StartLevel();
        }
    }

    void StartLevel()
    {
        InfoManager.GetInstance().NewOrthoCam(ActionGUIManager.GetInstance().camera);
        TouchManager.GetInstance().Init(false);
        TouchManager.GetInstance().ResetIngameMovementResourcesAmount();
        CameraManager.GetInstance();
        SlingManager.GetInstance();
        BallManager.GetInstance();
        AlienManager.GetInstance();
        GUI_BallCounter.GetInstance();
        GUI_AlienManager.GetInstance();
        ScoreManager.GetInstance();
        new GameObject("#EpisodeTitle").AddComponent<EpisodeTitle>();
    }

    public static void GoToWeb(WEB page)
    {
        switch (page)
        {
            case WEB.GAME_FULL_VERSION: Application.OpenURL(URL_GAME_FULL_VERSION); break;
            case WEB.CYTERA_GAMES: Application.OpenURL(URL_GAMES); break;
            case WEB.CYTERA_TERMS: Application.OpenURL(URL_TERMS); break;
            case WEB.CYTERA_PRIVACY: Application.OpenURL(URL_PRIVACY); break;
            case WEB.CYTERA_CUSTOMER_SUPPORT: Application.OpenURL(URL_CUSTOMER_SUPPORT); break;
            case WEB.CYTERA_VISIT_US: Application.OpenURL(URL_VISIT_US); break;
        }
    }
}
