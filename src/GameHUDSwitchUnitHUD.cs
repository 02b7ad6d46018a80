/*
 * Slides this HUD panel in and out vertically to show the game's current car, filling its car,
 * rocket and icon widgets for that car. UpdateAll compares the game's current car with myCar.
 * While blocked, it only records that an update is pending, and WaitAndUnblocked replays it once
 * its delay ends. Moves run as coroutines that follow ShowYAnim over showHideDuration.
 */
using System.Collections;
using UnityEngine;

public class GameHUDSwitchUnitHUD : MonoBehaviour
{
  public GameHUDSwitchCarInfo carInfo;
  public GameHUDSwitchRocketInfo rocketInfo;
  public HudSwitchRocketIcon rocketIcon;
  private bool shouldUpdate;
  public Car myCar;
  public AnimationCurve ShowYAnim;
  /// <summary>
  /// Starts true, so car changes before WaitAndUnblocked finishes are only queued.
  /// </summary>
  private bool blocked = true;
  private float showHideDuration = 0.15f;

  private void Awake() {
    Vector3 p = transform.localPosition;
    p.y = -150f;
    transform.localPosition = p;
  }
  
  private void Start() {
    blocked = true;
  }
  
  public void WaitAndUnblocked(float duration) {
    StartCoroutine(WaitAndUnblockedAnim(duration));
  }

  private IEnumerator WaitAndUnblockedAnim(float duration) {
    yield return new WaitForSeconds(duration);
    blocked = false;
    yield return null;
    if (shouldUpdate) {
      UpdateAll();
      shouldUpdate = false;
    }
  }
  
  public void UpdateAll() {
    MadCarnageBase inst = MadCarnageBase.GetInstance();
    if (inst == null) return;

    Game game = inst.GetGame();
    if (game == null) return;

    Car newCar = game.CurrentCar;
    // An unchanged car, including null to null, needs no animation.
    if (newCar == myCar) return;

    if (blocked) {
      shouldUpdate = true;
      return;
    }

    if (newCar) {
      if (myCar == null) {
        StartCoroutine(ShowAnim(game.CurrentCar));
      }
      else {
        StartCoroutine(HideAnim());
        // Delayed by one showHideDuration, so the panel reappears with the new car after the hide
        // finishes.
        StartCoroutine(ShowAnim(game.CurrentCar, showHideDuration));
      }
    }
    else if (myCar != null) {
      StartCoroutine(HideAnim());
    }
    
    // Recorded at once, although the widgets are filled only when ShowAnim runs.
    myCar = newCar;
  }

  private void Set(Car c) {
    carInfo.Set(c);
    rocketInfo.Set(c);
    rocketIcon.Set(c);
  }
  
  private IEnumerator ShowAnim(Car toSet = null, float waitDuration = 0f) {
    if (Utils.IsntEqual(waitDuration, 0f)) {
      yield return new WaitForSeconds(waitDuration);
    }
    
    if (toSet) {
      Set(toSet);
    }
    Vector3 startPos = transform.localPosition;
    float tm = 0f;
    while (tm < showHideDuration) {
      float ratio = tm / showHideDuration;
      startPos.y = ShowYAnim.Evaluate(ratio);
      transform.localPosition = startPos;
      tm += Time.deltaTime;
      
      yield return new WaitForEndOfFrame();
    }
    startPos.y = ShowYAnim.Evaluate(1f);
    transform.localPosition = startPos;
    
    yield return null;
  }

  private IEnumerator HideAnim() {
    Vector3 startPos = transform.localPosition;
    float tm = 0f;
    while (tm < showHideDuration) {
      // Plays the same curve backwards, from 1 toward 0.
      float ratio = 1 - tm / showHideDuration;
      startPos.y = ShowYAnim.Evaluate(ratio);
      transform.localPosition = startPos;
      tm += Time.deltaTime;
      
      yield return new WaitForEndOfFrame();
    }
    startPos.y = ShowYAnim.Evaluate(0f);
    transform.localPosition = startPos;
    
    yield return null;
  }
}
