/*
 * Pawn is the base component for anything placed on the board. It finds the shared Board and Game,
 * takes a sequential ID, and keeps its transform snapped to boardPosition. Update splits by mode:
 * in the editor outside play mode it calls EUpdate, which re-finds the board and re-snaps, and
 * otherwise it calls NUpdate, which is empty here. Damage, board and explosion hooks are virtual,
 * with no-op or false defaults.
 */
using System;
using UnityEngine;

[Serializable]
[ExecuteInEditMode]
public class Pawn : MonoBehaviour, BoardPosable
{
    /// <summary>
    /// Shared by all pawns. OnStart copies it into MyID and then increments it, so IDs follow Start
    /// order, e.g. the first three pawns get 0, 1 and 2.
    /// </summary>
    static public int IDCounter = 0;

    [ShowOnly]
    public int MyID = -1;
    [HideInInspector]
    public Board board;
    protected Game game;
    protected Arrow arrowPrefab;
    protected SpeedArrow speedArrowPrefab;
    protected TextMesh damageValueTextPrefab;

    [HideInInspector]
    public float ToSortLengthCartesian;

    protected Type type;

    public float Radius = 0.35f;
    public enum Type { Undef, Obstacle, Car, Rocket };

    public bool BlockMove = true;
    public bool BlockShot = true;
    public BoardPosition boardPosition;
    public BoardPosition lastBoardPosition;

    public bool CanBeShoted;

    /// <summary>
    /// Total realtime seconds spent inside Pawn.OnStart across all pawns.
    /// </summary>
    public static float StartDuration;

    public Type PawnType
    {
        get { return type; }
    }

    public bool Is(Type typeToCheck)
    {
        return type == typeToCheck;
    }
    public bool Isnt(Type typeToCheck)
    {
        return !(type == typeToCheck);
    }

    public Field GetField()
    {
        return board.GetField(this.boardPosition);
    }

    public Field Field
    {
        get { return board.GetField(boardPosition); }
    }

    void Awake()
    {
        FindBoard();
    }

    void Start()
    {
        this.OnStart();
    }

    public virtual void OnStart()
    {
        float startTime = Time.realtimeSinceStartup;
        this.MyID = IDCounter;
        IDCounter++;

        FindBoard();
        FixCurrentPosition();

        float endTime = Time.realtimeSinceStartup;
        StartDuration += (endTime - startTime);
    }

    /// <summary>
    /// Board comes from Board.GetInstance, with Utils.FindBoard as fallback, and is kept once set.
    /// game is taken from the board's base. The three prefab components are fetched again on every
    /// call.
    /// </summary>
    protected void FindBoard()
    {
        if (!board)
        {
            board = Board.GetInstance();
            if (!board)
            {
                board = Utils.FindBoard();
            }
        }
        if (!game)
        {
            game = board.GetMCBase().GetGame();
        }

        arrowPrefab = board.GetMCBase().arrowPrefab.GetComponent<Arrow>();
        speedArrowPrefab = board.GetMCBase().speedArrowPrefab.GetComponent<SpeedArrow>();
        damageValueTextPrefab = board.damageValueTextPrefab.GetComponent<TextMesh>();
    }

    virtual protected void FixCurrentPosition()
    {
        // Places the pawn at the world position of boardPosition offset by halfGridCellSize, with
        // z flattened to 0.
        Vector3 newV = board.GetWorldPos(boardPosition + board.GetMCBase().halfGridCellSize);
        newV.z = 0;
        this.transform.position = newV;
    }

    virtual protected void NUpdate()
    {

    }

    virtual protected void EUpdate()
    {
        FindBoard();
        FixCurrentPosition();
    }

    void Update()
    {
        if (Application.isEditor && !Application.isPlaying)
        {
            EUpdate();
        }
        else
        {
            NUpdate();
        }
    }


    public virtual void CreateDamageValueText(float damage, int dir)
    {
    }

    public virtual bool ApplyDamage(float damage, bool createDamageValueText = true, int dir = 1)
    {
        return false;
    }
    // dmg only z jakiegoś powodu potrzebne w ai
    public virtual bool ApplyDamageOnly(float damage)
    {
        return false;
    }
    public virtual void UpdateHPBar() { }
    public virtual void OnRemoveFromBoard() { }
    public virtual void OnRestoreToBoard() { }

    /// <summary>
    /// Repeats the Start-time lookup and snap, so a pawn added later lands on its field.
    /// </summary>
    public virtual void OnAddToBoard()
    {
        FindBoard();
        FixCurrentPosition();
    }
    public virtual bool IsOutsideLevel() { return false; }
    public BoardPosition GetBoardPosition()
    {
        return boardPosition;
    }
    public virtual void ExplosionOn(bool fromRam = false) { }

    public virtual void OnSfxOnOffChanged(bool isSfxOn) { }
    public virtual void OnMoveInEditor() { FindBoard(); FixCurrentPosition(); }
}
