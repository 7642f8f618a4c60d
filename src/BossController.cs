/*
 * Drives a boss that wanders by picking a fresh random velocity on each physics step while it
 * stands on a platform, turns to face the object named Player, and fires a bullet every
 * attackDelay seconds. Hit reactions come from the Health component on the same object: TakeDamage
 * sets isDamaged or isDead, FixedUpdate starts the Damage or Die coroutine, and animatingDamage
 * pauses movement and shooting until that coroutine finishes. Contact with the player hurts the
 * boss if the player is dashing; otherwise it knocks back and hurts the player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

public class BossController : MonoBehaviour
{
    public int maxSpeed = 3;
    public int damageStrength = 1;
    public float damageTime = 1f;
    public float deathTime = 1f;
    public float collisionKnockback = 50f;
    /// <summary>
    /// True while Damage or Die is waiting. FixedUpdate returns early on it, which also keeps the
    /// coroutine from being started again on the next step.
    /// </summary>
    private bool animatingDamage;

    private float timer;
    public float attackDelay;
    public LayerMask player;

    private Rigidbody2D rb;
    private PolygonCollider2D pc;
    private Health hc;

    public GameObject bullet;
    public GameObject bulletPos;
    public GameObject oracle;

    private bool isGrounded;

    // Start is called before the first frame update
    void Start()
    {
        // Writes onto the referenced bullet object, so each bullet that Shoot instantiates from it
        // starts with a 3-second lifetime and force 3.
        bullet.gameObject.GetComponent<BulletController>().lifetime = 3f;
        bullet.gameObject.GetComponent<BulletController>().force = 3f;
        hc = GetComponent<Health>();
        rb = GetComponent<Rigidbody2D>();
        pc = GetComponent<PolygonCollider2D>();

        animatingDamage = false;

        Vector2 direction = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f));
        direction.Normalize();
        rb.velocity = maxSpeed * direction;
    }

    void FixedUpdate()
    {
        isGrounded = Grounded();
        if (animatingDamage) {
            return;
        }
        Flip();
        if (hc.isDamaged) {
            Debug.Log("boss taking damage");
            StartCoroutine(Damage());
        } else if (hc.isDead) {
            Debug.Log("boss dying");
            StartCoroutine(Die());
        } else if (isGrounded) {
            // A new direction is drawn on every grounded physics step, so the boss jitters rather
            // than following a path. Normalizing makes the speed maxSpeed however long the random
            // vector was.
            Vector2 direction = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f));
            direction.Normalize();
            rb.velocity = maxSpeed * direction;
        }

        // Inside FixedUpdate, Time.deltaTime gives the fixed step, so the timer counts physics
        // time. It does not advance while the early return on animatingDamage is taken.
        timer += Time.deltaTime;
        if (timer > attackDelay)
        {
            timer = 0;
            Shoot();
        }
    }

    void Shoot()
    {
        Instantiate(bullet, bulletPos.transform.position, Quaternion.identity);
    }

    private bool Grounded() {
        // The box is shrunk by 0.1 on each axis so a wall touching the side does not count as
        // ground. The boss's own layer is left out, as the box starts inside the boss's collider.
        RaycastHit2D boxRaycast = Physics2D.BoxCast(pc.bounds.center, pc.bounds.size - new Vector3(0.1f, 0.1f), 0f, Vector2.down, 0.1f, ~(1 << gameObject.layer));
        return boxRaycast && boxRaycast.collider.gameObject.tag == "Platform";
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
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
        animatingDamage = false;
    }

    private void Flip() {
        // This is the sign of the player's x offset, +1 when the player is to the right. A flip
        // happens when that sign and scale.x disagree: with the player to the left (−1) and
        // scale.x 1 the product is −1 < 0, so scale.x becomes −1.
        float moveHorizontal = Mathf.Sign(GameObject.Find("Player").transform.position.x - transform.position.x);
        if (moveHorizontal * transform.localScale.x < 0) {
            Vector3 scaler = transform.localScale;
            scaler.x *= -1;
            transform.localScale = scaler;
        }
    }

    private void OnCollisionEnter2D(Collision2D collision) {
        if (collision.gameObject.tag == "Player") {
            if (collision.gameObject.GetComponent<PlayerController>().isDashing) {
                // A dashing player pushes the boss away and takes 1 health from it. For example,
                // with the player at x 5 and the boss at x 2 the sign is +1, negated to −1, so the
                // boss is pushed left.
                float direction = -1 * Mathf.Sign(collision.transform.position.x - transform.position.x);
                rb.AddForce(new Vector2(direction * collisionKnockback,0), ForceMode2D.Force);
                hc.TakeDamage(1);
            } else {
                // Otherwise the player is pushed away from the boss and takes damageStrength.
                // Health ignores this hit while the player's isDamaged is set.
                float direction = Mathf.Sign(collision.transform.position.x - transform.position.x);
                Debug.Log("Applying knockback in "+direction+" direction");
                collision.rigidbody.AddForce(new Vector2(direction * collisionKnockback,0), ForceMode2D.Force);
                collision.gameObject.GetComponent<Health>().TakeDamage(damageStrength);
            }
        }
    }
}
