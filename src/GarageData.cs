/*
 * Holds the garage's upgrade data for three cars with four upgrades each, and turns the points a
 * player spends on a car into unlocked upgrades and final stats. InitData builds the tables: base
 * stats in ActualCarStats, per-upgrade overrides in ActualCarUpgrades, and names, descriptions and
 * costs in CUpgr and CStat. It then reloads each car's spent total from the GameManager. A car's
 * upgrades unlock in index order as its total reaches the running sum of their costs;
 * ActiveUpgrades derives this, and ApplyUpgradeBonuses writes base stats plus active overrides
 * into ActualCarStatsAfterUpgrades, while PassDataToGameManager writes the totals back.
 */
using UnityEngine;
using UnityEngine.UI;

public class GarageData : Singleton<GarageData> {

    /// <summary>
    /// Minimum PlayerProgress for IsAnyUpgradeAvailable to consider car 1 (5) and car 2 (7); car 0
    /// is checked at any progress.
    /// </summary>
    public static int MinLeveltoUnlockBerserks = 5;
    public static int MinLevelToUnlockHeavies = 7;

    /// <summary>
    /// Fighter text values used to build the car 0 stat descriptions in InitData. Only entries 0
    /// and 4 are parsed with int.Parse, so those two must stay integer strings, while the rest,
    /// such as "4.5" and "Average", are only inserted into text.
    /// </summary>
    private string[] FighterStats = { "2", "0", "0", "0", "2", "4.5", "4.5", "Average" };
    // Hp, frontArmor, sideArmor, rearArmor, damage, weaponRange, speed, agility

    public bool ForceResetUpgrades;
    /// <summary>
    /// Unspent points: the GameManager's total minus every car's entry in TotalAllocatedUPgrPts, as
    /// set by InitData and UpdateUpgradePoints. AddUpgradePoint and RemoveUpgradePoint do not
    /// change it, so UpdateUpgradePoints has to be called after them to keep it in step.
    /// </summary>
    public int UpgradePoints;

    public int NumberOfCars;
    public int NumberOfUpgrades;
    public int NumberOfStats;

    /// <summary>
    /// One upgrade slot of a car. UpdateAllocatedUpgrPts fills AllocatedPoints with a value from 0
    /// to Cost, and UpdateOnColumnChange writes the values into the Text fields, which must be
    /// assigned from outside this class.
    /// </summary>
    public class CarUpgrade {
        public string Name;
        public string Description;
        public int Cost;
        public int AllocatedPoints;

        //ui
        public Text NameUI;
        public Text DescUI;
        public Text CostUI;
        public Text AllocatedPointsUI;
        public CarUpgrade(string ArgName, string ArgDesc, int ArgCost, int ArgAllPts) {
            Name = ArgName;
            Description = ArgDesc;
            Cost = ArgCost;
            AllocatedPoints = ArgAllPts;
        }
    }

    /// <summary>
    /// One displayed stat of a car; UpdateOnColumnChange shows BaseValue, BonusValue and their sum
    /// as the actual value.
    /// </summary>
    public class CarStat {
        public string Name;
        public string Description;
        public int BonusValue;
        public int BaseValue;

        //ui
        public Text NameUI;
        public Text DescUI;
        public Text BonusValUI;
        public Text BaseValUI;
        public Text ActualValUI;

        public CarStat(string ArgName, string ArgDesc, int ArgBonusValue, int ArgBaseValue) {
            Name = ArgName;
            Description = ArgDesc;
            BonusValue = ArgBonusValue;
            BaseValue = ArgBaseValue;
        }
    }

    /// <summary>
    /// Indexed [car, upgrade] and [car, stat]; InitData recreates both with 3 cars by 4 entries.
    /// </summary>
    public CarUpgrade[,] CUpgr;
    public CarStat[,] CStat;

    /// <summary>
    /// Pairs a value with a Relevant flag. In ActualCarUpgrades the flag marks which fields an
    /// upgrade overrides, and ApplyUpgradeBonuses copies only flagged values.
    /// </summary>
    public struct RelevantFloat {
        public bool Relevant;
        public float floatValue;
    }
    public struct RelevantInt {
        public bool Relevant;
        public int intValue;
    }
    public struct RelevantBool {
        public bool Relevant;
        public bool boolValue;
    }

    /// <summary>
    /// A full set of car stats, used for a car's base values, for its values after upgrades, and
    /// for the overrides of a single upgrade.
    /// </summary>
    public class ActualStats {

        public RelevantFloat Weapon1Range;
        public RelevantFloat Weapon1Angle;
        public RelevantInt Weapon1Damage;
        public RelevantFloat Weapon1MountAngle;
        public RelevantBool HasWeapon1;

        public RelevantFloat Weapon2Range;
        public RelevantFloat Weapon2Angle;
        public RelevantInt Weapon2Damage;
        public RelevantFloat Weapon2MountAngle;
        public RelevantBool HasWeapon2;

        public RelevantInt HitPoints;

        public RelevantInt FrontArmor;
        public RelevantInt SideArmor;
        public RelevantInt RearArmor;

        public RelevantFloat Speed;
        public RelevantInt AdjacentFields;

        public RelevantBool CanRam;

        public RelevantFloat MaxTurnAngle;

