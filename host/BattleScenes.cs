using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The builders of the battle scenes: the campaign levels Level1..Level5 and the skirmish maps
/// Skirmish1 and Skirmish2. Each makes what a Unity level holds, with its root objects in this
/// order (so their Awake runs in this order): "Board" (the fields, their overlays and the
/// obstacles), "MadCarnageBase", "Game" (with DropZoneGamePhaseZero), the cars placed in the level,
/// "Rockets", "Main Camera", "Background", the HUD canvas "HUD" (game HUD, pad HUD, comics,
/// tutorial and the in-game menus), "EventSystem" and, on the levels with scripted events,
/// "Events"; prefabs sit in the inactive "Prefabs" holder.
/// Button names (for the host's click command): HUD "Pause", "NextTurn", "LaunchRocket",
/// "NextUnit"; deployment "Deploy0Fighter", "Deploy0Heavy", "Deploy0Berserk", "Deploy0Random",
/// "Cancel0" and the same with 1; pause menu "Resume", "Restart", "Garage", "Exit", "Music",
/// "Sound", "FastAnimation", "Controls", "HideControls"; restart "CleanRestart",
/// "KeepConfiguration", "CancelRestart"; exit "ExitYes", "ExitNo"; result "ResultMenu",
/// "ResultNext", "ResultGarage"; tutorial "GotIt"; comics "ComicsPrev", "ComicsNext".
/// </summary>
public static class BattleScenes
{
    public static void Register()
    {
        // Levels 1, 2, 4 and 5 hold the scripted events; five plain layouts serve the campaign's levels in turn.
        for (int level = 1; level <= MenuScenes.CampaignLevels.Length; level++)
        {
            Layout layout = EventLayout(level) ?? CampaignLayout((level - 1) % 5 + 1);
            SceneManager.AddBuilder(MenuScenes.CampaignLevels[level - 1], () => new Builder(layout).Build());
        }
        for (int map = 1; map <= 2; map++)
        {
            Layout layout = SkirmishLayout(map);
            SceneManager.AddBuilder("Skirmish" + map, () => new Builder(layout).Build());
        }
    }

    // ------------------------------------------------------------------------------------------
    // Level layouts

    /// <summary>
    /// A campaign level: player 0 (Hero, human) against player 1 (the AI), the human with 2 or 3
    /// cars and the AI with 2 (its look-ahead tree grows with the product of every car's moves),
    /// placed in the level and already driving towards each other, so that they meet in two or
    /// three turns.
    /// </summary>
    static Layout CampaignLayout(int level)
    {
        switch (level)
        {
            case 1:
                return new Layout(10, Tribe.Type.Hero, Tribe.Type.Scavengers)
                    .Car(0, Car.CarType.Fighter, 1, 3, 1, 1)
                    .Car(0, Car.CarType.Heavy, 3, 1, 1, 1)
                    .Car(1, Car.CarType.Fighter, 8, 6, -1, -1)
                    .Car(1, Car.CarType.Berserk, 6, 8, -1, -1)
                    .Obstacle(2, 7, true).Obstacle(7, 2, true).Obstacle(5, 5, false);
            case 2:
                return new Layout(10, Tribe.Type.Hero, Tribe.Type.Nomads1)
                    .Car(0, Car.CarType.Fighter, 1, 3, 1, 0)
                    .Car(0, Car.CarType.Berserk, 1, 6, 1, 0)
                    .Car(1, Car.CarType.Fighter, 8, 6, -1, 0)
                    .Car(1, Car.CarType.Heavy, 8, 3, -1, 0)
                    .Obstacle(5, 1, true).Obstacle(4, 8, true).Obstacle(5, 4, true).Obstacle(4, 5, false);
            case 3:
                return new Layout(9, Tribe.Type.Hero, Tribe.Type.Nomads2)
                    .Car(0, Car.CarType.Fighter, 1, 2, 1, 1)
                    .Car(0, Car.CarType.Heavy, 2, 4, 1, 0)
                    .Car(0, Car.CarType.Berserk, 4, 1, 0, 1)
                    .Car(1, Car.CarType.Fighter, 7, 5, -1, 0)
                    .Car(1, Car.CarType.Heavy, 5, 7, 0, -1)
                    .Obstacle(4, 4, true).Obstacle(1, 7, true).Obstacle(7, 1, false);
            case 4:
                return new Layout(9, Tribe.Type.Hero, Tribe.Type.Scavengers)
                    .Car(0, Car.CarType.Fighter, 1, 1, 1, 1)
                    .Car(0, Car.CarType.Heavy, 1, 4, 1, 0)
                    .Car(1, Car.CarType.Fighter, 7, 7, -1, -1)
                    .Car(1, Car.CarType.Berserk, 7, 4, -1, 0)
                    .Obstacle(4, 4, true).Obstacle(3, 6, false).Obstacle(6, 2, true);
            default:
                return new Layout(10, Tribe.Type.Hero, Tribe.Type.Nomads1)
                    .Car(0, Car.CarType.Fighter, 1, 2, 1, 0)
                    .Car(0, Car.CarType.Heavy, 1, 5, 1, 0)
                    .Car(0, Car.CarType.Berserk, 1, 8, 1, 0)
                    .Car(1, Car.CarType.Heavy, 8, 4, -1, 0)
                    .Car(1, Car.CarType.Fighter, 8, 7, -1, 0)
                    .Obstacle(5, 2, true).Obstacle(5, 6, true).Obstacle(4, 4, false).Obstacle(6, 8, true);
        }
    }

    /// <summary>
    /// The levels with scripted events, null for the others: Level1 and Level2 are the tutorial,
    /// Level4 has comics, Level5 the boss. The tutorial's AI cars follow scripted routes or
    /// stand where the lesson needs them.
    /// </summary>
    static Layout EventLayout(int level)
    {
        switch (level)
        {
            case 1:
                return new Layout(12, Tribe.Type.Hero, Tribe.Type.Scavengers) { Tutorial = true, Events = DrivingTutorial }
                    .Car(0, Car.CarType.Fighter, 1, 2, 1, 0)
                    .Car(0, Car.CarType.Berserk, 1, 9, 1, 0).Hidden()
                    .Car(1, Car.CarType.Fighter, 10, 11, -1, 0).Route(false, 8, 11, 6, 11, 4, 11, 2, 11, 0, 11)
                    .Obstacle(10, 5, true).Obstacle(3, 6, false);
            case 2:
                return new Layout(10, Tribe.Type.Hero, Tribe.Type.Scavengers) { Tutorial = true, Events = FightTutorial }
                    .Car(0, Car.CarType.Fighter, 1, 3, 1, 0).Force(-1f, 2f)
                    .Car(0, Car.CarType.Heavy, 1, 7, 1, 0)
                    .Car(1, Car.CarType.Fighter, 6, 5, -1, 0).Force(2f, -1f)
                    .Car(1, Car.CarType.Fighter, 5, 7, -1, 0)
                    .Obstacle(4, 1, true).Obstacle(8, 8, false);
            case 4:
                return new Layout(10, Tribe.Type.Hero, Tribe.Type.Nomads2) { Events = ComicsEvents }
                    .Car(0, Car.CarType.Fighter, 1, 2, 1, 1)
                    .Car(0, Car.CarType.Heavy, 2, 5, 1, 0)
                    .Car(0, Car.CarType.Berserk, 1, 8, 1, 0).Hidden()
                    .Car(1, Car.CarType.Berserk, 6, 6, -1, -1).Route(false, 4, 5)
                    .Car(1, Car.CarType.Fighter, 6, 3, -1, 0).Hidden()
                    .Obstacle(5, 8, true).Obstacle(4, 1, false);
            case 5:
                return new Layout(10, Tribe.Type.Hero, Tribe.Type.Scavengers) { Events = BossEvents }
                    .Car(0, Car.CarType.Fighter, 1, 1, 1, 1)
                    .Car(0, Car.CarType.Heavy, 1, 5, 1, 0)
                    .Car(0, Car.CarType.Berserk, 1, 8, 1, 0)
                    .Car(1, Car.CarType.Berserk, 5, 5, -1, 0).Boss()
                    .Obstacle(5, 2, true).Obstacle(4, 6, false);
        }
        return null;
    }

    /// <summary>
    /// Level1, driving: select the highlighted car, its three scripted moves (turns 1-3); the
    /// enemy's route reaching 6,11 in its second turn brings in a second car, which the game
    /// selects after each move of the first (the scripted moves refuse any other car until the
    /// third, then either can be picked); turn 4 runs the
    /// first to a designated point, turn 5 makes the second speed up (popup of two pages), turn 6
    /// refuses its deadly fields. The level cannot end before turn 7; the enemy crashes at the
    /// edge before that.
    /// </summary>
    static void DrivingTutorial(Builder b)
    {
        Car car = b.LevelCar(0), second = b.LevelCar(1);
        Sprite mouse = SceneKit.Sprite("IconMouseL"), stick = SceneKit.Sprite("IconLeftStick");

        // The first steps sit on one object: GameEventOnBeginDeactivateUnit turns the others on.
        GameEventOnBeginDeactivateUnit select = b.Event<GameEventOnBeginDeactivateUnit>(null);
        select.targetCar = car;
        select.startCursorPosition = new BoardPosition(3, 3);
        select.targetFieldMarkerPrefab = b.Marker;
        select.IconMouseL = mouse;
        select.IconLeftStick = stick;
        GameEventFirstTreeMoves moves = b.Event<GameEventFirstTreeMoves>(null);
        moves.targetCar = car;
        moves.targetFieldPos3 = new[] { new BoardPosition(3, 2), new BoardPosition(5, 3), new BoardPosition(6, 4) };
        moves.targetFieldMarkerPrefab = b.Marker;
        moves.IconMouseL = mouse;
        moves.IconLeftStick = stick;

        GameEventComics join = b.Event<GameEventComics>(null);
        join.igniter = b.LevelCar(2);
        join.igniteFieldPos = new BoardPosition(6, 11);
        join.carsToActivate = new[] { second };
        // On the joining car: it acts only once that car is on the board.
        GameEventFocusAfterMove focus = b.Event<GameEventFocusAfterMove>(second.gameObject);
        focus.igniter = car;
        focus.focusOn = second;

        GameEventRunLikeHell run = b.Event<GameEventRunLikeHell>(null);
        run.igniter = car;
        run.igniteFieldPos = run.runTargetFieldPos = new BoardPosition(8, 4);
        run.targetFieldMarkerPrefab = b.Marker;
        run.cameraIgniter = second;
        run.cameraIgniterFieldPos = new BoardPosition(5, 9);
        run.AlexaCar = second;
        run.AlexaCarToNextTurnShowPos = new BoardPosition(3, 9);

        GameEventBlockSlowDownField speedUp = b.Event<GameEventBlockSlowDownField>(null,
            "Speed", "A slow car is an easy target.",
            "Acceleration", "Each turn a car may go one field faster or slower along each axis.");
        speedUp.igniter = second;
        speedUp.igniterFromFieldPos = new BoardPosition(5, 9);
        speedUp.igniterFinalFieldPos = new BoardPosition(8, 9);
        speedUp.targetFieldMarkerPrefab = b.Marker;
        b.Event<GameEventBlockDeadlyField>(null,
            "Deadly fields", "A car with no field to land on next turn crashes.").igniter = second;
        b.Event<GameEventMinTurnNumberToFinishGame>(null).MinTurnNumber = 7;
    }

