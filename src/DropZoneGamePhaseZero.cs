/*
 * Runs the two-player deployment phase that comes before battle, in which players take turns
 * placing cars onto their own drop-zone fields. Awake builds a prefab table keyed by tribe and car
 * type and a per-player table of cars left per type. Start picks the first player from the game
 * type and shows the drop zones. A deploy request creates a car on the first free drop-zone field
 * and holds it as draggedCar. FieldActivate moves that car, accept confirms it and passes the
 * turn, and reject destroys it and restores its count. When neither player has cars left, ToBattle
 * ends the phase and starts the battle.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DropZoneGamePhaseZero : MonoBehaviour
{
    /// <summary>
    /// When this is false, or Awake's drop-zone checks fail, Break runs and Start returns at once,
    /// so state stays Undef and IsActive stays false.
    /// </summary>
    public bool Use;
    private Game game;
    private Board board;
    public Car draggedCar;

    public enum State
    {
        Undef, Started, Finished
    };

    /// <summary>
    /// Undef until Start runs, Started while cars are being placed, and Finished after ToBattle, or
    /// at once for PlayersType.Other.
    /// </summary>
    [ShowOnly]
    public State state = State.Undef;

    /// <summary>
    ///  Ilość samochodów 
    ///  </summary>
    public int NumberOfCarsToDeploy = 5;
    /// <summary>
    /// The remaining total comes from the cars already on the board, not from the per-type table:
    /// with 5 to deploy and 2 of the player's cars on the board, this returns 3. Before a board is
    /// known it returns the full count.
    /// </summary>
    public int GetNumberOfCarsToCreate(int forPlayer)
    {
        if (board == null)
        {
            return NumberOfCarsToDeploy;
        }

        return NumberOfCarsToDeploy - board.GetMyCars(forPlayer).Count;
    }

    // ilość samochodów
    public int NumberOfFighters;
    /// <summary>
    /// Along with NumberOfFighters, these seed both players' entries in NumberOfCarsToCreate once,
    /// in Awake; later changes to them are not picked up.
    /// </summary>
    public int NumberOfHeavies;
    public int NumberOfBerserks;

    /// <summary>
    /// SetCarOnField orients each placed car relative to this position.
    /// </summary>
    public BoardPosition BoardCenter;
    /// <summary>
    /// Maps player index (0 or 1) to car type to the count left of that type. CreateCar decrements
    /// it, ButtonRejectDown increments it, and the random deployers draw car types in proportion to
    /// its values.
    /// </summary>
    public Dictionary<int, Dictionary<Car.CarType, int>> NumberOfCarsToCreate;

    /// <summary>
    /// CreateCar indexes this table by the owner's tribe and the car type, so a tribe or type
    /// without an entry, such as CarType.Undef, throws KeyNotFoundException.
    /// </summary>
    private Dictionary<Tribe.Type, Dictionary<Car.CarType, GameObject>> CarPrefabs;
    public GameObject HeroFighterPrefab;
    public GameObject HeroHeavyPrefab;
    public GameObject HeroBerserkPrefab;

    public GameObject ScavengersFighterPrefab;
    public GameObject ScavengersHeavyPrefab;
    public GameObject ScavengersBerserkPrefab;

    public GameObject Nomads1FighterPrefab;
    public GameObject Nomads1HeavyPrefab;
    public GameObject Nomads1BerserkPrefab;

    public GameObject Nomads2FighterPrefab;
    public GameObject Nomads2HeavyPrefab;
    public GameObject Nomads2BerserkPrefab;

    /// <summary>
    /// Because state has only three values, this is true only while the state is Started.
    /// </summary>
    public bool IsActive
    {
        get { return Isnt(State.Undef) && Isnt(State.Finished); }
    }
    public bool IsntActive { get { return !IsActive; } }


    /// <summary>
    /// ButtonAcceptDown and ButtonRejectDown set this, and the next UpdateFor call clears it and
    /// returns without reading input; while it is set, HudIsEnabled is false.
    /// </summary>
    private bool justPressedButton;

    // zawiera ID pola aktualnie neajbliższego środka planszy
    public BoardPosition nearestCarDir;
    /// <summary>
    /// SetCarOnField writes nearestCarDir, nearestDist, tp and ltp, so only the values from the
    /// most recent placement remain.
    /// </summary>
    public float nearestDist;
    /// <summary>
    /// tp -target positon
    /// </summary>
    public BoardPosition tp;
    public BoardPosition ltp;


    /// <summary>
    /// The Game component must sit on the same GameObject. If the phase is unused or either
    /// player's drop zone is empty, Break runs before the prefab and count tables are built.
    /// </summary>
    void Awake()
    {
        game = GetComponent<Game>();
        board = game.board;

        if (!Use)
        {
            Break();
            return;
        }

        if (game.players[0].dropZoneFieldIDs.Count == 0)
        {
            Debug.LogError("Niezdefiniowana DropZone dla playera 0");
            Break();
            return;
        }

        if (game.players[1].dropZoneFieldIDs.Count == 0)
        {
            Debug.LogError("Niezdefiniowana DropZone dla playera 1");
            Break();
            return;
        }
        CreateCarPrefabsList();
        CreateNumberOfCarsToCreateList();
    }

    /// <summary>
    /// Clears Use and resets state so Start and IsActive treat the phase as off, and hides the drop
    /// zones if a board is known.
    /// </summary>
    void Break()
    {
        Use = false;
        state = State.Undef;
        if (board)
        {
            board.HideDropZones();
        }
    }


    public bool Is(State stateToCheck)
    {
        return state == stateToCheck;
    }
    public bool Isnt(State stateToCheck)
    {
        return !(state == stateToCheck);
    }


    /// <summary>
    /// The board is read again here because game.board may not have been set when Awake ran.
    /// PlayersType.Other marks the phase as finished, but the HUD refresh, the drop-zone display
    /// and the turn text below still run.
    /// </summary>
    void Start()
    {
        if (!Use)
        {
            return;
        }

        if (board == null)
        {
            board = game.board;
        }

        switch (game.Type)
        {
            case Game.PlayersType.HumanVsHuman:
                state = State.Started;
                game.ActivePlayer = game.GetFirstPlayer();
                break;
            case Game.PlayersType.HumanVsAi:
                state = State.Started;
                game.ActivePlayer = game.FindFirstAIPlayer();
                break;
            case Game.PlayersType.Other:
                state = State.Finished;
                break;
        }

        MadCarnageBase mcb = MadCarnageBase.GetInstance();
        mcb.hudGame.UpdateAll();

        board.ShowDropZones();

        UpdateTurnInfoText();
    }

    public void SetBoard(Board newBoard)
    {
        board = newBoard;
    }

    /// <summary>
    /// Rebuilds a saved layout: CreateCar first puts each car on the first free field and
    /// decrements its type count, then OnStart runs and the car is moved to its stored position
    /// without a cursor.
    /// </summary>
    public void CreateCars(List<CarInfo> carInfos)
    {
        foreach (CarInfo carInfo in carInfos)
        {
            Car car = CreateCar(carInfo.ownerID, carInfo.type, false);
            car.OnStart();
            SetCarOnField(car, carInfo.position, false);
        }
    }

    /// <summary>
    /// The new car is registered with the board before it is placed on the first free field of its
    /// owner's drop zone. If every field is taken, it is placed at BoardPosition.mOnes. Only the
    /// per-type count is decremented here; GetNumberOfCarsToCreate drops through the board's car
    /// list instead.
    /// </summary>
    public Car CreateCar(int newCarOwnerID, Car.CarType newCarType, bool activateFieldCursor)
    {
        Player player = game.players[newCarOwnerID];
        Tribe.Type tribeType = player.tribe.type;

        GameObject carGO = Instantiate(CarPrefabs[tribeType][newCarType]) as GameObject;
        Car carScript = carGO.GetComponent<Car>();

        if (carScript.carType == Car.CarType.Heavy)
        {
            carScript.MaxNumberOfRockets = 1;
        }

        board.OnCreatePawn(carScript);
        BoardPosition firstFreeField = FindFirstFreeField(newCarOwnerID);
        SetCarOnField(carScript, firstFreeField, activateFieldCursor);

        NumberOfCarsToCreate[newCarOwnerID][newCarType]--;
        return carScript;
    }

    /// <summary>
    /// Fields are scanned in the order of the owner's dropZoneFieldIDs, so cars fill the zone in
    /// list order.
    /// </summary>
    BoardPosition FindFirstFreeField(int forPlayer)
    {
        foreach (BoardPosition bp in game.players[forPlayer].dropZoneFieldIDs)
        {
            if (board.IsCarOnField(bp) == null)
            {
                return bp;
            }
        }

        return BoardPosition.mOnes;
    }

    /// <summary>
    /// Random.Range with int arguments excludes the upper bound, so with 3 free fields the index is
    /// 0, 1 or 2, each equally likely.
    /// </summary>
    BoardPosition FindRandomFreeField(int forPlayer)
    {
        List<BoardPosition> freeFields = game.players[forPlayer].GetFreeDropZoneFields();
        int freeFieldsCount = freeFields.Count;
        if (freeFieldsCount == 0)
        {
            return BoardPosition.mOnes;
        }

        int randomIndex = Random.Range(0, freeFieldsCount);
        return freeFields[randomIndex];
    }

    /// <summary>
    /// CarType.Undef is the request to place all of this player's remaining cars at random. Any
    /// other type creates a car only while the phase is active, and that car becomes draggedCar,
    /// with its field cursor on and the camera on it. The owner ID is used as given;
    /// CanCreateNewCar is the check that ties it to the active player.
    /// </summary>
    public void DeployCarButtonClicked(int newCarOwnerID, Car.CarType newCarType)
    {
        if (newCarType == Car.CarType.Undef)
        {
            DeployAllRandom2(newCarOwnerID);
        }
        else
        {
            Car newCar = null;

            if (IsActive && game.ActivePlayer != null)
            {
                newCar = CreateCar(newCarOwnerID, newCarType, true);
                draggedCar = newCar;
                game.ActivePlayer.SetCursorOn(board.GetField(draggedCar.boardPosition));
                game.ActivePlayer.HideCursor();
                draggedCar.Field.CursorOver.On();
                SetCameraOn(draggedCar);
            }

            if (newCar)
            {
                MadCarnageBase mcb = MadCarnageBase.GetInstance();
                mcb.hudGame.dropZoneHUD.UpdateAll();
            }

            UpdateTurnInfoText();
        }
    }

    /// <summary>
    /// The owner ID is ignored; whatever car is currently dragged is rejected.
    /// </summary>
    public void DeployCarCancelButtonClicked(int newCarOwnerID)
    {
        ButtonRejectDown();
    }

    private void SetCameraOn(Car car)
    {
        MadCarnageBase.GetInstance().cameraController.SetOnPosition((Vector2)car.Field.transform.position, 10.0f);
    }

    /// <summary>
    /// Each of the four tribes gets its own table holding the Fighter, Heavy and Berserk prefabs
    /// from the inspector fields.
    /// </summary>
    private void CreateCarPrefabsList()
    {
        CarPrefabs = new Dictionary<Tribe.Type, Dictionary<Car.CarType, GameObject>>();
        CarPrefabs[Tribe.Type.Hero] = new Dictionary<Car.CarType, GameObject>();
        CarPrefabs[Tribe.Type.Hero].Add(Car.CarType.Fighter, HeroFighterPrefab);
        CarPrefabs[Tribe.Type.Hero].Add(Car.CarType.Heavy, HeroHeavyPrefab);
        CarPrefabs[Tribe.Type.Hero].Add(Car.CarType.Berserk, HeroBerserkPrefab);

        CarPrefabs[Tribe.Type.Scavengers] = new Dictionary<Car.CarType, GameObject>();
        CarPrefabs[Tribe.Type.Scavengers].Add(Car.CarType.Fighter, ScavengersFighterPrefab);
        CarPrefabs[Tribe.Type.Scavengers].Add(Car.CarType.Heavy, ScavengersHeavyPrefab);
        CarPrefabs[Tribe.Type.Scavengers].Add(Car.CarType.Berserk, ScavengersBerserkPrefab);

        CarPrefabs[Tribe.Type.Nomads1] = new Dictionary<Car.CarType, GameObject>();
        CarPrefabs[Tribe.Type.Nomads1].Add(Car.CarType.Fighter, Nomads1FighterPrefab);
        CarPrefabs[Tribe.Type.Nomads1].Add(Car.CarType.Heavy, Nomads1HeavyPrefab);
        CarPrefabs[Tribe.Type.Nomads1].Add(Car.CarType.Berserk, Nomads1BerserkPrefab);

        CarPrefabs[Tribe.Type.Nomads2] = new Dictionary<Car.CarType, GameObject>();
        CarPrefabs[Tribe.Type.Nomads2].Add(Car.CarType.Fighter, Nomads2FighterPrefab);
        CarPrefabs[Tribe.Type.Nomads2].Add(Car.CarType.Heavy, Nomads2HeavyPrefab);
        CarPrefabs[Tribe.Type.Nomads2].Add(Car.CarType.Berserk, Nomads2BerserkPrefab);
    }

    /// <summary>
    /// Entries are made only for player indices 0 and 1.
    /// </summary>
    private void CreateNumberOfCarsToCreateList()
    {
        NumberOfCarsToCreate = new Dictionary<int, Dictionary<Car.CarType, int>>();

        for (int playerIdx = 0; playerIdx < 2; playerIdx++)
        {
            NumberOfCarsToCreate[playerIdx] = new Dictionary<Car.CarType, int>();
            NumberOfCarsToCreate[playerIdx].Add(Car.CarType.Fighter, NumberOfFighters);
            NumberOfCarsToCreate[playerIdx].Add(Car.CarType.Heavy, NumberOfHeavies);
            NumberOfCarsToCreate[playerIdx].Add(Car.CarType.Berserk, NumberOfBerserks);
        }
    }

    /// <summary>
    /// The dragged car moves only onto a free field that belongs to its owner's drop zone; any
    /// other field is ignored.
    /// </summary>
    public void FieldActivate(Field field)
    {
        if (!draggedCar)
        {
            return;
        }

        BoardPosition fieldPosition = field.Id;
        if (draggedCar.Owner.dropZoneFieldIDs.Contains(fieldPosition))
        {
            if (board.IsCarOnField(fieldPosition) == null)
            {
                SetCarOnField(draggedCar, fieldPosition, true);
                SetCameraOn(draggedCar);
            }
        }
    }

    public void ActiveFieldClicked(Field field)
    {
        if (!draggedCar)
        {
            return;
        }
        BoardPosition fieldPosition = field.Id;
    }

    /// <summary>
    /// Accept reacts only to the accept button, while reject also reacts to the mouse reject
    /// button.
    /// </summary>
    public void UpdateFor(MCPlayerHID hid)
    {
        if (justPressedButton)
        {
            justPressedButton = false;
            return;
        }

        if (hid.ButtonAcceptDown())
        {
            ButtonAcceptDown();
        }

        if (hid.ButtonRejectDown() || hid.MouseButtonRejectDown())
        {
            ButtonRejectDown();
        }
    }

    /// <summary>
    /// The HUD is usable only when no car is being dragged and no button was handled in the current
    /// UpdateFor cycle.
    /// </summary>
    public bool HudIsEnabled
    {
        get
        {
            return (game.dropZoneGamePhaseZero.draggedCar == null) && !justPressedButton;
        }
    }

    /// <summary>
    /// If the car sits outside its owner's drop zone, a wrong-move sound plays and the car stays
    /// dragged. Otherwise the turn passes to the other player while they still have cars to place.
    /// If they have none, the active player keeps the turn until their own count reaches 0, and
    /// then the battle starts.
    /// </summary>
    public void ButtonAcceptDown()
    {
        if (draggedCar == null)
        {
            return;
        }

        justPressedButton = true;

        BoardPosition draggedCarPosition = draggedCar.boardPosition;
        if (!draggedCar.Owner.dropZoneFieldIDs.Contains(draggedCarPosition))
        {
            MCMusicManager.PlayOneShot(MCMusicManager.SoundID.TutorialWrong);
            return;
        }

        draggedCar.Field.CursorOver.Off();

        // The accepted car is already on the board, so it is counted. For example, with 5 to
        // deploy, the opponent at 5 placed and the active player at 4, the opponent's count is 0
        // and the active player's is 1, so the active player places again.
        Player enemyPlayer = game.GetNext(game.ActivePlayer);
        if (GetNumberOfCarsToCreate(enemyPlayer.ID) > 0)
        {
            game.ActivePlayer = enemyPlayer;
        }
        else
        {
            int nocActivePlayer = GetNumberOfCarsToCreate(game.ActivePlayerID);
            if (nocActivePlayer == 0)
            {
                ToBattle();
                return;
            }
        }

        draggedCar = null;
        MadCarnageBase mcb = MadCarnageBase.GetInstance();
        mcb.hudGame.dropZoneHUD.UpdateAll();
        UpdateTurnInfoText();
    }

    public void ButtonRejectDown()
    {
        if (draggedCar == null)
        {
            return;
        }

        justPressedButton = true;

        // The count is restored from the car's owner and type before the car is destroyed and the
        // reference cleared, because both are read from draggedCar.
        NumberOfCarsToCreate[draggedCar.ownerID][draggedCar.carType]++;
        draggedCar.Field.CursorOver.Off();
        board.RemovePawn(draggedCar);
        Utils.SafeDestroy(draggedCar.gameObject);
        draggedCar = null;


        MadCarnageBase mcb = MadCarnageBase.GetInstance();
        mcb.hudGame.dropZoneHUD.UpdateAll();
        UpdateTurnInfoText();
    }

    /// <summary>
    /// The car layout is saved only when a scene-loading manager instance exists. After state
    /// becomes Finished, IsActive is false, so no further cars can be created, and
    /// justPressedButton is cleared so the next UpdateFor call reads input normally.
    /// </summary>
    public void ToBattle()
    {
        if(MCSceneLoadingManager.CheckInstance(true))
        {
            MCSceneLoadingManager.Instance.SaveCarsConfiguration(game);
        }

        board.HideDropZones();
        state = State.Finished;

        draggedCar = null;
        MadCarnageBase mcb = MadCarnageBase.GetInstance();
        mcb.hudGame.dropZoneHUD.UpdateAll();
        UpdateTurnInfoText();

        game.ToBattle(true);

        justPressedButton = false;
    }

    /// <summary>
    /// New cars are allowed only while the phase is active, no car is being dragged, and the given
    /// player is the active one.
    /// </summary>
    public bool CanCreateNewCar(int forPlayerIndex)
    {
        if (IsntActive)
        {
            return false;
        }

        if (draggedCar != null)
        {
            return false;
        }

        if (game.ActivePlayerID != forPlayerIndex)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// The pool holds one entry per remaining car of each type, so a draw is weighted by what is
    /// left: Fighter 2, Heavy 1 and Berserk 0 give [F, F, H], so Heavy has a 1 in 3 chance.
    /// CreateCar places each car on the first free field, and the car is then moved to a random
    /// free field. Afterwards the turn passes to the opponent if they still have cars, or the
    /// battle starts.
    /// </summary>
    public void DeployAllRandom(int forPlayerIndex)
    {
        while (GetNumberOfCarsToCreate(forPlayerIndex) > 0)
        {
            List<Car.CarType> cartTypesToSelect = new List<Car.CarType>();

            foreach (KeyValuePair<Car.CarType, int> nocc in NumberOfCarsToCreate[forPlayerIndex])
            {
                Car.CarType nocCarType = nocc.Key;
                int amount = nocc.Value;
                for (int idx = 0; idx < amount; idx++)
                {
                    cartTypesToSelect.Add(nocCarType);
                }
            }

            int selectedCarTypeIdx = Random.Range(0, cartTypesToSelect.Count);
            Car car = CreateCar(forPlayerIndex, cartTypesToSelect[selectedCarTypeIdx], false);
            BoardPosition randomFreeField = FindRandomFreeField(forPlayerIndex);
            SetCarOnField(car, randomFreeField, false);
        }

        Player enemyPlayer = game.GetNext(game.ActivePlayer);
        if (GetNumberOfCarsToCreate(enemyPlayer.ID) > 0)
        {
            game.ActivePlayer = enemyPlayer;
            MadCarnageBase mcb = MadCarnageBase.GetInstance();
            mcb.hudGame.dropZoneHUD.UpdateAll();
        }
        else
        {
            ToBattle();
            return;
        }
    }
    /// <summary>
    /// Follows the same steps as DeployAllRandom, and also calls OnStart on each car and refreshes
    /// the turn text when the turn passes.
    /// </summary>
    public void DeployAllRandom2(int forPlayerIndex)
    {
        while (GetNumberOfCarsToCreate(forPlayerIndex) > 0)
        {
            List<Car.CarType> cartTypesToSelect = new List<Car.CarType>();

            foreach (KeyValuePair<Car.CarType, int> nocc in NumberOfCarsToCreate[forPlayerIndex])
            {
                Car.CarType nocCarType = nocc.Key;
                int amount = nocc.Value;
                for (int idx = 0; idx < amount; idx++)
                {
                    cartTypesToSelect.Add(nocCarType);
                }
            }

            int selectedCarTypeIdx = Random.Range(0, cartTypesToSelect.Count);
            Car car = CreateCar(forPlayerIndex, cartTypesToSelect[selectedCarTypeIdx], false);
            BoardPosition randomFreeField = FindRandomFreeField(forPlayerIndex);
            SetCarOnField(car, randomFreeField, false);

            car.OnStart();
        }

        Player enemyPlayer = game.GetNext(game.ActivePlayer);
        if (GetNumberOfCarsToCreate(enemyPlayer.ID) > 0)
        {
            game.ActivePlayer = enemyPlayer;
            MadCarnageBase mcb = MadCarnageBase.GetInstance();
            mcb.hudGame.dropZoneHUD.UpdateAll();
            UpdateTurnInfoText();
        }
        else
        {
            ToBattle();
            return;
        }
    }

    /// <summary>
    /// Of the eight neighbours of the target, the one with the smallest LengthCartesian distance to
    /// BoardCenter wins, and on a tie the first found wins (x from -1, then y from -1).
    /// lastBoardPosition is set to the mirror of that neighbour across the target. For example, a
    /// target of (2,2) with the center at (5,5) gives neighbour (3,3), direction (1,1) and last
    /// position (1,1).
    /// </summary>
    public void SetCarOnField(Car car, BoardPosition targetPosition, bool activateFieldCursor)
    {
        Field field = car.GetField();
        if (field)
        {
            field.CursorOver.Off();
        }

        car.boardPosition = targetPosition;

        nearestCarDir = BoardPosition.mOnes;
        // This start value makes the first neighbour checked become the best, unless its distance
        // is 100000 or more.
        nearestDist = 100000.0f;
        for (int off_x = -1; off_x <= 1; off_x++)
        {
            for (int off_y = -1; off_y <= 1; off_y++)
            {
                if (off_x == 0 && off_y == 0)
                {
                    continue;
                }

                BoardPosition checkedDir = targetPosition;
                checkedDir.x += off_x;
                checkedDir.y += off_y;

                //die Verteilung hier ist unterschiedlich, da nicht nur Kardinalsrichtung
                BoardPosition dist = BoardCenter - checkedDir;
                float distance = dist.LengthCartesian;
                if (distance < nearestDist)
                {
                    nearestCarDir = checkedDir;
                    nearestDist = distance;
                }
            }
        }

        BoardPosition lastPosDir = nearestCarDir - targetPosition;
        BoardPosition lastPos = targetPosition - lastPosDir;

        car.lastBoardPosition = lastPos;

        tp = targetPosition;
        ltp = lastPos;

        car.OnMoveInEditor();
        car.UpdateView(BoardPosition.mOnes);

        // Cursor handling happens in two places: the old field's cursor is always switched off
        // above, and the new field's cursor is switched on only when this is requested.
        if (activateFieldCursor)
        {
            Field newField = car.GetField();
            if (newField)
            {
                newField.CursorOver.On();
            }
        }

        car.UpdateTireTrailsPosition();

    }

    /// <summary>
    /// The text takes the active player's tribe color. While a car is dragged it shows placement
    /// help; otherwise it counts that player's cars on the board, for example "Deployed 2 / 5
    /// cars."
    /// </summary>
    public void UpdateTurnInfoText()
    {
        MadCarnageBase mcb = MadCarnageBase.GetInstance();
        mcb.hudGame.TurnInfoText.color = game.ActivePlayer.tribe.Color;

        if (draggedCar)
        {
            mcb.hudGame.TurnInfoText.text = "Choose car position.\n Click on car to place in.";
            return;
        }

        mcb.hudGame.TurnInfoText.text = string.Format("Deployed {0} / {1} cars.", board.GetMyCars(game.ActivePlayerID).Count, NumberOfCarsToDeploy);
        mcb.hudGame.TurnInfoText.text += "    Choose car type.";
    }
}
