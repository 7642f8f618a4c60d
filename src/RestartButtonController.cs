/*
 * Reloads the scene at build index 0 when its public handler is called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class RestartButtonController : MonoBehaviour
{
    public void OnRestartButtonClick()
    {
        Debug.Log("Start button pressed");
        SceneManager.LoadScene(0);
    }
}
