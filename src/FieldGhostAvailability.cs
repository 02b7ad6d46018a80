/*
 * Shows a reachability marker on its own sprite renderer rather than the parent's. Because of that
 * it does not overwrite other overlays, and it uses the same -1-means-cleared Level convention.
 */
using UnityEngine;



[ExecuteInEditMode]

public class FieldGhostAvailability : MonoBehaviour {

  [ShowOnly] public int Level = -1;



  public Color friendlyColor = Color.green;

  public Color enemyColor = Color.red;





  public Sprite sprite;



  private Field parent;

  private SpriteRenderer mySpriteRenderer;





  private void Awake() {

    parent = GetComponentInParent<Field>();

    mySpriteRenderer = GetComponent<SpriteRenderer>();

  }





  /// <summary>
  /// The renderer is enabled only when a sprite is assigned. The tint follows pawn.IsActive.
  /// </summary>
  public void SetLevel(MovablePawn pawn, int newLevel) {

    Level = newLevel;

    mySpriteRenderer.sprite = sprite;

    mySpriteRenderer.enabled = (sprite != null);



    if(pawn.IsActive) {

      mySpriteRenderer.color = friendlyColor;

    } else {

      mySpriteRenderer.color = enemyColor;

    }

  }





  /// <summary>
  /// An early return leaves an already-cleared marker untouched.
  /// </summary>
  public void Clear() {

    if(Level == -1) {

      return;

    }



    Level = -1;



    mySpriteRenderer.sprite = null;

    mySpriteRenderer.enabled = false;

  }

}
