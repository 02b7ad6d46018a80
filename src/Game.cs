using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level's match controller, on the same GameObject as DropZoneGamePhaseZero. It sets up the
/// two players, runs the deployment phase's input, then the battle: turns, the active player's
/// input, the AI's turn, and the queue of moves (MoveNetData) that it plays one after another
/// through the pawns' own methods. The level's GameEvents hear of every step and may veto some.
///
/// Rules that the pawns leave to the game:
/// - every car moves once a turn along a move of its move tree, and may fire each weapon as often as
///   its ShotsOnTurn allows; a turn ends when all of the player's cars have moved;
/// - a car with no move left in its move tree crashes at its turn's start;
/// - a ram (a Ramming move of a car that CanRam) hits every enemy car on its road for damage equal
///   to the rammer's health, and crushes the one standing on the target field; a 4th level Berserk
///   (Petrol bombs) also deals 1 damage to every car around each rammed one;
/// - any other Ramming move is a forced collision: the mover crashes and deals 1 damage to the cars
///   it hits;
/// - a rocket flies on its own, first to its start target, then along its speed at each of its
///   owner's turns; it hits the first car on its road for its Damage and explodes;
/// - a side with no cars left loses, both at once is a draw, unless an event blocks the finish.
/// </summary>
public class Game : MonoBehaviour
{
    public enum PlayersType { HumanVsHuman, HumanVsAi, Other }

    /// <summary>
    /// Player 0 and player 1, indexed by ID. In a skirmish the loader's choices replace the avatars.
    /// </summary>
    public List<Player> players = new List<Player>();
    public bool TutorialDisableCarUpgrades;
    public bool forceDontCreateTrails;
    public GameObject AIMovesTreeRoot;
    /// <summary>
    /// Turns the AI looks ahead beyond its own (SimBoard.Simulate); its tree grows with the product
    /// of every car's moves, so keep it small.
    /// </summary>
    public int AILookAheadTurns = 0;
    /// <summary>
    /// Comic shown when the level begins; at its end the events hear OnBeginComicsFinished.
    /// </summary>
    public Comics BeginComics;
    /// <summary>
    /// Seconds a pawn takes for one move on the board.
    /// </summary>
    public float MoveDuration = 0.75f;

    [HideInInspector] public Board board;
    [HideInInspector] public MadCarnageBase mcb;
    [HideInInspector] public DropZoneGamePhaseZero dropZoneGamePhaseZero;
    [HideInInspector] public List<Car> LastObstacleCars = new List<Car>();

    public PlayersType Type { get; private set; }

    /// <summary>
    /// A move waiting its turn; pawn is set when its sender is known (a rocket's own flight), else
    /// the pawn is found at the move's first position.
    /// </summary>
    class Order
    {
        public MoveNetData data;
        public MovablePawn pawn;
        public bool autoShot;
    }

    /// <summary>
    /// The last move of the turn, kept so it can be undone until something else happens.
    /// </summary>
    class UndoRecord
    {
        public Car car;
        public BoardPosition boardPosition;
        public BoardPosition lastBoardPosition;
        public float length;
    }

    readonly List<Order> orders = new List<Order>();
    readonly List<Rocket> rockets = new List<Rocket>();
    Player activePlayer;
    Car currentCar;
    int turnNumber;
    bool isSkirmish;
    bool initialized;
    bool inBattle;
    bool finished;
    bool orderRunning;
    bool waitingForUserBreak;
    bool aiToMove;
    MovablePawn senderPawn;
    UndoRecord undo;
    Comics shownComics;
    int shownComicsPage;

    public Player ActivePlayer
    {
        get { return activePlayer; }
        set { activePlayer = value; }
    }

    public int ActivePlayerID
    {
        get { return activePlayer != null ? activePlayer.ID : -1; }
    }

    public Car CurrentCar
    {
        get { return currentCar; }
    }

    public int TurnNumber
    {
        get { return turnNumber; }
    }

    public bool IsSkirmish
    {
        get { return isSkirmish; }
    }

    public bool IsntPaused
    {
        get { return !mcb.IsPaused; }
    }

    /// <summary>
    /// True while a move plays or waits in the queue.
    /// </summary>
    public bool PawnIsMoving
    {
        get { return orderRunning || orders.Count > 0; }
    }

