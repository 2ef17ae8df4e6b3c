using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Sea battles, random off. From the Units sheet: Spear Militia (type 0) Spearmen attack 2 defence 2
/// morale 4; Retainers (3) Spearmen 3/3/5; Thegns (7) Assault Troops 5/4/6; Huscarls (8) Assault
/// Troops 6/5/7; Oathsworn (9) Spearmen 4/5/7; Royal Guard (15) Spearmen, Sworn Protectors. From the
/// Naval sheet: Spearmen +0 % on the armed merchant ship and the drakkar; Assault Troops -10 %/-10 %
/// on the armed merchant ship and +10 %/+5 % on the warship. Each lost troop costs 30 morale.
/// </summary>
public class SeaTests
{
    static readonly string[] handlers = { "RedOne", "RedTwo", "RedThree", "BlueOne", "BlueTwo", "BlueThree", "RoundOne", "RoundTwo", "RoundThree" };

    /// <summary>Rows on one boat type's panel: type, quantity pairs.</summary>
    static IEnumerable<string> Boat(int boat, string side, string morale, params int[] units)
        => new[] { "Boats Select " + boat }.Concat(Scene.Army(side, morale, units));

    static IEnumerable<string> Ships(string side, params int[] ships)
        => new[] { "Boats Select 0" }.Concat(ships.Select((s, k) => "AddUnit" + (side == "Red" ? "1" : "2") + " SetShip" + (k + 1) + " " + s));

    /// <summary>Commander multipliers (red, then blue) and rounds, as typed in the handlers' order.</summary>
    static IEnumerable<string> Commanders(string values) => values.Split(' ').Select((v, k) => "Commanders " + handlers[k] + " " + v);

    /// <summary>Fleets and commanders, then the stats page with a line typed there, then the battle.</summary>
    static SeaDamageCalculations Battle(string commanders, string stats, params IEnumerable<string>[] parts)
    {
        Scene.Run(new[] { "Menu ChangeScene 2" }.Concat(parts.SelectMany(p => p)).Concat(Commanders(commanders)).Concat(new[] { "FleetPanel swap 0", stats }).ToArray());
        SeaDamageCalculations sdc = Scene.Get<SeaDamageCalculations>("SeaBattle");
        sdc.EnableRandom = false;
        Scene.Send("StatsPanel swap 1");
        return sdc;
    }

    static int[] Quantities(List<BoatUnitStats> units) => units.Select(u => u.quantity).ToArray();

    /// <summary>
    /// Red: 400 Retainers on 2 armed merchant ships, 300 Thegns on 1 warship, morale multipliers 10:
    /// (400*5 + 300*6) * 10 = 38000. Blue: 300 Spear Militia on 1 armed merchant ship, 100 Oathsworn
    /// on 1 drakkar, multipliers 5: (300*4 + 100*7) * 5 = 9500. Shares: red 2/3 and 1/3, blue 1/2 each.
    /// Skirmish: blue strikes 300*2 + 100*4 = 1000 first: 1000*2/3/3 = 222 Retainers (178 left),
    ///   1000/3/(4*1.05) = 79 Thegns (221 left); morale 38000 - 301*30 = 28970. Red strikes with what
    ///   it had at the start of the round: 400*3 + 300*5*1.1 = 2850: 1425/2 = 712 Militia, 412 over
    ///   carried as 824 damage to the Oathsworn: (1425 + 824)/5 = 449: blue is wiped out and broken.
    /// Melee is skipped; one pursuit round finds nothing left. Pages: prephase, skirmish, pursuit, conclusion.
    /// </summary>
    static SeaDamageCalculations MainBattle(string rounds = "1 1 1", string stats = "") => Battle("0 0 0 0 0 0 " + rounds, stats,
        Boat(0, "Red", "10", 3, 400), Boat(1, "Red", "10", 7, 300), Ships("Red", 2, 1, 0),
        Boat(0, "Blue", "5", 0, 300), Boat(2, "Blue", "5", 9, 100), Ships("Blue", 1, 0, 1));

