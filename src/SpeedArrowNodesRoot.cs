/*
 * Sets a speed arrow's length by reactivating every node and then deactivating the node at index
 * newLength. Valid lengths run from 1 to nodes.Count - 1. With 5 nodes, a length of 2 hides node
 * 2; lengths outside that range log an error and leave all nodes active.
 */
using System.Collections.Generic;

using UnityEngine;



[ExecuteInEditMode]

public class SpeedArrowNodesRoot : MonoBehaviour {

  public List<SpeedArrowNode> nodes;







  public void setLength(int newLength) {

    foreach(SpeedArrowNode node in nodes) {

      node.gameObject.SetActive(true);

    }





    if(newLength <= 0 || newLength >= nodes.Count) {

      Debug.LogError(string.Format("DEV: Nie da sie ustawic SpeedArrow o tej dlugosci. {0} => SpeedArrowNodesRoot.SetLength({1})", gameObject.name, newLength));

      return;

    }





    nodes[newLength].gameObject.SetActive(false);

  }

}
