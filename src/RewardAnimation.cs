/*
 * Runs the end-of-level reward screen. It logs the level result, spawns the episode's success or
 * failure animation, counts the score up on a shield with a progress bar and stars, shows an alien
 * hint bubble, and stacks achievement popups that slide down over time. SetStarsCount must run
 * before StartBuzz, because the star count it stores picks the prefab and the fireworks. Once
 * StartBuzz has run, Update shows ad banners after 2.5 seconds. UpdateRewardScore and
 * UpdateAlienHintAndAchievementShow each advance one step per call, and HideElements deactivates
 * what was spawned; most shared state lives in singletons reached through GetInstance.
 */
using UnityEngine;
using System.Collections.Generic;

public class RewardAnimation : MonoBehaviour {

    private GameObject[] m_RewardCubes;
    private Vector3[]    m_RewardCubesPos;
    private Vector3[]    m_RewardCubesFinal;

    private bool m_Frozen;

    /// <summary>
    /// Time.time when the last achievement popup was shown; a positive value keeps
    /// CheckForNextAchPopup polling, and -1 marks the popup queue as drained.
    /// </summary>
    private float m_AchievementShowTime = 0.0f;
    /// <summary>
    /// Stays -1 until StartBuzz records the start time; Update compares against -1 to know whether
    /// the reward sequence has begun.
    /// </summary>
    private float m_InitTimeStamp = -1.0f;
    
    /// <summary>
    /// Makes the menu banner request happen at most once per component, even if Update's outer
    /// condition is met again.
    /// </summary>
    private bool m_BannerVisible = false;

    // Achievment
    private int m_AchievmentCounter = 0;

    /// <summary>
    /// Kept so HideElements can deactivate the bubble; the plain hint from InitAlienHint(false) is
    /// not stored here.
    /// </summary>
    private GameObject m_alienHintBuble = null;

    private Transform	m_SpineShadow = null;
    private Transform	m_LFootShadow = null;
    private Transform	m_RFootShadow = null;
    private Transform   m_Spine       = null;
    private Transform	m_LFoot       = null;
    private Transform	m_RFoot       = null;

    private bool m_BuzzStarted         = false;
    private int  m_StarsCount          = 0;
    private Ray  m_Ray;

    private string m_FinalAnimatonName;
    private bool   m_IsBuzzFinalVoicePlayed = false;

    private float  m_BuzzFinalAnimBeginTime;

    /// <summary>
    /// Absolute Time.time at which the hint bubble should appear; 0 means none is scheduled and -1
    /// means it has already been shown.
    /// </summary>
    private float  m_hintDeltaTime = 0.0f;

    /// <summary>
    /// Lets only the first achievement popup play the achievement sound.
    /// </summary>
    private bool m_IsItFirstAchSound = true;

    public enum hintState
    {
        /// <summary>
        /// Each value's int is used as an index into InfoManager's m_UsedAllFromCategorie.
        /// GetAlienHint never picks RANDOM as the state; that value only adds the shared pool of
        /// generic hints.
        /// </summary>
        THREE_STARS = 0,
		THREE_STARS_NO_HISCORE,
        NOT_ALL_KUBES,
        NOT_SAFE_BALLS,
        TWO_STARS,
        ONE_STAR,
        ZERO_STARS,
        RANDOM,
        COUNT,
    };

    /// <summary>
    /// Popups are kept in creation order, so index 0 is the lowest one and serves as the pivot for
    /// shifting. The list stays null until the first popup, which lets ShowAchievement detect that
    /// first call.
    /// </summary>
    private List< GameObject > m_AchiementPopupList = null;
    /// <summary>
    /// 0 means no shift is scheduled; otherwise it is the absolute time of the next one-slot shift
    /// in UpdateShiftAchPopup.
    /// </summary>
    private float m_AchievementPopupShiftTime = 0.0f;
    /// <summary>
    /// Vertical spacing between stacked popups, recomputed from each new popup's container size.
    /// </summary>
    private float m_AchPopupDeltaHeight;
    /// <summary>
    /// Y that the lowest popup slides toward; float.MaxValue blocks any sliding until the first
    /// shift is scheduled.
    /// </summary>
    private float m_AchPopupTargetY;
    /// <summary>
    /// Y of the lowest popup after shifting begins; before that it holds a huge value so that
    /// ShowAchievement's min picks the screen-based position.
    /// </summary>
    private float m_AchYPivot;

    /// <summary>
    /// Score the counter climbs to, summed through AddTargetScore.
    /// </summary>
    private int m_TargetScore;
    /// <summary>
    /// Float so the 5% steps in UpdateRewardScore can accumulate without rounding; it is cast to
    /// int only for display and star checks.
    /// </summary>
    private float m_CurrentScore;
    /// <summary>
    /// Stars revealed so far on the shield; it rises by at most one per UpdateRewardScore call.
    /// </summary>
    private int m_RewardStars;

    /// <summary>
    /// Rebuilt on every UpdateRewardScore call; the previous one is destroyed first.
    /// </summary>
    private GameObject m_ScoreText;

    // Use this for initialization
    void Start () {
        
    }
    
    public void Freeze() {
        m_Frozen = true;
        Debug.Log(" REWARD ANIMATION FROZEN! At:" + Time.time);
    }

