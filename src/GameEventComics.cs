/*
 * Fires once when the igniter car finishes a move on igniteFieldPos: it plays the comics if one is
 * set, re-enables and restores each car in carsToActivate, then expires. Moves by other pawns or
 * to other fields return early.
 */
using UnityEngine;

public class GameEventComics : GameEvent
{
	public Comics comics;
	public Car igniter;
	public BoardPosition igniteFieldPos;
	public Car[] carsToActivate;
	
	void Start()
	{
		MadCarnageBase mcb = MadCarnageBase.GetInstance();
		
		Field igniteField = mcb.GetBoard().GetField(igniteFieldPos);
		if (igniteField == null)
		{
			Debug.LogError("GameEventComics igniteField == null");
		}
	}
	
	public override void OnMoveFinish(PawnMoveData pmd)
	{	
		if (ShouldntBeProceeded)
		{
			return;
		}
		
		if (pmd._pawn != igniter)
		{
			return;
		}
		
		if (pmd.targetPosition != igniteFieldPos)
		{
			return;
		}
		
		MadCarnageBase mcb = MadCarnageBase.GetInstance();
		Game game = mcb.GetGame();
		
		if (comics)
		{
			game.Play(comics);
		}
			
		// A null array and null entries are skipped.
		if (carsToActivate != null)
		{
			foreach (Car car in carsToActivate)
			{
				if (car)
				{
					car.gameObject.SetActive(true);
					game.board.RestorePawn(car);
				}
			}
		}
		
		SetExpired();
	}
}
