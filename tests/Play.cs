// Plays the example's scenes as the program does: from the main menu, frame by frame, reading what is printed and shown.
using System.Globalization;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Play : IDisposable
{
    readonly StringWriter output = new();
    readonly string prefs = Path.Combine(Path.GetTempPath(), $"prefs-{Guid.NewGuid()}.txt");

    protected Play()
    {
        Console.SetOut(output);
        PlayerPrefs.path = prefs;
        UnityEngine.Random.InitState(7);
        Scenes.Register();
        Open("MainMenuScene");
    }

    // No script may have thrown.
    public void Dispose()
    {
        File.Delete(prefs);
        Assert.DoesNotContain("Error:", output.ToString());
    }

    protected static void Open(string scene)
    {
        Engine.Start(scene);
        Engine.Frame();
    }

    // What was printed and sounded since the last call.
    protected string Heard()
    {
        var text = output.ToString();
        output.GetStringBuilder().Clear();
        return text;
    }

    // From the menu into the game, past the onboarding and the fans it opens; without spawning, the first bubble is cleared.
    protected void StartGame(bool spawning = false)
    {
        Send("UI", "Play");
        Engine.Frame();
        Tap(KeyCode.DownArrow);
        Tap(KeyCode.S);
        Engine.Run(1.6f);
        if (spawning) return;
        Spawner.GameOver();
        foreach (var clone in Engine.SceneObjects().Where(g => g.name.EndsWith("(Clone)"))) UnityEngine.Object.Destroy(clone);
        Engine.Frame();
    }

    protected static T Script<T>() => Engine.SceneObjects().Select(g => g.GetComponent<T>()).First(s => s != null);
    protected static BubbleSpawner Spawner => Script<BubbleSpawner>();
    protected static GameObject Find(string name) => GameObject.Find(name);
    protected static string Text(string name) => Find(name).GetComponent<TextMeshProUGUI>().text;
    protected static Vector3 Position(string name) => Find(name).transform.position;
    protected static float Rate(string name) => Find(name).GetComponent<ParticleSystem>().emission.rateOverTime.constant;
    protected static void Send(string name, string method, params object[] args) => Engine.SendMessage(Find(name), method, args);
    protected static GameObject Drop(GameObject prefab, float x, float y) => UnityEngine.Object.Instantiate(prefab, new Vector3(x, y, 0), Quaternion.identity);
    protected static float Number(string pattern, string text) => float.Parse(Regex.Match(text, pattern).Groups[1].Value, CultureInfo.InvariantCulture);

    protected static void Tap(KeyCode key)
    {
        Input.Press(key);
        Engine.Frame();
        Input.Release(key);
        Engine.Frame();
    }

    protected static void Hold(KeyCode key, float seconds)
    {
        Input.Press(key);
        Engine.Run(seconds);
        Input.Release(key);
    }
}
