/*
 * Moves an enemy toward the player, walking normally and charging faster once the player is within
 * range, and hurts the player when they collide. Each Update first does nothing while a damage or
 * death coroutine is waiting. Otherwise it reacts to the Health component's damaged or dead flag
 * by starting one of those coroutines, and only when neither flag is set does it turn and move.
 * The damage coroutine clears the damaged flag after damageTime, and the death coroutine destroys
 * the object after deathTime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UmibozuController : MonoBehaviour
{
    [HideInInspector]
    public bool isAttacking;

    public float walkSpeed = 1f;
    public float chargeSpeed = 4f;
    public int damageStrength = 1;
    private bool animatingDamage;

    public float damageTime = 1f;

    public float deathTime = 1f;
    public float range = 3f;
    private GameObject player;
    private Rigidbody2D rb;
    private Health hc;
    // Start is called before the first frame update
    void Start()
    {
        hc = GetComponent<Health>();
        rb = GetComponent<Rigidbody2D>();
        animatingDamage = false;
        isAttacking = false;
        // Found only once, here, so an object tagged Player must exist when the scene starts.
        player = GameObject.FindGameObjectWithTag("Player");
    }

    // Update is called once per frame
    void Update()
    {
        // Does nothing else while a damage or death coroutine runs.
        if (animatingDamage) {
            // Update sets no velocity while a coroutine waits, so the body keeps its last
            // horizontal speed.
            return;
        }
        if (hc.isDamaged) {
            Debug.Log("bozu taking damage");
            StartCoroutine(Damage());
            return;
        } else if (hc.isDead) {
            Debug.Log("bozu dying");
            StartCoroutine(Die());
            return;
        }
        Flip();
        // Walks toward the player, and charges while the player is within range.
        float direction = Mathf.Sign(player.transform.position.x - transform.position.x);
        // Range is measured in 2D, so a player 3 or more units above is out of range even at the
        // same x.
        if (Vector2.Distance(transform.position, player.transform.position) < range)
        {
            isAttacking = true;
            rb.velocity = new Vector2(direction * chargeSpeed, rb.velocity.y);
        } else
        {
            isAttacking = false;
            rb.velocity = new Vector2(direction * walkSpeed, rb.velocity.y);
        }
    }

    void Flip()
    {
        float moveHorizontal = Mathf.Sign(player.transform.position.x - transform.position.x);
        // Flips only when the facing sign disagrees: scale x of 1 with the player to the left
        // gives -1 × 1 < 0.
        if (moveHorizontal * transform.localScale.x < 0)
        {
            Vector3 scaler = transform.localScale;
            scaler.x *= -1;
            transform.localScale = scaler;
        }
    }

    private IEnumerator Damage() {
        animatingDamage = true;
        yield return new WaitForSeconds(damageTime);
        hc.isDamaged = false;
        animatingDamage = false;
    }

    private IEnumerator Die() {
        animatingDamage = true;
        yield return new WaitForSeconds(deathTime);
        Destroy(gameObject);
        animatingDamage = false;
    }

    private void OnCollisionEnter2D(Collision2D collision) {
        // Running into the player hurts it, as the boss's touch does.
        if (collision.gameObject.tag == "Player") {
            collision.gameObject.GetComponent<Health>().TakeDamage(damageStrength);
        }
    }
}
