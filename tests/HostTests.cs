/*
 * Drives the host through whole event sequences: menu scene changes, panel swaps and page
 * switches, checked by which objects are found or shown, and the main loop reading standard input
 * until a Quit. It also checks that an event aimed at a hidden object or a failing handler is only
 * reported, and that the following events still run.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class HostTests
{
    [Fact]
    public void TheMenuOpensEachSceneResetComesBackAndQuitEndsTheLoop()
    {
        Scene.Run("Menu ChangeScene 1");
        Assert.NotNull(GameObject.Find("Calculator"));
        Scene.Send("ArmyPanel swap 0", "StatsPanel swap 1", "DamagePanel swap 1", "Output Reset", "Menu ChangeScene 2");
        Assert.Null(GameObject.Find("Calculator"));
        Assert.NotNull(GameObject.Find("Commanders"));
        Scene.Send("FleetPanel swap 0", "StatsPanel swap 0", "FleetPanel swap 0");
        TextReader stdin = Console.In;
        // Output Quit sets the quit flag, so the Output Reset after it is never read: the output
        // scene remains and no Menu exists.
        Console.SetIn(new StringReader("Menu ChangeScene 1\nArmyPanel swap 0\nStatsPanel swap 1\nDamagePanel swap 1\nOutput Quit\nOutput Reset\n"));
        try { Scene.Capture(Host.Main); } finally { Console.SetIn(stdin); }
        Assert.NotNull(GameObject.Find("Output"));
        Assert.Null(GameObject.Find("Menu"));
    }

    static bool[] Shown(params string[] names) => names.Select(n => Scene.Shown(n)).ToArray();

    [Fact]
    public void EachSwitchLeavesExactlyTheChosenPageShown()
    {
        Scene.Run("Menu ChangeScene 1", "ArmyPanel swap 0", "Stats Select 2", "Stats SwitchInputs 1");
        Assert.Equal(new[] { false, true }, Shown("ArmyPanel", "StatsPanel"));
        Assert.Equal(new[] { false, false, true }, Shown("Page0", "Page1", "Page2"));
        Assert.Equal(new[] { false, true }, new[] { Scene.Shown("RedInputs", 2), Scene.Shown("BlueInputs", 2) });
        Assert.Equal(new[] { false, true }, Shown("RedMirror", "BlueMirror"));
        Scene.Send("StatsPanel swap 1", "Damage Select 1");
        Assert.Equal(new[] { false, true, false, true, false }, Shown("StatsPanel", "DamagePanel", "Skirmish", "Melee", "Retreat"));
        Scene.Send("DamagePanel swap 1", "Output Reset", "Menu ChangeScene 2", "Boats Select 2");
        Assert.Equal(new[] { false, false, true }, Shown("Boat0", "Boat1", "Boat2"));
    }

    [Fact]
    public void AnEventOffScreenOrAThrowingHandlerIsReportedAndTheNextEventRuns()
    {
        // The output panel is still hidden here, so Output Select 1 is refused; abc gives a
        // FormatException that is logged, and the RedRow event after it still sets 40.
        string output = Scene.Run("Menu ChangeScene 1", "Output Select 1", "AddUnit1 SetCommand abc", "RedRow SetQuantity 40");
        Assert.Contains("Not on screen: Output", output);
        Assert.Contains("FormatException: ", output);
        Assert.Equal(40, Scene.Get<AddUnitInput>("AddUnit1").quantities[0]);
    }
}
