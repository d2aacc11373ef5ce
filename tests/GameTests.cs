// The game's jobs, run through the scenes that the start (example/) builds, as a player would.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.Characters.FirstPerson;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// All tests share the static Engine lists and the game's singletons read through Ins, so the
/// assembly attribute above runs them one at a time.
/// </summary>
public class GameTests
{
    /// <summary>Builds the scene (null goes on in the current one), runs the typed commands and
    /// returns what they printed, with \n line ends.</summary>
    static string Run(string scene, params string[] commands)
    {
        // A null scene goes on with the scene and clock left by the previous Run, which lets a
        // test chain several Runs and assert between them.
        if (scene != null)
            Assert.True(Host.Build(scene));
        // Debug.Log writes to Console, so swapping the writer collects every sound, animation,
        // scene load and log line that the commands cause.
        TextWriter console = Console.Out;
        StringWriter printed = new StringWriter();
        Console.SetOut(printed);
        try
        {
            foreach (string c in commands)
                Host.Do(c);
        }
        finally { Console.SetOut(console); }
        return printed.ToString().Replace("\r", "");
    }

    /// <summary>
    /// Engine.Find takes the last object of that name and gives null when none is left, so a
    /// missing object makes this throw rather than return null.
    /// </summary>
    static T Get<T>(string name) where T : Component => Engine.Find(name).GetComponent<T>();

    /// <summary>
    /// Reads activeSelf only, so an object under an inactive parent still counts as active.
    /// </summary>
    static bool Active(string name) => Engine.Find(name).activeSelf;

    // Prologue

    [Fact]
    public void PrologueTypesTheStoryAndLoadsTheNextSceneOnItsOwn()
    {
        // Two and a half seconds in, the check demands a non-empty strict prefix of the full
        // story.
        Run("prologue", "wait 2.5");
        string story = Get<Text>("InputText").text;
        string typed = Get<Text>("DisplayText").text;
        Assert.True(typed.Length > 0 && typed.Length < story.Length && story.StartsWith(typed));
        Run(null, "wait 6");
        Assert.Equal(1, Get<Image>("Skip").color.a);
        Run(null, "wait 6");
        // Get would throw if the Skip object were gone, so this expects the object to be kept and
        // only its Image removed.
        Assert.Null(Get<Image>("Skip"));
        Assert.Equal(story, Get<Text>("DisplayText").text);
        // The waits so far add up to 76.9 s and the next adds 0.2 s, so the timed load of scene 2
        // must fall between 76.9 and 77.1 s.
        Assert.DoesNotContain("load scene", Run(null, "wait 62.4"));
        Assert.Contains("load scene 2", Run(null, "wait 0.2"));
        Assert.DoesNotContain("load scene", Run(null, "key Space", "wait 0.1"));
    }

    [Fact]
    public void PrologueSpaceShowsTheWholeStoryAndLoadsAtOnce()
    {
        Run("prologue", "wait 3", "key Space", "wait 0.5", "key Space", "wait 80");
        Assert.Equal(Get<Text>("InputText").text, Get<Text>("DisplayText").text);
        Assert.Equal(new[] { 2 }, SceneManager.loads);
    }

    // Tutorial and the crouch it shares with the other levels

    [Fact]
    public void TutorialCrouchesAndStands()
    {
        // The opening wait gives the scene frames in which to run Start before the first key.
        Run("tutorial", "wait 0.1", "key LeftControl", "wait 1");
        CharacterController body = Get<CharacterController>("Player");
        FirstPersonController fpc = Get<FirstPersonController>("Player");
        Assert.Equal((0.5f, 0.5f, 1f, 2f, false), (body.height, Engine.Find("Camera").transform.localPosition.y, fpc.m_WalkSpeed, fpc.m_RunSpeed, fpc.m_UseHeadBob));
        // The first crouch also sets the tutorial's crouch step and moves the prompt from the
        // first to the second.
        Assert.True(TutorialManager.Ins.crouchTrigger);
        Assert.False(Active("Prompt0"));
        Assert.True(Active("Prompt1"));

        Run(null, "key LeftControl", "wait 1");
        // Tutorial standing speeds are 2.5 and 4, where the main level's stand restores 3 and 8,
        // the controller's field defaults.
        Assert.Equal((1.8f, 2.5f, 4f, true), (body.height, fpc.m_WalkSpeed, fpc.m_RunSpeed, fpc.m_UseHeadBob));
    }

