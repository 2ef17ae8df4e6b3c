/*
 * Button handlers that show one target panel and hide this object, reload the first scene, or quit
 * the application.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class UiSwapper : MonoBehaviour
{
    public GameObject[] swapTargets;
    public void swap(int i)
    {
        swapTargets[i].SetActive(true);
        this.gameObject.SetActive(false);
    }

    public void Reset()
    {
        SceneManager.LoadScene(0);
    }

    public void Quit()
    {
        Application.Quit();
        Debug.Log("Quit");
    }
}
