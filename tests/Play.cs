using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in keeps one scene and one clock, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the host as a person would, a typed line at a time, from a fresh start.
/// </summary>
public abstract class Play
{
    protected Play()
    {
        Program.Start();
    }

    protected static string Do(params string[] lines) => string.Concat(lines.Select(Program.Do));

    // The game scene with the given pads connected and their players spawned.
    protected static void Game(int pads)
    {
        Do("wait 1.5");
        for (int i = 1; i <= pads; i++)
        {
            Do("pad " + i + " connect");
        }
        Do("wait 0.1");
    }

    // Each pad presses and releases a button, a frame apart.
    protected static void Tap(string button, params int[] pads)
    {
        foreach (int pad in pads)
        {
            Do("pad " + pad + " press " + button, "wait 0.04", "pad " + pad + " release " + button, "wait 0.04");
        }
    }

    // Every pad from 1 to the given one readies up, and the countdown runs out.
    protected static void Ready(int pads)
    {
        for (int pad = 1; pad <= pads; pad++)
        {
            Tap("Y", pad);
        }
        Do("wait 3.2");
    }

    protected static string Label(string name) => Find<UnityEngine.UI.Text>(name).text;

    // Runs frames until the condition holds or the time is up.
    protected static void Until(System.Func<bool> condition, float seconds)
    {
        for (int i = 0; i < seconds / Engine.Step && !condition(); i++)
        {
            Do("wait 0.02");
        }
    }

    protected static GameManager Gm => Scenes.Game;

    protected static PlayerControls Player(int slot) => Gm._players[slot].GetComponent<PlayerControls>();

    protected static T Find<T>(string name) where T : Component =>
        Engine.objects.First(go => go.name == name).GetComponent<T>();
}