        /// <summary>
        /// DefaultRelevant sets every field's flag: true for base and result entries, false for
        /// upgrade entries, so an upgrade overrides nothing until InitData flags a field.
        /// </summary>
        public ActualStats (bool DefaultRelevant) {
            Weapon1Range.floatValue = 0;        Weapon1Range.Relevant = DefaultRelevant;
            Weapon1Angle.floatValue = 0;        Weapon1Angle.Relevant = DefaultRelevant;
            Weapon1Damage.intValue = 0;        Weapon1Damage.Relevant = DefaultRelevant;
            Weapon1MountAngle.floatValue = 0;   Weapon1MountAngle.Relevant = DefaultRelevant;
            HasWeapon1.boolValue = false;   HasWeapon1.Relevant = DefaultRelevant;

            Weapon2Range.floatValue = 0;        Weapon2Range.Relevant = DefaultRelevant;
            Weapon2Angle.floatValue = 0;        Weapon2Angle.Relevant = DefaultRelevant;
            Weapon2Damage.intValue = 0;        Weapon2Damage.Relevant = DefaultRelevant;
            Weapon2MountAngle.floatValue = 0;   Weapon2MountAngle.Relevant = DefaultRelevant;
            HasWeapon2.boolValue = false; HasWeapon2.Relevant = DefaultRelevant;

            HitPoints.intValue = 0;        HitPoints.Relevant = DefaultRelevant;

            FrontArmor.intValue = 0;        FrontArmor.Relevant = DefaultRelevant;
            SideArmor.intValue = 0;        SideArmor.Relevant = DefaultRelevant;
            RearArmor.intValue = 0;         RearArmor.Relevant = DefaultRelevant;

            Speed.floatValue = 0;            Speed.Relevant = DefaultRelevant;
            AdjacentFields.intValue = 0;        AdjacentFields.Relevant = DefaultRelevant;
            CanRam.boolValue = false; CanRam.Relevant = DefaultRelevant;

            MaxTurnAngle.floatValue = 0; MaxTurnAngle.Relevant = DefaultRelevant;
        }
    }

    /// <summary>
    /// Per-car result of ApplyUpgradeBonuses: the base stats with the overrides of all active
    /// upgrades applied.
    /// </summary>
    [HideInInspector] 
    public ActualStats[] ActualCarStatsAfterUpgrades = { new ActualStats(true), new ActualStats(true), new ActualStats(true) };
    /// <summary>
    /// Per-car base stats set in InitData; entries 0, 1 and 2 match the car rows of CUpgr.
    /// </summary>
    [HideInInspector]
    public ActualStats[] ActualCarStats = { new ActualStats(true), new ActualStats(true), new ActualStats(true) };
    
    /// <summary>
    /// Overrides indexed [car, upgrade] in the same order as CUpgr. The 3 by 4 size must match
    /// NumberOfCars and NumberOfUpgrades, because ApplyUpgradeBonuses loops over it with those
    /// counts.
    /// </summary>
    [HideInInspector]
    public ActualStats[,] ActualCarUpgrades = { { new ActualStats(false), new ActualStats(false), new ActualStats(false), new ActualStats(false) },
                                                { new ActualStats(false), new ActualStats(false), new ActualStats(false), new ActualStats(false) },
                                                { new ActualStats (false), new ActualStats(false), new ActualStats(false), new ActualStats(false) }
    };

    /// <summary>
    /// InitData must run first: it creates TotalAllocatedUPgrPts, which UpdateUpgradePoints reads.
    /// </summary>
    private void Start() {
        InitData(true);
        UpdateUpgradePoints();
    }

    /// <summary>
    /// Recomputes the unspent pool from the GameManager's total. Example: a total of 8 with
    /// allocations {3, 1, 0} gives 8 - 3 - 1 - 0 = 4.
    /// </summary>
    public void UpdateUpgradePoints() {
        // Without a GameManager the previous UpgradePoints value is kept.
        if (Singleton<GameManager>.Instance == null) return;
        UpgradePoints = Singleton<GameManager>.Instance.GetNumberOfUpgradePoints();

        for (int i = 0; i < TotalAllocatedUPgrPts.Length; i++) {
            UpgradePoints -= TotalAllocatedUPgrPts[i];
        }
    }
    /// <summary>
    /// Inverse of UpdateUpgradePoints: the unspent points plus every car's allocation, so 4 + 3 + 1
    /// + 0 = 8 for the example above.
    /// </summary>
    public int GetTotalUpgradePoints() {
        int result = UpgradePoints;

        for (int i = 0; i < TotalAllocatedUPgrPts.Length; i++) {
            result += TotalAllocatedUPgrPts[i];
        }

        return result;
    }

    /// <summary>
    /// Points spent on each car, indexed by car. A car's upgrades unlock in order as this reaches
    /// 1, 3, 6 and 10, the running sums of the costs 1 to 4. The one-point AddUpgradePoint stops at
    /// 10.
    /// </summary>
    public int[] TotalAllocatedUPgrPts; //for car[0], car[1]...

    public int AIUpgradePointsBonus = 2;