    /// <summary>
    /// Level2, fighting: a popup, then the Fighter may only move to the marked field, from which
    /// it shoots the enemy Fighter (the turn cannot end while that one lives); then the Heavy
    /// launches its rocket at the other enemy (the turn cannot end before).
    /// </summary>
    static void FightTutorial(Builder b)
    {
        Car shooter = b.LevelCar(0);
        // The rocket step goes first: at the first frame it selects its car, then the shot step its own.
        GameEventTutorialLaunchRocket rocket = b.Event<GameEventTutorialLaunchRocket>(null);
        rocket.igniter = b.LevelCar(1);
        rocket.RocketButtonIndicator = b.RocketButtonIndicator;
        GameEventTutorialMoveAndShot shot = b.Event<GameEventTutorialMoveAndShot>(null,
            "Attack", "A car shoots the enemies in its field of fire.",
            "Weapons", "A Fighter's gun points ahead, a Heavy has one on each side.");
        shot.igniter = shooter;
        shot.igniterStartPos = shooter.boardPosition;
        shot.igniterShotPos = new BoardPosition(3, 4);
        shot.shotTargetCar = b.LevelCar(2);
        shot.targetFieldMarkerPrefab = b.Marker;
        shot.IconControlsLR = SceneKit.Sprite("IconControlsLR");
    }

    /// <summary>
    /// Level4: a comic at the start (Game.BeginComics), then the camera glides from the heroes to
    /// the whole board; when the Fighter reaches 3,3 a second comic plays and two hidden cars, one
    /// a side, join the battle. In the AI's first turn its scripted Berserk crushes the Heavy on
    /// 4,5, shown by a cutscene with a popup (it cannot share the boss's level: each cutscene
    /// refuses the accept until its own has begun).
    /// </summary>
    static void ComicsEvents(Builder b)
    {
        b.Game.BeginComics = Builder.Comic("Intro", "The Night Nomads hold the pass.", "Road Heroes, drive through!");
        GameEventSetCameraPos camera = b.Event<GameEventSetCameraPos>(null);
        camera.cameraController = b.CameraController;
        camera.beginPosition = b.View(2, 3, 3f);
        camera.finishPosition = b.View(4.5f, 4.5f, 6f);
        GameEventComics ambush = b.Event<GameEventComics>(null);
        ambush.comics = Builder.Comic("Ambush", "An ambush! And help is coming.");
        ambush.igniter = b.LevelCar(0);
        ambush.igniteFieldPos = new BoardPosition(3, 3);
        ambush.carsToActivate = new[] { b.LevelCar(2), b.LevelCar(4) };
        GameEventCutSceneBerserkRam ram = b.Event<GameEventCutSceneBerserkRam>(null,
            "Ramming", "A Berserk crushes the car it lands on and hurts those on its way.");
        ram.cameraController = b.CameraController;
        ram.tutorialBerserk = b.LevelCar(3);
        ram.carToDestoyByBerserk = b.LevelCar(1);
        ram.cameraPosition = b.View(5, 5, 3f);
    }

    /// <summary>
    /// Level5: the boss cutscene: the camera on the boss, then a glide to the arena and the
    /// boss's hint until the player accepts. The boss stands on the heroes' rocket roads.
    /// </summary>
    static void BossEvents(Builder b)
    {
        Car boss = b.LevelCar(3);
        GameEventCutSceneBoss cutScene = b.Event<GameEventCutSceneBoss>(null);
        cutScene.cameraController = b.CameraController;
        cutScene.TargetBossCar = boss;
        cutScene.targetFieldMarkerPrefab = b.Marker;
        cutScene.beginPosition = b.View(boss.boardPosition.x, boss.boardPosition.y, 2.5f);
        cutScene.finishPosition = b.View(6, 6, 4f);
        cutScene.lastPosition = b.View(4.5f, 4.5f, 6f);
    }

    /// <summary>
    /// A skirmish map: no cars in the level; each player deploys 3 (one of each type) in the drop
    /// zone on his side. Drop-zone cells keep off the edge, so the field behind a deployed car
    /// (its last position, DropZoneGamePhaseZero.SetCarOnField) is on the board.
    /// </summary>
    static Layout SkirmishLayout(int map)
    {
        if (map == 1)
        {
            // Desert Ring: the zones face each other across the board, left against right.
            return new Layout(10, Tribe.Type.Hero, Tribe.Type.Scavengers)
                .Zone(0, 1, 3, 1, 4, 1, 5, 1, 6, 2, 4, 2, 5)
                .Zone(1, 8, 3, 8, 4, 8, 5, 8, 6, 7, 4, 7, 5)
                .Obstacle(4, 2, true).Obstacle(5, 7, true).Obstacle(4, 5, true).Obstacle(5, 4, false);
        }
        // Scrap Yard: the zones sit in opposite corners.
        return new Layout(9, Tribe.Type.Nomads1, Tribe.Type.Nomads2)
            .Zone(0, 1, 1, 1, 2, 2, 1, 2, 2, 1, 3, 3, 1)
            .Zone(1, 7, 7, 7, 6, 6, 7, 6, 6, 7, 5, 5, 7)
            .Obstacle(4, 4, true).Obstacle(2, 6, true).Obstacle(6, 2, true).Obstacle(3, 4, false).Obstacle(5, 4, false);
    }

    /// <summary>
    /// What differs between the levels: board size, tribes, cars, obstacles, drop zones, and the
    /// scripted events with the tutorial's flag.
    /// </summary>
    sealed class Layout
    {
        public readonly int Size;
        public readonly Tribe.Type[] Tribes;
        public readonly List<CarSpec> Cars = new List<CarSpec>();
        public readonly List<ObstacleSpec> Obstacles = new List<ObstacleSpec>();
        public readonly List<BoardPosition>[] DropZones = { new List<BoardPosition>(), new List<BoardPosition>() };
        /// <summary>Game.TutorialDisableCarUpgrades: the cars keep their base stats.</summary>
        public bool Tutorial;
        /// <summary>Places the level's events once the rest of the scene stands.</summary>
        public System.Action<Builder> Events;

        public Layout(int size, Tribe.Type tribe0, Tribe.Type tribe1)
        {
            Size = size;
            Tribes = new[] { tribe0, tribe1 };
        }

        /// <summary>Skirmish maps deploy their cars; campaign levels place them.</summary>
        public bool IsSkirmish
        {
            get { return DropZones[0].Count > 0; }
        }

        /// <summary>A car of the owner at x, y with the initial speed (its last position is x-speedX, y-speedY).</summary>
        public Layout Car(int owner, Car.CarType type, int x, int y, int speedX, int speedY)
        {
            Cars.Add(new CarSpec { Owner = owner, Type = type, X = x, Y = y, SpeedX = speedX, SpeedY = speedY });
            return this;
        }

        /// <summary>The last car starts inactive, off the board, until an event restores it.</summary>
        public Layout Hidden()
        {
            Cars[Cars.Count - 1].Hidden = true;
            return this;
        }

        /// <summary>The last car is a boss (Car.IsBoss); a Berserk boss has a machine gun on its back.</summary>
        public Layout Boss()
        {
            Cars[Cars.Count - 1].Boss = true;
            return this;
        }

        /// <summary>The last car drives these fields (x, y pairs), one a turn, after the AI's moves (AIWaypoints).</summary>
        public Layout Route(bool shootAuto, params int[] xy)
        {
            Cars[Cars.Count - 1].Route = Positions(xy);
            Cars[Cars.Count - 1].ShootAuto = shootAuto;
            return this;
        }

        /// <summary>The tutorial's overrides of the last car's max HP and weapon damage (-1 keeps one).</summary>
        public Layout Force(float maxHP, float damage)
        {
            Cars[Cars.Count - 1].MaxHP = maxHP;
            Cars[Cars.Count - 1].Damage = damage;
            return this;
        }

        /// <summary>An obstacle that blocks moves, and shots too when blockShot (a low one lets bullets over).</summary>
        public Layout Obstacle(int x, int y, bool blockShot)
        {
            Obstacles.Add(new ObstacleSpec { X = x, Y = y, BlockShot = blockShot });
            return this;
        }

        /// <summary>Drop-zone cells of the owner, as x, y pairs.</summary>
        public Layout Zone(int owner, params int[] xy)
        {
            DropZones[owner].AddRange(Positions(xy));
            return this;
        }

