/*
 * Marks a field as reachable by putting its sprite on the parent Field's main renderer, tinted
 * with the friendly or enemy colour. A Level of -1 means cleared, and 999 is the level SetOn uses
 * and CanBeWaypoint tests for.
 */
using UnityEngine;



[ExecuteInEditMode]

public class FieldAvailability : MonoBehaviour {

  [ShowOnly] public int Level = -1;



  public Color friendlyColor = Color.green;

  public Color enemyColor = Color.red;





  public Sprite sprite;







  private Field parent;





  private void Awake() {

    parent = GetComponentInParent<Field>();

  }





  /// <summary>
  /// The tint follows pawn.IsActive: an active pawn gets friendlyColor, any other pawn gets
  /// enemyColor.
  /// </summary>
  public void SetLevel(MovablePawn pawn, int newLevel) {

    Level = newLevel;

    parent.SetSprite(sprite);

    if(pawn.IsActive) {

      parent.SetSpriteColor(friendlyColor);

    } else {

      parent.SetSpriteColor(enemyColor);

    }

  }



  public void SetOn(bool safe) {

    Level = 999;

    parent.SetSprite(sprite);

    if(safe) {

      parent.SetSpriteColor(friendlyColor);

    } else {

      parent.SetSpriteColor(enemyColor);

    }

  }



  /// <summary>
  /// Returning early when already cleared keeps this from nulling a sprite that another overlay
  /// placed on the shared renderer.
  /// </summary>
  public void Clear() {

    if(Level == -1) {

      return;

    }



    Level = -1;



    parent.SetSprite(null);

  }





  public bool CanBeWaypoint {

    get { return Level == 999; }

  }

}
