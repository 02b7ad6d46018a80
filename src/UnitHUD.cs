/*
 * Slides a unit info panel in and out along ShowYAnim as the game's current car changes, and
 * switches the launch-rocket and next-unit buttons. UpdateAll is the entry point: it refreshes the
 * buttons, compares game.CurrentCar with myCar and starts the hide and show coroutines. From Start
 * until WaitAndUnblocked's delay has passed, a change is only noted in shouldUpdate and replayed
 * afterwards. Button clicks are forwarded to the Game obtained through MadCarnageBase.
 */
using System.Collections;
using UnityEngine;

public class UnitHUD : MonoBehaviour
{
	// current unit info
	public GameHUDSwitchCarInfo CurrentUnitInfo;
	public MCUIButton LaunchRocketButton;
	public MCUIButton NextUnitButton;

	private MadCarnageBase mcb;
	private Game game;
	private bool shouldUpdate = false;

	public Car myCar;
	/// <summary>
	/// Set true again in Start; only WaitAndUnblockedAnim clears it.
	/// </summary>
	private bool blocked = true;
	/// <summary>
	/// Seconds per slide, and also the delay before the show half of a swap.
	/// </summary>
	private float showHideDuration = 0.15f;

	public AnimationCurve ShowYAnim;

	private void FindMCB()
	{
		if(mcb == null)
			mcb = MadCarnageBase.GetInstance();
	}

	private void FindGame()
	{
		if(game == null){
			FindMCB();
			game = mcb.GetGame();
		}
	}

	private void Awake()
	{
		FindMCB();
		FindGame();

		Vector3 startPos = transform.localPosition;
		// The panel starts at local y -150 until ShowAnim moves it along the curve.
		startPos.y = -150f;
		transform.localPosition = startPos;
	}

	private void Start()
	{
		blocked = true;
	}

	public void UpdateAll()
	{
		if(Application.isPlaying)
		{

			// Both buttons go off first and are turned back on only while no pawn is moving.
			LaunchRocketButton.Off();
			NextUnitButton.Off();
			if(game!=null && !game.PawnIsMoving)
			{
				UpdateLaunchRocketButton();
				UpdateNextUnitButton();
			}

			FindMCB();
			FindGame();

			Car newCurrentCar = game.CurrentCar;

			// The buttons are already refreshed above, so an unchanged car needs nothing more.
			if(newCurrentCar == myCar)
				return;

			if(blocked)
			{
				// myCar is left unchanged, so the replayed UpdateAll still sees the difference.
				shouldUpdate = true;
			} else
			{
				if(newCurrentCar)
				{
					if(myCar == null)
					{
						StartCoroutine(ShowAnim(game.CurrentCar));
					} else
					{
						// Hide starts now and show waits showHideDuration, so the old car slides
						// out before Set swaps in the new one.
						StartCoroutine(HideAnim());
						StartCoroutine(ShowAnim(game.CurrentCar, showHideDuration));
					}
				} else
				{
					if(myCar != null)
						StartCoroutine(HideAnim());
				}
				// Recorded before the animations finish, so the next call compares against the new
				// car.
				myCar = newCurrentCar;
			}
		}
	}

	private void Set(Car c)
	{
		CurrentUnitInfo.Set(c);
		UpdateLaunchRocketButton();
		UpdateNextUnitButton();
	}

	public void WaitAndUnblocked(float duration)
	{
		StartCoroutine(WaitAndUnblockedAnim(duration));
	}

	#region Animation

	IEnumerator WaitAndUnblockedAnim(float duration)
	{
		yield return new WaitForSeconds(duration);
		blocked = false;
		// One frame passes after unblocking before a queued update is replayed.
		yield return null;

		if(shouldUpdate)
		{
			UpdateAll();
			shouldUpdate = false;
		}
	}

	IEnumerator ShowAnim(Car toSet = null, float waitDuration = 0f)
	{
		if(Utils.IsntEqual(waitDuration, 0f))
			yield return new WaitForSeconds(waitDuration);

		if(toSet)
			Set(toSet);

		Vector3 startPos = transform.localPosition;
		float tm = 0f;
		while(tm < showHideDuration)
		{
			// At tm 0.075 with a 0.15 duration, the ratio is 0.5 and y takes the curve's value at
			// 0.5.
			float ratio = tm / showHideDuration;
			startPos.y = ShowYAnim.Evaluate(ratio);
			transform.localPosition = startPos;

			tm += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		// Snaps to the curve's end, because the loop stops before the ratio reaches exactly 1.
		startPos.y = ShowYAnim.Evaluate(1);
		transform.localPosition = startPos;
		yield return null;
	}

	IEnumerator HideAnim()
	{
		Vector3 startPos = transform.localPosition;
		float tm = 0f;
		while(tm < showHideDuration)
		{
			// Runs the same curve backwards from 1 toward 0 and ends exactly at Evaluate(0).
			float ratio = 1 - (tm / showHideDuration);
			startPos.y = ShowYAnim.Evaluate(ratio);
			transform.localPosition = startPos;

			tm += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		startPos.y = ShowYAnim.Evaluate(0);
		transform.localPosition = startPos;
		yield return null;
	}

	#endregion

	private void UpdateLaunchRocketButton()
	{
		bool canLaunch = false;
		// A rocket is allowed only when a current car exists, the game counts it as active and the
		// car itself can launch.
		if(game.CurrentCar && game.IsActive(game.CurrentCar))
		{
			canLaunch = game.CurrentCar.CanLaunchRocket();
		}
		LaunchRocketButton.OnOff(canLaunch);
	}

	public void OnLaunchRocketButtonClicked()
	{
		game.OnLaunchRocketButtonClicked();
	}

	private void UpdateNextUnitButton()
	{
		// The button stays off for no car, an AI owner, or when the next car for the player is the
		// current car itself.
		if(game.CurrentCar == null || game.CurrentCar.Owner.IsAI || game.GetPlayerNextCar(game.CurrentCar) == game.CurrentCar)
		{
			NextUnitButton.Off();
		}
		else
		{
			NextUnitButton.On();
		}
	}

	public void OnNextTurnButtonClicked()
	{
		game.OnNextTurnButtonClicked();
	}

	public void OnNextUnitButtonClicked()
	{
		game.OnNextUnitButtonClicked();
	}

}
