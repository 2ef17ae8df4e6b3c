/*
 * Keeps two 3-by-11 tables of numbers typed into UI input fields, one table per side, and lets
 * either table be copied over the other. Select sets the row (x) that the text handlers write to
 * and shows the panel for that row. SwitchInputs shows one side's input groups and hides the other
 * side's. Each handler parses its text and writes one column of the selected row. Column 0 is
 * written to both tables, while columns 1 to 10 hold attack and defense pairs. MirrorStats clones
 * one table onto the other and rewrites the shown fields to match, and Update can print either
 * table to the log.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class TTStatManager : MonoBehaviour
{
    public Sprite image1;
    public Sprite image2;
    public Image[] buttons;
    public GameObject[] stats;
    /// <summary>
    /// Each row is selected by x. Column 0 holds rounds. Odd columns 1, 3, 5, 7 and 9 hold attack
    /// values, and the even column after each holds the matching defense value, in S, At, Li, B, C
    /// order. The handlers without the 1 suffix write here.
    /// </summary>
    public float[,] UStats = new float[3, 11];
    string[] terrains = { "Swamps", "Forests", "Mountains", "Hills", "Plains" };
    public string terrain;
    /// <summary>
    /// Every stat handler uses this as the row index. It must be 0 to 2 or those writes throw
    /// IndexOutOfRangeException, although Select stores any value it gets.
    /// </summary>
    public int x;
    public GameObject[] redInputs;
    public GameObject[] blueInputs;
    public GameObject redMirror;
    public GameObject blueMirror;

    /// <summary>
    /// This table has the same layout as UStats and is written by the handlers ending in 1. Rounds
    /// is the only handler that writes both tables at once.
    /// </summary>
    public float[,] UStats1 = new float[3, 11];


    /// <summary>
    /// Button y gets the selected sprite and its panel is shown; every other button gets the plain
    /// sprite and its panel is hidden. If y is outside the buttons range, every panel is hidden but
    /// x is still set to y. The stats array needs at least as many entries as buttons.
    /// </summary>
    public void Select(int y)
    {
        x = y;
        for(int i =0; i < buttons.Length; i++)
        {
            if(i != y)
            {
                buttons[i].sprite = image1;
                stats[i].SetActive(false);
            }
            else
            {
                buttons[i].sprite = image2;
                stats[i].SetActive(true);
            }
        }
        
    }

    /// <summary>
    /// When y is 0, the red input groups and the red mirror object are shown and the blue ones are
    /// hidden; any other value does the reverse.
    /// </summary>
    public void SwitchInputs(int y)
    {
        if(y == 0)
        {
            foreach (GameObject g in redInputs)
            {
                g.SetActive(true);
            }
            foreach (GameObject g in blueInputs)
            {
                g.SetActive(false);
            }
            redMirror.SetActive(true);
            blueMirror.SetActive(false);
        }
        else
        {
            foreach (GameObject g in blueInputs)
            {
                g.SetActive(true);
            }
            foreach (GameObject g in redInputs)
            {
                g.SetActive(false);
            }
            redMirror.SetActive(false);
            blueMirror.SetActive(true);
        }
    }

    /// <summary>
    /// Valid values of y are 0 to 4, so 2 gives "Mountains"; any other value throws.
    /// </summary>
    public void SetTerrain(int y)
    {
        terrain = terrains[y];
    }

    public void Rounds(string s)
    {
        // Empty text stores 0 instead of failing. Text that is not a whole number, such as a lone
        // "-" while the user is typing, makes int.Parse throw FormatException and leaves the cell
        // unchanged.
        if(s.Length > 0)
        {
            // Rounds is the only value written to both tables, so it stays the same whichever side
            // is mirrored later.
            UStats[x, 0] = int.Parse(s);
            UStats1[x, 0] = int.Parse(s);
        }
        else
        {
            UStats[x, 0] = 0;
            UStats1[x, 0] = 0;

        }
    }

    /// <summary>
    /// The handlers below follow the same pattern as Rounds, but each one writes a single fixed
    /// column of row x in UStats only.
    /// </summary>
    public void SAttack(string s)
    {
        if (s.Length > 0)
        {
            UStats[x, 1] = int.Parse(s);
        }
        else
        {
            UStats[x, 1] = 0;
        }
    }

    public void AtAttack(string s)
    {
        if (s.Length > 0)
        {
            UStats[x, 3] = int.Parse(s);
        }
        else
        {
            UStats[x, 3] = 0;
        }
    }

    public void LiAttack(string s)
    {
        if (s.Length > 0)
        {
            UStats[x, 5] = int.Parse(s);
        }
        else
        {
            UStats[x, 5] = 0;
        }
    }

    public void BAttack(string s)
    {
        if (s.Length > 0)
        {
            UStats[x, 7] = int.Parse(s);
        }
        else
        {
            UStats[x, 7] = 0;
        }
    }

    public void CAttack(string s)
    {
        if (s.Length > 0)
        {
            UStats[x, 9] = int.Parse(s);
        }
        else
        {
            UStats[x, 9] = 0;
        }
    }

    public void SDefense(string s)
    {
        if (s.Length > 0)
        {
            UStats[x, 2] = int.Parse(s);
        }
        else
        {
            UStats[x, 2] = 0;
        }
    }

    public void AtDefense(string s)
    {
        if (s.Length > 0)
        {
            UStats[x, 4] = int.Parse(s);
        }
        else
        {
            UStats[x, 4] = 0;
        }
    }

    public void LiDefense(string s)
    {
        if (s.Length > 0)
        {
            UStats[x, 6] = int.Parse(s);
        }
        else
        {
            UStats[x, 6] = 0;
        }
    }

    public void BDefense(string s)
    {
        if (s.Length > 0)
        {
            UStats[x, 8] = int.Parse(s);
        }
        else
        {
            UStats[x, 8] = 0;
        }
    }

    public void CDefense(string s)
    {
        if (s.Length > 0)
        {
            UStats[x, 10] = int.Parse(s);
        }
        else
        {
            UStats[x, 10] = 0;
        }
    }


    /// <summary>
    /// These handlers match the ones above but write UStats1, using the same column for each stat.
    /// </summary>
    public void SAttack1(string s)
    {
        if (s.Length > 0)
        {
            UStats1[x, 1] = int.Parse(s);
        }
        else
        {
            UStats1[x, 1] = 0;
        }
    }

    public void AtAttack1(string s)
    {
        if (s.Length > 0)
        {
            UStats1[x, 3] = int.Parse(s);
        }
        else
        {
            UStats1[x, 3] = 0;
        }
    }

    public void LiAttack1(string s)
    {
        if (s.Length > 0)
        {
            UStats1[x, 5] = int.Parse(s);
        }
        else
        {
            UStats1[x, 5] = 0;
        }
    }

    public void BAttack1(string s)
    {
        if (s.Length > 0)
        {
            UStats1[x, 7] = int.Parse(s);
        }
        else
        {
            UStats1[x, 7] = 0;
        }
    }

    public void CAttack1(string s)
    {
        if (s.Length > 0)
        {
            UStats1[x, 9] = int.Parse(s);
        }
        else
        {
            UStats1[x, 9] = 0;
        }
    }

    public void SDefense1(string s)
    {
        if (s.Length > 0)
        {
            UStats1[x, 2] = int.Parse(s);
        }
        else
        {
            UStats1[x, 2] = 0;
        }
    }

    public void AtDefense1(string s)
    {
        if (s.Length > 0)
        {
            UStats1[x, 4] = int.Parse(s);
        }
        else
        {
            UStats1[x, 4] = 0;
        }
    }

    public void LiDefense1(string s)
    {
        if (s.Length > 0)
        {
            UStats1[x, 6] = int.Parse(s);
        }
        else
        {
            UStats1[x, 6] = 0;
        }
    }

    public void BDefense1(string s)
    {
        if (s.Length > 0)
        {
            UStats1[x, 8] = int.Parse(s);
        }
        else
        {
            UStats1[x, 8] = 0;
        }
    }

    public void CDefense1(string s)
    {
        if (s.Length > 0)
        {
            UStats1[x, 10] = int.Parse(s);
        }
        else
        {
            UStats1[x, 10] = 0;
        }
    }
     
    public void MirrorStats(int y)
    {
        // Two InputFields are collected for each child of each input group, taken from that
        // child's second and third children in hierarchy order. The loops below assume at least 30
        // fields, ten per row, or the indexing throws ArgumentOutOfRangeException.
        List<InputField> list = new List<InputField>();
        if (y == 0)
        {
            foreach (GameObject g in redInputs)
            {
                for (int i = 0; i < g.transform.childCount; i++)
                {
                    list.Add(g.transform.GetChild(i).GetChild(1).gameObject.GetComponent<InputField>());
                    list.Add(g.transform.GetChild(i).GetChild(2).gameObject.GetComponent<InputField>());
                }
            }
            // This copies the values, not the reference, so later edits to either side change that
            // side only.
            UStats = (float[,])UStats1.Clone();

            // Pair i of row r goes to list[r*10 + i*2] and the index after it. For example, row 1
            // with i = 2 puts UStats1[1, 5] into list[14] and UStats1[1, 6] into list[15]. Column
            // 0 is never written to these fields.
            for (int i =0; i < 5; i++)
            {
                list[i*2].text = UStats1[0, i*2+1].ToString();
                list[i*2+1].text = UStats1[0, i*2+2].ToString();
            }
            for (int i = 0; i < 5; i++)
            {
                list[i * 2 + 10].text = UStats1[1, i * 2 + 1].ToString();
                list[i * 2 + 11].text = UStats1[1, i * 2 + 2].ToString();
            }
            for (int i = 0; i < 5; i++)
            {
                list[i * 2 + 20].text = UStats1[2, i * 2 + 1].ToString();
                list[i * 2 + 21].text = UStats1[2, i * 2 + 2].ToString();
            }
        }
        else
        {
            // The fields are collected the same way from the blue groups; here UStats is the
            // source and UStats1 receives the copy.
            foreach (GameObject g in blueInputs)
            {
                for (int i = 0; i < g.transform.childCount; i++)
                {
                    list.Add(g.transform.GetChild(i).GetChild(1).gameObject.GetComponent<InputField>());
                    list.Add(g.transform.GetChild(i).GetChild(2).gameObject.GetComponent<InputField>());
                }
            }
            // As above, this copies the values instead of sharing one array between both sides.
            UStats1 = (float[,])UStats.Clone();
            for (int i = 0; i < 5; i++)
            {
                list[i * 2].text = UStats[0, i * 2 + 1].ToString();
                list[i * 2 + 1].text = UStats[0, i * 2 + 2].ToString();
            }
            for (int i = 0; i < 5; i++)
            {
                list[i * 2 + 10].text = UStats[1, i * 2 + 1].ToString();
                list[i * 2 + 11].text = UStats[1, i * 2 + 2].ToString();
            }
            for (int i = 0; i < 5; i++)
            {
                list[i * 2 + 20].text = UStats[2, i * 2 + 1].ToString();
                list[i * 2 + 21].text = UStats[2, i * 2 + 2].ToString();
            }
        }
    }

    /// <summary>
    /// GetKey is true on every frame while the key is held, so holding P or L logs the whole table
    /// once per frame, one row per line.
    /// </summary>
    private void Update()
    {
        if (Input.GetKey("p"))
        {
            string s = "";
            for (int i =0;i <3;i++)
            {
                for (int j =0;j <11;j++)
                {
                    s += UStats[i, j] + " ";
                }
                s += "\n";
            }
            Debug.Log(s);
        }
        
        if (Input.GetKey("l"))
        {
            string s = "";
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 11; j++)
                {
                    s += UStats1[i, j] + " ";
                }
                s += "\n";
            }
            Debug.Log(s);
        }
    }

    /// <summary>
    /// Sets all 33 cells of both tables to 0 when the component starts, discarding any values
    /// written before then.
    /// </summary>
    void Start()
    {
        for(int i = 0; i < 3; i++)
        {
            for (int j = 0; j < 11; j++)
            {
                UStats[i, j] = 0;
                UStats1[i, j] = 0;
            }
        }
    }

}
