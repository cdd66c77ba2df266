/*
 * Drives the achievements feature through the running game: the screen that lists achievements,
 * the popups that announce new unlocks, unlocks surviving a restart, and the point counting
 * beneath. Points go in through InfoManager or straight through the Achievments manager's
 * AddPoints. Each unlock is queued, the popup manager shows the queue one popup at a time, and the
 * list screen reads the same state to mark each row. The asserts read the text lines from
 * Player.Screen, GameObject paths, and the state fields of TouchManager and PopupManager.
 */
using UnityEngine;
using Xunit;

public class AchievementTests : GameTest
{
    private static Achievments Manager()
    {
        return InfoManager.GetInstance().GetAchievmentsManager();
    }

    private static bool OnScreen(string text)
    {
        // A caption counts only inside a word line, so an object whose name holds the same text
        // does not match. Contains lets the caption sit anywhere inside the quoted word.
        return Player.Screen().Exists(line => line.StartsWith("word \"") && line.Contains(text));
    }

    // The row of an achievement on the open screen holds its icon, locked or unlocked.
    private static bool ListedUnlocked(Achievments.bigEvent which)
    {
        // The path is built from the enum name, for example list/TRIER with icon_TRIER/unlocked
        // below it. A row counts as unlocked only when the unlocked icon exists and the locked one
        // does not.
        Transform row = GameObject.Find("gui_achievements").transform.Find("list/" + which);
        return row.Find("icon_" + which + "/unlocked") != null && row.Find("icon_" + which + "/locked") == null;
    }

    [Fact]
    public void ScreenOpensFromTheMenuAndClosesByButtonAndBackKey()
    {
        StartGame();
        Player.TapOn("achievemts");
        // Opening the screen switches the touch environment to ACHIEVMENTS and takes the menu's
        // options button away.
        Assert.Equal(TouchManager.Environment.ACHIEVMENTS, TouchManager.GetInstance().m_Environment);
        Assert.True(OnScreen("Glass Breaker"));
        Assert.Null(Player.Where("menuOptions"));

        // A drag up scrolls the list: the first rows leave, later ones come in.
        Assert.False(OnScreen("Rich"));
        // The drag moves the finger 400 pixels, from y 150 to y 550.
        Run("drag 480 150 480 550");
        Assert.False(OnScreen("Glass Breaker"));
        Assert.True(OnScreen("Rich"));

        Player.TapOn("close_ach");
        Assert.Equal(TouchManager.Environment.LEVEL_SELECTION, TouchManager.GetInstance().m_Environment);
        Assert.Null(Player.Where("close_ach"));
        Assert.NotNull(Player.Where("menuOptions"));
        // Closing from episode select leaves the menu there, with no level-grid back button.
        Assert.Null(Player.Where("_gui_episodes_back"));

        Player.TapOn("achievemts");
        Run("key escape", "wait 0.2");
        Assert.Equal(TouchManager.Environment.LEVEL_SELECTION, TouchManager.GetInstance().m_Environment);
        Assert.Null(Player.Where("close_ach"));
        Assert.NotNull(Player.Where("achievemts"));

        // From the level grid, the close button is hit, not the grid's back button in the same corner.
        Run("tap 480 320", "wait 2");
        Player.TapOn("achievemts");
        Run("wait 1");
        Player.TapOn("close_ach");
        Assert.Equal(TouchManager.Environment.LEVEL_SELECTION, TouchManager.GetInstance().m_Environment);
        Assert.Null(Player.Where("close_ach"));
        // The menu stays in the level grid, and the grid's own back button is still present.
        Assert.Equal(LevelSelectionManager.MenuState.MS_LEVEL_SELECT, LevelSelectionManager.GetInstance().m_MenuState);
        Assert.NotNull(Player.Where("_gui_episodes_back"));
    }

