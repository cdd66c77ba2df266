using UnityEngine;

/// <summary>
/// In-game touch (made by TouchManager.Init): a drag aims, the sling turning toward the drag in
/// Update as far as the movement resource lasts; a release off the buttons shoots the next ball.
/// </summary>
public class IngameTouch : MonoBehaviour
{
    private const float MOVEMENT_RESOURCES = 90f;  // degrees of turning per shot
    private const float TURN_SPEED = 180f;         // degrees per second

    private float m_MovementResources;
    private bool m_Aiming;
    private Vector2 m_LastPosition;
    private Vector2 m_PendingTurn;
    private int m_UpdatedFrame = -1;

    public void Init()
    {
        ResetIngameMovementResourcesAmount();
    }

    public void TouchBegan(GameObject guiRay, Vector2 position)
    {
        m_Aiming = guiRay == null;
        m_LastPosition = position;
    }

    public void TouchMove(GameObject guiRay, Vector2 position)
    {
        if (!m_Aiming) return;
        // A drag over the screen's height turns 90 degrees.
        m_PendingTurn += (position - m_LastPosition) * (90f / InfoManager.GetInstance().GetScreenHeight());
        m_LastPosition = position;
        CameraManager.GetInstance().UpdateTargettingLookOffset(position);
    }

    public void TouchEnd(GameObject guiRay, Vector2 position)
    {
        if (!m_Aiming) return;
        m_Aiming = false;
        Turn(m_PendingTurn.magnitude);
        if (guiRay != null) return;
        BallManager.GetInstance().ShootBall();
        ResetIngameMovementResourcesAmount();
    }

    // Called by TouchManager each INGAME frame and by the engine: works once a frame.
    public void Update()
    {
        if (m_UpdatedFrame == Time.frameCount) return;
        m_UpdatedFrame = Time.frameCount;
        if (m_PendingTurn != Vector2.zero)
        {
            Turn(TURN_SPEED * Time.deltaTime);
        }
    }

    void Turn(float maxDegrees)
    {
        Vector2 step = m_PendingTurn.normalized * Mathf.Min(Mathf.Min(maxDegrees, m_PendingTurn.magnitude), m_MovementResources);
        SlingManager.GetInstance().Turn(step);
        m_MovementResources -= step.magnitude;
        m_PendingTurn = m_MovementResources > 0f ? m_PendingTurn - step : Vector2.zero;
    }

    public bool CancelBuzzBall()
    {
        bool aiming = m_Aiming;
        m_Aiming = false;
        m_PendingTurn = Vector2.zero;
        return aiming;
    }

    public void ResetIngameMovementResourcesAmount()
    {
        m_MovementResources = MOVEMENT_RESOURCES;
    }

    public float GetIngameMovementResourcesAmount()
    {
        return m_MovementResources;
    }
}
