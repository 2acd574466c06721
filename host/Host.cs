/*
 * Drives a scene from a stream of text commands. The constructor resets the engine, registers the
 * scenes that Scenes builds, loads the chosen scene and runs one frame. Main then hands each input
 * line to Execute until input ends or Quit is set. The wait, tap and key commands advance frames;
 * click and toggle act on UI objects found by name; show and prefs only write state to the output.
 * The shownMessages set lives as long as the host, so across Show calls each message object is
 * printed at most once.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The engine's part of the start: it registers the scenes, loads one, runs the frame loop at 60
/// frames a second and turns typed commands into input.
/// </summary>
public class Host
{
    readonly TextWriter output;
    readonly HashSet<TextMesh> shownMessages = new HashSet<TextMesh>();
    public bool Quit { get; private set; }

    /// <summary>
    /// Reset comes before Register and the load, and Quit is hooked before the first frame runs, so
    /// a quit during that frame is already seen by Main's loop.
    /// </summary>
    public Host(string scene, int width, int height, TextWriter output)
    {
        this.output = output;
        Engine.Reset();
        Screen.SetResolution(width, height, true);
        Scenes.Register();
        Application.quitting += () => Quit = true;
        // A name such as "Level12" gives Substring(5) = "12", so CurrentLevel is 12; "Level" alone
        // or a non-numeric tail makes int.Parse throw.
        if (scene.StartsWith("Level"))
        {
            // As the menu's level button does, so the level knows its number.
            PlayerPrefs.SetInt("CurrentLevel", int.Parse(scene.Substring(5)));
        }
        SceneManager.LoadScene(scene);
        // Runs one frame before Main reads the first command.
        Engine.Frame();
    }

    public static void Main(string[] args)
    {
        string scene = args.Length > 0 ? args[0] : "Menu";
        // The size is split on 'x', so "1280x720" gives 1280 and 720; a size without an 'x' has no
        // size[1] and throws.
        string[] size = (args.Length > 1 ? args[1] : "1280x720").Split('x');
        Host host = new Host(scene, int.Parse(size[0]), int.Parse(size[1]), Console.Out);
        string line;
        // Quit is checked before each read, so once the application quits no further line is read;
        // a null line (end of input) also ends the loop.
        while (!host.Quit && (line = Console.ReadLine()) != null)
        {
            host.Execute(line);
        }
    }

    public void Execute(string line)
    {
        // Dropping empty entries lets repeated spaces count as one separator, and a blank line
        // ends up here with no words and does nothing.
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return;
        }
        // The words after the command are rejoined with single spaces, so key, click and toggle
        // can take names that contain spaces.
        string argument = string.Join(" ", words.Skip(1));
        switch (words[0])
        {
            case "wait":
                // The number is taken from words[1] directly, so "wait" without a number throws
                // instead of printing the help.
                Wait(Number(words[1]));
                break;
            case "tap":
                Tap(Number(words[1]), Number(words[2]));
                break;
            case "key":
                // The key name is matched ignoring case, so "space" and "Space" both work; an
                // unknown name makes Enum.Parse throw. One frame then runs so the key is
                // processed.
                Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), argument, true));
                Engine.Frame();
                break;
            case "click":
                // FindObjectsOfType returns only active objects, and the first button with the
                // exact name is used. Its listeners are invoked at once, with no frame advanced.
                Button button = Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == argument);
                if (button == null) output.WriteLine("no active button " + argument);
                else button.onClick.Invoke();
                break;
            case "toggle":
                Toggle toggle = Object.FindObjectsOfType<Toggle>().FirstOrDefault(t => t.name == argument);
                if (toggle == null) output.WriteLine("no active toggle " + argument);
                else toggle.isOn = !toggle.isOn;
                break;
            case "show":
                Show();
                break;
            case "prefs":
                // Prints nothing when no preferences file exists yet.
                if (File.Exists(PlayerPrefs.FilePath)) output.Write(File.ReadAllText(PlayerPrefs.FilePath));
                break;
            default:
                output.WriteLine("commands: wait S, tap X Y, key K, click NAME, toggle NAME, show, prefs");
                break;
        }
    }

    /// <summary>
    /// The invariant culture makes "0.5" parse the same on every system locale.
    /// </summary>
    static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    public void Wait(float seconds)
    {
        // Frames are counted at 60 a second: wait 0.5 gives 30 frames and wait 0.01 gives 0.6,
        // rounded to 1. The loop stops early once Quit is set.
        for (int i = 0; i < Math.Round(seconds * 60) && !Quit; i++)
        {
            Engine.Frame();
        }
    }

    // The pointer is pressed at the world point for one frame and lifted the next.
    public void Tap(float x, float y)
    {
        // X and y are world units on the z = 0 plane; the main camera turns them into the screen
        // position the pointer is given.
        Vector3 screen = Camera.main.WorldToScreenPoint(new Vector3(x, y, 0));
        Input.SetPointer(screen, true);
        Engine.Frame();
        Input.SetPointer(screen, false);
        Engine.Frame();
    }

    public void Show()
    {
        // The header line holds the scene name, the time with one decimal, the time scale and the
        // camera size with two decimals.
        output.WriteLine(string.Format(CultureInfo.InvariantCulture, "scene {0}, time {1:F1} s, time scale {2}, camera size {3:F2}", SceneManager.GetActiveScene().name, Time.time, Time.timeScale, Camera.main.orthographicSize));
        foreach (Canvas canvas in Object.FindObjectsOfType<Canvas>())
        {
            // Only the direct children of each canvas count as panels, and inactive ones are
            // skipped with everything under them.
            for (int i = 0; i < canvas.transform.childCount; i++)
            {
                GameObject panel = canvas.transform.GetChild(i).gameObject;
                if (!panel.activeInHierarchy) continue;
                // Empty texts are left out, so unfilled value labels do not show as blank entries.
                IEnumerable<string> texts = panel.GetComponentsInChildren<Text>().Where(t => t.gameObject.activeInHierarchy && t.text != "").Select(t => t.text);
                IEnumerable<string> buttons = panel.GetComponentsInChildren<Button>().Where(b => b.gameObject.activeInHierarchy)
                    .Select(b => b.name + (b.transform.childCount > 2 && b.transform.GetChild(2).name == "Lock" && b.transform.GetChild(2).gameObject.activeSelf ? " locked" : ""));
                IEnumerable<string> toggles = panel.GetComponentsInChildren<Toggle>().Where(t => t.gameObject.activeInHierarchy).Select(t => t.name + (t.isOn ? " on" : " off"));
                // A panel with toggles but no texts and no buttons is not printed.
                if (!texts.Any() && !buttons.Any()) continue;
                output.WriteLine("panel " + panel.name + ": " + string.Join(" | ", texts) + " [" + string.Join(", ", buttons.Concat(toggles)) + "]");
            }
        }
        foreach (Slider slider in Object.FindObjectsOfType<Slider>())
        {
            // Prints the value over its maximum, then the colour of the first Image found under
            // the slider.
            output.WriteLine("slider " + slider.value + "/" + slider.maxValue + ", " + slider.GetComponentInChildren<Image>().color);
        }
        // Joins both collections into one line of key=value pairs, the switches first.
        output.WriteLine("sound " + string.Join(", ", AkSoundEngine.Switches.Select(s => s.Key + "=" + s.Value).Concat(AkSoundEngine.RtpcValues.Select(r => r.Key + "=" + r.Value))));
        // HashSet.Add returns false for a message seen before, so within the filter it passes only
        // messages this host has not yet printed.
        foreach (TextMesh message in Object.FindObjectsOfType<TextMesh>().Where(t => t.name == "Text" && shownMessages.Add(t)))
        {
            output.WriteLine("message " + message.text);
        }
        foreach (z_BallManager manager in Object.FindObjectsOfType<z_BallManager>())
        {
            // The null-conditional accesses print an empty value when there is no animator or no
            // ball list, and the loop below then walks an empty list.
            output.WriteLine("gate dangerState " + manager.gameover.anim?.GetInteger("dangerState") + ", " + manager.balls?.Count + " balls");
            foreach (z_Ball ball in manager.balls ?? new List<z_Ball>())
            {
                Vector3 p = ball.transform.position;
                // The scale is printed only above 1.005, so a ball at its normal scale of 1 shows
                // no scale; a ball at 1.25 ends with " scale 1.25".
                output.WriteLine(string.Format(CultureInfo.InvariantCulture, "ball {0} #{1} {2} ({3:F2}, {4:F2}){5}{6}{7}{8}", manager.name, ball.myId, Colour(ball.sphere.GetComponent<Renderer>()),
                    p.x, p.y, ball.waiting ? " waiting" : "", ball.powerupNum > 0 ? " power-up " + ball.powerupNum : "",
                    ball.underBridge ? " under the bridge" : "", ball.transform.localScale.x > 1.005f ? " scale " + ball.transform.localScale.x.ToString("F2", CultureInfo.InvariantCulture) : ""));
            }
        }
        foreach (z_Player player in Object.FindObjectsOfType<z_Player>())
        {
            output.WriteLine("shooter " + Slot(player.firstPosition) + ", then " + Slot(player.secondPosition) + (player.laser.activeSelf ? ", laser on" : ""));
        }
    }

    /// <summary>
    /// Prints the material's name, such as "Red" for the materials Scenes makes, or "none" when no
    /// material is set.
    /// </summary>
    static string Colour(Renderer renderer) => renderer.sharedMaterial?.name ?? "none";

    static string Slot(Transform slot)
    {
        // The ball in a slot is found among the slot's children; electric is reported before
        // rainbow, and only a plain ball shows its colour.
        z_BallPlayer ball = slot.GetComponentInChildren<z_BallPlayer>();
        if (ball == null) return "empty";
        return ball.electric ? "electric" : ball.rainbow ? "rainbow" : Colour(ball.rend);
    }
}
