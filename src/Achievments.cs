/*
 * Tracks progress toward each achievement as one float per bigEvent, read from and written to
 * PlayerPrefs under "ach_" plus the enum name. AddPoints adds to a value or raises it to a
 * maximum, and queues the event the moment it first reaches its target. Update turns queued events
 * into popup windows only on level selection with no loading screen and no open window; the reward
 * screen can call GetNextPopup itself and gets the event with no window. ShowThem builds a
 * scrollable list under the GUI camera, touch moves scroll it through UpdateGuiPos, and a release
 * on close_ach removes it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Achievments : MonoBehaviour
{
    /// <summary>
    /// Order matters: LAST_EVENT is a count, not an achievement; FIRST_ROUND to FOURTH_DIMENSION
    /// are looped over as a range; each name must also exist in StringConst.STR_KEY.
    /// </summary>
    public enum bigEvent { GLASS_BREAK, ENDURANCE_BALL, COLLECTOR, WRECKING_BALL, RUNNER, MO_DEMOLITION, STAR_COMMAND, PERFECT_ONE, RICH_MAN, TRIER, ORACLE, FOUL_BALL, FIRST_ROUND, SECOND_CUT, THIRD_DAY, FOURTH_DIMENSION, HOW_TO_PLAY, BALLOON_TIME, FLY_FAST, CELEBRATION, BAALLLLSS, UNLOCKER, LAST_EVENT }

    // Points each achievement needs, in bigEvent order.
    private static readonly float[] TARGETS = { 50, 10, 1, 1, 1, 100, 30, 15, 1000, 5, 1, 1, 1, 5, 10, 15, 1, 20, 1, 1, 100, 1 };

    /// <summary>
    /// Episode e covers level ids e*15 to e*15+14.
    /// </summary>
    private const int LEVELS_IN_EPISODE = 15;
    /// <summary>
    /// Rows are spaced in the GUI camera's world units.
    /// </summary>
    private const float ROW_HEIGHT = 1.5f;
    // The list starts this far below the top edge of the screen, under the title.
    private const float LIST_TOP = 2.2f;

    /// <summary>
    /// Indexed by (int)bigEvent, with LAST_EVENT (22) entries; null until Init.
    /// </summary>
    private float[] m_Points;
    /// <summary>
    /// Events that have just been unlocked and still wait for their popup.
    /// </summary>
    private Queue<bigEvent> m_Popups;

    private GameObject m_Screen;
    /// <summary>
    /// How far the list has been moved up in world units; 0 puts the first row at the list top.
    /// </summary>
    private float m_Scroll;
    private Vector2 m_LastTouch;

    public void Init()
    {
        m_Points = new float[(int)bigEvent.LAST_EVENT];
        m_Popups = new Queue<bigEvent>();
        for (int i = 0; i < m_Points.Length; i++)
        {
            // For example the key "ach_GLASS_BREAK"; a key that was never saved reads as
            // PlayerPrefs' default of 0.
            m_Points[i] = PlayerPrefs.GetFloat("ach_" + (bigEvent)i);
        }
    }

    public void Save()
    {
        for (int i = 0; i < m_Points.Length; i++)
        {
            PlayerPrefs.SetFloat("ach_" + (bigEvent)i, m_Points[i]);
        }
    }

    private bool IsUnlocked(bigEvent which)
    {
        // For example MO_DEMOLITION unlocks once its points reach 100.
        return m_Points[(int)which] >= TARGETS[(int)which];
    }

    public bool AddPoints(bigEvent which, float value, bool onlyIfMore)
    {
        bool wasUnlocked = IsUnlocked(which);
        // With onlyIfMore, points 7 and value 5 stay 7; without it they become 12.
        m_Points[(int)which] = onlyIfMore ? Mathf.Max(m_Points[(int)which], value) : m_Points[(int)which] + value;
        // Points are stored in every case, but only the step from locked to unlocked returns true
        // and queues a popup.
        if (wasUnlocked || !IsUnlocked(which))
        {
            return false;
        }

        Debug.Log("Achievement unlocked: " + which + "; at:" + Time.time);
        m_Popups.Enqueue(which);
        return true;
    }

    // Levels of the episode whose best result has at least that many stars.
    private int CountLevels(int episode, int stars)
    {
        int first = episode * LEVELS_IN_EPISODE;
        // Episode 2 covers ids 30 to 44; the end is capped at the level count, so a short last
        // episode counts fewer and an episode past the end counts 0.
        int end = Mathf.Min(first + LEVELS_IN_EPISODE, InfoManager.GetInstance().GetLevelsCount());
        int count = 0;
        for (int id = first; id < end; id++)
        {
            if (InfoManager.GetInstance().GetTopStarScore(id) >= stars) count++;
        }
        return count;
    }

    public void CheckLevelsProgress(int episode)
    {
        int finished = CountLevels(episode, 1);
        // All four get the same count against targets 1, 5, 10 and 15, so 10 finished levels
        // unlock the first three; onlyIfMore keeps each episode's best count, not a sum.
        for (bigEvent ev = bigEvent.FIRST_ROUND; ev <= bigEvent.FOURTH_DIMENSION; ev++)
        {
            AddPoints(ev, finished, true);
        }
        AddPoints(bigEvent.STAR_COMMAND, InfoManager.GetInstance().QickCountAllStar(), true);

        // Episodes 1 to 4 are the ones unlocked by stars.
        int episodes = 0;
        for (int id = 1; id <= 4; id++)
        {
            if (InfoManager.GetInstance().IsEpisodeUnlocked(id)) episodes++;
        }
        AddPoints(bigEvent.UNLOCKER, episodes, true);
    }

    public void CheckForPerfectOneAch(int episode)
    {
        // The target of 15 means every level of one episode has three stars.
        AddPoints(bigEvent.PERFECT_ONE, CountLevels(episode, 3), true);
    }

    void Update()
    {
        // Unlocks from a level wait for the menu; the reward screen pulls them itself.
        if (m_Popups.Count > 0 && TouchManager.GetInstance().m_Environment == TouchManager.Environment.LEVEL_SELECTION
            && !LoadingScreenManager.HasInstance() && PopupManager.GetInstance().m_CurrentWindow == PopupManager.PopupWindow.NO_WINDOW)
        {
            // The returned event is ignored here; at most one popup is taken per frame.
            GetNextPopup();
        }
    }

    public bigEvent GetNextPopup()
    {
        if (m_Popups.Count == 0)
        {
            // LAST_EVENT stands for an empty queue.
            return bigEvent.LAST_EVENT;
        }
        bigEvent next = m_Popups.Dequeue();
        // On the reward screen the event is dequeued without a sound or window.
        if (TouchManager.GetInstance().m_Environment != TouchManager.Environment.REWARD_SCREEN)
        {
            SfxManager.GetInstance().Play(SfxManager.Sounds.TS_Achievement_1a, 1f, 0.8f);
            PopupManager.GetInstance().CreateWindow(PopupManager.PopupWindow.NEW_ACHIEVEMENT, PopupManager.PopupWindow.NO_WINDOW, GetCaption(next));
        }
        return next;
    }

    private StringConst.STR_KEY GetNameKey(bigEvent which)
    {
        // Enum.Parse throws ArgumentException if STR_KEY has no member of the same name.
        return (StringConst.STR_KEY)Enum.Parse(typeof(StringConst.STR_KEY), which.ToString());
    }

    public string GetCaption(bigEvent which)
    {
        return TextsFile.GetText(GetNameKey(which));
    }

    public GameObject GetIcon(bigEvent which, bool locked)
    {
        GameObject icon = (GameObject)Instantiate(Resources.Load("Prefabs/Game_Logic/GUI/_ACHIEVEMENTS/gui_achievement_icon", typeof(GameObject)));
        icon.name = "icon_" + which;
        // The prefab holds both "locked" and "unlocked" children; the unwanted one is destroyed at
        // once, so a Find in the same frame no longer sees it.
        DestroyImmediate(icon.transform.Find(locked ? "unlocked" : "locked").gameObject);
        return icon;
    }

    public void ShowThem()
    {
        m_Screen = (GameObject)Instantiate(Resources.Load("Prefabs/Game_Logic/GUI/_ACHIEVEMENTS/gui_achievements", typeof(GameObject)));
        m_Screen.name = "gui_achievements";
        // A child of the GUI camera stays in its view while the menu camera slides; the menu's
        // episode cards are 1 unit in front of the camera, the screen is nearer.
        m_Screen.transform.parent = InfoManager.GetInstance().GetOrthoCam().transform;
        // At 0.5 units in front of the camera the list is nearer than the episode cards at 1 unit.
        m_Screen.transform.localPosition = Vector3.forward * 0.5f;
        m_Screen.transform.localRotation = Quaternion.identity;

        GameObject title = TextManager.GetInstance().GetWord(TextsFile.GetText(StringConst.STR_KEY.ACHIEVEMENTS), TextManager.TextSkin.F_Large, TextManager.Align.ACenter);
        title.name = "title";
        title.transform.parent = m_Screen.transform;
        title.transform.localScale = Vector3.one * 0.6f;

        Transform list = m_Screen.transform.Find("list");
        for (bigEvent ev = 0; ev < bigEvent.LAST_EVENT; ev++)
        {
            GameObject row = new GameObject(ev.ToString());
            row.transform.parent = list;
            // Row n sits at y = -1.5n, so UNLOCKER (21) is at -31.5.
            row.transform.localPosition = Vector3.down * ROW_HEIGHT * (int)ev;

            GameObject icon = GetIcon(ev, !IsUnlocked(ev));
            icon.transform.parent = row.transform;
            icon.transform.localPosition = Vector3.zero;

            GameObject caption = TextManager.GetInstance().GetWord(GetCaption(ev), TextManager.TextSkin.F_Normal, TextManager.Align.ALeft);
            caption.name = "caption";
            caption.transform.parent = row.transform;
            caption.transform.localScale = Vector3.one * 0.45f;
            caption.transform.localPosition = new Vector3(1f, 0.3f, 0f);

            // The description text uses the STR_KEY that follows the name key.
            GameObject desc = TextManager.GetInstance().GetWord(TextsFile.GetText(GetNameKey(ev) + 1), TextManager.TextSkin.F_White, TextManager.Align.ALeft);
            desc.name = "description";
            desc.transform.parent = row.transform;
            desc.transform.localPosition = new Vector3(1f, -0.35f, 0f);
        }

        // Each opening starts at the top; UpdateGuiPos then lays the list out for the current
        // screen.
        m_Scroll = 0f;
        UpdateGuiPos();
        TouchManager.GetInstance().SetEnvironment(TouchManager.Environment.ACHIEVMENTS);
    }

    public void UpdateGuiPos()
    {
        // Does nothing while the list is closed.
        if (m_Screen == null) return;

        float halfHeight = InfoManager.GetInstance().GetOrthoCam().orthographicSize;
        // An orthographic size of 5 with aspect 1.5 gives a half width of 7.5.
        float halfWidth = halfHeight * InfoManager.GetInstance().GetScreenAspectRatio();

        // The close button sits in the top left corner, in front of the menu and of the level grid's
        // back button, which stands 3 units before the camera (the screen is 0.5 behind it).
        m_Screen.transform.Find("close_ach").localPosition = new Vector3(-halfWidth + 0.9f, halfHeight - 0.9f, -3.6f);
        m_Screen.transform.Find("title").localPosition = new Vector3(0f, halfHeight - 0.9f, 0f);

        Transform list = m_Screen.transform.Find("list");
        // The largest scroll is 22 rows times 1.5 minus the visible height; with a half height of
        // 5 that is 33 - 7.8 = 25.2, and 0 when all rows fit.
        m_Scroll = Mathf.Clamp(m_Scroll, 0f, Mathf.Max(0f, (int)bigEvent.LAST_EVENT * ROW_HEIGHT - (halfHeight * 2f - LIST_TOP)));
        // With a half height of 5 the list top is at 2.8 plus the scroll.
        list.localPosition = new Vector3(-halfWidth + 1.6f, halfHeight - LIST_TOP + m_Scroll, 0f);

        // Rows scrolled up under the title are hidden; descriptions shrink to fit the width.
        for (int i = 0; i < list.childCount; i++)
        {
            // A row shows only while it is at or below the list top: row 0 hides once scroll
            // reaches 0.01, row 1 at -1.5 stays until about 1.49.
            InfoManager.GetInstance().SetVisibility(list.GetChild(i), list.GetChild(i).localPosition.y + m_Scroll < 0.01f);
            Transform desc = list.GetChild(i).Find("description");
            // The description gets the width minus 3.5 units, capped at scale 0.28; with a half
            // width of 7.5 and extents.x of 20 that is 11.5 / 40 = 0.2875, so 0.28.
            desc.localScale = Vector3.one * Mathf.Min(0.28f, (halfWidth * 2f - 3.5f) / (desc.GetComponent<Boundary>().extents.x * 2f));
        }
    }

    public void TouchBegin(string colliderName, Vector2 position)
    {
        // The first move is measured from where the touch began.
        m_LastTouch = position;
    }

    public void TouchMove(string colliderName, Vector2 position)
    {
        // A drag moves the list with the finger; screen pixels to world units of the GUI camera.
        m_Scroll += (position.y - m_LastTouch.y) * InfoManager.GetInstance().GetOrthoCam().orthographicSize * 2f / InfoManager.GetInstance().GetScreenHeight();
        m_LastTouch = position;
        UpdateGuiPos();
    }

    public void TouchEnd(string colliderName, Vector2 position)
    {
        // Other releases only end a drag.
        if (colliderName != "close_ach") return;

        InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.AchievementsReturn);
        Destroy(m_Screen);
        // Destroy takes effect at the end of the frame; clearing the field makes UpdateGuiPos stop
        // at once.
        m_Screen = null;
        InfoManager.GetInstance().SetVisibility(LevelSelectionManager.GetInstance().m_GUIMenu.transform, true);
        if (LevelSelectionManager.GetInstance().m_MenuState == LevelSelectionManager.MenuState.MS_EPISODE_SELECT)
        {
            // In episode select the "_gui_episodes_back" object stays hidden after the menu is
            // shown again.
            LevelSelectionManager.GetInstance().m_GUIMenu.transform.Find("_gui_episodes_back").gameObject.active = false;
        }
        TouchManager.GetInstance().SetEnvironment(TouchManager.Environment.LEVEL_SELECTION);
        PopupManager.playCancelSound();
    }
}
