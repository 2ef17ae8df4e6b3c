/*
 * Displays the battle log that SeaDamageCalculations builds, showing the red and blue entries at
 * the same index. Buttons steps the index by an offset and passes it through Select, which ignores
 * non-numbers and out-of-range values. CopyToClipboard flattens both current entries onto one
 * line.
 */
using UnityEngine;
using UnityEngine.UI;


public class SeaOutput : MonoBehaviour
{
    public SeaDamageCalculations sdc;
    public Text rt;
    public Text bt;
    public int pos;
    public InputField inf;

    public void Buttons(int i)
    {
        if(pos + i >= 0 && pos + i < sdc.blueOutput.Count)
        {
            inf.text = (pos+i).ToString();
            Select((pos+i).ToString());
        }
    }

    public void Select(string x)
    {
        int num;
        if(!int.TryParse(x, out num))
        {
            return;
        }
        if(num >= 0 && num < (sdc.blueOutput.Count))
        {
            pos = num;
            rt.text = sdc.redOutput[pos];
            bt.text = sdc.blueOutput[pos];
        }
    }

    public void CopyToClipboard()
    {
        TextEditor te = new TextEditor();
        te.text = sdc.redOutput[pos].Replace("\n", " ") + " | " + sdc.blueOutput[pos].Replace("\n", " ");
        te.SelectAll();
        te.Copy();
    }

    private void Start()
    {
        rt.text = sdc.redOutput[0];
        bt.text = sdc.blueOutput[0];
    }
}
