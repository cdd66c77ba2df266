/*
 * Loads the sounds and the two themes once, when GetInstance first creates the object, and keeps
 * that object across scene loads. Short sounds play through a pool of AudioSources on the object.
 * Play reuses a source that has stopped and adds a new one only when every source is busy, so the
 * pool grows to the largest number of sounds that overlap. Both themes share one looping source.
 * PlayTheme(int) chooses the clip and remembers it, and PlayTheme() starts whichever clip was
 * remembered. Sound plays only while m_SoundOnOff is 1, and music only while m_MusicOnOff is 1.
 * Both fields start at 0, so nothing is heard until something sets them.
 */
using UnityEngine;
using System.Collections.Generic;

public class SfxManager : MonoBehaviour
{
    public enum Sounds { TS_Button1_1a, TS_Button2_1a, TS_Revert_1a, TS_CheckLevel_1a, TS_LevelUnlocked_1a, TS_LevelUnlocking_1a, TS_OptionOn_1a, TS_OptionOff_1a, TS_Stage_Cleared_1a, TS_HintBubble_1a, TS_Achievement_1a, TS_StarRewards_1a }
    public int m_MusicOnOff;
    public int m_SoundOnOff;

    const string MENU_THEME = "TS_MenuTheme_1a";
    const string LEVEL_THEME = "TS_LevelTheme_1a";

    static SfxManager m_Singleton;

    AudioClip[] m_Clips;
    AudioClip m_MenuTheme;
    AudioClip m_LevelTheme;
    AudioClip m_LastTheme;
    AudioSource m_ThemeSource;
    // The sources that played sounds; a finished one is used again.
    List<AudioSource> m_HandlingList = new List<AudioSource>();

    public static SfxManager GetInstance()
    {
        if (m_Singleton == null)
        {
            m_Singleton = new GameObject("#SfxManager").AddComponent<SfxManager>();
            DontDestroyOnLoad(m_Singleton.gameObject);
            m_Singleton.Init();
        }
        return m_Singleton;
    }

    public void Init()
    {
        // Init is public, so it can be called again; once m_Clips is filled, any later call
        // returns at once.
        if (m_Clips != null)
        {
            return;
        }
        string[] names = System.Enum.GetNames(typeof(Sounds));
        m_Clips = new AudioClip[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            // m_Clips is indexed by each Sounds value, which equals its position in GetNames
            // because the enum gives no explicit values. A name that Resources cannot find leaves
            // its entry null.
            m_Clips[i] = (AudioClip)Resources.Load("Sounds/" + names[i], typeof(AudioClip));
        }
        m_MenuTheme = (AudioClip)Resources.Load("Sounds/" + MENU_THEME, typeof(AudioClip));
        m_LevelTheme = (AudioClip)Resources.Load("Sounds/" + LEVEL_THEME, typeof(AudioClip));
        m_ThemeSource = gameObject.AddComponent<AudioSource>();
        m_ThemeSource.loop = true;
    }

    public void Play(Sounds sound, float pitch, float volume)
    {
        if (m_SoundOnOff != 1)
        {
            return;
        }
        // The first stopped source in list order is reused, so the pool grows only when every
        // source is playing.
        AudioSource source = m_HandlingList.Find(s => !s.isPlaying);
        if (source == null)
        {
            source = gameObject.AddComponent<AudioSource>();
            m_HandlingList.Add(source);
        }
        source.clip = m_Clips[(int)sound];
        source.pitch = pitch;
        source.volume = volume;
        source.Play();
    }

    public void PlayTheme()
    {
        // Turning music off does not clear m_LastTheme, so a later call here with music on
        // restarts the remembered theme.
        if (m_LastTheme != null && m_MusicOnOff == 1)
        {
            m_ThemeSource.clip = m_LastTheme;
            m_ThemeSource.Play();
        }
    }

    // -1 is the menu; every level plays the level theme.
    public void PlayTheme(int levelIndex)
    {
        // Any index other than -1, such as 0 or 7, gives the level theme.
        AudioClip theme = (levelIndex == -1) ? m_MenuTheme : m_LevelTheme;
        // The theme already playing goes on (a restarted level).
        if (m_ThemeSource.clip == theme && m_ThemeSource.isPlaying)
        {
            return;
        }
        StopTheme();
        m_LastTheme = theme;
        PlayTheme();
    }

    public void StopTheme()
    {
        if (m_ThemeSource.isPlaying)
        {
            m_ThemeSource.Stop();
        }
    }

    public void StopAllSfxInHandlingList()
    {
        foreach (AudioSource source in m_HandlingList)
        {
            if (source.isPlaying)
            {
                source.Stop();
            }
        }
    }

    public void StopRewardsScreenSounds()
    {
        foreach (AudioSource source in m_HandlingList)
        {
            // Clips are compared by reference, so only these four reward-screen sounds stop and
            // any other sound keeps playing.
            if (source.isPlaying && (source.clip == m_Clips[(int)Sounds.TS_StarRewards_1a] || source.clip == m_Clips[(int)Sounds.TS_HintBubble_1a]
                || source.clip == m_Clips[(int)Sounds.TS_Achievement_1a] || source.clip == m_Clips[(int)Sounds.TS_Stage_Cleared_1a]))
            {
                source.Stop();
            }
        }
    }
}
