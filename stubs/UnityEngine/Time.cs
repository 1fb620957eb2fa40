// Stand-in for the Unity engine (UnityEngine): Time. Application.RunFrame advances it.
namespace UnityEngine;

public static class Time {
    public static float deltaTime { get; internal set; }
    public static float fixedDeltaTime { get; internal set; }
    public static float timeScale { get; set; } = 1f;
    public static int frameCount { get; internal set; }
    public static float time { get; internal set; }
}