    void Awake()
    {
        board = FindObjectOfType<Board>();
        mcb = FindObjectOfType<MadCarnageBase>();
        dropZoneGamePhaseZero = GetComponent<DropZoneGamePhaseZero>();

        MCSceneLoadingManager loader = MCSceneLoadingManager.Instance;
        isSkirmish = loader != null && loader.SkirmishLoaded;
        if (isSkirmish)
        {
            players[0].avatar = (MCPlayerHID.AvatarEnum)loader.Player0Type;
            players[1].avatar = (MCPlayerHID.AvatarEnum)loader.Player1Type;
        }

        // Humans take the input devices in player order; the AI has none.
        int humans = 0;
        for (int i = 0; i < players.Count; i++)
        {
            Player player = players[i];
            player.ID = i;
            player.HidID = player.IsHuman ? humans++ : -1;
            player.gameStat.PlayerName = player.tribe.Name;
            player.gameStat.PlayerColor = player.tribe.Color;
        }
        Type = humans == 2 ? PlayersType.HumanVsHuman : humans == 1 ? PlayersType.HumanVsAi : PlayersType.Other;

        // The drop zones are registered before DropZoneGamePhaseZero.Awake checks them.
        foreach (FieldDropZone dropZone in board.GetComponentsInChildren<FieldDropZone>(true))
        {
            if (dropZone.playerIndex >= 0 && dropZone.playerIndex < players.Count)
            {
                players[dropZone.playerIndex].AddDropZoneField(dropZone.GetComponentInParent<Field>().Id);
            }
        }
    }

    void Start()
    {
        if (mcb.HudIsActive)
        {
            mcb.hudGame.Set(this);
            mcb.hudGame.OnStart();
        }
    }

    #region Players

    public Player GetFirstPlayer()
    {
        return players[0];
    }

    public Player FindFirstAIPlayer()
    {
        return players.Find(p => p.IsAI);
    }

    public Player GetNext(Player p)
    {
        return players[(p.ID + 1) % players.Count];
    }

    public Player GetPlayer(int index)
    {
        return players[index];
    }

    public Player GetPlayer(Tribe tribe)
    {
        return players.Find(p => p.tribe == tribe);
    }

    /// <summary>
    /// The player with that ID, or null (a draw or a cancelled match passes 999 or 1000).
    /// </summary>
    public Player HasPlayer(int playerIndex)
    {
        return playerIndex >= 0 && playerIndex < players.Count ? players[playerIndex] : null;
    }

    public bool Is(PlayersType t)
    {
        return Type == t;
    }

    public bool IsAI(Car car)
    {
        return car.Owner.IsAI;
    }

    /// <summary>
    /// A pawn is active while its owner has the turn of a running battle.
    /// </summary>
    public bool IsActive(MovablePawn pawn)
    {
        return inBattle && !finished && activePlayer != null && pawn.Owner == activePlayer;
    }

    public bool IsntActive(MovablePawn pawn)
    {
        return !IsActive(pawn);
    }

    #endregion

    #region Cars

    /// <summary>
    /// The owner's next car on the board after the given one, or the car itself when it is the
    /// only one.
    /// </summary>
    public Car GetPlayerNextCar(Car car)
    {
        List<Car> cars = board.GetMyCars(car.Owner);
        int index = cars.IndexOf(car);
        return cars.Count == 0 ? car : cars[(index + 1) % cars.Count];
    }

    Car GetPlayerPrevCar(Car car)
    {
        List<Car> cars = board.GetMyCars(car.Owner);
        int index = cars.IndexOf(car);
        return cars.Count == 0 ? car : cars[(index - 1 + cars.Count) % cars.Count];
    }

    /// <summary>
    /// Selects the car (null clears the selection): focus, field marks, events and the HUD follow.
    /// </summary>
    public void SetCurrentCar(Car car)
    {
        if (car == currentCar)
        {
            return;
        }
        Car old = currentCar;
        currentCar = car;
        if (old)
        {
            old.OnLostFocus();
            ForEachEvent(e => e.OnCarDeactivated(old));
        }
        if (car)
        {
            car.OnSetFocus();
            ForEachEvent(e => e.OnCarActivated(car));
            MCMusicManager.PlayOneShot(mcb.AudioSourceUnitChanged);
        }
        UpdateFieldMarks();
        mcb.OnCurrentCarChanged(car);
        mcb.UpdateHUD();
    }

    /// <summary>
    /// Selects a car of the human on turn, if no event refuses it.
    /// </summary>
    void TrySelect(Car car)
    {
        foreach (GameEvent e in Events())
        {
            if (!e.TryActivate(car))
            {
                Refuse();
                return;
            }
        }
        SetCurrentCar(car);
    }

