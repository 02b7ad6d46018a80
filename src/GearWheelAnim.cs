/*
 * Spins the object about its z axis at Speed turns per second, either from outside calls to
 * MyUpdate or from the WheelAnim coroutine. The angle is recomputed from real time each call, not
 * accumulated.
 */
using UnityEngine;
using System.Collections;

public class GearWheelAnim : MonoBehaviour {

    public enum Dir  
    {
        Left, 
        Right
    }
    public Dir dir = Dir.Right;

    public float Speed = 1f;

    Coroutine wheelAnim;

    //---------------------------------

    public void MyUpdate()
    {
	    Vector3 LocRot = transform.eulerAngles;
	    // For example, Speed 0.5 after 2 seconds gives 360 degrees. Right negates the angle,
	    // turning the wheel clockwise.
	    LocRot.z = Time.realtimeSinceStartup * Speed * 360 * (dir==Dir.Left ? 1 : -1);
	    transform.eulerAngles = LocRot; 
    }

    //--------------------------------------

    public void StartWheelAnim()
    {
        // A running spin is stopped first, so StopWheelAnim always holds the only handle.
        StopWheelAnim();
        wheelAnim = StartCoroutine(WheelAnim());
    }

    //-------------------------------------------

    public void StopWheelAnim()
    {
        if(wheelAnim != null)
        {
            StopCoroutine(wheelAnim);
            wheelAnim = null;
        }
    }

    //----------------------------

    public IEnumerator WheelAnim()
    {
        while(true)
        {
            MyUpdate();
            yield return new WaitForEndOfFrame();
        }
    }
	
}
