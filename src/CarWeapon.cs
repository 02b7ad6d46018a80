/*
 * Holds one weapon's firing stats and its per-turn shot count. Start clears the counter and
 * locates the owning Car among the parents and the WeaponFieldOfFire among the children. CanShoot
 * compares the counter with ShotsOnTurn, or asks the ghost master when the owner is a ghost, and
 * NextTurnBegins resets the counter. SetDirAngle derives the weapon's facing from the car's facing
 * and the mount side.
 */
using UnityEngine;

[ExecuteInEditMode]
[Unity.IL2CPP.CompilerServices.Il2CppSetOption(Unity.IL2CPP.CompilerServices.Option.NullChecks, false)]
[Unity.IL2CPP.CompilerServices.Il2CppSetOption(Unity.IL2CPP.CompilerServices.Option.ArrayBoundsChecks, false)]
[Unity.IL2CPP.CompilerServices.Il2CppSetOption(Unity.IL2CPP.CompilerServices.Option.DivideByZeroChecks, false)]
public class CarWeapon : MonoBehaviour
{
    [ShowOnly]
    public float DirAngle = 123;
    [ShowOnly]
    public float Distance = 2;
    [ShowOnly]
    public float Angle = 45;
    [ShowOnly]
    public float Damage = 1;
    [Range(0, 10)]
    public int BaseShotsOnTurn = 2;
    [ShowOnly]
    public int ShotsOnTurn = 2;

    public UpgradeWeapon[] Upgrades;
    public byte Id;
    public Dir dir;
    public float BulletRadius;

    /// <summary>
    /// Shots taken in the current turn; Start and NextTurnBegins set it back to 0.
    /// </summary>
    [ShowOnly]
    public int CurrentShotsOnTurn;

    [HideInInspector]
    public Car owner;
    [HideInInspector]
    public WeaponFieldOfFire fof;

    void Start()
    {
        CurrentShotsOnTurn = 0;
        FindOwner();
        FindFieldOfFire();
    }

    /// <summary>
    /// Keeps an already assigned field of fire. Otherwise it searches only the children, and logs
    /// an error if none is found.
    /// </summary>
    void FindFieldOfFire()
    {
        if (!fof)
        {
            fof = GetComponentInChildren<WeaponFieldOfFire>();
            if (!fof)
            {
                Debug.LogError(string.Format("CarWeapon {0} nie ma FieldOfFire", name));
            }


        }
    }

    void FindOwner()
    {
        if (!owner)
        {
            owner = GetComponentInParent<Car>();
        }
    }

    /// <summary>
    /// Retries the parent lookup before returning and logs if that still fails, so the result may
    /// be null.
    /// </summary>
    public Car GetCar()
    {
        if (!owner)
        {
            FindOwner();
            if (!owner)
            {
                Debug.LogError(string.Format("CarWeapon {0} nie ma Car", name));
            }
        }
        return owner;
    }

    //new turn begins
    public void NextTurnBegins()
    {
        CurrentShotsOnTurn = 0;
    }

    public bool CanShoot()
    {
        FindOwner();
        // A ghost's shot budget for this weapon is decided by its ghostMaster, not by its own
        // counter.
        if (owner.isGhost)
        {
            return owner.ghostMaster.CanShoot(this);
        }

        return CurrentShotsOnTurn < ShotsOnTurn;
    }

    /// <summary>
    /// Offsets the car heading by the mount side without wrapping into 0–360. For a car at 30, Left
    /// gives 120, Right gives -60 and Rear gives -150.
    /// </summary>
    public void SetDirAngle(float carDirAngle)
    {
        switch (this.dir)
        {
            case CarWeapon.Dir.Front:
                this.DirAngle = carDirAngle;
                break;
            case CarWeapon.Dir.Left:
                this.DirAngle = carDirAngle + 90;
                break;
            case CarWeapon.Dir.Right:
                this.DirAngle = carDirAngle - 90;
                break;
            case CarWeapon.Dir.Rear:
                this.DirAngle = carDirAngle - 180;
                break;
            default:
                break;
        }
    }


    public enum Dir
    {
        Front,
        Rear,
        Left,
        Right
    }
}
