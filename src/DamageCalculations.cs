/*
 * Runs one battle between a red and a blue army and records, round by round, the text shown for
 * each side. LoadData gathers the army lists, unit and terrain stats, phase tables, damage splits
 * and commander odds from the linked components, sums each side's starting morale, then calls
 * DoBattle, the formatter's ShowResults and Conclude in that order. DoBattle plays skirmish
 * rounds, then melee rounds while both sides keep morale, then retreat/pursuit rounds when one
 * side has broken. Each round sums one side's scaled attack, spreads it over the enemy's units
 * through DealDamage, rolls commander losses and lowers morale by casualties. All battle state
 * lives in fields shared by these methods, so LoadData must run first.
 */
using System.Collections.Generic;
using UnityEngine;

public class DamageCalculations : MonoBehaviour
{
    public List<string> redOutput = new List<string>();
    public List<string> blueOutput = new List<string>();
    /// <summary>
    /// Multiplies the first entry of the enemy's commander array when the side holding the unit at
    /// statList index 17 has 300 or more of it. With the default 4, a 3% wound chance becomes 12%.
    /// </summary>
    public float bowmenModifier = 4;
    public OutputFormatter of;
    public List<UnitStats> RedUnits = new List<UnitStats>();
    public List<int> quantitiesRed = new List<int>();
    public List<UnitStats> BlueUnits = new List<UnitStats>();
    public List<int> quantitiesBlue = new List<int>();
    public DownloadScript ds;
    public AddUnitInput auiRed;
    public AddUnitInput auiBlue;
    public TTStatManager ttsm;
    public DamageInput di;
    private int rcommand;
    private int bcommand;
    private TerrainStats ts;
    /// <summary>
    /// Per-phase tables for red and blue. Row 0 is skirmish, 1 melee and 2 retreat/pursuit. Column
    /// 0 holds the round count for that phase, and columns 1 to 10 hold attack/defense percentages
    /// in pairs per unit type.
    /// </summary>
    private float[,] phaseStats;
    private float[,] bphaseStats;
    private float[] rCommander;
    private float[] bCommander;
    private float[] rCommander1;
    private float[] bCommander1;
    /// <summary>
    /// Percent of the enemy's total attack that lands on each unit, indexed [phase, unit position]
    /// in the same order as RedUnits or BlueUnits.
    /// </summary>
    private float[,] RDamages;
    private float[,] BDamages;
    public float rMorale;
    public float bMorale;
    /// <summary>
    /// True while that side's commander is still in play. While true, the side gets the command
    /// bonus and is rolled for wound, kill or capture each round.
    /// </summary>
    private bool rc = true;
    private bool bc = true;
    /// <summary>
    /// Fractions by which morale is scaled on a commander wound, kill or capture, as 1 +
    /// MPenalty[k]. For example, a sheet value of -250 becomes -0.25 and leaves 75% of morale.
    /// </summary>
    public float[] MPenalty = new float[3];
    /// <summary>
    /// Chances of a commander wound, kill or capture used in skirmish and melee. dcProbabilities
    /// holds the same for retreat/pursuit, where the roll does not touch morale.
    /// </summary>
    private float[] cProbabilities;
    private float[] dcProbabilities;
    private int redCasualties;
    private int blueCasualties;
    public int[] StartingQuantitiesRed;
    public int[] StartingQuantitiesBlue;
    /// <summary>
    /// Outcome handed to Conclude: 1 is a red win, 2 a blue win and 0 a draw.
    /// </summary>
    public int result;
    /// <summary>
    /// With EnableRandom on, each side's total attack per round is scaled by a random factor in [1
    /// - DamageRange, 1 + DamageRange]. With 0.25 that is 0.75 to 1.25.
    /// </summary>
    public float DamageRange = 0.25f; //Percent
    public bool EnableRandom = true;
    /// <summary>
    /// Morale each side loses per casualty in skirmish and melee. For example, 50 casualties cost
    /// 1500 morale.
    /// </summary>
    public float moralePenalty = 30;

