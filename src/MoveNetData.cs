/*
 * A serializable record of one game action: an action type plus up to three board positions. It
 * can be built empty, from a type alone, from a 7-byte buffer, from positions, from BoardPosable
 * objects, or from BoardPos values.
 */
using System;
using MCPathFinder;



[Serializable]

public class MoveNetData {

  /// <summary>
  /// Undef is 0 and the rest count up from 1 in order, so a byte value of 1 decodes as Move and 9
  /// as WaitForUserBreak.
  /// </summary>
  public enum Type {

    Undef = 0,

    Move,

    Shot,

    NextTurn,

    UndoMove,

    LaunchRocket,

    SetCamera,

    MoveCamera,

    Wait,

    WaitForUserBreak,

  }



  public Type type;

  public BoardPosition v1, v2, v3;



  public MoveNetData() {

    type = Type.Undef;

    v1 = new BoardPosition();

    v2 = new BoardPosition();

    v3 = new BoardPosition();

  }





  public MoveNetData(Type t) {

    type = t;

    v1 = new BoardPosition();

    v2 = new BoardPosition();

    v3 = new BoardPosition();

  }





  /// <summary>
  /// Reads a 7-byte layout: [0] is the type, [1..2] are v1 x and y, [3..4] are v2, and [5..6] are
  /// v3, each coordinate ranging 0–255. For example, {1,2,3,4,5,0,0} gives Move, v1 (2,3), v2
  /// (4,5), v3 (0,0).
  /// </summary>
  public MoveNetData(byte[] moveBytes) {

    type = (MoveNetData.Type)moveBytes[0];

    v1 = new BoardPosition();

    v1.x = moveBytes[1];

    v1.y = moveBytes[2];

    v2 = new BoardPosition();

    v2.x = moveBytes[3];

    v2.y = moveBytes[4];

    v3 = new BoardPosition();

    v3.x = moveBytes[5];

    v3.y = moveBytes[6];

  }





  /// <summary>
  /// Unlike the empty and byte constructors, this one leaves v3 at its default.
  /// </summary>
  public MoveNetData(Type t, BoardPosition b1, BoardPosition b2) {

    type = t;

    v1 = b1;

    v2 = b2;

  }





  /// <summary>
  /// A null argument leaves the matching position at its default rather than a new BoardPosition.
  /// </summary>
  public MoveNetData(Type t, BoardPosable bp1 = null, BoardPosable bp2 = null, BoardPosable bp3 = null) {

    type = t;

    if(bp1 != null)



      v1 = bp1.GetBoardPosition();

    if(bp2 != null)



      v2 = bp2.GetBoardPosition();

    if(bp3 != null) {



      v3 = bp3.GetBoardPosition();

    }

  }





  /// <summary>
  /// A bare null literal argument is ambiguous between this overload and the BoardPosable one in
  /// C#, so callers pass typed values. Coordinates are cast to int.
  /// </summary>
  public MoveNetData(Type t, BoardPos bp1 = null, BoardPos bp2 = null, BoardPos bp3 = null) {

    type = t;

    if(bp1 != null) {

      v1 = new BoardPosition((int)bp1.x, (int)bp1.y);

    }

    if(bp2 != null) {

      v2 = new BoardPosition((int)bp2.x, (int)bp2.y);

    }

    if(bp3 != null) {

      v3 = new BoardPosition((int)bp3.x, (int)bp3.y);

    }

  }

}
