using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One instance per side; the side with no previous-side reference owns the first input box, the
/// other side's remove button acts on that owner's lists.
/// </summary>
public class AddUnitInput : MonoBehaviour
{
    public GameObject prefab; //input box prefab
    public List<GameObject> listOfInputs = new List<GameObject>(); //list of input boxes
    public GameObject first; //first input box (fixed position)
    /// <summary>
    /// Counts the fixed first box, so with limit 5 only four more can be added.
    /// </summary>
    private int inputCount = 1; //number of inputs, starts at 1
    public int CommandStat; //command stat
    public AddUnitInput a; //AddUnitInput object of previous side

    public List<string> types = new List<string>(); //list of input unit type strings

    public List<int> quantities = new List<int>(); //list of input unit quantities

    public int limit; //max number of inputs allowed
    private List<GameObject> previousSideInputs; //list of inputs from the previous side
    private float offset; //offset from first in y axis


    private void Start()
    {

        


        // Without a, this object seeds the first box so types, quantities and listOfInputs stay
        // the same length.
        if(a != null)//if object not null
        {
            
            previousSideInputs = a.listOfInputs; //take the list of inputs from the previous side
            
        }
        else
        {
            listOfInputs.Add(first);
            types.Add("Spear Militia");
            quantities.Add(0);
            
        }


    }


    public void AddInput()
    {
        if (inputCount < limit)//if max number not reached
        {

            // Each new box sits one step of a nineteenth-and-a-half of screen height lower; on a
            // 1080-pixel screen that is about 55.4 pixels.
            offset += (Screen.height / 19.5f);

            GameObject tmp = Instantiate(prefab, new Vector3(first.transform.position.x, first.transform.position.y - offset, first.transform.position.z), first.transform.rotation, transform.parent); //instantiate prefab, offset by first for every increment of inputCount

            listOfInputs.Add(tmp); 
            // pos ties the box to its index in types and quantities, so it must be set before
            // inputCount increments.
            tmp.GetComponent<InputManager>().pos = inputCount; //set inputmanager pos to inputCount
            types.Add("Spear Militia");
            quantities.Add(0);
            inputCount++; //increment number of inputs

        }
    }
    public void RemoveInput()
    {
        // The first box is never removed; the count must stay at least 1.
        if (previousSideInputs.Count > 1)//if no. of inputs is > 1 as is the default
        {
            Destroy(previousSideInputs[previousSideInputs.Count - 1]); //destroy last input
            previousSideInputs.RemoveAt(previousSideInputs.Count - 1); //remove last input
            a.types.RemoveAt(a.types.Count - 1); //remove last type
            a.quantities.RemoveAt(a.quantities.Count - 1); //remove last quantity
            a.inputCount--;//decrent number of inputs
            // Undoing the offset lets the next added box reuse the freed slot.
            a.offset -= (Screen.height / 19.5f); //reduce offset in y
        }
    }
    public void SetCommand(string s)
    {
        if (s.Length > 0)//if string not empty
        {
            // Empty command falls back to 0; bad text makes int.Parse throw.
            CommandStat = int.Parse(s);//set command accordingly
        }
        else
        {
            CommandStat = 0;//else fallback
        }
    }

    public float moraleMultiplier = 1; //morale multiplier
    public void SetMoraleMultiplier(string s)
    {
        if (s.Length > 0)//if string not empty
        {
            moraleMultiplier = float.Parse(s); //set morale multipler accordingly
        }
        else
        {
            moraleMultiplier = 1; //else fallback
        }
    }

    /// <summary>
    /// Empty ship fields fall back to 1 ship, not 0.
    /// </summary>
    public int[] NumOfShips = new int[3]; //number of ships for boats
    public void SetShip1(string s)
    {
        if (s.Length > 0)//if string not empty
        {
            NumOfShips[0] = int.Parse(s); //set accordingly
        }
        else
        {
            NumOfShips[0] = 1; //else fallback
        }
    }
    public void SetShip2(string s)
    {
        if (s.Length > 0)//if string not empty
        {
            NumOfShips[1] = int.Parse(s); //set accordingly

        }
        else
            NumOfShips[1] = 1; //else fallback
    }
    public void SetShip3(string s)
    {
        if (s.Length > 0) //if string not empty
        {
            NumOfShips[2] = int.Parse(s); //set accordingly

        }
        else
            NumOfShips[2] = 1; //else fallback
    }
}
