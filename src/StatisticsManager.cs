/*
 * GetInstance creates one StatisticsManager that survives scene loads; Init only logs the time of
 * the call and keeps no state.
 */
using UnityEngine;

public class StatisticsManager : MonoBehaviour
{
    private static StatisticsManager m_Singleton;

    public static StatisticsManager GetInstance()
    {
        if (m_Singleton == null)
        {
            GameObject go = new GameObject("#StatisticsManager");
            m_Singleton = go.AddComponent<StatisticsManager>();
            DontDestroyOnLoad(go);
        }
        return m_Singleton;
    }

    public void Init()
    {
        Debug.Log("StatisticsManager init at: " + Time.time);
    }
}
