/*
 * Sits on each damage or commander entry row and writes the row's text into DamageInput, picking
 * the red or blue arrays by the Red flag and the slot by phase and num.
 */
using UnityEngine;
using UnityEngine.UI;

public class DamageInputManager : MonoBehaviour
{
    public int num;
    public int phase;
    public DamageInput di;
    public bool Red;

    public void insert(string s)
    {
        if(s.Length > 0)
        {
            if(Red)
            {
                // The text is parsed as an integer and stored in the float table; empty text
                // stores 0.
                di.rDamages[phase,num] = int.Parse(s);
            }
            else
            {
                di.bDamages[phase, num] = int.Parse(s);
            }
        }
        else
        {
            if (Red)
            {
                di.rDamages[phase, num] = 0;
            }
            else
            {
                di.bDamages[phase, num] = 0;
            }
        }
    }

    public void InsertCommander(string s)
    {
        if (s.Length > 0)
        {
            if (Red)
            {
                // Empty text stores 1 here instead of 0.
                di.RCommander[num] = float.Parse(s);
            }
            else
            {
                di.BCommander[num] = float.Parse(s);
            }
        }
        else
        {
            if (Red)
            {
                di.RCommander[num] = 1;
            }
            else
            {
                di.BCommander[num] = 1;
            }
        }
    }
}
