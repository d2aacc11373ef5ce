// The start: does the engine's part for one scene and no more. It builds the scene out of the game's
// scripts as Unity would load it, wiring the fields a scene sets, then runs typed commands against it,
// one a line. Clips, sprites and materials are blank named placeholders.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Characters.FirstPerson;

public static class Host
{
    public static int Main(string[] args)
    {
        // Build runs only when exactly one argument is given, since || stops at the length check;
        // an unknown scene name also ends with the usage text and exit code 2.
        if (args.Length != 1 || !Build(args[0]))
        {
            Console.WriteLine("usage: dotnet run --project example -- <prologue|tutorial|main|end>");
            return 2;
        }
        // Lines are read until standard input ends and ReadLine returns null; a bad line only
        // prints a message, so reaching here always exits with 0.
        for (string line; (line = Console.ReadLine()) != null;)
            Do(line);
        return 0;
    }

    /// <summary>Builds the named scene in place of the one before; false for an unknown name.</summary>
    public static bool Build(string scene)
    {
        // Reset is called before the name is checked, so it runs for an unknown name as well.
        Engine.Reset();
        switch (scene)
        {
            case "prologue": Prologue(); return true;
            case "tutorial": Tutorial(); return true;
            case "main": MainLevel(); return true;
            case "end": End(); return true;
        }
        return false;
    }

    /// <summary>Runs one command: wait, key, click, enter, exit, look, move, call or show.</summary>
    public static void Do(string line)
    {
        // Runs of spaces collapse, so "wait   2" gives two words; a blank line gives none,
        // FirstOrDefault yields null and the command ends silently.
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // The second word is looked up as an object for every command, even where it is a number
        // or a key name; only the cases that need it test it.
        GameObject target = w.Length > 1 ? Engine.Find(w[1]) : null, player = Engine.Find("Player");
        Collider trigger = target?.GetComponent<Collider>();
        // Each word after the first becomes an invariant-culture float, or NaN where parsing
        // fails, so n[0] stands for the second word: "wait 1.5" gives [1.5], "move Valve1 1 2 3"
        // gives [NaN, 1, 2, 3].
        float[] n = w.Skip(1).Select(s => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : float.NaN).ToArray();
        switch (w.FirstOrDefault())
        {
            case null:
                return;
            // A NaN or negative time fails the guard and falls through to the bad-command message.
            case "wait" when n.Length == 1 && n[0] >= 0:
                Engine.Wait(n[0]);
                return;
            // Enum.IsDefined compares names with exact case, so "Escape" passes and "escape" or a
            // number does not.
            case "key" when w.Length == 2 && Enum.IsDefined(typeof(KeyCode), w[1]):
                Engine.Press(Enum.Parse<KeyCode>(w[1]));
                return;
            case "click" when w.Length == 1:
                Engine.Press(KeyCode.Mouse0);
                return;
            // The collider goes to the player object as the argument, so the player's scripts
            // react as if it had walked into that volume.
            case "enter" when trigger && player:
                player.SendMessage("OnTriggerEnter", trigger);
                return;
            case "exit" when trigger && player:
                player.SendMessage("OnTriggerExit", trigger);
                return;
            case "look" when target && Camera.main:
                // Turns the view over one frame, as a mouse would.
                Camera.main.transform.DOLookAt(target.transform.position, 0, AxisConstraint.None);
                // The zero-length tween sets the angles only when it is first stepped, so one
                // frame runs before the command returns.
                Engine.Frame();
                return;
            // n[0] is the object's name, so only the three coordinates must parse; "move Monster 0
            // 0 5" sets a world position.
            case "move" when target && n.Length == 4 && !n.Skip(1).Any(float.IsNaN):
                target.transform.position = new Vector3(n[1], n[2], n[3]);
                return;
            // The && binds first: three words call with no argument, four need an integer. In the
            // main level "call GameManager PreDeath 3" reaches CamManager.PreDeath(3); a method
            // with several parameters cannot be reached.
            case "call" when target && (w.Length == 3 || w.Length == 4 && int.TryParse(w[3], out _)):
                target.SendMessage(w[2], w.Length == 4 ? int.Parse(w[3]) : null);
                return;
            case "show" when target && w.Length == 2:
                Show(target);
                return;
        }
        // Every failed guard lands here. A command that takes an object whose name found nothing
        // reports "no object Ghost" for "move Ghost 1 2 3"; any other failure prints the whole
        // line.
        bool named = w.Length > 1 && new[] { "enter", "exit", "look", "move", "call", "show" }.Contains(w[0]);
        Console.WriteLine(named && !target ? "no object " + w[1] : "bad command: " + line);
    }

