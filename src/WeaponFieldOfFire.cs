/*
 * Draws a weapon's field-of-fire sector through a shader material. FindWFOF caches the
 * MeshRenderer and the CarWeapon found on the grandparent transform. Every Update copies the
 * weapon's Distance, Angle and DirAngle onto the transform and the shader, and ShowFoF and HideFoF
 * toggle the renderer and set its colour.
 */
using UnityEngine;

[Unity.IL2CPP.CompilerServices.Il2CppSetOption(Unity.IL2CPP.CompilerServices.Option.NullChecks, false)]
[Unity.IL2CPP.CompilerServices.Il2CppSetOption(Unity.IL2CPP.CompilerServices.Option.ArrayBoundsChecks, false)]
[Unity.IL2CPP.CompilerServices.Il2CppSetOption(Unity.IL2CPP.CompilerServices.Option.DivideByZeroChecks, false)]
public class WeaponFieldOfFire : MonoBehaviour
{
    MeshRenderer mr;
    CarWeapon weapon;

    MadCarnageBase mcb;

    [ShowOnly]
    public float Range = 1.41f;
    [ShowOnly]
    public float Angle = 45;

    /// <summary>
    /// Stored so that the per-frame update keeps the colour given to ShowFoF; until ShowFoF is
    /// called it stays black.
    /// </summary>
    Color color = Color.black;

    void Start()
    {
        // Must run before mr is used below, because mr is only assigned inside it.
        this.FindWFOF();
        mcb = MadCarnageBase.GetInstance();

        mr.sortingLayerName = "Car";
        mr.sortingOrder = -2;
    }

    void Update()
    {
        UpdateGfxParams();
    }

    public void UpdateGfxParams()
    {
        float inRad = 0, diameter = 0;
        if (weapon)
        {
            Range = weapon.Distance;
            Angle = weapon.Angle;
            this.transform.localEulerAngles = new Vector3(0, 0, weapon.DirAngle);
        }

        // The scale is the full diameter, so Range 1.41 gives a uniform scale of 2.82.
        diameter = Range * 2;
        this.transform.localScale = new Vector3(diameter, diameter, diameter);

        inRad = (Mathf.PI / 180f) * Angle;
        mr.material.SetFloat("_Angle", inRad);
        // _r and _r2 are 2x2 rotation matrices for +Angle and -Angle, packed row by row. An Angle
        // of 45 gives 0.785 rad and _r = (0.707, -0.707, 0.707, 0.707).
        mr.material.SetVector("_r", new Vector4(Mathf.Cos(inRad), -Mathf.Sin(inRad),
                                                Mathf.Sin(inRad), Mathf.Cos(inRad)));
        mr.material.SetVector("_r2", new Vector4(Mathf.Cos(-inRad), -Mathf.Sin(-inRad),
                                                Mathf.Sin(-inRad), Mathf.Cos(-inRad)));

        mr.material.SetColor("_Color", color);
        mr.material.SetFloat("_BorderWidth", 0);
    }

    public void SetFoFVisibility(bool visibility, Color fofColor)
    {
        if (visibility)
            this.ShowFoF(fofColor);
        else
            this.HideFoF();
    }

    public void ShowFoF(Color fofColor)
    {
        this.FindWFOF();
        color = fofColor;
        mr.material.SetColor("_Color", color);
        mr.enabled = true;
    }

    public void HideFoF()
    {
        FindWFOF();
        mr.enabled = false;
    }

    void FindWFOF()
    {
        if (!mr)
            mr = GetComponent<MeshRenderer>();

        if (!weapon)
        {
            // Only the grandparent is checked for a CarWeapon. Without one, weapon stays null and
            // UpdateGfxParams keeps the inspector Range and Angle.
            Transform trans = this.transform.parent.parent;
            if (trans)
            {
                weapon = trans.GetComponent<CarWeapon>();
            }
            else
            {
                Debug.LogError("WeaponFieldOfFire nie ma CarWeapon w parentach...");
            }
        }

    }

}
