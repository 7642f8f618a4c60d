/*
 * Controls a shooter that turns toward the Player-tagged object and, while that object is within
 * range, sets isAttacking and fires a bullet every attackDelay seconds. Hits arrive through the
 * Health flags: Update starts Damage or Die, and animatingDamage halts all behaviour until that
 * coroutine ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RavenController : MonoBehaviour
{
    public GameObject bullet;
    public Transform bulletPos;
    [HideInInspector]
    public bool isAttacking;

    public float attackDelay = 1f;
    public AudioSource launch;
    private bool animatingDamage;

    public float damageTime = 1f;

    public float deathTime = 1f;
    public float range = 5f;
    /// <summary>
    /// The timer advances only while the player is in range and keeps its value when the player
    /// leaves, so a returning player can be shot sooner than attackDelay.
    /// </summary>
    private float timer;
    private GameObject player;
    private Health hc;
    // Start is called before the first frame update
    void Start()
    {
        hc = GetComponent<Health>();
        animatingDamage = false;
        isAttacking = false;
        player = GameObject.FindGameObjectWithTag("Player");
    }

    // Update is called once per frame
    void Update()
    {
        if (animatingDamage) {
            return;
        }
        if (hc.isDamaged) {
            Debug.Log("bozu taking damage");
            StartCoroutine(Damage());
        } else if (hc.isDead) {
            Debug.Log("bozu dying");
            StartCoroutine(Die());
        }
        // On the frame a Damage or Die coroutine starts, turning and shooting still run once, and
        // later frames return early.
        Flip();
        if (Vector2.Distance(transform.position, player.transform.position) < range)
        {
            isAttacking = true;
            timer += Time.deltaTime;
            if (timer > attackDelay)
            {
                timer = 0;
                Shoot();
            }
        } else
        {
            isAttacking = false;
        }
    }

    void Shoot()
    {
        if (!launch.isPlaying)
        {
            launch.Play();
        }
        Instantiate(bullet, bulletPos.position, Quaternion.identity);
    }

    void Flip()
    {
        float moveHorizontal = Mathf.Sign(player.transform.position.x - transform.position.x);
        // Flips when scale.x has the same sign as the player's side, so scale.x ends up opposite
        // to it. For example, a player to the right with scale.x 1 gives −1 < 0, and scale.x
        // becomes −1.
        if (-1 * moveHorizontal * transform.localScale.x < 0)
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
}
