using UnityEngine;

/// <summary>
/// The level's sling at the origin, with BuzzManager's object on it; drags turn it (IngameTouch).
/// </summary>
public class SlingManager : MonoBehaviour
{
    private static SlingManager m_Singleton = null;
    private float m_Yaw;
    private float m_Pitch;
    private bool m_Frozen;

    public static SlingManager GetInstance()
    {
        if (m_Singleton == null)
        {
            GameObject go = (GameObject)Instantiate(Resources.Load("Prefabs/Game_Logic/_Sling", typeof(GameObject)));
            go.name = "#SlingManager";
            m_Singleton = go.GetComponent<SlingManager>();
        }
        return m_Singleton;
    }

    // Turns by degrees: x around the vertical, y up and down (kept between -10 and 45).
    public void Turn(Vector2 degrees)
    {
        if (m_Frozen) return;
        m_Yaw += degrees.x;
        m_Pitch = Mathf.Clamp(m_Pitch + degrees.y, -10f, 45f);
        transform.rotation = Quaternion.AngleAxis(m_Yaw, Vector3.up) * Quaternion.AngleAxis(-m_Pitch, Vector3.right);
    }

    public Quaternion GetSlingRotation()
    {
        return transform.rotation;
    }

    public Quaternion GetBuzzRotation()
    {
        return BuzzManager.GetInstance().transform.rotation;
    }

    public void Freeze()
    {
        m_Frozen = true;
    }
}
