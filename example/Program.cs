/*
 * Runs the game from standard input. Main first hooks scene loading so that a Game scene gets its
 * GameMain, then creates the first scene's UILoader and MainGameStateController. It runs one frame
 * and prints the shown panels, and does the same again after every command. Handle splits a
 * command into a verb and its arguments and sends widget commands to Widget. Widget finds a shown
 * panel under "UI Parent" and calls the first element callback found for the given keys.
 * PrintPanels lists each active panel's properties but skips callbacks and "active", and prints
 * ScoreRow sequences row by row.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using FennoBex;
using SELVARIA;
using SynoRel.observable;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Does the host's part, Unity's, for the game: makes the first scene's objects, places the Game
/// scene's GameMain, runs a frame after each line of input and prints the panels shown. The
/// player's touches come as lines:
///   tap PANEL ELEMENT | type PANEL ELEMENT TEXT | slide PANEL ELEMENT VALUE
///   toggle PANEL ELEMENT on|off | end SCORE
/// </summary>
public static class Program
{
    public static void Main()
    {
        // Scenes are engine assets: the host places their objects when they load.
        SceneManager.sceneLoaded += (scene, mode) => {
            if (scene.name == "Game") new GameObject("GameMain").AddComponent<GameMain>();
        };
        new GameObject("UILoader").AddComponent<UILoader>();
        new GameObject("MainGameStateController").AddComponent<MainGameStateController>();
        // Runs one frame before any input, so the panels shown at the start are printed.
        Application.RunFrame();
        PrintPanels();

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Blank lines run no frame and print nothing.
            if (line.Trim().Length == 0) continue;
            Console.WriteLine("> " + line);
            // An exception from a command or its callback is printed, and the loop goes on to run
            // the frame anyway.
            try
            {
                // With at most four parts, the last part keeps the rest of the line: "type Login
                // Name Jo Smith" gives words[3] = "Jo Smith".
                Handle(line.Trim().Split(new[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries));
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message);
            }
            Application.RunFrame();
            PrintPanels();
        }
    }

    static void Handle(string[] words)
    {
        switch (words[0])
        {
            case "end":
                int score;
                // The score must parse as an int, and the change to Result is only made while the
                // active scene is Game.
                if (words.Length < 2 || !int.TryParse(words[1], out score)) Console.WriteLine("usage: end SCORE");
                else if (SceneManager.GetActiveScene().name != "Game") Console.WriteLine("no run in progress");
                // The play is the Game scene's: this stands in for its end.
                else MainGameStateController.instance.stateMachine.changeState(MainGameState.Result, new ResultParam(score));
                return;
            case "tap":
                // Tries "onLeftClick" before "onSelect", so one command serves both buttons and
                // selectable areas. The value passed is null.
                if (words.Length == 3) Widget(words[1], words[2], null, "onLeftClick", "onSelect");
                else Console.WriteLine("usage: tap PANEL ELEMENT");
                return;
            case "type":
                // "type" with no text passes an empty string, which clears the field.
                if (words.Length >= 3) Widget(words[1], words[2], words.Length == 4 ? words[3] : string.Empty, "onValueChanged");
                else Console.WriteLine("usage: type PANEL ELEMENT TEXT");
                return;
            case "slide":
                float value;
                // Parsed with the invariant culture, so "0.5" reads the same whatever the system
                // locale is.
                if (words.Length == 4 && float.TryParse(words[3], NumberStyles.Float, CultureInfo.InvariantCulture, out value)) Widget(words[1], words[2], value, "onValueChanged");
                else Console.WriteLine("usage: slide PANEL ELEMENT VALUE");
                return;
            case "toggle":
                if (words.Length == 4 && (words[3] == "on" || words[3] == "off")) Widget(words[1], words[2], words[3] == "on", "onValueChanged");
                else Console.WriteLine("usage: toggle PANEL ELEMENT on|off");
                return;
            default:
                Console.WriteLine("unknown command: " + words[0]);
                return;
        }
    }

    /// <summary>
    /// What a widget does: calls its element's callback on the panel's scope.
    /// </summary>
    static void Widget(string panelName, string element, object value, params string[] callbackKeys)
    {
        // Matches the panel name exactly and case-sensitively, and takes the first panel with that
        // name.
        var panel = Panels().FirstOrDefault(p => p.panelName == panelName);
        // A hidden panel is treated as if it were absent.
        if (panel == null || !panel.gameObject.activeSelf)
        {
            Console.WriteLine("no panel shown named " + panelName);
            return;
        }
        // Keys are looked up as "ELEMENT.KEY", the form under which attachSubMap copies an
        // element's entries into a panel.
        var callback = callbackKeys.Select(key => panel.getCallback(element + "." + key)).FirstOrDefault(c => c != null);
        if (callback == null)
        {
            Console.WriteLine("no " + element + " on " + panelName);
            return;
        }
        callback(value);
    }

    static IEnumerable<AGUIPanel> Panels()
    {
        var root = GameObject.Find("UI Parent");
        if (root == null) return Enumerable.Empty<AGUIPanel>();
        // Only direct children of the root count as panels, and a child without an AGUIPanel is
        // skipped.
        return root.transform.Cast<Transform>().Select(t => t.GetComponent<AGUIPanel>()).Where(p => p != null);
    }

    static void PrintPanels()
    {
        foreach (var panel in Panels().Where(p => p.gameObject.activeSelf))
        {
            Console.WriteLine("[" + panel.panelName + "]");
            // Keys are made distinct and sorted ordinally, so the output comes out in a stable
            // order.
            foreach (var key in panel.getKeys().Distinct().Where(k => k != "active").OrderBy(k => k, StringComparer.Ordinal))
            {
                var value = panel.getProperty(key);
                if (value is OnElementCallback) continue;
                var rows = value as Seq<ScoreRow>;
                if (rows == null)
                {
                    Console.WriteLine("  " + key + ": " + Format(value));
                    continue;
                }
                Console.WriteLine("  " + key + ":");
                foreach (var row in rows.asEnumerable())
                {
                    // Each row's pairs are sorted by key too, giving lines such as "name=Jo |
                    // score=42".
                    Console.WriteLine("    " + string.Join(" | ", row.OrderBy(kv => kv.Key, StringComparer.Ordinal).Select(kv => kv.Key + "=" + Format(kv.Value))));
                }
            }
        }
        Console.WriteLine();
    }

    static string Format(object value)
    {
        // Numbers print with the invariant culture, so 0.5 shows as "0.5", and null prints as an
        // empty string.
        return Convert.ToString(value, CultureInfo.InvariantCulture);
    }
}
