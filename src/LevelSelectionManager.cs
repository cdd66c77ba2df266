/*
 * Runs the level-selection menu: an optional intro logo cutscene, a horizontally swiped strip of
 * episode cards, and a grid of level castles for the chosen episode. Update calls Init every
 * frame; Init builds everything once, keeps the intro running until it is dismissed, then picks
 * the starting screen. Touch callbacks branch on m_MenuState into episode handlers (drag,
 * rubber-band, snap on release) or level handlers (raycast onto castles, load on release). The
 * strip keeps a target position and an eased position; UpdateEpisodesPosition moves the eased one
 * toward the target and puts the GUI camera on it.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelSelectionManager : MonoBehaviour
{
    #region singleton
    /// <summary>
    /// The instance is not recorded here; m_Singleton is assigned only inside GetInstance.
    /// </summary>
    protected void Awake()
    {
    }
    /// <summary>
    /// Root object created in Init that holds the options menu, the episodes back button, the top
    /// and bottom panels and the buy button. UpdateEpisodesPosition keeps it one unit in front of
    /// the GUI camera every frame, so its children move with the strip.
    /// </summary>
    public GameObject m_GUIMenu { get; private set; }

    /// <summary>
    /// Null until GetInstance has instantiated the prefab; HasInstance and Start compare against
    /// it.
    /// </summary>
    static LevelSelectionManager m_Singleton;

    public static int FIRST_LEVEL_INDEX = 0;

    /// <summary>
    /// Episode indices in InfoManager numbering at or above COMING_SOON_EPISODE_ID - 1 are drawn as
    /// "more levels" cards and open the more-levels popup instead of a level grid. With the value
    /// 2, index 1 and every later index fall in that group, and index 0 is the one that shows the
    /// work-in-progress text while locked.
    /// </summary>
    public static int COMING_SOON_EPISODE_ID = 2;
    /// <summary>
    /// Shown as a bare number on a locked episode's star bar by CountEpisodeStars; this class does
    /// not itself compare stars against these values.
    /// </summary>
    public static int STARS_TO_UNLOCK_EPISODE_2 = 30;
    public static int STARS_TO_UNLOCK_EPISODE_3 = 75;
    public static int STARS_TO_UNLOCK_EPISODE_4 = 120;
    public static int STARS_TO_UNLOCK_EPISODE_5 = 200;

    /// <summary>
    /// Returns the registered instance or null, without creating one as GetInstance does.
    /// </summary>
    public static LevelSelectionManager HasInstance()
    {
        return m_Singleton;
    }

    /// <summary>
    /// Order matters: Init tests m_MenuState &lt;= MS_Intro, so MS_Invalid, MS_PreInit and MS_Intro
    /// must stay ahead of MS_Init and the two select states.
    /// </summary>
    public enum MenuState
    {
        MS_Invalid,
        MS_PreInit,
        MS_Intro,
        MS_Init,
        MS_EPISODE_SELECT,
        MS_LEVEL_SELECT
    }

    public MenuState GetState()
    {
        return m_MenuState;
    }
    /// <summary>
    /// Lazily loads the menu prefab from Resources, instantiates and renames it, and records its
    /// LevelSelectionManager component. If the prefab lacked that component, m_Singleton would stay
    /// null and every call would instantiate another copy.
    /// </summary>
    public static LevelSelectionManager GetInstance()
    {
        if (m_Singleton == null)
        {
            GameObject levelSelection = (GameObject)Instantiate(Resources.Load("Prefabs/Game_Logic/_LevelSelection_Lite", typeof(GameObject)));
            levelSelection.name = "#LevelSelection";
            m_Singleton = levelSelection.GetComponent<LevelSelectionManager>();

        }
        return m_Singleton;
    }
#endregion

    /// <summary>
    /// A copy that is not the registered instance destroys itself, then GetInstance makes sure one
    /// exists. Trace for a copy placed in the scene: m_Singleton is null, so null != this destroys
    /// it and GetInstance instantiates the prefab; that prefab's own Start runs later, finds
    /// m_Singleton already equal to itself and stays.
    /// </summary>
    void Start()
    {
        if (HasInstance() != this)
        {
            Destroy(gameObject);
        }
        GetInstance();
    }

    /// <summary>
    /// Both are set to the scene camera's position in Init; TouchEnded pushes the target further
    /// from the actual position by ten times their gap.
    /// </summary>
    Vector3 m_TargetCameraPos = Vector2.zero;
    Vector3 m_ActualCameraPos;

    /// <summary>
    /// Set only at the end of Init; the intro path returns before that, so Init keeps running each
    /// frame until the intro has been dismissed.
    /// </summary>
    bool m_Iniatilazed;

    Camera m_Camera;
    Camera m_GUICamera;

    /// <summary>
    /// Read in Init from children whose names carry the world offset, giving "_0_LLCorner" and
    /// "_0_URCorner" for offset 0.
    /// </summary>
    Vector3 m_LLCorner;
    Vector3 m_URCorner;

    // BUZZ STUFF
    GameObject m_Buzz;
    Vector3 m_TargetBuzzPos;
    Vector3 m_ActualBuzzPos;
    Vector3 m_InterpolatedBuzzPos;
    float m_TargetBuzzAlpha = 0;
    float m_ActualBuzzAlpha = 0;

    int m_ActualBuzzIndex;
    int m_TargetBuzzIndex;
    int m_BuzzMoving;

    // LEVEL SELECT

    int m_SelectedLevel;
    /// <summary>
    /// Castle under the finger. While it is set, PopupCastle clears the selection when the finger
    /// reaches any other castle, so dragging from one castle to another cancels the pick;
    /// HandleLevelsEnd clears it.
    /// </summary>
    Transform m_SelectedTransform;
    int m_CurentWorldOffset = 0;

    /// <summary>
    /// Set when a touch starts on the centred episode card. While set, ShiftEpisodesEnd will not
    /// change episode and the release loads that episode; a drag past 50 pixels or any release
    /// clears it.
    /// </summary>
    bool m_SelectMode;
    /// <summary>
    /// Screen position where the current episode touch began; drag distance is measured from it.
    /// </summary>
    Vector3 m_CameraMagnetBegin;

    /// <summary>
    /// World target of the strip when the touch began or after the last snap;
    /// UpdateEpisodesPosition also measures how many cards the strip has moved from it.
    /// </summary>
    Vector3 m_EpisodesMagnetBegin;
    /// <summary>
    /// Easing gap still left when the touch began; ShiftEpisodesUpdate adds it back so a new drag
    /// starts from the visible strip.
    /// </summary>
    Vector3 m_EpisodesMagnetBeginOffset;
    /// <summary>
    /// Horizontal drag in screen pixels, positive when the finger moves right; ShiftEpisodesEnd
    /// compares it with 17% of the screen width.
    /// </summary>
    float m_EpisodesMagnetUpdate = 0;
    /// <summary>
    /// Share of the remaining gap closed per sixtieth of a second by the easing in
    /// UpdateEpisodesPosition; drags set it between 0.2 and 0.3 and entering a level grid sets
    /// 0.15.
    /// </summary>
    float m_EpisodesMagnetAttenuationSpeed = 1;
    /// <summary>
    /// Target strip position; the eased position in m_RealEpisodesPosition follows it and the GUI
    /// camera sits on the eased one.
    /// </summary>
    Vector3 m_ActualEpisodesPosition;
    Vector3 m_RealEpisodesPosition;

    /// <summary>
    /// Row of navigation dots, one per child of GUI_EpisodesSelect; m_SliderNavigator is the
    /// highlight dot, reparented under the dot of the current card.
    /// </summary>
    GameObject m_Slider;
    GameObject m_SliderNavigator;
    Transform m_IntroButton;
    float m_UpperLimit;
    float m_LowerLimit;
    // EPISODE CONTROLLING STUFF
    bool m_TouchActive;

    /// <summary>
    /// Camera culling mask saved while the intro narrows it; DismissIntro puts it back.
    /// </summary>
    int m_CullingMaskBackup;

    /// <summary>
    /// Spacing between the first two cards divided by π, so a shift of one full card spacing
    /// divided by this width gives π and, divided again by π, gives 1 card.
    /// </summary>
    float m_EpisodesDeltaWidth;
    float m_LevelsScreenDeltaX;

    /// <summary>
    /// Child index in GUI_EpisodesSelect of the centred card. Child 0 is the title castle, so
    /// InitEpisodesPosition sets it to InfoManager's episode plus one and ShiftEpisodesEnd moves
    /// both numbers together.
    /// </summary>
    int m_CurrentEpisode;

    /// <summary>
    /// Filled by SetEpisodeStarsCount at picture number times two; a max slot of -1 marks a locked
    /// episode whose stars slot holds the stars required, and ResetProfile zeroes every slot.
    /// </summary>
    int[] m_EpisodeStarsCount = new int[6 * 2]; // 6 episodes, total stars in episode - before slash, and after - total

    /// <summary>
    /// While true, Update skips strip movement and version placement.
    /// </summary>
    public bool m_HideMenu = false;
    // STATE CONTROL SECTION
    public MenuState m_MenuState = MenuState.MS_Invalid;
    List<Vector3> m_CardboardPositions;
    List<Vector3> m_CardboardAdditions;
    List<SplineNode> m_SplinePositions;
    struct SplineNode
    {
        public Transform m_Transform;
        public int m_Index;
        public SplineNode(Transform trans, int id)
        {
            m_Transform = trans;
            m_Index = id;
        }
    };
    /// <summary>
    /// Starts at 1, is set in InitEpisodesPosition, then stepped by UpdateEpisodesPosition toward
    /// the card nearest the view, at most one step per frame.
    /// </summary>
    int m_EpisodeMarker = 1;

    /// <summary>
    /// Last ray cast by ClickedIntro, drawn by OnDrawGizmos in the editor.
    /// </summary>
    Ray m_DebugWorldRay;



    /// <summary>
    /// Time.time deadline for the more-levels popup; 0 means none is pending, and Update resets it
    /// to 0 once the popup opens.
    /// </summary>
    float m_ShowMoreLevelsTime = 0;

    /// <summary>
    /// Set by UpdateGuiPos so the fixed buttons are placed again during the next
    /// UpdateEpisodesPosition, after the camera has moved.
    /// </summary>
    bool m_ResetGuiFixButtons = false;

    /// <summary>
    /// Lets SetLocalizedTexts skip a rebuild when called from options with the language unchanged.
    /// </summary>
    TextsFile.lang m_LastSettedLang;

    /// <summary>
    /// Throttles the locked-castle sound: the same castle replays only after 1.7 seconds, a
    /// different castle plays at once, and HandleLevelsEnd clears the name.
    /// </summary>
    float m_LastLevelLockSoundTime = 0;
    string m_lastLevelLockSoundName = string.Empty;

    /// <summary>
    /// Set when a touch starts on the more-games button; the action happens on release only if a
    /// drag has not cleared it first.
    /// </summary>
    bool m_MoreGamesButtonPressed = false;

    /// <summary>
    /// Episode whose level numbers were last built; UpdateLevelSelection rebuilds the number labels
    /// only when the episode differs, and -1 forces a rebuild.
    /// </summary>
    int m_LastShowedLevelpack = -1;

    /// <summary>
    /// Placed by UpdateVersionPos whenever it is not null.
    /// </summary>
    GameObject m_AppVersion = null;

    /// <summary>
    /// Recursively sets the active flag on every descendant, children before the parent. Passing
    /// true therefore reactivates alternatives such as every language's logo, which callers hide
    /// again afterwards.
    /// </summary>
    void SetVisibility(Transform trans, bool state)
    {
        for (int i = 0; i < trans.childCount; ++i)
        {
            SetVisibility(trans.GetChild(i).transform, state);
        }
        trans.gameObject.active = state;
    }

    public MenuState GetMenuState()
    {
        return m_MenuState;
    }

    /// <summary>
    /// Creates the dot slider and lays the cards out side by side at screen x = width × (0.5 + (i −
    /// 1) × 0.6), so child 1 lands centred. For width 1024 the children sit at −102.4, 512 and
    /// 1126.4 pixels.
    /// </summary>
    void InitEpisodesPosition(Transform which)
    {
        m_Slider = new GameObject();
        m_Slider.name = "gui_episodes_slider";
        m_Slider.transform.parent = this.transform;
        // The card index is one more than InfoManager's episode number because child 0 is the
        // title castle.
        m_EpisodeMarker = m_CurrentEpisode = InfoManager.GetInstance().m_CurrentEpisode + 1;
        SetEpisodeTitle(true);

        GameObject dot = null;
        for (int i = 0; i < which.childCount; i++)
        {
            which.GetChild(i).transform.position = m_GUICamera.ScreenToWorldPoint(new Vector3(InfoManager.GetInstance().GetScreenWidth() * (0.5f + (i - 1) * 0.6f), InfoManager.GetInstance().GetScreenHeight() * 0.5f, 1));
            dot = (GameObject)Instantiate(Resources.Load("Prefabs/Game_Logic/GUI/gui_navigatorpoint", typeof(GameObject)));
            dot.name = "gui_slider_dot";
            dot.transform.parent = m_Slider.transform;
            // Dots are spaced three half-widths apart, one and a half dot widths.
            dot.transform.localPosition = Vector3.right * dot.renderer.bounds.extents.x * 3f * i;
        }
        // Dividing by π turns a strip shift into a card count in UpdateEpisodesPosition; see
        // m_EpisodesDeltaWidth.
        m_EpisodesDeltaWidth = Mathf.Abs((which.GetChild(0).transform.position.x - which.GetChild(1).transform.position.x) / Mathf.PI);
        m_LevelsScreenDeltaX = Mathf.Abs((which.GetChild(0).transform.position.x - which.GetChild(1).transform.position.x));
        // Both positions start at the container; Init replaces them with the current card's
        // position.
        m_RealEpisodesPosition = m_ActualEpisodesPosition = which.position;

        // The highlight dot starts under slider child 1 and is offset a thousandth of a unit along
        // z so it does not share the dot's depth.
        m_SliderNavigator = (GameObject)Instantiate(Resources.Load("Prefabs/Game_Logic/GUI/gui_navigatorpointselected", typeof(GameObject)));
        m_SliderNavigator.transform.parent = m_Slider.transform.GetChild(1);
        m_SliderNavigator.transform.localPosition = Vector3.forward * 0.001f;
    }

    /// <summary>
    /// Maps InfoManager episode numbers to name keys: -1 is the title card, 0 to 3 have their own
    /// names, and every other value falls to the last name.
    /// </summary>
    string GetEpisodeHeadText(int id)
    {
        switch (id)
        {
            case -1:
                return TextsFile.GetText(StringConst.STR_KEY.EPISODE_NAME_0);
            case 0:
                return TextsFile.GetText(StringConst.STR_KEY.EPISODE_NAME_1);
            case 1:
                return TextsFile.GetText(StringConst.STR_KEY.EPISODE_NAME_2);
            case 2:
                return TextsFile.GetText(StringConst.STR_KEY.EPISODE_NAME_3);
            case 3:
                return TextsFile.GetText(StringConst.STR_KEY.EPISODE_NAME_4);
            default:
                return TextsFile.GetText(StringConst.STR_KEY.EPISODE_NAME_5);
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawRay(m_DebugWorldRay);
    }

    /// <summary>
    /// Converts the screen point at depth 2 into world space and casts from the camera through it
    /// for 1000 units, testing only the Trigger layer that InitIntro put the logo button on. A hit
    /// on intro_logo_button records the press, hides both banners, dismisses the intro and re-lays
    /// the GUI.
    /// </summary>
    public void ClickedIntro(Vector3 screenPosition)
    {
        Vector3 worldPoint = m_Camera.ScreenToWorldPoint(screenPosition + Vector3.forward * 2); //2 метра вперёд
        Vector3 dir = (worldPoint - m_Camera.transform.position);

        m_DebugWorldRay = new Ray(m_Camera.transform.position, dir.normalized * 1000);
        RaycastHit hit;
        // The hit flag is not read; when nothing is hit the collider in hit stays null and the
        // check below skips.
        Physics.Raycast(m_DebugWorldRay, out hit, 1000, 1 << LayerMask.NameToLayer("Trigger"));
        if (hit.collider != null)
        {
            if (hit.collider.name == "intro_logo_button")
            {
                InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.MenuSplashButton);
                PopupManager.playConfirmSound();
                Debug.Log("Burstly_ Called menubanner from ClickedIntro");
                BurstlyBinding.getShowBanner(BurstlyBinding.LaunchScene.MenuBanner, false);
                BurstlyBinding.getShowBanner(BurstlyBinding.LaunchScene.BootUp, false);
                DismissIntro();
                // Runs after DismissIntro has enabled the GUI camera, since the layout converts
                // through that camera.
                UpdateGuiPos();
            }
        }
    }
    /// <summary>
    /// Reverses InitIntro: restores the culling mask, reparents the camera under the manager and
    /// reports the splash as seen so Init will not start the intro again. MS_Init lets the next
    /// Init pick the starting screen.
    /// </summary>
    void DismissIntro()
    {
        m_Camera.cullingMask = m_CullingMaskBackup;
        m_Camera.transform.parent = this.transform;

        InfoManager.GetInstance().SplashScreenHasCome();
        DestroyIntro();
        m_GUICamera.enabled = true;
        m_MenuState = MenuState.MS_Init;
    }
    /// <summary>
    /// Turns off the fog that InitIntro enabled and destroys the Intro root; Init also calls it
    /// when the splash was already seen or when returning to a level grid.
    /// </summary>
    void DestroyIntro()
    {
        RenderSettings.fog = false;
        Destroy(InfoManager.GetInstance().GetRootTransform("Intro").gameObject);
    }
    /// <summary>
    /// Acts only in MS_PreInit, so Init's calls on later frames of the intro return at once.
    /// Without an Intro root it goes straight to episode select with the back button hidden;
    /// otherwise it hides the GUI camera, localizes the logo, rides the camera on the animated
    /// dummy and narrows its culling mask.
    /// </summary>
    void InitIntro()
    {
        if (m_MenuState != MenuState.MS_PreInit)
        {
            return;
        }
        Transform introLogo = InfoManager.GetInstance().GetRootTransform("Intro");
        if (introLogo == null)
        {
            m_MenuState = MenuState.MS_EPISODE_SELECT;
            m_GUIMenu.transform.Find("_gui_episodes_back").gameObject.active = false;
            return;
        }
        RenderSettings.fog = true;
        m_GUICamera.enabled = false;
        Transform introCMO = introLogo.Find("intro_logo_eng");

        m_IntroButton = introLogo.Find("intro_logo_button");
        // Dividing by the time scale keeps the logo animation at real-time pace; with timeScale
        // 0.5 the speed becomes 2.
        introCMO.animation["IntroLogoEng"].speed = 1.0f / Time.timeScale;

        Transform logoPlaceHolder = introCMO.Find("logo_button_playdummy");

        m_IntroButton.parent = logoPlaceHolder;
        m_IntroButton.transform.localPosition = Vector3.zero;


        // localization texts

        TextsFile.lang lang = (TextsFile.lang)InfoManager.GetInstance().GetOptionValue(InfoManager.OptionsMenu.LANGUAGE);

        // Hides the logo parts of the language not in use; RU takes the first branch and every
        // other language the default one.
        switch (lang)
        {
            case TextsFile.lang.RU:
                InfoManager.GetInstance().SetVisibility(introCMO.Find("logo_red_en"), false);
                InfoManager.GetInstance().SetVisibility(introCMO.Find("logo_smashit_en"), false);
                InfoManager.GetInstance().SetVisibility(introCMO.Find("logo_smashit_free_en"), false);
                GUI_Effects.ActiveTransform(introCMO.transform.Find("logo_smashit_free_en").transform, false);
                GUI_Effects.ActiveTransform(introCMO.transform.Find("logo_smashit_free_ru").transform, true);
                break;
            default:
                InfoManager.GetInstance().SetVisibility(introCMO.Find("logo_smashit_ru"), false);
                InfoManager.GetInstance().SetVisibility(introCMO.Find("logo_red_ru"), false);
                InfoManager.GetInstance().SetVisibility(introCMO.Find("logo_smashit_free_ru"), false);
                GUI_Effects.ActiveTransform(introCMO.transform.Find("logo_smashit_free_en").transform, true);
                GUI_Effects.ActiveTransform(introCMO.transform.Find("logo_smashit_free_ru").transform, false);
                break;
        }


        // Texture suffix for non-RU languages: DE gives "de", IT gives "it", and any other
        // language keeps "en".
        if (lang != TextsFile.lang.RU)
        {
            string additionalString = "en";
            switch (lang)
            {
                case TextsFile.lang.DE:
                    additionalString = "de";
                    break;
                case TextsFile.lang.IT:
                    additionalString = "it";
                    break;

            }
            introCMO.transform.Find("logo_smashit_free_en").transform.renderer.material.mainTexture =
                (Texture2D)Resources.Load("Prefabs/Game_Logic/GUI/_LOCALIZED/ts_logofree_layers_" + additionalString, typeof(Texture2D));
        }
        else
        {
            introCMO.transform.Find("logo_smashit_free_ru").transform.renderer.material.mainTexture =
                (Texture2D)Resources.Load("Prefabs/Game_Logic/GUI/_LOCALIZED/ts_logofree_layers_ru", typeof(Texture2D));
        }

        // attaching camera

        m_Camera.transform.parent = introCMO.Find("Camera001");
        // The camera sits at the animated Camera001 dummy, turned −90° about Y with a 35° field of
        // view, so it follows the intro animation.
        m_Camera.transform.localPosition = Vector3.zero;
        m_Camera.transform.localRotation = Quaternion.AngleAxis(-90, Vector3.up);
        m_Camera.fov = 35;

        // Saved before narrowing to the cutscene and trigger layers; DismissIntro restores it.
        m_CullingMaskBackup = m_Camera.cullingMask;
        m_Camera.cullingMask = (1 << LayerMask.NameToLayer("GUI_CutScene")) | (1 << LayerMask.NameToLayer("Trigger"));

        // The added collider is enlarged by half and put on the Trigger layer so ClickedIntro's
        // ray can find the logo button.
        BoxCollider coll = m_IntroButton.gameObject.AddComponent<BoxCollider>();
        coll.size *= 1.5f;
        coll.gameObject.layer = LayerMask.NameToLayer("Trigger");

        m_MenuState = MenuState.MS_Intro;
    }
    /// <summary>
    /// Called every frame from Update. The MS_Invalid block does the one-time build, the intro
    /// block may return early, and the final block chooses episode select or the previous episode's
    /// level grid, then sets m_Iniatilazed so later calls exit at once.
    /// </summary>
    void Init()
    {
        if (m_Iniatilazed)
        {
            return;
        }

        if (m_MenuState == MenuState.MS_Invalid)
        {
            // INIT ALL THINGS
            GameObject _GUI = null;

            m_HideMenu = false;
            m_CurentWorldOffset = 0;

            // Cameras are found first because InitEpisodesPosition and every layout step below
            // convert points through them.
            m_Camera = transform.Find("_camera").camera;
            m_LLCorner = transform.Find("_" + m_CurentWorldOffset + "_LLCorner").position;
            m_URCorner = transform.Find("_" + m_CurentWorldOffset + "_URCorner").position;
            m_TargetCameraPos = m_ActualCameraPos = m_Camera.transform.position;

            // The GUI camera clears depth only, so the menu draws over what the main camera has
            // already rendered.
            m_GUICamera = FloatingWindowManager.GetInstance().transform.Find("_gui_camera").camera;
            m_GUICamera.clearFlags = CameraClearFlags.Depth;

            UndeadObjects.GetInstance().Active(UndeadObjects.expendables.ANDYS_ROOM, false);

            InfoManager.GetInstance().Init();

            TextsFile.GetInstance().Init(false);

            TouchManager.GetInstance().Init(true);

            // Set before the build so InitIntro later accepts the state and starts the intro.
            m_MenuState = MenuState.MS_PreInit;

            InitEpisodesPosition(this.transform.Find("GUI_EpisodesSelect"));

            m_GUIMenu = new GameObject("#Gui_menu");
            m_GUIMenu.transform.position = m_GUICamera.transform.position + Vector3.forward;

            _GUI = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Game_Logic/GUI/_GUI_MENU/gui_menuOptions", typeof(GameObject)));
            _GUI.name = "menuOptions";
            _GUI.transform.parent = m_GUIMenu.transform;

            // The back button moves out of the level-select group into m_GUIMenu so it follows the
            // GUI camera; it stays hidden until a level grid is on screen.
            Transform epBack = this.transform.FindChild("GUI_LevelSelect").Find("_gui_episodes_back");
            epBack.parent = m_GUIMenu.transform;
            epBack.gameObject.active = false;


            _GUI = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Game_Logic/GUI/_GUI_MENU/gui_panel_top", typeof(GameObject)));
            _GUI.name = "gui_panel_top";
            _GUI.transform.parent = m_GUIMenu.transform;

            _GUI = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Game_Logic/GUI/_GUI_MENU/gui_buyFullButton", typeof(GameObject)));
            _GUI.name = "gui_BuyFullButton";
            _GUI.transform.parent = m_GUIMenu.transform;
            _GUI.animation["Take 001"].speed = 1;
            _GUI.animation["Take 001"].wrapMode = WrapMode.Loop;

            _GUI = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Game_Logic/GUI/_GUI_MENU/gui_panel_bottom", typeof(GameObject)));
            _GUI.name = "gui_panel_bottom";
            _GUI.transform.parent = m_GUIMenu.transform;

            m_GUIMenu.transform.parent = gameObject.transform;

            // INIT UI and FXs
            TextManager.GetInstance().Init();

            InfoManager.GetInstance().NewOrthoCam(m_GUICamera);
            // Runs before LockUnlockEpisodes so the star check that SetAllStars passes to
            // InfoManager has been made before the unlock states are read.
            SetAllStars();

            // The strip starts on the current card and the GUI camera jumps straight there without
            // easing.
            m_RealEpisodesPosition = m_ActualEpisodesPosition = m_EpisodesMagnetBegin = this.transform.Find("GUI_EpisodesSelect").GetChild(m_CurrentEpisode).position;

            m_GUICamera.transform.position = m_ActualEpisodesPosition;

            Transform episodesBack = m_GUIMenu.transform.Find("_gui_episodes_back");
            Transform starsBack = this.transform.FindChild("GUI_LevelSelect").Find("_gui_bar_stars");

            episodesBack.localScale = Vector3.one * 10.8f;


            transform.FindChild("GUI_LevelSelect").transform.position = m_GUICamera.transform.position + Vector3.forward;
            // The back button starts in the top-right corner: the world point of the screen corner
            // minus its half-extents keeps it inside, then it moves 3 units toward the camera.
            episodesBack.position = m_GUICamera.ScreenToWorldPoint(new Vector3(InfoManager.GetInstance().GetScreenWidth(), InfoManager.GetInstance().GetScreenHeight(), 0));
            episodesBack.position -= episodesBack.renderer.bounds.extents;
            episodesBack.position -= Vector3.forward * 3f;
            // The stars bar takes the point at screen (width, −height), below the visible bottom
            // edge, and shifts left and up by its half-extents; UpdateGuiPos later resets only its
            // x and z.
            starsBack.position = m_GUICamera.ScreenToWorldPoint(new Vector3(InfoManager.GetInstance().GetScreenWidth(), -InfoManager.GetInstance().GetScreenHeight(), 0)) + Vector3.left * starsBack.renderer.bounds.extents.x + Vector3.up * starsBack.renderer.bounds.extents.y;

            // Locking unlocking episodes
            LockUnlockEpisodes();

            // The highlight dot moves under the current episode's dot, InfoManager's number plus
            // one.
            m_SliderNavigator.transform.parent = m_Slider.transform.GetChild(InfoManager.GetInstance().m_CurrentEpisode + 1);
            m_SliderNavigator.transform.localPosition = Vector3.forward * 0.001f;

            transform.FindChild("GUI_LevelSelect").transform.position = m_GUICamera.transform.position + Vector3.forward;
            UpdateGuiPos();

            SetLocalizedTexts(false);
            SfxManager.GetInstance().PlayTheme(-1);
        }

        // States up to MS_Intro mean the build just finished or the intro is running: a seen
        // splash removes the intro, otherwise InitIntro runs and Init stops for this frame.
        if (m_MenuState <= MenuState.MS_Intro)
        {
            if (InfoManager.GetInstance().m_SplashScreenHasCome)
            {
                DestroyIntro();
            }
            else
            {
                InitIntro();
                return;
            }
        }
        else if (m_MenuState == MenuState.MS_LEVEL_SELECT)
        {
            // if I was here before - destroy intro
            DestroyIntro();
        }
        int previousIndex = InfoManager.GetInstance().GetPreviousLevelIndex();

        // A positive episode-select request shows the episode strip and schedules the more-levels
        // popup half a second later; else a previous level opens the current episode's grid; else
        // the plain strip shows with the back button hidden. The request is reset to -1 either
        // way.
        if (InfoManager.m_GoToEpisodeSelect > 0)
        {
            m_MenuState = MenuState.MS_EPISODE_SELECT;
            m_ShowMoreLevelsTime = Time.time + 0.5f;
            Debug.Log(" go to episoed select: " + InfoManager.m_GoToEpisodeSelect + "; at:" + Time.time);
        }
        else if (previousIndex != -1)
        {
            // No unlock check here, though a coming-soon episode still opens the popup instead.
            // LoadSelectedEpisode drops the target one screen lower; copying it into the eased
            // position makes the grid appear at once instead of sliding in.
            LoadSelectedEpisode(false);
            m_RealEpisodesPosition = m_ActualEpisodesPosition;
            // The labels were just built by LoadSelectedEpisode for this episode, so this second
            // pass refreshes stars and does not rebuild the number labels.
            UpdateLevelSelection(InfoManager.GetInstance().m_CurrentEpisode);
        }
        else
        {
            m_MenuState = MenuState.MS_EPISODE_SELECT;
            m_GUIMenu.transform.Find("_gui_episodes_back").gameObject.active = false;
        }
        InfoManager.m_GoToEpisodeSelect = -1;

        m_Iniatilazed = true;

        ShowVersion();
    }


    /// <summary>
    /// Re-lays the cards for the current screen size so the current card sits at screen centre. The
    /// spacing is the world width of 0.6 screens (from 0.5 to 1.1 width). With spacing D, centre C
    /// and current card 2, children 0, 1, 2 land at C−2D, C−D and C.
    /// </summary>
    public void UpdateGuiPos()
    {
        m_ResetGuiFixButtons = true;
        Transform episodes = this.transform.Find("GUI_EpisodesSelect");

        Vector3 zUpdate = m_GUICamera.ScreenToWorldPoint(new Vector3(InfoManager.GetInstance().GetScreenWidth() * 1.1f, 0, 1));
        float zDelta = zUpdate.x - m_GUICamera.ScreenToWorldPoint(new Vector3(InfoManager.GetInstance().GetScreenWidth() * 0.5f, 0, 1)).x;

        float fakeX = m_GUICamera.ScreenToWorldPoint(new Vector3(InfoManager.GetInstance().GetScreenWidth() * 0.5f, 0, 1)).x - zDelta * m_CurrentEpisode;

        for (int i = 0; i < episodes.childCount; ++i)
        {
            Vector3 tmp = episodes.GetChild(i).transform.position;
            tmp.x = fakeX;
            episodes.GetChild(i).transform.position = tmp;

            fakeX += zDelta;
        }
        m_EpisodesDeltaWidth = Mathf.Abs((episodes.GetChild(0).transform.position.x - episodes.GetChild(1).transform.position.x) / Mathf.PI);
        m_LevelsScreenDeltaX = Mathf.Abs((episodes.GetChild(0).transform.position.x - episodes.GetChild(1).transform.position.x));

        // Both positions snap in x to the current card; y and z keep their values so a level grid
        // stays lowered.
        m_ActualEpisodesPosition.x = m_RealEpisodesPosition.x = transform.Find("GUI_EpisodesSelect").GetChild(m_CurrentEpisode).position.x;

        Transform episodesBack = m_GUIMenu.transform.Find("_gui_episodes_back");
        Transform starsBack = this.transform.FindChild("GUI_LevelSelect").Find("_gui_bar_stars");

        // Unity's Transform converts to false when missing, so either lookup failing skips the
        // repositioning.
        if (episodesBack && starsBack)
        {
            // resetting the position
            Vector3 tmp = episodesBack.transform.position;
            // Only x changes: the back button's left edge goes to the screen's left edge.
            Vector3 misplacement = m_GUICamera.ScreenToWorldPoint(new Vector3(0, 0, 0)) + Vector3.right * episodesBack.renderer.bounds.extents.x;
            tmp.x = misplacement.x;
            episodesBack.transform.position = tmp;

            tmp = starsBack.position;
            // The stars bar's right edge goes to the screen's right edge, at z −3.
            misplacement = m_GUICamera.ScreenToWorldPoint(new Vector3(InfoManager.GetInstance().GetScreenWidth(), -InfoManager.GetInstance().GetScreenHeight(), 0)) + Vector3.left * starsBack.renderer.bounds.extents.x;
            tmp.x = misplacement.x;
            tmp.z = -3.0f;
            starsBack.position = tmp;
        }


        SetGuiFixButtonsPos();
    }

    /// <summary>
    /// Runs only when the options menu exists. Options go top-right inset by their extents; the buy
    /// button goes bottom-centre, raised by its half-height minus 0.5, at z −3. Both panels sit
    /// half a unit behind it: the top one 0.71 below the top edge, the bottom one lowered by a
    /// quarter of its full height.
    /// </summary>
    void SetGuiFixButtonsPos()
    {
        if (m_GUIMenu.transform.FindChild("menuOptions"))
        {
            GameObject opts = m_GUIMenu.transform.FindChild("menuOptions").gameObject;
            opts.transform.position =
                m_GUICamera.ScreenToWorldPoint(new Vector3(InfoManager.GetInstance().GetScreenWidth(), InfoManager.GetInstance().GetScreenHeight(), 0)) - opts.renderer.bounds.extents - Vector3.forward * 2f;

            GameObject buttonFull = m_GUIMenu.transform.FindChild("gui_BuyFullButton").gameObject;
            Vector3 pos = m_GUICamera.ScreenToWorldPoint(new Vector3(InfoManager.GetInstance().GetScreenWidth() * 0.5f, 0, 0));
            Vector3 ext = buttonFull.transform.FindChild("gui_button_buyfullversion").transform.renderer.bounds.extents;
            pos.y += ext.y - 0.5f;
            pos.z = -3.0f;
            buttonFull.transform.position = pos;

            GameObject panel = m_GUIMenu.transform.FindChild("gui_panel_top").gameObject;
            // The panels use InfoManager's orthographic camera, which Init set to the GUI camera
            // through NewOrthoCam.
            pos = InfoManager.GetInstance().GetOrthoCam().ScreenToWorldPoint(new Vector3(InfoManager.GetInstance().GetScreenWidth() * 0.5f, InfoManager.GetInstance().GetScreenHeight(), 0));
            pos.z = buttonFull.transform.position.z + 0.5f;
            pos.y -= 0.71f;
            panel.transform.position = pos;

            GameObject bottom = m_GUIMenu.transform.FindChild("gui_panel_bottom").gameObject;
            pos = InfoManager.GetInstance().GetOrthoCam().ScreenToWorldPoint(new Vector3(InfoManager.GetInstance().GetScreenWidth() * 0.5f, 0, 0));
            Vector3 sz = bottom.renderer.bounds.extents * 2;
            pos.y -= (sz.y * 0.25f);
            pos.z = buttonFull.transform.position.z + 0.5f;
            bottom.transform.position = pos;
        }
    }

    /// <summary>
    /// From options, an unchanged language returns at once; otherwise the title card's logo parts
    /// and texture are switched, the more-games label is rebuilt and the buy button text is
    /// refreshed. The episode title is reset only when called from options.
    /// </summary>
    public void SetLocalizedTexts(bool _FromOptions)
    {
        if (_FromOptions)
        {
            if (m_LastSettedLang == TextsFile.GetCurrentLang())
            {
                return;
            }
        }
        m_LastSettedLang = TextsFile.GetCurrentLang();

        // The title card, gui_menucastle_0, carries the logo and the more-games button.
        Transform castle = this.transform.Find("GUI_EpisodesSelect").FindChild("gui_menucastle_0").transform;

        TextsFile.lang lang = TextsFile.GetCurrentLang();
        bool isRusLang = lang == TextsFile.lang.RU;

        // fix for current language: showing/hiding different parts of logo depending on the language
        Transform t = castle.transform.Find("4_logo/gui_menu_logo/gui_menu_logo");

        InfoManager.GetInstance().SetVisibility(t.Find("logo_red_ru"), isRusLang);
        InfoManager.GetInstance().SetVisibility(t.Find("logo_red_en"), !isRusLang);

        InfoManager.GetInstance().SetVisibility(t.Find("logo_smashit_free_ru"), isRusLang);
        InfoManager.GetInstance().SetVisibility(t.Find("logo_smashit_free_en"), !isRusLang);

        InfoManager.GetInstance().SetVisibility(t.Find("logo_smashit_ru"), isRusLang);
        InfoManager.GetInstance().SetVisibility(t.Find("logo_smashit_en"), !isRusLang);

        if (isRusLang)
        {
            t.Find("logo_smashit_free_ru").transform.renderer.material.mainTexture =
                (Texture2D)Resources.Load("Prefabs/Game_Logic/GUI/_LOCALIZED/ts_logofree_layers_ru", typeof(Texture2D));
        }
        else
        {
            string additionalString = "en";
            switch (lang)
            {
                case TextsFile.lang.DE:
                    additionalString = "de";
                    break;
                case TextsFile.lang.IT:
                    additionalString = "it";
                    break;

            }
            t.Find("logo_smashit_free_en").transform.renderer.material.mainTexture =
                (Texture2D)Resources.Load("Prefabs/Game_Logic/GUI/_LOCALIZED/ts_logofree_layers_" + additionalString, typeof(Texture2D));
        }

        // setting more cytera button
        if (castle.Find("7_moreCytera").transform.GetChild(0).transform.FindChild("button_more_cytera"))
        {
            // The old label is destroyed before a new one is created, so repeated calls leave a
            // single label; Destroy takes effect at the end of the frame.
            GameObject.Destroy(castle.Find("7_moreCytera").transform.GetChild(0).transform.FindChild("button_more_cytera").gameObject);
        }
        GameObject moreCyteraButtonText = TextManager.GetInstance().
            GetWord(TextsFile.GetText(StringConst.STR_KEY.MORE_CYTERA),
            TextManager.TextSkin.F_Normal, TextManager.Align.ACenter);

        moreCyteraButtonText.name = "button_more_cytera";
        moreCyteraButtonText.transform.parent = castle.Find("7_moreCytera").transform.GetChild(0).transform;

        moreCyteraButtonText.transform.localScale = Vector3.one * 0.17f;
        moreCyteraButtonText.transform.localPosition = new Vector3(-0.073f, 0.004f, 0.01f);

        if (_FromOptions)
        {
            SetEpisodeTitle(false);
        }

        UpdateBuyFullButtonText();
    }

    /// <summary>
    /// Rebuilds the buy button label and wraps it to width 1.3. More than two wrapped rows get a
    /// smaller, higher placement; otherwise DE has its own offset and every other language uses
    /// scale 0.2.
    /// </summary>
    public void UpdateBuyFullButtonText()
    {
        Transform buyFullButton = m_GUIMenu.transform.Find("gui_BuyFullButton").Find("gui_button_buyfullversion");
        if (buyFullButton)
        {
            if (buyFullButton.FindChild("bftext"))
            {
                Destroy(buyFullButton.FindChild("bftext").gameObject);
            }
            GameObject buyFullButtonText = TextManager.GetInstance().
                GetWord(TextsFile.GetText(StringConst.STR_KEY.GET_FULL_VERSION),
                TextManager.TextSkin.F_Blue, TextManager.Align.ACenter);
            buyFullButtonText.name = "bftext";
            buyFullButtonText.transform.parent = buyFullButton;
            TextManager.GetInstance().Wrapper(buyFullButtonText, 1.3f,
                TextManager.Align.ACenter, 1.05f);

            // The row count comes from the Boundary component that TextManager places on word
            // objects.
            if (buyFullButtonText.GetComponent<Boundary>().GetTextData().m_Rows > 2)
            {
                buyFullButtonText.transform.localPosition = new Vector3(-0.108f, 0.032f, 0.05f);
                buyFullButtonText.transform.localScale = Vector3.one * 0.15f;
            }
            else if (TextsFile.GetCurrentLang() == TextsFile.lang.DE)
            {
                buyFullButtonText.transform.localPosition = new Vector3(-0.1f, 0.016f, 0.05f);
                buyFullButtonText.transform.localScale = Vector3.one * 0.15f;
            }
            else
            {
                buyFullButtonText.transform.localPosition = new Vector3(-0.1f, 0.0245f, 0.05f);
                buyFullButtonText.transform.localScale = Vector3.one * 0.2f;
            }
        }
    }

    void SetEpisodeTitle(bool _IsNew)
    {
    }

    /// <summary>
    /// Sets InfoManager's episode and places the strip by taking the container's screen point,
    /// shifting it left 0.6 screen widths per episode and converting it back; only InfoManager's
    /// number changes, and the highlight dot follows it.
    /// </summary>
    void setToEpisode(int id)
    {
        InfoManager.GetInstance().SetCurrentEpisode(id);
        m_RealEpisodesPosition = m_ActualEpisodesPosition =
            m_GUICamera.ScreenToWorldPoint(
            Vector3.left * InfoManager.GetInstance().GetScreenWidth() * 0.6f * InfoManager.GetInstance().m_CurrentEpisode +
            m_GUICamera.WorldToScreenPoint(this.transform.Find("GUI_EpisodesSelect").transform.position)
            );
        m_EpisodesMagnetBegin = m_ActualEpisodesPosition;

        m_SliderNavigator.transform.parent = m_Slider.transform.GetChild(InfoManager.GetInstance().m_CurrentEpisode + 1);
        m_SliderNavigator.transform.localPosition = Vector3.forward * 0.001f;
    }
    /// <summary>
    /// Walks children 1 onward with i as InfoManager's episode number (child i + 1). Coming-soon
    /// episodes get the card art, a lock, no star bar and MORE_LEVELS text. Unlocked ones get art
    /// and star bar with TRY_ME. Locked ones get lock, star bar and UNLOCK_NOW, wrapped to 0.75 of
    /// the picture's half-width.
    /// </summary>
    public void LockUnlockEpisodes()
    {
        Transform episodesParent = this.transform.Find("GUI_EpisodesSelect").transform;

        for (int i = 0; i < episodesParent.childCount - 1; i++)
        {

            if (i >= COMING_SOON_EPISODE_ID - 1)
            {
                InfoManager.GetInstance().SetVisibility(episodesParent.GetChild(i + 1).transform.FindChild("gui_episode_unlocked"), true);
                InfoManager.GetInstance().SetVisibility(episodesParent.GetChild(i + 1).transform.FindChild("#Lock"), true);
                InfoManager.GetInstance().SetVisibility(episodesParent.GetChild(i + 1).transform.FindChild("StarBar"), false);

                // Each branch removes the previous "txt" label so refreshes do not stack labels.
                if (episodesParent.GetChild(i + 1).transform.FindChild("txt")) {
                    Destroy(episodesParent.GetChild(i + 1).transform.FindChild("txt").gameObject);
                }
                GameObject episodeText = TextManager.GetInstance().
                    GetWord(TextsFile.GetText(StringConst.STR_KEY.MORE_LEVELS),
                    TextManager.TextSkin.F_Yellow, TextManager.Align.ACenter);
                episodeText.transform.parent = episodesParent.GetChild(i + 1).transform;
                episodeText.name = "txt";

                episodeText.transform.localScale = Vector3.one * 0.2f;
                episodeText.transform.localPosition = new Vector3(-0.0078f, -0.17f, 0.03f);
            }
            else
            {

                if (InfoManager.GetInstance().IsEpisodeUnlocked(i))
                {
                    InfoManager.GetInstance().SetVisibility(episodesParent.GetChild(i + 1).transform.FindChild("gui_episode_unlocked"), true);
                    InfoManager.GetInstance().SetVisibility(episodesParent.GetChild(i + 1).transform.FindChild("#Lock"), false);
                    InfoManager.GetInstance().SetVisibility(episodesParent.GetChild(i + 1).transform.FindChild("StarBar"), true);

                    if (episodesParent.GetChild(i + 1).transform.FindChild("txt"))
                    {
                        Destroy(episodesParent.GetChild(i + 1).transform.FindChild("txt").gameObject);
                    }
                    GameObject episodeText = TextManager.GetInstance().
                        GetWord(TextsFile.GetText(StringConst.STR_KEY.TRY_ME),
                        TextManager.TextSkin.F_Yellow, TextManager.Align.ACenter);
                    episodeText.transform.parent = episodesParent.GetChild(i + 1).transform;
                    episodeText.name = "txt";

                    episodeText.transform.localScale = Vector3.one * 0.2f;
                    episodeText.transform.localPosition = new Vector3(0f, -0.17f, 0.03f);

                }
                else
                {
                    InfoManager.GetInstance().SetVisibility(episodesParent.GetChild(i + 1).transform.FindChild("gui_episode_unlocked"), false);
                    InfoManager.GetInstance().SetVisibility(episodesParent.GetChild(i + 1).transform.FindChild("#Lock"), true);
                    InfoManager.GetInstance().SetVisibility(episodesParent.GetChild(i + 1).transform.FindChild("StarBar"), true);
                    if (episodesParent.GetChild(i + 1).transform.FindChild("txt"))
                    {
                        Destroy(episodesParent.GetChild(i + 1).transform.FindChild("txt").gameObject);
                    }

                    string text = TextsFile.GetText(StringConst.STR_KEY.UNLOCK_NOW);

                    // With COMING_SOON_EPISODE_ID at 2 this matches i = 0, the only episode below
                    // the coming-soon group.
                    if (i == COMING_SOON_EPISODE_ID - 2)
                    {
                        text = TextsFile.GetText(StringConst.STR_KEY.WORK_IN_PROGRESS);
                    }

                    GameObject episodeText = TextManager.GetInstance().
                        GetWord(text,
                        TextManager.TextSkin.F_Yellow, TextManager.Align.ACenter);
                    episodeText.transform.parent = episodesParent.GetChild(i + 1).transform;
                    episodeText.name = "txt";

                    episodeText.transform.localScale = Vector3.one * 0.2f;
                    episodeText.transform.localPosition = Vector3.down * 0.12f + Vector3.forward * 0.01f;
                    TextManager.GetInstance().Wrapper(episodeText, episodesParent.GetChild(i + 1).transform.FindChild("Picture").transform.renderer.bounds.extents.x * 0.75f, TextManager.Align.ACenter, 0.7f);
                }
            }
        }
        return;
    }



    /// <summary>
    /// Called each frame while the menu is shown. It eases the strip, shows the back button once a
    /// level grid has settled, applies parallax, moves the GUI camera, slider and background, steps
    /// the episode marker and applies any deferred button placement.
    /// </summary>
    void UpdateEpisodesPosition()
    {
        // EPISODE MAGNETIC CONTROL
        if (m_RealEpisodesPosition != m_ActualEpisodesPosition)
        {
            // The step is the remaining gap times deltaTime × 60 × speed, so at 60 fps a speed of
            // 0.15 closes 15% per frame: with a gap of 10, the first step is 1.5.
            Vector3 magnetForce = (m_ActualEpisodesPosition - m_RealEpisodesPosition) * Time.deltaTime * m_EpisodesMagnetAttenuationSpeed * 60;

            // If the step carried the eased position past the target, the old and new offsets from
            // the target point in opposite directions, their dot product turns negative, and the
            // position is clamped onto the target.
            m_RealEpisodesPosition = m_RealEpisodesPosition + magnetForce;
            // if we pass the target to movement - stop there
            if (Vector3.Dot(m_RealEpisodesPosition - magnetForce - m_ActualEpisodesPosition, m_RealEpisodesPosition - m_ActualEpisodesPosition) < 0)
            {
                m_RealEpisodesPosition = m_ActualEpisodesPosition;
            }
        }
        // UPDATE LEVEL SELECTS
        if (m_MenuState == MenuState.MS_LEVEL_SELECT)
        {
            Vector3 dif = m_ActualEpisodesPosition - m_RealEpisodesPosition;
            // Once the drop into a level grid is within 0.1 units, the hidden back button is shown
            // in the top-left corner, inset by its extents, 3 units toward the camera.
            if (dif.magnitude < 0.1f && !m_GUIMenu.transform.Find("_gui_episodes_back").gameObject.active)
            {
                m_GUIMenu.transform.Find("_gui_episodes_back").position = m_GUICamera.ScreenToWorldPoint(new Vector3(0, Screen.height, 0)) + 
                    new Vector3(m_GUIMenu.transform.Find("_gui_episodes_back").renderer.bounds.extents.x, -m_GUIMenu.transform.Find("_gui_episodes_back").renderer.bounds.extents.y, -3);
                m_GUIMenu.transform.Find("_gui_episodes_back").gameObject.active = true;
            }
        }
        // Just don't know why, but just to make sure...
        if (m_RealEpisodesPosition.x < -13.17f)
        {
            m_RealEpisodesPosition.x = -13.17f;
        }

        //EPISODE POSITION UPDATES - parralax
        Transform episodesParent = this.transform.Find("GUI_EpisodesSelect").transform;
        Vector3 tmpPosition;

        Transform titleCastle = episodesParent.GetChild(0);
        // Each layer of the title card shifts by the strip's x × 0.1 × the layer's local z, so
        // deeper layers move more. With x = 5 and z = 2 the layer moves 1.0.
        for (int i = 0; i < titleCastle.childCount; i++)
        {
            tmpPosition = Vector3.zero;
            tmpPosition.x = m_RealEpisodesPosition.x * (0.1f * titleCastle.GetChild(i).localPosition.z);
            titleCastle.GetChild(i).GetChild(0).localPosition = tmpPosition;
        }
        // The GUI camera follows the eased position and the menu root stays one unit in front of
        // it.
        m_GUICamera.transform.position = m_RealEpisodesPosition;
        m_GUIMenu.transform.position = m_GUICamera.transform.position + Vector3.forward;

        // EPISODE MENU POSITION UPDATES
        Vector3 magnetPosition = m_GUICamera.ScreenToWorldPoint(Vector3.right * InfoManager.GetInstance().GetScreenWidth() * 0.5f) + Vector3.left * (m_Slider.transform.GetChild(m_Slider.transform.childCount - 1).position - m_Slider.transform.GetChild(0).position).x * 0.5f;
        magnetPosition.y = transform.Find("GUI_LevelSelect").position.y - m_GUICamera.orthographicSize * 0.65f;
        magnetPosition.z = -2;
        m_Slider.transform.position = magnetPosition;


        float amplitude = 1 - Mathf.Abs(Mathf.Sin(Mathf.Abs((m_EpisodesMagnetBegin.x - m_RealEpisodesPosition.x) / m_EpisodesDeltaWidth)));

        // Cards moved since the drag start, positive when the strip has moved toward lower
        // episodes. With v = marker − InfoManager episode + shift, v above 0.5 steps the marker
        // down and below −0.5 steps it up, keeping it between 0 and childCount − 3. With episode
        // 1, marker 1 and shift 0.6, v is 0.6 and the marker drops to 0.
        float elementShift = (m_EpisodesMagnetBegin - m_RealEpisodesPosition).x / m_EpisodesDeltaWidth / Mathf.PI;
        if (-InfoManager.GetInstance().m_CurrentEpisode + elementShift + m_EpisodeMarker > 0.5f && m_EpisodeMarker == 0)
        {
            float fakeTitleposition = -InfoManager.GetInstance().m_CurrentEpisode + elementShift + m_EpisodeMarker - 0.5f;
            amplitude = -fakeTitleposition;
        }
        else if (-InfoManager.GetInstance().m_CurrentEpisode + elementShift + m_EpisodeMarker < -0.5f && m_EpisodeMarker == episodesParent.childCount - 3)
        {
            amplitude = 0;
        }
        else if (-InfoManager.GetInstance().m_CurrentEpisode + elementShift + m_EpisodeMarker < -0.5f)
        {
            m_EpisodeMarker++;
            SetEpisodeTitle(false);
        }
        else if (-InfoManager.GetInstance().m_CurrentEpisode + elementShift + m_EpisodeMarker > 0.5f)
        {
            m_EpisodeMarker--;
            SetEpisodeTitle(false);
        }

        // The level-select group sits on the current card.
        this.transform.Find("GUI_LevelSelect").transform.position = this.transform.Find("GUI_EpisodesSelect").GetChild(m_CurrentEpisode).position;
        // The background stays 10 units behind the camera and moves left by x / childCount × 0.2
        // for slow parallax; with x = 6 and 3 children it moves 0.4 left.
        Vector3 backPosition = m_GUICamera.transform.position + Vector3.forward * 10 + Vector3.left * (m_RealEpisodesPosition.x / this.transform.Find("GUI_EpisodesSelect").childCount * 0.2f);
        this.transform.Find("_background").transform.position = backPosition;
        // Button placement is deferred to here so it uses the camera position set earlier in this
        // frame.
        if (m_ResetGuiFixButtons)
        {
            SetGuiFixButtonsPos();
            m_ResetGuiFixButtons = false;
        }
    }


    /// <summary>
    /// Toggles the slider, cards and level grid recursively. On showing, it refreshes locks and the
    /// grid; with _reset it also returns to the episode strip on the current card and clears
    /// selection and touch. The logo language switch runs last because showing reactivated every
    /// language's parts.
    /// </summary>
    public void HideMenu(bool hide, bool _reset = false)
    {
        SetVisibility(m_Slider.transform, !hide);
        SetVisibility(this.transform.Find("GUI_EpisodesSelect").transform, !hide);
        SetVisibility(this.transform.Find("GUI_LevelSelect").transform, !hide);
        if (!hide)
        {
            LockUnlockEpisodes();
            if (m_MenuState == MenuState.MS_LEVEL_SELECT)
            {
                UpdateLevelSelection(InfoManager.GetInstance().m_CurrentEpisode);
                if (_reset)
                {
                    m_MenuState = MenuState.MS_EPISODE_SELECT;
                    m_RealEpisodesPosition = m_ActualEpisodesPosition = this.transform.Find("GUI_EpisodesSelect").GetChild(m_CurrentEpisode).position;
                    m_SelectedLevel = 0;
                    m_TouchActive = false;
                }
            }
            if (_reset)
            {
                m_GUIMenu.transform.Find("_gui_episodes_back").gameObject.active = false;
            }
            Transform t = this.transform.Find("GUI_EpisodesSelect").transform.Find("gui_menucastle_0").transform.Find("4_logo").transform.Find("gui_menu_logo").transform.Find("gui_menu_logo").transform;
            TextsFile.lang lang = TextsFile.GetCurrentLang();
            switch (lang)
            {
                case TextsFile.lang.RU:
                    GUI_Effects.ActiveTransform(t.transform.Find("logo_red_en").transform, false);
                    GUI_Effects.ActiveTransform(t.transform.Find("logo_smashit_en").transform, false);

                    GUI_Effects.ActiveTransform(t.transform.Find("logo_red_ru").transform, true);

                    GUI_Effects.ActiveTransform(t.transform.Find("logo_smashit_free_en").transform, false);
                    GUI_Effects.ActiveTransform(t.transform.Find("logo_smashit_free_ru").transform, true);
                    break;
                default:
                    GUI_Effects.ActiveTransform(t.transform.Find("logo_red_ru").transform, false);
                    GUI_Effects.ActiveTransform(t.transform.Find("logo_smashit_ru").transform, false);

                    GUI_Effects.ActiveTransform(t.transform.Find("logo_red_en").transform, true);

                    GUI_Effects.ActiveTransform(t.transform.Find("logo_smashit_free_en").transform, true);
                    GUI_Effects.ActiveTransform(t.transform.Find("logo_smashit_free_ru").transform, false);
                    break;
            }
        }
        m_HideMenu = hide;
    }

    /// <summary>
    /// Init runs every frame; after MS_PreInit the strip and version follow unless hidden, and a
    /// pending more-levels popup opens once its time passes.
    /// </summary>
    void Update()
    {
        Init();

        if (m_MenuState != MenuState.MS_PreInit)
        {
            if (!m_HideMenu)
            {
                UpdateEpisodesPosition();
                UpdateVersionPos();
            }

            if (m_ShowMoreLevelsTime > 0 && m_ShowMoreLevelsTime < Time.time)
            {
                m_ShowMoreLevelsTime = 0;
                PopupManager.GetInstance().CreateWindow(PopupManager.PopupWindow.MORE_LEVELS_SCREEN,
                    PopupManager.PopupWindow.NO_WINDOW);
            }
        }
    }

    public void TouchBegan(int fingerID, Vector2 position)
    {
        m_TouchActive = true;
        switch (m_MenuState)
        {
            case MenuState.MS_LEVEL_SELECT:
                // A press on the level grid is handled like a move, so the castle under the finger
                // is picked at once.
                HandleLevelsUpdate(position);
                break;
            case MenuState.MS_EPISODE_SELECT:
                // Snapping the eased y to the target ends any vertical slide still running from
                // leaving a level grid, so the drag moves only sideways.
                m_RealEpisodesPosition.y = m_ActualEpisodesPosition.y;
                HandleEpisodesBegin(position);
                break;
        }
    }

    /// <summary>
    /// No m_TouchActive check here; moves are routed by state alone.
    /// </summary>
    public void TouchMoved(int fingerID, Vector3 position)
    {
        switch (m_MenuState)
        {
            case MenuState.MS_LEVEL_SELECT:
                HandleLevelsUpdate(position);
                break;
            case MenuState.MS_EPISODE_SELECT:
                HandleEpisodesUpdate(position);
                break;
        }
    }


    /// <summary>
    /// Null restores every card to scale 13. Otherwise a tap counts only when the tapped object's
    /// parent is the current card (child InfoManager + 1), which enters select mode and shrinks
    /// that card to 12.5.
    /// </summary>
    void PopupEpisode(Transform which)
    {
        if (which == null)
        {
            for (int i = 0; i < transform.Find("GUI_EpisodesSelect").childCount; ++i)
            {
                transform.Find("GUI_EpisodesSelect").GetChild(i).localScale = Vector3.one * 13f;
            }
        }
        else
        {
            if (transform.Find("GUI_EpisodesSelect").GetChild(InfoManager.GetInstance().m_CurrentEpisode + 1) == which.parent)
            {
                m_SelectMode = true;
                transform.Find("GUI_EpisodesSelect").GetChild(InfoManager.GetInstance().m_CurrentEpisode + 1).localScale = Vector3.one * 12.5f;
            }
        }
        return;
    }

    /// <summary>
    /// Global level number = id + episode × 15 + 1; castle id 3 in episode 1 gives 19. A repeat hit
    /// on the selected castle changes nothing; a non-castle hit, a held castle, a null transform or
    /// a locked level (checked at index − 1) clears the selection.
    /// </summary>
    void PopupCastle(int id, Transform which, bool force = false)
    {
        int index = id + InfoManager.GetInstance().m_CurrentEpisode * 15 + 1;
        if (m_SelectedLevel == index && id != -1)
        {
            return;
        }
        if (id == -1 || m_SelectedTransform != null || which == null || index == -1 || !InfoManager.GetInstance().IsUnlocked(index - 1))
        {
            m_SelectedLevel = 0;
            return;
        }
        else
        {
            m_SelectedLevel = index;
            Transform episodes = transform.Find("GUI_LevelSelect").Find("EP1").transform;
            // The transform is held only when it is the id-th child of EP1's first child.
            if (episodes.GetChild(0).GetChild(id) == which)
            {
                m_SelectedTransform = which;
            }
        }
    }

    /// <summary>
    /// Casts from 50 units in front of the touched point, back along the camera's forward
    /// direction, 100 units on the GUI layer. Reset acts on the press itself; more-games waits for
    /// the release; any other hit may select the centred card.
    /// </summary>
    void HandleEpisodesBegin(Vector3 position)
    {
        RaycastHit hit;
        Physics.Raycast(InfoManager.GetInstance().GetOrthoCam().ScreenToWorldPoint(position) - InfoManager.GetInstance().GetOrthoCam().transform.forward * 50,
            InfoManager.GetInstance().GetOrthoCam().transform.forward, out hit, 100, 1 << LayerMask.NameToLayer("GUI"));

        if (hit.collider != null)
        {
            if (hit.collider.gameObject.name == "gui_button_reset"){
                ResetProfile();
            } else if (hit.collider.gameObject.name == "gui_button_moredisney")
            {
                m_MoreGamesButtonPressed = true;
            }
            else
            {
                PopupEpisode(hit.collider.gameObject.transform);
            }
        }
        // Each drag starts from where the strip is, plus any easing gap still left, with no swipe
        // yet. This keeps a new touch from jumping, and a tap from repeating the last swipe.
        m_EpisodesMagnetBegin = m_ActualEpisodesPosition;
        m_EpisodesMagnetBeginOffset = m_RealEpisodesPosition - m_ActualEpisodesPosition;
        m_CameraMagnetBegin = position;
        m_EpisodesMagnetUpdate = 0;
    }

    /// <summary>
    /// Forces the level number labels to be rebuilt on the next grid refresh.
    /// </summary>
    public void UnlockAll()
    {
        m_LastShowedLevelpack = -1;
    }

    /// <summary>
    /// Resets InfoManager's progress, redraws star bars from the reset data, then zeroes every slot
    /// of the star cache.
    /// </summary>
    public void ResetProfile()
    {
        m_LastShowedLevelpack = -1;
        InfoManager.GetInstance().Reset();
        SetAllStars();

        for (int i = 0; i < m_EpisodeStarsCount.Length; i++)
        {
            m_EpisodeStarsCount[i] = 0;
        }
    }



    /// <summary>
    /// Moves the strip, and once the finger is more than 50 pixels from where it started the touch
    /// counts as a drag: card scales are restored and select mode and the more-games press are
    /// cancelled.
    /// </summary>
    void HandleEpisodesUpdate(Vector3 position)
    {
        ShiftEpisodesUpdate(position);
        if (Mathf.Abs(m_CameraMagnetBegin.x - position.x) > 50f)
        {
            PopupEpisode(null);
            m_SelectMode = false;
            m_MoreGamesButtonPressed = false;
        }
    }

    void ShiftEpisodesUpdate(Vector3 position)
    {

        // Positive when the finger has moved right.
        m_EpisodesMagnetUpdate = position.x - m_CameraMagnetBegin.x;
        if (m_GUICamera == null)
        {
            Debug.Log("CRASH: PROBLEM WITH CAMERA");
            return;
        }
        // The target is the screen point of the drag-start position plus the easing gap, moved
        // left by the drag, then converted back to world space; dragging right therefore moves the
        // strip toward lower cards.
        Vector3 temp = m_GUICamera.ScreenToWorldPoint(Vector3.left * m_EpisodesMagnetUpdate +
            m_GUICamera.WorldToScreenPoint(m_EpisodesMagnetBegin + m_EpisodesMagnetBeginOffset));

        // Easing speed follows the gap, clamped to 0.2–0.3: a gap of 0.25 gives 0.25, 5 gives 0.3,
        // 0.1 gives 0.2.
        m_EpisodesMagnetAttenuationSpeed = Mathf.Min(0.3f, Mathf.Max((m_RealEpisodesPosition - temp).magnitude, 0.2f));
        m_ActualEpisodesPosition = temp;

        Transform episodes = transform.Find("GUI_EpisodesSelect");
        Transform lastEpisode = episodes.GetChild(episodes.childCount - 1), firstEpisode = episodes.GetChild(0);

        float mostLeft = firstEpisode.position.x, mostRight = lastEpisode.position.x;

        // Past the last card the overshoot is compressed by max(0.5, 1 − overshoot × 0.2): an
        // overshoot of 1 shows 0.8, an overshoot of 4 shows 2.0. Both positions take the result,
        // so the strip tracks the finger with no easing.
        if (m_ActualEpisodesPosition.x >= mostRight)
        {
            float compressor = Mathf.Max(0.5f, 1 - (m_ActualEpisodesPosition.x - mostRight) * 0.2f);
            m_ActualEpisodesPosition.x = m_RealEpisodesPosition.x = (m_ActualEpisodesPosition.x - mostRight) * compressor + mostRight;
        }
        else if (m_ActualEpisodesPosition.x <= mostLeft)
        {
            float compressor = Mathf.Max(0.5f, 1 - (mostLeft - m_ActualEpisodesPosition.x) * 0.2f);
            m_ActualEpisodesPosition.x = m_RealEpisodesPosition.x = (-(mostLeft - m_ActualEpisodesPosition.x) * compressor) + mostLeft;
        }
        else
        {
            // Inside the range the strip follows the finger directly; easing matters only after
            // release.
            m_RealEpisodesPosition = m_ActualEpisodesPosition;
        }

    }
    /// <summary>
    /// A release after a right drag of more than 17% of the screen width moves back one card, a
    /// left drag moves forward one, and anything shorter snaps back; for width 1024 the threshold
    /// is 174.08 pixels. Select mode blocks both moves, and the title card is reachable as
    /// InfoManager episode -1.
    /// </summary>
    void ShiftEpisodesEnd()
    {

        if (m_EpisodesMagnetUpdate > InfoManager.GetInstance().GetScreenWidth() * 0.17f && m_CurrentEpisode > 0 && !m_SelectMode)
        {
            --m_CurrentEpisode;

            InfoManager.GetInstance().SetCurrentEpisode(InfoManager.GetInstance().m_CurrentEpisode - 1);

            m_SliderNavigator.transform.parent = m_Slider.transform.GetChild(InfoManager.GetInstance().m_CurrentEpisode + 1);
            m_SliderNavigator.transform.localPosition = Vector3.forward * 0.001f;

            // Only the target changes; the eased position stays put, so UpdateEpisodesPosition
            // slides the strip to the new card.
            m_ActualEpisodesPosition = transform.Find("GUI_EpisodesSelect").GetChild(m_CurrentEpisode).position;
            m_EpisodesMagnetBegin = m_ActualEpisodesPosition;


        }
        else if (-m_EpisodesMagnetUpdate > InfoManager.GetInstance().GetScreenWidth() * 0.17f && m_CurrentEpisode < transform.Find("GUI_EpisodesSelect").childCount - 1 && !m_SelectMode)
        {
            ++m_CurrentEpisode;
            InfoManager.GetInstance().SetCurrentEpisode(InfoManager.GetInstance().m_CurrentEpisode + 1);
            m_SliderNavigator.transform.parent = m_Slider.transform.GetChild(InfoManager.GetInstance().m_CurrentEpisode + 1);
            m_SliderNavigator.transform.localPosition = Vector3.forward * 0.001f;
            m_ActualEpisodesPosition = transform.Find("GUI_EpisodesSelect").GetChild(m_CurrentEpisode).position;
            m_EpisodesMagnetBegin = m_ActualEpisodesPosition;
        }
        else
        {
            m_ActualEpisodesPosition = transform.Find("GUI_EpisodesSelect").GetChild(m_CurrentEpisode).position;
        }
    }

    /// <summary>
    /// Switches to the episode strip and records the return; the caller moves the strip target.
    /// </summary>
    void LoadEpisodeList()
    {
        if (m_MenuState == MenuState.MS_EPISODE_SELECT)
        {
            return;
        }
        InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.EpisodeReturn);
        m_MenuState = MenuState.MS_EPISODE_SELECT;
    }

    /// <summary>
    /// Restores card scales first. Coming-soon episodes open the more-levels popup and return true
    /// without a grid. With withCheck, a locked episode opens its unlock popup (episodes 0 to 3
    /// only) and returns false. Otherwise it snaps x, sets speed 0.15, enters level select and
    /// drops the target one screen.
    /// </summary>
    bool LoadSelectedEpisode(bool withCheck)
    {
        PopupEpisode(null);

        if (InfoManager.GetInstance().m_CurrentEpisode >= COMING_SOON_EPISODE_ID - 1)
        {
            InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.MoreLevelsScreen);
            PopupManager.GetInstance().CreateWindow(PopupManager.PopupWindow.MORE_LEVELS_SCREEN,
                PopupManager.PopupWindow.NO_WINDOW);
            PopupManager.playConfirmSound();
            return true;
        }

        if (withCheck && !InfoManager.GetInstance().IsEpisodeUnlocked(InfoManager.GetInstance().m_CurrentEpisode))
        {
            if (InfoManager.GetInstance().m_CurrentEpisode == 0)
            {
                PopupManager.GetInstance().CreateOkPopup(StringConst.STR_KEY.NOT_AVAILABLE_IN_THIS_VERSION,
                    "\n GO TO EP3");
            }
            else if (InfoManager.GetInstance().m_CurrentEpisode == 1)
            {
                PopupManager.GetInstance().CreateWindow(PopupManager.PopupWindow.UNLOCK_EP_2,
                    PopupManager.PopupWindow.NO_WINDOW);
            }
            else if (InfoManager.GetInstance().m_CurrentEpisode == 2)
            {
                PopupManager.GetInstance().CreateWindow(PopupManager.PopupWindow.UNLOCK_EP_3,
                    PopupManager.PopupWindow.NO_WINDOW);
            }
            else if (InfoManager.GetInstance().m_CurrentEpisode == 3)
            {
                PopupManager.GetInstance().CreateWindow(PopupManager.PopupWindow.UNLOCK_EP_4,
                    PopupManager.PopupWindow.NO_WINDOW);
            }
            return false;
        }

        m_EpisodesMagnetAttenuationSpeed = 0.15f;
        m_RealEpisodesPosition.x = m_ActualEpisodesPosition.x;
        m_MenuState = MenuState.MS_LEVEL_SELECT;
        InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.MenuEpisode);
        // Moving down one screen height in screen space lets the strip ease downward to reveal the
        // grid, which UpdateLevelSelection fills.
        m_ActualEpisodesPosition = m_GUICamera.ScreenToWorldPoint(m_GUICamera.WorldToScreenPoint(m_ActualEpisodesPosition) +
            Vector3.down * InfoManager.GetInstance().GetScreenHeight());
        UpdateLevelSelection(InfoManager.GetInstance().m_CurrentEpisode);
        return true;
    }
    /// <summary>
    /// Loads only with a selection that InfoManager allows; the loading screen is given the GUI
    /// camera first. Otherwise the selection is cleared.
    /// </summary>
    public void LoadSelectedLevel()
    {
        InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.EpisodeLevel);
        if (m_SelectedLevel != 0 && InfoManager.GetInstance().IsPossibleToLoad(m_SelectedLevel))
        {
            LoadingScreenManager.GetInstance().Init(m_GUICamera);
            LoadingScreenManager.GetInstance().LoadLevel(m_SelectedLevel);
        }
        else
        {
            m_SelectedLevel = 0;
        }
    }

    /// <summary>
    /// Same ray as the episode strip but through the GUI camera. Locked castles play a throttled
    /// sound; castles 1 to 15 map to ids 0 to 14 and bonus castles to 15 to 17; any other hit, or
    /// none, clears the selection.
    /// </summary>
    void HandleLevelsUpdate(Vector3 position)
    {
        RaycastHit hit;
        Physics.Raycast(m_GUICamera.ScreenToWorldPoint(position) - m_GUICamera.transform.forward * 50,
            m_GUICamera.transform.forward, out hit, 100, 1 << LayerMask.NameToLayer("GUI"));

        if (hit.collider != null)
        {
            switch (hit.collider.gameObject.name)
            {
                case "gui_stage_locked":
                    // Plays when the finger reaches a different locked castle, or the same one
                    // after 1.7 seconds.
                    if (hit.collider.gameObject.transform.parent.name != m_lastLevelLockSoundName || m_LastLevelLockSoundTime + 1.7f < Time.time)
                    {
                        SfxManager.GetInstance().Play(SfxManager.Sounds.TS_LevelUnlocked_1a, 1, 0.8f);
                        m_lastLevelLockSoundName = hit.collider.gameObject.transform.parent.name;
                        m_LastLevelLockSoundTime = Time.time;
                    }
                    break;
                case "gui_menucastle_1":
                    PopupCastle(0, hit.collider.gameObject.transform);
                    break;
                case "gui_menucastle_2":
                    PopupCastle(1, hit.collider.gameObject.transform);
                    break;
                case "gui_menucastle_3":
                    PopupCastle(2, hit.collider.gameObject.transform);
                    break;
                case "gui_menucastle_4":
                    PopupCastle(3, hit.collider.gameObject.transform);
                    break;
                case "gui_menucastle_5":
                    PopupCastle(4, hit.collider.gameObject.transform);
                    break;
                case "gui_menucastle_6":
                    PopupCastle(5, hit.collider.gameObject.transform);
                    break;
                case "gui_menucastle_7":
                    PopupCastle(6, hit.collider.gameObject.transform);
                    break;
                case "gui_menucastle_8":
                    PopupCastle(7, hit.collider.gameObject.transform);
                    break;
                case "gui_menucastle_9":
                    PopupCastle(8, hit.collider.gameObject.transform);
                    break;
                case "gui_menucastle_10":
                    PopupCastle(9, hit.collider.gameObject.transform);
                    break;
                case "gui_menucastle_11":
                    PopupCastle(10, hit.collider.gameObject.transform);
                    break;
                case "gui_menucastle_12":
                    PopupCastle(11, hit.collider.gameObject.transform);
                    break;
                case "gui_menucastle_13":
                    PopupCastle(12, hit.collider.gameObject.transform);
                    break;
                case "gui_menucastle_14":
                    PopupCastle(13, hit.collider.gameObject.transform);
                    break;
                case "gui_menucastle_15":
                    PopupCastle(14, hit.collider.gameObject.transform);
                    break;
                #region special levels
                case "gui_bonuscastle_1":
                    PopupCastle(15, hit.collider.gameObject.transform);
                    break;
                case "gui_bonuscastle_2":
                    PopupCastle(16, hit.collider.gameObject.transform);
                    break;
                case "gui_bonuscastle_3":
                    PopupCastle(17, hit.collider.gameObject.transform);
                    break;
                #endregion
                default:
                    PopupCastle(-1, hit.collider.gameObject.transform);
                    break;

            }
        }
        else
        {
            PopupCastle(-1, null);
        }
    }

    /// <summary>
    /// Releases without a matching press are ignored. Releases are routed by state, then the camera
    /// target is pushed away from the actual position: target 1 with actual 0.5 gives a gap of 0.5
    /// × 10 = 5 and a new target of 6.
    /// </summary>
    public void TouchEnded(int fingerID, Vector3 position)
    {
        if (!m_TouchActive)
        {
            return;
        }
        switch (m_MenuState)
        {
            case MenuState.MS_LEVEL_SELECT:
                HandleLevelsEnd(position);
                break;
            case MenuState.MS_EPISODE_SELECT:
                HandleEpisodesEnd(position);
                break;
        }
        // CAMERA SHIFTING
        Vector3 dif = (m_TargetCameraPos - m_ActualCameraPos) * 10;

        m_TargetCameraPos = m_TargetCameraPos + dif;
        m_TouchActive = false;
    }

    /// <summary>
    /// The more-games action needs both the press and the release on that button, with no drag
    /// cancelling in between. ShiftEpisodesEnd runs before the episode load; in select mode it
    /// snaps back, so the loaded episode is the centred one.
    /// </summary>
    void HandleEpisodesEnd(Vector3 position)
    {
        // handling more games button
        RaycastHit hit;
        if (m_MoreGamesButtonPressed)
        {
            Physics.Raycast(InfoManager.GetInstance().GetOrthoCam().ScreenToWorldPoint(position) - InfoManager.GetInstance().GetOrthoCam().transform.forward * 50,
          InfoManager.GetInstance().GetOrthoCam().transform.forward, out hit, 100, 1 << LayerMask.NameToLayer("GUI"));
            if (hit.collider != null)
            {
                if (hit.collider.gameObject.name == "gui_button_moredisney")
                {
                    AnalyticsInterface.LogAnalyticsEventWithContext("ad_action", "creative,Main_Button,placement,More_Cytera,type,Impression,locale," +
                        TextsFile.GetCurrentLang());
                    InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.MenuMoreCytera);
                    AnalyticsInterface.MoreGamesButtonPressed();
                    PopupManager.playConfirmSound();
                    Debug.Log(" MORE GAMES! ");
                }
            }
        }

        ShiftEpisodesEnd();

        // The sound plays only when LoadSelectedEpisode returns true, which includes the
        // coming-soon popup.
        if (m_SelectMode && LoadSelectedEpisode(true))
        {
            SfxManager.GetInstance().Play(SfxManager.Sounds.TS_CheckLevel_1a, 1, 0.8f);
        }
        m_SelectMode = false;
        m_MoreGamesButtonPressed = false;
    }

    /// <summary>
    /// Clears the held castle and the lock-sound name, then casts at the release point: the back
    /// button returns to the strip, a "dismiss" object removes its parent, and any other GUI hit
    /// tries to load the selected level.
    /// </summary>
    void HandleLevelsEnd(Vector3 position)
    {
        m_SelectedTransform = null;
        m_lastLevelLockSoundName = string.Empty;
        RaycastHit hit;
        Physics.Raycast(m_GUICamera.ScreenToWorldPoint(position) - m_GUICamera.transform.forward * 50,
         m_GUICamera.transform.forward, out hit, 100, 1 << LayerMask.NameToLayer("GUI"));

        if (hit.collider != null)
        {
            if (hit.collider.gameObject.name == "_gui_episodes_back")
            {
                BackToEpisodeSelectButton();
                return;
            }
            if (hit.collider.gameObject.name == "dismiss")
            {
                Destroy(hit.collider.gameObject.transform.parent.gameObject);
                return;
            }
            LoadSelectedLevel();
        }
    }

    /// <summary>
    /// Returns the target to the current card, undoing the one-screen drop so the strip eases back
    /// up, and hides the back button.
    /// </summary>
    public void BackToEpisodeSelectButton()
    {
        PopupManager.playCancelSound();
        LoadEpisodeList();
        m_ActualEpisodesPosition = transform.Find("GUI_EpisodesSelect").GetChild(m_CurrentEpisode).position;
        m_GUIMenu.transform.Find("_gui_episodes_back").gameObject.active = false;
    }

    /// <summary>
    /// Resets EP1's local x, then sums stars over every level child using global index episode × 15
    /// + i. Each level adds 3 to the maximum, so episode 1 with 15 castles covers indices 15 to 29
    /// out of 45. The total goes on the grid's star bar as picture episode + 1.
    /// </summary>
    void UpdateLevelSelection(int episodeId)
    {
        Transform lvls = this.transform.FindChild("GUI_LevelSelect").transform.FindChild("EP1").transform.Find("levels").transform;
        int starsCount = 0;
        int maxStarsCount = 0;
        int newStarsCount = 0;
        Vector3 tempNormPos = this.transform.FindChild("GUI_LevelSelect").transform.FindChild("EP1").transform.localPosition;
        tempNormPos.x = 0;
        this.transform.FindChild("GUI_LevelSelect").transform.FindChild("EP1").transform.localPosition = tempNormPos;
        // Number labels are rebuilt only when the shown episode changed since the last call, or
        // after the stored episode was reset to -1.
        if (episodeId != m_LastShowedLevelpack)
        {
            m_LastShowedLevelpack = episodeId;
            newStarsCount = 1;
        }

        if (lvls != null)
        {
            for (int i = 0; i < lvls.childCount; i++)
            {
                starsCount += SetMenuCastle(lvls.GetChild(i).gameObject, episodeId * 15 + i, newStarsCount > 0);
                maxStarsCount += 3;
            }
        }
        else
        {
            Debug.Log(" lvls = null at:" + Time.time);
        }
        GameObject starsBar = this.transform.FindChild("GUI_LevelSelect").transform.FindChild("_gui_bar_stars").gameObject;
        SetEpisodeStarsCount(starsBar, episodeId + 1, starsCount, maxStarsCount, new Vector3(-0.045f, 0.006f ,0.005f));
    }

    /// <summary>
    /// Shows or hides the whole castle by unlock state and returns the stars it counts. Unlocked
    /// castles show one to three stars by top score; a score of 4 also shows the reward and counts
    /// as 3. Locked castles show only the lock icon after everything else is hidden.
    /// </summary>
    int SetMenuCastle(GameObject castle, int index, bool newHeadlines)
    {
        bool unlocked = InfoManager.GetInstance().IsUnlocked(index);
		int gainedStars = 0;
        SetVisibility(castle.transform, unlocked);

        if (unlocked)
        {
            castle.transform.FindChild("gui_stage_locked").gameObject.active = false;
            int stars = InfoManager.GetInstance().GetTopStarScore(index);
            castle.transform.FindChild("gui_stagestarA").gameObject.active = false;
            castle.transform.FindChild("gui_stagestarB").gameObject.active = false;
            castle.transform.FindChild("gui_stagestarC").gameObject.active = false;
            castle.transform.FindChild("gui_eagle_reward").gameObject.active = false;
			gainedStars = stars;
			
            if (stars == 4)
            {
            	gainedStars = 3;
                castle.transform.FindChild("gui_eagle_reward").gameObject.active = true;
				castle.transform.FindChild("gui_eagle_reward").transform.localPosition = new Vector3(0f, 0.06616032f, 0.02002358f);
                castle.transform.FindChild("gui_eagle_reward").transform.localScale = Vector3.one;
            }
            if (stars > 2)
            {
                castle.transform.FindChild("gui_stagestarC").gameObject.active = true;
                castle.transform.FindChild("gui_stagestarC").transform.localScale = Vector3.one * 0.9f;
                castle.transform.FindChild("gui_stagestarC").transform.localPosition = new Vector3(-0.03852f, -0.04212f, 0.01504f);

            }
            if (stars > 1)
            {
                castle.transform.FindChild("gui_stagestarB").gameObject.active = true;
                castle.transform.FindChild("gui_stagestarB").transform.localScale = Vector3.one * 0.9f;
                castle.transform.FindChild("gui_stagestarB").transform.localPosition = new Vector3(0.001177f, -0.03951f, 0.01498f);
            }
            if (stars > 0)
            {
                castle.transform.FindChild("gui_stagestarA").gameObject.active = true;
                castle.transform.FindChild("gui_stagestarA").transform.localScale = Vector3.one * 0.9f;
                castle.transform.FindChild("gui_stagestarA").transform.localPosition = new Vector3(0.0407f, -0.041198f, 0.014958f);
            }
            // True only for multiples of 15, the first level of each episode: 15 gives 1.0 == 1,
            // while 16 gives 1.0667 against 1.
            if (index / 15f == index / 15)
            {
                castle.transform.FindChild("gui_stage_movie").gameObject.active = false;
            }
            if (newHeadlines)
            {
                if (castle.transform.FindChild("no") != null)
                {
                    Destroy(castle.transform.FindChild("no").gameObject);
                }
                // The label shows the one-based level number, index + 1.
                GameObject headline = TextManager.GetInstance().
				GetWord(string.Empty + (index + 1),
                    TextManager.TextSkin.F_Blue, TextManager.Align.ACenter);

                headline.name = "no";
                headline.transform.parent = castle.transform;
                headline.transform.localPosition = new Vector3(-0.008f, 0.02435f, 0.005f);
                headline.transform.localScale = Vector3.one * 0.28f;
            }
        }
        else
        {
            castle.transform.FindChild("gui_stage_locked").gameObject.active = true;
        }
		return gainedStars;
    }
    /// <summary>
    /// Recursively sets the named layer on every descendant, children before the parent.
    /// </summary>
    private void SetLayer(Transform trans, string layer)
    {
        for (int i = 0; i < trans.childCount; ++i)
        {
            SetLayer(trans.GetChild(i).transform, layer);
        }

        trans.gameObject.layer = LayerMask.NameToLayer(layer);
    }

    public void ShowBanerAndBuy(bool _show)
    {
        GUI_Effects.ActiveTransform(m_GUIMenu.transform.Find("gui_BuyFullButton"), _show);
    }

    /// <summary>
    /// Counts episode 0, levels 0 to 14, out of 45 and passes the total to InfoManager's unlock
    /// check. Picture number 0 makes ShowStarsCountInBars return at once, so the visible text is
    /// the one CountEpisodeStars writes for picture 1.
    /// </summary>
    public void SetAllStars()
    {
        int _amount = 0; // it was 1 star per level max - now is 3
        int _maxamount = 0;
        _amount += CountEpisodeStars(0, 0, 14);
        _maxamount = 45;
        ShowStarsCountInBars(0, _amount, _maxamount);
        InfoManager.GetInstance().CheckIfUnlockEpisode(_amount, 1.5f);
    }

    /// <summary>
    /// For an unlocked episode, sums top scores over the inclusive range with each capped at 3,
    /// writes "stars/max" on picture episode + 1 and returns the sum; all 15 levels at 3 stars give
    /// 45/45. Locked episodes 1 to 4 show their required star count and return 0.
    /// </summary>
    int CountEpisodeStars(int episode, int firstLevel, int lastLevel)
    {
        int _amount = 0;
        int _maxamount = 0;
        if (InfoManager.GetInstance().IsEpisodeUnlocked(episode))
        {
			int starsUpdate;

            for (int j = firstLevel; j < lastLevel + 1; j++)
            {
                starsUpdate = InfoManager.GetInstance().GetTopStarScore(j);
                _amount += (starsUpdate <= 3) ? starsUpdate : 3;
                _maxamount += 3;
            }
            ShowStarsCountInBars(episode + 1, _amount, _maxamount);
            return _amount;
        }
        else
        {
            if (episode == 1)
            {
                // A negative picture number with max -1 selects the locked-card offset and the
                // number-only text.
                ShowStarsCountInBars(-(episode + 1), STARS_TO_UNLOCK_EPISODE_2, -1);
                return 0; 
            }
            if (episode == 2)
            {
                ShowStarsCountInBars(-(episode + 1), STARS_TO_UNLOCK_EPISODE_3, -1);
                return 0;
            }
            if (episode == 3)
            {
                ShowStarsCountInBars(-(episode + 1), STARS_TO_UNLOCK_EPISODE_4, -1);
                return 0;
            }
            if (episode == 4)
            {
                ShowStarsCountInBars(-(episode + 1), STARS_TO_UNLOCK_EPISODE_5, -1);
                return 0;
            }
            return 0;
        }
    }

    /// <summary>
    /// The sign chooses the offset: positive for an unlocked bar, negative for a locked one drawn
    /// slightly further right (−0.14 against −0.145). Zero does nothing. The bar is found under
    /// GUI_EpisodesSelect/gui_menucastle_N/StarBar.
    /// </summary>
    void ShowStarsCountInBars(int episodePicture, int stars, int max)
    {
        if (episodePicture == 0)
        {
            return;
        }
        if (episodePicture > 0)
        {
            GameObject starsParent = transform.FindChild("GUI_EpisodesSelect").FindChild("gui_menucastle_" + episodePicture).FindChild("StarBar").gameObject;
            SetEpisodeStarsCount(starsParent, episodePicture, stars, max, new Vector3(-0.145f, 0.185f, 0.005f));
        }
        else if (episodePicture < 0)
        {
            GameObject starsParent = transform.FindChild("GUI_EpisodesSelect").FindChild("gui_menucastle_" + -episodePicture).FindChild("StarBar").gameObject;
            SetEpisodeStarsCount(starsParent, -episodePicture, stars, max, new Vector3(-0.14f, 0.185f, 0.005f));
        }
    }

    /// <summary>
    /// Replaces any old "count" text with "stars/max", or just the number when max is negative,
    /// puts it on the GUI layer and caches both values. Picture numbers must lie between 0 and 5 to
    /// stay inside the 12-slot cache.
    /// </summary>
    void SetEpisodeStarsCount(GameObject starsBar, int episodePicture, int stars, int max, Vector3 offset, bool total = false)
    {
        if (starsBar.transform.FindChild("count") != null)
        {
            Destroy(starsBar.transform.FindChild("count").gameObject);
        }
        // EPISODE STARS
        string stringStars;
		if (max < 0) {
			stringStars = string.Empty + stars;
		} else {
			stringStars = string.Empty + stars + "/" + max;
		}
		
        GameObject starsCounter = TextManager.GetInstance().GetWord(stringStars,
            TextManager.TextSkin.F_White, TextManager.Align.ACenter);
        starsCounter.name = "count";
        // The layer is set before parenting, so the label is on the GUI layer the level raycasts
        // use.
        SetLayer(starsCounter.transform, "GUI");
        starsCounter.transform.parent = starsBar.transform;
        starsCounter.transform.localPosition = offset;
        starsCounter.transform.localScale = Vector3.one * 0.2f;
        m_EpisodeStarsCount[episodePicture * 2] = stars;
        m_EpisodeStarsCount[episodePicture * 2 + 1] = max;
    }

    void ShowVersion()
    {

    }

    /// <summary>
    /// When a version label exists it is pinned to bottom centre, 5% of the screen height up,
    /// converted through the orthographic camera.
    /// </summary>
    void UpdateVersionPos()
    {
        if (m_AppVersion != null)
        {
            m_AppVersion.transform.localPosition = InfoManager.GetInstance().GetOrthoCam().ScreenToWorldPoint(
                new Vector3(InfoManager.GetInstance().GetScreenWidth() * 0.5f, InfoManager.GetInstance().GetScreenHeight() * 0.05f, 0));
        }
    }
}
