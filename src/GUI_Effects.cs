/*
 * Gives a visibility helper and a short scale animation. AddPoingEfect adds a new component that
 * remembers the starting scale, and its Update scales over 0.25 s before removing itself.
 */
using UnityEngine;

public class GUI_Effects : MonoBehaviour
{
    const float POING_TIME = 0.25f;

    Vector3 m_Scale;
    float m_From;
    float m_To;
    float m_StartTime;

    public static void ActiveTransform(Transform what, bool state)
    {
        InfoManager.GetInstance().SetVisibility(what, state);
    }

    // Scales the object from 'from' to 'to' times its present scale; the effect removes itself.
    public static void AddPoingEfect(Transform what, float from, float to)
    {
        GUI_Effects effect = what.gameObject.AddComponent<GUI_Effects>();
        effect.m_Scale = what.localScale;
        effect.m_From = from;
        effect.m_To = to;
        effect.m_StartTime = Time.time;
        // The start scale is set at once: from 0.5 to 1 on scale 2 begins at 1, is 1.5 after 0.125
        // s and ends at 2.
        what.localScale = effect.m_Scale * from;
    }

    void Update()
    {
        // t stops at 1, so the last frame sets exactly 'to' before the component is destroyed.
        float t = Mathf.Min(1f, (Time.time - m_StartTime) / POING_TIME);
        transform.localScale = m_Scale * Mathf.Lerp(m_From, m_To, t);
        if (t >= 1f)
        {
            Destroy(this);
        }
    }
}
