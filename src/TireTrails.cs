/*
 * Keeps this object at its assigned car's position, updating it every frame.
 */
using UnityEngine;

public class TireTrails : MonoBehaviour
{
    public Car myCar;

    public void UpdatePosition()
    {
        if (myCar)
        {
            transform.position = myCar.transform.position;
        }
    }

    void Update()
    {
        UpdatePosition();
    }
}
