// One test for each job of the game, played through the example's scenes.
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Every test begins in the main menu, which the Play constructor has opened with a fresh
/// preference file and random seed 7. Play's Dispose then fails the test if any printed line
/// contains "Error:". Expected behaviour is read from the printed "sound:", "mixer:" and
/// "particles:" lines, from UI texts, from positions and from fan emission rates.
/// </summary>
public class JobTests : Play
{
    [Fact]
    public void MainMenuPlaysItsMusicPlayLoadsTheGameAndExitQuits()
    {
        // The menu music is already printed because the constructor ran one frame of the menu
        // scene.
        Assert.Contains("sound: Music plays Menu", Heard());
        Send("UI", "Play");
        Engine.Frame();
        // The new scene name is checked only after the frame that follows the Play message.
        Assert.Equal("TESTGrafici", SceneManager.GetActiveScene().name);
        Assert.Contains("sound: Music stops", Heard());
        // Open restarts the menu through Engine.Start and runs a frame, so Exit reaches a fresh UI
        // object.
        Open("MainMenuScene");
        Send("UI", "Exit");
        Assert.True(Engine.quit);
    }

    [Fact]
    public void SlidersSetTheMixerAndTheNextStartLoadsThem()
    {
        Scenes.Slide("MusicSlider", 0.5f);
        Scenes.Slide("SFXSlider", 0.1f);
        // The expected decibels are 20·log10 of the slider value: 0.5 gives -6.02 dB and 0.1 gives
        // -20.00 dB.
        Assert.Contains("mixer: music = -6.02 dB", Heard());
        // Reopening the menu must read both values back from the preference file, which persists
        // across Engine.Start within this test.
        Open("MainMenuScene");
        Assert.Equal(0.5f, Find("MusicSlider").GetComponent<Slider>().value);
        var heard = Heard();
        Assert.Contains("mixer: music = -6.02 dB", heard);
        Assert.Contains("mixer: sfx = -20.00 dB", heard);
    }

    [Fact]
    public void AudioManagerSurvivesScenesAndPlaysByName()
    {
        var audio = AudioManager.instance;
        Send("UI", "Play");
        Engine.Frame();
        // This load goes through SceneManager rather than Open. The single match and the same
        // instance show that the surviving AudioManager is not joined by a second copy.
        SceneManager.LoadScene("MainMenuScene");
        Engine.Frame();
        Assert.Single(Engine.SceneObjects(), g => g.name == "AudioManager");
        Assert.Same(audio, AudioManager.instance);
        // This call only discards earlier output, so the checks below see just these calls.
        Heard();
        audio.PlayMusic("MainTheme");
        audio.PlayAmbient("Cheer_Ambience");
        audio.PlaySFXRight("MichaelBuble");
        audio.PlaySFXLeft(audio.CheersLeft);
        // ToggleMusic and MusicVolume change state that the next PlayMusic reports. That is why
        // Menu shows "volume 0.5, muted" while the earlier MainTheme shows volume 1.
        audio.ToggleMusic();
        audio.MusicVolume(0.5f);
        audio.PlayMusic("Menu");
        audio.SFXVolume(0.2f);
        audio.PlaySFX("Bomb");
        var heard = Heard();
        Assert.Contains("sound: Music plays MainTheme (volume 1)", heard);
        Assert.Contains("sound: Ambient plays Cheer_Ambience", heard);
        Assert.Contains("sound: SFXRight plays once MichaelBuble", heard);
        // The "[12]" in the pattern accepts either numbered clip.
        Assert.Matches("sound: SFXLeft plays once CheersLeft[12]", heard);
        Assert.Contains("sound: Music plays Menu (volume 0.5, muted)", heard);
        Assert.Contains("sound: SFX plays once Bomb (volume 0.2)", heard);
    }