    /// <summary>
    /// Also sends a step_timing analytics event. Its text is a comma-separated key/value string,
    /// for example "context,5,location,start,result,success,elapsed_time,42.3". Zero stars count as
    /// fail and any other value as success, and replay versus start follows InfoManager's restarted
    /// flag.
    /// </summary>
    public void SetStarsCount(int stars) {
        m_StarsCount = stars;

        if (m_StarsCount == 0)
        {
            // A level index of -1 means the loaded scene is not a known level, and then nothing is
            // logged.
            if (InfoManager.GetInstance().GetLevelIndex(Application.loadedLevelName) != -1)
            {
                if (InfoManager.GetInstance().m_IsThisLevelRestarted)
                {
                    // Elapsed time is measured from InfoManager's m_LevelInitTimeStamp, so it
                    // covers the whole attempt up to this call.
                    AnalyticsInterface.LogAnalyticsEventWithContext("step_timing", "context," + InfoManager.GetInstance().GetLevelIndex(Application.loadedLevelName) + ",location,replay,"
                                                                    + "result,fail,elapsed_time," + (Time.time - InfoManager.GetInstance().m_LevelInitTimeStamp));
                }
                else
                {
                    AnalyticsInterface.LogAnalyticsEventWithContext("step_timing", "context," + InfoManager.GetInstance().GetLevelIndex(Application.loadedLevelName) + ",location,start,"
                                                                    + "result,fail,elapsed_time," + (Time.time - InfoManager.GetInstance().m_LevelInitTimeStamp));
                }
            }
        }
        else
        {
            if (InfoManager.GetInstance().GetLevelIndex(Application.loadedLevelName) != -1)
            {
                if (InfoManager.GetInstance().m_IsThisLevelRestarted)
                {
                    AnalyticsInterface.LogAnalyticsEventWithContext("step_timing", "context," + InfoManager.GetInstance().GetLevelIndex(Application.loadedLevelName) + ",location,replay,"
                                                                    + "result,success,elapsed_time," + (Time.time - InfoManager.GetInstance().m_LevelInitTimeStamp));
                }
                else
                {
                    AnalyticsInterface.LogAnalyticsEventWithContext("step_timing", "context," + InfoManager.GetInstance().GetLevelIndex(Application.loadedLevelName) + ",location,start,"
                                                                    + "result,success,elapsed_time," + (Time.time - InfoManager.GetInstance().m_LevelInitTimeStamp));
                }
            }
        }
    }

    #region PUBLICS
    /// <summary>
    /// Resets the popup stacking so the next achievement lands in slot 0 at the screen-based
    /// position. It does not clear m_AchiementPopupList, so the list's null check in
    /// ShowAchievement only fires once per component.
    /// </summary>
    public void Init() {
        //============ ACHIEVEMENT ROADSHOW ============
        m_AchievementPopupShiftTime   = 0;
        m_AchievementShowTime         = 0;
        m_AchievmentCounter           = 0;
        // Must stay larger than any popup Y, so that ShowAchievement's min() uses centerY until
        // UpdateShiftAchPopup replaces the pivot with a real position.
        m_AchYPivot                   = 1.7014117E38f;    // Change really big value to this to work for all kind of phones.... lasts when ppl reach Mars :DD :)
    }

    public void StartBuzz() 
    {
        // Update waits until 2.5 seconds after this timestamp before showing banners.
        m_InitTimeStamp = Time.time;

        //Spaceship anim freeze

        UndeadObjects.GetInstance().SetFloorMaterial(true);
        CameraManager.GetInstance().Freeze(true);
        ActionGUIManager.GetInstance().Freeze(true);
        BallManager.GetInstance().DeleteUnShotBalls(false);

        // Fireworks are only for a three-star result.
        if (m_StarsCount == 3)
        {
            InfoManager.GetInstance().FireworksEffect(InfoManager.FireworksType.REWARD);
        }

        GameObject rewardPrefab;
        // Zero stars loads the KO (failure) variant, and any other count loads OK; the episode
        // index picks the theme. Indexes outside 0 to 3 fall back to the episode 0 prefab.
        if(m_StarsCount == 0)
        {
            switch(InfoManager.GetInstance().m_CurrentEpisode)
            {
                case 0:
                    rewardPrefab = (GameObject) Resources.Load ("Prefabs/Game_Logic/_Reward/gui_rewardanim_spaceKO_A", typeof(GameObject));
                    break;
                case 1:
                    rewardPrefab = (GameObject) Resources.Load ("Prefabs/Game_Logic/_Reward/gui_rewardanim_westernKO_A", typeof(GameObject));
                    break;
                case 2:
                    rewardPrefab = (GameObject) Resources.Load ("Prefabs/Game_Logic/_Reward/gui_rewardanim_fairyKO_A", typeof(GameObject));
                    break;
                case 3:
                    rewardPrefab = (GameObject) Resources.Load ("Prefabs/Game_Logic/_Reward/gui_rewardanim_prehistoricKO_A", typeof(GameObject));
                    break;
                default:
                    rewardPrefab = (GameObject) Resources.Load ("Prefabs/Game_Logic/_Reward/gui_rewardanim_spaceKO_A", typeof(GameObject));
                    break;
            }
        }
        else
        {
            switch(InfoManager.GetInstance().m_CurrentEpisode)
            {
                case 0:
                    rewardPrefab = (GameObject) Resources.Load ("Prefabs/Game_Logic/_Reward/gui_rewardanim_spaceOK_A", typeof(GameObject));
                    break;
                case 1:
                    rewardPrefab = (GameObject) Resources.Load ("Prefabs/Game_Logic/_Reward/gui_rewardanim_westernOK_A", typeof(GameObject));
                    break;
                case 2:
                    rewardPrefab = (GameObject) Resources.Load ("Prefabs/Game_Logic/_Reward/gui_rewardanim_fairyOK_A", typeof(GameObject));
                    break;
                case 3:
                    rewardPrefab = (GameObject) Resources.Load ("Prefabs/Game_Logic/_Reward/gui_rewardanim_prehistoricOK_A", typeof(GameObject));
                    break;
                default:
                    rewardPrefab = (GameObject) Resources.Load ("Prefabs/Game_Logic/_Reward/gui_rewardanim_spaceOK_A", typeof(GameObject));
                    break;
            }
        }
        GameObject buzzSequence = (GameObject)Instantiate(rewardPrefab);
        // HideElements later looks this object up by this exact name, so renaming it breaks
        // hiding.
        buzzSequence.name = "gui_rewardanim";

        GameObject rewardPapAndDeckelContainer = new GameObject();
        rewardPapAndDeckelContainer.name = "rewardPapAndDeckelEnvelope";

		// The object is turned 180 degrees about Y and placed at the horizontal center of the
		// screen, at screen y 0, 7 units in front of the GUI camera.
		buzzSequence.transform.localRotation = Quaternion.AngleAxis( 180, Vector3.up );	
		buzzSequence.transform.position      = ActionGUIManager.GetInstance().camera.ScreenToWorldPoint( Vector3.right * InfoManager.GetInstance().GetScreenWidth() * 0.5f + Vector3.forward * 7.0f);

        SlingManager.GetInstance().Freeze();

        ActionGUIManager.GetInstance().camera.enabled = false;
        ActionGUIManager.GetInstance().camera.enabled = true;
        GUI_AlienManager.GetInstance().SetVisibility(false);

        // Set only here, after the sequence has been spawned.
        m_BuzzStarted = true;
    }

