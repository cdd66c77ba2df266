/*
 * Turns raw touch input and the hardware back key into actions for whichever screen the game is
 * currently in. Update filters the touches down to one tracked finger and passes its phases to
 * TouchBegan, TouchMoved and TouchEnded. These raycast the GUI layers, shrink the pressed item as
 * feedback, and route the touch by m_Environment to the ingame, level selection, achievements,
 * popup, reward or tutorial handlers. A release counts as a button press only if it lands on the
 * object the touch began on; ClickedGUI then maps that object's name to retry, menu or next-level
 * navigation. The manager is a lazily created singleton that survives scene loads, and Init must
 * run before the first touch is handled.
 */
using System.Collections.Generic;
using UnityEngine;

public class TouchManager : MonoBehaviour
{
    #region PublicMembers
    /// <summary>
    /// Finger id of the one touch being followed, or -1 after Init or TouchEnded; Update uses it to
    /// ignore every other finger.
    /// </summary>
    public int m_TouchIndex { get; private set; }

    /// <summary>
    /// Selects which handler receives touches and the back key; the same touch means different
    /// things on each screen.
    /// </summary>
    public enum Environment
    {
        INGAME = 0,
        LEVEL_SELECTION,
        REWARD_SCREEN,
        ALIEN_LETTER,
        CUTSCENE,
        READY_FOR_CUTSCENE,
        TUTORIAL,
        LOADING,
        INGAME_ENDING,
        ACHIEVMENTS,
        SHOP,
        POPUP,
        SPLASH_SCREEN
    };
    public Environment m_Environment { get; private set; }

    /// <summary>
    /// Pairs a screen position with a time stamp, the element type of m_LastPositions.
    /// </summary>
    public struct TimedPos
    {
        public TimedPos(Vector2 pos, float time)
        {
            m_Pos = pos;
            m_TimeStamp = time;
        }

        public Vector2 m_Pos;
        public float m_TimeStamp;
    }

    public IngameTouch m_IngameTouch { get; private set; }
    /// <summary>
    /// Reset to zero together with m_LastPositionsDirectionTimes and the m_LastPositions list at
    /// each touch begin.
    /// </summary>
    public Vector2 m_LastPositionsDirectionMagnitude { get; private set; }
    public float m_LastPositionsDirectionTimes { get; private set; }
    #endregion

    #region PrivateMembers
    private bool m_MouseDrag;
    private bool m_IsReplay = false;
    /// <summary>
    /// Set once a post-game banner has been requested for the current INGAME session;
    /// SetEnvironment(INGAME) clears it again.
    /// </summary>
    public bool m_PostGameIntestitalShown = false;

    private bool m_TouchActive = false;
    /// <summary>
    /// Name of the GUI object under the finger when the touch began, or null. A release only
    /// triggers a button when it lands on an object with this same name.
    /// </summary>
    private string m_TouchBeganRay;
    /// <summary>
    /// When true, the next TouchEnded clears tracking and returns before any GUI or screen
    /// handling. It is set by the reward screen's TouchBegin result or by SkipTouchEndToShowPopup.
    /// </summary>
    private bool m_SkipTouchEnd = false;

    private EpisodeTitle m_EpisodeTitleHandler = null;

    private static TouchManager m_Singleton = null;

    /// <summary>
    /// Created in Init, so Init must run before TouchBegan clears it.
    /// </summary>
    List<TimedPos> m_LastPositions;

    /// <summary>
    /// Last ray built by GetGuRayObject, kept so OnDrawGizmos can draw it in the editor.
    /// </summary>
    private Ray m_DebugRay;

    private enum PausedAction
    {
        NONE,
        GO_TO_NEXT_LEVEL

    };
    /// <summary>
    /// Action deferred until a post-game banner finishes; FinishPausedAction runs it once and
    /// resets this to NONE.
    /// </summary>
    private TouchManager.PausedAction m_PausedAction = PausedAction.NONE;

    private GameObject m_TouchedGuiItem;
    /// <summary>
    /// Scale the pressed item had before it was shrunk, restored by ReleaseTouchedGuiItem.
    /// </summary>
    private Vector3 m_TouchedGuiItemOriginalScale;

