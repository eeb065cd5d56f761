// The host's part, which the Unity engine plays in the real game: it opens the main menu, runs frames and takes
// what the player does from standard input, one command a line. What the game prints and what sounds goes to standard output.
using System.Globalization;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// Registering comes first: Engine.Start loads only a registered name and otherwise just logs an
// error.
Scenes.Register();
Engine.Start("MainMenuScene");
// One frame before any command lets the menu's scripts get their Start calls.
Engine.Frame();
string line;
// Input ends at its last line, or once Application.Quit has set Engine.quit.
while (!Engine.quit && (line = Console.ReadLine()) != null)
{
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    // Blank lines and lines starting with # are skipped without the echo below.
    if (words.Length == 0 || words[0].StartsWith('#')) continue;
    Console.WriteLine("> " + line.Trim());
    try
    {
        switch (words[0])
        {
            // Time passes in whole 0.02 s frames, rounded: wait 1 runs 50 frames.
            case "wait": Engine.Run(Number(words[1])); break;
            case "press": Input.Press(Key(words[1])); break;
            case "release": Input.Release(Key(words[1])); break;
            // tap holds the key for one frame: that frame sees GetKeyDown and the next sees
            // GetKeyUp.
            case "tap":
                Input.Press(Key(words[1]));
                Engine.Frame();
                Input.Release(Key(words[1]));
                Engine.Frame();
                break;
            case "send":
                // Engine.SendMessage does nothing when no script has the method, so this check
                // turns a misspelt method name into a reported error.
                if (!Find(words[1]).GetComponents<MonoBehaviour>().Any(s => s.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Any(m => m.Name == words[2])))
                    throw new ArgumentException($"SendMessage {words[2]} has no receiver on {words[1]}");
                // A number is passed on as it is; a name passes that object's script.
                Engine.SendMessage(Find(words[1]), words[2], words.Skip(3).Select(w => float.TryParse(w, CultureInfo.InvariantCulture, out var n)
                    ? (object)n : Find(w).GetComponents<MonoBehaviour>().First()).ToArray());
                break;
            // An unknown slider name fails in Scenes.Slide before any value changes.
            case "slide": Scenes.Slide(words[1], Number(words[2])); break;
            case "set": Set(Find(words[1]), words[2], words[3]); break;
            case "show": Show(); break;
            default: Console.WriteLine("commands: wait S, press K, release K, tap K, send OBJECT METHOD [N|OBJECT], slide SLIDER V, set OBJECT FIELD V, show"); break;
        }
    }
    catch (Exception e) when (e is FormatException or ArgumentException or IndexOutOfRangeException or KeyNotFoundException or InvalidOperationException)
    {
        // Only these kinds of exception are reported, such as IndexOutOfRangeException for a
        // missing word; reading goes on with the next line.
        Console.WriteLine("error: " + e.Message);
    }
}

// Invariant culture: 0.5 is read with a dot on any locale.
static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

static KeyCode Key(string name) => Enum.Parse<KeyCode>(name, true);

static GameObject Find(string name) => GameObject.Find(name) ?? throw new ArgumentException($"no active object named {name}");

// Changes an Inspector value of one of the object's scripts.
static void Set(GameObject g, string name, string value)
{
    // The first script in component order with a field of that name takes the value; later scripts
    // are not touched.
    foreach (var script in g.GetComponents<MonoBehaviour>())
    {
        var field = script.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (field == null) continue;
        // Enum values go by name with case ignored; others are converted invariantly, so 7.5 given
        // for a float field stores 7.5f.
        field.SetValue(script, field.FieldType.IsEnum ? Enum.Parse(field.FieldType, value, true) : Convert.ChangeType(value, field.FieldType, CultureInfo.InvariantCulture));
        return;
    }
    throw new ArgumentException($"{g.name} has no field {name}");
}

// The screen as text: each active object, where it is and what it shows.
static void Show()
{
    Console.WriteLine(FormattableString.Invariant($"-- {SceneManager.GetActiveScene().name}, {Time.time:0.00} s, timeScale {Time.timeScale}"));
    foreach (var g in Engine.SceneObjects().Where(o => o.activeInHierarchy))
    {
        int depth = 0;
        // Each ancestor adds two spaces of indent.
        for (var t = g.transform.parent; t != null; t = t.parent) depth++;
        var text = g.GetComponent<TextMeshProUGUI>()?.text;
        var slider = g.GetComponent<Slider>();
        var sprite = g.GetComponent<SpriteRenderer>();
        var particles = g.GetComponent<ParticleSystem>();
        var animator = g.GetComponent<Animator>();
        float angle = g.transform.rotation.zAngle;
        // Parts appear only when they apply: text in quotes, the slider value, (hidden) for a
        // disabled sprite, a turn beyond half a degree, a nonzero emission rate, and the animator
        // state, shown as Idle when none was played.
        Console.WriteLine(new string(' ', 2 * depth) + g.name + " " + g.transform.position
            + (text != null ? $" \"{text}\"" : "")
            + (slider != null ? FormattableString.Invariant($" [{slider.value:0.##}]") : "")
            + (sprite != null && !sprite.enabled ? " (hidden)" : "")
            + (Math.Abs(angle) > 0.5f ? FormattableString.Invariant($" turned {angle:0}°") : "")
            + (particles != null && particles.emission.rateOverTime.constant > 0 ? FormattableString.Invariant($" blowing {particles.emission.rateOverTime.constant:0}/s") : "")
            + (animator != null ? FormattableString.Invariant($" animation {animator.state ?? "Idle"}, Speed {animator.GetFloat("Speed"):0.#}{(animator.GetBool("IsJumping") ? ", IsJumping" : "")}") : ""));
    }
}
