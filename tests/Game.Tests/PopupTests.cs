/*
 * Exercises PopupManager through the running game: the options popup and its toggles, language
 * cycling, profile reset, credits links that pass through a leave-the-app prompt, delayed popups,
 * and which window the back key or exit leads to. The helpers tap a named button and run 0.2 s so
 * the popup change settles, press the back key with a wait, count printed lines, and read the
 * current window and environment fresh on each use. The last tests enter levels from the menu to
 * check the in-level back prompt and the fireworks popup after level 15.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Window = PopupManager.PopupWindow;

public class PopupTests : GameTest
{
    private static Window Current { get { return PopupManager.GetInstance().m_CurrentWindow; } }

    private static TouchManager.Environment Environment { get { return TouchManager.GetInstance().m_Environment; } }

    private static void Tap(string button)
    {
        Player.TapOn(button);
        // The 0.2 s after each tap let the popup change finish before the test looks at it.
        Engine.Run(0.2f);
    }

    private static void Back()
    {
        // The back key is taken once per 10 frames.
        Run("key escape", "wait 0.2");
    }

    private static int Count(string start)
    {
        // Counts every printed line with that start, so a test can compare the count before and
        // after an action.
        return Engine.Printed.FindAll(line => line.StartsWith(start)).Count;
    }

    private static bool Shown(string text)
    {
        // The whole word must match, closing quote included, so a longer text that starts the same
        // way does not count.
        return Player.Screen().Exists(line => line.StartsWith("word \"" + text + "\""));
    }

    private void OpenOptions()
    {
        StartGame();
        Tap("menuOptions");
        Assert.Equal(Window.MENU_OPTIONS, Current);
        Assert.Equal(TouchManager.Environment.POPUP, Environment);
    }

    private static bool Checked(string toggle)
    {
        // A toggle is on when its checked-mark child is active.
        return GameObject.Find("gui_popup_options").transform.Find(toggle + "/gui_button_checked").gameObject.active;
    }

    [Fact]
    public void OptionsTogglesSaveAndStopOrStartTheTheme()
    {
        OpenOptions();
        // The menu is hidden under the options.
        Assert.Null(Player.Where("gui_episode_unlocked"));
        Assert.True(Checked("musicOnOff"));

        // The menu started the theme once. Turning music off stops it and clears bit 0 of opts.
        Assert.Equal(1, Count("audio: play TS_MenuTheme"));
        Tap("musicOnOff");
        Assert.False(Checked("musicOnOff"));
        Assert.Equal(0, PlayerPrefs.GetInt("opts") & 1);
        Assert.Equal(1, Count("audio: stop TS_MenuTheme"));
        Tap("musicOnOff");
        Assert.True(Checked("musicOnOff"));
        Assert.Equal(1, InfoManager.GetInstance().GetOptionValue(InfoManager.OptionsMenu.MUSIC));
        // Turning music back on sets MUSIC to 1 and plays the theme a second time.
        Assert.Equal(2, Count("audio: play TS_MenuTheme"));

        Tap("sfxOnOff");
        Assert.False(Checked("sfxOnOff"));
        Assert.Equal(0, PlayerPrefs.GetInt("opts") & 2);
        // Turning sounds off clears bit 1 of opts and the sound manager's switch.
        Assert.Equal(0, SfxManager.GetInstance().m_SoundOnOff);

        // The return restores the menu.
        Tap("confirm");
        Assert.Equal(Window.NO_WINDOW, Current);
        Assert.Equal(TouchManager.Environment.LEVEL_SELECTION, Environment);
        Assert.NotNull(Player.Where("gui_episode_unlocked"));
        Assert.NotNull(Player.Where("menuOptions"));
    }

    [Fact]
    public void LanguageCyclesThroughTheSevenLanguages()
    {
        OpenOptions();
        var seen = new List<TextsFile.lang>();
        // Starting from EN, each tap steps to the next language, and seven taps go round to EN
        // again.
        for (int i = 0; i < 7; i++)
        {
            Tap("language");
            seen.Add(TextsFile.GetCurrentLang());
            // The language index sits in bits 2 to 5 of opts, read by masking with 0x3C and
            // shifting right by 2. For example, opts 0x0B gives 0x08 >> 2 = 2.
            Assert.Equal((int)TextsFile.GetCurrentLang(), (PlayerPrefs.GetInt("opts") & 0x3C) >> 2);
            Assert.True(Shown(TextsFile.GetText(StringConst.STR_KEY.LANGUAGE)));
            Assert.True(Shown(TextsFile.GetText(StringConst.STR_KEY.RESET_PROFILE)));
            // After the first change, the menu underneath is checked for the new language, then
            // the options are opened again.
            if (i == 0)
            {
                Tap("confirm");
                Assert.True(Shown(TextsFile.GetText(StringConst.STR_KEY.TRY_ME)));
                Tap("menuOptions");
            }
        }
        Assert.Equal(new[] { TextsFile.lang.DE, TextsFile.lang.ES, TextsFile.lang.FR, TextsFile.lang.IT, TextsFile.lang.NL, TextsFile.lang.RU, TextsFile.lang.EN }, seen);
    }

    [Fact]
    public void ResetProfileAsksThenClearsTheProgress()
    {
        StartGame();
        // Every level is unlocked first, so the reset has progress to clear.
        InfoManager.GetInstance().UnlockAll();
        Tap("menuOptions");
        Tap("resetProfile");
        Assert.Equal(Window.RESET_PROFILE_CONFIRM, Current);
        // Exit on the confirmation returns to options and keeps the progress.
        Tap("exit");
        Assert.Equal(Window.MENU_OPTIONS, Current);
        Assert.True(InfoManager.GetInstance().IsUnlocked(1));

        Tap("resetProfile");
        Tap("confirm");
        Assert.Equal(Window.NO_WINDOW, Current);
        Assert.Equal(TouchManager.Environment.LEVEL_SELECTION, Environment);
        Assert.False(InfoManager.GetInstance().IsUnlocked(1));
        // A confirmed reset closes the popups and zeroes the saved word of level 2.
        Assert.Equal(0, PlayerPrefs.GetInt(InfoManager.GetInstance().GetLevelName(1)));
        // The level grid shows the levels locked again.
        Run("tap 480 320", "wait 2");
        Assert.NotNull(Player.Where("gui_stage_locked"));
    }

    [Fact]
    public void CreditsLinksAskToLeaveThenOpenTheirPage()
    {
        OpenOptions();
        // The unlockAll button opens the credits and privacy window.
        Tap("unlockAll");
        Assert.Equal(Window.CREDITS_AND_PRIVACY, Current);
        var opened = new HashSet<string>();
        foreach (string link in new[] { "term", "privacy", "CyteraVisitUs", "CustomerSupport" })
        {
            Tap(link);
            Assert.Equal(Window.EXIT_APP_TO_WEB, Current);
            // Each link asks first. Confirming prints exactly one url line and returns to the
            // credits.
            int before = Count("url: ");
            Tap("confirm");
            Assert.Equal(before + 1, Count("url: "));
            opened.Add(Engine.Printed.FindLast(line => line.StartsWith("url: ")));
            Assert.Equal(Window.CREDITS_AND_PRIVACY, Current);
        }
        // Four different urls mean each link opened its own page.
        Assert.Equal(4, opened.Count);
        Tap("confirm");
        Assert.Equal(Window.MENU_OPTIONS, Current);
        Tap("confirm");
        Assert.Equal(Window.NO_WINDOW, Current);
    }

    [Fact]
    public void BuyFullVersionOpensItsAddress()
    {
        StartGame();
        Tap("gui_button_buyfullversion");
        // From the menu the button opens the address at once. From options it does the same, and
        // options stays open.
        Assert.Equal(1, Count("url: "));
        Tap("menuOptions");
        Tap("gui_button_buyfullversion");
        Assert.Equal(2, Count("url: "));
        Assert.Equal(Window.MENU_OPTIONS, Current);
    }

    [Fact]
    public void ComingSoonEpisodeShowsMoreLevelsThenTheMenu()
    {
        StartGame();
        // A 600-pixel swipe left reaches the next episode, whose card opens the more-levels popup
        // and hides the menu.
        Run("drag 800 320 200 320", "wait 1");
        Run("tap 480 320", "wait 0.5");
        Assert.Equal(Window.MORE_LEVELS_SCREEN, Current);
        Assert.Null(Player.Where("menuOptions"));
        Tap("confirm");
        Assert.Equal(Window.NO_WINDOW, Current);
        Assert.Equal(TouchManager.Environment.LEVEL_SELECTION, Environment);
        Assert.NotNull(Player.Where("gui_episode_unlocked"));
    }

    [Fact]
    public void BackKeyOnEpisodeSelectAsksToQuit()
    {
        StartGame();
        // The first back opens the quit prompt and the second closes it without quitting; only
        // confirm requests the quit.
        Back();
        Assert.Equal(Window.ANDROID_BACKBUTTON_EXITAPP, Current);
        Back();
        Assert.Equal(Window.NO_WINDOW, Current);
        Assert.Equal(TouchManager.Environment.LEVEL_SELECTION, Environment);
        Assert.False(Engine.QuitRequested);
        Back();
        Tap("confirm");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void DelayedPopupsOpenInQueueOrderWhenNoneIsOpen()
    {
        OpenOptions();
        // The OK popup is queued first with a 1 s delay and the coming-soon window second with 0.5
        // s. After 1.5 s both are due, but options is still open, so neither shows.
        PopupManager.GetInstance().CreateOkPopup(StringConst.STR_KEY.NEW_ACHIEVEMENT, "", 1f);
        PopupManager.GetInstance().CreateWindow(Window.UNLOCK_EP_COMING_SOON, Window.NO_WINDOW, null, 0.5f);
        Engine.Run(1.5f);
        Assert.Equal(Window.MENU_OPTIONS, Current);
        Tap("confirm");
        // The head of the queue opens first, though the one behind it was due earlier.
        Assert.Equal(Window.OK_POPUP, Current);
        Tap("exit");
        Assert.Equal(Window.UNLOCK_EP_COMING_SOON, Current);
        Tap("exit");
        Assert.Equal(Window.NO_WINDOW, Current);
        Assert.Equal(TouchManager.Environment.LEVEL_SELECTION, Environment);
    }

    [Fact]
    public void BackTargetsOfDismissedPopups()
    {
        OpenOptions();
        // Back on the options and on the credits is their return.
        Tap("unlockAll");
        Back();
        Assert.Equal(Window.MENU_OPTIONS, Current);
        Tap("unlockAll");
        Tap("privacy");
        Tap("exit");
        Assert.Equal(Window.CREDITS_AND_PRIVACY, Current);
        Back();
        Back();
        Assert.Equal(Window.NO_WINDOW, Current);

        // The unlock popup is an OK popup; the coming-soon one leads to the web and back to itself.
        PopupManager.GetInstance().CreateWindow(Window.UNLOCK_EP_2);
        Assert.Equal(Window.OK_POPUP, Current);
        Tap("exit");
        Assert.Equal(Window.NO_WINDOW, Current);
        PopupManager.GetInstance().CreateWindow(Window.UNLOCK_EP_COMING_SOON);
        Tap("confirm");
        // Confirm on coming-soon opens the web prompt, and exit on that prompt goes back to
        // coming-soon.
        Assert.Equal(Window.EXIT_APP_TO_WEB, Current);
        Tap("exit");
        Assert.Equal(Window.UNLOCK_EP_COMING_SOON, Current);
        Tap("confirm");
        Tap("confirm"); // the web prompt opens the page and closes
        Assert.Equal(Window.NO_WINDOW, Current);
        Assert.Equal(TouchManager.Environment.LEVEL_SELECTION, Environment);
        // Only the one confirmed web prompt opened a page.
        Assert.Equal(1, Count("url: "));
    }

    private static void StartLevel(int number)
    {
        // Opens the first episode's grid, taps the castle, and runs 6 s so loading and the title
        // are over.
        Run("tap 480 320", "wait 2");
        Tap("gui_menucastle_" + number);
        Engine.Run(6f);
        Assert.Equal(TouchManager.Environment.INGAME, Environment);
    }

    [Fact]
    public void BackKeyInALevelPausesWithBackToMenu()
    {
        StartGame();
        StartLevel(1);
        Back();
        Assert.Equal(Window.ANDROID_BACKBUTTON_BACKTOMENU, Current);
        // The back prompt pauses the game with time scale 0. Exit restores the level's own time
        // scale.
        Assert.Equal(0f, Time.timeScale);
        Tap("exit");
        Assert.Equal(Window.NO_WINDOW, Current);
        Assert.Equal(TouchManager.Environment.INGAME, Environment);
        Assert.Equal(InfoManager.GetInstance().m_InGameTimeScale, Time.timeScale);

        Back();
        Tap("confirm");
        Engine.Run(6f);
        // Confirm goes back to the menu, where the time scale is 1.
        Assert.Equal(LoadingScreenManager.SceneMainMenu, Application.loadedLevelName);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void EpisodeEndShowsFireworksThenMoreLevelsInTheMenu()
    {
        StartGame();
        InfoManager.GetInstance().UnlockAll();
        // UnlockAll lets the castle of level 15 be tapped.
        StartLevel(15);
        // Drags shoot until the level leaves INGAME, six at most.
        for (int i = 0; i < 6 && Environment == TouchManager.Environment.INGAME; i++)
        {
            Run("drag 480 300 300 200", "wait 4");
        }
        // A fixed seed makes the fireworks colours the same on every run.
        Random.seed = 1;
        Tap("buttonNext_envelope");
        Engine.Run(2f);
        Assert.Equal(Window.EPISODE1_END, Current);
        // Every one of the four colours is picked.
        foreach (string colour in new[] { "Blue", "Red", "Orange", "Green" })
        {
            Assert.Contains(Object.FindObjectsOfType(typeof(GameObject)), o => o.name.StartsWith("FX_Fireworks" + colour));
        }
        Tap("confirm");
        Engine.Run(6f);
        Assert.Equal(LoadingScreenManager.SceneMainMenu, Application.loadedLevelName);
        // Back in the menu, the more-levels popup follows and the fireworks are gone.
        Assert.Equal(Window.MORE_LEVELS_SCREEN, Current);
        Assert.DoesNotContain(Object.FindObjectsOfType(typeof(GameObject)), o => o.name.StartsWith("FX_Fireworks"));
        Tap("confirm");
        Assert.Equal(Window.NO_WINDOW, Current);
    }
}
