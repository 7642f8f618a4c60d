/*
 * Loads the scene at build index 2 when its public handler is called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class StartButtonController : MonoBehaviour
{
    public void OnStartButtonClick()
    {
        Debug.Log("Start button pressed");
        SceneManager.LoadScene(2);
    }
}
