/*
 * Moves a sibling object named "Tracer" around a closed smooth curve through this object's
 * children, at a roughly even speed. Start calls Init, which reads the child positions into a
 * padded point list. PreProcess then builds each segment's tangents from tension, continuity and
 * bias, plus cumulative segment lengths that are re-measured along the curve. GetPosInTime maps a
 * global time in [0,1] to a segment through those lengths and evaluates a cubic Hermite curve
 * there. Tangents are built once at Start, so later changes to the public parameters are not
 * picked up.
 */
using UnityEngine;
using System.Collections.Generic;

public class TCB : MonoBehaviour {
    //Variables
    private float m_GlobalTime;
    /// <summary>
    /// Padded as last child, all children in order, child 0, child 1, so every segment has a
    /// neighbour before its start and after its end, and the curve closes.
    /// </summary>
    private List<Vector3> m_PointList;
    /// <summary>
    /// One entry per segment: A is the tangent leaving the segment's start point, B the tangent
    /// arriving at its end point; indices match m_LengthList.
    /// </summary>
    private List<Vector3> m_AList, m_BList;
    /// <summary>
    /// Cumulative: entry i is the distance from the curve start to the end of segment i.
    /// </summary>
    private List<float> m_LengthList;
    private float m_TotalLength;
    public float m_Tension, m_Continuity, m_Bias;

    //Just start this script
    void Start()
    {
        Init();
    }

    //For debug only
    void Update()
    {
        // At 0.25 per second one loop takes four seconds; subtracting the integer part wraps time
        // back into [0,1].
        m_GlobalTime += Time.deltaTime * 0.25f;
        if (m_GlobalTime > 1)
            m_GlobalTime -= (int)m_GlobalTime;
        
		Debug.Log("Global time is " + m_GlobalTime);
        // Needs the parent to have a child named "Tracer".
        transform.parent.Find("Tracer").position = GetPosInTime(m_GlobalTime);
    }

    //Function for init
    private void Init()
    {
        //List for init
        m_PointList = new List<Vector3>();
        m_AList = new List<Vector3>();
        m_BList = new List<Vector3>();
        m_LengthList = new List<float>();

        //Read each point position
        m_PointList.Add(transform.GetChild(transform.childCount - 1).position);
        // At least two children are needed because child 1 is read below; n children give n+3
        // points.
        for (int i = 0; i < transform.childCount; i++)
            m_PointList.Add(transform.GetChild(i).position);
        m_PointList.Add(transform.GetChild(0).position);
        m_PointList.Add(transform.GetChild(1).position);
        
        //Pre calculate for recalc diff channel points
        PreProcess();
    }

    //Get the total length of the spline
    private void PreProcess()
    {
        m_TotalLength = 0;
        // Runs i = 1..n, giving one segment per child; the last one joins the last child back to
        // the first.
        for (int i = 1; i < m_PointList.Count - 2; i++)
            m_TotalLength += SubPreProcess(i);

        // Replaces the straight-line chord lengths with lengths measured along the curve.
        RecalculateLengths();
    }

    //Why this method ? Because we need to switch from Local segment time to Global segment time :D
    private int GetSegment(float time)
    {
        // Example: cumulative lengths [2,5,9] and time 0.5 give 4.5, so segment 1 is returned.
        time *= m_TotalLength;

        for (int i = 0; i < m_LengthList.Count; i++)
        {
            if(time < m_LengthList[i])
            {
                return i;
            }
        }

        // Reached when time is 1 or more.
        return m_LengthList.Count - 1;
    }

    //GetFrom should fix some of the pos problems
    private float GetFromTime(int segment)
    {
        return segment == 0 ? 0 : m_LengthList[segment - 1];
    }

    private float GetLengthTime(int segment)
    {
        return m_LengthList[segment] - (segment == 0 ? 0 : m_LengthList[segment - 1]);
    }

