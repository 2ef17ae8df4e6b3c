using System.Globalization;
using UnityEngine;

/// <summary>
/// Holds one terrain's percentage modifiers, one attack/defence pair for each of five unit classes.
/// </summary>
public class TerrainStats : MonoBehaviour
{
    public string TerrainName;
    public float smAttack;
    public float smDefense;
    public float atAttack;
    public float atDefense;
    public float liAttack;
    public float liDefense;
    public float bmAttack;
    public float bmDefense;
    public float cvAttack;
    public float cvDefense;

    /// <summary>
    /// A row with fewer than 11 cells is ignored and all fields keep their previous values. Extra
    /// cells are not read.
    /// </summary>
    public void InstantiateTerrainStats(string[] s)
    {
        if(s.Length >= 11)
        {
            TerrainName = s[0];
            smAttack = StringToFloat(s[1]);
            smDefense = StringToFloat(s[2]);
            atAttack = StringToFloat(s[3]);
            atDefense = StringToFloat(s[4]);
            liAttack = StringToFloat(s[5]);
            liDefense = StringToFloat(s[6]);
            bmAttack = StringToFloat(s[7]);
            bmDefense = StringToFloat(s[8]);
            cvAttack = StringToFloat(s[9]);
            cvDefense = StringToFloat(s[10]);
        }
    }

    /// <summary>
    /// Turns text such as "+15%" into 0.15 and text without a plus into a negative fraction. The
    /// substring length is the index of '%' minus 1, so the sign must be the first character. For
    /// "+15%" that gives start 1 and length 2, which reads "15".
    /// </summary>
    public float StringToFloat(string s)
    {
        float f;
        if (s.Contains("+"))
        {
            f = float.Parse((s.Substring(s.IndexOf('+') + 1, s.IndexOf('%')-1)).Replace(" ", ""), CultureInfo.InvariantCulture) / 100.0f;
        }
        else
        {
            f = -1 * float.Parse(s.Substring(s.IndexOf('-') + 1, s.IndexOf('%') - 1).Replace(" ", ""), CultureInfo.InvariantCulture) / 100.0f;
        }
        return f;
    }
}
