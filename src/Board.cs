using System.Collections.Generic;
using MCPathFinder;
using UnityEngine;

/// <summary>
/// The level's grid of Fields (children of this object, any depth) and the registry of the pawns
/// standing on it, with the road queries that moves, shots, rockets and the AI ask.
/// Road geometry: the straight segment between the two cells (cell centres, which all lie half a
/// cell off the stored coordinates, so the coordinates themselves are used) against the circle of
/// every other registered pawn, of its Radius plus the radius given by the caller.
/// </summary>
public class Board : MonoBehaviour
{
    /// <summary>
    /// Side length; valid coordinates are 0..sizeXY-1 on both axes. When 0 in Awake it is taken
    /// from the fields (largest coordinate + 1).
    /// </summary>
    public int sizeXY;
    public List<Field> fields;
    /// <summary>
    /// The cars on the board; a car taken off by RemovePawn leaves this list until RestorePawn.
    /// </summary>
    public List<Car> Cars;
    /// <summary>
    /// Parent of the trail and speed arrows, made by CheckAllArrows.
    /// </summary>
    public GameObject AllArrows;
    /// <summary>
    /// Parent of the ghost cars; made in Awake when the scene does not set it.
    /// </summary>
    public GameObject AllGhosts;
    public GameObject damageValueTextPrefab;

    static Board instance;

    Field[,] grid;
    List<Pawn> pawns = new List<Pawn>();
    MadCarnageBase mcb;

    /// <summary>
    /// The board whose Awake ran last; null before that (callers then use Utils.FindBoard).
    /// </summary>
    public static Board GetInstance()
    {
        return instance;
    }

    /// <summary>
    /// Gathers the fields and registers the active pawns of the scene. Inactive pawns (cars a
    /// comic brings in later) stay off the board until RestorePawn.
    /// </summary>
    void Awake()
    {
        instance = this;

        fields = new List<Field>(GetComponentsInChildren<Field>(true));
        if (sizeXY == 0)
        {
            foreach (Field field in fields)
            {
                sizeXY = Mathf.Max(sizeXY, Mathf.Max((int)field.Id.x, (int)field.Id.y) + 1);
            }
        }
        grid = new Field[sizeXY, sizeXY];
        foreach (Field field in fields)
        {
            field.SetBoard(this);
            grid[(int)field.Id.x, (int)field.Id.y] = field;
        }

        if (!AllGhosts)
        {
            AllGhosts = FindOrCreateChild("AllGhosts");
        }

        Cars = new List<Car>();
        foreach (Pawn pawn in FindObjectsOfType<Pawn>())
        {
            Register(pawn);
        }
    }

    /// <summary>
    /// Sets the owners of the movable pawns placed in the level. MovablePawn.Start sets the owner
    /// only after OnStart, and Car.OnStart already needs it (ApplyUpgrades); by Start the Game's
    /// players exist.
    /// </summary>
    void Start()
    {
        foreach (Pawn pawn in pawns)
        {
            MovablePawn movable = pawn as MovablePawn;
            if (movable)
            {
                movable.InitOwner();
            }
        }
    }

    /// <summary>
    /// MadCarnageBase.GetInstance(), or a scene search when its Awake has not run yet (a Pawn's
    /// Awake may come first); cached.
    /// </summary>
    public MadCarnageBase GetMCBase()
    {
        if (!mcb)
        {
            mcb = MadCarnageBase.GetInstance();
            if (!mcb)
            {
                mcb = FindObjectOfType<MadCarnageBase>();
            }
        }
        return mcb;
    }

    /// <summary>
    /// Null when the position is off the board; coordinates are cast to int as Field.Is does.
    /// </summary>
    public Field GetField(BoardPosition pos)
    {
        return GetField((int)pos.x, (int)pos.y);
    }

    public Field GetField(int x, int y)
    {
        if (!FieldExist(x, y))
        {
            return null;
        }
        return grid[x, y];
    }

    public Field GetField(BoardPos pos)
    {
        return GetField(pos.x, pos.y);
    }

    public bool FieldExist(BoardPosition pos)
    {
        return FieldExist((int)pos.x, (int)pos.y);
    }

