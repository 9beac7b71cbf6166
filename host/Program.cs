/*
 * Drives the scripts from standard input. Start resets the player, opens the prefs file, builds
 * the scene and runs one frame. Main then hands each line to Run until input ends or the game asks
 * to quit. Run finds a named object among Player.Roots, sends pointer or key input through Input,
 * then advances one Step frame. wait advances many frames, and show prints the object tree without
 * advancing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Does the Unity player's part: loads the scene built in code, runs the frame loop at a fixed
/// step and turns typed commands into pointer, key and frame input.
/// </summary>
public static class Program
{
    /// <summary>
    /// Seconds per frame, so 50 frames make one simulated second; wait divides by this to count its
    /// frames.
    /// </summary>
    public const float Step = 0.02f;

    public static void Main(string[] args)
    {
        Start(args.Length > 0 ? args[0] : "PlayerPrefs.txt");
        string line;
        // Quitting is checked before each read, so after a quit request no further line is waited
        // for; end of input (ReadLine giving null) also ends the loop.
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            Run(line);
        }
    }

    /// <summary>
    /// Loads the saved prefs and the scene, and runs its first frame.
    /// </summary>
    public static void Start(string prefsFile)
    {
        Player.Reset();
        // Prefs are open before the scene is built and its first frame runs, so a script reading
        // them then already finds the saved values.
        PlayerPrefs.Open(prefsFile);
        Scene.Build();
        Player.Frame(Step);
    }

    /// <summary>
    /// press NAME, move NAME, release, key NAME, wait SECONDS, show [NAME].
    /// </summary>
    public static void Run(string line)
    {
        // Splitting into at most two parts keeps the rest of the line whole, so a name with spaces
        // such as Main Camera still reaches Lookup; a blank line gives no words.
        string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        string argument = words.Length > 1 ? words[1].Trim() : null;
        GameObject target = argument == null ? null : Lookup(argument, Player.Roots);
        switch (words.Length == 0 ? "" : words[0])
        {
            case "":
                return;
            case "press":
            case "move":
                if (target == null)
                {
                    Console.WriteLine("no object " + argument);
                    return;
                }
                if (words[0] == "press")
                {
                    // The target's world position is used as the pointer position; since
                    // Camera.ScreenPointToRay takes a screen x, y as world x, y, the ray passes
                    // through that object's centre.
                    Input.Press(target.transform.position);
                }
                else
                {
                    Input.Move(target.transform.position);
                }
                break;
            case "release":
                Input.Release();
                break;
            case "key":
                KeyCode key;
                if (!Enum.TryParse(argument, out key))
                {
                    Console.WriteLine("no key " + argument);
                    return;
                }
                Input.PressKey(key);
                break;
            case "wait":
                float seconds;
                if (!float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                {
                    Console.WriteLine("wait takes seconds");
                    return;
                }
                // The frame count is Math.Round(seconds / Step). wait 1 runs 50 frames; wait 0.01
                // runs none, because 0.5 rounds to the even 0; a negative time runs none. A quit
                // request stops the wait early.
                for (int i = 0; i < Math.Round(seconds / Step) && !Application.quitRequested; i++)
                {
                    Player.Frame(Step);
                }
                return;
            case "show":
                if (argument != null && target == null)
                {
                    Console.WriteLine("no object " + argument);
                    return;
                }
                foreach (GameObject root in target == null ? Player.Roots : new[] { target })
                {
                    Show(root.transform, "");
                }
                return;
            default:
                Console.WriteLine("commands: press NAME, move NAME, release, key Escape|E, wait SECONDS, show [NAME]");
                return;
        }
        // Each input command is followed by exactly one frame, so scripts see the press, move,
        // release or key within that frame.
        Player.Frame(Step);
    }

    /// <summary>
    /// The first object of that name, active or not, depth first.
    /// </summary>
    public static GameObject Lookup(string name, IEnumerable<GameObject> objects)
    {
        // A candidate is tested before its children, and its whole subtree before the next
        // candidate, so a matching descendant of an earlier root wins over a later root of that
        // name.
        foreach (GameObject candidate in objects)
        {
            if (candidate.name == name)
            {
                return candidate;
            }
            List<GameObject> children = new List<GameObject>();
            for (int i = 0; i < candidate.transform.childCount; i++)
            {
                children.Add(candidate.transform.GetChild(i).gameObject);
            }
            GameObject found = Lookup(name, children);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    /// <summary>
    /// Prints one line per object, two spaces deeper per level. The text, renderer, collider, last
    /// clip and playing sound are added only when present, with line breaks in text escaped so each
    /// object keeps one line.
    /// </summary>
    static void Show(Transform shown, string indent)
    {
        GameObject shownObject = shown.gameObject;
        string line = indent + shownObject.name + (shownObject.active ? "" : " (inactive)");
        if (shownObject.GetComponent<TextMesh>() != null)
        {
            line += " text \"" + shownObject.GetComponent<TextMesh>().text.Replace("\n", "\\n") + "\"";
        }
        if (shownObject.renderer != null)
        {
            line += " renderer " + (shownObject.renderer.enabled ? "on " : "off ") + shownObject.renderer.material.color;
        }
        if (shownObject.GetComponent<BoxCollider>() != null)
        {
            line += " collider " + (shownObject.collider.enabled ? "on" : "off") + " at " + shown.position;
        }
        if (shownObject.animation != null && shownObject.animation.lastPlayed != null)
        {
            line += " played " + shownObject.animation.lastPlayed;
        }
        if (shownObject.audio != null && shownObject.audio.isPlaying)
        {
            line += " playing " + shownObject.audio.clip.name;
        }
        Console.WriteLine(line);
        for (int i = 0; i < shown.childCount; i++)
        {
            Show(shown.GetChild(i), indent + "  ");
        }
    }
}