    private bool m_AppQuitting = false;
    /// <summary>
    /// Lets Update end the tracked touch when all fingers lift without an Ended phase being
    /// reported.
    /// </summary>
    private bool m_TouchBeganHasHappen = false;
    /// <summary>
    /// Time scale saved when the back key pauses play, restored by GoBackToAppFromGeneralPopup.
    /// </summary>
    private float m_TimeScaleBeforeAndoridBackKey = 1f;
    /// <summary>
    /// Frames since the back key was last handled. Update increments it every frame and
    /// AndroidBackButton ignores presses while it is below 10. The start value of 10 lets the very
    /// first press through, because it has already become 11 by the time it is checked.
    /// </summary>
    private float m_LastHandledBackButtonFrame = 10;
    #endregion

    public void SetEpisodeTitleHandler(EpisodeTitle which)
    {
        m_EpisodeTitleHandler = which;
    }

    // ----------------------------------------------------------------------------
    public void Init(bool menu)
    {
        if (menu)
        {
            SetEnvironment(Environment.LEVEL_SELECTION);
        }
        m_TouchIndex = -1;
        m_LastPositions = new List<TimedPos>();
        m_LastPositionsDirectionMagnitude = Vector2.zero;
        m_LastPositionsDirectionTimes = 0f;

        if (m_IngameTouch == null)
        {
            m_IngameTouch = new GameObject("#IngameTouch").AddComponent<IngameTouch>();
            m_IngameTouch.transform.parent = this.gameObject.transform;
            m_IngameTouch.Init();
        }
    }
    

    // ----------------------------------------------------------------------------
    public GameObject GetGuRayObject(Vector2 position)
    {
        RaycastHit hit = new RaycastHit();

        m_DebugRay = new Ray(InfoManager.GetInstance().GetOrthoCam().ScreenToWorldPoint(position) 
                - InfoManager.GetInstance().GetOrthoCam().transform.forward * 50.0f, InfoManager.GetInstance().GetOrthoCam().transform.forward);

        if (Physics.Raycast(m_DebugRay, out hit, 100.0f, 1 << LayerMask.NameToLayer("GUI") | 1 << LayerMask.NameToLayer("GUI_CutScene")))
        {
            return hit.collider.gameObject;
        }

        return null;
    }