    /// <summary>
    /// Resets all per-battle state, reloads it from the linked components and runs the whole
    /// battle. DoBattle, ShowResults and Conclude read the fields set here, so the steps must stay
    /// in this order.
    /// </summary>
    public void LoadData()
    {
        // The divide below works on a copy, so ds.MoralePenalty keeps the sheet's values for the
        // next battle.
        MPenalty = (float[])ds.MoralePenalty.Clone();
        for (int i = 0; i < MPenalty.Length; i++) //Converting from base 1000 to weird percent
        {
            MPenalty[i] = MPenalty[i] / 1000;
        }
        // Copied with ToArray before the battle starts, for Conclude. quantitiesRed gets its own
        // copy of auiRed.quantities below, which DealDamage changes in place.
        StartingQuantitiesRed = auiRed.quantities.ToArray();
        StartingQuantitiesBlue = auiBlue.quantities.ToArray();
        quantitiesBlue.Clear();
        quantitiesRed.Clear();
        redOutput.Clear();
        blueOutput.Clear();
        rcommand = 0;
        bcommand = 0;
        rMorale = 0;
        RedUnits.Clear();
        bMorale = 0;
        BlueUnits.Clear();
        // RedUnits[i] must pair with quantitiesRed[i]. That only holds when each type name matches
        // exactly one stats entry: a name with no match adds nothing, and a name with two matches
        // adds two.
        List<UnitStats> units = ds.statList;
        quantitiesRed = new List<int>(auiRed.quantities);
        foreach (string s in auiRed.types)
        {
            foreach (UnitStats u in units)
            {
                if (u.UnitName == s)
                {
                    RedUnits.Add(u);
                }
            }
        }
        rcommand = auiRed.CommandStat;
        quantitiesBlue = new List<int>(auiBlue.quantities);
        foreach (string s in auiBlue.types)
        {
            foreach (UnitStats u in units)
            {
                if (u.UnitName == s)
                {
                    BlueUnits.Add(u);
                }
            }
        }
        // The last terrain with a matching name wins. If none matches, ts keeps whatever it held
        // before.
        foreach (TerrainStats t in ds.terrainList)
        {
            if (t.TerrainName == ttsm.terrain)
            {
                ts = t;
            }
        }
        bcommand = auiBlue.CommandStat;
        phaseStats = ttsm.UStats;
        bphaseStats = ttsm.UStats1;
        // Each pair points at the same array from di. DoBattle clones rCommander1 and bCommander1
        // before applying the index 17 multiplier, so the boost never builds up across rounds and
        // never changes di's arrays.
        rCommander = di.RCommander;
        bCommander = di.BCommander;
        rCommander1 = di.RCommander;
        bCommander1 = di.BCommander;
        RDamages = di.rDamages;
        BDamages = di.bDamages;
        rMorale = 0;
        bMorale = 0;
        // Starting morale is the sum of each unit's Morale times its count, scaled by the side's
        // multiplier. For example, 200 units of Morale 10 with multiplier 1.5 give 3000.
        for (int i = 0; i < RedUnits.Count; i++)
        {
            rMorale += RedUnits[i].Morale * quantitiesRed[i];
        }
        rMorale = rMorale * auiRed.moraleMultiplier;
        for (int i = 0; i < BlueUnits.Count; i++)
        {
            bMorale += BlueUnits[i].Morale * quantitiesBlue[i];
        }
        bMorale = bMorale * auiBlue.moraleMultiplier;
        cProbabilities = ds.CommanderChances;
        dcProbabilities = ds.DefeatedCommanderChances;
        // DoBattle fills redOutput, blueOutput and result, which ShowResults and Conclude then
        // read.
        DoBattle();
        of.ShowResults();
        Conclude();
    }

    /// <summary>
    /// Returns Attack * (1 + modifier). The modifier is the phase-table percent for the unit type
    /// divided by 100, plus the terrain bonus, plus the command bonus while that side's commander
    /// is active. For example, a table value of 20, a terrain bonus of 0.1 and a command stat of 10
    /// give 0.2 + 0.1 + 1 = 1.3, so Attack 10 becomes 23. A type not listed gets only the command
    /// bonus.
    /// </summary>
    public float ApplyAttackStats(int phase, UnitStats unis, bool red, bool first)
    {
        string unitType = unis.UnitType;
        float modifier = 0;
        if (red)
        {
            if (unitType == "Spearmen")
            {
                modifier = phaseStats[phase, 1] / 100 + ts.smAttack;
            }
            else if (unitType == "Assault Troops")
            {
                // Unbreakable assault troops use the melee row (1) instead of the retreat row
                // during retreat/pursuit.
                if (phase == 2 && unis.Unbreakable)
                {
                    modifier = phaseStats[1, 3] / 100 + ts.atAttack;
                }
                else
                {
                    modifier = phaseStats[phase, 3] / 100 + ts.atAttack;
                }
            }
            else if (unitType == "Light Infantry")
            {
                modifier = phaseStats[phase, 5] / 100 + ts.liAttack;
            }
            else if (unitType == "Bowmen")
            {
                if (!unis.DualPurpose)
                {
                    modifier = phaseStats[phase, 7] / 100 + ts.bmAttack;
                }
                else
                {
                    // Dual-purpose bowmen take the larger of the bowmen and light infantry terrain
                    // attack bonuses.
                    modifier = phaseStats[phase, 7] / 100;
                    if (ts.bmAttack > ts.liAttack)
                    {
                        modifier += ts.bmAttack;
                    }
                    else
                    {
                        modifier += ts.liAttack;
                    }
                }
            }
            else if (unitType == "Cavalry")
            {
                modifier = phaseStats[phase, 9] / 100 + ts.cvAttack;
            }
        }
        else
        {
            if (unitType == "Spearmen")
            {
                modifier = bphaseStats[phase, 1] / 100 + ts.smAttack;
            }
            else if (unitType == "Assault Troops")
            {
                if (phase == 2 && unis.Unbreakable)
                {
                    modifier = bphaseStats[1, 3] / 100 + ts.atAttack;
                }
                else
                {
                    modifier = bphaseStats[phase, 3] / 100 + ts.atAttack;
                }
            }
            else if (unitType == "Light Infantry")
            {
                modifier = bphaseStats[phase, 5] / 100 + ts.liAttack;
            }
            else if (unitType == "Bowmen")
            {
                if (!unis.DualPurpose)
                {
                    modifier = bphaseStats[phase, 7] / 100 + ts.bmAttack;
                }
                else
                {
                    modifier = bphaseStats[phase, 7] / 100;
                    if (ts.bmAttack > ts.liAttack)
                    {
                        modifier += ts.bmAttack;
                    }
                    else
                    {
                        modifier += ts.liAttack;
                    }
                }
            }
            else if (unitType == "Cavalry")
            {
                modifier = bphaseStats[phase, 9] / 100 + ts.cvAttack;
            }
        }
        // The command bonus drops out once rc or bc is cleared by a commander wound, kill or
        // capture.
        if (red)
        {
            if (rc)
            {
                modifier += rcommand / 10;
            }
        }
        else
        {
            if (bc)
            {
                modifier += bcommand / 10;
            }
        }
        // DoBattle passes first as true only on the first melee round. A unit with FerociousCharge
        // then hits with double its base attack before the modifier is applied.
        if (first && unis.FerociousCharge)
        {
            Debug.Log("CHAAAAAAAAAAAAAAAAAAARGE");
            return unis.Attack * 2 * (1 + modifier);
        }
        return unis.Attack * (1 + modifier);
    }