    void Update() {
        
        // All four checks must hold: the final screen is not shown, StartBuzz has run, more than
        // 2.5 seconds have passed, and the shared interstitial flag is still false. Setting that
        // flag first keeps the block from running again on later frames.
        if( !ScoreManager.GetInstance().IsRewardGoToNextScreen() && 
            m_InitTimeStamp != -1.0f &&
            (Time.time - m_InitTimeStamp) > 2.5f && TouchManager.GetInstance().m_PostGameIntestitalShown == false
            )
        {
            TouchManager.GetInstance().m_PostGameIntestitalShown = true;

            // The level-finished placement is requested on every pass through this block; the menu
            // banner is requested only the first time, guarded by m_BannerVisible.
            BurstlyBinding.getShowBanner(BurstlyBinding.LaunchScene.LevelFinished, false);
            if( !m_BannerVisible )
            {
                Debug.Log("Burstly_ Called menubanner from reward");
                BurstlyBinding.getShowBanner(BurstlyBinding.LaunchScene.MenuBanner, false);
                m_BannerVisible = true;
            }
        }
    }

    #endregion

    #region PRIVATES

    /// <summary>
    /// Does nothing on its own schedule; it is not run from this component's Update, so the owner
    /// must call it repeatedly. Each call shows the pending hint once its time has passed, pulls
    /// the next achievement popup when due, and advances the popup slide.
    /// </summary>
    public void UpdateAlienHintAndAchievementShow()
    {
        // A positive value in the past means a hint is due. Resetting it to -1 afterwards makes
        // the bubble appear only once per setHintDeltaTime call.
        if(m_hintDeltaTime > 0.0f && m_hintDeltaTime < Time.time)
        {
            // The buy-full button is cast only when at least one reward star was earned.
            if(ScoreManager.GetInstance().m_EarnedRewardStars > 0)
            {
                ScoreManager.GetInstance().castBuyFullButton();
            }

            InitAlienHint(true);
            m_hintDeltaTime = -1.0f;
        }

        // Check whether the achievements popup has ready, and if it has, we will add one of the other cards to the GUI
        if(m_AchievementShowTime > 0.0f)
        {
            // Also serves as the drain check, because CheckForNextAchPopup sets the show time to
            // -1 once the queue reports LAST_EVENT.
            CheckForNextAchPopup();
        }

        // Shift screens
        UpdateShiftAchPopup();
    }
    
    #region INPUT
    public void TouchBegin(Vector3 position) {
    
    }
    #endregion
    void OnDrawGizmos() {
        Gizmos.color = Color.green;
        Gizmos.DrawRay( m_Ray );
    }

	#region ALIEN_HINT
    /// <summary>
    /// Turns a relative delay into an absolute time; for example, a delay of 3 at Time.time 10
    /// stores 13.
    /// </summary>
    public void setHintDeltaTime(float _deltaTime)
    {
        m_hintDeltaTime = Time.time + _deltaTime;
    }

