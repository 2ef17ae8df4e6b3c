/*
 * Ties one unit row's type dropdown and quantity field to slot pos of the AddUnitInput object
 * found by name at Start. The two flag chooses AddUnit2 instead of AddUnit1.
 */
using UnityEngine;
using UnityEngine.UI;

public class InputManager : MonoBehaviour
{
    public int pos;
    string[] unitNames = { "Spear Militia", "Hunters", "Skirmishers", "Retainers", "Archers", "Ambushers", "Light Horsemen", "Thegns", "Huscarls", "Oathsworn", "Shieldmaidens", "Rangers", "Hearth Riders", "Berserkers", "Bloodsworn" , "Royal Guard", "Imperial Reclaimers", "Royal Longbowmen", "Royal Lancers"};
    public bool two;
    AddUnitInput aui;

    private void Start()
    {
        if (two)
        {
            aui = GameObject.Find("AddUnit2").GetComponent<AddUnitInput>();
        }
        else
        {
            aui = GameObject.Find("AddUnit1").GetComponent<AddUnitInput>();
        }
    }

    public void SetType(int i)
    {
        // i indexes unitNames, so the dropdown's options must be in the same order. pos must
        // already exist in the types list, because this call writes into that slot.
        aui.types[pos] = unitNames[i];
    }
    public void SetQuantity(string s)
    {
        // An empty field or other text that is not a number keeps the old quantity.
        int q;
        if (int.TryParse(s, out q))
        {
            aui.quantities[pos] = q;
        }
    }
}
