// The single-player match and what follows it: GameScene with its labyrinth, tanks, weapons and
// crates, the additive navigation scene, GameOverScene, and the rate-us and level-up prefabs.
using UnityEngine;
using UnityEngine.UI;

public static partial class GameScenes
{
    static readonly string[] colors = { "Green", "Blue", "Red" };
    /// <summary>
    /// Each name becomes a prefab path and a tag. For "Bomb" that is the path "Crates/Bomb", the
    /// object name "CrateBomb" and the tag "CrateBomb". GameScene loads the prefabs back in this
    /// same order into droppingCrates.
    /// </summary>
    static readonly string[] crates = { "Laser", "Bomb", "Shield", "Missile" };
    /// <summary>
    /// The layer numbers are shared by the prefabs and the scene. Walls go on layer 9, so
    /// GameScene's wallLayerMask of 1 &lt;&lt; 9 = 512 selects walls and nothing else.
    /// </summary>
    const int TankLayer = 8, WallLayer = 9;

    /// <summary>
    /// RegisterMore calls this after it registers the menu scenes. Builders here load other prefabs
    /// through Resources.Load with the same path strings they are registered under, such as
    /// "Guns/LaserLine" and "LaserTargetBallGreen".
    /// </summary>
    static partial void RegisterMatch()
    {
        Scene("GameScene", 2, GameScene);
        Scene("GameOverScene", 8, GameOverScene);
        // This scene's builder returns null instead of a root object.
        Scene("Z-BakeSceneL0", 9, () => null);
        Prefab("Labyrinths/L0", Labyrinth);
        // Two parallel lists depend on this order. Tank casts a color's index here to TankColors,
        // and GameScene names its panels colors[i] while casting i. The order Green, Blue, Red
        // must therefore match TankColors: "Blue" gives index 1 in both places.
        for (int model = 0; model < 6; model++)
            foreach (var color in colors)
            {
                // The lambda runs later. model is a single variable for the whole for loop, so
                // without the copy m every builder would read its final value, 6.
                int m = model; var c = color;
                Prefab("Tanks/Tank" + m + c, () => Tank(m, c));
            }
        Prefab("MyTankShow", () =>
        {
            var go = Build.Obj("MyTankShow", null, typeof(SpriteRenderer));
            // The show script gets the renderer created on the same object.
            go.AddComponent<MyTankShowScript>()._spRen = go.GetComponent<SpriteRenderer>();
            return go;
        });
        Prefab("Shield", () => Build.Obj("Shield", null, typeof(SpriteRenderer)));
        // Each ball is named so that LaserTarget can load it back, for example
        // "LaserTargetBallRed".
        foreach (var color in colors) { var c = color; Prefab("LaserTargetBall" + c, () => Build.Obj("LaserTargetBall" + c, null, typeof(SpriteRenderer))); }
        Prefab("LaserTarget", LaserTarget);
        Prefab("Guns/Ball", Ball);
        Prefab("Guns/LaserLine", () => Build.Obj("LaserLine", null, typeof(LineRenderer)));
        Prefab("Guns/Laser", () =>
        {
            var go = Build.Obj("GunLaser", null, typeof(PhotonView));
            // The laser keeps the LaserLine prefab as loaded, not an instance of it.
            go.AddComponent<LaserScript>().lineRendererObject = (GameObject)Resources.Load("Guns/LaserLine");
            return go;
        });
        Prefab("Guns/Bomb", Bomb);
        Prefab("Guns/Missile", Missile);
        foreach (var crate in crates) { var c = crate; Prefab("Crates/" + c, () => Crate(c)); }
        Prefab("RatingUs", RatingUs);
        Prefab("LevelUp", LevelUp);
    }

