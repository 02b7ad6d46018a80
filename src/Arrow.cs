using UnityEngine;

/// <summary>
/// Trail arrow left behind a moving car, from one field centre to the next. Its sprite points
/// along local x from the pivot and is one unit long at scale 1.
/// </summary>
public class Arrow : MonoBehaviour
{
    Color color = Color.white;

    /// <summary>
    /// Tints every sprite of the arrow, children included.
    /// </summary>
    public Color Color
    {
        get
        {
            return color;
        }
        set
        {
            color = value;
            foreach (SpriteRenderer spriteRenderer in GetComponentsInChildren<SpriteRenderer>(true))
            {
                spriteRenderer.color = color;
            }
        }
    }

    /// <summary>
    /// Puts the arrow's tail at from, stretches it along x to length world units and turns it rot
    /// degrees about z; x and y of the rotation are kept.
    /// </summary>
    public void Set(Vector3 from, float length, float rot)
    {
        transform.position = from;

        Vector3 scale = transform.localScale;
        scale.x = length;
        transform.localScale = scale;

        Vector3 eulerAngles = transform.eulerAngles;
        eulerAngles.z = rot;
        transform.eulerAngles = eulerAngles;
    }
}
