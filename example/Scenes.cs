// The host's part that Unity's editor plays: the prefabs and the Title and InGame scenes, built
// in code with blank placeholder art (named sprites and clips, boxes for colliders, no meshes).
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public partial class Game
{
    /// <summary>
    /// Ground boxes go on layer 8 and enemies on layer 9; BuildInGame turns these into masks, 1
    /// &lt;&lt; 8 = 256 and 1 &lt;&lt; 9 = 512.
    /// </summary>
    const int GroundLayer = 8, EnemyLayer = 9;
    Transform prefabs;
    /// <summary>
    /// Sandbox, stadium and island, in that order: the title makes one button for each, and InGame
    /// instantiates maps[0].
    /// </summary>
    GameObject[] maps;
    /// <summary>
    /// Prefab fields filled by BuildPrefabs and read by the scene builders, so BuildPrefabs must
    /// run before either scene is built.
    /// </summary>
    GameObject block, barrel, hg1, sg1, crawl1, drone1, drone2, striker, slotItem, commandLine;
    GameObject bullet, missile, muzzleFlash, casing1, casing2, damageText, healthBar;
    /// <summary>
    /// Ten drops: the even ones are HG1 and the odd ones are SG1.
    /// </summary>
    GameObject[] gunDrops;
    /// <summary>
    /// The sprites are found by index when gun drops are made (2 is HG1, 3 is SG1) and by name in
    /// Slot, so their order and names must stay in step with the prefab names.
    /// </summary>
    Sprite[] itemImages;
    /// <summary>The buttons on screen: their object and what a click on them calls.</summary>
    readonly List<(GameObject button, Action click)> buttons = new List<(GameObject, Action)>();

    /// <summary>
    /// The position is set after parenting, so it is relative to the parent; with no parent it is
    /// the world position. The defaults are Untagged and layer 0.
    /// </summary>
    static GameObject Make(string name, Transform parent, Vector3 position = default, string tag = "Untagged", int layer = 0)
    {
        var go = new GameObject(name) { tag = tag, layer = layer };
        if (parent != null) go.transform.SetParent(parent);
        go.transform.localPosition = position;
        return go;
    }
    /// <summary>
    /// Every collider here is a box of the given size around center, in the object's local space.
    /// </summary>
    static Collider Box(GameObject go, Vector3 size, Vector3 center = default)
    {
        var box = go.AddComponent<Collider>();
        box.size = size;
        box.center = center;
        return box;
    }
    static AudioClip Clip(string name) => new AudioClip { name = name };
    /// <summary>
    /// sends names the event the clip sends when it starts; null sends nothing.
    /// </summary>
    static AnimationClip Anim(string name, float length, string sends) => new AnimationClip { name = name, length = length, Event = sends };

    void BuildPrefabs()
    {
        // Prefab assets: kept out of the scenes under an inactive holder, so they never wake.
        var holder = Make("Prefabs", null);
        holder.SetActive(false);
        // The holder is kept across scene loads, so Title and InGame can both be built from the
        // same prefabs after any load.
        UnityEngine.Object.DontDestroyOnLoad(holder);
        prefabs = holder.transform;
        itemImages = new[] { "Block", "Barrel", "HG1", "SG1", "Crawl1", "Drone1", "Drone2", "Striker" }
            .Select(n => new Sprite { name = n }).ToArray();

        // The side lengths of each map's ground: 200, 60 and 40 units.
        maps = new[] { Map("Sandbox", 200), Map("stadium", 60), Map("island", 40) };

        block = Make("Block", prefabs);
        // The block's Obj child sits half a unit down with its box raised half a unit, so the unit
        // box is centred on the block's origin.
        var obj = Make("Obj", block.transform, new Vector3(0, -0.5f, 0), "Obj");
        Box(obj, Vector3.one, new Vector3(0, 0.5f, 0));
        var objScript = obj.AddComponent<ObjScript>();
        objScript.maxHealth = 30;
        objScript.Defence = 2;

        barrel = Barrel();
        hg1 = Gun("HG1", 12, 0.2f, 10, false);
        sg1 = Gun("SG1", 5, 0.8f, 6, true);
        // An even i gives HG1 with sprite 2 and an odd i gives SG1 with sprite 3: five drops of
        // each.
        gunDrops = Enumerable.Range(0, 10).Select(i => GunDrop(i % 2 == 0 ? hg1 : sg1, itemImages[2 + i % 2])).ToArray();

        // Crawl1 has 40 health and a 1.5 by 1 by 1.5 box with gravity, and fires from a point 1.2
        // units along its negative x.
        crawl1 = Enemy<Crawl1>("Crawl1", 40, new Vector3(1.5f, 1, 1.5f), true);
        crawl1.AddComponent<Animator>();
        crawl1.GetComponent<Crawl1>().bulletPoint = Make("BulletPoint", crawl1.transform, new Vector3(-1.2f, 0, 0)).transform;
        // Drones fly without gravity: Drone1 has 30 health and Drone2 has 40.
        drone1 = Drone<Drone1>("Drone1", 30);
        drone2 = Drone<Drone2>("Drone2", 40);
        striker = Striker();

        // The template that Slot copies into each filled slot.
        slotItem = Make("Item", prefabs);
        slotItem.AddComponent<Image>();
        slotItem.AddComponent<InventoryItem>();

        commandLine = Make("CommandLine", prefabs);
        // The field must stay child 0 of the line, because Program reaches its InputField through
        // GetChild(0). It gets a RectTransform because EditCommandLine keeps the field as one, and
        // Show reads its width from sizeDelta.
        var field = new GameObject("InputField", typeof(RectTransform));
        field.transform.SetParent(commandLine.transform);
        field.AddComponent<InputField>();
        commandLine.AddComponent<EditCommandLine>().InputField = (RectTransform)field.transform;

        bullet = Make("Bullet", prefabs);
        // BulletScript's Awake records this Speed as the value it restores when a pooled bullet is
        // put away; the missile's is 50.
        bullet.AddComponent<BulletScript>().Speed = 100;
        missile = Make("Missile", prefabs);
        missile.AddComponent<BulletScript>().Speed = 50;
        // The muzzle flash lasts 0.1 seconds and the casings 1 second.
        muzzleFlash = Effect("MuzzleFlash", 0.1f);
        casing1 = Effect("Casing1", 1);
        casing2 = Effect("Casing2", 1);

        damageText = Make("DamageText", prefabs);
        // The TextMeshPro sits on the same object as the DamageText that holds it.
        damageText.AddComponent<DamageText>().Text = damageText.AddComponent<TextMeshPro>();
        healthBar = Make("HealthBar", prefabs);
        // The health bar's fill image is on a child named Fill.
        healthBar.AddComponent<HpBar>().HealthBar = Make("Fill", healthBar.transform).AddComponent<Image>();
    }

    GameObject Map(string name, float size)
    {
        var map = Make(name, prefabs);
        var spawns = Make("SpawnPoints", map.transform);
        // Four spawn points lie a quarter of the side from the centre on each axis: for Sandbox,
        // 200 / 4 = 50, so the points are at (±50, 0, ±50).
        foreach (var (x, z) in new[] { (1, 1), (-1, 1), (1, -1), (-1, -1) })
            Make("SpawnPoint", spawns.transform, new Vector3(x * size / 4, 0, z * size / 4));
        // The ground is size by 1 by size with its centre half a unit down, so its top surface is
        // at y = 0; it is on the ground layer.
        Box(Make("Ground", map.transform, new Vector3(0, -0.5f, 0), layer: GroundLayer), new Vector3(size, 1, size));
        return map;
    }

    GameObject Effect(string name, float duration)
    {
        var go = Make(name, prefabs);
        // The effect's duration and its particle system live on the same object.
        var effect = go.AddComponent<ParticleEffect>();
        effect.Duration = duration;
        effect.Particle = go.AddComponent<ParticleSystem>();
        return go;
    }

    GameObject Barrel()
    {
        // The barrel root holds the damageable body, an explosion and three debris pieces, all as
        // its children.
        var root = Make("ExplosiveBarrel", prefabs);
        var body = Make("Barrel", root.transform, new Vector3(0, -0.5f, 0), "Obj");
        var explosion = Make("Explosion", root.transform);
        explosion.AddComponent<ParticleSystem>();
        var debris = Make("DestroyedBarrel", root.transform);
        // Both clips are shared by every debris piece.
        var clips = new[] { Clip("Debris 1"), Clip("Debris 2") };
        foreach (var x in new[] { -0.5f, 0, 0.5f })
        {
            var piece = Make("Debris", debris.transform, new Vector3(x, 0, 0));
            Box(piece, new Vector3(0.3f, 0.3f, 0.3f));
            // The light lid in the middle is thrown high and lands hard; the heavy staves beside it
            // land softly.
            piece.AddComponent<Rigidbody>().mass = x == 0 ? 1 : 20;
            var script = piece.AddComponent<DebrisScript>();
            script.debrisSounds = clips;
            script.audioSource = piece.AddComponent<AudioSource>();
        }
        // The body sits half a unit below the root, and its 1.2-unit box rises from the body's
        // origin, 0.6 either side of its centre.
        Box(body, new Vector3(0.8f, 1.2f, 0.8f), new Vector3(0, 0.6f, 0));
        var obj = body.AddComponent<ObjScript>();
        obj.maxHealth = 20;
        obj.ExplodeOnDestroy = true;
        // The same rigid body is handed to ObjScript.
        obj.rigid = body.AddComponent<Rigidbody>();
        var script2 = body.AddComponent<ExplosiveBarrelScript>();
        // ExplosiveBarrelScript gets the explosion and debris transforms from this same root.
        script2.explosion = explosion.transform;
        script2.destroyedBarrel = debris.transform;
        return root;
    }

    GameObject Gun(string name, int maxAmmo, float fireDelay, int damage, bool pumpAction)
    {
        var go = Make(name, prefabs);
        // The gun's animator controller: Reload sends StartReload, Aim sends the scope on and off, a
        // pump-action gun loads one shell a clip until the magazine is full.
        var reload = Anim("Reload", pumpAction ? 0.5f : 1.2f, "StartReload");
        // The default controller's clips are Reload and ReloadAmmo; a pump-action gun replaces
        // them below.
        var controller = new RuntimeAnimatorController { animationClips = new[] { reload, Anim("ReloadAmmo", 1.6f, null) } };
        // Reload and Shell both go on to Shell, and each plays only while the Ammo integer is
        // below MaxAmmo. For SG1 with Ammo last set to 3, Reload sends StartReload, and after 0.5
        // seconds Shell sends PumpactionReload, repeating every 0.5 seconds until Ammo is set to
        // 5; the next Shell is then refused and playing stops. A full magazine refuses even
        // Reload, and an Ammo that was never set counts as 0.
        if (pumpAction)
        {
            var shell = Anim("Shell", 0.5f, "PumpactionReload");
            shell.next = reload.next = shell;
            shell.onlyIf = reload.onlyIf = "Ammo";
            shell.below = reload.below = maxAmmo;
            controller.animationClips = new[] { reload, shell };
        }
        // Reload is a trigger. Aim is a bool: turning true plays Aim and turning false plays
        // AimOut, each on its own layer, so aiming does not cut off a running reload.
        controller.plays["Reload"] = reload;
        controller.plays["Aim"] = Anim("Aim", 0.2f, "SetCrossHairTrue");
        controller.plays["!Aim"] = Anim("AimOut", 0.2f, "SetCrossHairFalse");
        go.AddComponent<Animator>().runtimeAnimatorController = controller;
        go.AddComponent<AudioSource>();
        var gun = go.AddComponent<Gun>();
        gun.MaxAmmo = maxAmmo;
        gun.FireDelay = fireDelay;
        gun.Damage = damage;
        gun.Recoil = 2;
        // One flag sets shotgun, pump action and big casing together.
        gun.isSG = gun.isPumpAction = gun.useBigCasing = pumpAction;
        // Fire holds one clip named after the gun, such as HG1 shot.
        gun.Fire = new[] { Clip(name + " shot") };
        gun.BulletPoint = Make("BulletPoint", go.transform, new Vector3(0, 0.1f, 0.6f)).transform;
        gun.BulletCasingPoint = Make("CasingPoint", go.transform, new Vector3(0.1f, 0.1f, 0.2f)).transform;
        return go;
    }

    GameObject GunDrop(GameObject gun, Sprite image)
    {
        // The drop is tagged GunDrop with a flat 0.8 by 0.4 by 0.8 box; GunPrf is the gun prefab,
        // and image is the sprite the drop carries.
        var go = Make("Drop " + gun.name, prefabs, default, "GunDrop");
        Box(go, new Vector3(0.8f, 0.4f, 0.8f));
        var drop = go.AddComponent<GunDrop>();
        drop.GunPrf = gun;
        drop.image = image;
        return go;
    }

    /// <summary>Child 0 is the body at the feet, where the waves and placing put the enemy.</summary>
    GameObject Enemy<T>(string name, int health, Vector3 size, bool gravity) where T : EnemyBase
    {
        // Enemies are tagged Obj and put on the enemy layer. The Body child sits half the box
        // height down, at the box's bottom, because the box is centred on the root: for Crawl1,
        // which is 1 tall, it sits at y = -0.5.
        var go = Make(name, prefabs, default, "Obj", EnemyLayer);
        Make("Body", go.transform, new Vector3(0, -size.y / 2, 0));
        go.AddComponent<T>();
        go.AddComponent<AudioSource>();
        // The same rigid body is given to ObjScript; gravity is off for drones.
        var body = go.AddComponent<Rigidbody>();
        body.useGravity = gravity;
        Box(go, size);
        var obj = go.AddComponent<ObjScript>();
        obj.maxHealth = health;
        // Every enemy starts with Defence 1, and Striker raises its own to 3.
        obj.Defence = 1;
        obj.rigid = body;
        return go;
    }

    GameObject Drone<T>(string name, int health) where T : EnemyBase
    {
        var go = Enemy<T>(name, health, new Vector3(1, 0.5f, 1), false);
        // Turret, Mount and Gun are nested in that order, and the bullet point sits 1 unit along
        // the Gun's x axis.
        var gun = Make("Gun", Make("Mount", Make("Turret", go.transform).transform).transform);
        go.GetComponent<T>().bulletPoint = Make("BulletPoint", gun.transform, new Vector3(1, 0, 0)).transform;
        return go;
    }

    GameObject Striker()
    {
        // Striker has 300 health and a 2 by 3 by 2 box with gravity, and is shown on the boss bar.
        var go = Enemy<Striker>("Striker1", 300, new Vector3(2, 3, 2), true);
        var script = go.GetComponent<Striker>();
        go.GetComponent<ObjScript>().useBossHpBar = true;
        go.GetComponent<ObjScript>().Defence = 3;
        Make("Model", go.transform).AddComponent<Animator>();
        script.LaserBeam = Clip("Laser beam");
        // The emitters lean forward so that each sweep runs from the boss's feet out past 30 units;
        // the head sits before the body, so the beams never cross the boss's own box.
        var head = Make("Head", go.transform, new Vector3(0, 2, 1.2f));
        head.transform.localRotation = Quaternion.Euler(-55, 0, 0);
        // Three lasers sit at x = -0.8, 0 and 0.8 on the head, each with an inactive Hit particle
        // child, and three missile points sit at x = -1.2, 0 and 1.2, 2.5 units up.
        foreach (var x in new[] { -0.8f, 0, 0.8f })
        {
            var laser = Make("Laser", head.transform, new Vector3(x, 0, 0));
            Make("Hit", laser.transform).AddComponent<ParticleSystem>().gameObject.SetActive(false);
            script.laser.Add(laser.AddComponent<LineRenderer>());
            script.MissilePos.Add(Make("MissilePoint", go.transform, new Vector3(x * 1.5f, 2.5f, 0)).transform);
        }
        // Striker's bullet point is the head itself.
        script.bulletPoint = head.transform;
        return go;
    }

    GameObject Button(string name, Transform parent, Action click)
    {
        // A button is an object with an Image; registering it ties its name to its action for
        // Click and Show.
        var go = Make(name, parent);
        go.AddComponent<Image>();
        buttons.Add((go, click));
        return go;
    }

    void BuildTitle()
    {
        var title = Make("TitleManager", null).AddComponent<TitleManager>();
        var canvas = Make("Canvas", null).transform;
        // The foreach variable is fresh on each pass, so each map button loads its own map.
        foreach (var map in maps) Button(map.name, canvas, () => title.LoadMap(map));
        Button("Quit", canvas, title.QuitGame);
    }

    void BuildInGame()
    {
        // The player starts at y = 1 with a 2-tall controller box, so its feet, where GroundCheck
        // sits one unit down, are at the ground's top, y = 0.
        var player = Make("Player", null, new Vector3(0, 1, 0), "Player");
        var move = player.AddComponent<PlayerMove>();
        move.controller = player.AddComponent<CharacterController>();
        move.controller.size = new Vector3(0.6f, 2, 0.6f);
        move.GroundCheck = Make("GroundCheck", player.transform, new Vector3(0, -1, 0)).transform;
        move.GroundMask = 1 << GroundLayer;
        move.EnemyMask = 1 << EnemyLayer;
        // The camera is 0.8 units above the player's centre; the weapon camera is its child and is
        // off at the start.
        var camera = Make("Camera", player.transform, new Vector3(0, 0.8f, 0));
        move.MainCam = camera.AddComponent<Camera>();
        var look = camera.AddComponent<CameraControll>();
        look.PlayerBody = player.transform;
        move.WeaponCam = Make("WeaponCamera", camera.transform);
        move.WeaponCam.AddComponent<Camera>();
        move.WeaponCam.SetActive(false);

        var om = Make("ObjManager", null).AddComponent<ObjManager>();
        // The pool's prefab links; the tuple assignments below fill in the rest.
        om.commandLinePrf = commandLine;
        (om.Crawl1Prf, om.Drone1Prf, om.Drone2Prf, om.Striker1Prf) = (crawl1, drone1, drone2, striker);
        (om.Casing1Prf, om.Casing2Prf, om.BulletPrf, om.BulletFireEffectPrf, om.MissilePrf) = (casing1, casing2, bullet, muzzleFlash, missile);
        (om.DamageTextPrf, om.HealthBarPrf, om.HG1Prf) = (damageText, healthBar, hg1);

        var gm = Make("GameManager", null).AddComponent<GameManager>();
        var canvas = Make("Canvas", null).transform;
        gm.Player = move;
        gm.camcontroll = look;
        gm.PlayerMaxHealth = 100;
        gm.SlotItem = slotItem;
        gm.ItemImage = itemImages;
        gm.GunDrops = gunDrops;
        // BuildInGame gives GameManager a copy of maps[0], the Sandbox map.
        gm.Map = UnityEngine.Object.Instantiate(maps[0]);
        gm.HpText = Make("HpText", canvas).AddComponent<TextMeshProUGUI>();
        // The starting text is in step with PlayerMaxHealth of 100.
        gm.HpText.text = "100 / 100";
        gm.HpImage = Make("HpBar", canvas).AddComponent<Image>();
        // The ammo text and the boss bar each sit inside a hidden panel; Show tests the parent
        // panel, not the text.
        gm.AmmoText = Make("AmmoText", Panel("AmmoPanel", canvas)).AddComponent<TextMeshProUGUI>();
        gm.BossHpImage = Make("BossHp", Panel("BossBar", canvas)).AddComponent<Image>();
        gm.CrossHair = Make("CrossHair", canvas).transform;
        // Dot is child 0 and the hidden Scope is child 1; Show reads child 1 to tell scope from
        // dot.
        Make("Dot", gm.CrossHair);
        Make("Scope", gm.CrossHair).SetActive(false);
        gm.Notifier = Panel("Notifier", canvas);
        gm.Notifier.gameObject.AddComponent<Animator>();
        // The notice text is the Notifier's child 0, which Show reads.
        Make("Notice", gm.Notifier).AddComponent<TextMeshProUGUI>();

        gm.ObjScriptEdit = Panel("ScriptEditor", canvas);
        // Scroll and then Content, each as child 0, form the path Program uses for editor lines;
        // the buttons are added after them, so Scroll stays child 0.
        Make("Content", Make("Scroll", gm.ObjScriptEdit).transform);
        Button("Add line", gm.ObjScriptEdit, gm.AddNewEmptyLine);
        Button("Done", gm.ObjScriptEdit, gm.EndScriptEditing);
        gm.PausePannel = Panel("PausePanel", canvas);
        // Both the pause panel and the death panel have a button named Title; Click takes the one
        // that is active.
        Button("Resume", gm.PausePannel, () => gm.SetPause(false));
        Button("Title", gm.PausePannel, gm.GoTitle);
        gm.DeathPanel = Panel("DeathPanel", canvas).gameObject;
        Button("Title", gm.DeathPanel.transform, gm.GoTitle);

        // Child 0 of the slots' grandparent is the background that a drag lands on.
        var bag = Make("Bag", canvas).transform;
        // InventoryBG is made before Hotbar and Inventory, so it is that child 0.
        Make("InventoryBG", bag).AddComponent<InventorySlot>().isInventoryBG = true;
        gm.Hotbar = Make("Hotbar", bag).transform;
        gm.Inventory = Make("Inventory", bag).transform;
        // Five hotbar slots: Block, ExplosiveBarrel, empty, HG1, empty.
        for (int i = 0; i < 5; i++) Slot(gm.Hotbar, i < 4 ? new[] { block, barrel, null, hg1 }[i] : null);
        var inBag = new[] { crawl1, drone1, drone2, striker, sg1 };
        // Ten inventory slots: Crawl1, Drone1, Drone2, Striker1 and SG1, then five empty ones.
        for (int i = 0; i < 10; i++) Slot(gm.Inventory, i < inBag.Length ? inBag[i] : null);
        // The inventory panel starts hidden once its slots are built.
        gm.Inventory.gameObject.SetActive(false);
    }

    static Transform Panel(string name, Transform canvas)
    {
        var panel = Make(name, canvas);
        // Every panel starts inactive.
        panel.SetActive(false);
        return panel.transform;
    }

    void Slot(Transform bar, GameObject item)
    {
        var slot = Make("Slot", bar);
        // Every slot is a half-transparent black image with an InventorySlot; for an empty slot
        // the method stops here.
        slot.AddComponent<Image>().color = new Color(0, 0, 0, 0.5f);
        slot.AddComponent<InventorySlot>();
        if (item == null) return;
        var newItem = UnityEngine.Object.Instantiate(slotItem);
        newItem.transform.SetParent(slot.transform);
        // The sprite is the first one whose name appears in the item's name: ExplosiveBarrel takes
        // Barrel and Striker1 takes Striker. An item that matches none throws.
        newItem.GetComponent<Image>().sprite = itemImages.First(s => item.name.Contains(s.name));
        var inventoryItem = newItem.GetComponent<InventoryItem>();
        inventoryItem.curObj = item;
        // Guns are marked by their Gun component, which HG1 and SG1 have here.
        inventoryItem.isGun = item.GetComponent<Gun>() != null;
    }
}
