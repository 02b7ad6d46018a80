/*
 * Lets only targetCar be activated: TryActivateSpec refuses every other car, but allows any car
 * while ShouldntBeProceeded is true.
 */
using UnityEngine;

public class GameEventDisableChangeCar : GameEvent
{
	public Car targetCar;

	void Start()
	{
		active = false;
	}

	public override bool TryActivateSpec(Car car)
	{
		if (ShouldntBeProceeded)
		{
			return true;
		}
		
		if (car != targetCar)
		{
			return false;
		}
		return true;
	}
}
