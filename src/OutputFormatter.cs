/*
 * Turns the round reports from DamageCalculations into one red and one blue text page per round
 * and shows one pair at a time. It also keeps a one-line-per-round copy list. ShowResults builds
 * the pages and adds them to rText and bText, so Clear has to run before ShowResults is called
 * again. Otherwise, the old pages stay at the front of the lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class OutputFormatter : MonoBehaviour
{
    public DamageCalculations dc;
    public GameObject rTextTemplate;
    public GameObject bTextTemplate;
    public Transform redSpot;
    public Transform blueSpot;
    public InputField inf;
    public List<GameObject> rText = new List<GameObject>();
    public List<GameObject> bText = new List<GameObject>();

    List<string> rOutput = new List<string>();
    List<string> bOutput = new List<string>();
    public List<string> copy = new List<string>();

    /// <summary>
    /// Index of the round pair on show; Buttons steps relative to it.
    /// </summary>
    public int pos;

    public void ShowResults()
    {
        pos = 0;
        rOutput = dc.redOutput;
        bOutput = dc.blueOutput;
        copy.Clear();
        for(int i = 0; i < rOutput.Count; i++)
        {
            // Newlines are flattened, so each round fits on one line: "Round 2:   red text | blue
            // text".
            copy.Add("Round " + i.ToString() + ":   " + rOutput[i].Replace("\n", " ") + " | " + bOutput[i].Replace("\n", " "));
        }
        for(int i = 0; i < rOutput.Count; i++)
        {
            GameObject page = Instantiate(rTextTemplate, redSpot.position, redSpot.rotation, transform);
            rText.Add(page);
            page.GetComponent<Text>().text = "Round " + i.ToString() + "\n\n" + rOutput[i];
            page.SetActive(false);
        }
        for (int i = 0; i < bOutput.Count; i++)
        {
            // bOutput must have at least as many entries as rOutput, since the copy loop above
            // indexes both by the red count.
            GameObject page = Instantiate(bTextTemplate, blueSpot.position, blueSpot.rotation, transform);
            bText.Add(page);
            page.GetComponent<Text>().text = "\n\n" + bOutput[i];
            page.SetActive(false);
        }
        // There must be at least one round, because page 0 is shown straight away.
        rText[0].SetActive(true);
        bText[0].SetActive(true);
    }

    /// <summary>
    /// Does nothing for text that is not a number or an index out of range.
    /// </summary>
    public void Select(string x)
    {
        int i;
        if (!int.TryParse(x, out i))
        {
            return;
        }
        if (i >= 0 && i < rText.Count)
        {
            pos = i;
            for(int s = 0; s < rText.Count; s++)
            {
                if(i == s)
                {
                    rText[s].SetActive(true);
                    bText[s].SetActive(true);
                }
                else
                {
                    rText[s].SetActive(false);
                    bText[s].SetActive(false);
                }
            }
        }
    }

    public void Clear()
    {
        foreach(GameObject go in rText)
        {
            Destroy(go);
        }
        foreach (GameObject go in bText)
        {
            Destroy(go);
        }
        rText.Clear();
        bText.Clear();
    }

    public void ConclusionFormat(string redReport, string blueReport, int result)
    {
        string rwins = "";
        string bwins = "";
        // Codes 0 and 1 fill the red line and code 2 fills the blue line; any other code leaves
        // both empty.
        if (result == 0)
        {
            rwins = "Draw";
        }
        else if (result == 1)
        {
            rwins = "Red Victory";
        }
        else if (result == 2)
        {
            bwins = "Blue Victory";
        }
        // Overwrites the last round's pages and copy entry with the conclusion, so ShowResults has
        // to run first.
        rText[rText.Count - 1].GetComponent<Text>().text = "Conclusion:\n\n" + redReport + "\n" + rwins;
        bText[bText.Count - 1].GetComponent<Text>().text = "\n\n" + blueReport + "\n" + bwins;
        copy[rText.Count - 1] = "Conclusion:   " + redReport.Replace("\n", " ") + " | " + blueReport.Replace("\n", " ") + "    " + rwins + bwins;
    }

    public void Buttons(int i)
    {
        // i is an offset from pos, such as -1 or 1. Steps past either end are ignored, and the
        // input field is updated to stay in step with the selection.
        if(pos + i >= 0 && pos + i < rText.Count ) 
        {
            inf.text = (pos + i).ToString();
            Select((pos + i).ToString());
        }
    }

    public void Reset()
    {
        // Reloads the scene at build index 0, which discards every object created here.
        SceneManager.LoadScene(0);
    }

    public void Quit()
    {
        // Application.Quit has no effect in the editor, so the log line shows that the call was
        // made.
        Application.Quit();
        Debug.Log("Quit");
    }
}
