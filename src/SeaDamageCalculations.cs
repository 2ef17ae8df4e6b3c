/*
 * Simulates a naval battle between a red and a blue fleet and records a text report for every
 * round it plays. Start runs once: LoadData turns each side's per-boat troop inputs into
 * BoatUnitStats components and a starting morale, each unit then gets the share of incoming damage
 * it absorbs, and DoBattle plays skirmish, melee and possibly pursuit rounds before Conclude
 * writes final totals. In each round both sides compute outgoing damage, spread it over their
 * units, lose morale per casualty and roll for their commander's fate. Every addition to redOutput
 * has a matching addition to blueOutput, so one index selects paired entries from both lists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SeaDamageCalculations : MonoBehaviour
{
    /// <summary>
    /// Source of the unit stats, ship bonuses, commander chances and morale penalties read in Start
    /// and TransferData.
    /// </summary>
    public DownloadScript ds;
    /// <summary>
    /// Provides the round count for each phase in rounds, and per-side multipliers on commander-hit
    /// chances: BlueMultipliers scale the chances against red's commander and RedMultipliers the
    /// chances against blue's.
    /// </summary>
    public CommandMultiplier cm;
    public TTStatManager ttsm;
    /// <summary>
    /// Per-boat inputs indexed 0 to 2 by boat type, in the same order as Boats; index 0 also holds
    /// the side's ship counts in NumOfShips and its CommandStat.
    /// </summary>
    public List<AddUnitInput> RedAUI = new List<AddUnitInput>();
    public List<AddUnitInput> BlueAUI = new List<AddUnitInput>();
    /// <summary>
    /// LoadData fills these in boat order 0, 1, 2, and the report code prints a boat heading
    /// whenever boat rises, so that order must be kept.
    /// </summary>
    public List<BoatUnitStats> RedUnits = new List<BoatUnitStats>();
    public List<BoatUnitStats> BlueUnits = new List<BoatUnitStats>();
    /// <summary>
    /// One entry for the prephase, one per round played, then one for the conclusion.
    /// </summary>
    public List<string> redOutput = new List<string>();
    public List<string> blueOutput = new List<string>();
    /// <summary>
    /// Starts as the sum of Morale times quantity per boat, scaled per boat; each casualty removes
    /// 30 and a commander outcome multiplies it by a penalty factor. A side at zero or below has
    /// broken.
    /// </summary>
    public float RedMorale = 0f;
    public float BlueMorale = 0f;
    private float[,] phaseStats;
    private float[,] bphaseStats;
    /// <summary>
    /// Percent chances indexed 0 wounded, 1 killed, 2 captured; the dc array is used only in
    /// pursuit, for the commander of the side that broke.
    /// </summary>
    public float[] cProbabilities;
    public float[] dcProbabilities;
    /// <summary>
    /// Morale factors per commander outcome, scaled in Start; the index is the outcome code minus
    /// one.
    /// </summary>
    public float[] MPenalty = new float[3];
    /// <summary>
    /// Activated only after the whole battle has been simulated.
    /// </summary>
    public GameObject ou;
    /// <summary>
    /// Boat headings indexed by BoatUnitStats.boat.
    /// </summary>
    private string[] Boats = new string[]{"ARMED MERCHANT SHIP", "WARSHIP", "DRAKKAR"};

    //Random change
    public bool EnableRandom = true;
    /// <summary>
    /// Each side's total outgoing damage is multiplied by a factor drawn between 1 - DamageRange
    /// and 1 + DamageRange, so 0.25 gives 0.75 to 1.25.
    /// </summary>
    public float DamageRange = 0.25f;
    /// <summary>
    /// Multiplies the wounding chance when the enemy has a sharpshooter unit of more than 300
    /// troops.
    /// </summary>
    public float bowmenModifier = 4f;

    //Commander chance booleans
    private bool rc = true;
    /// <summary>
    /// Remain true until that side's commander suffers any outcome, and never return to true during
    /// the battle.
    /// </summary>
    private bool bc = true;

    //Start is called before the first frame update
    private void Start()
    {
        // LoadData must run first, because the proportion loops below iterate over the units it
        // creates.
        LoadData();
        cProbabilities = ds.CommanderChances;
        dcProbabilities = ds.DefeatedCommanderChances;
        MPenalty = ds.MoralePenalty;

        //convert % to actual numbers
        for(int i = 0; i < (MPenalty.Length); i++)
        {
            // Worked example: a stored value of -100 becomes -0.1, so a commander outcome using it
            // multiplies morale by 0.9.
            MPenalty[i] = MPenalty[i] / 1000f;
        }

        // Red reads UStats and blue UStats1; rows are phase 0 skirmish, 1 melee, 2 pursuit, odd
        // columns attack and even columns defense per troop type.
        phaseStats = ttsm.UStats;
        bphaseStats = ttsm.UStats1;

        // Total ships over the three boat types; it is a float, so the ratio below divides in
        // floating point.
        float redShips = 0;
        foreach(int i in RedAUI[0].NumOfShips)
        {
            redShips += i;
        }

        float[] redTroopsPerBoat = new float[3];
        foreach(BoatUnitStats bus in RedUnits)
        {
           // redTroopsPerBoat holds total troops per boat type, indexed by bus.boat, which is 0 to 2
           // because LoadData assigns the loop index as boat.
           redTroopsPerBoat[bus.boat] += bus.quantity;
        }

        foreach(BoatUnitStats bus in RedUnits)
        {
            // A boat with no ships absorbs no damage, and this test also keeps a zero ship count
            // from being used as a divisor.
            if (RedAUI[0].NumOfShips[bus.boat] > 0)
            {
                // Share of enemy damage this unit absorbs: its boat's share of ships times its
                // share of that boat's troops. Example: ships 2, 1, 0 give redShips 3, and a
                // 600-strong unit on boat 0, which carries 1000 troops, gets 2/3 × 0.6 = 0.4.
                bus.DamageProportion = (RedAUI[0].NumOfShips[bus.boat] / redShips) * (bus.quantity / redTroopsPerBoat[bus.boat]);
            }
            else
            {
                bus.DamageProportion = 0;
            }
            
        }

        // Same calculation as for red, but blueShips is an int, so it is cast to float in the
        // ratio to avoid integer division.
        int blueShips = 0;
        foreach(int i in BlueAUI[0].NumOfShips)
        {
            blueShips += i;
        }

        float[] blueTroopsPerBoat = new float[3];
        foreach(BoatUnitStats bus in BlueUnits)
        {
            blueTroopsPerBoat[bus.boat] += bus.quantity;
        }

        foreach(BoatUnitStats bus in BlueUnits)
        {
            if (BlueAUI[0].NumOfShips[bus.boat] > 0)
            {
                bus.DamageProportion = (BlueAUI[0].NumOfShips[bus.boat] / (float)blueShips) * (bus.quantity / blueTroopsPerBoat[bus.boat]);
            }
            else
            {
                bus.DamageProportion = 0;
            }
            
        }
        // DoBattle runs the entire battle in one call, so redOutput and blueOutput are complete by
        // the time ou becomes active.
        DoBattle();
        ou.SetActive(true);
    }

    /// <summary>
    /// Builds one BoatUnitStats component for each unit type with a positive quantity on each of
    /// the three boats, handling red then blue for each boat, so both unit lists end up ordered by
    /// boat. A boat's morale is the sum of Morale × quantity, scaled by that boat's
    /// moraleMultiplier: 500 troops of morale 2 on a boat with multiplier 1.5 add 1500. RedAUI and
    /// BlueAUI need at least three entries each.
    /// </summary>
    private void LoadData()
    {
        for(int boat = 0; boat < 3; boat++)
        {
            float tempMoraleR = 0f;
            float tempMoraleB = 0f;

            for(int i = 0; i < RedAUI[boat].types.Count; i++)
            {
                // Types with zero troops get no component, so they never appear in damage or
                // reports.
                if(RedAUI[boat].quantities[i] > 0)
                {
                    BoatUnitStats BUS = gameObject.AddComponent<BoatUnitStats>();
                    TransferData(i, RedAUI[boat], BUS, boat, true);
                    RedUnits.Add(BUS);

                    tempMoraleR += BUS.Morale * BUS.quantity;
                }
            }

            for(int i = 0; i < BlueAUI[boat].types.Count; i++)
            {
                if(BlueAUI[boat].quantities[i] > 0)
                {
                    BoatUnitStats BUS = gameObject.AddComponent<BoatUnitStats>();
                    TransferData(i, BlueAUI[boat], BUS, boat, false);
                    BlueUnits.Add(BUS);

                    tempMoraleB += BUS.Morale * BUS.quantity;
                }
            }

            RedMorale += tempMoraleR * RedAUI[boat].moraleMultiplier;
            BlueMorale += tempMoraleB * BlueAUI[boat].moraleMultiplier;
        }
    }

    /// <summary>
    /// Copies the stats of the unit type named at aui.types[pos] into bus and adds the boat's
    /// bonuses for that troop type. The lookup keeps the last statList entry whose name matches,
    /// and falls back to statList[0] when none matches.
    /// </summary>
    private void TransferData(int pos, AddUnitInput aui, BoatUnitStats bus, int ShipNum, bool red)
    {
        UnitStats us = ds.statList[0];
        
        foreach(UnitStats unit in ds.statList)
        {
            if(unit.UnitName == aui.types[pos])
            {
                us = unit;
            }
        }

        bus.UnitName = us.UnitName;
        bus.boat = ShipNum;

        float attackBonus = 0f;
        float defenseBonus = 0f;

        // Ship bonuses depend on troop type; any type not named in these branches gets the cv
        // bonuses.
        if(us.UnitType == "Spearmen"){
            attackBonus += ds.shipList[ShipNum].smAttack;
            defenseBonus += ds.shipList[ShipNum].smDefense;
        }else if(us.UnitType == "Assault Troops"){
            attackBonus += ds.shipList[ShipNum].atAttack;
            defenseBonus += ds.shipList[ShipNum].atDefense;
        }else if(us.UnitType == "Light Infantry"){
            attackBonus += ds.shipList[ShipNum].liAttack;
            defenseBonus += ds.shipList[ShipNum].liDefense;
        }else if(us.UnitType == "Bowmen"){
            // Dual-purpose bowmen take the larger of the light-infantry and bowmen bonuses, chosen
            // separately for attack and for defense.
            if(us.DualPurpose && ds.shipList[ShipNum].liAttack > ds.shipList[ShipNum].bmAttack){
                attackBonus += ds.shipList[ShipNum].liAttack;
            }else{
                attackBonus += ds.shipList[ShipNum].bmAttack;
            }

            if(us.DualPurpose && ds.shipList[ShipNum].liDefense > ds.shipList[ShipNum].bmDefense){
                defenseBonus += ds.shipList[ShipNum].liDefense;
            }else{
                defenseBonus += ds.shipList[ShipNum].bmDefense;
            }
        }else{
            attackBonus += ds.shipList[ShipNum].cvAttack;
            defenseBonus += ds.shipList[ShipNum].cvDefense;
        }

        bus.Attack = us.Attack;
        bus.Defense = us.Defense;
        // These are added unscaled to the phase bonus, which is already a fraction, so a value of
        // 0.1 adds 10% to the attack or defense multiplier.
        bus.AttackModifier = attackBonus;
        bus.DefenseModifier = defenseBonus;
        bus.quantity = aui.quantities[pos];
        // StartingQuantity stays fixed for the conclusion's casualty totals, while quantity falls
        // as damage lands.
        bus.StartingQuantity = aui.quantities[pos];
        bus.Morale = us.Morale;
        bus.type = us.UnitType;
        bus.DiscordEmoji = us.DiscordEmoji;
        bus.FerociousCharge = us.FerociousCharge;
        bus.Unbreakable = us.Unbreakable;
        bus.SwornProtectors = us.SwornProtectors;
        bus.Sharpshooters = us.Sharpshooters;
    }

    /// <summary>
    /// Writes the prephase report, then plays up to cm.rounds[0] skirmish rounds and cm.rounds[1]
    /// melee rounds, ending a phase early once either morale reaches zero. Melee runs only if both
    /// sides still have morale. Pursuit runs only when exactly one side has broken, with the winner
    /// chasing it for cm.rounds[2] rounds. Conclude runs last on every path.
    /// </summary>
    public void DoBattle()
    {
        //pre battle output
        string redReport = "Prephase: \n";
        // The blue prephase entry starts with a blank line where the paired red entry carries the
        // Prephase title.
        string blueReport = "\n";

        int prevBoatR = -1;

        foreach(BoatUnitStats bus in RedUnits)
        {
            // Units are grouped by boat, so a higher boat number starts a new boat heading.
            if(bus.boat > prevBoatR)
            {
                prevBoatR = bus.boat;
                redReport += "\n" + Boats[prevBoatR] + "\n" + bus.quantity.ToString() + " " + bus.DiscordEmoji + "\n";
            }
            else
            {
                redReport += bus.quantity.ToString() + " " + bus.DiscordEmoji + "\n";
            }
        }

        // Prephase morale is printed unrounded, whereas the round reports truncate it to an int.
        redReport += "Morale: " + (RedMorale.ToString() + "\n");

        int prevBoatB = -1;

        foreach(BoatUnitStats bus in BlueUnits)
        {
            if(bus.boat > prevBoatB)
            {
                prevBoatB = bus.boat;
                blueReport += "\n" + Boats[prevBoatB] + "\n" + bus.quantity.ToString() + " " + bus.DiscordEmoji + "\n";
            }
            else
            {
                blueReport += bus.quantity.ToString() + " " + bus.DiscordEmoji + "\n";
            }
        }

        blueReport += "Morale: " + (BlueMorale.ToString() + "\n");

        redOutput.Add(redReport);
        blueOutput.Add(blueReport);

        //skirmish phase
        for(int i = 0; i < cm.rounds[0]; i++)
        {
            // The cb flags mean that side has a sharpshooter unit of more than 300 troops, and the
            // c flags a sworn-protector unit of more than 300; all are re-evaluated from current
            // quantities at the start of every round.
            bool cbred = false;
            bool cred = false;

            bool cbblue = false;
            bool cblue = false;

            // 0 means no commander outcome this round; 1, 2 and 3 become wounded, killed and
            // captured in the report methods.
            int commanderRS = 0;
            int commanderBS = 0;

            foreach(BoatUnitStats bus in BlueUnits)
            {
                // Snapshot used for this round's casualty counts and morale loss; the damage
                // methods subtract from it.
                bus.tempStartingQuantity = bus.quantity;
                if(bus.Sharpshooters && bus.quantity > 300)
                {
                    cbblue = true;
                }
                if(bus.SwornProtectors && bus.quantity > 300)
                {
                    cblue = true;
                }
            }

            foreach(BoatUnitStats bus in RedUnits)
            {
                bus.tempStartingQuantity = bus.quantity;
                if(bus.Sharpshooters && bus.quantity > 300)
                {
                    cbred = true;
                }
                if(bus.SwornProtectors && bus.quantity > 300)
                {
                    cred = true;
                }
            }

            // Both sides' outgoing damage is computed from quantities before either side is hit.
            float redDamage = RedDealDamage(0, false, false);
            DealDamageToRed(0, BlueDealDamage(0, false, false));
            DealDamageToBlue(0, redDamage);
            //check if commander got hit for red
            if(rc == true)
            {
                // A commander can be hit only once per battle; rc stays false afterwards, which
                // also removes the command bonus from attack and defense. Enemy sharpshooters
                // multiply the wounding chance by bowmenModifier, and sworn protectors rule out
                // killing or capture.
                if(cred && cbblue)
                {
                    // Chances are percentages: with cProbabilities[0] = 5, a multiplier of 1 and
                    // bowmenModifier 4, the roll succeeds below 20, a 20% chance.
                    if(Random.Range(0f, 100f) < (bowmenModifier * cProbabilities[0] * cm.BlueMultipliers[0]))
                    {
                        commanderRS = 1;
                        rc = false;
                        // Each outcome multiplies morale by one plus its penalty: a wound uses
                        // MPenalty[0], a kill MPenalty[1] and a capture MPenalty[2].
                        RedMorale = RedMorale * (1f + MPenalty[0]);
                    }
                }
                else if(cred && cbblue == false)
                {
                    if(Random.Range(0f, 100f) < (cProbabilities[0] * cm.BlueMultipliers[0]))
                    {
                        commanderRS = 1;
                        rc = false;
                        RedMorale = RedMorale * (1f + MPenalty[0]);
                    }
                }
                else if(cred == false && cbblue)
                {
                    if(Random.Range(0f, 100f) < (bowmenModifier * cProbabilities[0] * cm.BlueMultipliers[0]))
                    {
                        commanderRS = 1;
                        rc = false;
                        RedMorale = RedMorale * (1f + MPenalty[0]);
                    }
                    if(rc == true)
                    {
                        // Killing is rolled first, and capture gets its own roll only when the
                        // commander was not killed; both are skipped if a wound already happened
                        // this round.
                        if(Random.Range(0f, 100f) < (cProbabilities[1] * cm.BlueMultipliers[1]))
                        {
                            commanderRS = 2;
                            rc = false;
                            RedMorale = RedMorale * (1f + MPenalty[1]);
                        }
                        else if(Random.Range(0f, 100f) < (cProbabilities[2] * cm.BlueMultipliers[2]))
                        {
                            commanderRS = 3;
                            rc = false;
                            RedMorale = RedMorale * (1f + MPenalty[2]);
                        }
                    }
                }
                else if(cred == false && cbblue == false)
                {
                    if(Random.Range(0f, 100f) < (cProbabilities[0] * cm.BlueMultipliers[0]))
                    {
                        commanderRS = 1;
                        rc = false;
                        RedMorale = RedMorale * (1f + MPenalty[0]);
                    }
                    if(rc == true)
                    {
                        if(Random.Range(0f, 100f) < (cProbabilities[1] * cm.BlueMultipliers[1]))
                        {
                            commanderRS = 2;
                            rc = false;
                            RedMorale = RedMorale * (1f + MPenalty[1]);
                        }
                        else if(Random.Range(0f, 100f) < (cProbabilities[2] * cm.BlueMultipliers[2]))
                        {
                            commanderRS = 3;
                            rc = false;
                            RedMorale = RedMorale * (1f + MPenalty[2]);
                        }
                    }
                }
            }

            //check if commander got hit for blue
            if(bc == true)
            {
                // Blue's commander rolls use RedMultipliers, with the same split by sworn
                // protectors and enemy sharpshooters as red's.
                if(cblue && cbred)
                {
                    if(Random.Range(0f, 100f) < (bowmenModifier * cProbabilities[0] * cm.RedMultipliers[0]))
                    {
                        commanderBS = 1;
                        bc = false;
                        BlueMorale = BlueMorale * (1f + MPenalty[0]);
                    }
                }
                else if(cblue && cbred == false)
                {
                    if(Random.Range(0f, 100f) < (cProbabilities[0] * cm.RedMultipliers[0]))
                    {
                        commanderBS = 1;
                        bc = false;
                        BlueMorale = BlueMorale * (1f + MPenalty[0]);
                    }
                }
                else if(cblue == false && cbred)
                {
                    if(Random.Range(0f, 100f) < (bowmenModifier * cProbabilities[0] * cm.RedMultipliers[0]))
                    {
                        commanderBS = 1;
                        bc = false;
                        BlueMorale = BlueMorale * (1f + MPenalty[0]);
                    }
                    if(bc == true)
                    {
                        if(Random.Range(0f, 100f) < (cProbabilities[1] * cm.RedMultipliers[1]))
                        {
                            commanderBS = 2;
                            bc = false;
                            BlueMorale = BlueMorale * (1f + MPenalty[1]);
                        }
                        else if(Random.Range(0f, 100f) < (cProbabilities[2] * cm.RedMultipliers[2]))
                        {
                            commanderBS = 3;
                            bc = false;
                            BlueMorale = BlueMorale * (1f + MPenalty[2]);
                        }
                    }
                }
                else if(cblue == false && cbred == false)
                {
                    if(Random.Range(0f, 100f) < (cProbabilities[0] * cm.RedMultipliers[0]))
                    {
                        commanderBS = 1;
                        bc = false;
                        BlueMorale = BlueMorale * (1f + MPenalty[0]);
                    }
                    if(bc == true)
                    {
                        if(Random.Range(0f, 100f) < (cProbabilities[1] * cm.RedMultipliers[1]))
                        {
                            commanderBS = 2;
                            bc = false;
                            BlueMorale = BlueMorale * (1f + MPenalty[1]);
                        }
                        else if(Random.Range(0f, 100f) < (cProbabilities[2] * cm.RedMultipliers[2]))
                        {
                            commanderBS = 3;
                            bc = false;
                            BlueMorale = BlueMorale * (1f + MPenalty[2]);
                        }
                    }
                }
            }

            // Clamps negative morale to zero after casualties and commander penalties, so the
            // reports show 0 rather than a negative number.
            FixMorale();
            returnRedOutput("Skirmish", i+1, commanderRS);
            returnBlueOutput("Skirmish", i+1, commanderBS);

            if(RedMorale <= 0f || BlueMorale <= 0f)
            {
                // Setting i to 100 makes the increment push the counter past rounds[0] for any
                // round count up to 101, which ends the skirmish; the melee and pursuit conditions
                // then test the same morale.
                i = 100;
            }
        }

        //melee
        if(RedMorale > 0f && BlueMorale > 0f){
            for(int i = 0; i < cm.rounds[1]; i++)
            {
                bool cbred = false;
                bool cred = false;

                bool cbblue = false;
                bool cblue = false;

                int commanderRM = 0;
                int commanderBM = 0;

                foreach(BoatUnitStats bus in BlueUnits)
                {
                    bus.tempStartingQuantity = bus.quantity;
                    if(bus.Sharpshooters && bus.quantity > 300)
                    {
                        cbblue = true;
                    }
                    if(bus.SwornProtectors && bus.quantity > 300)
                    {
                        cblue = true;
                    }
                }

                foreach(BoatUnitStats bus in RedUnits)
                {
                    bus.tempStartingQuantity = bus.quantity;
                    if(bus.Sharpshooters && bus.quantity > 300)
                    {
                        cbred = true;
                    }
                    if(bus.SwornProtectors && bus.quantity > 300)
                    {
                        cred = true;
                    }
                }

                // Only the first melee round passes first = true, which doubles the attack of
                // FerociousCharge units.
                if(i == 0)
                {
                    float redDamage = RedDealDamage(1, true, false);
                    DealDamageToRed(1, BlueDealDamage(1, true, false));
                    DealDamageToBlue(1, redDamage);
                }
                else
                {
                    float redDamage = RedDealDamage(1, false, false);
                    DealDamageToRed(1, BlueDealDamage(1, false, false));
                    DealDamageToBlue(1, redDamage);
                }

                //check if commander got hit for red
                if(rc == true)
                {
                    if(cred && cbblue)
                    {
                        if(Random.Range(0f, 100f) < (bowmenModifier * cProbabilities[0] * cm.BlueMultipliers[0]))
                        {
                            commanderRM = 1;
                            rc = false;
                            RedMorale = RedMorale * (1f + MPenalty[0]);
                        }
                    }
                    else if(cred && cbblue == false)
                    {
                        if(Random.Range(0f, 100f) < (cProbabilities[0] * cm.BlueMultipliers[0]))
                        {
                            commanderRM = 1;
                            rc = false;
                            RedMorale = RedMorale * (1f + MPenalty[0]);
                        }
                    }
                    else if(cred == false && cbblue)
                    {
                        if(Random.Range(0f, 100f) < (bowmenModifier * cProbabilities[0] * cm.BlueMultipliers[0]))
                        {
                            commanderRM = 1;
                            rc = false;
                            RedMorale = RedMorale * (1f + MPenalty[0]);
                        }
                        if(rc == true)
                        {
                            if(Random.Range(0f, 100f) < (cProbabilities[1] * cm.BlueMultipliers[1]))
                            {
                                commanderRM = 2;
                                rc = false;
                                RedMorale = RedMorale * (1f + MPenalty[1]);
                            }
                            else if(Random.Range(0f, 100f) < (cProbabilities[2] * cm.BlueMultipliers[2]))
                            {
                                commanderRM = 3;
                                rc = false;
                                RedMorale = RedMorale * (1f + MPenalty[2]);
                            }
                        }
                    }
                    else if(cred == false && cbblue == false)
                    {
                        if(Random.Range(0f, 100f) < (cProbabilities[0] * cm.BlueMultipliers[0]))
                        {
                            commanderRM = 1;
                            rc = false;
                            RedMorale = RedMorale * (1f + MPenalty[0]);
                        }
                        if(rc == true)
                        {
                            if(Random.Range(0f, 100f) < (cProbabilities[1] * cm.BlueMultipliers[1]))
                            {
                                commanderRM = 2;
                                rc = false;
                                RedMorale = RedMorale * (1f + MPenalty[1]);
                            }
                            else if(Random.Range(0f, 100f) < (cProbabilities[2] * cm.BlueMultipliers[2]))
                            {
                                commanderRM = 3;
                                rc = false;
                                RedMorale = RedMorale * (1f + MPenalty[2]);
                            }
                        }
                    }
                }

                //check if commander got hit for blue
                if(bc == true)
                {
                    if(cblue && cbred)
                    {
                        if(Random.Range(0f, 100f) < (bowmenModifier * cProbabilities[0] * cm.RedMultipliers[0]))
                        {
                            commanderBM = 1;
                            bc = false;
                            BlueMorale = BlueMorale * (1f + MPenalty[0]);
                        }
                    }
                    else if(cblue && cbred == false)
                    {
                        if(Random.Range(0f, 100f) < (cProbabilities[0] * cm.RedMultipliers[0]))
                        {
                            commanderBM = 1;
                            bc = false;
                            BlueMorale = BlueMorale * (1f + MPenalty[0]);
                        }
                    }
                    else if(cblue == false && cbred)
                    {
                        if(Random.Range(0f, 100f) < (bowmenModifier * cProbabilities[0] * cm.RedMultipliers[0]))
                        {
                            commanderBM = 1;
                            bc = false;
                            BlueMorale = BlueMorale * (1f + MPenalty[0]);
                        }
                        if(bc == true)
                        {
                            if(Random.Range(0f, 100f) < (cProbabilities[1] * cm.RedMultipliers[1]))
                            {
                                commanderBM = 2;
                                bc = false;
                                BlueMorale = BlueMorale * (1f + MPenalty[1]);
                            }
                            else if(Random.Range(0f, 100f) < (cProbabilities[2] * cm.RedMultipliers[2]))
                            {
                                commanderBM = 3;
                                bc = false;
                                BlueMorale = BlueMorale * (1f + MPenalty[2]);
                            }
                        }
                    }
                    else if(cblue == false && cbred == false)
                    {
                        if(Random.Range(0f, 100f) < (cProbabilities[0] * cm.RedMultipliers[0]))
                        {
                            commanderBM = 1;
                            bc = false;
                            BlueMorale = BlueMorale * (1f + MPenalty[0]);
                        }
                        if(bc == true)
                        {
                            if(Random.Range(0f, 100f) < (cProbabilities[1] * cm.RedMultipliers[1]))
                            {
                                commanderBM = 2;
                                bc = false;
                                BlueMorale = BlueMorale * (1f + MPenalty[1]);
                            }
                            else if(Random.Range(0f, 100f) < (cProbabilities[2] * cm.RedMultipliers[2]))
                            {
                                commanderBM = 3;
                                bc = false;
                                BlueMorale = BlueMorale * (1f + MPenalty[2]);
                            }
                        }
                    }
                }

                FixMorale();
                returnRedOutput("Melee", i+1, commanderRM);
                returnBlueOutput("Melee", i+1, commanderBM);

                if(RedMorale <= 0f || BlueMorale <= 0f)
                {
                    i = 100;
                }
            }

        }

        //pursuit
        if(RedMorale <= 0f && BlueMorale > 0f)
        {
            for(int i = 0; i < cm.rounds[2]; i++)
            {
                bool cbblue = false;
                // Unbreakable is checked on every red unit whatever its remaining quantity, unlike
                // the 300-troop thresholds.
                bool hasUnbreakable = false;
                bool cred = false;

                int commanderRP = 0;
                // Blue's commander is never rolled during this pursuit, so commanderBP stays 0.
                int commanderBP = 0;

                foreach(BoatUnitStats bus in BlueUnits)
                {
                    bus.tempStartingQuantity = bus.quantity;
                    if(bus.Sharpshooters && bus.quantity > 300)
                    {
                        cbblue = true;
                    }
                }

                foreach(BoatUnitStats bus in RedUnits)
                {
                    bus.tempStartingQuantity = bus.quantity;
                    if(bus.Unbreakable)
                    {
                        hasUnbreakable = true;
                    }
                    if(bus.SwornProtectors && bus.quantity > 300)
                    {
                        cred = true;
                    }
                }

                // With an unbreakable unit present, blue strikes with pursuit-phase stats, and red
                // hits back with melee attack stats from its unbreakable units only, which blue
                // resists with pursuit-phase defense. Red's return strike is computed after red's
                // own losses, so it uses the reduced quantities.
                if(hasUnbreakable) //special case
                {
                    DealDamageToRed(2, BlueDealDamage(2, false, false));
                    DealDamageToBlue(2, RedDealDamage(1, false, true));
                }
                else
                {
                    // Without an unbreakable unit, red takes blue's damage at melee stats and
                    // deals none back.
                    DealDamageToRed(1, BlueDealDamage(1, false, false));
                }

                //check if commander got hit for red
                if(rc == true)
                {
                    if(cred && cbblue)
                    {
                        if(Random.Range(0f, 100f) < (bowmenModifier * dcProbabilities[0] * cm.BlueMultipliers[0]))
                        {
                            commanderRP = 1;
                            rc = false;
                        }
                    }
                    else if(cred && cbblue == false)
                    {
                        if(Random.Range(0f, 100f) < (dcProbabilities[0] * cm.BlueMultipliers[0]))
                        {
                            commanderRP = 1;
                            rc = false;
                        }
                    }
                    else if(cred == false && cbblue)
                    {
                        if(Random.Range(0f, 100f) < (bowmenModifier * dcProbabilities[0] * cm.BlueMultipliers[0]))
                        {
                            commanderRP = 1;
                            rc = false;
                        }
                        if(rc == true)
                        {
                            if(Random.Range(0f, 100f) < (dcProbabilities[1] * cm.BlueMultipliers[1]))
                            {
                                commanderRP = 2;
                                rc = false;
                            }
                            else if(Random.Range(0f, 100f) < (dcProbabilities[2] * cm.BlueMultipliers[2]))
                            {
                                commanderRP = 3;
                                rc = false;
                            }
                        }
                    }
                    else if(cred == false && cbblue == false)
                    {
                        if(Random.Range(0f, 100f) < (dcProbabilities[0] * cm.BlueMultipliers[0]))
                        {
                            commanderRP = 1;
                            rc = false;
                        }
                        if(rc == true)
                        {
                            if(Random.Range(0f, 100f) < (dcProbabilities[1] * cm.BlueMultipliers[1]))
                            {
                                commanderRP = 2;
                                rc = false;
                            }
                            else if(Random.Range(0f, 100f) < (dcProbabilities[2] * cm.BlueMultipliers[2]))
                            {
                                commanderRP = 3;
                                rc = false;
                            }
                        }
                    }
                }

                // Pursuit always runs all cm.rounds[2] rounds, because no morale check ends it
                // early.
                FixMorale();
                returnRedOutput("Pursuit", i+1, commanderRP);
                returnBlueOutput("Pursuit", i+1, commanderBP);
            }

        }else if(BlueMorale <= 0f && RedMorale > 0f)
        {
            for(int i = 0; i < cm.rounds[2]; i++)
            {
                bool cbred = false;
                bool hasUnbreakable = false;
                bool cblue = false;

                int commanderBP = 0;
                int commanderRP = 0;

                foreach(BoatUnitStats bus in RedUnits)
                {
                    bus.tempStartingQuantity = bus.quantity;
                    if(bus.Sharpshooters && bus.quantity > 300)
                    {
                        cbred = true;
                    }
                }

                foreach(BoatUnitStats bus in BlueUnits)
                {
                    bus.tempStartingQuantity = bus.quantity;
                    if(bus.Unbreakable)
                    {
                        hasUnbreakable = true;
                    }
                    if(bus.SwornProtectors && bus.quantity > 300)
                    {
                        cblue = true;
                    }
                }

                if(hasUnbreakable) //special case
                {
                    // As in the red pursuit, blue's counterstrike is computed after blue's losses
                    // have been applied.
                    DealDamageToBlue(2, RedDealDamage(2, false, false));
                    DealDamageToRed(2, BlueDealDamage(1, false, true));
                }
                else
                {
                    DealDamageToBlue(1, RedDealDamage(1, false, false));
                }

                //check if commander got hit for blue
                if(bc == true)
                {
                    if(cblue && cbred)
                    {
                        if(Random.Range(0f, 100f) < (bowmenModifier * dcProbabilities[0] * cm.RedMultipliers[0]))
                        {
                            commanderBP = 1;
                            bc = false;
                        }
                    }
                    else if(cblue && cbred == false)
                    {
                        if(Random.Range(0f, 100f) < (dcProbabilities[0] * cm.RedMultipliers[0]))
                        {
                            commanderBP = 1;
                            bc = false;
                        }
                    }
                    else if(cblue == false && cbred)
                    {
                        if(Random.Range(0f, 100f) < (bowmenModifier * dcProbabilities[0] * cm.RedMultipliers[0]))
                        {
                            commanderBP = 1;
                            bc = false;
                        }
                        if(bc == true)
                        {
                            if(Random.Range(0f, 100f) < (dcProbabilities[1] * cm.RedMultipliers[1]))
                            {
                                commanderBP = 2;
                                bc = false;
                            }
                            else if(Random.Range(0f, 100f) < (dcProbabilities[2] * cm.RedMultipliers[2]))
                            {
                                commanderBP = 3;
                                bc = false;
                            }
                        }
                    }
                    else if(cblue == false && cbred == false)
                    {
                        if(Random.Range(0f, 100f) < (dcProbabilities[0] * cm.RedMultipliers[0]))
                        {
                            commanderBP = 1;
                            bc = false;
                        }
                        if(bc == true)
                        {
                            if(Random.Range(0f, 100f) < (dcProbabilities[1] * cm.RedMultipliers[1]))
                            {
                                commanderBP = 2;
                                bc = false;
                            }
                            else if(Random.Range(0f, 100f) < (dcProbabilities[2] * cm.RedMultipliers[2]))
                            {
                                commanderBP = 3;
                                bc = false;
                            }
                        }
                    }
                }

                FixMorale();
                returnRedOutput("Pursuit", i+1, commanderRP);
                returnBlueOutput("Pursuit", i+1, commanderBP);
            }
        }

        Conclude();
    }

    /// <summary>
    /// Sums Attack × (1 + bonus) × quantity over red units, where bonus is the phase attack stat as
    /// a fraction plus the ship AttackModifier, plus CommandStat / 10 while rc holds. Example:
    /// Attack 2, 500 troops, phase stat 20 and modifier 0.1 with no command bonus give 2 × 1.3 ×
    /// 500 = 1300. first doubles FerociousCharge units; unbreak counts only Unbreakable units and
    /// skips the doubling. A single random factor then scales the total, not each unit.
    /// </summary>
    private float RedDealDamage(int phase, bool first, bool unbreak)
    {       
        float totalDamage = 0f;
        foreach(BoatUnitStats b in RedUnits)
        {
            float bonus = 0f;
            // Odd columns of the phase row hold attack stats, and every type not named here reads
            // column 9.
            if(b.type == "Spearmen"){
                bonus = (phaseStats[phase, 1]/100f);
            }else if(b.type == "Assault Troops")
            {
                bonus = (phaseStats[phase, 3]/100f);
            }else if(b.type == "Light Infantry")
            {
                bonus = (phaseStats[phase, 5]/100f);
            }else if(b.type == "Bowmen")
            {
                bonus = (phaseStats[phase, 7]/100f);
            }else
            {
                bonus = (phaseStats[phase, 9]/100f);
            }

            bonus += b.AttackModifier;

            if(rc == true)
            {
                bonus += RedAUI[0].CommandStat / 10;
            }
                
            if(unbreak)
            {
                if(b.Unbreakable)
                {
                    totalDamage += (b.Attack * (1f+bonus) * b.quantity);
                }
            }
            else
            {
                if(first == true && b.FerociousCharge)
                {
                    totalDamage += (b.Attack * 2f * (1f+bonus) * b.quantity);
                }
                else
                {
                    totalDamage += (b.Attack * (1f+bonus) * b.quantity);
                }
            }
            
        }
        
        if(EnableRandom)
        {
            totalDamage *= (Random.Range(-DamageRange, DamageRange) + 1f);
        }

        return totalDamage;
    }

    /// <summary>
    /// Blue counterpart of RedDealDamage, reading bphaseStats, the bc flag and
    /// BlueAUI[0].CommandStat.
    /// </summary>
    private float BlueDealDamage(int phase, bool first, bool unbreak)
    {       
        float totalDamage = 0f;
        foreach(BoatUnitStats b in BlueUnits)
        {
            float bonus = 0f;
            if(b.type == "Spearmen"){
                bonus = (bphaseStats[phase, 1]/100f);
            }else if(b.type == "Assault Troops")
            {
                bonus = (bphaseStats[phase, 3]/100f);
            }else if(b.type == "Light Infantry")
            {
                bonus = (bphaseStats[phase, 5]/100f);
            }else if(b.type == "Bowmen")
            {
                bonus = (bphaseStats[phase, 7]/100f);
            }else
            {
                bonus = (bphaseStats[phase, 9]/100f);
            }
            bonus += b.AttackModifier;

            if(bc == true)
            {
                bonus += BlueAUI[0].CommandStat / 10;
            }
              
            if(unbreak)
            {
                if(b.Unbreakable)
                {
                    totalDamage += (b.Attack * (1f+bonus) * b.quantity);
                }
            }
            else
            {
                if(first == true && b.FerociousCharge)
                {
                    totalDamage += (b.Attack * 2f * (1f+bonus) * b.quantity);
                }
                else
                {
                    totalDamage += (b.Attack * (1f+bonus) * b.quantity);
                }
            }
        }
        
        if(EnableRandom)
        {
            totalDamage *= (Random.Range(-DamageRange, DamageRange) + 1f);
        }

        return totalDamage;
    }

    /// <summary>
    /// Splits damage over red units by DamageProportion and turns it into casualties by dividing by
    /// the effective defense, Defense × (1 + bonus), where bonus comes from the even defense
    /// columns. The int cast truncates, so a share worth less than one troop kills none. Example:
    /// 1300 damage at proportion 0.4 is 520, and against Defense 2 with bonus 0.3 (2.6 per troop)
    /// it kills 200, costing 6000 morale.
    /// </summary>
    private void DealDamageToRed(int phase, float damage)
    {
        float leakage = 0f;
        foreach(BoatUnitStats b in RedUnits)
        {
            // Even columns hold defense stats: 2, 4, 6 and 8, with 10 for every other type.
            float bonus = 0f;
            if(b.type == "Spearmen"){
                bonus = (phaseStats[phase, 2]/100f);
            }else if(b.type == "Assault Troops")
            {
                bonus = (phaseStats[phase, 4]/100f);
            }else if(b.type == "Light Infantry")
            {
                bonus = (phaseStats[phase, 6]/100f);
            }else if(b.type == "Bowmen")
            {
                bonus = (phaseStats[phase, 8]/100f);
            }else
            {
                bonus = (phaseStats[phase, 10]/100f);
            }

            bonus += b.DefenseModifier;
            
            if(rc == true)
            {
                // The same command bonus used for attack also raises defense while rc holds.
                bonus += RedAUI[0].CommandStat / 10;
            }

            // Overkill on one unit carries to the next unit in list order as leakage, converted
            // back into damage using the overkilled unit's defense; once applied it is reset, so it
            // reaches the next unit only.
            b.quantity -= (int)((damage * b.DamageProportion + leakage) / (b.Defense * (1f + bonus)));
            leakage = 0f;
            if(b.quantity < 0)
            {
                // Example: a unit of 100 at 2.6 effective defense taking 300 damage drops to -15,
                // so 15 × 2.6 = 39 damage passes on before quantity is set to 0.
                leakage = Mathf.Abs(b.quantity) * (b.Defense * (1f + bonus));
                b.quantity = 0;
            }
            // Loss is measured from the round's snapshot, so this method must run at most once per
            // side per round, or casualties would cost morale twice.
            RedMorale -= (30 * (b.tempStartingQuantity - b.quantity));
        }
        
    }

    /// <summary>
    /// Blue counterpart of DealDamageToRed, using bphaseStats, bc and BlueAUI[0].CommandStat, with
    /// overkill carried to the next blue unit in the same way.
    /// </summary>
    private void DealDamageToBlue(int phase, float damage)
    {
        float leakage = 0f;
        foreach(BoatUnitStats b in BlueUnits)
        {
            float bonus = 0f;
            if(b.type == "Spearmen"){
                bonus = (bphaseStats[phase, 2]/100f);
            }else if(b.type == "Assault Troops")
            {
                bonus = (bphaseStats[phase, 4]/100f);
            }else if(b.type == "Light Infantry")
            {
                bonus = (bphaseStats[phase, 6]/100f);
            }else if(b.type == "Bowmen")
            {
                bonus = (bphaseStats[phase, 8]/100f);
            }else
            {
                bonus = (bphaseStats[phase, 10]/100f);
            }

            bonus += b.DefenseModifier;

            if(bc == true)
            {
                bonus += BlueAUI[0].CommandStat / 10;
            }

            b.quantity -= (int)((damage * b.DamageProportion + leakage) / (b.Defense * (1f + bonus)));
            leakage = 0f;
            if(b.quantity < 0)
            {
                leakage = Mathf.Abs(b.quantity) * (b.Defense * (1f + bonus));
                b.quantity = 0;
            }
            BlueMorale -= (30 * (b.tempStartingQuantity - b.quantity));
        }
    }

    /// <summary>
    /// Appends one round report: a phase and round header, then every unit that had troops at the
    /// round's start with its current count and this round's casualties, then truncated morale and
    /// the commander outcome (1 wounded, 2 killed, 3 captured, 0 none).
    /// </summary>
    private void returnRedOutput(string phase, int round, int commanderOutcome){
        int prevBoat = -1;
        string report = "Phase: " + phase + " Round : " + round.ToString() + "\n";

        foreach(BoatUnitStats bus in RedUnits)
        {
            // Units wiped out before this round are left out; if a boat's first listed unit is
            // skipped, the boat still gets its heading from the next unit.
            if(bus.tempStartingQuantity > 0){
                if(bus.boat > prevBoat)
                {
                    prevBoat = bus.boat;
                    report += "\n" + Boats[prevBoat] + "\n" + bus.quantity.ToString() + " " + bus.DiscordEmoji + "\nCasualties: " + (bus.tempStartingQuantity - bus.quantity).ToString() + "\n";
                }
                else
                {
                    report += bus.quantity.ToString() + " " + bus.DiscordEmoji + "\nCasualties: " + (bus.tempStartingQuantity - bus.quantity).ToString() + "\n";
                }
            }
        }
        // The int cast truncates toward zero; FixMorale has already clamped negative values.
        report += "Morale: " + ((int)RedMorale).ToString() + "\n";

        if(commanderOutcome == 1)
        {
            report += "Commander Wounded\n";
        }
        else if(commanderOutcome == 2)
        {
            report += "Commander Killed\n";
        }
        else if(commanderOutcome == 3)
        {
            report += "Commander Captured\n";
        }

        redOutput.Add(report);
    }

    /// <summary>
    /// Blue counterpart of returnRedOutput; its entry starts with a blank line, and the phase
    /// header appears only in the red entry.
    /// </summary>
    private void returnBlueOutput(string phase, int round, int commanderOutcome){
        int prevBoat = -1;
        string report = "\n";

        foreach(BoatUnitStats bus in BlueUnits)
        {
            if(bus.tempStartingQuantity > 0){
                if(bus.boat > prevBoat)
                {
                    prevBoat = bus.boat;
                    report += "\n" + Boats[prevBoat] + "\n" + bus.quantity.ToString() + " " + bus.DiscordEmoji + "\nCasualties: " + (bus.tempStartingQuantity - bus.quantity).ToString() + "\n";
                }
                else
                {
                    report += bus.quantity.ToString() + " " + bus.DiscordEmoji + "\nCasualties: " + (bus.tempStartingQuantity - bus.quantity).ToString() + "\n";
                }
            }
        }
        report += "Morale: " + ((int)BlueMorale).ToString() + "\n";

        if(commanderOutcome == 1)
        {
            report += "Commander Wounded\n";
        }
        else if(commanderOutcome == 2)
        {
            report += "Commander Killed\n";
        }
        else if(commanderOutcome == 3)
        {
            report += "Commander Captured\n";
        }
        
        blueOutput.Add(report);
    }

    private void FixMorale()
    {
        if(RedMorale < 0f)
        {
            RedMorale = 0f;
        }
        if(BlueMorale < 0f)
        {
            BlueMorale = 0f;
        }
    }

    /// <summary>
    /// Appends the final state of both sides; casualties here count from StartingQuantity over the
    /// whole battle, and units at zero are still listed.
    /// </summary>
    public void Conclude()
    {
        int prevBoat = -1;
        string redReport = "Conclusion:\n";
        string blueReport;
        foreach(BoatUnitStats bus in RedUnits)
        {
            if(bus.boat > prevBoat)
            {
                prevBoat = bus.boat;
                redReport += "\n" + Boats[prevBoat] + "\n" + bus.quantity.ToString() + " " + bus.DiscordEmoji + "\nCasualties: " + (bus.StartingQuantity - bus.quantity).ToString() + "\n";
            }
            else
            {
                redReport += bus.quantity.ToString() + " " + bus.DiscordEmoji + "\nCasualties: " + (bus.StartingQuantity - bus.quantity).ToString() + "\n";
            }
        }
        redReport += "Morale: " + ((int)RedMorale).ToString() + "\n";
        redOutput.Add(redReport);

        prevBoat = -1;
        blueReport = "\n";

        foreach(BoatUnitStats bus in BlueUnits)
        {
            if(bus.boat > prevBoat)
            {
                prevBoat = bus.boat;
                blueReport += "\n" + Boats[prevBoat] + "\n" + bus.quantity.ToString() + " " + bus.DiscordEmoji + "\nCasualties: " + (bus.StartingQuantity - bus.quantity).ToString() + "\n";
            }
            else
            {
                blueReport += bus.quantity.ToString() + " " + bus.DiscordEmoji + "\nCasualties: " + (bus.StartingQuantity - bus.quantity).ToString() + "\n";
            }
        }
        blueReport += "Morale: " + ((int)BlueMorale).ToString() + "\n";
        blueOutput.Add(blueReport);
    }
}