    static GameObject Labyrinth()
    {
        var root = Build.Obj("L0");
        root.tag = "Labyrinth";
        // Outer walls and two inner walls, in labyrinth space.
        (Vector2 pos, Vector2 size)[] walls =
        {
            (new Vector2(0, 4.5f), new Vector2(12.2f, 0.2f)), (new Vector2(0, -4.5f), new Vector2(12.2f, 0.2f)),
            (new Vector2(-6, 0), new Vector2(0.2f, 9.2f)), (new Vector2(6, 0), new Vector2(0.2f, 9.2f)),
            (new Vector2(-2, 1.5f), new Vector2(0.2f, 6f)), (new Vector2(2, -1.5f), new Vector2(0.2f, 6f)),
        };
        // The outer walls are 12.2 long against a 12 by 9 interior, so they overlap at the
        // corners. The inner wall at x = -2 has centre 1.5 and height 6, spanning y -1.5 to 4.5,
        // so it meets the top wall. The one at x = 2 spans -4.5 to 1.5 and meets the bottom wall.
        for (int i = 0; i < walls.Length; i++)
        {
            // Each wall is tagged "Wall" and put on WallLayer. It gets a collider sized from the
            // table above and a SpriteRenderer with no sprite set.
            var wall = Build.Obj("Wall" + i, root.transform, typeof(SpriteRenderer));
            wall.tag = "Wall";
            wall.layer = WallLayer;
            wall.transform.localPosition = walls[i].pos;
            wall.AddComponent<BoxCollider2D>().size = walls[i].size;
        }
        (Vector2 pos, float angle)[] starts = { (new Vector2(-4.5f, -3f), 0), (new Vector2(4.5f, 3f), 180), (new Vector2(4.5f, -3f), 90) };
        for (int i = 0; i < 3; i++)
        {
            // The start points are named Position1 to Position3. They face 0, 180 and 90 degrees
            // about z.
            var p = Build.Obj("Position" + (i + 1), root.transform).transform;
            p.localPosition = starts[i].pos;
            p.localRotation = Quaternion.Euler(0, 0, starts[i].angle);
        }
        Vector2[] spawns = { new Vector2(-4, 3), new Vector2(0, 0), new Vector2(4, 0.5f), new Vector2(0, -3.5f) };
        foreach (var s in spawns)
        {
            // All four spawn points share the same name and tag, and only their positions differ.
            var g = Build.Obj("GunSpawnPosition", root.transform);
            g.tag = "GunSpawnPosition";
            g.transform.localPosition = s;
        }
        return root;
    }

    static GameObject Tank(int model, string color)
    {
        // The root name depends only on the color, so all six models of one color build an object
        // with the same name.
        var root = Build.Obj("TankPlayer" + color, null, typeof(SpriteRenderer), typeof(Animator), typeof(Rigidbody2D), typeof(PhotonView));
        root.tag = "TankPlayer";
        root.layer = TankLayer;
        // Gravity is set to zero so that the body does not fall in the top-down view.
        root.GetComponent<Rigidbody2D>().gravityScale = 0;
        var collider = root.AddComponent<BoxCollider2D>();
        collider.size = new Vector2(0.6f, 0.7f);
        var gun = Build.Obj("GunStartPosition", root.transform);
        // The gun start point is 0.6 above the centre. That is beyond the collider's top edge at
        // 0.35, the half of 0.7.
        gun.transform.localPosition = new Vector3(0, 0.6f, 0);
        var refill = Build.Obj("RefillBar", root.transform, typeof(SpriteRenderer));
        refill.transform.localPosition = new Vector3(0, -0.5f, 0);
        // Fill is a child of RefillBar, and its transform is what refillAmountSprite receives.
        var fill = Build.Obj("Fill", refill.transform, typeof(SpriteRenderer));
        Build.Obj("Tracks", root.transform, typeof(SpriteRenderer));
        var tank = root.AddComponent<TankPlayerScript>();
        // Only names from colors reach this method, so IndexOf yields 0 to 2 and never -1.
        tank.color = (TankColors)System.Array.IndexOf(colors, color);
        tank.refillAmountSprite = fill.transform;
        tank.varfTeava = gun;
        tank.thisCollider = collider;
        tank.explosionSound = Build.Obj("ExplosionSound", root.transform, typeof(AudioSource)).GetComponent<AudioSource>();
        tank.shieldPrefab = (GameObject)Resources.Load("Shield");
        tank.laserTargetPrefab = (GameObject)Resources.Load("LaserTarget");
        root.GetComponent<Animator>().AddEvent("explode", true, "DestroyTank", 1.0f);
        return root;
    }

    static GameObject LaserTarget()
    {
        var go = Build.Obj("LaserTarget");
        var target = go.AddComponent<LaserTargetScript>();
        target.greenBall = (GameObject)Resources.Load("LaserTargetBallGreen");
        target.blueBall = (GameObject)Resources.Load("LaserTargetBallBlue");
        target.redBall = (GameObject)Resources.Load("LaserTargetBallRed");
        return go;
    }

