/*
 * Declares one method that reports an object's position as a BoardPosition.
 */
using UnityEngine;


public interface BoardPosable
{
	BoardPosition GetBoardPosition();
}
