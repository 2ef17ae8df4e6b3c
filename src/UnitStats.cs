/*
 * Fills one unit's fields from a row of text values. The first nine values are read in a fixed
 * order, an optional tenth turns on at most one trait flag, and an emoji tag is built from the
 * name.
 */
using System.Globalization;
using UnityEngine;

public class UnitStats : MonoBehaviour
{
    public string UnitName;
    public string UnitType;
    public int Tier;
    public string Culture;
    public int Cost;
    public int Upkeep;
    public float Attack;
    public float Defense;
    public int Morale;
    public string DiscordEmoji;
    public bool FerociousCharge = false;
    public bool Unbreakable = false;
    public bool SwornProtectors = false;
    public bool Sharpshooters = false;
    public bool DualPurpose = false;

    public void InstantiateUnitStats(string[] p)
    {
        UnitName = p[0];
        UnitType = p[1];
        // int.Parse uses the current culture while the float fields use the invariant culture; a
        // value that is not a number throws.
        Tier = int.Parse(p[2]);
        Culture = p[3];
        Cost = int.Parse(p[4]);
        Upkeep = int.Parse(p[5]);
        Attack = float.Parse(p[6], CultureInfo.InvariantCulture);
        Defense = float.Parse(p[7], CultureInfo.InvariantCulture);
        Morale = int.Parse(p[8]);
        // Traits are matched by substring and only the first match in this chain is set, so a
        // tenth value naming two traits turns on one flag only.
        if(p.Length >= 10)
        {
            if (p[9].Contains("Ferocious Charge"))
            {
                FerociousCharge = true;
            }
            else if (p[9].Contains("Unbreakable"))
            {
                Unbreakable = true;
            }
            else if (p[9].Contains("Sworn Protectors"))
            {
                SwornProtectors = true;
            }
            else if (p[9].Contains("Sharpshooters"))
            {
                Sharpshooters = true;
            }
            else if (p[9].Contains("ual-Purpo"))
            {
                DualPurpose = true;
            }
        }
        // Spaces are removed and the name is lowercased, so "Heavy Spearmen" gives
        // ":heavyspearmen:".
        DiscordEmoji = ":" + UnitName.Replace(" ", "").ToLower() +":";
    }
}