    static void Show(GameObject o)
    {
        Console.WriteLine(o.name + " at " + o.transform.position + " layer " + o.layer + " tag " + o.tag + (o.activeSelf ? "" : " inactive"));
        // Only public instance fields are listed, so private fields set through Wire, and
        // properties such as enabled, do not show.
        foreach (Component c in o.GetComponents<Component>())
            foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                Console.WriteLine("  " + c.GetType().Name + "." + f.Name + " = " + Text(f.GetValue(c)));
    }

    /// <summary>
    /// string is tested before IEnumerable, or it would print as its characters; a Unity object
    /// that tests false prints null. Arrays recurse, so targets prints [2, 1, 3], and 1.064 shows
    /// as 1.06.
    /// </summary>
    static string Text(object v) => v switch
    {
        null => "null",
        string s => "\"" + s + "\"",
        UnityEngine.Object u when !u => "null",
        IEnumerable e => "[" + string.Join(", ", e.Cast<object>().Select(Text)) + "]",
        float f => f.ToString("0.##", CultureInfo.InvariantCulture),
        _ => v.ToString(),
    };

    /// <summary>
    /// The parent is set before localPosition so the coordinates are taken relative to it; with no
    /// parent they are world coordinates.
    /// </summary>
    static GameObject Obj(string name, float x = 0, float y = 0, float z = 0, Transform parent = null)
    {
        GameObject o = new GameObject(name);
        o.transform.parent = parent;
        o.transform.localPosition = new Vector3(x, y, z);
        return o;
    }

    /// <summary>
    /// Each call makes its own object at the origin holding one component; on false leaves it
    /// disabled, as with InputText and the end scene's flashlight.
    /// </summary>
    static T Add<T>(string name, bool on = true) where T : Behaviour, new()
    {
        T c = Obj(name).AddComponent<T>();
        c.enabled = on;
        return c;
    }

    /// <summary>
    /// Names run from prefix0 to prefix(count-1), so four prompts are Prompt0 to Prompt3.
    /// </summary>
    static GameObject[] Objs(string prefix, int count, bool active) =>
        Enumerable.Range(0, count).Select(i => { GameObject o = Obj(prefix + i); o.SetActive(active); return o; }).ToArray();

    /// <summary>
    /// Results keep argument order, so in the main level soundPlayer[1] is CollarBeep, carrying
    /// CollarBeepClip.
    /// </summary>
    static AudioSource[] Sources(params string[] names) => names.Select(s => { AudioSource a = Add<AudioSource>(s); a.clip = Clip(s + "Clip"); return a; }).ToArray();

    static AudioClip Clip(string name) => new AudioClip { name = name };

    /// <summary>A box the rays can hit, on the given layer.</summary>
    static GameObject Box(string name, float x, float y, float z, int layer = 0, float size = 0.5f)
    {
        GameObject o = Obj(name, x, y, z);
        o.layer = layer;
        o.AddComponent<BoxCollider>().size = new Vector3(size, size, size);
        return o;
    }

    /// <summary>A trigger volume, on layer 2 (Ignore Raycast) out of the way, entered by command.</summary>
    static GameObject Trigger(string name, string tag = "Untagged")
    {
        // All volumes share one 4-unit box 50 units below the origin; enter and exit pick a volume
        // by name, so the overlap does not matter to them.
        GameObject o = Box(name, 0, -50, 0, 2, 4);
        o.GetComponent<Collider>().isTrigger = true;
        o.tag = tag;
        return o;
    }

