/*
 * Plays level 1 through the running game: the title sequence, the GUI and camera it sets up,
 * aiming and shooting with touches, the retry and menu buttons, and the camera manager's manual,
 * cut-scene, dimming, culling and freeze controls. EnterLevel starts the game, asks the loading
 * screen for level 1, then steps frames until the title has put the touch environment into
 * CUTSCENE. Most tests then run 4.5 s more, so the title is over and the environment is INGAME.
 * The last test loads scenes through its own loader, which adds a two-page tutorial, and follows
 * the taps from the menu into it.
 */
using UnityEngine;
using Xunit;

public class LevelTests : GameTest
{
    /// <summary>
    /// The environment is read fresh on each use, so it follows the state as frames run.
    /// </summary>
    private static TouchManager.Environment Env { get { return TouchManager.GetInstance().m_Environment; } }

    private static bool OnScreen(string start)
    {
        return Player.Screen().Exists(line => line.StartsWith(start));
    }

    // From the menu, the loading screen loads level 1.
    private void EnterLevel()
    {
        StartGame();
        LoadingScreenManager.GetInstance().LoadLevel(1);
        WaitForTitle();
    }

    // Returns once the loaded level's title holds the game.
    private static void WaitForTitle()
    {
        // Steps at most 600 frames and stops early once the environment is CUTSCENE. If that never
        // happens the loop still ends, and the test's own asserts fail.
        for (int i = 0; i < 600 && Env != TouchManager.Environment.CUTSCENE; i++)
        {
            Engine.Frame();
        }
    }

    [Fact]
    public void LevelStartsWithTitleGuiAndCamera()
    {
        EnterLevel();
        Assert.Equal("level_1_throwtutorial", Application.loadedLevelName);
        Assert.True(OnScreen("word \"THROW TUTORIAL\""));
        Assert.True(OnScreen("word \"Ball 5\""));
        // After 0.6 s the in-game buttons are up and the GUI camera is the orthographic one.
        Engine.Run(0.6f);
        Assert.NotNull(Player.Where("gui_retry"));
        Assert.NotNull(Player.Where("gui_menu"));
        Assert.Same(ActionGUIManager.GetInstance().camera, InfoManager.GetInstance().GetOrthoCam());
        Transform cam = Camera.main.transform;
        // The camera sits 0.8 units back along its own forward and 0.41 units up from BuzzManager.
        // Unity's Vector3 == allows a tiny tolerance, so this compare of float results can hold.
        Assert.True(cam.position == BuzzManager.GetInstance().transform.position - cam.forward * 0.8f + Vector3.up * 0.41f);
        Assert.Equal(0, AlienManager.GetInstance().GetSumOfAliens());

        // After 4 more seconds the title has ended by itself and the game is INGAME.
        Engine.Run(4);
        Assert.Equal(TouchManager.Environment.INGAME, Env);
        Assert.False(OnScreen("word \"THROW TUTORIAL\""));
    }

    [Fact]
    public void TouchDuringTitleSkipsItWithoutShooting()
    {
        EnterLevel();
        // A tap that begins and ends during the title only ends the title, so no ball counts as
        // shot.
        Player.Tap(new Vector2(480, 200));
        Engine.Frame();
        Assert.Equal(TouchManager.Environment.INGAME, Env);
        Assert.False(OnScreen("word \"THROW TUTORIAL\""));
        Assert.Equal(0, BallManager.GetInstance().m_ShotBalls);
    }

    [Fact]
    public void RetryReloadsTheLevelAndMenuGoesToTheMenu()
    {
        EnterLevel();
        // The 4.5 s let the title finish before the retry button is tapped.
        Engine.Run(4.5f);
        ActionGUIManager gui = ActionGUIManager.GetInstance();
        Player.TapOn("gui_retry");
        Engine.Run(5);
        Assert.Equal("level_1_throwtutorial", Application.loadedLevelName);
        // The restart is reported to analytics as a game_start of type restart.
        Assert.Contains(Engine.Printed, line => line.Contains("game_start,type,restart"));
        // A reload builds a new ActionGUIManager, so the one held from before must differ.
        Assert.NotSame(gui, ActionGUIManager.GetInstance());
        Assert.NotNull(Player.Where("gui_menu"));

        Player.TapOn("gui_menu");
        Engine.Run(5);
        Assert.Equal(LoadingScreenManager.SceneMainMenu, Application.loadedLevelName);
    }

