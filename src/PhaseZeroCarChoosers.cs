/*
 * Manages up to maxNumberOfCars car chooser rows under this transform. It keeps a parallel
 * deployedCars list whose indices match the rows. Rows are added at the end and removed from the
 * end, and removing a row also removes its deployed car from the board.
 */
using System.Collections.Generic;

using UnityEngine;



public class PhaseZeroCarChoosers : MonoBehaviour {

  private Board board;

  public GameObject CarChooserPrefab;



  public int maxNumberOfCars = 3;

  private List<PhaseZeroCarChooser> carChoosers = new List<PhaseZeroCarChooser>();

  private List<Car> deployedCars = new List<Car>();





  /// <summary>
  /// The board comes from Board.GetInstance, which OnDelCarButtonClicked needs when it removes a
  /// pawn.
  /// </summary>
  private void Start() {

    board = Board.GetInstance();



    carChoosers.Clear();

    deployedCars.Clear();

  }



  /// <summary>
  /// Each row sits 50 units below the previous one; for example, index 2 goes at y = -100. The null
  /// entry keeps deployedCars the same length as carChoosers.
  /// </summary>
  public void OnAddCarButtonClicked() {

    if(carChoosers.Count >= maxNumberOfCars) {

      return;

    }



    int newIndex = carChoosers.Count;

    GameObject go = Instantiate(CarChooserPrefab);

    go.transform.SetParent(transform);

    PhaseZeroCarChooser carChooser = go.GetComponent<PhaseZeroCarChooser>();

    carChooser.Index = newIndex;

    carChoosers.Add(carChooser);

    go.transform.localPosition = new Vector3(0f, -50f * newIndex, 0f);

    deployedCars.Add(null);

  }





  /// <summary>
  /// Always removes the last row. If its slot holds a Car, that pawn is removed from the board
  /// before the slot is dropped.
  /// </summary>
  public void OnDelCarButtonClicked() {

    int carChoserCount = carChoosers.Count;

    if(carChoserCount <= 0) {

      return;

    }

    int catToDelIndex = carChoosers.Count - 1;

    PhaseZeroCarChooser carChooser = carChoosers[catToDelIndex];

    Utils.SafeDestroy(carChooser.gameObject);

    carChoosers.Remove(carChooser);



    if(deployedCars[catToDelIndex]) {

      board.RemovePawn(deployedCars[catToDelIndex]);

    }

    deployedCars.RemoveAt(catToDelIndex);

  }



  public void SetActiveCar(int CarIndex) {

  }

}
