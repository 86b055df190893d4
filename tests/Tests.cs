/*
 * Tests the source scripts by building the example scene with Program.BuildScene and stepping the
 * static stub engine in 0.1-second frames through Play. Every test rebuilds the scene because
 * BuildScene unloads whatever the previous test left behind. Time.time is never reset, so checks
 * use elapsed frames rather than absolute times. Shown and AssertAbove read the bomb's text, its
 * animator flag and its position, and the tests compare these with what the countdown, detonation
 * and restart logic should produce.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Program;

/// <summary>
/// Plays scenes that the example builds; one class, so that no two share the static engine at once.
/// </summary>
public class Tests {
    private static void Play(float seconds) {
        // Frames are counted by adding 0.1f until the sum reaches the requested seconds, so
        // Play(0.1f) steps exactly once and longer calls give about ten frames per second.
        for (float t = 0; t < seconds; t += 0.1f)
            Engine.Step(0.1f);
    }

    /// <summary>
    /// Combines the bomb's child text with " bouncing" when the animator's "bounce" flag is set, so
    /// one string comparison checks both.
    /// </summary>
    private static string Shown() => Bomb.GetComponentInChildren<Text>().text + (Bomb.GetComponent<Animator>().GetBool("bounce") ? " bouncing" : "");

    private static bool Shows(Component o) => o.GetComponent<SpriteRenderer>().enabled;

    /// <summary>
    /// Vector3 is a record struct, so equality here compares each float exactly, including the
    /// 0.373859 offset above the cat.
    /// </summary>
    private static void AssertAbove(Transform cat) => Assert.Equal(cat.position + Vector3.up * 0.373859f, Bomb.transform.position);

    [Fact]
    public void BombCountsDownAboveItsHolder() {
        BuildScene(4);
        // The first step sends Start, which runs GameStart.Restart and hands the bomb to a random
        // cat.
        Play(0.1f);
        AssertAbove(Bomb.Owner);
        Assert.Equal("10", Shown());
        Play(4.2f);
        // After 4.2 more seconds the count has gone from 10 to 6.
        Assert.Equal("6", Shown());
        Play(1);
        Assert.Equal("5 bouncing", Shown());
        // Owner is compared as a Transform, which picks a cat that does not hold the bomb.
        Transform cat = Cats.First(c => c.transform != Bomb.Owner).transform;
        Bomb.Transfer(cat);
        Play(0.1f);
        AssertAbove(cat);
    }

    [Fact]
    public void DetonationTakesTheHolderOutAndHandsTheBombOn() {
        BuildScene(4);
        Play(0.1f);
        CatController holder = Bomb.Owner.GetComponent<CatController>();
        // Steps past the ten-second timer that BuildScene set, so the bomb goes off.
        Play(10.1f);
        Assert.False(Shows(holder) || Shows(Bomb));
        Assert.Equal("off", Portraits[holder.Id].sprite.name);
        Assert.True(Bomb.GetComponentInChildren<ParticleSystem>().isPlaying);
        // The clip is named "bomb" because Program.Clip names each clip after its SoundManager
        // field.
        Assert.Contains(Object.FindObjectsOfType<AudioSource>(), s => s.isPlaying && s.clip.name == "bomb");
        // Steps past the two-second reset timer, after which the bomb should be back above a
        // living holder and counting from 10.
        Play(2.1f);
        Assert.False(Bomb.Owner.GetComponent<CatAppearance>().IsDead);
        AssertAbove(Bomb.Owner);
        Assert.True(Shows(Bomb));
        Assert.Equal("10", Shown());
    }

    [Fact]
    public void WithTwoPlayersOneDetonationEndsTheRoundUntilRestart() {
        GameStart start = BuildScene(2);
        // With two players, the first detonation leaves a single cat.
        Play(10.1f);
        Vector3 still = Bomb.transform.position;
        Play(3);
        Assert.False(Shows(Bomb));
        // An unchanged position over three more seconds shows that the bomb was not handed on.
        Assert.Equal(still, Bomb.transform.position);
        Assert.Single(Cats, Shows);
        start.Restart();
        // Restart with a controller count of 2 turns on slots 0 and 1 and leaves slots 2 and 3
        // off.
        Assert.Equal(new[] { "on", "on", "off", "off" }, Portraits.Select(p => p.sprite.name));
        Assert.Equal(2, Cats.Count(Shows));
        Play(1.2f);
        Assert.Equal("9", Shown());
        Assert.True(Shows(Bomb));
    }

    [Fact]
    public void GetValueInRangeRemapsLinearly() {
        BuildScene(4);
        Assert.Equal(150, Bomb.GetValueInRange(6, 2, 10, 100, 200));
    }

    [Fact]
    public void SoundEffectsPlayFromTheFirstManagersPool() {
        BuildScene(4);
        SoundManager first = SoundManager.Instance;
        BuildScene(4);
        // A second BuildScene must leave only the first SoundManager alive.
        Assert.Same(first, Assert.Single(Object.FindObjectsOfType<SoundManager>()));
        AudioSource bump = first.Play(SoundManager.SoundType.Bump);
        Assert.StartsWith("bumpSounds", bump.clip.name);
        Assert.Equal(0.5f, bump.volume);
        Assert.Equal(1f, first.Play(SoundManager.SoundType.Win).volume);
        for (int i = 0; i < 20; i++)
            first.Play(SoundManager.SoundType.Dash);
        // Twenty Dash plays are expected to use up the pool, so Impact gets no source and returns
        // null.
        Assert.Null(first.Play(SoundManager.SoundType.Impact));
        Play(1.1f);
        // Program.Clip gives each clip a length of 1, so after 1.1 seconds the earlier sources
        // have stopped and a source is free again.
        Assert.NotNull(first.Play(SoundManager.SoundType.Impact));
    }

    [Fact]
    public void IntroPlaysThenLoopsAndArenaLoopsUntilStopped() {
        BuildScene(4);
        SoundManager sounds = SoundManager.Instance;
        sounds.StartCoroutine("PlayIntro");
        Assert.Equal("intro1", sounds.introS.clip.name);
        Play(1.1f);
        Assert.Equal("intro2", sounds.introS.clip.name);
        Assert.True(sounds.introS.loop);
        // Starting PlayIntro a second time and then calling StopIntro should leave the intro back
        // on intro1 and no longer playing.
        sounds.StartCoroutine("PlayIntro");
        Play(0.5f);
        sounds.StopIntro();
        Play(1);
        Assert.Equal("intro1", sounds.introS.clip.name);
        Assert.False(sounds.introS.isPlaying);
        sounds.PlayArena();
        Play(5);
        Assert.True(sounds.arenaS.isPlaying && sounds.arenaS.loop);
        Assert.Equal(0.6f, sounds.arenaS.volume);
        sounds.StopArena();
        Assert.False(sounds.arenaS.isPlaying);
    }
}
