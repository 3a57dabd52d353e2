/*
 * Builds the game's objects, menus and assets in code, then lets typed commands drive them. Build
 * resets the Engine and creates the camera, profile menu, map, level and character. It wires their
 * fields and button listeners, registers the sprite sheets and piece prefabs with Resources, and
 * runs one frame. Run then takes one command at a time: it moves the pointer or presses keys
 * through Input, advances the Engine in fixed frames, and prints what Find and Show report. Build
 * must come first, because Run, Find and Show act on the objects it made.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds in code what the editor's scene and prefabs hold, registers the prefabs and the sprite
/// sheets with Resources, and runs the typed commands.
/// </summary>
public class GameScene
{
    /// <summary>
    /// Every command advances time in steps of this length; for example Frames(0.5) runs 0.5 /
    /// (1/30) = 15 engine frames.
    /// </summary>
    public const float FrameTime = 1f / 30;

    /// <summary>
    /// Build sets these: profileMenu stays active at start, while map and level start inactive
    /// until the buttons switch them.
    /// </summary>
    public WorldManager worldManager;
    public GameObject profileMenu, map, level;

    /// <summary>
    /// easy only matters when the profile's file does not exist yet, because it is passed to
    /// ProfileData.Create inside the profile button's listener.
    /// </summary>
    public static GameScene Build(string profileName, bool easy)
    {
        Engine.Reset();
        var scene = new GameScene();

        // CameraFade reads its screen as transform.GetChild(0), so Fade must stay the camera's
        // first child; it starts inactive and CameraFade.Fade activates it.
        GameObject camera = Make("Main Camera", null, typeof(Camera), typeof(CameraFade));
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0.2f, 19, -180);
        camera.GetComponent<Camera>().orthographicSize = 6;
        Make("Fade", camera.transform, typeof(SpriteRenderer)).SetActive(false);
        Make("GameMode", null, typeof(GameMode));
        Make("TouchEventManager", null, typeof(TouchEventManager));
        // LevelMap sets LevelMap.instance in Awake, and GridManager.Update reads the placed pieces
        // from that instance.
        LevelMap levelMap = Make("LevelMap", null, typeof(LevelMap)).GetComponent<LevelMap>();

        // The profile menu.
        scene.profileMenu = Make("ProfileMenu", null);
        GameObject profileButton = Make("ProfileButton", scene.profileMenu.transform, typeof(Button));
        // The button's label is the profile name, which also names the profile file opened by its
        // listener below.
        Make("Text", profileButton.transform, typeof(Text)).GetComponent<Text>().text = profileName;

        // The map: the worlds' container, its menus and the story's buttons.
        scene.map = Make("Map", null);
        scene.map.SetActive(false);
        GameObject worlds = Make("Worlds", scene.map.transform);
        // Same x and y as the camera (0.2, 19), so the worlds sit centred in its view.
        worlds.transform.localPosition = new Vector3(0.2f, 19, 0);
        worlds.transform.localScale = new Vector3(6, 6, 1);
        WorldManager manager = scene.worldManager = Make("WorldManager", worlds.transform, typeof(WorldManager)).GetComponent<WorldManager>();
        GameObject buttonsMenu = Make("ButtonsMenu", scene.map.transform);
        GameObject buttonBack = Make("ButtonBack", scene.map.transform, typeof(Button), typeof(GoBack));
        Swipe swipe = Make("Swipe", scene.map.transform, typeof(Swipe)).GetComponent<Swipe>();
        GameObject transitionSwipe = Make("transitionSwipe", scene.map.transform, typeof(Button), typeof(SwipeNewWorld));
        transitionSwipe.SetActive(false);
        GameObject buttonsStory = Make("ButtonsStory", scene.map.transform);
        GameObject next = Make("Next", buttonsStory.transform, typeof(Button));
        GameObject storyEnd = Make("End", buttonsStory.transform);
        GameObject back = Make("Back", storyEnd.transform, typeof(Button));
        GameObject replay = Make("Replay", storyEnd.transform, typeof(Button));
        GameObject cadreHistoire = Make("cadreHistoire", scene.map.transform, typeof(UpdateTransition));
        cadreHistoire.SetActive(false);

        // The level: the arena with the grid, the floor, the inventory and the character.
        scene.level = Make("Level", null);
        scene.level.SetActive(false);
        GameObject arena = Make("Arena", scene.level.transform);
        GridManager grid = Make("Grid", arena.transform, typeof(GridManager)).GetComponent<GridManager>();
        grid.transform.position = new Vector3(-45, -65, 0);
        grid.Column = 10;
        grid.Line = 6;
        grid.cameraOffset = new Vector3(45, -35, 0);
        // Only the y values are used: isInInventory accepts positions with y from -160 up to -120,
        // so a piece dropped at y = -140 counts as in the inventory.
        grid.bottomRightLimitation = new Vector2(45, -120);
        grid.bottomInventoryLimitation = new Vector2(45, -160);
        GameObject inventory = Make("Inventory", scene.level.transform, typeof(AudioSource), typeof(SpriteRenderer));
        FloorCreator floor = Make("Floor", scene.level.transform, typeof(FloorCreator)).GetComponent<FloorCreator>();
        // FloorCreator.Prepare tints this renderer with inventoryColor.
        floor.inventoryBackground = inventory.GetComponent<SpriteRenderer>();
        GameObject goBackButton = Make("goBackButton", scene.level.transform, typeof(Button));
        GameObject retryFade = Make("RetryFade", scene.level.transform, typeof(Animation));
        retryFade.SetActive(false);
        AudioSource levelMusic = Make("LevelMusic", scene.level.transform, typeof(AudioSource)).GetComponent<AudioSource>();
        levelMusic.clip = new AudioClip("level music");

        // PangoEnter plays animations on child 0's Animator, so Body must be the character's first
        // child.
        GameObject pango = Make("Pango", scene.level.transform, typeof(AudioSource), typeof(PangoAnims), typeof(NopNop),
            typeof(PangoEnter), typeof(ResolvePath), typeof(PangoSuccess));
        Make("Body", pango.transform, typeof(Animator));
        // This one AudioSource is shared as audioPango by ResolvePath, PangoAnims and NopNop.
        AudioSource voice = pango.GetComponent<AudioSource>();
        PangoEnter enter = pango.GetComponent<PangoEnter>();
        enter.goBackButton = goBackButton;
        enter.buttonsMenu = buttonsMenu;
        enter.buttonBack = buttonBack;
        enter.levelMusic = levelMusic;
        ResolvePath resolve = pango.GetComponent<ResolvePath>();
        resolve.currentGrid = grid;
        resolve.walkSpeed = 20;
        resolve.stepAngleOrientation = 45;
        resolve.Fade = retryFade;
        // Victory and defeat get their own child sources from Sound, with playOnAwake off; the
        // other sounds are bare clips.
        resolve.victoire = Sound("Victory", pango.transform, "victory");
        resolve.defaite = Sound("Defeat", pango.transform, "defeat");
        resolve.etonnement = new AudioClip("etonnement");
        resolve.sliding = new AudioClip("sliding");
        resolve.peur = new AudioClip("peur");
        resolve.climb = new AudioClip("climb");
        resolve.marcher = new AudioClip("marcher");
        resolve.triste = new AudioClip("triste");
        resolve.objectifSound = new AudioClip("objectif");
        resolve.audioPango = voice;
        PangoAnims anims = pango.GetComponent<PangoAnims>();
        anims.coucou = new AudioClip("coucou");
        anims.brasCroises = new AudioClip("brasCroises");
        anims.montreDoigt = new AudioClip("montreDoigt");
        anims.audioPango = voice;
        NopNop nopNop = pango.GetComponent<NopNop>();
        nopNop.audioPango = voice;
        nopNop.nopnopSound = new AudioClip("nopnop");

        // A root object, so the menu music keeps playing whichever of profileMenu, map or level is
        // active.
        GameObject music = Make("Music", null, typeof(AudioSource), typeof(ThemePangoBlocks));
        music.GetComponent<AudioSource>().clip = new AudioClip("menu music");
        music.GetComponent<AudioSource>().Play();
        music.GetComponent<ThemePangoBlocks>().MainMenu = scene.profileMenu;
        music.GetComponent<ThemePangoBlocks>().ButtonsMenu = buttonsMenu;

        CameraFade fade = camera.GetComponent<CameraFade>();
        // Intro picks fadePictures[picture % 3], so any picture index wraps onto these three.
        fade.fadePictures = new[] { new Sprite("fade 0"), new Sprite("fade 1"), new Sprite("fade 2") };
        // ObjActivation and ObjDectivation index this array: 0 is the map and 1 is the level, so
        // the order must stay as it is.
        fade.objects = new[] { scene.map, scene.level };

        // The prefabs and the assets.
        RegisterAssets();
        // Two worlds: W1_L2 starts locked, and only W2_L1 is marked multiDifficulty.
        manager.worldInfos = new[]
        {
            World("World1", "Sheet1", Level("W1_L1", false, false), Level("W1_L2", true, false)),
            World("World2", "Sheet2", Level("W2_L1", false, true)),
        };
        manager.worldPrefab = WorldPrefab();
        manager.levelPrefab = LevelPrefab();
        manager.swipe = swipe.gameObject;
        manager.Button = profileButton;
        manager.ButtonsMenu = buttonsMenu;
        manager.ButtonBack = buttonBack;
        manager.ButtonsStory = buttonsStory;
        manager.pango = enter;
        manager.map = levelMap;
        manager.cadreHistoire = cadreHistoire;
        manager.transitionSwipe = transitionSwipe;
        manager.grid = grid;
        manager.blocRef = BlockPrefab();
        manager.realFloor = floor;
        manager.inventory = inventory;
        swipe.worldManager = manager;
        swipe.transitionSwipe = transitionSwipe;
        transitionSwipe.GetComponent<SwipeNewWorld>().swipe = swipe.gameObject;

        // The buttons, wired as the scene wires them.
        profileButton.GetComponent<Button>().onClick.AddListener(() =>
        {
            // The profile file is written only when absent, so an existing profile keeps its saved
            // data whatever easy says; the map is activated before CreateWorlds runs.
            string path = Application.persistentDataPath + "/Profiles/" + profileName + ".xml";
            if (!File.Exists(path))
                ProfileData.Create(manager.worldInfos, easy).Save(path);
            scene.profileMenu.SetActive(false);
            scene.map.SetActive(true);
            manager.CreateWorlds();
        });
        GoBack goBack = buttonBack.GetComponent<GoBack>();
        // The back button is described by data: DestroyWorlds is named on the manager's object,
        // the map is disabled and the profile menu enabled.
        goBack.goBack = new[] { new GoBack.BackDatas { ob = manager.gameObject, methode = "DestroyWorlds" } };
        goBack.toDisable = new[] { scene.map };
        goBack.toEnable = new[] { scene.profileMenu };
        // The lambda reads enter.currentLevel at click time, so it acts on whichever level is
        // loaded then.
        goBackButton.GetComponent<Button>().onClick.AddListener(() => enter.currentLevel.GoBackToMenu());
        transitionSwipe.GetComponent<Button>().onClick.AddListener(transitionSwipe.GetComponent<SwipeNewWorld>().NextWorld);
        next.GetComponent<Button>().onClick.AddListener(manager.ChangeStory);
        back.GetComponent<Button>().onClick.AddListener(manager.BTNBack);
        replay.GetComponent<Button>().onClick.AddListener(manager.BTNReplay);

        // One frame runs before the first command, so the first command sees the scene after an
        // update.
        Engine.Frame(FrameTime);
        return scene;
    }

    /// <summary>
    /// SetParent with false keeps the new object's local transform, so positions set afterwards are
    /// local to the parent; components are added in the order given.
    /// </summary>
    static GameObject Make(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent, false);
        return Add(go, components);
    }

    /// <summary>
    /// playOnAwake is off, so the clip only sounds when something plays this source.
    /// </summary>
    static AudioSource Sound(string name, Transform parent, string clip)
    {
        AudioSource source = Make(name, parent, typeof(AudioSource)).GetComponent<AudioSource>();
        source.playOnAwake = false;
        source.clip = new AudioClip(clip);
        return source;
    }

    // A prefab stays out of the running scene; only its clones run.
    static GameObject Prefab(string name, params Type[] components) => Add(new GameObject(name) { isPrefab = true }, components);

    /// <summary>
    /// The types arrive as runtime Type values, so the generic AddComponent is closed over each one
    /// by reflection; GetMethod needs exactly one method of that name on GameObject.
    /// </summary>
    static GameObject Add(GameObject go, Type[] components)
    {
        foreach (Type type in components)
            typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(type).Invoke(go, null);
        return go;
    }

    /// <summary>
    /// Icons are named after the level, for example "W1_L1 on" and "W1_L1 off"; every level shares
    /// the "goal" sprite.
    /// </summary>
    static WorldManager.LevelsInfos Level(string name, bool locked, bool multiDifficulty) => new WorldManager.LevelsInfos
    {
        levelName = name,
        defaultLocked = locked,
        multiDifficulty = multiDifficulty,
        iconOn = new Sprite(name + " on"),
        iconOff = new Sprite(name + " off"),
        objectToReach = new Sprite("goal"),
    };

    static WorldManager.WorldInfos World(string name, string sheet, params WorldManager.LevelsInfos[] levels)
    {
        // Each world's story is a prefab holding four Image panels, Panel 0 to Panel 3.
        GameObject story = Prefab("Story " + name);
        for (int i = 0; i < 4; i++)
            Make("Panel " + i, story.transform, typeof(Image));
        return new WorldManager.WorldInfos
        {
            worldName = name,
            story = story,
            imageBase = new Sprite(name + " picture"),
            levelsInfos = levels,
            iconEndOn = new Sprite(name + " end on"),
            iconEndOff = new Sprite(name + " end off"),
            BackGround = Border("BackGround", new Vector3(10, 6, 1), new Vector2(-4.5f, 2.5f), Vector2.zero, Vector2.zero),
            MargingLeft = Border("MargingLeft", new Vector3(3, 6, 1), Vector2.zero, new Vector2(1.5f, 3), new Vector2(-1.5f, 3)),
            MargingRight = Border("MargingRight", new Vector3(3, 6, 1), Vector2.zero, new Vector2(1.5f, 3), new Vector2(-1.5f, 3)),
            ObjectInFloor = new[] { new Sprite("stone"), new Sprite("bone") },
            ObjectOnFloor = new[] { new Sprite("grass"), new Sprite("flower") },
            floor = new Sprite("floor top"),
            floorColor = new Color(0.5f, 0.35f, 0.2f),
            inventoryColor = new Color(0.3f, 0.3f, 0.3f),
            spriteSheetName = sheet,
        };
    }

    /// <summary>
    /// The prefab's sprite has the border's own name, and PrefabPositionReference carries the three
    /// anchor offsets given.
    /// </summary>
    static GameObject Border(string name, Vector3 scale, Vector2 center, Vector2 topRight, Vector2 topLeft)
    {
        GameObject border = Prefab(name, typeof(SpriteRenderer), typeof(PrefabPositionReference));
        border.GetComponent<SpriteRenderer>().sprite = new Sprite(name);
        border.transform.localScale = scale;
        PrefabPositionReference reference = border.GetComponent<PrefabPositionReference>();
        reference.offsetCenter = center;
        reference.topRight = topRight;
        reference.topLeft = topLeft;
        return border;
    }

    static GameObject WorldPrefab()
    {
        // Children in order: Picture, Levels, and End with its Lock.
        GameObject world = Prefab("World");
        Make("Picture", world.transform, typeof(Image), typeof(Button));
        Make("Levels", world.transform);
        GameObject end = Make("End", world.transform, typeof(Image), typeof(Button), typeof(LogoInfo));
        Make("Lock", end.transform, typeof(Image));
        return world;
    }

    static GameObject LevelPrefab()
    {
        GameObject button = Prefab("Level", typeof(Image), typeof(Button), typeof(LevelInfo));
        Make("Lock", button.transform, typeof(Image));
        // The click calls this button's own LevelInfo.EditLevelManager.
        button.GetComponent<Button>().onClick.AddListener(button.GetComponent<LevelInfo>().EditLevelManager);
        return button;
    }

    static GameObject BlockPrefab()
    {
        GameObject block = Prefab("Block", typeof(SpriteRenderer), typeof(PuzzlePieceProperty));
        SetSprites(block.GetComponent<PuzzlePieceProperty>());
        // The template block is inactive and is only referenced through manager.blocRef.
        block.SetActive(false);
        return block;
    }

    static void SetSprites(PuzzlePieceProperty property)
    {
        property.blockSprite = new Sprite("block");
        property.startSprite = new Sprite("start");
        property.endSprite = new Sprite("end");
        property.stairSprite = new Sprite("stair");
    }

    // A piece: blocks of the given types at the given cells (x to the right), its pivot on cell 0.
    static void PiecePrefab(string name, params (int x, PuzzlePieceProperty.BlockType type, int orientation)[] blocks)
    {
        // The prefab is stored under the same Resources path that a LevelData inventory item
        // names.
        GameObject piece = Prefab(name, typeof(PuzzlePiecePropertyMain), typeof(PuzzlePieceDrag), typeof(BoxCollider2D));
        PuzzlePieceDrag drag = piece.GetComponent<PuzzlePieceDrag>();
        drag.press = new AudioClip("press");
        drag.drag = new AudioClip("drag");
        drag.drop = new AudioClip("drop");
        BoxCollider2D box = piece.GetComponent<BoxCollider2D>();
        // The collider is one cell tall and as wide as the block count, centred between the lowest
        // and highest x: Blockx2 (x = -1, 0) gets size 2 and offset -0.5, and Blockx2_Escalier (x
        // = 0, 1) gets offset 0.5.
        box.size = new Vector2(blocks.Length, 1);
        // Min and Max throw on an empty list, so every piece needs at least one block.
        box.offset = new Vector2((blocks.Min(b => b.x) + blocks.Max(b => b.x)) / 2f, 0);
        foreach (var b in blocks)
        {
            GameObject block = Make("Block " + b.x, piece.transform, typeof(SpriteRenderer), typeof(PuzzlePieceProperty));
            block.transform.localPosition = new Vector3(b.x, 0, 0);
            PuzzlePieceProperty property = block.GetComponent<PuzzlePieceProperty>();
            SetSprites(property);
            // Orientation is set before InitType, so InitType sees each block's orientation.
            property.orientation = b.orientation;
            property.InitType(b.type);
        }
        Resources.Add("Prefab/Blocks/" + name, piece);
    }

    static void RegisterAssets()
    {
        var db = new SpriteSheetDB();
        foreach (string sheet in new[] { "Sheet1", "Sheet2" })
            db.spriteSheets.Add(new SpriteSheetDB.SpriteSheet { name = sheet, mySprite = Enumerable.Range(0, 10).Select(i => new Sprite(sheet + " " + i)).ToArray() });
        Resources.Add("SpriteSheetDB", db);
        var block = PuzzlePieceProperty.BlockType.Block;
        PiecePrefab("Blockx1", (0, block, 0));
        // the pivot on the last block: the inventory's slot index counts up to it
        PiecePrefab("Blockx2", (-1, block, 0), (0, block, 0));
        // The stair comes first, at x = 0 with orientation 3, so the pivot is on the stair.
        PiecePrefab("Blockx2_Escalier", (0, PuzzlePieceProperty.BlockType.Stair, 3), (1, block, 0));
    }

    // --- the typed commands ---

    /// <summary>The object at that name or path A/B of names, an active one first.</summary>
    public GameObject Find(string path)
    {
        // Names are matched from the last one upward through the parents, so "End/Lock" finds a
        // Lock whose parent is End; inactive objects count too.
        string[] names = path.Split('/');
        // The sort is stable, so among active or among inactive matches the first found wins; the
        // result is null when nothing matches.
        return UnityEngine.Object.FindObjectsOfType<Transform>(true)
            .Where(t => Matches(t, names, names.Length - 1))
            .OrderByDescending(t => t.gameObject.activeInHierarchy)
            .Select(t => t.gameObject).FirstOrDefault();
    }

    /// <summary>
    /// At i = 0 nothing above the first name is checked, so a path need not start at a root.
    /// </summary>
    static bool Matches(Transform t, string[] names, int i) =>
        t != null && t.name == names[i] && (i == 0 || Matches(t.parent, names, i - 1));

    public void Frames(float seconds)
    {
        // The frame count is the rounded ratio, at least 1: wait 0.1 gives 3 frames, and wait 0
        // still gives 1.
        for (int i = 0; i < Math.Max(1, (int)Math.Round(seconds / FrameTime)); i++)
            Engine.Frame(FrameTime);
    }

    void Pointer(string x, string y)
    {
        // Invariant culture makes "1.5" parse as 1.5 in any locale; the point is given in world
        // units and turned into screen units for Input.mousePosition.
        var world = new Vector3(float.Parse(x, CultureInfo.InvariantCulture), float.Parse(y, CultureInfo.InvariantCulture), 0);
        Input.mousePosition = Camera.main.WorldToScreenPoint(world);
    }

    /// <summary>Runs one typed command; what it prints goes to standard output.</summary>
    public void Run(string line)
    {
        // Blank lines do nothing; name is the rest of the line after the first word, with inner
        // spaces kept, so "show Map/ButtonBack" looks up "Map/ButtonBack".
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return;
        string name = line.Trim().Substring(words[0].Length).Trim();
        switch (words[0])
        {
            case "click":
                GameObject target = Find(name);
                // A click needs an active object with an interactable Button; otherwise it only
                // prints a message, and one frame passes either way.
                Button button = target != null && target.activeInHierarchy ? target.GetComponent<Button>() : null;
                if (button == null || !button.interactable)
                    Console.WriteLine("no active button " + name);
                else
                    button.onClick.Invoke();
                Frames(FrameTime);
                break;
            case "press":
                // Missing coordinates throw here, and Program's loop prints the error.
                Pointer(words[1], words[2]);
                // The pointer moves first, so the press lands at the new point; release keeps the
                // last position.
                Input.SetMouseButton(true);
                Frames(FrameTime);
                break;
            case "move":
                Pointer(words[1], words[2]);
                Frames(FrameTime);
                break;
            case "release":
                Input.SetMouseButton(false);
                Frames(FrameTime);
                break;
            case "key":
                // The name must match a KeyCode member exactly, for example "Escape".
                Input.PressKey(Enum.Parse<KeyCode>(words[1]));
                Frames(FrameTime);
                break;
            case "wait":
                Frames(float.Parse(words[1], CultureInfo.InvariantCulture));
                break;
            case "show":
                GameObject shown = Find(name);
                Console.WriteLine(shown == null ? "no object " + name : Show(shown));
                break;
            default:
                Console.WriteLine("commands: click NAME, press X Y, move X Y, release, key NAME, wait SECONDS, show NAME");
                break;
        }
    }

    /// <summary>
    /// Gives one line: name, active state, world position and z rotation, then whichever of sprite,
    /// interactable, animation state and sound apply, and finally the direct children's names.
    /// </summary>
    public static string Show(GameObject go)
    {
        Transform t = go.transform;
        string text = go.name + ": active " + go.activeInHierarchy + ", position " + t.position + ", rotation " + t.eulerAngles.z;
        if (go.GetComponent<SpriteRenderer>() != null)
            text += ", sprite " + go.GetComponent<SpriteRenderer>().sprite;
        if (go.GetComponent<Image>() != null)
            text += ", sprite " + go.GetComponent<Image>().sprite;
        if (go.GetComponent<Button>() != null)
            text += ", interactable " + go.GetComponent<Button>().interactable;
        if (go.GetComponent<Animator>() != null)
            text += ", animation " + go.GetComponent<Animator>().state;
        if (go.GetComponent<AudioSource>() != null)
            text += ", sound " + go.GetComponent<AudioSource>().clip + (go.GetComponent<AudioSource>().isPlaying ? " playing" : " paused");
        return text + ", children [" + string.Join(", ", t.Cast<Transform>().Select(c => c.name)) + "]";
    }
}
