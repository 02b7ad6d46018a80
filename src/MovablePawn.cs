/*
 * Drives a board piece that moves with inertia. Its speed is the offset between its last and
 * current board cells, and each next move must land near the cell that speed would reach, within
 * MaxSpeed and MaxSteerAngle. FindMoves builds a tree of such moves to a given depth through the
 * recursive FindAllPossibleMoves, which reads the shared searchDeep and currentSearchDeep fields;
 * the query methods below then read movesTree. The same speed drives the arrow showing the current
 * speed, while createTrailArrow and OnUndoMove add and remove trail arrows. OnStart must run
 * before a search, since it derives MaxSpeedSqr and the steering angle in radians.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.Assertions;
using Unity.IL2CPP.CompilerServices;

#region static

using System;
using System.Linq;

[Serializable]
[Il2CppSetOption(Option.NullChecks, false)]
[Il2CppSetOption(Option.ArrayBoundsChecks, false)]
[Il2CppSetOption(Option.DivideByZeroChecks, false)]
#endregion
[ExecuteInEditMode]
public class MovablePawn : Pawn
{
    /// <summary>
    /// Friendship depends on tribe alone, and InitOwner looks up the owning player from it.
    /// </summary>
    public Tribe tribe;
    [HideInInspector] public Player Owner;
    [ShowOnly]
    public int ownerID;
    [ShowOnly]
    public float MaxSpeed = 4;
    /// <summary>
    /// Square of MaxSpeed, set in OnStart. Until then it stays -1, so FindAllPossibleMoves treats
    /// every move as too far.
    /// </summary>
    [HideInInspector] public float MaxSpeedSqr = -1;
    [ShowOnly]
    public float MaxSteerAngle = 45;
    /// <summary>
    /// Radian form of MaxSteerAngle, set in OnStart and compared against Acos results in
    /// FindAllPossibleMoves.
    /// </summary>
    [HideInInspector] public float maxSteerAngleInRadians;
    /// <summary>
    /// When false, TryAddField only accepts target fields at least as far from the current cell as
    /// the current speed.
    /// </summary>
    public bool CanSlowDown = true;
    public bool CanRam;
    public bool IgnoreObstaclesWhenMove;
    public bool IsFlying;
    /// <summary>
    /// Half-width of the square of candidate cells around the inertial target: 1 gives a 3 by 3
    /// square, 2 gives a 5 by 5 square.
    /// </summary>
    [ShowOnly]
    public int MoveRange = 1;
    [ShowOnly]
    public float MaxHealth = 2;
    [ShowOnly] public float CurrentHealth = 2;
    int prevOwner = -1;
    protected Vector3 lastWorldPosition;
    protected SpeedArrow currentSpeedArrow;
    /// <summary>
    /// Trail arrows in creation order, so the last one belongs to the latest move. The list is
    /// created in OnStart and is null before that.
    /// </summary>
    List<Arrow> trailArrows;
    public bool IsActive => game.IsActive(this);
    public int OwnerID => Owner.ID;
    /// <summary>
    /// Pawns are friends exactly when they share a tribe, so a pawn counts as its own friend;
    /// IsEnemy is the plain negation.
    /// </summary>
    public bool IsFriend(MovablePawn with)
    {
        return (tribe == with.tribe);
    }
    public bool IsEnemy(MovablePawn with)
    {
        return (!IsFriend(with));
    }

    /// <summary>
    /// Derives values and arrows first, then snaps the pawn to the board, then binds the owner.
    /// </summary>
    void Start()
    {
        OnStart();
        UpdateView(BoardPosition.mOnes);
        InitOwner();
    }
    /// <summary>
    /// Outside play mode this returns -1 and leaves Owner untouched. Otherwise it finds the board
    /// if needed and takes the player registered for this tribe.
    /// </summary>
    public int InitOwner()
    {
        if (!Application.isPlaying)
            return -1;
        if (game == null)
            FindBoard();
        Owner = game.GetPlayer(tribe);
        ownerID = Owner.ID;
        return ownerID;
    }
    public override void OnStart()
    {
        base.OnStart();

        // Derived values are computed from the inspector values here, and CurrentHealth restarts
        // at MaxHealth.
        MaxSpeedSqr = MaxSpeed * MaxSpeed;
        CurrentHealth = MaxHealth;
        maxSteerAngleInRadians = MaxSteerAngle * Mathf.Deg2Rad;
        ShowCurrentSpeedArrow();
        trailArrows = new List<Arrow>(50);
        maxSteerAngleInRadians = MaxSteerAngle * Mathf.Deg2Rad;
        if (GetCurrentSpeed() == BoardPosition.zero)
            Debug.LogError($"Auto {name} ma zerowa predkosc startowa");
        ShowCurrentSpeedArrow();
        maxSteerAngleInRadians = MaxSteerAngle * Mathf.Deg2Rad;
        // lastWorldPosition starts at the world position of the field at lastBoardPosition.
        lastWorldPosition = board.GetField(lastBoardPosition).transform.position;
    }

    protected override void EUpdate()
    {
        base.EUpdate();
        ShowCurrentSpeedArrow();
        if (OwnerID != prevOwner)
            prevOwner = OwnerID;

        UpdateView(BoardPosition.mOnes);
    }

    /// <summary>
    /// Trail arrows are only deactivated, not destroyed, so OnRestoreToBoard can reactivate the
    /// same objects. The speed arrow gets opacity 0 but stays active.
    /// </summary>
    public override void OnRemoveFromBoard()
    {
        if (trailArrows != null)
            for (int i = 0; i < trailArrows.Count; i++)
                trailArrows[i].gameObject.SetActive(false);
        HideCurrentSpeedArrow(0);
    }

    public override void OnRestoreToBoard()
    {
        if (trailArrows != null)
            for (int i = 0; i < trailArrows.Count; i++)
                trailArrows[i].gameObject.SetActive(true);
        ShowCurrentSpeedArrow();
    }

    /// <summary>
    /// Clearing AlreadyMoved shows the speed arrow at full opacity again. The newest trail arrow is
    /// destroyed, because it is the one the undone move added.
    /// </summary>
    public virtual void OnUndoMove()
    {
        AlreadyMoved = false;
        UpdateView(BoardPosition.mOnes);
        if (trailArrows != null && trailArrows.Count > 0)
        {
            // remove last trail arrow
            Arrow arrowToRemove = trailArrows[trailArrows.Count - 1];
            trailArrows.Remove(arrowToRemove);
            Utils.SafeDestroy(arrowToRemove.gameObject);
        }
    }

    /// <summary>
    /// Speed is the displacement since the last cell: last (2,3) and current (4,4) give (2,1). This
    /// vector is the pawn's inertia in every search and arrow.
    /// </summary>
    public BoardPosition GetCurrentSpeed()
    {
        return boardPosition - lastBoardPosition;
    }
    public bool AlreadyMoved
    {
        get { return _alreadyMoved; }
        // Setting the flag also restyles the speed arrow: full opacity while the pawn may still
        // move, half opacity once it has moved.
        set
        {
            _alreadyMoved = value;
            if (!_alreadyMoved)
            {
                ShowCurrentSpeedArrow();
            }
            else
            {
                HideCurrentSpeedArrow(0.5f);
            }
        }
    }

    public virtual void OnNextRoundBegins()
    {
        AlreadyMoved = false;
    }

    public virtual void OnMyTurnBegins()
    {

    }
    public virtual void OnMoveBegin(PawnMoveData pmd) { }
    public virtual void OnMoveFinish(PawnMoveData pmd) { }
    public virtual void OnMoveStep(float moveRatio) { }
    public virtual void OnMoveStepBefore(float moveRatio) { }
    public virtual void OnMoveStepAfter(float moveRatio) { }
    public virtual void OnSimpleMoveBegin(PawnMoveData pmd)
    {
        // The base UpdateView ignores its target, so here this only finds the board and snaps the
        // pawn to its field.
        UpdateView(pmd.targetPosition);
    }

    /// <summary>
    /// Adds one arrow between two cell centres in the tribe colour, parented under board.AllArrows,
    /// unless game.forceDontCreateTrails is set. Its length is the world distance between the
    /// centres.
    /// </summary>
    public void createTrailArrow(BoardPosition from, BoardPosition to)
    {
        if (!game.forceDontCreateTrails)
        {
            if (board == null)
                FindBoard();
            board.CheckAllArrows();
            Arrow arrow = Instantiate(arrowPrefab);
            
            arrow.Color = tribe.Color;
            arrow.transform.parent = board.AllArrows.transform;
            Vector3 from3 = board.GetWorldPos(from + board.GetMCBase().halfGridCellSize);
            Vector3 to3 = board.GetWorldPos(to + board.GetMCBase().halfGridCellSize);
            // Assigning to a Vector2 drops z, so length and angle are measured in the XY plane.
            Vector2 v2Diff = to3 - from3;
            float v2Length = v2Diff.magnitude;
            float rot = Utils.GetEuler(v2Diff, Vector2.right);
            arrow.Set(from3, v2Length, rot);
            trailArrows.Add(arrow);
        }
    }

    /// <summary>
    /// Rockets never show a speed arrow. Other pawns get the arrow rebuilt for the current speed
    /// and set fully opaque.
    /// </summary>
    public void ShowCurrentSpeedArrow()
    {
        if (Is(Pawn.Type.Rocket))
        {
            if (currentSpeedArrow)
            {
                currentSpeedArrow.gameObject.SetActive(false);
            }
        }
        else
        {
            UpdateCurrentSpeedArrow();
            if (currentSpeedArrow)
            {
                currentSpeedArrow.SetOpacity(1);
            }
        }
    }

    /// <summary>
    /// A negative opacity deactivates the arrow. Zero or more keeps it active at that opacity, so 0
    /// leaves an invisible but active arrow.
    /// </summary>
    public void HideCurrentSpeedArrow(float opacity = 0.5f)
    {
        if (Is(Pawn.Type.Rocket))
        {
            if (currentSpeedArrow)
            {
                currentSpeedArrow.gameObject.SetActive(false);
            }
        }
        else
        {
            UpdateCurrentSpeedArrow();
            if (opacity < 0)
            {
                currentSpeedArrow.gameObject.SetActive(false);
            }
            else
            {
                currentSpeedArrow.SetOpacity(opacity);
            }
        }
    }

    /// <summary>
    /// Makes sure the arrow exists, then places it at the centre of the current cell, rotated along
    /// the current speed.
    /// </summary>
    private void UpdateCurrentSpeedArrow()
    {
        CreateCurrentSpeedArrow();
        BoardPosition curSpeed = GetCurrentSpeed();
        Vector3 arrowPosition = board.GetWorldPos(boardPosition + board.GetMCBase().halfGridCellSize);
        BoardPosition to = boardPosition + curSpeed;
        // arrowVector equals curSpeed, so the arrow length is the rounded velocity length, for
        // example (3,4) gives 5.
        BoardPosition arrowVector = to - boardPosition;
        int length = Mathf.RoundToInt(arrowVector.LengthCartesian);
        float rot = Utils.GetEuler(arrowVector.ToVector2(), Vector2.right);
        if (currentSpeedArrow)
            currentSpeedArrow.Set(arrowPosition, length, rot);
    }

    public void CreateCurrentSpeedArrow()
    {
        // The arrow name combines the pawn name and instance ID. Repeated calls, including
        // edit-mode ones, therefore find and reuse the child already under board.AllArrows instead
        // of creating another.
        if (!currentSpeedArrow)
        {
            if (!board)
            {
                FindBoard();
                if (board == null)
                    return;
            }
            board.CheckAllArrows();
            string name = this.name + "_" + GetInstanceID() + "_currentSpeed";
            if (board.AllArrows == null) return;
            Transform arr = board.AllArrows.transform.Find(name);
            if (arr)
            {
                currentSpeedArrow = arr.GetComponent<SpeedArrow>();
            }
            else
            {
                // FindBoard is called again when the prefab reference is missing, before
                // instantiating.
                if (speedArrowPrefab == null)
                    FindBoard();
                currentSpeedArrow = Instantiate(speedArrowPrefab);
                currentSpeedArrow.name = name;
                currentSpeedArrow.transform.parent = board.AllArrows.transform;
            }
        }
    }

    /// <summary>
    /// When disabled in the editor, the pawn is snapped to its field and its arrow is hidden;
    /// OnEnable reverses this with ShowCurrentSpeedArrow.
    /// </summary>
    private void OnDisable()
    {
        // Runs only in the editor while it is not playing.
        if (Application.isPlaying == false && Application.isEditor)
        {
            FindBoard();
            FixCurrentPosition();
            HideCurrentSpeedArrow(0);
        }
    }

    private void OnEnable()
    {
        if (Application.isPlaying == false && Application.isEditor)
        {
            FindBoard();
            FixCurrentPosition();
            ShowCurrentSpeedArrow();
        }
    }

    public virtual void UpdateView(BoardPosition target)
    {
        FindBoard();
        FixCurrentPosition();
    }
    /// <summary>
    /// Subtracts the damage and reports death. With MaxHealth 2, a hit of 1.5 leaves 0.5 and
    /// returns false; a further 0.5 brings health to 0 and returns true. Health can go below zero,
    /// and dir is passed on to the damage text.
    /// </summary>
    public override bool ApplyDamage(float damage, bool createDamageValueText = true, int dir = 1)
    {
        CurrentHealth -= damage;
        if (createDamageValueText)
            CreateDamageValueText(damage, dir);
        return IsDead();
    }

    /// <summary>
    /// Same health change, without spawning a damage text.
    /// </summary>
    public override bool ApplyDamageOnly(float damage)
    {
        CurrentHealth -= damage;
        return IsDead();
    }

    public override void CreateDamageValueText(float damage, int dir)
    {
        // Spawns a copy of the damage text prefab and runs its coroutine at the pawn's current
        // position. The coroutine lives on the new object, not on this pawn.
        GameObject damageValueTextObject = Instantiate(damageValueTextPrefab.gameObject);
        DamageValueText damageValueText = damageValueTextObject.GetComponent<DamageValueText>();
        damageValueText.StartCoroutine(damageValueText.CreateDamageValueText(damage, transform.position, dir));
    }

    public bool IsDead()
    {
        // Dead once health is at or below zero, as judged by Utils.IsEqualOrLess.
        return Utils.IsEqualOrLess(CurrentHealth, 0);
    }

    /// <summary>
    /// Collects the existing fields of the 3 by 3 square centred on boardPosition plus speed,
    /// filtered by TryAddField. It returns false as soon as one field is within MaxSpeed of the
    /// current cell and within MaxSteerAngle of the speed. True means none qualifies, including
    /// when every field of the square is off the board.
    /// </summary>
    public override bool IsOutsideLevel()
    {
        BoardPosition curSpeed = GetCurrentSpeed();
        BoardPosition to = boardPosition + curSpeed;
        float speed = curSpeed.LengthCartesian;
        // purposes is a shared buffer, cleared so that fields from an earlier call do not count.
        purposes.Clear();
        BoardPosition bufferPosition = BoardPosition.zero;
        bufferPosition.Set(to.x-1, to.y-1);
        TryAddField(bufferPosition, speed, purposes);
        bufferPosition.Set(to.x-1, to.y  );
        TryAddField(bufferPosition, speed, purposes);
        bufferPosition.Set(to.x-1, to.y+1);
        TryAddField(bufferPosition, speed, purposes);
        bufferPosition.Set(to.x  , to.y-1);
        TryAddField(bufferPosition, speed, purposes);
        bufferPosition.Set(to.x  , to.y  );
        TryAddField(bufferPosition, speed, purposes);
        bufferPosition.Set(to.x  , to.y+1);
        TryAddField(bufferPosition, speed, purposes);
        bufferPosition.Set(to.x+1, to.y-1);
        TryAddField(bufferPosition, speed, purposes);
        bufferPosition.Set(to.x+1, to.y  );
        TryAddField(bufferPosition, speed, purposes);
        bufferPosition.Set(to.x+1, to.y+1);
        TryAddField(bufferPosition, speed, purposes);
        // Example: at (5,5) with speed (2,1), the first candidate (6,5) has offset (1,0), length 1
        // and about 26.6 degrees to the speed. With MaxSpeed 4 and MaxSteerAngle 45, the method
        // returns false there if that field exists and passed TryAddField.
        for (int i=0; i<purposes.Count; i++)
        {
            BoardPosition purpose = purposes[i];
            BoardPosition dif = purpose - boardPosition;
            float mod = dif.LengthCartesian;
            bool isInRange = Utils.IsEqualOrLess(mod, MaxSpeed);
            bool isInAngle = false;
            if (isInRange)
            {
                float angleInDegrees = Vector2.Angle(dif.ToVector2(), curSpeed.ToVector2());
                isInAngle = Utils.IsEqualOrLess(Mathf.Abs(angleInDegrees), MaxSteerAngle);
            }
            if (isInRange && isInAngle)
                return false;
        }
        return true;


    }

    /// <summary>
    /// Adds the field, or in the next overloads the position, only when the board has a field
    /// there.
    /// </summary>
    private void AddFieldIfExist(BoardPosition id, List<Field> list)
    {
        if (board.FieldExist(id))
            list.Add(board.GetField(id));
    }

    private void AddFieldIfExist(float idx, float idy, List<Field> list)
    {
        AddFieldIfExist(new BoardPosition(idx, idy), list);
    }

    private void AddFieldIfExist(BoardPosition id, List<BoardPosition> list)
    {
        if (board.FieldExist(id))
            list.Add(id);
    }

    /// <summary>
    /// This overload checks only the bounds 0 to sizeXY-1 on each axis, not FieldExist.
    /// </summary>
    private void AddFieldIfExist(float idx, float idy, List<BoardPosition> list)
    {
        if (idx < 0 || idx >= board.sizeXY)
            return;
        if (idy < 0 || idy >= board.sizeXY)
            return;
        list.Add(new BoardPosition(idx, idy));
    }

    /// <summary>
    /// Adds an existing field and returns true, except that a pawn which cannot slow down only
    /// takes fields whose offset from the current cell passes IsEqualOrGraterCartesian against its
    /// speed. Example: with speed length 5, offset (2,3) of length about 3.6 is rejected, while
    /// (4,5) of about 6.4 is accepted.
    /// </summary>
    public bool TryAddField(BoardPosition to, float pawnSpeedCartesian, List<BoardPosition> list)
    {
        if (board.FieldExist(to))
        {
            if (!CanSlowDown)
            {
                if ((to - boardPosition).IsEqualOrGraterCartesian(pawnSpeedCartesian))
                {
                    list.Add(to);
                    return true;
                }
                else
                    return false;
            }
            else
            {
                list.Add(to);
                return true;
            }
        }
        return false;
    }


    public override void OnMoveInEditor()
    {
        // After the base editor move, redraws the speed arrow for the new position.
        base.OnMoveInEditor();
        ShowCurrentSpeedArrow();
    }

    protected virtual void FindAllFieldUnderFire()
    {

    }

    protected virtual void FindAllFieldUnderFire(MoveInfo moveInfo)
    {

    }

    /// <summary>
    /// Expands move with every legal next cell and recurses. The speed is the step from lastMove to
    /// move. Candidates are the cells within MoveRange of move plus that speed, inside the board,
    /// not move itself, no farther than MaxSpeed and within the steering angle. Depth lives in the
    /// shared currentSearchDeep, raised around the recursion into children and restored afterwards.
    /// </summary>
    private void FindAllPossibleMoves(TreeNode<MoveInfo> lastMove, TreeNode<MoveInfo> move, bool createAdditionalInfo)
    {
        if (searchDeep < 0)
        {
            Debug.LogError("FindAllPossibleMoves1234.searchDeep: " + searchDeep);
        }
        if (currentSearchDeep < 0)
        {
            Debug.LogError("FindAllPossibleMoves1234.currentSearchDeep: " + currentSearchDeep);
        }
        // Fields under fire are gathered only for the root and the next two levels.
        if (currentSearchDeep <= 2)
        {
            FindAllFieldUnderFire(move.Data);
        }

        // With searchDeep 0 the search stops here, leaving the root without children.
        if (currentSearchDeep == searchDeep)
            return;
        int X = move.Data.PositionX;
        int Y = move.Data.PositionY;
        // Example: move at (5,5) after (3,4) gives speed (2,1) and ideal cell (7,6). MoveRange 1
        // then tries x from 6 to 8 and y from 5 to 7.
        _pseudoSpeedVector2.Set(X - lastMove.Data.PositionX, Y - lastMove.Data.PositionY);
        _pseudoSpeedVector2Normalized = _pseudoSpeedVector2.normalized;

        int idealPositionX = (int)(X + _pseudoSpeedVector2.x);
        int idealPositionY = (int)(Y + _pseudoSpeedVector2.y);

        List<MoveInfo> impossibleMoveToRam = null;
        for (int x = -MoveRange; x <= MoveRange; x++)
        {
            for (int y = -MoveRange; y <= MoveRange; y++)
            {
                _purposePosX = idealPositionX + x;
                if (_purposePosX < 0 || _purposePosX >= board.sizeXY)
                    continue;
                _purposePosY = idealPositionY + y;
                if (_purposePosY < 0 || _purposePosY >= board.sizeXY)
                    continue;
                _moveVectorX = _purposePosX - X;
                _moveVectorY = _purposePosY - Y;
                // Distance is compared squared. Candidate (8,7) from (5,5) is offset (3,2),
                // squared length 13, which is allowed with MaxSpeed 4 (16). Staying on the same
                // cell is never a move.
                bool isTooFar = (_purposePosX == X && _purposePosY == Y) ||
                    (_moveVectorX * _moveVectorX + _moveVectorY * _moveVectorY) > MaxSpeedSqr;
                if (isTooFar)
                    continue;

                _moveVect.Set(_moveVectorX, _moveVectorY);
                // The dot product of the two unit vectors is the cosine of the angle between them,
                // clamped because float error can push it past 1; the epsilon lets moves lying
                // exactly on the steering limit pass despite float error.
                float angle = Mathf.Acos(Mathf.Clamp(Vector2.Dot(_moveVect.normalized, _pseudoSpeedVector2Normalized), -1f, 1f));
                // For offset (3,2) against speed (2,1) the cosine is 8 over about 8.06, roughly 7
                // degrees, well inside 45. A zero speed normalizes to the zero vector, giving
                // cosine 0 and 90 degrees, so such a pawn moves only if MaxSteerAngle is at least
                // 90.
                bool angleIsCorrect = (angle < maxSteerAngleInRadians || Mathf.Abs(angle - maxSteerAngleInRadians) < Utils.FloatEpislon);
                if (!angleIsCorrect)
                    continue;

                // Only first moves check obstacles in detail and may ram. Deeper levels, in the
                // else branch below, keep a move only when both road checks report it clear, and
                // never ram.
                if (currentSearchDeep == 0)
                {
                    List<Pawn> obstacles = board.FindObstaclesOnRoad(this, X, Y, _purposePosX, _purposePosY, IgnoreObstaclesWhenMove, Radius);
                    if (obstacles == null || obstacles.Count == 0)   // sciezka jest pusta
                    {
                        move.AddChild(CreateMoveInfo(_purposePosX, _purposePosY, createAdditionalInfo));
                    }
                    else
                    {
                        // With CanRam, every car met on a blocked road is added to
                        // game.LastObstacleCars, even if the move is then rejected. The move
                        // becomes a real ramming child only when every obstacle is a car of
                        // another owner. Any other block stores it in impossibleMoveToRam, which
                        // is used only when no child is found.
                        if (CanRam)
                        {
                            Utils.SortPawns(obstacles);
                            bool onlyCars = true;
                            foreach (var o in obstacles)
                            {
                                if (o.Is(Pawn.Type.Car))
                                {
                                    game.LastObstacleCars.Add(o as Car);
                                }
                            }
                            // The first non-car obstacle marks the move as an impossible ram and
                            // ends the scan, so onlyCars stays true only for a road blocked by
                            // cars alone.
                            foreach (var o in obstacles)
                            {
                                if (o.Isnt(Pawn.Type.Car))
                                {
                                    if (impossibleMoveToRam == null)
                                        impossibleMoveToRam = new List<MoveInfo>();
                                    var ram = CreateMoveInfo(_purposePosX, _purposePosY, false);
                                    ram.Ramming = true;
                                    impossibleMoveToRam.Add(ram);
                                    onlyCars = false;
                                    break;
                                }
                            }
                            if (onlyCars)
                            {
                                // One car of the same owner on the road turns the ram into an
                                // impossible one. The loop below casts each obstacle to Car, which
                                // holds because the loop above found only cars.
                                bool isEnemie = true;
                                // Cars
                                foreach (Car o in obstacles)
                                {
                                    if (o.OwnerID == OwnerID)
                                    {
                                        isEnemie = false;
                                        break;
                                    }
                                }
                                if (isEnemie)
                                {
                                    var ram = CreateMoveInfo(_purposePosX, _purposePosY, false);
                                    ram.Ramming = true;
                                    move.AddChild(ram);
                                }
                                else
                                {
                                    if (impossibleMoveToRam == null)
                                        impossibleMoveToRam = new List<MoveInfo>();
                                    var ram = CreateMoveInfo(_purposePosX, _purposePosY, false);
                                    ram.Ramming = true;
                                    impossibleMoveToRam.Add(ram);
                                }
                            }
                        }
                        else
                        {
                            if (impossibleMoveToRam == null)
                                impossibleMoveToRam = new List<MoveInfo>();
                            var ram = CreateMoveInfo(_purposePosX, _purposePosY, false);
                            ram.Ramming = true;
                            impossibleMoveToRam.Add(ram);
                        }
                    }
                }
                else
                {
                    bool allFree = board.IsRoadClear(MyID, X, Y, _purposePosX, _purposePosY, IgnoreObstaclesWhenMove, Radius);
                    if (allFree)
                    {
                        allFree = board.IsRoadClearMovables(MyID, X, Y, _purposePosX, _purposePosY, IgnoreObstaclesWhenMove, Radius);
                        if (allFree)
                        {
                            move.AddChild(CreateMoveInfo(_purposePosX, _purposePosY, createAdditionalInfo));
                        }
                    }
                }
            }
        }

        // If no first move exists, the rejected rams become the children and the search stops, so
        // these ram moves are never expanded further.
        if (currentSearchDeep == 0 && move.NumberOfChildren == 0)
        {
            if (impossibleMoveToRam != null)
                foreach (var imtr in impossibleMoveToRam)
                    move.AddChild(imtr);
            return;
        }
        // Children are expanded while another level fits. With searchDeep 2, the root's children
        // get their own children at depth 1 and recursion stops there; with 1, only the root is
        // expanded.
        if (currentSearchDeep < (searchDeep - 1))
        {
            currentSearchDeep++;
            foreach (TreeNode<MoveInfo> child in move.Children)
                FindAllPossibleMoves(move, child, createAdditionalInfo);
            currentSearchDeep--;
        }
    }

    /// <summary>
    /// Ram moves are built with createAdditionalInfo false, so their additionalInfo stays null.
    /// distanceFromStart is measured from searchStartPosition, and enemyCarToRam is set only for a
    /// car of another owner on the target cell.
    /// </summary>
    protected MoveInfo CreateMoveInfo(int newPositionX, int newPositionY, bool createAdditionalInfo)
    {
        MoveInfo moveInfo = new MoveInfo();
        moveInfo.PositionX = newPositionX;
        moveInfo.PositionY = newPositionY;
        if (createAdditionalInfo)
        {
            moveInfo.additionalInfo = new MoveInfo.AdditionalInfo();
            BoardPosition to = new BoardPosition(newPositionX, newPositionY);
            moveInfo.additionalInfo.distanceFromStart = (to - searchStartPosition).LengthCartesian;
            Car carOnField = board.IsCarOnField(to);
            if (carOnField && OwnerID != carOnField.OwnerID)
            {
                moveInfo.additionalInfo.enemyCarToRam = carOnField;
            }
        }
        return moveInfo;
    }

    /// <summary>
    /// Returns an own car blocking the road from the current cell to `to`. It first checks for a
    /// car of this owner standing on `to`. Then, if the pawn moves at all, it returns the first
    /// other own car whose distance from the from-to line, as given by board.DistancePointLine2, is
    /// below the sum of both radii.
    /// </summary>
    public Car FindMyCarOnRoad(BoardPosition to)
    {
        Car carOnField = board.IsCarOnField(to);
        if (carOnField && carOnField.OwnerID == OwnerID)
            return carOnField;
        BoardPosition from = boardPosition;
        if (from == to)
            return null;
        Vector2 p1 = from.ToVector2();
        Vector2 p2 = to.ToVector2();
        foreach (Car car in board.GetMyCars(OwnerID))
        {
            if (this == car)
                continue;
            // A bounding-box test with a one-cell margin skips cars clearly beside the road: from
            // (0,0) to (4,0), a car at x 6 lies beyond both 1 and 5 and is skipped.
            if (car.boardPosition.x < from.x - 1 && car.boardPosition.x < to.x - 1)
                continue;
            if (car.boardPosition.x > from.x + 1 && car.boardPosition.x > to.x + 1)
                continue;
            if (car.boardPosition.y < from.y - 1 && car.boardPosition.y < to.y - 1)
                continue;
            if (car.boardPosition.y > from.y + 1 && car.boardPosition.y > to.y + 1)
                continue;
            float distance = board.DistancePointLine2(car.boardPosition.ToVector2(), p1, p2);
            if (distance < Radius + car.Radius)
                return car;
        }
        return null;
    }

    /// <summary>
    /// False without a tree. True when no first move has a continuation, or when there is no first
    /// move. With a tree searched at searchDeep 1, every first move is childless, so this returns
    /// true.
    /// </summary>
    public bool IsInDeadEnd()
    {
        if (movesTree == null)
            return false;
        foreach (var child in movesTree.Children)
            if (child.Children.Count > 0)
                return false;
        return true;
    }
    /// <summary>
    /// Backing field of AlreadyMoved; writing it directly skips the arrow update done in the
    /// setter.
    /// </summary>
    [ShowOnly]
    public bool _alreadyMoved;

    /// <summary>
    /// Scratch values for FindAllPossibleMoves, overwritten for each candidate cell.
    /// </summary>
    protected int _moveVectorX;
    protected int _moveVectorY;
    protected int _purposePosX = -1;
    protected int _purposePosY = -1;
    protected Vector2 _moveVect = Vector2.zero;
    protected Vector2 _pseudoSpeedVector2 = Vector2.zero;
    protected Vector2 _pseudoSpeedVector2Normalized = Vector2.zero;
    /// <summary>
    /// Buffer reused by IsOutsideLevel for the 3 by 3 candidate fields.
    /// </summary>
    private List<BoardPosition> purposes = new List<BoardPosition>(25);

    protected TreeNode<MoveInfo> movesTree;

    public TreeNode<MoveInfo> MovesTree => movesTree;
    /// <summary>
    /// searchDeep and currentSearchDeep are -1 outside a search. FindMoves sets them, and the
    /// recursion reads them instead of taking them as arguments.
    /// </summary>
    protected int lastSearchDeep = -1;
    protected int searchDeep = -1;
    protected int currentSearchDeep = -1;
    protected BoardPosition searchStartPosition = BoardPosition.zero;
    [HideInInspector] public float lastSearchDuration = -1;
    [HideInInspector] public float lastSearchDuration2 = -1;
    public int LastSearchDeep => lastSearchDeep;
    float searchDuration2;
    /// <summary>
    /// Rebuilds movesTree from the current cell. A detached node at lastBoardPosition serves as the
    /// previous move, so the first expansion steers from the current speed. game.LastObstacleCars
    /// and the static node counter are reset, and lastSearchDuration keeps the wall time of the
    /// search. The depth fields return to -1 afterwards, while LastSearchDeep keeps the depth used.
    /// </summary>
    public void FindMoves(int searchDeep, bool createAdditionalInfo)
    {
        TreeNode<MoveInfo>.NumberOfNodes = 0;
        TreeNode<MoveInfo> lastPos = new TreeNode<MoveInfo>(CreateMoveInfo((int)lastBoardPosition.x, (int)lastBoardPosition.y, createAdditionalInfo));
        movesTree = new TreeNode<MoveInfo>(CreateMoveInfo((int)boardPosition.x, (int)boardPosition.y, createAdditionalInfo));
        this.searchDeep = searchDeep;
        lastSearchDeep = searchDeep;
        currentSearchDeep = 0;
        searchStartPosition = boardPosition;
        game.LastObstacleCars.Clear();
        searchDuration2 = 0;
        float startTime = Time.realtimeSinceStartup;
        FindAllPossibleMoves(lastPos, movesTree, createAdditionalInfo);
        float endTime = Time.realtimeSinceStartup;
        lastSearchDuration = endTime - startTime;
        lastSearchDuration2 = searchDuration2;
        currentSearchDeep = -1;
        searchDeep = -1;
    }

    /// <summary>
    /// Looks at nodes of level 1 or less and returns a node only when exactly one lies on the
    /// field; none or several give null.
    /// </summary>
    public TreeNode<MoveInfo> IsAvailableForMove(Field field)
    {
        List<TreeNode<MoveInfo>> results = GetMovesWith(field, 1);
        if (results.Count == 1)
            return results[0];
        return null;
    }

    /// <summary>
    /// Only the root's fields under fire are consulted, so this answers for the current position.
    /// It returns null without a tree or when nothing there targets the field.
    /// </summary>
    public FieldUnderFireInfo IsAvailableForShot(Field field)
    {
        if (movesTree == null) return null;
        return movesTree.Data.FieldIsUnderFire(field);
    }

    public int IsAvailable(Field field, int maxDeep)
    {
        if (movesTree == null) return -1;
        return -1;
    }

    public TreeNode<MoveInfo> HasSaveMove()
    {
        return null;
    }

    /// <summary>
    /// Collects nodes on the field in depth-first order, starting with the root; returns an empty
    /// list when there is no tree.
    /// </summary>
    public List<TreeNode<MoveInfo>> GetMovesWith(Field field, int maxDeep)
    {
        List<TreeNode<MoveInfo>> results = new List<TreeNode<MoveInfo>>();
        if (movesTree != null)
            GetMovesWith(ref results, movesTree, field, maxDeep);
        return results;
    }

    private void GetMovesWith(ref List<TreeNode<MoveInfo>> result, TreeNode<MoveInfo> node, Field field, int maxDeep)
    {
        if (node == null)
            return;
        // A node deeper than maxDeep ends the walk down that branch without visiting its children.
        if (maxDeep < node.Level)
            return;
        if (field.Is(node.Data.PositionX, node.Data.PositionY))
        {
            result.Add(node);
        }
        foreach (TreeNode<MoveInfo> child in node.Children)
            GetMovesWith(ref result, child, field, maxDeep);
    }
}