    /// <summary>
    /// Returns the spawned object, or null for a bubble requested while the final screen is
    /// showing. Both variants are placed relative to the world point of screen x = width, y = 0 on
    /// the orthographic camera. Only the bubble gets text, a sound, and a reference kept for
    /// HideElements.
    /// </summary>
    public GameObject InitAlienHint(bool _bubble)
    {
        Vector3 rightTopCorner = InfoManager.GetInstance().GetOrthoCam().ScreenToWorldPoint(new Vector3(InfoManager.GetInstance().GetScreenWidth(), 0, 0));

        if(_bubble)
        {
            // Not to show buble if it's final screen
            if(ScoreManager.GetInstance().IsRewardGoToNextScreen())
            {
                return null;
            }

            GameObject hint = (GameObject) Instantiate(Resources.Load("Prefabs/Game_Logic/GUI/_GUI_REWARD/alien_bubble", typeof(GameObject)));

            Vector3 pos = rightTopCorner;
            pos.x += 7.3f;
            pos.y -= 4.3f;
            hint.transform.position = pos;

            // The hint text key comes from GetAlienHint, which also updates InfoManager's
            // used-hint history as a side effect.
            GameObject text = TextManager.GetInstance().GetWord(TextsFile.GetText(GetAlienHint()),
																TextManager.TextSkin.F_Blue,
																TextManager.Align.ALeft);			
			// The text is parented to the first child of the bubble's first child; the wrap width
			// below reads that object's renderer bounds.
			text.transform.parent = hint.transform.GetChild(0).transform.GetChild(0);
			
            // Text objects with more than 99 children get a wider wrap, tighter line spacing and a
            // smaller scale. Each wrapped row raises the text by a fixed amount, so 3 rows add
            // 0.0444 and the text sits at y 0.2494.
            if(text.transform.GetChildCount() > 99)
            {
                TextManager.GetInstance().Wrapper(text, 
					                              text.transform.parent.renderer.bounds.extents.x * 1.09f, 
												  TextManager.Align.ACenter, 
				                                  1.3f);
                float heightOffset = text.GetComponent<Boundary>().GetTextData().m_Rows * 0.0148f;
                text.transform.localPosition = new Vector3(0.005f, 0.205f + heightOffset, 0.01f);
                text.transform.localScale = Vector3.one * 0.135f;
            }
            else
            {
                TextManager.GetInstance().Wrapper(text, 
					                              text.transform.parent.renderer.bounds.extents.x * 1.05f, 
												  TextManager.Align.ACenter, 
												  1.4f);
                // Each row lifts the text by 0.015, so 3 rows give a local y of 0.265.
                float heightOffset = text.GetComponent<Boundary>().GetTextData().m_Rows * 0.015f;
                text.transform.localPosition = new Vector3(0.005f, 0.22f + heightOffset, 0.01f);
                text.transform.localScale = Vector3.one * 0.15f;
            }

            m_alienHintBuble = hint;

            SfxManager.GetInstance().Play(SfxManager.Sounds.TS_HintBubble_1a, 1.0f, 0.8f);

            return hint;
        }
        else
        {
            GameObject hint = (GameObject) Instantiate(Resources.Load("Prefabs/Game_Logic/GUI/_GUI_REWARD/alien_hint", typeof(GameObject)));

            Vector3 pos = rightTopCorner;
            pos.x += 6.2f;
            pos.y -= 2.75f;
            hint.transform.position = pos;

            return hint;
        }
    }

    /// <summary>
    /// First picks a hint category from the result, then draws one key at random. Unused hints from
    /// that category are preferred; once all of them are used, the draw mixes the category with the
    /// RANDOM pool while avoiding the last ten hints shown.
    /// </summary>
    private StringConst.STR_KEY GetAlienHint()
    {
        float timeNow = Time.time;
        hintState state = hintState.THREE_STARS;

        // Three stars come first: a negative m_HiScoreDelta selects the no-new-high-score
        // category. The remaining branches are tested in order, so NOT_ALL_KUBES takes priority
        // over the star-count categories whenever fewer than 3 stars were shot with 2 or more
        // balls unused.
        if(ScoreManager.GetInstance().m_EarnedRewardStars == 3)
        {
			if(ScoreManager.GetInstance().m_HiScoreDelta < 0) // So you've already reached a personal high score, but did not get one this time
			{
				state = hintState.THREE_STARS_NO_HISCORE;
			}
			else // You've got three stars with a new personal high score
			{
            	state = hintState.THREE_STARS;
			}
        }
        else if(ScoreManager.GetInstance().m_ShootedStars < 3 && ScoreManager.GetInstance().m_NotUsedBalls >= 2)
        {
            state = hintState.NOT_ALL_KUBES;
        }
        else if(ScoreManager.GetInstance().m_NotUsedBalls < 2 && ScoreManager.GetInstance().m_ShootedStars >= 3)
        {
            state = hintState.NOT_SAFE_BALLS;
        }
        else if(ScoreManager.GetInstance().m_EarnedRewardStars == 1)
        {
            state = hintState.ONE_STAR;
        }
        else if(ScoreManager.GetInstance().m_EarnedRewardStars < 1)
        {
            state = hintState.ZERO_STARS;
        }
        else
        {
            state = hintState.TWO_STARS;
        }

        List<StringConst.STR_KEY> hintList = new List<StringConst.STR_KEY>();
        bool firstTimeAfterFailBanner = false;
        // First pass: only category hints not yet in m_UsedHints are kept. An empty result marks
        // the category exhausted for good; a non-empty one means the chosen hint must be recorded
        // as used.
        if(InfoManager.GetInstance().m_UsedAllFromCategorie[(int) state] == false)
        {             
            GetPossibleHints(hintList, state);
            RemoveUsed(hintList);
            if(hintList.Count == 0)
            {
                InfoManager.GetInstance().m_UsedAllFromCategorie[(int) state] = true;
            }
            else
            {
                firstTimeAfterFailBanner = true;
            }
        }
         
        // This branch always starts with an empty list, both for a category exhausted earlier and
        // for one exhausted just now. Re-adding the category after removing recent hints keeps the
        // list from emptying. Category hints not shown recently end up listed twice, which doubles
        // their chance of being drawn.
        if(InfoManager.GetInstance().m_UsedAllFromCategorie[(int) state])
        {             
            GetPossibleHints(hintList, state);
            GetPossibleHints(hintList, hintState.RANDOM);
            RemoveLastTenUsed(hintList);
            GetPossibleHints(hintList, state);
        }
         
        // Early levels drop two specific hints. GetLevelIndex returning -1 also passes this test.
        // If the filter empties the list, it is refilled from the category and the RANDOM pool
        // without the recent-hint filter.
        if(InfoManager.GetInstance().GetLevelIndex(Application.loadedLevelName) < 2)
        {
            RemoveHint(StringConst.STR_KEY.HINT_ONESTARS_4, hintList);
            RemoveHint(StringConst.STR_KEY.HINT_RANDOM_11, hintList);
            if(hintList.Count == 0)
            {
                GetPossibleHints(hintList, state);
                GetPossibleHints(hintList, hintState.RANDOM);
                RemoveHint(StringConst.STR_KEY.HINT_ONESTARS_4, hintList);
                RemoveHint(StringConst.STR_KEY.HINT_RANDOM_11, hintList);
            }
        }

        int listSize = hintList.Count;
        // Random.Range with int bounds excludes the upper bound, so any index from 0 to Count - 1
        // can come out.
        int randNum = Random.Range(0, listSize);
         
        StringConst.STR_KEY randomHint = hintList[randNum];

        // m_UsedHints grows only from first-pass picks, so it tracks how far each category's
        // unused set has been consumed.
        if(firstTimeAfterFailBanner)
         	InfoManager.GetInstance().m_UsedHints.Add(randomHint);
		 
		InfoManager.GetInstance().m_LastTenHints.Add(randomHint);
		// Caps the history at ten by dropping the oldest entry, which is at the front of the list.
		if(InfoManager.GetInstance().m_LastTenHints.Count > 10)
		{
			InfoManager.GetInstance().m_LastTenHints.RemoveAt(0);
		}
		
        hintList.Clear();

        return randomHint;
    }