    [Fact]
    public void TutorialStandIsRefusedUnderALowBox()
    {
        Run("tutorial", "wait 0.1", "key LeftControl", "wait 1");
        // A 2 by 0.2 by 2 box centred one unit above the camera has its underside 0.9 above it,
        // sits on layer 0, which the default raycast mask includes, and does not hold the camera,
        // so a ray from there can hit it.
        GameObject ceiling = new GameObject("Ceiling");
        ceiling.AddComponent<BoxCollider>().size = new Vector3(2, 0.2f, 2);
        ceiling.transform.position = Engine.Find("Camera").transform.position + Vector3.up;
        Run(null, "key LeftControl", "wait 1");
        Assert.Equal(0.5f, Get<CharacterController>("Player").height);
        // A refused stand also leaves the saved crouch flag set.
        Assert.True(DataManager.Ins.playerCrouch);
    }

    [Fact]
    public void TutorialTriggersRunTheirStepsOnce()
    {
        // timerValue is private, so the test reads it through reflection.
        FieldInfo timer = typeof(PlayerBehaviorTut).GetField("timerValue", BindingFlags.NonPublic | BindingFlags.Instance);
        Run("tutorial", "wait 10", "enter CollarCheck");
        Assert.Equal(900f, timer.GetValue(PlayerBehaviorTut.Ins));

        Run(null, "enter RoomEntryCheck");
        Assert.True(Active("Prompt2"));
        Assert.Contains("anim Elevator Open", Run(null, "enter OpenElev"));
        Assert.True(Active("Prompt3"));

        // The controller is off 1 s after entering the pod and back on 4.5 s later.
        Run(null, "enter Pod", "wait 1");
        Assert.False(Get<FirstPersonController>("Player").enabled);
        Run(null, "wait 4.5");
        Assert.True(Get<FirstPersonController>("Player").enabled);

        // After Finished, each trigger answers "no object", so every step ran once and took its
        // trigger away, while the Pod object stays.
        Assert.Contains("load scene 3", Run(null, "enter Finished", "wait 0.1"));
        Assert.Equal("no object Finished\nno object CollarCheck\nno object RoomEntryCheck\nno object OpenElev\n",
            Run(null, "enter Finished", "enter CollarCheck", "enter RoomEntryCheck", "enter OpenElev"));
        Assert.NotNull(Engine.Find("Pod"));
    }

    // Main level

    [Fact]
    public void CollarBeepsAtAMinuteAndKillsAtZero()
    {
        // With a 900 s count, one minute left falls at 840 s: there is no beep by 839 s and
        // exactly one beep line in the two seconds after.
        string log = Run("main", "wait 839");
        Assert.DoesNotContain("CollarBeep", log);
        Assert.Single(Run(null, "wait 2").Split('\n'), line => line == "sound CollarBeep CollarBeepClip");

        // 841 + 61 = 902 s passes zero, so the collar has killed, and the death sound on source 10
        // skips reverb zones.
        log = Run(null, "wait 61");
        Assert.True(DataManager.Ins.dying);
        Assert.False(Get<FirstPersonController>("Player").CanRotate);
        Assert.Contains("anim Camera CollarDeath\nsound Source10 g3c12", log);
        Assert.True(AudioManager.Ins.audioSources[10].bypassReverbZones);
        Assert.False(Active("DeathScreen4"));
        // The death screen is still hidden right after the kill and shows within 12 s more.
        Run(null, "wait 12");
        Assert.True(Active("DeathScreen4"));
        Assert.False(Get<FirstPersonController>("Player").CanMove);

        Run(null, "call Player ResetCounter");
        Assert.Equal(900f, PlayerBehavior.Ins.timerValue);
    }