    [Fact]
    public void GameWaitsForBothPlayersBeforeTimeRuns()
    {
        Send("UI", "Play");
        Engine.Frame();
        // A timeScale of 0 keeps game time frozen while the onboarding waits for both players.
        Assert.Equal(0, Time.timeScale);
        // After DownArrow the green prompt reads ready while the yellow one still waits. S, the
        // second key, sets timeScale to 1 and removes the onboarding.
        Tap(KeyCode.DownArrow);
        Assert.NotNull(Find("ReadyGreen"));
        Assert.Null(Find("StartGreen"));
        Assert.NotNull(Find("StartYellow"));
        Assert.Equal(0, Time.timeScale);
        Tap(KeyCode.S);
        Assert.Equal(1, Time.timeScale);
        Assert.Null(Find("OnBoarding"));
    }

    [Fact]
    public void PauseMenuPausesResumesRestartsAndLeaves()
    {
        StartGame();
        // P and Escape in one press pause once; they do not pause and resume.
        Input.Press(KeyCode.P);
        Tap(KeyCode.Escape);
        Input.Release(KeyCode.P);
        Assert.NotNull(Find("PauseMenu"));
        Assert.Equal(0, Time.timeScale);
        // A second Escape closes the menu and restores timeScale 1.
        Tap(KeyCode.Escape);
        Assert.Null(Find("PauseMenu"));
        Assert.Equal(1, Time.timeScale);
        // P pauses again so that ResumeGame, sent as the button would send it, has a menu to
        // close.
        Tap(KeyCode.P);
        Send("UI", "ResumeGame");
        Assert.Null(Find("PauseMenu"));
        // Points are added directly so that the restart has a score to reset, both on screen and
        // in GameManager.
        GameManager.Instance.AddScore(true, 10);
        Assert.Equal("10", Text("LeftScore"));
        Send("UI", "RestartScene");
        Engine.Frame();
        Assert.Equal("0", Text("LeftScore"));
        Assert.Equal(0, GameManager.Instance.leftPlayerScore);
        // The final check asserts that time runs at normal speed after leaving for the menu.
        Send("UI", "ReturnToMainMenu");
        Engine.Frame();
        Assert.Equal("MainMenuScene", SceneManager.GetActiveScene().name);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void PlayersMoveAndJumpHigherWhileHeldWithTheFansDunking()
    {
        StartGame();
        float x = Position("PlayerLeft").x;
        // Half a second of D must move the left player 2 to 3 units. This fits the Speed of 5 that
        // the animator test reads: 5 × 0.5 = 2.5.
        Hold(KeyCode.D, 0.5f);
        Assert.InRange(Position("PlayerLeft").x - x, 2f, 3f);
        x = Position("PlayerRight").x;
        // LeftArrow moves the right player the same distance, to the left.
        Hold(KeyCode.LeftArrow, 0.5f);
        Assert.InRange(x - Position("PlayerRight").x, 2f, 3f);
        Engine.Frame();
        // With SaltoCaricato on, a 0.5 s hold must print the jump force, expected near 8, and no
        // start message.
        Script<PlayersController>().SaltoCaricato = true;
        Heard();
        float charged = Jump(0.5f);
        var heard = Heard();
        Assert.DoesNotContain("Inizio salto", heard);
        Assert.InRange(Number(@"Sto saltando con forza: ([\d.]+)", heard), 7.9f, 8.1f);
        Script<PlayersController>().SaltoCaricato = false;
        // With SaltoCaricato off, a bare tap gives the baseline height. The held jump before it
        // must beat this height, and the held jump after it must beat it by more than one unit.
        float tapped = Jump(0);
        Assert.True(charged > tapped);
        // Back on the ground the fan must sit at 45 degrees. Jump checks that it turns to -90
        // while the player is airborne.
        Assert.Equal(45, Find("PlayerLeftFan3").transform.rotation.zAngle, 1);
        Assert.True(Jump(0.5f) > tapped + 1);
    }

    // Holds W for the time given, checks the fans dunk while in the air, lands and says how high the player went.
    static float Jump(float hold)
    {
        var player = Find("PlayerLeft").transform;
        float start = player.position.y, top = start;
        Input.Press(KeyCode.W);
        // The loop always runs 100 frames, so the jump has to land within them: the player must
        // end at the start height, to 2 decimals.
        for (int frame = 0; frame < 100; frame++)
        {
            // W is released once the frames played cover the hold time. With a hold of 0, W is
            // released before the first frame runs.
            if (frame * Engine.FrameTime >= hold) Input.Release(KeyCode.W);
            Engine.Frame();
            top = Math.Max(top, player.position.y);
            // The fan is checked only above 0.2 units of height, which leaves out the frames at
            // takeoff and landing.
            if (player.position.y > start + 0.2f) Assert.Equal(-90, Find("PlayerLeftFan3").transform.rotation.zAngle, 1);
        }
        Assert.Equal(start, player.position.y, 2);
        return top - start;
    }

    [Fact]
    public void FansOpenForAWhileAndPushBubblesAlongTheirDirection()
    {
        StartGame();
        // The tests read a fan's emission rate as its state: 0 means closed and 10 means open.
        Assert.Equal(0, Rate("PlayerLeftFan1"));
        // The bubble is dropped at x -5.3, near the left player's fans, which S opens. The right
        // fans stay closed.
        var bubble = Drop(Spawner.bubblePrefab, -5.3f, 0);
        Tap(KeyCode.S);
        Assert.Equal(10, Rate("PlayerLeftFan1"));
        Assert.Equal(0, Rate("PlayerRightFan1"));
        Engine.Run(1);
        Assert.True(bubble.transform.position.y > 0.5f);
        // By 1.6 s after opening the fan must be closed again. StartGame also runs 1.6 s, which
        // lets the fans opened by the onboarding close.
        Engine.Run(0.6f);
        Assert.Equal(0, Rate("PlayerLeftFan1"));
    }

    [Fact]
    public void ABubbleAppearsEverySpawnTimeUntilGameOver()
    {
        // With spawning on, StartGame leaves the spawner running and keeps its bubbles.
        StartGame(spawning: true);
        Heard();
        Engine.Run(6);
        // Six seconds must hold exactly two spawns, counted by their printed lines. After
        // GameOver, another six seconds must print none.
        Assert.Equal(2, Regex.Matches(Heard(), "Spawning Bubbles").Count);
        Spawner.GameOver();
        Engine.Run(6);
        Assert.DoesNotContain("Spawning Bubbles", Heard());
    }

    [Fact]
    public void ABubbleScoresOnTheFloorMergesAndStunsAPlayer()
    {
        StartGame();
        var prefab = Spawner.bubblePrefab;
        // A bubble reaching the floor at x 2, right of centre, must give the left player 10 points
        // and play a burst sound from its pop object.
        Drop(prefab, 2, -4);
        Engine.Run(0.5f);
        var heard = Heard();
        Assert.Contains("10 points to left player!", heard);
        Assert.Matches("sound: BubblePop.Clone. plays once Burst[12]", heard);
        Assert.Equal("10", Text("LeftScore"));

        // Two bubbles half a unit apart must merge within 0.1 s. b is destroyed, which compares
        // equal to null, and a shows 20 at scale 1.5.
        var a = Drop(prefab, 0, 2);
        var b = Drop(prefab, 0.5f, 2);
        Engine.Run(0.1f);
        Assert.True(b == null);
        Assert.Equal("20", a.GetComponentInChildren<TextMeshProUGUI>().text);
        Assert.Equal(1.5f, a.transform.localScale.x);

        var stun = Find("PlayerLeft").transform.Find("StunBubble").gameObject;
        var sprite = Find("PlayerLeft").GetComponent<SpriteRenderer>();
        // A bubble dropped onto the left player stuns it: the StunBubble child shows and the
        // sprite hides within 0.05 s, and both are restored a second later.
        Drop(prefab, -5, -2.5f);
        Engine.Run(0.05f);
        Assert.True(stun.activeSelf);
        Assert.False(sprite.enabled);
        Engine.Run(1);
        Assert.False(stun.activeSelf);
        Assert.True(sprite.enabled);
    }

    [Fact]
    public void PointsCheerTheCrowdAndMaxScoreWins()
    {
        StartGame(spawning: true);
        var heard = Heard();
        // The bell must sound before the main theme starts.
        Assert.True(heard.IndexOf("plays once Bell") < heard.IndexOf("plays MainTheme"));
        float timer = float.Parse(Text("Timer"));
        Engine.Run(1);
        // The timer text counts up by one per second of game time, checked to 2 decimals.
        Assert.Equal(timer + 1, float.Parse(Text("Timer")), 2);
        GameManager.Instance.AddScore(true, 10);
        Engine.Run(0.5f);
        heard = Heard();
        Assert.Equal("10", Text("LeftScore"));
        Assert.Matches("sound: SFX plays once PointRed[12]", heard);
        Assert.Matches("sound: SFXLeft plays once CheersLeft[12]", heard);
        Assert.Contains("particles: Confetti plays", heard);

        // This bubble is dropped before the winning points and must be gone once the game is won.
        var bubble = Drop(Spawner.bubblePrefab, -3, 0);
        Engine.Frame();
        // 10 points did not win, but 50 does, so the winning score is above 10 and at most 50.
        GameManager.Instance.AddScore(true, 40);
        Engine.Run(0.5f);
        Assert.Equal("Left player wins!", Text("PlayerLWin"));
        Assert.Null(Find("PlayerRWin"));
        Assert.True(bubble == null);
        Heard();
        // After the win no further spawns may be printed.
        Engine.Run(6);
        Assert.DoesNotContain("Spawning Bubbles", Heard());
    }

    [Fact]
    public void ABombOnTheFloorPopsEveryBubbleAndScoresNothing()
    {
        StartGame();
        var bubble = Drop(Spawner.bubblePrefab, -2, 2);
        var spicy = Drop(Spawner.spicyBubblePrefab, 2, 2);
        Engine.Frame();
        // The special bubble lands on the floor at x 7. It must pop both bubbles and leave both
        // scores at 0.
        Drop(Spawner.specialBubblePrefab, 7, -4);
        Engine.Run(0.5f);
        Assert.True(bubble == null && spicy == null);
        Assert.Equal("0", Text("LeftScore"));
        Assert.Equal("0", Text("RightScore"));
    }

    [Fact]
    public void ASpicyBubbleOpensTheFansOfThePlayerOppositeWhereItLandsOrWhomItTouches()
    {
        StartGame();
        // Landing at x 2 must open the left fans within 2.5 s and not the right ones. The fans
        // close again within another 0.6 s.
        Drop(Spawner.spicyBubblePrefab, 2, -4);
        Engine.Run(2.5f);
        Assert.Equal(10, Rate("PlayerLeftFan1"));
        Assert.Equal(0, Rate("PlayerRightFan1"));
        Engine.Run(0.6f);
        Assert.Equal(0, Rate("PlayerLeftFan1"));
        // Landing at x -2 opens the right fans instead, within one frame.
        Drop(Spawner.spicyBubblePrefab, -2, -4);
        Engine.Frame();
        Assert.Equal(10, Rate("PlayerRightFan1"));
        // Touching the right player at (5, -2.5) must destroy the bubble, clear isSpicyOnTheScreen
        // and open the left fans.
        var spicy = Drop(Spawner.spicyBubblePrefab, 5, -2.5f);
        Engine.Run(0.1f);
        Assert.True(spicy == null);
        Assert.False(Spawner.isSpicyOnTheScreen);
        Assert.Equal(10, Rate("PlayerLeftFan1"));
    }

    [Fact]
    public void TheMicheleBubbleMakesAPlayerRunAboutAndScoresNobodyOnTheFloor()
    {
        StartGame();
        // The bubble must show 10 a frame after it appears, yet landing on the floor within 1.5 s
        // must leave both scores at 0.
        var michele = Drop(Spawner.micheleBolle, 2, -3.8f);
        Engine.Frame();
        Assert.Equal("10", michele.GetComponentInChildren<TextMeshProUGUI>().text);
        Engine.Run(1.5f);
        Assert.True(michele == null);
        Assert.Equal("0", Text("LeftScore"));
        Assert.Equal("0", Text("RightScore"));

        // Here no key is held, so any movement of the left player comes from the bubble. The
        // player must move within a second and then stand still, to 3 decimals, from 3.5 s on.
        Drop(Spawner.micheleBolle, -5, -2.5f);
        Engine.Frame();
        float x = Position("PlayerLeft").x;
        Engine.Run(1);
        Assert.Contains("sound: SFXLeft plays once MichaelBuble", Heard());
        Assert.NotEqual(x, Position("PlayerLeft").x, 1);
        Engine.Run(2.5f);
        x = Position("PlayerLeft").x;
        Engine.Run(0.5f);
        Assert.Equal(x, Position("PlayerLeft").x, 3);
    }

    [Fact]
    public void AnimatorFollowsMovesAndJumpsAndEventsPlayTheSteps()
    {
        StartGame();
        var animator = Find("PlayerLeft").GetComponent<Animator>();
        // Holding D for 0.1 s must put the animator in Run with a Speed of 5.
        Input.Press(KeyCode.D);
        Engine.Run(0.1f);
        Assert.Equal("Run", animator.state);
        Assert.Equal(5, animator.GetFloat("Speed"));
        Input.Release(KeyCode.D);
        // A tapped W sets IsJumping, and 1.5 s later the landing must have cleared it.
        Tap(KeyCode.W);
        Assert.True(animator.GetBool("IsJumping"));
        Engine.Run(1.5f);
        Assert.False(animator.GetBool("IsJumping"));
        Heard();
        // These messages stand in for animation events called by name. Each sound is printed from
        // the MoveAudioSource of the object it was sent to.
        Send("PlayerLeft", "PlayFirstStep");
        Send("PlayerLeft", "PlaySecondStep");
        Send("PlayerRight", "PlayerJumpSound");
        var heard = Heard();
        Assert.Matches("sound: MoveAudioSource plays once Player1StepLeft[12]", heard);
        Assert.Matches("sound: MoveAudioSource plays once Player1StepRight[12]", heard);
        Assert.Matches("sound: MoveAudioSource plays once Jump[12]", heard);
    }

    [Fact]
    public void PopSoundFollowsTheBubbleType()
    {
        StartGame();
        // A pop object is made from the plain bubble's pop prefab and handed each bubble type in
        // turn. The pattern requires the four sounds in this order, one per line.
        var pop = Drop(Spawner.bubblePrefab.GetComponent<Bubble>().pop, 0, 0).GetComponent<BubblePop>();
        Heard();
        pop.Explode2(Spawner.specialBubblePrefab.GetComponent<BubbleSpecial>());
        pop.Explode2(Spawner.spicyBubblePrefab.GetComponent<SpicyBubble>());
        pop.Explode2(Spawner.micheleBolle.GetComponent<MicheleBolle>());
        pop.Explode2(Spawner.bubblePrefab.GetComponent<Bubble>());
        var heard = Heard();
        Assert.Matches("Bomb.*\n.*SpiceBubbleBurst.*\n.*MichaelBubleBurst.*\n.*Burst[12]", heard);
    }

    [Fact]
    public void SpinTurnsAtItsSpeedInGameTime()
    {
        StartGame();
        var sun = Find("Sun").transform;
        float start = sun.rotation.zAngle;
        Engine.Run(1);
        // The sun must turn 45 degrees per second of game time. zAngle lies in -180..180, so
        // adding 360 and taking the remainder keeps the difference in 0..360 when the angle wraps.
        Assert.Equal(45, (sun.rotation.zAngle - start + 360) % 360, 1);
        // P pauses the game, after which a second of running must leave the angle exactly
        // unchanged.
        Tap(KeyCode.P);
        start = sun.rotation.zAngle;
        Engine.Run(1);
        Assert.Equal(start, sun.rotation.zAngle);
    }
}