    // ----------------------------------------------------------------------------
    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawRay(m_DebugRay.origin, m_DebugRay.direction * 100f + Vector3.up * 3f);
    }

    private bool ClickedGUI(Vector2 position, GameObject guiRay)
    {
        if (LoadingScreenManager.HasInstance())
        {
            Debug.Log(" App is still in loading screen! At: " + Time.time);
            return true;
        }

        if (guiRay != null)
        {
            if (m_TouchBeganRay == null || guiRay.name != m_TouchBeganRay || m_Environment == Environment.POPUP)
            {
                return false;
            }

            switch (guiRay.name)
            {
                // Restores both GUI layers on the action GUI camera and returns to INGAME before
                // destroying the tapped object.
                case "dismiss":
                    ActionGUIManager.GetInstance().camera.cullingMask = 1 << LayerMask.NameToLayer("GUI_CutScene") | 1 << LayerMask.NameToLayer("GUI");
                    GetInstance().SetEnvironment(Environment.INGAME);
                    ActionGUIManager.GetInstance().ActivateGui(true, 0f);
                    Object.Destroy(guiRay);
                    return true;

                case "gui_retry":
                case "buttonPrev_envelope":
                    // The same button counts as an ingame retry, with a foul ball and an analytics
                    // event carrying the unused ball count, or as an after-game retry on the other
                    // screens. LoadLevel(-1, null) is the reload call used for retry.
                    if (m_Environment == Environment.INGAME)
                    {
                        InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.InGameRetry);
                        InfoManager.GetInstance().AddAchievementValue(Achievments.bigEvent.FOUL_BALL, 1);
                        AnalyticsInterface.LogAnalyticsEventWithContext("game_action", "context,stage,action,fail,type,restart,message,"+ScoreManager.GetInstance().GetNotUsedBalls()+",level,"+InfoManager.GetInstance().GetLevelIndex(Application.loadedLevelName));
                    }
                    else
                    {
                        InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.AfterGameRetry);
                    }
                    SfxManager.GetInstance().StopRewardsScreenSounds();
                    ScoreManager.GetInstance().EndRewardGoToNextScreen();
                    ActionGUIManager.GetInstance().DecreaseActionButtonVisibility(false);
                    ScoreManager.GetInstance().EndRewardGoToNextScreen();
                    LoadingScreenManager.GetInstance().LoadLevel(-1,null);
                    InfoManager.GetInstance().AddAchievementValue(Achievments.bigEvent.TRIER, 1);

                    return true;

                // Consumed with no action, so this button never reaches the screen handler.
                case "buttonRepl_envelope":
                    return true;

                case "gui_menu":
                    GoToMenuButton();
                    return true;

                case "buttonMenu_envelope":
                    PopupManager.playConfirmSound();
                    ScoreManager.GetInstance().EndRewardGoToNextScreen();
                    LoadingScreenManager.GetInstance().LoadLevel(0, null);
                    return true;

                case "buttonSkip":
                    InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.AfterGameSkipStage);
                    GoToNextLevel();

                    return true;
                case "buttonNext_envelope":
                    InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.AfterGameNextStage);
                    GoToNextLevel();
                    
                    return true;
                case "buttonSkip_envelope":
                    // Unlocks the following level if it exists and is still locked, granting 1
                    // experience and saving, before advancing. For example, skipping level index 7
                    // unlocks index 8, so GoToNextLevel's unlock check passes.
                    int current = InfoManager.GetInstance().GetLevelIndex(Application.loadedLevelName);
                    current++;
                    if (current < InfoManager.GetInstance().GetLevelsCount())
                    {
                        if (!InfoManager.GetInstance().IsUnlocked(current))
                        {
                            InfoManager.GetInstance().Unlock(current);
                            InfoManager.GetInstance().AddPlayerExp(1f);
                            InfoManager.GetInstance().Save();
                        }
                    }
                    GoToNextLevel();
                    return true;
                case "gui_menu_logo":
                    // Unlocks every level and episode and refreshes the episode locks in level
                    // selection.
                    Debug.Log("Unlock all cheat. At: " + Time.time);
                    InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.OptionsUnlock);
                    InfoManager.GetInstance().UnlockAll();
                    LevelSelectionManager.GetInstance().UnlockAll();
                    LevelSelectionManager.GetInstance().LockUnlockEpisodes();
                    return true;
                case "menuOptions":
                    InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.MenuOptions);
                    InfoManager.GetInstance().SetVisibility(LevelSelectionManager.GetInstance().m_GUIMenu.transform, false);
                    PopupManager.GetInstance().CreateWindow(PopupManager.PopupWindow.MENU_OPTIONS);
                    PopupManager.playConfirmSound();
                    return true;
                case "achievemts":
                    InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.MenuAchievements);
                    InfoManager.GetInstance().SetVisibility(LevelSelectionManager.GetInstance().m_GUIMenu.transform, false);
                    InfoManager.GetInstance().GetAchievmentsManager().ShowThem();
                    PopupManager.playConfirmSound();
                    return true;
                case "gui_buttonstageclear_buy":
                case "gui_button_buyfullversion":
                    Debug.Log("go to app store, at: " + Time.time);
                    InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.BuyFullVersion);
                    Main.GoToWeb(Main.WEB.GAME_FULL_VERSION);
                    PopupManager.playConfirmSound();
                    return true;
            }
        }
        return false;
    }



    // ----------------------------------------------------------------------------
    void GoToMenuButton()
    {
        if (m_Environment == Environment.INGAME)
        {
            AnalyticsInterface.LogAnalyticsEventWithContext("game_action", "context,stage,action,fail,type,quit,message,,level,"+InfoManager.GetInstance().GetLevelIndex(Application.loadedLevelName));
            InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.InGameMenu);
            InfoManager.GetInstance().AddAchievementValue(Achievments.bigEvent.FOUL_BALL, 1);
        }
        else
        {
            InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.AfterGameMenu);
        }
        SfxManager.GetInstance().StopRewardsScreenSounds();
        ScoreManager.GetInstance().EndRewardGoToNextScreen();
        ActionGUIManager.GetInstance().DecreaseActionButtonVisibility(false);
        PopupManager.playConfirmSound();
        LoadingScreenManager.GetInstance().LoadLevel(0, null);
    }
    void GoToNextLevel()
    {
        SfxManager.GetInstance().StopRewardsScreenSounds();
        ScoreManager.GetInstance().EndRewardGoToNextScreen();
        

        PopupManager.playConfirmSound();
        int current = InfoManager.GetInstance().GetLevelIndex(Application.loadedLevelName);
        current++;
        ScoreManager.GetInstance().EndRewardGoToNextScreen();
        CameraManager.GetInstance().camera.cullingMask = 1 >> LayerMask.NameToLayer("Default");

        // show episode end words, before moving to episode select
        if (current == 60)
        {
            InfoManager.m_GoToEpisodeSelect = 4;
            InfoManager.GetInstance().SetCurrentEpisode(4);
            PopupManager.GetInstance().CreateWindow(PopupManager.PopupWindow.EPISODE4_END);
            return;
        }
        if (current == 45)
        {
            InfoManager.m_GoToEpisodeSelect = 3;
            InfoManager.GetInstance().SetCurrentEpisode(3);
            PopupManager.GetInstance().CreateWindow(PopupManager.PopupWindow.EPISODE3_END);
            return;
        }
        if (current == 30)
        {
            InfoManager.m_GoToEpisodeSelect = 2;
            InfoManager.GetInstance().SetCurrentEpisode(2);
            PopupManager.GetInstance().CreateWindow(PopupManager.PopupWindow.EPISODE2_END);
            return;
        }
        if (current == 15)
        {
            InfoManager.m_GoToEpisodeSelect = 1;
            InfoManager.GetInstance().SetCurrentEpisode(1);
            PopupManager.GetInstance().CreateWindow(PopupManager.PopupWindow.EPISODE1_END);
            return;
        }

        // Runs before the range check, so a locked next level also returns to the menu.
        if (!InfoManager.GetInstance().IsUnlocked(current))
        {
            Debug.Log(" YOU CAN NOT GO TO NEXT LEVEL! id = "+current+"; at:" + Time.time);
            LoadingScreenManager.GetInstance().LoadLevel(0, null);
            return;
        }

        if (current >= InfoManager.GetInstance().GetLevelsCount())
        {
            LoadingScreenManager.GetInstance().LoadLevel(0, null);
            return;
        }

        // Once per INGAME session a banner is requested and GO_TO_NEXT_LEVEL is stored; the load
        // waits for FinishPausedAction to repeat this method, where the flag skips the banner.
        if (!m_PostGameIntestitalShown)
        {
            m_PausedAction = PausedAction.GO_TO_NEXT_LEVEL;
            m_PostGameIntestitalShown = true;
            Debug.Log("Bannering level " + InfoManager.GetInstance().GetLevelIndex(Application.loadedLevelName));
            BurstlyBinding.getShowBanner(BurstlyBinding.LaunchScene.LevelFinished, false);
            return;
        }

        string levelName = InfoManager.GetInstance().GetLevelName(current);
        LoadingScreenManager.GetInstance().LoadLevel(current + 1, levelName);
    }
    public void FinishPausedAction()
    {
        switch (m_PausedAction)
        {
            case PausedAction.NONE:
                break;
            case PausedAction.GO_TO_NEXT_LEVEL:
                GoToNextLevel();
                break;
            default:
                break;
        }
        m_PausedAction = PausedAction.NONE;
    }
    public void ResetIngameMovementResourcesAmount()
    {
        if (m_IngameTouch != null)
        {
            m_IngameTouch.ResetIngameMovementResourcesAmount();
        }
    }

    public float GetIngameMovementResourcesAmount()
    {
        if (m_IngameTouch != null)
        {
            return m_IngameTouch.GetIngameMovementResourcesAmount();
        }
        return 0;
    }

    public void SetAppQuitting(bool state)
    {
        m_AppQuitting = state;
    }


    void TouchedGuiItem(GameObject _obj)
    {
        if (m_AppQuitting) return;
        if (_obj == null) return;
        if (_obj.name == "gui_episode_unlocked") return;
        if (_obj.name == "#Lock") return;

        // Releases any previously pressed item first, so only one item is shrunk at a time.
        // Repeated calls during a drag therefore do not compound the shrink.
        ReleaseTouchedGuiItem();
        m_TouchedGuiItemOriginalScale = _obj.transform.localScale;
        _obj.transform.localScale = m_TouchedGuiItemOriginalScale * 0.95f;
        _obj.GetComponent<BoxCollider>().size = _obj.GetComponent<BoxCollider>().size / 0.95f; 

        m_TouchedGuiItem = _obj;
    }

    void ReleaseTouchedGuiItem()
    {
        if (m_TouchedGuiItem != null)
        {
            m_TouchedGuiItem.GetComponent<BoxCollider>().size = m_TouchedGuiItem.GetComponent<BoxCollider>().size * 0.95f;
            m_TouchedGuiItem.transform.localScale = m_TouchedGuiItemOriginalScale;
            m_TouchedGuiItem = null;
        }
    }
    public static TouchManager GetInstance()
    {
        if (m_Singleton == null)
        {
            GameObject go = new GameObject();
            go.name = "#TouchManager";
            m_Singleton = go.AddComponent<TouchManager>();
            DontDestroyOnLoad(go);
        }
        return m_Singleton;
    }
    private void DropInstance()
    {
        Object.Destroy(m_Singleton.gameObject);
        m_Singleton = null;
    }

    // ----------------------------------------------------------------------------
    public void SetEnvironment(Environment which)
    {
        if (which == Environment.INGAME)
        {
            m_PostGameIntestitalShown = false;
        }
        m_Environment = which;
    }

    // ----------------------------------------------------------------------------
    void TouchBeganLevelSelect(int touchIndex, Vector2 position)
    {
        LevelSelectionManager.GetInstance().TouchBegan(touchIndex, position);
    }
    void TouchMovedLevelSelect(int touchIndex, Vector2 position)
    {
        LevelSelectionManager.GetInstance().TouchMoved(touchIndex, position);
    }
    void TouchEndedLevelSelect(int touchIndex, Vector2 position)
    {
        LevelSelectionManager.GetInstance().TouchEnded(touchIndex, position);
    }

    // ----------------------------------------------------------------------------
    public void SkipTouchEndToShowPopup(bool _show = true)
    {
        m_SkipTouchEnd = _show;
    }

    void TouchBegan(int touchIndex, Vector2 position, float deltaTime)
    {
        m_TouchIndex = touchIndex;
        m_TouchBeganHasHappen = true;

        if (InfoManager.GetInstance().IsAdVisible())
        {
            InfoManager.GetInstance().HideBannerInTime(0f);
        }
        m_LastPositionsDirectionMagnitude = Vector2.zero;
        m_LastPositionsDirectionTimes = 0f;
        m_LastPositions.Clear();

        GameObject guiRay = GetGuRayObject(position);
        if (guiRay != null)
        {
            m_TouchBeganRay = guiRay.name;
            TouchedGuiItem(guiRay);
        }
        else
        {
            m_TouchBeganRay = null;
        }

        m_TouchActive = true;
        switch (m_Environment)
        {
            case Environment.CUTSCENE:
            case Environment.READY_FOR_CUTSCENE:
                if (m_EpisodeTitleHandler != null)
                    m_EpisodeTitleHandler.Skip();
                break;
            case Environment.REWARD_SCREEN:
                m_SkipTouchEnd = ScoreManager.GetInstance().TouchBegin(position);
                break;
            case Environment.ACHIEVMENTS:
                InfoManager.GetInstance().GetAchievmentsManager().TouchBegin(guiRay != null ? guiRay.name : null, position);
                break;
            case Environment.INGAME_ENDING:
                break;
            case Environment.INGAME:
                if (m_IngameTouch != null)
                    m_IngameTouch.TouchBegan(guiRay, position);
                break;
            case Environment.LEVEL_SELECTION:
                TouchBeganLevelSelect(touchIndex, position);
                break;
            case Environment.SHOP:
                break;
        }
    }

    void TouchMoved(int touchIndex, Vector2 position)
    {
        if (!m_TouchActive) return;

        GameObject guiRay = GetGuRayObject(position);
        if (guiRay != null)
        {
            if (m_TouchBeganRay == guiRay.name)
            {
                TouchedGuiItem(guiRay);
            }
        }
        else
        {
            ReleaseTouchedGuiItem();
        }

        switch (m_Environment)
        {
            case Environment.INGAME:
                if (m_IngameTouch != null)
                    m_IngameTouch.TouchMove(guiRay, position);
                break;
            case Environment.LEVEL_SELECTION:
                TouchMovedLevelSelect(touchIndex, position);
                break;
            case Environment.ACHIEVMENTS:
                InfoManager.GetInstance().GetAchievmentsManager().TouchMove(null, position);
                break;
            case Environment.INGAME_ENDING:
                break;
            case Environment.SHOP:
                break;
            default:
                break;
        }
    }
    void OnApplicationPause()
    {
        TouchEnded(m_TouchIndex, Vector3.zero);
    }
    void TouchEnded(int touchIndex, Vector2 position)
    {
        if (m_Environment == Environment.LOADING)
        {
            Debug.Log(" Cancel Touch End! Enviroment = " + m_Environment + "; at:" + Time.time);
            return;
        }
        m_TouchIndex = -1;

        m_TouchBeganHasHappen = false;
        m_TouchActive = false;
        ReleaseTouchedGuiItem();
        if (m_SkipTouchEnd)
        {
            m_SkipTouchEnd = false;
            return;
        }

        GameObject guiRay = GetGuRayObject(position);

        if (LevelSelectionManager.HasInstance() && LevelSelectionManager.GetInstance().GetMenuState() == LevelSelectionManager.MenuState.MS_Intro)
        {
            LevelSelectionManager.GetInstance().ClickedIntro(position);
            return;
        }

        if (ClickedGUI(position, guiRay))
        {
            return;
        }

        switch (m_Environment)
        {
            case Environment.CUTSCENE:
                Transform tutorialRoot = InfoManager.GetInstance().GetRootTransform("Tutorial", null);
                // The tutorial only hears the release when it lands on a GUI object and a Tutorial
                // root exists.
                if (tutorialRoot != null && guiRay)
                    tutorialRoot.GetComponent<Tutorial>().TouchBegin(guiRay != null && m_TouchBeganRay != null && guiRay.name == m_TouchBeganRay ? m_TouchBeganRay : string.Empty); 
                break;
            case Environment.POPUP:
                PopupManager.GetInstance().TouchHandling(guiRay != null && m_TouchBeganRay != null && guiRay.name == m_TouchBeganRay ? m_TouchBeganRay : string.Empty);
                break;
            case Environment.ACHIEVMENTS:
                InfoManager.GetInstance().GetAchievmentsManager().TouchEnd(guiRay != null && m_TouchBeganRay != null && guiRay.name == m_TouchBeganRay ? m_TouchBeganRay : null, position);
                break;
            case Environment.INGAME_ENDING:
                break;
            case Environment.INGAME:
                if (m_IngameTouch != null)
                    m_IngameTouch.TouchEnd(guiRay, position);
                break;
            case Environment.LEVEL_SELECTION:
                TouchEndedLevelSelect(touchIndex, position);
                break;
            case Environment.SHOP:
                break;
        }
    }

    void Update()
    {
        if (UpdateHardwareKyes()) return;

        // When set, no touch input is processed and IngameTouch is not updated.
        if (m_IsReplay)
        {
            return;
        }

        if (m_Environment == Environment.INGAME && m_IngameTouch != null)
            m_IngameTouch.Update();

        bool someTouchMoved = false;
        // Covers fingers that vanish without an Ended phase, for example a cancelled touch, which
        // falls into the default case below.
        if (Input.touchCount == 0 && m_TouchBeganHasHappen)
        {
            TouchEnded(m_TouchIndex, Vector2.zero);
        }
        for (int i = 0; i < Input.touchCount; i++)
        {
            Touch currentTouch = Input.GetTouch(i);
            // Keeps a single finger. A Began phase is accepted only while nothing is tracked
            // (index -1), and other phases only for the tracked finger id. For example, with
            // finger 0 tracked, a new finger 1 is skipped until finger 0 ends.
            if ((m_TouchIndex != -1 && currentTouch.phase == TouchPhase.Began) || 
                (currentTouch.fingerId != m_TouchIndex && currentTouch.phase != TouchPhase.Began))
            {
                Debug.Log("Touch index is " + m_TouchIndex + ", current touch index is " + currentTouch.fingerId + " phase is " + currentTouch.phase);
                continue;
            }

            switch (currentTouch.phase)
            {
                case TouchPhase.Began:
                    TouchBegan(currentTouch.fingerId, currentTouch.position, currentTouch.deltaTime);
                    break;
                case TouchPhase.Stationary:
                case TouchPhase.Moved:
                    TouchMoved(currentTouch.fingerId, currentTouch.position);
                    someTouchMoved = true;
                    break;
                case TouchPhase.Ended:
                    TouchEnded(currentTouch.fingerId, currentTouch.position);
                    break;
                default:
                    break;
            }
        }
      

        // A move arrived while no touch was active, so the tracked touch is closed with a zero
        // position.
        if (someTouchMoved && !m_TouchActive)
        {
            TouchEnded(m_TouchIndex, Vector3.zero);
        }
    }
    // ----------------------------------------------------------------------------
    public void LevelEndClear()
    {
        if (m_IngameTouch != null)
        {
            Destroy(m_IngameTouch.gameObject);
            m_IngameTouch = null;
        }
    }

    private bool UpdateHardwareKyes()
    {
        m_LastHandledBackButtonFrame++;
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            AndroidBackButton();    
        }
        return false;
    }

    private void AndroidBackButton()
    {
        if (m_LastHandledBackButtonFrame < 10) return;
        m_LastHandledBackButtonFrame = 0;

        switch (m_Environment)
        {
            case Environment.ACHIEVMENTS:
                InfoManager.GetInstance().GetAchievmentsManager().TouchEnd("close_ach", Vector2.zero);
                
                break;
            case Environment.POPUP:
                Debug.Log(PopupManager.GetInstance().m_CurrentWindow);
                if (PopupManager.GetInstance().m_CurrentWindow == PopupManager.PopupWindow.MENU_OPTIONS
                    || PopupManager.GetInstance().m_CurrentWindow == PopupManager.PopupWindow.CREDITS_AND_PRIVACY
                    || PopupManager.GetInstance().m_CurrentWindow == PopupManager.PopupWindow.EPISODE1_END
                    || PopupManager.GetInstance().m_CurrentWindow == PopupManager.PopupWindow.EPISODE2_END
                    || PopupManager.GetInstance().m_CurrentWindow == PopupManager.PopupWindow.EPISODE3_END
                    || PopupManager.GetInstance().m_CurrentWindow == PopupManager.PopupWindow.EPISODE4_END
                    || PopupManager.GetInstance().m_CurrentWindow == PopupManager.PopupWindow.EPISODE5_END
                    || PopupManager.GetInstance().m_CurrentWindow == PopupManager.PopupWindow.MORE_LEVELS_SCREEN)
                {
                     PopupManager.GetInstance().TouchHandling("confirm");
                }else
                {
                    PopupManager.GetInstance().TouchHandling("exit");
                }            
                break;
            case Environment.REWARD_SCREEN:
                GoToMenuButton();
                break;
            case Environment.INGAME:
            case Environment.INGAME_ENDING:
                // In play, a pending buzz ball is cancelled, or else the touch is ended. The game
                // is then frozen at time scale 0 with the old scale saved, and a back-to-menu
                // popup opens. A second press while already frozen keeps the first saved scale.
                if (m_Environment == Environment.INGAME)
                {
                    if (m_IngameTouch.CancelBuzzBall() == false)
                    {
                        m_IngameTouch.TouchEnd(null, new Vector2(0, 0));
                    }
                }
                if (Time.timeScale > 0f)
                {
                    m_TimeScaleBeforeAndoridBackKey = Time.timeScale;
                    Time.timeScale = 0f;
                }else
                {
                    Debug.Log("Double check for back button! at:" + Time.time);
                }

                PopupManager.GetInstance().CreateWindow(PopupManager.PopupWindow.ANDROID_BACKBUTTON_BACKTOMENU);
                break;
            case Environment.LEVEL_SELECTION:
                if (LevelSelectionManager.GetInstance().m_MenuState == LevelSelectionManager.MenuState.MS_LEVEL_SELECT)
                {
                    LevelSelectionManager.GetInstance().BackToEpisodeSelectButton();
                }else if(LevelSelectionManager.GetInstance().m_MenuState == LevelSelectionManager.MenuState.MS_EPISODE_SELECT)
                {
                    PopupManager.GetInstance().CreateWindow(PopupManager.PopupWindow.ANDROID_BACKBUTTON_EXITAPP);
                }
                break;
            case Environment.ALIEN_LETTER:
            case Environment.READY_FOR_CUTSCENE:
            case Environment.TUTORIAL:
            case Environment.LOADING:
            case Environment.SHOP:
            default:
                Debug.Log(" No definition for android back button if enviroment = " + m_Environment + "; at:" + Time.time);
                break;
        }
    }
    public void GoBackToAppFromGeneralPopup(TouchManager.Environment _before, bool _confirm)
    {
        switch (_before)
        {
            case Environment.REWARD_SCREEN:
            case Environment.INGAME:
            case Environment.INGAME_ENDING:
                if (m_TimeScaleBeforeAndoridBackKey > 0f)
                {
                    Time.timeScale = m_TimeScaleBeforeAndoridBackKey;    
                }else
                {
                    Debug.Log("- !- ! - !- Something is wrong, _before_Environment = " + _before + "; at:" + Time.time);
                }
                if (_confirm)
                {
                    GoToMenuButton();
                }
                break;

        }
     
    }
}
