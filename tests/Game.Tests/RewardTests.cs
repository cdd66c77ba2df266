/*
 * Drives the reward screen end to end. A level ends either by shooting every ball or by calling
 * ScoreManager.EndLevel, and the tests then follow the count-up of score, stars and bar, the taps
 * on its buttons, the timed buy button and banner, and the achievement popups. Two tests call
 * RewardAnimation directly to check the count-up steps and the hint choice. Words are read back by
 * joining their children's names, one child per character, so Text returns exactly the string that
 * was rendered.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Key = StringConst.STR_KEY;

public class RewardTests : GameTest
{
    // Level 1 (5 balls, 3 for three stars, no aliens) from the menu; past its title the level ends with
    // no ball shot: 5 * 2500 = 12500 of 20000, two stars.
    private Transform EndLevel(int level = 1)
    {
        // Loads the level from the menu, waits past its title and ends it before any shot, then
        // returns the reward screen's shield.
        StartGame();
        LoadingScreenManager.GetInstance().LoadLevel(level);
        Engine.Run(6f);
        ScoreManager.GetInstance().EndLevel();
        return GameObject.Find("shield").transform;
    }

    private static string Text(Transform word)
    {
        string text = string.Empty;
        // Joins the glyph children's names in their order, which rebuilds the word's text.
        for (int i = 0; i < word.childCount; i++)
        {
            text += word.GetChild(i).name;
        }
        return text;
    }

    // The newest word under the shield is the score.
    private static string Score(Transform shield)
    {
        // Takes the shield's last child, because each count-up step adds the newest score word
        // after the older ones.
        return Text(shield.GetChild(shield.childCount - 1));
    }

    private static bool Shown(Transform shield, string star)
    {
        // A star counts as shown when its object is active under the shield.
        return shield.Find(star).gameObject.active;
    }

    [Fact]
    public void ShootingTheLastBallOpensTheRewardWithItsHintAndStackedAchievements()
    {
        StartGame();
        LoadingScreenManager.GetInstance().LoadLevel(1);
        Engine.Run(6f);
        // Queued for the reward screen, ahead of the first score's ORACLE.
        InfoManager.GetInstance().AddAchievementValue(Achievments.bigEvent.TRIER, 5);
        // Five drags, each followed by a 2 s wait, shoot all five balls, and shooting the last one
        // opens the reward screen.
        for (int i = 0; i < 5; i++)
        {
            Run("drag 480 300 400 250", "wait 2");
        }
        Assert.Equal(TouchManager.Environment.REWARD_SCREEN, TouchManager.GetInstance().m_Environment);
        Assert.Equal(0, ScoreManager.GetInstance().m_NotUsedBalls);
        Assert.Equal(1, ScoreManager.GetInstance().m_EarnedRewardStars);
        Assert.NotNull(Player.Where("buttonNext_envelope"));
        Assert.NotNull(GameObject.Find("gui_rewardanim"));
        // The hint bubble is only on screen after this extra 1.5 s.
        Run("wait 1.5");

        // One star, all balls used: a one-star hint, but not the one the first two levels leave out.
        Key hint = InfoManager.GetInstance().m_LastTenHints[0];
        Assert.Contains(hint, new[] { Key.HINT_ONESTARS_1, Key.HINT_ONESTARS_2, Key.HINT_ONESTARS_3 });
        // The first child under the "text" object is the hint's word, so its glyphs must spell the
        // chosen hint.
        Assert.Equal(TextsFile.GetText(hint), Text(GameObject.Find("text").transform.GetChild(0)));

        List<Transform> popups = new List<Transform>();
        foreach (GameObject go in Object.FindObjectsOfType(typeof(GameObject)))
        {
            if (go.name == "gui_achievementresult(Clone)") popups.Add(go.transform);
        }
        Assert.True(popups.Count >= 2);
        // Sorted by height, lowest first, so the queued TRIER popup has to sit below the score's
        // ORACLE.
        popups.Sort((a, b) => a.position.y.CompareTo(b.position.y));
        Achievments achievements = InfoManager.GetInstance().GetAchievmentsManager();
        // Child 1 of each popup holds the caption word that is compared.
        Assert.Equal(achievements.GetCaption(Achievments.bigEvent.TRIER), Text(popups[0].GetChild(1).GetChild(0)));
        Assert.Equal(achievements.GetCaption(Achievments.bigEvent.ORACLE), Text(popups[1].GetChild(1).GetChild(0)));
    }

    [Fact]
    public void TheScoreCountsUpWithItsStarsAndBar()
    {
        Transform shield = EndLevel();
        Assert.Equal(5, ScoreManager.GetInstance().m_NotUsedBalls);
        Assert.Equal(2, ScoreManager.GetInstance().m_EarnedRewardStars);
        Assert.Equal(12500, InfoManager.GetInstance().GetHighScore("level_1_throwtutorial"));
        Assert.Equal(2, InfoManager.GetInstance().GetTopStarScore(0));
        // A tenth of a second into the count, the score is still under 12500 and only the first
        // star is lit.
        Engine.Run(0.1f);
        Assert.True(int.Parse(Score(shield)) < 12500);
        Assert.True(Shown(shield, "Star_A"));
        Assert.False(Shown(shield, "Star_B"));
        Engine.Run(1f);
        Assert.Equal("12500", Score(shield));
        Assert.True(Shown(shield, "Star_B"));
        Assert.False(Shown(shield, "Star_C"));
        // 12500 lies between the second star at 10000 and the third at 19800: 2/3 + 2500/9800/3 is
        // about 0.752.
        float bar = shield.Find("bar/progressbar").localScale.x;
        Assert.InRange(bar, 2f / 3f, 1f);
    }

    [Fact]
    public void ATouchDuringTheCountUpFinishesItAndIsSwallowed()
    {
        Transform shield = EndLevel();
        // One frame lets the count-up start; a tap then jumps it straight to its end state.
        Engine.Frame();
        Player.TapOn("buttonNext_envelope");
        Assert.Equal("12500", Score(shield));
        Assert.True(Shown(shield, "Star_B"));
        // The same tap does not also press Next, so a second later the screen has not moved on.
        Engine.Run(1f);
        Assert.False(ScoreManager.GetInstance().IsRewardGoToNextScreen());
        Assert.Equal(TouchManager.Environment.REWARD_SCREEN, TouchManager.GetInstance().m_Environment);
    }

    [Fact]
    public void NextGoesToTheNextLevel()
    {
        EndLevel();
        // Two seconds finish the count-up before the tap, and eight more cover the scene load.
        Engine.Run(2f);
        Player.TapOn("buttonNext_envelope");
        Engine.Run(8f);
        Assert.Equal("level_2_rotmill", Application.loadedLevelName);
        Assert.Equal(TouchManager.Environment.INGAME, TouchManager.GetInstance().m_Environment);
    }

    [Fact]
    public void RetryReplaysTheLevel()
    {
        EndLevel();
        Engine.Run(2f);
        Player.TapOn("buttonPrev_envelope");
        Engine.Run(8f);
        Assert.Equal("level_1_throwtutorial", Application.loadedLevelName);
        // Retry sets the restart flag and clears the reward screen's go-to-next state.
        Assert.True(InfoManager.GetInstance().m_IsThisLevelRestarted);
        Assert.Equal(TouchManager.Environment.INGAME, TouchManager.GetInstance().m_Environment);
        Assert.False(ScoreManager.GetInstance().IsRewardGoToNextScreen());
    }

    [Fact]
    public void MenuGoesToTheMenu()
    {
        EndLevel();
        Engine.Run(2f);
        Player.TapOn("buttonMenu_envelope");
        Engine.Run(8f);
        Assert.Equal(LoadingScreenManager.SceneMainMenu, Application.loadedLevelName);
        Assert.Equal(TouchManager.Environment.LEVEL_SELECTION, TouchManager.GetInstance().m_Environment);
    }

    [Fact]
    public void SkipGoesOnToTheUnlockedNextLevel()
    {
        EndLevel();
        Engine.Run(2f);
        Player.TapOn("buttonSkip_envelope");
        Engine.Run(8f);
        Assert.True(InfoManager.GetInstance().IsUnlocked(1));
        Assert.Equal("level_2_rotmill", Application.loadedLevelName);
    }

    [Fact]
    public void BuyShowsWithTheHintAndOpensTheFullVersion()
    {
        EndLevel();
        // The buy button is absent after one second and present after two, and tapping it prints a
        // url request.
        Engine.Run(1f);
        Assert.Null(Player.Where("gui_buttonstageclear_buy"));
        Engine.Run(1f);
        Player.TapOn("gui_buttonstageclear_buy");
        Assert.True(Printed("url: "));
    }

    [Fact]
    public void TheBannerComesAfterTwoAndAHalfSeconds()
    {
        EndLevel();
        // The banner request is checked on both sides of 2.5 s, at 2.3 s and at 2.7 s.
        Engine.Run(2.3f);
        Assert.False(Printed("ads: getShowBanner(LevelFinished"));
        Engine.Run(0.4f);
        Assert.True(Printed("ads: getShowBanner(LevelFinished"));
        // The interstitial's close asks for the banner back, which the reward screen resumes.
        Assert.True(Printed("ads: ResumeBanner()"));
    }

    // With no aliens: the first star at once, 500 a step (5% of 10000) to the second star at 10000,
    // then 5% of (19800 - 10000) a step; the bar fills a third per star.
    [Fact]
    public void CountUpBandsAndStarSteps()
    {
        StartGame(0.1f);
        GameObject screen = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Game_Logic/GUI/_GUI_REWARD/gui_rewardscreen", typeof(GameObject)));
        Transform shield = screen.transform.Find("shield");
        Transform bar = shield.Find("bar/progressbar");
        RewardAnimation reward = new GameObject("reward").AddComponent<RewardAnimation>();
        // The target is 25000, above the 20000 ceiling passed to every update, so the count runs
        // on past the third star.
        reward.AddTargetScore(25000);

        // The first update draws 00000 in five digits, lights the first star and returns false
        // because the count is not finished.
        Assert.False(reward.UpdateRewardScore(shield, 20000));
        Assert.Equal("00000", Score(shield));
        Assert.True(Shown(shield, "Star_A"));
        reward.UpdateRewardScore(shield, 20000);
        Assert.Equal("01000", Score(shield));
        // The bar is a third for the first star plus 1000 of the next 10000 scaled to a third:
        // 0.3333 + 0.0333 = 0.3667.
        Assert.Equal(1f / 3f + 1000f / 30000f, bar.localScale.x, 4);

        while (!Shown(shield, "Star_B")) reward.UpdateRewardScore(shield, 20000);
        Assert.Equal("10000", Score(shield));
        Assert.Equal(2f / 3f, bar.localScale.x, 4);
        reward.UpdateRewardScore(shield, 20000);
        Assert.Equal("10980", Score(shield));
        // 2/3 + 980/9800/3 = 0.6667 + 0.0333 = 0.7.
        Assert.Equal(0.7f, bar.localScale.x, 4);

        while (!Shown(shield, "Star_C")) reward.UpdateRewardScore(shield, 20000);
        Assert.Equal("19800", Score(shield));
        reward.UpdateRewardScore(shield, 20000);
        // Past the third star the bar stays full at 1.
        Assert.Equal(1f, bar.localScale.x);

        // The count goes on to the 25000 target, and once there it keeps returning true with the
        // score unchanged.
        while (!reward.UpdateRewardScore(shield, 20000)) { }
        Assert.Equal("25000", Score(shield));
        Assert.True(reward.UpdateRewardScore(shield, 20000));
        Assert.Equal("25000", Score(shield));
    }

    /// <summary>
    /// Sets the four ScoreManager fields the hint choice reads and opens a hint bubble. It checks
    /// the bubble's text against the newest entry in m_LastTenHints and returns that key.
    /// </summary>
    private static Key Hint(RewardAnimation reward, int stars, int hiScoreDelta, int notUsedBalls, int shotStars)
    {
        ScoreManager score = ScoreManager.GetInstance();
        score.m_EarnedRewardStars = stars;
        score.m_HiScoreDelta = hiScoreDelta;
        score.m_NotUsedBalls = notUsedBalls;
        score.m_ShootedStars = shotStars;
        GameObject bubble = reward.InitAlienHint(true);
        List<Key> last = InfoManager.GetInstance().m_LastTenHints;
        Assert.Equal(TextsFile.GetText(last[last.Count - 1]), Text(bubble.transform.GetChild(0).GetChild(0).GetChild(0)));
        return last[last.Count - 1];
    }

    // Outside the levels (index under 2), HINT_ONESTARS_4 and HINT_RANDOM_11 are left out.
    [Fact]
    public void HintChoiceRules()
    {
        StartGame(0.1f);
        RewardAnimation reward = new GameObject("reward").AddComponent<RewardAnimation>();
        // Two stars with two balls left and three stars shot always pick HINT_TWO_STARS_1.
        Assert.Equal(Key.HINT_TWO_STARS_1, Hint(reward, 2, 0, 2, 3));
        // Three stars with a negative high-score delta pick the category's single hint.
        Assert.Equal(Key.HINT_GOING_TO_BETTER_HS, Hint(reward, 3, -1, 0, 0));
        // Its only hint used up, the category draws from itself and the random hints.
        Key again = Hint(reward, 3, -1, 0, 0);
        Assert.True(again == Key.HINT_GOING_TO_BETTER_HS || (again >= Key.HINT_RANDOM_1 && again <= Key.HINT_RANDOM_10));
        // Using that single hint up sets the category's used-all flag.
        Assert.True(InfoManager.GetInstance().m_UsedAllFromCategorie[(int)RewardAnimation.hintState.THREE_STARS_NO_HISCORE]);
        Assert.Contains(Hint(reward, 3, 0, 0, 0), new[] { Key.HINT_THREE_STARS_3, Key.HINT_THREE_STARS_4, Key.HINT_RANDOM_12_FREE, Key.HINT_RANDOM_13_FREE, Key.HINT_RANDOM_14_FREE, Key.HINT_RANDOM_15_FREE, Key.HINT_RANDOM_16_FREE });
        // With two stars, unused balls and no stars shot the choice stays among the _B hints; one
        // star with shot stars stays among the _S hints.
        Assert.Contains(Hint(reward, 2, 0, 2, 0), new[] { Key.HINT_TWO_STARS_5_B, Key.HINT_TWO_STARS_6_B, Key.HINT_TWO_STARS_7_B });
        Assert.Contains(Hint(reward, 1, 0, 1, 3), new[] { Key.HINT_TWO_STARS_2_S, Key.HINT_TWO_STARS_3_S, Key.HINT_TWO_STARS_4_S });
        // Unused hints first: three one-star results get the three allowed one-star hints.
        HashSet<Key> oneStar = new HashSet<Key> { Hint(reward, 1, 0, 0, 0), Hint(reward, 1, 0, 0, 0), Hint(reward, 1, 0, 0, 0) };
        Assert.Equal(new HashSet<Key> { Key.HINT_ONESTARS_1, Key.HINT_ONESTARS_2, Key.HINT_ONESTARS_3 }, oneStar);
        // Zero stars draw only from these three random hints.
        Assert.Contains(Hint(reward, 0, 0, 0, 0), new[] { Key.HINT_RANDOM_6, Key.HINT_RANDOM_7, Key.HINT_RANDOM_9 });

        // After the go-to-next-screen flag is set, InitAlienHint makes no bubble and returns null.
        ScoreManager.GetInstance().EndRewardGoToNextScreen();
        Assert.Null(reward.InitAlienHint(true));
    }
}