    static GameObject Projectile(string name, string tag)
    {
        // This is the shared base of the ball, bomb and missile: a sprite, a zero-gravity body, a
        // PhotonView and a tag equal to the name.
        var go = Build.Obj(name, null, typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(PhotonView));
        go.tag = tag;
        go.GetComponent<Rigidbody2D>().gravityScale = 0;
        return go;
    }

    static GameObject Ball()
    {
        var go = Projectile("GunBall", "GunBall");
        go.AddComponent<CircleCollider2D>().radius = 0.08f;
        go.AddComponent<BallScript>();
        return go;
    }

    static GameObject Bomb()
    {
        var go = Projectile("GunBomb", "GunBomb");
        go.AddComponent<CircleCollider2D>().radius = 0.2f;
        var animator = go.AddComponent<Animator>();
        // The same three events are added for both parameters, at 0, 0.3 and 0.8. Whichever
        // parameter starts the animation, the steps run as RemoveForce, then
        // DestroyObjectInBombRadius, then DestroyBomb.
        foreach (var parameter in new[] { "detonate", "explodeNow" })
        {
            animator.AddEvent(parameter, true, "RemoveForce", 0f);
            animator.AddEvent(parameter, true, "DestroyObjectInBombRadius", 0.3f);
            animator.AddEvent(parameter, true, "DestroyBomb", 0.8f);
        }
        // BombScript receives the animator that was just configured.
        go.AddComponent<BombScript>().animator = animator;
        return go;
    }

    static GameObject Missile()
    {
        var go = Projectile("GunMissile", "GunMissile");
        go.AddComponent<BoxCollider2D>().size = new Vector2(0.15f, 0.35f);
        // The particle system sits on a child object, not on the missile root.
        Build.Obj("Particles", go.transform, typeof(ParticleSystem));
        go.AddComponent<MissileScript>();
        return go;
    }

    static GameObject Crate(string kind)
    {
        // The name and tag are the same. "Laser" gives "CrateLaser" for both.
        var go = Build.Obj("Crate" + kind, null, typeof(SpriteRenderer), typeof(Animator), typeof(AudioSource), typeof(PhotonView));
        go.tag = "Crate" + kind;
        var box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(0.5f, 0.5f);
        box.isTrigger = true;
        // The trigger collider starts disabled, so the crate cannot be touched until the event
        // below re-enables it.
        box.enabled = false;
        go.AddComponent<CrateGunsScript>()._audio = go.GetComponent<AudioSource>();
        // The drop animation enables the collider when the crate lands.
        go.GetComponent<Animator>().AddEvent(null, true, "EnbaleBoxCollider", 0.6f);
        return go;
    }