    [Fact]
    public void MonsterHeartbeatAndKillOnce()
    {
        // At 15 units the heartbeat starts with proximity 1; far off at 60, 0, 60 it stops; at 8
        // units the monster sees and kills.
        Assert.Contains("sound Heartbeat HeartbeatClip", Run("main", "wait 0.1", "move Monster 15 0 0", "wait 0.1"));
        Assert.Equal(1, DataManager.Ins.proximity);
        Assert.Contains("stop Heartbeat", Run(null, "move Monster 60 0 60", "wait 0.1"));

        string log = Run(null, "move Monster 8 0 0", "wait 4");
        // Only one Sting line in 4 s, so the kill runs once though the monster stays in range.
        Assert.Single(log.Split('\n'), l => l.StartsWith("sound Sting"));
        Assert.Contains("sound Sting StingSeen", log);
        Assert.False(Get<FirstPersonController>("Player").enabled);
        Assert.True(Active("DeathScreen0"));
    }

    [Fact]
    public void FlashlightLureDrawsTheMonsterAndSendsItBack()
    {
        Run("main", "wait 0.1", "move Player 500 0 500");
        Assert.Contains("sound Source0 g0c5", Run(null, "key F"));
        Assert.True(Get<Light>("Flashlight").enabled);
        Assert.Same(Engine.Find("Player").transform, MonsterChase.Ins.goal);
        // After 60 s the monster returns to its old node, and 240 power remains, compared to whole
        // units.
        Run(null, "wait 60");
        Assert.Same(MonsterChase.Ins.oldNode, MonsterChase.Ins.goal);
        Assert.Equal(240, DataManager.Ins.flashlightPower, 0);
    }

    [Fact]
    public void FlashlightRunsOutOfPower()
    {
        Run("main", "wait 0.1", "enter HideTrigger");
        // The light goes on while the player hides, so the goal stays on the old node, and power
        // is set low enough to run out within the next minute.
        DataManager.Ins.flashlightPower = 61;
        Run(null, "key F", "wait 1.5");
        Assert.Equal(MonsterChase.Ins.oldNode, MonsterChase.Ins.goal);
        // Low power shows as a green channel under 0.1.
        Assert.True(Get<Light>("Flashlight").color.g < 0.1f);
        Assert.Contains("sound Source4 g0c13", Run(null, "wait 60"));
        Assert.False(Get<Light>("Flashlight").enabled);
        // With no power, F plays only g0c12 and the light stays off.
        Assert.Equal("sound Source4 g0c12\n", Run(null, "key F"));
        Assert.False(Get<Light>("Flashlight").enabled);
    }

    [Fact]
    public void MainCrouchStandsOnlyWithRoomAbove()
    {
        // The first move of Valve1 blocks the stand, so height stays 0.5; the second clears the
        // space, and standing restores the main level's speeds.
        Run("main", "wait 0.1", "key LeftControl", "wait 1", "move Valve1 0 2 0", "key LeftControl", "wait 1");
        Assert.Equal(0.5f, Get<CharacterController>("Player").height);
        Run(null, "move Valve1 2 1 0", "key LeftControl", "wait 1");
        FirstPersonController fpc = Get<FirstPersonController>("Player");
        Assert.Equal((1.8f, 3f, 8f, true), (Get<CharacterController>("Player").height, fpc.m_WalkSpeed, fpc.m_RunSpeed, fpc.m_UseHeadBob));
    }

    /// <summary>Hides with the light on, then brings the monster within hiding range so it rolls.</summary>
    static string Discovery(int seed)
    {
        // Seeding Unity's Random makes the discovery roll repeatable: seed 1 kills and seed 0
        // passes.
        UnityEngine.Random.InitState(seed);
        string log = Run("main", "wait 0.1", "enter HideTrigger", "key F", "wait 4.1", "move Monster 4 0 0", "wait 0.2");
        Assert.True(MonsterChase.Ins.canHideCheck);
        return log;
    }

    [Fact]
    public void DiscoveryRollCanKillTheHiddenPlayer()
    {
        Assert.Contains("kill: ", Discovery(1));
        string log = Run(null, "wait 20");
        Assert.Contains("anim Camera StandDeath", log);
        Assert.Contains("sound Sting StingUnseen", log);
        Assert.True(DataManager.Ins.dying);
        Assert.True(Active("DeathScreen4"));
    }

