/*
 * Measures the world-space corners and size of this object's sprite once in Awake and keeps them
 * in inspector-visible fields.
 */
using UnityEngine;

public class LevelBackgroundGfx : MonoBehaviour {
    [HideInInspector] public SpriteRenderer	mySpriteRenderer;
    [ShowOnly] public Sprite mySprite;
    [ShowOnly] public Bounds mySpriteBounds;
    [ShowOnly] public Vector2 myMaxSpriteWorldBounds;
    [ShowOnly] public Vector2 myMinSpriteWorldBounds;
    [ShowOnly] public Vector2 mySpriteWorldBounds;

    void Awake() {
        var extents = Vector3.zero;
        mySpriteRenderer = GetComponent<SpriteRenderer>();
        
        if(mySpriteRenderer) {
            mySprite = mySpriteRenderer.sprite;

            if(mySprite) {
                mySpriteBounds = mySprite.bounds;
                extents = mySpriteBounds.extents;
                // The corners are plus and minus extents around the local origin, so the bounds
                // centre is not used. For example, extents (1, 0.5) at position (10, 0) with scale
                // 2 give max (12, 1), min (8, -1) and size (4, 2).
                myMaxSpriteWorldBounds = transform.localToWorldMatrix.MultiplyPoint(extents);
                myMinSpriteWorldBounds = transform.localToWorldMatrix.MultiplyPoint(-extents);
                mySpriteWorldBounds = myMaxSpriteWorldBounds - myMinSpriteWorldBounds;
            }
            else {
                Debug.LogError("LevelBackgroundGfx : nie ma Sprite'a");
            }
        }
        else {
            Debug.LogError("LevelBackgroundGfx : nie ma SpriteRenderer'a");
        }
    }
}