    static GameObject GameScene()
    {
        // The camera is the root object returned for this scene. InitializationScript and a
        // PhotonView sit on it.
        var camera = Camera();
        camera.AddComponent<PhotonView>();
        var init = camera.AddComponent<InitializationScript>();
        init.background = Build.Obj("Background", null, typeof(SpriteRenderer));
        // There are two backgrounds to choose from by path.
        init.backgroundsPath = new System.Collections.Generic.List<string> { "Backgrounds/GameBackground1", "Backgrounds/GameBackground2" };
        // This matches the single labyrinth prefab registered, Labyrinths/L0.
        init.labyrinthsCount = 1;
        init.myTankShow = (GameObject)Resources.Load("MyTankShow");

        init.joystickBackground = Build.Obj("JoystickBackground", null, typeof(SpriteRenderer));
        // The knob and its background start at the same point, (-7, -3). The knob's JoystickScript
        // holds a reference to the background.
        init.joystickBackground.transform.position = new Vector3(-7, -3, 0);
        init.joystick = Build.Obj("Joystick", null, typeof(SpriteRenderer));
        init.joystick.transform.position = new Vector3(-7, -3, 0);
        init.joystick.AddComponent<JoystickScript>().joystickBackground = init.joystickBackground;

        var canvas = Build.Ui("Canvas", null, typeof(Canvas)).transform;
        init.pingText = Build.Text("Ping", canvas);
        var shot = Build.Ui("ShotButton", canvas, typeof(Image));
        // Guns lives on its own object with a PhotonView. It references the four gun prefabs by
        // their Resources paths.
        var guns = Build.Obj("Guns", null, typeof(PhotonView)).AddComponent<GunsScript>();
        guns.shotButton = shot.GetComponent<Image>();
        guns.gunBall = (GameObject)Resources.Load("Guns/Ball");
        guns.gunLaser = (GameObject)Resources.Load("Guns/Laser");
        guns.gunBomb = (GameObject)Resources.Load("Guns/Bomb");
        guns.gunMissile = (GameObject)Resources.Load("Guns/Missile");
        // The mask is 1 << 9 = 512, which covers walls only, not the tank layer 8.
        guns.wallLayerMask = 1 << WallLayer;
        guns.droppingCrateSelectSoundSource = Build.Obj("CrateSelectSound", guns.transform, typeof(AudioSource)).GetComponent<AudioSource>();
        var creator = Build.Obj("GunsCreator", null, typeof(PhotonView)).AddComponent<GunsCreatorScript>();
        creator.droppingCrates = new System.Collections.Generic.List<GameObject>();
        // The list holds the crates in the order Laser, Bomb, Shield and Missile.
        foreach (var crate in crates) creator.droppingCrates.Add((GameObject)Resources.Load("Crates/" + crate));

        // The pause button's click is wired to ButtonMenuScript.OnClick on the same object.
        // InitializationScript holds the same script as pauseController.
        var pause = Build.Ui("PauseButton", canvas, typeof(Image), typeof(Button));
        guns.pauseButton = pause.GetComponent<RectTransform>();
        var pauseScript = pause.AddComponent<ButtonMenuScript>();
        pause.GetComponent<Button>().onClick.AddPersistentListener(pauseScript, "OnClick");
        Build.Text("Text", pause.transform, "PAUSE");
        init.pauseController = pauseScript;
        pauseScript.joystick = init.joystick;
        pauseScript.gunsListener = guns.gameObject;
        // Both the pause button script and the menu script get the joystick and the Guns object.
        // The menu also holds the pause button, and the menu starts hidden.
        var menu = Build.Ui("PauseMenu", canvas);
        var menuScript = menu.AddComponent<MenuGameSceneScript>();
        pauseScript.menu = menu;
        menuScript.joystick = init.joystick;
        menuScript.gunsListener = guns.gameObject;
        menuScript.pauseButton = pause.GetComponent<Button>();
        Button("Resume", menu.transform, menuScript, "resumeGame", null, "RESUME");
        // audioText is the Text on the Audio button's first child. Its label starts as an empty
        // string.
        menuScript.audioText = Button("Audio", menu.transform, menuScript, "audioOnOff", null, "").transform.GetChild(0).GetComponent<Text>();
        Button("Quit", menu.transform, menuScript, "quit", null, "QUIT");
        menu.SetActive(false);

        init.deadAnimation = Build.Ui("DeadAnimation", canvas);
        Build.Text("Text", init.deadAnimation.transform, "YOU ARE DEAD");
        init.deadAnimation.SetActive(false);
        // The leave button reuses the pause menu's quit handler. It starts hidden along with the
        // dead overlay.
        init.deadAnimationLeaveGameButton = Button("LeaveGame", canvas, menuScript, "quit", null, "LEAVE GAME").gameObject;
        init.deadAnimationLeaveGameButton.SetActive(false);

        for (int i = 0; i < 3; i++)
        {
            var panel = Build.Ui("TankData" + colors[i], canvas);
            var data = panel.AddComponent<TankDataScript>();
            // The cast of i matches the panel's name, because colors[i] and TankColors share the
            // same order.
            data.color = (TankColors)i;
            data.score = Build.Text("Score", panel.transform);
            data.fillable = Build.Add<Image>("Life", panel.transform);
            data.tankDataDead = Build.Text("Dead", panel.transform, "DEAD").gameObject;
            data.tankDataDead.SetActive(false);
        }

        // The loading screen has its own Canvas, apart from the game canvas.
        var loading = Build.Ui("LoadingScreen", null, typeof(Canvas));
        Build.Text("Text", loading.transform, "LOADING...");

        // The agents copy the labyrinth's x and y into their parent's space, which lies on the
        // navigation ground (world x-z).
        var navigation = Build.Obj("Navigation").transform;
        // A rotation of 90 degrees about x sends local (x, y, 0) to world (x, 0, y). A labyrinth
        // point (4, 3) therefore lands at world (4, 0, 3).
        navigation.localRotation = Quaternion.Euler(90, 0, 0);
        var agent = Build.Obj("RocketAgent", navigation, typeof(NavMeshAgent));
        var rocket = agent.AddComponent<RocketAgentScript>();
        rocket.thisNavMeshAgent = agent.GetComponent<NavMeshAgent>();
        // The rocket target is a sibling of the agent, so it shares the same rotated space.
        rocket.target = Build.Obj("RocketAgentTarget", navigation).transform;

        var finder = Build.Obj("Pathfinder2D").AddComponent<Pathfinder2D>();
        // The grid is 48 × 0.25 = 12 wide and 36 × 0.25 = 9 high. From this origin it covers x
        // from -4.3 to 7.7 and y from -4.5 to 4.5.
        finder.gridOrigin = new Vector2(-4.3f, -4.5f);
        finder.gridWidth = 48;
        finder.gridHeight = 36;
        finder.tileSize = 0.25f;
        return camera;
    }

