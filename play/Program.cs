// The start: does the host's (Unity's) part. It builds what the first scene holds, runs frames and
// prints what the game logs.
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Debug.Log("== boot ==");
        new GameObject("InitGame").AddComponent<InitGame>();
        for (int i = 0; i < 120; i++) Host.Step(1f / 60f);
        Debug.Log("== end ==");
    }
}