    /// <summary>
    /// Redraws the board's marks: the active player's cars that may still act, the current car's
    /// selection, its moves (dangerous ones lead to no move next turn) and what it can hit.
    /// </summary>
    void UpdateFieldMarks()
    {
        board.ClearFields(true, true, true, true, true, false);
        foreach (Field field in board.fields)
        {
            field.UnitActive.Clear();
        }
        if (!inBattle || finished)
        {
            return;
        }
        foreach (Car car in board.GetMyCars(activePlayer))
        {
            if (car.CanDoShomething())
            {
                car.Field.UnitActive.SetUnitActive(true);
            }
        }
        if (!currentCar)
        {
            return;
        }
        currentCar.FindMoves(2, true);
        currentCar.Field.UnitSelect.SetSelected(currentCar);
        if (!IsActive(currentCar))
        {
            return;
        }
        if (currentCar.CanMove())
        {
            foreach (TreeNode<MoveInfo> move in currentCar.MovesTree.Children)
            {
                Field field = board.GetField(move.Data.Position);
                if (move.NumberOfChildren == 0)
                {
                    field.Dangerous.Set();
                }
                else
                {
                    field.Availability.SetLevel(currentCar, 1);
                }
            }
        }
        if (currentCar.MovesTree.Data.FieldsUnderFire != null)
        {
            foreach (FieldUnderFireInfo info in currentCar.MovesTree.Data.FieldsUnderFire)
            {
                Field field = board.GetField(info.GetFieldPosition());
                field.UnderFire.SetDamage(info.car ? info.damage : -1f);
            }
        }
    }

    #endregion

    #region Events

    static List<GameEvent> Events()
    {
        // An expired event is never processed.
        return new List<GameEvent>(FindObjectsOfType<GameEvent>()).FindAll(e => !e.IsExpired);
    }

    static void ForEachEvent(System.Action<GameEvent> hook)
    {
        foreach (GameEvent e in Events())
        {
            hook(e);
        }
    }

    /// <summary>
    /// A refused action: the wrong sound and the tutorial's flashing indicator.
    /// </summary>
    void Refuse()
    {
        MCMusicManager.PlayOneShot(MCMusicManager.SoundID.TutorialWrong);
        if (mcb.hudTutorial.gameObject.activeInHierarchy)
        {
            mcb.hudTutorial.FlashIndicators();
        }
    }

    #endregion

    #region Frames

    public bool IsInitialized()
    {
        return initialized;
    }

    /// <summary>
    /// Called by MadCarnageBase every frame: the first frame's set-up, then input, the AI and the
    /// move queue.
    /// </summary>
    public void UpdateEvents()
    {
        if (!initialized)
        {
            FirstFrame();
        }
        // Events hold the player's own camera (zoom, drag) during a cutscene or a popup; their
        // scripted camera moves (SetCamera) still run.
        mcb.cameraController.enabled = !Events().Exists(e => e.SetCameraPosAndSizeIsBlocked());
        if (finished || mcb.IsPaused)
        {
            return;
        }
        if (activePlayer != null && activePlayer.IsHuman)
        {
            UpdateHuman(activePlayer);
        }
        else if (waitingForUserBreak || shownComics)
        {
            UpdateHuman(players.Find(p => p.IsHuman));
        }
        if (orderRunning || waitingForUserBreak || shownComics)
        {
            return;
        }
        if (orders.Count > 0)
        {
            Order order = orders[0];
            orders.RemoveAt(0);
            StartCoroutine(Run(order));
        }
        else if (inBattle && aiToMove)
        {
            aiToMove = false;
            MoveAI();
        }
        else if (dropZoneGamePhaseZero && dropZoneGamePhaseZero.IsActive && activePlayer != null && activePlayer.IsAI)
        {
            dropZoneGamePhaseZero.DeployAllRandom2(activePlayer.ID);
        }
    }

    void FirstFrame()
    {
        initialized = true;
        MCMusicManager.PlayIfIsntPlaying(board.Cars.Exists(c => c.IsBoss) ? MCMusicManager.MusicID.GameplayBoss : MCMusicManager.MusicID.Gameplay);
        ForEachEvent(e => e.OnGameBegin());

        MCSceneLoadingManager loader = MCSceneLoadingManager.Instance;
        if (isSkirmish && loader.UseLastCarsConfiguration && dropZoneGamePhaseZero.IsActive)
        {
            // A restart that keeps the configuration places the last skirmish's cars again.
            dropZoneGamePhaseZero.CreateCars(new List<CarInfo>(loader.lastSkirmishCars));
            dropZoneGamePhaseZero.ToBattle();
        }
        else if (!dropZoneGamePhaseZero || !dropZoneGamePhaseZero.IsActive)
        {
            ToBattle(false);
        }

        // The first turn has begun (active player, selected car), which the events take over here.
        ForEachEvent(e => e.OnFirstFrame());
        if (BeginComics)
        {
            Play(BeginComics);
        }
        else
        {
            ForEachEvent(e => e.OnBeginComicsFinished());
        }
    }