    static GameObject RatingUs()
    {
        var root = Build.Ui("RatingUs", null, typeof(Canvas));
        var rate = root.AddComponent<RateUsScript>();
        rate.text = Build.Text("Text", root.transform, "DO YOU LIKE THE GAME? RATE US!");
        rate.stars = new Image[5];
        // All seven buttons call ButtonPressed and differ only by argument: 1 to 5 for the stars,
        // 0 for Rate and 6 for Later.
        for (int i = 0; i < 5; i++)
            rate.stars[i] = Button("Star" + (i + 1), root.transform, rate, "ButtonPressed", i + 1).GetComponent<Image>();
        Button("Rate", root.transform, rate, "ButtonPressed", 0, "RATE");
        Button("Later", root.transform, rate, "ButtonPressed", 6, "LATER");
        return root;
    }

    static GameObject LevelUp()
    {
        // LevelUp has no Canvas of its own. The game-over scene names it by levelUpPath and offers
        // its canvas as levelUpParent.
        var root = Build.Ui("LevelUp", null);
        var effect = root.AddComponent<LevelUpEffectScript>();
        effect.text1 = Build.Text("Text1", root.transform, "LEVEL UP!");
        // The "LEVEL UP!" text is built disabled.
        effect.text1.enabled = false;
        effect.levelText = Build.Text("Level", root.transform);
        effect.coinsText = Build.Text("Coins", root.transform);
        return root;
    }

    static GameObject GameOverScene()
    {
        Camera();
        var screen = Build.Obj("GameOver");
        var over = screen.AddComponent<InitializationGameOverScript>();
        over.background = Build.Obj("Background", null, typeof(SpriteRenderer));
        over.greenWonPath = "Flags/GreenWon";
        over.blueWonPath = "Flags/BlueWon";
        over.redWonPath = "Flags/RedWon";
        over.defeatGreenWonPath = "Flags/DefeatGreenWon";
        over.defeatBlueWonPath = "Flags/DefeatBlueWon";
        over.defeatRedWonPath = "Flags/DefeatRedWon";
        over.defeatPath = "Flags/Defeat";
        over.levelUpPath = "LevelUp";
        // The flag and the light are children of the FlagEffect object. That object's Animator
        // therefore moves both of them together.
        over.flagEffectTransform = Build.Obj("FlagEffect", null, typeof(Animator)).transform;
        over.flag = Build.Add<SpriteRenderer>("Flag", over.flagEffectTransform);
        over.lightEffect = Build.Obj("LightEffect", over.flagEffectTransform, typeof(SpriteRenderer));
        var canvas = Build.Ui("Canvas", null, typeof(Canvas)).transform;
        over.levelUpParent = canvas;
        var rewards = Build.Ui("Rewards", canvas).transform;
        over.coinsText = Build.Text("Coins", rewards);
        over.xpText = Build.Text("Xp", rewards);
        over.eloScoreText = Build.Text("Elo", rewards);
        over.killsAndDamageText = Build.Text("KillsAndDamage", rewards);
        over.replayButton = Button("Replay", canvas, over, "QuickPlay", null, "PLAY AGAIN");
        over.menuButton = Button("Menu", canvas, over, "MainMenu", null, "MENU");
        over.fbButton = Button("Share", canvas, over, "ShareOnFacebook", null, "SHARE");
        // The share and watch-video labels are read back as each button's first child.
        over.shareText = over.fbButton.transform.GetChild(0).GetComponent<Text>();
        over.watchVideoButton = Button("WatchVideo", canvas, over, "WatchAVideo", null, "WATCH A VIDEO\nFOR DOUBLE REWARD");
        over.watchVideoText = over.watchVideoButton.transform.GetChild(0).GetComponent<Text>();
        // All four result buttons start hidden.
        foreach (var b in new[] { over.replayButton, over.menuButton, over.fbButton, over.watchVideoButton }) b.gameObject.SetActive(false);
        return screen;
    }
}
