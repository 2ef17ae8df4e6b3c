using UnityEngine;
using UnityEngine.UI;

public class ButtonSwitcher : MonoBehaviour
{
    public Image[] buttons; //buttons
    public Sprite image1; //normal button sprite
    public Sprite image2; //pressed button sprite
    public GameObject[] stats; //lists of unit stats, arranged by order of button
    /// <summary>
    /// Index y picks one button and the stat list at the same position, so stats must be at least
    /// as long as buttons, otherwise indexing fails.
    /// </summary>
    public void Select(int y)
    {
        int x;
        for (x = 0; x < buttons.Length; x++) //loops through all buttons
        {
            // Every other button is reset, so exactly one stat list stays visible.
            if (x != y) //if the button isn't pressed
            {
                buttons[x].sprite = image1; //set to normal sprite
                stats[x].SetActive(false); //deactivate stat list
            }
            else
            {
                buttons[x].sprite = image2; //else...
                stats[x].SetActive(true); //pressed button and activate stat list
            }
        }
    }
}
