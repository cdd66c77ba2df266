using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level's balls: the unshot ones wait beside the sling, a shot one flies from the shooter
/// (BuzzManager) along its shooting target; once the last has flown the level ends.
/// </summary>
public class BallManager : MonoBehaviour
{
    private const float FLIGHT_TIME = 1.5f;
    private const float BALL_SPEED = 10f;

    private static BallManager m_Singleton = null;
    public int m_ShotBalls;
    private List<GameObject> m_UnShotBalls = new List<GameObject>();
    private GameObject m_FlyingBall;
    private Vector3 m_FlyingDirection;
    private float m_ShotTime;

    public static BallManager GetInstance()
    {
        if (m_Singleton == null)
        {
            m_Singleton = new GameObject("#BallManager").AddComponent<BallManager>();
        }
        return m_Singleton;
    }

    void Awake()
    {
        InfoManager.BallType type;
        for (int i = 0; (type = InfoManager.GetInstance().GetBallType(Application.loadedLevelName, i)) != InfoManager.BallType.TYPE_Invalid; i++)
        {
            GameObject ball = (GameObject)Instantiate(Resources.Load("Prefabs/Game_Logic/_Ball", typeof(GameObject)));
            ball.name = type.ToString();
            ball.transform.position = new Vector3(0.6f + 0.4f * i, 0f, 0f);
            m_UnShotBalls.Add(ball);
        }
    }

    // Shoots the next ball unless one is still flying or none is left.
    public void ShootBall()
    {
        if (m_FlyingBall != null || m_UnShotBalls.Count == 0) return;
        m_FlyingBall = m_UnShotBalls[0];
        m_UnShotBalls.RemoveAt(0);
        m_FlyingBall.transform.position = BuzzManager.GetInstance().transform.position;
        m_FlyingDirection = BuzzManager.GetInstance().m_ShootingTargetRotation * Vector3.forward;
        m_ShotTime = Time.time;
        Debug.Log("Shot " + m_FlyingBall.name + " at: " + Time.time);
        m_ShotBalls += InfoManager.GetInstance().ShotOneBall();
    }

    void Update()
    {
        if (m_FlyingBall == null) return;
        m_FlyingBall.transform.position += m_FlyingDirection * BALL_SPEED * Time.deltaTime;
        if (Time.time - m_ShotTime < FLIGHT_TIME) return;
        Destroy(m_FlyingBall);
        m_FlyingBall = null;
        if (m_UnShotBalls.Count == 0)
        {
            ScoreManager.GetInstance().EndLevel();
        }
    }

    // all: the ball in flight goes too.
    public void DeleteUnShotBalls(bool all)
    {
        foreach (GameObject ball in m_UnShotBalls)
        {
            Destroy(ball);
        }
        m_UnShotBalls.Clear();
        if (all && m_FlyingBall != null)
        {
            Destroy(m_FlyingBall);
            m_FlyingBall = null;
        }
    }
}