    /// <summary>
    /// The human's device: the cursor over the board, accept, reject and the pad's buttons.
    /// </summary>
    void UpdateHuman(Player player)
    {
        MCPlayerHID hid = player != null ? MCInput.GetHID(player.HidID) : null;
        if (hid == null || MCInput.IsLocked)
        {
            return;
        }
        if (shownComics)
        {
            if (hid.ButtonAcceptDown())
            {
                OnComicsNextPagePressed();
            }
            return;
        }
        if (waitingForUserBreak)
        {
            if (hid.ButtonAcceptDown() && Events().TrueForAll(e => e.AcceptDownEnabled()))
            {
                waitingForUserBreak = false;
                ForEachEvent(e => e.OnAcceptButtonDown());
            }
            return;
        }

        Field field = hid.GetCursorPos(player.cursorField);
        if (field && field != player.cursorField)
        {
            OnCursorMoved(player, field);
            hid.OnCursorOverNewField(field);
        }
        if (dropZoneGamePhaseZero && dropZoneGamePhaseZero.IsActive)
        {
            dropZoneGamePhaseZero.UpdateFor(hid);
            return;
        }
        if (!inBattle || PawnIsMoving)
        {
            return;
        }
        if (hid.ButtonAcceptDown() && field)
        {
            Accept(field);
        }
        else if (hid.ButtonRejectDown() || hid.MouseButtonRejectDown())
        {
            SetCurrentCar(null);
        }
        else if (hid.ButtonNextUnitDown())
        {
            OnNextUnitButtonClicked();
        }
        else if (hid.ButtonPrevUnitDown() && currentCar)
        {
            TrySelect(GetPlayerPrevCar(currentCar));
        }
        else if (hid.ButtonUndoMoveDown() && currentCar)
        {
            OnPlayerMove(new MoveNetData(MoveNetData.Type.UndoMove, currentCar));
        }
        else if (hid.ButtonLaunchRocketDown())
        {
            OnLaunchRocketButtonClicked();
        }
        else if (hid.ButtonNextTurnDown())
        {
            OnNextTurnButtonClicked();
        }
        else if (hid.ButtonMenuDown())
        {
            mcb.GamePauseRequest(player.HidID);
        }
    }

    void OnCursorMoved(Player player, Field field)
    {
        Field old = player.cursorField;
        player.SetCursorOn(field);
        if (old)
        {
            ForEachEvent(e => e.FieldDeactivated(old));
        }
        ForEachEvent(e => e.FieldActivated(field));
        if (dropZoneGamePhaseZero && dropZoneGamePhaseZero.IsActive)
        {
            dropZoneGamePhaseZero.FieldActivate(field);
            return;
        }
        if (!currentCar)
        {
            return;
        }
        // Over a field the current car can move to, its ghost shows what it could do from there.
        TreeNode<MoveInfo> move = IsActive(currentCar) && currentCar.CanMove() ? currentCar.IsAvailableForMove(field) : null;
        if (move != null && move.Level == 1)
        {
            currentCar.ShowGhost(field.Id, currentCar.boardPosition);
        }
        else
        {
            currentCar.HideGhost();
        }
    }

    /// <summary>
    /// Accept on a field: select an own car, shoot an enemy car in the line of fire, or move the
    /// current car there.
    /// </summary>
    void Accept(Field field)
    {
        Car carOnField = board.IsCarOnField(field.Id);
        if (carOnField && carOnField.Owner == activePlayer)
        {
            TrySelect(carOnField);
            return;
        }
        if (!currentCar || !IsActive(currentCar))
        {
            return;
        }
        if (carOnField && currentCar.IsAvailableForShot(field) != null && currentCar.FindWeaponToAttack(carOnField))
        {
            OnPlayerMove(new MoveNetData(MoveNetData.Type.Shot, currentCar, carOnField));
            return;
        }
        TreeNode<MoveInfo> move = currentCar.CanMove() ? currentCar.IsAvailableForMove(field) : null;
        if (move == null || move.Level != 1)
        {
            return;
        }
        foreach (GameEvent e in Events())
        {
            if (!e.TryMove(currentCar, field))
            {
                Refuse();
                return;
            }
        }
        OnPlayerMove(new MoveNetData(MoveNetData.Type.Move, currentCar, field));
    }

    #endregion

    #region Turns

    /// <summary>
    /// Ends the deployment (or skips it): the battle's first turn begins.
    /// </summary>
    public void ToBattle(bool afterPhaseZero)
    {
        inBattle = true;
        foreach (Car car in board.Cars)
        {
            car.Owner.gameStat.CarsAmount++;
            car.Owner.gameStat.RocketsAmount += car.CurrentNumberOfRockets;
            car.BeginTireTrails();
        }
        BeginTurn(GetFirstPlayer());
        if (afterPhaseZero)
        {
            mcb.UpdateHUDAfterPhaseZero(this);
        }
    }

