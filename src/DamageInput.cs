/*
 * Builds the damage entry rows for both sides and holds the numbers typed into them. setUp reads
 * unit types and quantities from the two AddUnitInput objects. For each type it creates one row in
 * each of three phases: skirmish, melee and retreat. It also adds three commander multiplier rows
 * per side, stacking every row downward from the red and blue anchor transforms. Each row gets a
 * DamageInputManager that points back here with its type index and phase, so typed values land in
 * rDamages, bDamages, RCommander and BCommander. Clear has to run before setUp runs again, because
 * it moves the anchors back up and destroys the rows.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class DamageInput : MonoBehaviour
{
    public AddUnitInput redTeam;
    public AddUnitInput blueTeam;

    public Transform red;
    public Transform blue;
    public GameObject rInput;
    public GameObject bInput;
    /// <summary>
    /// Sum of the red quantities, recomputed by setUp; it is the denominator of every red
    /// percentage label.
    /// </summary>
    float Rtotal;
    float Btotal;

    public GameObject rCommanderInput;
    public GameObject bCommanderInput;

    /// <summary>
    /// Every row setUp creates, both sides and all phases, so that Clear can destroy them.
    /// </summary>
    List<GameObject> listOfInputs = new List<GameObject>();

    /// <summary>
    /// Indexed by a commander row's num: 0 wounded, 1 killed, 2 captured, matching the labels set
    /// in setUp.
    /// </summary>
    public float[] RCommander = new float[3];
    public float[] BCommander = new float[3];

    /// <summary>
    /// The first index is the phase (0 skirmish, 1 melee, 2 retreat) and the second is the type's
    /// index in the team's types list. Each setUp reallocates it, so all entries restart at 0.
    /// </summary>
    public float[,] rDamages;
    public float[,] bDamages;
    /// <summary>
    /// Count of row heights the anchor has moved down since it was last restored, used to move it
    /// back up by the same distance.
    /// </summary>
    int redRows; int blueRows;

    public GameObject skirmish;
    public GameObject melee;
    public GameObject retreat;

    public Sprite image1;
    public Sprite image2;
    /// <summary>
    /// Paired with stats by index; Select highlights one button and enables its matching stats
    /// object.
    /// </summary>
    public Image[] buttons;
    public GameObject[] stats;

    /// <summary>
    /// Creates all rows for both teams in a fixed order: red skirmish and commanders, blue skirmish
    /// and commanders, red melee, red retreat, blue melee, blue retreat. The row counters link
    /// these steps, so reordering them shifts where rows appear.
    /// </summary>
    public void setUp()
    {
        Rtotal = 0;
        // Quantities 30 and 10 give Rtotal 40, so the labels read 75% and 25%; the int cast
        // truncates, so 1 of 3 shows 33%.
        foreach(int i in redTeam.quantities)
        {
            Rtotal += i;
        }
        rDamages = new float[3,redTeam.types.Count];
        for (int i = 0; i < redTeam.types.Count; i++)
        {
            // Skirmish rows are parented to the skirmish object and tagged phase 0, which selects
            // the first row of rDamages.
            GameObject rdi = Instantiate(rInput, red.position, bInput.transform.rotation, skirmish.transform);
            rdi.GetComponent<DamageInputManager>().num = i;
            rdi.GetComponent<DamageInputManager>().di = this;
            rdi.GetComponent<DamageInputManager>().phase = 0;
            float q = redTeam.quantities[i];
            // A zero total labels every type 0% instead of dividing by zero.
            if(Rtotal > 0)
            {
                rdi.transform.GetChild(0).GetComponent<Text>().text = redTeam.types[i] + "(" + ((int)(q / Rtotal * 100)).ToString() + "%)";
            }
            else
            {
                rdi.transform.GetChild(0).GetComponent<Text>().text = redTeam.types[i] + "(0%)";
            }
            listOfInputs.Add(rdi);
            // Each row sits one nineteen-and-a-half-th of the screen height below the last, about
            // 55 pixels on a 1080-pixel screen.
            red.position -= new Vector3(0f, Screen.height / 19.5f, 0f);
            redRows++;
        }
        // Commander rows are made once per side and parented to this object, not to a phase panel;
        // their num picks the RCommander slot.
        GameObject rci = Instantiate(rCommanderInput, red.position, bInput.transform.rotation, transform);
        rci.GetComponent<DamageInputManager>().num = 0;
        rci.GetComponent<DamageInputManager>().di = this;
        rci.transform.GetChild(0).GetComponent<Text>().text = "Wounded Multiplier";
        listOfInputs.Add(rci);
        red.position -= new Vector3(0f, Screen.height / 19.5f, 0f);
        redRows++;
        rci = Instantiate(rCommanderInput, red.position, bInput.transform.rotation, transform);
        rci.GetComponent<DamageInputManager>().num = 1;
        rci.GetComponent<DamageInputManager>().di = this;
        rci.transform.GetChild(0).GetComponent<Text>().text = "Killed Multiplier";
        listOfInputs.Add(rci);
        red.position -= new Vector3(0f, Screen.height / 19.5f, 0f);
        redRows++;
        rci = Instantiate(rCommanderInput, red.position, bInput.transform.rotation, transform);
        rci.GetComponent<DamageInputManager>().num = 2;
        rci.GetComponent<DamageInputManager>().di = this;
        rci.transform.GetChild(0).GetComponent<Text>().text = "Captured Multiplier";
        // The anchor is not moved after the last commander row, so redRows counts one row fewer
        // than were placed.
        listOfInputs.Add(rci);


        // Blue repeats the red steps with its own total, anchor and counter.
        Btotal = 0;
        foreach (int i in blueTeam.quantities)
        {
            Btotal += i;
        }
        bDamages = new float[3,blueTeam.types.Count];
        for (int i = 0; i < blueTeam.types.Count; i++)
        {
            GameObject bdi = Instantiate(bInput, blue.position, bInput.transform.rotation, skirmish.transform);
            bdi.GetComponent<DamageInputManager>().num = i;
            bdi.GetComponent<DamageInputManager>().di = this;
            bdi.GetComponent<DamageInputManager>().phase = 0;
            float q = blueTeam.quantities[i];
            if (Btotal > 0)
            {
                bdi.transform.GetChild(0).GetComponent<Text>().text = blueTeam.types[i] + "(" + ((int)(q / Btotal * 100)).ToString() + "%)";
            }
            else
            {
                bdi.transform.GetChild(0).GetComponent<Text>().text = blueTeam.types[i] + "(0%)";
            }
            listOfInputs.Add(bdi);
            blue.position -= new Vector3(0f, Screen.height/19.5f, 0f);
            blueRows++;
        }
        GameObject bci = Instantiate(bCommanderInput, blue.position, bInput.transform.rotation, transform);
        bci.GetComponent<DamageInputManager>().num = 0;
        bci.GetComponent<DamageInputManager>().di = this;
        bci.transform.GetChild(0).GetComponent<Text>().text = "Wounded Multiplier";
        listOfInputs.Add(bci);
        blue.position -= new Vector3(0f, Screen.height / 19.5f, 0f);
        blueRows++;
        bci = Instantiate(bCommanderInput, blue.position, bInput.transform.rotation, transform);
        bci.GetComponent<DamageInputManager>().num = 1;
        bci.GetComponent<DamageInputManager>().di = this;
        bci.transform.GetChild(0).GetComponent<Text>().text = "Killed Multiplier";
        listOfInputs.Add(bci);
        blue.position -= new Vector3(0f, Screen.height / 19.5f, 0f);
        blueRows++;
        bci = Instantiate(bCommanderInput, blue.position, bInput.transform.rotation, transform);
        bci.GetComponent<DamageInputManager>().num = 2;
        bci.GetComponent<DamageInputManager>().di = this;
        bci.transform.GetChild(0).GetComponent<Text>().text = "Captured Multiplier";
        listOfInputs.Add(bci);

        #region Red melee
        // Moves the anchor back to where the skirmish rows began. With 3 types, redRows is 5 here
        // (3 type rows plus 2 commander steps), matching the 5 downward moves.
        red.position += new Vector3(0f, Screen.height / 19.5f * redRows, 0f);
        redRows = 0;
        for (int i = 0; i < redTeam.types.Count; i++)
        {
            GameObject rdi = Instantiate(rInput, red.position, bInput.transform.rotation, melee.transform);
            rdi.GetComponent<DamageInputManager>().num = i;
            rdi.GetComponent<DamageInputManager>().di = this;
            rdi.GetComponent<DamageInputManager>().phase = 1;
            float q = redTeam.quantities[i];
            if (Rtotal > 0)
            {
                rdi.transform.GetChild(0).GetComponent<Text>().text = redTeam.types[i] + "(" + ((int)(q / Rtotal * 100)).ToString() + "%)";
            }
            else
            {
                rdi.transform.GetChild(0).GetComponent<Text>().text = redTeam.types[i] + "(0%)";
            }
            listOfInputs.Add(rdi);
            red.position -= new Vector3(0f, Screen.height / 19.5f, 0f);
            redRows++;
        }
        // Restoring again places the retreat rows at the same positions as the melee rows, under a
        // different parent.
        red.position += new Vector3(0f, Screen.height / 19.5f * redRows, 0f);
        redRows = 0;
        #endregion
        #region Red retreat
        for (int i = 0; i < redTeam.types.Count; i++)
        {
            GameObject rdi = Instantiate(rInput, red.position, bInput.transform.rotation, retreat.transform);
            rdi.GetComponent<DamageInputManager>().num = i;
            rdi.GetComponent<DamageInputManager>().di = this;
            rdi.GetComponent<DamageInputManager>().phase = 2;
            float q = redTeam.quantities[i];
            if (Rtotal > 0)
            {
                rdi.transform.GetChild(0).GetComponent<Text>().text = redTeam.types[i] + "(" + ((int)(q / Rtotal * 100)).ToString() + "%)";
            }
            else
            {
                rdi.transform.GetChild(0).GetComponent<Text>().text = redTeam.types[i] + "(0%)";
            }
            listOfInputs.Add(rdi);
            red.position -= new Vector3(0f, Screen.height / 19.5f, 0f);
            redRows++;
        }
        #endregion
        #region Blue melee
        // blueRows still holds the blue skirmish and commander steps, so this returns the blue
        // anchor to its start.
        blue.position += new Vector3(0f, Screen.height / 19.5f * blueRows, 0f);
        blueRows = 0;
        for (int i = 0; i < blueTeam.types.Count; i++)
        {
            GameObject bdi = Instantiate(bInput, blue.position, bInput.transform.rotation, melee.transform);
            bdi.GetComponent<DamageInputManager>().num = i;
            bdi.GetComponent<DamageInputManager>().di = this;
            bdi.GetComponent<DamageInputManager>().phase = 1;
            float q = blueTeam.quantities[i];
            if (Btotal > 0)
            {
                bdi.transform.GetChild(0).GetComponent<Text>().text = blueTeam.types[i] + "(" + ((int)(q / Btotal * 100)).ToString() + "%)";
            }
            else
            {
                bdi.transform.GetChild(0).GetComponent<Text>().text = blueTeam.types[i] + "(0%)";
            }
            listOfInputs.Add(bdi);
            blue.position -= new Vector3(0f, Screen.height / 19.5f, 0f);
            blueRows++;
        }
        blue.position += new Vector3(0f, Screen.height / 19.5f * blueRows, 0f);
        blueRows = 0;
        #endregion
        #region Blue retreat
        for (int i = 0; i < blueTeam.types.Count; i++)
        {
            GameObject bdi = Instantiate(bInput, blue.position, bInput.transform.rotation, retreat.transform);
            bdi.GetComponent<DamageInputManager>().num = i;
            bdi.GetComponent<DamageInputManager>().di = this;
            bdi.GetComponent<DamageInputManager>().phase = 2;
            float q = blueTeam.quantities[i];
            if (Btotal > 0)
            {
                bdi.transform.GetChild(0).GetComponent<Text>().text = blueTeam.types[i] + "(" + ((int)(q / Btotal * 100)).ToString() + "%)";
            }
            else
            {
                bdi.transform.GetChild(0).GetComponent<Text>().text = blueTeam.types[i] + "(0%)";
            }
            listOfInputs.Add(bdi);
            blue.position -= new Vector3(0f, Screen.height / 19.5f, 0f);
            // redRows and blueRows remain set after the retreat loops so Clear can undo that last
            // shift.
            blueRows++;
        }
        #endregion
    }

    public void Clear()
    {
        // Undoes the shift left by the two retreat loops, so the anchors are back where setUp
        // first found them.
        red.position += new Vector3(0f, Screen.height / 19.5f * redRows, 0f);
        blue.position += new Vector3(0f, Screen.height / 19.5f * blueRows, 0f);
        redRows = 0;
        blueRows = 0;
        foreach(GameObject go in listOfInputs)
        {
            Destroy(go);
        }
    }

    public void Select(int i)
    {
        // An index outside buttons leaves every button unselected and every stats object hidden;
        // stats needs at least as many entries as buttons.
        for(int x = 0; x < buttons.Length; x++)
        {
            if(x != i)
            {
                buttons[x].sprite = image1;
                stats[x].SetActive(false);
            }
            else
            {
                buttons[x].sprite = image2;
                stats[x].SetActive(true);
            }
        }
    }
}