    /// <summary>
    /// Appends without clearing and without checking for duplicates; callers rely on this to build
    /// combined, weighted lists.
    /// </summary>
    private void GetPossibleHints(List<StringConst.STR_KEY> _hintList, hintState _state)
    {
        switch(_state)
        {
            case hintState.THREE_STARS:
            {
                _hintList.Add(StringConst.STR_KEY.HINT_THREE_STARS_3);
                _hintList.Add(StringConst.STR_KEY.HINT_THREE_STARS_4);

                _hintList.Add(StringConst.STR_KEY.HINT_RANDOM_12_FREE);
                _hintList.Add(StringConst.STR_KEY.HINT_RANDOM_13_FREE);
                _hintList.Add(StringConst.STR_KEY.HINT_RANDOM_14_FREE);
                _hintList.Add(StringConst.STR_KEY.HINT_RANDOM_15_FREE);
                _hintList.Add(StringConst.STR_KEY.HINT_RANDOM_16_FREE);
            }
            break;

			// This category has a single hint, so after its first use the draw leans almost
			// entirely on the RANDOM pool plus that one hint twice.
			case hintState.THREE_STARS_NO_HISCORE:
			{
				_hintList.Add(StringConst.STR_KEY.HINT_GOING_TO_BETTER_HS);
			}
			break;

            case hintState.NOT_SAFE_BALLS:
            {
                _hintList.Add(StringConst.STR_KEY.HINT_TWO_STARS_1);
                _hintList.Add(StringConst.STR_KEY.HINT_TWO_STARS_2_S);
                _hintList.Add(StringConst.STR_KEY.HINT_TWO_STARS_3_S);
                _hintList.Add(StringConst.STR_KEY.HINT_TWO_STARS_4_S);
            }
            break;
            
            case hintState.NOT_ALL_KUBES:
            {
                _hintList.Add(StringConst.STR_KEY.HINT_TWO_STARS_1);
                _hintList.Add(StringConst.STR_KEY.HINT_TWO_STARS_5_B);
                _hintList.Add(StringConst.STR_KEY.HINT_TWO_STARS_6_B);
                _hintList.Add(StringConst.STR_KEY.HINT_TWO_STARS_7_B);
            }
            break;
            
            case hintState.TWO_STARS:
            {
                _hintList.Add(StringConst.STR_KEY.HINT_TWO_STARS_1);
            }
            break;

            case hintState.ONE_STAR:
            {
                _hintList.Add(StringConst.STR_KEY.HINT_ONESTARS_1);
                _hintList.Add(StringConst.STR_KEY.HINT_ONESTARS_2);
                _hintList.Add(StringConst.STR_KEY.HINT_ONESTARS_3);
                _hintList.Add(StringConst.STR_KEY.HINT_ONESTARS_4);
            }
            break;

            case hintState.ZERO_STARS:
            {
                _hintList.Add(StringConst.STR_KEY.HINT_ONESTARS_3);
                _hintList.Add(StringConst.STR_KEY.HINT_ONESTARS_4);
                _hintList.Add(StringConst.STR_KEY.HINT_RANDOM_6);
                _hintList.Add(StringConst.STR_KEY.HINT_RANDOM_7);
                _hintList.Add(StringConst.STR_KEY.HINT_RANDOM_9);
            }
            break;

            case hintState.RANDOM:
            {
                _hintList.Add(StringConst.STR_KEY.HINT_RANDOM_1);
                _hintList.Add(StringConst.STR_KEY.HINT_RANDOM_2);
                _hintList.Add(StringConst.STR_KEY.HINT_RANDOM_3);
                _hintList.Add(StringConst.STR_KEY.HINT_RANDOM_4);
                _hintList.Add(StringConst.STR_KEY.HINT_RANDOM_5);
                _hintList.Add(StringConst.STR_KEY.HINT_RANDOM_6);
                _hintList.Add(StringConst.STR_KEY.HINT_RANDOM_7);
                _hintList.Add(StringConst.STR_KEY.HINT_RANDOM_8);
                _hintList.Add(StringConst.STR_KEY.HINT_RANDOM_9);
                _hintList.Add(StringConst.STR_KEY.HINT_RANDOM_10);
                _hintList.Add(StringConst.STR_KEY.HINT_RANDOM_11);
            }
            break;
        }
    }