    public bool FieldExist(int x, int y)
    {
        return x >= 0 && y >= 0 && x < sizeXY && y < sizeXY && grid[x, y] != null;
    }

    /// <summary>
    /// Board coordinates to world position through MadCarnageBase's isometric matrix; callers add
    /// halfGridCellSize for a cell centre. The matrix is built in MadCarnageBase.Awake, which runs
    /// before any Start, where the first positions are asked for.
    /// </summary>
    public Vector3 GetWorldPos(BoardPosition pos)
    {
        return transform.position + GetMCBase().isoMat.MultiplyPoint(new Vector3(pos.x, pos.y, 0));
    }

    public List<Car> GetMyCars(Player player)
    {
        return GetMyCars(player.ID);
    }

    public List<Car> GetMyCars(int ownerID)
    {
        List<Car> myCars = new List<Car>();
        foreach (Car car in Cars)
        {
            if (car.OwnerID == ownerID)
            {
                myCars.Add(car);
            }
        }
        return myCars;
    }

    public Car IsCarOnField(BoardPosition pos)
    {
        foreach (Car car in Cars)
        {
            if (car.boardPosition == pos)
            {
                return car;
            }
        }
        return null;
    }

    /// <summary>
    /// A car on the field that ownerID does not own, or null.
    /// </summary>
    public Car GetEnemyCar(int ownerID, Field field)
    {
        foreach (Car car in Cars)
        {
            if (car.boardPosition == field.Id && car.OwnerID != ownerID)
            {
                return car;
            }
        }
        return null;
    }

    /// <summary>
    /// The pawn nearest to `from` on the road from its position to target, or null. forShot
    /// (true at every caller) means a bullet or rocket line: only pawns with BlockShot stop it, so
    /// an obstacle that blocks moves only is passed; false means a move, with BlockMove.
    /// </summary>
    public Pawn FindFirstPawnOnRoad(Pawn from, BoardPosition target, bool forShot, float radius = 0)
    {
        return FindFirstOnRoad(from, from.boardPosition, target, false, forShot, radius);
    }

    /// <summary>
    /// Every pawn with BlockMove on the road of `pawn` (obstacles left out when ignoreObstacles),
    /// each with ToSortLengthCartesian set to its distance from the start for Utils.SortPawns;
    /// null when the road is clear.
    /// </summary>
    public List<Pawn> FindObstaclesOnRoad(MovablePawn pawn, int fromX, int fromY, int toX, int toY, bool ignoreObstacles, float radius)
    {
        Vector2 a = new Vector2(fromX, fromY);
        Vector2 b = new Vector2(toX, toY);
        List<Pawn> found = null;
        foreach (Pawn p in pawns)
        {
            if (p == pawn || !p.BlockMove || (ignoreObstacles && p.Is(Pawn.Type.Obstacle)) || !IsOnRoad(p, a, b, radius))
            {
                continue;
            }
            p.ToSortLengthCartesian = (p.boardPosition.ToVector2() - a).magnitude;
            if (found == null)
            {
                found = new List<Pawn>();
            }
            found.Add(p);
        }
        return found;
    }

    /// <summary>
    /// The obstacle (Pawn.Type.Obstacle) nearest to `from` on the line to `to`, or null; cars are
    /// not looked at (the AI checks its simulated cars itself). forShot as in FindFirstPawnOnRoad.
    /// </summary>
    public Pawn FindObstacleOnRoad(BoardPosition from, BoardPosition to, bool forShot)
    {
        return FindFirstOnRoad(null, from, to, true, forShot, 0);
    }

