using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Land battles on Plains, where Spearmen, Assault Troops and Bowmen get +0 %. From the Units sheet:
/// Spear Militia (type 0) Spearmen attack 2 defence 2 morale 4; Retainers (3) Spearmen 3/3/5;
/// Thegns (7) Assault Troops 5/4/6; Huscarls (8) Assault Troops 6/5/7; Oathsworn (9) Spearmen 4/5/7;
/// Royal Guard (15) Spearmen 6/7/9. Each casualty costs 30 morale.
/// </summary>
public class LandTests
{
    /// <summary>Rounds of skirmish, melee and pursuit, then any other stats lines, then setUp.</summary>
    static IEnumerable<string> Stats(int skirmish, int melee, int pursuit, params string[] more)
        => new[] { "ArmyPanel swap 0", "Stats SetTerrain 4", "Stats Rounds " + skirmish, "Stats Select 1", "Stats Rounds " + melee, "Stats Select 2", "Stats Rounds " + pursuit }
            .Concat(more).Concat(new[] { "StatsPanel swap 1", "Damage setUp" });

    static IEnumerable<string> Shares(int phase, string red, string blue)
        => new[] { "Damage Select " + phase }
            .Concat(red.Split(' ').Select((s, k) => "RedDamage#" + k + " insert " + s))
            .Concat(blue.Split(' ').Select((s, k) => "BlueDamage#" + k + " insert " + s));

    static DamageCalculations Battle(params IEnumerable<string>[] parts)
    {
        Scene.Run(new[] { "Menu ChangeScene 1" }.Concat(parts.SelectMany(p => p))
            .Concat(new[] { "DamagePanel swap 1", "Calculator ToggleRandom false", "Calculator LoadData" }).ToArray());
        return Scene.Get<DamageCalculations>("Calculator");
    }

    /// <summary>
    /// Red 600 Retainers and 400 Thegns, morale (600*5 + 400*6) * 2 = 10800; blue 300 Huscarls and 300
    /// Oathsworn, morale (300*7 + 300*7) * 2 = 8400. One round of each phase.
    /// Skirmish, shares 10/10 each: blue strikes 300*6 + 300*4 = 3000, red 600*3 + 400*5 = 3800.
    ///   Red loses 3000*10%/3 = 100 Retainers (500 left) and 3000*10%/4 = 75 Thegns (325 left);
    ///   blue loses 3800*10%/5 = 76 of each (224 left). Morale 10800 - 175*30 = 5550, 8400 - 152*30 = 3840.
    /// Melee, red shares 10/10, blue 20/20: blue strikes 224*6 + 224*4 = 2240, red 500*3 + 325*5 = 3125.
    ///   Red loses round(74.7) = 75 Retainers (425) and 56 Thegns (269): morale 5550 - 131*30 = 1620;
    ///   blue loses 3125*20%/5 = 125 of each (99 left): morale 3840 - 7500, broken: red wins.
    /// Pursuit, blue shares 50/50: red strikes 425*3 + 269*5 = 2620; 262 deaths on 99 Huscarls leave
    ///   163 over, carried as 163*5*100/50 = 1630 damage, 163 deaths on 99 Oathsworn: blue is wiped out.
    /// Pages: prebattle, skirmish, melee, pursuit and the conclusion.
    /// </summary>
    static DamageCalculations MainBattle() => Battle(Scene.Army("Red", "2", 3, 600, 7, 400), Scene.Army("Blue", "2", 8, 300, 9, 300),
        Stats(1, 1, 1), Shares(0, "10 10", "10 10"), Shares(1, "10 10", "20 20"), Shares(2, "50 50", "50 50"));

    [Fact]
    public void RowsAreAddedUpToTheLimitSetAndRemovedDownToTheFirst()
    {
        Scene.Run(new[] { "Menu ChangeScene 1" }.Concat(Enumerable.Repeat("AddUnit1 AddInput", 12))
            .Concat(new[] { "RedRow#9 SetType 18", "RedRow#9 SetQuantity 75", "RedRow#9 SetQuantity", "AddUnit1 SetCommand 25", "AddUnit1 SetMoraleMultiplier 1.5" }).ToArray());
        AddUnitInput red = Scene.Get<AddUnitInput>("AddUnit1");
        Assert.Equal(10, red.listOfInputs.Count);
        Assert.Equal(("Royal Lancers", 75), (red.types[9], red.quantities[9]));
        Assert.Equal((25, 1.5f), (red.CommandStat, red.moraleMultiplier));
        Scene.Send(Enumerable.Repeat("RemoveUnit1 RemoveInput", 12).Concat(new[] { "AddUnit1 SetCommand", "AddUnit1 SetMoraleMultiplier" }).ToArray());
        Assert.Equal((1, 1, 1), (red.listOfInputs.Count, red.types.Count, red.quantities.Count));
        Assert.DoesNotContain(GameObject.all, g => g.name == "RedRow(Clone)");
        Assert.Equal((0, 1f), (red.CommandStat, red.moraleMultiplier));
    }