    /// <summary>
    /// Rebuilds every table from the values below, then sets the allocations and the pool. With
    /// getDataFromGameManager true, allocations are read from the GameManager's alup; with false,
    /// they stay at zero. Stats are recomputed at the end by ApplyUpgradeBonuses.
    /// </summary>
    public void InitData(bool getDataFromGameManager) {
        //all
        int TotalCars = 3;
        int TotalUpgrades = 4;
        int TotalStats = 4;

        //definition
        NumberOfCars = TotalCars;
        NumberOfUpgrades = TotalUpgrades;
        NumberOfStats = TotalStats;
        // Recreated on each call, so any earlier allocation is lost until the GameManager copy is
        // read back below.
        TotalAllocatedUPgrPts = new int[NumberOfCars];

        CUpgr = new CarUpgrade[TotalCars, TotalUpgrades];
        CStat = new CarStat[TotalCars, TotalStats];
        // Placeholder entries are created first, so the name, description and cost assignments
        // below find an object at every index.
        for (int i = 0; i < TotalCars; i++) {
            for (int j = 0; j < NumberOfUpgrades; j++) {
                CUpgr[i, j] = new CarUpgrade("Name", "Desc", 0, 0);
            }
            for (int j = 0; j < NumberOfStats; j++) {
                CStat[i, j] = new CarStat("Name", "Desc", 0, 0);
            }

            TotalAllocatedUPgrPts[i] = 0;
        }

        #region FlamerStats
            //ActualStats
            ActualCarStats[0].AdjacentFields.intValue = 1;
            // Car 0 has one forward weapon (mount angle 0) and no second weapon. Every field is
            // assigned here, and the ActualStats objects are not recreated, so a repeated InitData
            // call overwrites the earlier values in place.
            ActualCarStats[0].CanRam.boolValue = false;

            ActualCarStats[0].FrontArmor.intValue = 0;
            ActualCarStats[0].HasWeapon1.boolValue = true;
            ActualCarStats[0].HasWeapon2.boolValue = false;
            ActualCarStats[0].HitPoints.intValue = 2;
            ActualCarStats[0].RearArmor.intValue = 0;
            ActualCarStats[0].SideArmor.intValue = 0;
            ActualCarStats[0].Speed.floatValue = 4.2f;
            ActualCarStats[0].Weapon1Angle.floatValue = 45;
            ActualCarStats[0].Weapon1Damage.intValue = 2;
            ActualCarStats[0].Weapon1MountAngle.floatValue = 0;
            ActualCarStats[0].Weapon1Range.floatValue = 4.2f;
            ActualCarStats[0].Weapon2Angle.floatValue = 0;
            ActualCarStats[0].Weapon2Damage.intValue = 0;
            ActualCarStats[0].Weapon2MountAngle.floatValue = 0;
            ActualCarStats[0].Weapon2Range.floatValue = 0;

            ActualCarStats[0].MaxTurnAngle.floatValue = 90;

            //Upgrades
            //Supermaneuverability
            ActualCarUpgrades[0, 0].AdjacentFields.intValue = 2;
            ActualCarUpgrades[0, 0].AdjacentFields.Relevant = true;

            ActualCarUpgrades[0, 0].MaxTurnAngle.floatValue = 135;
            ActualCarUpgrades[0, 0].MaxTurnAngle.Relevant = true;

            //400hp engine
            ActualCarUpgrades[0, 2].Speed.floatValue = 4.5f;
            // The flag is what makes the value count: ApplyUpgradeBonuses copies 4.5 over the base
            // speed of 4.2 rather than adding to it.
            ActualCarUpgrades[0, 2].Speed.Relevant = true;

            //Optics
            ActualCarUpgrades[0, 1].Weapon1Range.floatValue = 4.5f;
            ActualCarUpgrades[0, 1].Weapon1Range.Relevant = true;

            //Incendiary ammunition
            ActualCarUpgrades[0, 3].Weapon1Damage.intValue = 3;
            ActualCarUpgrades[0, 3].Weapon1Damage.Relevant = true;

            ActualCarUpgrades[0, 3].Weapon1Angle.floatValue = 40;
            ActualCarUpgrades[0, 3].Weapon1Angle.Relevant = true;
            #endregion

            #region Berserker Stas
            // Car 1 starts with no weapon and CanRam true; its only weapon comes from the upgrade
            // at [1, 3].
            ActualCarStats[1].AdjacentFields.intValue = 1;
            ActualCarStats[1].CanRam.boolValue = true;

            ActualCarStats[1].FrontArmor.intValue = 2;
            ActualCarStats[1].HasWeapon1.boolValue = false;
            ActualCarStats[1].HasWeapon2.boolValue = false;
            ActualCarStats[1].HitPoints.intValue = 2;
            ActualCarStats[1].RearArmor.intValue = 0;
            ActualCarStats[1].SideArmor.intValue = 1;
            ActualCarStats[1].Speed.floatValue = 4.2f;
            ActualCarStats[1].Weapon1Angle.floatValue = 0;
            ActualCarStats[1].Weapon1Damage.intValue = 0;
            ActualCarStats[1].Weapon1MountAngle.floatValue = 0;
            ActualCarStats[1].Weapon1Range.floatValue = 0;
            ActualCarStats[1].Weapon2Angle.floatValue = 0;
            ActualCarStats[1].Weapon2Damage.intValue = 0;
            ActualCarStats[1].Weapon2MountAngle.floatValue = 0;
            ActualCarStats[1].Weapon2Range.floatValue = 0;

            ActualCarStats[1].MaxTurnAngle.floatValue = 90;

            //500 hp engine
            ActualCarUpgrades[1, 0].Speed.floatValue = 4.4f;
            ActualCarUpgrades[1, 0].Speed.Relevant = true;

            //Hardening features
            ActualCarUpgrades[1, 1].HitPoints.intValue = 3;
            ActualCarUpgrades[1, 1].HitPoints.Relevant = true;

            //Supermaneuverability
            ActualCarUpgrades[1, 2].AdjacentFields.intValue = 2;
            ActualCarUpgrades[1, 2].AdjacentFields.Relevant = true;

            ActualCarUpgrades[1, 2].MaxTurnAngle.floatValue = 135;
            ActualCarUpgrades[1, 2].MaxTurnAngle.Relevant = true;
            //Petrol bombs
            ActualCarUpgrades[1, 3].HasWeapon1.boolValue = true;
            // Flagging HasWeapon1 lets this upgrade switch the weapon on; ApplyUpgradeBonuses
            // copies booleans the same way as numbers.
            ActualCarUpgrades[1, 3].HasWeapon1.Relevant = true;

            ActualCarUpgrades[1, 3].Weapon1Angle.floatValue = 45;
            ActualCarUpgrades[1, 3].Weapon1Angle.Relevant = true;
            
            ActualCarUpgrades[1, 3].Weapon1Damage.intValue = 1;
            ActualCarUpgrades[1, 3].Weapon1Damage.Relevant = true;

            ActualCarUpgrades[1, 3].Weapon1MountAngle.floatValue = 180;
            ActualCarUpgrades[1, 3].Weapon1MountAngle.Relevant = true;

            ActualCarUpgrades[1, 3].Weapon1Range.floatValue = 1.5f;
            ActualCarUpgrades[1, 3].Weapon1Range.Relevant = true;
            #endregion

            #region HellFire Stats
            //ActualStats
            ActualCarStats[2].AdjacentFields.intValue = 1;
            // Car 2 has two weapons with mount angles 90 and 270. Every upgrade below that touches
            // range, angle or damage sets the fields of both weapons.
            ActualCarStats[2].CanRam.boolValue = false;

            ActualCarStats[2].FrontArmor.intValue = 0;
            ActualCarStats[2].HasWeapon1.boolValue = true;
            ActualCarStats[2].HasWeapon2.boolValue = true;
            ActualCarStats[2].HitPoints.intValue = 3;
            ActualCarStats[2].RearArmor.intValue = 0;
            ActualCarStats[2].SideArmor.intValue = 0;
            ActualCarStats[2].Speed.floatValue = 2.5f;
            ActualCarStats[2].Weapon1Angle.floatValue = 45;
            ActualCarStats[2].Weapon1Damage.intValue = 2;
            ActualCarStats[2].Weapon1MountAngle.floatValue = 90;
            ActualCarStats[2].Weapon1Range.floatValue = 2.5f;
            ActualCarStats[2].Weapon2Angle.floatValue = 45;
            ActualCarStats[2].Weapon2Damage.intValue = 2;
            ActualCarStats[2].Weapon2MountAngle.floatValue = 270;
            ActualCarStats[2].Weapon2Range.floatValue = 2.5f;

            ActualCarStats[2].MaxTurnAngle.floatValue = 90;

            //Upgrades
            //Hardening features
            ActualCarUpgrades[2, 0].HitPoints.intValue = 4;
            ActualCarUpgrades[2, 0].HitPoints.Relevant = true;

            //Incendiary ammunition
            ActualCarUpgrades[2, 1].Weapon1Damage.intValue = 3;
            ActualCarUpgrades[2, 1].Weapon1Damage.Relevant = true;
            ActualCarUpgrades[2, 1].Weapon2Damage.intValue = 3;
            ActualCarUpgrades[2, 1].Weapon2Damage.Relevant = true;

            //550hp engine
            ActualCarUpgrades[2, 2].Speed.floatValue = 3.5f;
            ActualCarUpgrades[2, 2].Speed.Relevant = true;

            //Optics
            ActualCarUpgrades[2, 3].Weapon1Range.floatValue = 3.5f;
            ActualCarUpgrades[2, 3].Weapon1Range.Relevant = true;
            ActualCarUpgrades[2, 3].Weapon1Angle.floatValue = 35;
            ActualCarUpgrades[2, 3].Weapon1Angle.Relevant = true;

            ActualCarUpgrades[2, 3].Weapon2Range.floatValue = 3.5f;
            ActualCarUpgrades[2, 3].Weapon2Range.Relevant = true;
            ActualCarUpgrades[2, 3].Weapon2Angle.floatValue = 35;
            ActualCarUpgrades[2, 3].Weapon2Angle.Relevant = true;
            #endregion

        
        //car upgrade names
        CUpgr[0, 0].Name = "Supermaneuverability";
        // Names follow the same [car, upgrade] order as ActualCarUpgrades. Reordering one table
        // without the other would show one upgrade's name over another's effect; for example [0,
        // 1] is Optics here and the Weapon1Range override there.
        CUpgr[0, 1].Name = "Optics";
        CUpgr[0, 2].Name = "400 hp engine";
        CUpgr[0, 3].Name = "Incendiary ammunition";

        CUpgr[1, 0].Name = "500 hp engine";
        CUpgr[1, 1].Name = "Hardening features";
        CUpgr[1, 2].Name = "Supermaneuverability";
        CUpgr[1, 3].Name = "Petrol bombs";

        CUpgr[2, 0].Name = "Hardening features";
        CUpgr[2, 1].Name = "Incendiary ammunition";
        CUpgr[2, 2].Name = "550 hp engine";
        CUpgr[2, 3].Name = "Optics";

        //car upgrade descriptions
        CUpgr[0, 0].Description = "Increased maneuverability and acceleration: 25 movement options, instead of the usual 9 squares.";
        CUpgr[0, 1].Description = "Increased weapon range. Shoot first, kill first, die last.";
        CUpgr[0, 2].Description = "Increased speed. Speed defines everything.";
        CUpgr[0, 3].Description = "Damage boost: +1. Because we don't see lethality as a problem.";

        CUpgr[1, 0].Description = "Increased speed. Wanna play chicken?";
        CUpgr[1, 1].Description = "Increased Hit Points: +1. Tough times don't last, tough cars do.";
        CUpgr[1, 2].Description = "Increased maneuverability and acceleration: 25 movement options, instead of the usual 9 squares";
        CUpgr[1, 3].Description = "Ram an enemy to deal an additional 1 damage all around him. Explosions are fun!";

        CUpgr[2, 0].Description = "Increased Hit Points: +1. Better to be strong than pretty.";
        CUpgr[2, 1].Description = "Damage boost: +1. Praise the stars and pass the ammunition.";
        CUpgr[2, 2].Description = "Increased speed. Speed is everything.";
        CUpgr[2, 3].Description = "Increased weapon range. Now you drive the ultimate brawler.";

        //car upgrade costs
        CUpgr[0, 0].Cost = 1;
        // Costs 1 to 4 in slot order give unlock totals of 1, 3, 6 and 10, which
        // GetNextUpgradeCost and GetLastUpgradeCost hold as fixed cases, so a cost change here
        // needs matching changes in those switches.
        CUpgr[0, 1].Cost = 2;
        CUpgr[0, 2].Cost = 3;
        CUpgr[0, 3].Cost = 4;
        CUpgr[1, 0].Cost = 1;
        CUpgr[1, 1].Cost = 2;
        CUpgr[1, 2].Cost = 3;
        CUpgr[1, 3].Cost = 4;
        CUpgr[2, 0].Cost = 1;
        CUpgr[2, 1].Cost = 2;
        CUpgr[2, 2].Cost = 3;
        CUpgr[2, 3].Cost = 4;

        //car stat names
        CStat[0,0].Name = "raw power";
        // Built from FighterStats entries 0, 4, 1, 2 and 3, giving "2 Hit Points, 2 damage, 0/0/0
        // armor." followed by the fixed sentence.
        CStat[0, 0].Description = FighterStats[0] + " Hit Points, " + FighterStats[4] 
                                + " damage, " + FighterStats[1] + "/" + FighterStats[2] + "/" + FighterStats[3] 
                                + " armor. In general Fighter is a lightweight vehicle and should use it's superior speed and maneuverability to avoid getting hit.";
        // The hit point and damage strings give 2 + 2 = 4.
        CStat[0, 0].BaseValue = int.Parse(FighterStats[0]) + int.Parse(FighterStats[4]);
        CStat[0, 0].BonusValue = 0;

        CStat[0,1].Name = "weapon range";
        CStat[0,1].Description = FighterStats[5] + ". Long range forward mounted guns are a big advantage.";
        CStat[0,1].BaseValue = 4;
        CStat[0, 1].BonusValue = 0;

        CStat[0,2].Name = "speed";
        CStat[0,2].Description = FighterStats[6] + ". Fighter is the fastest vehicle in game.";
        CStat[0,2].BaseValue = 4;
        CStat[0, 2].BonusValue = 0;

        CStat[0, 3].Name = "agility";
        CStat[0, 3].Description = FighterStats[7] + ". Upgraded fighter's turn rate and acceleration is far superior to any other car";
        CStat[0, 3].BaseValue = 4;
        CStat[0, 3].BonusValue = 0;

        // Cars 1 and 2 get only these two names; their other stat entries keep the "Name" and
        // "Desc" placeholders and zero values.
        CStat[1,1].Name = "B stat 2";
        CStat[2,3].Name = "H stat 4";

        // When this GameManager check passes, the pool starts at the GameManager's total and each
        // loaded allocation is subtracted from it.
        if (Singleton<GameManager>.CheckInstance(true)) {
            GameManager gm = Singleton<GameManager>.Instance;
            UpgradePoints = Singleton<GameManager>.Instance.GetNumberOfUpgradePoints();

            if (getDataFromGameManager) {
                for (int i = 0; i < TotalAllocatedUPgrPts.Length; i++) {
                    // Stops at the shorter of the two arrays, so cars beyond the end of the saved
                    // alup keep zero.
                    if (i >= gm.alup.Length) break;
                    TotalAllocatedUPgrPts[i] = gm.alup[i];
                    // Splits the loaded total into per-upgrade AllocatedPoints. Example: a
                    // GameManager total of 6 and alup {4, 0, 0} leave UpgradePoints at 2.
                    UpdateAllocatedUpgrPts(i);
                    UpgradePoints -= TotalAllocatedUPgrPts[i];

                }
                
            }
            else {
                // TotalAllocatedUPgrPts was recreated above, so each entry is zero here and the
                // pool stays at the full total.
                for (int i = 0; i < TotalAllocatedUPgrPts.Length; i++) {
                    UpgradePoints -= TotalAllocatedUPgrPts[i];
                }
            }

            CopyBaseStatsToActualCarAfterUpgrades();
            ApplyUpgradeBonuses();
        }
        else {
            // Without a GameManager nothing is loaded: the pool is 0, allocations stay zero, and
            // the upgraded stats equal the base stats.
            UpgradePoints = 0;
            CopyBaseStatsToActualCarAfterUpgrades();
            ApplyUpgradeBonuses();
        }
    }

