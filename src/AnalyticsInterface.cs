/*
 * Bridges game code to an Android Java class through Unity's JNI wrappers. InitWithAppKey looks up
 * the Java class, the current Unity activity and an object from the class's static getInstance,
 * and keeps all three in static fields. The other methods forward to a named Java method, either
 * statically on the class or on that object, for lifecycle events, named analytics events and
 * banner, interstitial and icon display. Only MoreGamesButtonPressed, LogSystemEvent and
 * LogAnalyticsEventWithContext check a handle for null first. The rest use the fields directly, so
 * they need InitWithAppKey to have run.
 */
using UnityEngine;
using System;

public static class AnalyticsInterface {
	public enum SystemEvent
	{
	    APP_BACKGROUND,
	    APP_FOREGROUND,
	    APP_QUIT
	};

	/// <summary>
	/// Set only after all three handles are assigned, so an exception during a Java lookup leaves
	/// it false and a later call tries again.
	/// </summary>
	private static bool m_Initalized = false;

    private static AndroidJavaClass m_ELVOFENAnalyticsAndroid;
    private static AndroidJavaObject m_ELVOFENAnalyticsAndroidInstance;
    private static AndroidJavaObject m_UnityActivity;

    private static IntPtr JavaClass    = IntPtr.Zero;
    private static int getActivityCacheDir;
	
	/// <summary>
	/// Passes the stored activity as the Java argument, and does nothing while the class handle is
	/// still null.
	/// </summary>
	public static void MoreGamesButtonPressed()
    {
        Debug.Log("Calling referral store from c#");
        if (m_ELVOFENAnalyticsAndroid != null)
                m_ELVOFENAnalyticsAndroid.CallStatic("referralStore", m_UnityActivity);
	}
	
    public static void InitWithAppKey()
    {
        // prevent from initialising multiple times
        if(m_Initalized)
        {
            return;
        }

        using AndroidJavaClass unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");

        
        m_ELVOFENAnalyticsAndroid = new AndroidJavaClass("com.cytera.ToyStorySmashIt.ApplicationActivity");
        m_UnityActivity    = unityClass.GetStatic<AndroidJavaObject>("currentActivity");

        // This object receives every instance call below.
        m_ELVOFENAnalyticsAndroidInstance = m_ELVOFENAnalyticsAndroid.CallStatic<AndroidJavaObject>("getInstance");

        m_Initalized = true;
    }
    
    /// <summary>
    /// Values outside the three cases fall through the switch without any Java call.
    /// </summary>
    public static void LogSystemEvent(AnalyticsInterface.SystemEvent type)
    {
        if (m_ELVOFENAnalyticsAndroidInstance == null)
        {
            Debug.Log("ELVOFENAnalytics: logging nothing");
            return;
        }

        switch (type)
        {
            case AnalyticsInterface.SystemEvent.APP_FOREGROUND:
                m_ELVOFENAnalyticsAndroidInstance.Call("logAnalyticsEventAppForeground");
                break;
            case AnalyticsInterface.SystemEvent.APP_BACKGROUND:
                m_ELVOFENAnalyticsAndroidInstance.Call("logAnalyticsEventAppBackground");
                break;
            case AnalyticsInterface.SystemEvent.APP_QUIT:
                m_ELVOFENAnalyticsAndroidInstance.Call("logAnalyticsEventAppQuit");
                break;
        }
    }

    public static void LogAnalyticsEvent(string eventType)
    {
        m_ELVOFENAnalyticsAndroid.CallStatic("logAnalyticsEvent", eventType);
    }

    public static void AndroidResumeBanner()
    {
        Debug.Log("Burstly_ AndroidResumeBanner inside");
        
        m_ELVOFENAnalyticsAndroidInstance.Call("ResumeBanner");
    }

    public static void AndroidShowInterstitial(string id, int levelID)
    {
        Debug.Log("Burstly_ AndroidShowInterstitial inside with levelID" + levelID);
        
        // Arguments map by position onto the Java method's parameters, so their order and types
        // must match its signature.
        m_ELVOFENAnalyticsAndroidInstance.Call("ShowInterstitial",id, levelID);        
    }

    public static void AndroidShowIcon(string id, float x, float y)
    {
        Debug.Log("Burstly_ AndroidShowIcon outside");
        
        
        Debug.Log("Burstly_ AndroidShowIcon inside");
        
        m_ELVOFENAnalyticsAndroidInstance.Call("ShowIcon", id, x, y);
    }

    public static void AndroidShowBanner(string id, bool prepare)
    {
        Debug.Log("Burstly_ AndroidShowBanner inside with prepare" + prepare);
        m_ELVOFENAnalyticsAndroidInstance.Call("ShowBanner", id, prepare);        
    }

    public static void AndroidHideBanner()
    {
        Debug.Log("Burstly_ AndroidHideBanner inside");
        
        m_ELVOFENAnalyticsAndroidInstance.Call("HideBanner");
    }
    
    /// <summary>
    /// Returns quietly while the class handle is null, which InitWithAppKey assigns just before the
    /// instance.
    /// </summary>
    public static void LogAnalyticsEventWithContext(string eventType, string parameters)
    {
        if (m_ELVOFENAnalyticsAndroid == null)
            return;
       
        m_ELVOFENAnalyticsAndroidInstance.Call("logAnalyticsEventWithContext", eventType, parameters);
    }
}