    /// <summary>Sets a private [SerializeField] field, as a scene file does.</summary>
    static void Wire(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);

    /// <summary>The player with its controller and camera; the scene adds its own script.</summary>
    static GameObject Player()
    {
        GameObject p = Obj("Player");
        p.AddComponent<CharacterController>().height = 1.8f;
        p.AddComponent<FirstPersonController>();
        // The camera must stay the player's first child, as the scenes fetch it with GetChild(0);
        // the MainCamera tag lets Camera.main find it.
        GameObject cam = Obj("Camera", 0, 1.064f, 0, p.transform);
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        cam.AddComponent<Animator>();
        return p;
    }

    /// <summary>The managers every level scene has: shared state, sound and the in-game UI.</summary>
    static GameObject Managers()
    {
        GameObject m = Obj("GameManager");
        DataManager data = m.AddComponent<DataManager>();
        // Each level built here starts with the flashlight owned and 300 seconds of power.
        data._hasFlashLight = true;
        data.flashlightPower = 300;
        AudioManager audio = m.AddComponent<AudioManager>();
        audio.audioSources = Sources(Enumerable.Range(0, 11).Select(i => "Source" + i).ToArray());
        // Eight groups of twenty clips named by group and number: PlaySound(3, 5, 2) puts clip
        // g2c5 on Source3 of the eleven sources Source0 to Source10.
        audio.clipGroups = Enumerable.Range(0, 8).Select(g => new ClipGroup { clips = Enumerable.Range(0, 20).Select(c => Clip("g" + g + "c" + c)).ToArray() }).ToArray();
        audio.reverbZone = Add<AudioReverbZone>("ReverbZone");
        InGameUiHandler ui = m.AddComponent<InGameUiHandler>();
        ui.optionsPanel = Objs("OptionsPanel", 1, false)[0];
        // DeathScreen0 to DeathScreen4 are picked by Death's key: KillCheck shows 0, PreDeath 3 or
        // 4.
        ui.deathScreens = Objs("DeathScreen", 5, false);
        return m;
    }

    static void Prologue()
    {
        PrologueLoader loader = Obj("Prologue").AddComponent<PrologueLoader>();
        Text input = Add<Text>("InputText", false);
        input.text = "The collar clicked shut before you woke. A voice on the speaker said you had fifteen minutes, and that something else was awake too.";
        // Each name must match a non-public instance field of PrologueLoader, or GetField returns
        // null and SetValue throws.
        Wire(loader, "scene", 2);
        Wire(loader, "Spin", Add<Image>("Spinner"));
        Wire(loader, "displayText", Add<Text>("DisplayText"));
        Wire(loader, "inputText", input);
        loader.skip = Add<Image>("Skip");
        loader.skip.color = new Color(1, 1, 1, 0);
        loader.music = Sources("Music")[0];
    }

    static void Tutorial()
    {
        // This manager object has only DataManager and the tutorial scripts, without the
        // AudioManager, CamManager and InGameUiHandler that Managers adds.
        GameObject m = Obj("GameManager");
        m.AddComponent<DataManager>();
        // The prompts start hidden; TutorialManager shows the first one when it starts.
        m.AddComponent<TutorialManager>().prompts = Objs("Prompt", 4, false);
        m.AddComponent<TutorialPuzzleManager>().elevator = Add<Animator>("Elevator");
        GameObject p = Player();
        Transform cam = p.transform.GetChild(0);
        PlayerBehaviorTut player = p.AddComponent<PlayerBehaviorTut>();
        player.savedSettings = new SavedSettings { name = "SavedSettings" };
        player.playerHead = cam;
        player.gameCam = cam.GetComponent<Camera>();
        player.gameCamObj = cam.gameObject;
        player.pod = Trigger("Pod");
        // Each check is its own untagged volume, entered by name, as in "enter CollarCheck".
        foreach (string t in new[] { "Finished", "CollarCheck", "RoomEntryCheck", "OpenElev" })
            Trigger(t);
    }

