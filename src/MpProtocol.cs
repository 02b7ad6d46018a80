/*
 * Data carried through a pawn move. PawnMoveData holds the move type, start and target positions,
 * the moving pawn and a list of PawnCollisionResult records, each naming the moved and standing
 * pawn with their damage and death flags. The Check methods compare _pawn with _pawnShouldBeSet,
 * which says which move types need a pawn, then log an error and return false on a mismatch.
 */
using System.Collections.Generic;
using UnityEngine;


[Unity.IL2CPP.CompilerServices.Il2CppSetOption(Unity.IL2CPP.CompilerServices.Option.NullChecks, false)]
[Unity.IL2CPP.CompilerServices.Il2CppSetOption(Unity.IL2CPP.CompilerServices.Option.ArrayBoundsChecks, false)]
[Unity.IL2CPP.CompilerServices.Il2CppSetOption(Unity.IL2CPP.CompilerServices.Option.DivideByZeroChecks, false)]
public class PawnCollisionResult
{
	public Pawn movedPawn = null;
	public Pawn standPawn = null;
	public float movedPawnDamage;
	public float standPawnDamage;
	public bool movedPawnDie;
	public bool standPawnDie;
	public List<Car> carsInNeighborhood;
	public bool solved = false;

	public override string ToString()
	{
		// Placeholders 7 and 8 print each pawn's board position next to the pawn itself.
		return string.Format("(MP: {0} ({7}) SP: {1} ({8}) MPDmg: {2} SPDmg: {3} MPDie: {4} SPDie: {5}, (Solved: {6}))",
		                     movedPawn,
		                     standPawn,
		                     movedPawnDamage,
		                     standPawnDamage,
		                     movedPawnDie, standPawnDie,
		                     solved,
		                     movedPawn.boardPosition,
		                     standPawn.boardPosition);
	}
}

[Unity.IL2CPP.CompilerServices.Il2CppSetOption(Unity.IL2CPP.CompilerServices.Option.NullChecks, false)]
[Unity.IL2CPP.CompilerServices.Il2CppSetOption(Unity.IL2CPP.CompilerServices.Option.ArrayBoundsChecks, false)]
[Unity.IL2CPP.CompilerServices.Il2CppSetOption(Unity.IL2CPP.CompilerServices.Option.DivideByZeroChecks, false)]
public class PawnMoveData
{
	public MoveNetData.Type type = MoveNetData.Type.Undef;
	public BoardPosition pawnPosition;
	public BoardPosition targetPosition;
	public MovablePawn _pawn;
	public List<PawnCollisionResult> collisionsResults = new List<PawnCollisionResult>();

	public PawnMoveData(MoveNetData.Type type, BoardPosition pawnPosition)
	{
		this.type = type;
		this.pawnPosition = pawnPosition;
		this.targetPosition = BoardPosition.mOnes;
	}

	public PawnMoveData(MoveNetData.Type type, BoardPosition pawnPosition, BoardPosition targetPosition)
	{
		this.type = type;
		this.pawnPosition = pawnPosition;
		this.targetPosition = targetPosition;
	}

	public override string ToString()
	{
		return string.Format("Type: {0} PawnPosition: {1} TargetPosition: {2} Collisions: {3}",
		                     type,
		                     pawnPosition,
		                     targetPosition,
		                     collisionsResults);
	}

	public bool Check_pawn_IsNotNull()
	{
		// Fails only when the type needs a pawn and none is set. For example, a Move with a null
		// _pawn logs and returns false, while a SetCamera with a null _pawn passes.
		if (_pawnShouldBeSet() && _pawn == null)
		{
			Debug.LogError("PawnMoveData.Check_pawn_IsNotNull pawn");
			return false;
		}
		return true;
	}
	
	public bool Check_pawn_IsNull()
	{
		// The reverse check: a type that needs no pawn, such as NextTurn, must have _pawn null.
		if (!_pawnShouldBeSet() && _pawn != null)
		{
			Debug.LogError("PawnMoveData.Check_pawn_IsNull pawn");
			return false;
		}
		return true;
	}
	
	public bool _pawnShouldBeSet()
	{

		switch(type)
		{
		// Move, Shot, UndoMove and LaunchRocket need a pawn; the undefined, turn, camera and wait
		// types do not.
		case MoveNetData.Type.Undef:
			return false;
		case MoveNetData.Type.Move:
			return true;
		case MoveNetData.Type.Shot:
			return true;
		case MoveNetData.Type.NextTurn:
			return false;
		case MoveNetData.Type.SetCamera:
			return false;
		case MoveNetData.Type.MoveCamera:
			return false;
		case MoveNetData.Type.Wait:
			return false;
		case MoveNetData.Type.WaitForUserBreak:
			return false;
		case MoveNetData.Type.UndoMove:
			return true;
		case MoveNetData.Type.LaunchRocket:
			return true;
		}

		// Any type not listed in the switch is treated as needing no pawn.
		return false;
	}
}