    /// <summary>
    /// Saves the allocations into the GameManager's alup, which InitData(true) reads back. It does
    /// so only when this object is the registered GarageData instance and the GameManager check
    /// passes.
    /// </summary>
    public void PassDataToGameManager() {
        if (Singleton<GarageData>.instance == this && Singleton<GameManager>.CheckInstance(true)) {
            GameManager gm = Singleton<GameManager>.Instance;
            // A new array is created and filled, so later changes to TotalAllocatedUPgrPts do not
            // reach the GameManager until this is called again.
            gm.alup = new int[TotalAllocatedUPgrPts.Length];
            for (int i = 0; i < TotalAllocatedUPgrPts.Length; i++) {
                gm.alup[i] = TotalAllocatedUPgrPts[i];
            }
        }
    }

    void OnDestroy() {
    }

    /// <summary>
    /// Resets each car's upgraded stats to its base values. Only the values are copied; the
    /// Relevant flags of both arrays are left as they are.
    /// </summary>
    public void CopyBaseStatsToActualCarAfterUpgrades() {
        for (int i = 0; i < NumberOfCars; i++) {
            ActualCarStatsAfterUpgrades[i].AdjacentFields.intValue = ActualCarStats[i].AdjacentFields.intValue;
            ActualCarStatsAfterUpgrades[i].CanRam.boolValue = ActualCarStats[i].CanRam.boolValue;

            ActualCarStatsAfterUpgrades[i].FrontArmor.intValue = ActualCarStats[i].FrontArmor.intValue;
            ActualCarStatsAfterUpgrades[i].HasWeapon1.boolValue = ActualCarStats[i].HasWeapon1.boolValue;
            ActualCarStatsAfterUpgrades[i].HasWeapon2.boolValue = ActualCarStats[i].HasWeapon2.boolValue;
            ActualCarStatsAfterUpgrades[i].HitPoints.intValue = ActualCarStats[i].HitPoints.intValue;
            ActualCarStatsAfterUpgrades[i].MaxTurnAngle.floatValue = ActualCarStats[i].MaxTurnAngle.floatValue;
            ActualCarStatsAfterUpgrades[i].RearArmor.intValue = ActualCarStats[i].RearArmor.intValue;
            ActualCarStatsAfterUpgrades[i].SideArmor.intValue = ActualCarStats[i].SideArmor.intValue;
            ActualCarStatsAfterUpgrades[i].Speed.floatValue = ActualCarStats[i].Speed.floatValue;
            ActualCarStatsAfterUpgrades[i].Weapon1Angle.floatValue = ActualCarStats[i].Weapon1Angle.floatValue;
            ActualCarStatsAfterUpgrades[i].Weapon1Damage.intValue = ActualCarStats[i].Weapon1Damage.intValue;
            ActualCarStatsAfterUpgrades[i].Weapon1MountAngle.floatValue = ActualCarStats[i].Weapon1MountAngle.floatValue;
            ActualCarStatsAfterUpgrades[i].Weapon1Range.floatValue = ActualCarStats[i].Weapon1Range.floatValue;
            ActualCarStatsAfterUpgrades[i].Weapon2Angle.floatValue = ActualCarStats[i].Weapon2Angle.floatValue;
            ActualCarStatsAfterUpgrades[i].Weapon2Damage.intValue = ActualCarStats[i].Weapon2Damage.intValue;
            ActualCarStatsAfterUpgrades[i].Weapon2MountAngle.floatValue = ActualCarStats[i].Weapon2MountAngle.floatValue;
            ActualCarStatsAfterUpgrades[i].Weapon2Range.floatValue = ActualCarStats[i].Weapon2Range.floatValue;
        }
    }

