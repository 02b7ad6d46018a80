/*
 * Obstacle is a board pawn that snaps to the grid and, in the editor, recolours its mesh or sprite
 * renderer by whether it blocks shots. Both renderers are looked up lazily and cached, so each
 * method that touches them calls FindRenderer first. SetVisibility switches those renderers and
 * adds or removes an ObstacleReplacement child sprite. The Simplify methods swap the mesh setup
 * for a single circle sprite. Awake and OnStart run inside the StartMarker.swObstacles stopwatch,
 * so obstacle start-up time is measured there.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Obstacle : Pawn
{
    public bool CanBeDestroy;
    public bool ExplodeOnDestroy;

    MeshRenderer myRenderer;
    SpriteRenderer mySpriteRenderer;
    public SpriteRenderer viewSprite;

    void Awake()
    {
        StartMarker.swObstacles.Start();
        type = Type.Obstacle;
        StartMarker.swObstacles.Stop();
    }

    public override void OnStart()
    {
        StartMarker.swObstacles.Start();
        base.OnStart();
        FindRenderer();
        StartMarker.swObstacles.Stop();
    }

    override protected void FixCurrentPosition()
    {
        // RoundToHalf is applied to boardPosition before conversion, and unlike the base version z
        // from GetWorldPos is kept rather than forced to 0.
        boardPosition.RoundToHalf();

        Vector3 newV = board.GetWorldPos(boardPosition + board.GetMCBase().halfGridCellSize);

        this.transform.position = newV;

    }

    protected override void EUpdate()
    {
        base.EUpdate();
        UpdateView();
    }
    void UpdateView()
    {
        FindRenderer();

        if (myRenderer)
        {
            this.myRenderer.material = board.GetMCBase().materials[BlockShot ? 3 : 4];
            this.myRenderer.sortingLayerName = "ObstaclesDebug_NIE_USUWAC_I_ZAWSZE_NA_KONCU";
        }
        if (mySpriteRenderer)
        {
            // Shot-blocking obstacles get a dark grey tint and the rest a blue one, both
            // semi-transparent at alpha 0.5.
            mySpriteRenderer.color = BlockShot ? new Color(0.15f, 0.15f, 0.15f, 0.5f) : new Color(0, 0, 1f, 0.5f);
            mySpriteRenderer.sortingLayerName = "ObstaclesDebug_NIE_USUWAC_I_ZAWSZE_NA_KONCU";
        }
    }

    /// <summary>
    /// Turns the cached renderers on or off. With replace true it adds an ObstacleReplacement child
    /// only when none is found. With replace false it destroys the first one found.
    /// </summary>
    public void SetVisibility(bool visibility, bool replace)
    {
        FindRenderer();
        if (this.myRenderer)
        {
            this.myRenderer.enabled = visibility;
        }
        if (this.mySpriteRenderer)
        {
            this.mySpriteRenderer.enabled = visibility;
        }
        if (replace)
        {
            // ObstacleReplacement
            ObstacleReplacement or = this.GetComponentInChildren<ObstacleReplacement>();
            if (!or)
            {
                MadCarnageBase mcb = this.board.GetMCBase();
                GameObject replaceObject = Object.Instantiate(mcb.ObstacleReplacementPrefab);
                replaceObject.transform.SetParent(this.transform);
                replaceObject.transform.localPosition = Vector3.zero;
                SpriteRenderer sr = replaceObject.GetComponent<SpriteRenderer>();
                sr.sortingLayerName = "ObstaclesDebug_NIE_USUWAC_I_ZAWSZE_NA_KONCU";
                // The sprite is picked at random from the array that matches the blocking flags,
                // either move and shot or move only. Any other combination logs an error, and the
                // new child keeps its prefab sprite.
                if (this.BlockMove && this.BlockShot)
                {
                    sr.sprite = mcb.ObsRepBlockMoveAndShot[Random.Range(0, mcb.ObsRepBlockMoveAndShot.Length)];
                }
                else if (this.BlockMove)
                {
                    sr.sprite = mcb.ObsRepBlockMove[Random.Range(0, mcb.ObsRepBlockMove.Length)];
                }
                else
                {
                    Debug.LogError(this.name + " co to za przeszkoda");
                }
            }
        }
        else
        {
            ObstacleReplacement or = this.GetComponentInChildren<ObstacleReplacement>();
            if (or)
            {
                Utils.SafeDestroy(or.gameObject);
            }
        }
    }

    void FindRenderer()
    {
        if (!myRenderer)
        {
            this.myRenderer = this.GetComponent<MeshRenderer>();
        }
        if (!mySpriteRenderer)
        {
            this.mySpriteRenderer = this.GetComponent<SpriteRenderer>();
        }
    }

    /// <summary>
    /// viewSprite is hidden in every case. Only with ExplodeOnDestroy is the object deactivated and
    /// a particle effect spawned at its position, which is removed after 5 seconds.
    /// </summary>
    public override void ExplosionOn(bool fromRam = false)
    {
        if( viewSprite )
        {
            viewSprite.enabled = false;
        }
        if (ExplodeOnDestroy)
        {
            this.gameObject.SetActive(false);
            GameObject explosion = Instantiate(game.mcb.ObstacleDestroyParticles);
            explosion.transform.position = this.transform.position;
            DestroyObject(explosion, 5);
        }
    }

    /// <summary>
    /// Strips the mesh-based look (renderer, mesh filter and sphere collider), then reapplies
    /// colour and layer to whatever sprite renderer remains.
    /// </summary>
    public void SimplifyRemoveMeshRenderer()
    {
        if (myRenderer != null)
        {
            Utils.SafeDestroy(myRenderer);
            myRenderer = null;
        }
        var mf = this.GetComponent<MeshFilter>();
        if (mf)
        {
            Utils.SafeDestroy(mf);
        }
        var col = this.GetComponent<SphereCollider>();
        if (col)
        {
            Utils.SafeDestroy(col);
        }
        UpdateView();
    }

    public void SimplifyAddSpriteRenderer()
    {
        if (mySpriteRenderer != null)
        {
            return;
        }
        mySpriteRenderer = this.gameObject.AddComponent<SpriteRenderer>();
        mySpriteRenderer.sprite = board.GetMCBase().ObstacleCircleSprite;
        UpdateView();
    }
}

/// <summary>
/// Marker with no members. SetVisibility checks for it on a child to tell whether a replacement
/// sprite already exists.
/// </summary>
public class ObstacleReplacement : MonoBehaviour
{    
}
