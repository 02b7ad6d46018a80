/*
 * Marks the active unit's field by enabling every child sprite renderer as an indicator. While the
 * unit is active, a coroutine pulses the x scale of this object.
 */
using System.Collections;

using UnityEngine;



[ExecuteInEditMode]

public class FieldUnitActive : MonoBehaviour {

  private SpriteRenderer[] indicators;



  private Coroutine flowScale;





  private void Awake() {

    StartMarker.swFields.Start();

    // The search includes inactive children and any SpriteRenderer on this object itself. Clear
    // then starts all of them disabled.
    indicators = GetComponentsInChildren<SpriteRenderer>(true);

    Clear();

    StartMarker.swFields.Stop();

  }





  /// <summary>
  /// The pulse starts only if it is not already running. Stopping it restores the scale to one.
  /// </summary>
  public void SetUnitActive(bool unitActive) {

    SetIndicatorsEnabled(unitActive);

    if(unitActive) {

      if(flowScale == null) {

        flowScale = StartCoroutine(FlowScale());

      }

    } else {

      if(flowScale != null) {

        StopCoroutine(flowScale);

        flowScale = null;

        transform.localScale = Vector3.one;

      }

    }

  }





  /// <summary>
  /// Only the indicators are hidden; a running pulse coroutine keeps going.
  /// </summary>
  public void Clear() {

    SetIndicatorsEnabled(false);

  }





  private void SetIndicatorsEnabled(bool enabled) {

    foreach(SpriteRenderer sr in indicators) {

      sr.enabled = enabled;

    }

  }





  /// <summary>
  /// The x scale is 1 + 0.25 * |sin(2πt/1.5)|, using realtimeSinceStartup, so it ignores timeScale
  /// and every field pulses in phase. It peaks at 1.25 when t mod 0.75 = 0.375; y and z stay at 1.
  /// </summary>
  private IEnumerator FlowScale() {

    float flowAmplitude = 0.25f;

    float flowDuration = 1.5f;



    Vector3 newScale = Vector3.one;



    float flowCoef = Mathf.PI * 2f / flowDuration;



    while(true) {

      float ratio = Mathf.Sin(Time.realtimeSinceStartup * flowCoef);



      newScale = Vector3.one;

      newScale.x += Mathf.Abs(flowAmplitude * ratio);



      transform.localScale = newScale;



      yield return new WaitForEndOfFrame();

    }

  }

}
