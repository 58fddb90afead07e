// Game engine stand-in.
namespace UnityEngine;

public static class Random
{
    public static int Range(int min, int max) => System.Random.Shared.Next(min, max);
    /// <summary>
    /// Can't return 1, unlike Unity's inclusive value.
    /// </summary>
    public static float value => System.Random.Shared.NextSingle();
}

public record struct Color(float r, float g, float b) { public static Color green => new(0, 1, 0); }
