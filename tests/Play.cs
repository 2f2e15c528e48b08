using UnityEngine;
using Xunit;

// The engine stand-in is one static world, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Plays the level as the start does: keys pressed on the first frame, axes held.</summary>
static class Play
{
    public static void Frames(int frames, params KeyCode[] keys)
    {
        foreach (KeyCode key in keys) Input.PressKey(key);
        Engine.Step(frames);
    }

    public static void Hold(string axis, float value, int frames)
    {
        Input.SetAxis(axis, value);
        Engine.Step(frames);
        Input.SetAxis(axis, 0f);
    }

    /// <summary>Loads the level and lets it settle, with the hero moved to x.</summary>
    public static void From(float heroX)
    {
        Level.Load();
        Level.Hero.transform.position = new Vector3(heroX, 0.4f);
        Engine.Step(2);
    }

    /// <summary>Kills the enemy, then presses Tab beside it and plays the frames.</summary>
    public static void TakeOver(GameObject enemy, int frames = 1)
    {
        enemy.GetComponent<CharacterStats>().SetCurrentHealth(0);
        Frames(1);
        Frames(frames, KeyCode.Tab);
    }

    public static T Get<T>(this GameObject go) => go.GetComponent<T>();
}
