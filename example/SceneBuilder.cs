/*
 * Build makes the scene in a fixed order: the manager object, the map with its tile, bomb, enemy
 * and item templates, the player and controls, the cameras, the world-space bomb UI, then each
 * screen under one canvas. Last it wires Main, LoadScreen, MenuFlow and the post-process filter to
 * what was made. Templates are put together by Template and small helpers for movement, sound and
 * animation, then registered with EngineLoop.MakePrefab. Buttons get their listeners when made,
 * bound to components built earlier, so a step can only use objects created before it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Builds in code the scene Unity would load: the game objects, prefab templates for every pool,
/// cameras and the UI screens, every field wired and every button wired to its public method.
/// Art is blank. Everything is made before the first frame, so Awake runs on wired objects.
/// </summary>
public class SceneBuilder
{
    /// <summary>
    /// Each of these is set by Build or one of its steps, and is null until Build has run.
    /// </summary>
    public Main Main;
    public MenuFlow MenuFlow;
    public LoadScreen LoadScreen;
    public MapGeneration Map;
    public Environments Environments;
    public MapList MapList;
    public HeatMap HeatMap;
    public MapController MapController;
    public GameObject PlayerObject;
    public Player Player;
    public Moveable PlayerMoveable;
    public PlayerControl PlayerControl;
    public PlayerInputHistory InputHistory;
    public ControlLogic ControlLogic;
    public Gestures Gestures;
    public BombDropUI BombDropUI;
    public BestScoreBanner BestScoreBanner;
    /// <summary>
    /// Only MainCamera starts enabled; the other five are made disabled and given to the screens
    /// and tracks that use them.
    /// </summary>
    public Camera MainCamera, OverviewCamera, CharacterCamera, BombCamera, GiftCamera, SnapshotCamera;
    public PerspectiveCameraTrack CameraTrack;
    public OrthographicCameraTrack OverviewTrack;
    public CameraShake CameraShake;
    public PostProcessFilter PostProcess;
    public BasicScreenUI StartScreen;
    public TapToStartAnimation TapToStart;
    public CharacterSelectionUI CharacterSelection;
    public Shop CharacterShop;
    public BombSelectionUI BombSelection;
    public Shop BombShop;
    public SettingsScreenUI Settings;
    public AudioToggle AudioToggle;
    public LanguageScreenUI LanguageScreen;
    public CreditsScreenUI Credits;
    public InGameUI InGameUI;
    public ContinueScreen ContinueScreen;
    public ContinueResumeScreenUI ContinueResume;
    public GameOverUI GameOver;
    public GameOverTaskBar GameOverTaskBar;
    public UploadImage UploadImage;
    public CoinGiftUI Gift;
    public ThreeDeeUIScreen ThreeDee;

    /// <summary>
    /// Both wall kinds together, part of each enemy's and the player's collision mask.
    /// </summary>
    static readonly Collision Walls = Collision.PermanentWall | Collision.DestructableWall;
    /// <summary>
    /// The mask each bomb template collides with; no other template uses it.
    /// </summary>
    static readonly Collision AllButPathfinding = (Collision)0x7FFFFFF7;
    /// <summary>
    /// One blank half-second clip, shared by every AudioSource that AddAudio makes.
    /// </summary>
    static readonly AudioClip Clip = new AudioClip { name = "blank", length = 0.5f };

    /// <summary>
    /// Steps run in dependency order: bombs read the explosion templates, kickers read the black
    /// bomb, BuildWorldUI needs PlayerObject, and the screens need MenuFlow and the cameras.
    /// References between managers are set only at the end, once every target exists.
    /// </summary>
    public void Build()
    {
        // Managers first: Main's Start shows the start screen and hides every other screen.
        GameObject main = Go("Main");
        Main = main.AddComponent<Main>();
        MenuFlow = main.AddComponent<MenuFlow>();
        LoadScreen = main.AddComponent<LoadScreen>();
        PostProcess = main.AddComponent<PostProcessFilter>();
        main.AddComponent<ScreenShot>();
        main.AddComponent<FPSDisplay>();
        // WarningIndicator gets an object of its own instead of sharing Main's.
        Go("WarningIndicator").AddComponent<WarningIndicator>();

        BuildMap();
        BuildPlayer();
        BuildCameras();
        BuildWorldUI();
        // Both canvases are sized once to the Screen size at build time; Go's rect flag gives them
        // the RectTransform the cast below relies on.
        Transform canvas = Go("Canvas", null, true).transform;
        canvas.gameObject.AddComponent<Canvas>();
        ((RectTransform)canvas).sizeDelta = new Vector2(UnityEngine.Screen.width, UnityEngine.Screen.height);
        BuildStartScreen(canvas);
        BuildCharacterSelection(canvas);
        BuildBombSelection(canvas);
        BuildSettings(canvas);
        BuildInGame(canvas);
        BuildContinue(canvas);
        BuildGameOver(canvas);
        BuildGift(canvas);

        // The managers receive the same map, camera and screen objects the builders above made, so
        // a screen reached through MenuFlow is the one whose buttons were wired earlier.
        Main.mapGeneration = Map;
        Main.heatMap = HeatMap;
        Main.player = PlayerObject;
        Main.controlLogic = ControlLogic;
        Main.gestures = Gestures;
        Main.mapController = MapController;
        Main.orthographicCamera = OverviewTrack;
        Main.perspectiveCamera = CameraTrack;
        Main.cameraShake = CameraShake;
        // Keyboard is the starting scheme; Host switches to touch for taps, holds and swipes and
        // back for keys.
        Main.controlScheme = Main.ControlScheme.KEYBOARD;
        LoadScreen.mapGeneration = Map;
        MenuFlow.startScreen = StartScreen;
        MenuFlow.characterSelectionScreen = CharacterSelection;
        MenuFlow.bombSelectionScreen = BombSelection;
        MenuFlow.settingsScreen = Settings;
        MenuFlow.languageScreen = LanguageScreen;
        MenuFlow.creditsScreen = Credits;
        MenuFlow.giftScreen = Gift;
        MenuFlow.inGameScreen = InGameUI;
        MenuFlow.continueScreen = ContinueScreen;
        MenuFlow.continueResumeScreen = ContinueResume;
        MenuFlow.gameOverScreen = GameOver;
        MenuFlow.gameOverTaskBar = GameOverTaskBar;
        MenuFlow.mainCamera = MainCamera;
        MenuFlow.postProcess = PostProcess;
        PostProcess.SetCameras(MainCamera, null);
    }

    // ---------------------------------------------------------------- map and prefab templates

    void BuildMap()
    {
        // MapGeneration, MapList and MapController share one object, and the map list and
        // controller point at that MapGeneration; the heat map has its own object.
        GameObject mapObject = Go("MapGeneration");
        Map = mapObject.AddComponent<MapGeneration>();
        MapList = mapObject.AddComponent<MapList>();
        Map.mapList = MapList;
        HeatMap = Go("HeatMap").AddComponent<HeatMap>();
        MapController = mapObject.AddComponent<MapController>();
        MapController.map = Map;

        // Playable pace: the first rows fall every 4 s, reaching one a second only far up the map.
        Map.fallTime = 2f;
        Map.easyFallRateSpeed = 4f;
        Map.hardFallRateSpeed = 1f;
        Map.fallRateSpeed = 0.005f;
        Map.EasyDifficultyThreshold = 15;
        Map.MediumDifficultyThreshold = 60;
        Map.HardDifficultyThreshold = 120;
        Map.minRowsInFrontOfPlayer = 15;
        Map.maxRowsBehindPlayer = 10;
        Map.coinDropOdds = 0.2f;

        // Two worlds, each with its own floor and permanent-wall templates; the map starts with
        // the first world's, while light, destructible and coin walls are shared.
        Environments = Go("Environments").AddComponent<Environments>();
        Environments.environments = new List<WorldEnvironement>
        {
            new WorldEnvironement { worldName = "Jungle", FloorPrefab = TilePrefab("JungleFloor", TileType.FLOOR), PermanentWallPrefab = TilePrefab("JungleWall", TileType.PERMANENT_WALL) },
            new WorldEnvironement { worldName = "City", FloorPrefab = TilePrefab("CityFloor", TileType.FLOOR), PermanentWallPrefab = TilePrefab("CityWall", TileType.PERMANENT_WALL) },
        };
        Map.environments = Environments;
        Map.FloorPrefab = Environments.environments[0].FloorPrefab;
        Map.PermanentWallPrefab = Environments.environments[0].PermanentWallPrefab;
        Map.PermanentWallLightPrefab = TilePrefab("LightWall", TileType.PERMANENT_WALL_LIGHT);
        Map.DestructableWallPrefab = TilePrefab("DestructableWall", TileType.DESTRUCTABLE_WALL);
        Map.CoinWallPrefab = TilePrefab("CoinWall", TileType.COIN_WALL);

        // The explosion templates come before any bomb, because BombPrefab copies Map's two
        // explosion fields into each bomb.
        Map.TileExplosionSquarePrefab = ExplosionCubePrefab();
        Map.TileExplosionParticlePrefab = Prefab(Template("ExplosionParticles", typeof(Poolable), typeof(ParticleSystem)));

        // Four coloured bombs plus a spike bomb, built through BombPrefab's spike branch and typed
        // BLACK.
        Map.BlackBombPrefab = BombPrefab("BlackBomb", Bomb.BombType.BLACK);
        Map.RedBombPrefab = BombPrefab("RedBomb", Bomb.BombType.RED);
        Map.OrangeBombPrefab = BombPrefab("OrangeBomb", Bomb.BombType.ORANGE);
        Map.YellowBombPrefab = BombPrefab("YellowBomb", Bomb.BombType.YELLOW);
        Map.BombInstaExplodePrefab = BombPrefab("SpikeBomb", Bomb.BombType.BLACK, true);

        // Kickers come after the bombs, since KickerPrefab gives each kicker Map.BlackBombPrefab.
        Map.KickerBlackPrefab = KickerPrefab("KickerBlack", Kicker.KickerType.BLACK);
        Map.KickerRedPrefab = KickerPrefab("KickerRed", Kicker.KickerType.RED);
        Map.KickerOrangePrefab = KickerPrefab("KickerOrange", Kicker.KickerType.ORANGE);
        Map.KickerYellowPrefab = KickerPrefab("KickerYellow", Kicker.KickerType.YELLOW);
        Map.BlockerPrefab = BlockerPrefab();
        Map.ZombiePrefab = ZombiePrefab();
        Map.TurretPrefab = TurretPrefab();

        // Both coin templates carry Coin; the red one differs only by a value of 2, set after it
        // is registered, while the plain coin keeps Coin's own value.
        Map.CoinPrefab = ItemPrefab<Coin>("Coin");
        Map.RedCoinPrefab = ItemPrefab<Coin>("RedCoin");
        Map.RedCoinPrefab.GetComponent<Coin>().value = 2;
        Map.ShieldPrefab = ItemPrefab<ShieldPowerUp>("Shield");
        Map.SpeedBoostPrefab = ItemPrefab<SpeedPowerUp>("SpeedBoost");
        Map.SuperSizePrefab = ItemPrefab<SuperSizePowerUp>("SuperSize");

        // The UFO template has no Moveable, unlike the bomb, enemy and item templates.
        GameObject ufo = Template("UFO", typeof(UFO), typeof(MeshRenderer));
        Map.UFOPrefab = Prefab(ufo);
    }

    /// <summary>
    /// Registers a finished template and hands back the same object, so the map and components
    /// store the template itself as their prefab.
    /// </summary>
    GameObject Prefab(GameObject template)
    {
        EngineLoop.MakePrefab(template);
        return template;
    }

    /// <summary>
    /// A bare GameObject with the given components added in order; it becomes a prefab only when
    /// passed to Prefab.
    /// </summary>
    static GameObject Template(string name, params System.Type[] components)
    {
        GameObject go = new GameObject(name);
        foreach (System.Type t in components)
            go.AddComponent(t);
        return go;
    }

    /// <summary>
    /// Each tile template has a renderer, a Tile of the given type and a TileFall; that type is
    /// what Host.TileChar turns into '#', '+', '$' or '.'.
    /// </summary>
    GameObject TilePrefab(string name, TileType type)
    {
        GameObject go = Template(name, typeof(MeshRenderer));
        Tile tile = go.AddComponent<Tile>();
        tile.type = type;
        go.AddComponent<TileFall>();
        return Prefab(go);
    }

    /// <summary>
    /// The explosion square fades over FADE_TIME 0.5 with its own yellow Standard material.
    /// </summary>
    GameObject ExplosionCubePrefab()
    {
        GameObject go = Template("ExplosionCube", typeof(MeshRenderer));
        ExplosionFade fade = go.AddComponent<ExplosionFade>();
        fade.FADE_TIME = 0.5f;
        fade.material = new Material(Shader.Find("Standard"));
        fade.material.SetColor("_Color", Color.yellow);
        return Prefab(go);
    }

    /// <summary>
    /// Shared by bombs, items, enemies, turrets and the player: each Moveable stops on collision
    /// and comes with an EntityFall, which BombPrefab then fetches with GetComponent instead of
    /// adding one.
    /// </summary>
    static Moveable AddMoveable(GameObject go, Moveable.MoveableType kind, Collision type, Collision collidesWith, float speed)
    {
        Moveable m = go.AddComponent<Moveable>();
        m.moveableType = kind;
        m.collideType = type;
        m.collidesWith = collidesWith;
        m.moveSpeed = speed;
        m.stopOnCollision = true;
        go.AddComponent<EntityFall>();
        return m;
    }

    /// <summary>
    /// Every sound source plays the shared blank clip and does not play on awake.
    /// </summary>
    static AudioSource AddAudio(GameObject go)
    {
        AudioSource a = go.AddComponent<AudioSource>();
        a.clip = Clip;
        a.playOnAwake = false;
        return a;
    }

    static Animator AddAnimator(GameObject go, AnimatorController controller)
    {
        Animator a = go.AddComponent<Animator>();
        a.controller = controller;
        return a;
    }

    /// <summary>
    /// Every bomb moves at 6, collides with the AllButPathfinding mask, has fuseTime 2,
    /// explosionDistance 3 and damageAmount 100, and keeps its look on a child named Model, which
    /// BombRoll gets as its render. A spike bomb gets SpikeBomb and explodes on touch; the others
    /// are kickable.
    /// </summary>
    GameObject BombPrefab(string name, Bomb.BombType type, bool spike = false)
    {
        GameObject go = Template(name);
        Moveable m = AddMoveable(go, Moveable.MoveableType.Bomb, Collision.Bomb, AllButPathfinding, 6f);
        GameObject model = new GameObject("Model");
        model.transform.SetParent(go.transform, false);
        Bomb bomb = spike ? go.AddComponent<SpikeBomb>() : go.AddComponent<Bomb>();
        bomb.bombType = type;
        bomb.bombBehaviour = spike ? Bomb.BombBehaviour.EXPLODE_ON_TOUCH : Bomb.BombBehaviour.KICKABLE;
        bomb.fuseTime = 2f;
        bomb.explosionDistance = 3;
        bomb.damageAmount = 100;
        bomb.moveable = m;
        bomb.entityFall = go.GetComponent<EntityFall>();
        bomb.audioSource = AddAudio(go);
        bomb.bombModel = model;
        bomb.TileExplosionParticlePrefab = Map.TileExplosionParticlePrefab;
        bomb.TileExplosionSquarePrefab = Map.TileExplosionSquarePrefab;
        // Spike bombs get no MeshRenderer or BombAnimation, so their bombAnimation field stays
        // unset.
        if (!spike)
        {
            // The fuse blinks on the second material.
            MeshRenderer r = go.AddComponent<MeshRenderer>();
            r.sharedMaterials = new Material[] { new Material(Shader.Find("Standard")), new Material(Shader.Find("Standard")) };
            BombAnimation anim = go.AddComponent<BombAnimation>();
            anim.bomb = bomb;
            anim.audioSource = bomb.audioSource;
            bomb.bombAnimation = anim;
        }
        // BombDamageable and BombRoll are added to both kinds.
        go.AddComponent<BombDamageable>();
        BombRoll roll = go.AddComponent<BombRoll>();
        roll.moveable = m;
        roll.render = model;
        return Prefab(go);
    }

    /// <summary>
    /// Items get a Moveable of type Item with zero speed and both collision masks empty; T has to
    /// be a Poolable.
    /// </summary>
    GameObject ItemPrefab<T>(string name) where T : Poolable
    {
        GameObject go = Template(name);
        AddMoveable(go, Moveable.MoveableType.Item, 0, 0, 0f);
        go.AddComponent<T>();
        return Prefab(go);
    }

    /// <summary>Idle, Run (bool Running), Die (trigger, 0.5 s, held so the script sees it end).</summary>
    static AnimatorController EnemyController()
    {
        AnimatorController ac = new AnimatorController();
        ac.AddState("Idle", 1f, true);
        ac.AddState("Run", 1f);
        ac.AddState("Die", 0.5f);
        ac.AddTriggerTransition(null, "Die", "Die");
        // The Running bool alone switches between Idle and Run, both ways.
        ac.AddBoolTransition("Idle", "Running", true, "Run");
        ac.AddBoolTransition("Run", "Running", false, "Idle");
        return ac;
    }

    /// <summary>Kicker: drop a bomb ("bomb"), jump off it ("bombjumpoff", on Navigating), kick ("kick").</summary>
    static AnimatorController KickerController()
    {
        // Kickers start from the common enemy graph and add three short states for dropping,
        // jumping off and kicking a bomb.
        AnimatorController ac = EnemyController();
        ac.AddState("bomb", 0.5f);
        ac.AddState("bombjumpoff", 0.4f);
        ac.AddState("kick", 0.3f);
        // Dropping and kicking start from the living states only: Die is the end.
        foreach (string from in new[] { "Idle", "Run", "bomb", "bombjumpoff", "kick" })
        {
            ac.AddTriggerTransition(from, "DropBomb", "bomb");
            ac.AddTriggerTransition(from, "KickBomb", "kick");
        }
        // After a drop the graph stays in "bomb" until Navigating is true; "bombjumpoff" and
        // "kick" then have exit transitions back to Idle.
        ac.AddBoolTransition("bomb", "Navigating", true, "bombjumpoff");
        ac.AddExitTransition("bombjumpoff", "Idle");
        ac.AddExitTransition("kick", "Idle");
        return ac;
    }

    /// <summary>
    /// Common body of the kicker, blocker and zombie: a renderer, a Moveable that collides with
    /// walls, the player, bombs, turrets and other enemies, an Animator on the given graph and a
    /// WanderBehaviour. The out parameters hand these back so each enemy wires its own script to
    /// them.
    /// </summary>
    GameObject EnemyBase(string name, out Moveable m, out Animator animator, out WanderBehaviour wander, AnimatorController controller, float speed)
    {
        GameObject go = Template(name, typeof(MeshRenderer));
        m = AddMoveable(go, Moveable.MoveableType.Entity, Collision.Enemy, Walls | Collision.Player | Collision.Bomb | Collision.Turret | Collision.Enemy, speed);
        animator = AddAnimator(go, controller);
        wander = go.AddComponent<WanderBehaviour>();
        return go;
    }

    GameObject KickerPrefab(string name, Kicker.KickerType type)
    {
        Moveable m; Animator animator; WanderBehaviour wander;
        GameObject go = EnemyBase(name, out m, out animator, out wander, KickerController(), 1.5f);
        MoveableAnimation ma = go.AddComponent<MoveableAnimation>();
        ma.movement = m;
        ma.animator = animator;
        Kicker k = go.AddComponent<Kicker>();
        k.kickerType = type;
        // Yellow kickers (the first met) only chase; the others also drop bombs and kick them.
        k.kicker = type != Kicker.KickerType.YELLOW;
        k.animator = animator;
        k.moveableAnimation = ma;
        k.wanderBehaviour = wander;
        // Every kicker, whatever its colour, drops the black bomb template, with the same
        // kickRange 10, kickCooldownTime 5 and jumpTime 0.5.
        k.kickRange = 10;
        k.kickCooldownTime = 5f;
        k.jumpTime = 0.5f;
        k.BombPrefab = Map.BlackBombPrefab;
        k.dropBombAudioSource = AddAudio(go);
        k.deathAudioSource = AddAudio(go);
        // A kicker's KickAbility gets a null kick audio source, where the player's gets one of its
        // own.
        AddKickAbility(go, animator, m, null);
        go.AddComponent<ChaserDamageable>().chaser = k;
        return Prefab(go);
    }

    /// <summary>KickAbility is internal to the game: its fields are set as a scene file would set them.</summary>
    static void AddKickAbility(GameObject go, Animator animator, Moveable moveable, AudioSource audio)
    {
        // The type is looked up by name in Moveable's assembly, and GetField with no binding flags
        // finds only public fields, so animator, moveable and kickBombAudioSource must be public
        // there.
        System.Type type = typeof(Moveable).Assembly.GetType("KickAbility");
        Component kick = go.AddComponent(type);
        type.GetField("animator").SetValue(kick, animator);
        type.GetField("moveable").SetValue(kick, moveable);
        type.GetField("kickBombAudioSource").SetValue(kick, audio);
    }

    /// <summary>
    /// Blockers share the kicker's speed of 1.5 and MoveableAnimation wiring but use the plain
    /// enemy graph, with a pushBackTime of 0.5.
    /// </summary>
    GameObject BlockerPrefab()
    {
        Moveable m; Animator animator; WanderBehaviour wander;
        GameObject go = EnemyBase("Blocker", out m, out animator, out wander, EnemyController(), 1.5f);
        MoveableAnimation ma = go.AddComponent<MoveableAnimation>();
        ma.movement = m;
        ma.animator = animator;
        Blocker b = go.AddComponent<Blocker>();
        b.animator = animator;
        b.moveableAnimation = ma;
        b.wanderBehaviour = wander;
        b.pushBackTime = 0.5f;
        b.deathAudioSource = AddAudio(go);
        go.AddComponent<BlockerDamageable>().blocker = b;
        return Prefab(go);
    }

    /// <summary>
    /// Zombies move at 1 and, unlike kickers and blockers, get no MoveableAnimation.
    /// </summary>
    GameObject ZombiePrefab()
    {
        Moveable m; Animator animator; WanderBehaviour wander;
        GameObject go = EnemyBase("Zombie", out m, out animator, out wander, EnemyController(), 1f);
        Zombie z = go.AddComponent<Zombie>();
        z.animator = animator;
        z.wanderBehaviour = wander;
        z.deathAudioSource = AddAudio(go);
        go.AddComponent<ZombieDamageable>().zombie = z;
        return Prefab(go);
    }

    /// <summary>
    /// Turrets skip EnemyBase: their Moveable has zero speed and empty masks, their graph holds
    /// only Idle and Die, and they get fireInterval 4, sightRange 8 and separate fire and death
    /// sounds.
    /// </summary>
    GameObject TurretPrefab()
    {
        GameObject go = Template("Turret", typeof(MeshRenderer));
        AddMoveable(go, Moveable.MoveableType.Entity, Collision.Turret, 0, 0f);
        AnimatorController ac = new AnimatorController();
        ac.AddState("Idle", 1f, true);
        ac.AddState("Die", 0.5f);
        ac.AddTriggerTransition(null, "Die", "Die");
        Turret t = go.AddComponent<Turret>();
        t.animator = AddAnimator(go, ac);
        t.fireAudioSource = AddAudio(go);
        t.deathAudioSource = AddAudio(go);
        t.fireInterval = 4f;
        t.sightRange = 8;
        go.AddComponent<TurretDamageable>().turret = t;
        return Prefab(go);
    }

    // ---------------------------------------------------------------- player, controls, cameras

    void BuildPlayer()
    {
        // The player moves at 2.5, against 1.5 for kickers and blockers and 1 for zombies, and
        // collides with walls, bombs, turrets and enemies.
        PlayerObject = Go("Player");
        PlayerObject.AddComponent<MeshRenderer>();
        PlayerMoveable = AddMoveable(PlayerObject, Moveable.MoveableType.Entity, Collision.Player,
            Walls | Collision.Bomb | Collision.Turret | Collision.Enemy, 2.5f);
        // Unlike the enemy graph, the player's Die has an exit transition back to Idle, and
        // KickBomb reaches kick from a null source instead of a list of states.
        AnimatorController ac = new AnimatorController();
        ac.AddState("Idle", 1f, true);
        ac.AddState("Run", 1f);
        ac.AddState("kick", 0.3f);
        ac.AddState("Die", 1f);
        ac.AddTriggerTransition(null, "Die", "Die");
        ac.AddTriggerTransition(null, "KickBomb", "kick");
        ac.AddExitTransition("kick", "Idle");
        ac.AddExitTransition("Die", "Idle");
        ac.AddBoolTransition("Idle", "Running", true, "Run");
        ac.AddBoolTransition("Run", "Running", false, "Idle");
        Animator animator = AddAnimator(PlayerObject, ac);
        Player = PlayerObject.AddComponent<Player>();
        Player.animator = animator;
        PlayerControl = PlayerObject.AddComponent<PlayerControl>();
        // The player has two sound sources: one for KickAbility's kick and one on the Moveable for
        // movement.
        AddKickAbility(PlayerObject, animator, PlayerMoveable, AddAudio(PlayerObject));
        PlayerMoveable.moveAudioSource = AddAudio(PlayerObject);
        MoveableAnimation ma = PlayerObject.AddComponent<MoveableAnimation>();
        ma.movement = PlayerMoveable;
        ma.animator = animator;
        PlayerObject.AddComponent<PlayerDamageable>().player = Player;

        // The Controls object holds ControlLogic, pointed at the player's Moveable and
        // PlayerControl, and Gestures, which is given that ControlLogic.
        GameObject controls = Go("Controls");
        ControlLogic = controls.AddComponent<ControlLogic>();
        ControlLogic.playerMoveable = PlayerMoveable;
        ControlLogic.playerControl = PlayerControl;
        Gestures = controls.AddComponent<Gestures>();
        Gestures.controlLogic = ControlLogic;
    }

    static Camera MakeCamera(string name, bool enabled)
    {
        Camera cam = Go(name).AddComponent<Camera>();
        cam.enabled = enabled;
        return cam;
    }

    void BuildCameras()
    {
        // The track moves the rig; the shake moves the camera inside it, so shakes never add up.
        GameObject rig = Go("Camera Rig");
        // The rig starts at (7, 12, -4), and the main camera sits at its origin because SetParent
        // with false keeps local values. The track uses offset (0, 12, -6), panLerp 3 and zoom
        // heights 12 to 14; the shake has maxShakeAmount 0.3.
        rig.transform.position = new Vector3(7f, 12f, -4f);
        MainCamera = MakeCamera("Main Camera", true);
        MainCamera.transform.SetParent(rig.transform, false);
        CameraTrack = rig.AddComponent<PerspectiveCameraTrack>();
        CameraTrack.cameraPositionOffset = new Vector3(0f, 12f, -6f);
        CameraTrack.panLerp = 3f;
        CameraTrack.zoomInHeight = 12f;
        CameraTrack.zoomOutHeight = 14f;
        CameraTrack.zoomSpeed = 1f;
        CameraShake = MainCamera.gameObject.AddComponent<CameraShake>();
        CameraShake.camTransform = MainCamera.transform;
        CameraShake.maxShakeAmount = 0.3f;
        CameraShake.rumbleAudio = AddAudio(MainCamera.gameObject);
        MainCamera.gameObject.AddComponent<BWEffect>();

        // The overview camera has orthographicSize 8, zoom heights 8 to 10 and an offset 20
        // straight up.
        OverviewCamera = MakeCamera("Overview Camera", false);
        OverviewCamera.orthographicSize = 8f;
        OverviewTrack = OverviewCamera.gameObject.AddComponent<OrthographicCameraTrack>();
        OverviewTrack.cameraPositionOffset = new Vector3(0f, 20f, 0f);
        OverviewTrack.zoomInHeight = 8f;
        OverviewTrack.zoomOutHeight = 10f;

        // These four are given to character selection, bomb selection, the gift screen and the
        // game-over snapshot.
        CharacterCamera = MakeCamera("Character Camera", false);
        BombCamera = MakeCamera("Bomb Camera", false);
        GiftCamera = MakeCamera("Gift Camera", false);
        SnapshotCamera = MakeCamera("Snapshot Camera", false);

        // The best-score banner has a quad child and a fireworks particle child, fadeTime 0.5 and
        // its own jingle source.
        GameObject banner = Go("BestScoreBanner");
        banner.AddComponent<MeshRenderer>();
        BestScoreBanner = banner.AddComponent<BestScoreBanner>();
        GameObject quad = Go("BannerQuad", banner.transform);
        quad.AddComponent<MeshRenderer>();
        BestScoreBanner.quad = quad.AddComponent<CustomQuad>();
        BestScoreBanner.fadeTime = 0.5f;
        BestScoreBanner.fireworks = Go("Fireworks", banner.transform).AddComponent<ParticleSystem>();
        BestScoreBanner.jingleAudio = AddAudio(banner);
    }

    void BuildWorldUI()
    {
        // The world-space canvas holds the bomb-drop indicator tied to PlayerObject with offset
        // (0, 60); under BombCharge sit a circle image and a bomb icon whose flash lasts 0.3.
        GameObject world = Go("WorldCanvas", null, true);
        world.AddComponent<Canvas>();
        ((RectTransform)world.transform).sizeDelta = new Vector2(UnityEngine.Screen.width, UnityEngine.Screen.height);
        world.AddComponent<WorldUI>();
        GameObject drop = Go("BombDropUI", world.transform, true);
        BombDropUI = drop.AddComponent<BombDropUI>();
        BombDropUI.player = PlayerObject;
        BombDropUI.uiOffset = new Vector2(0f, 60f);
        BombDropUI.durationOfIconFlash = 0.3f;
        BombDropUI.uiElement = Go("BombCharge", drop.transform, true);
        BombDropUI.circle = Go("Circle", BombDropUI.uiElement.transform, true).AddComponent<Image>();
        BombDropUI.iconFlash = Go("BombIcon", BombDropUI.uiElement.transform, true).AddComponent<Image>();
    }

    // ---------------------------------------------------------------- UI helpers

    static GameObject Go(string name, Transform parent = null, bool rect = false)
    {
        // UI objects need a RectTransform from the start, so rect passes it to the constructor;
        // SetParent with false keeps the new object's local position.
        GameObject go = rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>An open/close panel (a screen's visible part).</summary>
    static EMOpenCloseMotion Panel(string name, Transform parent)
    {
        // Callers use the returned component's transform as the parent for the screen's contents.
        return Go(name, parent, true).AddComponent<EMOpenCloseMotion>();
    }

    static Text MakeText(string name, Transform parent, string text = "")
    {
        Text t = Go(name, parent, true).AddComponent<Text>();
        t.text = text;
        return t;
    }

    /// <summary>A fixed caption in the current language.</summary>
    static TextMesh Caption(string name, Transform parent, string key)
    {
        GameObject go = Go(name, parent, true);
        TextMesh mesh = go.AddComponent<TextMesh>();
        // LocalizedTextMesh on the same object holds the language key; while the TextMesh has no
        // text, Host.VisibleTexts skips it.
        go.AddComponent<LocalizedTextMesh>().keyValue = key;
        return mesh;
    }

    /// <summary>
    /// Host's click command matches the GameObject name given here, so it names the command's
    /// target. A language key adds a caption child named name plus "Label".
    /// </summary>
    Button MakeButton(string name, Transform parent, UnityAction onClick, string key = null)
    {
        GameObject go = Go(name, parent, true);
        go.AddComponent<Image>();
        Button b = go.AddComponent<Button>();
        if (onClick != null)
            b.onClick.AddListener(onClick);
        if (key != null)
            Caption(name + "Label", go.transform, key);
        return b;
    }

    /// <summary>
    /// The finger has an off image and a touched image; the touched image and the whole finger
    /// start inactive.
    /// </summary>
    static Finger MakeFinger(string name, Transform parent)
    {
        GameObject go = Go(name, parent, true);
        Finger f = go.AddComponent<Finger>();
        f.fingerOff = Go("FingerOff", go.transform, true);
        f.fingerOff.AddComponent<Image>();
        f.fingerTouched = Go("FingerTouched", go.transform, true);
        f.fingerTouched.AddComponent<Image>();
        f.fingerTouched.SetActive(false);
        go.SetActive(false);
        return f;
    }

    // ---------------------------------------------------------------- screens and their buttons

    void BuildStartScreen(Transform canvas)
    {
        GameObject root = Go("StartScreen", canvas, true);
        StartScreen = root.AddComponent<BasicScreenUI>();
        StartScreen.panel = Panel("StartPanel", root.transform);
        Transform p = StartScreen.panel.transform;
        Caption("TapToStart", p, "TAP_TO_START");
        // Play opens character selection, not the game itself; Bombs, Settings and Gift open their
        // own screens through MenuFlow.
        MakeButton("Play", p, MenuFlow.ShowCharacterSelectionScreen, "PLAY");
        MakeButton("Bombs", p, MenuFlow.ShowBombSelectionScreen, "BOMBS");
        MakeButton("Settings", p, MenuFlow.ShowSettingsScreen, "SETTINGS");
        MakeButton("Gift", p, MenuFlow.ShowGiftScreen, "GIFT");
        // The tap-to-start animation sits on the screen root and drives its finger inside the
        // panel, with duration 0.5 and pauseDuration 0.3.
        TapToStart = root.AddComponent<TapToStartAnimation>();
        TapToStart.finger = MakeFinger("TapFinger", p);
        TapToStart.duration = 0.5f;
        TapToStart.pauseDuration = 0.3f;
    }

    void BuildCharacterSelection(Transform canvas)
    {
        GameObject root = Go("CharacterSelection", canvas, true);
        CharacterSelection = root.AddComponent<CharacterSelectionUI>();
        // Character selection and its Shop share one root, and Previous and Next call that Shop.
        CharacterShop = root.AddComponent<Shop>();
        CharacterShop.category = "characters";
        EMOpenCloseMotion panel = Panel("CharacterPanel", root.transform);
        Transform p = panel.transform;
        CharacterSelection.panel = panel;
        CharacterSelection.mainCamera = MainCamera;
        CharacterSelection.characterCamera = CharacterCamera;
        CharacterSelection.characterSelector = CharacterShop;
        CharacterSelection.postProcess = PostProcess;
        CharacterSelection.nameAvailableTextColour = Color.white;
        CharacterSelection.nameUnavailableTextColour = Color.gray;
        // The background renderer hangs under the character camera, not the canvas.
        GameObject background = Go("CharacterBackground", CharacterCamera.transform);
        CharacterSelection.camRenderer = background.AddComponent<MeshRenderer>();
        CharacterSelection.tickerAudio = AddAudio(root);
        Caption("SelectCharacter", p, "SELECT_CHARACTER");
        CharacterSelection.characterName = MakeText("CharacterName", p);
        CharacterSelection.specialText = MakeText("CharacterSpecial", p);
        MakeButton("Previous", p, CharacterShop.Previous);
        MakeButton("Next", p, CharacterShop.Next);
        // Play and Buy are stored as GameObjects; the price text sits inside Buy, and Locked is a
        // plain object with a caption, not a button.
        CharacterSelection.btnCharacterPlay = MakeButton("CharacterPlay", p, CharacterSelection.SelectCharacterToPlay, "PLAY").gameObject;
        CharacterSelection.btnCharacterPrice = MakeButton("CharacterBuy", p, CharacterSelection.BuyCharacter, "BUY").gameObject;
        CharacterSelection.characterPrice = MakeText("CharacterPrice", CharacterSelection.btnCharacterPrice.transform);
        CharacterSelection.btnCharacterLocked = Go("CharacterLocked", p, true);
        Caption("CharacterLockedLabel", CharacterSelection.btnCharacterLocked.transform, "LOCKED");
        MakeButton("CharacterBack", p, MenuFlow.ShowStartScreen, "BACK");
    }

    void BuildBombSelection(Transform canvas)
    {
        // Bomb selection mirrors character selection with a Shop of category "bombs", but its
        // price is a plain object holding a text, not a buy button.
        GameObject root = Go("BombSelection", canvas, true);
        BombSelection = root.AddComponent<BombSelectionUI>();
        BombShop = root.AddComponent<Shop>();
        BombShop.category = "bombs";
        EMOpenCloseMotion panel = Panel("BombPanel", root.transform);
        Transform p = panel.transform;
        BombSelection.panel = panel;
        BombSelection.bombCamera = BombCamera;
        BombSelection.mainCamera = MainCamera;
        BombSelection.bombSelection = BombShop;
        BombSelection.postProcess = PostProcess;
        Caption("SelectBomb", p, "SELECT_BOMB");
        BombSelection.bombName = MakeText("BombName", p);
        BombSelection.bombUnlockTime = MakeText("BombUnlockTime", p);
        MakeButton("BombPrevious", p, BombShop.Previous);
        MakeButton("BombNext", p, BombShop.Next);
        BombSelection.btnBombPlay = MakeButton("BombPlay", p, BombSelection.SelectBombToPlay, "PLAY").gameObject;
        BombSelection.btnBombPrice = Go("BombPrice", p, true);
        BombSelection.bombPrice = MakeText("BombPriceText", BombSelection.btnBombPrice.transform);
        MakeButton("BombBack", p, MenuFlow.ShowStartScreen, "BACK");
    }

    void BuildSettings(Transform canvas)
    {
        GameObject root = Go("SettingsScreen", canvas, true);
        Settings = root.AddComponent<SettingsScreenUI>();
        Settings.panel = Panel("SettingsPanel", root.transform);
        Transform p = Settings.panel.transform;
        Caption("SettingsTitle", p, "SETTINGS");
        AudioToggle = root.AddComponent<AudioToggle>();
        // Audio calls ToggleAudio on the AudioToggle that lives on the settings root.
        Button audio = MakeButton("Audio", p, AudioToggle.ToggleAudio, "AUDIO");
        // The on and off icons; each label shows only while its icon is enabled.
        AudioToggle.On = Go("AudioOn", audio.transform, true).AddComponent<Image>();
        AudioToggle.On.gameObject.AddComponent<TextMesh>().text = "on";
        AudioToggle.Off = Go("AudioOff", audio.transform, true).AddComponent<Image>();
        AudioToggle.Off.gameObject.AddComponent<TextMesh>().text = "off";
        // Language and Credits open through MenuFlow, while Back here and both sub-screens' back
        // buttons call Settings.Back.
        MakeButton("Language", p, MenuFlow.ShowLanguageScreen, "LANGUAGE");
        MakeButton("Credits", p, MenuFlow.ShowCreditsScreen, "CREDITS");
        MakeButton("Back", p, Settings.Back, "BACK");

        root = Go("LanguageScreen", canvas, true);
        LanguageScreen = root.AddComponent<LanguageScreenUI>();
        // The language screen keeps a reference to the settings screen. Its buttons are named in
        // English without captions; Portuguese calls SetPortugese and Malay calls SetMalaysian.
        LanguageScreen.settingsScreen = Settings;
        LanguageScreen.panel = Panel("LanguagePanel", root.transform);
        p = LanguageScreen.panel.transform;
        Caption("LanguageTitle", p, "LANGUAGE");
        LanguageScreenUI l = LanguageScreen;
        MakeButton("English", p, l.SetEnglish);
        MakeButton("French", p, l.SetFrench);
        MakeButton("Dutch", p, l.SetDutch);
        MakeButton("Italian", p, l.SetItalian);
        MakeButton("Spanish", p, l.SetSpanish);
        MakeButton("Portuguese", p, l.SetPortugese);
        MakeButton("Japanese", p, l.SetJapanese);
        MakeButton("Korean", p, l.SetKorean);
        MakeButton("Chinese", p, l.SetChinese);
        MakeButton("Russian", p, l.SetRussian);
        MakeButton("Arabic", p, l.SetArabic);
        MakeButton("Thai", p, l.SetThai);
        MakeButton("Indonesian", p, l.SetIndonesian);
        MakeButton("Malay", p, l.SetMalaysian);
        MakeButton("LanguageBack", p, Settings.Back, "BACK");

        root = Go("CreditsScreen", canvas, true);
        // Credits holds only a title, a fixed text and a back button.
        Credits = root.AddComponent<CreditsScreenUI>();
        Credits.panel = Panel("CreditsPanel", root.transform);
        p = Credits.panel.transform;
        Caption("CreditsTitle", p, "CREDITS");
        MakeText("CreditsText", p, "A grid arcade game, ported to .NET");
        MakeButton("CreditsBack", p, Settings.Back, "BACK");
    }

    void BuildInGame(Transform canvas)
    {
        GameObject root = Go("InGame", canvas, true);
        InGameUI = root.AddComponent<InGameUI>();
        InGameUI.panel = Panel("InGamePanel", root.transform);
        Transform p = InGameUI.panel.transform;
        // Distance is a legacy Text, while best distance and coins are TextMeshProUGUI with scale
        // animations.
        InGameUI.txtDistance = MakeText("Distance", p);
        GameObject best = Go("BestDistance", p, true);
        InGameUI.txtBestDistance = best.AddComponent<TextMeshProUGUI>();
        InGameUI.bestDistanceScale = best.AddComponent<BestScoreScale>();
        InGameUI.bestDistanceScale.animateScale = best.AddComponent<TextMeshAnimateScale>();
        GameObject coins = Go("Coins", p, true);
        InGameUI.txtCoins = coins.AddComponent<TextMeshProUGUI>();
        InGameUI.uiScalePop = coins.AddComponent<TextMeshAnimateScale>();

        // First-run tutorial: hints over the game screen.
        GameObject tutorials = Go("Tutorials", p, true);
        // PlayerInputHistory owns three tutorials: a finger moving (0, 200) over 0.6 with 0.3
        // pauses, a stop finger, and a kick tip with tipTime 5.
        InputHistory = tutorials.AddComponent<PlayerInputHistory>();
        InputHistory.tutorialText = MakeText("TutorialText", tutorials.transform);
        InputHistory.moveTutorial = tutorials.AddComponent<MoveAnimationTutorial>();
        InputHistory.moveTutorial.Finger = MakeFinger("MoveFinger", tutorials.transform);
        InputHistory.moveTutorial.duration = 0.6f;
        InputHistory.moveTutorial.pauseAtStartDuration = 0.3f;
        InputHistory.moveTutorial.pauseAtEndDuration = 0.3f;
        InputHistory.moveTutorial.moveBy = new Vector2(0f, 200f);
        InputHistory.stopTutorial = tutorials.AddComponent<StopAnimationTutorial>();
        InputHistory.stopTutorial.finger = MakeFinger("StopFinger", tutorials.transform);
        InputHistory.stopTutorial.duration = 0.5f;
        InputHistory.stopTutorial.pauseDuration = 0.3f;
        InputHistory.kickTipTutorial = tutorials.AddComponent<KickTipTutorial>();
        InputHistory.kickTipTutorial.tipTime = 5f;
    }

    void BuildContinue(Transform canvas)
    {
        GameObject root = Go("ContinueScreen", canvas, true);
        // The continue screen has no panel: title, countdown and two buttons sit on its root.
        // AdContinue calls PlayAd, and SpendCoins calls SpendCoins under a fixed "15" label.
        ContinueScreen = root.AddComponent<ContinueScreen>();
        Caption("ContinueTitle", root.transform, "CONTINUE");
        ContinueScreen.txtCountdown = MakeText("ContinueCountdown", root.transform);
        MakeButton("AdContinue", root.transform, ContinueScreen.PlayAd, "WATCH_AD");
        ContinueScreen.spendCoins = MakeButton("SpendCoins", root.transform, ContinueScreen.SpendCoins, "COINS").gameObject;
        MakeText("SpendCoinsPrice", ContinueScreen.spendCoins.transform, "15");

        root = Go("ContinueResume", canvas, true);
        // The resume screen holds only a countdown text.
        ContinueResume = root.AddComponent<ContinueResumeScreenUI>();
        ContinueResume.txtCountdown = MakeText("ResumeCountdown", root.transform);
    }

    void BuildGameOver(Transform canvas)
    {
        GameObject root = Go("GameOver", canvas, true);
        // Game over is three bars, a photo object and a task bar, all under one root.
        GameOver = root.AddComponent<GameOverUI>();
        GameOver.snapShotCamera = SnapshotCamera;

        GameObject top = Panel("TopBar", root.transform).gameObject;
        GameOver.topRow = top.AddComponent<GameOverTopBar>();
        // Rating opens the store page, which is outside the game: the row is a caption, no button.
        GameOver.topRow.rateUs = Go("RateUs", top.transform, true);
        Caption("RateUsLabel", GameOver.topRow.rateUs.transform, "RATE_US");
        GameOver.topRow.coinsToGo = Go("CoinsToGo", top.transform, true);
        GameOver.topRow.txtCoinsToGo = MakeText("CoinsToGoText", GameOver.topRow.coinsToGo.transform);
        GameOver.topRow.winAPrize = Go("TopWinAPrize", top.transform, true);
        Caption("TopWinAPrizeLabel", GameOver.topRow.winAPrize.transform, "WIN_A_PRIZE");

        GameObject middle = Panel("MiddleBar", root.transform).gameObject;
        GameOver.middleRow = middle.AddComponent<GameOverMiddleBar>();
        // The middle bar's gift button opens the gift screen through MenuFlow; the next-gift time
        // and achievement progress are texts.
        GameOver.middleRow.winAPrize = MakeButton("GameOverGift", middle.transform, MenuFlow.ShowGiftScreen, "FREE_GIFT").gameObject;
        GameOver.middleRow.dailyReward = Go("NextGift", middle.transform, true);
        GameOver.middleRow.timeRemainingToNextGift = MakeText("NextGiftTime", GameOver.middleRow.dailyReward.transform);
        GameOver.middleRow.progressAchievement = Go("Achievement", middle.transform, true);
        GameOver.middleRow.progressAchievementText = MakeText("AchievementText", GameOver.middleRow.progressAchievement.transform);

        GameObject bottom = Panel("BottomBar", root.transform).gameObject;
        GameOver.bottomRow = bottom.AddComponent<GameOverBottomBar>();
        // A lambda is used because ShowAd takes an argument, which a plain UnityAction method
        // group cannot pass.
        GameOver.bottomRow.earnCoins = MakeButton("AdForCoins", bottom.transform, () => GameOver.ShowAd(true), "WATCH_AD").gameObject;
        GameOver.bottomRow.coinsEarnt = Go("CoinsEarnt", bottom.transform, true);
        GameOver.bottomRow.coinText = MakeText("CoinsEarntText", GameOver.bottomRow.coinsEarnt.transform);
        GameOver.bottomRow.connection = Go("AdProblem", bottom.transform, true);
        MakeText("AdProblemText", GameOver.bottomRow.connection.transform, "No connection");

        GameObject photo = Go("UploadImage", root.transform, true);
        UploadImage = photo.AddComponent<UploadImage>();
        UploadImage.canvas = canvas.gameObject;
        // The photo object keeps the canvas and a HidePhoto button; SharePhoto in the task bar
        // calls TakePhoto on the same UploadImage.
        UploadImage.screenshotbutton = MakeButton("HidePhoto", photo.transform, UploadImage.HidePhoto).gameObject;
        GameOver.uploadImage = UploadImage;

        GameObject bar = Go("GameOverTaskBar", root.transform, true);
        GameOverTaskBar = bar.AddComponent<GameOverTaskBar>();
        GameOverTaskBar.panel = Panel("TaskBarPanel", bar.transform);
        // GameOverUI gets the task bar's panel, while MenuFlow gets the GameOverTaskBar component
        // in Build.
        GameOver.gameOverTaskBar = GameOverTaskBar.panel;
        Transform p = GameOverTaskBar.panel.transform;
        GameOver.logo = Go("Logo", p, true).AddComponent<Image>();
        Caption("GameOverTitle", GameOver.logo.transform, "GAME_OVER");
        // Play calls GameOverTaskBar.Play; Home returns to the start screen.
        MakeButton("GameOverPlay", p, GameOverTaskBar.Play, "PLAY");
        MakeButton("SharePhoto", p, UploadImage.TakePhoto, "SHARE");
        MakeButton("GameOverHome", p, MenuFlow.ShowStartScreen, "BACK");
    }

    void BuildGift(Transform canvas)
    {
        GameObject root = Go("GiftScreen", canvas, true);
        Gift = root.AddComponent<CoinGiftUI>();
        // The gift screen gets the gift camera, a zoom-out to (0, 2, -6) with zoomOutTime 1, and
        // drum-roll and ta-da sound sources.
        Gift.cam = GiftCamera;
        Gift.camZoomOutPosition = new Vector3(0f, 2f, -6f);
        Gift.zoomOutTime = 1f;
        Gift.drumRoll = AddAudio(root);
        Gift.taDa = AddAudio(root);
        // Three prize values, 20, 50 and 100, each paired with an odds number that CoinGiftUI
        // reads.
        Gift.coinOdds = new List<CoinGiftUI.CoinOdds>
        {
            new CoinGiftUI.CoinOdds { coinValue = 20, odds = 600 },
            new CoinGiftUI.CoinOdds { coinValue = 50, odds = 900 },
            new CoinGiftUI.CoinOdds { coinValue = 100, odds = 999 },
        };
        Gift.background = Go("GiftBackground", root.transform, true);
        Gift.txtCoinsWon = MakeText("CoinsWon", root.transform).gameObject;
        // Back, open and continue each sit in their own motion panel; back and continue both
        // return to the start screen, and OpenGift calls CoinGiftUI.OpenGift.
        Gift.btnBack = Panel("GiftBackPanel", root.transform);
        MakeButton("GiftBack", Gift.btnBack.transform, MenuFlow.ShowStartScreen, "BACK");
        Gift.btnGift = Panel("OpenGiftPanel", root.transform);
        MakeButton("OpenGift", Gift.btnGift.transform, Gift.OpenGift, "OPEN");
        Gift.btnContinue = Panel("GiftContinuePanel", root.transform);
        MakeButton("GiftContinue", Gift.btnContinue.transform, MenuFlow.ShowStartScreen, "CONTINUE");

        // The 3D gift boxes in front of the gift camera.
        GameObject boxes = Go("GiftBoxes", GiftCamera.transform);
        ThreeDee = boxes.AddComponent<ThreeDeeUIScreen>();
        ThreeDee.giftBox = boxes;
        Gift.threeDeeScreen = ThreeDee;
        Gift.giftboxes = new List<GiftBoxMeta>();
        // Three boxes, named GiftBox1 to GiftBox3, go under the holder in front of the gift
        // camera.
        for (int i = 0; i < 3; i++)
            Gift.giftboxes.Add(GiftBox("GiftBox" + (i + 1), boxes.transform));
    }

    /// <summary>
    /// Each box has an idle state and an activate state reached by the OpenGiftBox trigger, a
    /// container with separate bottom and lid renderers, and a particle child.
    /// </summary>
    static GiftBoxMeta GiftBox(string name, Transform parent)
    {
        GameObject go = Go(name, parent);
        GiftBoxMeta meta = go.AddComponent<GiftBoxMeta>();
        AnimatorController ac = new AnimatorController();
        ac.AddState("GiftBoxIdle", 1f, true);
        ac.AddState("GiftBoxActivate", 1f);
        ac.AddTriggerTransition(null, "OpenGiftBox", "GiftBoxActivate");
        meta.boxAnimation = AddAnimator(go, ac);
        meta.giftBoxContainer = Go("Container", go.transform);
        meta.giftBox = Go("Bottom", meta.giftBoxContainer.transform);
        meta.giftBox.AddComponent<MeshRenderer>();
        meta.giftLid = Go("Top", meta.giftBoxContainer.transform);
        meta.giftLid.AddComponent<MeshRenderer>();
        meta.particles = Go("Particles", go.transform).AddComponent<ParticleSystem>();
        return meta;
    }
}
