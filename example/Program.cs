/*
 * Runs the game's scripts from a text console. Main builds the title through Start, then reads one
 * command per line and passes it to Run, printing what Run returns until input ends or
 * Application.Quit has been called. Run turns each command into input state and a number of 1/60 s
 * engine steps, then Screen builds its line from the static references that Title filled and from
 * objects found by name. Title, Level and EndScreen build scenes by creating objects, adding
 * components and setting serialized fields through Set; SceneManager calls Level or EndScreen by
 * the names that Start registers. Start must run before Run, because the button handlers and
 * Screen use fields that Title sets.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The console start: does the host's part for the scripts in src/. It makes each scene's bare
/// objects, wires the buttons, feeds typed commands to the stand-in's input and frame step, and
/// prints one line of what the screen would show after each command.
/// </summary>
public static class Program
{
    /// <summary>
    /// Set once by Title and read by the button handlers and Screen on every command; nothing in
    /// Program assigns them again when a level loads.
    /// </summary>
    private static AudioManager audio;
    private static FirstClassManager manager;
    private static GameObject pauseMenu;
    private static GameObject settingMenu;
    private static CanvasGroup fade;
    private static AudioSource music;
    private static AudioSource effects;
    private static TextMeshProUGUI BGMText;
    private static TextMeshProUGUI SEText;

    /// <summary>
    /// Each button's onClick, as the scenes wire them; a button is clicked by the name of its object.
    /// </summary>
    private static Dictionary<string, Action> buttons = new Dictionary<string, Action>
    {
        ["Start"] = () => { audio.ButtonClickSound(); manager.LoadLevel(); },
        ["Settings"] = () => { settingMenu.SetActive(true); manager.OpenSettingMenu(); },
        ["Close"] = () => { audio.CancelSound(); settingMenu.SetActive(false); manager.CloseSettingMenu(); },
        ["Resume"] = () => { manager.PauseMenuClose(); pauseMenu.SetActive(false); },
        ["Quit"] = () => { audio.ButtonClickSound(); manager.QuitGame(); },
        ["MuteBGM"] = () => manager.BGMMuted(),
        ["MuteSE"] = () => manager.SEMuted(),
        ["PlayAgain"] = () => UnityEngine.Object.FindAnyObjectByType<FinishManager>().Return(),
        ["Exit"] = () => UnityEngine.Object.FindAnyObjectByType<FinishManager>().Quit(),
    };

    /// <summary>
    /// The loop ends when ReadLine returns null at the end of input, or once quitRequested is set.
    /// The tests show the Quit and Exit buttons set it about a second after the click.
    /// </summary>
    public static void Main()
    {
        // Start comes first, because it fills the static fields and the scene table that Run and
        // Screen read.
        Start();
        string line;
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            // Each command prints exactly one line: either the screen or Run's message about what
            // was wrong.
            Console.WriteLine(Run(line));
        }
    }

    /// <summary>
    /// Registers the scenes that the scripts load by name, makes the title and runs its first frame.
    /// </summary>
    public static void Start()
    {
        // Levels 1 to 8 share one layout. n is copied inside the loop because a lambda captures
        // the variable itself; without the copy, every entry would call Level(9), the value level
        // holds once the loop ends.
        for (int level = 1; level <= 8; level++)
        {
            int n = level;
            SceneManager.scenes["Level " + n] = () => Level(n);
        }
        // Loading 'Level 9' after level 8 builds EndScreen instead of another Level.
        SceneManager.scenes["Level 9"] = EndScreen;
        Title();
        // One step lets the title's behaviours run Awake and Start before the first command
        // arrives.
        Engine.Step();
    }

    /// <summary>
    /// Carries out one typed command and returns the screen after it, or what was wrong with it.
    /// </summary>
    public static string Run(string command)
    {
        // Runs of spaces are dropped, so 'wait   2' works. An empty line has no first word, so
        // FirstOrDefault gives null and the default case reports it.
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words.FirstOrDefault())
        {
            // The axis is clamped to -1..1, held for the whole wait, then released. At the start
            // speed of 6, 'hold 1 0.5' moves the player 3 units over 30 frames.
            case "hold" when words.Length == 3 && Number(words[1], out float axis) && Number(words[2], out float held):
                Input.horizontal = Mathf.Clamp(axis, -1f, 1f);
                Wait(held);
                Input.horizontal = 0f;
                break;
            case "wait" when words.Length == 2 && Number(words[1], out float seconds):
                Wait(seconds);
                break;
            // Enum.TryParse takes a KeyCode name such as Space, W or Escape. The engine clears
            // keysDown at the end of the step, so the press counts for exactly one frame.
            case "press" when words.Length == 2 && Enum.TryParse(words[1], out KeyCode key):
                Input.keysDown.Add(key);
                Engine.Step();
                break;
            case "click" when words.Length == 2:
                // GameObject.Find only sees objects that are active in the hierarchy, so a button
                // counts only while its menu is shown. 'Settings' exists both on the title and
                // under the pause menu, and either one being active is enough.
                if (!buttons.ContainsKey(words[1]) || GameObject.Find(words[1]) == null)
                {
                    return "no button '" + words[1] + "' on the screen";
                }
                // While the fade blocks raycasts, the click is refused and no frame is stepped.
                if (fade.blocksRaycasts)
                {
                    return "the screen is fading: the click is not taken";
                }
                // The handler runs outside any frame; the one step after it lets what it started,
                // such as a scene load, take place.
                buttons[words[1]]();
                Engine.Step();
                break;
            // The slider is found by the word plus ' Slider', so 'slide BGM 40' sets 'BGM Slider'.
            // The value is clamped to 0..100.
            case "slide" when words.Length == 3 && GameObject.Find(words[1] + " Slider") != null && Number(words[2], out float value):
                GameObject.Find(words[1] + " Slider").GetComponent<Slider>().value = Mathf.Clamp(value, 0f, 100f);
                // VolumeChanged is called at once. mouseUp, which the step clears again, stands
                // for releasing the slider for one frame; the tests see the click sound played at
                // the new effect volume after that release.
                audio.VolumeChanged();
                Input.mouseUp = true;
                Engine.Step();
                break;
            // Any command whose guard fails also lands here, for example 'hold 1' with one number
            // missing, or 'slide' for a slider that is not active.
            default:
                return "unknown command, or nothing on the screen for it: '" + command + "'";
        }
        return Screen();
    }

    /// <summary>
    /// InvariantCulture makes '0.5' parse the same under any system locale, and NumberStyles.Float
    /// accepts a sign, decimals and an exponent.
    /// </summary>
    private static bool Number(string word, out float value) => float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out value);

    private static void Wait(float seconds)
    {
        // Time is rounded to whole 1/60 s frames: 0.25 s gives 15 steps, and 'wait 0' gives none,
        // so it just reprints the screen. The loop also stops early once quit is requested.
        for (int i = 0; i < Math.Round(seconds * 60) && !Application.quitRequested; i++)
        {
            Engine.Step();
        }
    }

    /// <summary>
    /// Always two decimals with a dot, whatever the locale, so the tests can compare screen lines
    /// as plain text.
    /// </summary>
    private static string F(float value) => value.ToString("0.00", CultureInfo.InvariantCulture);

    /// <summary>
    /// Object's implicit bool is false both for null and for destroyed objects, so either prints
    /// 'gone'.
    /// </summary>
    private static string At(GameObject o) => o ? "(" + F(o.transform.position.x) + ", " + F(o.transform.position.y) + ")" : "gone";

    /// <summary>
    /// One line of what the screen would show, with the sounds played since the last line.
    /// </summary>
    private static string Screen()
    {
        // Every part is guarded by an existence check, so the line can also be built on the title
        // and the end screen, where the level's objects do not exist.
        GameObject key = GameObject.Find("Key");
        GameObject door = GameObject.Find("Locked Door");
        GameObject light = GameObject.Find("Green Light");
        // 'key held' reflects GlobalValue.playerHadKey, while the key's position is still printed.
        // The elevator reads green when the Green Light sprite's g is above 0 and red otherwise,
        // with nothing shown when that light does not exist.
        string line = "level " + GlobalValue.onPlayerLevel
            + " | player " + At(GameObject.Find("Player"))
            + " | speed " + F(GlobalValue.playerMoveSpeed)
            + " | key " + (GlobalValue.playerHadKey ? "held " : "") + At(key) + (key ? " alpha " + F(key.GetComponent<SpriteRenderer>().color.a) : "")
            + " | door " + (door ? "alpha " + F(door.GetComponent<SpriteRenderer>().color.a) : "gone")
            + " | elevator " + At(GameObject.Find("Elevator Platform")) + (light ? light.GetComponent<SpriteRenderer>().color.g > 0 ? " green" : " red" : "")
            + " | deaths " + GlobalValue.playerDieCount
            + " | " + (Time.timeScale == 0 ? "paused" : "running")
            + " | menus:" + (pauseMenu.activeSelf ? " pause" : "") + (settingMenu.activeSelf ? " settings" : "")
            + " | fade " + F(fade.alpha)
            + " | BGM " + F(music.volume) + (music.mute ? " muted " : " ") + BGMText.text
            + " | SE " + F(effects.volume) + (effects.mute ? " muted " : " ") + SEText.text
            + " | sounds: " + string.Join(", ", AudioSource.played.Select(p => p.clip.name + (p.mute ? " (muted)" : " (" + F(p.volume) + ")")));
        // Clearing here makes each line list only the sounds since the previous screen line, so
        // the tests can count sounds per command.
        AudioSource.played.Clear();
        // These two texts exist only on the end screen; elsewhere nothing is appended.
        foreach (string text in new[] { "Player Dies Count", "Timer" })
        {
            GameObject shown = GameObject.Find(text);
            line += shown ? " | " + shown.GetComponent<TextMeshProUGUI>().text : "";
        }
        return line;
    }

    /// <summary>
    /// The position is a world position, set before the parent. The parent only links the
    /// hierarchy, which decides whether the object is active and when it dies.
    /// </summary>
    private static GameObject Make(string name, float x = 0f, float y = 0f, GameObject parent = null)
    {
        GameObject o = new GameObject(name);
        o.transform.position = new Vector2(x, y);
        o.transform.parent = parent?.transform;
        return o;
    }

    /// <summary>
    /// Sets a serialized field as the engine does when it loads a scene.
    /// </summary>
    private static void Set(object target, string field, object value)
    {
        // GetField searches the object's own type, public or not. A misspelt name returns null,
        // and SetValue then throws a NullReferenceException.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    /// <summary>
    /// T needs a parameterless constructor for AddComponent. The object itself is returned so that
    /// calls can be chained on it.
    /// </summary>
    private static GameObject Box<T>(GameObject o, float width, float height, bool trigger) where T : Collider2D, new()
    {
        T box = o.AddComponent<T>();
        box.size = new Vector2(width, height);
        box.isTrigger = trigger;
        return o;
    }

    /// <summary>
    /// The title, level 0: the managers and menus that the run keeps, and the Start button.
    /// </summary>
    private static void Title()
    {
        // Both AudioSources sit on one object and music is added first, so a
        // GetComponent<AudioSource> there would return music, not effects.
        GameObject managerScript = Make("Manager Script");
        music = managerScript.AddComponent<AudioSource>();
        effects = managerScript.AddComponent<AudioSource>();
        audio = managerScript.AddComponent<AudioManager>();
        manager = managerScript.AddComponent<FirstClassManager>();
        // Every public AudioClip field of AudioManager gets a clip named after the field, which is
        // why screen lines show sound names such as buttonClick.
        foreach (FieldInfo clip in typeof(AudioManager).GetFields().Where(f => f.FieldType == typeof(AudioClip)))
        {
            clip.SetValue(audio, new AudioClip { name = clip.Name });
        }

        // The pause menu's children are buttons that 'click' names; they are found only while the
        // pause menu itself is active.
        pauseMenu = Make("Pause Menu");
        Make("Resume", parent: pauseMenu);
        Make("Settings", parent: pauseMenu);
        Make("Quit", parent: pauseMenu);

        settingMenu = Make("Setting Menu");
        // Both sliders start at 100, the top of the 0..100 range that 'slide' clamps to.
        Make("BGM Slider", parent: settingMenu).AddComponent<Slider>().value = 100f;
        Make("SE Slider", parent: settingMenu).AddComponent<Slider>().value = 100f;
        BGMText = Make("BGM Text", parent: settingMenu).AddComponent<TextMeshProUGUI>();
        SEText = Make("SE Text", parent: settingMenu).AddComponent<TextMeshProUGUI>();
        Make("MuteBGM", parent: settingMenu);
        Make("MuteSE", parent: settingMenu);
        Make("Close", parent: settingMenu);

        // The fade starts clear and not blocking, unlike CanvasGroup's own defaults of alpha 1 and
        // blocking, so clicks on the title are taken at once.
        fade = Make("Scene Load Fade").AddComponent<CanvasGroup>();
        fade.alpha = 0f;
        fade.blocksRaycasts = false;
        // These are the title's own Start and Settings buttons, placed at the root rather than
        // under a menu.
        Make("Start");
        Make("Settings");

        // The serialized fields are wired last, by name, once every object they point to exists.
        Set(audio, "musicPlayer", music);
        Set(audio, "soundEffectPlayer", effects);
        Set(audio, "BGMText", BGMText);
        Set(audio, "SEText", SEText);
        Set(manager, "BGMImage", Make("BGM Mute Icon", parent: settingMenu).AddComponent<Image>());
        Set(manager, "SEImage", Make("SE Mute Icon", parent: settingMenu).AddComponent<Image>());
        Set(manager, "BGMPlayer", music);
        Set(manager, "SEPlayer", effects);
    }

    /// <summary>
    /// One layout for levels 1 to 8, along a floor whose top is at y 0: the dead zone left of the
    /// start, then key, locked door, elevator button and platform, speed-up board and finish zone.
    /// </summary>
    private static void Level(int n)
    {
        // The player is a 1 by 1 solid box centred at y 0.5, so its bottom rests on the floor's
        // top at y 0.
        GameObject player = Box<Collider2D>(Make("Player", 0f, 0.5f), 1f, 1f, false);
        player.tag = "Player";
        Set(player.AddComponent<Player>(), "jumpForce", 7f);
        player.AddComponent<Rigidbody2D>();
        // The floor is 60 wide and centred at x 10, so it spans -20 to 40, with its top at y 0. It
        // shares layer 8 with the speed-up board.
        Box<Collider2D>(Make("Floor", 10f, -0.5f), 60f, 1f, false).layer = 8;

        Make("Level " + n + " Timeline").AddComponent<PlayableDirector>().Play();
        FinishZone finish = Box<Collider2D>(Make("Finish Zone", 24f, 1f), 1f, 2f, true).AddComponent<FinishZone>();
        for (int i = 1; i <= 8; i++)
        {
            // Each level's second is 1 plus a tenth of its number, so level 3 gets 1.3 and level 8
            // gets 1.8. These are the times the tests read back from the intro timelines.
            Set(finish, "level" + i + "Second", 1f + i / 10f);
        }

        // The key is a 1 by 1 trigger at (3, 1), spanning x 2.5 to 3.5.
        GameObject key = Box<PolygonCollider2D>(Make("Key", 3f, 1f), 1f, 1f, true);
        key.AddComponent<SpriteRenderer>();
        Set(key.AddComponent<Key>(), "setY", 1f);
        // The door is a solid 1 by 3 box at x 6 spanning y 0 to 3, so touching it sends collision
        // messages rather than trigger ones.
        GameObject door = Box<Collider2D>(Make("Locked Door", 6f, 1.5f), 1f, 3f, false);
        door.AddComponent<SpriteRenderer>();
        door.AddComponent<LockerDoor>();

        Make("Red Light", 10f, 3f).AddComponent<SpriteRenderer>();
        Make("Green Light", 11f, 3f).AddComponent<SpriteRenderer>();
        Box<Collider2D>(Make("Elevator Button", 9f, 0.5f), 1f, 1f, true).AddComponent<Elveator>();
        // The platform's top is at y 0, level with the floor. In the tests it rises until its
        // centre is at y 3, with the player standing on it at 3.75.
        Platform platform = Box<Collider2D>(Make("Elevator Platform", 13f, -0.25f), 3f, 0.5f, false).AddComponent<Platform>();
        Set(platform, "targetPoint", 3f);
        Set(platform, "moveSpeed", 2f);

        // The board also has its top at y 0, and it spans x 17 to 21.
        GameObject board = Box<Collider2D>(Make("Speed Up Board", 19f, -0.25f), 4f, 0.5f, false);
        board.layer = 8;
        board.AddComponent<SpeedUpBoard>();
        // The dead zone is a trigger spanning x -6.5 to -5.5, to the left of the start.
        Box<Collider2D>(Make("Dead Zone", -6f, 0.5f), 1f, 2f, true).AddComponent<DeadZone>();

        // Only level 8 adds the canvas, the two floor bugs and a second timeline, which the tests
        // find by these names.
        if (n == 8)
        {
            Make("Canvas");
            Make("Floor Bug 1", 0f, 6f);
            Make("Floor Bug 2", 2f, 6f);
            Make("Object 8 Transform Timeline 1").AddComponent<PlayableDirector>();
        }
    }

    /// <summary>
    /// Level 9, the end screen: its two texts, its timelines and buttons, and the FinishManager.
    /// </summary>
    private static void EndScreen()
    {
        // These names must match the ones Screen looks up, 'Player Dies Count' and 'Timer', for
        // their texts to reach the screen line.
        Make("Player Dies Count").AddComponent<TextMeshProUGUI>();
        Make("Timer").AddComponent<TextMeshProUGUI>();
        Make("Level 9 Timeline").AddComponent<PlayableDirector>();
        Make("Play Again Timeline").AddComponent<PlayableDirector>();
        Make("Finish Manager").AddComponent<FinishManager>();
        Make("PlayAgain");
        Make("Exit");
    }
}
