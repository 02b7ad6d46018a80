/*
 * Highlights the field under the cursor by enabling its own sprite renderer and, while it is
 * shown, pulsing its scale with a coroutine. Awake starts the overlay in the off state, and the
 * setup time is recorded on StartMarker.swFields.
 */
using System.Collections;

using UnityEngine;



[ExecuteInEditMode]

public class FieldCursorOver : MonoBehaviour {

  private SpriteRenderer mySpriteRenderer;



  private Coroutine scaleFlow;

  private float scaleFlowRatio = 0.2f;

  private float scaleFlowDuration = 1.5f;



  /// <summary>
  /// Any running pulse is stopped first, so repeated On calls never leave two coroutines changing
  /// the scale.
  /// </summary>
  public void OnOff(bool onOff) {

    if(onOff) {

      StopScaleFlow();

      scaleFlow = StartCoroutine(ScaleFlow());

    } else {

      StopScaleFlow();

    }

    mySpriteRenderer.enabled = onOff;

  }





  public void On() {

    OnOff(true);

  }



  public void Off() {

    OnOff(false);

  }





  private void Awake() {

    StartMarker.swFields.Start();

    mySpriteRenderer = GetComponent<SpriteRenderer>();

    Off();

    StartMarker.swFields.Stop();

  }







  /// <summary>
  /// The scale is 1 + |sin(2πt/1.5)| * 0.2, which gives a 0.75 s cycle: 1.0 at t=0, 1.2 at t=0.375
  /// s and 1.0 again at t=0.75 s. It uses scaled deltaTime, and stopping the coroutine leaves the
  /// last scale in place.
  /// </summary>
  private IEnumerator ScaleFlow() {

    float tm = 0f;

    while(true) {

      float sc = 1f + Mathf.Abs(Mathf.Sin(tm / scaleFlowDuration * Mathf.PI * 2f)) * scaleFlowRatio;

      tm += Time.deltaTime;

      transform.localScale = new Vector3(sc, sc, sc);

      yield return new WaitForEndOfFrame();

    }

  }



  private void StopScaleFlow() {

    if(scaleFlow != null) {

      StopCoroutine(scaleFlow);

      scaleFlow = null;

    }

  }

}