    /// <summary>
    /// Walks backward so that RemoveAt does not shift entries that have not been checked yet. Every
    /// copy of a used key is removed, not only the first.
    /// </summary>
    private void RemoveUsed(List<StringConst.STR_KEY> _hintList)
    {
        for(int j = _hintList.Count - 1; j >= 0; --j) 
        {
            StringConst.STR_KEY key = _hintList[j];

            bool shouldRemove = false;
            // The inner loop does not stop at the first match; the OR only marks the entry once
            // any matching key is found.
            for(int i = 0; i < InfoManager.GetInstance().m_UsedHints.Count; ++i)
            {
                shouldRemove |= InfoManager.GetInstance().m_UsedHints[i] == key;
            }

            if(shouldRemove)
            {
                _hintList.RemoveAt(j);
            }
        }
    }

    /// <summary>
    /// Same backward removal as RemoveUsed, but it checks against the ten most recent hints instead
    /// of the permanently used set.
    /// </summary>
    private void RemoveLastTenUsed(List<StringConst.STR_KEY> _hintList)
    {
        for(int j = _hintList.Count - 1; j >= 0; --j) 
        {
            StringConst.STR_KEY key = _hintList[j];

            bool shouldRemove = false;
            for(int i = 0; i < InfoManager.GetInstance().m_LastTenHints.Count; ++i)
            {
                shouldRemove |= InfoManager.GetInstance().m_LastTenHints[i] == key;
            }

            if(shouldRemove)
            {
                _hintList.RemoveAt(j);
            }
        }
    }

    /// <summary>
    /// Removes every occurrence of the key, walking backward so indexes stay valid.
    /// </summary>
    private void RemoveHint(StringConst.STR_KEY _hint, List<StringConst.STR_KEY> _hintList)
    {
        for(int i = _hintList.Count - 1; i >= 0; --i) 
        {
            if(_hintList[i] == _hint)
            {
                _hintList.RemoveAt(i);
            }
        }
    }

	#endregion
	

    public void SkipAnimations() {

    }

    #region "ACHIEVMENTS"

    /// <summary>
    /// Builds one popup: it loads the prefab, stacks it above earlier popups, and fills its info
    /// container with caption, "unlocked" text and two icons. It then appends the popup to the list
    /// and stamps the show time that CheckForNextAchPopup waits on.
    /// </summary>
    private void ShowAchievement(Achievments.bigEvent _event)
    {
        GameObject roadShowContainerGroup = (GameObject) Instantiate(Resources.Load("Prefabs/Game_Logic/GUI/_GUI_REWARD/gui_achievementresult", typeof(GameObject)));
        roadShowContainerGroup.animation["gui_captionsshow"].speed = 0.8f;

        // Anchors the popup at the right screen edge, 61.5% of the screen height up.
        Vector3 pos = InfoManager.GetInstance().GetOrthoCam().ScreenToWorldPoint(new Vector3(InfoManager.GetInstance().GetScreenWidth(), InfoManager.GetInstance().GetScreenHeight() * 0.615f, 0.0f));

        pos.z = -0.1f;

        if(m_IsItFirstAchSound == true)
        {
            SfxManager.GetInstance().Play(SfxManager.Sounds.TS_Achievement_1a, 1.0f, 0.8f);
            m_IsItFirstAchSound = false;
        }


        // Take the group

        // Get the container object of the "info" box hence this is the one really needed to track the size of so we know what the delta-height is
        GameObject container = roadShowContainerGroup.transform.GetChild(1).gameObject;

        Bounds containerBounds = container.renderer.bounds;
        // The container's full size divided by 8. All child offsets below are fractions of this
        // unit.
        Vector3 containerChildScale = containerBounds.extents * 2.0f / 8.0f; // hence the child object (the text field is 1/8 of the boundary) scale is 1/8

        // About 0.99 of the container's height; for example, a container 2 tall gives 0.25 × 7.9 =
        // 1.975 between popups.
        m_AchPopupDeltaHeight = containerChildScale.y * 7.9f;

        // Take the pivot point through the offset index and take the delta height 
        float centerY = pos.y + m_AchPopupDeltaHeight * m_AchievmentCounter;
        float pivotY  = m_AchYPivot + m_AchPopupDeltaHeight * m_AchievmentCounter;

        // Takes the lower of the screen-based slot and the pivot-based slot. Before any shift the
        // pivot is huge, so popup n sits n slots above the anchor; after shifting starts, new
        // popups stack from the lowest popup's current Y.
        pos.y = ( centerY < pivotY) ? centerY : pivotY;

        // Actual setting
        roadShowContainerGroup.transform.position = pos;

        ////========================== CAPTION ==========================
        string achieveText = InfoManager.GetInstance().GetAchievmentsManager().GetCaption(_event);
        GameObject achievement = TextManager.GetInstance().GetWord(achieveText, 
                                                                    TextManager.TextSkin.F_Normal,
                                                                    TextManager.Align.ACenter);
        

        achievement.transform.parent = container.transform;

        pos.x = containerChildScale.x * 0.4f;
        pos.y = containerChildScale.y * 0.45f;
        pos.z = 0.05f;

        // Captions with more than 13 children are shrunk and wrapped to the container's
        // half-width. Wrapping to more than one row moves the caption up from 0.45 to 0.55 of the
        // unit.
        if(achievement.transform.childCount > 13)
        {
            achievement.transform.localScale = Vector3.one * 0.16f;
            TextManager.GetInstance().Wrapper(achievement, container.renderer.bounds.extents.x, TextManager.Align.ACenter, 1.1f);

            if(achievement.GetComponent<Boundary>().GetTextData().m_Rows > 1)
            {
                pos.y = containerChildScale.y * 0.55f;
            }
        }
        else
        {
            achievement.transform.localScale = Vector3.one * 0.19f;
        }

        achievement.transform.localPosition = pos;    
        
        ////========================== UNLOCKED ==========================
        GameObject unlocked = TextManager.GetInstance().GetWord(TextsFile.GetText(StringConst.STR_KEY.UNLOCKED_ACHIEVEMENT),
                                                                TextManager.TextSkin.F_White,
                                                                TextManager.Align.ACenter);
        unlocked.transform.parent = container.transform;

        pos.x = containerChildScale.x * 0.4f;
        pos.y = containerChildScale.y * 0.8f;
        pos.z = 0.05f;

        // Longer "unlocked" text (more than 12 children) gets a slightly smaller scale.
        if(unlocked.transform.childCount > 12)
        {
            unlocked.transform.localScale = Vector3.one * 0.15f;
        }
        else
        {
            unlocked.transform.localScale = Vector3.one * 0.17f;
        }
        unlocked.transform.localPosition = pos;
        ////========================== DISABLED ICON ==========================

        GameObject locked = InfoManager.GetInstance().GetAchievmentsManager().GetIcon(_event, true);
        locked.transform.parent = container.transform;
        locked.transform.localScale = Vector3.one * 0.62f;

        pos.x = containerChildScale.x * 0.86f;
        pos.y = containerChildScale.y * 0.52f;
        pos.z = -0.01f;

        locked.transform.localPosition = pos;
        locked.transform.rotation = Quaternion.identity;

        ////========================== REAL ICON ============================

        GameObject real = InfoManager.GetInstance().GetAchievmentsManager().GetIcon(_event, false);
        real.transform.parent = container.transform;
        real.transform.localScale = Vector3.one * 0.6f;

        pos.x = containerChildScale.x * 0.86f;
        pos.y = containerChildScale.y * 0.52f;
        pos.z = 0.01f;

        real.transform.localPosition = pos;
        real.transform.rotation = Quaternion.identity;
        //===================================================================

        if(m_AchiementPopupList == null)
        {
            m_AchiementPopupList = new List<GameObject>();
            m_AchievementPopupShiftTime= Time.time + 4.2f;
            m_AchPopupTargetY       = float.MaxValue;
        }

        // Width over height; narrower screens get a fixed popup scale. For example, 1024×768 gives
        // 1.33 and is rescaled, while 1136×640 gives 1.78 and is left alone.
        float screenRatioFix = InfoManager.GetInstance().GetScreenWidth() / InfoManager.GetInstance().GetScreenHeight();

        if(screenRatioFix < 1.35f)
        {
            roadShowContainerGroup.transform.localScale = new Vector3(7.5f,8,8);
        }

        m_AchiementPopupList.Add(roadShowContainerGroup);
        m_AchievementShowTime = Time.time;

        // Raises the slot index for the next popup; only Init resets it.
        ++m_AchievmentCounter;
    }

