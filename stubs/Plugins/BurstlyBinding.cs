// Stand-in for the third-party ad plug-in (BurstlyBinding): prints each call and answers as the
// ad service does, by SendMessage to the game objects named "#InfoManager" and "#TouchManager".
using UnityEngine;

public static class BurstlyBinding
{
    public enum LaunchScene { MenuBanner, LevelFinished, BootUp }

    // Set by a test: the next banner that shows fails instead.
    public static bool FailNextBanner;

    public static void getShowBanner(LaunchScene scene, bool prepare)
    {
        Debug.Log("ads: getShowBanner(" + scene + ", " + (prepare ? "true" : "false") + ")");
        if (prepare) return;
        Shown();
        // An interstitial closes at once here, asks for the banner back and lets the game go on
        // with the action it paused for the ad.
        if (scene != LaunchScene.LevelFinished) return;
        Answer("ShouldShowBanner");
        Answer("FinishPausedAction", "#TouchManager");
    }
    public static void getHideBanner(LaunchScene scene) { Debug.Log("ads: getHideBanner(" + scene + ")"); }
    public static void ResumeBanner() { Debug.Log("ads: ResumeBanner()"); Shown(); }
    public static void getShowDMOBanner() { Debug.Log("ads: getShowDMOBanner()"); Shown(); }

    static void Shown()
    {
        Answer(FailNextBanner ? "BannerFailed" : "BannerIsShown");
        FailNextBanner = false;
    }
    static void Answer(string message, string receiver = "#InfoManager")
    {
        GameObject target = GameObject.Find(receiver);
        if (target != null) target.SendMessage(message);
    }
}