    void BeginTurn(Player player)
    {
        if (player == GetFirstPlayer())
        {
            turnNumber++;
        }
        activePlayer = player;
        player.gameStat.Rounds++;
        undo = null;

        foreach (Car car in board.GetMyCars(player))
        {
            car.OnNextRoundBegins();
            car.OnMyTurnBegins();
            car.FindMoves(1, false);
            if (car.MovesTree.NumberOfChildren == 0)
            {
                // No move is left (the dangerous mark of its last move): the car crashes.
                Wreck(car, null, false);
            }
        }
        foreach (Rocket rocket in rockets.FindAll(r => r.Owner == player))
        {
            senderPawn = rocket;
            int queued = orders.Count;
            rocket.OnMyTurnBegins();
            senderPawn = null;
            if (orders.Count == queued)
            {
                // It flew off the board.
                RemoveRocket(rocket);
            }
        }

        ForEachEvent(e => e.OnTurnBegin());
        SwingHud(true);
        aiToMove = player.IsAI;
        List<Car> cars = board.GetMyCars(player);
        SetCurrentCar(player.IsHuman && cars.Count > 0 ? cars[0] : null);
        if (player.IsHuman && currentCar)
        {
            player.SetCursorOn(currentCar.Field);
        }
        UpdateFieldMarks();
        mcb.UpdateHUD();
        CheckFinish();
    }

    void EndTurn()
    {
        ForEachEvent(e => e.OnTurnFinish());
        SwingHud(false);
        activePlayer.HideCursor();
        SetCurrentCar(null);
        if (!CheckFinish())
        {
            BeginTurn(GetNext(activePlayer));
        }
    }

    /// <summary>
    /// A human's HUD (the full one, or the pad's) swings in as their turn begins and out as it ends.
    /// </summary>
    void SwingHud(bool turnBegins)
    {
        if (!activePlayer.IsHuman || !mcb.HudIsActive)
        {
            return;
        }
        GameHUDSwitch hudSwitch = mcb.hudGame.gameHudSwitch;
        if (hudSwitch)
        {
            if (turnBegins)
            {
                hudSwitch.OnPlayerTurnBegin();
            }
            else
            {
                hudSwitch.OnPlayerTurnFinish();
            }
        }
        else if (turnBegins)
        {
            mcb.hudGame.OnPlayerTurnBegin();
        }
        else
        {
            mcb.hudGame.OnPlayerTurnFinish();
        }
    }

    /// <summary>
    /// Whether ending the turn may be asked for now: the human's battle turn, with nothing playing.
    /// </summary>
    public bool NextTurnEnabled()
    {
        return inBattle && !finished && activePlayer != null && activePlayer.IsHuman && !PawnIsMoving && !waitingForUserBreak && !shownComics;
    }

    /// <summary>
    /// Ends the human's turn once each of the player's cars has moved, if no event refuses.
    /// </summary>
    public void OnNextTurnButtonClicked()
    {
        if (!NextTurnEnabled() || board.GetMyCars(activePlayer).Exists(c => !c.AlreadyMoved))
        {
            return;
        }
        ForEachEvent(e => e.NextTurnClicked());
        mcb.hudGame.OnUserPressedNextTurn();
        foreach (GameEvent e in Events())
        {
            if (!e.TryTurnFinish())
            {
                Refuse();
                return;
            }
        }
        OnPlayerMove(new MoveNetData(MoveNetData.Type.NextTurn));
    }

    public void OnNextUnitButtonClicked()
    {
        if (!currentCar)
        {
            List<Car> cars = board.GetMyCars(activePlayer);
            if (cars.Count > 0)
            {
                TrySelect(cars[0]);
            }
            return;
        }
        TrySelect(GetPlayerNextCar(currentCar));
    }

    public void OnLaunchRocketButtonClicked()
    {
        if (currentCar && IsActive(currentCar) && currentCar.CanLaunchRocket() && !PawnIsMoving)
        {
            OnPlayerMove(new MoveNetData(MoveNetData.Type.LaunchRocket, currentCar));
        }
    }

    /// <summary>
    /// When a side has no car left, the match ends (unless an event blocks it) and the result box
    /// shows the winner's ID, or 999 for a draw.
    /// </summary>
    bool CheckFinish()
    {
        if (!inBattle || finished)
        {
            return finished;
        }
        bool has0 = board.GetMyCars(0).Count > 0;
        bool has1 = board.GetMyCars(1).Count > 0;
        if (has0 && has1 || Events().Exists(e => e.FinishGameIsBlocked(this)))
        {
            return false;
        }
        finished = true;
        orders.Clear();
        SetCurrentCar(null);
        activePlayer = null;
        UpdateFieldMarks();
        foreach (Player player in players)
        {
            player.HideCursor();
            player.gameStat.AverageSpeed = player.gameStat.Rounds > 0 ? player.gameStat.DrivenGrids / player.gameStat.Rounds : 0f;
        }
        mcb.UpdateHUD();
        mcb.GameResultMessageBox.Show(this, has0 ? 0 : has1 ? 1 : 999);
        return true;
    }

    #endregion

    #region AI

