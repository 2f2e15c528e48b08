using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The start: loads the level and plays it from standard input, one step of play a line.
/// "frames [KeyCode ...] [Horizontal=v] [Vertical=v] [mouse=x,y]" presses the keys on the first
/// frame and holds the axes and mouse (screen pixels) for the frames; "click NAME" calls the public
/// method NAME on the scene's behaviours, as a UI button does, in one frame.
/// </summary>
public static class Program
{
    private static bool quit;
    private static float peak;
    private static GameObject peakBody;

    public static void Main()
    {
        Application.quitting += () => quit = true;
        Level.Load();
        string line;
        while (!quit && (line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            peakBody = null;
            if (words[0] == "click" && words.Length == 2)
            {
                Click(words[1]);
                Engine.Step();
            }
            else
            {
                Play(words);
            }
            if (!quit) Console.WriteLine(Status());
        }
    }

    private static void Play(string[] words)
    {
        foreach (string word in words.Skip(1))
        {
            string[] pair = word.Split('=');
            if (pair.Length == 1) Input.PressKey(Enum.Parse<KeyCode>(word));
            else if (pair[0] == "mouse")
            {
                float[] xy = pair[1].Split(',').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
                Input.SetMousePosition(new Vector3(xy[0], xy[1]));
            }
            else Input.SetAxis(pair[0], float.Parse(pair[1], CultureInfo.InvariantCulture));
        }
        GameObject body = peakBody = Controlled();
        peak = body == null ? 0f : body.transform.position.y;
        for (int i = int.Parse(words[0]); i > 0 && !quit; i--)
        {
            Engine.Step();
            if (body != null && body == Controlled()) peak = Math.Max(peak, body.transform.position.y);
        }
        Input.SetAxis("Horizontal", 0f);
        Input.SetAxis("Vertical", 0f);
    }

    private static void Click(string method)
    {
        foreach (MonoBehaviour b in UnityEngine.Object.FindObjectsByType<MonoBehaviour>(FindObjectsSortMode.None))
        {
            b.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance, Type.EmptyTypes)?.Invoke(b, null);
        }
    }

    /// <summary>The body under control: the hero or the enemy it has taken over.</summary>
    private static GameObject Controlled()
    {
        PlayerController hero = UnityEngine.Object.FindFirstObjectByType<PlayerController>();
        if (hero == null) return null;
        return hero.GetComponent<CharacterHandler>().GetCurCharacter() ?? hero.gameObject;
    }

    /// <summary>The controlled body, its highest point over the line's frames, the hero's health and label, the boss and its bar, the bodies and shots nearby.</summary>
    private static string Status()
    {
        string text = "frame " + Time.frameCount + ": ";
        GameObject current = Controlled();
        if (current == null) return text + "scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        PlayerController hero = UnityEngine.Object.FindFirstObjectByType<PlayerController>();
        text += current.name + " at " + (Vector2)current.transform.position;
        if (current == peakBody && peak > current.transform.position.y + 0.05f) text += " (rose to y " + peak.ToString("F2") + ")";
        text += ", hero health " + hero.GetComponent<CharacterStats>().GetCurrentHealth();
        TMPro.TextMeshProUGUI label = Level.Label.GetComponent<TMPro.TextMeshProUGUI>();
        if (label.enabled) text += " (label " + label.text + ")";
        BossAI boss = UnityEngine.Object.FindFirstObjectByType<BossAI>();
        if (boss != null) text += ", boss at " + (Vector2)boss.transform.position + " health " + boss.GetHealth();
        if (Level.BossBar.activeInHierarchy) text += " (bar " + Level.BossBar.GetComponent<UnityEngine.UI.Slider>().value + ")";
        int effects = UnityEngine.Object.FindObjectsByType<BossDeathVFX>(FindObjectsSortMode.None).Length;
        if (effects > 0) text += ", " + effects + " death effects";
        if (PauseMenu.GameIsPaused) text += ", paused";
        foreach (CharacterStats body in UnityEngine.Object.FindObjectsByType<CharacterStats>(FindObjectsSortMode.None))
        {
            if (body.gameObject == current || body.gameObject == hero.gameObject) continue;
            if (Vector2.Distance(body.transform.position, current.transform.position) < 15f)
                text += " | " + body.name + " at " + (Vector2)body.transform.position + " health " + body.GetCurrentHealth();
        }
        foreach (GhostProjectile shot in UnityEngine.Object.FindObjectsByType<GhostProjectile>(FindObjectsSortMode.None))
        {
            if (Vector2.Distance(shot.transform.position, current.transform.position) < 15f) text += " | shot at " + (Vector2)shot.transform.position;
        }
        return text;
    }
}
