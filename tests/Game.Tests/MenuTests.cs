/*
 * Covers the main menu through the running game: episode select with its star bar and slider, the
 * level grid built from saved progress, castle taps that play a sound or start the loading screen,
 * back navigation, the menu's buttons, and which sounds play under the saved options.
 * StartWithSave writes options and packed level words into PlayerPrefs, then starts again so the
 * game reads them. Word turns a text key into the line the screen shows in the current language.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The menu, the loading screen and the sounds, driven with the player's commands.
/// </summary>
public class MenuTests : GameTest
{
    static LevelSelectionManager Menu { get { return LevelSelectionManager.GetInstance(); } }

    static bool OnScreen(string line)
    {
        return Player.Screen().Exists(l => l.StartsWith(line));
    }

    static string Word(StringConst.STR_KEY key)
    {
        // Looking up the text, not a fixed English string, keeps the check valid in any language.
        return "word \"" + TextsFile.GetText(key) + "\"";
    }

    // Saves the options and the packed level words the way the game does, then starts the game on them.
    void StartWithSave(int options, params int[] levels)
    {
        // The first start creates InfoManager and this test's prefs, so level names can be looked
        // up and the values land in this test's file.
        StartGame();
        PlayerPrefs.SetInt("opts", options);
        PlayerPrefs.SetInt("exp", 1);
        for (int i = 0; i < levels.Length; i++)
        {
            PlayerPrefs.SetInt(InfoManager.GetInstance().GetLevelName(i), levels[i]);
        }
        // The values are saved before the second StartGame reads them as a returning player's
        // progress.
        PlayerPrefs.Save();
        StartGame();
    }

    [Fact]
    public void StartsOnEpisodeSelectWithStarBarAndTexts()
    {
        StartGame();

        Assert.Equal(LevelSelectionManager.MenuState.MS_EPISODE_SELECT, Menu.m_MenuState);
        Assert.Equal(TouchManager.Environment.LEVEL_SELECTION, TouchManager.GetInstance().m_Environment);
        // A fresh profile starts with no stars out of 45.
        Assert.True(OnScreen("word \"0/45\""));
        Assert.True(OnScreen(Word(StringConst.STR_KEY.TRY_ME)));
    }

    [Fact]
    public void SwipeMovesBetweenEpisodesAndTheSliderDotFollows()
    {
        StartGame();
        Transform slider = Menu.transform.Find("gui_episodes_slider");

        // A 700-pixel swipe left moves to episode 1. The slider's children go by episode + 1, so
        // the dot sits in child 2.
        Run("drag 800 320 100 320", "wait 1");
        Assert.Equal(1, InfoManager.GetInstance().m_CurrentEpisode);
        Assert.Equal(1, slider.GetChild(2).childCount);
        Assert.True(OnScreen(Word(StringConst.STR_KEY.MORE_LEVELS)));
        // A tap on the background after a swipe leaves the episode.
        Run("tap 150 560", "wait 1");
        Assert.Equal(1, InfoManager.GetInstance().m_CurrentEpisode);

        Run("drag 100 320 800 320", "wait 1");
        Assert.Equal(0, InfoManager.GetInstance().m_CurrentEpisode);
        Assert.Equal(1, slider.GetChild(1).childCount);
        Assert.Equal(0, slider.GetChild(2).childCount);

        // A short drag snaps back.
        Run("drag 400 320 500 320", "wait 1");
        Assert.Equal(0, InfoManager.GetInstance().m_CurrentEpisode);
        // A 100-pixel drag is too short to change episode, and the card is centred again at x 480.
        Assert.Equal("button gui_episode_unlocked at 480 320", Player.Screen().Find(l => l.StartsWith("button gui_episode_unlocked at 480")));
    }

    [Fact]
    public void EpisodeCardOpensItsLevelGridFromTheSavedProgress()
    {
        // Levels 1 to 3 unlocked, with 3, 2 and no stars.
        StartWithSave(3, 1 | 3 << 1, 1 | 2 << 1, 1);
        Assert.True(OnScreen("word \"5/45\""));

        Run("tap 480 320", "wait 1");

        Assert.Equal(LevelSelectionManager.MenuState.MS_LEVEL_SELECT, Menu.m_MenuState);
        List<string> screen = Player.Screen();
        // The numbers go up to 3, the last unlocked level, and 4 is not shown.
        Assert.Contains(screen, l => l.StartsWith("word \"3\""));
        Assert.DoesNotContain(screen, l => l.StartsWith("word \"4\""));
        Assert.Contains(screen, l => l.StartsWith("word \"5/45\""));
        Transform levels = Menu.transform.Find("GUI_LevelSelect/EP1/levels");
        // Level 1 with three stars shows C. Level 2 with two shows B but not C. Level 3 with none
        // does not show even A.
        Assert.True(levels.GetChild(0).Find("gui_stagestarC").gameObject.active);
        Assert.False(levels.GetChild(1).Find("gui_stagestarC").gameObject.active);
        Assert.True(levels.GetChild(1).Find("gui_stagestarB").gameObject.active);
        Assert.False(levels.GetChild(2).Find("gui_stagestarA").gameObject.active);
        // Level 4 is locked: its castle object is off and its lock is on.
        Assert.False(levels.GetChild(3).gameObject.active);
        Assert.True(levels.GetChild(3).Find("gui_stage_locked").gameObject.active);
    }

    [Fact]
    public void LockedCastlePlaysTheLockSound()
    {
        StartGame();
        Run("tap 480 320", "wait 1");

        Player.TapOn("gui_stage_locked");

        Assert.True(Printed("audio: play TS_LevelUnlocked_1a"));
        // No loading screen is made for a locked castle.
        Assert.False(LoadingScreenManager.HasInstance());
    }

    [Fact]
    public void UnlockedCastleShowsTheLoadingScreenAndLoadsItsLevel()
    {
        StartGame();
        Run("tap 480 320", "wait 1");

        Player.TapOn("gui_menucastle_1");
        // The tap switches to LOADING at once.
        Assert.Equal(TouchManager.Environment.LOADING, TouchManager.GetInstance().m_Environment);

        Run("wait 0.7");
        // After 0.7 s the loading screen shows the number and the upper-cased caption, as "1. "
        // followed by the caption, and plays level 1's theme.
        Assert.True(OnScreen("word \"1. " + InfoManager.GetInstance().GetLevelCaption(0).ToUpper() + "\""));
        Assert.True(Printed("audio: play TS_LevelTheme_1a"));

        Run("wait 1");
        // One more second and the scene of level 1 is loaded.
        Assert.Equal(InfoManager.GetInstance().GetLevelName(0), Application.loadedLevelName);
    }

    [Fact]
    public void BackButtonAndBackKeyReturnToEpisodeSelectWhereBackAsksToExit()
    {
        StartGame();
        Run("tap 480 320", "wait 1");

        Player.TapOn("_gui_episodes_back");
        Assert.Equal(LevelSelectionManager.MenuState.MS_EPISODE_SELECT, Menu.m_MenuState);
        Assert.Null(Player.Where("_gui_episodes_back"));

        // In the level grid the back key also returns to episode select.
        Run("wait 1", "tap 480 320", "wait 1", "key escape", "wait 0.5");
        Assert.Equal(LevelSelectionManager.MenuState.MS_EPISODE_SELECT, Menu.m_MenuState);

        Run("key escape", "wait 0.5");
        // On episode select the back key opens the exit prompt instead.
        Assert.Equal(PopupManager.PopupWindow.ANDROID_BACKBUTTON_EXITAPP, PopupManager.GetInstance().m_CurrentWindow);
    }

    [Fact]
    public void MoreGamesButtonOnTheTitleCallsTheReferralStore()
    {
        StartGame();
        // Swiping right from episode 0 reaches the title page, episode -1.
        Run("drag 100 320 900 320", "wait 1");
        Assert.Equal(-1, InfoManager.GetInstance().m_CurrentEpisode);

        Transform button = Menu.transform.Find("GUI_EpisodesSelect/gui_menucastle_0/7_moreCytera").GetChild(0);
        // The tap point comes from projecting the button's world position through the orthographic
        // GUI camera.
        Player.Tap(InfoManager.GetInstance().GetOrthoCam().WorldToScreenPoint(button.position));

        Assert.Contains(Engine.Printed, l => l.StartsWith("java: ") && l.Contains(".referralStore("));
    }

    [Fact]
    public void LogoButtonUnlocksAllLevels()
    {
        StartGame();
        Run("drag 100 320 900 320", "wait 1");

        Player.TapOn("gui_menu_logo");

        // Level index 14, the fifteenth level, is unlocked, and bit 0 of its saved word is set.
        Assert.True(InfoManager.GetInstance().IsUnlocked(14));
        Assert.Equal(1, PlayerPrefs.GetInt(InfoManager.GetInstance().GetLevelName(14)) & 1);
    }

    [Fact]
    public void TapsReachTheAnalyticsBridge()
    {
        StartGame();

        Run("tap 480 320");

        // Tapping the episode card reports a navigation event with the card's context through the
        // Java bridge.
        Assert.Contains(Engine.Printed, l => l.StartsWith("java: ") && l.Contains("logAnalyticsEventWithContext(navigation_action, button_pressed,Menu Episode"));
    }

    [Fact]
    public void SoundsFollowTheSavedOptions()
    {
        // Music on, sounds off.
        StartWithSave(1);
        Run("tap 480 320");
        Assert.True(Printed("audio: play TS_MenuTheme_1a"));
        Assert.False(Printed("audio: play TS_CheckLevel_1a"));

        // Music off, sounds on.
        StartWithSave(2);
        Run("tap 480 320");
        Assert.False(Printed("audio: play TS_MenuTheme_1a"));
        Assert.True(Printed("audio: play TS_CheckLevel_1a"));
    }

    [Fact]
    public void RewardSoundsStopAloneAndLoadingStopsTheRest()
    {
        StartGame();
        SfxManager sfx = SfxManager.GetInstance();
        sfx.Play(SfxManager.Sounds.TS_StarRewards_1a, 1f, 0.8f);
        sfx.Play(SfxManager.Sounds.TS_Button1_1a, 1f, 0.8f);

        // Only the reward-screen sound stops; the button sound keeps playing.
        sfx.StopRewardsScreenSounds();
        Assert.True(Printed("audio: stop TS_StarRewards_1a"));
        Assert.False(Printed("audio: stop TS_Button1_1a"));

        // Stopping the handling list stops the button sound but leaves the menu theme alone.
        sfx.StopAllSfxInHandlingList();
        Assert.True(Printed("audio: stop TS_Button1_1a"));
        Assert.False(Printed("audio: stop TS_MenuTheme_1a"));
    }
}
