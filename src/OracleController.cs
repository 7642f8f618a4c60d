/*
 * Loads the next scene in build order when the Player-tagged object enters this trigger.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class OracleController : MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Player") {
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex+1);
        }
    }
}