        static List<BoardPosition> Positions(int[] xy)
        {
            List<BoardPosition> positions = new List<BoardPosition>();
            for (int i = 0; i + 1 < xy.Length; i += 2)
                positions.Add(new BoardPosition(xy[i], xy[i + 1]));
            return positions;
        }

        /// <summary>The drop-zone owner of a cell, or -1.</summary>
        public int ZoneOwner(int x, int y)
        {
            for (int owner = 0; owner < 2; owner++)
                foreach (BoardPosition p in DropZones[owner])
                    if ((int)p.x == x && (int)p.y == y)
                        return owner;
            return -1;
        }
    }

    sealed class CarSpec
    {
        public int Owner;
        public Car.CarType Type;
        public int X, Y, SpeedX, SpeedY;
        public bool Hidden, Boss, ShootAuto;
        public List<BoardPosition> Route;
        public float MaxHP = -1f, Damage = -1f;
    }

    sealed class ObstacleSpec
    {
        public int X, Y;
        public bool BlockShot;
    }

    // ------------------------------------------------------------------------------------------
    // The scene

    /// <summary>Builds one battle scene from a layout; what one part makes, the later parts use.</summary>
    sealed class Builder
    {
        static readonly Tribe.Type[] AllTribes = { Tribe.Type.Hero, Tribe.Type.Scavengers, Tribe.Type.Nomads1, Tribe.Type.Nomads2 };
        static readonly Car.CarType[] CarTypes = { Car.CarType.Fighter, Car.CarType.Heavy, Car.CarType.Berserk };

        /// <summary>Orthographic size of the camera; the background is made to fit it exactly.</summary>
        const float CameraSize = 6f;

        readonly Layout layout;
        readonly Dictionary<Tribe.Type, Tribe> tribes = new Dictionary<Tribe.Type, Tribe>();
        readonly Dictionary<string, int> carNames = new Dictionary<string, int>();
        readonly List<Car> levelCars = new List<Car>();
        Transform prefabs;
        Matrix4x4 iso;
        Board board;
        MadCarnageBase mcb;
        Game game;
        DropZoneGamePhaseZero phaseZero;
        GameObject rocketPrefab;
        Sprite[] carFrames;
        Sprite[] rocketFrames;
        EventSystem eventSystem;
        GameObject events;
        GameObject marker;

        public Builder(Layout layout)
        {
            this.layout = layout;
        }

        public void Build()
        {
            prefabs = SceneKit.Prefabs();
            iso = IsoMatrix();
            carFrames = Sprites("CarFrame", 16);
            rocketFrames = Sprites("RocketFrame", 16);
            MakeTribes();

            // The root objects, in the order a level has them.
            MakeBoard();
            mcb = SceneKit.Add<MadCarnageBase>("MadCarnageBase");
            GameObject gameObject = SceneKit.Go("Game");
            game = gameObject.AddComponent<Game>();
            phaseZero = gameObject.AddComponent<DropZoneGamePhaseZero>();
            rocketPrefab = MakeRocketPrefab();
            MakeLevelCars();
            SceneKit.Go("Rockets");
            SimpleCameraController cameraController = MakeCamera();
            MakeBackground();
            Transform hud = SceneKit.Go("HUD", null, typeof(RectTransform), typeof(Canvas)).transform;
            eventSystem = SceneKit.Go("EventSystem", null, typeof(EventSystem), typeof(StandaloneInputModule)).GetComponent<EventSystem>();

            SetUpBase(cameraController, hud);
            SetUpGame();
            if (layout.Events != null)
            {
                events = SceneKit.Go("Events");
                layout.Events(this);
            }
        }

        // --------------------------------------------------------------------------------------
        // Board

        /// <summary>
        /// MadCarnageBase's isometric matrix (MadCarnageBase.CreateIsoMatrix): board coordinates
        /// to world, relative to the board's position.
        /// </summary>
        static Matrix4x4 IsoMatrix()
        {
            Matrix4x4 m = Matrix4x4.identity;
            m.SetTRS(Vector3.zero, Quaternion.Euler(54.746f, 0f, -45f), new Vector3(0.70711f, 0.70711f, 0.70711f));
            return m;
        }

        /// <summary>World position of board coordinates (Board.GetWorldPos for a board at the origin), z dropped.</summary>
        Vector3 World(float x, float y)
        {
            Vector3 p = iso.MultiplyPoint(new Vector3(x, y, 0f));
            return new Vector3(p.x, p.y, 0f);
        }

        Vector3 BoardCentre
        {
            get { return World(layout.Size * 0.5f, layout.Size * 0.5f); }
        }

        /// <summary>
        /// "Board": a Field per cell, the damage-number prefab, the containers of the trail and
        /// speed arrows and of the ghost cars, and the obstacles (under "Obstacles").
        /// </summary>
        void MakeBoard()
        {
            GameObject go = SceneKit.Go("Board");
            board = go.AddComponent<Board>();
            board.sizeXY = layout.Size;
            board.damageValueTextPrefab = MakeDamageValueTextPrefab();
            board.AllArrows = SceneKit.Go("AllArrows", go.transform);
            board.AllGhosts = SceneKit.Go("AllGhosts", go.transform);

            FieldArt fieldArt = new FieldArt();
            for (int x = 0; x < layout.Size; x++)
                for (int y = 0; y < layout.Size; y++)
                    MakeField(go.transform, x, y, fieldArt);

            Transform obstacles = SceneKit.Go("Obstacles", go.transform).transform;
            foreach (ObstacleSpec spec in layout.Obstacles)
                MakeObstacle(obstacles, spec);
        }

        /// <summary>The art the field overlays draw with (blank, one of each, shared by all fields).</summary>
        sealed class FieldArt
        {
            public readonly Sprite Availability = SceneKit.Sprite("FieldAvailability");
            public readonly Sprite UnderEnemyCar = SceneKit.Sprite("FieldUnderFireCar");
            public readonly Sprite UnderEmptyField = SceneKit.Sprite("FieldUnderFireEmpty");
            public readonly Sprite SelectFriendly = SceneKit.Sprite("FieldSelectFriendly");
            public readonly Sprite SelectEnemy = SceneKit.Sprite("FieldSelectEnemy");
            public readonly Sprite Dangerous = SceneKit.Sprite("FieldDangerous");
            public readonly Sprite Active = SceneKit.Sprite("FieldUnitActive");
            public readonly Sprite Cursor = SceneKit.Sprite("FieldCursor");
            public readonly Sprite DropZone = SceneKit.Sprite("FieldDropZone");
            public readonly Sprite Ghost = SceneKit.Sprite("FieldGhost");
        }

        /// <summary>
        /// One cell: at its centre, with a diamond collider over the cell (for the mouse picking),
        /// its own sprite, the overlay children and "AdditionalSpriteRenderer".
        /// </summary>
        void MakeField(Transform parent, int x, int y, FieldArt sprites)
        {
            GameObject go = SceneKit.Go("Field_" + x + "_" + y, parent, typeof(SpriteRenderer), typeof(PolygonCollider2D));
            Vector3 centre = World(x + 0.5f, y + 0.5f);
            go.transform.localPosition = centre;
            go.GetComponent<SpriteRenderer>().sortingLayerName = "obstacles";
            PolygonCollider2D collider = go.GetComponent<PolygonCollider2D>();
            collider.points = new Vector2[]
            {
                World(x, y) - centre, World(x + 1, y) - centre, World(x + 1, y + 1) - centre, World(x, y + 1) - centre
            };
            Field field = go.AddComponent<Field>();
            field.Id = new BoardPosition(x, y);

            field.availability = SceneKit.Add<FieldAvailability>("Availability", go.transform);
            field.availability.sprite = sprites.Availability;

            GameObject underFire = SceneKit.Go("UnderFire", go.transform, typeof(MeshRenderer), typeof(TextMeshPro));
            field.underFire = underFire.AddComponent<FieldUnderFire>();
            field.underFire.SpriteUnderEnemyCar = sprites.UnderEnemyCar;
            field.underFire.SpriteUnderEmptyField = sprites.UnderEmptyField;

            field.unitSelect = SceneKit.Add<FieldUnitSelect>("UnitSelect", go.transform);
            field.unitSelect.friendlySprite = sprites.SelectFriendly;
            field.unitSelect.enemySprite = sprites.SelectEnemy;

            field.unitActive = SceneKit.Add<FieldUnitActive>("UnitActive", go.transform);
            SpriteRenderer indicator = SceneKit.Add<SpriteRenderer>("Indicator", field.unitActive.transform);
            indicator.sprite = sprites.Active;

            field.dangerous = SceneKit.Add<FieldDangerous>("Dangerous", go.transform);
            field.dangerous.sprite = sprites.Dangerous;

            GameObject cursor = SceneKit.Go("CursorOver", go.transform, typeof(SpriteRenderer));
            cursor.GetComponent<SpriteRenderer>().sprite = sprites.Cursor;
            field.cursorOver = cursor.AddComponent<FieldCursorOver>();

            GameObject dropZone = SceneKit.Go("DropZone", go.transform, typeof(SpriteRenderer));
            dropZone.GetComponent<SpriteRenderer>().sprite = sprites.DropZone;
            field.dropZone = dropZone.AddComponent<FieldDropZone>();
            field.dropZone.playerIndex = layout.ZoneOwner(x, y);

            GameObject ghost = SceneKit.Go("GhostAvailability", go.transform, typeof(SpriteRenderer));
            field.ghostAvailability = ghost.AddComponent<FieldGhostAvailability>();
            field.ghostAvailability.sprite = sprites.Ghost;

            SceneKit.Go("AdditionalSpriteRenderer", go.transform, typeof(SpriteRenderer));
        }