    [Fact]
    public void RowsOnTheShownBoatLandInThatBoatsOwner()
    {
        Scene.Run("Menu ChangeScene 2", "AddUnit1 SetShip1 2", "AddUnit1 SetShip2", "AddUnit1 SetCommand 20", "Boats Select 1", "AddUnit1 AddInput",
            "RedRow#1 SetType 7", "RedRow#1 SetQuantity 50", "AddUnit1 SetMoraleMultiplier 3", "AddUnit1 AddInput", "RemoveUnit1 RemoveInput");
        AddUnitInput boat0 = Scene.Get<AddUnitInput>("AddUnit1", 0), boat1 = Scene.Get<AddUnitInput>("AddUnit1", 1);
        Assert.Equal(new[] { "Spear Militia", "Thegns" }, boat1.types);
        Assert.Equal(new[] { 0, 50 }, boat1.quantities);
        Assert.Equal(new[] { "Spear Militia" }, boat0.types);
        Assert.Equal((3f, 1f), (boat1.moraleMultiplier, boat0.moraleMultiplier));
        Assert.Equal(new[] { 2, 1, 0 }, boat0.NumOfShips);
        Assert.Equal(20, boat0.CommandStat);
    }

    [Fact]
    public void CommanderMultipliersAndRoundsTakeTypedValuesAndEmptyTextDefaults()
    {
        Scene.Run(new[] { "Menu ChangeScene 2" }.Concat(Commanders("2 3 4 5 6 7 1 2 3")).ToArray());
        CommandMultiplier cm = Scene.Get<CommandMultiplier>("Commanders");
        Assert.Equal(new[] { 2f, 3f, 4f, 5f, 6f, 7f }, cm.RedMultipliers.Concat(cm.BlueMultipliers));
        Assert.Equal(new[] { 1, 2, 3 }, cm.rounds);
        Scene.Send(handlers.Select(h => "Commanders " + h).ToArray());
        Assert.Equal(new[] { 1f, 1f, 1f, 1f, 1f, 1f }, cm.RedMultipliers.Concat(cm.BlueMultipliers));
        Assert.Equal(new[] { 0, 0, 0 }, cm.rounds);
    }

    [Fact]
    public void ASmallBattleFollowsFromTheSheets()
    {
        SeaDamageCalculations sdc = MainBattle();
        Assert.Equal(new[] { 2 / 3f, 1 / 3f, 0.5f, 0.5f }, sdc.RedUnits.Concat(sdc.BlueUnits).Select(u => u.DamageProportion));
        Assert.Equal(4, sdc.redOutput.Count);
        Assert.StartsWith("Phase: Pursuit Round : 1", sdc.redOutput[2]);
        Assert.Equal("Conclusion:\n\nARMED MERCHANT SHIP\n178 :retainers:\nCasualties: 222\n\nWARSHIP\n221 :thegns:\nCasualties: 79\nMorale: 28970\n", sdc.redOutput[3]);
        Assert.Equal("\n\nARMED MERCHANT SHIP\n0 :spearmilitia:\nCasualties: 300\n\nDRAKKAR\n0 :oathsworn:\nCasualties: 100\nMorale: 0\n", sdc.blueOutput[3]);
        Assert.Equal(sdc.redOutput[0], Scene.Get<UnityEngine.UI.Text>("RedReport").text);
    }

    [Fact]
    public void TheReportPagesAndCopiesBothSides()
    {
        SeaDamageCalculations sdc = MainBattle();
        SeaOutput so = Scene.Get<SeaOutput>("SeaOutput");
        Scene.Send("SeaOutput Buttons 1", "SeaOutput Buttons 5", "SeaOutput Select x", "SeaOutput Select 9", "SeaOutput CopyToClipboard");
        Assert.Equal((1, "1", sdc.redOutput[1], sdc.blueOutput[1]), (so.pos, so.inf.text, so.rt.text, so.bt.text));
        Assert.Equal(sdc.redOutput[1].Replace("\n", " ") + " | " + sdc.blueOutput[1].Replace("\n", " "), GUIUtility.systemCopyBuffer);
    }