    /// <summary>
    /// No obstacle with BlockMove on the road; movable pawns are IsRoadClearMovables' part. A pawn
    /// that ignores obstacles always has a clear road here.
    /// </summary>
    public bool IsRoadClear(int pawnID, int fromX, int fromY, int toX, int toY, bool ignoreObstacles, float radius)
    {
        if (ignoreObstacles)
        {
            return true;
        }
        Vector2 a = new Vector2(fromX, fromY);
        Vector2 b = new Vector2(toX, toY);
        foreach (Pawn p in pawns)
        {
            if (p.MyID != pawnID && p.Is(Pawn.Type.Obstacle) && p.BlockMove && IsOnRoad(p, a, b, radius))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// No movable pawn (car, rocket) with BlockMove on the road; ignoreObstacles does not matter
    /// here.
    /// </summary>
    public bool IsRoadClearMovables(int pawnID, int fromX, int fromY, int toX, int toY, bool ignoreObstacles, float radius)
    {
        Vector2 a = new Vector2(fromX, fromY);
        Vector2 b = new Vector2(toX, toY);
        foreach (Pawn p in pawns)
        {
            if (p.MyID != pawnID && p is MovablePawn && p.BlockMove && IsOnRoad(p, a, b, radius))
            {
                return false;
            }
        }
        return true;
    }

    public float DistancePointLine2(Vector2 p, Vector2 a, Vector2 b)
    {
        return Utils.DistancePointLine2(p, a, b);
    }

    public void ClearFields(bool clearSprite, bool clearAvailability, bool clearUnderFire, bool clearUnitSelect, bool clearDangerous, bool clearGhostAvailability)
    {
        foreach (Field field in fields)
        {
            field.Clear(clearSprite, clearAvailability, clearUnderFire, clearUnitSelect, clearDangerous, clearGhostAvailability);
        }
    }

    /// <summary>
    /// Replaces the ghost marks with the moves of the ghost car's tree (every node below the
    /// root, at its level), coloured by whether `car` is active.
    /// </summary>
    public void DrawGhostMoves(Car car, TreeNode<MoveInfo> movesTree)
    {
        ClearFields(false, false, false, false, false, true);
        DrawGhostMovesBelow(car, movesTree);
    }

    void DrawGhostMovesBelow(Car car, TreeNode<MoveInfo> node)
    {
        foreach (TreeNode<MoveInfo> child in node.Children)
        {
            GetField(child.Data.PositionX, child.Data.PositionY).GhostAvailability.SetLevel(car, child.Level);
            DrawGhostMovesBelow(car, child);
        }
    }

    /// <summary>
    /// Marks (FieldAvailability.SetOn) the fields the car could reach after the step from -> to,
    /// by the rules of MovablePawn's move search: the MoveRange square around to + (to - from),
    /// not staying in place, MaxSpeed, MaxSteerAngle and no obstacle on the road. Safe (green)
    /// when no movable pawn is on the road either, unsafe (red) when the move would ram.
    /// </summary>
    public void DrawMovePosibilities(Car car, BoardPosition from, BoardPosition to)
    {
        int toX = (int)to.x;
        int toY = (int)to.y;
        int speedX = toX - (int)from.x;
        int speedY = toY - (int)from.y;
        Vector2 speedNormalized = new Vector2(speedX, speedY).normalized;
        for (int x = -car.MoveRange; x <= car.MoveRange; x++)
        {
            for (int y = -car.MoveRange; y <= car.MoveRange; y++)
            {
                int targetX = toX + speedX + x;
                int targetY = toY + speedY + y;
                int moveX = targetX - toX;
                int moveY = targetY - toY;
                if (!FieldExist(targetX, targetY) || (moveX == 0 && moveY == 0) || moveX * moveX + moveY * moveY > car.MaxSpeedSqr)
                {
                    continue;
                }
                float angle = Mathf.Acos(Mathf.Clamp(Vector2.Dot(new Vector2(moveX, moveY).normalized, speedNormalized), -1f, 1f));
                bool angleIsCorrect = angle < car.maxSteerAngleInRadians || Mathf.Abs(angle - car.maxSteerAngleInRadians) < Utils.FloatEpislon;
                if (!angleIsCorrect || !IsRoadClear(car.MyID, toX, toY, targetX, targetY, car.IgnoreObstaclesWhenMove, car.Radius))
                {
                    continue;
                }
                bool safe = IsRoadClearMovables(car.MyID, toX, toY, targetX, targetY, car.IgnoreObstaclesWhenMove, car.Radius);
                GetField(targetX, targetY).Availability.SetOn(safe);
            }
        }
    }

    /// <summary>
    /// Makes the "AllArrows" child when AllArrows is not set.
    /// </summary>
    public void CheckAllArrows()
    {
        if (!AllArrows)
        {
            AllArrows = FindOrCreateChild("AllArrows");
        }
    }

    /// <summary>
    /// Registers a pawn made during the game (a deployed car, a launched rocket) and sets its
    /// owner at once: the deployment reads GetMyCars and may call Car.OnStart in the same frame.
    /// </summary>
    public void OnCreatePawn(Pawn pawn)
    {
        Register(pawn);
        MovablePawn movable = pawn as MovablePawn;
        if (movable)
        {
            movable.InitOwner();
        }
    }

    /// <summary>
    /// Takes the pawn off the board: out of the registry (and Cars), then
    /// pawn.OnRemoveFromBoard(), which for a car tells the Game.
    /// </summary>
    public void RemovePawn(Pawn pawn)
    {
        pawns.Remove(pawn);
        Cars.Remove(pawn as Car);
        pawn.OnRemoveFromBoard();
    }

    /// <summary>
    /// Puts the pawn (back) on the board, with its owner set as for a new one (a car hidden at the
    /// level's start joins before its own Start), then pawn.OnRestoreToBoard().
    /// </summary>
    public void RestorePawn(Pawn pawn)
    {
        OnCreatePawn(pawn);
        pawn.OnRestoreToBoard();
    }

    /// <summary>
    /// Shows every field that belongs to a player's drop zone.
    /// </summary>
    public void ShowDropZones()
    {
        foreach (Field field in fields)
        {
            field.DropZone.ShowHide();
        }
    }

    public void HideDropZones()
    {
        foreach (Field field in fields)
        {
            field.DropZone.Hide();
        }
    }

    public void OnSfxOnOffChanged(bool sfxOn)
    {
        foreach (Pawn pawn in pawns)
        {
            pawn.OnSfxOnOffChanged(sfxOn);
        }
    }

    /// <summary>
    /// Registering twice keeps one entry. Types are told by class, since a pawn's Awake (which
    /// sets its Pawn.Type) may not have run yet.
    /// </summary>
    void Register(Pawn pawn)
    {
        if (pawns.Contains(pawn))
        {
            return;
        }
        pawns.Add(pawn);
        Car car = pawn as Car;
        if (car)
        {
            Cars.Add(car);
        }
    }

    /// <summary>
    /// True when p's circle, widened by radius, reaches the segment a-b. A pawn standing exactly
    /// on the start cell is not in the way, since it shares the mover's cell (a rocket leaving its
    /// launcher, a rammed car whose cell the fire search tries as a start), unless the road ends
    /// on that cell too: then it is what stands at the target (Car.FindAllFieldUnderFire asks
    /// about the start field as well and expects the enemy car there to be found).
    /// </summary>
    bool IsOnRoad(Pawn p, Vector2 a, Vector2 b, float radius)
    {
        if (p.boardPosition.x == a.x && p.boardPosition.y == a.y && (a.x != b.x || a.y != b.y))
        {
            return false;
        }
        return DistancePointLine2(p.boardPosition.ToVector2(), a, b) < p.Radius + radius;
    }

    /// <summary>
    /// The pawn nearest to `from` on the road, `mover` left out; only obstacles when
    /// obstaclesOnly; BlockShot or BlockMove by forShot.
    /// </summary>
    Pawn FindFirstOnRoad(Pawn mover, BoardPosition from, BoardPosition to, bool obstaclesOnly, bool forShot, float radius)
    {
        Vector2 a = from.ToVector2();
        Vector2 b = to.ToVector2();
        Pawn first = null;
        float firstDistance = 0;
        foreach (Pawn p in pawns)
        {
            if (p == mover || (obstaclesOnly && !p.Is(Pawn.Type.Obstacle)) || !(forShot ? p.BlockShot : p.BlockMove) || !IsOnRoad(p, a, b, radius))
            {
                continue;
            }
            float distance = (p.boardPosition.ToVector2() - a).magnitude;
            if (first == null || distance < firstDistance)
            {
                first = p;
                firstDistance = distance;
            }
        }
        return first;
    }

    GameObject FindOrCreateChild(string childName)
    {
        Transform child = transform.Find(childName);
        if (child)
        {
            return child.gameObject;
        }
        GameObject go = new GameObject(childName);
        go.transform.SetParent(transform, false);
        return go;
    }
}
