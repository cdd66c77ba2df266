/*
 * Tests the progress store InfoManager keeps. They cover the level table, stars and unlocks earned
 * from a score, episode unlocks, the packed integers written to PlayerPrefs, reset and unlock-all,
 * and the option bit fields. Every test starts from Boot, which starts the engine and then
 * initialises InfoManager and the texts table in that order. Calling Boot a second time reads back
 * whatever Save or Reset wrote, which is how the round-trip tests check persistence.
 */
using UnityEngine;
using Xunit;

public class ProgressTests : GameTest
{
    /// <summary>
    /// Starts the main menu scene at 960x640 on the shared prefs path, then initialises InfoManager
    /// before the texts table, because level captions are read from that table.
    /// </summary>
    private InfoManager Boot()
    {
        Engine.Start(LoadingScreenManager.SceneMainMenu, name => { }, 960, 640, m_PrefsPath);
        InfoManager.GetInstance().Init();
        TextsFile.GetInstance().Init(true);
        return InfoManager.GetInstance();
    }

    [Fact]
    public void LevelTableFollowsLoadScoreTable()
    {
        InfoManager info = Boot();
        // Levels are numbered from zero, so index 1 is the second level and index 14 is the last
        // of the 15.
        Assert.Equal(15, info.GetLevelsCount());
        Assert.Equal("level_2_rotmill", info.GetLevelName(1));
        Assert.Equal(14, info.GetLevelIndex("level_15_cyrcletrain"));
        Assert.Equal(-1, info.GetLevelIndex("no_such_level"));
        Assert.Equal(5, info.GetBallCount("level_1_throwtutorial", 1));
        Assert.Equal(2, info.GetBallCount("level_2_rotmill", 3));
        Assert.Equal(InfoManager.BallType.TYPE_ImpactBall, info.GetBallType("level_9_impacttutorial", 0));
        // A ball slot the level doesn't fill reads back as TYPE_Invalid instead of throwing.
        Assert.Equal(InfoManager.BallType.TYPE_Invalid, info.GetBallType("level_9_impacttutorial", 4));
        // On a fresh boot only the first level is unlocked.
        Assert.True(info.IsUnlocked(0));
        Assert.False(info.IsUnlocked(1));
        Assert.Equal("Rot Mill", info.GetLevelCaption(1));
    }

    [Fact]
    public void StarsComeFromScoreAndUnlockTheNextLevel()
    {
        InfoManager info = Boot();
        // 0 aliens, 4 balls, 2 for three stars: the ceiling is 2 * 2500 + 15000.
        Assert.Equal(20000, info.SetTopStarScore("level_2_rotmill", 10000, 0));
        Assert.Equal(2, info.GetTopStarScore(1));
        Assert.True(info.IsUnlocked(2));
        // A lower later score leaves both the stored stars and the high score where they were.
        info.SetTopStarScore("level_2_rotmill", 500, 0);
        Assert.Equal(2, info.GetTopStarScore(1));
        Assert.Equal(10000, info.GetHighScore("level_2_rotmill"));
        // In these two calls the return value is the ceiling, or the score itself once it passes
        // the ceiling.
        Assert.Equal(25000, info.SetTopStarScore("level_2_rotmill", 25000, 0));
        Assert.Equal(3, info.GetTopStarScore(1));
        // Against a 20000 ceiling, 2000 is the lowest one-star score and 19800 already earns three
        // stars.
        Assert.Equal(3, info.GetEarnedStars(19800, 20000, 4));
        Assert.Equal(2, info.GetEarnedStars(12000, 20000, 4));
        Assert.Equal(1, info.GetEarnedStars(2000, 20000, 4));
        Assert.Equal(0, info.GetEarnedStars(1999, 20000, 4));
    }

    [Fact]
    public void EpisodesUnlockByTotalStarsBelowTheComingSoonEpisode()
    {
        InfoManager info = Boot();
        Assert.True(info.IsEpisodeUnlocked(0));
        // One star short of the episode 2 threshold reports no episode at all (-1).
        Assert.Equal(-1, info.CheckIfUnlockEpisode(LevelSelectionManager.STARS_TO_UNLOCK_EPISODE_2 - 1, -1));
        // Episode 1 is the coming-soon card's neighbour: it is reported but stays locked.
        Assert.Equal(1, info.CheckIfUnlockEpisode(LevelSelectionManager.STARS_TO_UNLOCK_EPISODE_2, -1));
        Assert.False(info.IsEpisodeUnlocked(1));
    }

    [Fact]
    public void ProgressIsSavedPackedAndLoadedBack()
    {
        InfoManager info = Boot();
        info.SetTopStarScore("level_1_throwtutorial", 10000, 0);
        info.SetOption(InfoManager.OptionsMenu.LANGUAGE, 3);
        info.Save();
        // Each level is packed as bit 0 for unlocked, bits 1 to 3 for stars and the high score
        // from bit 4 up: 1 + 4 + 160000 = 160005.
        Assert.Equal(1 | (2 << 1) | (10000 << 4), PlayerPrefs.GetInt("level_1_throwtutorial"));
        // The level after a starred one is saved with only its unlock bit set.
        Assert.Equal(1, PlayerPrefs.GetInt("level_2_rotmill"));

        info = Boot();
        Assert.Equal(2, info.GetTopStarScore(0));
        Assert.Equal(10000, info.GetHighScore("level_1_throwtutorial"));
        Assert.True(info.IsUnlocked(1));
        Assert.False(info.IsUnlocked(2));
        Assert.Equal(3, info.GetOptionValue(InfoManager.OptionsMenu.LANGUAGE));
    }

    [Fact]
    public void ResetAndUnlockAllRewriteEveryLevel()
    {
        InfoManager info = Boot();
        info.SetTopStarScore("level_1_throwtutorial", 20000, 0);
        // Reset writes PlayerPrefs itself, with no call to Save: every level is zeroed and only
        // the first stays unlocked.
        info.Reset();
        Assert.Equal(0, info.GetTopStarScore(0));
        Assert.True(info.IsUnlocked(0));
        Assert.False(info.IsUnlocked(1));
        Assert.Equal(1, PlayerPrefs.GetInt("level_1_throwtutorial"));

        info.UnlockAll();
        Assert.True(info.IsUnlocked(14));
        // UnlockAll also persists without Save, so the reboot still sees level 14 unlocked.
        info = Boot();
        Assert.True(info.IsUnlocked(14));
    }

    [Fact]
    public void OptionBitsKeepTheirOwnFields()
    {
        InfoManager info = Boot();
        info.SetOption(InfoManager.OptionsMenu.MUSIC, 0);
        info.SetOption(InfoManager.OptionsMenu.LANGUAGE, 6);
        Assert.Equal(0, info.GetOptionValue(InfoManager.OptionsMenu.MUSIC));
        Assert.Equal(1, info.GetOptionValue(InfoManager.OptionsMenu.SOUNDS));
        Assert.Equal(6, info.GetOptionValue(InfoManager.OptionsMenu.LANGUAGE));
        // Setting the music option also switches SfxManager's music flag at once.
        Assert.Equal(0, SfxManager.GetInstance().m_MusicOnOff);
        info.Save();
        // Options pack music into bit 0, sounds into bit 1 and language from bit 2 up: 0 + 2 + 24
        // = 26.
        Assert.Equal(2 | (6 << 2), PlayerPrefs.GetInt("opts"));
    }
}