    [Fact]
    public void DragsAimReleasesShootAndTheLastBallEndsTheLevel()
    {
        EnterLevel();
        Engine.Run(4.5f);
        TouchManager touch = TouchManager.GetInstance();
        Quaternion aim = SlingManager.GetInstance().GetSlingRotation();

        // Held drag: the sling turns over the frames and spends the movement resource.
        Engine.Touch(0, TouchPhase.Began, new Vector2(480, 200));
        Engine.Frame();
        Engine.Touch(0, TouchPhase.Moved, new Vector2(800, 400));
        Engine.Run(0.1f);
        // The resource is spent while the finger is held. After 0.1 s it is below 90, the value it
        // returns to on release, but not below 70.
        Assert.InRange(touch.GetIngameMovementResourcesAmount(), 70f, 88f);
        Engine.Touch(0, TouchPhase.Ended, new Vector2(800, 400));
        Engine.Frame();
        Assert.Equal(1, BallManager.GetInstance().m_ShotBalls);
        // The release shoots one ball and refills the resource to 90.
        Assert.Equal(90f, touch.GetIngameMovementResourcesAmount());
        Assert.True(SlingManager.GetInstance().GetSlingRotation() != aim);
        // The camera looks along the sling: its forward is the sling rotation applied to the world
        // forward axis.
        Assert.True(Camera.main.transform.forward == SlingManager.GetInstance().GetSlingRotation() * Vector3.forward);

        // A release while the ball flies shoots nothing; the back key drops a held aim.
        Player.Tap(new Vector2(480, 200));
        Assert.Equal(1, BallManager.GetInstance().m_ShotBalls);
        // Two seconds let the flying ball finish before a new aim is held.
        Engine.Run(2);
        Engine.Touch(0, TouchPhase.Began, new Vector2(480, 200));
        Engine.Frame();
        // The first cancel drops the held aim and returns true; a second has nothing left to drop.
        Assert.True(touch.m_IngameTouch.CancelBuzzBall());
        Assert.False(touch.m_IngameTouch.CancelBuzzBall());
        Engine.Touch(0, TouchPhase.Ended, new Vector2(480, 200));
        Engine.Frame();
        // The release after the cancel shoots nothing, so the count stays at 1.
        Assert.Equal(1, BallManager.GetInstance().m_ShotBalls);

        // Four more short drags, each followed by 2 s of flight, use up the balls: 1 + 4 = 5.
        for (int i = 0; i < 4; i++)
        {
            Run("drag 480 200 500 220", "wait 2");
        }
        Assert.Equal(5, BallManager.GetInstance().m_ShotBalls);
        Assert.True(OnScreen("word \"Ball 0\""));
        Assert.True(Printed("Shot TYPE_Normal"));
        // With no balls left, the level moves to the reward screen and drops its in-game touch
        // handler.
        Assert.Equal(TouchManager.Environment.REWARD_SCREEN, Env);
        Assert.Null(touch.m_IngameTouch);
    }

