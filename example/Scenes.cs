// The two scenes, set up in code as the Unity scenes hold them: the objects, tags, layers, children and
// Inspector values that the scripts look up or need. Art and sounds are blank placeholders.
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

/// <summary>
/// Builds both scenes as setup actions that Engine.Load runs while loading is set, so no Awake is
/// sent until the whole scene exists and every Inspector field set here is already filled.
/// </summary>
public static class Scenes
{
    // What each slider's On Value Changed event calls: the object and the method.
    static readonly Dictionary<string, (string target, string method)> SliderEvents = new()
    {
        ["MusicSlider"] = ("Settings", "SetMusicVolume"),
        ["SFXSlider"] = ("Settings", "SetSFXVolume"),
    };

    // Drags a slider: sets its value and runs what the scene wires to it.
    public static void Slide(string slider, float value)
    {
        // An unknown slider name throws KeyNotFoundException here, before any value changes.
        var (target, method) = SliderEvents[slider];
        GameObject.Find(slider).GetComponent<Slider>().value = value;
        // The method is sent with no argument after the value is set, so the receiving script must
        // read the slider's new value itself.
        Engine.SendMessage(GameObject.Find(target), method);
    }

    public static void Register()
    {
        // Engine.Start and SceneManager.LoadScene look up these names with case ignored.
        Engine.RegisterScene("MainMenuScene", MainMenu);
        Engine.RegisterScene("TESTGrafici", Game);
    }

    static void MainMenu()
    {
        // Each of the five sources sits on its own child object under AudioManager.
        var audio = new GameObject("AudioManager");
        var manager = audio.AddComponent<AudioManager>();
        manager.musicSource = Make("Music", audio).AddComponent<AudioSource>();
        manager.sfxSource = Make("SFX", audio).AddComponent<AudioSource>();
        manager.ambientSource = Make("Ambient", audio).AddComponent<AudioSource>();
        manager.sfxSourceLeft = Make("SFXLeft", audio).AddComponent<AudioSource>();
        manager.sfxSourceRight = Make("SFXRight", audio).AddComponent<AudioSource>();
        // Every list gets two or more Sound entries, each with a clip of the same name, so output
        // lines about a played clip can be told apart.
        manager.musicSounds = Sounds("Menu", "MainTheme");
        manager.sfxSounds = Sounds("Bell", "Cheer_Ambience", "Bomb", "SpiceBubbleBurst", "MichaelBubleBurst", "MichaelBuble");
        manager.BubbleBurst = Sounds("Burst1", "Burst2");
        manager.BubbleMerge = Sounds("Merge1", "Merge2");
        manager.BubbleSpawn = Sounds("Spawn1", "Spawn2");
        manager.Jump = Sounds("Jump1", "Jump2");
        manager.Player1Left = Sounds("Player1StepLeft1", "Player1StepLeft2");
        manager.Player1Right = Sounds("Player1StepRight1", "Player1StepRight2");
        manager.Player2Left = Sounds("Player2StepLeft1", "Player2StepLeft2");
        manager.Player2Right = Sounds("Player2StepRight1", "Player2StepRight2");
        manager.PointBlue = Sounds("PointBlue1", "PointBlue2");
        manager.PointRed = Sounds("PointRed1", "PointRed2");
        manager.CheersLeft = Sounds("CheersLeft1", "CheersLeft2");
        manager.CheersRight = Sounds("CheersRight1", "CheersRight2");
        manager.BlowingSounds = Sounds("Blowing1", "Blowing2");

        var settings = new GameObject("Settings");
        // Both sliders are children of Settings, and the same two Slider instances also go to
        // UIManager below, so both scripts read one value.
        var musicSlider = Make("MusicSlider", settings, -2, -1, "Music").AddComponent<Slider>();
        var sfxSlider = Make("SFXSlider", settings, -2, -2, "SFX").AddComponent<Slider>();
        var musicSettings = settings.AddComponent<MusicSettings>();
        // These are private fields of MusicSettings, so they are set by reflection.
        SetPrivate(musicSettings, "mixer", new AudioMixer { name = "Mixer" });
        SetPrivate(musicSettings, "musicSlider", musicSlider);
        SetPrivate(musicSettings, "sfxSlider", sfxSlider);

        var ui = new GameObject("UI");
        var uiManager = ui.AddComponent<UIManager>();
        uiManager.musicSlider = musicSlider;
        uiManager.SFXSlider = sfxSlider;
        Make("PlayButton", ui, 0, 1, "Play");
        Make("ExitButton", ui, 0, 0, "Exit");
        new GameObject("MenuManager").AddComponent<MenuManager>();
    }

