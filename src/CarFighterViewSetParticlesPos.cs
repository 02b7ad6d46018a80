/*
 * Shows one of sixteen sprite frames and the matching child object, in edit mode as well as play
 * mode. Each Update runs Check, which caches the SpriteRenderer and makes sure framesObjects holds
 * the children named Frame0 to Frame15. It then assigns frames[CurrentFrame] and activates only
 * the child with the same index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
[ExecuteInEditMode]
[Unity.IL2CPP.CompilerServices.Il2CppSetOption(Unity.IL2CPP.CompilerServices.Option.NullChecks, false)]
[Unity.IL2CPP.CompilerServices.Il2CppSetOption(Unity.IL2CPP.CompilerServices.Option.ArrayBoundsChecks, false)]
[Unity.IL2CPP.CompilerServices.Il2CppSetOption(Unity.IL2CPP.CompilerServices.Option.DivideByZeroChecks, false)]
public class CarFighterViewSetParticlesPos : MonoBehaviour
{
    SpriteRenderer myRenderer;
    public Sprite[] frames;

    [Range(0, 15)]
    public int CurrentFrame;

    /// <summary>
    /// Must end up with sixteen entries in child order, because ApplyCurrentFrame indexes 0 to 15
    /// without checking Count.
    /// </summary>
    public List<GameObject> framesObjects = new List<GameObject>(16);

    public enum GunID
    {
        Left,
        Right
    }

    public Vector3 GetParticlePos(int frame)
    {
        return Vector3.zero;
    }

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

        // An empty list is filled by name lookup. A non-empty list is rebuilt only when one of its
        // entries compares equal to null, for example after a child was deleted in the editor.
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

}