    [Fact]
    public void ManualCameraBlendsAndReleasesAndDimWorldFadesInAndOut()
    {
        EnterLevel();
        Engine.Run(4.5f);
        CameraManager manager = CameraManager.GetInstance();
        // The backup camera is made beside the level's camera.
        Transform world = new GameObject("World").transform;
        // The manager is put under a fresh World root, so the children of World can be counted.
        manager.transform.parent = world;
        Vector3 start = Camera.main.transform.position;
        Camera shot = new GameObject("shot").AddComponent<Camera>();
        // The shot camera is disabled, so it serves only as a pose to blend toward.
        shot.enabled = false;
        shot.transform.position = new Vector3(0, 5, -10);

        for (int session = 0; session < 2; session++)
        {
            // The blend takes 1 s. Halfway through, the view lies between start and shot, the
            // environment is CUTSCENE and the retry button is hidden.
            manager.SetManualCamera(shot, 1f);
            Engine.Run(0.5f);
            Assert.Equal(TouchManager.Environment.CUTSCENE, Env);
            Assert.Null(Player.Where("gui_retry"));
            Assert.InRange(Vector3.Distance(Camera.main.transform.position, start), 3f, 9f);
            // After 1.1 s in all the blend is done and the main camera stands at the shot.
            Engine.Run(0.6f);
            Assert.True(Camera.main.transform.position == shot.transform.position);

            // Releasing with a 0.5 s blend brings the camera back to its start and returns the
            // game to INGAME.
            manager.SetManualCamera(null, 0.5f);
            Engine.Run(1);
            Assert.Equal(TouchManager.Environment.INGAME, Env);
            Assert.True(Camera.main.transform.position == start);
            Assert.NotNull(Player.Where("gui_retry"));
        }
        // Two sessions still leave exactly one _backupCam under World, so sessions do not pile up
        // backups.
        int backups = 0;
        for (int i = 0; i < world.childCount; i++)
        {
            if (world.GetChild(i).name == "_backupCam") backups++;
        }
        Assert.Equal(1, backups);

        // Any prefab with a "Take 001" clip and a child renderer serves as the overlay.
        GameObject streaks = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Game_Logic/GUI/_GUI_MENU/gui_buyFullButton", typeof(GameObject)));
        // The prefab is given the overlay's name and put under the manager. Its tint starts at
        // alpha 0, so the fade can be measured.
        streaks.name = "gui_fadescreen_streaks";
        streaks.transform.parent = manager.transform;
        Renderer tint = streaks.transform.GetChild(0).renderer;
        tint.material.SetColor("_TintColor", new Color(1, 1, 1, 0));
        // The mask is kept to compare with the one restored when dimming ends.
        int mask = manager.camera.cullingMask;

        manager.DimmWorld(true);
        // Dimming slows time to 0.05 and culls everything but the DimmScreen layer.
        Assert.Equal(0.05f, Time.timeScale);
        Assert.Equal(1 << LayerMask.NameToLayer("DimmScreen"), manager.camera.cullingMask);
        Engine.Run(0.5f);
        Assert.True(streaks.active);
        // Half a second in, the overlay is active and its tint alpha has risen to between 0.005
        // and 0.02.
        Assert.InRange(tint.material.GetColor("_TintColor").a, 0.005f, 0.02f);

        // Undimming restores time scale 1 and the old mask at once. The overlay is off half a
        // second later.
        manager.DimmWorld(false);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(mask, manager.camera.cullingMask);
        Engine.Run(0.5f);
        Assert.False(streaks.active);
    }

    [Fact]
    public void CutSceneMappingLookAtCullingStackAndFreeze()
    {
        EnterLevel();
        Engine.Run(4.5f);
        CameraManager manager = CameraManager.GetInstance();
        Transform position = new GameObject("pos").transform;
        position.position = new Vector3(3, 2, -5);
        Transform lookAt = new GameObject("look").transform;

        Transform cut = new GameObject("cut").transform;
        // In this cut-scene form, cut is placed at position, turned toward lookAt and given a
        // camera with a 30 degree field of view. The GUI camera then shows only the GUI_CutScene
        // layer.
        manager.SetManualCamera(position, lookAt, cut);
        Engine.Frame();
        Assert.Equal(TouchManager.Environment.CUTSCENE, Env);
        Assert.Equal(1 << LayerMask.NameToLayer("GUI_CutScene"), ActionGUIManager.GetInstance().camera.cullingMask);
        Assert.True(cut.position == position.position);
        // With lookAt at the origin and position (3, 2, -5), forward is (-3, -2, 5) divided by
        // √38, about (-0.49, -0.32, 0.81).
        Assert.True(cut.forward == (lookAt.position - position.position).normalized);
        Assert.Equal(30f, cut.camera.fov);
        // Passing nulls ends the cut scene and gives the game back to INGAME.
        manager.SetManualCamera(null, null);
        Engine.Frame();
        Assert.Equal(TouchManager.Environment.INGAME, Env);

        // The level's camera is a scene root: a manual camera after a release finds its backup again.
        Camera shot = new GameObject("shot").AddComponent<Camera>();
        shot.enabled = false;
        for (int session = 0; session < 2; session++)
        {
            // Blend times of 0 switch at once, so one frame is enough before the check.
            manager.SetManualCamera(shot, 0f);
            manager.SetManualCamera(null, 0f);
            Engine.Frame();
            Assert.Equal(TouchManager.Environment.INGAME, Env);
        }

        // With nothing in front of the camera, the look-at point is the zero vector.
        Assert.True(manager.GetLookAtPoint() == Vector3.zero);
        Transform cam = Camera.main.transform;
        BoxCollider wall = new GameObject("wall").AddComponent<BoxCollider>();
        wall.size = new Vector3(50, 50, 1);
        // The wall is 50 by 50 and 1 deep, centred 10 units ahead, so its near face is 9.5 away,
        // inside the asserted 9 to 11.
        wall.transform.position = cam.position + cam.forward * 10f;
        Assert.InRange(Vector3.Distance(manager.GetLookAtPoint(), cam.position), 9f, 11f);

        int mask = manager.camera.cullingMask;
        // Two saves, then three loads: the first two loads restore the mask. The third finds
        // nothing saved and leaves the 0 that was set.
        manager.SaveCullingMask();
        manager.SaveCullingMask();
        manager.camera.cullingMask = 0;
        manager.LoadCullingMask();
        Assert.Equal(mask, manager.camera.cullingMask);
        manager.camera.cullingMask = 0;
        manager.LoadCullingMask();
        Assert.Equal(mask, manager.camera.cullingMask);
        manager.camera.cullingMask = 0;
        manager.LoadCullingMask();
        Assert.Equal(0, manager.camera.cullingMask);

        Quaternion before = cam.rotation;
        // While frozen, the camera keeps its rotation even though the sling turns.
        manager.Freeze(true);
        SlingManager.GetInstance().Turn(new Vector2(30, 0));
        Engine.Frame();
        Assert.True(cam.rotation == before);
        manager.Freeze(false);
        Engine.Frame();
        // Once unfrozen, one frame brings the camera back in line with the sling.
        Assert.True(cam.forward == SlingManager.GetInstance().GetSlingRotation() * Vector3.forward);
    }

