using UnityEngine;

/// <summary>
/// The shooter on the sling (a child of the sling's placeholder); shots leave along its shooting target.
/// </summary>
public class BuzzManager : MonoBehaviour
{
    private static BuzzManager m_Singleton = null;
    public Quaternion m_ShootingTargetRotation = Quaternion.identity;

    public static BuzzManager GetInstance()
    {
        if (m_Singleton == null)
        {
            m_Singleton = SlingManager.GetInstance().transform.Find("shooter").GetComponent<BuzzManager>();
        }
        return m_Singleton;
    }

    public void SetShootingTargetRotation(Quaternion rotation)
    {
        m_ShootingTargetRotation = rotation;
    }
}
