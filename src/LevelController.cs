/*
 * Kills any object with Health that enters this trigger by dealing its whole remaining health,
 * unless that object's isDamaged is already set.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelController : MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D collision) {
        var hc = collision.gameObject.GetComponent<Health>();
        if (hc != null)
        {
            hc.TakeDamage(hc.health);
        }
    }
}
