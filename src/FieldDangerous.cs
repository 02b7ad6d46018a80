/*
 * Shows a danger sprite on the parent Field's main renderer with a white tint. The bool flag makes
 * Clear touch the renderer only if Set put the sprite there.
 */
using UnityEngine;



[ExecuteInEditMode]

public class FieldDangerous : MonoBehaviour {

  public Sprite sprite;



  private Field parent;



  private bool dangerous = false;





  public bool IsSet() {

    return dangerous;

  }





  private void Awake() {

    parent = GetComponentInParent<Field>();

  }





  public void Set() {

    dangerous = true;

    parent.SetSprite(sprite);

    parent.SetSpriteColor(Color.white);

  }





  public void Clear() {

    if(!dangerous) {

      return;

    }



    parent.SetSprite(null);

    parent.SetSpriteColor(Color.white);



    dangerous = false;

  }

}