    [Fact]
    public void DiscoveryRollCanPassAndTheMonsterGoesBack()
    {
        Assert.DoesNotContain("kill: ", Discovery(0));
        // The monster looks until the roll's wait and check time run out, then turns back.
        for (int frames = 0; frames < 500 && MonsterChase.Ins.looking; frames++)
            Run(null, "wait 0.05");
        // The loop ends after 500 frames (25 s), so a monster that never stops looking fails this
        // assertion instead of hanging the test.
        Assert.False(MonsterChase.Ins.looking);
        Assert.Same(MonsterChase.Ins.oldNode, MonsterChase.Ins.goal);
        Assert.False(DataManager.Ins.dying);

        Run(null, "exit HideTrigger");
        Assert.False(DataManager.Ins.isHiding);
    }

    [Fact]
    public void RoomsShutDoorsMoveTheMonsterAndChangeReverb()
    {
        Assert.Contains("anim Door2 Close", Run("main", "wait 0.1", "enter PuzzleRoom2"));
        // Entering room 2 sets both the room and the monster's node set to 2, with its old node
        // taken from NodeSet2; leaving room 3 puts both back to 0.
        Assert.Equal((2, 2), (InteractController.Ins.roomNumber, MonsterChase.Ins.nodeset));
        Assert.Same(Engine.Find("NodeSet2").transform, MonsterChase.Ins.oldNode.parent);
        Run(null, "exit PuzzleRoom3");
        Assert.Equal((0, 0), (InteractController.Ins.roomNumber, MonsterChase.Ins.nodeset));

        // Each reverb trigger sets its preset on entering, and Generic returns once it is left.
        Run(null, "enter RZ_StoneCorridor");
        Assert.Equal(AudioReverbPreset.StoneCorridor, AudioManager.Ins.reverbZone.reverbPreset);
        Run(null, "exit RZ_StoneCorridor", "enter RZ_Hallway");
        Assert.Equal(AudioReverbPreset.Hallway, AudioManager.Ins.reverbZone.reverbPreset);
        Run(null, "exit RZ_Hallway");
        Assert.Equal(AudioReverbPreset.Generic, AudioManager.Ins.reverbZone.reverbPreset);

        Assert.Contains("anim Elevator Open", Run(null, "enter OpenElevatorTrigger"));
        Assert.Contains("load scene 4", Run(null, "enter ToFinalPuzzle", "wait 0.1"));
    }

    [Fact]
    public void MainLoadDataRestoresLightAndCrouch()
    {
        Run("main", "wait 0.1");
        (DataManager.Ins.FlashLightOn, DataManager.Ins.playerCrouch, DataManager.Ins.flashlightPower) = (true, true, 50);
        Run(null, "call Player loadData", "wait 1");
        Assert.True(Get<Light>("Flashlight").enabled);
        Assert.True(Get<Light>("Flashlight").color.g < 0.1f);
        Assert.Equal(0.5f, Get<CharacterController>("Player").height);
    }

    // Pressure puzzle. Seed 5 picks the order 1, 2, 3 with one, two and two flips.

    static readonly string[] Valves = { "wait 0.1", "enter PuzzleRoom1", "look Valve1", "click", "look Valve3", "click", "look Valve2", "click", "look Valve4", "click" };
    /// <summary>
    /// Flips[2..] skips the first look and click, for a test that has already clicked Switch1 once.
    /// </summary>
    static readonly string[] Flips = { "look Switch1", "click", "wait 0.5", "look Switch2", "click", "wait 0.5", "click", "wait 0.5", "look Switch3", "click", "wait 0.5", "click", "wait 0.5" };

    /// <summary>
    /// The tests read layers as puzzle state: 8 on switches ready to use, and 0 on valves and
    /// switches that are done or locked.
    /// </summary>
    static int Layer(string name) => Engine.Find(name).layer;

