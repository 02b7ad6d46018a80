/*
 * Builds a look-ahead tree of simulated moves for an AI player in a two-player car battle and
 * replays the chosen branch on the live game. CarState snapshots one car's health, position and
 * heading. GameState copies every CarState, applies one GameMove, rescores both players and lists
 * the active player's legal next moves. SimBoard.Simulate expands the tree depth-first from the
 * live Game until the turn counter exceeds the requested depth, collecting the leaves. MakeMoves
 * must run afterwards: it groups leaves by their first end-of-turn node, picks the safest group
 * and sends its moves to the Game, followed by a NextTurn.
 */
using System;
using System.Collections.Generic;
using MCPathFinder;
using UnityEngine;

/// <summary>
/// Per-car snapshot used inside the simulation, so simulated damage and movement change these
/// fields rather than the Car itself. from and current are the positions before and after the last
/// move, and their difference serves as the car's heading and speed.
/// </summary>
public class CarState
{
    public Car car;
    public float hp;
    public bool dead;
    public bool alreadyMoved;
    public BoardPos from;
    public BoardPos current;
    /// <summary>
    /// Directions of weapons already fired this turn; FindAllFieldUnderFire skips a direction in
    /// this list until NextTurnBegin clears it.
    /// </summary>
    public List<CarWeapon.Dir> usedCarWeapon;

    /// <summary>
    /// Copies a parent's state for a child node; the weapon list is a fresh list, so firing in one
    /// branch does not mark the weapon as used in its parent or siblings.
    /// </summary>
    public CarState(CarState cs)
    {
        car = cs.car;
        hp = cs.hp;
        dead = cs.dead;
        from = cs.from;
        current = cs.current;
        alreadyMoved = cs.alreadyMoved;
        usedCarWeapon = new List<CarWeapon.Dir>(cs.usedCarWeapon);
    }

    /// <summary>
    /// Reads the live car: health below zero is clamped to 0, and the car counts as dead once that
    /// value is at or below 0, so a car with -5 health starts with hp 0 and dead true.
    /// </summary>
    public CarState(Car _followed)
    {
        car = _followed;
        hp = Mathf.Max(0, car.CurrentHealth);
        dead = Utils.IsEqualOrLess(hp, 0);
        from = new BoardPos(car.lastBoardPosition);
        current = new BoardPos(car.boardPosition);
        alreadyMoved = false;
        usedCarWeapon = new List<CarWeapon.Dir>();
    }

    /// <summary>
    /// Called for every car when a turn ends, letting each car move once again and fire each weapon
    /// direction again.
    /// </summary>
    public void NextTurnBegin()
    {
        alreadyMoved = false;
        usedCarWeapon.Clear();
    }

    /// <summary>
    /// Displacement of the last move; a car that went from (2,2) to (3,2) gives (1,0). The move
    /// generator extrapolates it, and the weapons aim relative to it.
    /// </summary>
    public BoardPos GetCurrentSpeed()
    {
        return current - from;
    }

    /// <summary>
    /// Clamps at zero so hp never goes negative; damage beyond what kills the car therefore changes
    /// the score no further.
    /// </summary>
    public void ApplyDamage(float damage)
    {
        hp = Mathf.Max(0, hp - damage);
        dead = Utils.IsEqualOrLess(hp, 0);
    }
};

/// <summary>
/// One step in the search tree; Type tells SimMove and SimBoard.MakeMove which subclass to cast to.
/// </summary>
public abstract class GameMove
{
    public enum Type
    {
        Move,
        Shot,
        LaunchRocket,
        NextTurn,
    }

    public Type type;

    public GameMove(Type _type)
    {
        type = _type;
    }
};

public class GameMoveMove : GameMove
{
    public BoardPos targetPos;
    public BoardPos fromPos;
    public GameMoveMove(BoardPos _fromPos, BoardPos _targetPos) : base(Type.Move)
    {
        fromPos = _fromPos;
        targetPos = _targetPos;
    }
}

/// <summary>
/// damage is computed when the shot is generated, so simulating it needs no access to the weapon;
/// both ends are board positions that GetCarState resolves to cars.
/// </summary>
public class GameMoveShot : GameMove
{
    public BoardPos targetPos;
    public BoardPos fromPos;
    public CarWeapon.Dir carWeapon;
    public float damage;
    public GameMoveShot(BoardPos _fromPos, BoardPos _targetPos, CarWeapon.Dir cwd, float dmg) : base(Type.Shot)
    {
        fromPos = _fromPos;
        targetPos = _targetPos;
        carWeapon = cwd;
        damage = dmg;
    }
}

public class GameMoveLaunchRocket : GameMove
{
    public GameMoveLaunchRocket() : base(Type.LaunchRocket)
    {
    }
}

/// <summary>
/// Offered only when the active player has no other move; it ends the turn and passes play to the
/// other player.
/// </summary>
public class GameMoveNextTurn : GameMove
{
    public GameMoveNextTurn() : base(Type.NextTurn)
    {
    }
}

/// <summary>
/// One node of the search: a full copy of all cars, the side to act, the turn count and the move
/// that led here. Both constructors finish by scoring and by generating moves, so every node
/// already knows its possible children before SimBoard expands it.
/// </summary>
public class GameState
{
    /// <summary>
    /// Score per owner ID 0 and 1: one point per living car plus its remaining hp, filled by
    /// EvaluateCondition().
    /// </summary>
    public Dictionary<int, float> PlayersCondition = new Dictionary<int, float>(2);