    static void MainLevel()
    {
        GameObject m = Managers();
        // Door1 to Door4 in order, so ShutDoor(2) closes Door2.
        m.AddComponent<DoorControllerPuzzle>().doors = Enumerable.Range(1, 4).Select(i => Add<Animator>("Door" + i)).ToArray();
        // Only layer 8 is cast against, the layer the valves are put on below.
        m.AddComponent<InteractController>().interactMask = 1 << 8;
        m.AddComponent<FinalDoors>().elevator = Add<Animator>("Elevator");
        GameObject p = Player();
        Transform cam = p.transform.GetChild(0);
        m.AddComponent<CamManager>().camAnim = cam.GetComponent<Animator>();
        PlayerBehavior player = p.AddComponent<PlayerBehavior>();
        player.soundPlayer = Sources("Heartbeat", "CollarBeep", "Sting");
        player.stings = new[] { Clip("StingUnseen"), Clip("StingSeen") };
        player.playerHead = cam;
        player.gameCam = cam.GetComponent<Camera>();
        // The chained assignment makes gameCamObj and playCam the same camera object.
        player.gameCamObj = player.playCam = cam.gameObject;
        player.flashLight = Obj("Flashlight", 0, 0, 0, cam);
        player.flashLight.AddComponent<Light>().enabled = false;
        player.canTurnOnFlashlight = true;

        // Node set 0 is the halls, 1 to 4 lie outside the puzzle rooms, all beyond the heartbeat's reach.
        MonsterChase monster = Obj("Monster", 50, 0, 50).AddComponent<MonsterChase>();
        monster.player = p.transform;
        // Set s takes the s-th coordinate pair, its two nodes 20 units apart on x: set 0 has (40,
        // 0, 40) and (60, 0, 40), near the monster's start at (50, 0, 50).
        monster.nodeSets = new[] { (40, 40), (30, -30), (-30, 30), (-30, -30), (40, -40) }.Select((c, s) =>
        {
            Transform set = Obj("NodeSet" + s).transform;
            Obj("Node" + s + "a", c.Item1, 0, c.Item2, set);
            Obj("Node" + s + "b", c.Item1 + 20, 0, c.Item2, set);
            return set;
        }).ToArray();
        player.monster = monster.gameObject;

        // The puzzle's valves and switches stand within reach of the player's start.
        PressurePuzzle puzzle = Obj("PressurePuzzle").AddComponent<PressurePuzzle>();
        // The valves stand 2 units from the start on layer 8, inside the 3-unit reach of
        // InteractController's ray from the camera there.
        GameObject[] valves = new[] { (2f, 0f), (-2f, 0f), (0f, 2f), (0f, -2f) }.Select((c, i) => Box("Valve" + (i + 1), c.Item1, 1, c.Item2, 8)).ToArray();
        // The levers sit in a panel scaled down to a hundredth, so their 7.5 throw is a short move.
        GameObject[] levers = new[] { (1.5f, 1.5f), (-1.5f, 1.5f), (1.5f, -1.5f) }.Select((c, i) => Box("Switch" + (i + 1), 0, 0, 0)).ToArray();
        for (int i = 0; i < 3; i++)
        {
            // The panels take the lever list's coordinates: i = 0 gives (1.5, 1, 1.5), 1 gives
            // (-1.5, 1, 1.5), 2 gives (1.5, 1, -1.5).
            Transform panel = Obj("SwitchPanel" + (i + 1), i == 1 ? -1.5f : 1.5f, 1, i == 2 ? -1.5f : 1.5f).transform;
            panel.localScale = new Vector3(0.01f, 0.01f, 0.01f);
            // As a child of its panel, each lever takes the panel's hundredth scale.
            levers[i].transform.parent = panel;
        }
        foreach (GameObject v in valves)
            v.AddComponent<Animator>();
        (puzzle.valve1, puzzle.valve2, puzzle.valve3, puzzle.valve4) = (valves[0], valves[1], valves[2], valves[3]);
        (puzzle.switch1, puzzle.switch2, puzzle.switch3) = (levers[0], levers[1], levers[2]);
        puzzle.noticeLight = Add<Light>("NoticeLight");
        puzzle.noticeMat = new Material { name = "NoticeMat" };
        puzzle.wheelLED = new Material { name = "WheelLED" };
        puzzle.Door = Add<Animator>("PuzzleDoor").gameObject;
        puzzle.Wheel = Obj("PressureWheel", 0, 0, -6);

        // The four room volumes share the PuzzleRoom tag and differ only by the number in their
        // names.
        for (int i = 1; i <= 4; i++)
            Trigger("PuzzleRoom" + i, "PuzzleRoom");
        foreach (string t in new[] { "RZ_StoneCorridor", "RZ_Hallway", "HideTrigger", "OpenElevatorTrigger", "ToFinalPuzzle" })
            Trigger(t);
    }

