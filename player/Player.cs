/*
 * Drives the game from typed text instead of a real screen. Main starts the engine on the main
 * menu scene with a prefs file in the working directory, then reads standard input until input
 * ends, a command returns false, or the engine asks to quit. Each command becomes touch, key,
 * focus, pause or resize events followed by fixed 1/60 s frames, so game state only advances
 * inside those Frame calls. Screen and Where inspect the live scene through its enabled cameras,
 * and TapOn joins Where to Tap.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// The host program: starts the engine stand-in on the first scene, runs 60 frames a second of game
/// time and takes typed commands (see README.md).
/// </summary>
public static class Player
{
    /// <summary>
    /// Each simulated frame advances game time by exactly 1/60 s, about 0.0167 s, whatever the wall
    /// clock does.
    /// </summary>
    private const float FRAME_TIME = 1f / 60f;
    /// <summary>
    /// A drag sends ten Moved touches, so with Began and Ended it spans twelve frames.
    /// </summary>
    private const int DRAG_STEPS = 10;

    public static int Main(string[] args)
    {
        Start(Path.Combine(Directory.GetCurrentDirectory(), "player.prefs"));
        string line;
        // The body is empty because Execute does the work; the loop stops on end of input
        // (ReadLine gives null) or when Execute returns false.
        while ((line = Console.ReadLine()) != null && Execute(line))
        {
        }
        Engine.Quit();
        return 0;
    }

    public static void Start(string prefsPath, int width = 960, int height = 640)
    {
        Engine.Start(LoadingScreenManager.SceneMainMenu, global::Main.LoadScene, width, height, prefsPath);
        // One frame runs before any command is read.
        Engine.Frame(FRAME_TIME);
    }

    /// <summary>
    /// Runs one command; false once the game should end.
    /// </summary>
    public static bool Execute(string command)
    {
        // With empty entries removed, "tap  10   20" gives three words, and a blank or
        // whitespace-only line gives none and is skipped.
        string[] words = command.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return true;
        }
        switch (words[0])
        {
            case "wait":
                // A missing argument makes Number throw IndexOutOfRangeException rather than using
                // a default.
                Engine.Run(Number(words, 1));
                break;
            case "tap":
                Tap(new Vector2(Number(words, 1), Number(words, 2)));
                break;
            case "drag":
                Drag(new Vector2(Number(words, 1), Number(words, 2)), new Vector2(Number(words, 3), Number(words, 4)));
                break;
            case "key":
                // The key name is matched case-insensitively, so "escape" gives KeyCode.Escape; an
                // unknown name makes Enum.Parse throw.
                Engine.Key((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
                Engine.Frame(FRAME_TIME);
                break;
            case "pause":
                // Pause drops focus before pausing, and resume undoes the two in the reverse
                // order.
                Engine.Focus(false);
                Engine.Pause(true);
                Engine.Frame(FRAME_TIME);
                break;
            case "resume":
                Engine.Pause(false);
                Engine.Focus(true);
                Engine.Frame(FRAME_TIME);
                break;
            case "resize":
                // Sizes are parsed as floats and truncated, so "800.9" becomes 800.
                Engine.Resize((int)Number(words, 1), (int)Number(words, 2));
                Engine.Frame(FRAME_TIME);
                break;
            case "screen":
                // No frame runs here, so the listing shows the scene as the previous command left
                // it.
                foreach (string line in Screen())
                {
                    Console.WriteLine(line);
                }
                break;
            case "quit":
                // Returns false at once, without checking QuitRequested.
                return false;
            default:
                Console.WriteLine("unknown command: " + command);
                break;
        }
        // All other commands continue unless the game itself has asked the engine to quit.
        return !Engine.QuitRequested;
    }

    public static void Tap(Vector2 position)
    {
        // A tap uses touch id 0 and takes two frames, Began then Ended, at the same point.
        Engine.Touch(0, TouchPhase.Began, position);
        Engine.Frame(FRAME_TIME);
        Engine.Touch(0, TouchPhase.Ended, position);
        Engine.Frame(FRAME_TIME);
    }

    public static void Drag(Vector2 from, Vector2 to)
    {
        Engine.Touch(0, TouchPhase.Began, from);
        Engine.Frame(FRAME_TIME);
        for (int i = 1; i <= DRAG_STEPS; i++)
        {
            // From (0,0) to (100,50) the Moved points are (10,5), (20,10) and so on; at i = 10 the
            // fraction is 1, so the last Moved lands exactly on the end point.
            Engine.Touch(0, TouchPhase.Moved, Vector2.Lerp(from, to, (float)i / DRAG_STEPS));
            Engine.Frame(FRAME_TIME);
        }
        Engine.Touch(0, TouchPhase.Ended, to);
        Engine.Frame(FRAME_TIME);
    }

    public static void TapOn(string objectName)
    {
        Vector2? position = Where(objectName);
        if (position == null)
        {
            // An object that is missing or not shown raises an error instead of a tap at some
            // default point.
            throw new InvalidOperationException(objectName + " is not on screen");
        }
        Tap(position.Value);
    }

    /// <summary>
    /// Screen position of the active collider object of that name that a camera shows, or null.
    /// </summary>
    public static Vector2? Where(string objectName)
    {
        // The first shown match in FindObjectsOfType order wins when names repeat; the && chain
        // calls Shown only for objects with the right name and a collider.
        foreach (GameObject go in UnityEngine.Object.FindObjectsOfType(typeof(GameObject)))
        {
            Vector3? position;
            if (go.name == objectName && go.collider != null && (position = Shown(go)) != null)
            {
                // The cast to Vector2 drops the depth in z.
                return (Vector2)position.Value;
            }
        }
        return null;
    }

    /// <summary>
    /// The buttons (active collider objects) and words that a camera shows, with their screen positions.
    /// </summary>
    public static List<string> Screen()
    {
        List<string> lines = new List<string>();
        foreach (GameObject go in UnityEngine.Object.FindObjectsOfType(typeof(GameObject)))
        {
            // Objects no camera shows are skipped; an object with both a collider and a Boundary
            // gives a button line and a word line.
            Vector3? position = Shown(go);
            if (position == null)
            {
                continue;
            }
            // Positions are rounded to whole pixels, so 479.6 prints as 480.
            string at = " at " + Mathf.RoundToInt(position.Value.x) + " " + Mathf.RoundToInt(position.Value.y);
            if (go.collider != null)
            {
                lines.Add("button " + go.name + at);
            }
            if (go.GetComponent<Boundary>() != null)
            {
                // A word's glyphs are its children; rows are told apart by their height.
                string text = string.Empty;
                for (int i = 0; i < go.transform.childCount; i++)
                {
                    Transform glyph = go.transform.GetChild(i);
                    // Glyphs named A, B, C at heights 0, 0, -1 give "AB|C"; an inactive glyph adds
                    // no letter but still counts for the row break.
                    if (i > 0 && glyph.localPosition.y != go.transform.GetChild(i - 1).localPosition.y)
                    {
                        text += "|";
                    }
                    text += glyph.gameObject.active ? glyph.name : string.Empty;
                }
                lines.Add("word \"" + text + "\"" + at);
            }
        }
        return lines;
    }

    // The screen point of an object under the first enabled camera (orthographic ones first) whose
    // culling mask holds its layer and whose view holds it.
    private static Vector3? Shown(GameObject go)
    {
        List<Camera> cameras = new List<Camera>();
        foreach (Camera camera in UnityEngine.Object.FindObjectsOfType(typeof(Camera)))
        {
            if (camera.enabled)
            {
                // Orthographic cameras go to the front and others to the back, so orthographic
                // ones are tried first, in reverse of their found order.
                cameras.Insert(camera.orthographic ? 0 : cameras.Count, camera);
            }
        }
        foreach (Camera camera in cameras)
        {
            // The layer's bit must be set in the mask; layer 8 needs bit value 256.
            if ((camera.cullingMask & (1 << go.layer)) == 0)
            {
                continue;
            }
            Vector3 point = camera.WorldToScreenPoint(go.transform.position);
            // The point must lie inside the screen rectangle, edges included; a perspective camera
            // also needs z > 0, because points behind it project onto the screen too.
            if (point.x >= 0 && point.x <= UnityEngine.Screen.width && point.y >= 0 && point.y <= UnityEngine.Screen.height
                && (camera.orthographic || point.z > 0))
            {
                return point;
            }
        }
        return null;
    }

    private static float Number(string[] words, int index)
    {
        // Invariant culture makes "0.5" parse the same on every machine locale; bad text makes
        // float.Parse throw.
        return float.Parse(words[index], CultureInfo.InvariantCulture);
    }
}
