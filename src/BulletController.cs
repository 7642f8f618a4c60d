/*
 * Moves a projectile in a straight line toward where the Player-tagged object was at spawn,
 * removes it after lifetime seconds, and damages the player on trigger contact.
 */
using UnityEngine;

public class BulletController : MonoBehaviour
{
    public int bulletDamage = 1;
    public GameObject player;
    private Rigidbody2D rb;
    public float lifetime = 7f;
    public float force;

    private float timer;

    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        player = GameObject.FindGameObjectWithTag("Player");
        Vector3 direction = player.transform.position - transform.position;
        // The aim is fixed here and the velocity is not updated later, so the bullet does not
        // follow the player.
        rb.velocity = new Vector2(direction.x, direction.y).normalized * force;
    }

    // Update is called once per frame
    void Update()
    {
        timer += Time.deltaTime;
        if (timer > lifetime)
        {
            Destroy(gameObject);
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            Health phc = other.GetComponent<Health>();
            if (phc != null)
            {
                phc.TakeDamage(bulletDamage);
            }
            // The bullet is destroyed on reaching the player even when no Health component is
            // found. Other colliders leave it untouched.
            Destroy(gameObject);
        }
    }
}