    static void Game()
    {
        // The floor has no Rigidbody2D, so physics treats it as ground: its box spans x from -10
        // to 10 and y from -5.5 to -4.5.
        var floor = new GameObject("Floor") { tag = "Floor" };
        floor.transform.position = new Vector3(0, -5, 0);
        floor.AddComponent<Collider2D>().size = new Vector2(20, 1);

        var players = new GameObject("Players").AddComponent<PlayersController>();
        players.moveSpeed = 5;
        players.minJumpForce = 6;
        players.maxJumpForce = 10;
        players.maxJumpTime = 0.3f;
        players.spicyBubbleTimer = 3;
        players.flickerIntensity = 0.1f;
        (players.pL_goLeft, players.pL_goRight, players.pL_JumpButton) = (KeyCode.A, KeyCode.D, KeyCode.W);
        (players.pR_goLeft, players.pR_goRight, players.pR_JumpButton) = (KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.UpArrow);
        // Each player starts on the floor: a centre at y -3.5 minus half of its 2-unit height
        // gives -4.5, the floor's top.
        players.PlayerL = Player("PlayerLeft", -5, true, players.pL_goLeft, players.pL_goRight, players.pL_JumpButton);
        players.PlayerR = Player("PlayerRight", 5, false, players.pR_goLeft, players.pR_goRight, players.pR_JumpButton);
        // Stun bubbles, fans and animation managers are taken from the objects Player has just
        // built, so the controller refers to each player's own children.
        players.stunBubbleL = players.PlayerL.transform.Find("StunBubble").gameObject;
        players.stunBubbleR = players.PlayerR.transform.Find("StunBubble").gameObject;
        players.PlayerLFans = players.PlayerL.GetComponentsInChildren<Fan>().Select(f => f.gameObject).ToList();
        players.PlayerRFans = players.PlayerR.GetComponentsInChildren<Fan>().Select(f => f.gameObject).ToList();
        players.animManagerL = players.PlayerL.GetComponent<PlayerAnimManager>();
        players.animManagerR = players.PlayerR.GetComponent<PlayerAnimManager>();

        var game = new GameObject("GameManager").AddComponent<GameManager>();
        game.maxScore = 50;
        game.leftScoreText = Make("LeftScore", game.gameObject, -6, 4, "0").GetComponent<TextMeshProUGUI>();
        game.rightScoreText = Make("RightScore", game.gameObject, 6, 4, "0").GetComponent<TextMeshProUGUI>();
        game.timeText = Make("Timer", game.gameObject, 0, 4.5f, "0.00").GetComponent<TextMeshProUGUI>();
        // The win screen starts inactive, and so do both win texts, so a text is active in the
        // hierarchy only when it and the screen are both switched on.
        game.winScreen = Make("WinScreen", game.gameObject, active: false);
        game.playerLWinText = Make("PlayerLWin", game.winScreen, 0, 1, "Left player wins!", false);
        game.playerRWinText = Make("PlayerRWin", game.winScreen, 0, 1, "Right player wins!", false);
        Gnome("BlueGnome", -8);
        Gnome("RedGnome", 8);

        var ui = new GameObject("UI").AddComponent<UIController>();
        ui.pauseMenu = Make("PauseMenu", ui.gameObject, 0, 0, "Paused", false);
        Make("ResumeButton", ui.pauseMenu, 0, 1, "Resume");
        Make("RestartButton", ui.pauseMenu, 0, 0, "Restart");
        Make("MainMenuButton", ui.pauseMenu, 0, -1, "Main menu");
        // The pause UI gets the GameManager's own winScreen object, not a second one.
        ui.winScreen = game.winScreen;

        var onBoarding = new GameObject("OnBoarding").AddComponent<OnBoarding>();
        onBoarding.down = KeyCode.DownArrow;
        // The ready texts start hidden at the same places as the start texts.
        onBoarding.startGreen = Make("StartGreen", onBoarding.gameObject, 4, 0, "Green: press DownArrow");
        onBoarding.startYellow = Make("StartYellow", onBoarding.gameObject, -4, 0, "Yellow: press S");
        onBoarding.readyGreen = Make("ReadyGreen", onBoarding.gameObject, 4, 0, "Green ready!", false);
        onBoarding.readyYellow = Make("ReadyYellow", onBoarding.gameObject, -4, 0, "Yellow ready!", false);

        // BubblePop is built once and taken out of the scene by Engine.Prefab, so it neither
        // updates nor is found; every bubble kind holds it as pop.
        var pop = Engine.Prefab(new GameObject("BubblePop"));
        pop.AddComponent<AudioSource>();
        pop.AddComponent<BubblePop>();
        // The spawner sits at y 4.5 with no parent.
        var spawner = Make("BubbleSpawner", null, 0, 4.5f).AddComponent<BubbleSpawner>();
        spawner.spawnTime = 3;
        spawner.SpicyBibbleProbability = 20;
        spawner.MaMicheleBolleViene = 30;
        // Both arrays hold three entries.
        spawner.timeTresholds = new float[] { 120, 240, 600 };
        spawner.TresholdsPoints = new float[] { 40, 80, 120 };
        // Normal and Michele bubbles are tagged Bubble and get a Points text child; the bomb
        // bubble is Untagged and the spicy one has no Points child.
        spawner.bubblePrefab = BubblePrefab("Bubble", "Bubble", true);
        spawner.bubblePrefab.AddComponent<Bubble>().pop = pop;
        spawner.specialBubblePrefab = BubblePrefab("BombBubble", "Untagged", false);
        spawner.specialBubblePrefab.AddComponent<BubbleSpecial>().pop = pop;
        spawner.spicyBubblePrefab = BubblePrefab("SpicyBubble", "Bubble", false);
        spawner.spicyBubblePrefab.AddComponent<SpicyBubble>().pop = pop;
        spawner.micheleBolle = BubblePrefab("MicheleBubble", "Bubble", true);
        var michele = spawner.micheleBolle.AddComponent<MicheleBolle>();
        michele.pop = pop;
        // Only the Michele bubble has points set here.
        michele.points = 10;

        Make("Sun", null, 8, 4).AddComponent<Spin>().rotationSpeed = 45;
    }