    // The level scene's content: Main, and a root "Tutorial" of two pages, each with its button at
    // the centre of the in-game GUI camera's view.
    private static void LevelSceneWithTutorial(string scene)
    {
        Main.LoadScene(scene);
        // The main menu scene gets no tutorial.
        if (scene == LoadingScreenManager.SceneMainMenu) return;
        GameObject root = new GameObject("Tutorial");
        for (int i = 0; i < 2; i++)
        {
            Transform page = new GameObject("page" + i).transform;
            page.parent = root.transform;
            GameObject button = new GameObject("next" + i);
            button.layer = LayerMask.NameToLayer("GUI");
            button.AddComponent<BoxCollider>();
            button.transform.parent = page;
            // Every button sits at (0, 0, -5) on the GUI layer with a collider; the test taps the
            // buttons by name.
            button.transform.position = new Vector3(0, 0, -5);
        }
        // AddComponent runs Tutorial's Awake at once, so both pages already exist under the root
        // by then.
        root.AddComponent<Tutorial>();
    }

    [Fact]
    public void TutorialTakesTheTapsAfterTheTitleAndHandsTheLevelOnAfterItsLastPage()
    {
        // LevelSceneWithTutorial is passed as the scene loader on a 960 by 640 screen, with the
        // prefs in this test's file.
        Engine.Start(LoadingScreenManager.SceneMainMenu, LevelSceneWithTutorial, 960, 640, m_PrefsPath);
        Engine.Frame();
        // The text table is reloaded here, as StartGame does, because this test does not call
        // StartGame.
        TextsFile.GetInstance().Init(true);
        // The taps lead from the menu into level 1, as the next asserts check.
        Run("wait 2", "tap 480 320", "wait 2", "tap 160 480");
        WaitForTitle();
        Assert.Equal("level_1_throwtutorial", Application.loadedLevelName);
        // Only the first page is shown at first, so next1 is not on screen.
        Assert.Null(Player.Where("next1"));

        // A tap beside the button skips the title but neither turns the page nor shoots.
        Run("tap 480 200", "wait 4.5");
        Assert.False(OnScreen("word \"THROW TUTORIAL\""));
        Assert.Equal(TouchManager.Environment.CUTSCENE, Env);
        Assert.NotNull(Player.Where("next0"));
        Assert.Equal(0, BallManager.GetInstance().m_ShotBalls);

        Player.TapOn("next0");
        // Tapping next0 takes the first page away so the second can be tapped.
        Assert.Null(Player.Where("next0"));
        Player.TapOn("next1");
        Engine.Frame();
        // After the last page the Tutorial root is gone and play begins: the game is INGAME, the
        // GUI is up and a drag now shoots.
        Assert.Null(InfoManager.GetInstance().GetRootTransform("Tutorial", null));
        Assert.Equal(TouchManager.Environment.INGAME, Env);
        Assert.NotNull(Player.Where("gui_retry"));
        Run("drag 480 200 500 220");
        Assert.Equal(1, BallManager.GetInstance().m_ShotBalls);
    }
}
