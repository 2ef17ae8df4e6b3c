/*
 * Checks that the spreadsheet loader builds unit, terrain, ship and commander figures matching
 * tab-separated copies of the sheets, whether it reads from the loopback server or from the cache
 * file while the server is down. Load clears the scene, builds a loader with a terrain dropdown
 * and steps once. AssertMatchesSheets then compares every list against the copied rows. Each test
 * starts from a fresh cache file so nothing stored by one test reaches another.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SheetsTests
{
    static DownloadScript Load(string url)
    {
        // Removes objects left by earlier tests before the loader is built.
        foreach (GameObject g in GameObject.all.ToArray()) UnityEngine.Object.Destroy(g);
        DownloadScript ds = new GameObject("Sheets").AddComponent<DownloadScript>();
        ds.dd = new GameObject("Terrain").AddComponent<Dropdown>();
        ds.sheetsUrl = url;
        GameObject.Step();
        return ds;
    }

    /// <summary>
    /// Skip(1) drops each sheet file's header row.
    /// </summary>
    static string[][] Rows(string sheet)
        => File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "sheets", sheet + ".tsv")).Skip(1).Select(l => l.Split('\t')).ToArray();

    /// <summary>
    /// Spaces and percent signs are stripped and the invariant culture is used, so "-5 %" reads as
    /// -5 and a point stays decimal under any current culture.
    /// </summary>
    static float Number(string cell) => float.Parse(cell.Replace(" ", "").Replace("%", ""), CultureInfo.InvariantCulture);

    static string Trait(UnitStats u) => u.FerociousCharge ? "Ferocious Charge" : u.Unbreakable ? "Unbreakable"
        : u.SwornProtectors ? "Sworn Protectors" : u.Sharpshooters ? "Sharpshooters" : u.DualPurpose ? "Dual-Purpose" : "";

    static void AssertBlocks(List<TerrainStats> blocks, string[][] rows)
    {
        // Each block takes ten rows, the first naming it, so 50 rows must give 5 blocks.
        Assert.Equal(rows.Length / 10, blocks.Count);
        for (int b = 0; b < blocks.Count; b++)
        {
            TerrainStats t = blocks[b];
            Assert.Equal(rows[b * 10][0], t.TerrainName);
            // Percentages become fractions, e.g. "+10 %" gives 0.1, in order: attack and defence
            // for each of the five unit types.
            Assert.Equal(rows.Skip(b * 10).Take(10).Select(r => Number(r[1]) / 100),
                new[] { t.smAttack, t.smDefense, t.atAttack, t.atDefense, t.liAttack, t.liDefense, t.bmAttack, t.bmDefense, t.cvAttack, t.cvDefense });
        }
    }

    static void AssertMatchesSheets(DownloadScript ds)
    {
        string[][] units = Rows("Units");
        Assert.Equal(units.Select(r => string.Join("|", r)),
            ds.statList.Select(u => string.Join("|", u.UnitName, u.UnitType, u.Tier, u.Culture, u.Cost, u.Upkeep, u.Attack, u.Defense, u.Morale, Trait(u))));
        string[][] land = Rows("Land Battle Info");
        AssertBlocks(ds.terrainList, land);
        AssertBlocks(ds.shipList, Rows("Naval"));
        // The commander chances and the morale penalty come from columns 5, 6 and 8 of the first
        // three land rows.
        Assert.Equal(land.Take(3).Select(r => Number(r[5])), ds.CommanderChances);
        Assert.Equal(land.Take(3).Select(r => Number(r[6])), ds.DefeatedCommanderChances);
        Assert.Equal(land.Take(3).Select(r => Number(r[8])), ds.MoralePenalty);
        Assert.Equal(new[] { "Swamps", "Forests", "Mountains", "Hills", "Plains" }, ds.dd.options.Select(o => o.text));
    }

    /// <summary>Loaded where the decimal separator is a comma; the sheets' figures keep their points.</summary>
    [Fact]
    public void LoadsUnitsTerrainsAndShipsFromTheSpreadsheet()
    {
        Scene.FreshPrefs();
        CultureInfo culture = CultureInfo.CurrentCulture;
        // German culture uses a comma as decimal separator; the finally restores the old culture
        // even if loading throws.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        DownloadScript ds;
        try { ds = Load(Scene.Url); } finally { CultureInfo.CurrentCulture = culture; }
        AssertMatchesSheets(ds);
    }

    [Fact]
    public void ReadsTheSameFiguresFromTheCacheWhenTheServerIsDown()
    {
        Scene.FreshPrefs();
        Load(Scene.Url);
        // The first load fills the cache; the second points at a port with no server.
        AssertMatchesSheets(Load(Scene.DeadUrl));
    }

    [Fact]
    public void WithNoCacheAndNoServerEachLoaderFailsOnItsOwn()
    {
        Scene.FreshPrefs();
        DownloadScript ds = null;
        // Both exception kinds must be printed, yet loading still returns a loader whose ship list
        // holds one entry.
        string output = Scene.Capture(() => ds = Load(Scene.DeadUrl));
        Assert.Contains("ArgumentException: ", output);
        Assert.Contains("ArgumentOutOfRangeException: ", output);
        Assert.Single(ds.shipList);
    }

    [Fact]
    public void StringToFloatReadsTheDigitsBetweenSignAndPercent()
    {
        TerrainStats t = new GameObject("t").AddComponent<TerrainStats>();
        Assert.Equal(0.15f, t.StringToFloat("+15%"));
        Assert.Equal(-0.05f, t.StringToFloat("-5 %"));
        Assert.Equal(0f, t.StringToFloat("+0 %"));
    }
}
