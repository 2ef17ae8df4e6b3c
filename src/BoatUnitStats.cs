using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Per-unit data set in the Inspector; quantity changes while StartingQuantity stays as the
/// reference count, so losses can be measured against it.
/// </summary>
public class BoatUnitStats : MonoBehaviour
{
    public string UnitName; //name
    public int boat; //boat
    public float Attack; //Attack
    public float Defense; //Defense
    public float AttackModifier; //Attack modifier
    public float DefenseModifier; //Defense Modifier
    public string type; //type
    public int quantity; //quantity
    public int StartingQuantity; //starting quantity, constant
    public int tempStartingQuantity; //starting quantity, constant on player input
    public int Morale; //Morale
    public string DiscordEmoji; //Discord Emoji
    public bool FerociousCharge; //Ferocious charge bool

    public bool Unbreakable; // Unbreakable bool

    public bool SwornProtectors; // Sworn Protectors bool
    public bool Sharpshooters; // Sharpshooters bool
    



    /// <summary>
    /// Scales damage taken when crew capacity is limited, so values are expected between 0 and 1.
    /// </summary>
    public float DamageProportion; //proportion of damage sustained because of limited crew capacity
    
}
