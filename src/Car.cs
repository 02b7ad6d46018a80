/*
 * Runs a car pawn on the board grid. On start it sets up the car's weapons, armour, HP bar, engine
 * sound, dust and tire trails, and loads its stats from garage data. It animates each move along a
 * Bezier curve with a drift effect, and it resolves shooting, damage and rocket launches. A real
 * car clones itself into a ghost copy, which previews a landing field and the moves one step
 * further on. OnStart and EUpdate both apply upgrades, and the paths that set stats assign garage
 * values instead of adding to the previous ones. Waypoint lists, one general and one per target
 * car, are linked lists consumed from the front.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
[ExecuteInEditMode]
public class Car : MovablePawn
{
    /// <summary>
    /// Fetched in OnStart. The upgrade code writes its Front, Rear and Side values, and
    /// FindArmourValue asks it for the value that faces a given hit angle.
    /// </summary>
    [HideInInspector] public CarArmour armour;
    /// <summary>
    /// Filled in OnStart from children, inactive ones included. The upgrade code indexes it by
    /// position, so a Fighter needs at least one entry and a Heavy at least two.
    /// </summary>
    [HideInInspector] public CarWeapon[] weapons;

    /// <summary>
    /// Set to MaxNumberOfRockets in OnStart and lowered by one per LaunchRocket. The HP bar shows
    /// its rocket indicator only while this is above zero.
    /// </summary>
    [ShowOnly] public int CurrentNumberOfRockets;
    /// <summary>
    /// Set by LaunchRocket and cleared in OnStart and OnMyTurnBegins, which together limit a car to
    /// one rocket per turn.
    /// </summary>
    [ShowOnly] public bool RocketLaunchedInTurn;

    [HideInInspector] public CarView view;
    private SpriteRenderer rend;
    /// <summary>
    /// When non-null, it gets the same heading as view in UpdateView and OnMoveStep.
    /// </summary>
    private CarView shadowView;

    public GameObject RocketPrefab;

    /// <summary>
    /// The child object named DirtDustParticle that holds the dust effect. OnStart reuses or
    /// creates it, ExplosionOn detaches it so it can fade out, and OnDestroy removes it if it is
    /// still set.
    /// </summary>
    public GameObject dirtDustParticleSystemAnchor;
    public ParticleSystem dirtDustParticleSystem;

    /// <summary>
    /// Clone of this car's whole GameObject, used for move previews. Only a car that is not itself
    /// a ghost creates one, and the clone is parented under the board's ghost container rather than
    /// under this car.
    /// </summary>
    private GameObject ghost;

    /// <summary>
    /// True on a clone made by CreateGhost. A ghost skips the HP bar, engine sound, tire trails and
    /// its own ghost, and ghostMaster points back to the car it previews.
    /// </summary>
    [HideInInspector] public bool isGhost = false;
    [HideInInspector] public Car ghostMaster;
    [HideInInspector] public HPBar hpBar;

    public AudioSource myAudio;
    public AudioSource myAudioEngine;
    public bool CanDestroyDestroyableObstacles;

    public CarType carType;

    /// <summary>
    /// Bosses take the 999-point upgrade path, then get BossHP as health. A Berserk boss also gets
    /// muzzle effects in WeaponFireOn.
    /// </summary>
    public bool IsBoss;
    /// <summary>
    /// When positive, OnStart applies it as damage without floating text. ExtraHP is used only when
    /// Wounds is zero or less.
    /// </summary>
    public float Wounds;
    public float ExtraHP;

    public LinkedList<CarWayPoint> NearestWayPointsToCar;
    public Car NearestCar;
    public float TutorialWeaponDamage = -1F;
    public int MaxNumberOfRockets = 1;
    [ShowOnly]
    public float RocketLaunchDist2 = 5F;
    public bool ShowHPBar = true;
    /// <summary>
    /// Replaces both MaxHealth and current health for a boss after upgrades, so it wins over any
    /// upgraded hit points.
    /// </summary>
    public float BossHP = 5F;

    /// <summary>
    /// Trail object spawned unparented in OnStart. It keeps a reference back to this car until
    /// OnRemoveFromBoard clears it.
    /// </summary>
    TireTrails tireTrails;

    /// <summary>
    /// Undef is logged as an error in Awake. The other values pick the engine clip, the garage
    /// table index (Fighter 0, Berserk 1, Heavy 2) and the weapon fire effect layout.
    /// </summary>
    public enum CarType
    {
        Undef = 0,
        Fighter = 1,
        Berserk = 2,
        Heavy = 3,
    }
    /// <summary>
    /// Volume used when the engine source is set up, when OnMoveBegin plays it, and when sound
    /// effects are switched back on.
    /// </summary>
    const float MyAudioEngineVolume = 1F;

    /// <summary>
    /// Marks the pawn as a car, reports an undefined car type, and removes every ShadowView child.
    /// The loop looks the name up again after each destroy and stops once none is found.
    /// </summary>
    void Awake()
    {
        type = Pawn.Type.Car;

        if (carType == CarType.Undef)
        {
            Debug.LogError(string.Format("Car : " + name + " ma typ : " + carType));
        }

        // This source on the car itself plays one-shot sounds such as a rocket launch. The looping
        // engine sound uses the separate myAudioEngine.
        myAudio = GetComponent<AudioSource>();

        for (Transform t = transform.Find("ShadowView"); t; t = transform.Find("ShadowView"))
        {
            if (t)
            {
                Utils.SafeDestroy(t.gameObject);
            }
        }
    }

    /// <summary>
    /// ExplosionOn sets the anchor to null after it detaches it, so this destroys only an anchor
    /// that is still attached to the car.
    /// </summary>
    void OnDestroy()
    {
        if (dirtDustParticleSystemAnchor)
        {
            Utils.SafeDestroy(dirtDustParticleSystemAnchor.gameObject);
            dirtDustParticleSystemAnchor = null;
        }
    }

    /// <summary>
    /// The order of steps matters. Move effects are reset first, weapons are collected before
    /// ApplyUpgrades indexes them, and the HP bar is built from the upgraded MaxHealth. Wounds,
    /// ExtraHP and the tutorial overrides then change health and rebuild the bar where needed.
    /// </summary>
    public override void OnStart()
    {
        base.OnStart();

        if (Application.isPlaying)
        {
            dirtDustParticleSystemAnchor = null;
            Transform t = transform.Find("DirtDustParticle");
            // Reuses an existing DirtDustParticle child, so starting the car again does not stack
            // a second dust effect.
            if (t == null)
            {
                dirtDustParticleSystemAnchor = Instantiate(board.GetMCBase().CarDirtDustParticles);
                dirtDustParticleSystemAnchor.name = "DirtDustParticle";
                dirtDustParticleSystemAnchor.transform.SetParent(transform);
                dirtDustParticleSystemAnchor.transform.localPosition = Vector3.zero;
            }
            else
            {
                dirtDustParticleSystemAnchor = t.gameObject;
            }
            dirtDustParticleSystem = dirtDustParticleSystemAnchor.GetComponentInChildren<ParticleSystem>();
            // The system keeps playing but is frozen at simulation speed 0. OnMoveBegin sets speed
            // 1 for a move and OnMoveFinish freezes it again, so dust appears only while driving.
            dirtDustParticleSystem.Play();
            var main = dirtDustParticleSystem.main;
            main.simulationSpeed = 0F;
        }

        // Passing null resets the dust, engine sound and any leftover move curve. The view reset
        // needs a Move-type data object, so it is skipped here.
        OnMoveFinish(null);

        CurrentNumberOfRockets = MaxNumberOfRockets;
        RocketLaunchedInTurn = false;

        armour = GetComponent<CarArmour>();
        if (!armour)
        {
            Debug.LogError(string.Format("Auto {0} nie ma komponentu CarArmour", name));
        }

        weapons = GetComponentsInChildren<CarWeapon>(true);
        // Checks two design rules: each direction holds at most one weapon, and a car that can ram
        // has no front weapon. Breaches are only logged, and the dictionary is thrown away
        // afterwards.
        if (weapons.Length > 0)
        {
            Dictionary<CarWeapon.Dir, CarWeapon> dict = new Dictionary<CarWeapon.Dir, CarWeapon>();
            for (int windex = 0; windex < weapons.Length; windex++)
            {
                CarWeapon.Dir d = weapons[windex].dir;
                if (CanRam && d == CarWeapon.Dir.Front)
                {
                    Debug.LogError(string.Format("Auto {0} moze taranować i strzelac do przodu. (To niezgodne z designem)", name));
                }
                if (dict.ContainsKey(d))
                {
                    Debug.LogError(string.Format("Auto {0} ma dwa lub wiecej broni {1}", name, d.ToString()));
                }
                else
                {
                    dict[d] = weapons[windex];
                }
            }
        }

        // Must come after weapons is filled, because the upgrade code writes Damage, Distance and
        // Angle into weapons[0] and weapons[1].
        ApplyUpgrades();

        if (!isGhost)
        {
            // The ghost is created and hidden at once. In edit mode CreateGhost returns early, so
            // HideGhost finds nothing to hide.
            CreateGhost();
            HideGhost();
            SetWeaponsFoFVisibility(false);

            // Clears any HP bar already under the car, such as one from an earlier start, so each
            // car ends up with exactly one bar.
            RemoveHPBars(transform);
            hpBar = Instantiate(MadCarnageBase.GetInstance().hpBarPrefab);
            hpBar.transform.SetParent(transform);
            hpBar.transform.localPosition = new Vector3(0F, 0.285807F, 0F);
            // Sized from MaxHealth as set by ApplyUpgrades. Wounds, ExtraHP and the tutorial
            // override may rebuild it later.
            hpBar.Create((int)MaxHealth, -1);
            hpBar.ShowHideRocketIndicator(CurrentNumberOfRockets > 0);
            hpBar.ShowHideRamCrashIndicator(false);

            // Reuses an AudioEngine child if there is one and otherwise creates it, so starting
            // the car again does not add more engine sources.
            Transform engine = transform.Find("AudioEngine");
            if (engine)
            {
                myAudioEngine = engine.GetComponent<AudioSource>();
            }
            else
            {
                GameObject go = new GameObject("AudioEngine");
                go.transform.SetParent(transform);
                myAudioEngine = go.AddComponent<AudioSource>();
            }
            if (myAudioEngine)
            {
                // An Undef car type leaves the clip as it was.
                switch (carType)
                {
                    case CarType.Fighter:
                        myAudioEngine.clip = board.GetMCBase().AudioSourceEngineFighter;
                        break;
                    case CarType.Heavy:
                        myAudioEngine.clip = board.GetMCBase().AudioSourceEngineHeavy;
                        break;
                    case CarType.Berserk:
                        myAudioEngine.clip = board.GetMCBase().AudioSourceEngineBerserk;
                        break;
                }
                // Does not loop and does not start on awake. OnMoveBegin plays it for a move and
                // OnMoveFinish stops it.
                myAudioEngine.loop = false;
                myAudioEngine.playOnAwake = false;
                myAudioEngine.volume = MyAudioEngineVolume;
                myAudioEngine.transform.localPosition = Vector3.zero;
                // Fully 3D sound, with volume starting to fall off beyond 10 units from the
                // listener.
                myAudioEngine.spatialBlend = 1;
                myAudioEngine.minDistance = 10;
            }
        }
        else
        {
            // Ghosts show their fields of fire all the time and get no engine source, so the audio
            // code in OnMoveBegin, OnMoveFinish and OnSfxOnOffChanged skips them.
            SetWeaponsFoFVisibility(true);
            myAudioEngine = null;
        }

        if (!ShowHPBar && hpBar != null)
        {
            hpBar.gameObject.SetActive(false);
        }

        // Wounds and ExtraHP exclude each other. With Wounds 2 and ExtraHP 3, only the 2 damage is
        // applied and MaxHealth stays the same.
        if (Wounds > 0)
        {
            // Passes false so no floating damage number appears at setup. ApplyDamage still
            // updates the bar.
            ApplyDamage(Wounds, false);
        }
        else
        {
            if (ExtraHP > 0)
            {
                // Adds to the upgraded MaxHealth and refills health. For example, 10 hit points
                // plus ExtraHP 3 gives a full bar of 13.
                MaxHealth += ExtraHP;
                CurrentHealth = MaxHealth;
                // The bar was built from the smaller MaxHealth above.
                if (!isGhost)
                {
                    hpBar.Create((int)MaxHealth, -1);
                }
            }
        }

        if (!isGhost)
        {
            // Checked after Wounds and ExtraHP, so a positive MaxHP replaces whatever they did and
            // refills health. A value of zero or less leaves them in effect.
            TutorialCarForceMaxHP tcfmh = GetComponent<TutorialCarForceMaxHP>();
            if (tcfmh != null)
            {
                if (tcfmh.MaxHP > 0)
                {
                    MaxHealth = tcfmh.MaxHP;
                    CurrentHealth = MaxHealth;
                    if (ShowHPBar)
                    {
                        hpBar.Create((int)CurrentHealth, -1);
                    }
                }
            }
        }

        // Also runs for ghosts, so a preview shows the same forced damage. A negative Damage
        // leaves the weapons as they are.
        TutorialCarForceWeaponDamage tcfwd = GetComponent<TutorialCarForceWeaponDamage>();
        if (tcfwd != null)
        {
            if (tcfwd.Damage >= 0)
            {
                foreach (CarWeapon w in weapons)
                {
                    w.Damage = tcfwd.Damage;
                }
            }
        }

        // Spawned at the car's position without a parent, so the trail does not move with the car
        // as a child. Its TireTrails component holds the car reference.
        if (Application.isPlaying &&
            !isGhost &&
            game.mcb.TireTrailsPrefab2)
        {
            GameObject cloneTireTrails = Instantiate(game.mcb.TireTrailsPrefab2.gameObject,
                                                     transform.position,
                                                     Quaternion.identity);
            TrailRenderer cloneTireTrailRenderer = cloneTireTrails.GetComponent<TrailRenderer>();
            cloneTireTrailRenderer.sortingLayerName = "obstacles";
            cloneTireTrailRenderer.sortingOrder = -1;
            tireTrails = cloneTireTrails.GetComponent<TireTrails>();
            tireTrails.myCar = this;
            // On turn 0 the trail starts switched off. BeginTireTrails enables and clears it
            // later.
            if (game.TurnNumber == 0)
            {
                cloneTireTrailRenderer.enabled = false;
                tireTrails.enabled = false;
                tireTrails.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Makes a ghost only for a real car that has none yet. A ghost never makes a ghost of its own.
    /// </summary>
    public void CreateCarsGhostsArrows()
    {
        if (ghost == null)
        {
            if (!isGhost)
            {
                CreateGhost();
            }
        }
    }

    /// <summary>
    /// Clear drops any points recorded while the trail was off, so it restarts from where it is
    /// now.
    /// </summary>
    public void BeginTireTrails()
    {
        if (tireTrails)
        {
            tireTrails.GetComponent<TrailRenderer>().enabled = true;
            tireTrails.GetComponent<TrailRenderer>().Clear();
            tireTrails.enabled = true;
            tireTrails.gameObject.SetActive(true);
        }
    }

    public void UpdateTireTrailsPosition()
    {
        if (tireTrails)
        {
            tireTrails.UpdatePosition();
        }
    }

    /// <summary>
    /// Searches inactive children too, so hidden bars are removed as well.
    /// </summary>
    void RemoveHPBars(Transform carTransform)
    {
        HPBar[] arr = carTransform.GetComponentsInChildren<HPBar>(true);
        foreach (HPBar hpb in arr)
        {
            Utils.SafeDestroy(hpb.gameObject);
        }
    }

    public GameObject Ghost
    {
        get
        {
            return ghost;
        }
    }

    /// <summary>
    /// Fetches the component on each access and needs ghost to be non-null, so callers such as
    /// ShowGhost and HideGhost check ghost first.
    /// </summary>
    public Car GhostCar
    {
        get
        {
            return ghost.GetComponent<Car>();
        }
    }

    /// <summary>
    /// Does nothing outside play mode. If a ghost already exists, it only strips HP bars and copies
    /// the current Owner onto it. Otherwise it clones this GameObject, marks the clone as a ghost
    /// that points back here, names it, parents it under the board's ghost container and gives it
    /// the ghost material.
    /// </summary>
    void CreateGhost()
    {
        if (!Application.isPlaying)
        {
            return;
        }
        if (ghost)
        {
            RemoveHPBars(ghost.transform);
            if (GhostCar)
            {
                GhostCar.Owner = Owner;
            }
            return;
        }

        ghost = Instantiate(gameObject);
        // The clone copies this car's fields, isGhost included, so the flag must be set on the
        // clone for it to act as a preview.
        ghost.GetComponent<Car>().isGhost = true;

        GhostCar.ghostMaster = this;
        if (GhostCar)
        {
            GhostCar.Owner = Owner;
        }

        // Adding the instance ID keeps names apart when several cars share one name. A car named
        // Fighter gets the name Fighter_, then its instance ID, then _ghost.
        string ghostsName = name + "_" + GetInstanceID() + "_ghost";
        GameObject ghostsParent = Board.GetInstance().AllGhosts;

        if (!ghostsParent)
        {
            Debug.LogError("Nie ma obiektu Ghosts na scenie");
        }

        ghost.name = ghostsName;
        ghost.transform.parent = ghostsParent.transform;

        // The clone copies the master's HP bar child, which a ghost must not show.
        RemoveHPBars(ghost.transform);

        GhostCar.view.SetMaterial(board.GetMCBase().GhostMaterial);
    }

    /// <summary>
    /// Places the ghost on onField as if it arrived from fromField, so its speed arrow, heading and
    /// fields of fire reflect that move. It is green when this car is active and red otherwise. The
    /// ghost then expands its next moves, and the board draws them for this car.
    /// </summary>
    public void ShowGhost(BoardPosition onField, BoardPosition fromField)
    {
        if (!ghost)
        {
            return;
        }
        GhostCar.boardPosition = onField;
        GhostCar.lastBoardPosition = fromField;
        // BoardPosition.mOnes makes UpdateView take the heading from the current speed instead of
        // from a target field.
        GhostCar.UpdateView(BoardPosition.mOnes);
        GhostCar.ShowCurrentSpeedArrow();
        ghost.SetActive(true);
        GhostCar.ShowWeaponsFoF();
        GhostCar.view.SetGhostColor(IsActive ? Color.green : Color.red);
        GhostCar.FindGhostMoves();
        board.DrawGhostMoves(this, GhostCar.MovesTree);
    }

    /// <summary>
    /// Expands and draws the next moves from the car's real position and last position. It uses the
    /// ghost only as scratch state and does not show it.
    /// </summary>
    public void ShowNextTurnMoves()
    {
        if (!ghost)
        {
            return;
        }
        GhostCar.boardPosition = boardPosition;
        GhostCar.lastBoardPosition = lastBoardPosition;
        GhostCar.FindGhostMoves();
        board.DrawGhostMoves(this, GhostCar.MovesTree);
    }

    /// <summary>
    /// Only ghosts run this. The root node is the current field and a separate node holds the
    /// previous field, which supplies the speed. One level is searched, and then both depth fields
    /// go back to -1, so a stray call to FindAllPossibleGhostMoves outside this setup logs errors.
    /// </summary>
    public void FindGhostMoves()
    {
        if (!isGhost)
        {
            return;
        }
        // Resets the shared node counter so the count covers only this tree.
        TreeNode<MoveInfo>.NumberOfNodes = 0;
        TreeNode<MoveInfo> lastMove = new TreeNode<MoveInfo>(CreateMoveInfo((int)lastBoardPosition.x, (int)lastBoardPosition.y, false));
        movesTree = new TreeNode<MoveInfo>(CreateMoveInfo((int)boardPosition.x, (int)boardPosition.y, false));
        searchDeep = 1;
        lastSearchDeep = 1;
        currentSearchDeep = 0;
        searchStartPosition = boardPosition;
        FindAllPossibleGhostMoves(lastMove, movesTree);
        currentSearchDeep = -1;
        searchDeep = -1;
    }

    /// <summary>
    /// Uses vector movement. The base target is the current field plus the last move, and every
    /// offset within MoveRange on each axis is tried from there. From (2,2) after coming from
    /// (0,1), the speed is (2,1) and the base is (4,3), so with MoveRange 1 the candidates are x
    /// 3..5 and y 2..4. Only direct children of move are added, and the function does not recurse.
    /// </summary>
    void FindAllPossibleGhostMoves(TreeNode<MoveInfo> lastMove, TreeNode<MoveInfo> move)
    {
        if (searchDeep < 0)
        {
            Debug.LogError("FindAllPossibleMoves1234.searchDeep: " + searchDeep);
        }
        if (currentSearchDeep < 0)
        {
            Debug.LogError("FindAllPossibleMoves1234.currentSearchDeep: " + currentSearchDeep);
        }

        // With the setup in FindGhostMoves (depth 1, current 0), this early return is not taken.
        if (currentSearchDeep == searchDeep)
            return;

        int cpx = move.Data.PositionX;
        int cpy = move.Data.PositionY;

        _pseudoSpeedVector2.Set(
            cpx - lastMove.Data.PositionX,
            cpy - lastMove.Data.PositionY);

        _pseudoSpeedVector2Normalized = _pseudoSpeedVector2.normalized;

        int pseudoSpeedVectorX = (int)(cpx + _pseudoSpeedVector2.x);
        int pseudoSpeedVectorY = (int)(cpy + _pseudoSpeedVector2.y);

        for (int x = -MoveRange; x <= MoveRange; x++)
        {
            for (int y = -MoveRange; y <= MoveRange; y++)
            {
                _purposePosX = pseudoSpeedVectorX + x;
                // The board is square, sizeXY fields per side, so off-board candidates are skipped
                // on each axis.
                if (_purposePosX < 0 || _purposePosX >= board.sizeXY)
                    continue;

                _purposePosY = pseudoSpeedVectorY + y;
                if (_purposePosY < 0 || _purposePosY >= board.sizeXY)
                    continue;

                _moveVectorX = _purposePosX - cpx;
                _moveVectorY = _purposePosY - cpy;

                bool leavesField =  // stop nie jest najlepszym ruchem
                    (_purposePosX != cpx || _purposePosY != cpy);

                if (!leavesField)
                    continue;

                // Squared lengths avoid a square root. A move of (3,4) has a squared length of 25
                // and passes only when MaxSpeedSqr is at least 25.
                bool withinSpeed =(_moveVectorX * _moveVectorX + _moveVectorY * _moveVectorY <= MaxSpeedSqr);

                if (!withinSpeed)
                    continue;

                _moveVect.Set(_moveVectorX, _moveVectorY);
                // The clamp keeps Acos valid when rounding pushes the dot product just past plus
                // or minus 1. When the speed is zero, its normalized vector is zero and the angle
                // comes out as 90 degrees.
                float angle = Mathf.Acos(Mathf.Clamp(Vector2.Dot(_moveVect.normalized, this._pseudoSpeedVector2Normalized), -1f, 1f));
                // An angle equal to the steer limit within Utils.FloatEpislon still counts as
                // allowed.
                bool withinSteer =angle < maxSteerAngleInRadians || Mathf.Abs(angle - maxSteerAngleInRadians) < Utils.FloatEpislon;

                if (!withinSteer)
                    continue;

                // Radius and the obstacle flag go to the board, so a wide car or an obstacle on
                // the path can rule out a field that passes every earlier test.
                bool roadClear =board.IsRoadClear(MyID, cpx, cpy, _purposePosX, _purposePosY, IgnoreObstaclesWhenMove, Radius);
                if (roadClear)
                {
                    move.AddChild(CreateMoveInfo(_purposePosX, _purposePosY, false));
                }
            }//y
        }//x
    }

    /// <summary>
    /// Hides the ghost's speed arrow and the ghost, then clears board field markings through
    /// ClearFields.
    /// </summary>
    public void HideGhost()
    {
        if (!ghost)
        {
            return;
        }
        GhostCar.HideCurrentSpeedArrow(0);
        ghost.SetActive(false);
        board.ClearFields(false, false, false, false, false, true);
    }

    /// <summary>
    /// Gaining focus shows the fields of fire. Losing focus also hides the ghost and its drawn
    /// moves.
    /// </summary>
    public void OnSetFocus()
    {
        ShowWeaponsFoF();
        ShowWayPoints();
    }
    public void OnLostFocus()
    {
        HideGhost();
        HideWeaponsFoF();
        HideWayPoints();
    }

    public void SetWeaponsFoFVisibility(bool visibility)
    {
        if (visibility)
        {
            ShowWeaponsFoF();
        }
        else
        {
            HideWeaponsFoF();
        }
    }

    /// <summary>
    /// Green when this car is active, red otherwise. A weapon that cannot shoot this turn has its
    /// field of fire hidden instead.
    /// </summary>
    public void ShowWeaponsFoF()
    {
        Color c = IsActive ? Color.green : Color.red;
        foreach (CarWeapon w in weapons)
        {
            if (w && w.isActiveAndEnabled && w.CanShoot())
            {
                w.fof.ShowFoF(c);
            }
            else
            {
                w.fof.HideFoF();
            }
        }
    }

    /// <summary>
    /// Touches only weapons that are active and enabled. Others keep whatever state their
    /// field-of-fire object has.
    /// </summary>
    public void HideWeaponsFoF()
    {
        foreach (CarWeapon w in weapons)
        {
            if (w && w.isActiveAndEnabled)
            {
                w.fof.HideFoF();
            }
        }
    }

    public void UpdateWeaponsFoFGfxParams()
    {
        foreach (CarWeapon w in weapons)
        {
            if (w)
            {
                w.fof.UpdateGfxParams();
            }
        }
    }

    /// <summary>
    /// Applies upgrades again on every call, so the stats follow the current garage data. Each
    /// stat-setting path assigns values rather than adding to earlier ones.
    /// </summary>
    protected override void EUpdate()
    {
        base.EUpdate();
        ApplyUpgrades();
    }

    /// <summary>
    /// Looks the view up once and keeps it. Later calls return at once.
    /// </summary>
    void FindView()
    {
        if (view)
        {
            return;
        }

        view = GetComponentInChildren<CarView>();
    }

    /// <summary>
    /// Straight-line length of the current move, set in OnMoveBegin. OnMoveStep uses it to scale
    /// drift strength.
    /// </summary>
    float currentMoveDist = -1;
    GameObject moveBezierGameObject;
    BezierCurve moveBezier;
    /// <summary>
    /// Largest drift angle, in degrees, at full strength. fullDriftOffset is the sideways offset
    /// from the straight line at which that angle is reached.
    /// </summary>
    float maxStrengthDriftVariation = 60F;
    float fullDriftOffset = 0.2F;
    /// <summary>
    /// Helper object at the move's start, turned along the straight start-to-end line. Its local y
    /// axis gives how far the curve strays to the side.
    /// </summary>
    GameObject driftGauger;

    /// <summary>
    /// For a Move, starts the engine sound and dust, then builds a two-point Bezier from the
    /// current field to the target. The start handle points back toward the previous field with
    /// length 0.5. The end handle has length 0.2 along the start-to-end direction.
    /// </summary>
    public override void OnMoveBegin(PawnMoveData pmd)
    {
        // Measured before the type check, so it is also set for other move types.
        currentMoveDist = (pmd.targetPosition - pmd.pawnPosition).LengthCartesian;
        if (!isGhost && pmd.type == MoveNetData.Type.Move)
        {
            MCMusicManager.Play(myAudioEngine, MyAudioEngineVolume);
        }
        if (pmd != null && pmd.type == MoveNetData.Type.Move)
        {
            var main = dirtDustParticleSystem.main;
            main.simulationSpeed = 1F;

            // lastFieldPosition is the previous field. fieldUnderLastFieldPosition is the car's
            // current field, where the curve starts.
            Vector3 lastFieldPosition = board.GetField(lastBoardPosition).transform.position;
            Vector3 fieldUnderLastFieldPosition = board.GetField(boardPosition).transform.position;
            Vector3 finalPosition = board.GetField(pmd.targetPosition).transform.position;

            moveBezierGameObject = new GameObject("MoveBezier_" + name);
            moveBezierGameObject.transform.position = fieldUnderLastFieldPosition;
            moveBezier = moveBezierGameObject.AddComponent<BezierCurve>();

            BezierPoint bp1 = null;
            GameObject go1 = new GameObject("StartPoint");
            bp1 = go1.AddComponent<BezierPoint>();
            go1.transform.SetParent(moveBezierGameObject.transform);
            go1.transform.position = fieldUnderLastFieldPosition;
            bp1.curve = moveBezier;
            Vector3 startHandle = lastFieldPosition - fieldUnderLastFieldPosition;
            float startHandleLength = startHandle.magnitude;
            // Scales the handle to 0.5 whatever the field spacing: a 2-unit offset times 0.25
            // gives 0.5.
            float startHandleScale = 0.5F / startHandleLength;
            bp1.handle1 = startHandle * startHandleScale;

            BezierPoint bp2 = null;
            GameObject go2 = new GameObject("FinalPoint");
            bp2 = go2.AddComponent<BezierPoint>();
            go2.transform.SetParent(moveBezierGameObject.transform);
            go2.transform.position = finalPosition;
            bp2.curve = moveBezier;
            Vector3 endHandle = finalPosition - fieldUnderLastFieldPosition;
            float endHandleLength = endHandle.magnitude;
            float endHandleScale = 0.2F / endHandleLength;
            bp2.handle2 = endHandle * endHandleScale;

            driftGauger = new GameObject("DriftGauger_" + name);
            driftGauger.transform.position = fieldUnderLastFieldPosition;
            // Turned by the angle of the straight start-to-end line, so OnMoveStep can measure
            // sideways offset in this object's local space.
            driftGauger.transform.eulerAngles = new Vector3(0,0, Utils.GetEuler(finalPosition - fieldUnderLastFieldPosition, Vector3.right));
        }
    }

    /// <summary>
    /// Freezes the dust and stops the engine. After a real move it resets the view's local offset
    /// and redraws the heading from the new speed. It then destroys the curve and drift helper from
    /// OnMoveBegin. A null pmd, as OnStart passes, skips only the view reset.
    /// </summary>
    public override void OnMoveFinish(PawnMoveData pmd)
    {
        if (dirtDustParticleSystem)
        {
            var main = dirtDustParticleSystem.main;
            main.simulationSpeed = 0F;
        }

        if (!isGhost && myAudioEngine)
        {
            myAudioEngine.Stop();
        }

        if (pmd != null && pmd.type == MoveNetData.Type.Move)
        {
            view.transform.localPosition = Vector3.zero;
            UpdateView(BoardPosition.mOnes);
        }

        if (moveBezier != null)
        {
            Utils.SafeDestroy(moveBezier.gameObject);
            moveBezier = null;
        }
        if (driftGauger)
        {
            Utils.SafeDestroy(driftGauger);
            driftGauger = null;
        }
    }

    public override void OnMoveStepBefore(float moveRatio)
    {
        // Saves the position before the step so the step's direction can be measured afterwards.
        lastWorldPosition = transform.position;
    }

    public override void OnMoveStepAfter(float moveRatio)
    {
        // The board's x axis in world space is taken from fields (0,0) and (1,0), so the heading
        // is measured in board terms.
        Vector3 boardXAxis = board.GetField(1, 0).transform.position - board.GetField(0, 0).transform.position;
        Vector3 moveDelta = transform.position - lastWorldPosition;
        float angle = Utils.GetEuler(moveDelta, boardXAxis);
        Debug.Log(transform.position.ToString("F3") + " " + lastWorldPosition.ToString("F3") + " " + moveDelta.ToString("F3") + " " + angle.ToString("F3"));
        view.Angle = angle;
    }

    /// <summary>
    /// With a curve, puts the car at the curve point for moveRatio and takes its heading in a frame
    /// where z is rebuilt from y. It then bends the heading by drift and turns the dust emitter to
    /// match the step. Without a curve, it turns the view to the step's screen direction only.
    /// </summary>
    public override void OnMoveStep(float moveRatio)
    {
        if (moveBezier != null)
        {
            MadCarnageBase b = game.mcb;

            Vector3 p = moveBezier.GetPointAt(moveRatio);
            transform.position = p;

            Vector3 current = transform.position;
            Vector3 last = lastWorldPosition;

            // Rebuilds depth from screen height. With IsoTanAlpha 0.5, a y of 1 becomes a z of 2,
            // so moves up the screen count as moves into the board.
            current.z = current.y / b.IsoTanAlpha;
            last.z = last.y / b.IsoTanAlpha;

            Vector3 moveDelta = current - last;
            
            float heading = Utils.GetEuler3D(moveDelta, b.IsoXAxis);

            if (driftGauger)
            {
                float minDriftStrength = 0.5F;
                float driftStrengthRange = 1.0F - minDriftStrength;

                // Strength starts at 0.5 and grows with move length, capped at 1. A move of 3
                // gives 0.5 + 0.25 = 0.75, and any move of 6 or more gives 1.0.
                float driftStrength = minDriftStrength + Mathf.Min((currentMoveDist / 6.0F) * driftStrengthRange, driftStrengthRange);
                // The curve point in the helper's local space. Its y value is the sideways
                // distance from the straight line to the target, and its sign gives the side.
                float sideOffset = driftGauger.transform.InverseTransformPoint(p).y;
                float maxDriftAngle = maxStrengthDriftVariation * driftStrength;
                // The heading is bent toward the sideways offset and capped at maxDriftAngle. With
                // driftStrength = 0.75, maxDriftAngle = 60 * 0.75 = 45 degrees, and an offset of 0.1
                // gives min(45 * 0.1 / 0.2, 45) = 22.5 degrees.
                float driftAngle = Mathf.Min(maxDriftAngle * (sideOffset / fullDriftOffset), maxDriftAngle);
                heading -= driftAngle;
            }

            view.Angle = heading;
            if (shadowView)
            {
                shadowView.Angle = heading;
            }

            // The dust follows the step's world direction, measured from the x axis, so it trails
            // behind the car.
            Vector3 dirtDustParticleSystemT = transform.position - lastWorldPosition;
            float dustAngle = Utils.GetEuler(dirtDustParticleSystemT, Vector3.right);
            Vector3 euler = dirtDustParticleSystemAnchor.transform.eulerAngles;
            euler.z = dustAngle;
            dirtDustParticleSystemAnchor.transform.eulerAngles = euler;

            // Stored for the next step's heading and dust direction.
            lastWorldPosition = transform.position;
        }
        else
        {
            Vector3 current = transform.position;
            Vector3 last = lastWorldPosition;

            Vector3 moveDelta = current - last;
            float heading = Utils.GetEuler(moveDelta, new Vector2(1F, 0F));
            Debug.Log(heading.ToString("F3"));
            view.Angle = heading;

            lastWorldPosition = transform.position;
        }
    }

    public override void OnSimpleMoveBegin(PawnMoveData pmd)
    {
    }

    /// <summary>
    /// With BoardPosition.mOnes as the target, the heading comes from the current speed. Otherwise
    /// it comes from the vector to target. The same angle goes to the shadow view and to every
    /// weapon, so their fields of fire turn with the car.
    /// </summary>
    public override void UpdateView(BoardPosition target)
    {
        base.UpdateView(target);

        FindView();

        float angle = 0;

        if (target == BoardPosition.mOnes)
        {
            angle = GetCurrentSpeed().GetEuler(new BoardPosition(1, 0));
        }
        else
        {
            angle = (target - boardPosition).GetEuler(new BoardPosition(1, 0));
        }
        view.Angle = angle;
        if (shadowView)
        {
            shadowView.Angle = view.Angle;
        }

        if (weapons != null)
        {
            for (int windex = 0; windex < weapons.Length; windex++)
            {
                CarWeapon w = weapons[windex];
                if (w)
                {
                    w.SetDirAngle(angle);
                }
            }
        }
    }

    /// <summary>
    /// Weapon damage minus the armour that faces the shooter, never below zero. Damage 3 against
    /// armour 5 gives 0, and against armour 1 gives 2.
    /// </summary>
    public float GetDamageFromShot(CarWeapon usedWeapon)
    {
        float armourValue = FindArmourValue(usedWeapon);
        return Mathf.Max(usedWeapon.Damage - armourValue, 0);
    }

    /// <summary>
    /// Returns true when the hit leaves the car dead, as reported by ApplyDamage.
    /// </summary>
    public bool OnHit(CarWeapon usedWeapon)
    {
        float damage = GetDamageFromShot(usedWeapon);

        return ApplyDamage(damage);
    }

    public override void OnRemoveFromBoard()
    {
        base.OnRemoveFromBoard();
        // Clears the trail's car reference so the trail object no longer points at a car taken off
        // the board.
        if (tireTrails)
        {
            tireTrails.myCar = null;
        }
        game.OnRemoveFromBoard(this);
    }

    /// <summary>
    /// Health may fall below zero. The bar shows the value truncated to an integer, so 2.7 shows as
    /// 2. dir only reaches the damage text, and the result is IsDead after the hit.
    /// </summary>
    public override bool ApplyDamage(float damage, bool createDamageValueText = true, int dir = 1)
    {
        CurrentHealth -= damage;
        if (hpBar != null)
        {
            hpBar.Set((int)CurrentHealth);
        }

        if (createDamageValueText)
        {
            CreateDamageValueText(damage, dir);
        }

        return IsDead();
    }

    public override void UpdateHPBar()
    {
        if (hpBar != null)
        {
            hpBar.Set((int)CurrentHealth);
        }
    }

    public override void OnSfxOnOffChanged(bool isSfxOn)
    {
        if (myAudioEngine)
        {
            // Muting sets the volume to zero instead of stopping playback, so a playing engine
            // sound carries on silently.
            myAudioEngine.volume = isSfxOn ? MyAudioEngineVolume : 0;
        }
    }

    /// <summary>
    /// The angle between this car's speed and the direction to the shooter is the hit angle.
    /// armour.GetValue maps it to the armour value that applies.
    /// </summary>
    private float FindArmourValue(CarWeapon usedWeapon)
    {
        Car shootingCar = usedWeapon.GetCar();

        BoardPosition shootingCarPosition = shootingCar.boardPosition;

        BoardPosition relativeTargetPosition = shootingCarPosition - boardPosition;
        BoardPosition targetSpeed = GetCurrentSpeed();

        float angle = targetSpeed.GetEuler(relativeTargetPosition);

        return armour.GetValue(angle).value;
    }

    /// <summary>
    /// Adds one to the shot count of the weapon chosen for the target, which feeds that weapon's
    /// per-turn limits.
    /// </summary>
    public CarWeapon Shooting(Car target)
    {
        CarWeapon ret = FindWeaponToAttack(target);
        if (!ret)
        {
            Debug.LogError("OnShoot2()");
        }

        ret.CurrentShotsOnTurn++;
        return ret;
    }

    public bool CanShoot()
    {
        for (int windex = 0; windex < weapons.Length; windex++)
        {
            if (weapons[windex].CanShoot())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A ghost's weapons are separate clones, so the matching weapon is found by direction. The
    /// answer comes from the first weapon here that faces the same way.
    /// </summary>
    public bool CanShoot(CarWeapon ghostWeapon)
    {
        for (int windex = 0; windex < weapons.Length; windex++)
        {
            if (ghostWeapon.dir == weapons[windex].dir)
            {
                return weapons[windex].CanShoot();
            }
        }
        return false;
    }

    public bool CanMove()
    {
        return !AlreadyMoved;
    }

    /// <summary>
    /// True if any action is left: moving, shooting with some weapon, or launching a rocket.
    /// </summary>
    public bool CanDoShomething()
    {
        return CanMove() || CanShoot() || CanLaunchRocket();
    }

    /// <summary>
    /// Unlike CanDoShomething, this ignores rockets and counts shooting only when the root of
    /// MovesTree has targets under fire.
    /// </summary>
    public bool HasAction()
    {
        if (CanMove())
        {
            return true;
        }
        if (HasTargetUnderFire())
        {
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// A null list and an empty list both mean no field is under fire.
    /// </summary>
    public bool HasFieldUnderFire()
    {
        if (MovesTree.Data.FieldsUnderFire == null)
        {
            return false;
        }
        if (MovesTree.Data.FieldsUnderFire.Count == 0)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Needs a non-empty list and the root's HasTargetsUnderFire flag. Fields may be under fire
    /// with no car on them.
    /// </summary>
    public bool HasTargetUnderFire()
    {
        if (MovesTree.Data.FieldsUnderFire == null)
        {
            return false;
        }
        if (MovesTree.Data.FieldsUnderFire.Count == 0)
        {
            return false;
        }
        return MovesTree.Data.HasTargetsUnderFire;
    }

    public bool CanLaunchRocket()
    {
        return CurrentNumberOfRockets > 0 && !RocketLaunchedInTurn;
    }

    /// <summary>
    /// Spawns a rocket under the scene object named Rockets, with this car's tribe, owner and
    /// positions. It picks the first target by adding the current speed again and again until the
    /// distance reaches RocketLaunchDist2. Of the last two points, it keeps the one closer to that
    /// distance. It then uses up a rocket and marks one as launched this turn.
    /// </summary>
    public Rocket LaunchRocket()
    {
        if (!CanLaunchRocket())
        {
            Debug.LogError("Car.LaunchRocket() => !CanLaunchRocket()");
            return null;
        }

        GameObject rocket = Instantiate(RocketPrefab);
        GameObject rocketsParent = GameObject.Find("Rockets");
        rocket.transform.parent = rocketsParent.transform;

        Rocket r = rocket.GetComponent<Rocket>();
        r.tribe = tribe;
        r.Owner = Owner;
        board.OnCreatePawn(r);

        r.boardPosition = boardPosition;
        r.lastBoardPosition = lastBoardPosition;

        BoardPosition currentPosition =
            boardPosition + GetCurrentSpeed();

        float dist = (currentPosition - boardPosition).LengthCartesian;
        BoardPosition prePosition = BoardPosition.zero;
        float preDist = 0.0F;
        // With speed (2,0) and RocketLaunchDist2 5, the distances are 2, 4, 6. The loop stops at 6
        // with the previous point at 4.
        while (dist < RocketLaunchDist2)
        {
            prePosition = currentPosition;
            preDist = dist;
            currentPosition += GetCurrentSpeed();
            dist = (currentPosition - boardPosition).LengthCartesian;
        }

        float preDistU = Mathf.Abs(RocketLaunchDist2 - preDist);
        float distU = Mathf.Abs(RocketLaunchDist2 - dist);

        // Both 4 and 6 are 1 away from 5, and a tie keeps the farther point, so the target is the
        // car's position plus (6,0).
        if (distU > preDistU)
        {
            currentPosition = prePosition;
        }

        r.InStartTarget = currentPosition;
        r.Launcher = this;
        CurrentNumberOfRockets--;
        RocketLaunchedInTurn = true;

        hpBar.ShowHideRocketIndicator(CurrentNumberOfRockets > 0);
        MCMusicManager.PlayOneShot(myAudio, game.mcb.AudioSourceRocketLaunched);
        return r;
    }

    public override void OnMyTurnBegins()
    {
        base.OnMyTurnBegins();
        // Re-enables rocket launching for the new turn and lets each remaining weapon reset its
        // per-turn state.
        RocketLaunchedInTurn = false;

        for (int windex = 0; windex < weapons.Length; windex++)
        {
            if (weapons[windex])
            {
                weapons[windex].NextTurnBegins();
            }
            else
            {
                // this can happen if weapon is destroyed
            }
        }
    }

    /// <summary>
    /// szuka broni, ktora moze zaatakowac cel, zwraca null gdy nie ma takiej
    /// uwzglednia kat ataku i zasieg
    /// </summary>
    public CarWeapon FindWeaponToAttack(Car target)
    {
        // Weapons are tried in array order, and the first one that is in range and in its arc
        // wins.
        for (int windex = 0; windex < weapons.Length; windex++)
        {
            CarWeapon w = weapons[windex];

            if (!w.isActiveAndEnabled)
            {
                continue;
            }

            BoardPosition relativeTargetPosition = target.boardPosition - this.boardPosition;

            float distToTarget = relativeTargetPosition.LengthCartesian;
            // Range is inclusive, with a 0.00001 tolerance. A target at distance 5 counts for a
            // weapon with Distance 5.
            bool closeEnough = distToTarget < w.Distance;
            if (!closeEnough)
            {
                closeEnough = Mathf.Abs(distToTarget - w.Distance) < 0.00001F;
            }
            if (!closeEnough)
            {
                continue;
            }

            // Side weapons face the speed turned by 90 degrees. With speed (1,0), Front faces
            // (1,0), Rear (-1,0), Left (0,1) and Right (0,-1).
            BoardPosition speed = GetCurrentSpeed();
            BoardPosition weaponFacing = new BoardPosition();
            switch (w.dir)
            {
                case CarWeapon.Dir.Front:
                    weaponFacing = speed;
                    break;
                case CarWeapon.Dir.Rear:
                    weaponFacing.x = -speed.x;
                    weaponFacing.y = -speed.y;
                    break;
                case CarWeapon.Dir.Left:
                    weaponFacing.x = -speed.y;
                    weaponFacing.y = +speed.x;
                    break;
                case CarWeapon.Dir.Right:
                    weaponFacing.x = +speed.y;
                    weaponFacing.y = -speed.x;
                    break;
            }
            // Vector2.Angle is unsigned, 0 to 180, so w.Angle is the half-width on each side. An
            // Angle of 45 covers a 90-degree cone.
            float angle = Vector2.Angle(relativeTargetPosition.ToVector2(), weaponFacing.ToVector2());
            bool withinArc = angle < w.Angle;
            if (!withinArc)
            {
                withinArc = Mathf.Abs(angle - w.Angle) < 0.00001F;
            }

            if (closeEnough && withinArc)
            {
                return w;
            }
        }

        return null;
    }

    /// <summary>
    /// Three slots, one per car type in table order (Fighter, Berserk, Heavy), rebuilt by
    /// ApplyUpgrades and filled by __ApplyUpgrades.
    /// </summary>
    List<int> __CarUpgradesLevel;
    [ShowOnly]
    public int CarUpgradesLevel;
    [ShowOnly]
    public bool Is4thLevelBerserk;

    /// <summary>
    /// When set, the player path and its edit-mode fallback force MoveRange to 2 after every other
    /// stat.
    /// </summary>
    public bool ForceMoveRange2 = false;

    [HideInInspector]
    public bool HaveSpecPlan;

    /// <summary>
    /// Human cars in skirmish, and human bosses, get full upgrades through 999 points. Other human
    /// cars take the garage's bought upgrades, and all other cars take the AI path. Boss health is
    /// written last so it wins over upgraded hit points.
    /// </summary>
    private void ApplyUpgrades()
    {
        __CarUpgradesLevel = new List<int>(3);
        __CarUpgradesLevel.Add(0);
        __CarUpgradesLevel.Add(0);
        __CarUpgradesLevel.Add(0);
        CarUpgradesLevel = 0;
        if (Owner.IsHuman)
        {
            if (game.IsSkirmish || IsBoss)
            {
                __ApplyUpgrades(999);
                if (IsBoss)
                {
                    MaxHealth = BossHP;
                    CurrentHealth = MaxHealth;
                }
            }
            else
            {
                ApplyUpgradesPlayer();
            }
        }
        else
        {
            ApplyUpgradesAI();
        }
    }

    /// <summary>
    /// In edit mode with no garage data, only MoveRange is set and the other stats keep their
    /// serialized values. Otherwise it makes sure garage data exists. It then loads base stats when
    /// the tutorial turns upgrades off, or post-upgrade stats for this car type. Those stats go
    /// into movement, health, speed, steering and armour.
    /// </summary>
    private void ApplyUpgradesPlayer()
    {
        if (!Application.isPlaying)
        {
            GarageData gd = GarageData.Instance;
            if (gd == null)
            {
                // podczas tworzenia matricy na scenie, sa wywolywane update'y, ktore spowoduja stworzenie obiektu GarageData
                // dlatego jesli nie ma obiektu GarageData na scenie, musimy opierac dzialanie na na jego wartosciach domyslnych
                if (ForceMoveRange2)
                {
                    MoveRange = 2;
                }
                else
                {
                    MoveRange = 1;
                }
                return;
            }
        }

        // If no GarageData exists, a local one is created under its own GameObject. InitData is
        // told whether a GameManager exists.
        GarageData gd2 = GarageData.Instance;
        if (gd2 == null)
        {
            // w czasie preview tworzymy obiekt GarageData jesli nie ma go na scenie
            GameObject go = new GameObject("__LOCAL_GarageData__");
            gd2 = go.AddComponent<GarageData>();
            gd2.InitData(GameManager.Instance != null);
        }

        if (game.TutorialDisableCarUpgrades)
        {
            ResetStats();
            CarUpgradesLevel = 0;
            return;
        }

        GarageData.ActualStats act = null;
        switch (carType)
        {
            case CarType.Fighter:
                // The table index follows the car type: 0 Fighter, 1 Berserk, 2 Heavy. A Berserk
                // gets no weapon values here.
                act = gd2.ActualCarStatsAfterUpgrades[0];
                weapons[0].Damage = act.Weapon1Damage.intValue;
                weapons[0].Distance = act.Weapon1Range.floatValue;
                weapons[0].Angle = act.Weapon1Angle.floatValue;
                CarUpgradesLevel = gd2.MaxActiveUpgrade(0);
                break;
            case CarType.Berserk:
                act = gd2.ActualCarStatsAfterUpgrades[1];
                CarUpgradesLevel = gd2.MaxActiveUpgrade(1);
                if (act.HasWeapon1.boolValue)
                {
                    Is4thLevelBerserk = true;
                }
                break;
            case CarType.Heavy:
                act = gd2.ActualCarStatsAfterUpgrades[2];
                // Both weapons of a Heavy get the same Weapon1 values in this path.
                weapons[0].Damage = act.Weapon1Damage.intValue;
                weapons[0].Distance = act.Weapon1Range.floatValue;
                weapons[0].Angle = act.Weapon1Angle.floatValue;
                weapons[1].Damage = act.Weapon1Damage.intValue;
                weapons[1].Distance = act.Weapon1Range.floatValue;
                weapons[1].Angle = act.Weapon1Angle.floatValue;
                CarUpgradesLevel = gd2.MaxActiveUpgrade(2);
                break;
        }
        MoveRange = act.AdjacentFields.intValue;
        MaxHealth = act.HitPoints.intValue;
        CurrentHealth = MaxHealth;
        MaxSpeed = act.Speed.floatValue;
        // The squared speed and the steer angle in radians are kept in step with MaxSpeed and
        // MaxSteerAngle, because the move search reads only these derived values.
        MaxSpeedSqr = MaxSpeed * MaxSpeed;
        MaxSteerAngle = act.MaxTurnAngle.floatValue;
        maxSteerAngleInRadians = MaxSteerAngle * Mathf.Deg2Rad;
        armour.Front = act.FrontArmor.intValue;
        armour.Rear = act.RearArmor.intValue;
        armour.Side = act.SideArmor.intValue;

        if (ForceMoveRange2)
        {
            MoveRange = 2;
        }
    }

    /// <summary>
    /// Loads the base stats (ActualCarStats, not the post-upgrade table) for this car type. The
    /// stat fields are the same as in the player path, so upgrade tiers always start from a known
    /// baseline.
    /// </summary>
    private void ResetStats()
    {
        GarageData gd = GarageData.Instance;
        if (gd == null)
        {
            GameObject go = new GameObject("__LOCAL_GarageData__");
            gd = go.AddComponent<GarageData>();
        }

        GarageData.ActualStats act = null;
        switch (carType)
        {
            case CarType.Fighter:
                act = gd.ActualCarStats[0];
                weapons[0].Damage = act.Weapon1Damage.intValue;
                weapons[0].Distance = act.Weapon1Range.floatValue;
                weapons[0].Angle = act.Weapon1Angle.floatValue;
                break;
            case CarType.Berserk:
                act = gd.ActualCarStats[1];
                break;
            case CarType.Heavy:
                act = gd.ActualCarStats[2];
                weapons[0].Damage = act.Weapon1Damage.intValue;
                weapons[0].Distance = act.Weapon1Range.floatValue;
                weapons[0].Angle = act.Weapon1Angle.floatValue;
                weapons[1].Damage = act.Weapon1Damage.intValue;
                weapons[1].Distance = act.Weapon1Range.floatValue;
                weapons[1].Angle = act.Weapon1Angle.floatValue;
                break;
        }
        MoveRange = act.AdjacentFields.intValue;
        MaxHealth = act.HitPoints.intValue;
        CurrentHealth = MaxHealth;
        MaxSpeed = act.Speed.floatValue;
        MaxSpeedSqr = MaxSpeed * MaxSpeed;
        MaxSteerAngle = act.MaxTurnAngle.floatValue;
        maxSteerAngleInRadians = MaxSteerAngle * Mathf.Deg2Rad;
        armour.Front = act.FrontArmor.intValue;
        armour.Rear = act.RearArmor.intValue;
        armour.Side = act.SideArmor.intValue;
    }

    /// <summary>
    /// AI cars start from base stats and get upgrade points equal to the garage total plus an AI
    /// bonus. Skirmish and bosses get 999 instead. __ApplyUpgrades turns the points into a level
    /// and applies tiers up to it.
    /// </summary>
    private void ApplyUpgradesAI()
    {
        if (!Application.isPlaying)
        {
            GarageData gd = GarageData.Instance;
            if (gd == null)
            {
                // podczas tworzenia matricy na scenie, sa wywolywane update'y, ktore spowoduja stworzenie obiektu GarageData
                // dlatego jesli nie ma obiektu GarageData na scenie, musimy opierac dzialanie na na jego wartosciach domyslnych
                MoveRange = 1;
                return;
            }
        }

        GarageData gd2 = GarageData.Instance;
        if (gd2 == null)
        {
            // w czasie preview tworzymy obiekt GarageData jesli nie ma go na scenie
            GameObject go = new GameObject("__LOCAL_GarageData__");
            gd2 = go.AddComponent<GarageData>();
            gd2.InitData(GameManager.Instance != null);
        }

        ResetStats();

        if (game.TutorialDisableCarUpgrades)
        {
            CarUpgradesLevel = 0;
            return;
        }

        {
            int upgradePoints = gd2.GetTotalUpgradePoints() + gd2.AIUpgradePointsBonus;
            if (game.IsSkirmish || IsBoss)
            {
                upgradePoints = 999;
            }

            __ApplyUpgrades(upgradePoints);
            if (IsBoss)
            {
                MaxHealth = BossHP;
                CurrentHealth = MaxHealth;
            }
        }
    }

    /// <summary>
    /// Turns a point total into an upgrade level for each car type, then applies each tier up to
    /// this car's level on top of base stats. Points are spent in bands: up to 3 at 1 point per
    /// level-1 slot, up to 9 at 2 each for level 2, below 18 at 3 each for level 3, then 4 each for
    /// level 4.
    /// </summary>
    private void __ApplyUpgrades(int upgradePoints)
    {
        if (!Application.isPlaying)
        {
            GarageData gd = GarageData.Instance;
            if (gd == null)
            {
                // podczas tworzenia matricy na scenie, sa wywolywane update'y, ktore spowoduja stworzenie obiektu GarageData
                // dlatego jesli nie ma obiektu GarageData na scenie, musimy opierac dzialanie na na jego wartosciach domyslnych
                MoveRange = 1;
                return;
            }
        }

        GarageData gd2 = GarageData.Instance;
        if (gd2 == null)
        {
            // w czasie preview tworzymy obiekt GarageData jesli nie ma go na scenie
            GameObject go = new GameObject("__LOCAL_GarageData__");
            gd2 = go.AddComponent<GarageData>();
            gd2.InitData(GameManager.Instance != null);
        }

        ResetStats();

        if (game.TutorialDisableCarUpgrades)
        {
            CarUpgradesLevel = 0;
            return;
        }

        if (game.IsSkirmish)
        {
            upgradePoints = 999;
        }
        // Slots unlock in order, Fighter first. With 2 points the slots are (1,1,0), so Fighter
        // and Berserk are at level 1 and Heavy at level 0.
        if (upgradePoints <= 3)
        {
            int upgPointToUpgrade = 1;
            __CarUpgradesLevel[0] = (upgradePoints >= upgPointToUpgrade ? 1 : 0);
            __CarUpgradesLevel[1] = (upgradePoints >= upgPointToUpgrade * 2 ? 1 : 0);
            __CarUpgradesLevel[2] = (upgradePoints >= upgPointToUpgrade * 3 ? 1 : 0);
        }
        else if (upgradePoints <= 9)
        {
            int upgPointToUpgrade = 2;
            // With 7 points, 4 remain after the first band, giving (2,2,1).
            int realUpgradePoints = upgradePoints - 3;
            __CarUpgradesLevel[0] = (realUpgradePoints >= upgPointToUpgrade) ? 2 : 1;
            __CarUpgradesLevel[1] = (realUpgradePoints >= upgPointToUpgrade * 2) ? 2 : 1;
            __CarUpgradesLevel[2] = (realUpgradePoints >= upgPointToUpgrade * 3) ? 2 : 1;
        }
        else if (upgradePoints < 18)
        {
            int upgPointToUpgrade = 3;
            // With 15 points, 6 remain after 9, giving (3,3,2). With 17 points the Heavy slot is
            // still at 2.
            int realUpgradePoints = upgradePoints - 9;
            __CarUpgradesLevel[0] = (realUpgradePoints >= upgPointToUpgrade) ? 3 : 2;
            __CarUpgradesLevel[1] = (realUpgradePoints >= upgPointToUpgrade * 2) ? 3 : 2;
            __CarUpgradesLevel[2] = (realUpgradePoints >= upgPointToUpgrade * 3) ? 3 : 2;
        }
        else
        {
            int upgPointToUpgrade = 4;
            // With 18 points all slots reach 3, and 999 points leave 981, so all reach 4.
            int realUpgradePoints = upgradePoints - 18;
            __CarUpgradesLevel[0] = (realUpgradePoints >= upgPointToUpgrade) ? 4 : 3;
            __CarUpgradesLevel[1] = (realUpgradePoints >= upgPointToUpgrade * 2) ? 4 : 3;
            __CarUpgradesLevel[2] = (realUpgradePoints >= upgPointToUpgrade * 3) ? 4 : 3;
        }

        // The tiers add up through the >= checks, so a car at level 3 also gets tiers 1 and 2. A
        // later tier overwrites a stat that an earlier tier also set.
        switch (carType)
        {
            case CarType.Fighter:
                CarUpgradesLevel = __CarUpgradesLevel[0];
                if (CarUpgradesLevel >= 1)
                {
                    MoveRange = gd2.ActualCarUpgrades[0, 0].AdjacentFields.intValue;
                    MaxSteerAngle = gd2.ActualCarUpgrades[0, 0].MaxTurnAngle.floatValue;
                    maxSteerAngleInRadians = MaxSteerAngle * Mathf.Deg2Rad;
                }
                if (CarUpgradesLevel >= 2)
                {
                    weapons[0].Distance = gd2.ActualCarUpgrades[0, 1].Weapon1Range.floatValue;
                }
                if (CarUpgradesLevel >= 3)
                {
                    MaxSpeed = gd2.ActualCarUpgrades[0, 2].Speed.floatValue;
                    MaxSpeedSqr = MaxSpeed * MaxSpeed;
                }
                if (CarUpgradesLevel >= 4)
                {
                    weapons[0].Damage = gd2.ActualCarUpgrades[0, 3].Weapon1Damage.intValue;
                    weapons[0].Angle = gd2.ActualCarUpgrades[0, 3].Weapon1Angle.floatValue;
                }
                break;
            case CarType.Berserk:
                CarUpgradesLevel = __CarUpgradesLevel[1];
                if (CarUpgradesLevel >= 1)
                {
                    MaxSpeed = gd2.ActualCarUpgrades[1, 0].Speed.floatValue;
                    MaxSpeedSqr = MaxSpeed * MaxSpeed;
                }
                if (CarUpgradesLevel >= 2)
                {
                    MaxHealth = gd2.ActualCarUpgrades[1, 1].HitPoints.intValue;
                    CurrentHealth = MaxHealth;
                }
                if (CarUpgradesLevel >= 3)
                {
                    MoveRange = gd2.ActualCarUpgrades[1, 2].AdjacentFields.intValue;
                    MaxSteerAngle = gd2.ActualCarUpgrades[1, 2].MaxTurnAngle.floatValue;
                    maxSteerAngleInRadians = MaxSteerAngle * Mathf.Deg2Rad;
                }
                if (CarUpgradesLevel >= 4)
                {
                    Is4thLevelBerserk = true;
                }
                break;
            case CarType.Heavy:
                CarUpgradesLevel = __CarUpgradesLevel[2];
                if (CarUpgradesLevel >= 1)
                {
                    MaxHealth = gd2.ActualCarUpgrades[2, 0].HitPoints.intValue;
                    CurrentHealth = MaxHealth;
                }
                if (CarUpgradesLevel >= 2)
                {
                    weapons[0].Damage = gd2.ActualCarUpgrades[2, 1].Weapon1Damage.intValue;
                    // At this tier the second Heavy weapon takes its own Weapon2Damage, unlike the
                    // player path.
                    weapons[1].Damage = gd2.ActualCarUpgrades[2, 1].Weapon2Damage.intValue;
                }
                if (CarUpgradesLevel >= 3)
                {
                    MaxSpeed = gd2.ActualCarUpgrades[2, 2].Speed.floatValue;
                    MaxSpeedSqr = MaxSpeed * MaxSpeed;
                }
                if (CarUpgradesLevel >= 4)
                {
                    weapons[0].Distance = gd2.ActualCarUpgrades[2, 3].Weapon1Range.floatValue;
                    weapons[0].Angle = gd2.ActualCarUpgrades[2, 3].Weapon1Angle.floatValue;
                    weapons[1].Distance = gd2.ActualCarUpgrades[2, 3].Weapon2Range.floatValue;
                    weapons[1].Angle = gd2.ActualCarUpgrades[2, 3].Weapon2Angle.floatValue;
                }
                break;
        }
    }



    public CarWayPoint AddWayPoint(BoardPosition from, BoardPosition to)
    {
        return AddWayPoint(new CarWayPoint(board, from, to));
    }

    /// <summary>
    /// Appends to the end of the list. The front is where the peek methods take waypoints from.
    /// </summary>
    public CarWayPoint AddWayPoint(CarWayPoint newWayPoint)
    {
        WayPoints.AddLast(newWayPoint);
        return newWayPoint;
    }

    public CarWayPoint AddWayPointFirst(BoardPosition from, BoardPosition to)
    {
        return AddWayPointFirst(new CarWayPoint(board, from, to));
    }

    public CarWayPoint AddWayPointFirst(CarWayPoint newWayPoint)
    {
        WayPoints.AddFirst(newWayPoint);
        return newWayPoint;
    }

    /// <summary>
    /// Removes and returns the first waypoint, calling OnRemove on it first. Returns null when the
    /// list is empty.
    /// </summary>
    public CarWayPoint PeekFirstWayPoint()
    {
        if (wayPoints.Count == 0)
        {
            return null;
        }
        else
        {
            CarWayPoint wp = wayPoints.First.Value;
            wayPoints.First.Value.OnRemove();
            wayPoints.RemoveFirst();
            return wp;
        }
    }

    /// <summary>
    /// Calls OnRemove on each waypoint before emptying the list.
    /// </summary>
    public void ClearWayPoints()
    {
        for (LinkedListNode < CarWayPoint > wayPoint = WayPoints.First; wayPoint != null; wayPoint = wayPoint.Next)
        {
            wayPoint.Value.OnRemove();
        }
        WayPoints.Clear();
    }

    /// <summary>
    /// Walks the list and counts its nodes, which gives the same number as Count.
    /// </summary>
    public int WayPointsLevel()
    {
        int ret = 0;
        LinkedListNode<CarWayPoint> wayPoint = WayPoints.First;
        while (wayPoint != null)
        {
            wayPoint = wayPoint.Next;
            ++ret;
        }
        return ret;
    }

    public void ShowWayPoints()
    {
    }

    public void HideWayPoints()
    {
    }

    public void PrintWayPoints()
    {
        string s = WayPointsToString();
        Debug.Log(s);
    }

    /// <summary>
    /// Joins each waypoint's ToString right after the car name, with no separators between them.
    /// </summary>
    public string WayPointsToString()
    {
        string ret = name + " waypoints: ";
        for (LinkedListNode<CarWayPoint> wayPoint = WayPoints.First; wayPoint != null; wayPoint = wayPoint.Next)
        {
            ret += wayPoint.Value.ToString();
        }

        return ret;
    }

    public Dictionary<Car, LinkedList<CarWayPoint>> WayPointsToCars
    {
        get
        {
            return wayPointsToCars;
        }
    }

    /// <summary>
    /// Returns null when no list exists yet for toCar.
    /// </summary>
    public LinkedList<CarWayPoint> WayPointsToCar(Car toCar)
    {
        if (wayPointsToCars.ContainsKey(toCar))
        {
            return wayPointsToCars[toCar];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Gets the list for toCar, creating and storing an empty one first if it is missing.
    /// </summary>
    public LinkedList<CarWayPoint> CreateWayPointsToCar(Car toCar)
    {
        if (!wayPointsToCars.ContainsKey(toCar))
        {
            LinkedList<CarWayPoint> ll = new LinkedList<CarWayPoint>();
            wayPointsToCars.Add(toCar, ll);
        }

        return wayPointsToCars[toCar];
    }

    /// <summary>
    /// Drops all per-car lists at once, without calling OnRemove on their waypoints.
    /// </summary>
    public void ClearWayPointsToCars()
    {
        wayPointsToCars.Clear();
    }

    public CarWayPoint AddWayPointToCarFirst(Car toCar, BoardPosition from, BoardPosition to)
    {
        return AddWayPointToCarFirst(toCar, new CarWayPoint(board, from, to));
    }

    /// <summary>
    /// toCar must already have a list, from CreateWayPointsToCar, because the dictionary indexer
    /// throws for a missing key.
    /// </summary>
    public CarWayPoint AddWayPointToCarFirst(Car toCar, CarWayPoint newWayPoint)
    {
        WayPointsToCars[toCar].AddFirst(newWayPoint);
        return newWayPoint;
    }

    /// <summary>
    /// Same take-from-front behaviour as PeekFirstWayPoint, on the list for toCar, which must
    /// already exist.
    /// </summary>
    public CarWayPoint PeekFirstWayPointToCar(Car toCar)
    {
        if (wayPointsToCars[toCar].Count == 0)
        {
            return null;
        }
        else
        {
            CarWayPoint wp = wayPointsToCars[toCar].First.Value;
            wayPointsToCars[toCar].First.Value.OnRemove();
            wayPointsToCars[toCar].RemoveFirst();
            return wp;
        }
    }

    public Dictionary<Car, LinkedList<CarWayPoint>> wayPointsToCars = new Dictionary<Car, LinkedList<CarWayPoint>>();
    public LinkedList<CarWayPoint> wayPoints = new LinkedList<CarWayPoint>();

    public LinkedList<CarWayPoint> WayPoints
    {
        get
        {
            return wayPoints;
        }
    }

    /// <summary>
    /// Moves boardPosition to the move's field for a while, with the current field as the previous
    /// one, so range, facing and arcs are checked from there. For every board field and every
    /// active weapon that can shoot, a field within range and arc is recorded. An enemy car's field
    /// is recorded with its expected damage. An empty field is recorded when nothing shootable
    /// stands before it on the line of fire.
    /// </summary>
    protected override void FindAllFieldUnderFire(MoveInfo moveInfo)
    {
        BoardPosition savedBoardPosition = boardPosition;
        BoardPosition savedLastBoardPosition = lastBoardPosition;
        bool restoreBoardPositions = false;
        if (boardPosition != moveInfo.Position)
        {
            lastBoardPosition = boardPosition;
            boardPosition = moveInfo.Position;
            restoreBoardPositions = true;
        }

        foreach (Field field in board.fields)
        {
            foreach (CarWeapon weapon in weapons)
            {
                if (!weapon.isActiveAndEnabled)
                {
                    continue;
                }

                if (!weapon.CanShoot())
                {
                    continue;
                }

                BoardPosition relativeTargetPosition = field.Id - boardPosition;

                float distToTarget = relativeTargetPosition.LengthCartesian;
                // Range and arc use IsEqualOrLess, so a field exactly at the limit counts.
                bool closeEnough = Utils.IsEqualOrLess(distToTarget, weapon.Distance);
                if (!closeEnough)
                {
                    continue;
                }

                BoardPosition speed = GetCurrentSpeed();
                BoardPosition weaponFacing = new BoardPosition();
                switch (weapon.dir)
                {
                    case CarWeapon.Dir.Front:
                        weaponFacing = speed;
                        break;
                    case CarWeapon.Dir.Rear:
                        weaponFacing.x = -speed.x;
                        weaponFacing.y = -speed.y;
                        break;
                    case CarWeapon.Dir.Left:
                        weaponFacing.x = -speed.y;
                        weaponFacing.y = +speed.x;
                        break;
                    case CarWeapon.Dir.Right:
                        weaponFacing.x = +speed.y;
                        weaponFacing.y = -speed.x;
                        break;
                }
                float angle = Vector2.Angle(relativeTargetPosition.ToVector2(), weaponFacing.ToVector2());
                bool withinArc = Utils.IsEqualOrLess(angle, weapon.Angle);
                
                if (closeEnough && withinArc)
                {
                    Car sc = board.GetEnemyCar(this.OwnerID, field);
                    if (sc)
                    {
                        Pawn firstPawn = board.FindFirstPawnOnRoad(this, field.Id, true, weapon.BulletRadius);
                        // Counts the enemy only when the first pawn on the line of fire can be
                        // shot and stands on that field, so a nearer pawn blocks the shot.
                        if (firstPawn.CanBeShoted && firstPawn.boardPosition == field.Id)
                        {
                            float dmg = sc.GetDamageFromShot(weapon);
                            moveInfo.AddFieldUnderFireInfo(sc, dmg);
                        }
                    }
                    else
                    {
                        Pawn firstPawn = board.FindFirstPawnOnRoad(this, field.Id, true, weapon.BulletRadius);
                        // An empty field counts when the line is clear, or when the first pawn can
                        // be shot and stands on it.
                        if (firstPawn == null || (firstPawn.CanBeShoted && firstPawn.boardPosition == field.Id))
                        {
                            moveInfo.AddFieldUnderFireInfo(field);
                        }
                    }
                }
            }
        }
        if (restoreBoardPositions)
        {
            // Restores both positions so scanning hypothetical moves leaves the car where it was.
            boardPosition = savedBoardPosition;
            lastBoardPosition = savedLastBoardPosition;
        }
    }

    /// <summary>
    /// Muzzle-flash and bullet objects created by WeaponFireOn, kept so the destroy methods can
    /// remove them later.
    /// </summary>
    List<GameObject> weaponFireParticles = new List<GameObject>();
    List<GameObject> bulletsParticles = new List<GameObject>();

    /// <summary>
    /// Clears earlier muzzle flashes, then spawns flash and bullet particles at muzzle points from
    /// the layout for the view's current frame, aimed at the target. It returns the bullet travel
    /// time, distance divided by the prefab's start speed. A distance of 3 at speed 6 gives 0.5,
    /// which is also used as bullet lifetime.
    /// </summary>
    public float WeaponFireOn(Car target, CarWeapon usedWeapon)
    {
        WeaponFireDestroy();

        if (usedWeapon == null)
        {
            return 0;
        }

        int cf = view.CurrentFrame;

        Vector3 toTarget = target.GetField().transform.position - GetField().transform.position;
        float angle = Utils.GetEuler(toTarget, Vector3.right);

        float dist = toTarget.magnitude;
        ParticleSystem bullet = game.mcb.BulletsParticles.GetComponent<ParticleSystem>();

        float lifetime = dist / bullet.main.startSpeedMultiplier;
        switch (carType)
        {
            case Car.CarType.Undef:
                break;
            case Car.CarType.Fighter:
            case Car.CarType.Berserk:
                CarFighterViewSetParticlesPos fpos = null;
                // A Fighter always fires from two muzzles. A Berserk gets them only as a boss, and
                // otherwise the break leaves the switch with no effects spawned.
                if (carType == Car.CarType.Fighter)
                {
                    fpos = game.mcb.figherParticlePos;
                }
                else if (carType == Car.CarType.Berserk)
                {
                    if (IsBoss)
                    {
                        fpos = game.mcb.bossParticlePos;
                    }
                    else
                    {
                        break;
                    }
                }
                fpos.Check();

                for (int l_r = 0; l_r < 2; l_r++)
                {
                    GameObject gunFire = Instantiate(game.mcb.GunFireParticles);
                    weaponFireParticles.Add(gunFire);
                    gunFire.transform.SetParent(view.transform);
                    // Muzzle points are looked up by animation frame, so flashes line up with the
                    // sprite the view is showing.
                    Transform frameObjectTransform = fpos.framesObjects[cf].transform;
                    Transform xyzTransform = frameObjectTransform.Find(l_r == 0 ? "Left" : "Right");
                    gunFire.transform.localPosition = xyzTransform.localPosition;

                    Vector3 q = gunFire.transform.eulerAngles;
                    // Rotation about x by the negative angle to the target points the particles at
                    // it.
                    q.x = -angle;
                    gunFire.transform.eulerAngles = q;

                    GameObject bullets = Instantiate(game.mcb.BulletsParticles);
                    bulletsParticles.Add(bullets);
                    bullets.transform.SetParent(view.transform);
                    bullets.transform.localPosition = xyzTransform.localPosition;

                    q = bullets.transform.eulerAngles;
                    q.x = -angle;
                    bullets.transform.eulerAngles = q;

                    ParticleSystem ps = bullets.GetComponent<ParticleSystem>();
                    ps.startLifetime = lifetime;
                }
                break;
            case Car.CarType.Heavy:
                CarHeavyViewSetParticlesPos hpos = game.mcb.heavyParticlePos;
                hpos.Check();

                // A Heavy picks its side from the weapon direction and fires from three muzzles
                // named with the side and the index 0, 1 and 2.
                string hlr = string.Empty;
                if (usedWeapon.dir == CarWeapon.Dir.Left)
                {
                    hlr = "Left";
                }
                else if (usedWeapon.dir == CarWeapon.Dir.Right)
                {
                    hlr = "Right";
                }
                else
                {
                    Debug.LogError(string.Format("WeaponFireOn: {0} {1} {2}",target,usedWeapon,usedWeapon.dir));
                }

                for (int muzzle = 0; muzzle < 3; muzzle++)
                {
                    GameObject gunFire = Instantiate(game.mcb.GunFireParticles);
                    weaponFireParticles.Add(gunFire);
                    gunFire.transform.SetParent(view.transform);
                    Transform frameObjectTransform = hpos.framesObjects[cf].transform;
                    Transform xyzTransform = frameObjectTransform.Find(hlr + muzzle);
                    gunFire.transform.localPosition = xyzTransform.localPosition;

                    Vector3 q = gunFire.transform.eulerAngles;
                    q.x = -angle;
                    gunFire.transform.eulerAngles = q;

                    GameObject bullets = Instantiate(game.mcb.BulletsParticles);
                    bulletsParticles.Add(bullets);
                    bullets.transform.SetParent(view.transform);
                    bullets.transform.localPosition = xyzTransform.localPosition;

                    q = bullets.transform.eulerAngles;
                    q.x = -angle;
                    bullets.transform.eulerAngles = q;

                    ParticleSystem ps = bullets.GetComponent<ParticleSystem>();
                    ps.startLifetime = lifetime;
                }
                break;
        }

        return lifetime;
    }

    /// <summary>
    /// Removes only muzzle flashes. Bullets are handled by WeaponBulletsOff and
    /// WeaponBulletsDestroy.
    /// </summary>
    public void WeaponFireDestroy()
    {
        if (weaponFireParticles != null)
        {
            foreach (GameObject v in weaponFireParticles)
            {
                Utils.SafeDestroy(v);
            }
            weaponFireParticles.Clear();
        }
    }

    /// <summary>
    /// Stops new bullets from being emitted while those in flight finish. WeaponBulletsDestroy
    /// removes the objects later.
    /// </summary>
    public void WeaponBulletsOff()
    {
        if (bulletsParticles != null)
        {
            foreach (GameObject v in bulletsParticles)
            {
                v.GetComponent<ParticleSystem>().emissionRate = 0;
            }
        }
    }

    public void WeaponBulletsDestroy()
    {
        if (bulletsParticles != null)
        {
            foreach (GameObject v in bulletsParticles)
            {
                Utils.SafeDestroy(v);
            }
            bulletsParticles.Clear();
        }
    }

    List<GameObject> impactsParticles = new List<GameObject>();

    /// <summary>
    /// Places an impact effect on the line from the shooter, short of this car's field by half its
    /// Radius. With a distance of 4 and Radius 1, the ratio is 1 - 0.5/4 = 0.875, which puts the
    /// impact 3.5 units from the shooter.
    /// </summary>
    public void ImpactsOn(Car shootingCar)
    {
        GameObject impacts = Instantiate(game.mcb.ImpactsParticles);
        impactsParticles.Add(impacts);
        impacts.transform.SetParent(view.transform);

        Vector3 hitVect = (this.GetField().transform.position - shootingCar.GetField().transform.position);
        float overlapRatio = 1 - Radius * 0.50F / hitVect.magnitude;
        hitVect *= overlapRatio;

        impacts.transform.position = shootingCar.transform.position + hitVect;
    }

    /// <summary>
    /// Destroys every impact effect made by ImpactsOn and empties the list.
    /// </summary>
    public void ImpactsDestroy()
    {
        if (impactsParticles != null)
        {
            foreach (GameObject v in impactsParticles)
            {
                Utils.SafeDestroy(v);
            }
            impactsParticles.Clear();
        }
    }

    /// <summary>
    /// Detaches the dust so it outlives the hidden car, stops its emission while letting it
    /// simulate, and destroys it after 2 seconds. It then hides the view and spawns an explosion
    /// that plays its sound and is removed after 5 seconds.
    /// </summary>
    public override void ExplosionOn(bool fromRam = false)
    {
        if (dirtDustParticleSystemAnchor)
        {
            dirtDustParticleSystemAnchor.transform.SetParent(null);
            if (dirtDustParticleSystem)
            {
                var main = dirtDustParticleSystem.main;
                main.simulationSpeed = 1F;
                dirtDustParticleSystem.emissionRate = 0;
            }
            Destroy(dirtDustParticleSystemAnchor, 2);
            dirtDustParticleSystemAnchor = null;
        }
        
        view.gameObject.SetActive(false);

        GameObject explo = Instantiate(game.mcb.CarExplosionParticles);
        explo.transform.position = transform.position;
        DestroyObject(explo, 5);

        AudioSource aud = explo.GetComponent<AudioSource>();
        MCMusicManager.PlayOneShot(aud, board.GetMCBase().AudioSourceExplosionCar);
    }

    /// <summary>
    /// True only when an AIWaypoints component exists, its MoveOrder is zero or more, and it holds
    /// at least one waypoint.
    /// </summary>
    public bool HaveWaypointAfterAI
    {
        get
        {
            AIWaypoints aiwp = GetComponent<AIWaypoints>();
            if (aiwp == null)
            {
                return false;
            }
            if (aiwp.MoveOrder < 0)
            {
                return false;
            }
            if (aiwp.Waypoints.Count == 0)
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Compares the board position after truncating it to integers with the given field
    /// coordinates.
    /// </summary>
    public bool IsOnField(int fieldX, int fieldY)
    {
        return (((int)boardPosition.x == fieldX) && ((int)boardPosition.y == fieldY));
    }
}