    static GameObject Player(string tag, float x, bool left, KeyCode leftKey, KeyCode rightKey, KeyCode jumpKey)
    {
        // The name doubles as the tag, so PlayerLeft and PlayerRight are both the object name and
        // its tag; the centre starts at x -5 or 5.
        var player = Make(tag, null, x, -3.5f);
        player.tag = tag;
        var body = player.AddComponent<Rigidbody2D>();
        // A gravityScale of 2 doubles the fall: under the engine's gravity of -9.81, a falling
        // player gains 19.62 units a second of downward speed each second.
        body.gravityScale = 2;
        player.AddComponent<Collider2D>().size = new Vector2(1, 2);
        player.AddComponent<CollisionDetector>();
        player.AddComponent<SpriteRenderer>();
        player.AddComponent<Flicker>();
        Make("FanAudioSource", player).AddComponent<AudioSource>();
        Make("MoveAudioSource", player).AddComponent<AudioSource>();
        var anim = player.AddComponent<PlayerAnimManager>();
        (anim.anim, anim.rb, anim.isPlayerLeft) = (player.AddComponent<Animator>(), body, left);
        (anim.leftButton, anim.rightButton, anim.jumpButton) = (leftKey, rightKey, jumpKey);
        // The stun bubble sits 1.5 above the player's centre and starts inactive.
        Make("StunBubble", player, 0, 1.5f, active: false).AddComponent<SpriteRenderer>();
        for (int i = 1; i <= 3; i++)
        {
            // For i = 1, 2, 3 the fans sit at x offsets of -0.3, 0 and 0.3, one unit up, with
            // names such as PlayerLeftFan1.
            var fanObject = Make($"{tag}Fan{i}", player, (i - 2) * 0.3f, 1);
            fanObject.AddComponent<SpriteRenderer>();
            // The fan zone is a trigger, so it only reports enters and exits and never holds a
            // body up; its default 1 by 1 box is centred 0.5 above the fan.
            var zone = fanObject.AddComponent<Collider2D>();
            (zone.isTrigger, zone.offset) = (true, new Vector2(0, 0.5f));
            var fan = fanObject.AddComponent<Fan>();
            (fan.fanPivotTransform, fan.fanLength, fan.fanForce) = (fanObject.transform, 4, 30);
            fan.fanParticleSystem = fanObject.AddComponent<ParticleSystem>();
            var emission = fan.fanParticleSystem.emission;
            // Emission runs at 10 a second from the start, which the host's show prints as blowing
            // 10/s.
            emission.rateOverTime = 10;
        }
        return player;
    }