    /// <summary>
    /// Filled only on end-of-turn nodes, by MakeBestMoveFromFinalStates: the lowest
    /// PlayersCondition each player reaches in any leaf below, i.e. the worst case of that turn
    /// plan.
    /// </summary>
    public Dictionary<int, float> WorstPlayersConditionInChildren = new Dictionary<int, float>(2);
    /// <summary>
    /// The Level of the leaf that gave each minimum.
    /// </summary>
    public Dictionary<int, float> WorstPlayersConditionInChildrenTurns = new Dictionary<int, float>(2);
    private BoardPos toBP = new BoardPos(); //this is only temp variable for distance computation

    public Game game;
    public int ActivePlayerID = -1;
    public List<CarState> carStates;
    public GameMove gameMove;
    /// <summary>
    /// Scratch values reused across the loops of FindPossibleMoves, so those loops must not run
    /// concurrently on one GameState.
    /// </summary>
    Vector2 _pseudoSpeedVector2;
    Vector2 _pseudoSpeedVector2Normalized;
    int _purposePosX;
    int _purposePosY;
    int _moveVectorX;
    int _moveVectorY;
    Vector2 _moveVect;
    public List<GameMove> possibleMoves;
    /// <summary>
    /// Counts end-of-turn moves between the root and this node; 0 means the turn that was live when
    /// the search started.
    /// </summary>
    public int TurnNumber;

    public GameState(Game _game)
    {
        game = _game;
        ActivePlayerID = game.ActivePlayerID;
        TurnNumber = 0;

        var bcc = game.board.Cars.Count;
        carStates = new List<CarState>(bcc);
        for (var i = 0; i < bcc; ++i)
            carStates.Add(new CarState(game.board.Cars[i]));

        EvaluateCondition();
        FindPossibleMoves();
    }

    /// <summary>
    /// Child state: copies every CarState, then applies nextMove. Scoring and move generation must
    /// come after SimMove so that they see the new positions and health.
    /// </summary>
    public GameState(GameState prevGameState, GameMove nextMove)
    {
        game = prevGameState.game;
        ActivePlayerID = prevGameState.ActivePlayerID;
        TurnNumber = prevGameState.TurnNumber;
        gameMove = nextMove;

        var bcc = prevGameState.carStates.Count;
        carStates = new List<CarState>(bcc);
        for (var i = 0; i < bcc; ++i)
            carStates.Add(new CarState(prevGameState.carStates[i]));

        SimMove(gameMove);

        EvaluateCondition();

        FindPossibleMoves();
    }

    public void SimMove(GameMove gameMove)
    {
        switch (gameMove.type)
        {
            case GameMove.Type.Move:
                SimMoveMove((GameMoveMove)gameMove);
                break;
            case GameMove.Type.Shot:
                SimMoveShot((GameMoveShot)gameMove);
                break;
            case GameMove.Type.LaunchRocket:
                SimMoveLaunchRocket((GameMoveLaunchRocket)gameMove);
                break;
            case GameMove.Type.NextTurn:
                SimMoveNextTurn((GameMoveNextTurn)gameMove);
                break;
        }
    }

    /// <summary>
    /// The mover is found by its current position, which equals gmm.fromPos. The start becomes
    /// from, so the car's next heading is this move's displacement, and the car cannot move again
    /// this turn.
    /// </summary>
    void SimMoveMove(GameMoveMove gmm)
    {
        var currentCS = GetCarState(gmm.fromPos);
        currentCS.from = gmm.fromPos;
        currentCS.current = gmm.targetPos;
        currentCS.alreadyMoved = true;
    }

    /// <summary>
    /// Marks the firing weapon direction as used, then finds the target by position and lowers its
    /// hp; ApplyDamage decides whether the target dies.
    /// </summary>
    void SimMoveShot(GameMoveShot gms)
    {
        var currentCS = GetCarState(gms.fromPos);
        currentCS.usedCarWeapon.Add(gms.carWeapon);
        var targetCS = GetCarState(gms.targetPos);
        targetCS.ApplyDamage(gms.damage);
    }

    void SimMoveLaunchRocket(GameMoveLaunchRocket gmlr)
    {
    }

    /// <summary>
    /// Toggles the side to act between 0 and 1 (1 becomes 0, 0 becomes 1), resets the per-turn
    /// flags of all cars and counts the turn.
    /// </summary>
    void SimMoveNextTurn(GameMoveNextTurn gmnt)
    {
        ActivePlayerID = (ActivePlayerID + 1) % 2;
        var cssc = carStates.Count;
        for (var i = 0; i < cssc; ++i)
            carStates[i].NextTurnBegin();

        ++TurnNumber;
    }

    /// <summary>
    /// Relative score: own condition minus the other player's. With 31 against 21, player 0 gets 10
    /// and player 1 gets -10.
    /// </summary>
    public float EvaluateCondition(int forPlayer)
    {
        return PlayersCondition[forPlayer] - PlayersCondition[(forPlayer + 1) % 2];
    }

    /// <summary>
    /// Linear search by position; it logs an error and returns null when no car stands there, so
    /// callers expect moves built from this same state.
    /// </summary>
    CarState GetCarState(BoardPos pos)
    {
        var cssc = carStates.Count;
        for (var i = 0; i < cssc; ++i)
            if (carStates[i].current.IsEqual(pos))
                return carStates[i];

        Debug.LogError(string.Format("CarState GetCarState(MCPathFinder.BoardPos {0})", pos));
        return null;
    }