    static void End()
    {
        GameObject m = Managers();
        GameObject p = Player();
        Transform cam = p.transform.GetChild(0);
        PlayerBehaviorEnd player = p.AddComponent<PlayerBehaviorEnd>();
        // The light is made disabled on its own object, then hung under the camera.
        player.flashLight = Add<Light>("Flashlight", false);
        player.flashLight.transform.parent = cam;
        player.gameCamObj = cam.gameObject;
        player.playerHead = cam;
        player.crosshair = Add<Image>("Crosshair").gameObject;
        player.activeCH = new Sprite { name = "CrosshairActive" };
        player.inactiveCH = new Sprite { name = "CrosshairInactive" };
        // Interaction casts against layer 8, UI against layer 5.
        player.interactMask = 1 << 8;
        player.uiMask = 1 << 5;

        // Three wheels in front of the player, the pod's collider behind, a sealed door to the right.
        EndGamePuzzle puzzle = m.AddComponent<EndGamePuzzle>();
        // i - 2 puts Wheel1 to Wheel3 at x -1, 0 and 1, two units ahead of the start on layer 8.
        puzzle.wheels = Enumerable.Range(1, 3).Select(i => Box("Wheel" + i, i - 2, 1, 2, 8).transform).ToArray();
        foreach (Transform w in puzzle.wheels)
            w.gameObject.tag = "InteractSwitch";
        // At six steps a turn, Wheel1 needs two clicks, Wheel2 one and Wheel3 three; steps wrap,
        // so seven clicks on Wheel2 also leave it at 1.
        puzzle.targets = new[] { 2, 1, 3 };
        puzzle.podDoor = Add<Animator>("PodDoor");
        puzzle.entryDoor = Add<Animator>("EntryDoor");
        // Both boxes sit on layer 8, within the interaction mask: TempCol behind at z -2, noDoor
        // at x 2.
        Box("TempCol", 0, 1, -2, 8);
        Box("noDoor", 2, 1, 0, 8);

        EndGameSeq seq = m.AddComponent<EndGameSeq>();
        // EndGameSeq plays its clips on sources[1], which is SeqSource1.
        seq.sources = Sources("SeqSource0", "SeqSource1");
        seq.clips = new[] { Clip("EntryClip"), Clip("EndRoomClip"), Clip("PodClip") };
        // The walls are a child of OldRoom, so DestroyRoom removes them with it.
        seq.room = Obj("OldRoom", 0, 0, 30);
        Obj("OldRoomWalls", 0, 0, 0, seq.room.transform);
        seq.caption = Add<Text>("Caption");
        m.AddComponent<EndMonitors>().monitorTexts = new[] { Add<Text>("Monitor1"), Add<Text>("Monitor2") };
        Trigger("RoomEntry");
        Trigger("EndRoomEnter");
    }
}