    /// <summary>
    /// The AI's turn: SimBoard chooses the moves and ends the turn. Cars with scripted waypoints
    /// drive their next waypoint after the AI's moves, in MoveOrder, instead of what it chose.
    /// </summary>
    void MoveAI()
    {
        List<Car> scripted = board.GetMyCars(activePlayer).FindAll(c => c.HaveWaypointAfterAI);
        scripted.Sort((a, b) => a.GetComponent<AIWaypoints>().MoveOrder.CompareTo(b.GetComponent<AIWaypoints>().MoveOrder));

        SimBoard simBoard = new SimBoard();
        simBoard.Simulate(this, activePlayer.ID, AILookAheadTurns);
        simBoard.MakeMoves();

        Order nextTurn = orders[orders.Count - 1];
        orders.RemoveAll(o => scripted.Exists(c => c.boardPosition == o.data.v1));
        orders.Remove(nextTurn);
        foreach (Car car in scripted)
        {
            AIWaypoints waypoints = car.GetComponent<AIWaypoints>();
            CarWayPoint waypoint = waypoints.PeekFirst();
            orders.Add(new Order { data = new MoveNetData(MoveNetData.Type.Move, car.boardPosition, waypoint.To), pawn = car, autoShot = waypoints.ShootAuto });
            ForEachEvent(e => e.OnAIWithWayPointsMove(car));
        }
        orders.Add(nextTurn);
    }

    #endregion

    #region Moves

    /// <summary>
    /// Queues a move. With asFirst it goes ahead of the moves already waiting.
    /// </summary>
    public void OnPlayerMove(MoveNetData mnd, bool asFirst = false)
    {
        Order order = new Order { data = mnd, pawn = senderPawn };
        if (asFirst)
        {
            orders.Insert(0, order);
        }
        else
        {
            orders.Add(order);
        }
    }

    IEnumerator Run(Order order)
    {
        orderRunning = true;
        MoveNetData mnd = order.data;
        switch (mnd.type)
        {
            case MoveNetData.Type.Move:
                yield return RunMove(order.pawn ? order.pawn : PawnAt(mnd.v1), mnd.v2, order.autoShot);
                break;
            case MoveNetData.Type.Shot:
                yield return RunShot(board.IsCarOnField(mnd.v1), board.IsCarOnField(mnd.v2));
                break;
            case MoveNetData.Type.LaunchRocket:
                RunLaunchRocket(board.IsCarOnField(mnd.v1));
                break;
            case MoveNetData.Type.UndoMove:
                RunUndo(board.IsCarOnField(mnd.v1));
                break;
            case MoveNetData.Type.NextTurn:
                if (activePlayer != null)
                {
                    EndTurn();
                }
                break;
            case MoveNetData.Type.SetCamera:
                // v1 is where the camera goes, v2 holds its size and the seconds the glide takes.
                mcb.cameraController.SetPositionAndZoom(new Vector3(mnd.v1.x, mnd.v1.y, mnd.v2.x), mnd.v2.y);
                yield return new WaitForSeconds(mnd.v2.y);
                break;
            case MoveNetData.Type.MoveCamera:
                yield return new WaitForSeconds(mcb.cameraController.SetOnPosition2(mnd.v1.ToVector2(), false));
                break;
            case MoveNetData.Type.Wait:
                yield return new WaitForSeconds(mnd.v1.x);
                break;
            case MoveNetData.Type.WaitForUserBreak:
                waitingForUserBreak = true;
                break;
        }
        orderRunning = false;
        if (!finished)
        {
            UpdateFieldMarks();
            mcb.UpdateHUD();
            CheckFinish();
        }
    }

    MovablePawn PawnAt(BoardPosition position)
    {
        Car car = board.IsCarOnField(position);
        return car ? car : (MovablePawn)rockets.Find(r => r.boardPosition == position);
    }

