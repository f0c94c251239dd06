// The host's part for the console example and the tests: registers the build scenes (title and
// two levels), builds each scene's objects in code when it loads, and runs typed commands.
// Sounds and art are blank placeholders: named AudioClips with a length and empty objects.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Host
{
    /// <summary>
    /// Layer numbers used in the masks below. 8 is 256, 9 is 512 and 10 is 1024 as mask bits.
    /// Zombie body parts sit on layer 10, and the player and the zombie capsule sit on 8 and 9, so
    /// each raycast can include or skip them separately.
    /// </summary>
    public const int PlayerLayer = 8, EnemyLayer = 9, BodyPartLayer = 10;
    /// <summary>
    /// Program's read loop checks this before reading each line, so a quit request ends the session
    /// after the current command.
    /// </summary>
    public bool Quit => EngineHost.QuitRequested;

    /// <summary>
    /// Names the three layers and registers the scenes. Each level builder is given the name of the
    /// scene its exit trigger loads, so Level1 leads to Level2 and Level2 leads back to Title.
    /// </summary>
    public Host()
    {
        Application.productName = "Zombie Shooter";
        LayerMask.SetLayerName(PlayerLayer, "Player");
        LayerMask.SetLayerName(EnemyLayer, "Enemy");
        LayerMask.SetLayerName(BodyPartLayer, "BodyPart");
        EngineHost.AddScene("Title", BuildTitle);
        EngineHost.AddScene("Level1", () => BuildLevel("Level2"));
        EngineHost.AddScene("Level2", () => BuildLevel("Title"));
    }

    /// <summary>
    /// Runs one frame right after starting, so the first scene has been built and updated once
    /// before any command is read.
    /// </summary>
    public void Start(int scene = 0)
    {
        EngineHost.Start(scene);
        EngineHost.Step();
    }

    /// <summary>
    /// Blank sound with only a name and a length, 0.5 unless given.
    /// </summary>
    static AudioClip Clip(string name, float length = 0.5f) => new AudioClip(name, length);

    /// <summary>
    /// Parents with worldPositionStays false and then sets localPosition, so position is relative
    /// to the parent, or to the world when parent is null.
    /// </summary>
    static GameObject Make(string name, Transform parent, Vector3 position, params Type[] components)
    {
        var go = new GameObject(name, components);
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        return go;
    }

    /// <summary>
    /// Puts RectTransform ahead of the other components. The drag command reads anchoredPosition
    /// from it.
    /// </summary>
    static GameObject Ui(string name, Transform parent, params Type[] components) =>
        Make(name, parent, Vector3.zero, new[] { typeof(RectTransform) }.Concat(components).ToArray());

    static void Buttons(Transform parent, params string[] names)
    {
        foreach (var name in names)
        {
            var button = Ui(name, parent, typeof(Button), typeof(Image));
            if (name == "Button Load") Ui("Text", button.transform, typeof(Text));
        }
    }

    /// <summary>
    /// uiRoot must sit under the canvas: the loading panel and the quit prompt are made as siblings
    /// of uiRoot, not inside it. On the title, uiRoot holds the buttons. In a level, the buttons go
    /// under the pause root while uiRoot is the HUD, and Resume and Menu Button are added.
    /// </summary>
    static void BuildMenu(Transform uiRoot, Transform buttonsParent, bool inGame)
    {
        var canvas = uiRoot.parent;
        if (inGame) Buttons(buttonsParent, "Button Resume");
        Buttons(buttonsParent, "Button Start", "Button Load", "Button Options", "Button Quit");
        Ui("Level Loading Panel", canvas, typeof(Image));
        var prompt = Ui("Quit Prompt", canvas, typeof(Image)).transform;
        Buttons(prompt, "Yes Button", "No Button");
        if (inGame) Buttons(prompt, "Menu Button");
    }

    // Built before the menu canvas, so Options.Start applies the kept prefs before MainMenu hides the panel.
    static void BuildOptions()
    {
        var options = Ui("Options", null, typeof(Options), typeof(DragWindow), typeof(Image)).transform;
        Ui("Graphics Dropdown", options, typeof(Dropdown));
        Ui("Sound Volume Slider", options, typeof(Slider));
        Ui("Mouse Sensitivity Slider", options, typeof(Slider));
        Buttons(options, "Close Button");
    }

    static void BuildTitle()
    {
        // Every scene gets its own EventSystem, because each builder starts from an empty scene.
        Make("EventSystem", null, Vector3.zero, typeof(EventSystem));
        BuildOptions();
        var canvas = Ui("Main Menu", null, typeof(MainMenu), typeof(AudioSource)).transform;
        var uiRoot = Ui("UI Root", canvas).transform;
        BuildMenu(uiRoot, uiRoot, false);

        // Built after BuildOptions, so the search for an Options component finds one. Passing true
        // includes inactive objects, so the search still works if that window is hidden. First
        // would throw if none existed.
        var player = Make("Audio Player", null, Vector3.zero, typeof(AudioSource), typeof(AudioPlayer)).GetComponent<AudioPlayer>();
        player.Tracks = new[] { Clip("Track A", 30), Clip("Track B", 40), Clip("Track C", 50) };
        player.menu = GameObject.FindObjectsOfType<Options>(true).First().gameObject;

        // Open slides the panel in from 500 units below. Close slides it back there and fades its
        // opacity to zero. The anim command can play either by name.
        var panel = Ui("Panel", null, typeof(Image), typeof(UIAnimation)).GetComponent<UIAnimation>();
        Ui("Panel Text", panel.transform, typeof(Text));
        panel.Clips = new[]
        {
            new UIAnimation.UIAnimationClip { Name = "Open", AnimateFrom = new Vector3(0, -500, 0) },
            new UIAnimation.UIAnimationClip { Name = "Close", AnimateTo = new Vector3(0, -500, 0), OpacityAnimation = UIAnimation.OpacityAnimationType.ToZero },
        };
        var reactivator = Make("Demo Reactivator", null, Vector3.zero, typeof(DemoReactivator));
        Make("Demo Child", reactivator.transform, Vector3.zero);
    }

    /// <summary>
    /// The collider is centred on the object's origin unless a caller moves its center. Callers
    /// raise it by 1 so a 2-high box spans y 0 to 2 above the placed point.
    /// </summary>
    static GameObject Box(string name, Transform parent, Vector3 position, Vector3 size, string tag = "Untagged", bool trigger = false)
    {
        var go = Make(name, parent, position, typeof(BoxCollider));
        var box = go.GetComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = trigger;
        go.tag = tag;
        return go;
    }

    /// <summary>
    /// Made under the inactive Prefabs object, so the template never runs, and only Instantiate
    /// copies act. It is a trigger so the player walks through it. PlayerController.Interact casts
    /// with QueryTriggerInteraction.Collide, so the item can still be aimed at and taken.
    /// </summary>
    static GameObject WeaponItemPrefab(Transform prefabs, string weaponName)
    {
        var item = Box(weaponName + " Item", prefabs, Vector3.zero, new Vector3(0.8f, 2, 0.8f), trigger: true);
        item.GetComponent<BoxCollider>().center = new Vector3(0, 1, 0);
        var weaponItem = item.AddComponent<WeaponItem>();
        weaponItem.weaponName = weaponName;
        weaponItem.hintText = "Take the " + weaponName;
        weaponItem.takeSound = Clip("Take");
        Make("Outline", item.transform, Vector3.zero, typeof(cakeslice.Outline));
        return item;
    }

    /// <summary>
    /// Disabled means not owned and inactive means not drawn, matching how PlayerController reads
    /// weapons. A caller enables the returned component to give the weapon from the start.
    /// </summary>
    static Weapon AddWeapon(Transform camera, string name, WeaponClass weaponClass, int magazine, int reserve, int damage, GameObject item)
    {
        var weapon = Make(name, camera, Vector3.zero, typeof(AudioSource)).AddComponent<Weapon>();
        weapon.gameObject.SetActive(false);
        weapon.enabled = false;
        weapon.weaponClass = weaponClass;
        weapon.magazineSize = magazine;
        weapon.maxTotalAmmo = reserve;
        weapon.damage = damage;
        weapon.itemPrefab = item;
        // Leaves out the player and enemy layers, ~768, so a shot passes the player's own box and
        // the zombie's capsule and can land on the body-part boxes on layer 10.
        weapon.hitMask = ~(1 << PlayerLayer | 1 << EnemyLayer);
        weapon.fireSound = Clip(name + " Fire", 0.1f);
        weapon.reloadSound = Clip(name + " Reload", 1f);
        weapon.emptySound = Clip(name + " Empty", 0.1f);
        return weapon;
    }

    /// <summary>
    /// Each part is a 0.3 cube tagged BodyPart on the body-part layer, with a Rigidbody, and a
    /// Joint only when it can be torn off. Its geometry is an empty child. The hit animation name
    /// is formed from the part name, as in Hit Head.
    /// </summary>
    static Zombie.BodyPart Part(Transform zombie, string name, Vector3 position, float factor, bool dismember, params Zombie.BodyPart[] children)
    {
        var go = Box(name, zombie, position, new Vector3(0.3f, 0.3f, 0.3f), "BodyPart");
        go.layer = BodyPartLayer;
        go.AddComponent<Rigidbody>();
        if (dismember) go.AddComponent<Joint>();
        var geometry = Make(name + " Mesh", go.transform, Vector3.zero);
        return new Zombie.BodyPart { collider = go.GetComponent<Collider>(), geometry = geometry, children = children, damageFactor = factor, dismember = dismember, name = name, hitAnimName = "Hit " + name };
    }

    /// <summary>
    /// The whole zombie is built under the inactive Prefabs object and reaches the scene only
    /// through the spawner's list.
    /// </summary>
    static GameObject ZombiePrefab(Transform prefabs)
    {
        var go = Make("Zombie", prefabs, Vector3.zero, typeof(NavMeshAgent), typeof(Animator), typeof(AudioSource), typeof(CapsuleCollider), typeof(TimedDestructor), typeof(Zombie));
        go.layer = EnemyLayer;
        go.GetComponent<CapsuleCollider>().center = new Vector3(0, 1, 0);
        go.GetComponent<CapsuleCollider>().radius = 0.4f;
        // Kept disabled so nothing counts down yet. Once enabled, TimedDestructor removes the
        // zombie after 5 seconds of game time.
        go.GetComponent<TimedDestructor>().enabled = false;
        go.GetComponent<TimedDestructor>().delay = 5;
        var agent = go.GetComponent<NavMeshAgent>();
        agent.speed = 2;
        agent.stoppingDistance = 1.5f;
        var animator = go.GetComponent<Animator>();
        animator.AddClip("Taking Hit", 0.4f, "Taking Hit");
        animator.AddClip("Attack", 1f, "Attack Hit", "Attack");
        var zombie = go.GetComponent<Zombie>();
        // Default, player and enemy layers, 1 + 256 + 512 = 769. The body-part layer is left out.
        zombie.seeMask = 1 << 0 | 1 << PlayerLayer | 1 << EnemyLayer;
        var t = go.transform;
        var head = Part(t, "Head", new Vector3(0, 1.75f, 0), 2, true);
        var leftArm = Part(t, "Left Arm", new Vector3(-0.4f, 1.3f, 0), 0.5f, true);
        var rightArm = Part(t, "Right Arm", new Vector3(0.4f, 1.3f, 0), 0.5f, true);
        // All six boxes are direct children of the zombie transform. The head-and-arms-under-torso
        // tree exists only in the BodyPart data, so the top-level list holds three entries: the
        // torso with its three children, and the two legs.
        zombie.bodyParts = new[]
        {
            Part(t, "Torso", new Vector3(0, 1.3f, 0), 1, false, head, leftArm, rightArm),
            Part(t, "Left Leg", new Vector3(-0.15f, 0.5f, 0), 0.5f, true),
            Part(t, "Right Leg", new Vector3(0.15f, 0.5f, 0), 0.5f, true),
        };
        zombie.idleSounds = new[] { Clip("Groan", 1) };
        zombie.aggressiveSounds = new[] { Clip("Roar", 1) };
        zombie.hurtSounds = new[] { Clip("Hurt") };
        zombie.deathSounds = new[] { Clip("Death", 1) };
        zombie.attackSounds = new[] { Clip("Bite") };
        zombie.dismemberSounds = new[] { Clip("Rip") };
        return go;
    }

    /// <summary>
    /// The AudioSource and NavMeshObstacle come with the box before Door is added. The handle is an
    /// empty child 0.8 off centre.
    /// </summary>
    static Door AddDoor(string name, Vector3 position, bool locked)
    {
        var go = BoxWith(name, null, position, new Vector3(2, 3, 0.2f), typeof(AudioSource), typeof(NavMeshObstacle));
        go.transform.localRotation = Quaternion.Euler(-90, 0, 0);
        Make("Handle", go.transform, new Vector3(0.8f, 0, 0));
        var door = go.AddComponent<Door>();
        door.openedIsRandom = false;
        door.locked = locked;
        door.openSound = Clip("Door Open");
        door.closeSound = Clip("Door Close");
        door.lockedSound = Clip("Door Locked");
        return door;
    }

    static GameObject BoxWith(string name, Transform parent, Vector3 position, Vector3 size, params Type[] components)
    {
        var go = Box(name, parent, position, size);
        foreach (var c in components) go.AddComponent(c);
        return go;
    }

    /// <summary>
    /// Order matters here: Prefabs is deactivated before its children are made, so every template
    /// stays dormant. The copy made with Instantiate further down comes out active at the scene
    /// root.
    /// </summary>
    static void BuildLevel(string nextLevel)
    {
        Make("EventSystem", null, Vector3.zero, typeof(EventSystem));
        Make("Game Controller", null, Vector3.zero, typeof(GameController));
        var prefabs = Make("Prefabs", null, Vector3.zero).transform;
        prefabs.gameObject.SetActive(false);
        var pistolItem = WeaponItemPrefab(prefabs, "Pistol");
        var rifleItem = WeaponItemPrefab(prefabs, "Rifle");
        var shotgunItem = WeaponItemPrefab(prefabs, "Shotgun");
        var hole = Make("Bullet Hole", prefabs, Vector3.zero);
        var spark = Make("Spark", prefabs, Vector3.zero);
        var blood = Make("Blood", prefabs, Vector3.zero);
        // Template that PlayerController.ReceiveDamage instantiates under the HUD on each hit.
        var indicator = Ui("Damage Indicator", prefabs, typeof(Image), typeof(DamageIndicator));
        var zombiePrefab = ZombiePrefab(prefabs);

        var bank = Make("Data Bank", null, Vector3.zero, typeof(DataBank)).GetComponent<DataBank>();
        bank.bloodSplash = Make("Blood Splash", prefabs, Vector3.zero);
        // Looked up by tag. PlayerController picks footsteps from the ground's tag, so only Ground
        // plays steps. Weapon.Fire picks holes and effects by the hit object's tag, so Ground and
        // Wall get a hole and a spark.
        bank.surfaceTypes = new[]
        {
            new DataBank.SurfaceType { tags = new[] { "Ground" }, bulletHoles = new[] { hole }, bulletEffects = new[] { spark }, footstepSounds = new[] { Clip("Step 1", 0.3f), Clip("Step 2", 0.3f) } },
            new DataBank.SurfaceType { tags = new[] { "Wall" }, bulletHoles = new[] { hole }, bulletEffects = new[] { spark }, footstepSounds = new AudioClip[0] },
            new DataBank.SurfaceType { tags = new[] { "BodyPart" }, bulletHoles = new GameObject[0], bulletEffects = new[] { blood }, footstepSounds = new AudioClip[0] },
        };

        // Top face at y 0, spanning x from -30 to 30 and z from -15 to 45. PlayerController's ray
        // starts 1 above the player and reaches 3 down, so a player standing at y 0 finds it.
        Box("Ground", null, new Vector3(0, -0.5f, 15), new Vector3(60, 1, 60), "Ground");
        // The walls at z 8 cover x from -15 to -1 and from 1 to 15. That leaves a 2-wide gap at x
        // 0, which the 2-wide door fills.
        Box("Wall Left", null, new Vector3(-8, 1.5f, 8), new Vector3(14, 3, 0.4f), "Wall");
        Box("Wall Right", null, new Vector3(8, 1.5f, 8), new Vector3(14, 3, 0.4f), "Wall");
        AddDoor("Door", new Vector3(0, 1.5f, 8), false);
        AddDoor("Locked Door", new Vector3(5, 1.5f, 3), true);
        // Same bounds as the ground box, so the walkable area matches the floor.
        NavMesh.AddArea(new Bounds(new Vector3(0, -0.5f, 15), new Vector3(60, 1, 60)));
        var safe = Make("Safe Zone", null, Vector3.zero, typeof(Renderer));
        safe.tag = "SafeZone";
        safe.transform.localScale = new Vector3(16, 4, 16);

        // Names must match lookups made elsewhere. Weapon finds Crosshair and PlayerController
        // finds Hint Text with GameObject.Find. State lists UI Root and Pause Root by name.
        BuildOptions();
        var canvas = Ui("Menu", null, typeof(MainMenu)).transform;
        var hud = Ui("UI Root", canvas).transform;
        Ui("Crosshair", hud, typeof(Image));
        Ui("Hint Text", hud, typeof(Text));
        var pauseRoot = Ui("Pause Root", canvas).transform;
        BuildMenu(hud, pauseRoot, true);

        // Not at the origin: Zombie's first chase repath compares with a zero vector.
        var player = Box("Player", null, new Vector3(0, 0, 0.1f), new Vector3(0.8f, 2, 0.8f), "Player");
        // Raises the 2-high box so it spans from the feet at the player's position up to y 2.
        player.GetComponent<BoxCollider>().center = new Vector3(0, 1, 0);
        player.layer = PlayerLayer;
        player.AddComponent<AudioSource>();
        player.AddComponent<MouseLook>().lookX = false;
        var camera = Make("Camera", player.transform, new Vector3(0, 1.7f, 0));
        camera.AddComponent<MouseLook>().lookY = false;
        // Only the pistol starts owned, so PlayerController.Start draws it. The rifle and shotgun
        // are First-class weapons gained later. With infinityAmmo, Fire never decrements the
        // magazine, so the shotgun keeps 8 rounds with an empty reserve.
        AddWeapon(camera.transform, "Pistol", WeaponClass.Second, 12, 48, 25, pistolItem).enabled = true;
        AddWeapon(camera.transform, "Rifle", WeaponClass.First, 30, 90, 20, rifleItem);
        AddWeapon(camera.transform, "Shotgun", WeaponClass.First, 8, 0, 40, shotgunItem).infinityAmmo = true;
        var controller = player.AddComponent<PlayerController>();
        controller.cameraTransform = camera.transform;
        controller.damageIndicator = indicator;
        controller.hud = hud;
        // Leaves out the player, enemy and body-part layers, ~1792. The movement and ground rays
        // ignore the player's own box, and zombies count neither as ground nor as walls.
        controller.groundMask = ~(1 << PlayerLayer | 1 << EnemyLayer | 1 << BodyPartLayer);

        Item(BoxWith("Ammo Box", null, new Vector3(-2, 0, 2), new Vector3(0.8f, 2, 0.8f), typeof(AmmoItem)), "Take ammo");
        Item(BoxWith("First Aid Kit", null, new Vector3(2, 0, 2), new Vector3(0.8f, 2, 0.8f), typeof(FirstAidKitItem)), "Take the first aid kit");
        // Renamed because Unity appends (Clone) to copies, and the click, anim and State lookups
        // work by exact name.
        UnityEngine.Object.Instantiate(rifleItem, new Vector3(0, 0, 2), Quaternion.identity).name = "Rifle Item";
        var marker = Make("Random Weapon", null, new Vector3(-4, 0, -3), typeof(RandomWeaponItem)).GetComponent<RandomWeaponItem>();
        marker.weaponClass = WeaponClass.First;
        marker.canBeNull = false;
        marker.firstWeapons = new[] { shotgunItem };

        var spawner = Make("Zombie Spawner", null, new Vector3(0, 0, 20), typeof(ZombieSpawner)).GetComponent<ZombieSpawner>();
        spawner.radius = 6;
        spawner.maxZombies = 5;
        spawner.zombies = new[] { zombiePrefab };

        // Spans z 10.5 to 11.5 behind the wall line at z 8, so it is reached only through the
        // unlocked door.
        var exit = Box("Next Level", null, new Vector3(0, 1, 11), new Vector3(10, 2, 1), "Untagged", true);
        exit.AddComponent<NextLevelTrigger>().nextLevelName = nextLevel;
    }

    /// <summary>
    /// Requires the object to carry a component deriving from Item, as AmmoItem and FirstAidKitItem
    /// must. Otherwise GetComponent returns null here. The trigger and the raised centre match the
    /// weapon items.
    /// </summary>
    static void Item(GameObject go, string hint)
    {
        go.GetComponent<BoxCollider>().isTrigger = true;
        go.GetComponent<BoxCollider>().center = new Vector3(0, 1, 0);
        var item = go.GetComponent<Item>();
        item.hintText = hint;
        item.takeSound = Clip("Take");
    }

    /// <summary>
    /// Resources.FindObjectsOfTypeAll also returns inactive objects, so they are filtered out
    /// unless includeInactive is set. Active matches are sorted first, so a shown object wins over
    /// a hidden one with the same name. The result is null when nothing matches.
    /// </summary>
    static GameObject Find(string name, bool includeInactive = false) =>
        Resources.FindObjectsOfTypeAll<GameObject>().Where(g => g.name == name && (includeInactive || g.activeInHierarchy)).OrderBy(g => g.activeInHierarchy ? 0 : 1).FirstOrDefault();

    /// <summary>
    /// The invariant culture makes 0.5 parse the same on any machine locale. A bad number throws
    /// FormatException, which Execute turns into a message.
    /// </summary>
    static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    /// <summary>
    /// Runs one typed command and returns what to print.
    /// </summary>
    public string Execute(string line)
    {
        // Empty entries are dropped, so repeated spaces do not create blank words, and a blank
        // line prints nothing.
        var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return "";
        string command = words[0].ToLowerInvariant();
        // Joins the words from index from, leaving off fromEnd words at the end, so names may
        // contain spaces. For set Sound Volume Slider 0.8 there are 5 words: Rest(1, 1) takes 3
        // words, giving Sound Volume Slider, and the value is the last word.
        string Rest(int from, int fromEnd = 0) => string.Join(" ", words.Skip(from).Take(words.Length - from - fromEnd));
        try
        {
            switch (command)
            {
                case "frames":
                    // A non-number count throws FormatException, which reaches the catch below.
                    EngineHost.Step(words.Length > 1 ? int.Parse(words[1]) : 1);
                    return "";
                case "click":
                {
                    // Find skips hidden objects, so a button under an inactive panel reports as
                    // not shown. A successful click runs one frame so its effects appear in the
                    // next state.
                    var button = Find(Rest(1))?.GetComponent<Button>();
                    if (button == null) return "No shown button named " + Rest(1);
                    if (!button.interactable) return Rest(1) + " is disabled";
                    button.onClick.Invoke();
                    EngineHost.Step();
                    return "";
                }
                case "set":
                {
                    // With only set and a value, the name comes out empty and the lone word is
                    // parsed as the value.
                    var go = Find(Rest(1, 1));
                    float value = Number(words[^1]);
                    if (go?.GetComponent<Slider>() != null) go.GetComponent<Slider>().value = value;
                    else if (go?.GetComponent<Dropdown>() != null) go.GetComponent<Dropdown>().value = (int)value;
                    else return "No shown slider or dropdown named " + Rest(1, 1);
                    EngineHost.Step();
                    return "";
                }
                case "hold":
                    // Unlike click, set and press, this runs no frame.
                    EngineHost.Hold(Rest(1, 1), Number(words[^1]));
                    return "";
                case "press":
                    EngineHost.Press(Rest(1));
                    EngineHost.Step();
                    return "";
                case "drag":
                {
                    // The name is everything but the last two words, which are X and Y.
                    var go = Find(Rest(1, 2));
                    var data = new PointerEventData(null);
                    var handlers = go == null ? new MonoBehaviour[0] : go.GetComponents<MonoBehaviour>();
                    if (!handlers.OfType<IDragHandler>().Any()) return "No shown draggable named " + Rest(1, 2);
                    // OnBeginDrag receives the data before the target position is set, so it sees
                    // the default position. Every drag handler then gets the target, then every
                    // end handler runs.
                    foreach (var h in handlers.OfType<IBeginDragHandler>()) h.OnBeginDrag(data);
                    data.position = new Vector2(Number(words[^2]), Number(words[^1]));
                    foreach (var h in handlers.OfType<IDragHandler>()) h.OnDrag(data);
                    foreach (var h in handlers.OfType<IEndDragHandler>()) h.OnEndDrag(data);
                    // go is not null here, because a missing object gives an empty handler list
                    // and returns earlier.
                    return Rest(1, 2) + " at " + go.GetComponent<RectTransform>().anchoredPosition;
                }
                case "anim":
                {
                    // Passes true so a hidden panel can still be found and animated open.
                    var animation = Find(Rest(1, 1), true)?.GetComponent<UIAnimation>();
                    if (animation == null) return "No UI animation on " + Rest(1, 1);
                    animation.Animate(words[^1]);
                    return "";
                }
                case "state":
                    return State();
                case "quit":
                    Application.Quit();
                    return "";
            }
            return "Unknown command: " + command;
        }
        catch (FormatException)
        {
            return "Not a number in: " + line;
        }
    }

    /// <summary>
    /// Builds a text report of the active scene: shown panels, the player and each weapon, zombies,
    /// doors and items.
    /// </summary>
    public static string State()
    {
        var scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene();
        var lines = new System.Collections.Generic.List<string> { "Scene " + scene.buildIndex + " " + scene.name + ", time scale " + Time.timeScale };
        // A panel counts as shown only when an active object with that name exists.
        var panels = new[] { "UI Root", "Pause Root", "Level Loading Panel", "Quit Prompt", "Options", "Panel" }.Where(n => Find(n) != null);
        lines.Add("Shown panels: " + string.Join(", ", panels));
        var player = UnityEngine.Object.FindObjectOfType<PlayerController>();
        if (player != null)
        {
            lines.Add("Player at " + player.transform.position + ", health " + player.health + (player.enabled ? "" : " (dead)") + ", crosshair " + (Weapon.showCrosshair ? "shown" : "hidden"));
            foreach (var w in player.GetWeapons())
                lines.Add("  " + w.name + " (" + w.weaponClass + ")" + (w.enabled ? " owned" : "") + (w == player.GetCurrentWeapon() ? " drawn" : "")
                    + ": " + w.currentMagazineSize + "/" + (w.infinityAmmo ? "inf" : w.totalAmmo.ToString()) + (w.IsReloading() ? " reloading" : "") + (w.IsScopeUsed() ? " scoped" : ""));
            var hint = GameObject.Find("Hint Text");
            // Added only when the hint is not empty, that is, while the player's interact ray
            // rests on an item.
            if (hint != null && hint.GetComponent<Text>().text != "") lines.Add("Hint: " + hint.GetComponent<Text>().text);
        }
        foreach (var spawner in UnityEngine.Object.FindObjectsOfType<ZombieSpawner>())
            lines.Add("Zombies: " + spawner.GetZombies().Count + " [" + string.Join(", ", spawner.GetZombies().Select(z => z.transform.position + " health " + z.health + (z.IsAggressive() ? " chasing" : "") + (z.gameObject.activeSelf ? "" : " inactive"))) + "]");
        foreach (var door in UnityEngine.Object.FindObjectsOfType<Door>())
            lines.Add(door.name + ": " + (door.IsOpened() ? "open" : "closed") + (door.locked ? ", locked" : ""));
        foreach (var item in UnityEngine.Object.FindObjectsOfType<Item>())
            lines.Add("Item " + item.name + " at " + item.transform.position);
        return string.Join(Environment.NewLine, lines);
    }
}