        /// <summary>
        /// A rock (blocks moves and shots) or a low obstacle (blocks moves only): a debug sprite on
        /// the obstacle, its art on the child "View". Obstacles cannot be shot or destroyed.
        /// </summary>
        void MakeObstacle(Transform parent, ObstacleSpec spec)
        {
            GameObject go = SceneKit.Go("Obstacle_" + spec.X + "_" + spec.Y, parent, typeof(SpriteRenderer));
            go.GetComponent<SpriteRenderer>().sprite = SceneKit.Sprite("ObstacleDebug");
            go.transform.localPosition = World(spec.X + 0.5f, spec.Y + 0.5f);
            SpriteRenderer view = SceneKit.Add<SpriteRenderer>("View", go.transform);
            view.sprite = SceneKit.Sprite(spec.BlockShot ? "Rock" : "Barrier");
            view.sortingLayerName = "obstacles";

            Obstacle obstacle = go.AddComponent<Obstacle>();
            obstacle.viewSprite = view;
            obstacle.boardPosition = new BoardPosition(spec.X, spec.Y);
            obstacle.lastBoardPosition = new BoardPosition(spec.X, spec.Y);
            obstacle.BlockMove = true;
            obstacle.BlockShot = spec.BlockShot;
            obstacle.CanBeShoted = false;
            obstacle.CanBeDestroy = false;
            obstacle.ExplodeOnDestroy = false;
        }

        /// <summary>The floating damage number (TextMesh + DamageValueText; its MeshRenderer takes the sorting layer).</summary>
        GameObject MakeDamageValueTextPrefab()
        {
            return SceneKit.Go("DamageValueText", prefabs, typeof(MeshRenderer), typeof(TextMesh), typeof(DamageValueText));
        }

        // --------------------------------------------------------------------------------------
        // Tribes, players, cars

        void MakeTribes()
        {
            tribes[Tribe.Type.Hero] = MakeTribe(Tribe.Type.Hero, "Road Heroes", "HERO", new Color(0.2f, 0.6f, 1f, 1f));
            tribes[Tribe.Type.Scavengers] = MakeTribe(Tribe.Type.Scavengers, "Scavengers", "SCAV", new Color(1f, 0.45f, 0.1f, 1f));
            tribes[Tribe.Type.Nomads1] = MakeTribe(Tribe.Type.Nomads1, "Sand Nomads", "NOMADS", new Color(0.95f, 0.85f, 0.2f, 1f));
            tribes[Tribe.Type.Nomads2] = MakeTribe(Tribe.Type.Nomads2, "Night Nomads", "NIGHT", new Color(0.7f, 0.3f, 0.9f, 1f));
        }

        static Tribe MakeTribe(Tribe.Type type, string name, string shortName, Color color)
        {
            Tribe tribe = SceneKit.Asset<Tribe>(type.ToString());
            tribe.type = type;
            tribe.Name = name;
            tribe.ShortName = shortName;
            tribe.Color = color;
            return tribe;
        }

        /// <summary>
        /// Player 0 is the human (on input device 0), player 1 the AI; in a skirmish the Game
        /// takes who drives each side from the loader. The drop zones are the layout's.
        /// </summary>
        Player MakePlayer(int id)
        {
            Player player = new Player();
            player.ID = id;
            player.tribe = tribes[layout.Tribes[id]];
            player.avatar = id == 0 ? MCPlayerHID.AvatarEnum.Human : MCPlayerHID.AvatarEnum.AI;
            player.HidID = id == 0 ? 0 : -1;
            player.gameStat.PlayerName = player.tribe.Name;
            player.gameStat.PlayerColor = player.tribe.Color;
            foreach (BoardPosition p in layout.DropZones[id])
                player.AddDropZoneField(new BoardPosition(p.x, p.y));
            return player;
        }

        /// <summary>
        /// The cars a campaign level starts with (a skirmish has none: they are deployed), with
        /// what the layout adds: boss, scripted route, tutorial overrides; hidden ones inactive.
        /// </summary>
        void MakeLevelCars()
        {
            foreach (CarSpec spec in layout.Cars)
            {
                Car car = MakeCar(null, tribes[layout.Tribes[spec.Owner]], spec.Type);
                car.boardPosition = new BoardPosition(spec.X, spec.Y);
                car.lastBoardPosition = new BoardPosition(spec.X - spec.SpeedX, spec.Y - spec.SpeedY);
                car.transform.localPosition = World(spec.X + 0.5f, spec.Y + 0.5f);
                car.IsBoss = spec.Boss;
                if (spec.Boss && spec.Type == Car.CarType.Berserk)
                    MakeWeapon(car, CarWeapon.Dir.Rear, 0, 2.5f, 45, 1);
                if (spec.Route != null)
                {
                    AIWaypoints route = car.gameObject.AddComponent<AIWaypoints>();
                    route.ShootAuto = spec.ShootAuto;
                    BoardPosition from = car.boardPosition;
                    foreach (BoardPosition to in spec.Route)
                    {
                        route.Waypoints.Add(new CarWayPoint(board, from, to));
                        from = to;
                    }
                }
                if (spec.MaxHP > 0f)
                    car.gameObject.AddComponent<TutorialCarForceMaxHP>().MaxHP = spec.MaxHP;
                if (spec.Damage >= 0f)
                    car.gameObject.AddComponent<TutorialCarForceWeaponDamage>().Damage = spec.Damage;
                car.gameObject.SetActive(!spec.Hidden);
                levelCars.Add(car);
            }
        }

        /// <summary>A name per tribe and type, numbered from the second car of a kind: "ScavengersFighter2".</summary>
        string CarName(Tribe tribe, Car.CarType type)
        {
            string name = tribe.type.ToString() + type;
            carNames.TryGetValue(name, out int count);
            carNames[name] = ++count;
            return count == 1 ? name : name + count;
        }

        /// <summary>
        /// A car (in the level when parent is null, else a prefab): Car, CarArmour and an
        /// AudioSource on the root, the 16-frame view "View" and its weapons. Stats are the
        /// garage's base stats (ApplyUpgrades sets them again at start): Fighter a front gun,
        /// Heavy a gun on each side, Berserk no gun but rams.
        /// </summary>
        Car MakeCar(Transform parent, Tribe tribe, Car.CarType type)
        {
            GameObject go = SceneKit.Go(parent == null ? CarName(tribe, type) : tribe.type.ToString() + type, parent, typeof(AudioSource));
            Car car = go.AddComponent<Car>();
            CarArmour armour = go.AddComponent<CarArmour>();
            car.armour = armour;
            car.myAudio = go.GetComponent<AudioSource>();
            car.carType = type;
            car.tribe = tribe;
            car.RocketPrefab = rocketPrefab;
            car.MaxNumberOfRockets = 1;
            car.ShowHPBar = true;
            car.BlockMove = true;
            car.BlockShot = true;
            car.CanBeShoted = true;
            car.CanSlowDown = true;
            car.MoveRange = 1;
            car.MaxSteerAngle = 90;

            GameObject viewGo = SceneKit.Go("View", go.transform, typeof(SpriteRenderer));
            viewGo.GetComponent<SpriteRenderer>().sortingLayerName = "Car";
            car.view = viewGo.AddComponent<CarView>();
            car.view.frames = carFrames;

            switch (type)
            {
                case Car.CarType.Fighter:
                    car.MaxSpeed = 4.2f;
                    car.MaxHealth = 2;
                    MakeWeapon(car, CarWeapon.Dir.Front, 0, 4.2f, 45, 2);
                    break;
                case Car.CarType.Heavy:
                    car.MaxSpeed = 2.5f;
                    car.MaxHealth = 3;
                    MakeWeapon(car, CarWeapon.Dir.Left, 0, 2.5f, 45, 2);
                    MakeWeapon(car, CarWeapon.Dir.Right, 1, 2.5f, 45, 2);
                    break;
                case Car.CarType.Berserk:
                    car.MaxSpeed = 4.2f;
                    car.MaxHealth = 2;
                    car.CanRam = true;
                    armour.Front = 2;
                    armour.Side = 1;
                    break;
            }
            car.CurrentHealth = car.MaxHealth;
            return car;
        }

        /// <summary>
        /// A weapon child with its field of fire two levels below it (WeaponFieldOfFire finds the
        /// weapon as its parent's parent). owner and fof are set, as a scene would have them, so
        /// the car can hide the fields of fire in its first Start before the weapons' own Start.
        /// </summary>
        static void MakeWeapon(Car car, CarWeapon.Dir dir, byte id, float distance, float angle, float damage)
        {
            CarWeapon weapon = SceneKit.Add<CarWeapon>("Weapon" + dir, car.transform);
            weapon.dir = dir;
            weapon.Id = id;
            weapon.Distance = distance;
            weapon.Angle = angle;
            weapon.Damage = damage;
            weapon.BaseShotsOnTurn = 1;
            weapon.ShotsOnTurn = 1;
            weapon.BulletRadius = 0.05f;
            weapon.owner = car;

            Transform anchor = SceneKit.Go("FieldOfFireAnchor", weapon.transform).transform;
            GameObject fof = SceneKit.Go("FieldOfFire", anchor, typeof(MeshFilter), typeof(MeshRenderer));
            fof.GetComponent<MeshFilter>().mesh = new Mesh { name = "FieldOfFireQuad" };
            fof.GetComponent<MeshRenderer>().enabled = false;
            weapon.fof = fof.AddComponent<WeaponFieldOfFire>();
        }

        /// <summary>The rocket a car launches: Rocket + AudioSource, the 16-frame "View", the trail particles.</summary>
        GameObject MakeRocketPrefab()
        {
            GameObject go = SceneKit.Go("Rocket", prefabs, typeof(AudioSource));
            Rocket rocket = go.AddComponent<Rocket>();
            rocket.Damage = 3;
            rocket.MaxSpeed = 6;
            rocket.MaxSteerAngle = 45;
            rocket.MoveRange = 1;
            rocket.MaxHealth = 1;
            rocket.CurrentHealth = 1;
            rocket.IsFlying = true;
            rocket.CanBeShoted = false;
            rocket.BlockShot = false;
            rocket.BlockMove = false;

            GameObject view = SceneKit.Go("View", go.transform, typeof(SpriteRenderer));
            rocket.view = view.AddComponent<RocketView>();
            rocket.view.frames = rocketFrames;

            rocket.trailParticleSystem = SceneKit.Go("Trail", go.transform, typeof(ParticleSystem));
            SceneKit.Go("Smoke", rocket.trailParticleSystem.transform, typeof(ParticleSystem));
            return go;
        }