    [Fact]
    public void PhaseStatsLandOnTheChosenPageAndMirrorFillsTheOtherSide()
    {
        string output = Scene.Run("Menu ChangeScene 1", "ArmyPanel swap 0", "Stats SetTerrain 3", "Stats Select 2", "Stats SAttack 15", "Stats CDefense1 7", "Stats Rounds 3", "press p", "press l");
        TTStatManager ttsm = Scene.Get<TTStatManager>("Stats");
        Assert.Equal("Hills", ttsm.terrain);
        Assert.Equal((3f, 15f, 0f), (ttsm.UStats[2, 0], ttsm.UStats[2, 1], ttsm.UStats[2, 10]));
        Assert.Equal((3f, 0f, 7f), (ttsm.UStats1[2, 0], ttsm.UStats1[2, 1], ttsm.UStats1[2, 10]));
        Assert.Contains("3 15 0 0 0 0 0 0 0 0 0 \n", output);
        Assert.Contains("3 0 0 0 0 0 0 0 0 0 7 \n", output);
        Scene.Send("Stats MirrorStats 0");
        // The red fields of page 2 are the 21st to 25th attack and defence fields.
        Assert.Equal(("0", "7"), (Scene.Get<InputField>("Attack", 20).text, Scene.Get<InputField>("Defense", 24).text));
        Assert.Equal(ttsm.UStats1, ttsm.UStats);
        Scene.Send("Stats SAttack1 9", "Stats MirrorStats 1", "Stats SAttack 4");
        Assert.Equal((4f, 0f), (ttsm.UStats[2, 1], ttsm.UStats1[2, 1]));
    }

    [Fact]
    public void SetUpLabelsTheSharesAndTypedValuesReachTheArrays()
    {
        string output = Scene.Run(new[] { "Menu ChangeScene 1" }.Concat(Scene.Army("Red", "1", 3, 600, 7, 400)).Concat(Scene.Army("Blue", "1", 8, 300, 9, 300))
            .Concat(Stats(1, 1, 1)).Concat(new[] { "Damage Select 1", "RedDamage#1 insert 35", "BlueDamage#0 insert 20", "BlueDamage#0 insert", "BlueCommander#2 InsertCommander 1.5", "RedCommander#0 InsertCommander 2", "RedCommander#0 InsertCommander" }).ToArray());
        DamageInput di = Scene.Get<DamageInput>("Damage");
        Assert.Contains("[Label] Retainers(60%)\n[Label] Thegns(40%)\n[Label] Wounded Multiplier", output);
        Assert.Contains("[Label] Huscarls(50%)\n[Label] Oathsworn(50%)", output);
        Assert.Equal((35f, 0f, 0f), (di.rDamages[1, 1], di.rDamages[0, 1], di.bDamages[1, 0]));
        Assert.Equal(new[] { 1f, 0f, 0f }, di.RCommander);
        Assert.Equal(new[] { 0f, 0f, 1.5f }, di.BCommander);
        Scene.Send("Damage Clear");
        Assert.DoesNotContain(GameObject.all, g => g.name.EndsWith("Damage(Clone)") || g.name.EndsWith("Commander(Clone)"));
        Assert.Equal((0f, 0f), (di.red.position.y, di.blue.position.y));
    }

    [Fact]
    public void ATwoUnitBattleFollowsFromTheSheetAndTheShares()
    {
        DamageCalculations dc = MainBattle();
        OutputFormatter of = Scene.Get<OutputFormatter>("Output");
        Assert.Equal(5, of.rText.Count);
        Assert.Equal("Round 2:   Phase: Melee    425 :retainers: Casualties: 75 269 :thegns: Casualties: 56 Morale: 1620 | "
            + " 99 :huscarls: Casualties: 125 99 :oathsworn: Casualties: 125 Morale: 0", of.copy[2]);
        Assert.Equal("Conclusion:\n\n425 :retainers:\nCasualties: 175\n269 :thegns:\nCasualties: 131\n\nRed Victory", of.rText[4].GetComponent<Text>().text);
        Assert.Equal("\n\n0 :huscarls:\nCasualties: 300\n0 :oathsworn:\nCasualties: 300\n\n", of.bText[4].GetComponent<Text>().text);
        Assert.Equal(1, dc.result);
    }

    [Fact]
    public void TheReportPagesCopiesAndClears()
    {
        MainBattle();
        OutputFormatter of = Scene.Get<OutputFormatter>("Output");
        Scene.Send("Output Buttons 1", "Output Buttons 1", "Output Buttons 5", "Output Select 9", "Output Buttons -1", "Copy CopyToClipboard");
        Assert.Equal((1, "1"), (of.pos, of.inf.text));
        Assert.Equal(new[] { false, true, false, false, false }, of.rText.Select(t => t.activeSelf));
        Assert.Equal(of.copy[1], GUIUtility.systemCopyBuffer);
        Scene.Send("Output Clear");
        Assert.Empty(of.rText);
        Assert.DoesNotContain(GameObject.all, g => g.name.EndsWith("Report(Clone)"));
    }

