// The rules the jobs rest on: their branches and edge cases, one path each.
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests that drive the running game through the Play base: they send UI events, step frames, drop
/// bubbles at given points, hold or tap keys and read scene text or the mixer log. They then check
/// the rules for spawn stages, spawn odds, merging, storms, scoring sides, stun, fan power,
/// first-start settings and unknown sound names.
/// </summary>
public class RuleTests : Play
{
    [Fact]
    public void ThresholdsAdvanceOneStageACallAndEndAfterTheLast()
    {
        Send("UI", "Play");
        Engine.Frame();
        var spawner = Spawner;
        spawner.timeTresholds = new float[] { 10, 20 };
        spawner.TresholdsPoints = new float[] { 30, 10 };
        spawner.totalInGameBubbleScore = 20;
        // With a score of 20, time 5 passes but time 15 does not. At 15 only a score of 0 passes.
        Assert.True(At(5));
        Assert.False(At(15));
        spawner.totalInGameBubbleScore = 0;
        Assert.True(At(15));
        // Once time 25 is past the last threshold, even an early time such as 5 fails again, so
        // the stages never go back.
        Assert.False(At(25));
        Assert.False(At(5));

        bool At(float time)
        {
            // Each probe sets the game clock and steps one frame so the spawner sees the new time
            // before it is asked.
            GameManager.Instance.time = time;
            Engine.Frame();
            return spawner.IsTreshHoldRespected();
        }
    }

    [Fact]
    public void OneRollPicksBombThenSpicyThenMicheleWhileTheOthersAreOut()
    {
        StartGame(spawning: true);
        var spawner = Spawner;
        // The odds are raised one at a time, so each later type must win while the earlier ones
        // are still at 100.
        spawner.BombBubbleProbability = 100;
        Assert.Equal("BombBubble(Clone)", NextSpawn());
        spawner.SpicyBibbleProbability = 100;
        Assert.Equal("SpicyBubble(Clone)", NextSpawn());
        spawner.MaMicheleBolleViene = 100;
        Assert.Equal("MicheleBubble(Clone)", NextSpawn());
        // With all three odds at 0, only the plain bubble is left.
        spawner.BombBubbleProbability = spawner.SpicyBibbleProbability = spawner.MaMicheleBolleViene = 0;
        Assert.Equal("Bubble(Clone)", NextSpawn());

        // The first bubble to appear within one spawnTime.
        string NextSpawn()
        {
            var before = Engine.SceneObjects().ToList();
            // The 160-frame cap bounds the wait. A null result then fails the Equal check.
            for (int frame = 0; frame < 160; frame++)
            {
                Engine.Frame();
                // The snapshot taken before excludes bubbles that were already in the scene.
                var spawned = Engine.SceneObjects().FirstOrDefault(g => g.name.EndsWith("Bubble(Clone)") && !before.Contains(g));
                if (spawned != null) return spawned.name;
            }
            return null;
        }
    }

    [Fact]
    public void FortiesAndUnequalBubblesDoNotMerge()
    {
        StartGame();
        // The two 40s touch on the left, and an unequal 10 and 20 touch on the right. Labels
        // unchanged after 0.1 s mean that no pair merged.
        var bubbles = new[] { (-4f, 40), (-3.5f, 40), (3f, 10), (3.5f, 20) }.Select(b =>
        {
            var bubble = Drop(Spawner.bubblePrefab, b.Item1, 2);
            bubble.GetComponent<Bubble>().points = b.Item2;
            return bubble;
        }).ToList();
        Engine.Run(0.1f);
        Assert.Equal(new[] { "40", "40", "10", "20" }, bubbles.Select(b => b.GetComponentInChildren<TextMeshProUGUI>().text));
    }

    [Fact]
    public void AStormSkipsBubblesAlreadyGoneAndDeductsOnlyNormalPoints()
    {
        StartGame();
        var spawner = Spawner;
        var first = Drop(spawner.bubblePrefab, -2, 2);
        var gone = Drop(spawner.bubblePrefab, 2, 2);
        var michele = Drop(spawner.micheleBolle, 0, 2);
        spawner.totalInGameBubbleScore = 100;
        Engine.Frame();
        spawner.StormBubble();
        // It is destroyed after StormBubble is called but before the storm runs, so the storm has
        // to skip it.
        UnityEngine.Object.Destroy(gone);
        Engine.Run(0.5f);
        Assert.True(first == null && michele == null);
        // 100 minus 10 from the one surviving normal bubble gives 90. The Michele bubble takes
        // nothing off.
        Assert.Equal(90, spawner.totalInGameBubbleScore);
    }

    [Fact]
    public void ABubbleLandingOnTheMiddleScoresForTheRightPlayer()
    {
        StartGame();
        // An x of 0 is the exact middle, so this checks which side the tie goes to.
        Drop(Spawner.bubblePrefab, 0, -4);
        Engine.Run(0.5f);
        Assert.Equal("10", Text("RightScore"));
        Assert.Equal("0", Text("LeftScore"));
    }

    [Fact]
    public void AStunnedPlayerIgnoresKeysUntilTheStunEnds()
    {
        StartGame();
        PlayersController.Instance.StunPlayer(true, 1);
        float x = Position("PlayerLeft").x;
        // 0.9 s stays inside the 1-second stun, so x must not move, to 3 decimals. The next 0.5 s
        // runs past the end of the stun.
        Hold(KeyCode.D, 0.9f);
        Assert.Equal(x, Position("PlayerLeft").x, 3);
        Hold(KeyCode.D, 0.5f);
        Assert.True(Position("PlayerLeft").x > x + 1);
    }

    [Fact]
    public void AFanPressDuringItsWindowAddsPower()
    {
        StartGame();
        Tap(KeyCode.S);
        Tap(KeyCode.S);
        Assert.Equal(300, Rate("PlayerLeftFan1"));
        // After 1.6 s the fan rate has dropped back to 0, and a new tap starts again at only 10.
        Engine.Run(1.6f);
        Assert.Equal(0, Rate("PlayerLeftFan1"));
        Tap(KeyCode.S);
        Assert.Equal(10, Rate("PlayerLeftFan1"));
    }

    [Fact]
    public void AFirstStartSavesTheSlidersAndOneMissingKeyCountsAsFirst()
    {
        Assert.Contains("mixer: music = 0.00 dB", Heard());
        Assert.Equal(1f, PlayerPrefs.GetFloat("sfxVolume"));
        // With the file deleted, only musicVolume is saved. The missing sfxVolume alone counts as
        // a first start, which rewrites music to 1.
        File.Delete(PlayerPrefs.path);
        PlayerPrefs.SetFloat("musicVolume", 0.5f);
        Open("MainMenuScene");
        Assert.Equal(1f, PlayerPrefs.GetFloat("musicVolume"));
    }

    [Fact]
    public void AnUnknownSoundNamePlaysNothing()
    {
        Heard();
        var audio = AudioManager.instance;
        audio.PlayMusic("Bell");
        audio.PlayAmbient("Menu");
        audio.PlaySFX("Nothing", 1);
        audio.PlaySFXRight("Nothing");
        Assert.DoesNotContain("sound:", Heard());
    }
}
