/*
 * Shows a selection sprite on the parent Field's main renderer, choosing the friendly or enemy
 * sprite by pawn.IsActive, always with a white tint.
 */
using UnityEngine;



[ExecuteInEditMode]

public class FieldUnitSelect : MonoBehaviour {

  public Sprite friendlySprite;

  public Sprite enemySprite;





  [ShowOnly] private bool selected;



  private Field parent;





  private void Awake() {

    parent = GetComponentInParent<Field>();

  }





  public void SetSelected(MovablePawn pawn) {

    selected = true;

    if(pawn.IsActive) {

      parent.SetSprite(friendlySprite);

    } else {

      parent.SetSprite(enemySprite);

    }

    parent.SetSpriteColor(Color.white);

  }





  /// <summary>
  /// Acts only if SetSelected ran, so it does not null a sprite placed by another overlay.
  /// </summary>
  public void Clear() {

    if(!selected) {

      return;

    }



    selected = false;

    parent.SetSprite(null);

    parent.SetSpriteColor(Color.white);

  }

}
