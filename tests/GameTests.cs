/*
 * Checks the game end to end by driving Program.Run with text commands, then reading the returned
 * screen lines, the objects it finds by name and the GlobalValue fields. The constructor empties
 * all static state and builds a new title, so no test sees another's leftovers. StartAt and
 * ToEndScreen jump ahead by setting the level counter before clicking Start, and Count tallies
 * sounds in the lines' sound lists. The first group plays one feature each. The later group covers
 * refusals and branches, such as no jump on level 1 or a door touched without the key.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using Xunit;

/// <summary>
/// Plays the game through the start's own scenes and commands; each test begins on a fresh title.
/// </summary>
public class GameTests
{
    public GameTests()
    {
        // A fresh stand-in: its statics emptied, as at the start of a process.
        foreach (FieldInfo field in typeof(Engine).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters).SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)).Where(f => !f.IsLiteral && !f.IsInitOnly))
        {
            // Constants and readonly fields are skipped. A field whose type has no parameterless
            // constructor, such as a float, bool or string, is set to null and so gets its
            // default, while lists, sets and dictionaries come back empty.
            field.SetValue(null, field.FieldType.GetConstructor(Type.EmptyTypes)?.Invoke(null));
        }
        // The loop above left this at 0, which would freeze scaled time and skip FixedUpdate and
        // physics.
        Time.timeScale = 1f;
        // GlobalValue is reset by hand to the values the screen lines expect at the start, such as
        // speed 6.
        GlobalValue.onPlayerLevel = 0;
        GlobalValue.playerMoveSpeed = 6f;
        GlobalValue.playerCanJump = false;
        GlobalValue.playerHadKey = false;
        GlobalValue.playerDieCount = 0;
        GlobalValue.skipLevel8Animation = false;
        // This registers the scenes again and builds a new title on the emptied engine.
        Program.Start();
    }

    /// <summary>
    /// Runs the commands and returns every screen line they printed.
    /// </summary>
    private static string Run(params string[] commands) => string.Join("\n", commands.Select(Program.Run));

    /// <summary>
    /// Matches 'name (' at the start of a word, the form of each sound entry such as 'jump (1.00)'
    /// or 'jump (muted)', across all the lines given.
    /// </summary>
    private static int Count(string lines, string sound) => Regex.Matches(lines, @"\b" + sound + @" \(").Count;

    /// <summary>
    /// Find sees only live, active objects, so these throw a NullReferenceException when the object
    /// is not on the screen.
    /// </summary>
    private static Vector3 At(string name) => GameObject.Find(name).transform.position;

    private static string Text(string name) => GameObject.Find(name).GetComponent<TextMeshProUGUI>().text;

    /// <summary>
    /// From the title into the given level, past its fade and intro. Walking right from there meets
    /// the key at 0.33 s, the door at 0.83 s, the elevator button at 1.33 s, its platform at 1.83 s,
    /// the speed-up board at 3 s and the finish zone at 3.57 s.
    /// </summary>
    private static void StartAt(int level)
    {
        // Clicking Start moves on from onPlayerLevel, as the first test shows by going from 0 to
        // level 1, so setting it to level - 1 lands on the wanted level. The 3 s wait covers the
        // fade and the intro.
        GlobalValue.onPlayerLevel = level - 1;
        Run("click Start", "wait 3");
    }

    /// <summary>
    /// Through level 8's finish zone to the end screen, once its fades are done.
    /// </summary>
    private static void ToEndScreen()
    {
        StartAt(8);
        // 3.7 s of walking passes the finish zone, which is reached at 3.57 s; the 4 s after that
        // cover the load into level 9 and its fade.
        Run("hold 1 3.7", "wait 4");
    }

    // One test a job.

    [Fact]
    public void TitleStartFadesIntoLevel1AndAllowsPause()
    {
        // Right after the click the counter already reads 1, but the level is not loaded yet, so
        // there is no player.
        string clicked = Run("click Start");
        Assert.Equal(1, Count(clicked, "buttonClick"));
        Assert.Contains("level 1 | player gone", clicked);
        // At 0.9 s the screen is nearly black at fade 0.93 and still shows none of the level's
        // objects.
        Assert.Contains("player gone | speed 6.00 | key gone | door gone | elevator gone | deaths 0 | running | menus: | fade 0.93", Run("wait 0.9"));

        // By 1.1 s the level has loaded, with the player at its start point.
        Assert.Contains("level 1 | player (0.00, 0.50)", Run("wait 0.2"));
        Assert.Contains("fade 0.00", Run("wait 1"));
        Assert.Contains("paused | menus: pause", Run("press Escape"));
    }

    [Fact]
    public void HoldingRightMovesAtSixTimesTheAxis()
    {
        // At speed 6, 0.25 s at axis 1 gives 1.5 and 0.5 s at axis 0.5 gives another 1.5, so x is
        // 3. Then 0.25 s back at -1 returns it to 1.5.
        StartAt(1);
        Run("hold 1 0.25", "hold 0.5 0.5");
        Assert.Equal(3f, At("Player").x, 2);
        Run("hold -1 0.25");
        Assert.Equal(1.5f, At("Player").x, 2);
    }

    [Fact]
    public void JumpOnFloorFromLevel2RisesAndLands()
    {
        // Level 2 is the first level where a jump works. 0.3 s after Space the player is above y
        // 2; 2 s later it is back on the floor at 0.5, where W jumps too.
        StartAt(2);
        Assert.Equal(1, Count(Run("press Space", "wait 0.3"), "jump"));
        Assert.True(At("Player").y > 2f);
        Run("wait 2");
        Assert.Equal(0.5f, At("Player").y, 2);
        Assert.Equal(1, Count(Run("press W"), "jump"));
    }

    [Fact]
    public void IntroStopsAtTheLevelsSecondAndTheFinishZoneLoadsTheNextLevel()
    {
        // After StartAt the intro has stopped at 1.3 s, level 3's second, and jumping is allowed.
        StartAt(3);
        PlayableDirector intro = GameObject.Find("Level 3 Timeline").GetComponent<PlayableDirector>();
        Assert.False(intro.playing);
        Assert.Equal(1.3, intro.time, 1);
        Assert.True(GlobalValue.playerCanJump);

        // The finish zone, reached at 3.57 s, starts the intro again and turns jumping off. The
        // next level appears between 1.9 and 2 s after that.
        Assert.Equal(1, Count(Run("hold 1 3.6"), "arriveFinishZone"));
        Assert.True(intro.playing);
        Assert.False(GlobalValue.playerCanJump);
        Assert.Contains("level 3", Run("wait 1.9"));
        Assert.Contains("level 4 | player (0.00, 0.50) | speed 6.00", Run("wait 0.1"));
    }

    [Fact]
    public void DeadZoneKillsDropsTheKeyAndReloadsTheLevel()
    {
        // 0.5 s to the right passes the key at 0.33 s. Walking back from x 3, the player's left
        // edge reaches the dead zone at x -5.5 after about 1.33 s, within the 1.6 s held.
        StartAt(2);
        Assert.Contains("key held", Run("hold 1 0.5"));
        string died = Run("hold -1 1.6");
        Assert.Equal(1, Count(died, "die"));
        // Right after the death the player is gone, but the key is still placed and no longer
        // held, and the death count is 1.
        Assert.Contains("player gone | speed 6.00 | key (", died);
        Assert.Contains("deaths 1", died);

        // The reload puts the key back at x 3 and fades in again.
        Assert.Contains("level 2 | player (0.00, 0.50) | speed 6.00 | key (3.00", Run("wait 1"));
        Assert.Contains("fade 0.00", Run("wait 1"));
    }

    [Fact]
    public void KeyBobsThenIsPickedUpOnceAndTrailsThePlayer()
    {
        StartAt(1);
        // Before it is touched, the key bobs between y 1 and 1.5.
        float y = At("Key").y;
        Run("wait 0.2");
        Assert.NotEqual(y, At("Key").y);
        Assert.InRange(At("Key").y, 1f, 1.5f);

        // After walking on, coming back and waiting, the pickup sound has played only once, and
        // the key settles about 1.25 to the player's left at the same height.
        string taken = Run("hold 1 0.5", "hold 1 0.2", "hold -1 1", "wait 2");
        Assert.Equal(1, Count(taken, "getKey"));
        Assert.Contains("key held", taken.Split('\n').Last());
        Assert.InRange(At("Key").x - At("Player").x, -1.3f, -1.2f);
        Assert.InRange(At("Key").y - At("Player").y, -0.05f, 0.05f);
    }

    [Fact]
    public void DoorTouchedWithTheKeyTakesItAndGoes()
    {
        StartAt(1);
        // After 0.9 s of walking, with the door reached at 0.83 s, the flag still reads false. The
        // unlock sound comes between 0.9 and 1.0 s into the following wait, with the key by then
        // near the door's x of 6.
        Run("hold 1 0.9");
        Assert.False(GlobalValue.playerHadKey);
        Assert.Equal(0, Count(Run("wait 0.9"), "unlockDoor"));
        Assert.Equal(1, Count(Run("wait 0.1"), "unlockDoor"));
        Assert.InRange(At("Key").x, 5.8f, 6f);
        // The door is fading, and a second later both the door and the key are gone.
        Assert.True(GameObject.Find("Locked Door").GetComponent<SpriteRenderer>().color.a < 1f);
        Assert.Contains("key gone | door gone", Run("wait 1"));
    }

    [Fact]
    public void ElevatorButtonArmsThePlatformWhichRisesToItsTarget()
    {
        StartAt(1);
        // The button, reached at 1.33 s, plays its sound, removes itself and turns the light
        // green, while the platform is still at rest.
        string armed = Run("hold 1 1.5");
        Assert.Equal(1, Count(armed, "elevButton"));
        Assert.Null(GameObject.Find("Elevator Button"));
        Assert.Contains("elevator (13.00, -0.25) green", armed);

        // Stepping onto the platform at 1.83 s starts it rising. 1.5 s later it has stopped at y 3
        // with the light red again, and the player stands at 3 + 0.25 + 0.5 = 3.75.
        string ride = Run("hold 1 0.6", "wait 0.5");
        Assert.Equal(1, Count(ride, "elevPlatform"));
        Assert.True(At("Elevator Platform").y > 0f);
        Assert.Contains("elevator (13.00, 3.00) red", Run("wait 1.5"));
        Assert.Equal(3.75f, At("Player").y, 2);
    }

    [Fact]
    public void SpeedUpBoardRaisesSpeedToNineThenItDecaysToSix()
    {
        StartAt(1);
        // The board is met at 3 s and speed becomes 9. From wherever it stands 0.3 s later, it
        // drops by 0.8 per second and has settled at 6 within 3 more seconds.
        Assert.Equal(1, Count(Run("hold 1 3.2"), "speedUp"));
        Assert.Equal(9f, GlobalValue.playerMoveSpeed);
        Run("hold 1 0.3");
        float left = GlobalValue.playerMoveSpeed;
        Run("wait 1");
        Assert.Equal(left - 0.8f, GlobalValue.playerMoveSpeed, 2);
        Run("wait 3");
        Assert.Equal(6f, GlobalValue.playerMoveSpeed);
    }

    [Fact]
    public void EscapePausesAndResumeOrEscapeResumes()
    {
        StartAt(1);
        // While paused, scaled time and physics stand still at time scale 0, so holding right
        // leaves the player at x 0.
        string paused = Run("press Escape");
        Assert.Contains("paused | menus: pause |", paused);
        Assert.Equal(1, Count(paused, "pauseUIOpen"));
        Run("hold 1 1");
        Assert.Equal(0f, At("Player").x);

        // Both the Resume button and a second Escape unpause. Walking works again afterwards: 0.5
        // s gives x 3.
        Assert.Contains("running | menus: |", Run("click Resume"));
        Run("press Escape");
        Assert.Contains("running | menus: |", Run("press Escape"));
        Run("hold 1 0.5");
        Assert.Equal(3f, At("Player").x, 2);
    }

    [Fact]
    public void SettingsSetVolumesAndMute()
    {
        // Opening settings makes no sound. The slider's release plays the click at the effect
        // volume: 1.00 here, and 0.25 after 'slide SE 25'.
        string slid = Run("click Settings", "slide BGM 40");
        Assert.Contains("BGM 0.40 40% | SE 1.00 100% | sounds: buttonClick (1.00)", slid);
        Assert.Equal(1, Count(slid, "buttonClick"));
        Assert.Contains("SE 0.25 25% | sounds: buttonClick (0.25)", Run("slide SE 25"));

        // Muting keeps the volume and the percentage text and shows the mute icon; a second click
        // undoes both.
        Assert.Contains("BGM 0.40 muted 40%", Run("click MuteBGM"));
        Assert.True(GameObject.Find("BGM Mute Icon").GetComponent<UnityEngine.UI.Image>().enabled);
        Assert.Contains("BGM 0.40 40%", Run("click MuteBGM"));
        Assert.False(GameObject.Find("BGM Mute Icon").GetComponent<UnityEngine.UI.Image>().enabled);
        // A sound played on a muted source is still recorded, marked as muted.
        Assert.Contains("SE 0.30 muted 30% | sounds: buttonClick (muted)", Run("click MuteSE", "slide SE 30"));
    }

    [Fact]
    public void Level8FinishFadesToTheEndScreenWithDeathsAndTime()
    {
        StartAt(8);
        // The long wait lets the run's timer pass a minute before level 8's finish.
        Run("wait 58.5", "hold 1 3.6");
        Assert.Contains("level 9 | player gone", Run("wait 2"));
        // 'wait 0' steps no frame and just reprints the screen, where the fade has reached 1.
        Assert.Contains("fade 1.00", Run("wait 0"));
        Assert.Contains("Perfect !", Text("Player Dies Count"));
        Assert.Equal("Total time spent: 1 : 7 . 083", Text("Timer"));

        PlayableDirector ending = GameObject.Find("Level 9 Timeline").GetComponent<PlayableDirector>();
        // The ending timeline waits while the fade clears and starts once the fade is back at 0.
        Run("wait 1.3");
        Assert.False(ending.playing);
        Assert.Contains("fade 0.00", Run("wait 0.2"));
        Assert.True(ending.playing);
    }

    [Fact]
    public void PlayAgainClearsTheTimerAndLoadsLevel1WithoutDeaths()
    {
        // The death count is set before the run, so that Play Again's reset of it can be seen.
        GlobalValue.playerDieCount = 2;
        ToEndScreen();
        Assert.Equal(1, Count(Run("click PlayAgain"), "buttonClick"));
        Assert.True(GameObject.Find("Play Again Timeline").GetComponent<PlayableDirector>().playing);
        // Right after the click the Play Again timeline plays and level 1 is not loaded yet; the
        // old count still shows 1.4 s later.
        Assert.Null(GameObject.Find("Finish Zone"));
        Assert.Contains("deaths 2", Run("wait 1.4"));

        Assert.Contains("level 1 | player (0.00, 0.50) | speed 6.00 | key (3.00", Run("wait 0.1"));
        // Once level 1 has loaded, the count is 0 and the manager's private elapsedTime has
        // restarted, holding only the 1 to 1.6 s since then.
        Assert.Equal(0, GlobalValue.playerDieCount);
        FirstClassManager manager = UnityEngine.Object.FindAnyObjectByType<FirstClassManager>();
        Assert.InRange((float)typeof(FirstClassManager).GetField("elapsedTime", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(manager), 1f, 1.6f);
    }

    [Theory]
    [InlineData("Exit")]
    [InlineData("Quit")]
    public void QuitFadesToBlackAndEndsOneSecondLater(string button)
    {
        // Exit is on the end screen and Quit is under the pause menu. Both play the click, fade to
        // black and quit between 0.9 and 1.05 s after.
        if (button == "Exit")
        {
            ToEndScreen();
        }
        else
        {
            StartAt(1);
            Run("press Escape");
        }
        Assert.Equal(1, Count(Run("click " + button), "buttonClick"));
        Assert.Contains("fade 0.9", Run("wait 0.9"));
        Assert.False(Application.quitRequested);
        Run("wait 0.15");
        Assert.True(Application.quitRequested);
    }

    // The rules and branches that the jobs rest on.

    [Theory]
    [InlineData(0, "<color=#00FF80>Perfect !</color>")]
    [InlineData(1, "You used <color=#FFC000>1</color> ball!")]
    [InlineData(2, "You used <color=#FFC000>2</color> balls!")]
    [InlineData(4, "You used <color=#FF0000>4</color> balls!")]
    public void EndScreenCountsTheBallsUsed(int deaths, string shown)
    {
        // The death count picks the message and colour: none gives Perfect, one gives 'ball', more
        // give 'balls', and 4 is shown in red rather than amber.
        GlobalValue.playerDieCount = deaths;
        ToEndScreen();
        Assert.Equal(shown, Text("Player Dies Count"));
    }

    [Fact]
    public void NoJumpOnLevel1OrInTheAir()
    {
        StartAt(1);
        // Level 1 never jumps. On level 2, a second Space and a W pressed while still in the air
        // after the first jump add no jump.
        Assert.Equal(0, Count(Run("press Space", "wait 0.5"), "jump"));
        Assert.Equal(0.5f, At("Player").y, 2);

        Run("hold 1 3.6", "wait 4");
        Assert.Contains("level 2", Run("wait 0"));
        Assert.Equal(1, Count(Run("press Space", "wait 0.2", "press Space", "press W", "wait 0.3"), "jump"));
    }

    [Fact]
    public void PauseIsRefusedOnTheTitleWithSettingsOpenAndOnTheEndScreen()
    {
        // Escape on the title leaves the game running. With settings open over the pause menu it
        // does not unpause, and on the end screen it does nothing.
        Assert.Contains("running | menus: |", Run("press Escape"));
        StartAt(8);
        Run("press Escape", "click Settings");
        Assert.Contains("paused | menus: pause settings", Run("press Escape"));

        Run("click Close", "click Resume", "hold 1 3.7", "wait 4");
        Assert.Contains("level 9 | player gone | speed 6.00 | key gone | door gone | elevator gone | deaths 0 | running | menus: |", Run("press Escape"));
    }

    [Fact]
    public void PauseMakesNoSoundAtEffectVolumeZero()
    {
        StartAt(1);
        // With the effect volume at 0, resuming through Escape records no pauseUIOpen at all, not
        // even at volume 0.00.
        Run("press Escape", "click Settings", "slide SE 0", "click Close");
        string resumed = Run("press Escape");
        Assert.Contains("running", resumed);
        Assert.Equal(0, Count(resumed, "pauseUIOpen"));
    }

    [Fact]
    public void PlatformIgnoresATouchBeforeItIsArmed()
    {
        StartAt(1);
        // The player is placed straight onto the platform without touching the button, so the
        // platform stays down and the light stays red.
        GameObject.Find("Player").transform.position = new Vector2(13f, 0.5f);
        string stood = Run("wait 1");
        Assert.Equal(0, Count(stood, "elevPlatform"));
        Assert.Contains("elevator (13.00, -0.25) red", stood);
    }

    [Fact]
    public void DoorIgnoresATouchWithoutTheKey()
    {
        StartAt(1);
        // Placed at x 4.5, already past the key, the player meets the door without it: no unlock
        // sound, and the door stays fully opaque.
        GameObject.Find("Player").transform.position = new Vector2(4.5f, 0.5f);
        string walked = Run("hold 1 0.2", "wait 3");
        Assert.Equal(0, Count(walked, "unlockDoor"));
        Assert.Contains("door alpha 1.00", walked.Split('\n').Last());
    }

    [Fact]
    public void DeathOnLevel8SkipsTheIntro()
    {
        // Dying on level 8 reloads it with the intro jumped to 1.8 s, the canvas gone, the floor
        // bugs moved, the second timeline playing and jumping allowed. The skip flag is cleared
        // again afterwards.
        StartAt(8);
        Run("hold -1 1.2", "wait 1");
        PlayableDirector intro = GameObject.Find("Level 8 Timeline").GetComponent<PlayableDirector>();
        Assert.Equal(1.8, intro.time, 1);
        Assert.Null(GameObject.Find("Canvas"));
        Assert.Equal(-6.5f, At("Floor Bug 1").x);
        Assert.Equal(0.5f, At("Floor Bug 2").y);
        Assert.True(GameObject.Find("Object 8 Transform Timeline 1").GetComponent<PlayableDirector>().playing);
        Assert.True(GlobalValue.playerCanJump);
        Assert.False(GlobalValue.skipLevel8Animation);
    }
}