    /// <summary>
    /// A living car with 30 hp adds 31 to its owner, and a dead car adds 0. Only keys 0 and 1
    /// exist, so an ownerID outside them makes the read inside += throw KeyNotFoundException.
    /// </summary>
    public void EvaluateCondition()
    {
        PlayersCondition.Clear();
        PlayersCondition[0] = 0;
        PlayersCondition[1] = 0;

        CarState cs = null;
        var cssc = carStates.Count;
        for (var i = 0; i < cssc; ++i)
        {
            cs = carStates[i];
            PlayersCondition[cs.car.ownerID] += cs.dead ? 0 : 1;
            PlayersCondition[cs.car.ownerID] += cs.hp;
        }
    }

    /// <summary>
    /// Rebuilds possibleMoves for the active player: first shots for every living car, then
    /// destination cells for cars that have not moved yet. A NextTurn is added only when no shot or
    /// destination remains.
    /// </summary>
    public void FindPossibleMoves()
    {
        possibleMoves = new List<GameMove>();

        var cssc = carStates.Count;
        CarState cs = null;
        for (var i = 0; i < cssc; ++i)
        {
            cs = carStates[i];

            if (cs.dead)
                continue;

            if (cs.car.ownerID != ActivePlayerID)
                continue;

            // Shots are appended before the alreadyMoved check, so a car can still fire after it
            // has moved.
            FindAllFieldUnderFire(cs);

            if (cs.alreadyMoved)
                continue;

            var currentPos = cs.current;

            {
                _pseudoSpeedVector2.Set(
                    currentPos.x - cs.from.x,
                    currentPos.y - cs.from.y);
            }
            // When from equals current, the heading is the zero vector, and Unity's normalized
            // keeps it zero; the dot product below is then 0 and the angle is pi/2.
            _pseudoSpeedVector2Normalized = _pseudoSpeedVector2.normalized;

            // Destinations are centred on where the car would end up by repeating its last move:
            // from (2,2) to (3,2) predicts (4,2), and MoveRange 1 then tries x 3..5 and y 1..3.
            var predictedX = currentPos.x + _pseudoSpeedVector2.x;
            var predictedY = currentPos.y + _pseudoSpeedVector2.y;

            var moveRange = cs.car.MoveRange;
            for (var loopX = -moveRange; loopX <= moveRange; ++loopX)
            {
                for (var loopY = -moveRange; loopY <= moveRange; ++loopY)
                {
                    _purposePosX = (int)predictedX + loopX;
                    // Cells outside 0..sizeXY-1 on either axis are skipped.
                    if (_purposePosX < 0 || _purposePosX >= game.board.sizeXY) continue;

                    _purposePosY = (int)predictedY + loopY;
                    if (_purposePosY < 0 || _purposePosY >= game.board.sizeXY) continue;

                    _moveVectorX = _purposePosX - currentPos.x;
                    _moveVectorY = _purposePosY - currentPos.y;

                    if (_purposePosX == currentPos.x && _purposePosY == currentPos.y) //no move case
                        continue;

                    // The squared length avoids a square root: a move of (2,1) gives 5, which is
                    // allowed when MaxSpeedSqr is at least 5.
                    var isInRange = (_moveVectorX * _moveVectorX + _moveVectorY * _moveVectorY) <= cs.car.MaxSpeedSqr;
                    if (isInRange == false) continue;

                    _moveVect.Set(_moveVectorX, _moveVectorY);
                    //ponieważ szukamy najprostszej drogi dojazdu do celu to nie zmieni to w żaden sposób wyniku testu czy dane pole jest dojezdne 
                    _moveVect = _moveVect.normalized;
                    // Angle in radians between the move and the previous heading; the clamp keeps
                    // Acos away from NaN when rounding pushes the dot product just past ±1.
                    var angle_rad = Mathf.Acos(Mathf.Clamp(Vector2.Dot(_moveVect, _pseudoSpeedVector2Normalized), -1f, 1f));
                    // The epsilon admits a move lying exactly on the steering limit despite
                    // rounding.
                    var isInRangeSteer = (angle_rad < cs.car.maxSteerAngleInRadians) || (Mathf.Abs(angle_rad - cs.car.maxSteerAngleInRadians) < Utils.FloatEpislon);
                    if (isInRangeSteer == false) continue;

                    // Board-level path check first; FindFirstMoveableOnRoad then tests the cars at
                    // their simulated positions in this state.
                    var isRoadClear = game.board.IsRoadClear(cs.car.MyID, cs.current.x, cs.current.y, _purposePosX, _purposePosY, false, cs.car.Radius);

                    if (isRoadClear == false)
                        continue;

                    // Reuses toBP to avoid an allocation per candidate; the coordinates are
                    // narrowed to sbyte.
                    toBP.x = (sbyte)_purposePosX;
                    toBP.y = (sbyte)_purposePosY;
                    var blocker = FindFirstMoveableOnRoad(cs, toBP, false, cs.car.Radius);
                    if (blocker != null)
                        continue;

                    var posTo = new BoardPos(_purposePosX, _purposePosY);
                    var posFrom = new BoardPos(currentPos.x, currentPos.y);
                    GameMove gm = new GameMoveMove(posFrom, posTo);
                    possibleMoves.Add(gm);
                }
            }
        }

        // Guarantees that every state has at least one move, which the recursive expansion in
        // SimBoard relies on to reach the next turn.
        if (possibleMoves.Count == 0)
        {
            GameMove gm = new GameMoveNextTurn();
            possibleMoves.Add(gm);
        }
    }