        // --------------------------------------------------------------------------------------
        // Camera and background

        /// <summary>"Main Camera" over the board centre, z = -10, with the controller that keeps it on the background.</summary>
        SimpleCameraController MakeCamera()
        {
            GameObject go = SceneKit.Go("Main Camera", null, typeof(Camera), typeof(AudioSource));
            go.GetComponent<Camera>().orthographicSize = CameraSize;
            Vector3 centre = BoardCentre;
            go.transform.localPosition = new Vector3(centre.x, centre.y, -10f);
            SimpleCameraController controller = go.AddComponent<SimpleCameraController>();
            controller.MoveCameraTimeCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
            controller.MoveEnabled = true;
            controller.ScrollEnabled = true;
            return controller;
        }

        /// <summary>
        /// "Background": LevelBackgroundGfx with a sprite as large as the camera's view at size 6,
        /// centred on the board (the camera starts fully zoomed out, so it shows the whole board).
        /// </summary>
        void MakeBackground()
        {
            GameObject go = SceneKit.Go("Background", null, typeof(SpriteRenderer));
            Vector3 centre = BoardCentre;
            go.transform.localPosition = new Vector3(centre.x, centre.y, 1f);
            float aspect = (float)UnityEngine.Screen.width / UnityEngine.Screen.height;
            Sprite sprite = new Sprite { name = "LevelBackground", bounds = new Bounds(Vector3.zero, new Vector3(2f * CameraSize * aspect, 2f * CameraSize, 0f)) };
            SpriteRenderer renderer = go.GetComponent<SpriteRenderer>();
            renderer.sprite = sprite;
            renderer.sortingLayerName = "Background";
            go.AddComponent<LevelBackgroundGfx>();
        }

        // --------------------------------------------------------------------------------------
        // MadCarnageBase

        /// <summary>Every field of MadCarnageBase: prefabs, materials, particles, HUDs, sounds and the menus.</summary>
        void SetUpBase(SimpleCameraController cameraController, Transform hud)
        {
            mcb.arrowPrefab = MakeArrowPrefab();
            mcb.speedArrowPrefab = MakeSpeedArrowPrefab();
            mcb.materials = new Material[6];
            for (int i = 0; i < mcb.materials.Length; i++)
                mcb.materials[i] = new Material { name = "Material" + i };
            mcb.GhostMaterial = new Material { name = "GhostMaterial" };
            mcb.WayPointsArrowColor = new Color(1f, 0.92f, 0.016f, 1f);
            mcb.FieldOfFireColor = new Color(1f, 0f, 0f, 0.5f);
            mcb.ObstacleCircleSprite = SceneKit.Sprite("ObstacleCircle");
            mcb.ObsRepBlockMoveAndShot = Sprites("RockReplacement", 3);
            mcb.ObsRepBlockMove = Sprites("BarrierReplacement", 2);
            mcb.ObstacleReplacementPrefab = SceneKit.Go("ObstacleReplacement", prefabs, typeof(SpriteRenderer), typeof(ObstacleReplacement));

            mcb.GunFireParticles = Particles("GunFireParticles");
            mcb.BulletsParticles = Particles("BulletsParticles");
            mcb.ImpactsParticles = Particles("ImpactsParticles");
            mcb.CarExplosionParticles = Particles("CarExplosionParticles");
            mcb.CarExplosionParticles.AddComponent<AudioSource>();
            mcb.ObstacleDestroyParticles = Particles("ObstacleDestroyParticles");
            mcb.CarDirtDustParticles = Particles("CarDirtDustParticles");
            SceneKit.Go("Dust", mcb.CarDirtDustParticles.transform, typeof(ParticleSystem));
            mcb.CarDirtStonesParticles = Particles("CarDirtStonesParticles");

            mcb.figherParticlePos = FighterParticlePos("FighterParticlePos");
            mcb.bossParticlePos = FighterParticlePos("BossParticlePos");
            mcb.heavyParticlePos = HeavyParticlePos("HeavyParticlePos");
            mcb.rocketParticlePos = HeavyParticlePos("RocketParticlePos");

            mcb.hpBarPrefab = MakeHPBarPrefab();
            GameObject trails = SceneKit.Go("TireTrails", prefabs, typeof(TrailRenderer));
            mcb.TireTrailsPrefab2 = trails.AddComponent<TireTrails>();
            SetClips();

            mcb.cameraController = cameraController;
            GamePauseMenu pauseMenu = MakePauseMenu(hud);
            TurnInfoTextBackground banner = TurnInfoBanner(hud);
            mcb.hudGame = MakeGameHud(hud, banner);
            mcb.gameHudSwitch = MakeGameHudSwitch(hud, banner);
            mcb.hudComics = MakeComics(hud);
            mcb.hudTutorial = MakeTutorialHud(hud);

            SceneKit.Serialized(mcb, "m_eventSystem", eventSystem);
            SceneKit.Serialized(mcb, "m_gamePauseMenu", pauseMenu);
            SceneKit.Serialized(mcb, "m_gameRestartMenu", MakeRestartMenu(hud));
            SceneKit.Serialized(mcb, "m_gameResultBox_ASDF", MakeResultBox(hud, pauseMenu));
            SceneKit.Serialized(mcb, "m_exitConfirmation", MakeExitConfirmation(hud));
            SceneKit.Serialized(mcb, "m_controlsPanel", MakeControlsPanel(hud, pauseMenu));
        }

        void SetClips()
        {
            mcb.AudioSourceEngineFighter = SceneKit.Clip("EngineFighter");
            mcb.AudioSourceEngineHeavy = SceneKit.Clip("EngineHeavy");
            mcb.AudioSourceEngineBerserk = SceneKit.Clip("EngineBerserk");
            mcb.AudioSourceShotsFighter = SceneKit.Clip("ShotsFighter");
            mcb.AudioSourceShotsHeavy = SceneKit.Clip("ShotsHeavy");
            mcb.AudioSourceShotsBoss = SceneKit.Clip("ShotsBoss");
            mcb.AudioSourceRam = SceneKit.Clip("Ram");
            mcb.AudioSourceExplosion = SceneKit.Clip("Explosion");
            mcb.AudioSourceCursorOverField = SceneKit.Clip("CursorOverField");
            mcb.AudioSourceCarGhostOverField = SceneKit.Clip("CarGhostOverField");
            mcb.AudioSourceUnitChanged = SceneKit.Clip("UnitChanged");
            mcb.AudioSourceRocketLaunched = SceneKit.Clip("RocketLaunched");
            mcb.AudioSourceRocketEngine = SceneKit.Clip("RocketEngine");
            mcb.AudioSourceExplosionCar = SceneKit.Clip("ExplosionCar");
            mcb.AudioSourceExplosionRocket = SceneKit.Clip("ExplosionRocket");
            mcb.AudioSourceKlikJ = SceneKit.Clip("KlikJ");
            mcb.AudioSourceKlikB = SceneKit.Clip("KlikB");
        }

        /// <summary>The trail arrow left behind a moving car: an Arrow over a sprite.</summary>
        GameObject MakeArrowPrefab()
        {
            GameObject go = SceneKit.Go("Arrow", prefabs, typeof(SpriteRenderer));
            go.GetComponent<SpriteRenderer>().sprite = SceneKit.Sprite("Arrow");
            go.AddComponent<Arrow>();
            return go;
        }

        /// <summary>
        /// A car's speed arrow: SpeedArrow, and below it the nodes root with 12 nodes (longer than
        /// any speed: SpeedArrowNodesRoot.setLength takes lengths 1..11).
        /// </summary>
        GameObject MakeSpeedArrowPrefab()
        {
            GameObject go = SceneKit.Go("SpeedArrow", prefabs);
            go.AddComponent<SpeedArrow>();
            SpeedArrowNodesRoot root = SceneKit.Add<SpeedArrowNodesRoot>("Nodes", go.transform);
            root.nodes = new List<SpeedArrowNode>();
            Sprite sprite = SceneKit.Sprite("SpeedArrowNode");
            for (int i = 0; i < 12; i++)
            {
                GameObject node = SceneKit.Go("Node" + i, root.transform, typeof(SpriteRenderer));
                node.GetComponent<SpriteRenderer>().sprite = sprite;
                node.transform.localPosition = new Vector3(i * 0.5f, 0f, 0f);
                root.nodes.Add(node.AddComponent<SpeedArrowNode>());
            }
            return go;
        }

        /// <summary>A particle prefab: an object with a ParticleSystem.</summary>
        GameObject Particles(string name)
        {
            return SceneKit.Go(name, prefabs, typeof(ParticleSystem));
        }

        /// <summary>Muzzle points of a two-gun car: children Frame0..Frame15, each with "Left" and "Right".</summary>
        CarFighterViewSetParticlesPos FighterParticlePos(string name)
        {
            GameObject go = SceneKit.Go(name, prefabs, typeof(SpriteRenderer));
            CarFighterViewSetParticlesPos pos = go.AddComponent<CarFighterViewSetParticlesPos>();
            pos.frames = carFrames;
            pos.framesObjects = new List<GameObject>();
            for (int frame = 0; frame < 16; frame++)
            {
                GameObject frameGo = SceneKit.Go("Frame" + frame, go.transform);
                MuzzlePoint("Left", frameGo.transform, frame, -0.1f);
                MuzzlePoint("Right", frameGo.transform, frame, 0.1f);
                pos.framesObjects.Add(frameGo);
            }
            return pos;
        }