    /// <summary>
    /// Blue 50 Spear Militia and 300 Huscarls, morale (200 + 2100) * 10 = 23000, skirmish shares 10/10:
    /// red strikes 3800, 190 deaths on 50 Militia leave 140 over, carried as 140*2*100/10 = 2800
    /// damage, 56 Huscarls; then 76 Huscarls of their own share. 182 died, so morale 23000 - 5460.
    /// </summary>
    [Fact]
    public void SurplusDeathsCarryToTheNextSlotAndCountOnce()
    {
        DamageCalculations dc = Battle(Scene.Army("Red", "1", 3, 600, 7, 400), Scene.Army("Blue", "10", 0, 50, 8, 300), Stats(1, 0, 0), Shares(0, "10 20", "10 10"));
        Assert.Equal(new[] { 0, 168 }, dc.quantitiesBlue);
        Assert.Equal(17540f, dc.bMorale);
    }

    /// <summary>
    /// A melee round only: blue's Oathsworn (defence 5) get +100 % in blue's melee grid, so red's
    /// 600 Retainers (600*3 = 1800) kill 1800*10%/10 = 18 of them, not 36.
    /// </summary>
    [Fact]
    public void BluesDefenceComesFromBluesGridForThePhase()
    {
        DamageCalculations dc = Battle(Scene.Army("Red", "1", 3, 600), Scene.Army("Blue", "1", 9, 300), Stats(0, 1, 0, "Stats Select 1", "Stats SDefense1 100"), Shares(1, "10", "10"));
        Assert.Equal(282, dc.quantitiesBlue[0]);
    }

    /// <summary>
    /// Blue's wounded multiplier 20 makes red's 10 % chance certain: red's morale 3000 * (1 - 0.1)
    /// from the sheet's -100, less 1800 * 10 % / 3 * 30 = 1200 for its casualties.
    /// </summary>
    [Fact]
    public void ACommanderLossLowersMoraleByTheSheetsPenalty()
    {
        DamageCalculations dc = Battle(Scene.Army("Red", "1", 3, 600), Scene.Army("Blue", "1", 9, 300), Stats(1, 0, 0), Shares(0, "10", "10"), new[] { "BlueCommander#0 InsertCommander 20" });
        Assert.Contains("Commander Wounded", dc.redOutput[1]);
        Assert.Equal(1500f, dc.rMorale);
    }

    /// <summary>
    /// Blue's 400 Royal Longbowmen (attack 7, 355 left) scale its wounded multiplier 20 by 4 for red's
    /// roll, a certain wound: red's morale 6000 * (1 - 0.1) less 2800 * 10 % / 3 = 93 deaths * 30. A
    /// second run from the same inputs gives the same report, and the typed multiplier stays.
    /// </summary>
    [Fact]
    public void ASecondBattleRunsFromTheSameInputs()
    {
        DamageCalculations dc = Battle(Scene.Army("Red", "2", 3, 600), Scene.Army("Blue", "1", 17, 400), Stats(1, 0, 0), Shares(0, "10", "10"), new[] { "BlueCommander#0 InsertCommander 20" });
        List<string> first = dc.redOutput.ToList();
        Scene.Send("Output Clear", "Calculator LoadData");
        Assert.Equal(first, dc.redOutput);
        Assert.Equal(2610f, dc.rMorale);
        Assert.Equal(20f, Scene.Get<DamageInput>("Damage").BCommander[0]);
    }

    /// <summary>
    /// Both sides field 300 Royal Guard (only the wound can be rolled) with a 10 % * 2.5 = 25 % wound
    /// chance in melee. Seed 0 rolls 72.6 for red, then 81.7 for blue: neither is wounded.
    /// </summary>
    [Fact]
    public void RedsMeleeWoundChanceEqualsBlues()
    {
        Random.InitState(0);
        DamageCalculations dc = Battle(Scene.Army("Red", "10", 15, 300), Scene.Army("Blue", "10", 15, 300), Stats(0, 1, 0), Shares(1, "1", "1"),
            new[] { "RedCommander#0 InsertCommander 2.5", "BlueCommander#0 InsertCommander 2.5" });
        Assert.DoesNotContain("Commander", dc.redOutput[1]);
        Assert.DoesNotContain("Commander", dc.blueOutput[1]);
    }

    /// <summary>
    /// Multipliers 1: blue's morale 4200 - 152*30 breaks in the first skirmish round, red's holds
    /// (5400 - 175*30 = 150): the second skirmish round and melee are skipped and red pursues.
    /// </summary>
    [Fact]
    public void ASideBrokenInTheSkirmishSkipsMeleeAndIsPursued()
    {
        DamageCalculations dc = Battle(Scene.Army("Red", "1", 3, 600, 7, 400), Scene.Army("Blue", "1", 8, 300, 9, 300), Stats(2, 1, 1),
            Shares(0, "10 10", "10 10"), Shares(1, "10 10", "10 10"), Shares(2, "10 10", "10 10"));
        Assert.Equal(4, dc.redOutput.Count);
        Assert.StartsWith("Phase: Retreat/Pursuit", dc.redOutput[2]);
        Assert.Equal((1, 150f), (dc.result, dc.rMorale));
    }
}