    /// <summary>
    /// Appends a shot move for each usable weapon of myCS and each living enemy car it can hit. A
    /// hit needs the target within weapon.Distance, inside the weapon's cone around its facing,
    /// with no board obstacle and no other car on the line.
    /// </summary>
    public void FindAllFieldUnderFire(CarState myCS)
    {
        CarState otherCarState = null;

        foreach (var weapon in myCS.car.weapons)
        {
            //filter invalid cases
            if (weapon.isActiveAndEnabled == false)
                continue;

            if (weapon.CanShoot() == false)
                continue;

            // Each weapon direction fires at most once per turn.
            if (myCS.usedCarWeapon.Contains(weapon.dir))
                continue;

            var cssc = carStates.Count;
            for (var i = 0; i < cssc; ++i)
            {
                otherCarState = carStates[i];

                if (otherCarState.dead)
                    continue;

                if (otherCarState.car.ownerID == myCS.car.ownerID)
                    continue;

                BoardPos distFromCarToTarget = otherCarState.current - myCS.current;
                var distanceInBoardCoords = distFromCarToTarget.LengthCartesian;
                var shotInRange = Utils.IsEqualOrLess(distanceInBoardCoords, weapon.Distance);
                if (shotInRange == false) continue;

                // The weapon's facing comes from the car heading: Rear negates it, Left turns it a
                // quarter turn counter-clockwise and Right a quarter turn clockwise, so heading
                // (1,0) gives Left (0,1) and Right (0,-1).
                BoardPos carFrontVec = myCS.GetCurrentSpeed();
                BoardPos wFrontVec = new BoardPos();
                switch (weapon.dir)
                {
                    case CarWeapon.Dir.Front:
                        wFrontVec.Set(carFrontVec);
                        break;
                    case CarWeapon.Dir.Rear:
                        wFrontVec.Set(-carFrontVec.x, -carFrontVec.y);
                        break;
                    case CarWeapon.Dir.Left:
                        wFrontVec.Set(-carFrontVec.y, carFrontVec.x);
                        break;
                    case CarWeapon.Dir.Right:
                        wFrontVec.Set(carFrontVec.y, -carFrontVec.x);
                        break;
                }

                // Vector2.Angle is unsigned and in degrees, so weapon.Angle acts as the half-width
                // of the cone in degrees.
                var angle = Vector2.Angle(distFromCarToTarget.ToVector2(), wFrontVec.ToVector2());
                var targetInCone = Utils.IsEqualOrLess(angle, weapon.Angle);
                if (shotInRange && targetInCone)
                {
                    var obstacle = game.board.FindObstacleOnRoad(myCS.current.ToBoardPosition(), otherCarState.current.ToBoardPosition(), true);
                    if (obstacle != null)
                    {
                        continue; //direct line to target is blocked
                    }

                    // Radius 0 makes the shot a thin line tested against each car's own radius,
                    // and the target must be the car returned. Dead cars are not skipped there, so
                    // wrecks also block the shot.
                    var firstMoveableOnRoad = FindFirstMoveableOnRoad(myCS, otherCarState, true, 0f);
                    if (firstMoveableOnRoad != otherCarState)
                    {
                        continue; //direct line to target is blocked
                    }

                    // Damage is fixed now and carried by the move, so SimMoveShot can apply it
                    // without the weapon.
                    var damage = otherCarState.car.GetDamageFromShot(weapon);

                    GameMove gm = new GameMoveShot(myCS.current, otherCarState.current, weapon.dir, damage);
                    possibleMoves.Add(gm);
                }
            }
        }
    }

    /// <summary>
    /// Overload that uses the target car's current position as the end point.
    /// </summary>
    CarState FindFirstMoveableOnRoad(CarState fromCarState, CarState toCarState, bool isShot, float testRadius)
    {
        return FindFirstMoveableOnRoad(fromCarState, toCarState.current, isShot, testRadius);
    }

    /// <summary>
    /// Returns the first car in carStates order, not necessarily the nearest, whose centre lies
    /// closer than testRadius plus its own radius to the from-to line, as measured by
    /// Utils.DistancePointLine2. The moving car itself is excluded, and null means no car matched.
    /// </summary>
    CarState FindFirstMoveableOnRoad(CarState fromCarState, BoardPos to, bool isShot, float testRadius)
    {
        int fromX = fromCarState.current.x;
        int fromY = fromCarState.current.y;

        int toX = to.x;
        int toY = to.y;

        int posCheck_x = -1;
        int posCheck_y = -1;

        CarState csCheck = null;

        var lineStart = new Vector2(fromX, fromY);
        var lineEnd = new Vector2(toX, toY);

        var cssc = carStates.Count;
        for (var i = 0; i < cssc; ++i)
        {
            csCheck = carStates[i];

            if (csCheck == fromCarState)
                continue;

            posCheck_x = csCheck.current.x;
            posCheck_y = csCheck.current.y;

            // Cheap bounding-box rejection before the distance test: a car more than one cell
            // outside the box spanned by both endpoints on either axis is skipped. For (0,0) to
            // (4,0), only x -1..5 and y -1..1 pass.
            if ((posCheck_x < fromX - 1) && (posCheck_x < toX - 1))
                continue;
            if ((posCheck_x > fromX + 1) && (posCheck_x > toX + 1))
                continue;
            if ((posCheck_y < fromY - 1) && (posCheck_y < toY - 1))
                continue;
            if ((posCheck_y > fromY + 1) && (posCheck_y > toY + 1))
                continue;

            var distance = Utils.DistancePointLine2(csCheck.current.ToVector2(), lineStart, lineEnd);
            if (distance < testRadius + csCheck.car.Radius)
            {
                return csCheck;
            }
        }

        return null;
    }

