/// <summary>
/// Debug view of one AI look-ahead move: what a turn-ending node shows, and the fields it drives
/// between.
/// </summary>
public class AIMovesTreeMove : AIMovesTreeNextTurn
{
    public Field from;
    public Field to;
}