    /// <summary>
    /// Spaces popups at least 0.8 seconds apart. When the achievements manager returns LAST_EVENT,
    /// the show time becomes -1 and polling stops.
    /// </summary>
    public void CheckForNextAchPopup()
    {
        if(m_AchievementShowTime + 0.8f < Time.time)
        {
            Achievments.bigEvent ev = InfoManager.GetInstance().GetAchievmentsManager().GetNextPopup();
            if(ev != Achievments.bigEvent.LAST_EVENT)
            {
                ShowAchievement(ev);
            }
            else
            {
                m_AchievementShowTime = -1.0f;
            }
        }
    }



    /// <summary>
    /// Starting 4.2 seconds after the first popup, and then every 1.3 seconds, the whole stack
    /// moves down one slot. Each call moves it by a tenth of a slot, so a shift takes about ten
    /// calls. The calls before the next shift is scheduled do nothing, because the pivot has
    /// reached the target.
    /// </summary>
    private void UpdateShiftAchPopup()
    {
        // Zero means no popup has been shown yet, and the list would still be null.
        if(m_AchievementPopupShiftTime <= 0.0f)
            return;

        if(m_AchievementPopupShiftTime < Time.time)
        {
            m_AchievementPopupShiftTime  = Time.time + 1.3f;
            // The new pivot is the lowest popup's current Y, and the target is one slot below it.
            m_AchYPivot               = m_AchiementPopupList[0].transform.position.y;
            m_AchPopupTargetY         = m_AchYPivot - m_AchPopupDeltaHeight;
        }

        if(m_AchYPivot > m_AchPopupTargetY)
        {
            // Just simple shift, so there wont be any delayed animations
            for(int g = 0; g < m_AchiementPopupList.Count; g++)
            {
                Vector3 pos = m_AchiementPopupList[g].transform.position;
                pos.y      -= m_AchPopupDeltaHeight * 0.1f;
                m_AchiementPopupList[g].transform.position = pos;
            }

            // Snap all the items to grid
            Vector3 topPos = m_AchiementPopupList[0].transform.position;
            // Once the lowest popup overshoots the target, every popup is snapped to exact slots.
            // Subtracting the negated height adds one slot per popup, rebuilding the upward stack
            // from the target.
            if(topPos.y < m_AchPopupTargetY)
            {
                float newPosY = m_AchPopupTargetY;

                for(int g = 0; g < m_AchiementPopupList.Count; g++)
                {
                    Vector3 pos             = m_AchiementPopupList[g].transform.position;
                    pos.y                   = newPosY;
                    m_AchiementPopupList[g].transform.position = pos;

                    newPosY -= -m_AchPopupDeltaHeight;
                }
            }
            // The pivot is updated from the moved list, so the loop stops once it reaches or
            // passes the target.
            m_AchYPivot = m_AchiementPopupList[0].transform.position.y;
        }
    }
    #endregion

    /// <summary>
    /// Accumulates, so several score sources can add to the same target before the count-up starts.
    /// </summary>
    public void AddTargetScore(int _score) {
        m_TargetScore += _score;
    }

