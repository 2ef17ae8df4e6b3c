using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds three commander multipliers per side and the round each one starts from, filled by UI
/// input fields.
/// </summary>
public class CommandMultiplier : MonoBehaviour
{
    public List<float> RedMultipliers = new List<float>();//multiplier list for red commanders
    public List<float> BlueMultipliers = new List<float>();//multiplier list for blue commanders


    public List<int> rounds = new List<int>();//list of starting rounds for multipliers

    /// <summary>
    /// Empty input resets to 1 so a cleared field leaves damage unscaled; text float.Parse rejects
    /// throws a FormatException.
    /// </summary>
    public void RedOne(string s)
    {
        if (s.Length >=1) //string isn't empty
        {
            RedMultipliers[0] = float.Parse(s); //set to input value
        }
        else
        {
            RedMultipliers[0] = 1; //else default
        }
        
    }
    public void RedTwo(string s)
    {
        if (s.Length >= 1) //string isn't empty
        {
            RedMultipliers[1] = float.Parse(s); //set to input value
        }
        else
        {
            RedMultipliers[1] = 1; //else default
        }
    }
    public void RedThree(string s)
    {
        if (s.Length >= 1) //string isn't empty
        {
            RedMultipliers[2] = float.Parse(s); //set to input value
        }
        else
        {
            RedMultipliers[2] = 1; //else default
        }
    }
    public void BlueOne(string s)
    {
        if (s.Length >= 1) //string isn't empty
        {
            BlueMultipliers[0] = float.Parse(s); //set to input value
        }
        else
        {
            BlueMultipliers[0] = 1; //else default
        }
    }
    public void BlueTwo(string s)
    {
        if (s.Length >= 1) //string isn't empty
        {
            BlueMultipliers[1] = float.Parse(s); //set to input value
        }
        else
        {
            BlueMultipliers[1] = 1; //else default
        }
    }
    public void BlueThree(string s)
    {
        if (s.Length >= 1) //string isn't empty
        {
            BlueMultipliers[2] = float.Parse(s); //set to input value
        }
        else
        {
            BlueMultipliers[2] = 1; //else default
        }
    }

    /// <summary>
    /// The lists start empty, so the setters index out of range if an input event fires before
    /// Start fills these three slots.
    /// </summary>
    private void Start()
    {
        for (int x = 0; x < 3; x++) //makes room in lists
        {
            RedMultipliers.Add(1); //sets default
            BlueMultipliers.Add(1); //sets default
            // Round 0 is the default start, so each multiplier applies from the beginning unless a
            // round is entered.
            rounds.Add(0);
        }
        
    }

    /// <summary>
    /// Empty input resets to round 0; non-integer text makes int.Parse throw.
    /// </summary>
    public void RoundOne(string s)
    {
        if (s.Length >= 1) //string isn't empty
        {
            rounds[0] = int.Parse(s); //set to input value
        }
        else
        {
            rounds[0] = 0; //else default
        }
    }
    public void RoundTwo(string s)
    {
        if (s.Length >= 1) //string isn't empty
        {
            rounds[1] = int.Parse(s); //set to input value
        }
        else
        {
            rounds[1] = 0; //else default
        }
    }
    public void RoundThree(string s)
    {
        if (s.Length >= 1) //string isn't empty
        {
            rounds[2] = int.Parse(s); //set to input value
        }
        else
        {
            rounds[2] = 0;//else default
        }
    }
}
