/*
 * Assigns a field as a drop zone for a player index. It registers or unregisters the field's Id
 * with that Player and tints its own renderer with the player's tribe colour. FindField lazily
 * walks and caches the chain Field, board, MCBase, game. An index below zero means no owner, which
 * UpdateColor renders fully transparent.
 */
using UnityEngine;



[ExecuteInEditMode]

public class FieldDropZone : MonoBehaviour {

  [ShowOnly] public int playerIndex = -1;



  private SpriteRenderer mySpriteRenderer;



  private Field myField;

  private Board board;

  private MadCarnageBase mcb;

  private Game game;





  public void SetPlayerIndex(int newPlayerIndex) {

    if(newPlayerIndex < 0) {

      Off();

    } else {

      On(newPlayerIndex);

    }

  }





  /// <summary>
  /// Stores the index and recolours without registering the field with any Player or resolving the
  /// board and game chain.
  /// </summary>
  public void _On(int newPlayerIndex) {

    playerIndex = newPlayerIndex;

    UpdateColor();

  }





  /// <summary>
  /// The field Id is added to the player only if the game has that player; the index is stored
  /// either way.
  /// </summary>
  public void On(int newPlayerIndex) {

    FindField();



    Player player = game.HasPlayer(newPlayerIndex);

    if(player != null) {

      player.AddDropZoneField(myField.Id);

    }



    playerIndex = newPlayerIndex;

    UpdateColor();

  }





  /// <summary>
  /// Unregisters the field from the current owner, if that player exists, and then drops the index
  /// to -1.
  /// </summary>
  public void Off() {

    FindField();



    Player player = game.HasPlayer(playerIndex);

    if(player != null) {

      player.RemoveDropZoneField(myField.Id);

    }



    playerIndex = -1;

    UpdateColor();

  }





  public void ToggleVisibility() {

    if(IsVisible()) {

      Hide();

    } else {

      Show();

      UpdateColor();

    }

  }



  /// <summary>
  /// Visibility is read from the renderer's enabled flag.
  /// </summary>
  private bool IsVisible() {

    return mySpriteRenderer.enabled;

  }



  private void Start() {

    StartMarker.swFields.Start();

    FindRenderer();

    FindField();

    StartMarker.swFields.Stop();

  }





  public void Show() {

    FindRenderer();

    mySpriteRenderer.enabled = true;

    UpdateColor();

  }

  

  public void Hide() {

    FindRenderer();

    mySpriteRenderer.enabled = false;

  }



  /// <summary>
  /// Shows the zone only when forPlayer equals the owner index, so passing -1 shows the unowned
  /// fields.
  /// </summary>
  public void ShowHide(int forPlayer) {

    if(forPlayer == playerIndex) {

      Show();

    } else {

      Hide();

    }

  }



  public void ShowHide() {

    if(playerIndex >= 0) {

      Show();

    } else {

      Hide();

    }

  }





  private void FindRenderer() {

    if(!mySpriteRenderer) {

      mySpriteRenderer = GetComponent<SpriteRenderer>();

    }

  }



  /// <summary>
  /// Each link is fetched once and read from the previous one, so the Field's board must already be
  /// set when this first runs.
  /// </summary>
  private void FindField() {

    if(!myField) {

      myField = GetComponentInParent<Field>();

    }

    if(board == null) {

      board = myField.GetBoard();

    }

    if(mcb == null) {

      mcb = board.GetMCBase();

    }

    if(game == null) {

      game = mcb.GetGame();

    }

  }





  /// <summary>
  /// The tribe colour's alpha is forced to 1; for example, a tribe colour of (1, 0, 0, 0.3) is
  /// drawn as opaque red.
  /// </summary>
  private void UpdateColor() {

    if(playerIndex < 0) {

      ResetColor();

      return;

    }





    FindRenderer();



    if(mcb == null) {

      ResetColor();

      return;

    }



    if(game == null) {

      ResetColor();

      return;

    }



    Player player = game.HasPlayer(playerIndex);

    if(player == null) {

      ResetColor();

      return;

    }



    Color c = player.tribe.Color;

    c.a = 1f;

    mySpriteRenderer.color = c;

  }





  /// <summary>
  /// Transparent black hides the zone even while the renderer is enabled.
  /// </summary>
  private void ResetColor() {

    FindRenderer();

    mySpriteRenderer.color = new Color(0f, 0f, 0f, 0f);

  }

}
