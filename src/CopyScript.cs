using UnityEngine;

public class CopyScript : MonoBehaviour
{
    public OutputFormatter outf; //OutputFormatter object
    
    /// <summary>
    /// Uses the IMGUI TextEditor to copy the formatted page currently shown, selected by pos.
    /// </summary>
    public void CopyToClipboard()
    {
        TextEditor te = new TextEditor(); //create new text editor
        te.text = outf.copy[outf.pos]; //assign current page of embed token to text editor
        te.SelectAll(); //Select all
        te.Copy(); //Copy



    }
}