    /// <summary>
    /// One count-up step per call: it advances the displayed score by 5% of the current star band,
    /// and it rebuilds the score text on the shield. It also reveals the next star once InfoManager
    /// says enough has been earned and scales the progress bar. It returns true once the count has
    /// reached m_TargetScore.
    /// </summary>
    public bool UpdateRewardScore(Transform _shield, int _maxScore) {
        bool sumReached = false;
        GameObject.Destroy(m_ScoreText);

        int sumOfAliens = AlienManager.GetInstance().GetSumOfAliens();
        // Band limits depend on the alien count. With 4 aliens the first limit is 2000, the second
        // is 2000 + 10000 = 12000, and a _maxScore of 20000 gives a 19800 cap.
        float twoThirdLimiter = sumOfAliens * 500;
        float oneThirdLimiter = sumOfAliens * 500 + 5000 + 5000;

        float maxScore = _maxScore * 0.99f;

        float normalizedScore = 0.0f;
        // Each band fills one third of the bar. Using the numbers above: with 0 stars, steps are
        // 100 and 2000 fills 1/3. With 1 star, steps are 500 and 12000 reaches 2/3. With 2 stars,
        // steps are 390 and 19800 fills the bar.
        switch(m_RewardStars) {
            case 0:
                m_CurrentScore += twoThirdLimiter * 0.05f;
                normalizedScore = m_CurrentScore / (twoThirdLimiter * 3.0f);
                break;
            case 1:
                m_CurrentScore += (oneThirdLimiter - twoThirdLimiter) * 0.05f;
                normalizedScore = (1.0f / 3.0f) + (m_CurrentScore - twoThirdLimiter) / ((oneThirdLimiter - twoThirdLimiter) * 3.0f);
                break;
            case 2:
                m_CurrentScore += (maxScore - oneThirdLimiter)  * 0.05f;
                normalizedScore = (2.0f / 3.0f) + (m_CurrentScore - oneThirdLimiter) / ((maxScore - oneThirdLimiter) * 3.0f);
                break;
            case 3:
                m_CurrentScore += (maxScore - oneThirdLimiter)  * 0.05f;
                normalizedScore = 1.0f;
                break;
        }

        // Clamped to the target so the final number shown is exact. The bar fraction was already
        // computed from the unclamped value.
        if(m_CurrentScore >= m_TargetScore) {
            m_CurrentScore = m_TargetScore;
            sumReached = true;
        }

        m_ScoreText = TextManager.GetInstance().GetNumber((int)m_CurrentScore,
                                                          TextManager.TextSkin.F_Large,
                                                          5);

        m_ScoreText.transform.parent = _shield;
        m_ScoreText.transform.localPosition = new Vector3(0.1f, 0.14f, 0.01f);
        m_ScoreText.transform.localScale = Vector3.one * 0.065f;

        // Stars animation
        if(InfoManager.GetInstance().GetEarnedStars((int)m_CurrentScore, _maxScore, sumOfAliens) > m_RewardStars) {
            m_RewardStars++;
            switch(m_RewardStars) {
                case 0:
                    m_CurrentScore += twoThirdLimiter * 0.05f;
                    break;
                case 1:
                    InfoManager.GetInstance().SetVisibility(_shield.FindChild("Star_A").transform, true);
                    GUI_Effects.AddPoingEfect(_shield.FindChild("Star_A").transform, 0.73f, 1.0f);
                    m_CurrentScore += (oneThirdLimiter - twoThirdLimiter) * 0.05f;
                    break;
                case 2:
                    InfoManager.GetInstance().SetVisibility(_shield.FindChild("Star_B").transform, true);
                    GUI_Effects.AddPoingEfect(_shield.FindChild("Star_B").transform, 0.73f, 1.0f);
                    m_CurrentScore += (maxScore - oneThirdLimiter)  * 0.05f;
                    break;
                case 3:
                    InfoManager.GetInstance().SetVisibility(_shield.FindChild("Star_C").transform, true);
                    GUI_Effects.AddPoingEfect(_shield.FindChild("Star_C").transform, 0.73f, 1.0f);
                    m_CurrentScore += (maxScore - oneThirdLimiter)  * 0.05f;
                    break;
            }
            // The second argument rises by about 0.119 per star: 1.06, then 1.18, then 1.30 for
            // stars one to three.
            SfxManager.GetInstance().Play(SfxManager.Sounds.TS_StarRewards_1a, 0.9403115f + m_RewardStars * 0.0596885f * 2.0f, 0.8f);
        }

        Vector3 scale = new Vector3(normalizedScore, 1.0f, 1.0f);
        // Only the X scale changes, so the bar fills horizontally from 0 to 1.
        _shield.FindChild("bar").transform.FindChild("progressbar").transform.localScale = scale;

        return sumReached;
    }

    /// <summary>
    /// Deactivates everything this component spawned that can still be found. The reward animation
    /// is looked up by the name given in StartBuzz; GameObject.Find only returns active objects, so
    /// an already hidden animation is skipped.
    /// </summary>
    public void HideElements() {
        if(m_alienHintBuble) {
            GUI_Effects.ActiveTransform(m_alienHintBuble.transform, false);
        }

        if(m_AchiementPopupList != null) {
            for(int i = 0; i < m_AchiementPopupList.Count; ++i) {
                GUI_Effects.ActiveTransform(m_AchiementPopupList[i].transform, false);
            }
        }

        if(GameObject.Find("gui_rewardanim") != null) {
            GUI_Effects.ActiveTransform(GameObject.Find("gui_rewardanim").transform, false);
        }
    }
    #endregion
}
