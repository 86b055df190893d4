/*
 * Keeps a single persistent sound manager that builds a pool of AudioSources on its own object for
 * one-shot effects. Play maps a SoundType to a volume and to a clip, or a random clip from a list,
 * then hands it to a free pooled source. When every pooled source is busy it logs an error and
 * returns null. Intro and arena music go through the separately assigned introS and arenaS sources
 * instead of the pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour {
    #region Singleton

    public static SoundManager Instance { get; private set; }

    private void Awake() {
        // Any later copy is destroyed, so only the first instance survives scene loads, and the
        // pool is built for that instance only.
        if (Instance == null) {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            audioPool = new AudioSource[audioPoolSize];
            for (int i = 0; i < audioPoolSize; i++) {
                audioPool[i] = gameObject.AddComponent<AudioSource>();
            }
        }
        else {
            Destroy(gameObject);
        }
    }

    #endregion

    public enum SoundType {
        Bump,
        Win,
        Lose,
        Bomb,
        Impact,
        Dash
    };

    [SerializeField] private List<AudioClip> bumpSounds;
    [SerializeField] private List<AudioClip> dashSounds;
    [SerializeField] private List<AudioClip> impactSounds;
    [SerializeField] private AudioClip lastPlayerLose;
    [SerializeField] private AudioClip winScreenSound;
    [SerializeField] private AudioClip bomb;
    [SerializeField] private AudioClip intro1;
    [SerializeField] private AudioClip intro2;
    [SerializeField] private AudioClip arena;

    [SerializeField] private int audioPoolSize = 20;
    private AudioSource[] audioPool;
    public AudioSource introS;
    public AudioSource arenaS;

    /// <summary>
    /// Returns the source that plays the clip, or null when no source is free or the type is
    /// unmatched.
    /// </summary>
    public AudioSource Play(SoundType soundType) {
        switch (soundType) {
            case SoundType.Bump:
                return PlaySound(bumpSounds, 0.5f);
            case SoundType.Win:
                return PlaySound(winScreenSound, 1f);
            case SoundType.Lose:
                return PlaySound(lastPlayerLose, 1f);
            case SoundType.Bomb:
                return PlaySound(bomb, 1f);
            case SoundType.Impact:
                return PlaySound(impactSounds, 1f);
            case SoundType.Dash:
                return PlaySound(dashSounds, 1f);
            default:
                return null;
        }
    }

    private AudioSource PlaySound(AudioClip clip, float volume = 0.7f) {
        AudioSource source = GetReadyAudioSource();
        if (source != null) {
            source.clip = clip;
            source.volume = volume;
            source.Play();
            return source;
        }

        return null;
    }

    private AudioSource PlaySound(List<AudioClip> sounds, float volume = 0.7f) {
        // The int Random.Range excludes its maximum, so three clips give index 0, 1 or 2; an empty
        // list makes the indexing throw.
        return PlaySound(sounds[Random.Range(0, sounds.Count)], volume);
    }

    private AudioSource GetReadyAudioSource() {
        // Takes the first source that is not playing, so a source whose clip has finished is
        // reused.
        for (int i = 0; i < audioPoolSize; ++i) {
            AudioSource source = audioPool[i];
            if (!source.isPlaying)
                return source;
        }

        Debug.LogError("Increase SoundManager pool size!");
        return null;
    }

    /// <summary>
    /// Plays intro1 once, waits for its length, then loops intro2 on the same source; it must be
    /// run as a coroutine.
    /// </summary>
    public IEnumerator PlayIntro() {
        Debug.Log("B");
        introS.volume = 1f;
        introS.clip = intro1;
        introS.Play();
        yield return new WaitForSeconds(intro1.length);
        Debug.Log("A");
        introS.volume = 1f;
        introS.clip = intro2;
        introS.loop = true;
        introS.Play();
    }

    public void StopIntro() {
        // A string-named StopCoroutine stops only coroutines started with the same string name;
        // introS.Stop silences the current clip either way.
        StopCoroutine("PlayIntro");
        introS.Stop();
    }

    public void PlayArena() {
        // The arena music loops at 0.6 volume until StopArena.
        arenaS.volume = .6f;
        arenaS.clip = arena;
        arenaS.loop = true;
        arenaS.Play();
    }

    public void StopArena() {
        arenaS.Stop();
    }
}