    [Fact]
    public void UnlocksFromTheGameShowOneAfterAnotherAndAreListed()
    {
        StartGame();
        InfoManager info = InfoManager.GetInstance();
        // A first high score with all stars: ORACLE, then the first finished level; then quitting a level.
        info.SetTopStarScore(info.GetLevelName(0), 100000, 4);
        info.AddAchievementValue(Achievments.bigEvent.FOUL_BALL, 1);
        // The short wait lets the popup manager pick up the first queued unlock.
        Run("wait 0.1");

        foreach (string caption in new[] { "Oracle", "First Round", "Foul Ball" })
        {
            Assert.Equal(PopupManager.PopupWindow.NEW_ACHIEVEMENT, PopupManager.GetInstance().m_CurrentWindow);
            Assert.True(OnScreen(caption));
            // Dismissing each popup with exit and waiting opens the next in unlock order. After
            // the third the queue is empty and the game is back in the menu.
            Player.TapOn("exit");
            Run("wait 0.1");
        }
        Assert.Equal(PopupManager.PopupWindow.NO_WINDOW, PopupManager.GetInstance().m_CurrentWindow);
        Assert.Equal(TouchManager.Environment.LEVEL_SELECTION, TouchManager.GetInstance().m_Environment);

        // Confirming one (as PopupManager's confirm branch does) opens the next at once.
        for (int i = 0; i < 5; i++) info.AddAchievementValue(Achievments.bigEvent.TRIER, 1);
        info.AddAchievementValue(Achievments.bigEvent.GLASS_BREAK, 50);
        Run("wait 0.1");
        Assert.True(OnScreen("Trier"));
        PopupManager.GetInstance().TouchHandling("confirm");
        Assert.Equal(PopupManager.PopupWindow.NEW_ACHIEVEMENT, PopupManager.GetInstance().m_CurrentWindow);
        Assert.True(OnScreen("Glass Breaker"));
        // The back key closes the last popup before the list is opened.
        Run("key escape", "wait 0.1");

        Player.TapOn("achievemts");
        Assert.True(ListedUnlocked(Achievments.bigEvent.ORACLE));
        Assert.True(ListedUnlocked(Achievments.bigEvent.TRIER));
        // SECOND_CUT got no points, so it must stay locked.
        Assert.False(ListedUnlocked(Achievments.bigEvent.SECOND_CUT));
    }

    [Fact]
    public void UnlocksSurviveARestart()
    {
        StartGame();
        InfoManager.GetInstance().AddAchievementValue(Achievments.bigEvent.FOUL_BALL, 1);
        InfoManager.GetInstance().AddAchievementValue(Achievments.bigEvent.TRIER, 3);
        // Save writes the points to this test's prefs file. The second StartGame uses the same
        // m_PrefsPath and loads them back.
        InfoManager.GetInstance().Save();

        StartGame();
        Player.TapOn("achievemts");
        Assert.True(ListedUnlocked(Achievments.bigEvent.FOUL_BALL));
        // TRIER has only 3 of its 5 points, so it is still locked.
        Assert.False(ListedUnlocked(Achievments.bigEvent.TRIER));
        // The points were kept too: two more retries reach the five.
        Assert.False(Manager().AddPoints(Achievments.bigEvent.TRIER, 1, false));
        Assert.True(Manager().AddPoints(Achievments.bigEvent.TRIER, 1, false));
    }

    [Fact]
    public void PointsUnlockOnceAtTheTargetAndQueueInOrder()
    {
        StartGame();
        Achievments ach = Manager();
        // Each add of 1 below the target returns false. The fifth reaches 5 and returns true, and
        // a sixth returns false because an unlock is reported once.
        for (int i = 1; i < 5; i++) Assert.False(ach.AddPoints(Achievments.bigEvent.TRIER, 1, false));
        Assert.True(ach.AddPoints(Achievments.bigEvent.TRIER, 1, false));
        Assert.False(ach.AddPoints(Achievments.bigEvent.TRIER, 1, false));

        // onlyIfMore keeps the larger value: neither 4 after 9 nor 9 again adds up to 10.
        Assert.False(ach.AddPoints(Achievments.bigEvent.THIRD_DAY, 9, true));
        Assert.False(ach.AddPoints(Achievments.bigEvent.THIRD_DAY, 4, true));
        Assert.False(ach.AddPoints(Achievments.bigEvent.THIRD_DAY, 9, true));
        // 10 is more than the kept 9 and reaches the target.
        Assert.True(ach.AddPoints(Achievments.bigEvent.THIRD_DAY, 10, true));

        // GetNextPopup returns the unlocks in the order they happened, then LAST_EVENT once the
        // queue is empty.
        Assert.Equal(Achievments.bigEvent.TRIER, ach.GetNextPopup());
        Assert.Equal(Achievments.bigEvent.THIRD_DAY, ach.GetNextPopup());
        Assert.Equal(Achievments.bigEvent.LAST_EVENT, ach.GetNextPopup());
        Assert.Equal("Third Day", ach.GetCaption(Achievments.bigEvent.THIRD_DAY));
    }
}