    /// <summary>
    /// Same test as FindFirstMoveableOnRoad, but it collects every matching car and returns null
    /// rather than an empty list when none match.
    /// </summary>
    List<CarState> FindMoveablesOnRoad(CarState fromCarState, BoardPos to, bool isShot, float testRadius)
    {
        List<CarState> ret = null;
        int fromX = fromCarState.current.x;
        int fromY = fromCarState.current.y;

        int toX = to.x;
        int toY = to.y;

        int posCheck_x = -1;
        int posCheck_y = -1;

        CarState csCheck = null;

        var lineStart = new Vector2(fromX, fromY);
        var lineEnd = new Vector2(toX, toY);

        var cssc = carStates.Count;
        for (var i = 0; i < cssc; ++i)
        {
            csCheck = carStates[i];

            if (csCheck == fromCarState)
                continue;

            posCheck_x = csCheck.current.x;
            posCheck_y = csCheck.current.y;

            if ((posCheck_x < fromX - 1) && (posCheck_x < toX - 1))
                continue;
            if ((posCheck_x > fromX + 1) && (posCheck_x > toX + 1))
                continue;
            if ((posCheck_y < fromY - 1) && (posCheck_y < toY - 1))
                continue;
            if ((posCheck_y > fromY + 1) && (posCheck_y > toY + 1))
                continue;

            var distance = Utils.DistancePointLine2(csCheck.current.ToVector2(), lineStart, lineEnd);
            if (distance < testRadius + csCheck.car.Radius)
            {
                if (ret == null)
                    ret = new List<CarState>();

                ret.Add(csCheck);
            }
        }

        return ret;
    }
};

/// <summary>
/// Runs the tree search for one AI player and applies the result to the live Game. Simulate must be
/// called before MakeMoves, which reads the leaves stored in _finalStates.
/// </summary>
public class SimBoard
{
    TreeNode<GameState> currentWorstGameStateNode;
    float currentWorstGameStatePlayerCondition;
    /// <summary>
    /// Leaves of the search, i.e. states whose TurnNumber exceeded numOfMoves.
    /// </summary>
    List<TreeNode<GameState>> _finalStates = new List<TreeNode<GameState>>();
    Game game;
    int playerID;
    int numOfMoves;
    TreeNode<GameState> rootGameSteps;
    /// <summary>
    /// Distinct first end-of-turn nodes found from the leaves, rebuilt by each selection method.
    /// </summary>
    List<TreeNode<GameState>> nextTurnStates = new List<TreeNode<GameState>>();

    public SimBoard()
    {
    }

    public void Simulate(Game _game, int _playerID, int _numOfMoves)
    {
        game = _game;
        playerID = _playerID;
        numOfMoves = _numOfMoves;

        // Resets TreeNode's shared node counter for this search.
        TreeNode<GameState>.NumberOfNodes = 0;

        GameState initialState = new GameState(game);
        rootGameSteps = new TreeNode<GameState>(initialState);
        Simulate(rootGameSteps);
    }

    /// <summary>
    /// Depth-first expansion: every possible move spawns a child GameState, which is expanded in
    /// turn. Paths end because each car moves once and each weapon direction fires once per turn,
    /// after which only NextTurn remains. A node becomes a leaf once its TurnNumber exceeds
    /// numOfMoves, so numOfMoves 1 makes every path pass two turn ends. The tree grows
    /// exponentially with depth.
    /// </summary>
    void Simulate(TreeNode<GameState> gameStateNode)
    {
        var gameState = gameStateNode.Data;
        var possibleMovesCount = gameState.possibleMoves.Count;
        if (numOfMoves < gameState.TurnNumber)
        {
            _finalStates.Add(gameStateNode);
            return;
        }

        for (var i = 0; i < possibleMovesCount; ++i)
        {
            var move = gameState.possibleMoves[i];
            var gs = new GameState(gameState, move);
            var nextNode = new TreeNode<GameState>(gameStateNode, gs);
            gameStateNode.AddChild(nextNode);
            Simulate(nextNode);
        }
    }

    public void FindMove()
    {
    }

    /// <summary>
    /// Replays the chosen turn on the live game, then always sends a NextTurn, even when no leaves
    /// existed and nothing was replayed.
    /// </summary>
    public void MakeMoves()
    {
        MakeBestMoveFromFinalStates();
        MoveNetData mnd = new MoveNetData(MoveNetData.Type.NextTurn);
        game.OnPlayerMove(mnd);
    }

    /// <summary>
    /// Random.Range with int bounds excludes the upper bound, so any index 0..count-1 can be
    /// picked.
    /// </summary>
    private void MakeRandomFirstPossibleMove()
    {
        var possibleMovesCount = rootGameSteps.Data.possibleMoves.Count;
        if (possibleMovesCount > 0)
        {
            var selectIndex = UnityEngine.Random.Range(0, possibleMovesCount);
            var bestGM = rootGameSteps.Data.possibleMoves[selectIndex];
            MakeMove(bestGM);
        }
    }

