/*
 * Loads unit, land-terrain and naval tables from a spreadsheet web service and turns each row into
 * stat components on this object. Start launches three independent coroutines. Each one fetches
 * one sheet tab, strips the JSON punctuation, saves the result in PlayerPrefs and then parses it.
 * If the request fails, the coroutine parses the copy saved by an earlier run instead. Terrain
 * parsing also fills the three commander and morale arrays and the dropdown options.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Globalization;

public class DownloadScript : MonoBehaviour
{
    public List<UnitStats> statList = new List<UnitStats>();
    public List<TerrainStats> terrainList = new List<TerrainStats>();
    public List<TerrainStats> shipList = new List<TerrainStats>();
    public Dropdown dd;
    /// <summary>
    /// Filled from columns 5, 6 and 8 of the first three land battle rows, with the percent sign
    /// removed.
    /// </summary>
    public float[] CommanderChances = new float[3];
    public float[] DefeatedCommanderChances = new float[3];
    public float[] MoralePenalty = new float[3];
    public string sheetsUrl = "https://sheets.googleapis.com/v4/spreadsheets/YOUR_SPREADSHEET_ID/values/"; //spreadsheet address up to values/

    void Start()
    {
        // The three requests run at the same time, so their lists may fill in any order.
        StartCoroutine(ObtainSheetData());
        StartCoroutine(ObtainLandBattleInfo());
        StartCoroutine(ObtainSeaBattleInfo());
    }

    IEnumerator ObtainSheetData()
    {
        UnityWebRequest www = UnityWebRequest.Get(sheetsUrl + "Units?key=YOUR_API_KEY");
        yield return www.SendWebRequest();
        if (www.error == null)
        {
            string json = www.downloadHandler.text;
            // Only indentation is removed here; LoadSheetData does the rest of the cleanup.
            json = json.Replace("\n  ", "").Replace("   ", "");
            PlayerPrefs.SetString("SData", json);
            LoadSheetData(json);
        }
        else
        {
            LoadSheetData(PlayerPrefs.GetString("SData"));
        }
    }

    IEnumerator ObtainLandBattleInfo()
    {
        UnityWebRequest www = UnityWebRequest.Get(sheetsUrl + "Land%20Battle%20Info?key=YOUR_API_KEY");
        yield return www.SendWebRequest();
        if (www.error == null)
        {
            string json = www.downloadHandler.text;
            // Removing row endings, turning each "," between cells into | and dropping the quotes
            // leaves one | separated row after each [.
            json = json.Replace("\n", "").Replace("  ", "").Replace("\"],", "").Replace("\",\"", "|").Replace("\"", "").Replace("]]}", "");
            PlayerPrefs.SetString("LBData", json);
            LoadTerrainData(json);
        }
        else
        {
            LoadTerrainData(PlayerPrefs.GetString("LBData"));
        }
    }

    IEnumerator ObtainSeaBattleInfo()
    {
        UnityWebRequest www = UnityWebRequest.Get(sheetsUrl + "Naval?key=YOUR_API_KEY");
        yield return www.SendWebRequest();
        if (www.error == null)
        {
            string json = www.downloadHandler.text;
            json = json.Replace("\n", "").Replace("  ", "").Replace("\"],", "").Replace("\",\"", "|").Replace("\"", "").Replace("]]}", "");
            PlayerPrefs.SetString("SBData", json);
            LoadShipData(json);
        }
        else
        {
            LoadShipData(PlayerPrefs.GetString("SBData"));
        }
    }

    public void createTerrainStatBlock(List<string> s)
    {
        TerrainStats ts = gameObject.AddComponent<TerrainStats>();
        terrainList.Add(ts);
        ts.InstantiateTerrainStats(s.ToArray());
    }

    public void createShipStatBlock(List<string> s)
    {
        // Ship blocks use the same TerrainStats component as terrain and go into shipList.
        TerrainStats ts = gameObject.AddComponent<TerrainStats>();
        shipList.Add(ts);
        ts.InstantiateTerrainStats(s.ToArray());
    }

    public void LoadSheetData(string json)
    {
        List<string> rows = new List<string>();
        rows.AddRange( json.Split('['));
        // The first three pieces are skipped, so parsing starts at the fourth [.
        rows.RemoveRange(0, 3);
        for(int i = 0; i < rows.Count; i++)
        {
            // Pieces shorter than 40 characters are dropped, and i is stepped back so the piece
            // that slides into this index is still checked.
            if(rows[i].Length < 40)
            {
                rows.RemoveAt(i);
                i--;
            }
            else
            {
                // Strips brackets, braces and quotes and turns each ", " between cells into |, so
                // the row can be split into fields.
                rows[i] = rows[i].Replace("  ],  ", "").Remove(0, 1).Replace("\", \"", "|").Replace("\"", "").Replace("  ]]", "").Replace("}", "");
            }
        }
        foreach (string row in rows)
        {
            UnitStats unit = gameObject.AddComponent<UnitStats>();
            statList.Add(unit);
            unit.InstantiateUnitStats(row.Split('|'));
        }
    }

    public void LoadTerrainData(string json)
    {
        string[] pieces = json.Split('[');
        List<string[]> rows = new List<string[]>();
        for(int i = 3; i < pieces.Length; i++)
        {
            rows.Add(pieces[i].Split('|'));
        }
        List<string> block = new List<string>();
        foreach(string[] row in rows)
        {
            // A first cell longer than 3 characters starts a new block with that row's first two
            // cells, after handing on the previous block. Later rows with a short first cell add
            // only their second cell. Rows Forest,A / blank,B / Hills,C give blocks [Forest,A,B]
            // and [Hills,C].
            if(row[0].Length > 3)
            {
                if(block.Count > 0)
                {
                    createTerrainStatBlock(block);
                }
                block.Clear();
                block.Add(row[0]);
                block.Add(row[1]);
            }
            else if(row[1].Length > 3)
            {
                block.Add(row[1]);
            }
        }
        // The last block is handed on here, since nothing follows it to trigger that in the loop.
        createTerrainStatBlock(block);
        // Invariant culture reads a period as the decimal point, so "12.5%" becomes 12.5 in any
        // locale.
        CommanderChances[0] = float.Parse(rows[0][5].Replace("%", ""), CultureInfo.InvariantCulture);
        CommanderChances[1] = float.Parse(rows[1][5].Replace("%", ""), CultureInfo.InvariantCulture);
        CommanderChances[2] = float.Parse(rows[2][5].Replace("%", ""), CultureInfo.InvariantCulture);
        DefeatedCommanderChances[0] = float.Parse(rows[0][6].Replace("%", ""), CultureInfo.InvariantCulture);
        DefeatedCommanderChances[1] = float.Parse(rows[1][6].Replace("%", ""), CultureInfo.InvariantCulture);
        DefeatedCommanderChances[2] = float.Parse(rows[2][6].Replace("%", ""), CultureInfo.InvariantCulture);
        MoralePenalty[0] = float.Parse(rows[0][8].Replace("%", ""), CultureInfo.InvariantCulture);
        MoralePenalty[1] = float.Parse(rows[1][8].Replace("%", ""), CultureInfo.InvariantCulture);
        MoralePenalty[2] = float.Parse(rows[2][8].Replace("%", ""), CultureInfo.InvariantCulture);
        foreach (TerrainStats ts in terrainList)
        {
            // Options are added in terrainList order, so a dropdown index matches a terrainList
            // index.
            if(dd != null)
            {
                dd.options.Add(new Dropdown.OptionData() { text = ts.TerrainName });
            }
        }
    }

    public void LoadShipData(string json)
    {
        string[] pieces = json.Split('[');
        List<string[]> rows = new List<string[]>();
        for (int i = 3; i < pieces.Length; i++)
        {
            rows.Add(pieces[i].Split('|'));
        }
        List<string> block = new List<string>();
        foreach (string[] row in rows)
        {
            if (row[0].Length > 3)
            {
                if (block.Count > 0)
                {
                    createShipStatBlock(block);
                }
                block.Clear();
                block.Add(row[0]);
                block.Add(row[1]);
            }
            else if (row[1].Length > 3)
            {
                block.Add(row[1]);
            }
        }
        createShipStatBlock(block);
    }
}
