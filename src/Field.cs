/*
 * Represents one board cell: it holds its board position and a reference to its owning Board, and
 * it hosts a set of child overlay components. Awake fills in any overlay reference that was left
 * unassigned in the inspector, then caches the main sprite renderer and an optional second one.
 * The overlays draw through SetSprite and SetSpriteColor. Several of them share the main renderer,
 * so whichever overlay wrote last is what shows. Clear lets a caller reset a chosen subset of
 * overlays in one call.
 */
using UnityEngine;

using UnityEngine.UI;



using Unity.IL2CPP.CompilerServices;



/// <summary>
/// In IL2CPP builds these attributes remove the generated null, array-bounds and divide-by-zero
/// checks from this class's methods.
/// </summary>
[Il2CppSetOption (Option.NullChecks, false)]

[Il2CppSetOption (Option.ArrayBoundsChecks, false)]

[Il2CppSetOption (Option.DivideByZeroChecks, false)]



[ExecuteInEditMode]

public class Field : MonoBehaviour, BoardPosable {

  public BoardPosition Id;

  public FieldAvailability availability;



  public FieldAvailability Availability { get { return availability; } }

  public FieldUnderFire underFire;

  public FieldUnderFire UnderFire { get { return underFire; } }

  public FieldUnitSelect unitSelect;

  public FieldUnitSelect UnitSelect { get { return unitSelect; } }

  public FieldUnitActive unitActive;

  public FieldUnitActive UnitActive { get { return unitActive; } }

  public FieldDangerous dangerous;

  public FieldDangerous Dangerous { get { return dangerous; } }

  public FieldCursorOver cursorOver;

  public FieldCursorOver CursorOver { get { return cursorOver; } }

  public FieldDropZone dropZone;

  public FieldDropZone DropZone { get { return dropZone; } }

  public FieldGhostAvailability ghostAvailability;

  public FieldGhostAvailability GhostAvailability { get { return ghostAvailability; } }



  private SpriteRenderer mySpriteRenderer;

  private SpriteRenderer myAdditionalSpriteRenderer;



  public FieldGhostAvailability GhostAvailabilityPrefab;



  private Board parentBoard;



  /// <summary>
  /// Only null overlay references are looked up, so references assigned in the inspector are kept
  /// as they are.
  /// </summary>
  private void Awake() {

    InitComponent(ref availability);

    InitComponent(ref underFire);

    InitComponent(ref unitSelect);

    InitComponent(ref unitActive);

    InitComponent(ref dangerous);

    InitComponent(ref cursorOver);

    InitComponent(ref dropZone);

    InitComponent(ref ghostAvailability);



    mySpriteRenderer = GetComponent<SpriteRenderer>();

    // Transform.Find searches direct children by name only. If no such child exists, the
    // additional renderer stays null, and calls with onAdditional true rely on that child being
    // present.
    Transform additionalTransform = transform.Find("AdditionalSpriteRenderer");

    if(additionalTransform) {

      myAdditionalSpriteRenderer = additionalTransform.GetComponent<SpriteRenderer>();

    }

  }



  /// <summary>
  /// T is unconstrained, so == null here is a plain reference test, not Unity's overloaded
  /// destroyed-object check. GetComponentInChildren also checks this GameObject itself before its
  /// children.
  /// </summary>
  private void InitComponent<T>(ref T component) {

    if(component == null) {

      component = GetComponentInChildren<T>();

    }

  }



  private void InitDropZone() {

    if(dropZone == null) {

      dropZone = GetComponentInChildren<FieldDropZone>();

    }

  }





  /// <summary>
  /// FieldDropZone reaches the game through GetBoard, so the board must be set before a drop zone
  /// on this field is switched on or off.
  /// </summary>
  public void SetBoard(Board newParentBoard) {

    parentBoard = newParentBoard;

  }





  public Board GetBoard() {

    return parentBoard;

  }





  /// <summary>
  /// onAdditional selects the second renderer found in Awake; otherwise the shared main renderer is
  /// tinted.
  /// </summary>
  public void SetSpriteColor(Color newColor, bool onAdditional = false) {

    if(onAdditional) {

      myAdditionalSpriteRenderer.color = newColor;

    } else {

      mySpriteRenderer.color = newColor;

    }

  }



  public void SetSprite(Sprite newSprite, bool onAdditional = false) {

    if(onAdditional) {

      myAdditionalSpriteRenderer.sprite = newSprite;

    } else {

      mySpriteRenderer.sprite = newSprite;

    }

  }





  /// <summary>
  /// Each flag resets one overlay; the cursor, drop-zone and active-unit overlays are not touched
  /// here. clearSprite nulls the main renderer's sprite whichever overlay set it.
  /// </summary>
  public void Clear(bool clearSprite, bool clearAvailability, bool clearUnderFire, bool clearUnitSelect, bool clearDangerous, bool clearGhostAvailability) {

    if(clearSprite) {

      SetSprite(null);

    }

    if(clearAvailability) {

      availability.Clear();

    }

    if(clearUnderFire) {

      underFire.Clear();

    }

    if(clearUnitSelect) {

      unitSelect.Clear();

    }

    if(clearDangerous) {

      dangerous.Clear();

    }

    if(clearGhostAvailability) {

      ghostAvailability.Clear();

    }

  }





  public BoardPosition GetBoardPosition() {

    return Id;

  }



  /// <summary>
  /// Each coordinate of Id is cast to int before it is compared with the given board coordinates.
  /// </summary>
  public bool Is(int boardPositionX, int boardPositionY) {

    return (int)Id.x == boardPositionX && (int)Id.y == boardPositionY;

  }

}