    private void MakeFirstFirstPossibleMove()
    {
        var possibleMovesCount = rootGameSteps.Data.possibleMoves.Count;
        if (possibleMovesCount > 0)
        {
            var selectIndex = 0;
            var bestGM = rootGameSteps.Data.possibleMoves[selectIndex];
            MakeMove(bestGM);
        }
    }

    /// <summary>
    /// Walks from the node up to the root and keeps overwriting ret, so it returns the NextTurn
    /// node closest to the root, i.e. the end of the first simulated turn, or null if the path has
    /// none. For root, Move, NextTurn A, Move, NextTurn B, leaf it returns A.
    /// </summary>
    TreeNode<GameState> FindFirstNextTurnNode(TreeNode<GameState> from)
    {
        var parent = from;
        TreeNode<GameState> ret = null;
        do
        {
            if (parent.Data.gameMove != null && parent.Data.gameMove.type == GameMove.Type.NextTurn)
                ret = parent;

            parent = parent.Parent;
        } while (parent != null);

        return ret;
    }

    /// <summary>
    /// Searches the leaves below a node for the lowest EvaluateCondition(playerID), comparing
    /// against the current field values, so those fields must be set before the call.
    /// </summary>
    void FindWorstGameState(TreeNode<GameState> fromStateNode, int forPlayer)
    {
        var cssc = fromStateNode.NumberOfChildren;
        if (cssc == 0)
        {
            if (currentWorstGameStatePlayerCondition > fromStateNode.Data.EvaluateCondition(playerID))
            {
                currentWorstGameStateNode = fromStateNode;
                currentWorstGameStatePlayerCondition = currentWorstGameStateNode.Data.EvaluateCondition(playerID);
            }
        }

        for (var i = 0; i < cssc; ++i)
        {
            FindWorstGameState(fromStateNode.GetChild(i), forPlayer);
        }
    }

    /// <summary>
    /// Builds a GameObject hierarchy that mirrors the tree for viewing in the scene. A node without
    /// a move (the root) hands its children to the same parent. A NextTurn node is created but its
    /// subtree is not, so only the first turn is shown.
    /// </summary>
    void MirrorTree(TreeNode<GameState> gsn, GameObject gsvgo)
    {
        var gm = gsn.Data.gameMove;
        if (gm == null)
        {
            foreach (TreeNode<GameState> gsn2 in gsn.Children)
                MirrorTree(gsn2, gsvgo);

            return;
        }

        var canBreak = false;
        GameObject go = null;
        switch (gm.type)
        {
            case GameMove.Type.Move:
                var gmm = (GameMoveMove)gm;
                go = new GameObject($"Move_{gmm.fromPos}_{gmm.targetPos}");
                var go_mt = go.AddComponent<AIMovesTreeMove>();
                go_mt.CopyValueFrom(gsn.Data);
                go_mt.from = game.board.GetField(gmm.fromPos);
                go_mt.to = game.board.GetField(gmm.targetPos);
                break;
            case GameMove.Type.Shot:
                go = new GameObject("Shot");
                break;
            case GameMove.Type.NextTurn:
                go = new GameObject("NextTurn");
                canBreak = true;
                var go_mtnt = go.AddComponent<AIMovesTreeNextTurn>();
                go_mtnt.CopyValueFrom(gsn.Data);
                break;
            case GameMove.Type.LaunchRocket:
                break;
        }

        go.transform.SetParent(gsvgo.transform);

        if (canBreak == false)
            foreach (TreeNode<GameState> gsn2 in gsn.Children)
                MirrorTree(gsn2, go);
    }