    static void Gnome(string tag, float x)
    {
        // Gnomes stand at y 2, the blue one at x -8 and the red one at x 8; the name is also the
        // tag.
        var gnome = Make(tag, null, x, 2);
        gnome.tag = tag;
        var head = gnome.AddComponent<DancingHead>();
        (head.boostDuration, head.boostAmount) = (2, 3);
        head.confetti = Make("Confetti", gnome).AddComponent<ParticleSystem>();
    }

    static GameObject BubblePrefab(string name, string tag, bool showsPoints)
    {
        // Each bubble kind is a prefab on layer Bubble, kept out of the scene until it is
        // instantiated.
        var bubble = Engine.Prefab(new GameObject(name) { tag = tag, layer = LayerMask.NameToLayer("Bubble") });
        // With gravityScale 0.1 and drag 1, a bubble falls slowly: the engine's velocity update
        // settles where gravity and drag balance, at 0.981 units a second downward.
        var body = bubble.AddComponent<Rigidbody2D>();
        (body.gravityScale, body.drag) = (0.1f, 1);
        bubble.AddComponent<Collider2D>();
        bubble.AddComponent<SpriteRenderer>();
        bubble.AddComponent<AudioSource>();
        // Points starts with empty text, so show prints it as empty quotes until a script writes
        // to it.
        if (showsPoints) Make("Points", bubble, 0, 0, "");
        return bubble;
    }

    static GameObject Make(string name, GameObject parent = null, float x = 0, float y = 0, string text = null, bool active = true)
    {
        var g = new GameObject(name);
        if (parent != null) g.transform.parent = parent.transform;
        // The position is local, so x and y are offsets from the parent, or world coordinates when
        // there is none.
        g.transform.localPosition = new Vector3(x, y, 0);
        if (text != null) g.AddComponent<TextMeshProUGUI>().text = text;
        // The active state is set last, after any text component is added.
        g.SetActive(active);
        return g;
    }

    /// <summary>
    /// One Sound per name, each with a fresh clip of the same name.
    /// </summary>
    static Sound[] Sounds(params string[] names) =>
        names.Select(n => new Sound { name = n, clip = new AudioClip { name = n } }).ToArray();

    // A private [SerializeField] that the Inspector fills.
    static void SetPrivate(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
}
