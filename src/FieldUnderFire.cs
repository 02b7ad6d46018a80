/*
 * Shows that a field is under fire: a red sprite on the parent Field and, optionally, a "-damage"
 * label in its own TextMeshPro. onOff records which mode was applied so that Clear undoes exactly
 * that one.
 */
using UnityEngine;

using TMPro;



[ExecuteInEditMode]

public class FieldUnderFire : MonoBehaviour {

  [ShowOnly] public int onOff = 0; // 0 - off, 1 - enemy car, 2 - empty field, 3 - text only

  [ShowOnly] public float damage = -1f;



  public Sprite SpriteUnderEnemyCar, SpriteUnderEmptyField;







  private Field parent;



  private TextMeshPro myText;

  private MeshRenderer myMeshRenderer;





  /// <summary>
  /// Both the text and the mesh start hidden with onOff at 0. The mesh goes on a fixed sorting
  /// layer at order 10000, so it sorts above lower orders on that layer.
  /// </summary>
  private void Awake() {

    StartMarker.swFields.Start();

    parent = GetComponentInParent<Field>();

    myMeshRenderer = GetComponent<MeshRenderer>();

    myMeshRenderer.sortingLayerName = "ObstaclesDebug_NIE_USUWAC_I_ZAWSZE_NA_KONCU";

    myMeshRenderer.sortingOrder = 10000;

    myText = GetComponent<TextMeshPro>();

    myMeshRenderer.enabled = false;

    myText.enabled = false;

    onOff = 0;



    StartMarker.swFields.Stop();

  }





  /// <summary>
  /// Negative damage marks an empty field on the additional renderer with no text. Other values use
  /// the main renderer and show a label: 12.5 shows "-12.5", while 99 shows only the red sprite
  /// because values above 98 hide the text.
  /// </summary>
  public void SetDamage(float newDamage) {

    damage = newDamage;



    if(newDamage < 0f) { // Empty field

      onOff = 2;

      parent.SetSprite(SpriteUnderEmptyField, true);

      parent.SetSpriteColor(Color.red, true);

      myMeshRenderer.enabled = false;

      myText.enabled = false;

    } else { // Cars

      onOff = 1;

      parent.SetSprite(SpriteUnderEnemyCar);

      parent.SetSpriteColor(Color.red);

      myMeshRenderer.enabled = true;

      myText.enabled = true;

      myText.text = "-" + damage.ToString();

      if(newDamage > 98f) {

        myText.enabled = false;

      }

    }

  }





  /// <summary>
  /// Shows only the label and leaves every sprite alone; mode 3 tells Clear there is no sprite to
  /// reset.
  /// </summary>
  public void SetDamageText(float newDamage) {

    damage = newDamage;

    onOff = 3;

    myMeshRenderer.enabled = true;

    myText.enabled = true;

    myText.text = "-" + damage.ToString();

  }





  /// <summary>
  /// onOff is not changed here, so a later Clear still resets the sprite of the mode that was set.
  /// </summary>
  public void HideText() {

    myText.enabled = false;

  }





  /// <summary>
  /// Mode 1 resets the main renderer and mode 2 resets the additional one. The label is turned off
  /// and reset in every case.
  /// </summary>
  public void Clear() {

    if(onOff == 0) {

      return;

    }



    damage = -1f;



    if(onOff == 1) {

      parent.SetSprite(null);

      parent.SetSpriteColor(Color.white);

    } else if(onOff == 2) {

      parent.SetSprite(null, true);

      parent.SetSpriteColor(Color.white, true);

    } else if(onOff == 3) {

      myMeshRenderer.enabled = false;

      myText.enabled = false;

      myText.text = "-1";

    }



    myMeshRenderer.enabled = false;

    myText.enabled = false;

    myText.text = "-1";

    onOff = 0;

  }

}
