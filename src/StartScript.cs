using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads the scene whose build index is passed in.
/// </summary>
public class StartScript : MonoBehaviour
{
    public void ChangeScene(int i)
    {
        SceneManager.LoadScene(i);
    }

}