    /// <summary>
    /// Mirrors ApplyAttackStats, using the even table columns and terrain defense bonuses, and
    /// returns Defense * (1 + modifier). There is no charge doubling here.
    /// </summary>
    public float ApplyDefenseStats(int phase, UnitStats unis, bool red)
    {
        string unitType = unis.UnitType;
        float modifier = 0;

        if (red)
        {
            if (unitType == "Spearmen")
            {
                modifier = phaseStats[phase, 2] / 100 + ts.smDefense;
            }
            else if (unitType == "Assault Troops")
            {
                if (phase == 2 && unis.Unbreakable)
                {
                    modifier = phaseStats[1, 4] / 100 + ts.atDefense;
                }
                else
                {
                    modifier = phaseStats[phase, 4] / 100 + ts.atDefense;
                }
            }
            else if (unitType == "Light Infantry")
            {
                modifier = phaseStats[phase, 6] / 100 + ts.liDefense;
            }
            else if (unitType == "Bowmen")
            {
                if (!unis.DualPurpose)
                {
                    modifier = phaseStats[phase, 8] / 100 + ts.bmDefense;
                }
                else
                {
                    modifier = phaseStats[phase, 8] / 100;
                    if (ts.bmDefense > ts.liDefense)
                    {
                        modifier += ts.bmDefense;
                    }
                    else
                    {
                        modifier += ts.liDefense;
                    }
                }
            }
            else if (unitType == "Cavalry")
            {
                modifier = phaseStats[phase, 10] / 100 + ts.cvDefense;
            }
        }
        else
        {
            if (unitType == "Spearmen")
            {
                modifier = bphaseStats[phase, 2] / 100 + ts.smDefense;
            }
            else if (unitType == "Assault Troops")
            {
                if (phase == 2 && unis.Unbreakable)
                {
                    modifier = bphaseStats[1, 4] / 100 + ts.atDefense;
                }
                else
                {
                    modifier = bphaseStats[phase, 4] / 100 + ts.atDefense;
                }
            }
            else if (unitType == "Light Infantry")
            {
                modifier = bphaseStats[phase, 6] / 100 + ts.liDefense;
            }
            else if (unitType == "Bowmen")
            {
                if (!unis.DualPurpose)
                {
                    modifier = bphaseStats[phase, 8] / 100 + ts.bmDefense;
                }
                else
                {
                    modifier = bphaseStats[phase, 8] / 100;
                    if (ts.bmDefense > ts.liDefense)
                    {
                        modifier += ts.bmDefense;
                    }
                    else
                    {
                        modifier += ts.liDefense;
                    }
                }
            }
            else if (unitType == "Cavalry")
            {
                modifier = bphaseStats[phase, 10] / 100 + ts.cvDefense;
            }
        }
        if (red)
        {
            if (rc)
            {
                modifier += rcommand / 10;
            }
        }
        else
        {
            if (bc)
            {
                modifier += bcommand / 10;
            }
        }
        return unis.Defense * (1 + modifier);
    }

    /// <summary>
    /// Removes the units that a share of damage kills at position pos of one side, during the given
    /// phase. Damage beyond what that unit can absorb is passed on to the next position by
    /// recursion. Leftover damage past the last position is dropped.
    /// </summary>
    public void DealDamage(bool red, float damage, int pos, int phase)
    {
        int quantityDied = 0;
        if (red)
        {
            if (pos < quantitiesRed.Count)
            {
                // Deaths are the unit's percentage share of the incoming damage divided by its
                // defense, rounded. For example, 1000 damage with a 50% share and defense 5 kills
                // 100.
                quantityDied = (int)Mathf.Round(damage * (RDamages[phase, pos] / 100) / (ApplyDefenseStats(phase, RedUnits[pos], true))); //Corrected for being in their own phases, calculated for specific phase
                quantitiesRed[pos] -= quantityDied;
                redCasualties += quantityDied;
                // On overshoot, the excess is taken back out of the casualty count. It is then
                // turned back into damage using this unit's defense and share, and passed to pos +
                // 1. For example, if 60 remain and 100 die, the count becomes 60 and 40 * 5 * 100
                // / 50 = 400 damage moves on. The next unit applies its own share and defense to
                // that 400.
                if (quantitiesRed[pos] < 0)
                {
                    redCasualties -= Mathf.Abs(quantitiesRed[pos]);
                    // Abs(quantitiesRed[pos]) is read before the count is reset to zero on the
                    // next line, so the excess is measured first.
                    DealDamage(true, Mathf.Abs(quantitiesRed[pos]) * ApplyDefenseStats(phase, RedUnits[pos], true) * 100 / RDamages[phase, pos], pos + 1, phase);
                    quantitiesRed[pos] = 0;
                }
            }
        }
        else
        {
            // Same steps for blue, using BDamages and blue defense.
            if (pos < quantitiesBlue.Count)
            {
                quantityDied = (int)Mathf.Round(damage * (BDamages[phase, pos] / 100) / (ApplyDefenseStats(phase, BlueUnits[pos], false))); //Corrected for being in their own phases, calculated for specific phase
                quantitiesBlue[pos] -= quantityDied;
                blueCasualties += quantityDied;
                if (quantitiesBlue[pos] < 0)
                {
                    blueCasualties -= Mathf.Abs(quantitiesBlue[pos]);
                    DealDamage(false, Mathf.Abs(quantitiesBlue[pos]) * ApplyDefenseStats(phase, BlueUnits[pos], false) * 100 / BDamages[phase, pos], pos + 1, phase);
                    quantitiesBlue[pos] = 0;
                }
            }
        }
    }

