/*
 * Keeps a SpriteRenderer and sixteen child objects in step with CurrentFrame, in play mode and in
 * the editor. Every Update calls Check to restore the cached references, then shows
 * frames[CurrentFrame] and enables only the child whose index matches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
[ExecuteInEditMode]
[Unity.IL2CPP.CompilerServices.Il2CppSetOption(Unity.IL2CPP.CompilerServices.Option.NullChecks, false)]
[Unity.IL2CPP.CompilerServices.Il2CppSetOption(Unity.IL2CPP.CompilerServices.Option.ArrayBoundsChecks, false)]
[Unity.IL2CPP.CompilerServices.Il2CppSetOption(Unity.IL2CPP.CompilerServices.Option.DivideByZeroChecks, false)]
public class CarHeavyViewSetParticlesPos : MonoBehaviour
{
    SpriteRenderer myRenderer;
    public Sprite[] frames;

    /// <summary>
    /// Keeps the inspector value within the sixteen children; frames must hold at least
    /// CurrentFrame + 1 sprites.
    /// </summary>
    [Range(0, 15)]
    public int CurrentFrame;

    public List<GameObject> framesObjects = new List<GameObject>(16);

    void Start()
    {
        Check();
    }

    void Update()
    {
        ApplyCurrentFrame();
    }

    void ApplyCurrentFrame()
    {
        Check();

        myRenderer.sprite = frames[CurrentFrame];
        for (int i = 0; i < 16; i++)
            framesObjects[i].SetActive(i == CurrentFrame);
    }

    public void Check()
    {
        if (!myRenderer)
            myRenderer = GetComponent<SpriteRenderer>();

        if (framesObjects.Count == 0)
        {
            for (int i = 0; i < 16; i++)
            {
                GameObject go = transform.Find("Frame" + i).gameObject;
                framesObjects.Add(go);
            }
        }
        else
        {
            // A single null entry clears the whole list, and the recursive Check refills it from
            // Frame0 to Frame15, so list order stays aligned with frame indices.
            foreach (GameObject g in framesObjects)
            {
                if (g == null)
                {
                    framesObjects.Clear();
                    Check();
                    return;
                }
            }
        }

    }

    Vector3 GetParticlePos()
    {
        return Vector3.zero;
    }
}