    [Fact]
    public void PressurePuzzleSolvesThroughClicks()
    {
        UnityEngine.Random.InitState(5);
        string log = Run("main", Valves);
        // The number of pieces of the split, minus one, counts the Turn lines: one per valve.
        Assert.Equal(4, log.Split("Turn").Length - 1);
        Assert.True(DataManager.Ins.valve1Turn && DataManager.Ins.valve2Turn && DataManager.Ins.valve3Turn && DataManager.Ins.valve4Turn);
        Assert.Equal((0, 8, 8, 8), (Layer("Valve1"), Layer("Switch1"), Layer("Switch2"), Layer("Switch3")));
        Assert.Equal(new Color(0, 1, 0), Get<Light>("NoticeLight").color);

        Vector3 rest = Engine.Find("Switch1").transform.position;
        log = Run(null, "look Switch1", "click", "wait 0.1");
        Assert.Contains("sound Source4 g7c", log);
        Assert.Equal(0, Layer("Switch1"));
        // The clicked switch plays a g7 sound, drops to layer 0 and leaves its rest position.
        Assert.NotEqual(rest, Engine.Find("Switch1").transform.position);

        log = Run(null, Flips[2..]);
        Assert.Contains("anim PuzzleDoor Open", log);
        Assert.Contains("sound Source4 g7c16", log);
        Assert.True(DataManager.Ins.pressureSolved);
        Assert.Equal(new Color(0, 0.9693f, 0.0203f), PressurePuzzle.Ins.wheelLED.colors["_EmissionColor"]);
    }

    [Fact]
    public void PressurePuzzleResetsOnALockedSwitch()
    {
        UnityEngine.Random.InitState(5);
        Run("main", Valves);
        Vector3 rest = Engine.Find("Switch1").transform.position;
        // Two clicks on Switch1, where the order wants one, lock all three switches; 2 s later
        // they are back on 8 and Switch1 is back at rest, and the full sequence still solves.
        Run(null, "look Switch1", "click", "wait 0.5", "click", "wait 0.1");
        Assert.Equal((0, 0, 0), (Layer("Switch1"), Layer("Switch2"), Layer("Switch3")));
        Run(null, "wait 2");
        Assert.Equal((8, 8, 8), (Layer("Switch1"), Layer("Switch2"), Layer("Switch3")));
        Assert.Equal(rest, Engine.Find("Switch1").transform.position);

        Assert.Contains("anim PuzzleDoor Open", Run(null, Flips));
        Assert.True(DataManager.Ins.pressureSolved);
    }

    [Fact]
    public void PressurePuzzleIgnoresClicksOutsideARoomAndLoadsSavedState()
    {
        // Clicks count only inside a puzzle room and on a valve: none turns before entering, after
        // leaving, or on Node3a.
        Assert.DoesNotContain("Turn", Run("main", "wait 0.1", "look Valve1", "click", "enter PuzzleRoom1", "exit PuzzleRoom1", "click"));
        Assert.DoesNotContain("Turn", Run(null, "enter PuzzleRoom1", "look Node3a", "click"));

        // LoadValveData plays only the named valve's turn. With 5, the switches become usable and
        // the light turns green, and loading writes no turn or solved flag back to DataManager.
        Assert.Equal("anim Valve2 Turn\n", Run(null, "call PressurePuzzle LoadValveData 2"));
        Run(null, "call PressurePuzzle LoadValveData 5");
        Assert.Equal((0, 8, 8), (Layer("Valve2"), Layer("Switch1"), Layer("Switch3")));
        Assert.Equal(new Color(0, 1, 0), Get<Light>("NoticeLight").color);
        Assert.Equal("anim PuzzleDoor Open\n", Run(null, "call PressurePuzzle LoadData"));
        Assert.False(DataManager.Ins.valve2Turn || DataManager.Ins.pressureSolved);
    }

    // End scene

    static readonly string[] Wheels = { "look Wheel1", "click", "wait 1.6", "click", "wait 1.6", "look Wheel2", "click", "wait 1.6", "look Wheel3", "click", "wait 1.6", "click", "wait 1.6", "click", "wait 1.6" };

