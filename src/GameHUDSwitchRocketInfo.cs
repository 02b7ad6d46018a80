/*
 * Shows this object only for an active, non-AI car that can launch a rocket, and hides it
 * otherwise.
 */
using UnityEngine;

public class GameHUDSwitchRocketInfo : MonoBehaviour {
	public GameHUDSwitchRocketInfo() {}

	public void Set(Car car) {
		Game game = MadCarnageBase.GetInstance().GetGame();

		if(car == null || game.IsntActive(car) || game.IsAI(car)) {
			this.gameObject.SetActive(false);
		} else {
			this.gameObject.SetActive( car.CanLaunchRocket() );
		}
	}
}