    IEnumerator RunMove(MovablePawn pawn, BoardPosition target, bool autoShot)
    {
        if (!pawn)
        {
            yield break;
        }
        Car car = pawn as Car;
        Rocket rocket = pawn as Rocket;
        BoardPosition from = pawn.boardPosition;
        BoardPosition lastBefore = pawn.lastBoardPosition;
        PawnMoveData pmd = new PawnMoveData(MoveNetData.Type.Move, from, target);
        pmd._pawn = pawn;

        // What the move runs into: the rocket's target, or the cars on a ram's road.
        Pawn hit = null;
        if (rocket)
        {
            hit = board.FindFirstPawnOnRoad(rocket, target, true);
            if (hit)
            {
                target = hit.boardPosition;
                pmd.targetPosition = target;
            }
        }
        else if (car)
        {
            List<Pawn> onRoad = board.FindObstaclesOnRoad(car, (int)from.x, (int)from.y, (int)target.x, (int)target.y, car.IgnoreObstaclesWhenMove, car.Radius);
            if (onRoad != null && onRoad.Count > 0)
            {
                Utils.SortPawns(onRoad);
                bool ram = car.CanRam && onRoad.TrueForAll(p => p is Car && ((Car)p).OwnerID != car.OwnerID);
                foreach (Pawn p in onRoad)
                {
                    PawnCollisionResult result = new PawnCollisionResult();
                    result.movedPawn = car;
                    result.standPawn = p;
                    Car other = p as Car;
                    if (ram)
                    {
                        result.standPawnDamage = p.boardPosition == target ? other.CurrentHealth : Mathf.Max(1f, car.CurrentHealth);
                        if (car.Is4thLevelBerserk)
                        {
                            result.carsInNeighborhood = CarsAround(other, car);
                        }
                    }
                    else
                    {
                        result.movedPawnDie = true;
                        result.standPawnDamage = other ? 1f : 0f;
                    }
                    pmd.collisionsResults.Add(result);
                }
            }
        }

        ForEachEvent(e => e.OnMoveBegin(pmd));
        pawn.OnMoveBegin(pmd);
        Vector3 start = pawn.transform.position;
        Vector3 end = board.GetWorldPos(target + mcb.halfGridCellSize);
        end.z = start.z;
        for (float time = 0f; time < MoveDuration; time += Time.deltaTime)
        {
            float ratio = time / MoveDuration;
            pawn.OnMoveStepBefore(ratio);
            pawn.transform.position = Vector3.Lerp(start, end, ratio);
            pawn.OnMoveStep(ratio);
            yield return null;
        }
        pawn.OnMoveStepBefore(1f);
        pawn.transform.position = end;
        pawn.OnMoveStep(1f);

        pawn.lastBoardPosition = from;
        pawn.boardPosition = target;
        if (car)
        {
            car.AlreadyMoved = true;
            car.createTrailArrow(from, target);
            float length = (target - from).LengthCartesian;
            car.Owner.gameStat.DrivenGrids += length;
            undo = new UndoRecord { car = car, boardPosition = from, lastBoardPosition = lastBefore, length = length };
        }
        pawn.OnMoveFinish(pmd);

        foreach (PawnCollisionResult result in pmd.collisionsResults)
        {
            Collide(result);
        }
        if (rocket && hit)
        {
            Car hitCar = hit as Car;
            if (hitCar && hitCar.isActiveAndEnabled)
            {
                rocket.Owner.gameStat.RocketsHits++;
                if (hitCar.ApplyDamage(rocket.Damage))
                {
                    Wreck(hitCar, rocket.Launcher, false);
                }
            }
            rocket.ExplosionOn();
            RemoveRocket(rocket);
        }

        ForEachEvent(e => e.OnMoveFinish(pmd));
        if (car && car == currentCar)
        {
            // The car stays selected: the events hear of it again on its new field.
            ForEachEvent(e => e.OnCarActivated(car));
        }
        if (autoShot && car && !car.IsDead())
        {
            Car enemy = board.Cars.Find(c => c.OwnerID != car.OwnerID && car.FindWeaponToAttack(c) && car.CanShoot());
            if (enemy)
            {
                OnPlayerMove(new MoveNetData(MoveNetData.Type.Shot, car, enemy), true);
            }
        }
    }

    List<Car> CarsAround(Car center, Car except)
    {
        return board.Cars.FindAll(c => c != center && c != except
            && Mathf.Abs(c.boardPosition.x - center.boardPosition.x) <= 1f && Mathf.Abs(c.boardPosition.y - center.boardPosition.y) <= 1f);
    }

    /// <summary>
    /// Applies one collision of a finished move: damage, rams counted, crashes and wrecks.
    /// </summary>
    void Collide(PawnCollisionResult result)
    {
        Car mover = (Car)result.movedPawn;
        Car other = result.standPawn as Car;
        result.standPawnDie = other && other.ApplyDamage(result.standPawnDamage);
        if (other && !result.movedPawnDie)
        {
            mover.Owner.gameStat.CarsRammed++;
            MCMusicManager.PlayOneShot(mover.myAudio, mcb.AudioSourceRam);
        }
        if (result.carsInNeighborhood != null)
        {
            foreach (Car near in result.carsInNeighborhood)
            {
                if (near.ApplyDamage(1f))
                {
                    Wreck(near, mover, true);
                }
            }
        }
        if (result.standPawnDie)
        {
            Wreck(other, mover, true);
        }
        if (result.movedPawnDie && mover.isActiveAndEnabled)
        {
            Wreck(mover, null, true);
        }
        result.solved = true;
    }