    //Math from the internet
    private Vector3 GetSubPositionByTime(int indexFrom, float subTime)
    {
        float t = subTime;
        float t2 = Mathf.Pow(t, 2);
        float t3 = t2 * t;
        float h00 = 2 * t3 - 3 * t2 + 1;
        float h01 = -2 * t3 + 3 * t2;
        float h10 = t3 - 2 * t2 + t;
        float h11 = t3 - t2;

        // Segment indexFrom runs from point indexFrom+1 to indexFrom+2, because of the one-point
        // padding at the front.
        Vector3 p = new Vector3(
            h00 * m_PointList[indexFrom + 1].x + h01 * m_PointList[indexFrom + 2].x + h10 * m_AList[indexFrom].x + h11 * m_BList[indexFrom].x,
            h00 * m_PointList[indexFrom + 1].y + h01 * m_PointList[indexFrom + 2].y + h10 * m_AList[indexFrom].y + h11 * m_BList[indexFrom].y,
            h00 * m_PointList[indexFrom + 1].z + h01 * m_PointList[indexFrom + 2].z + h10 * m_AList[indexFrom].z + h11 * m_BList[indexFrom].z);

        return p;
    }

    //Converts the global time to the segment and its local time, then gets the position
    public Vector3 GetPosInTime(float time)
    {
        int segment = GetSegment(time);
        // Continuing the example: (4.5 - 2) / (5 - 2) gives a local time of about 0.83.
        float subTime = ((time * m_TotalLength) - GetFromTime(segment)) / GetLengthTime(segment);

        return GetSubPositionByTime(segment, subTime);
    }

    //Method from the internet
    private float SubPreProcess(int indexFrom)
    {
        // With tension, continuity and bias all zero each factor is 0.5, so each tangent averages
        // the chords on either side of its point.
        float a = (1 - m_Tension) * (1 + m_Continuity) * (1 + m_Bias) / 2;
        float b = (1 - m_Tension) * (1 - m_Continuity) * (1 - m_Bias) / 2;
        float c = (1 - m_Tension) * (1 - m_Continuity) * (1 + m_Bias) / 2;
        float d = (1 - m_Tension) * (1 + m_Continuity) * (1 - m_Bias) / 2;

        m_AList.Add(new Vector3(a * (m_PointList[indexFrom].x - m_PointList[indexFrom - 1].x) + b * (m_PointList[indexFrom + 1].x - m_PointList[indexFrom].x),
            a * (m_PointList[indexFrom].y - m_PointList[indexFrom - 1].y) + b * (m_PointList[indexFrom + 1].y - m_PointList[indexFrom].y),
            a * (m_PointList[indexFrom].z - m_PointList[indexFrom - 1].z) + b * (m_PointList[indexFrom + 1].z - m_PointList[indexFrom].z)));

        m_BList.Add(new Vector3(c * (m_PointList[indexFrom + 1].x - m_PointList[indexFrom].x) + d * (m_PointList[indexFrom + 2].x - m_PointList[indexFrom + 1].x),
            c * (m_PointList[indexFrom + 1].y - m_PointList[indexFrom].y) + d * (m_PointList[indexFrom + 2].y - m_PointList[indexFrom + 1].y),
            c * (m_PointList[indexFrom + 1].z - m_PointList[indexFrom].z) + d * (m_PointList[indexFrom + 2].z - m_PointList[indexFrom + 1].z)));

        float line = (m_PointList[indexFrom] - m_PointList[indexFrom + 1]).magnitude;
        // m_TotalLength still holds the sum of the earlier chords, because the += in PreProcess
        // reads it before this call, so each entry is cumulative.
        m_LengthList.Add(m_TotalLength + line);
        return line;
    }

    //Recalc the length because we split the "softly"
    private void RecalculateLengths()
    {
        float total = 0;
        for (int i = 0; i < m_LengthList.Count; i++)
        {
            float length = 0;
            Vector3 tempPos, actualPos = GetSubPositionByTime(i, 0);
            // Sums about a thousand short chords to approximate the segment's arc length.
            for (float j = 0; j < 1.0f; j += 0.001f)
            {
                tempPos = GetSubPositionByTime(i, j);
                length += (tempPos - actualPos).magnitude;
                actualPos = tempPos;
            }
            // Adds the previous entry so the list stays cumulative.
            m_LengthList[i] = length + (i > 0 ? m_LengthList[i - 1] : 0);
            total += length;
        }

        m_TotalLength = total;
    }
}
