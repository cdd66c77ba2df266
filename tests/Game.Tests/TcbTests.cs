/*
 * Checks that the TCB component moves the "Tracer" sibling of its object along a closed curve
 * through the object's children. Each test builds a 10 by 10 square in the xz plane and steps 250
 * frames of 1/60 s, about 4.2 s. At continuity 0 the tracer must pass within 0.2 of every corner.
 * At continuity -1 it must stay on the square's edge lines the whole time.
 */
using UnityEngine;
using Xunit;

public class TcbTests
{
    private static readonly Vector3[] s_Points = { new Vector3(0, 0, 0), new Vector3(10, 0, 0), new Vector3(10, 0, 10), new Vector3(0, 0, 10) };

    // A square path: the curve's children at the corners, its "Tracer" sibling, and the inspector's continuity.
    private static Transform SquarePath(float continuity)
    {
        // No prefs path is given here; these tests only need a running engine.
        Engine.Start(LoadingScreenManager.SceneMainMenu, name => { }, 960, 640, null);
        GameObject root = new GameObject("Path");
        GameObject curve = new GameObject("Curve");
        curve.transform.parent = root.transform;
        foreach (Vector3 point in s_Points)
        {
            GameObject child = new GameObject("Point");
            child.transform.parent = curve.transform;
            child.transform.position = point;
        }
        Transform tracer = new GameObject("Tracer").transform;
        tracer.parent = root.transform;
        // The TCB component is added last, after the corner children and the tracer already exist.
        curve.AddComponent<TCB>().m_Continuity = continuity;
        return tracer;
    }

    [Fact]
    public void TracerPassesThroughEachChild()
    {
        Transform tracer = SquarePath(0f);
        // Holds the closest approach to each corner seen over all the frames.
        float[] nearest = { float.MaxValue, float.MaxValue, float.MaxValue, float.MaxValue };
        for (int frame = 0; frame < 250; frame++)
        {
            Engine.Frame(1f / 60f);
            for (int i = 0; i < s_Points.Length; i++)
            {
                nearest[i] = Mathf.Min(nearest[i], (tracer.position - s_Points[i]).magnitude);
            }
        }
        foreach (float distance in nearest)
        {
            Assert.True(distance < 0.2f, "nearest " + distance);
        }
    }

    // Continuity -1 gives each segment both tangents along its chord, so the tracer keeps to the square's edges.
    [Fact]
    public void FullNegativeContinuityRunsStraightBetweenTheChildren()
    {
        Transform tracer = SquarePath(-1f);
        for (int frame = 0; frame < 250; frame++)
        {
            Engine.Frame(1f / 60f);
            Vector3 p = tracer.position;
            // This is the distance to the nearest of the four lines x=0, x=10, z=0 and z=10.
            float offEdge = Mathf.Min(Mathf.Min(Mathf.Abs(p.x), Mathf.Abs(p.x - 10)), Mathf.Min(Mathf.Abs(p.z), Mathf.Abs(p.z - 10)));
            Assert.True(offEdge < 0.01f, "off the edge by " + offEdge);
        }
    }
}
