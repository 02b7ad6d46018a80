/*
 * Chooses a car sprite from its heading. The angle in degrees is split into equal slices, one per
 * frame, and ApplyAngle shows the frame whose slice contains it, both on every Update and whenever
 * Angle is set.
 */
using System;
using UnityEngine;

[Serializable]
[ExecuteInEditMode]
[Unity.IL2CPP.CompilerServices.Il2CppSetOption(Unity.IL2CPP.CompilerServices.Option.NullChecks, false)]
[Unity.IL2CPP.CompilerServices.Il2CppSetOption(Unity.IL2CPP.CompilerServices.Option.ArrayBoundsChecks, false)]
[Unity.IL2CPP.CompilerServices.Il2CppSetOption(Unity.IL2CPP.CompilerServices.Option.DivideByZeroChecks, false)]
public class CarView : MonoBehaviour
{
    SpriteRenderer myRenderer;
    public Sprite[] frames;
    [Range(0, 360)]
    public float angle;

    public int CurrentFrame;

    public float Angle
    {
        get
        {
            return angle;
        }
        set
        {
            angle = value;
            ApplyAngle();
        }
    }

    public void SetMaterial(Material newMaterial)
    {
        CheckRenderer();
        myRenderer.material = newMaterial;
    }

    public void SetGhostColor(Color newColor)
    {
        CheckRenderer();
        myRenderer.material.SetColor("_Color", newColor);
    }

    void Start()
    {
        CheckRenderer();
    }

    void Update()
    {
        ApplyAngle();
    }

    void ApplyAngle()
    {
        CheckRenderer();

        float slice = 360f / frames.Length;
        // Each frame is centred on i * slice. With 16 frames the slice is 22.5, so an angle of 30
        // gives (30 - 11.25) / 22.5 = 0.83, which is ceiled to frame 1.
        float frame = (angle - slice * 0.5f) / slice;

        // Angles within half a slice of 0 or of 360 both map to frame 0; with 16 frames, both 10
        // and 355 show frame 0.
        if (frame < 0)
            CurrentFrame = 0;
        else if (360 - Angle < slice * 0.5f )
            CurrentFrame = 0;
        else
            CurrentFrame = Mathf.CeilToInt(frame);

        // frames must not be empty, since slice divides by its length and the index must exist.
        myRenderer.sprite = frames[CurrentFrame];
    }

    void CheckRenderer()
    {
        if (myRenderer)
        {
            return;
        }

        myRenderer = GetComponent<SpriteRenderer>();
    }
}