    /// <summary>
    /// Recomputes every car's upgraded stats from scratch, so an upgrade that is no longer active
    /// stops applying. For each active upgrade, every flagged field replaces the current value.
    /// </summary>
    public void ApplyUpgradeBonuses() {
        CopyBaseStatsToActualCarAfterUpgrades();
        for (int i = 0; i < NumberOfCars; i++) {
            for (int j = 0; j < NumberOfUpgrades; j++) {
                // Upgrades are visited from index 0 upward, so if two active upgrades of a car
                // flag the same field, the higher index wins.
                if (ActiveUpgrades()[i, j] == true) {
                    if (ActualCarUpgrades[i, j].AdjacentFields.Relevant == true) {
                        ActualCarStatsAfterUpgrades[i].AdjacentFields.intValue = ActualCarUpgrades[i, j].AdjacentFields.intValue;
                    }
                    if (ActualCarUpgrades[i, j].CanRam.Relevant == true) {
                        ActualCarStatsAfterUpgrades[i].CanRam.boolValue = ActualCarUpgrades[i, j].CanRam.boolValue;
                    }
                    if (ActualCarUpgrades[i, j].FrontArmor.Relevant == true) {
                        ActualCarStatsAfterUpgrades[i].FrontArmor.intValue = ActualCarUpgrades[i, j].FrontArmor.intValue;
                    }
                    if (ActualCarUpgrades[i, j].HasWeapon1.Relevant == true) {
                        ActualCarStatsAfterUpgrades[i].HasWeapon1.boolValue = ActualCarUpgrades[i, j].HasWeapon1.boolValue;
                    }
                    if (ActualCarUpgrades[i, j].HasWeapon2.Relevant == true) {
                        ActualCarStatsAfterUpgrades[i].HasWeapon2.boolValue = ActualCarUpgrades[i, j].HasWeapon2.boolValue;
                    }
                    if (ActualCarUpgrades[i, j].HitPoints.Relevant == true) {
                        ActualCarStatsAfterUpgrades[i].HitPoints.intValue = ActualCarUpgrades[i, j].HitPoints.intValue;
                    }
                    if (ActualCarUpgrades[i, j].MaxTurnAngle.Relevant == true) {
                        ActualCarStatsAfterUpgrades[i].MaxTurnAngle.floatValue = ActualCarUpgrades[i, j].MaxTurnAngle.floatValue;
                    }
                    if (ActualCarUpgrades[i, j].RearArmor.Relevant == true) {
                        ActualCarStatsAfterUpgrades[i].RearArmor.intValue = ActualCarUpgrades[i, j].RearArmor.intValue;
                    }
                    if (ActualCarUpgrades[i, j].SideArmor.Relevant == true) {
                        ActualCarStatsAfterUpgrades[i].SideArmor.intValue = ActualCarUpgrades[i, j].SideArmor.intValue;
                    }
                    if (ActualCarUpgrades[i, j].Speed.Relevant == true) {
                        ActualCarStatsAfterUpgrades[i].Speed.floatValue = ActualCarUpgrades[i, j].Speed.floatValue;
                    }
                    if (ActualCarUpgrades[i, j].Weapon1Angle.Relevant == true) {
                        ActualCarStatsAfterUpgrades[i].Weapon1Angle.floatValue = ActualCarUpgrades[i, j].Weapon1Angle.floatValue;
                    }
                    if (ActualCarUpgrades[i, j].Weapon1Damage.Relevant == true) {
                        ActualCarStatsAfterUpgrades[i].Weapon1Damage.intValue = ActualCarUpgrades[i, j].Weapon1Damage.intValue;
                    }
                    if (ActualCarUpgrades[i, j].Weapon1MountAngle.Relevant == true) {
                        ActualCarStatsAfterUpgrades[i].Weapon1MountAngle.floatValue = ActualCarUpgrades[i, j].Weapon1MountAngle.floatValue;
                    }
                    if (ActualCarUpgrades[i, j].Weapon1Range.Relevant == true) {
                        ActualCarStatsAfterUpgrades[i].Weapon1Range.floatValue = ActualCarUpgrades[i, j].Weapon1Range.floatValue;
                    }
                    if (ActualCarUpgrades[i, j].Weapon2Angle.Relevant == true) {
                        ActualCarStatsAfterUpgrades[i].Weapon2Angle.floatValue = ActualCarUpgrades[i, j].Weapon2Angle.floatValue;
                    }
                    if (ActualCarUpgrades[i, j].Weapon2Damage.Relevant == true) {
                        ActualCarStatsAfterUpgrades[i].Weapon2Damage.intValue = ActualCarUpgrades[i, j].Weapon2Damage.intValue;
                    }
                    if (ActualCarUpgrades[i, j].Weapon2MountAngle.Relevant == true) {
                        ActualCarStatsAfterUpgrades[i].Weapon2MountAngle.floatValue = ActualCarUpgrades[i, j].Weapon2MountAngle.floatValue;
                    }
                    if (ActualCarUpgrades[i, j].Weapon2Range.Relevant == true) {
                        ActualCarStatsAfterUpgrades[i].Weapon2Range.floatValue = ActualCarUpgrades[i, j].Weapon2Range.floatValue;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Writes one car's upgrade and stat data into their Text fields; ColumnIndex is the car index.
    /// Every name, description and value Text of that car must be assigned before the call.
    /// </summary>
    public void UpdateOnColumnChange(int ColumnIndex) {
        //upgrades of the chsnged column are set
        for (int i = 0; i < NumberOfUpgrades; i++) {
            CUpgr[ColumnIndex, i].NameUI.text = CUpgr[ColumnIndex, i].Name;
            CUpgr[ColumnIndex, i].DescUI.text = CUpgr[ColumnIndex, i].Description;
            CUpgr[ColumnIndex, i].AllocatedPointsUI.text = CUpgr[ColumnIndex, i].AllocatedPoints.ToString();
        }

        for (int i = 0; i < NumberOfStats; i++) {
            CStat[ColumnIndex, i].NameUI.text = CStat[ColumnIndex, i].Name;
            CStat[ColumnIndex, i].DescUI.text = CStat[ColumnIndex, i].Description;
            CStat[ColumnIndex, i].BaseValUI.text = CStat[ColumnIndex, i].BaseValue.ToString();
            CStat[ColumnIndex, i].BonusValUI.text = CStat[ColumnIndex, i].BonusValue.ToString();
            // The actual value is base plus bonus; for car 0's first stat, 4 + 0 = 4.
            CStat[ColumnIndex, i].ActualValUI.text = (CStat[ColumnIndex, i].BaseValue + CStat[ColumnIndex, i].BonusValue).ToString();
        }
    }

    /// <summary>
    /// Returns, for every car, the sum of the costs of its first ArgNumberOfUpgrades upgrades, and
    /// callers take the entry for the car they need. With costs 1 to 4, passing 3 gives 1 + 2 + 3 =
    /// 6. The count must not exceed NumberOfUpgrades, or CUpgr is indexed past its end.
    /// </summary>
    public int[] TotalUpgradeCost(int CarIndex, int ArgNumberOfUpgrades) {
        int[] result = new int[NumberOfCars];
        for (int i = 0; i < result.Length; i++) {
            result[i] = 0;
        }

        for (int i = 0; i < NumberOfCars; i++) {
            for (int j = 0; j < ArgNumberOfUpgrades; j++) {
                result[i] += CUpgr[i, j].Cost;
            }
        }

        return result;
    }

    /// <summary>
    /// Upgrade j of a car is active once the car's points reach the summed cost of upgrades 0 to j.
    /// Example: 4 points give 4 &gt;= 1 and 4 &gt;= 3 true, and 4 &gt;= 6 and 4 &gt;= 10 false, so
    /// the first two are active. A fresh array is built on each call.
    /// </summary>
    public bool[,] ActiveUpgrades() {
        //which upgrades are active (costed enough points)
        bool[,] result = new bool[NumberOfCars, NumberOfUpgrades];

        for (int i = 0; i < NumberOfCars; i++) {
            for (int j = 0; j < NumberOfUpgrades; j++) {
                if (TotalAllocatedUPgrPts[i] >= TotalUpgradeCost(i, j + 1)[i]) {
                    result[i, j] = true;
                }
                else {
                    result[i, j] = false;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Counts a car's active upgrades from the first one and stops at the first that is not
    /// reached; 4 points give 2, and 10 give 4.
    /// </summary>
    public int MaxActiveUpgrade(int car) {
        int result = 0;
        int carIdx = car;
        for (int j = 0; j < NumberOfUpgrades; j++) {
            if (TotalAllocatedUPgrPts[carIdx] >= TotalUpgradeCost(carIdx, j + 1)[carIdx]) {
                result++;
            }
            else {
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Splits a car's total across its upgrades in slot order and fills each one to its cost before
    /// moving on. Example: 4 points with costs 1, 2, 3, 4 give 1, 2, 1, 0.
    /// </summary>
    public void UpdateAllocatedUpgrPts(int ColumnIndex) {
        int unallocatedPts = TotalAllocatedUPgrPts[ColumnIndex];
        //averall points are distributed throughout presented upgrades
        for (int j = 0; j < NumberOfUpgrades; j++) {
            if (unallocatedPts >= CUpgr[ColumnIndex, j].Cost) {
                CUpgr[ColumnIndex, j].AllocatedPoints = CUpgr[ColumnIndex, j].Cost;
                unallocatedPts -= CUpgr[ColumnIndex, j].Cost;
            }
            else {
                // The partly paid slot gets the remainder, and every later slot gets 0.
                CUpgr[ColumnIndex, j].AllocatedPoints = unallocatedPts;
                unallocatedPts = 0;
            }
        }
    }

    /// <summary>
    /// Adds one point to a car unless it already holds the full summed cost (10 with the current
    /// costs), then spreads the new total over the slots.
    /// </summary>
    public void AddUpgradePoint(int ColumnIndex) {
        if (TotalAllocatedUPgrPts[ColumnIndex] < TotalUpgradeCost(ColumnIndex, NumberOfUpgrades)[ColumnIndex]) {
            TotalAllocatedUPgrPts[ColumnIndex] += 1;

            UpdateAllocatedUpgrPts(ColumnIndex);
        }
    }


    /// <summary>
    /// True if some unlocked car's next upgrade costs no more than UpgradePoints. Car 1 is skipped
    /// below MinLeveltoUnlockBerserks and car 2 below MinLevelToUnlockHeavies.
    /// </summary>
    public bool IsAnyUpgradeAvailable() {
        var playerProgress = Singleton<GameManager>.Instance.PlayerProgress;
        for (int i = 0; i < 3; i++) {
            if (i==1 && playerProgress < MinLeveltoUnlockBerserks) continue;
            if (i==2 && playerProgress < GarageData.MinLevelToUnlockHeavies) continue;
            int cost = GetNextUpgradeCost(i);
            // cost > 0 excludes the -1 that GetNextUpgradeCost returns for a fully upgraded car or
            // for a total between unlock points.
            if (cost <= UpgradePoints && cost > 0) return true;
        }

        return false;
    }

    /// <summary>
    /// Same as the one-point version, but the limit is compared with the total before
    /// numberOfPoints is added.
    /// </summary>
    public void AddUpgradePoint(int ColumnIndex, int numberOfPoints) {
        if (TotalAllocatedUPgrPts[ColumnIndex] < TotalUpgradeCost(ColumnIndex, NumberOfUpgrades)[ColumnIndex]) {
            TotalAllocatedUPgrPts[ColumnIndex] += numberOfPoints;

            UpdateAllocatedUpgrPts(ColumnIndex);
        }
    }

    /// <summary>
    /// Removes one point when the car has any, so the total does not go below zero, then spreads
    /// the rest over the slots.
    /// </summary>
    public void RemoveUpgradePoint(int ColumnIndex) {
        if (TotalAllocatedUPgrPts[ColumnIndex] > 0) {
            TotalAllocatedUPgrPts[ColumnIndex] -= 1;

            UpdateAllocatedUpgrPts(ColumnIndex);
        }
    }

    /// <summary>
    /// Same as the one-point version; the above-zero check is made before numberOfPoints is
    /// subtracted.
    /// </summary>
    public void RemoveUpgradePoint(int ColumnIndex, int numberOfPoints) {
        if (TotalAllocatedUPgrPts[ColumnIndex] > 0) {
            TotalAllocatedUPgrPts[ColumnIndex] -= numberOfPoints;

            UpdateAllocatedUpgrPts(ColumnIndex);
        }
    }

    /// <summary>
    /// Cost of the next upgrade to unlock, read from the car's total only when it sits exactly on
    /// an unlock point: 0 gives 1, 1 gives 2, 3 gives 3 and 6 gives 4. At 10, and at totals between
    /// unlock points such as 2, it returns -1.
    /// </summary>
    public int GetNextUpgradeCost(int ColumnIndex) {
        switch (TotalAllocatedUPgrPts[ColumnIndex]) {
            case 0: return 1;
            case 1: return 2;
            case 3: return 3;
            case 6: return 4;
            case 10: return -1;
            default: return -1;
        }
    }

    /// <summary>
    /// Cost of the most recently unlocked upgrade when the total sits on an unlock point: 1 gives
    /// 1, 3 gives 2, 6 gives 3 and 10 gives 4. At 0, where nothing is unlocked, and between unlock
    /// points, it returns -1.
    /// </summary>
    public int GetLastUpgradeCost(int ColumnIndex) {
        switch (TotalAllocatedUPgrPts[ColumnIndex]) {
            case 0: return -1;
            case 1: return 1;
            case 3: return 2;
            case 6: return 3;
            case 10: return 4;
            default: return -1;
        }
    }
}