    /// <summary>
    /// With +300 % defence typed for blue's Spearmen in the skirmish, red's 2850 kill 1425/8 = 178
    /// Militia and 1425/20 = 71 Oathsworn; no melee round follows.
    /// </summary>
    [Fact]
    public void BluesPhaseFiguresComeFromBluesGrid()
    {
        SeaDamageCalculations sdc = MainBattle("1 0 1", "Stats SDefense1 300");
        Assert.Equal(new[] { 122, 29 }, Quantities(sdc.BlueUnits));
    }

    /// <summary>
    /// 300 Oathsworn (attack 4, defence 5) a side on armed merchant ships, one skirmish and two melee
    /// rounds. Each round both strike with what they had at its start: 1200 each, 240 deaths a side;
    /// then 240 each, 48 a side; then 48 each, 9 a side.
    /// </summary>
    [Fact]
    public void BothSidesStrikeWithTheirNumbersFromTheStartOfTheRound()
    {
        SeaDamageCalculations sdc = Battle("0 0 0 0 0 0 1 2 0", "", Boat(0, "Red", "10", 9, 300), Ships("Red", 1), Boat(0, "Blue", "10", 9, 300), Ships("Blue", 1));
        Assert.Equal(new[] { 3, 3 }, Quantities(sdc.RedUnits).Concat(Quantities(sdc.BlueUnits)));
    }

    /// <summary>
    /// Blue's 300 Huscarls strike 300*6*0.9 = 1620. Red's 10 Spear Militia take 1620/2*10/310/2 = 13,
    /// 3 over, carried as 6 damage to the 300 Retainers beside them: (783.87 + 6)/3 = 263. The Thegns
    /// on the warship take their own 810/4.2 = 192 and nothing more.
    /// </summary>
    [Fact]
    public void OverkillIsCarriedToTheNextUnitOnly()
    {
        SeaDamageCalculations sdc = Battle("0 0 0 0 0 0 1 0 0", "", Boat(0, "Red", "10", 0, 10, 3, 300), Boat(1, "Red", "10", 7, 300), Ships("Red", 1, 1),
            Boat(0, "Blue", "10", 8, 300), Ships("Blue", 1));
        Assert.Equal(new[] { 0, 37, 108 }, Quantities(sdc.RedUnits));
    }

    [Fact]
    public void ABoatTypeWithNoShipsTakesNoDamage()
    {
        SeaDamageCalculations sdc = Battle("0 0 0 0 0 0 1 0 0", "", Boat(0, "Red", "10", 3, 400), Boat(1, "Red", "10", 7, 300), Ships("Red", 1),
            Boat(0, "Blue", "10", 0, 300), Ships("Blue", 1));
        Assert.Equal(new[] { 200, 300 }, Quantities(sdc.RedUnits));
        Assert.Equal(0f, sdc.RedUnits[1].DamageProportion);
    }

    /// <summary>Blue's multipliers make a kill or capture of red's commander certain, a wound impossible.</summary>
    [Fact]
    public void SwornProtectorsOverThreeHundredLeaveOnlyTheWoundRoll()
    {
        SeaDamageCalculations sdc = Battle("0 0 0 0 100 100 1 0 0", "", Boat(0, "Red", "10", 15, 400), Ships("Red", 1), Boat(0, "Blue", "10", 0, 300), Ships("Blue", 1));
        Assert.DoesNotContain("Commander", sdc.redOutput[1]);
        sdc = Battle("0 0 0 0 100 100 1 0 0", "", Boat(0, "Red", "10", 15, 300), Ships("Red", 1), Boat(0, "Blue", "10", 0, 300), Ships("Blue", 1));
        Assert.Contains("Commander Killed", sdc.redOutput[1]);
    }
}