    /// <summary>
    /// Chooses the first-turn plan with the best worst case. Leaves are grouped by their first
    /// NextTurn node, and each group keeps the lowest score each player reaches. The plan with the
    /// highest worst score for this player wins; ties go to the lowest opponent worst score, then
    /// to the lowest opponent score at the NextTurn node itself. The winning plan's moves are then
    /// replayed.
    /// </summary>
    private void MakeBestMoveFromFinalStates()
    {
        // This local hides the field: the tree root cleared below comes from the singleton's game,
        // while MakeMove still uses the field.
        Game game = MadCarnageBase.GetInstance().GetGame();
        var finalStatesCount = _finalStates.Count;
        if (finalStatesCount == 0)
            return;

        nextTurnStates.Clear();

        for (var i = 0; i < finalStatesCount; ++i)
        {
            var finalState = _finalStates[i];
            var nextTurnState = FindFirstNextTurnNode(finalState);

            if (nextTurnStates.Contains(nextTurnState) == false)
            {
                nextTurnStates.Add(nextTurnState);
                // Dictionary.Add requires this node to be met for the first time, which the
                // Contains check above ensures within one call.
                nextTurnState.Data.WorstPlayersConditionInChildren.Add(0, finalState.Data.PlayersCondition[0]);
                nextTurnState.Data.WorstPlayersConditionInChildren.Add(1, finalState.Data.PlayersCondition[1]);

                nextTurnState.Data.WorstPlayersConditionInChildrenTurns.Add(0, finalState.Level);
                nextTurnState.Data.WorstPlayersConditionInChildrenTurns.Add(1, finalState.Level);
            }
            else
            {
                // A lower leaf records its turn level; the minima are applied after the tests.
                if (nextTurnState.Data.WorstPlayersConditionInChildren[0] > finalState.Data.PlayersCondition[0])
                {
                    nextTurnState.Data.WorstPlayersConditionInChildren[0] = finalState.Data.PlayersCondition[0];
                    nextTurnState.Data.WorstPlayersConditionInChildrenTurns[0] = finalState.Level;
                }

                if (nextTurnState.Data.WorstPlayersConditionInChildren[1] > finalState.Data.PlayersCondition[1])
                {
                    nextTurnState.Data.WorstPlayersConditionInChildren[1] = finalState.Data.PlayersCondition[1];
                    nextTurnState.Data.WorstPlayersConditionInChildrenTurns[1] = finalState.Level;
                }

                nextTurnState.Data.WorstPlayersConditionInChildren[0] = Mathf.Min(
                    nextTurnState.Data.WorstPlayersConditionInChildren[0],
                    finalState.Data.PlayersCondition[0]
                );

                nextTurnState.Data.WorstPlayersConditionInChildren[1] = Mathf.Min(
                    nextTurnState.Data.WorstPlayersConditionInChildren[1],
                    finalState.Data.PlayersCondition[1]
                );
            }
        }

        // Scores are never negative, so the first group always replaces -999 and bestStates is never
        // empty here.
        var bestWorstCondition = -999f;
        List<TreeNode<GameState>> bestStates = new List<TreeNode<GameState>>();

        foreach (var candidate in nextTurnStates)
        {
            if (candidate.Data.WorstPlayersConditionInChildren[playerID] > bestWorstCondition)
            {
                bestStates.Clear();
                bestStates.Add(candidate);
                bestWorstCondition = candidate.Data.WorstPlayersConditionInChildren[playerID];
            }
            else
            if (Utils.IsEqual(bestWorstCondition, candidate.Data.WorstPlayersConditionInChildren[playerID]))
            {
                bestStates.Add(candidate);
            }
        }

        // Second criterion among equal own scores: the smallest opponent worst case.
        var playerIDOpponent = (playerID + 1) % 2;

        List<TreeNode<GameState>> lowestOpponentStates = new List<TreeNode<GameState>>();

        lowestOpponentStates.Add(bestStates[0]);
        var lowestOpponentCondition = bestStates[0].Data.WorstPlayersConditionInChildren[playerIDOpponent];
        for (var i = 1; i < bestStates.Count; ++i)
        {
            var candidate = bestStates[i];
            var opponentCondition = candidate.Data.WorstPlayersConditionInChildren[playerIDOpponent];
            if (opponentCondition < lowestOpponentCondition)
            {
                lowestOpponentStates.Clear();
                lowestOpponentStates.Add(candidate);
                lowestOpponentCondition = opponentCondition;
            }
            else
            if (Utils.IsEqual(opponentCondition, lowestOpponentCondition))
            {
                lowestOpponentStates.Add(candidate);
            }
        }

        TreeNode<GameState> chosenState = null;

        // Third criterion: the opponent's score right after the first turn ends; ties keep the
        // earliest candidate.
        if (lowestOpponentStates.Count == 1)
            chosenState = lowestOpponentStates[0];
        else
        {
            chosenState = lowestOpponentStates[0];
            var minPC = chosenState.Data.PlayersCondition[playerIDOpponent];
            for (var i = 1; i < lowestOpponentStates.Count; ++i)
            {
                if (minPC > lowestOpponentStates[i].Data.PlayersCondition[playerIDOpponent])
                {
                    chosenState = lowestOpponentStates[i];
                    minPC = chosenState.Data.PlayersCondition[playerIDOpponent];
                }
            }
        }

        // Removes every child of the debug tree root one by one.
        var gameObject = game.AIMovesTreeRoot;
        if (gameObject != null)
            while (gameObject.transform.childCount > 0)
                Utils.SafeDestroy(gameObject.transform.GetChild(0).gameObject);

        // Climbs from the chosen NextTurn node to just below the root, keeping moves made by this
        // player while TurnNumber is 0. The NextTurn node itself already has TurnNumber 1 and is
        // left out, since MakeMoves sends its own NextTurn.
        List<GameMove> path = new List<GameMove>();
        TreeNode<GameState> gsnc = chosenState;
        GameState gs = null;
        do
        {
            gs = gsnc.Data;
            if (gs.TurnNumber == 0 && gs.ActivePlayerID == playerID)
            {
                path.Add(gsnc.Data.gameMove);
            }
            gsnc = gsnc.Parent;
        } while (gsnc.Parent != null);

        // The path was collected from leaf to root, so it is replayed backwards to keep the
        // simulated order.
        var pc = path.Count;
        for (var i = pc - 1; i >= 0; --i)
        {
            MakeMove(path[i]);
        }
    }

