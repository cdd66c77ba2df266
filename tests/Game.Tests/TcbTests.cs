using UnityEngine;
using Xunit;

public class TcbTests
{
    [Fact]
    public void TracerPassesThroughEachChild()
    {
        Engine.Start(LoadingScreenManager.SceneMainMenu, name => { }, 960, 640, null);
        GameObject root = new GameObject("Path");
        GameObject curve = new GameObject("Curve");
        curve.transform.parent = root.transform;
        Vector3[] points = { new Vector3(0, 0, 0), new Vector3(10, 0, 0), new Vector3(10, 0, 10), new Vector3(0, 0, 10) };
        foreach (Vector3 point in points)
        {
            GameObject child = new GameObject("Point");
            child.transform.parent = curve.transform;
            child.transform.position = point;
        }
        Transform tracer = new GameObject("Tracer").transform;
        tracer.parent = root.transform;
        curve.AddComponent<TCB>();

        float[] nearest = { float.MaxValue, float.MaxValue, float.MaxValue, float.MaxValue };
        for (int frame = 0; frame < 250; frame++)
        {
            Engine.Frame(1f / 60f);
            for (int i = 0; i < points.Length; i++)
            {
                nearest[i] = Mathf.Min(nearest[i], (tracer.position - points[i]).magnitude);
            }
        }
        foreach (float distance in nearest)
        {
            Assert.True(distance < 0.2f, "nearest " + distance);
        }
    }
}
