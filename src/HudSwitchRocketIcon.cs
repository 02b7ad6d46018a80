/*
 * Shows whether a car can launch a rocket by swapping the sprite of the first Image found on this
 * object or its children.
 */
using UnityEngine;
using UnityEngine.UI;

public class HudSwitchRocketIcon : MonoBehaviour
{
    public Sprite enableIcon;
    public Sprite disableIcon;

    private Image myImage;

    public HudSwitchRocketIcon()
    {
    }

    public void Set(Car car)
    {
        if (car != null)
        {
            if (car.CanLaunchRocket())
                MyImage.sprite = enableIcon;
            else
                MyImage.sprite = disableIcon;
        }
        else
            MyImage.sprite = disableIcon; //car null
    }

    private Image MyImage
    {
        get
        {
            // Finds the Image lazily on first use and caches it.
            if (!myImage)
                myImage = GetComponentInChildren<UnityEngine.UI.Image>();
            return myImage;
        }
    }
}