        /// <summary>Muzzle points of a side-gun car (and the rocket's nozzle): Frame0..Frame15 with Left0..2 and Right0..2.</summary>
        CarHeavyViewSetParticlesPos HeavyParticlePos(string name)
        {
            GameObject go = SceneKit.Go(name, prefabs, typeof(SpriteRenderer));
            CarHeavyViewSetParticlesPos pos = go.AddComponent<CarHeavyViewSetParticlesPos>();
            pos.frames = carFrames;
            pos.framesObjects = new List<GameObject>();
            for (int frame = 0; frame < 16; frame++)
            {
                GameObject frameGo = SceneKit.Go("Frame" + frame, go.transform);
                for (int i = 0; i < 3; i++)
                {
                    MuzzlePoint("Left" + i, frameGo.transform, frame, -0.15f + 0.1f * i);
                    MuzzlePoint("Right" + i, frameGo.transform, frame, 0.15f - 0.1f * i);
                }
                pos.framesObjects.Add(frameGo);
            }
            return pos;
        }

        /// <summary>A muzzle point turned with the view frame (22.5 degrees a frame), offset sideways.</summary>
        static void MuzzlePoint(string name, Transform frame, int frameIndex, float side)
        {
            float angle = frameIndex * 22.5f * Mathf.Deg2Rad;
            Vector3 forward = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle) * 0.5f, 0f) * 0.25f;
            Vector3 across = new Vector3(-Mathf.Sin(angle), Mathf.Cos(angle) * 0.5f, 0f) * side;
            SceneKit.Go(name, frame).transform.localPosition = forward + across;
        }

        /// <summary>The HP bar a car gets at start, with its "RocketIndicator" and "RamCrashIndicator".</summary>
        HPBar MakeHPBarPrefab()
        {
            GameObject go = SceneKit.Go("HPBar", prefabs);
            SceneKit.Go("RocketIndicator", go.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>().sprite = SceneKit.Sprite("RocketIndicator");
            SceneKit.Go("RamCrashIndicator", go.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>().sprite = SceneKit.Sprite("RamCrashIndicator");
            HPBar bar = go.AddComponent<HPBar>();
            bar.fullLinkSprite = SceneKit.Sprite("HPLinkFull");
            bar.emptyLinkSprite = SceneKit.Sprite("HPLinkEmpty");
            return bar;
        }

        // --------------------------------------------------------------------------------------
        // Game

        /// <summary>
        /// The Game's players and flags, and the deployment phase: used on skirmish maps (2 cars
        /// a side, of the three types), off in the campaign. The 12 car prefabs are in the holder.
        /// </summary>
        void SetUpGame()
        {
            game.players = new List<Player> { MakePlayer(0), MakePlayer(1) };
            game.TutorialDisableCarUpgrades = layout.Tutorial;
            game.forceDontCreateTrails = false;
            game.AIMovesTreeRoot = null;

            phaseZero.Use = layout.IsSkirmish;
            phaseZero.NumberOfCarsToDeploy = 2;
            phaseZero.NumberOfFighters = 1;
            phaseZero.NumberOfHeavies = 1;
            phaseZero.NumberOfBerserks = 1;
            phaseZero.BoardCenter = new BoardPosition(layout.Size / 2, layout.Size / 2);

            Dictionary<string, GameObject> cars = new Dictionary<string, GameObject>();
            foreach (Tribe.Type tribe in AllTribes)
                foreach (Car.CarType type in CarTypes)
                    cars[tribe.ToString() + type] = MakeCar(prefabs, tribes[tribe], type).gameObject;
            phaseZero.HeroFighterPrefab = cars["HeroFighter"];
            phaseZero.HeroHeavyPrefab = cars["HeroHeavy"];
            phaseZero.HeroBerserkPrefab = cars["HeroBerserk"];
            phaseZero.ScavengersFighterPrefab = cars["ScavengersFighter"];
            phaseZero.ScavengersHeavyPrefab = cars["ScavengersHeavy"];
            phaseZero.ScavengersBerserkPrefab = cars["ScavengersBerserk"];
            phaseZero.Nomads1FighterPrefab = cars["Nomads1Fighter"];
            phaseZero.Nomads1HeavyPrefab = cars["Nomads1Heavy"];
            phaseZero.Nomads1BerserkPrefab = cars["Nomads1Berserk"];
            phaseZero.Nomads2FighterPrefab = cars["Nomads2Fighter"];
            phaseZero.Nomads2HeavyPrefab = cars["Nomads2Heavy"];
            phaseZero.Nomads2BerserkPrefab = cars["Nomads2Berserk"];
        }

        // --------------------------------------------------------------------------------------
        // HUD

        /// <summary>
        /// GameHud (its parent, the HUD canvas, is active): the unit panel, "Pause", "NextTurn",
        /// and references to the turn banner and the deployment HUD, which sit beside it on the
        /// canvas because the pad HUD uses them too (GameHud.Set switches GameHud off for a pad).
        /// GameHud.gameHudSwitch stays unset: GameHud.Set picks it by the input device.
        /// </summary>
        GameHud MakeGameHud(Transform hud, TurnInfoTextBackground banner)
        {
            GameObject go = SceneKit.Ui("GameHud", hud);
            GameHud gameHud = go.AddComponent<GameHud>();
            gameHud.ac = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            gameHud.unitHUD = MakeUnitHud(go.transform);
            gameHud.PauseButton = SceneKit.Button<MCUIButton>("Pause", go.transform, mcb.OnGamePausePressed, "Pause");
            gameHud.NextTurnButton = SceneKit.Button<MCUIButton>("NextTurn", go.transform, gameHud.unitHUD.OnNextTurnButtonClicked, "Next turn");
            Indicator(gameHud.NextTurnButton.transform);

            gameHud.turnInfoTextBackground = banner;
            gameHud.TurnInfoText = banner.GetComponentInChildren<Text>(true);
            gameHud.dropZoneHUD = MakeDropZoneHud(hud);
            return gameHud;
        }

        /// <summary>
        /// The turn banner: TurnInfoTextBackground sliding a child "TurnInfoText" (Text +
        /// TurnInfoText). It sits beside the two HUDs and serves both: with a pad, GameHud.Set
        /// switches GameHud off but keeps writing the turn through the banner.
        /// </summary>
        static TurnInfoTextBackground TurnInfoBanner(Transform hud)
        {
            GameObject go = SceneKit.Ui("TurnInfoTextBackground", hud);
            go.AddComponent<Image>();
            TurnInfoTextBackground background = go.AddComponent<TurnInfoTextBackground>();
            background.ShowHideTimeMod = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            Text text = SceneKit.Text("TurnInfoText", go.transform);
            TurnInfoText info = text.gameObject.AddComponent<TurnInfoText>();
            info.WithMousePosition = new Vector3(0f, 8f, 0f);
            info.WithPadPosition = new Vector3(0f, 40f, 0f);
            return background;
        }

        /// <summary>The unit panel: the current car's type ("CurrentUnitInfo"), "LaunchRocket" and "NextUnit".</summary>
        UnitHUD MakeUnitHud(Transform parent)
        {
            GameObject go = SceneKit.Ui("UnitHUD", parent);
            UnitHUD unitHUD = go.AddComponent<UnitHUD>();
            unitHUD.ShowYAnim = AnimationCurve.Linear(0f, -150f, 1f, 10f);
            unitHUD.CurrentUnitInfo = CarInfo("CurrentUnitInfo", go.transform);
            unitHUD.LaunchRocketButton = SceneKit.Button<MCUIButton>("LaunchRocket", go.transform, unitHUD.OnLaunchRocketButtonClicked, "Launch rocket");
            Indicator(unitHUD.LaunchRocketButton.transform);
            unitHUD.NextUnitButton = SceneKit.Button<MCUIButton>("NextUnit", go.transform, unitHUD.OnNextUnitButtonClicked, "Next unit");
            return unitHUD;
        }

        /// <summary>Car type panel: an "Icon" child (Image) and the type's name.</summary>
        static GameHUDSwitchCarInfo CarInfo(string name, Transform parent)
        {
            GameObject go = SceneKit.Ui(name, parent);
            SceneKit.Ui("Icon", go.transform).AddComponent<Image>();
            SceneKit.Text(name + "Text", go.transform);
            GameHUDSwitchCarInfo info = go.AddComponent<GameHUDSwitchCarInfo>();
            info.FighterIcon = SceneKit.Sprite("FighterIcon");
            info.HeavyIcon = SceneKit.Sprite("HeavyIcon");
            info.BerserkIcon = SceneKit.Sprite("BerserkIcon");
            return info;
        }

        /// <summary>
        /// The deployment HUD: a column of buttons per player ("Deploy0Fighter", "Deploy0Heavy",
        /// "Deploy0Berserk", "Deploy0Random" and "Cancel0"; the same with 1). It hides itself
        /// when the deployment phase is not running.
        /// </summary>
        DropZoneHUD MakeDropZoneHud(Transform parent)
        {
            GameObject go = SceneKit.Ui("DropZoneHUD", parent);
            DropZoneHUD dropZoneHUD = go.AddComponent<DropZoneHUD>();
            SceneKit.Serialized(dropZoneHUD, "m_eventSystem", eventSystem);
            dropZoneHUD.player0CarDeployButtons = DeployButtons(go.transform, 0);
            dropZoneHUD.player1CarDeployButtons = DeployButtons(go.transform, 1);
            return dropZoneHUD;
        }

        static PlayerCarDeployButtons DeployButtons(Transform parent, int player)
        {
            GameObject go = SceneKit.Ui("Player" + player + "CarDeployButtons", parent);
            PlayerCarDeployButtons buttons = go.AddComponent<PlayerCarDeployButtons>();
            buttons.PlayerIndex = player;
            buttons.m_firstSelectedItem = DeployButton(go.transform, player, Car.CarType.Fighter, "Fighter");
            DeployButton(go.transform, player, Car.CarType.Heavy, "Heavy");
            DeployButton(go.transform, player, Car.CarType.Berserk, "Berserk");
            DeployButton(go.transform, player, Car.CarType.Undef, "Random");

            MCUIButton cancel = SceneKit.Button<MCUIButton>("Cancel" + player, go.transform, null, "Cancel");
            CarDeployCancelButton cancelButton = cancel.gameObject.AddComponent<CarDeployCancelButton>();
            cancelButton.PlayerIndex = player;
            buttons.cancelButton = cancelButton;
            return buttons;
        }

        /// <summary>A deploy button (CarDeployButton adds its own click listener) with its "CarNumberText".</summary>
        static MCUIButton DeployButton(Transform parent, int player, Car.CarType type, string label)
        {
            MCUIButton button = SceneKit.Button<MCUIButton>("Deploy" + player + label, parent, null, label);
            SceneKit.Text("CarNumberText", button.transform);
            CarDeployButton deploy = button.gameObject.AddComponent<CarDeployButton>();
            deploy.PlayerIndex = player;
            deploy.CarType = type;
            return button;
        }

        /// <summary>
        /// The pad HUD (GameHUDSwitch): unit panel, next-turn and pause infos with their slide-in
        /// hints, the shared turn banner. GameHud.Set switches it off for mouse and touch.
        /// </summary>
        GameHUDSwitch MakeGameHudSwitch(Transform hud, TurnInfoTextBackground banner)
        {
            GameObject go = SceneKit.Ui("GameHUDSwitch", hud);
            GameHUDSwitch hudSwitch = go.AddComponent<GameHUDSwitch>();
            hudSwitch.ac = AnimationCurve.Linear(0f, 0f, 1f, 1f);

            GameObject unit = SceneKit.Ui("SwitchUnitHUD", go.transform);
            GameHUDSwitchUnitHUD unitHUD = unit.AddComponent<GameHUDSwitchUnitHUD>();
            unitHUD.ShowYAnim = AnimationCurve.Linear(0f, -150f, 1f, 10f);
            unitHUD.carInfo = CarInfo("SwitchCarInfo", unit.transform);
            unitHUD.rocketInfo = SceneKit.Ui("SwitchRocketInfo", unit.transform).AddComponent<GameHUDSwitchRocketInfo>();
            GameObject rocketIcon = SceneKit.Ui("SwitchRocketIcon", unit.transform);
            SceneKit.Ui("RocketIconImage", rocketIcon.transform).AddComponent<Image>();
            unitHUD.rocketIcon = rocketIcon.AddComponent<HudSwitchRocketIcon>();
            unitHUD.rocketIcon.enableIcon = SceneKit.Sprite("RocketIconOn");
            unitHUD.rocketIcon.disableIcon = SceneKit.Sprite("RocketIconOff");
            hudSwitch.gameHUDSwitchUnitHUD = unitHUD;

            hudSwitch.nextTurnButtonInfo = ButtonInfo<NextTurnButtonInfo, ControlsNextTurn>("NextTurn", go.transform);
            hudSwitch.pauseButtonInfo = ButtonInfo<PauseButtonInfo, ControlsPause>("Pause", go.transform);

            hudSwitch.turnInfoTextBackground = banner;
            return hudSwitch;
        }

        /// <summary>A pad hint that slides in from y 70 (ControlsButton).</summary>
        /// <summary>A pad HUD button's info: its icons, image, flash and slide-in controls hint.</summary>
        static T ButtonInfo<T, TControls>(string name, Transform parent) where T : NextTurnButtonInfo where TControls : ControlsButton
        {
            GameObject go = SceneKit.Ui(name + "ButtonInfo", parent);
            T info = go.AddComponent<T>();
            info.enableIcon = SceneKit.Sprite(name + "On");
            info.disableIcon = SceneKit.Sprite(name + "Off");
            info.buttonImage = SceneKit.Ui(name + "Image", go.transform).AddComponent<Image>();
            info.buttonFlashImage = SceneKit.Ui(name + "Flash", go.transform).AddComponent<Image>();
            info.controls = ControlsHint<TControls>(name + "Controls", go.transform);
            return info;
        }

        static T ControlsHint<T>(string name, Transform parent) where T : ControlsButton
        {
            GameObject go = SceneKit.Ui(name, parent);
            go.AddComponent<Image>();
            T hint = go.AddComponent<T>();
            hint.ShowYAnim = AnimationCurve.Linear(0f, 70f, 1f, 0f);
            return hint;
        }

        /// <summary>The comics viewer (hidden until a level plays a comic): page image, text page, "ComicsPrev"/"ComicsNext".</summary>
        HudComics MakeComics(Transform hud)
        {
            GameObject go = SceneKit.Ui("HudComics", hud);
            HudComics comics = go.AddComponent<HudComics>();
            comics.image = SceneKit.Ui("ComicsImage", go.transform).AddComponent<Image>();
            GameObject scroll = SceneKit.Ui("ComicsScroll", go.transform);
            SceneKit.Serialized(comics, "m_bigTextScrollRect", scroll.AddComponent<ScrollRect>());
            comics.bigText = SceneKit.Ui("ComicsText", scroll.transform).AddComponent<TextMeshProUGUI>();
            comics.TextPageBackgroundSprite = SceneKit.Sprite("ComicsTextPage");
            comics.m_PrevButton = SceneKit.Button("ComicsPrev", go.transform, comics.OnPrevPageButtonPressed, "<");
            SceneKit.Button("ComicsNext", go.transform, comics.OnNextPageButtonPressed, ">");
            go.SetActive(false);
            return comics;
        }

        /// <summary>
        /// The tutorial HUD (MadCarnageBase hides it in Awake): the two hint lines
        /// "TextTopBackground"/"TextBottomBackground", the flashing indicator and the continue
        /// indicators; beside it the rules popup with "GotIt", which an event may open while the
        /// HUD is hidden (GameEventTutorialMoveAndShot at the first frame).
        /// </summary>
        TutorialHUD MakeTutorialHud(Transform hud)
        {
            GameObject go = SceneKit.Ui("TutorialHUD", hud);
            TutorialHUD tutorial = go.AddComponent<TutorialHUD>();
            TutorialLine("TextTopBackground", go.transform);
            TutorialLine("TextBottomBackground", go.transform);

            GameObject rules = SceneKit.Ui("RulesPopup", hud);
            TutorialRulesPopup popup = rules.AddComponent<TutorialRulesPopup>();
            SlideablePopup panel = Popup<SlideablePopup>("RulesPanel", rules.transform);
            popup.pauseMenuPanel = panel;
            popup.TitleText = SceneKit.Text("RulesTitle", panel.transform);
            popup.ContentImage = SceneKit.Ui("RulesImage", panel.transform).AddComponent<Image>();
            popup.ContentText = SceneKit.Text("RulesContent", panel.transform);
            popup.GotItButton = SceneKit.Button("GotIt", panel.transform, tutorial.OnHidePopupButtonClick, "Got it");
            panel.m_FirstSelected = popup.GotItButton;
            tutorial.RulesPopup = popup;

            tutorial.indicator = Indicator(go.transform);
            GameObject continueIndicator = SceneKit.Ui("ContinueIndicator", go.transform);
            tutorial.continueIndicator = continueIndicator.AddComponent<TutorialContinueIndicator>();
            tutorial.continueIndicatorPC = SceneKit.Ui("ContinueIndicatorPC", continueIndicator.transform);
            tutorial.continueIndicatorSwitch = SceneKit.Ui("ContinueIndicatorSwitch", continueIndicator.transform);
            continueIndicator.SetActive(false);
            return tutorial;
        }

        /// <summary>A tutorial's flashing indicator, hidden: "Indicator" with an Image (on the HUD's buttons too).</summary>
        static TutorialButtonIndicator Indicator(Transform parent)
        {
            GameObject go = SceneKit.Ui("Indicator", parent);
            go.AddComponent<Image>();
            TutorialButtonIndicator indicator = go.AddComponent<TutorialButtonIndicator>();
            go.SetActive(false);
            return indicator;
        }

        /// <summary>A tutorial hint line: TutorialText with its Text and the button icon image (hidden).</summary>
        static void TutorialLine(string name, Transform parent)
        {
            GameObject go = SceneKit.Ui(name, parent);
            go.AddComponent<Image>();
            SceneKit.Text(name + "Text", go.transform);
            TutorialText line = go.AddComponent<TutorialText>();
            line.baseIconSprite = SceneKit.Sprite("TutorialButtonIcon");
            line.SwitchButtonSprite = SceneKit.Ui(name + "Icon", go.transform).AddComponent<Image>();
            line.SwitchButtonSprite.gameObject.SetActive(false);
        }

        // --------------------------------------------------------------------------------------
        // In-game menus

        /// <summary>
        /// A sliding panel, inactive until shown: the popup slides its own rect, with linear
        /// curves, no backdrop.
        /// </summary>
        static T Popup<T>(string name, Transform parent) where T : SlideablePopup
        {
            GameObject go = SceneKit.Ui(name, parent);
            go.AddComponent<Image>();
            T popup = go.AddComponent<T>();
            SceneKit.Serialized(popup, "m_PopupRect", go.GetComponent<RectTransform>());
            SceneKit.Serialized(popup, "m_PopupAnimationCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f));
            SceneKit.Serialized(popup, "m_BackdropAnimationCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f));
            go.SetActive(false);
            return popup;
        }

        /// <summary>
        /// The pause menu ("Pause" opens it): "Resume", "Restart", "Garage", "Exit" (asks first),
        /// the toggles "Music", "Sound", "FastAnimation" (their labels are the toggle texts) and
        /// "Controls".
        /// </summary>
        static GamePauseMenu MakePauseMenu(Transform hud)
        {
            GameObject go = SceneKit.Ui("PauseMenu", hud);
            GamePauseMenu menu = go.AddComponent<GamePauseMenu>();
            SlideablePopup panel = Popup<SlideablePopup>("PauseMenuPanel", go.transform);
            menu.pauseMenuPanel = panel;
            Button resume = SceneKit.Button("Resume", panel.transform, menu.Resume, "Resume");
            SceneKit.Button("Restart", panel.transform, menu.Restart, "Restart");
            SceneKit.Button("Garage", panel.transform, menu.Garage, "Garage");
            SceneKit.Button("Exit", panel.transform, menu.ExitRequest, "Exit");
            menu.musicOnOffText = Label(SceneKit.Button("Music", panel.transform, menu.ChangeMusicSetting, "Music ON"));
            menu.gameSoundOnOffText = Label(SceneKit.Button("Sound", panel.transform, menu.ChangeGameSoundSetting, "Sound ON"));
            menu.fastAnimationOnOffText = Label(SceneKit.Button("FastAnimation", panel.transform, menu.ChangeFastAnimationSetting, "Fast animation OFF"));
            SceneKit.Button("Controls", panel.transform, menu.Controls, "Controls");
            panel.m_FirstSelected = resume;
            SceneKit.Serialized(menu, "m_firstSelectedItem", resume);
            return menu;
        }

        static Text Label(Button button)
        {
            return button.GetComponentInChildren<Text>(true);
        }

        /// <summary>The restart question of a skirmish: "CleanRestart", "KeepConfiguration", "CancelRestart".</summary>
        static GameRestartMenu MakeRestartMenu(Transform hud)
        {
            GameObject go = SceneKit.Ui("RestartMenu", hud);
            GameRestartMenu menu = go.AddComponent<GameRestartMenu>();
            SlideablePopup panel = Popup<SlideablePopup>("RestartMenuPanel", go.transform);
            menu.restartMenuPanel = panel;
            Button clean = SceneKit.Button("CleanRestart", panel.transform, menu.CleanRestart, "New setup");
            SceneKit.Button("KeepConfiguration", panel.transform, menu.KeepConfigurationAndRestart, "Keep setup");
            SceneKit.Button("CancelRestart", panel.transform, menu.Cancel, "Cancel");
            panel.m_FirstSelected = clean;
            SceneKit.Serialized(menu, "m_firstSelectedItem", clean);
            return menu;
        }

        /// <summary>
        /// The result box (itself the sliding popup): title, "ResultMenu" (menu or map),
        /// "ResultNext" (next level or restart), "ResultGarage" with the free parts, "You gained"
        /// and the stats of players 0, 1 and 2.
        /// </summary>
        static GameResultMessageBoxJEBANARASA MakeResultBox(Transform hud, GamePauseMenu pauseMenu)
        {
            GameResultMessageBoxJEBANARASA box = Popup<GameResultMessageBoxJEBANARASA>("ResultBox", hud);
            Transform t = box.transform;
            box.TitleText = SceneKit.Text("ResultTitle", t, "-----");
            box.MenuButton = SceneKit.Button("ResultMenu", t, pauseMenu.Exit, "MENU");
            box.NextButton = SceneKit.Button("ResultNext", t, box.OnNextButtonPressed, "NEXT");
            box.GarageButton = SceneKit.Button("ResultGarage", t, pauseMenu.Garage, "GARAGE");
            box.GarageButtonNumOfFreePartsText = SceneKit.Text("ResultGarageFreeParts", t, "0");
            GameObject gained = SceneKit.Ui("YouGained", t);
            SceneKit.Text("YouGainedLabel", gained.transform, "You gained");
            box.YouGainedGameObject = gained;
            box.YouGainedNumOfPartsText = SceneKit.Text("YouGainedParts", gained.transform, "0");
            for (int i = 0; i < 3; i++)
                PlayerStats(t, i);
            box.m_FirstSelected = box.NextButton;
            SceneKit.Serialized(box, "m_firstSelectedItem", box.NextButton);
            return box;
        }

        /// <summary>One player's statistics column (UIStats with idPlayer and all its Texts).</summary>
        static void PlayerStats(Transform parent, int player)
        {
            string p = "Stats" + player;
            GameObject go = SceneKit.Ui(p, parent);
            UIStats stats = go.AddComponent<UIStats>();
            stats.idPlayer = player;
            stats.playerNameText = SceneKit.Text(p + "Name", go.transform);
            stats.startCarsAmountText = SceneKit.Text(p + "Cars", go.transform);
            stats.carsDestroyedText = SceneKit.Text(p + "CarsDestroyed", go.transform);
            stats.carsLostText = SceneKit.Text(p + "CarsLost", go.transform);
            stats.carsRammedText = SceneKit.Text(p + "CarsRammed", go.transform);
            stats.startRocketsAmountText = SceneKit.Text(p + "Rockets", go.transform);
            stats.rocketsFiredText = SceneKit.Text(p + "RocketsFired", go.transform);
            stats.rocketsHitsText = SceneKit.Text(p + "RocketsHits", go.transform);
            stats.roundsText = SceneKit.Text(p + "Rounds", go.transform);
            stats.drivenGridsText = SceneKit.Text(p + "DrivenGrids", go.transform);
            stats.averageSpeedText = SceneKit.Text(p + "AverageSpeed", go.transform);
        }

        /// <summary>The exit question: "ExitYes" (leaves) and "ExitNo".</summary>
        static ExitConfirmation MakeExitConfirmation(Transform hud)
        {
            GameObject go = SceneKit.Ui("ExitConfirmation", hud);
            ExitConfirmation exit = go.AddComponent<ExitConfirmation>();
            SlideablePopup panel = Popup<SlideablePopup>("ExitConfirmationPanel", go.transform);
            exit.exitConfirmationPanel = panel;
            exit.questionText = SceneKit.Text("ExitQuestion", panel.transform);
            SceneKit.Button("ExitYes", panel.transform, exit.Confirm, "Yes");
            Button no = SceneKit.Button("ExitNo", panel.transform, exit.Cancel, "No");
            panel.m_FirstSelected = no;
            SceneKit.Serialized(exit, "m_firstSelectedItem", no);
            return exit;
        }

        /// <summary>The controls help, hidden until "Controls"; "HideControls" closes it.</summary>
        static ControlsPanel MakeControlsPanel(Transform hud, GamePauseMenu pauseMenu)
        {
            GameObject go = SceneKit.Ui("ControlsPanel", hud);
            go.AddComponent<Image>();
            ControlsPanel panel = go.AddComponent<ControlsPanel>();
            SceneKit.Text("ControlsHelpText", go.transform, "Left click: select, move, shoot.  Right drag: move the view.  Wheel: zoom.");
            SceneKit.Button("HideControls", go.transform, pauseMenu.HideControls, "Back");
            go.SetActive(false);
            return panel;
        }

        // --------------------------------------------------------------------------------------
        // Level events: what a layout's Events places uses these

        /// <summary>The level's cars in the layout's order (hidden ones too).</summary>
        public Car LevelCar(int index)
        {
            return levelCars[index];
        }

        public Game Game
        {
            get { return game; }
        }

        public SimpleCameraController CameraController
        {
            get { return mcb.cameraController; }
        }

        /// <summary>The tutorial's indicator on the "LaunchRocket" button.</summary>
        public GameObject RocketButtonIndicator
        {
            get { return mcb.hudGame.unitHUD.LaunchRocketButton.GetComponentInChildren<TutorialButtonIndicator>(true).gameObject; }
        }

        /// <summary>The marker prefab the events put on a field (a sprite), made once.</summary>
        public GameObject Marker
        {
            get
            {
                if (!marker)
                {
                    marker = SceneKit.Go("FieldMarker", prefabs, typeof(SpriteRenderer));
                    marker.GetComponent<SpriteRenderer>().sprite = SceneKit.Sprite("FieldMarker");
                }
                return marker;
            }
        }

        /// <summary>
        /// A level event on host ("Events" when null) with its rules popup's pages as title,
        /// content pairs; the pages left out are empty strings, as Unity serializes them.
        /// </summary>
        public T Event<T>(GameObject host, params string[] popup) where T : GameEvent
        {
            T e = (host ? host : events).AddComponent<T>();
            string[] p = new string[8];
            for (int i = 0; i < p.Length; i++)
                p[i] = i < popup.Length ? popup[i] : string.Empty;
            e.PopupTitle = p[0];
            e.PopupContent = p[1];
            e.PopupTitlePage2 = p[2];
            e.PopupContentPage2 = p[3];
            e.PopupTitlePage3 = p[4];
            e.PopupContentPage3 = p[5];
            e.PopupTitlePage4 = p[6];
            e.PopupContentPage4 = p[7];
            return e;
        }

        /// <summary>A camera shot of the cutscenes: the world position over field (x, y) and, as z, the camera size.</summary>
        public Vector3 View(float x, float y, float size)
        {
            Vector3 p = World(x + 0.5f, y + 0.5f);
            return new Vector3(p.x, p.y, size);
        }

        /// <summary>A comic: a cover image (a blank sprite), then a text page (TextAsset) per text.</summary>
        public static Comics Comic(string name, params string[] texts)
        {
            Comics comics = SceneKit.Asset<Comics>(name);
            comics.Pages = new List<Comics.Page> { new Comics.Page { type = Comics.Page.Type.Image, sprite = SceneKit.Sprite(name + "Cover") } };
            foreach (string text in texts)
                comics.Pages.Add(new Comics.Page { type = Comics.Page.Type.Text, textAsset = new TextAsset { name = name + comics.Pages.Count, text = text } });
            return comics;
        }

        // --------------------------------------------------------------------------------------
        // Small helpers

        /// <summary>Blank sprites name0..name(count-1).</summary>
        static Sprite[] Sprites(string name, int count)
        {
            Sprite[] sprites = new Sprite[count];
            for (int i = 0; i < count; i++)
                sprites[i] = SceneKit.Sprite(name + i);
            return sprites;
        }
    }
}
