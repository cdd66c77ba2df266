// Stand-in for the third-party crash-report plug-in (CrittercismAndroid): prints its one call.
using UnityEngine;

public static class CrittercismAndroid
{
    public static void Init() { Debug.Log("crash reports: init"); }
}
