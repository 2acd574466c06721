using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CyneVik.Utils;
using UnityEngine;
using Xunit;

// The engine stand-in is one global world, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts a scene through the host with a saved game of its own, and reads the world it runs.
/// </summary>
public abstract class GameTest : IDisposable
{
    readonly TextWriter console = Console.Out;
    protected readonly StringWriter log = new StringWriter();
    protected Host host;

    protected GameTest()
    {
        Console.SetOut(log);
        AkSoundEngine.Switches.Clear();
        AkSoundEngine.RtpcValues.Clear();
        GpGames.Unlocked.Clear();
        UnityEngine.Random.InitState(7);
    }

    // A message that throws is logged and the frame goes on, so each test also checks the log.
    public void Dispose()
    {
        Console.SetOut(console);
        File.Delete(PlayerPrefs.FilePath);
        Assert.Empty(Engine.Exceptions);
    }

    // prefs holds saved keys as "Key=value Key=value".
    protected void Start(string scene, string prefs = "", int width = 1280, int height = 720)
    {
        if (host != null)
        {
            File.Delete(PlayerPrefs.FilePath);
        }
        PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");
        File.WriteAllText(PlayerPrefs.FilePath, prefs.Replace(' ', '\n'));
        host = new Host(scene, width, height, log);
    }

    // The ball manager's debug chain; it rests at the normal speed after six seconds.
    protected void StartChain(string scene, string prefs, params int[] types)
    {
        Start(scene, prefs);
        Manager.debug = true;
        Manager.types = types;
        host.Wait(6);
    }

    protected void Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            host.Execute(command);
        }
    }

    protected static z_GameManager Game => GameObject.FindGameObjectWithTag("GameManager").GetComponent<z_GameManager>();
    protected static z_BallManager Manager => Game.ballManagers[0];
    protected static List<z_Ball> Balls => Manager.balls;
    protected static int[] Types => Balls.Select(b => b.myType).ToArray();
    protected static z_Player Player => Game.player;
    protected static string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

    protected static bool Open(string panel)
        => UnityEngine.Object.FindObjectsOfType<Canvas>().Any(c => Enumerable.Range(0, c.transform.childCount).Any(i => c.transform.GetChild(i).name == panel && c.transform.GetChild(i).gameObject.activeSelf));

    protected static int Pref(string key) => PlayerPrefs.GetInt(key);

    protected static z_BallPlayer Slot(Transform slot) => slot.GetComponentInChildren<z_BallPlayer>();

    protected void WaitFor(Func<bool> condition, float seconds, float step = 0.1f)
    {
        for (float t = 0; t < seconds && !condition(); t += step)
        {
            host.Wait(step);
        }
        Assert.True(condition(), "not within " + seconds + " s");
    }

    // What the host's show command writes.
    protected string Shown()
    {
        log.GetStringBuilder().Clear();
        Run("show");
        return log.ToString();
    }

    // Fires the first slot's ball, given the colour, a little ahead of the ball, and waits for
    // the hit to be checked.
    protected void Shoot(z_Ball target, int colour, float wait = 0.6f)
    {
        z_BallPlayer shot = Slot(Player.firstPosition);
        shot.myType = colour;
        shot.ChangeColor();
        Vector3 aim = target.transform.position + target.transform.right * 0.2f;
        host.Tap(aim.x, aim.y);
        host.Wait(wait);
    }
}