    /// <summary>
    /// Plays the whole battle and appends one entry to redOutput and one to blueOutput per round,
    /// so index n in one list lines up with index n in the other. Morale decides the phases:
    /// skirmish always runs, melee runs only if both sides still have morale, and retreat/pursuit
    /// runs only for a one-sided break. The final entry of each list holds the result text.
    /// </summary>
    public void DoBattle()
    {
        string output = "";
        string blueOut = "";
        rc = true;
        bc = true;
        for (int i = 0; i < RedUnits.Count; i++)
        {
            output += quantitiesRed[i].ToString() + " " + RedUnits[i].DiscordEmoji + "\n";
        }
        for (int i = 0; i < BlueUnits.Count; i++)
        {
            blueOut += quantitiesBlue[i].ToString() + " " + BlueUnits[i].DiscordEmoji + "\n";
        }
        // This prebattle entry shows the starting counts and morale before any damage.
        redOutput.Add("Phase: Prebattle   \n" + output + "Morale: " + rMorale.ToString());
        blueOutput.Add("\n" + blueOut + "Morale: " + bMorale.ToString());
        // The skirmish round count comes from red's table only (phaseStats[0, 0]), and the same
        // holds for the melee and retreat loops below.
        for (int j = 0; j < phaseStats[0, 0]; j++)
        {
            string redOut = "";
            blueOut = "";
            float redTotalAttack = 0;
            float blueTotalAttack = 0;
            redCasualties = 0;
            blueCasualties = 0;
            for (int i = 0; i < RedUnits.Count; i++)
            {
                redTotalAttack += ApplyAttackStats(0, RedUnits[i], true, false) * quantitiesRed[i];
            }
            for (int i = 0; i < BlueUnits.Count; i++)
            {
                blueTotalAttack += ApplyAttackStats(0, BlueUnits[i], false, false) * quantitiesBlue[i];
            }
            // Both totals are taken before any damage is dealt, so within a round both sides
            // strike with their strength from the start of the round.
            if (EnableRandom)
            {
                redTotalAttack *= Random.Range(-DamageRange, DamageRange) + 1;
                blueTotalAttack *= Random.Range(-DamageRange, DamageRange) + 1;
            }
            // Every red unit receives its own share of blue's full total. The shares in RDamages
            // decide how the total is split.
            for (int i = 0; i < RedUnits.Count; i++)
            {
                int current = quantitiesRed[i];
                DealDamage(true, blueTotalAttack, i, 0);
                redOut += quantitiesRed[i].ToString() + " " + RedUnits[i].DiscordEmoji + '\n' + "Casualties: "+ (current-quantitiesRed[i]).ToString() +"\n";
            }
            for (int i = 0; i < BlueUnits.Count; i++)
            {
                int current = quantitiesBlue[i];
                DealDamage(false, redTotalAttack, i, 0);
                blueOut += quantitiesBlue[i].ToString() + " " + BlueUnits[i].DiscordEmoji + '\n' + "Casualties: " + (current - quantitiesBlue[i]).ToString() + "\n";
            }
            // Rolls for red's commander, using blue's commander array as the multiplier. The array
            // is cloned fresh each round before the index 17 boost is applied.
            if (rc)
            {
                bCommander = (float[])bCommander1.Clone();
                if (BlueUnits.Contains(ds.statList[17]))
                {
                    if (quantitiesBlue[BlueUnits.IndexOf(ds.statList[17])] >= 300)
                    {
                        bCommander[0] *= bowmenModifier;
                    }
                }
                // When red has the unit at statList index 15 with 300 or more of it, only a wound
                // can happen. With fewer than 300, or without that unit, wound, kill and capture
                // are checked in turn.
                if (RedUnits.Contains(ds.statList[15]))
                {
                    if (quantitiesRed[RedUnits.IndexOf(ds.statList[15])] < 300)
                    {
                        // Each check draws a new number from 0 to 100, and a later outcome is
                        // tried only if the earlier one missed. For example, cProbabilities[0] = 3
                        // and a multiplier of 1 give a 3% wound chance.
                        if (Random.Range(0f, 100) < cProbabilities[0] * bCommander[0])
                        {
                            redOut += "Commander Wounded\n";
                            rc = false;
                            rMorale = rMorale * (1 + MPenalty[0]);
                        }
                        else if (Random.Range(0f, 100) < cProbabilities[1] * bCommander[1])
                        {
                            redOut += "Commander Killed\n";
                            rc = false;
                            rMorale = rMorale * (1 + MPenalty[1]);
                        }
                        else if (Random.Range(0f, 100) < cProbabilities[2] * bCommander[2])
                        {
                            redOut += "Commander Captured\n";
                            rc = false;
                            rMorale = rMorale * (1 + MPenalty[2]);
                        }
                    }
                    else
                    {
                        if (Random.Range(0f, 100) < cProbabilities[0] * bCommander[0])
                        {
                            redOut += "Commander Wounded\n";
                            rc = false;
                            rMorale = rMorale * (1 + MPenalty[0]);
                        }
                    }
                }
                else
                {
                    if (Random.Range(0f, 100) < cProbabilities[0] * bCommander[0])
                    {
                        redOut += "Commander Wounded\n";
                        rc = false;
                        rMorale = rMorale * (1 + MPenalty[0]);
                    }
                    else if (Random.Range(0f, 100) < cProbabilities[1] * bCommander[1])
                    {
                        redOut += "Commander Killed\n";
                        rc = false;
                        rMorale = rMorale * (1 + MPenalty[1]);
                    }
                    else if (Random.Range(0f, 100) < cProbabilities[2] * bCommander[2])
                    {
                        redOut += "Commander Captured\n";
                        rc = false;
                        rMorale = rMorale * (1 + MPenalty[2]);
                    }
                }
            }
            // The same roll for blue's commander, using red's commander array and red's index 17
            // unit.
            if (bc)
            {
                rCommander = (float[])rCommander1.Clone();
                if (RedUnits.Contains(ds.statList[17]))
                {
                    if (quantitiesRed[RedUnits.IndexOf(ds.statList[17])] >= 300)
                    {
                        rCommander[0] *= bowmenModifier;
                    }
                }
                if (BlueUnits.Contains(ds.statList[15]))
                {
                    if (quantitiesBlue[BlueUnits.IndexOf(ds.statList[15])] < 300)
                    {
                        if (Random.Range(0f, 100) < cProbabilities[0] * rCommander[0])
                        {
                            blueOut += "Commander Wounded\n";
                            bc = false;
                            bMorale = bMorale * (1 + MPenalty[0]);
                        }
                        else if (Random.Range(0f, 100) < cProbabilities[1] * rCommander[1])
                        {
                            blueOut += "Commander Killed\n";
                            bc = false;
                            bMorale = bMorale * (1 + MPenalty[1]);
                        }
                        else if (Random.Range(0f, 100) < cProbabilities[2] * rCommander[2])
                        {
                            blueOut += "Commander Captured\n";
                            bc = false;
                            bMorale = bMorale * (1 + MPenalty[2]);
                        }
                    }
                    else
                    {
                        if (Random.Range(0f, 100) < cProbabilities[0] * rCommander[0])
                        {
                            blueOut += "Commander Wounded\n";
                            bc = false;
                            bMorale = bMorale * (1 + MPenalty[0]);
                        }
                    }
                }
                else
                {
                    if (Random.Range(0f, 100) < cProbabilities[0] * rCommander[0])
                    {
                        blueOut += "Commander Wounded\n";
                        bc = false;
                        bMorale = bMorale * (1 + MPenalty[0]);
                    }
                    else if (Random.Range(0f, 100) < cProbabilities[1] * rCommander[1])
                    {
                        blueOut += "Commander Killed\n";
                        bc = false;
                        bMorale = bMorale * (1 + MPenalty[1]);
                    }
                    else if (Random.Range(0f, 100) < cProbabilities[2] * rCommander[2])
                    {
                        blueOut += "Commander Captured\n";
                        bc = false;
                        bMorale = bMorale * (1 + MPenalty[2]);
                    }
                }
            }
            // Casualties here include damage that overflowed from one unit into the next.
            rMorale -= (redCasualties*moralePenalty);
            bMorale -= (blueCasualties*moralePenalty);
            // If only red breaks, blue wins (result 2). If only blue breaks, red wins (result 1).
            // If both break, the result is a draw.
            if (rMorale <= 0 && bMorale> 0)
            {
                rMorale = 0;
                result = 2;
                // Setting j to 1000 ends the skirmish loop for any round count up to 1001.
                j = 1000;
            }
            else if (bMorale <= 0 && rMorale > 0)
            {
                bMorale = 0;
                result = 1;
                j = 1000;
            }
            else if (rMorale <= 0 && bMorale <= 0)
            {
                j = 1000;
                bMorale = 0;
                rMorale = 0;
                result = 0;
            }
            // Clamps negative morale to zero before it is printed.
            fixMorale();
            redOutput.Add("Phase: Skirmish   \n" + redOut + "Morale: " + rMorale.ToString());
            blueOutput.Add("\n" + blueOut + "Morale: " + bMorale.ToString());
        }
        // Melee runs only when neither side broke in skirmish.
        if (bMorale > 0 && rMorale > 0)
        {
            for (int j = 0; j < phaseStats[1, 0]; j++)
            {
                string redOut = "";
                blueOut = "";
                float redTotalAttack = 0;
                float blueTotalAttack = 0;
                redCasualties = 0;
                blueCasualties = 0;
                for (int i = 0; i < RedUnits.Count; i++)
                {
                    // Only the first melee round passes first = true, which lets FerociousCharge
                    // double attack once.
                    if (j == 0)
                    {
                        redTotalAttack += ApplyAttackStats(1, RedUnits[i], true, true) * quantitiesRed[i];
                    }
                    else
                    {
                        redTotalAttack += ApplyAttackStats(1, RedUnits[i], true, false) * quantitiesRed[i];
                    }
                }
                for (int i = 0; i < BlueUnits.Count; i++)
                {
                    if (j == 0)
                    {
                        blueTotalAttack += ApplyAttackStats(1, BlueUnits[i], false, true) * quantitiesBlue[i];
                    }
                    else
                    {
                        blueTotalAttack += ApplyAttackStats(1, BlueUnits[i], false, false) * quantitiesBlue[i];
                    }
                }
                if (EnableRandom)
                {
                    redTotalAttack *= Random.Range(-DamageRange, DamageRange) + 1;
                    blueTotalAttack *= Random.Range(-DamageRange, DamageRange) + 1;
                }
                for (int i = 0; i < RedUnits.Count; i++)
                {
                    int current = quantitiesRed[i];
                    DealDamage(true, blueTotalAttack, i, 1);
                    redOut += quantitiesRed[i].ToString() + " " + RedUnits[i].DiscordEmoji + '\n' + "Casualties: " + (current - quantitiesRed[i]).ToString() + "\n";
                }
                for (int i = 0; i < BlueUnits.Count; i++)
                {
                    int current = quantitiesBlue[i];
                    DealDamage(false, redTotalAttack, i, 1);
                    blueOut += quantitiesBlue[i].ToString() + " " + BlueUnits[i].DiscordEmoji + '\n' + "Casualties: " + (current - quantitiesBlue[i]).ToString() + "\n";
                }
                if (rc)
                {
                    bCommander = (float[])bCommander1.Clone();
                    if (BlueUnits.Contains(ds.statList[17]))
                    {
                        if (quantitiesBlue[BlueUnits.IndexOf(ds.statList[17])] >= 300)
                        {
                            bCommander[0] *= bowmenModifier;
                        }
                    }
                    if (RedUnits.Contains(ds.statList[15]))
                    {
                        if (quantitiesRed[RedUnits.IndexOf(ds.statList[15])] < 300)
                        {
                            if (Random.Range(0f, 100) < cProbabilities[0] * bCommander[0])
                            {
                                redOut += "Commander Wounded";
                                rc = false;
                                rMorale = rMorale * (1 + MPenalty[0]);
                            }
                            else if (Random.Range(0f, 100) < cProbabilities[1] * bCommander[1])
                            {
                                redOut += "Commander Killed";
                                rc = false;
                                rMorale = rMorale * (1 + MPenalty[1]);
                            }
                            else if (Random.Range(0f, 100) < cProbabilities[2] * bCommander[2])
                            {
                                redOut += "Commander Captured";
                                rc = false;
                                rMorale = rMorale * (1 + MPenalty[2]);
                            }
                        }
                        else
                        {
                            if (Random.Range(0f, 100) < cProbabilities[0] * bCommander[0])
                            {
                                redOut += "Commander Wounded";
                                rc = false;
                                rMorale = rMorale * (1 + MPenalty[0]);
                            }
                        }
                    }
                    else
                    {
                        if (Random.Range(0f, 100) < cProbabilities[0] * bCommander[0])
                        {
                            redOut += "Commander Wounded";
                            rc = false;
                            rMorale = rMorale * (1 + MPenalty[0]);
                        }
                        else if (Random.Range(0f, 100) < cProbabilities[1] * bCommander[1])
                        {
                            redOut += "Commander Killed";
                            rc = false;
                            rMorale = rMorale * (1 + MPenalty[1]);
                        }
                        else if (Random.Range(0f, 100) < cProbabilities[2] * bCommander[2])
                        {
                            redOut += "Commander Captured";
                            rc = false;
                            rMorale = rMorale * (1 + MPenalty[2]);
                        }
                    }
                }
                if (bc)
                {
                    rCommander = (float[])rCommander1.Clone();
                    if (RedUnits.Contains(ds.statList[17]))
                    {
                        if (quantitiesRed[RedUnits.IndexOf(ds.statList[17])] >= 300)
                        {
                            rCommander[0] *= bowmenModifier;
                        }
                    }
                    if (BlueUnits.Contains(ds.statList[15]))
                    {
                        if (quantitiesBlue[BlueUnits.IndexOf(ds.statList[15])] < 300)
                        {
                            if (Random.Range(0f, 100) < cProbabilities[0] * rCommander[0])
                            {
                                blueOut += "Commander Wounded";
                                bc = false;
                                bMorale = bMorale * (1 + MPenalty[0]);
                            }
                            else if (Random.Range(0f, 100) < cProbabilities[1] * rCommander[1])
                            {
                                blueOut += "Commander Killed";
                                bc = false;
                                bMorale = bMorale * (1 + MPenalty[1]);
                            }
                            else if (Random.Range(0f, 100) < cProbabilities[2] * rCommander[2])
                            {
                                blueOut += "Commander Captured";
                                bc = false;
                                bMorale = bMorale * (1 + MPenalty[2]);
                            }
                        }
                        else
                        {
                            if (Random.Range(0f, 100) < cProbabilities[0] * rCommander[0])
                            {
                                blueOut += "Commander Wounded";
                                bc = false;
                                bMorale = bMorale * (1 + MPenalty[0]);
                            }
                        }
                    }
                    else
                    {
                        if (Random.Range(0f, 100) < cProbabilities[0] * rCommander[0])
                        {
                            blueOut += "Commander Wounded";
                            bc = false;
                            bMorale = bMorale * (1 + MPenalty[0]);
                        }
                        else if (Random.Range(0f, 100) < cProbabilities[1] * rCommander[1])
                        {
                            blueOut += "Commander Killed";
                            bc = false;
                            bMorale = bMorale * (1 + MPenalty[1]);
                        }
                        else if (Random.Range(0f, 100) < cProbabilities[2] * rCommander[2])
                        {
                            blueOut += "Commander Captured";
                            bc = false;
                            bMorale = bMorale * (1 + MPenalty[2]);
                        }
                    }
                }
                rMorale -= (redCasualties * moralePenalty);
                bMorale -= (blueCasualties * moralePenalty);
                // Red's morale is checked first here, so if both sides drop to zero or below in
                // the same melee round, the round records a blue win (result 2).
                if (rMorale <= 0)
                {
                    j = 1000;
                    rMorale = 0;
                    result = 2;
                }
                else if (bMorale <= 0)
                {
                    j = 1000;
                    bMorale = 0;
                    result = 1;
                }
                else if (rMorale <= 0 && bMorale <= 0)
                {
                    j = 1000;
                    rMorale = 0;
                    bMorale = 0;
                    result = 0;
                }
                fixMorale();
                redOutput.Add("Phase: Melee   \n" + redOut + "Morale: " + rMorale.ToString());
                blueOutput.Add("\n" + blueOut + "Morale: " + bMorale.ToString());
            }
        }
        // Retreat/pursuit after a red break: blue attacks with retreat-row stats every round, and
        // red's damage shares for phase 2 decide who is hit. No morale changes or casualty counts
        // are applied in these rounds.
        if (rMorale <= 0 && bMorale > 0)
        {
            rMorale = 0;
            for (int j = 0; j < phaseStats[2, 0]; j++)
            {
                string redOut = "";
                float redTotalAttack = 0;
                blueOut = "";
                float blueTotalAttack = 0;
                for (int i = 0; i < BlueUnits.Count; i++)
                {
                    blueTotalAttack += ApplyAttackStats(2, BlueUnits[i], false, false) * quantitiesBlue[i];
                }
                if (EnableRandom)
                {
                    blueTotalAttack *= Random.Range(-DamageRange, DamageRange) + 1;
                }
                for (int i = 0; i < RedUnits.Count; i++)
                {
                    int current = quantitiesRed[i];
                    DealDamage(true, blueTotalAttack, i, 2);
                    redOut += quantitiesRed[i].ToString() + " " + RedUnits[i].DiscordEmoji + '\n' + "Casualties: " + (current - quantitiesRed[i]).ToString() + "\n";
                }
                // Red's commander is rolled with dcProbabilities. The outcome only clears rc,
                // which removes the command bonus from later attack and defense values.
                if (rc)
                {
                    bCommander = (float[])bCommander1.Clone();
                    if (BlueUnits.Contains(ds.statList[17]))
                    {
                        if (quantitiesBlue[BlueUnits.IndexOf(ds.statList[17])] >= 300)
                        {
                            bCommander[0] *= bowmenModifier;
                        }
                    }
                    if (RedUnits.Contains(ds.statList[15]))
                    {
                        if (quantitiesRed[RedUnits.IndexOf(ds.statList[15])] < 300)
                        {
                            if (Random.Range(0f, 100) < dcProbabilities[0] * bCommander[0])
                            {
                                redOut += "Commander Wounded";
                                rc = false;
                            }
                            else if (Random.Range(0f, 100) < dcProbabilities[1] * bCommander[1])
                            {
                                redOut += "Commander Killed";
                                rc = false;
                            }
                            else if (Random.Range(0f, 100) < dcProbabilities[2] * bCommander[2])
                            {
                                redOut += "Commander Captured";
                                rc = false;
                            }
                        }
                        else
                        {
                            if (Random.Range(0f, 100) < dcProbabilities[0] * bCommander[0])
                            {
                                redOut += "Commander Wounded";
                                rc = false;
                            }
                        }
                    }
                    else
                    {
                        if (Random.Range(0f, 100) < dcProbabilities[0] * bCommander[0])
                        {
                            redOut += "Commander Wounded";
                            rc = false;
                        }
                        else if (Random.Range(0f, 100) < dcProbabilities[1] * bCommander[1])
                        {
                            redOut += "Commander Killed";
                            rc = false;
                        }
                        else if (Random.Range(0f, 100) < dcProbabilities[2] * bCommander[2])
                        {
                            redOut += "Commander Captured";
                            rc = false;
                        }
                    }
                }
                // If red has the unit at statList index 14 and it survives, it strikes back at
                // every blue unit. Its attack uses melee-row stats and blue's phase 2 damage
                // shares.
                if (RedUnits.Contains(ds.statList[14]))
                {
                    int i = RedUnits.IndexOf(ds.statList[14]);
                    redTotalAttack = ApplyAttackStats(1, RedUnits[i], true, false) * quantitiesRed[i];
                    if (EnableRandom)
                    {
                        redTotalAttack *= Random.Range(-DamageRange, DamageRange) + 1;
                    }
                    if (quantitiesRed[i] > 0)
                    {
                        for (int k = 0; k < BlueUnits.Count; k++)
                        {
                            int current = quantitiesBlue[k];
                            DealDamage(false, redTotalAttack, k, 2);
                            blueOut += quantitiesBlue[k].ToString() + " " + BlueUnits[k].DiscordEmoji + '\n' + "Casualties: " + (current - quantitiesBlue[k]).ToString() + "\n";
                        }
                    }
                }
                // The red entry for each retreat round carries the phase header, and the blue
                // entry carries the matching blank line. Neither shows morale.
                fixMorale();
                redOutput.Add("Phase: Retreat/Pursuit   \n" + redOut);
                blueOutput.Add("\n" + blueOut);
            }
            fixMorale();
            // The closing pair of entries puts the winner text only in the list for the winning
            // side's column.
            redOutput.Add("");
            blueOutput.Add("Blue Victory");
        }
        else if (bMorale <= 0 && rMorale > 0)
        {
            bMorale = 0;
            for (int j = 0; j < phaseStats[2, 0]; j++)
            {
                blueOut = "";
                float blueTotalAttack = 0;
                string redOut = "";
                float redTotalAttack = 0;
                for (int i = 0; i < RedUnits.Count; i++)
                {
                    redTotalAttack += ApplyAttackStats(2, RedUnits[i], true, false) * quantitiesRed[i];
                }
                if (EnableRandom)
                {
                    redTotalAttack *= Random.Range(-DamageRange, DamageRange) + 1;
                }
                for (int i = 0; i < BlueUnits.Count; i++)
                {
                    int current = quantitiesBlue[i];
                    DealDamage(false, redTotalAttack, i, 2);
                    blueOut += quantitiesBlue[i].ToString() + " " + BlueUnits[i].DiscordEmoji + '\n' + "Casualties: " + (current - quantitiesBlue[i]).ToString() + "\n";
                }
                if (bc)
                {
                    rCommander = (float[])rCommander1.Clone();
                    if (RedUnits.Contains(ds.statList[17]))
                    {
                        if (quantitiesRed[RedUnits.IndexOf(ds.statList[17])] >= 300)
                        {
                            rCommander[0] *= bowmenModifier;
                        }
                    }
                    if (BlueUnits.Contains(ds.statList[15]))
                    {
                        if (quantitiesBlue[BlueUnits.IndexOf(ds.statList[15])] < 300)
                        {
                            if (Random.Range(0f, 100) < dcProbabilities[0] * rCommander[0])
                            {
                                blueOut += "Commander Wounded";
                                bc = false;
                            }
                            else if (Random.Range(0f, 100) < dcProbabilities[1] * rCommander[1])
                            {
                                blueOut += "Commander Killed";
                                bc = false;
                            }
                            else if (Random.Range(0f, 100) < dcProbabilities[2] * rCommander[2])
                            {
                                blueOut += "Commander Captured";
                                bc = false;
                            }
                        }
                        else
                        {
                            if (Random.Range(0f, 100) < dcProbabilities[0] * rCommander[0])
                            {
                                blueOut += "Commander Wounded";
                                bc = false;
                            }
                        }
                    }
                    else
                    {
                        if (Random.Range(0f, 100) < dcProbabilities[0] * rCommander[0])
                        {
                            blueOut += "Commander Wounded";
                            bc = false;
                        }
                        else if (Random.Range(0f, 100) < dcProbabilities[1] * rCommander[1])
                        {
                            blueOut += "Commander Killed";
                            bc = false;
                        }
                        else if (Random.Range(0f, 100) < dcProbabilities[2] * rCommander[2])
                        {
                            blueOut += "Commander Captured";
                            bc = false;
                        }
                    }
                }
                if (BlueUnits.Contains(ds.statList[14]))
                {
                    int i = BlueUnits.IndexOf(ds.statList[14]);
                    blueTotalAttack = ApplyAttackStats(1, BlueUnits[i], false, false) * quantitiesBlue[i];
                    if (EnableRandom)
                    {
                        blueTotalAttack *= Random.Range(-DamageRange, DamageRange) + 1;
                    }
                    if (quantitiesBlue[i] > 0)
                    {
                        for (int k = 0; k < RedUnits.Count; k++)
                        {
                            int current = quantitiesRed[k];
                            DealDamage(true, blueTotalAttack, k, 2);
                            redOut += quantitiesRed[k].ToString() + " " + RedUnits[k].DiscordEmoji + '\n' + "Casualties: " + (current - quantitiesRed[k]).ToString() + "\n";
                        }
                    }
                }
                
                fixMorale();
                blueOutput.Add("\n" + blueOut);
                redOutput.Add("Phase: Retreat/Pursuit   \n" + redOut);
            }
            fixMorale();
            redOutput.Add("Red Victory");
            blueOutput.Add("");
        }
        else
        {
            fixMorale();
            result = 0;
            redOutput.Add("Draw");
            blueOutput.Add("");
        }
    }
    /// <summary>
    /// Builds the final report from the counts left after DoBattle. Casualties are the starting
    /// copies minus what remains. For example, 500 at the start and 320 left shows 180.
    /// </summary>
    public void Conclude()
    {
        string redReport = "";
        for (int i = 0; i<RedUnits.Count; i++)
        {
            // auiRed.quantities still holds the pre-battle counts, because the battle only changes
            // the copy in quantitiesRed.
            Debug.Log(auiRed.quantities[i]);
            redReport += quantitiesRed[i].ToString() + " " + RedUnits[i].DiscordEmoji + "\n" + "Casualties: " + (StartingQuantitiesRed[i] - quantitiesRed[i]).ToString() + "\n";
        }
        string blueReport = "";
        for (int i = 0; i < BlueUnits.Count; i++)
        {
            Debug.Log(auiBlue.quantities[i]);
            blueReport += quantitiesBlue[i].ToString() + " " + BlueUnits[i].DiscordEmoji + "\n" + "Casualties: " + (StartingQuantitiesBlue[i]-quantitiesBlue[i]).ToString() + "\n";
        }
        // Hands both reports and the result code to the formatter.
        of.ConclusionFormat(redReport, blueReport, result);
    }
    public void ToggleRandom(bool b)
    {
        EnableRandom = b;
    }
    /// <summary>
    /// float.Parse throws on text that is not a number and reads the text using the current
    /// culture's number format.
    /// </summary>
    public void SetRandom(string s)
    {
        DamageRange = float.Parse(s);
    }
    /// <summary>
    /// Clamps each side's morale at zero so printed values and later checks never see a negative.
    /// </summary>
    public void fixMorale()
    {
        if (bMorale <= 0)
        {
            bMorale = 0;
        }
        if (rMorale <= 0)
        {
            rMorale = 0;
        }
    }
}