    [Fact]
    public void EndWheelsOpenThePodThatEndsTheGame()
    {
        Run("end", "wait 0.1", "look RoomEntry", "wait 0.1");
        // The crosshair shows inactive toward the room entry and active toward a wheel; a TempCol
        // click before the wheels plays nothing.
        Assert.Equal("CrosshairInactive", Get<Image>("Crosshair").sprite.name);
        Run(null, "look Wheel1", "wait 0.1");
        Assert.Equal("CrosshairActive", Get<Image>("Crosshair").sprite.name);
        Assert.DoesNotContain("sound", Run(null, "look TempCol", "click", "wait 1.6"));

        // Wheels clicks Wheel1 twice, Wheel2 once and Wheel3 three times, each 1.6 s apart and so
        // past the click lockout, giving six g0c0 sounds.
        string log = Run(null, Wheels);
        Assert.Equal(6, log.Split("sound Source4 g0c0").Length - 1);
        Assert.Contains("anim PodDoor Open", log);
        Assert.True(PlayerBehaviorEnd.Ins.canEnd);

        // After the wheels, a TempCol click ends the game within 8 s: pod sound, TempCol
        // destroyed, movement off and scene 5 asked for.
        log = Run(null, "look TempCol", "click", "wait 8");
        Assert.Contains("sound SeqSource1 PodClip", log);
        Assert.Null(Engine.Find("TempCol"));
        Assert.False(Get<FirstPersonController>("Player").CanMove);
        Assert.Contains("load scene 5", log);
    }

    [Fact]
    public void EndClicksAreLockedOutAndBlockedByTheOptionsPanel()
    {
        // Two clicks on noDoor in one go give one sound, so a lockout follows a click; 1.6 s after
        // the first, a click sounds again, while the options panel opened by Escape blocks clicks
        // even past the lockout.
        string log = Run("end", "wait 0.1", "look noDoor", "click", "click", "wait 1");
        Assert.Single(log.Split('\n'), l => l.StartsWith("sound"));
        Assert.Contains("sound Source0 g0c18", log);
        Assert.True(DataManager.Ins.StayDown);
        Assert.Contains("g0c18", Run(null, "wait 0.6", "click"));
        Assert.DoesNotContain("g0c18", Run(null, "wait 1.6", "key Escape", "click", "wait 1.6", "click"));
    }

    [Fact]
    public void EndRoomsPlayTheirSequencesOnce()
    {
        string log = Run("end", "wait 0.1", "enter RoomEntry", "wait 1.1");
        Assert.Contains("sound SeqSource1 EntryClip", log);
        // The monitor shows two digits, a colon and two digits.
        Assert.Matches(@"^\d\d:\d\d$", Get<Text>("Monitor1").text);

        log = Run(null, "enter EndRoomEnter", "wait 0.1");
        Assert.Contains("anim EntryDoor Close", log);
        Assert.Contains("sound SeqSource0 EndRoomClip", log);
        Assert.Equal("Congratulations.", Get<Text>("Caption").text);
        // The end room's trigger also destroys OldRoom, and both room triggers are gone
        // afterwards.
        Assert.Null(Engine.Find("OldRoom"));
        Assert.Equal("no object RoomEntry\nno object EndRoomEnter\n", Run(null, "enter RoomEntry", "enter EndRoomEnter"));
    }

    [Fact]
    public void EndFlashlightCrouchAndLoadData()
    {
        // The end scene's flashlight sound is g0c7, where the main level plays g0c5.
        Assert.Contains("sound Source0 g0c7", Run("end", "wait 0.1", "key F"));
        Assert.True(Get<Light>("Flashlight").enabled);
        Run(null, "key F", "key LeftControl", "wait 1");
        Assert.Equal(0.5f, Get<CharacterController>("Player").height);
        Run(null, "key LeftControl", "wait 1");
        Assert.Equal((1.8f, 3f), (Get<CharacterController>("Player").height, Get<FirstPersonController>("Player").m_WalkSpeed));

        (DataManager.Ins.FlashLightOn, DataManager.Ins.playerCrouch) = (true, true);
        Run(null, "call Player loadData", "wait 1");
        Assert.True(Get<Light>("Flashlight").enabled);
        Assert.Equal(0.5f, Get<CharacterController>("Player").height);
    }
}
