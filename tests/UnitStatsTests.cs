/*
 * Checks that one sheet row fills a unit's fields and emoji tag, and that when two traits are
 * listed only Ferocious Charge, first in the trait chain, gets set.
 */
using UnityEngine;
using Xunit;

public class UnitStatsTests
{
    [Fact]
    public void ParsesARowAndSetsOnlyTheFirstTraitOfTheChain()
    {
        UnitStats u = new GameObject("u").AddComponent<UnitStats>();
        u.InstantiateUnitStats(new[] { "Royal Lancers", "Cavalry", "4", "Imperial", "65", "6", "8.5", "6", "9", "Unbreakable, Ferocious Charge" });
        Assert.Equal(("Royal Lancers", "Cavalry", 4, "Imperial", 65, 6), (u.UnitName, u.UnitType, u.Tier, u.Culture, u.Cost, u.Upkeep));
        Assert.Equal((8.5f, 6f, 9), (u.Attack, u.Defense, u.Morale));
        Assert.Equal(":royallancers:", u.DiscordEmoji);
        Assert.True(u.FerociousCharge);
        Assert.False(u.Unbreakable);
    }
}
