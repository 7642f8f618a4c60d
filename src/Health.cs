/*
 * Holds hit points and the isDamaged and isDead flags that controllers, animation and audio
 * components poll. TakeDamage sets one of the flags, and the owning controller clears isDamaged
 * after its damage delay. Hearts are redrawn after each change, but only for the Player-tagged
 * object.
 */
using UnityEngine;

public class Health : MonoBehaviour
{
    [HideInInspector]
    public bool isDead;
    [HideInInspector]
    public bool isDamaged;

    [SerializeField]
    private HealthUIController healthUIController;

    public int health = 3;
    public int maxHealth = 3;

    private void RefreshUI() {
        if (gameObject.tag == "Player") {
            healthUIController.DrawHearts(health, maxHealth);
        }
    }

    void Start() {
        isDead = false;
        RefreshUI();
    }

    public void TakeDamage(int damage) {
        Debug.Log(gameObject.tag+" taking damage");
        // While isDamaged is set, further hits are dropped, giving a window of invulnerability
        // until the controller clears the flag.
        if (!isDamaged) {
            health -= damage;
            if (health <= 0) {
                isDead = true;
            } else {
                isDamaged = true;
            }
            RefreshUI();
        }
    }

    public void Heal(int delta) {
        // For example, health 2, maxHealth 3 and Heal(5) clamp to 3.
        health = Mathf.Clamp(health + delta, 0, maxHealth);
        RefreshUI();
    }

    public void IncreaseMaxHealth(int delta) {
        maxHealth += delta;
        RefreshUI();
    }

    public void DecreaseMaxHealth(int delta) {
        maxHealth -= delta;
        RefreshUI();
    }
}