    /// <summary>
    /// Simpler variant of MakeBestMoveFromFinalStates with the same grouping and worst-case minima.
    /// It uses only the first group with the highest own worst score, with no tie-breaking and no
    /// clearing of the debug tree.
    /// </summary>
    private void MakeBestMoveFromFinalStates_test_strzelania_fightera()
    {
        var finalStatesCount = _finalStates.Count;
        if (finalStatesCount == 0)
            return;

        nextTurnStates.Clear();

        for (var i = 0; i < finalStatesCount; ++i)
        {
            var finalState = _finalStates[i];
            var nextTurnState = FindFirstNextTurnNode(finalState);

            if (nextTurnStates.Contains(nextTurnState) == false)
            {
                nextTurnStates.Add(nextTurnState);
                nextTurnState.Data.WorstPlayersConditionInChildren.Add(0, finalState.Data.PlayersCondition[0]);
                nextTurnState.Data.WorstPlayersConditionInChildren.Add(1, finalState.Data.PlayersCondition[1]);
            }
            else
            {
                nextTurnState.Data.WorstPlayersConditionInChildren[0] = Mathf.Min(
                    nextTurnState.Data.WorstPlayersConditionInChildren[0],
                    finalState.Data.PlayersCondition[0]
                );

                nextTurnState.Data.WorstPlayersConditionInChildren[1] = Mathf.Min(
                    nextTurnState.Data.WorstPlayersConditionInChildren[1],
                    finalState.Data.PlayersCondition[1]
                );
            }
        }

        var bestWorstCondition = -999f;
        TreeNode<GameState> bestState = null;

        foreach (var candidate in nextTurnStates)
        {
            if (candidate.Data.WorstPlayersConditionInChildren[playerID] > bestWorstCondition)
            {
                bestState = candidate;
                bestWorstCondition = bestState.Data.WorstPlayersConditionInChildren[playerID];
            }
        }

        List<GameMove> path = new List<GameMove>();
        TreeNode<GameState> gsnc = bestState;
        GameState gs = null;
        do
        {
            gs = gsnc.Data;
            if (gs.TurnNumber == 0 && gs.ActivePlayerID == playerID)
            {
                path.Add(gsnc.Data.gameMove);
            }
            gsnc = gsnc.Parent;
        } while (gsnc.Parent != null);

        var pc = path.Count;
        for (var i = pc - 1; i >= 0; --i)
        {
            MakeMove(path[i]);
        }
    }

    /// <summary>
    /// Picks the leaf with the highest relative score and chooses randomly among all leaves equal
    /// to it. It then replays every move on the path from the root, including later turns and the
    /// opponent's moves.
    /// </summary>
    void MakeRandomMoveFromFinalStates()
    {
        var finalStatesCount = _finalStates.Count;
        if (finalStatesCount == 0)
            return;

        List<TreeNode<GameState>> bestStates = new List<TreeNode<GameState>>();

        var best = _finalStates[0];
        for (var i = 1; i < finalStatesCount; ++i)
        {
            var candidate = _finalStates[i];
            if (best.Data.EvaluateCondition(playerID) < candidate.Data.EvaluateCondition(playerID))
            {
                best = candidate;
            }
        }

        for (var i = 0; i < finalStatesCount; ++i)
        {
            var candidate = _finalStates[i];
            if (Utils.IsEqual(best.Data.EvaluateCondition(playerID), candidate.Data.EvaluateCondition(playerID)))
            {
                bestStates.Add(candidate);
            }
        }

        // bestStates contains best itself, since best matches its own score, so it is never empty
        // here.
        var bestGSN = bestStates[UnityEngine.Random.Range(0, bestStates.Count)];

        List<GameMove> path = new List<GameMove>();

        TreeNode<GameState> gsnc = bestGSN;
        do
        {
            path.Add(gsnc.Data.gameMove);
            gsnc = gsnc.Parent;
        } while (gsnc.Parent != null);

        var pc = path.Count;
        for (var i = pc - 1; i >= 0; --i)
        {
            MakeMove(path[i]);
        }

        return;
    }

    /// <summary>
    /// Greedy one-step choice: the root's child with the highest relative score; ties keep the
    /// first child.
    /// </summary>
    private void MakeBestFirstPossibleMove()
    {
        GameState bestGS = null;
        foreach (var gsn in rootGameSteps.Children)
        {
            if (bestGS == null)
                bestGS = gsn.Data;
            else
            {
                if (bestGS.EvaluateCondition(playerID) < gsn.Data.EvaluateCondition(playerID))
                    bestGS = gsn.Data;
            }
        }

        if (bestGS != null)
            MakeMove(bestGS.gameMove);
    }

    /// <summary>
    /// Translates a simulated move into MoveNetData for the game; LaunchRocket is not handled and
    /// sends nothing.
    /// </summary>
    void MakeMove(GameMove gm)
    {
        switch (gm.type)
        {
            case GameMove.Type.Move:
                MakeMoveMove((GameMoveMove)gm);
                break;
            case GameMove.Type.Shot:
                MakeMoveShot((GameMoveShot)gm);
                break;
            case GameMove.Type.NextTurn:
                MakeMoveNextTurn((GameMoveNextTurn)gm);
                break;
        }
    }

    void MakeMoveMove(GameMoveMove gmm)
    {
        var mnd = new MoveNetData(MoveNetData.Type.Move, gmm.fromPos, gmm.targetPos);
        game.OnPlayerMove(mnd);
    }

    /// <summary>
    /// Only the two positions are sent; the damage stored in the move serves the simulation alone.
    /// </summary>
    void MakeMoveShot(GameMoveShot gms)
    {
        var mnd = new MoveNetData(MoveNetData.Type.Shot, gms.fromPos, gms.targetPos);
        game.OnPlayerMove(mnd);
    }

    void MakeMoveNextTurn(GameMoveNextTurn gmnt)
    {
        var mnd = new MoveNetData(MoveNetData.Type.NextTurn);
        game.OnPlayerMove(mnd);
    }
}
