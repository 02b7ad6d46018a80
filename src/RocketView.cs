/*
 * Shows one sprite from frames for a rocket's heading by splitting 360 degrees evenly among the
 * frames, recomputed on every Update and every Angle set.
 */
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]
public class RocketView : MonoBehaviour
{

    private SpriteRenderer myRenderer;
    public Sprite[] frames;
    [Range(0f, 360f)]
    public float angle;

    public int CurrentFrame;

    public float Angle
    {
        get { return angle; }
        set
        {
            angle = value;
            ApplyAngle();
        }
    }

    void Start()
    {
        CheckRenderer();
    }

    void Update()
    {
        ApplyAngle();
    }

    private void ApplyAngle()
    {
        CheckRenderer();

        float delta = 360f / this.frames.Length; // 18 stopni np 18*20 = 360 // 20 ramek
                                                 // 0-18 - 18
                                                 // 18-36 - 19
                                                 // 348-360 - 17
        float frame = (Angle - delta * 0.5f) / delta;
        // With 20 frames delta is 18. Angles up to 9 give frame 0, 10 gives ceil(1/18) = 1, 27
        // still gives 1, 28 gives 2 and 351 gives 19, while anything above 351 wraps to 0.
        if (frame < 0.0f)
        {
            CurrentFrame = 0;
        }
        else if ((360.0f - Angle) < delta * 0.5f)
        {
            // wrap
            CurrentFrame = 0;
        }
        else
        {
            CurrentFrame = Mathf.CeilToInt(frame);
        }

        // myRenderer sprite
        myRenderer.sprite = frames[CurrentFrame];
    }

    private void CheckRenderer()
    {
        if (myRenderer)
        {
            return;
        }
        myRenderer = this.GetComponent<SpriteRenderer>();
    }

}
