using UnityEngine;

/// <summary>
/// The level's aliens: the scene's objects named "Alien", counted when the level starts.
/// </summary>
public class AlienManager : MonoBehaviour
{
    private static AlienManager m_Singleton = null;
    private int m_SumOfAliens;

    public static AlienManager GetInstance()
    {
        if (m_Singleton == null)
        {
            m_Singleton = new GameObject("#AlienManager").AddComponent<AlienManager>();
        }
        return m_Singleton;
    }

    void Awake()
    {
        foreach (GameObject go in GameObject.FindObjectsOfType(typeof(GameObject)))
        {
            if (go.name == "Alien") m_SumOfAliens++;
        }
    }

    public int GetSumOfAliens()
    {
        return m_SumOfAliens;
    }
}
