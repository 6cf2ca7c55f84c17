/*
 * Drives the game from standard input: Start resets engine and pad state, registers BuildLoading
 * and BuildGame as scenes 0 and 1 and loads scene 0, then Main hands each line to Do and writes
 * what it returns until Engine.quit is set or input ends. Do maps the first word to pad state, a
 * key press, a menu control reached through Use, a timed Engine.Run, or a Show report. Use only
 * finds controls that Scenes registered for the current scene, so menu commands work only once the
 * game scene is built.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using XInputDotNetPure;

/// <summary>
/// Plays the Unity Player's part: starts at the loading scene and turns typed lines into pad, key
/// and menu input, frames and reports.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Start();
        string line;
        // The quit flag is tested before each read, so a command that quits ends the loop without
        // waiting for another line.
        while (!Engine.quit && (line = Console.ReadLine()) != null)
        {
            Console.Write(Do(line));
        }
    }

    /// <summary>
    /// Resets the pad, clock, frame count, quit flag and error count, so calling it again starts a
    /// fresh run; the builders must be in place before LoadScene(0) looks up index 0.
    /// </summary>
    public static void Start()
    {
        GamePad.Reset();
        Engine.time = 0;
        Engine.frame = 0;
        Engine.quit = false;
        Engine.errors = 0;
        Engine.sceneBuilders[0] = Scenes.BuildLoading;
        Engine.sceneBuilders[1] = Scenes.BuildGame;
        Engine.LoadScene(0);
    }

    /// <summary>
    /// Only these names pass to GamePad.SetButton; any other name is refused and this list is
    /// printed in the error.
    /// </summary>
    static readonly string[] PadButtons = { "A", "B", "X", "Y", "Start", "Back", "LeftShoulder", "RightShoulder", "Up", "Down", "Left", "Right" };

    /// <summary>
    /// Runs one command and returns what it prints; an unknown or malformed line gives a short error.
    /// </summary>
    public static string Do(string line)
    {
        // RemoveEmptyEntries collapses runs of spaces, so 'pad  1 press A' reads like
        // single-spaced input; a blank line gives no words and prints nothing.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return "";
        }
        try
        {
            switch (words[0])
            {
                case "pad":
                    // Pads are typed 1 to 4 and stored 0 to 3, so 'pad 2 press A' sets index 1.
                    int pad = int.Parse(words[1]) - 1;
                    if (pad < 0 || pad > 3)
                    {
                        return "error: pads are 1 to 4\n";
                    }
                    // An unknown pad action breaks out of the switch and ends at the read error
                    // below.
                    switch (words[2])
                    {
                        case "connect":
                        case "disconnect":
                            GamePad.Connect(pad, words[2] == "connect");
                            return "";
                        case "press":
                        case "release":
                            if (!PadButtons.Contains(words[3]))
                            {
                                return "error: buttons are " + string.Join(" ", PadButtons) + "\n";
                            }
                            GamePad.SetButton(pad, words[3], words[2] == "press");
                            return "";
                        case "stick":
                            GamePad.SetStick(pad, Number(words[3]), Number(words[4]));
                            return "";
                    }
                    break;
                case "key":
                    // Key names must match a KeyCode member; otherwise Enum.Parse throws
                    // ArgumentException and the catch turns it into the read error.
                    Engine.PressKey(Enum.Parse<KeyCode>(words[1]));
                    return "";
                case "click":
                    return Use(words[1], Scenes.Clicks, name => Scenes.Clicks[name]());
                case "slide":
                case "pick":
                    return Use(words[1], Scenes.Inputs, name => Scenes.Inputs[name](words[2]));
                case "type":
                    // Every word after the field name becomes the text, rejoined with single
                    // spaces, so 'type PlayerName1 Ann  Lee' sets 'Ann Lee'; with no further words
                    // the text is empty.
                    return Use(words[1], Scenes.Inputs, name => Scenes.Inputs[name](string.Join(" ", words.Skip(2))));
                case "hover":
                    return Use(words[1], Scenes.Tooltips, name => Scenes.Tooltips[name].ShowTooltip());
                case "leave":
                    return Use(words[1], Scenes.Tooltips, name => Scenes.Tooltips[name].HideTooltip());
                case "wait":
                    Engine.Run(Number(words[1]));
                    return "";
                case "show":
                    return Show();
            }
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException || e is OverflowException)
        {
        }
        // Reached by an unknown command, an unknown pad action, or a missing word, bad number or
        // unknown key from the catch; only those four exception types are swallowed.
        return "error: cannot read '" + line.Trim() + "'\n";
    }

    /// <summary>
    /// Invariant culture makes '0.5' read as one half on any locale; other text throws
    /// FormatException.
    /// </summary>
    static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    // A control is used only where it is shown and can be used; what the game's code throws is
    // reported, as the Player does.
    static string Use<T>(string name, Dictionary<string, T> kind, Action<string> use)
    {
        // Names can repeat in Controls, as both Quit buttons do; the first entry that passes is
        // accepted, while the action comes from the dictionary, where the later registration under
        // that name replaced the earlier one.
        foreach ((string controlName, GameObject control) in Scenes.Controls)
        {
            // A control without a Selectable gives null, and null != false holds, so labels count
            // as usable; a control that has a Selectable must be interactable.
            if (controlName == name && kind.ContainsKey(name) && control.activeInHierarchy && control.GetComponent<Selectable>()?.interactable != false)
            {
                // Exceptions from the handlers, including parse errors inside the input lambdas in
                // Scenes, go to Engine.Report and the command still prints nothing.
                try
                {
                    use(name);
                }
                catch (Exception e)
                {
                    Engine.Report(e);
                }
                return "";
            }
        }
        return "error: no " + name + " can be used now\n";
    }

    static string Name(Color color)
    {
        // Colours must equal a team colour exactly; anything else falls through to White, Black or
        // the raw ToString form.
        for (int i = 0; i < 4; i++)
        {
            if (color == Scenes.TeamColors[i])
            {
                return Scenes.Teams[i];
            }
        }
        return color == Color.white ? "White" : color == Color.black ? "Black" : color.ToString();
    }

    /// <summary>
    /// A score label prints as Canvas/Hud/ScoreBox1/ScoreText1.
    /// </summary>
    static string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;

    static string YesNo(bool value) => value ? "yes" : "no";

    /// <summary>
    /// Sections come in a fixed order: header, game settings, visible texts and images, players,
    /// ball, goals of the current arena, playing audio, then vibrating pads; without a GameManager
    /// it stops after the images.
    /// </summary>
    public static string Show()
    {
        StringBuilder o = new StringBuilder();
        o.AppendLine(string.Format(CultureInfo.InvariantCulture, "scene {0}, time {1:0.00}", Engine.sceneIndex, Engine.time));
        GameManager gm = Scenes.Game;
        if (gm != null)
        {
            o.AppendLine(string.Format(CultureInfo.InvariantCulture, "mode {0}, class mode {1}, timer {2}, round {3}", gm._myGameMode, gm._classMode, gm._timer, gm._isGameStarted ? "running" : "stopped"));
        }
        foreach (GameObject go in Engine.objects.Where(go => go.activeInHierarchy))
        {
            foreach (Text text in go.GetComponents<Text>())
            {
                o.AppendLine("text " + Path(go.transform) + ": " + text.text);
            }
            foreach (TextMesh text in go.GetComponents<TextMesh>())
            {
                o.AppendLine("text " + Path(go.transform) + ": " + text.text);
            }
            // An image is listed only if it has a sprite or a fill below 1, so plain full
            // background images stay out of the report.
            foreach (Image image in go.GetComponents<Image>().Where(i => i.sprite != null || i.fillAmount < 1))
            {
                o.AppendLine(string.Format(CultureInfo.InvariantCulture, "image {0}: {1} fill {2:0.00}", Path(go.transform), image.sprite?.name, image.fillAmount));
            }
        }
        if (gm == null)
        {
            return o.ToString();
        }
        foreach (GameObject player in gm._players.Where(p => p != null))
        {
            PlayerControls pc = player.GetComponent<PlayerControls>();
            // The team enum is cast to an index into Teams, so its value must be 0 to 3 or the
            // lookup throws.
            o.AppendLine(string.Format("player {0}: {1}, team {2}, ready {3}, stunned {4}, customising {5}, at {6}, marker {7}",
                player.name, pc._myClass, Scenes.Teams[(int)pc._myTeamIndex], YesNo(pc._isReady), YesNo(pc._isStun), YesNo(pc._isCustomizing), player.transform.position, Name(pc._myMarker.color)));
        }
        if (gm._ball != null)
        {
            o.AppendLine("ball at " + gm._ball.transform.position + ", last touch " + Scenes.Teams[(int)gm._ball.GetComponent<BallTouch>()._touchedBy]);
        }
        // Only goals of the arena at the TerrainManager's current index are listed; each goal's
        // first child Light and Animator are the GoalLight and Doors that BuildArenas places under
        // it.
        GameObject arena = gm._terrainManager._terrains[gm._terrainManager._terrainIndex];
        foreach (TerrainTrigger goal in arena.GetComponentsInChildren<TerrainTrigger>())
        {
            Light light = goal.GetComponentInChildren<Light>();
            o.AppendLine(string.Format("goal {0}: claimed {1}, owner {2}, light {3}, doors {4}", Path(goal.transform), YesNo(goal._isClaimed),
                goal._isClaimed ? Scenes.Teams[(int)goal._teamIndex] : "none", Name(light.color) + (light.enabled ? " on" : " off"), goal.GetComponentInChildren<Animator>().GetBool("_isOpened") ? "open" : "shut"));
        }
        foreach (GameObject go in Engine.objects.Where(go => go.activeInHierarchy))
        {
            foreach (AudioSource source in go.GetComponents<AudioSource>().Where(s => s.isPlaying))
            {
                o.AppendLine(string.Format(CultureInfo.InvariantCulture, "audio {0}: {1}, pitch {2:0.00}", Path(go.transform), source.clip.name, source.pitch));
            }
        }
        for (int i = 0; i < 4; i++)
        {
            // A pad is listed while either of its two motors is above zero, numbered 1 to 4 as in
            // the pad command.
            if (GamePad.Vibration(i, 0) > 0 || GamePad.Vibration(i, 1) > 0)
            {
                o.AppendLine(string.Format(CultureInfo.InvariantCulture, "pad {0} vibrating {1:0.00} {2:0.00}", i + 1, GamePad.Vibration(i, 0), GamePad.Vibration(i, 1)));
            }
        }
        return o.ToString();
    }
}
