/*
 * Builds the arena scene that the source scripts expect and then plays a round of it on the stub
 * engine. BuildScene first clears the loaded objects through Engine.LoadScene. It then creates
 * each object, adds its components and fills their private serialized fields by reflection through
 * Set. The bomb, cats and portrait images are kept in static fields so that Main and the tests can
 * read them. Start on each MonoBehaviour, and so GameStart's first Restart, is only sent on the
 * first Engine.Step, so every field must be filled before stepping begins.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using EZCameraShake;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Does the engine's part: builds what the arena scene holds, then plays a round frame by frame.
/// </summary>
public static class Program {
    /// <summary>
    /// NonPublic is included because the [SerializeField] fields that Set and the SoundManager loop
    /// write are private.
    /// </summary>
    private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    public static BombController Bomb;
    public static CatController[] Cats;
    public static Image[] Portraits;

    /// <summary>
    /// Loads a scene, filling serialized fields by reflection as the engine does.
    /// </summary>
    public static GameStart BuildScene(int controllers) {
        Engine.LoadScene();
        Set(new GameObject("GameManager").AddComponent<GameManager>(), "controllerCount", controllers);

        GameObject sound = new GameObject("SoundManager");
        SoundManager sounds = sound.AddComponent<SoundManager>();
        sounds.introS = sound.AddComponent<AudioSource>();
        sounds.arenaS = sound.AddComponent<AudioSource>();
        // Each AudioClip field gets a clip named after the field, and each List<AudioClip> field
        // gets two clips whose names add "1" and "2" (a list field intro gets intro1 and intro2).
        // Fields of any other type are left as they are.
        foreach (FieldInfo field in typeof(SoundManager).GetFields(Fields)) {
            if (field.FieldType == typeof(AudioClip))
                field.SetValue(sounds, Clip(field.Name));
            else if (field.FieldType == typeof(List<AudioClip>))
                field.SetValue(sounds, new List<AudioClip> { Clip(field.Name + "1"), Clip(field.Name + "2") });
        }

        new GameObject("Camera").AddComponent<CameraShaker>();

        Cats = new CatController[4];
        for (int i = 0; i < 4; i++) {
            GameObject cat = new GameObject("Cat" + i);
            // Spaces the four cats two units apart, at x = -3, -1, 1 and 3.
            cat.transform.position = new Vector3(2 * i - 3, 0, 0);
            cat.AddComponent<SpriteRenderer>();
            cat.AddComponent<CatAppearance>();
            // Ids run 0 to 3, and GameStart.Restart takes out each cat whose id is not below the
            // controller count, so BuildScene(2) leaves cats 0 and 1 in the round.
            Cats[i] = Set(cat.AddComponent<CatController>(), "id", i);
        }

        GameObject bomb = new GameObject("Bomb");
        bomb.AddComponent<SpriteRenderer>();
        bomb.AddComponent<Animator>();
        Child(bomb, "BombExplosion").AddComponent<ParticleSystem>();
        GameObject canvas = Child(bomb, "Canvas");
        canvas.AddComponent<Canvas>();
        Child(canvas, "Text").AddComponent<Text>();
        Bomb = Set(Set(bomb.AddComponent<BombController>(), "timer", 10f), "resetTimer", 2f);

        GameObject panel = new GameObject("PortraitPanel");
        // Makes four Image children of the panel, in slot order, so Portraits[id] is the portrait
        // of cat id.
        Portraits = Enumerable.Range(0, 4).Select(i => Child(panel, "Portrait" + i).AddComponent<Image>()).ToArray();
        PortraitPanel portraitPanel = Set(panel.AddComponent<PortraitPanel>(), "portraitsPlace", Portraits);
        // Enumerable.Repeat puts the same Sprite instance in all four slots, so only its name
        // ("on" or "off") tells the states apart.
        Set(Set(portraitPanel, "portraitsOn", Sprites("on")), "portraitsOff", Sprites("off"));

        GameStart start = Set(new GameObject("GameStart").AddComponent<GameStart>(), "players", Cats);
        // Set returns its target, which lets the field writes on one component chain.
        return Set(Set(start, "bomb", Bomb), "portraitPanel", portraitPanel);
    }

    /// <summary>
    /// Plays a round for args[0] players (4 when none is given), printing one line a second until
    /// a line shows one cat left.
    /// </summary>
    public static void Main(string[] args) {
        // int.Parse throws on text that is not a number.
        BuildScene(args.Length > 0 ? int.Parse(args[0]) : 4);
        for (int frame = 0; ; frame++) {
            Engine.Step(0.1f);
            // Time has already advanced when the check runs, so lines print at 0.1 s, 1.1 s, 2.1 s
            // and so on, one every ten 0.1-second frames.
            if (frame % 10 != 0)
                continue;
            System.Console.WriteLine($"{Time.time:0.0}s: bomb shows {Bomb.GetComponentInChildren<Text>().text} over {Bomb.Owner.name}; portraits {string.Join(" ", Portraits.Select(p => p.sprite.name))}");
            // This is the loop's only exit, so the printed line just before it is the first to
            // show one cat or none left.
            if (Cats.Count(c => !c.Appearance.IsDead) <= 1)
                return;
        }
    }

    private static GameObject Child(GameObject parent, string name) {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child;
    }

    private static Sprite[] Sprites(string name) => Enumerable.Repeat(new Sprite { name = name }, 4).ToArray();

    /// <summary>
    /// A length of 1 makes a played clip count as playing for one second of Time.time in the stub
    /// AudioSource.
    /// </summary>
    private static AudioClip Clip(string name) => new AudioClip { name = name, length = 1 };

    /// <summary>
    /// GetField looks up the name on typeof(T) and returns null when no such field exists, which
    /// makes SetValue throw. The field must therefore be declared on the static type T that is
    /// passed in.
    /// </summary>
    private static T Set<T>(T target, string field, object value) {
        typeof(T).GetField(field, Fields).SetValue(target, value);
        return target;
    }
}
