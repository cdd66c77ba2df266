/*
 * Holds the game's level table, player progress, options and a few global services in one
 * component that GetInstance creates on demand and Init keeps alive across scene loads. Init fills
 * the table through LoadScoreTable, where each AddScore is followed by an AddBalls, and then
 * restores progress from PlayerPrefs in Load. After a level, SetTopStarScore works out the stars,
 * records the high score, unlocks the next level, may unlock an episode and calls Save, which
 * packs each level into one integer. Options live as bit fields in a single int and are passed on
 * to the sound and text managers. Update retries failed banners, spawns fireworks and re-lays the
 * GUI when the screen size changes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using static StringConst;

public class InfoManager : MonoBehaviour
{
    public enum ButtonType
    {
        MenuOptions = 0,
        OptionsSFXON = 1,
        OptionsSFXOFF = 2,
        OptionsMusicON = 3,
        OptionsMusicOFF = 4,
        OptionsReset = 5,
        OptionsUnlock = 6,
        OptionsLanguageEnglish = 7,
        OptionsLanguageDeutsch = 8,
        OptionsLanguageEspanol = 9,
        OptionsLanguageFrancais = 10,
        OptionsLanguageItaliano = 11,
        OptionsLanguageDutch = 12,
        OptionsLanguageRusskij = 13,
        OptionsReturn = 14,
        MenuAchievements = 15,
        AchievementsReturn = 16,
        MenuEpisode = 17,
        MenuSplashButton = 18,
        EpisodeLevel = 19,
        EpisodeReturn = 20,
        CreditsAndPrivacy = 21,
        CreditsAndPrivacyReturn = 22,
        MenuMoreCytera = 23,
        InGameRetry = 24,
        TutorialDismiss = 25,
        InGameMenu = 26,
        AfterGameMenu = 27,
        AfterGameRetry = 28,
        AfterGameNextStage = 29,
        AfterGameSkipStage = 30,
        TermsOfUse = 31,
        PrivacyPolicies = 32,
        Episode1Locked = 33,
        Episode2Locked = 34,
        Episode3Locked = 35,
        Episode4Locked = 36,
        EpisodeCommingSoon = 37,
        CyteraVisitUs = 38,
        CyteraCustomerSupport = 39,
        BuyFullVersion = 40,
        AdvBanner = 41,
        MoreLevelsReturn = 42,
        MoreLevelsScreen = 43,
    }

    /// <summary>
    /// Each value is the bit offset of its field inside m_Options, not a running index, so MUSIC
    /// uses bit 0, SOUNDS bit 1 and LANGUAGE bits 2 to 5.
    /// </summary>
    public enum OptionsMenu
    {
    
        MUSIC           = 0, //1 bit
        SOUNDS          = 1, //1 bit
        LANGUAGE        = 2  //4 bits
    }

    public enum BallType
    {
        TYPE_Invalid    = 0,
        TYPE_Normal     = 1,
        TYPE_BombBall   = 2,
        TYPE_MultiBall  = 3,
        TYPE_BombCluster= 4,
        TYPE_AutoBall   = 5,
        TYPE_Laser      = 6,
        TYPE_ImpactBall = 7,
        TYPE_PufferBall = 8,
    }

    /// <summary>
    /// INVALID doubles as the idle state: while m_FireworkType holds it, Update spawns no
    /// fireworks.
    /// </summary>
    public enum FireworksType
    {
        REWARD = 0,
        EPISODE_FINISHED,
        INVALID,
    }

    /// <summary>
    /// Per-level record. It is a struct, so every change must be read from m_ScoreList, edited as a
    /// local copy and written back under the same key, or the change is lost.
    /// </summary>
    private struct ScoreT
    {
        public int m_3StarsBalls;
        public int m_TopStarScore;
        public int m_Index;
        public bool m_IsUnlocked;
        public bool m_DeafultUnlocked;
        public int m_HighScoore;
        /// <summary>
        /// Packed value last written to or read from PlayerPrefs for this level, which lets Save
        /// skip levels whose packed value has not changed.
        /// </summary>
        public int m_SavedValue;
        public List<BallType> m_Balls;

        /// <summary>
        /// Fills the ball list with oneCube normal balls; an AddBalls call straight after AddScore
        /// replaces that list with the real sequence. The default-unlock flag is stored twice so
        /// that Reset can bring m_IsUnlocked back to it.
        /// </summary>
        public ScoreT(int triCubes, int oneCube, bool unlockDeafult = false)
        {
            m_3StarsBalls = triCubes;
            m_TopStarScore = 0;
            m_Index = 0;
            m_IsUnlocked = unlockDeafult;
            m_DeafultUnlocked = unlockDeafult;
            m_HighScoore = 0;
            m_Balls = new List<BallType>();
            for (int i = 0; i < oneCube; i++)
            {
                m_Balls.Add(BallType.TYPE_Normal);
            }
            m_SavedValue = 0;
        }
    }

    /// <summary>
    /// Indexed by (int)ButtonType in ButtonPressed, so the entries must stay in the same order as
    /// the enum and be just as many (44, for values 0 to 43).
    /// </summary>
    private string[] m_ButtonTypeCaption = {
		"Menu Options",
		"Options SFX ON",
		"Options SFX OFF",
		"Options Music ON",
		"Options Music OFF",
		"Options Reset",
		"Options Unlock",
		"Options Language English",
		"Options Language German",
		"Options Language Spanish",
		"Options Language French",
		"Options Language Italian",
		"Options Language Nederlands",
		"Options Language Russian",
		"Options Return",
		"Menu Achievements",
		"Achievements Return",
		"Menu Episode",
		"Menu Splash Button",
		"Episode Level",
		"Episode Return",
		"Credits and Privacy",
		"Credits and Privacy Return",
		"Menu More Cytera",
		"In Game Retry",
		"Tutorial Dismiss",
		"In Game Menu",
		"After Game Menu",
		"After Game Retry",
		"After Game Next Stage",
		"After Game Skip Stage",
		"Terms of Use",
		"Privacy Policies"
		,"Episode 1 Locked",
        "Episode 2 Locked",
        "Episode 3 Locked",
        "Episode 4 Locked",
        "Episode Comming Soon",
        "Cytera Visit Us link",
        "Cytera Customer Support link",
        "Button Buy Full Version",
        "Banner Advertistment",
        "Button More Levels Return",
        "More Levels Screen"
	 };
	
    public const string APP_VERSION = "1.0.0";
    /// <summary>
    /// Written with every save; when Load finds a different stored number, it ignores the saved
    /// progress and falls back to defaults.
    /// </summary>
    public const int RMS_VERSION = 30;
    private const int BALL_ADD_TIME_DELAY = 120;
    private const string UNDER_CONSTR = "UNDER\nCONSTR.";
    /// <summary>
    /// Bumped by SetTopStarScore, Reset and UnlockAll before they call Save, because Save compares
    /// it with m_LastSavedExp to decide whether the per-level data must be written at all.
    /// </summary>
    private float m_PlayerExp;
	/// <summary>
	/// Bit-packed options, read and written through GetOptionValue and SetOption and saved under
	/// "opts".
	/// </summary>
	private int m_Options;
    /// <summary>
    /// Next index that AddScore hands out, so level indices run 0, 1, 2 and so on in table order.
    /// </summary>
    private int m_ScoreIndex;

    /// <summary>
    /// Bit mask of unlocked episodes, where bit n stands for episode id n; the default value 1
    /// means only episode id 0 is open.
    /// </summary>
    private int m_UnlockedEpisode;

    /// <summary>
    /// Name of the level most recently added by AddScore; AddBalls writes its ball list onto this
    /// entry.
    /// </summary>
    private string m_lastAddName;

    //singleton
    private static InfoManager m_Singleton;
    private static GameObject m_GameObject;

    public static int m_GoToEpisodeSelect = -1;

    public bool FISH_HEROES = true;
    public int BALLS_REFILL_MAX = 20;
    public int BALLS_TRADE_DEAFULT = 10;
    public int COINS_TO_BALL_DEAFULT = 100;
    public int COINS_TRADE_DEAFULT = 500;
    public int EPISODE2_UNLOCK_PRICE = 250;

    public int m_LastScoredLevel { get; private set; }
    public int m_CurrentEpisode { get; private set; }

    public bool m_IsThisLevelRestarted { get; private set; }
    public bool m_IsPreviousLevelRestarted { get; private set; }
    public bool m_IsPreviousLevelLost { get; private set; }

    // evaluation of after-game screen
    public List<StringConst.STR_KEY> m_UsedHints;
    public List<StringConst.STR_KEY> m_LastTenHints;
    public List<bool> m_UsedAllFromCategorie;

    private int        m_PreviousLevelIndex = -1;

    public float       m_LevelInitTimeStamp { get; private set; }

	/// <summary>
	/// Two views of one table: m_ScoreList maps a level name to its record, and m_HashList maps the
	/// level index back to the name. AddScore keeps them in step.
	/// </summary>
	private Dictionary<string, ScoreT> m_ScoreList;
    private Dictionary<int, string> m_HashList;

    private Achievments m_Achievements;

    public bool m_SplashScreenHasCome { get; private set; }

    public bool         m_Initialized;

    private bool        m_AdVisible;

    public void SplashScreenHasCome()
    {
        m_SplashScreenHasCome = true;
    }

    public float GetScreenWidth()
    {
        return Screen.width;
    }
    public float GetScreenHeight()
    {
        return Screen.height;
    }
    /// <summary>
    /// Width divided by height, so a 1920 by 1080 screen gives about 1.78.
    /// </summary>
    public float GetScreenAspectRatio()
    {
        return GetScreenWidth() / GetScreenHeight();
    }

    /// <summary>
    /// Defines the levels in play order. Each AddScore gives the next index, and the AddBalls after
    /// it sets that level's ball sequence; the number of balls passed should match the ScoreT's
    /// second argument.
    /// </summary>
    void LoadScoreTable()
    {
        m_ScoreIndex = 0;

        // Only this first level is built with the default-unlock flag set, so a fresh or reset
        // save starts with just this level open.
        AddScore("level_1_throwtutorial", new ScoreT(3, 5, true));
	    AddBalls(BallType.TYPE_Normal, BallType.TYPE_Normal, BallType.TYPE_Normal, BallType.TYPE_Normal, BallType.TYPE_Normal);

	    AddScore("level_2_rotmill", new ScoreT(2, 4));
	    AddBalls(BallType.TYPE_Normal, BallType.TYPE_Normal, BallType.TYPE_Normal, BallType.TYPE_Normal);

	    AddScore("level_3_runtutorial", new ScoreT(1, 3));
	    AddBalls(BallType.TYPE_Normal, BallType.TYPE_Normal, BallType.TYPE_Normal);

	    AddScore("level_4_towertotower", new ScoreT(1, 3));
	    AddBalls(BallType.TYPE_Normal, BallType.TYPE_Normal, BallType.TYPE_Normal);

	    AddScore("level_5_bombtutorial", new ScoreT(1, 3));
	    AddBalls(BallType.TYPE_Normal, BallType.TYPE_Normal, BallType.TYPE_Normal);

	    AddScore("level_6_bombramp", new ScoreT(1, 3));
	    AddBalls(BallType.TYPE_Normal, BallType.TYPE_Normal, BallType.TYPE_Normal);

	    AddScore("level_7_glassbombdelivery", new ScoreT(1, 3));
	    AddBalls(BallType.TYPE_Normal, BallType.TYPE_Normal, BallType.TYPE_Normal);

	    AddScore("level_8_glassbomb", new ScoreT(1, 3));
	    AddBalls(BallType.TYPE_Normal, BallType.TYPE_Normal, BallType.TYPE_Normal);

	    AddScore("level_9_impacttutorial", new ScoreT(2, 4));
	    AddBalls(BallType.TYPE_ImpactBall, BallType.TYPE_ImpactBall, BallType.TYPE_ImpactBall, BallType.TYPE_ImpactBall);

	    AddScore("level_10_perfectangle", new ScoreT(1, 3));
	    AddBalls(BallType.TYPE_ImpactBall, BallType.TYPE_ImpactBall, BallType.TYPE_ImpactBall);

	    AddScore("level_11_star", new ScoreT(2, 4));
	    AddBalls(BallType.TYPE_Normal, BallType.TYPE_Normal, BallType.TYPE_Normal, BallType.TYPE_Normal);
	
	    AddScore("level_12_splittowerwestern", new ScoreT(1, 3));
        AddBalls(BallType.TYPE_ImpactBall, BallType.TYPE_ImpactBall, BallType.TYPE_ImpactBall);

	    AddScore("level_13_hill", new ScoreT(1, 3));
	    AddBalls(BallType.TYPE_Normal, BallType.TYPE_Normal, BallType.TYPE_Normal);

	    AddScore("level_14_trainpath", new ScoreT(2,4));
        AddBalls(BallType.TYPE_ImpactBall, BallType.TYPE_Normal, BallType.TYPE_ImpactBall, BallType.TYPE_Normal);

	    AddScore("level_15_cyrcletrain", new ScoreT(2, 4));
	    AddBalls(BallType.TYPE_Normal, BallType.TYPE_Normal, BallType.TYPE_Normal, BallType.TYPE_Normal);
    }

	/// <summary>
	/// With no root, returns the first top-level object with a matching name. With a root, searches
	/// its descendants depth-first, testing each child before its subtree. Returns null when
	/// nothing matches.
	/// </summary>
	public Transform GetRootTransform(string name, Transform root = null)
    {
        if (root == null)
        {
            foreach (GameObject rootObject in GameObject.FindObjectsOfType(typeof(GameObject)))
            {
                if (rootObject.transform.parent == null && rootObject.name == name)
                {
                    return rootObject.transform;
                }
            }
        }
        else
        {
            Transform go = null;
            for (int i = 0; i < root.childCount; i++)
            {
                if (root.GetChild(i).name == name)
                {
                    return  root.GetChild(i);
                }
                go = GetRootTransform(name, root.GetChild(i));
                if (go != null)
                {
                    return go;
                }
            }
        }
	
	    return null;
    }

    public void SetCurrentEpisode(int no)
    {
        m_CurrentEpisode = no;

    }

	/// <summary>
	/// Walks the whole hierarchy, children before parent, so every descendant ends up on the given
	/// layer.
	/// </summary>
	public void SetLayer(Transform what, int layer)
    {
        for (int i = 0; i < what.childCount; i++)
        {
		    SetLayer(what.GetChild(i), layer);
        }

        what.gameObject.layer = layer;
    }

	/// <summary>
	/// Switches the object and all its descendants on or off through the legacy active flag. A null
	/// transform is ignored.
	/// </summary>
	public void SetVisibility(Transform what, bool state) 
    {
        if (what == null) return;

        for ( int i = 0; i < what.childCount; i++)
        {
		    SetVisibility(what.GetChild(i), state);
        }
	
	    what.gameObject.active = state;
    }

    /// <summary>
    /// Sets the "_TintColor" shader property on every renderer in the hierarchy. Reading
    /// renderer.material gives each renderer its own material instance, so other objects that share
    /// the material are left unchanged.
    /// </summary>
    public void SetTintColor(Transform what, Vector4 color)
    {
        if (what == null) return;

        for (int i = 0; i < what.childCount; i++)
        {
            SetTintColor(what.GetChild(i), color);
        }

        if (what.renderer != null)
            what.renderer.material.SetColor("_TintColor", color);
    }

    //Prida scenu do Hashu
    private void AddScore(string name)
    {
    }
    /// <summary>
    /// Registers one level. A duplicate name is logged and dropped without using up an index, so
    /// the indices stay contiguous from 0; GetLevelName, QickCountAllStar, Save and Load depend on
    /// that when they walk 0 to Count-1.
    /// </summary>
    private void AddScore(string _name, ScoreT _score)
    {
       
        if (m_ScoreList.ContainsKey(_name))
        {
            Debug.Log("Level["+_name+"] already exist! Can not duplicate!)");
            return;
        }

        _score.m_Index = m_ScoreIndex;
        m_ScoreList[_name] = _score;
        m_HashList[m_ScoreIndex] = _name;
        m_lastAddName = _name;
        m_ScoreIndex++;
    }

    /// <summary>
    /// Replaces the ball list of the level added last with a new list built from the arguments. It
    /// does nothing if no level has been added yet.
    /// </summary>
    private void AddBalls(params BallType[] balls)
    {
        if (m_lastAddName != null && m_ScoreList.ContainsKey(m_lastAddName))
        {
            List<BallType> arr = new List<BallType>();
            int i = 0;
            for (; i < balls.Length; i++)
            {
                arr.Add(balls[i]);   
            }

            // Read, change and write back, because ScoreT is a value type.
            ScoreT last = m_ScoreList[m_lastAddName];
            last.m_Balls = arr;
            m_ScoreList[m_lastAddName] = last;
        }
    }

    public bool WouldLevelImplode()
    {
        return true;
    }

    public void SetPreviousLevelIndex(int index)
    {
        m_PreviousLevelIndex = index;
    }
    public int  GetPreviousLevelIndex()
    {
        return m_PreviousLevelIndex;
    }

    public string GetLevelCaption(int index)
    {
        if (m_HashList == null) Init();

       // Caption text keys are laid out consecutively from LEVELN_FREE_NAME_0, one per level index,
       // in the same order as LoadScoreTable.
       return TextsFile.GetText(STR_KEY.LEVELN_FREE_NAME_0 + index);
    }

    /// <summary>
    /// Calls Init lazily if the table has not been built yet. An unknown name returns -1, which
    /// ButtonPressed also logs for scenes that are not levels.
    /// </summary>
    public int GetLevelIndex(string name)
    {
        if (m_ScoreList == null) Init();
        if (m_ScoreList.ContainsKey(name) == false) return -1;
        return m_ScoreList[name].m_Index;
    }
    /// <summary>
    /// Any index that is not in the table falls back to the name of level 0 instead of failing.
    /// </summary>
    public string GetLevelName(int index)
    {
        if (m_HashList == null) Init();
        if (m_HashList.ContainsKey(index)) return m_HashList[index];
        return m_HashList[0];
    }
    public int GetLevelsCount()
    {
        return m_HashList.Count;
    }

    //static instance getter
    public static InfoManager GetInstance()
    {
        // Creates the hosting GameObject and component on the first call. This does not build the
        // level table; that happens in Init, which several getters call lazily when the table is
        // still null.
        if (m_Singleton == null)
        {
            m_GameObject = new GameObject("#InfoManager");
            m_Singleton = m_GameObject.AddComponent<InfoManager>();
        }
        return m_Singleton;
    }

    /// <summary>
    /// Returns false for an index outside the table, and also for a level whose three-star ball
    /// count is zero, whatever its unlock flag says.
    /// </summary>
    public bool IsUnlocked(int id)
    {
        if (m_ScoreList == null) Init();
        if (m_HashList.ContainsKey(id) == false) return false;
        string levelName = GetLevelName(id);
        if (levelName == null) return false;
		ScoreT lvlScore = m_ScoreList[levelName];
        if (lvlScore.m_3StarsBalls == 0) return false;
		return m_ScoreList[levelName].m_IsUnlocked;
    }

	public bool Unlock(int id)
    {
        return Unlock(GetLevelName(id));
    }
    /// <summary>
    /// Returns true only when the level changes from locked to unlocked, so a second call for the
    /// same level returns false.
    /// </summary>
    public bool Unlock(string levelName)
    {
        if (levelName == null) return false;
        ScoreT materialScore;
        m_ScoreList.TryGetValue(levelName, out materialScore);
        if (materialScore.m_IsUnlocked) return false;
        materialScore.m_IsUnlocked = true;
        m_ScoreList[levelName] = materialScore;
        return true;

    }

	/// <summary>
	/// Best star count recorded for the level at this index; indices outside the table read level 0
	/// through GetLevelName.
	/// </summary>
	public int GetTopStarScore(int id)
    {
        if (m_ScoreList == null) Init();
        string levelName = GetLevelName(id);
        if (levelName == null) return 0;
        else return m_ScoreList[levelName].m_TopStarScore;
    }

    /**
      @brief: vrati id levelu, na ktere muzete budes skakat
     */
    public int GetHighestPlayedLevelId()
    {
        // Finds the first locked level and returns its index minus 2. For example, if levels 0 to
        // 4 are unlocked and level 5 is locked, the result is 3. If every level is unlocked, it
        // returns the level count.
        int i = 0;
        string levelName;
        for (; i < m_HashList.Count; i++)
        {
            levelName = m_HashList[i];
            if (m_ScoreList[levelName].m_IsUnlocked) continue;
            else return i - 2;
        }
        return i;
    }

    /// <summary>
    /// levelId is one-based here: the caption is read for levelId - 1. A level whose caption text
    /// equals UNDER_CONSTR shows an OK popup and cannot be loaded.
    /// </summary>
    public bool IsPossibleToLoad(int levelId)
    {
        if ( GetLevelCaption(levelId - 1) == UNDER_CONSTR)
        {
            PopupManager.GetInstance().CreateOkPopup(STR_KEY.UNDER_CONSTRUCTION,  string.Empty,0);
            return false;
        }
        return true;
    }

	public bool AddAchievementValue(Achievments.bigEvent achie, float _value, bool _overideOnlyIfMore=false)
	{
		return m_Achievements.AddPoints(achie, _value, _overideOnlyIfMore);
	}
	
	public Achievments GetAchievmentsManager()
	{
		return m_Achievements;
	}

    /// <summary>
    /// Runs only once; a later call sees m_UsedHints already set and returns. One "used all" flag
    /// is added for each hint category from THREE_STARS up to COUNT, not including COUNT.
    /// </summary>
    public void InitRandomHints()
    {
        if (m_UsedHints != null)
            return;

        m_UsedHints = new List<StringConst.STR_KEY>();
        m_LastTenHints = new List<StringConst.STR_KEY>();
        m_UsedAllFromCategorie = new List<bool>();
        for (RewardAnimation.hintState hint = RewardAnimation.hintState.THREE_STARS; hint < RewardAnimation.hintState.COUNT; ++hint)
            m_UsedAllFromCategorie.Add(false);
    }

    public void SetLevelInitTimeStamp()
    {
        m_LevelInitTimeStamp = Time.time;
    }
    private float m_HideBannerTime = -1;
    /// <summary>
    /// Logs a navigation analytics event made of the button caption and the index of the currently
    /// loaded scene in the level table, which is -1 when that scene is not a level.
    /// </summary>
    public void ButtonPressed(ButtonType which)
    {
        AnalyticsInterface.LogAnalyticsEventWithContext("navigation_action", "button_pressed,"  
                                        + m_ButtonTypeCaption[(int)which] + ",from_location,"
				                        + GetInstance().GetLevelIndex(Application.loadedLevelName) + ",to_location,,target_url,");
	}

    /// <summary>
    /// Moves the current restart flag into the previous one before storing the new value, so both
    /// the last game and the one before it are known.
    /// </summary>
    public void SetCurrentLevelRestarted(bool isRestart)
    {
        m_IsPreviousLevelRestarted = m_IsThisLevelRestarted; //pamatujeme si stav posledni hry
        m_IsThisLevelRestarted = isRestart;
    }

    public void SetCurrentLevelFailed(bool failed)
    {
        m_IsPreviousLevelLost = failed;
    }

    /// <summary>
    /// Records a finished level and returns the score treated as the maximum for it. Stars, high
    /// score, the next level's unlock flag and any episode unlock are all updated before one Save
    /// at the end.
    /// </summary>
    public int SetTopStarScore(string _levelName, int _scoore, int _aliens )
    {
		ScoreT lvlScore;
		m_ScoreList.TryGetValue(_levelName, out lvlScore);		
		// Maximum = aliens * 500 + (starting balls - three-star balls) * 2500 + 15000. For
		// level_2_rotmill (4 balls, 2 for three stars) with 4 aliens: 2000 + 5000 + 15000 = 22000.
		// A score above this becomes the new maximum.
		int maxScoreViewable = _aliens * 500;
		maxScoreViewable += (GetBallCount(_levelName,1) - lvlScore.m_3StarsBalls) * 2500; 
		maxScoreViewable += 15000;	//5* for each star requirement
		if(_scoore > maxScoreViewable)
			maxScoreViewable = _scoore;
		// Continuing the example, a score of 21780 or more (99% of 22000) gives 3 stars, 12000 or
		// more gives 2, and 2000 or more gives 1. A score that raised the maximum above therefore
		// always gets 3 stars.
		int stars = GetEarnedStars(_scoore, maxScoreViewable, _aliens);

        bool store = false;
        bool top = false;

        // Only an improvement in stars marks the level for the episode check; reaching 3 stars or
        // more also triggers the perfect-level achievement check.
        if (lvlScore.m_TopStarScore < stars)
        {
            lvlScore.m_TopStarScore = stars;
            store = true;
            if (stars >= 3) top = true;
        }

        //first time hi score of the level equals Oracle achievement
        if (lvlScore.m_HighScoore == 0 && (!m_IsThisLevelRestarted))
        {
            m_Achievements.AddPoints(Achievments.bigEvent.ORACLE, 1, false);
        }

        // OldHiScore gets the previous high score (0 when this run sets a new record) and the
        // difference between this score and it.
        if (lvlScore.m_HighScoore < _scoore)
        {
            ScoreManager.GetInstance().OldHiScore(0, _scoore - lvlScore.m_HighScoore);
            lvlScore.m_HighScoore = _scoore;
        }
        else
        {
            ScoreManager.GetInstance().OldHiScore(lvlScore.m_HighScoore, _scoore - lvlScore.m_HighScoore);
        }

        m_ScoreList[_levelName] = lvlScore;
        // Read back from the dictionary after the write, so this is the index of the level that
        // was just stored.
        m_LastScoredLevel = m_ScoreList[_levelName].m_Index;

        
        m_Achievements.CheckLevelsProgress(m_CurrentEpisode);

        // The next level in table order is unlocked whatever the star result; the last level has
        // no next one and is skipped.
        int nextLevelId = GetLevelIndex(_levelName) + 1;
        if (nextLevelId < GetLevelsCount())
            Unlock(nextLevelId);

        //try to unlock new episode
        if (store)
        {
            // The stars are counted again over all levels, and an immediate unlock (delay -1)
            // opens at most one episode per call.
            int allStars = QickCountAllStar();
            CheckIfUnlockEpisode(allStars, -1);
        }

        if (top)
            m_Achievements.CheckForPerfectOneAch(m_CurrentEpisode);

        // Makes m_PlayerExp differ from m_LastSavedExp so that Save writes the per-level data
        // rather than taking its short path.
        m_PlayerExp++;
		Save();
		return maxScoreViewable;
    }

    /// <summary>
    /// Checked from the highest tier down: 3 stars at 99% of the maximum, then 2 stars at aliens *
    /// 500 + 10000, then 1 star at aliens * 500, and otherwise 0.
    /// </summary>
    public int GetEarnedStars(int _score, int _maxScore, int _aliens)
    {
        if (_score >= _maxScore * 0.99f)
		   return 3; // in this scenario all stars are earned

        if (_score >= ((_aliens * 500) + 5000 + 5000))//each 5000 for star requirements
            return 2;

        if (_score >= _aliens * 500)
            return 1;

        return 0;
    }

    public int GetHighScore(string _levelName)
    {
        if (m_ScoreList.ContainsKey(_levelName))
            return m_ScoreList[_levelName].m_HighScoore;
        return 0;
    }

    /// <summary>
    /// Sums the best star count of each level, capping each level at 3. It walks levels by index
    /// through m_HashList, so it relies on the indices being contiguous.
    /// </summary>
    public int QickCountAllStar()
    {
        int foundCount = 0;
        {
            int indexStar;
            int i = 0;
            for (; i < m_ScoreList.Count; i++)
            {
                indexStar = m_ScoreList[m_HashList[i]].m_TopStarScore;

                foundCount += (indexStar <= 3) ? indexStar : 3; 
            }
        }
        return foundCount;
    }

    public void AddPlayerExp(float _add)
    {
        m_PlayerExp += _add;
    }

    public float m_InGameTimeScale { get; private set; }

	/// <summary>
	/// Can be called more than once. Screen orientation, statistics, time scale, screen size and
	/// the GUI camera are refreshed on every call; the level table, save data, achievements and
	/// frame settings are set up only while m_ScoreList is still null, and the opening banner
	/// request is made only on the first call.
	/// </summary>
	public void Init()
	{
        m_Orientation = Screen.orientation;
        StatisticsManager.GetInstance().Init();
        // Keeps the current time scale as the in-game value unless it is 0.1 or lower, in which
        // case 0.65 is used instead.
        if ( Time.timeScale > 0.1f)
            m_InGameTimeScale = Time.timeScale;
        else
        {
            Debug.Log(" time scale setting error at: " + Time.time);
            m_InGameTimeScale = 0.65f;
        }

        m_ScreenWidth = GetScreenWidth();
        m_ScreenHeight = GetScreenHeight();
        CrittercismAndroid.Init();

        m_IsThisLevelRestarted = false;
        m_IsPreviousLevelRestarted = false;

        // The camera tagged "GUI_Camera" becomes the orthographic camera that fireworks placement
        // and the loading screen use.
        if (GameObject.FindGameObjectWithTag("GUI_Camera"))
            NewOrthoCam(GameObject.FindGameObjectWithTag("GUI_Camera").camera);
        if (m_ScoreList == null)
        {
            m_LastScoredLevel = -1;
            m_HashList = new Dictionary<int, string>();
            m_ScoreList = new Dictionary<string, ScoreT>();
            // The table must exist before Load, because Load walks m_HashList to find which
            // PlayerPrefs keys to read.
            LoadScoreTable();
            Load();
            
			// Achievements are created after Load. When Load falls back to defaults and saves,
			// m_Achievements is still null at that point, so Save skips the achievements part.
			m_Achievements = new GameObject("#AchievementManager").AddComponent<Achievments>();
			m_Achievements.transform.parent = gameObject.transform;
			m_Achievements.Init();

            InitRandomHints();

            m_CurrentEpisode = 0;
            QualitySettings.vSyncCount = 0;
            Application.targetFrameRate = 60;
            // Keeps this object, and the achievements child under it, alive when a new scene is
            // loaded.
            DontDestroyOnLoad(gameObject);
            // Called directly so the stored screen size is compared once straight away.
            Update();
        }

        if (m_Initialized) return;
        m_Initialized = true;

        Debug.Log("Burstly_ prepring menu banner");
        BurstlyBinding.getShowBanner(BurstlyBinding.LaunchScene.MenuBanner, true);
	}

    public void SetAdVisible()
    {
        m_AdVisible = true;
    }

    public bool IsAdVisible()
    {
        return m_AdVisible;
    }

    public void HideBannerInTime(float delay)
    {
        m_HideBannerTime = Time.time + delay;
    }

    /// <summary>
    /// Sets the episode mask back to its default of episode id 0 and clears experience. With
    /// _resetOpt, it also turns music and sounds on and picks the language from the system
    /// language, using English for any other language. Without it, the stored language is kept.
    /// </summary>
    private void InitDefaultValues(bool _resetOpt)
    {
        m_UnlockedEpisode = 1;
        m_PlayerExp = 0;
        m_LastSavedExp = 0;
        TextsFile.lang lang = TextsFile.lang.EN;

        if (_resetOpt)
        {
            m_Options= (int)OptionSwitch.ON | ((int)OptionSwitch.ON << (int)OptionsMenu.SOUNDS);
            SfxManager.GetInstance().m_MusicOnOff = 1;
            SfxManager.GetInstance().m_SoundOnOff = 1;

            switch (Application.systemLanguage.ToString())
            {
				case "English": lang = TextsFile.lang.EN; break;
                case "German": lang = TextsFile.lang.DE; break;       
                case "Spanish": lang = TextsFile.lang.ES; break;
                case "French": lang = TextsFile.lang.FR; break;
                case "Italian": lang = TextsFile.lang.IT; break;
                case "Dutch": lang = TextsFile.lang.NL; break;
                case "Russian": lang = TextsFile.lang.RU; break;
            }
        }
        else
            lang = (TextsFile.lang)GetOptionValue(OptionsMenu.LANGUAGE);

        // Writing the language option also makes SetOption reload the texts when the value
        // changed.
        SetOption(OptionsMenu.LANGUAGE, (int)lang);

        // Only the full reset saves here. Experience and its saved copy are both 0, so this Save
        // takes the short path and writes no per-level keys.
        if (_resetOpt)
            Save();
    }

    /// <summary>
    /// Clears the field with the inverted mask and then ORs in the value shifted to its offset. For
    /// example, LANGUAGE = 3 clears bits 0x3C and sets 3 &lt;&lt; 2 = 12. The value must fit the
    /// field: 0 or 1 for the switches and 0 to 15 for the language.
    /// </summary>
    public void SetOption(OptionsMenu _type, int _value)
    {
        int last = GetOptionValue(_type);
        int mask = ~GetOptionMask(_type);

        m_Options &= mask;
        m_Options |= _value << ((int)_type);

        // After the bits change, the new value is passed on: music starts or stops only on an
        // actual OFF/ON change, and the texts reload only when the language is different.
        switch (_type)
        {
            case OptionsMenu.MUSIC:
                SfxManager.GetInstance().m_MusicOnOff = _value;
                if (_value == (int)OptionSwitch.OFF && last == (int)OptionSwitch.ON)
                    SfxManager.GetInstance().StopTheme();
                if (_value == (int)OptionSwitch.ON && last == (int)OptionSwitch.OFF)
                {
					SfxManager.GetInstance().PlayTheme();
                }
                break;
            case OptionsMenu.SOUNDS:
                SfxManager.GetInstance().m_SoundOnOff = _value;
                break;
            case OptionsMenu.LANGUAGE:
                if (_value != last)
                {
                    TextsFile.GetInstance().Init(true);
                }
                break;
        }
    }
    /// <summary>
    /// Masks and then shifts down, so with m_Options = 13 (binary 1101) the language reads (13
    /// &amp; 0x3C) &gt;&gt; 2 = 3, and music reads 1.
    /// </summary>
    public int GetOptionValue(OptionsMenu _type)
    {
        return (m_Options & GetOptionMask(_type)) >> ((int)_type);
    }
    private int GetOptionMask(OptionsMenu _type )
    {
        switch (_type)
        {
            case OptionsMenu.MUSIC:     return 0x01;
            case OptionsMenu.SOUNDS:    return 0x02;
            case OptionsMenu.LANGUAGE:  return 0x3C;
        }
        return 0x00;
    }
    GameObject[] m_FireworksTemplate;
    private void FireworksDeploy()
    {
        // Random.Range with ints excludes its maximum, so the template count picks any of them.
        GameObject go = (GameObject)Instantiate(m_FireworksTemplate[UnityEngine.Random.Range(0, m_FireworksTemplate.Length)]);
        go.layer = LayerMask.NameToLayer("GUI");
        // x is a random fraction of the view's half-width (orthographic size times aspect). For
        // REWARD it ranges from -1 to 0, the left half; for other types from -1 to 1, the full
        // width. y ranges from 0 to the orthographic size, the upper half of the view.
        go.transform.position = new Vector3(((UnityEngine.Random.value * ( (m_FireworkType != FireworksType.REWARD ) ? 2 : 1 )) - 1) * (GetOrthoCam().orthographicSize * GetOrthoCam().aspect), UnityEngine.Random.value * ((GetOrthoCam().orthographicSize)), 5.89f);

    }

    private float m_NextFireworkTimeStamp;
    private float FIREWORKS_DELTA_TIME = 0.06f;
    private float FIREWORKS_DELTA_TIME_RANDOM = 0.2f;
    private FireworksType m_FireworkType = FireworksType.INVALID;

    /// <summary>
    /// Runs each frame and is also called once from Init.
    /// </summary>
    private void Update ()
    {
        // A failed banner is retried half a second later. On the splash screen, or while a real
        // level (number other than 0) is loading, the flag is cleared without showing it.
        if (m_BannerFailed && Time.time - m_BannerFailedTimeStamp > 0.5f)
        {
            if (TouchManager.GetInstance().m_Environment == TouchManager.Environment.LOADING && LoadingScreenManager.GetInstance().m_LevelNumber != 0)
            {
                m_BannerFailed = false;
            }
            else if (TouchManager.GetInstance().m_Environment == TouchManager.Environment.SPLASH_SCREEN)
            {
                m_BannerFailed = false;
            }
            else
            {
                Debug.Log("Burstrly_: Showing previously failed banner at " + Time.time);
                m_BannerFailed = false;
                BurstlyBinding.getShowBanner(BurstlyBinding.LaunchScene.MenuBanner, false);
            }
        }

	    if (m_FireworkType != FireworksType.INVALID)
        if (Time.time > m_NextFireworkTimeStamp)
        {
            FireworksDeploy();
            // The next firework comes 0.06 to 0.26 seconds later for REWARD. Other types halve
            // that to 0.03 to 0.13, so they fire about twice as often.
            m_NextFireworkTimeStamp = Time.time + (FIREWORKS_DELTA_TIME + UnityEngine.Random.Range(0, FIREWORKS_DELTA_TIME_RANDOM)) * ((m_FireworkType != FireworksType.REWARD) ? 0.5f : 1f);
        }

        // When the screen size changes, the new size is stored and the GUI for the current
        // environment is laid out again.
        if (m_ScreenWidth != GetScreenWidth() || m_ScreenHeight != GetScreenHeight())
        {
            m_ScreenWidth = GetScreenWidth();
            m_ScreenHeight = GetScreenHeight();

            UpdateGuiPos();
        }
    }

    /// <summary>
    /// Dispatches the relayout to the managers of the current environment; SHOP and any environment
    /// not listed here do nothing.
    /// </summary>
    public void UpdateGuiPos()
    {
        switch (TouchManager.GetInstance().m_Environment)
        {
            case TouchManager.Environment.INGAME:
                ActionGUIManager.GetInstance().UpdateGuiPos();
                ScoreManager.GetInstance().UpdateGuiPos();
                GUI_BallCounter.GetInstance().UpdateGuiPos();
                GUI_AlienManager.GetInstance().UpdateGuiPos();
                TextManager.GetInstance().UpdateGuiPos();
                break;
            case TouchManager.Environment.LEVEL_SELECTION:
                LevelSelectionManager.GetInstance().UpdateGuiPos();
                break;
            case TouchManager.Environment.ACHIEVMENTS:
                m_Achievements.UpdateGuiPos();
                break;
            case TouchManager.Environment.SHOP:
                break;
            case TouchManager.Environment.POPUP:
                PopupManager.GetInstance().UpdateGuiPos();
                break;
        }
    }

    private Camera m_Camera;
    private float m_ScreenWidth;
    private float m_ScreenHeight;
    private float m_LastSavedExp;
    private bool m_BannerFailed;
    private float m_BannerFailedTimeStamp;

    ScreenOrientation m_Orientation;

    public Camera GetOrthoCam()
    {
        return m_Camera;
    }

    /// <summary>
    /// When a loading screen manager exists, it is told about the new camera; a null camera is
    /// stored without that notification.
    /// </summary>
    public void NewOrthoCam(Camera cam)
    {
        m_Camera = cam;

        if(LoadingScreenManager.HasInstance() && cam != null)
            LoadingScreenManager.GetInstance().OrthoCamChanged(cam.gameObject);
    }

    /// <summary>
    /// stars = 1 returns the level's starting ball count, stars = 3 returns the balls allowed for
    /// three stars, and any other value returns 0.
    /// </summary>
    public int GetBallCount(int id, int stars)
    {
        switch(stars)
        {
		    case 1: return m_ScoreList[GetLevelName(id)].m_Balls.Count;
            case 3: return m_ScoreList[GetLevelName(id)].m_3StarsBalls;
        }
        return 0;
    }

    public int GetBallCount(string levelName, int stars)
    {
        // An unknown level name falls back to level 0 rather than failing.
        if (m_ScoreList.ContainsKey(levelName) == false) levelName = GetLevelName(0);
        switch (stars)
        {
            case 1:
				return m_ScoreList[levelName].m_Balls.Count;
            case 3:
				
				return m_ScoreList[levelName].m_3StarsBalls;
        }
        return 0;
    }

    /// <summary>
    /// An unknown name reads level 0. An index past the end of the ball list returns TYPE_Invalid,
    /// for example index 3 on a level with 3 balls.
    /// </summary>
    public BallType GetBallType(string levelName, int index)
    {
        if (m_ScoreList.ContainsKey(levelName) == false) levelName = m_HashList[0];
		ScoreT score = m_ScoreList[levelName];
        if(score.m_Balls.Count <= index)
            return BallType.TYPE_Invalid;
        return m_ScoreList[levelName].m_Balls[index];
    }

    public float GetPlayerExp()
    {
        return m_PlayerExp;
    }

    /*!
     Returns amount of used balls
     */
    public int ShotOneBall()
    {
        return 1;
    }

    private const float SYSTEM_TIME_TO_SECCOND = 10000000.0f;
    private const long SYSTEM_TIME_DEVELOP_TIME = 129828567780000000;

    /// <summary>
    /// ToFileTime counts 100-nanosecond ticks, so dividing by 10,000,000 gives seconds. They are
    /// measured from a fixed tick value instead of the file-time epoch.
    /// </summary>
    public float GetSystemTimeSec()
    {
        long timeNow = System.DateTime.Now.ToFileTime();
        return (float)(timeNow - SYSTEM_TIME_DEVELOP_TIME) / SYSTEM_TIME_TO_SECCOND;
    }

    public void UnlockEpisodeWithPopup(int id, float delay)
    {
        UnlockEpisode(id);
    }
    
    /// <summary>
    /// Thresholds are tried in order for episode ids 1, 2 and 3. The first one whose star threshold
    /// is met and whose bit is still clear is unlocked and its id returned; -1 means none. Either
    /// branch calls UnlockEpisode.
    /// </summary>
    public int CheckIfUnlockEpisode(int allstars, float delay)
    {
        if (allstars >= LevelSelectionManager.STARS_TO_UNLOCK_EPISODE_2 && !GetInstance().IsEpisodeUnlocked(1))
        {
            if (delay == -1)
            {
                UnlockEpisode(1);
            }
            else
            {
                UnlockEpisodeWithPopup(1, delay);
            }
            return 1;
        }
        else if (allstars >= LevelSelectionManager.STARS_TO_UNLOCK_EPISODE_3 && !GetInstance().IsEpisodeUnlocked(2))
        {
            if (delay == -1)
            {
                UnlockEpisode(2);
            }
            else
            {
                UnlockEpisodeWithPopup(2, delay);
            }
            return 2;
        }
        else if(allstars >= LevelSelectionManager.STARS_TO_UNLOCK_EPISODE_4 && !InfoManager.GetInstance().IsEpisodeUnlocked(3))
        {
            if (delay == -1)
            {
                UnlockEpisode(3);
            }
            else
            {
                UnlockEpisodeWithPopup(3, delay);
            }
            return 3;
        }
        return -1;
    }

    public void UnlockEpisode(int id)
    {
        // Episode ids from COMING_SOON_EPISODE_ID - 1 upward are never set.
        if (id >= LevelSelectionManager.COMING_SOON_EPISODE_ID - 1)
            return;

		// The id is masked to 0 to 31 so the shift stays inside an int. For example, the default
		// mask 1 becomes 3 after UnlockEpisode(1).
		m_UnlockedEpisode |= 1 << (id & (sizeof(int)*8-1));
    }

    public bool IsEpisodeUnlocked(int id)
    {
        return ((m_UnlockedEpisode & (1 << id)) != 0);
    }

    /// <summary>
    /// Writes the version, episode mask and options every time. When experience has not changed
    /// since the last save, it stops there. Otherwise it packs each level, writes the ones whose
    /// packed value changed, and then stores the experience.
    /// </summary>
    public void Save()
    {
        PlayerPrefs.SetInt("rms_version", RMS_VERSION);
        PlayerPrefs.SetInt("episode", m_UnlockedEpisode);

		PlayerPrefs.SetInt("opts", m_Options);

        if(m_Achievements != null)
            m_Achievements.Save();

        if (m_LastSavedExp == m_PlayerExp)
        {
            PlayerPrefs.Save();
            Debug.Log("SHORT SAVE; exp =  " + m_PlayerExp + "; at:" + Time.time);
            return;
        }

        {
            int flags;
            int lastSaved;
            string levelName;
            ScoreT score;
            // Packing: bit 0 is the unlock flag, bits 1 to 3 the stars, and bits 4 and up the high
            // score. Unlocked, 2 stars and 12000 points give 1 + 4 + 192000 = 192005.
            for (int i = 0; i < m_HashList.Count; i++)
            {
                levelName = m_HashList[i];
                score = m_ScoreList[levelName];
                lastSaved = score.m_SavedValue;

                flags = score.m_IsUnlocked ? 1 : 0;
                flags |= (score.m_TopStarScore & 7) << 1;
                flags |= score.m_HighScoore << 4;

                score.m_SavedValue = flags;

                m_ScoreList[levelName] = score;

                if (flags != lastSaved)
                {
                    PlayerPrefs.SetInt(levelName, flags);
                }
            }
        }

        // Experience is stored rounded to an int, and m_LastSavedExp keeps the unrounded value, so
        // the next Save takes the short path unless experience changes again.
        PlayerPrefs.SetInt("exp", Mathf.RoundToInt(m_PlayerExp));
        PlayerPrefs.Save();

        m_LastSavedExp = m_PlayerExp;
    }

    /// <summary>
    /// Asking for the type that is already running does nothing. The four firework prefabs are
    /// loaded on the first call and reused after that. Passing INVALID stops the spawning in
    /// Update.
    /// </summary>
    public void FireworksEffect(InfoManager.FireworksType type)
    {
        if (m_FireworkType == type) return;

        if (m_FireworksTemplate == null)
        {
            m_FireworksTemplate = new GameObject[4];
            m_FireworksTemplate[0] = (GameObject)Resources.Load("Prefabs/Game_Logic/Effects/FX_FireworksBlue", typeof(GameObject));
            m_FireworksTemplate[1] = (GameObject)Resources.Load("Prefabs/Game_Logic/Effects/FX_FireworksRed", typeof(GameObject));
            m_FireworksTemplate[2] = (GameObject)Resources.Load("Prefabs/Game_Logic/Effects/FX_FireworksOrange", typeof(GameObject));
            m_FireworksTemplate[3] = (GameObject)Resources.Load("Prefabs/Game_Logic/Effects/FX_FireworksGreen", typeof(GameObject));
        }

        m_FireworkType = type;

        // Schedules the first spawn 0.06 to 0.26 seconds from now, whatever the type; later spawns
        // use Update's interval for the type.
        m_NextFireworkTimeStamp = Time.time + FIREWORKS_DELTA_TIME + UnityEngine.Random.Range(0, FIREWORKS_DELTA_TIME_RANDOM);

    }

    /// <summary>
    /// Clears progress but keeps the options. InitDefaultValues(false) zeroes experience and its
    /// saved copy, and the m_PlayerExp++ below makes them differ, so Save rewrites every level's
    /// packed value, including the reset ones.
    /// </summary>
    public void Reset()
    {
		int lastLanguage  = GetOptionValue(OptionsMenu.LANGUAGE);
        InitDefaultValues(false);
        for (int i = 0; i < m_HashList.Count; i++)
        {
            ScoreT score = m_ScoreList[m_HashList[i]];
            // Each level goes back to its default-unlock flag, so only the first level starts open
            // again.
            score.m_IsUnlocked = score.m_DeafultUnlocked;
            score.m_TopStarScore = 0;
            score.m_HighScoore = 0;

            m_ScoreList[m_HashList[i]] = score;
        }

        m_PlayerExp++;
        Save();

		if(lastLanguage!=GetOptionValue(OptionsMenu.LANGUAGE))
		{
			TextsFile.GetInstance().Init(true);
		}
    }

    /// <summary>
    /// Unlocks every level and episode ids 1 to 3; UnlockEpisode skips ids at or past the
    /// coming-soon limit.
    /// </summary>
    public void UnlockAll()
    {
        for (int i = 0; i < m_HashList.Count; i++)
        {
            ScoreT score = m_ScoreList[m_HashList[i]];
            score.m_IsUnlocked = true;
            m_ScoreList[m_HashList[i]] = score;
        }

        UnlockEpisode(1);
        UnlockEpisode(2);
        UnlockEpisode(3);

        m_PlayerExp++;
        Save();
    }

    /// <summary>
    /// Needs the level table filled first. When the stored version does not match RMS_VERSION (0
    /// when nothing was saved), defaults are used and written. Otherwise the episode mask and
    /// options are read and applied to the sound manager.
    /// </summary>
    void Load()
    {
        int version = PlayerPrefs.GetInt("rms_version");
        if (version != RMS_VERSION)
        {
            InitDefaultValues(true);
            Debug.Log(" DELETE RMS TO VER: " + RMS_VERSION);
            return;
        }

        m_UnlockedEpisode = PlayerPrefs.GetInt("episode");
        m_Options = PlayerPrefs.GetInt("opts");
        SfxManager.GetInstance().m_MusicOnOff = GetOptionValue(OptionsMenu.MUSIC);
        SfxManager.GetInstance().m_SoundOnOff = GetOptionValue(OptionsMenu.SOUNDS);

        int sumStars = 0;
        m_PlayerExp = PlayerPrefs.GetInt("exp");
		
		// Per-level keys are read only when the stored experience is above 0; any save that wrote
		// them also raised experience to at least 1.
		if ( m_PlayerExp > 0)
        {
            ScoreT score;
            string levelName;
            int value = 0; 
            for (int i = 0; i < m_HashList.Count; i++)
            {
                levelName = m_HashList[i];

                value = PlayerPrefs.GetInt(levelName);
                // A stored 0 means no data, so the level keeps its table defaults.
                if (value > 0)
                {
                    score = m_ScoreList[levelName];
                    score.m_SavedValue = value;

                    // Unpacks in the reverse order of Save: 192005 gives unlocked (bit 0), then
                    // 192005 >> 1 = 96002 with & 7 = 2 stars, then 96002 >> 3 = 12000 as the high
                    // score. A default-unlocked level stays unlocked whatever bit 0 says.
                    score.m_IsUnlocked = ((value & 1)==1) || score.m_DeafultUnlocked;
                    value = value >> 1;
                    score.m_TopStarScore = value & 7;
                    sumStars += score.m_TopStarScore;
                    value = value >> 3;
                    score.m_HighScoore = value;

                    m_ScoreList[levelName] = score;
                }
            }
			m_LastSavedExp = m_PlayerExp;
		}
    }

    void OnApplicationFocus(bool state)
    {
        if (state)
        {
            Debug.Log("Appliation focus resume");
            AnalyticsInterface.LogSystemEvent(AnalyticsInterface.SystemEvent.APP_FOREGROUND);
        }
        else
        {
            Debug.Log("Appliation focus pause");
            AnalyticsInterface.LogSystemEvent(AnalyticsInterface.SystemEvent.APP_BACKGROUND);
        }
    }
    
	/// <summary>
	/// Saves progress when the application quits, after logging the quit event.
	/// </summary>
	void OnApplicationQuit()
    {
        AnalyticsInterface.LogSystemEvent(AnalyticsInterface.SystemEvent.APP_QUIT);
        Save();
    }

	private void TransactionCallback(string data)
    {
        Debug.Log("Received transaction callback");
        Debug.Log("With value of " + data);
    }


    /// <summary>
    /// Only the resume case (state false) acts, by asking the ad binding to show its banner.
    /// </summary>
    void OnApplicationPause(bool state)
    {
        if ( state == false)
        {
            BurstlyBinding.getShowDMOBanner();
        }
    }

    /// <summary>
    /// The banner is resumed on level selection, on the reward screen and on the loading screen for
    /// level 0; anywhere else it is left as it is.
    /// </summary>
    public void ShouldShowBanner()
    {
        if (TouchManager.GetInstance().m_Environment == TouchManager.Environment.LEVEL_SELECTION 
            || TouchManager.GetInstance().m_Environment == TouchManager.Environment.REWARD_SCREEN  
            || (TouchManager.GetInstance().m_Environment == TouchManager.Environment.LOADING
            && LoadingScreenManager.GetInstance().m_LevelNumber == 0))
        {
            Debug.Log("Burstly_ Reactivating banner with environment " + TouchManager.GetInstance().m_Environment);
            Debug.Log("Burstly_ Reactivating banner...");
            BurstlyBinding.ResumeBanner();
        }
        else
        {
            Debug.Log("Burstly_ Not reactivating banner... because scene ");
        }
    }

    /// <summary>
    /// A banner that appears on the splash screen or while a real level is loading is hidden
    /// straight away.
    /// </summary>
    public void BannerIsShown()
    {
        Debug.Log("Burstly_ Banner is shown callback in environment " + TouchManager.GetInstance().m_Environment);
        if (TouchManager.GetInstance().m_Environment == TouchManager.Environment.SPLASH_SCREEN
            || (TouchManager.GetInstance().m_Environment == TouchManager.Environment.LOADING
            && LoadingScreenManager.GetInstance().m_LevelNumber != 0))
        {
            BurstlyBinding.getHideBanner(BurstlyBinding.LaunchScene.MenuBanner);
        }
    }

    /// <summary>
    /// Only records the failure and when it happened; Update retries the banner after half a
    /// second.
    /// </summary>
    public void BannerFailed()
    {
        Debug.Log("Burstrly Banner failed failed");
        m_BannerFailed = true;
        m_BannerFailedTimeStamp = Time.time;
    }
}