    /// <summary>
    /// A wrecked car explodes and leaves the board; the killer's side counts it.
    /// </summary>
    void Wreck(Car car, Car killer, bool fromRam)
    {
        if (!car.isActiveAndEnabled)
        {
            return;
        }
        if (killer)
        {
            killer.Owner.gameStat.CarsDestroyed++;
        }
        car.ExplosionOn(fromRam);
        car.HideGhost();
        car.HideWeaponsFoF();
        board.RemovePawn(car);
        car.gameObject.SetActive(false);
    }

    /// <summary>
    /// Told by Car.OnRemoveFromBoard: a car of the battle is gone.
    /// </summary>
    public void OnRemoveFromBoard(Car car)
    {
        if (!inBattle)
        {
            return;
        }
        car.Owner.gameStat.CarsLost++;
        if (car == currentCar)
        {
            SetCurrentCar(null);
        }
        ForEachEvent(e => e.OnRemoveFromBoard(car));
    }

    IEnumerator RunShot(Car shooter, Car target)
    {
        CarWeapon weapon = shooter && target ? shooter.FindWeaponToAttack(target) : null;
        if (!weapon || !weapon.CanShoot())
        {
            yield break;
        }
        undo = null;
        // Events hear of a shot, as of a launch, at its begin (GameEventTutorialMoveAndShot waits for it).
        ForEachEvent(e => e.OnMoveBegin(new PawnMoveData(MoveNetData.Type.Shot, shooter.boardPosition, target.boardPosition) { _pawn = shooter }));
        shooter.Shooting(target);
        float duration = shooter.WeaponFireOn(target, weapon);
        target.ImpactsOn(shooter);
        MCMusicManager.PlayOneShot(shooter.myAudio, shooter.carType == Car.CarType.Heavy ? mcb.AudioSourceShotsHeavy : shooter.IsBoss ? mcb.AudioSourceShotsBoss : mcb.AudioSourceShotsFighter);
        yield return new WaitForSeconds(Mathf.Max(duration, 0.3f));
        shooter.WeaponBulletsOff();
        shooter.WeaponFireDestroy();
        if (target.OnHit(weapon))
        {
            Wreck(target, shooter, false);
        }
        yield return new WaitForSeconds(0.3f);
        shooter.WeaponBulletsDestroy();
        target.ImpactsDestroy();
    }

    /// <summary>
    /// The rocket leaves its car and flies at once to its start target, or to the first pawn on
    /// its road there.
    /// </summary>
    void RunLaunchRocket(Car car)
    {
        if (!car || !car.CanLaunchRocket())
        {
            return;
        }
        undo = null;
        ForEachEvent(e => e.OnMoveBegin(new PawnMoveData(MoveNetData.Type.LaunchRocket, car.boardPosition) { _pawn = car }));
        Rocket rocket = car.LaunchRocket();
        rockets.Add(rocket);
        car.Owner.gameStat.RocketsFired++;
        // Off the board, the start target still gives the road to the first car or obstacle on it.
        if (board.FieldExist(rocket.InStartTarget) || board.FindFirstPawnOnRoad(rocket, rocket.InStartTarget, true))
        {
            orders.Insert(0, new Order { data = new MoveNetData(MoveNetData.Type.Move, rocket.boardPosition, rocket.InStartTarget), pawn = rocket });
        }
        else
        {
            RemoveRocket(rocket);
        }
    }

    void RemoveRocket(Rocket rocket)
    {
        rockets.Remove(rocket);
        board.RemovePawn(rocket);
        Destroy(rocket.gameObject);
    }

    /// <summary>
    /// Takes back the turn's last move, if nothing else happened since.
    /// </summary>
    void RunUndo(Car car)
    {
        if (undo == null || undo.car != car)
        {
            return;
        }
        car.boardPosition = undo.boardPosition;
        car.lastBoardPosition = undo.lastBoardPosition;
        car.Owner.gameStat.DrivenGrids -= undo.length;
        car.OnUndoMove();
        undo = null;
    }

    #endregion

    #region Comics

    /// <summary>
    /// Shows the comic's pages in the HUD; the battle waits until its last page is turned.
    /// </summary>
    public void Play(Comics comics)
    {
        shownComics = comics;
        shownComicsPage = 0;
        mcb.hudComics.Play(comics);
    }

    public void OnComicsNextPagePressed()
    {
        if (!shownComics)
        {
            return;
        }
        shownComicsPage++;
        if (shownComicsPage < shownComics.Pages.Count)
        {
            mcb.hudComics.ShowPage(shownComics.Pages[shownComicsPage]);
            return;
        }
        bool begin = shownComics == BeginComics;
        shownComics = null;
        mcb.hudComics.Stop();
        if (begin)
        {
            ForEachEvent(e => e.OnBeginComicsFinished());
        }
    }

    public void OnComicsPrevPagePressed()
    {
        if (shownComics && shownComicsPage > 0)
        {
            shownComicsPage--;
            mcb.hudComics.ShowPage(shownComics.Pages[shownComicsPage]);
        }
    }

    #endregion
}
